/*
 * A check box that shows one response, as an image, rich text or a label, on a panel inside
 * itself, and keeps its parent MultipleChoiceComponent's response count and status in step with
 * its Checked state. OnResize builds or resizes the panel and has SetResponseDisplay rebuild its
 * content. Clicks on the content are routed to OnClick, and changes to Checked update colours and
 * the container's count. ParentPanel must be set, and one resize must have happened, before any
 * click or change to Checked.
 */
using System;
using System.Windows.Forms;
using Evsanor.IIEditor.Framework;
using System.Drawing;

namespace Evsanor.IIEditor.Components
{
    public class MultipleSelectOption : CheckBox
    {
        private bool _inDesigner = false;

        private bool _showCorrect = false;

        /// <summary>
        /// Holds the response content. It is created on the first resize.
        /// </summary>
        private Panel associatedPanel;

        private Panel _parentPanel;
        public Panel ParentPanel
        {
            get { return _parentPanel; }
            set { _parentPanel = value; }
        }

        public bool InDesigner
        {
            get { return _inDesigner; }
            set { _inDesigner = value; }
        }

        ResponseItem _item;
        public ResponseItem Item
        {
            get { return _item; }
        }

        public bool ShowCorrect
        {
            get { return _showCorrect; }
            set { _showCorrect = value; }
        }

        private Color _backColor = Color.White;

        private Color _hightlightColor = Color.Yellow;

        public MultipleSelectOption(ResponseItem item, Color backcolor, Color hightlight)
        {
            _item = item;
            _hightlightColor = hightlight;
            _backColor = backcolor;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (associatedPanel == null)
            {
                // Starts 15 pixels in and is 25 narrower than the option, so a 200-wide option
                // gets a 175-wide panel.
                associatedPanel = new Panel();
                associatedPanel.Left = 15;
                Controls.Add(associatedPanel);

                associatedPanel.Height = this.Height;
                associatedPanel.Width = this.Width - 25;
                associatedPanel.Click +=new EventHandler(associatedPanel_Click);
            }
            else
            {
                associatedPanel.Height = this.Height;
                associatedPanel.Width = this.Width - 25;
            }
            SetResponseDisplay();
        }

        protected override void OnClick(EventArgs e)
        {
            // base.OnClick is not called, so CheckBox's own AutoCheck toggle does not run, and
            // Checked changes only here.
            if (!_inDesigner)
            {
                foreach (Control c in _parentPanel.Controls)
                {
                    if (c is CheckBox)
                    {
                        CheckBox oBox = (CheckBox)c;
                        if (oBox.Handle == this.Handle)
                        {
                            oBox.Checked = !oBox.Checked;
                        }
                    }
                }
            }
            else
            {
                // In the designer, a click selects the option through the containing
                // MultipleChoiceComponent instead of toggling it.
                MultipleChoiceComponent container = (MultipleChoiceComponent)_parentPanel.GetContainerControl();
                container.SelectControl(e);
            }
        }

