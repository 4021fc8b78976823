/*
 * An attribute that holds a list of property names and answers whether a given name is in it.
 */
using System;
using System.Collections;

namespace Evsanor.IIEditor.Framework.Attribute
{
	/// <summary>
	/// Lists, separated by commas, the names of the properties that may be browsed.
	/// </summary>
	public sealed class BrowsablePropertiesAttribute : System.Attribute
	{
		private ArrayList mProps;

		public ArrayList Properties
		{
			get { return mProps; }
		}

		public BrowsablePropertiesAttribute(string props)
		{
			mProps = new ArrayList();
			// Splitting does not trim, so "A, B" stores " B", and matching is exact and
			// case-sensitive.
			mProps.AddRange(props.Split(','));
		}

		public bool IsBrowsable(string name)
		{
			return mProps.Contains(name);
		}
	}
}
