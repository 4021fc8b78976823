/*
 * Pairs a version string with two rename tables, old to new: type names and element names.
 */
using System;
using System.Collections.Specialized;

namespace Evsanor.IIEditor.Framework.Serialization
{
	public class VersionTypeMap
	{
		public string Version = string.Empty;
		public NameValueCollection Types = new NameValueCollection();
		public NameValueCollection Elements = new NameValueCollection();
	}
}
