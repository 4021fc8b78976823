/*
 * Holds an image with a PictureBox size mode and a display size. The size is filled in from the
 * first non-null image assigned through the Image property, unless a size is already set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Evsanor.IIEditor.Framework.Serialization;
using Evsanor.IIEditor.Framework.Attribute;

namespace Evsanor.IIEditor.Framework
{
    /// <summary>
    /// Summary description for GraphicResponse.
    /// </summary>
    [Serializable]
    public class GraphicResponse
    {
        private System.Drawing.Image _Image;
        /// <summary>
        /// StretchImage is the mode used when none is assigned.
        /// </summary>
        private PictureBoxSizeMode _sizeMode = PictureBoxSizeMode.StretchImage;
        /// <summary>
        /// Size.Empty marks a size that has not been set yet.
        /// </summary>
        private System.Drawing.Size _size = Size.Empty;
		
        public System.Drawing.Image Image
        {
            get
            {
                return _Image;
            }
            set
            {
                _Image = value;
                // Only an empty size is filled in. If a 100x50 image is set and then a 200x80
                // image, Size stays 100x50 unless it is assigned directly.
                if (_size == Size.Empty && _Image != null)
                {
                    _size = new Size(_Image.Width, _Image.Height);
                }
            }
        }

        public PictureBoxSizeMode SizeMode
        {
            get{return _sizeMode;}
			set {_sizeMode = value;}
        }

        public Size Size
        {
            get { return _size; }
            set { _size = value; }
        }

		public GraphicResponse()
		{
        }

        public GraphicResponse(Image responseImage)
        {
            // Assigns the field directly, skipping the property setter, so Size stays Empty.
            _Image = responseImage;
        }

        private void SetSizeBySizeMode()
        {
            switch(_sizeMode)
            {
                case PictureBoxSizeMode.AutoSize:
                    _size.Height = _Image.Height;
                    _size.Width = _Image.Width;
                    break;
            }
        }

        public override string ToString()
        {
            // Gives a short label for display instead of the image's details.
            if (_Image != null)
            {
                return "Image";
            }
            return "[None]";
        }
    }
}
