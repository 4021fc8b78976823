using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;


namespace Evsanor.IIEditor.Framework.Serialization
{
	/// <summary>
	/// Custom convertor for interations such as Hotspots, used to aid representation in
	/// the Designer.
	/// </summary>
	[ComVisible(false)]
	public class ItemsTypeConverter : CollectionConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
		{
			if (type == typeof(string))
			{
				if (value is System.Collections.ICollection)
				{
					int count = ((System.Collections.ICollection)value).Count;
					return (count + ((count == 1) ? " item" : " items"));
				}
				
			}
			return base.ConvertTo(context, culture, value, type);
		}
	}
}
