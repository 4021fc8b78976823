/*
 * Decides which properties of an object a property grid shows. GetProperties asks
 * GetBrowseableProperties for the object's own type and for its direct base type, then appends the
 * base-type entries the own list lacks. A property is shown only when the examined type carries
 * BrowsablePropertiesAttribute. It is wrapped in DisplayNamePropertyDescriptor when it has a
 * DisplayNameAttribute, so the grid shows that label instead of the member name.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms.Design;

using Evsanor.IIEditor.Framework.Attribute;
using System.Windows.Forms;
using DisplayNameAttribute = Evsanor.IIEditor.Framework.Attribute.DisplayNameAttribute;

#endregion

namespace Evsanor.IIEditor.Framework.Serialization 
{
	public class ComponentConverter : System.ComponentModel.ComponentConverter 
	{
		// There are several accessors that return string representations of Objects contained
		// within these Items. Check the custom type converters on the Items for further details
		public ComponentConverter(Type type) : base(type) 
		{
		}

		// Determine browseable properties for this type
		PropertyDescriptorCollection GetBrowseableProperties(Type valueType) 
		{

			// Stays empty when valueType is null or lacks BrowsablePropertiesAttribute, so such a
			// type contributes no properties.
			ArrayList derivedProps = new ArrayList();
			if (valueType != null)
			{
				AttributeCollection attributes = TypeDescriptor.GetAttributes(valueType);
				BrowsablePropertiesAttribute browsable = (BrowsablePropertiesAttribute)attributes[typeof(BrowsablePropertiesAttribute)];
				if (browsable != null)
				{
					PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(valueType); 
					foreach (PropertyDescriptor property in properties)
					{
						IsBrowsableAttribute attr = (IsBrowsableAttribute)property.Attributes[typeof(IsBrowsableAttribute)];
						// A property passes when the type-level attribute lists its name, or when
						// the property itself is marked IsBrowsable.
						if (((browsable != null) && browsable.IsBrowsable(property.Name)) || (attr != null))
						{
							PropertyDescriptor pd;
							// Does this property have a display name assigned?
							System.Attribute attrib = property.Attributes[typeof(DisplayNameAttribute)];
							if (attrib != null)
							{
								pd = new DisplayNamePropertyDescriptor(property);
							}
							else
							{
								pd = property;
							}
							derivedProps.Add(pd);
						}
					}
				}
			}

			PropertyDescriptor[] propArray = new PropertyDescriptor[derivedProps.Count];
			derivedProps.CopyTo(propArray, 0);
			return new PropertyDescriptorCollection(propArray);	
		}

		// interface method implemented to examine any parent classes for browseable properties
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes) 
		{
			// value must be non-null. For a class deriving directly from object, the base type is
			// object, which carries no BrowsablePropertiesAttribute, so it adds nothing.
			PropertyDescriptorCollection parentpdc = GetBrowseableProperties(value.GetType().BaseType);
			PropertyDescriptorCollection mypdc = GetBrowseableProperties(value.GetType()); 
			foreach (PropertyDescriptor p in parentpdc)
			{
				// Own-type descriptors come first, and base ones already present are skipped so a
				// property is not listed twice.
				if (!mypdc.Contains(p))
				{
					mypdc.Add(p);
				}
			}
			return mypdc;	
		}

		/// <summary>
		/// Forwards every value and metadata call to the wrapped descriptor. base(pd) copies its
		/// name and attributes, and DisplayName then searches those attributes.
		/// </summary>
		protected class DisplayNamePropertyDescriptor : PropertyDescriptor 
		{
			protected PropertyDescriptor pd;

			public DisplayNamePropertyDescriptor(PropertyDescriptor pd) : base(pd) 
			{
				this.pd = pd;
			}

			public override void SetValue(Object component, Object value) 
			{
				pd.SetValue(component, value);
			}

			public override object GetValue(Object component) 
			{
				return pd.GetValue(component);
			}

			public override string DisplayName 
			{
				get 
				{
					// Falls back to the wrapped descriptor's name when no DisplayNameAttribute is
					// found.
					foreach (System.Attribute a in this.AttributeArray)
					{
						if (a is DisplayNameAttribute)
						{
							return ((DisplayNameAttribute)a).DisplayName;
						}
					}
					return pd.DisplayName;
				}
			}

			public override Type ComponentType 
			{
				get { return pd.ComponentType; }
			}

			public override Boolean IsReadOnly 
			{
				get { return pd.IsReadOnly; }
			}

			public override Type PropertyType 
			{
				get { return pd.PropertyType; }
			}

			public override bool CanResetValue(Object component) 
			{
				return pd.CanResetValue(component);
			}

			public override void ResetValue(Object component) 
			{
				pd.ResetValue(component);
			}

			public override bool ShouldSerializeValue(Object component) 
			{
				return pd.ShouldSerializeValue(component);
			}
		}
	}
}
