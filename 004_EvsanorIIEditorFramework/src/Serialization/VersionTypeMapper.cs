/*
 * Rewrites saved item XML to current names by streaming it node by node from a reader to a writer.
 * The version is detected and the matching map chosen. Element names and type attribute values are
 * then renamed while other nodes are copied. When no map fits the version the input is returned
 * unchanged.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Evsanor.IIEditor.Framework.Serialization
{
	public class VersionTypeMapper
	{
		/// <summary>
		/// Built once on first use of the class and shared by all conversions.
		/// </summary>
		private static VersionTypeMap[] _typeMap = VersionMapFactory.Generate();

		public VersionTypeMapper()
		{
		}

		public static string ConvertXml(string inputXml)
		{
			StringReader   xmlStream    = new StringReader(inputXml);
			StringWriter   convertedXml = new StringWriter();

			XmlTextReader  xmlReader    = new XmlTextReader(xmlStream);
			XmlTextWriter  xmlWriter    = new XmlTextWriter(convertedXml);

			xmlReader.XmlResolver = null;

			bool           checkRead    = false;
			bool           emptyElement = false;
			string         attrName     = string.Empty;
			string         newValue     = string.Empty;

			//This won't work on the 1.0 version items because they did not have a
			//version file.  To get around this, we'll go ahead and insert the correct
			//tag in our detection
			string         version      = "1.0";
			
			// Documents starting with <Composite are taken as 1.0 without parsing; others are
			// parsed fully to read their stored version.
			if (! inputXml.StartsWith("<Composite"))
				version = FindVersion (inputXml);

			VersionTypeMap map = FindMapByVersion(version);

			if (null == map)
				return inputXml;

			// WriteNode already advances the reader past the node it copied, so checkRead makes
			// the next pass handle the current node instead of reading again.
			while (checkRead || xmlReader.Read())
			{
				checkRead = false;
				switch(xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						// An empty element such as <A/> has no EndElement node; it is closed below.
						emptyElement = xmlReader.IsEmptyElement;
						// Label elements become ID, and the break skips their attributes.
						if (xmlReader.Name == "Label")
						{
							xmlWriter.WriteStartElement("ID");
							break;
						}
						else if (map.Elements[xmlReader.Name] != null)
						{
							xmlWriter.WriteStartElement(map.Elements[xmlReader.Name]);
						}
						else
						{
							xmlWriter.WriteStartElement(xmlReader.Name);
						}
						
						for(int i=0;i<xmlReader.AttributeCount;i++)
						{
							xmlReader.MoveToAttribute(i);
							// Attribute names pass through unchanged; only a type attribute whose
							// value is a key in the map gets the mapped value.
							ResolveAttribute(map, xmlReader.Name, xmlReader.Value, out attrName, out newValue);
							xmlWriter.WriteAttributeString(attrName, newValue);
						}

						break;

					case XmlNodeType.EndElement :
						xmlWriter.WriteEndElement();
						break;

					// Whitespace is dropped, so the output carries no indentation.
					case XmlNodeType.Whitespace :
						break;

					case XmlNodeType.SignificantWhitespace :
					default:
						xmlWriter.WriteNode(xmlReader, true);
						checkRead = true;
						break;
				}
				if (emptyElement)
				{
					xmlWriter.WriteEndElement();
					emptyElement = false;
				}
			}

			return convertedXml.GetStringBuilder().ToString();
		}

		private static void ResolveAttribute(VersionTypeMap currentMap, string attrName, string attValue, out string attrNewName, out string attrNewValue)
		{
			attrNewName = attrName;
			attrNewValue = attValue;

			if (attrName == "type" && currentMap.Types[attValue] != null)
				attrNewValue = currentMap.Types[attValue];

		}

		private static string FindVersion (string inputXml)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(inputXml);

			// UpdatedVersion is preferred over CreatedVersion; a document with neither counts as
			// 2.0, which has no map and so is left as it is.
			XmlNode versionNode = doc.SelectSingleNode("//UpdatedVersion");
			if (null == versionNode)
				versionNode = doc.SelectSingleNode("//CreatedVersion");

			if (null == versionNode)
				return "2.0";		//2.0 doesn't store the version# in the prop bag.

			return versionNode.InnerText;
		}

		private static VersionTypeMap FindMapByVersion (string versionNumber)
		{
			for (int i=0;i<_typeMap.Length;i++)
			{
				if (_typeMap[i].Version == versionNumber)
					return _typeMap[i];
			}

			return null;
		}
	}
}
