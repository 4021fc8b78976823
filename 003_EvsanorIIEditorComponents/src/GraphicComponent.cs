/*
 * Shows one image in a PictureBox that fills the component. In AutoSize mode the component takes
 * its size from the picture box. Changes to the box's size mode or size, and the component's own
 * resizes, all copy the box's height and width onto the component. A left click selects and
 * focuses the component, and validation only warns when no image is set.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Serialization;

namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// Summary description for GraphicComponent.
	/// </summary>
	
    [TypeConverter(typeof(Framework.Serialization.ComponentConverter))]
    [BrowsablePropertiesAttribute("Image,SizeMode")]
    [SerializablePropertiesAttribute("Image,SizeMode")]
	public class GraphicComponent : ComponentBase
	{
        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Backing field for Image; Validate reads it rather than the picture box.
        /// </summary>
        private System.Drawing.Image	_Image;
        [IsBrowsableAttribute()]
        [Description("The image that will appear")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Image Image
        {
            get { return _Image; }
            // Stores the image in both the field and the box, then sets the box to the component's
            // current height and width.
            set { 
                pictureBox1.Image	= _Image = value;
                pictureBox1.Height	= Height;
                pictureBox1.Width	= Width;
            }
        }
        public PictureBoxSizeMode SizeMode
        {
            get { return pictureBox1.SizeMode; }
            set { pictureBox1.SizeMode = value; }
        }

		public GraphicComponent() 
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            if (_Image != null) 
            {
                pictureBox1.Image = _Image;
            }
			// Add any constructor code after InitializeComponent call
		}

        /// <summary>
        /// The border is set only in the designer; at run time the box keeps its default border.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // the component is sited in the designer only after it is constructed
            if (base.DesignMode)
            {
                pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            }
        }

		/// <summary>
		/// One handler is attached to both SizeModeChanged and SizeChanged, so in AutoSize mode any
		/// size change of the box also resizes the component.
		/// </summary>
		private void InitializeComponent()
		{
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.SizeModeChanged += new System.EventHandler(this.pictureBox1_SizeModeChanged);
            this.pictureBox1.SizeChanged += new System.EventHandler(this.pictureBox1_SizeModeChanged);
            // 
            // GraphicComponent
            // 
            this.Controls.Add(this.pictureBox1);
            this.Name = "GraphicComponent";
            this.Size = new System.Drawing.Size(100, 50);
            this.ResumeLayout(false);
		}

        protected override void OnResize(EventArgs e)
        {
            // In AutoSize mode the component snaps to the picture box's size and base.OnResize is
            // skipped, so Resize handlers are not raised for that resize.
            if (pictureBox1.SizeMode == PictureBoxSizeMode.AutoSize)
            {
                base.Height = pictureBox1.Height;
                base.Width = pictureBox1.Width;
            }
            else
            {
                base.OnResize(e);
            }
        }		

        private void pictureBox1_SizeModeChanged(object sender, EventArgs e)
        {
            // Other modes need nothing here, since the box is docked to fill the component.
            switch (pictureBox1.SizeMode)
            {
                case PictureBoxSizeMode.AutoSize:
                    base.Height = pictureBox1.Height;
                    base.Width = pictureBox1.Width;
                    break;
                default:
                    break;
            }
        }
  
        public override void UpdateControl() { }
        public override bool Validate(ArrayList errors)
        {
            // A missing image is only a warning: the report is added but validation still passes.
            if (_Image == null)
            {
                errors.Add(new ErrorReport(this.DisplayName, String.Format("Warning: No image has been specified for graphic control {0}", base.Name)));
                return true;
            }
            else return true;
            
        }
        /// <summary>
        /// Runs default handling first, then on a left button press selects this control and takes
        /// focus, so clicking the picture selects the component.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc (ref m);
            switch (m.Msg)
            {
                
                case 0x0201:		//WM_LBUTTONDOWN
                    this.Select(true, true);
                    base.Focus();
                    break;
            }
        }
	}
}
