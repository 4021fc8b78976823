/*
 * Provides, at design time, a UseImageList property on any component that has one of a
 * configurable set of image-list property names. Turning the property on records the component in
 * a table and assigns one shared 16 x 16 ImageList to every matching property through reflection;
 * turning it off sets those properties to null. Changing ImageListProperties reassigns the shared
 * list to every recorded component under the new names. A nested designer adds a single "Load
 * Images" verb to the component in the designer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Evsanor.IIEditor.Framework.Controls
{
    /// <summary>
    /// ProvideProperty makes the designer show UseImageList on components that CanExtend accepts,
    /// reading and writing it through GetUseImageList and SetUseImageList.
    /// </summary>
    [ComVisible(false)]
	[Designer(typeof(ImageListProvider.ImageListProviderDesigner))]
	[ProvideProperty("UseImageList", typeof(Component))]
	public class ImageListProvider : Component, IExtenderProvider, ISupportInitialize
	{
        private IContainer components;
		private ImageList toolsImageList;
        /// <summary>
        /// Only the keys matter: a component is attached exactly while it is a key, and the stored
        /// value is always false.
        /// </summary>
        private Hashtable m_attachedComponents;
        private string m_resourceName = "ToolImages";
        /// <summary>
        /// Each name is looked up as a public property on the component's type, and every name
        /// found is set, not just the first.
        /// </summary>
        private string[] m_imageListProps = new string[] { "SmallImageList", "ImageListSmall", "ImageList" };
        /// <summary>
        /// Defaults to the simple name of the assembly that contains this class.
        /// </summary>
        private string m_assemblyName = Assembly.GetAssembly(typeof(ImageListProvider)).GetName().Name;

        public ImageListProvider(IContainer container): this()
        {
            // Adding itself to the container lets the container dispose it along with the form.
            container.Add(this);
        }

		public ImageListProvider()
		{
            InitializeComponent();
			m_attachedComponents = new Hashtable();
        }

		public void SaveToolsImages()
		{
		}

        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure base.Dispose runs even if disposing the image list
            // throws.
            try
            {                
                if (disposing)
                {
                    if (components != null) 
                        components.Dispose();
                    
                    if (toolsImageList != null)
                        toolsImageList.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.toolsImageList = new System.Windows.Forms.ImageList(this.components);
            // 
            // toolsImageList
            // 
            this.toolsImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.toolsImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.toolsImageList.TransparentColor = System.Drawing.Color.Transparent;

		}
		#endregion

		#region Nested ImageListProviderDesigner class
		internal class ImageListProviderDesigner : System.ComponentModel.Design.ComponentDesigner
		{
			private DesignerVerbCollection m_verbs;

			private ImageListProviderDesigner()
			{
			}

			public override DesignerVerbCollection Verbs
			{
				get
				{
					// Built on first access and then cached, so the designer always sees the same
					// verb collection.
					if (m_verbs == null)
					{
						m_verbs = new DesignerVerbCollection();
						m_verbs.Add(new DesignerVerb("Load Images", new EventHandler(OnLoadImages)));
                    }
					return m_verbs;
				}
			}

			private void OnSaveImages (object sender, EventArgs args)
			{
				((ImageListProvider)Component).SaveToolsImages();
			}

			private void OnLoadImages (object sender, EventArgs args)
			{
			}
        }
		#endregion

		#region IExtenderProvider members
		/// <summary>
		/// Example: a ListView exposes SmallImageList and a TreeView exposes ImageList, so both can
		/// be extended; a component with none of the names cannot.
		/// </summary>
		bool IExtenderProvider.CanExtend(Object comp)
		{
            foreach (string propName in m_imageListProps)
            {
                PropertyInfo pi = comp.GetType().GetProperty(propName);
                if (pi != null)
                {
                    return true;
                }
            }
			return false;
		}

		public bool GetUseImageList(System.ComponentModel.Component comp)
		{
			// True only while the component is a key in the attachment table.
			return m_attachedComponents.ContainsKey(comp);
		}

		/// <summary>
		/// The provider itself is never attached. Passing true twice just overwrites the table
		/// entry. Passing false clears the image-list properties even on a component that was never
		/// attached, because the properties are set in either case.
		/// </summary>
		public void SetUseImageList (Component comp, bool useList)
		{
			if (comp != this)
			{
				if (useList)
				{
					m_attachedComponents[comp] = false;
				}
				else if (GetUseImageList(comp))
				{
					m_attachedComponents.Remove(comp);
				}
				SetComponentImageList(comp, useList);
			}
		}

		private void SetComponentImageList (Component comp, bool use)
		{
            // Assigns the shared list, or null, to every listed property the component has.
            foreach (string propName in m_imageListProps)
            {
                PropertyInfo pi = comp.GetType().GetProperty(propName);

                if (pi != null)
                {
                    pi.SetValue(comp, (use) ? toolsImageList : null, null);
                }
            }
		}
		#endregion

        #region public properties
        /// <summary>
        /// Only stored; nothing in this class reads it.
        /// </summary>
        public string ResourceName
        {
            get { return m_resourceName; }
            set { m_resourceName = value; }
        }

        /// <summary>
        /// ImageListProperties is a list of possible ImageList property names We check to see if object has any of those properties set
        /// It avoids the need to sub-class the ImageListProvider if we need to attach ImageList to different properties
        /// </summary>
        public string[] ImageListProperties
        {
            get 
            {
                return m_imageListProps;
            }

            // Reassigning right away keeps attached components in step with the new names.
            set
            {
                m_imageListProps = value;
                AttachImageList(); // reset all the attached controls to use the new ImageList property
            }
        }

        /// <summary>
        /// Only assigns the list. Properties that matched only the previous names keep the shared
        /// list, since nothing clears them.
        /// </summary>
        private void AttachImageList()
        {
            foreach (Object obj in m_attachedComponents.Keys)
            {
                foreach (string propName in m_imageListProps)
                {
                    PropertyInfo pi = obj.GetType().GetProperty(propName);
                    if (pi != null)
                    {
                        pi.SetValue(obj, toolsImageList, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the actual image list that can be used for the attached components 
        /// </summary>
        public ImageList.ImageCollection Images
        {
            // Every attached component shares this one list, so images added here show up in all
            // of them.
            get
            {                
                return toolsImageList.Images;
            }
        }

        public Size ImageSize
        {
            get
            {
                return toolsImageList.ImageSize;
            }

            set
            {
                toolsImageList.ImageSize = value;
            }
        }
        public ImageList ImageList
        {
            get
            {
                return toolsImageList;
            }
        }
        /// <summary>
        /// Only stored; nothing in this class reads it.
        /// </summary>
        public string AssemblyName
        {
            get { return m_assemblyName; }
            set { m_assemblyName = value; }
        }
        #endregion

        #region ISupportInitialize Members

        /// <summary>
        /// Both initialization callbacks are empty, so batch initialization by the designer has no
        /// effect here.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        #endregion
    }
}
