/*
 * Builds the table of rename maps used to convert older saved item XML, which holds a single map
 * for version 1.0.
 */
using System;

namespace Evsanor.IIEditor.Framework.Serialization
{
	public class VersionMapFactory
	{
		public static VersionTypeMap[] Generate()
		{
			// The array is searched in order by version string, so the first map with a given
			// version wins.
			VersionTypeMap[] list = new VersionTypeMap[1];
			list[0] = generateVersion1Map();
			return list;
		}

		private static VersionTypeMap generateVersion1Map()
		{
			VersionTypeMap typeMap = new VersionTypeMap();

			typeMap.Version = "1.0";

			// Elements map old element names to new ones; Types map old assembly-qualified type
			// names, as found in type attributes, to current ones. Keys are the old names, and
			// NameValueCollection joins values with a comma if a key is added twice, so each old
			// name must appear once.
			typeMap.Elements.Add("CompositeExternalItem", "TestQuestion");
			typeMap.Elements.Add("DragDropOrderedList", "DragDropListComponent");
			typeMap.Elements.Add("TextComponent", "FormattedTextComponent");
			typeMap.Elements.Add("ImageComponent", "GraphicComponent");

			typeMap.Types.Add("Evsanor.Certs.IIEItem.CompositeExternalItem, Evsanor.Certs.IIEItem", "Evsanor.IIEditor.Framework.TestQuestion, Evsanor.IIEditor.Framework");
			typeMap.Types.Add("Evsanor.Certs.ItemEditor.Components.ListOption, ItemComponents", "Evsanor.IIEditor.Components.ListOption, Evsanor.IIEditor.Components");
			typeMap.Types.Add("Evsanor.Certs.ItemEditor.Components.ResponseLabel, ItemComponents", "Evsanor.IIEditor.Components.ResponseLabel, Evsanor.IIEditor.Components");
			typeMap.Types.Add("Evsanor.Certs.ItemEditor.Components.DragDropOrderedList, ItemComponents", "Evsanor.IIEditor.Components.DragDropListComponent, Evsanor.IIEditor.Components");
			typeMap.Types.Add("Evsanor.Certs.ItemEditor.Components.ImageComponent, ItemComponents", "Evsanor.IIEditor.Components.GraphicComponent, Evsanor.IIEditor.Components");
			typeMap.Types.Add("Evsanor.Certs.ItemEditor.Components.TextComponent, ItemComponents", "Evsanor.IIEditor.Components.FormattedTextComponent, Evsanor.IIEditor.Components");
			
			return typeMap;
		}
	}
}
