/*
 * Exposes the host-facing module interface and forwards nearly every call to an editor user
 * control, while host messages whose text contains "HostGenRe" go to a separate generator instead.
 * The constructor builds both handlers and registers the proxy as the editor's parent. As a
 * result, the editor's insert requests come back through SendCallback into the delegate stored by
 * SetModuleRequest. SetModuleRequest must therefore run before the editor raises its first
 * request, because invoking a null delegate throws NullReferenceException.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Text;

using IIENetModule.PIEHostRequests;
using IIENetModule.Serialization;


namespace IIENetModule
{
    public class IIENetModuleProxy : IPIENetModule, IIENetModuleParent
    {
        /// <summary>
        /// Host-supplied delegate; it is null until SetModuleRequest runs, and each later call
        /// replaces it rather than combining with it.
        /// </summary>
        private CallbackString moduleRequest;

        private IIENetModuleForm IIEEditorModule;

        private IIENetGenerator IIEGenerateModule;


        public IIENetModuleProxy()
        {
            // Both handlers exist from construction, so every forwarding method can be called at
            // once, though the editor is only placed in a window by CreatePIEWindow.
            InitializeComponent();

        }

 		public string GetMessagingSchemas()
		{
			return "PIE Schemas Version 2";
		}

        public string InitializeModule(string moduleParams)
        {
            return this.IIEEditorModule.InitializeModule(moduleParams);
        }

        public IntPtr CreatePIEWindow(
            IntPtr hWndParent,
            int x,
            int y,
            int width,
            int height)
        {
            return this.IIEEditorModule.CreateIIEWindow(
                hWndParent, x, y, width, height);
        }

        public string ProcessHostMessage(string requestXML)
        {
            // This is a plain substring test on the whole XML text, so both a "HostGenRequests"
            // and a "HostGenResponses" root match, and so would the same letters inside any
            // attribute or text value.
            if (requestXML.Contains("HostGenRe"))
            {
               return IIEGenerateModule.ProcessHostMessage(requestXML);
            }
            else
            {
                return this.IIEEditorModule.ProcessHostMessage(requestXML);
            }
        }

        public string SetContentBlob(string resourceTag, Byte[] resource)
        {
            return this.IIEEditorModule.SetContentBlob(resourceTag, resource);
        }

        public string SetContentFile(string resourceTag, string resourceURI)
        {
            return this.IIEEditorModule.SetContentFile(resourceTag, resourceURI);
        }

        public Byte[] GetContentBlob(string resourceTag)
        {
            return this.IIEEditorModule.GetContentBlob(resourceTag);
        }

        public void Destroy()
        {
            this.IIEEditorModule.Destroy();
        }

        public void SetModuleRequest(CallbackString moduleRequest)
        {
            this.moduleRequest = moduleRequest;
        }
        public void SendCallback(String request)
        {
            this.moduleRequest(request);
        }

        private void InitializeComponent()
        {

            IIEEditorModule = new IIENetModuleForm();
            IIEEditorModule.SetNetModuleParent(this);

            IIEGenerateModule = new IIENetGenerator();

        }

   }

    public class IIENetGenerator
    {
        private IIENetModule.PIEHostGenRequests.HostRequests m_hostRequest;
        private IIENetModule.PIEHostGenResponses.HostResponses m_hostResponse;

        protected static Encoding Encoding = Encoding.Unicode;

        /// <summary>
        /// The path is chosen by substring. Text holding both "HostRequests" and "HostResponses"
        /// takes the request path, and text with neither yields an empty string. A failed
        /// deserialization stores null in the field, since the serializer returns null after
        /// showing its message box.
        /// </summary>
        public string ProcessHostMessage(string requestXML)
        {
            IIEGenerateXmlSerializer pieSerializer = new IIEGenerateXmlSerializer();
            if (requestXML.Contains("HostRequests"))
            {
                m_hostRequest = pieSerializer.DeserializeHostRequest(requestXML);

                return ProcessHostRequest();
            }
            if (requestXML.Contains("HostResponses"))
            {
                m_hostResponse = pieSerializer.DeserializeHostResponse(requestXML);
                return ProcessHostResponse();
            }
            return "";
        }

        private string ProcessHostRequest()
        {
            string response = "";

            return response;
        }

        private string ProcessHostResponse()
        {
            string response = "";

            return response;
        }


    }

}
