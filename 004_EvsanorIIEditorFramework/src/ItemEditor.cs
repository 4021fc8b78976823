/*
 * The item editor that the authoring module hosts: a design surface with a TestQuestion as its
 * root, a toolbox of the components that the configuration names, and a property grid for the
 * selected component. The components' designers and type editors run on the surface's services.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

using Evsanor.IIEditor.Framework;
using QuadeLio;

namespace Evsanor.IIEditor
{
	public class ItemEditor : UserControl, IEditor
	{
		private const int PM_PIEEDITOR_INSERT_GIF = 1025;
		private const int PM_PIEEDITOR_INSERT_WAV = 1026;
		private const int PM_PIEEDITOR_INSERT_AVI = 1027;

		[DllImport("user32.dll")]
		private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		private DesignSurface mSurface;
		private IDesignerHost mHost;
		private TestQuestion mItem;
		private Control mView;
		private TestQuestion mEmulation;
		private Panel mViewPanel = new Panel();
		private ListBox mToolbox = new ListBox();
		private PropertyGrid mProperties = new PropertyGrid();
		private FlowLayoutPanel mCommands = new FlowLayoutPanel();
		private Label mStatus = new Label();
		private IntPtr mParentWnd = IntPtr.Zero;
		private string mItemType = string.Empty;
		private EditorMode mMode = EditorMode.Design;
		private bool mModified;
		private bool mLocked;
		private ArrayList mErrors = new ArrayList();

		public ItemEditor()
		{
			mToolbox.Dock = DockStyle.Left;
			mToolbox.Width = 150;
			mToolbox.DisplayMember = "Name";
			mToolbox.DoubleClick += delegate { AddSelectedTool(); };
			mProperties.Dock = DockStyle.Right;
			mProperties.Width = 260;
			mViewPanel.Dock = DockStyle.Fill;
			mViewPanel.AutoScroll = true;
			mStatus.Dock = DockStyle.Bottom;
			mCommands.Dock = DockStyle.Top;
			mCommands.Height = 30;
			AddCommand("Add", delegate { AddSelectedTool(); });
			AddCommand("Insert Graphic", delegate { RequestInsert(PM_PIEEDITOR_INSERT_GIF); });
			AddCommand("Insert Audio", delegate { RequestInsert(PM_PIEEDITOR_INSERT_WAV); });
			AddCommand("Insert Video", delegate { RequestInsert(PM_PIEEDITOR_INSERT_AVI); });
			AddCommand("Delete", delegate { InvokeMenuCommand(Command.Delete); });
			AddCommand("Validate", delegate { string message; ValidateItem(out message); });
			Controls.Add(mViewPanel);
			Controls.Add(mToolbox);
			Controls.Add(mProperties);
			Controls.Add(mCommands);
			Controls.Add(mStatus);
			Initialize();
		}

		/// <summary>
		/// The editor's configuration: the components its toolbox offers, as
		/// &lt;Configuration&gt;&lt;Component name="..." type="Type, Assembly"/&gt;...
		/// </summary>
		public string ConfigurationXml
		{
			set
			{
				XmlDocument config = new XmlDocument();
				config.LoadXml(value);
				mToolbox.Items.Clear();
				foreach (XmlElement component in config.SelectNodes("/Configuration/Component"))
				{
					Type type = Type.GetType(component.GetAttribute("type"), false);
					if (type != null)
						mToolbox.Items.Add(new Tool(component.GetAttribute("name"), type));
				}
			}
		}

		/// <summary>
		/// The window that is asked, by PM_PIEEDITOR_INSERT_GIF, _WAV or _AVI, for a graphic,
		/// audio or video file to insert.
		/// </summary>
		public void SetParentWnd(IntPtr hWnd)
		{
			mParentWnd = hWnd;
		}

		#region IEditor

		public string ItemData
		{
			get { return mItem.GetItemData(mItemType); }
			set
			{
				CreateSurface();
				mItem.LoadItem(value);
				foreach (Control control in mItem.Controls)
				{
					ComponentBase component = control as ComponentBase;
					if (component != null)
						SiteComponent(component);
				}
				// Shown once the components are sited, so that they load in design mode.
				mViewPanel.Controls.Add(mView);
				mModified = false;
			}
		}

		/// <summary>
		/// The format of ItemData: empty for the item XML, or an export format such as QTI.
		/// </summary>
		public string ItemType
		{
			get { return mItemType; }
			set { mItemType = value == null ? string.Empty : value; }
		}

		public EditorMode Mode
		{
			get { return mMode; }
			set
			{
				mMode = value;
				ShowTestEmulation(mMode != EditorMode.Design);
			}
		}

		/// <summary>
		/// Starts a new, empty item.
		/// </summary>
		public void Initialize()
		{
			CreateSurface();
			mViewPanel.Controls.Add(mView);
			mModified = false;
		}

		/// <summary>
		/// Shows the item as the test driver delivers it, in the current mode (Review locks it,
		/// CorrectAnswer shows the correct answer, TestDriver shows it as to a candidate), or
		/// goes back to the design view.
		/// </summary>
		public void ShowTestEmulation(bool show)
		{
			if (mEmulation != null)
			{
				mViewPanel.Controls.Remove(mEmulation);
				mEmulation.Dispose();
				mEmulation = null;
			}
			mView.Visible = !show;
			if (!show)
				return;
			ItemOptions options = ItemOptions.DISPFLAG_DONT_SHOW_CORRECT_ANSWER;
			if (mMode == EditorMode.Review)
				options = ItemOptions.DISPFLAG_LOCK_CONTROLS | ItemOptions.DISPFLAG_DONT_SHOW_CORRECT_ANSWER;
			else if (mMode == EditorMode.CorrectAnswer)
				options = ItemOptions.DISPFLAG_LOCK_CONTROLS | ItemOptions.ShowCorrect;
			mEmulation = new TestQuestion();
			mEmulation.LoadItem(mItem.GetItemData(string.Empty));
			mEmulation.InitState(options, true);
			mViewPanel.Controls.Add(mEmulation);
		}

		public bool ValidateItem(out string pMessage)
		{
			bool valid = IsItemValid();
			pMessage = ValidationMessage(Environment.NewLine);
			return valid;
		}

		public bool IsModified
		{
			get { return mModified; }
			set { mModified = value; }
		}

		/// <summary>
		/// While locked the item cannot be edited.
		/// </summary>
		public bool Locked
		{
			get { return mLocked; }
			set
			{
				mLocked = value;
				mViewPanel.Enabled = mToolbox.Enabled = mProperties.Enabled = mCommands.Enabled = !value;
			}
		}

		/// <summary>
		/// Aligns, centers, sizes or deletes the selected components; the first one selected is
		/// the reference for aligning and sizing.
		/// </summary>
		public void InvokeMenuCommand(Command command)
		{
			ISelectionService selection = (ISelectionService)mSurface.GetService(typeof(ISelectionService));
			Control primary = selection.PrimarySelection as Control;
			if (primary == null || primary == mItem || mLocked)
				return;
			foreach (object selected in selection.GetSelectedComponents())
			{
				Control control = selected as Control;
				if (control == null || control == mItem)
					continue;
				Rectangle bounds = control.Bounds;
				switch (command)
				{
					case Command.AlignLeft: bounds.X = primary.Left; break;
					case Command.AlignRight: bounds.X = primary.Right - bounds.Width; break;
					case Command.AlignTop: bounds.Y = primary.Top; break;
					case Command.AlignBottom: bounds.Y = primary.Bottom - bounds.Height; break;
					case Command.AlignVerticalCenters: bounds.X = primary.Left + (primary.Width - bounds.Width) / 2; break;
					case Command.AlignHorizontalCenters: bounds.Y = primary.Top + (primary.Height - bounds.Height) / 2; break;
					case Command.CenterHorizontally: bounds.X = (mItem.ClientSize.Width - bounds.Width) / 2; break;
					case Command.CenterVertically: bounds.Y = (mItem.ClientSize.Height - bounds.Height) / 2; break;
					case Command.SizeControlWidth: bounds.Width = primary.Width; break;
					case Command.SizeControlHeight: bounds.Height = primary.Height; break;
					case Command.SizeControl: bounds.Size = primary.Size; break;
					case Command.Delete:
						mItem.FireControlRemoved((ComponentBase)control);
						mHost.DestroyComponent(control);
						continue;
				}
				SetProperty(control, "Location", bounds.Location);
				SetProperty(control, "Size", bounds.Size);
			}
		}

		#endregion

		/// <summary>
		/// Validates the item and shows what is wrong with it.
		/// </summary>
		public bool IsItemValid()
		{
			mErrors.Clear();
			bool valid = mItem.Validate(mErrors);
			mStatus.Text = valid ? "The item is valid." : ValidationMessage("; ");
			return valid;
		}

		private string ValidationMessage(string separator)
		{
			string[] messages = new string[mErrors.Count];
			for (int i = 0; i < mErrors.Count; i++)
			{
				ErrorReport error = (ErrorReport)mErrors[i];
				messages[i] = string.Format("{0}: {1}", error.Component, error.Message);
			}
			return string.Join(separator, messages);
		}

		/// <summary>
		/// Puts a file the host delivered into the selected component of its family (graphic,
		/// audio or video), or else into the item's first component of that family.
		/// </summary>
		public void AddFileReference(string family, string uri)
		{
			ISelectionService selection = (ISelectionService)mSurface.GetService(typeof(ISelectionService));
			ArrayList candidates = new ArrayList(selection.GetSelectedComponents());
			candidates.AddRange(mItem.Controls);
			foreach (object candidate in candidates)
			{
				ComponentBase component = candidate as ComponentBase;
				if (component == null || component == mItem)
					continue;
				if (family == "graphic" && TypeDescriptor.GetProperties(component)["Image"] != null)
				{
					SetProperty(component, "Image", new Bitmap(Image.FromFile(uri)));
					return;
				}
				IMediaComponent media = component as IMediaComponent;
				if (media != null && family != null && component.GetType().Name.IndexOf(family, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					media.AddFileReference(uri);
					mModified = true;
					return;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && mSurface != null)
				mSurface.Dispose();
			base.Dispose(disposing);
		}

		private void CreateSurface()
		{
			if (mSurface != null)
			{
				mViewPanel.Controls.Remove(mView);
				mSurface.Dispose();
			}
			mSurface = new Surface();
			mSurface.BeginLoad(typeof(TestQuestion));
			mHost = (IDesignerHost)mSurface.GetService(typeof(IDesignerHost));
			mItem = (TestQuestion)mHost.RootComponent;
			mView = (Control)mSurface.View;
			mView.Dock = DockStyle.Fill;

			IComponentChangeService changes = (IComponentChangeService)mSurface.GetService(typeof(IComponentChangeService));
			changes.ComponentAdded += delegate { mModified = true; };
			changes.ComponentRemoved += delegate { mModified = true; };
			changes.ComponentChanged += delegate { mModified = true; mProperties.Refresh(); };
			ISelectionService selection = (ISelectionService)mSurface.GetService(typeof(ISelectionService));
			selection.SelectionChanged += delegate
			{
				ICollection selected = selection.GetSelectedComponents();
				object[] objects = new object[selected.Count];
				selected.CopyTo(objects, 0);
				mProperties.SelectedObjects = objects;
			};
			mProperties.SelectedObject = mItem;
		}

		/// <summary>
		/// Adds the component chosen in the toolbox to the item; an item takes one scoring
		/// component.
		/// </summary>
		private void AddSelectedTool()
		{
			Tool tool = mToolbox.SelectedItem as Tool;
			if (tool == null || mLocked)
				return;
			ComponentBase component = (ComponentBase)mHost.CreateComponent(tool.Type, UniqueName(tool.Type));
			component.DisplayName = component.Site.Name;
			string status = string.Empty;
			if (!mItem.FireControlAdded(component, ref status))
			{
				mHost.DestroyComponent(component);
				mStatus.Text = status;
				return;
			}
			foreach (Control placed in mItem.Controls)
				if (placed is ComponentBase)
					component.Top = Math.Max(component.Top, placed.Bottom);
			mItem.Controls.Add(component);
			SelectOnClick(component, component);
			mStatus.Text = status;
			((ISelectionService)mSurface.GetService(typeof(ISelectionService))).SetSelectedComponents(new object[] { component });
		}

		private void AddCommand(string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			button.Click += click;
			mCommands.Controls.Add(button);
		}

		private void RequestInsert(int message)
		{
			if (mParentWnd != IntPtr.Zero && !mLocked)
				PostMessage(mParentWnd, message, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Sites a loaded component in the designer. Mono's designer host gives a component it
		/// adds its site name as Text, so the loaded text is put back.
		/// </summary>
		private void SiteComponent(ComponentBase component)
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);
			object text = properties["Text"].GetValue(component);
			object rtf = properties["Rtf"] == null ? null : properties["Rtf"].GetValue(component);
			string name = component.Name;
			if (mHost.Container.Components[name] != null)
				name = UniqueName(component.GetType());
			mHost.Container.Add(component, name);
			SelectOnClick(component, component);
			properties["Text"].SetValue(component, text);
			if (rtf != null)
				properties["Rtf"].SetValue(component, rtf);
		}

		/// <summary>
		/// Lets a click on any part of a component select the component: Mono's designer takes the
		/// mouse of the component's own window only, and most components are covered by their parts.
		/// </summary>
		private void SelectOnClick(Control part, ComponentBase component)
		{
			part.MouseDown += delegate
			{
				((ISelectionService)mSurface.GetService(typeof(ISelectionService))).SetSelectedComponents(new object[] { component }, SelectionTypes.Click);
			};
			part.ControlAdded += delegate(object sender, ControlEventArgs e) { SelectOnClick(e.Control, component); };
			foreach (Control child in part.Controls)
				SelectOnClick(child, component);
		}

		/// <summary>
		/// A name for a new component of the type that no component of the item has yet.
		/// </summary>
		private string UniqueName(Type type)
		{
			for (int i = 1; ; i++)
			{
				string name = type.Name + i;
				if (mHost.Container.Components[name] == null && mItem.GetControlByDisplayName(name) == null)
					return name;
			}
		}

		/// <summary>
		/// Sets a property so that the designer hears of the change.
		/// </summary>
		private static void SetProperty(object component, string name, object value)
		{
			TypeDescriptor.GetProperties(component)[name].SetValue(component, value);
		}

		/// <summary>
		/// The design surface. Its selection service takes a click as Windows does, as the new
		/// selection unless Ctrl or Shift is down: Mono's adds the clicked component to the selection.
		/// </summary>
		private class Surface : DesignSurface
		{
			public Surface()
			{
				ISelectionService selection = (ISelectionService)ServiceContainer.GetService(typeof(ISelectionService));
				ServiceContainer.RemoveService(typeof(ISelectionService));
				ServiceContainer.AddService(typeof(ISelectionService), new ClickSelection(selection));
			}
		}

		private class ClickSelection : ISelectionService
		{
			private ISelectionService mSelection;

			public ClickSelection(ISelectionService selection)
			{
				mSelection = selection;
			}

			public event EventHandler SelectionChanged
			{
				add { mSelection.SelectionChanged += value; }
				remove { mSelection.SelectionChanged -= value; }
			}

			public event EventHandler SelectionChanging
			{
				add { mSelection.SelectionChanging += value; }
				remove { mSelection.SelectionChanging -= value; }
			}

			public object PrimarySelection
			{
				get { return mSelection.PrimarySelection; }
			}

			public int SelectionCount
			{
				get { return mSelection.SelectionCount; }
			}

			public bool GetComponentSelected(object component)
			{
				return mSelection.GetComponentSelected(component);
			}

			public ICollection GetSelectedComponents()
			{
				return mSelection.GetSelectedComponents();
			}

			public void SetSelectedComponents(ICollection components)
			{
				mSelection.SetSelectedComponents(components);
			}

			public void SetSelectedComponents(ICollection components, SelectionTypes selectionType)
			{
				mSelection.SetSelectedComponents(components, selectionType == SelectionTypes.Click ? SelectionTypes.Auto : selectionType);
			}
		}

		private class Tool
		{
			private string mName;
			private Type mType;

			public Tool(string name, Type type)
			{
				mName = name;
				mType = type;
			}

			public string Name
			{
				get { return mName; }
			}

			public Type Type
			{
				get { return mType; }
			}
		}
	}
}