		protected override void OnCheckedChanged(EventArgs e)
		{
             base.OnCheckedChanged(e);
             // Controls[0] is the first content control that SetResponseDisplay added: the image,
             // the rich text box or the label.
             this.BackColor = associatedPanel.Controls[0].BackColor = this.Checked ? _hightlightColor : _backColor;

            if (_item.Type == RESPONSE_TYPE.Rtf)
            {
                foreach (Control rt in associatedPanel.Controls)
                {
                    if (rt is RichTextBox)
                        ((RichTextBox)rt).BackColor = this.BackColor;
                }
            }

			MultipleChoiceComponent container = (MultipleChoiceComponent) _parentPanel.GetContainerControl();
         
			// update the response count 
			// check if this checkbox is triggering max response count
			if (!_inDesigner)
			{
                
                // With a maximum of 3 and 3 already chosen, the count goes to 4. Unchecking then
                // re-enters this method, which takes it back to 3 before the message is sent.
                if (this.Checked && container._currentResponses == container.MaximumResponses )
				{
					container._currentResponses+=1; 
					this.Checked = false;
					container.SendParentMessage( string.Format("You are allowed to select a maximum of {0} responses.", container.MaximumResponses),VTSExternalItem.vtsMsgBoxStyle.vtsMsgOK,"Too many responses");
				}
				else
				{
					container._currentResponses = this.Checked ? container._currentResponses+=1 : container._currentResponses -=1;
				}

				// The checks run in order, so a count of zero is Wrong even when the minimum is
				// zero. With a minimum of 2, a count of 1 is Incomplete.
				if (container._currentResponses==0)
				{
					container._status = DisplayStatus.Wrong;
				}
				else if (container._currentResponses >= container.MinimumResponses)
				{
					container._status = DisplayStatus.Correct;
				}
				else
				{
					container._status = DisplayStatus.Incomplete;
				}
			}
			else
			{
				// In the designer the count follows Checked without the maximum check or any
				// status change.
				container._currentResponses = this.Checked ? container._currentResponses+=1 : container._currentResponses -=1;
			}
		}

        private void SetResponseDisplay()
        {
            // Goes backwards because disposing a child control removes it from its parent's
            // Controls collection.
            for (int i = associatedPanel.Controls.Count - 1; i >= 0; i--)
                associatedPanel.Controls[i].Dispose();
            associatedPanel.Controls.Clear();

            if (_item.Type == RESPONSE_TYPE.Image)
            {
                GraphicComponent graphic = new GraphicComponent();
                graphic.Image = _item.ImageAnswer.Image;   
                // The panel takes the image's size, and the option is 10 taller. A 100-pixel image
                // gives a 110-pixel option with 5 pixels above the panel.
                associatedPanel.Size = graphic.Size = _item.ImageAnswer.Size ; 
                graphic.SizeMode = _item.ImageAnswer.SizeMode;
                associatedPanel.Controls.Add(graphic);
                associatedPanel.Top = 5;
                this.Height = associatedPanel.Height + 10;
                graphic.Click += new EventHandler(associatedPanel_Click);
            }
            else if (_item.Type == RESPONSE_TYPE.Rtf)
            {
                FormattedTextBox rtf = new FormattedTextBox();
                associatedPanel.Controls.Add(rtf);
                rtf.BorderStyle = BorderStyle.None;
                rtf.Rtf = _item.RtfAnswer;
                rtf.SelectAll();
                rtf.SelectionAlignment = HorizontalAlignment.Left;
                rtf.Top = 10;
                rtf.Width = associatedPanel.Width;
                rtf.Height = associatedPanel.Height - 20;
                rtf.ReadOnly = true;

                // Docked over the read-only text box and brought to the front, so clicks land on
                // this panel and are routed to OnClick.
                GlassPanel panel = new GlassPanel();
                associatedPanel.Controls.Add(panel);
                panel.Dock = DockStyle.Fill;
                panel.BringToFront();
                panel.Click += new EventHandler(associatedPanel_Click);
            }
            else
            {
                Label label = new Label();
                associatedPanel.Controls.Add(label);
                label.Font = this.Font;
                label.Height = associatedPanel.Height - 5;
                label.Top = 5;
                label.Width = associatedPanel.Width;
                label.Text = _item.ToString();
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Click += new EventHandler(associatedPanel_Click);
            }

            if (_inDesigner || _showCorrect)
            {
                // Assigning Checked raises OnCheckedChanged only if the value changes, so the
                // colours are also set again below for the unchanged case.
                this.Checked = _item.Correct;
                this.BackColor = associatedPanel.Controls[0].BackColor = this.Checked ? _hightlightColor : _backColor;

                if (_item.Type == RESPONSE_TYPE.Rtf)
                {
                    foreach (Control rt in associatedPanel.Controls)
                    {
                        if (rt is RichTextBox)
                            ((RichTextBox)rt).BackColor = this.BackColor;
                    }
                }
            }
        }

        private void associatedPanel_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }
    }
}
