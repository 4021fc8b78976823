using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// A designer that hears the clicks on its control's parts (its child controls, theirs, and so
	/// on), as Windows hands them to it: Mono's designer hands them to no designer, and hooks a
	/// control's children alone. The parts are hooked for their mouse messages; their other
	/// messages (paint, keys, focus) go back to them, and they are let go with the designer.
	/// </summary>
	public class ComponentPartsDesigner : ControlDesigner
	{
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			HookParts(Control, true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && Control != null)
				HookParts(Control, false);
			base.Dispose(disposing);
		}

		private void HookParts(Control parent, bool hook)
		{
			if (hook)
				HookChildControls(parent);
			else
				UnhookChildControls(parent);
			foreach (Control part in parent.Controls)
				HookParts(part, hook);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.HWnd != Control.Handle && (m.Msg < 0x200 || m.Msg > 0x20D))
			{
				Control part = Control.FromHandle(m.HWnd);
				UnhookChildControls(part.Parent);
				part.WindowTarget.OnMessage(ref m);
				HookChildControls(part.Parent);
				return;
			}
			base.WndProc(ref m);
		}
	}
}
