/*
 * A panel that sets an extended window style bit when its handle is created and paints no
 * background of its own; InvalidateEx makes the parent repaint, with its children, the rectangle
 * the panel covers.
 */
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

		}
	}

}
