/*
 * Hosts an ActiveX control created from the class ID string it is given.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Evsanor.IIEditor.Framework;

namespace Evsanor.IIEditor.Framework.Browser
{
	public class AxControl : AxHost
	{
		public AxControl(string strCLSID): base(strCLSID)   
		{
		}
    }
}
