using System;

namespace Evsanor.IIEditor.Framework.Browser
{
	/// <summary>
	/// An item that shows a page; StateLoader reads its start data.
	/// </summary>
	public class BrowserItem
	{
		/// <summary>
		/// Gives the value with the variables it names (%NAME%) replaced by their values.
		/// </summary>
		public string ReplaceVariable(string value)
		{
			return Environment.ExpandEnvironmentVariables(value);
		}
	}
}
