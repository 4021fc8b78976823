/*
 * Displays read-only rich text. A FormattedTextBox docked to the right fills all but a 5-pixel
 * strip of the component. At run time a GlassPanel docked left and brought to the front covers the
 * box except its non-client edge, meaning its border and any scroll bar. The Font setter turns a
 * new font size into the box's ZoomFactor instead of changing the box's font. Each font change or
 * resize calls ReviseGlassPane so the panel's width follows the box. Text is read and written as
 * RTF or plain text, exported as QTI material, and checked for emptiness during validation.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Serialization;

namespace Evsanor.IIEditor.Components
{
    /// <summary>
    /// Summary description for FormattedTextComponent.
    /// </summary>
    [TypeConverter(typeof(Framework.Serialization.ComponentConverter))]
    [Designer(typeof(TextComponentDesigner))]
    [SerializableProperties("Rtf")]
    public class FormattedTextComponent : ComponentBase, ITextComponent
    {
        /// <summary>
        /// Inner text box that holds all content; Text, Rtf, BorderStyle and the colour overrides
        /// read or write it directly.
        /// </summary>
        private FormattedTextBox richTextBox1;
        /// <summary>
        /// Created with the component but added to Controls only in OnLoad outside design mode;
        /// ReviseGlassPane still sets its width before then.
        /// </summary>
        GlassPanel _glassPane = new GlassPanel();

        public string Rtf
        {
            get { return richTextBox1.Rtf; }
            set
            {
                // A value starting with the RTF header is loaded as RTF, so "{\rtf1...}" keeps its
                // formatting; anything else replaces the content as plain text and is shown
                // literally.
                if (value.IndexOf(@"{\rtf") == 0) richTextBox1.Rtf = value;
                else
                {
                    richTextBox1.Clear();
                    richTextBox1.AppendText(value);
                }
            }
        }
        public override string Text
        {
            get { return richTextBox1.Text; }
            set { richTextBox1.Text = value; }
        }
        public override Color BackColor
        {
            set
            {
                // Assignments that arrive while the inner box is absent are ignored entirely, the
                // base colour included.
                if (richTextBox1 != null)
                {
                    base.BackColor = richTextBox1.BackColor = value;
                    Invalidate();
                }
            }
        }

        public override Color ForeColor
        {
            set
            {
                if (richTextBox1 != null)
                {
                    base.ForeColor = richTextBox1.ForeColor = value;
                }
            }
        }

        public BorderStyle BorderStyle
        {
            get { return richTextBox1.BorderStyle; }
            set
            {
                richTextBox1.BorderStyle = value;
            }
        }

        public override Font Font
        {
            set 
            {
                if (richTextBox1 != null)
                {
                    // Scales the box by zoom relative to the box's own font size, which stays at
                    // 12 pt from InitializeComponent; assigning an 18 pt font gives 18 / 12 = 1.5.
                    richTextBox1.ZoomFactor = value.Size / richTextBox1.Font.Size;
                }
                base.Font = value;

                ReviseGlassPane();
            }
        }
        public FormattedTextComponent()
        {
            InitializeComponent();

            // Set after InitializeComponent because both overrides touch the inner box only once
            // it exists; the Arial 12 font matches the box's font, so the initial zoom is 12 / 12
            // = 1.
            this.BackColor = SystemColors.Window;
            this.Font = new Font("Arial", 12);
            richTextBox1.BorderStyle = BorderStyle.None;
            richTextBox1.ReadOnly = true;
        }

        /// <summary>
        /// Builds the inner box docked right at 100 by 50 pixels with placeholder text and adds it,
        /// then brings the component to the front of its parent's z-order.
        /// </summary>
        private void InitializeComponent()
        {
            this.richTextBox1 = new FormattedTextBox();
            this.SuspendLayout();
            //
            // richTextBox1
            //
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Right;
            this.richTextBox1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.richTextBox1.Location = new System.Drawing.Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(100, 50);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "FormattedTextComponent1";
            this.Controls.Add(this.richTextBox1);
            this.Name = "FormattedTextComponent";
            this.Size = new System.Drawing.Size(100, 50);
            this.ResumeLayout(false);

            BringToFront();
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Mono keeps a text set before the box had its width wrapped at the old width
            richTextBox1.WordWrap = false;
            richTextBox1.WordWrap = true;
            // In design mode no glass pane is added, so the text box itself is exposed in the
            // designer.
            if (!this.DesignMode)
            {
                Controls.Add(_glassPane);
                _glassPane.Dock = DockStyle.Left;
                // The pane leaves uncovered only the box's non-client width, which is the
                // difference between the box's outer width and its client width.
                _glassPane.Width = Width - (this.richTextBox1.Width - this.richTextBox1.ClientSize.Width);
                _glassPane.BringToFront();
            }
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Leaves a 5-pixel margin on the left; the pane is then resized to match.
            this.richTextBox1.Width = Width - 5;
            ReviseGlassPane();
        }
        protected override void OnGotFocus(EventArgs e)
        {
            // Does not keep focus here; hands it on through SelectNextControl, moving forward
            // among tab stops without entering nested controls or wrapping.
            base.SelectNextControl(this, true, true, false, false);
        }
        public override void UpdateControl() { }
        private void ReviseGlassPane()
        {
            if(richTextBox1 != null)
            {
                // Example: a Width of 100 and a 95-pixel box whose client area is 78 pixels gives
                // a pane 100 - 17 = 83 pixels wide.
                _glassPane.Width = Width  - (richTextBox1.Width - this.richTextBox1.ClientSize.Width);
            }
        }
        public override void ExportXml(string exportFormat, bool isPresentation, XmlTextWriter itemWriter)
        {
            // Writes nothing unless the export is a QTI presentation; in that case it emits
            // material/mattext elements holding the RTF markup as escaped text.
            if (isPresentation && (exportFormat == "QTI"))
            {
                itemWriter.WriteStartElement("material");
                itemWriter.WriteStartElement("mattext");
                itemWriter.WriteString(this.Rtf);
                itemWriter.WriteEndElement();
                itemWriter.WriteEndElement();
            }
        }
        public override bool Validate(ArrayList errors)
        {
            // Checks the plain text, so content that is only RTF formatting with no characters
            // counts as empty and fails validation with a warning.
            if (richTextBox1.Text.Length == 0)
            {
                errors.Add(new ErrorReport(this.DisplayName, String.Format("Warning: {0} formatted text component is empty", base.Name)));
                return false;
            }
            else return true;
        }
    }
}
