/*
 * A panel that sets an extended window style bit when its handle is created and paints no
 * background of its own; InvalidateEx makes the parent repaint, with its children, the rectangle
 * the panel covers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Evsanor.IIEditor.Framework
{
	public class GlassPanel : System.Windows.Forms.Panel
	{

		protected override CreateParams CreateParams 
		{
			get
			{ 
				CreateParams baseParams = base.CreateParams;
				baseParams.ExStyle |= 0x20;
				return baseParams;
			}
		}
		protected void InvalidateEx() 
		{
			if(Parent == null)
			{
				return;
			} 
			Rectangle rc = new Rectangle(Location, Size);
			Parent.Invalidate(rc, true);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Where the transparent style is not honoured (Mono), the controls beneath the panel
			// are drawn here so that they still show through it.
			if (Parent == null || Environment.OSVersion.Platform != PlatformID.Unix)
				return;
			base.OnPaintBackground(pevent);
			for (int i = Parent.Controls.Count - 1; i > Parent.Controls.GetChildIndex(this); i--)
			{
				Control below = Parent.Controls[i];
				if (!below.Visible || !below.Bounds.IntersectsWith(Bounds))
					continue;
				using (Bitmap image = new Bitmap(below.Width, below.Height))
				{
					below.DrawToBitmap(image, new Rectangle(Point.Empty, below.Size));
					pevent.Graphics.DrawImage(image, below.Left - Left, below.Top - Top);
				}
			}
		}
	}

}
