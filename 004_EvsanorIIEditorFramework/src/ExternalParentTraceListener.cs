/*
 * Forwards Trace output to the host through LogNote, tagged with a module name and a category.
 */
using System.Diagnostics;
using VTSExternalItem;

namespace Evsanor.IIEditor.Framework
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ExternalParentTraceListener : DefaultTraceListener
	{
		private string mModuleName;
		private INCSExternalParent mParent;

		public ExternalParentTraceListener(string moduleName, INCSExternalParent parent) : base() 
		{
			mParent = parent;
			mModuleName = moduleName;
			// Registering in the constructor means creating an instance starts forwarding all
			// Trace output; Dispose removes it again.
			System.Diagnostics.Trace.Listeners.Add(this);
		}

		public override void WriteLine(string message)
		{
			object[] args = {message} ;
			// Messages without a category are sent as General Message.
			mParent.LogNote(mModuleName, "General Message", ref args);
		}

		public override void WriteLine(string message, string category)
		{
			object[] args = {message};
			mParent.LogNote(mModuleName, category, ref args);
		}

		protected override void Dispose(bool disposing)
		{
			System.Diagnostics.Trace.Listeners.Remove(this);
			base.Dispose (disposing);
		}
	}
}
