/*
 * Converts component trees to XML and back. On writing, every object becomes an element with a
 * type attribute of the form "Namespace.Type, AssemblyName". Nested ComponentBase controls go
 * under a Controls element, and the chosen properties become child elements holding list items,
 * base64 JPEG images, nested components written in place, invariant-culture strings from a
 * TypeConverter, or base64 BinaryFormatter data. On reading, a component is created from the type
 * attribute or filled in place, and each child element is matched to a property by name and
 * decoded along the same branches. Problems that are found are mostly collected in the caller's
 * errors list; the string-based Deserialize wraps any exception in an ApplicationException.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Accommodation;
using Evsanor.IIEditor.Framework.Attribute;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Evsanor.IIEditor.Framework.Serialization
{
    public class IIEditorXmlSerializer
    {
		/// <summary>
		/// Mutable and shared by every caller: ComponentBase uses it when testDriver is false, and
		/// so does Base64Converter. ASCII turns every non-ASCII character into '?' when encoding.
		/// </summary>
		public static Encoding Encoding = Encoding.ASCII;
		
        /// <summary>
        /// Filter for TypeDescriptor.GetProperties. Properties without a DesignOnly attribute get
        /// the default, which is No, so only properties explicitly marked design-only are dropped.
        /// </summary>
        private static readonly System.Attribute[] propertyAttributes = new System.Attribute[] { DesignOnlyAttribute.No };
        private static readonly System.Collections.ArrayList excludeProps;
        
        /// <summary>
        /// Properties with these names are never written, whatever their attributes say.
        /// </summary>
        static IIEditorXmlSerializer()
        {
            excludeProps = new System.Collections.ArrayList();
			excludeProps.Add("DataBindings");
			excludeProps.Add("Cursor");
        }

        public IIEditorXmlSerializer()
        {
        }

        /// <summary>
        /// The root element is named after the type's short name and appended directly to the new
        /// document.
        /// </summary>
        public string Serialize(object component)
        {
            XmlDocument doc = new XmlDocument();
            this.Serialize(doc, component);

            return doc.OuterXml;
        }

        /// <summary>
        /// Malformed XML, a missing type attribute or a failure while creating the object all
        /// surface as one ApplicationException with the cause as its inner exception; errors may
        /// already hold entries by then.
        /// </summary>
        public object Deserialize(string data, ArrayList errors)
        {
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(data);
				return Deserialize(doc.DocumentElement, errors);
			}
			catch(Exception ex)
			{
				throw new ApplicationException("Invalid item data", ex);
			}
        }

        /// <summary>
        /// Fills an existing object instead of creating one; LoadXml exceptions propagate unwrapped
        /// here.
        /// </summary>
        public void Deserialize(object component, string data, System.Collections.ArrayList errors)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(data);
            this.Deserialize(component, doc.DocumentElement, errors);
        }

        private object Deserialize(XmlNode node, System.Collections.ArrayList errors)
        {
            XmlAttribute attrib = node.Attributes["type"];

            // A new instance is created from the type attribute, and errors are passed on so
            // creation problems are recorded there.
            object component = ComponentHelper.CreateComponent(attrib.Value, errors);
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name.Equals("Controls")) // this.Controls collection
                {
                    Control cControl = component as Control;
                    if (cControl == null)
                    {
                        // The whole Controls subtree is skipped, and the remaining children are
                        // still read.
                        errors.Add("Controls collection is defined only for control object");
                        continue;
                    }

                    foreach (XmlNode childControlNode in child.ChildNodes)
                    {
                        // Child elements that do not produce a Control are dropped without an
                        // error entry.
                        Control cChildControl = Deserialize(childControlNode, errors) as Control;
                        if (cChildControl != null)
                        {
                            cControl.Controls.Add(cChildControl);
                        }
                    }

                    continue;
                }

                // read normal properties
                ReadProperty(child, component, errors);
            }
            return component;
        }

        private void Deserialize(object component, XmlNode node, System.Collections.ArrayList errors)
        {
            XmlAttribute attrib = node.Attributes["type"];

            // The type attribute is only required to be present; its value is not compared with
            // the object's actual type.
            if (null == attrib)
            {
                errors.Add("Element is missing required type attribute");
                return;
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name.Equals("Controls")) // this.Controls collection
                {
                    if (!(component is Control))
                    {
                        errors.Add("Controls collection is defined only for control object");
                        continue;
                    }

                    foreach (XmlNode childControlNode in child.ChildNodes)
                    {
                        Control cChildControl = Deserialize(childControlNode, errors) as Control;
                        if (cChildControl != null)
                        {
                            ((Control)component).Controls.Add(cChildControl);
                        }
                    }
                }
                else
                {
                    // read normal properties
                    ReadProperty(child, component, errors);
                }
            }
        }

        private void ReadProperty(XmlNode node, object instance, System.Collections.ArrayList errors)
        {
            // Elements whose name matches no property are ignored without an error entry.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(instance)[node.Name];
            if (null == pd)
                return;

            IList list = pd.GetValue(instance) as IList;
            // Collections are filled through their existing instance and never replaced, so items
            // already in the list stay and the loaded items are appended after them.
            if (list != null)
            {
                foreach (XmlNode itemNode in node.ChildNodes)
                {
                    list.Add(Deserialize(itemNode, errors));
                }

                return;
            }

            object value = null;
            
            string text = node.InnerText;

            // An element with no text keeps the property's current value; InnerText includes the
            // text of descendants, so a nested component whose properties carry text still gets
            // past this check.
            if (text == string.Empty)
                return;

            XmlAttribute attrib = node.Attributes["type"];
            if (null != attrib)
            {
                // The current value is filled in place and then set back; a nested object is never
                // recreated.
                value = pd.GetValue(instance);
                Deserialize(value, node, errors);
            }
            else if (pd.PropertyType == typeof(Image))
            {
                // The text is the base64 JPEG written by the Image overload of Serialize.
                MemoryStream stream = new MemoryStream(Convert.FromBase64String(text));
                stream.Position = 0;
                // A decoded copy: Mono draws no JPEG read from a stream on screen.
                value = new Bitmap(Image.FromStream(stream));
            }
            else
            {
                try
                {
                    TypeConverter conv = TypeDescriptor.GetConverter(pd.PropertyType);
                    // Both directions are required, the same test WriteProperty applies, so only
                    // values written as plain strings are read as plain strings; invariant culture
                    // keeps numbers independent of machine settings.
                    if (GetConversionSupported(conv, typeof(string)))
                    {
                        value = conv.ConvertFromInvariantString(text);
                    }
                    else if (text.GetType().IsSerializable)
                    {
                        // if the returned text is not "ASCII" Chance is that is serialized object
                        MemoryStream ms = new MemoryStream(Convert.FromBase64String(text));
                        try
                        {
                            StreamReader sr = new StreamReader(ms);
                            sr.ReadToEnd();
                            // ReadToEnd moves the stream to its end, so the position must return
                            // to 0 before the formatter reads.
                            ms.Position = 0;
                            BinaryFormatter bFormatter = new BinaryFormatter();
                            // Simple assembly style matches assemblies by name and ignores their
                            // version; the binder decides which type each serialized name maps to.
                            bFormatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                            bFormatter.Binder = new DeserializationBinder();

                            value = bFormatter.Deserialize(ms);
                        }
                        finally
                        {
                            if (ms != null)
                            {
                                ms.Dispose();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // After any conversion or decoding failure the property gets a fresh instance,
                    // built by its parameterless constructor; an exception thrown from here is not
                    // caught.
                    value = pd.PropertyType.Assembly.CreateInstance(pd.PropertyType.FullName);
                }     
            }

            // Runs on every path that reaches it, so the decoded value, the refilled object or the
            // fallback instance is always stored.
            pd.SetValue(instance, value);
        }

        /// <summary>
        /// With createChild false the type attribute, Controls and properties are added to parent
        /// itself. WriteProperty uses this so that a component-valued property element also serves
        /// as that component's element.
        /// </summary>
        private void Serialize(XmlNode parent, object value, bool createChild)
        {
            XmlDocument doc = parent as XmlDocument;
            if (null == doc)
                doc = parent.OwnerDocument;

            XmlNode node = createChild ? doc.CreateElement(value.GetType().Name) : parent;

            XmlAttribute attrib = doc.CreateAttribute("type");

            Type t = value.GetType();
            // The assembly part holds only the simple name, with no version or key, which matches
            // how ComponentHelper receives it on reading.
            attrib.Value = t.FullName + ", " + t.Assembly.GetName().Name;
            node.Attributes.Append(attrib);

            Control control = value as Control;
            if (control != null && control.Controls.Count > 0)
            {
                XmlNode childControlsNode = null;

                foreach (Control ctrl in control.Controls)
                {
                    // Only ComponentBase children are written, and the Controls element is created
                    // on the first one, so a control with no such children gets no empty Controls
                    // element.
                    if (ctrl is ComponentBase)
                    {
                        // create "Controls" node on-demand
                        if (childControlsNode == null)
                        {
                            childControlsNode = doc.CreateElement("Controls");
                            node.AppendChild(childControlsNode);
                        }

                        this.Serialize(childControlsNode, ctrl);
                    }
                }
            }

            // Properties are written after the Controls element; the readers handle children in
            // any order.
            WriteProperties(TypeDescriptor.GetProperties(value, propertyAttributes), node, value);

            // The node is attached to its parent only once it has been fully built.
            if (createChild)
                parent.AppendChild(node);
        }

        private void Serialize(XmlNode parent, object value)
        {
            Serialize(parent, value, true);
        }

        private void WriteProperties(PropertyDescriptorCollection props, XmlNode node, object value)
        {
            // The base-type lookup also searches further ancestors, so a subclass is checked
            // against its own list and the nearest list above its base type.
            Evsanor.IIEditor.Framework.Attribute.SerializablePropertiesAttribute baseAttr = 
                System.Attribute.GetCustomAttribute(value.GetType().BaseType, 
                    typeof(Evsanor.IIEditor.Framework.Attribute.SerializablePropertiesAttribute), true) 
                    as Evsanor.IIEditor.Framework.Attribute.SerializablePropertiesAttribute;
            Evsanor.IIEditor.Framework.Attribute.SerializablePropertiesAttribute thisAttr = 
                System.Attribute.GetCustomAttribute(value.GetType(), 
                    typeof(Evsanor.IIEditor.Framework.Attribute.SerializablePropertiesAttribute), true) 
                    as Evsanor.IIEditor.Framework.Attribute.SerializablePropertiesAttribute;

            foreach (PropertyDescriptor prop in props)
            {
                // do not store "Controls" property in the XML collection, since all controls are stored
                // inside of this.Controls node
                if (prop.Name == "Controls")
                    continue;

                // With no attribute on the type or its ancestors, every filtered property is a
                // candidate, but Hidden ones are skipped because shouldSerialize is false.
                if(thisAttr == null) // no attributes!
                {
                    WriteProperty(node, prop, value, false);
                }
                else if(thisAttr.ShouldSerialize(prop.Name) || 
                    (baseAttr != null && baseAttr.ShouldSerialize(prop.Name)))
                {
                    // A listed property is written even when its serialization visibility is
                    // Hidden.
                    WriteProperty(node, prop, value, true);
                }
            }
        }

        private void WriteProperty(XmlNode node, PropertyDescriptor prop, object component, bool shouldSerialize)
        {
            if (null == prop)
                return;

            if (null == component)
                return;

            if (excludeProps.Contains(prop.Name))
                return;

            // The attribute collection returns the default, Visible, when the property has no such
            // attribute, so this lookup is not null.
            DesignerSerializationVisibilityAttribute serAttrib = (DesignerSerializationVisibilityAttribute)prop.Attributes[typeof(DesignerSerializationVisibilityAttribute)];
            if (  DesignerSerializationVisibility.Hidden == serAttrib.Visibility && !shouldSerialize)
                return;

            object value = prop.GetValue(component);

            // Null values are not written at all, so on reading the property keeps whatever the
            // constructor set.
            if (null == value)
                return;
            
            XmlNode child = node.OwnerDocument.CreateElement(prop.Name);
            // The element is added before the value's kind is checked, so a value that matches no
            // branch below leaves an empty element, which ReadProperty skips.
            node.AppendChild(child);

            TypeConverter converter = TypeDescriptor.GetConverter(value);

            // The order of the checks matters: a list is written item by item even if it is also a
            // Component or convertible to a string.
            if (value is IList)
            {
                Serialize(child, value as IList);
            }
            else if (value is Image)
            {
                Serialize(child, value as Image);
            }
            else if (value is Component)
            {
                // The component is written into the property's own element, so ReadProperty sees
                // the type attribute and fills the existing object.
                Serialize(child, value as Component, false);
            }
            else if (GetConversionSupported(converter, typeof(string)))
            {
                child.InnerText = converter.ConvertToInvariantString(value);
            }
            else if (value.GetType().IsSerializable)
            {
                // if none of the type we care this save value as serialized object
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    // Matches the simple assembly style used on reading.
                    bFormatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

                    bFormatter.Serialize(ms, value);

                    // set text of the node
                    child.InnerText = System.Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        private void Serialize(XmlNode node, IList coll)
        {
            // Each item becomes a child element with its own type attribute, which the list branch
            // of ReadProperty turns back into an object.
            foreach (object val in coll)
                this.Serialize(node, val);
        }

        private void Serialize(XmlNode node, Image image)
        {
            MemoryStream stream = new MemoryStream();
            // Images are always stored as JPEG, whatever their source format, so the data is lossy
            // and transparency is not kept.
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            node.InnerText = Convert.ToBase64String(stream.ToArray());
        }

        private bool GetConversionSupported(TypeConverter converter, Type conversionType)
        {
            // A converter must convert both from and to the type; one direction alone does not
            // count.
            return converter.CanConvertFrom(conversionType) && converter.CanConvertTo(conversionType);
        }

        #region Base64Converter - helper class for deserialization
        /// <summary>
        /// A formatter converter in which every conversion returns a default value, except Convert
        /// to a Type, which returns the base64 form of the value's text.
        /// </summary>
        internal class Base64Converter : IFormatterConverter
        {
            #region IFormatterConverter Members

            public ulong ToUInt64(object value)
            {
                return 0;
            }

            public sbyte ToSByte(object value)
            {
                return 0;
            }

            public double ToDouble(object value)
            {
                return 0;
            }

            public DateTime ToDateTime(object value)
            {
                return new DateTime();
            }

            public float ToSingle(object value)
            {
                return 0;
            }

            public bool ToBoolean(object value)
            {
                return false;
            }

            public int ToInt32(object value)
            {
                return 0;
            }

            public ushort ToUInt16(object value)
            {
                return 0;
            }

            public short ToInt16(object value)
            {
                return 0;
            }

            public string ToString(object value)
            {
                return null;
            }

            public byte ToByte(object value)
            {
                return 0;
            }

            public char ToChar(object value)
            {
                return '\0';
            }

            public long ToInt64(object value)
            {
                return 0;
            }

            public decimal ToDecimal(object value)
            {
                return 0;
            }

            public uint ToUInt32(object value)
            {
                return 0;
            }

            public object Convert(object value, TypeCode typeCode)
            {
                return null;
            }

            object System.Runtime.Serialization.IFormatterConverter.Convert(object value, Type type)
            {
                // Uses the serializer's Encoding field: with ASCII, the value "AB" becomes the
                // bytes 65 and 66 and then "QUI=".
                return System.Convert.ToBase64String(Encoding.GetBytes(value.ToString()));
            }
            #endregion
        }
        #endregion
    }
}
