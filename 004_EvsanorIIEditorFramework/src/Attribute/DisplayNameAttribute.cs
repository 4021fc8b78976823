using System;

namespace Evsanor.IIEditor.Framework.Attribute
{
	/// <summary>
	/// The name under which the property grid shows a property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DisplayNameAttribute : System.Attribute
	{
		private string mDisplayName;

		public DisplayNameAttribute(string displayName)
		{
			mDisplayName = displayName;
		}

		public string DisplayName
		{
			get { return mDisplayName; }
		}
	}
}
