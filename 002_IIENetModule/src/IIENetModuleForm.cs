/*
 * Hosts an item editor inside a user control and turns host XML messages into calls on it,
 * answering each with XML built by the adapter serializer. Create and Load requests store the
 * content list, and each later SetContentBlob or SetContentFile call returns the response for the
 * next content until the list is used up. Insert messages that the editor posts to this control's
 * window record a usage and family, then send a reference request to the host through the parent.
 * An AddReference reply is acted on only when it matches that usage and family; its tag is kept,
 * and later host responses are answered with all kept tags.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Specialized;


using IIENetModule.PIEHostRequests;

using Evsanor.IIEditor;



namespace IIENetModule
{
    public class IIENetModuleForm : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The editor posts these to the handle given by SetParentWnd; WndProc routes all three to
        /// ProcessCallback.
        /// </summary>
        private const int PM_PIEEDITOR_INSERT_GIF = 1025;
        private const int PM_PIEEDITOR_INSERT_WAV = 1026;
        private const int PM_PIEEDITOR_INSERT_AVI = 1027;
       
        private ItemEditor m_itemEditor;
        private IIENetModule.PIEHostRequests.HostRequests m_hostRequest;
        private IIENetModule.PIEHostResponses.HostResponses m_hostResponse;
        /// <summary>
        /// Written only by ProcessCallback and compared in AddReference; both stay null until the
        /// first insert message, so an earlier AddReference is ignored unless its usage and family
        /// are also absent.
        /// </summary>
        private string m_FamilyReference;
        private string m_UsageReference;
        private IIENetModule.PIEHostRequests.TypeCommandContents m_commandContents;

        /// <summary>
        /// Count comes from Create/Load, and the index starts at 1 there. With 3 contents: each of
        /// the first two content calls answers for index 1, then 2, and advances to 3; the third
        /// call gets the plain response.
        /// </summary>
        private int m_contentCount;
        private int m_contentIndex;

        private IIENetModuleParent _NetModuleParent;
        /// <summary>
        /// Grows with each accepted AddReference for the control's lifetime and is sent whole in
        /// every ProcessHostResponse reply.
        /// </summary>
        private StringCollection m_ReferenceTags = new StringCollection();

        protected static Encoding Encoding = Encoding.Unicode;

		
		 public IIENetModuleForm()
        {
            InitializeComponent();
        }

        #region Interface to Message

        /// <summary>
        /// moduleParams is not read; the reply is the serializer's default response.
        /// </summary>
        public string InitializeModule(string moduleParams)
        {
            IIENetModule.Serialization.IIEAdapterXmlSerializer pieSerializer =
                new IIENetModule.Serialization.IIEAdapterXmlSerializer();
            return pieSerializer.SerializeResponse();
        }

        public IntPtr CreateIIEWindow(
            IntPtr hWndParent,
            int x,
            int y,
            int width,
            int height)
        {
            // Bounds are in the parent's client coordinates; the editor is added before its
            // configuration is loaded and it is docked.
            this.Bounds = new Rectangle(x, y, width, height);
            this.Controls.Add(m_itemEditor);

            // Configuration.xml must sit beside the executable; if it is missing, File.OpenText
            // throws and the exception leaves this method before any handle is returned.
            string configPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\Configuration.xml";
            using (StreamReader configReader = File.OpenText(configPath))
            {
                m_itemEditor.ConfigurationXml = configReader.ReadToEnd();
            }

            m_itemEditor.Dock = DockStyle.Fill;
            // Gives the editor this control's handle, which is how its insert messages reach
            // WndProc.
            m_itemEditor.SetParentWnd(this.Handle);
            this.Show();
            return this.Handle;
        }

        public string ProcessHostMessage(string requestXML)
        {
            IIENetModule.Serialization.IIEAdapterXmlSerializer pieSerializer = 
                new IIENetModule.Serialization.IIEAdapterXmlSerializer();
            // A message containing both markers takes the request path; one with neither gets an
            // empty string.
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
            else
            {
                return "";
            }
        }

        public string SetContentBlob(string resourceTag, Byte[] resource)
        {
            // resourceTag is ignored; the bytes are decoded as UTF-16 through ArrayToString, so an
            // undecodable array sets the item data to an empty string.
            string resourceString = ArrayToString(resource);
            m_itemEditor.ItemData = resourceString;

               IIENetModule.Serialization.IIEAdapterXmlSerializer pieSerializer =
                new IIENetModule.Serialization.IIEAdapterXmlSerializer();
            // Answers the next pending content from Create/Load and advances the index; once all
            // are delivered, only the plain response is returned.
            if (m_contentIndex < m_contentCount)
            {
                return pieSerializer.SerializeResponse(m_commandContents, m_contentIndex++);
            }
            else
            {
                return pieSerializer.SerializeResponse();
            }
        }

        public string SetContentFile(string resourceTag, string resourceURI)
        {
            // The file is attached under the family from the last insert message, not under
            // resourceTag.
            m_itemEditor.AddFileReference(m_FamilyReference, resourceURI);

            IIENetModule.Serialization.IIEAdapterXmlSerializer pieSerializer =
               new IIENetModule.Serialization.IIEAdapterXmlSerializer();
            if (m_contentIndex < m_contentCount)
            {
                return pieSerializer.SerializeResponse(m_commandContents, m_contentIndex++);
            }
            else
            {
                return pieSerializer.SerializeResponse();
            }
        }

        public Byte[] GetContentBlob(string resourceTag)
        {
            String itemData = m_itemEditor.ItemData;
            // Reading the item clears the modified flag, so a GetBoolean/GetNumber/GetString right
            // after reports it as unmodified.
            m_itemEditor.IsModified = false;
            UnicodeEncoding encoding = new UnicodeEncoding();
            // UTF-16 little-endian without a byte-order mark, matching what SetContentBlob
            // decodes.
            return encoding.GetBytes(itemData);
        }

        public void Destroy()
        {
            // The editor is disposed first, then this control; no other method should be called
            // afterwards.
            m_itemEditor.Dispose();
            this.Dispose();
        }

        #endregion

        #region Component Implementation

        private void InitializeComponent()
        {
                m_itemEditor = new ItemEditor();
                if (m_itemEditor == null)
                    MessageBox.Show("Editor Not Created");
        }

        #endregion

        #region Processing

        private string ProcessHostRequest()
        {
            String result = "";

            IIENetModule.Serialization.IIEAdapterXmlSerializer pieSerializer =
                   new IIENetModule.Serialization.IIEAdapterXmlSerializer();

            // Only the first element is examined, and Items[0] is cast to the type matching that
            // kind, so a mismatched item throws InvalidCastException.
            switch (m_hostRequest.ItemsElementName[0])
            {
                case ItemsChoiceType.AddReference:

                    IIENetModule.PIEHostRequests.TypeCommandReferences pieReferences =
                        (IIENetModule.PIEHostRequests.TypeCommandReferences)m_hostRequest.Items[0];

                    // Accepts the reply only when its usage and first reference's family equal
                    // those set by the last insert message; otherwise the result stays empty.
                    if ((pieReferences.usage == m_UsageReference) &&
					(pieReferences.References[0].family == m_FamilyReference))
					{
					// The tag is stored before the type scan, so it is kept even when no item has
					// an accepted media type.
					m_ReferenceTags.Add(pieReferences.References[0].tag);

                        switch (m_FamilyReference)
                    {
                        case "audio":
                            // Each family case takes the first item whose type is in its list; the
                            // inner break leaves the loop, and the outer break leaves the family
                            // switch. For example, items [image/tiff, image/png, image/gif] give i
                            // = 1.
                            for (int i = 0; i < pieReferences.References[0].Items.Length; i++)
                            {
                                if (pieReferences.References[0].Items[i].type == "audio/mpeg" ||
                                    pieReferences.References[0].Items[i].type == "audio/wav")
                                {
                                    result = pieSerializer.SerializeResponse
                                              (m_hostRequest.ItemsElementName[0], pieReferences, i);
                                    break;
                                }
                            }
                            break;

                        case "video":
                            for (int i = 0; i < pieReferences.References[0].Items.Length; i++)
                            {
                                if (pieReferences.References[0].Items[i].type == "video/mpeg" ||
                                    pieReferences.References[0].Items[i].type == "video/avi" ||
                                     pieReferences.References[0].Items[i].type == "video/x-ms-wmv")
                                {
                                    result = pieSerializer.SerializeResponse
                                              (m_hostRequest.ItemsElementName[0], pieReferences, i);
                                    break;
                                }
                            }
                            break;

                         case "graphic":
                            for (int i = 0; i < pieReferences.References[0].Items.Length; i++)
                            {
                                if (pieReferences.References[0].Items[i].type == "image/gif" ||
                                    pieReferences.References[0].Items[i].type == "image/jpeg" ||
                                    pieReferences.References[0].Items[i].type == "image/png" ||
                                    pieReferences.References[0].Items[i].type == "image/bmp")
                                {
                                    result = pieSerializer.SerializeResponse
                                              (m_hostRequest.ItemsElementName[0], pieReferences, i);
                                    break;
                                }
                            }
                            break;
                    }
					}
                    break;
                case ItemsChoiceType.Create:
                case ItemsChoiceType.Load:
                    // Create and Load share this path, and Contents must be non-null or reading
                    // Length throws.
                    m_commandContents = (IIENetModule.PIEHostRequests.TypeCommandContents)m_hostRequest.Items[0];

                    m_contentCount = m_commandContents.Contents.Length;

                    result = pieSerializer.SerializeResponse(
                        m_hostRequest.ItemsElementName[0], m_commandContents);
                    // The reply above covers the whole command; later content calls start
                    // answering from index 1.
                    m_contentIndex = 1;
                    break;
                case ItemsChoiceType.GetBoolean:
                case ItemsChoiceType.GetNumber:
                case ItemsChoiceType.GetString:
                    IIENetModule.PIEHostRequests.TypeRequestValue pieRequest = 
                        (IIENetModule.PIEHostRequests.TypeRequestValue) m_hostRequest.Items[0];

                    // Modified is reported only when the editor has changes and is not locked.
                    pieSerializer.IsModified = (m_itemEditor.IsModified && !m_itemEditor.Locked);

                    result = pieSerializer.SerializeResponse(m_hostRequest.ItemsElementName[0], pieRequest);
                    break;
                case ItemsChoiceType.Save:
                    

                    // ConfirmValid returns Yes in both of its branches, so the save reply is
                    // always built here; an invalid item first shows a notice.
                    if (this.ConfirmValid() != DialogResult.Yes)
                    {
                        result = pieSerializer.SerializeResponse();
                    }
                    else
                    {
                        IIENetModule.PIEHostRequests.TypeCommandSimple pieCommandSimple =
                            (IIENetModule.PIEHostRequests.TypeCommandSimple)m_hostRequest.Items[0];
                        result = pieSerializer.SerializeResponse(m_hostRequest.ItemsElementName[0], pieCommandSimple);
                    }
                    break;
                case ItemsChoiceType.SetBoolean:
                    TypePassBooleanValue booleanValue = (TypePassBooleanValue)m_hostRequest.Items[0];

                    // Only "IsEditable" is acted on, with false locking the editor; other names
                    // still get the plain response.
                    if (booleanValue.name == "IsEditable")
                    {
                        m_itemEditor.Locked = !booleanValue.Value;
                    }
                    result = pieSerializer.SerializeResponse();
                    break;

                // These leave the result empty, so the host receives an empty string.
                case ItemsChoiceType.SetNumber:
                    break;
                case ItemsChoiceType.SetString:
                    break;
            }

            return result;
        }


        private string ProcessHostResponse()
        {
            String result = "";

                IIENetModule.Serialization.IIEAdapterXmlSerializer pieSerializer =
                    new IIENetModule.Serialization.IIEAdapterXmlSerializer();

                // Uses the first tag of the response's item and returns it with every stored
                // reference tag.
                IIENetModule.PIEHostResponses.TypeTagsTag pieResponseTag = m_hostResponse.Item.Items[0];

                result = pieSerializer.SerializeResponseTags(pieResponseTag.tag, m_ReferenceTags);

            return result;
        }


        #endregion

        #region Callback Handling


        /// <summary>
        /// Only the three insert messages arrive here; each selects a usage and family pair, which
        /// is serialized and sent to the host.
        /// </summary>
        private void ProcessCallback(int msg)
        {
            String result = "";

            IIENetModule.Serialization.IIEAdapterXmlSerializer pieSerializer =
                   new IIENetModule.Serialization.IIEAdapterXmlSerializer();
           
            switch(msg)
            {
                case PM_PIEEDITOR_INSERT_GIF:
                   m_UsageReference = "g1";
                   m_FamilyReference = "graphic";
                    break;
                case PM_PIEEDITOR_INSERT_WAV:
                    m_UsageReference = "a1";
                    m_FamilyReference = "audio";
                    break;
                case PM_PIEEDITOR_INSERT_AVI:
                    m_UsageReference = "v1";
                    m_FamilyReference = "video";
                    break;
                }
             result = pieSerializer.SerializeCallbackReferences(m_UsageReference, m_FamilyReference);
             // The parent must have been set through SetNetModuleParent, which the proxy does when
             // it constructs this control.
             _NetModuleParent.SendCallback(result);
        }

		/// <summary>
		/// Uses the static UTF-16 encoding; any exception, including a null array, yields an empty
		/// string.
		/// </summary>
		public static string ArrayToString(Byte[] array)
		{
			try
			{
				return new string(Encoding.GetChars(array));
			}
			catch
			{
			} 
			return "";
		}

        /// <summary>
        /// Both branches answer Yes; the invalid branch only adds a modal notice owned by this
        /// control.
        /// </summary>
        DialogResult ConfirmValid()
        {
            if (!m_itemEditor.IsItemValid())
            {
                MessageBox.Show(this, "This item is not currently valid, but will be saved.", 
                    "Confirm Invalid", MessageBoxButtons.OK);
                return DialogResult.Yes;
            }
            else
            {
                return DialogResult.Yes;
            }
        }

        #endregion

        public void SetNetModuleParent(IIENetModuleParent newParent)
        {
            _NetModuleParent = newParent;
        }

        #region Overloads

        /// <summary>
        /// Messages outside the three insert codes go to the base handler unchanged.
        /// </summary>
        protected override void WndProc(ref Message m)
        {

            // Under Mono 1025 is also its WM_MOUSE_ENTER, sent when the pointer comes in: no request.
            if (m.Msg == PM_PIEEDITOR_INSERT_GIF && IsMouseEnter(ref m))
                return;
            if ((m.Msg == PM_PIEEDITOR_INSERT_GIF)
                || (m.Msg == PM_PIEEDITOR_INSERT_WAV)
                || (m.Msg == PM_PIEEDITOR_INSERT_AVI))
            {
                ProcessCallback(m.Msg);
            }
            else
                base.WndProc(ref m);

        }

        /// <summary>
        /// Set by OnMouseEnter, which IsMouseEnter relies on being raised during its own
        /// base.WndProc call.
        /// </summary>
        private bool m_mouseEntered;

        protected override void OnMouseEnter(EventArgs e)
        {
            m_mouseEntered = true;
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Mono's pointer-entered message mostly carries data where the editor's request has none
        /// (also when the pointer comes back from a menu, which raises no MouseEnter).
        /// </summary>
        private bool IsMouseEnter(ref Message m)
        {
            // The flag is cleared, then the base handler runs, so the flag reflects only this
            // message. It counts as pointer-entered if it carries data, or if MouseEnter fired
            // while the pointer is inside the client area. Otherwise it falls through to
            // ProcessCallback after the base handler has already seen it.
            m_mouseEntered = false;
            base.WndProc(ref m);
            return m.WParam != IntPtr.Zero || m.LParam != IntPtr.Zero
                || (m_mouseEntered && ClientRectangle.Contains(PointToClient(MousePosition)));
        }
        #endregion
    }
}
