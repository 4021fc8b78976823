using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace Evsanor.IIEditor.Components
{
	[Designer(typeof(DragDropDesigner))]
	public class DragTargetButton : System.Windows.Forms.UserControl
	{
		protected override void WndProc(ref Message m)
		{
			//'Handle the button clicks:
			base.WndProc(ref m);

			if( m.Msg == 0x201 ) //WM_LBUTTONDOWN
			{
				this.Select(true,true); 
				this.Focus();
				return;
			}
			switch( m.Msg )
			{
				case 0x0003:  //WM_MOVE 3
					break;
				case 0x0004:
					break;
				case 0x0005:  //WM_SIZE 5
					break;
				case 0x0214:  //WM_SIZING 532
					// The window is being resized or moved.  
					break;
				case 0x0215:  //WM_CAPTURECHANGED 533
					// use this msg to determine that user has stopped sizing or moving
					break;
				case 0x0216:  //WM_MOVING 534
					// This message is sent while the window is being moved.	
					break;
			}
		}
	}
}
