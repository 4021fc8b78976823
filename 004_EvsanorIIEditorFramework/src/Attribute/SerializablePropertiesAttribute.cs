using System;
using System.Collections;

namespace Evsanor.IIEditor.Framework.Attribute
{
	/// <summary>
	/// Lists, separated by commas, the names of the properties that are saved with the item.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public sealed class SerializablePropertiesAttribute : System.Attribute
	{
		private ArrayList mProps;

		public ArrayList Properties
		{
			get { return mProps; }
		}

		public SerializablePropertiesAttribute(string props)
		{
			mProps = new ArrayList();
			mProps.AddRange(props.Split(','));
		}

		public bool ShouldSerialize(string name)
		{
			return mProps.Contains(name);
		}
	}
}
