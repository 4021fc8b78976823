/*
 * Turns a TestQuestion into an XML string for export. It writes the
 * item/questioninterop/presentation/flow nesting itself, and then each ComponentBase child writes
 * its own XML inside flow, using the export format given to the constructor.
 */
using System.IO;
using System.Text;
using System.Xml;
using Evsanor.IIEditor.Framework;

namespace Evsanor.IIEditor.Framework.Serialization
{
	public class ExportXmlSerializer
	{
		/// <summary>
		/// Default encoding for component xml streaming
		/// </summary>
		static public Encoding Encoding = Encoding.ASCII;

        /// <summary>
        /// Passed to every child component's ExportXml call.
        /// </summary>
        string _exportFormat = string.Empty;

		public ExportXmlSerializer(string exportFormat)
		{
            _exportFormat = exportFormat;
		}

		public string Serialize(Evsanor.IIEditor.Framework.TestQuestion component)
		{
			StringWriter writer = new StringWriter();
            // Writes into an in-memory StringWriter, so no XML declaration is emitted, and the
            // result is returned as a string.
            XmlTextWriter xwriter = new XmlTextWriter(writer);

            xwriter.WriteStartElement("item");
            xwriter.WriteAttributeString("title", "Converted IIE Item");
            xwriter.WriteStartElement("questioninterop");
            WriteItemPresentation(component, xwriter);
            xwriter.WriteEndElement();
            xwriter.WriteEndElement();

            return writer.GetStringBuilder().ToString();
		}

        public void WriteItemPresentation(TestQuestion component, XmlTextWriter writer)
        {
            writer.WriteStartElement("presentation");
            writer.WriteAttributeString("label", component.DisplayName);
            writer.WriteStartElement("flow");
            // Children are exported in the Controls collection's order. Controls that are not
            // ComponentBase are skipped.
            foreach (System.Windows.Forms.Control control in component.Controls)
            {
                ComponentBase part = control as ComponentBase;
                if (part != null)
                    part.ExportXml(_exportFormat, true, writer);
            }
            // Closes flow and then presentation, in reverse order of opening.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
	}
}
