/*
 * Turns the XML text of generator-side host requests and responses into their serializable types
 * using XmlSerializer, one method per root type. Neither method lets an exception escape. Any
 * failure shows a message box with the exception text and returns null, so callers must expect
 * null.
 */
using System;

using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

using IIENetModule.PIEHostGenRequests;
using IIENetModule.PIEHostGenResponses;


namespace IIENetModule.Serialization
{
    class IIEGenerateXmlSerializer
    {

        public IIENetModule.PIEHostGenRequests.HostRequests 
            DeserializeHostRequest(string XmlData)
        {
            try
            {
                // Each call builds a fresh reader and serializer over the given string; empty or
                // malformed XML throws and lands in the catch.
                TextReader pieReader = new StringReader(XmlData);
                XmlReader pieXmlReader = XmlReader.Create(pieReader);

                XmlSerializer pieSerializer = new XmlSerializer(typeof(IIENetModule.PIEHostGenRequests.HostRequests));
                return (IIENetModule.PIEHostGenRequests.HostRequests)pieSerializer.Deserialize(pieXmlReader);
            }
            catch (Exception ex)
            {
                // This is modal, so the calling thread waits until the user closes the box before
                // null is returned.
                MessageBox.Show("The following error occurred during Deserialization.\n" +
                    ex.Message);
                return null;
            }
        }

        public IIENetModule.PIEHostGenResponses.HostResponses 
            DeserializeHostResponse(string XmlData)
        {
            try
            {
                TextReader pieReader = new StringReader(XmlData);
                XmlReader pieXmlReader = XmlReader.Create(pieReader);

                XmlSerializer pieSerializer =
                    new XmlSerializer(typeof(IIENetModule.PIEHostGenResponses.HostResponses));
                return (IIENetModule.PIEHostGenResponses.HostResponses)pieSerializer.Deserialize(pieXmlReader);
            }
            catch (Exception ex)
            {
                MessageBox.Show("The following error occurred during Deserialization.\n" +
                    ex.Message);
                return null;
            }
        }

    }
}
