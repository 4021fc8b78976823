/*
 * Turns host XML strings into HostRequests or HostResponses objects, and builds the editor's
 * outgoing XML: a response wraps one item in EditorResponses, while a request wraps one item in
 * EditorRequests together with its matching choice name. Each SerializeResponse overload maps one
 * host command to its reply. Create, Load and AddReference ask the host for a content by tag,
 * GetBoolean reports the modified flag, and Save asks for a tag; SerializeResponseTags then
 * answers with the saved item and its references. The only state is the modified flag, which the
 * caller sets and which is read back when the host asks. A failed read shows a message box and
 * returns null, so callers must check for null.
 */
using System;

using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

using IIENetModule.PIEHostRequests;
using IIENetModule.PIEHostResponses;
using IIENetModule.PIEEditorResponses;
using IIENetModule.PIEEditorRequests;


namespace IIENetModule.Serialization
{
    /// <summary>
    /// The editor's messages: reads the host's requests and responses, writes the editor's
    /// responses (EditorResponses) and its own requests to the host (EditorRequests).
    /// </summary>
    class IIEAdapterXmlSerializer
    {
        /// <summary>The content type of the item, the one content the editor saves.</summary>
        private const string ItemContentType = "text/xml";

        /// <summary>
        /// Read back only for a GetBoolean request named IsModified; the class itself never changes
        /// it, so the caller must keep it current.
        /// </summary>
        private bool m_isModified;

        public bool IsModified
        {
            get { return m_isModified; }
            set { m_isModified = value; }
        }

        public IIENetModule.PIEHostRequests.HostRequests 
            DeserializeHostRequest(string XmlData)
        {
            try
            {
                TextReader pieReader = new StringReader(XmlData);
                XmlReader pieXmlReader = XmlReader.Create(pieReader);

                // A new serializer is built on every call; malformed XML or an unexpected root
                // element throws and lands in the catch below.
                XmlSerializer pieSerializer = new XmlSerializer(typeof(IIENetModule.PIEHostRequests.HostRequests));
                return (IIENetModule.PIEHostRequests.HostRequests)pieSerializer.Deserialize(pieXmlReader);
            }
            catch (Exception ex)
            {
                // The error is shown to the user and swallowed; null tells the caller that no
                // request could be read.
                MessageBox.Show("The following error occurred during Deserialization.\n" +
                    ex.Message);
                return null;
            }
        }

        public IIENetModule.PIEHostResponses.HostResponses 
            DeserializeHostResponse(string XmlData)
        {
            try
            {
                TextReader pieReader = new StringReader(XmlData);
                XmlReader pieXmlReader = XmlReader.Create(pieReader);

                XmlSerializer pieSerializer =
                    new XmlSerializer(typeof(IIENetModule.PIEHostResponses.HostResponses));
                return (IIENetModule.PIEHostResponses.HostResponses)pieSerializer.Deserialize(pieXmlReader);
            }
            catch (Exception ex)
            {
                // Same handling as for requests: the message is shown, then null is returned.
                MessageBox.Show("The following error occurred during Deserialization.\n" +
                    ex.Message);
                return null;
            }
        }

        /// <summary>Success.</summary>
        public string SerializeResponse()
        {
            return Response(new TypeSuccess());
        }

        /// <summary>Asks the host for Contents[index]: a content as a blob, a reference as a file.</summary>
        public string SerializeResponse(TypeCommandContents contents, int index)
        {
            // Contents holds mixed objects. A TypeReference is fetched as a file by its tag alone,
            // with a null type; anything else is cast to TypeContent, so an item of another type
            // throws InvalidCastException. An index past the end throws as well.
            object content = contents.Contents[index];
            if (content is IIENetModule.PIEHostRequests.TypeReference)
            {
                return Request(IIENetModule.PIEEditorRequests.ItemsChoiceType.GetFile,
                    ((IIENetModule.PIEHostRequests.TypeReference)content).tag, null);
            }
            IIENetModule.PIEHostRequests.TypeContent blob = (IIENetModule.PIEHostRequests.TypeContent)content;
            return Request(IIENetModule.PIEEditorRequests.ItemsChoiceType.GetContent, blob.tag, blob.type);
        }

        /// <summary>Create/Load: asks for the first content, or says Success when there is none.</summary>
        public string SerializeResponse(IIENetModule.PIEHostRequests.ItemsChoiceType command, TypeCommandContents contents)
        {
            // Null and empty both mean there is nothing to load, so the host gets Success.
            // Otherwise only item 0 is requested here, and later items go through the overload
            // that takes an index.
            if (contents.Contents == null || contents.Contents.Length == 0)
            {
                return SerializeResponse();
            }
            return SerializeResponse(contents, 0);
        }

