using System;

namespace Evsanor.IIEditor.Framework.Attribute
{
	/// <summary>
	/// Shows a property in the property grid whether or not its class lists it as browsable.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class IsBrowsableAttribute : System.Attribute
	{
	}
}