        /// <summary>AddReference: asks for the reference's variant i as a file.</summary>
        public string SerializeResponse(IIENetModule.PIEHostRequests.ItemsChoiceType command, TypeCommandReferences references, int index)
        {
            // Only the first reference in the command is read, and index picks a variant inside
            // it; for example, index 2 requests References[0].Items[2] by its tag and type.
            IIENetModule.PIEHostRequests.TypeContent variant = references.References[0].Items[index];
            return Request(IIENetModule.PIEEditorRequests.ItemsChoiceType.GetFile, variant.tag, variant.type);
        }

        /// <summary>GetBoolean IsModified gives IsModified; the editor has no other value.</summary>
        public string SerializeResponse(IIENetModule.PIEHostRequests.ItemsChoiceType command, TypeRequestValue request)
        {
            // The name match is exact and case-sensitive, so GetNumber, GetString or any other
            // name falls through to an error item.
            if (command == IIENetModule.PIEHostRequests.ItemsChoiceType.GetBoolean && request.name == "IsModified")
            {
                IIENetModule.PIEEditorResponses.TypePassBooleanValue value = new IIENetModule.PIEEditorResponses.TypePassBooleanValue();
                value.name = request.name;
                value.Value = m_isModified;
                return Response(value);
            }
            TypeError error = new TypeError();
            error.name = request.name;
            error.severity = TypeErrorSeverity.error;
            // The command is written through its enum name; for example, GetString with the name
            // Title gives "No GetString value named Title".
            error.Value = "No " + command + " value named " + request.name;
            return Response(error);
        }

        /// <summary>Save: asks the host for the tag to save the item under.</summary>
        public string SerializeResponse(IIENetModule.PIEHostRequests.ItemsChoiceType command, TypeCommandSimple simple)
        {
            // The tag is left null for the host to supply, and the type says the item is XML.
            return Request(IIENetModule.PIEEditorRequests.ItemsChoiceType.GetTag, null, ItemContentType);
        }

        /// <summary>The saved data: the item under the host's tag (as a blob) and the references it holds.</summary>
        public string SerializeResponseTags(string tag, StringCollection referenceTags)
        {
            TypeSaveContent content = new TypeSaveContent();
            content.tag = tag;
            content.type = ItemContentType;

            // Slot 0 always holds the item itself, followed by one reference per tag; two tags
            // give an array of three, and an empty collection gives one.
            object[] contents = new object[referenceTags.Count + 1];
            contents[0] = content;
            for (int i = 0; i < referenceTags.Count; i++)
            {
                IIENetModule.PIEEditorResponses.TypeReference reference = new IIENetModule.PIEEditorResponses.TypeReference();
                reference.tag = referenceTags[i];
                contents[i + 1] = reference;
            }
            TypeResponseSave save = new TypeResponseSave();
            save.Contents = contents;
            return Response(save);
        }

        /// <summary>The request to let the author pick a resource of the family for the usage.</summary>
        public string SerializeCallbackReferences(string usage, string family)
        {
            TypeSelectReference select = new TypeSelectReference();
            select.usage = usage;
            select.family = family;

            EditorRequests request = new EditorRequests();
            // Items and ItemsElementName are parallel arrays: the choice name at the same position
            // tells the serializer to write the item as SelectReference, so both arrays must match
            // in length and order.
            request.Items = new object[] { select };
            request.ItemsElementName = new IIENetModule.PIEEditorRequests.ItemsChoiceType[] {
                IIENetModule.PIEEditorRequests.ItemsChoiceType.SelectReference };
            return Serialize(request);
        }

        private string Request(IIENetModule.PIEEditorRequests.ItemsChoiceType command, string tag, string type)
        {
            IIENetModule.PIEEditorRequests.TypeContent content = new IIENetModule.PIEEditorRequests.TypeContent();
            content.tag = tag;
            content.type = type;

            EditorRequests request = new EditorRequests();
            request.Items = new object[] { content };
            // The command becomes the element name for the content, so GetContent, GetFile and
            // GetTag share one item type.
            request.ItemsElementName = new IIENetModule.PIEEditorRequests.ItemsChoiceType[] { command };
            return Serialize(request);
        }

        private string Response(object item)
        {
            EditorResponses response = new EditorResponses();
            // Every response carries exactly one item.
            response.Items = new object[] { item };
            return Serialize(response);
        }

        private static string Serialize(object message)
        {
            StringWriter pieWriter = new StringWriter();
            // The serializer is built from the runtime type, so requests and responses each get
            // their own root element and namespace. Because the output goes to a StringWriter, the
            // XML declaration names UTF-16.
            XmlSerializer pieSerializer = new XmlSerializer(message.GetType());
            pieSerializer.Serialize(pieWriter, message);
            return pieWriter.ToString();
        }
    }
}
