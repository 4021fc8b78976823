/*
 * Hosts a test question as a WinForms control that holds content components and a scoring
 * component, and serves it to an external test driver through the COM-visible INCSExternalDisplay
 * interface. The host sets a parent, then InitExternalDisplay turns the item bytes into XML text.
 * LoadItem deserializes that text into Controls, and InitState prepares the scoring component.
 * ShowExternalDisplay then reparents the window, applies accommodations and sizes it. It also
 * seeds the _ViewAllH/_ViewAllV flags, which WndProc and OnScroll set once the candidate has
 * scrolled to the end. State is saved and restored as "MediaStatus|scoring state" text. Scoring
 * reads the cached scoring component and, for non-dichotomous types, the ScoringModel chosen by
 * ScoringModelType.
 */
#define TRACE
namespace Evsanor.IIEditor.Framework
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
    using System.Reflection;
    using System.IO;
    using System.Xml.Serialization;
    using System.Diagnostics;

    using Evsanor.IIEditor.Framework.Serialization;
    using Evsanor.IIEditor.Framework.Scoring;
    using Evsanor.IIEditor.Framework.IPC;
    using Evsanor.IIEditor.Framework.Attribute;
    using Evsanor.IIEditor.Framework.Accommodation;
    using Evsanor.IIEditor.Framework.Utility;

    /// <summary>
    /// A test question that hosts content and scoring components.
    /// </summary>
    [BrowsableProperties("Duration,DisplayTime,Padding,ScoringModelType")]
    [SerializableProperties("Duration,DisplayTime,Padding,CreatedVersion,UpdatedVersion,ScoringModelType")]
    [TypeConverter(typeof(Serialization.ComponentConverter))]
    [ProgId("IIEItem.TestQuestion")]
    [Guid("60E8E97E-7996-4e32-A973-205326DC7104")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class TestQuestion : ComponentBase, VTSExternalItem.INCSExternalDisplay
    {
        #region Constants
        /// <summary>
        /// The Default values size a new question in InitializeComponent, and the Maximum values
        /// are what ResizeExternalItem grows a small item to. These are mutable public statics, so
        /// changing them affects every instance.
        /// </summary>
        public static int DefaultHeight = 649;
        public static int DefaultWidth = 1026;
        public static int MaximumHeight = 649;
        public static int MaximumWidth = 1026;
        #endregion
        #region Data Members
        /// <summary>
        /// Indicates whether a scoring control has been added to the question.
        /// </summary>
        private bool _addedTemplate = false;

        /// <summary>
        /// The version of the software that created this test.
        /// </summary>
        private string _createdVersion = string.Empty;

        /// <summary>
        /// The version of the software that last updated this test.
        /// </summary>
        private string _updatedVersion = string.Empty;
        /// <summary>
        /// The scoring control that will be used.
        /// </summary>
        private IScoringComponent _scoringComponent = null;
        /// <summary>
        /// Stored by InitState and passed on to the scoring component's InitState.
        /// </summary>
        private bool _showInTestDriver = false;
        /// <summary>
        /// The scoring model used to properly score the item.
        /// </summary>
        private IScoringModel _scoringModel = null;
        /// <summary>
        /// Fallback read by the ScoringModel getter when no model was assigned; the `as` cast
        /// yields null if it doesn't implement IScoringModel.
        /// </summary>
        private ScoringModelBase _scoringModelBase = null;
        /// <summary>
        /// Holds the item XML after VersionTypeMapper conversion from the last LoadItem call.
        /// </summary>
        private String _testData;
        /// <summary>
        /// Compared against and returned by SetParentWnd, and passed as the window handle by
        /// FreeExternalDisplay when the control is reparented on release.
        /// </summary>
        private int _oldParent = 1;
        /// <summary>
        /// Parent window
        /// </summary>
        protected IntPtr hWndParent = IntPtr.Zero;
        /// <summary>
        /// Scoring model type
        /// </summary>
        private SCORINGMODEL_TYPE _scoringModelType = SCORINGMODEL_TYPE.Dichotomous;
        /// <summary>
        /// Asks the host to save state on each tick; the WinForms Timer interval is in
        /// milliseconds, so this fires every 10 seconds. It is turned off for drag-drop list items
        /// and after a failed save.
        /// </summary>
        private System.Windows.Forms.Timer _tmrState = new System.Windows.Forms.Timer();
        /// <summary>
        /// Thickness in pixels of the four margin panels; DrawPanel applies it.
        /// </summary>
        private int _paddingSize = 20;
        /// <summary>
        /// Margin panels; AddFrame docks index 0 top, 1 left, 2 right and 3 bottom.
        /// </summary>
        private System.Windows.Forms.Panel[] _paddingPanels = new System.Windows.Forms.Panel[] { new System.Windows.Forms.Panel(), new System.Windows.Forms.Panel(), new System.Windows.Forms.Panel(), new System.Windows.Forms.Panel() };
        /// <summary>
        /// Filled by LoadAccomodations from host XML and registered in the service container only
        /// when the host returned at least one accommodation.
        /// </summary>
        private Evsanor.IIEditor.Framework.Accommodation.AccommodationService service = new Evsanor.IIEditor.Framework.Accommodation.AccommodationService();
        /// <summary>
        /// Last options given to InitState; these are forwarded to the scoring component.
        /// </summary>
        private ItemOptions _Options = ItemOptions.DISPFLAG_DONT_SHOW_CORRECT_ANSWER;
        /// <summary>
        /// Whether the candidate has seen the full width and height. ResizeExternalItem and
        /// ShowExternalDisplay seed these from the scroll bars, and scrolling to the end sets them
        /// true. GetExternalDisplayStatus reports viewedAll only when both are true.
        /// </summary>
        private bool _ViewAllH = false;
        private bool _ViewAllV = false;
        /// <summary>
        /// Set true only by set_ExternalParent; InitExternalDisplayInternal pushes it to every
        /// media component after loading.
        /// </summary>
        private bool _encryptionSupport = false;
        /// <summary>
        /// Size recorded just after a successful load; it is compared with the current size to
        /// judge whether scrolling is needed to see everything.
        /// </summary>
        private int _InitialHeight;
        private int _InitialWidth;
        #endregion

	    /// <summary>
	    /// Win32 SetParent reparents this control's window into the host window given by handle.
	    /// </summary>
	    [DllImport("User32.dll", CharSet=CharSet.Auto)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        /// <summary>
        /// Win32 SendMessage; ShowExternalDisplay uses it to post a scroll message to its own
        /// window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, int lParam);

        /// <summary>
        ///
        /// </summary>
		public TestQuestion()
		{
            // Setup runs before the version stamp, so the control is fully wired when the
            // constructor returns.
            InitializeComponent();
            
            // A new question reports the running framework assembly version as both its created
            // and updated version; both values are listed among the serializable properties.
            _createdVersion = _updatedVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        /// <summary>
        /// Sets the display name, the default size and AutoScroll, so that oversized content gets
        /// scroll bars, which drive the viewed-all tracking. It wires the control and load handlers
        /// and configures the state timer. Setting Enabled true starts the timer at once; ticks
        /// before a host parent exists do nothing, because OnStateSave_Tick checks _Parent.
        /// </summary>
        private void InitializeComponent()
        {
            DisplayName = "TESTQUESTION";
            this.Size = new Size(DefaultWidth, DefaultHeight);
            this.AutoScroll = true;
            this.ControlAdded += new ControlEventHandler(TestQuestion_ControlAdded);
            this.ControlRemoved += new ControlEventHandler(TestQuestion_ControlRemoved);
            Load += new EventHandler(TestQuestion_Load);

            _tmrState.Enabled = true;
            _tmrState.Interval = 10000;
            _tmrState.Tick += new EventHandler(OnStateSave_Tick);
        }
        /// <summary>
        /// Gets the version of the software that created the item.
        /// </summary>
        public string CreatedVersion
        {
            get {return _createdVersion;}
        }

        /// <summary>
        /// Gets the version of the software that last updated the item
        /// </summary>
        public string UpdatedVersion
        {
            get {return _updatedVersion;}
        }
        /// <summary>
        /// This int property hides the inherited Control.Padding, and it is the one named in the
        /// browsable and serializable lists. Setting it resizes the margin panels immediately.
        /// </summary>
        public int Padding
        {
            get
            {
                return _paddingSize;
            }
            set
            {
                _paddingSize = value;
                DrawPanel();
            }
        }
        /// <summary>
        /// With no scoring component the question reports Completed, so an item of content alone
        /// counts as done.
        /// </summary>
        public virtual DisplayStatus DisplayStatus
        {
            get
            {
                if (ScoringComponent != null)
                    return _scoringComponent.DisplayStatus;
                else
                    return DisplayStatus.Completed;
            }
        }
        /// <summary>
        /// Gets the scoring control.
        /// </summary>
        public IScoringComponent ScoringComponent
        {
            // Lazily finds the first child implementing IScoringComponent and caches it. Later
            // calls return the cache without rescanning until FireControlRemoved clears it. If no
            // child qualifies, null is returned and the next call scans again.
            get
            {
                if (_scoringComponent == null)
                {
                    foreach (Control c in Controls)
                    {
                        IScoringComponent localScoringComponent = c as IScoringComponent;
                        if (localScoringComponent != null)
                        {
                            _scoringComponent = localScoringComponent;
                            break;
                        }
                    }                        
                }
                return _scoringComponent;
            }
        }
        /// <summary>
        /// Get/Set the scoring model type
        /// </summary>
        public SCORINGMODEL_TYPE ScoringModelType
        {
            get
            {
                return _scoringModelType;
            }
            // Each recognised type replaces ScoringModel with a new instance, discarding any model
            // assigned earlier. Types without a case, such as External, change only the stored
            // type and leave the current model as it was. For example, setting WordListMatching
            // installs a fresh WordListMatchingScoringModel.
            set
            {
                _scoringModelType = value;
                switch (_scoringModelType)
                {
                    case SCORINGMODEL_TYPE.Dichotomous:
                        this.ScoringModel = new DichotomousScoringModel(); 
                        break;
                    case SCORINGMODEL_TYPE.MultipleOptionSum:
                        this.ScoringModel = new MultipleOptionSumScoringModel(); 
                        break;
                    case SCORINGMODEL_TYPE.MultipleOptionSumNegative:
                        this.ScoringModel = new MultipleOptionSumNegativeScoringModel(); 
                        break;
                    case SCORINGMODEL_TYPE.AdjacentOrdering:
                        this.ScoringModel = new AdjacentOrderingScoringModel(); 
                        break;
                    case SCORINGMODEL_TYPE.WeightedImperfectMatching:
                        this.ScoringModel = new WeightedImperfectMatchingScoringModel();
                        break;
                    case SCORINGMODEL_TYPE.WordListMatching:
                        this.ScoringModel = new WordListMatchingScoringModel();
                         break;
                    default: break;
                }                
            }
        }

        /// <summary>
        /// Get/Set The scoring model
        /// This model will satisify multiple components that require scoring model such as a multiple option model.
        /// </summary>
        public IScoringModel ScoringModel
        {
            // A model assigned directly takes precedence; only when none was set is
            // _scoringModelBase tried, and the result is cached on first read.
            get
            {
                if (_scoringModel == null)
                {
                    _scoringModel = _scoringModelBase as IScoringModel;
                }
                return _scoringModel;
            }
            set
            {
                _scoringModel = value;
            }
        }
        /// <summary>
        /// For use by serialization
        /// </summary>
        /// <param name="data"></param>
        public bool LoadItem(String data)
        {
            object[] oErrs = new object[0];
            ArrayList errorArray = new ArrayList();
            try
            {
                // Clearing also removes the margin panels, which is why AddFrame runs next, before
                // any deserialized content is added on top of them.
                if (Controls.Count > 0)
                    Controls.Clear();

                // Add frame first
                AddFrame();

                _testData = VersionTypeMapper.ConvertXml(data);
                IIEditorXmlSerializer reader = new IIEditorXmlSerializer();
                // The serializer collects problems as strings in errorArray instead of throwing,
                // so loading can partly succeed.
                reader.Deserialize(this, _testData, errorArray);
                this.Focus();
                // Create an item to report the score.
                if (_Parent != null)
                {
                    foreach (string s in errorArray)
                    {
                        _Parent.LogError(0, "Loading Test Question: " + s, "", "", "", 0, ref oErrs);
                    }
                }

                // A single reported error makes the load count as failed even though controls were
                // created; InitExternalDisplayInternal then skips the rest of initialization.
                return errorArray.Count == 0;
            }
            catch (Exception ex)
            {
                // don't log error if in non-confented mode.
                if (_Parent != null)
                {
                    _Parent.LogError(0, "TestQuestion LoadItem: " + ex.Message, ex.StackTrace, "", "", 0, ref oErrs);
                    if (ex.InnerException != null)
                        _Parent.LogError(0, "TestQuestion inner LoadItem: " + ex.InnerException.Message, "", "", "", 0, ref oErrs);
                    foreach (string s in errorArray)
                    {
                        _Parent.LogError(0, "Internal LoadItem: " + s, "", "", "", 0, ref oErrs);
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Adds content to the test question.
        /// </summary>
        /// <param name="contentComponent">The content control to add.</param>
        /// <returns>True if an existing of the same type found and replaced, False if not found and added</returns>
        public bool AddComponent(ComponentBase contentComponent)
        {
            ComponentBase existingComponent = GetControlByDisplayName(contentComponent.DisplayName);
            // Setting this before the add lets FireControlAdded accept a scoring control even when
            // one is already present; FireControlAdded resets the flag.
            _addedTemplate = true;
            if (existingComponent != null)
            {
                ReplaceComponent(contentComponent, existingComponent, new string[0]);
                return true;
            }

            contentComponent.SetVTSParent(_Parent);
            Controls.Add(contentComponent);
            contentComponent.BringToFront();           
            return true;
        }
        /// <summary>
        /// Swaps one component for another and carries over selected property values. Every
        /// property named by the SerializablePropertiesAttribute on ComponentBase is always copied.
        /// Properties serializable on the old component's type are copied only when listed in
        /// preservedProps. For example, with preservedProps {"Text"} and Text serializable on the
        /// old type, Text moves across and unlisted type-specific properties do not. If the old
        /// type has no such attribute, nothing is copied.
        /// </summary>
        public void ReplaceComponent(ComponentBase contentComponent, ComponentBase existingComponent,
            string[] preservedProps)
        {
            StringCollection arrProps = new StringCollection();
            arrProps.AddRange(preservedProps);

            contentComponent.SetVTSParent(_Parent);
            _addedTemplate = true;
            // Attribute lookups pass inherit true, so a type without its own attribute uses its
            // nearest base class's one.
            SerializablePropertiesAttribute exSerialProp = (SerializablePropertiesAttribute)System.Attribute.GetCustomAttribute(existingComponent.GetType(), typeof(SerializablePropertiesAttribute), true);
            SerializablePropertiesAttribute universalProp = (SerializablePropertiesAttribute)System.Attribute.GetCustomAttribute(typeof(ComponentBase), typeof(SerializablePropertiesAttribute), true);

            if (exSerialProp != null)
            {
                // Now find any properties that should be preserved and copy them onto the new control.
                foreach (PropertyDescriptor propD in TypeDescriptor.GetProperties(existingComponent))
                {
                    if (universalProp.ShouldSerialize(propD.Name))
                    {
                        // Values are read through TypeDescriptor from the old component and
                        // written by reflection on the new component's type, so the new type needs
                        // a public property of the same name.
                        contentComponent.GetType().GetProperty(propD.Name).SetValue(contentComponent, propD.GetValue(existingComponent), null);
                    }
                    else if (exSerialProp.ShouldSerialize(propD.Name) && arrProps.Contains(propD.Name))
                    {
                        contentComponent.GetType().GetProperty(propD.Name).SetValue(contentComponent, propD.GetValue(existingComponent), null);
                    }
                }
            }
            // The new component is added at the end of the collection; the ControlAdded handler
            // then brings it to the front.
            Controls.Remove(existingComponent);
            Controls.Add(contentComponent);
        }
        /// <summary>
        /// A null or empty format produces the editor's own XML through IIEditorXmlSerializer; any
        /// other value is handed to ExportXmlSerializer as the export format name.
        /// </summary>
        public string GetItemData(string exportFormat)
        {
            if (exportFormat == null || exportFormat == string.Empty)
            {
                IIEditorXmlSerializer writer = new IIEditorXmlSerializer();
                return writer.Serialize(this);            
            }
            else
            {
                ExportXmlSerializer writer = new ExportXmlSerializer(exportFormat);
                return writer.Serialize(this);            
            }
        }    
        /// <summary>
        /// Returns the first ComponentBase child whose DisplayName matches ignoring case, or null.
        /// Plain controls such as the margin panels are skipped.
        /// </summary>
        public ComponentBase GetControlByDisplayName(string controlName)
        {
            foreach (Control c in Controls)
            {
                ComponentBase comp = c as ComponentBase;
                if (comp != null)
                {
                    if (String.Compare(comp.DisplayName, controlName, true) == 0)
                    {
                        return comp;
                    }
                }
            }
            return null;

        }
        /// <summary>
        /// IsInstanceOfType also matches subclasses. Because the results are copied into a
        /// ComponentBase array, controlType must be ComponentBase or derived from it; a type that
        /// also matches the Panel margins would make the copy throw InvalidCastException.
        /// </summary>
        public ComponentBase[] GetControlsByType(Type controlType)
        {
            ArrayList al = new ArrayList();
            foreach (Object o in Controls)
            {
                if (controlType.IsInstanceOfType(o))
                {
                    al.Add(o);
                }
            }
            return (ComponentBase[])al.ToArray(typeof(ComponentBase));

        }

        /// <summary>
        /// Requests an immediate state save from the host with the same command the timer sends; it
        /// does nothing when no host parent is set.
        /// </summary>
        public void UpdateState()
        {
            if (_Parent != null)
            {
                _Parent.Navigate(VTSExternalItem.NavigationCommand.commandSaveState);
            }
        }

        /// <summary>
        /// Adds an error when there is no scoring control, then validates every ComponentBase
        /// child. Children after a failure are still validated, so the list collects every report.
        /// For example, if the first child fails and the second also has problems, both add errors
        /// and the result is false.
        /// </summary>
        public override bool Validate(ArrayList errors)
        {
            bool bRetVal = true;
            // First make sure that we have a scoring control.
            if (ScoringComponent == null)
            {
                bRetVal = false;
                errors.Add(new ErrorReport("TestQuestion", "This question does not contain a scoring control", ERROR_LEVEL.Error));
            }

            // Now validate every component on the form
            foreach (Control c in Controls)
            {
                ComponentBase component = c as ComponentBase;
                if (component != null)
                {
                    if (bRetVal)
                        bRetVal = component.Validate(errors);
                    else
                        component.Validate(errors);
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// Follows the ShouldSerialize naming convention so that Size is always written out, even
        /// at its default value.
        /// </summary>
        public bool ShouldSerializeSize()
        {
            return true;
        }
        #region Private Methods
        /// <summary>
        /// Adds the four margin panels and docks each to its side; in the designer they are tinted
        /// so the margins are visible. It runs from LoadItem and again from the Load event.
        /// </summary>
        private void AddFrame()
        {
            for (int i = 0; i < 4; i++)
            {
                this.Controls.Add(_paddingPanels[i]);
                if (DesignMode)
                {
                    _paddingPanels[i].BackColor = Color.AliceBlue;
                }
                switch (i)
                {
                    case 0:
                        _paddingPanels[i].Dock = DockStyle.Top;
                        break;
                    case 1:
                        _paddingPanels[i].Dock = DockStyle.Left;
                        break;
                    case 2:
                        _paddingPanels[i].Dock = DockStyle.Right;
                        break;
                    case 3:
                        _paddingPanels[i].Dock = DockStyle.Bottom;
                        break;
                }
            }
            DrawPanel();
        }
        /// <summary>
        /// Top and bottom panels take the padding as height; left and right panels take it as
        /// width.
        /// </summary>
        private void DrawPanel()
        {
            _paddingPanels[0].Height = _paddingSize;
            _paddingPanels[1].Width = _paddingSize;
            _paddingPanels[2].Width = _paddingSize;
            _paddingPanels[3].Height = _paddingSize;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Any exception from the host's save request stops the timer for good on this instance, so
        /// a failing host is not called again every interval.
        /// </summary>
        private void OnStateSave_Tick(object sender, EventArgs e)
        {
            if (_Parent != null)
            {
                try
                {
                    _Parent.Navigate(VTSExternalItem.NavigationCommand.commandSaveState);
                }
                catch (Exception)
                {
                    _tmrState.Stop();
                    _tmrState.Enabled = false;
                }
            }
        }
        #endregion
        /// <summary>
        /// Asks the host for colour and font accommodation XML and deserializes each into the
        /// accommodation service. The service is registered only if at least one reply was
        /// non-null. Any exception, including one from a missing parent or malformed XML, skips the
        /// remaining steps and is only written to Trace.
        /// </summary>
        private void LoadAccomodations()
        {
            try
            {
                object oNull = null, resultSize = null, resultColor = null;

                /// Set up color and fonts for the control.
                _Parent.InfoRequest(VTSExternalItem.Request.reqGetColorAccommodation, ref oNull, ref resultColor);
                if (resultColor != null)
                {
                    // The host reply is used through ToString as XML text and encoded as UTF-8
                    // bytes so XmlSerializer can read it from a stream.
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(resultColor.ToString());
                    using (MemoryStream stream = new MemoryStream(bytes))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ColorAccommodation));
                        service.ColorAccommodation = (ColorAccommodation)serializer.Deserialize(stream);
                    }
                }
                _Parent.InfoRequest(VTSExternalItem.Request.reqGetFontAccommodation, ref oNull, ref resultSize);
                if (resultSize != null)
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(resultSize.ToString());
                    using (MemoryStream stream = new MemoryStream(bytes))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(FontAccommodation));
                        service.FontAccommodation = (FontAccommodation)serializer.Deserialize(stream);
                    }
                }
                if (resultColor != null || resultSize != null)
                {
                    mServiceContainer.AddService(typeof(IAccommodationService), service);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error loading accommodations: " + ex.Message);
            }
        }

        #region INCSExternalDisplay Members

        /// <summary>
        /// Sets the external parent.
        /// </summary>
        public void setExternalParent(VTSExternalItem.INCSExternalParent newParent)
        {
            // Only stores the parent: unlike set_ExternalParent, it neither calls SetVTSParent on
            // this control nor turns on media encryption.
            _Parent = newParent;
        }

        /// <summary>
        /// Internal initialization of the external display.
        /// </summary>
        /// <param name="itemXml">The data used to initialize the control.</param>
        /// <param name="options">The test driver options.</param>
        /// <returns></returns>
        private bool InitExternalDisplayInternal(string itemXml, ItemOptions options)
        {
            object[] oErrs = new object[0];
            try
            {
                if (LoadItem(itemXml))
                {
                    // This always passes false for showInTestDriver, so the driver mode starts
                    // off.
                    InitState(options, false);
                    // The size just after loading is the baseline that ResizeExternalItem and
                    // ShowExternalDisplay compare against to decide whether everything is visible.
                    this._InitialHeight = this.Height;
                    this._InitialWidth = this.Width;
                    if (_Parent != null)
                    {
                        // Deserialized components don't receive the host parent from LoadItem, so
                        // it is set here on each ComponentBase child.
                        for (int i = 0; i < Controls.Count; i++)
                        {
                            ComponentBase baseComp = Controls[i] as ComponentBase;
                            if (baseComp != null)
                            {
                                baseComp.SetVTSParent(_Parent);
                            }
                        }
                    }
                    SetMediaEncryptionSupport(this._encryptionSupport);

                    // Only the first scoring control is checked; if its runtime type name is
                    // DragDropListComponent, periodic state saving is turned off for this item.
                    foreach(Control ctrl in Controls)    
                    {
                        IScoringComponent scoringCtrl = ctrl as IScoringComponent;
                        if (scoringCtrl != null)
                        {
                            if (ctrl.GetType().Name == "DragDropListComponent")
                            {
                                _tmrState.Enabled = false;
                            }
                            break;
                        }
                    }

                    // Start runs only if the timer wasn't disabled above, leaving drag-drop items
                    // without autosave.
                    if (_tmrState.Enabled)
                        _tmrState.Start();

                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // don't log error if in non-confented mode.
                if (_Parent != null)
                {
                    _Parent.LogError(0, "TestQuestion InitExternalDisplay: " + ex.Message, ex.StackTrace, "", "", 0, ref oErrs);
                    if (ex.InnerException != null)
                        _Parent.LogError(0, "TestQuestion InitExternalDisplay: " + ex.InnerException.Message, "", "", "", 0, ref oErrs);
                }
                return false;
            }
        }

        /// <summary>
        /// Sets the item layout state and activity.
        /// This is called by InitExternalDisplay, as well as when the user chooses to reset the test.
        /// </summary>
        public void InitState(ItemOptions options, bool showInTestDriver)
        {
            bool lockControls = (options & ItemOptions.DISPFLAG_LOCK_CONTROLS) ==
                ItemOptions.DISPFLAG_LOCK_CONTROLS;
            this._showInTestDriver = showInTestDriver;
            if (options != this._Options)
            {
                this._Options = options;
            }
            if (ScoringComponent != null)
            {
                ((ComponentBase)_scoringComponent).Focus();
                ScoringComponent.InitState(this._Options, this._showInTestDriver);
            }
            if (lockControls)
            {
                Enabled = false;
            }
        }


        /// <summary>
        /// Initializes the external display.
        /// </summary>
        /// <param name="arInit">The initial state array.</param>
        /// <param name="lInitBytes">The number of init bytes.</param>
        /// <param name="lOptions">Options for this control.</param>
        /// <returns>False if the control was not initialized successfully.</returns>
        public bool InitExternalDisplay(ref byte[] arInit, int lInitBytes, int lOptions)
        {
            object[] oErrs = new object[0];
            try
            {
                return InitExternalDisplayInternal(ArrayToString(arInit, false), (ItemOptions)Math.Max(lOptions, 0));
            }
            catch (Exception ex)
            {
                // don't log error if in non-confented mode.
                if (_Parent != null)
                {
                    _Parent.LogError(0, "TestQuestion InitExternalDisplay: " + ex.Message, ex.StackTrace, "", "", 0, ref oErrs);
                    if (ex.InnerException != null)
                        _Parent.LogError(0, "TestQuestion nner InitExternalDisplay: " + ex.InnerException.Message, "", "", "", 0, ref oErrs);
                }
            }
            return false;
        }

        /// <summary>
        /// Besides storing the parent, this propagates it to this control and enables media
        /// encryption. It must be called before InitExternalDisplay, because that flag is pushed to
        /// media components only during initialisation.
        /// </summary>
        public void set_ExternalParent(ref VTSExternalItem.INCSExternalParent newParent)
        {
            _Parent = newParent;
            SetVTSParent(_Parent);
            this._encryptionSupport = true;
        }

        /// <summary>
        /// Only hides the window; the state, timer and parent are kept.
        /// </summary>
        public virtual bool HideExternalDisplay()
        {
            Visible = false;
            return true;
        }

        /// <summary>
        /// Set the parent window for the external display.
        /// </summary>
        /// <param name="hParentWnd">The HWND of the parent window.</param>
        /// <returns></returns>
        public virtual int SetParentWnd(int hParentWnd)
        {
            if (hParentWnd != this._oldParent &&
                (IntPtr)hParentWnd != this.hWndParent)
            {
                this.hWndParent = (IntPtr)hParentWnd;
                if (this.hWndParent != IntPtr.Zero)
                {
                    // Move not needed
                    SetParent(this.Handle, hWndParent);
                }

            }
            return _oldParent;
        }

        
        /// <summary>
        /// Returns the status of the external display.
        /// </summary>
        /// <param name="lDispState">The display state</param>
        /// <param name="viewedAll">The entire item was viewed.</param>
        /// <param name="sStateMsg">Any status message to return.</param>
        public void GetExternalDisplayStatus(ref int lDispState, ref bool viewedAll, ref string sStateMsg)
        {
            MediaStatus mediaStatus = GetMediaStatus();
            bool isMediaComplete = mediaStatus == MediaStatus.Complete;
            sStateMsg = "";
            if (!isMediaComplete && mediaStatus == MediaStatus.Error)
            {
                lDispState = (int)DISPLAY_STATE.DISPLAY_UNKNOWN;
            }
            else if (ScoringComponent != null)
            {
                // The DisplayStatus enum is cast to int as is, so its numbering is what the host
                // reads as a DISPLAY_STATE value.
                lDispState = (int)ScoringComponent.DisplayStatus;
                sStateMsg = ScoringComponent.GetCandidateResponse();
            }
            else
            {
                lDispState = (int)DISPLAY_STATE.DISPLAY_COMPLETED;
            }
            
            // An unknown state replaces any candidate response with the fixed no-answer message,
            // whether it came from a media error or from the scoring component.
            if (lDispState == (int)DISPLAY_STATE.DISPLAY_UNKNOWN)
            {
                sStateMsg = "There is no record of an answer.";
            }
            
            // All three conditions must hold; for example, full scrolling with media still
            // incomplete reports false.
            viewedAll = _ViewAllH && _ViewAllV && isMediaComplete;
        }
        /// <summary>
        /// Scores the external display.  It's possible that if scoring is turned off,
        /// that no score info (no ScoringComponents) could be available.
        /// </summary>
        /// <param name="nCorrect">Total correct</param>
        /// <param name="nIncorrect">Total incorrect</param>
        /// <param name="nNotAttempted">Total not attempted</param>
        /// <param name="nNotScored">Total number of items not scored</param>
        /// <param name="fRawScore">The raw score</param>
        /// <returns></returns>
        public bool ScoreExternalDisplay(ref short nCorrect, ref short nIncorrect, ref short nNotAttempted, ref short nNotScored, ref float fRawScore)
        {
            if (ScoringComponent != null)
            {
                nNotAttempted = (_scoringComponent.DisplayStatus == DisplayStatus.NotAttempted ? (short)1 : (short)0);
                if (nNotAttempted == 1)
                {
                    nCorrect = 0;
                    nIncorrect = 0;
                }
                else if (ScoringModelType == SCORINGMODEL_TYPE.Dichotomous)
                {
                    nCorrect = (short)(ScoringComponent.IsCorrect ? 1 : 0);
                    nIncorrect = (short)(ScoringComponent.IsCorrect ? 0 : 1);
                    fRawScore = (float)ScoringComponent.GetCandidateScore();
                    nNotScored = (short)(ScoringComponent.IsScored ? 0 : 1);
                }
                else if (ScoringModelType == SCORINGMODEL_TYPE.External)
                {
                    nCorrect = (short)(ScoringComponent.IsCorrect ? 1 : 0);
                    nIncorrect = (short)(ScoringComponent.IsCorrect ? 0 : 1);
                    fRawScore = 0;
                    nNotScored = (short)(ScoringComponent.IsScored ? 0 : 1);
                }
                else
                {
                    ScoreInfo scoreInfo = ScoringComponent.ScoreInfo;
                    string resp = ScoringComponent.GetCandidateResponse();
                    string correct = ScoringComponent.CorrectResponse;

                    // Retrieve the raw score from the scoring model in a format that
                    // the test driver can understand.
                    fRawScore = (float)ScoringModel.Evaluate(scoreInfo, resp, correct);

                    // For these two types, correctness comes from the score alone: a raw score of
                    // 0.5 gives one correct, and 0 gives one incorrect. These items always count
                    // as scored.
                    if (ScoringModelType == SCORINGMODEL_TYPE.WeightedImperfectMatching || ScoringModelType == SCORINGMODEL_TYPE.WordListMatching)
                    {
                        if (fRawScore > 0)
                        {
                            nCorrect = 1;
                            nIncorrect = 0;
                        }
                        else
                        {
                            nCorrect = 0;
                            nIncorrect = 1;
                        }
                        nNotScored = 0;
                    }
                    else
                    {
                        nCorrect = (short)(ScoringComponent.IsCorrect ? 1 : 0);
                        nIncorrect = (short)(ScoringComponent.IsCorrect ? 0 : 1);
                        nNotScored = (short)(ScoringComponent.IsScored ? 0 : 1);
                    }
                }
            }
            else
            {
                nNotScored = 1;
            }
            return true;
        }
        /// <summary>
        ///  Convert string to byte array
        ///  </summary>
        public static byte[] StrToByteArray(string str)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetBytes(str);
        }
        /// <summary>
        /// Pushes the same status to every child implementing IMediaComponent.
        /// </summary>
        private void SetMediaStatus(MediaStatus newStatus)
        {
            foreach (Control c in Controls)
            {
                IMediaComponent mc = c as IMediaComponent;
                if (mc != null)
                {
                    mc.MediaStatus = newStatus;
                }
            }
        }

        /// <summary>
        /// Set media objects to use encryption when sending a player url
        /// </summary>
        /// <param name="bEncrypt">Encryption is used when true, otherwise false</param>
        private void SetMediaEncryptionSupport(bool bEncrypt)
        {
            foreach (Control c in Controls)
            {
                IMediaComponent mc = c as IMediaComponent;
                if (mc != null)
                {
                    mc.UseEncryption = bEncrypt;
                }
            }
        }
        /// <summary>
        /// Returns the first status from a media child that isn't Unknown. Complete is returned
        /// when there are no media children or all report Unknown. For example, with children
        /// reporting Unknown and then Error, the result is Error.
        /// </summary>
        private MediaStatus GetMediaStatus()
        {
            foreach (Control c in Controls)
            {
                IMediaComponent mc = c as IMediaComponent;
                if (mc != null)
                {
                    if (mc.MediaStatus != MediaStatus.Unknown)
                        return mc.MediaStatus;
                }
            }
            return MediaStatus.Complete;
        }
        /// <summary>
        /// Gets the candidate or correct response from the item
        /// </summary>
        /// <param name="lRespType">ResponseType Enumeration</param>
        /// <param name="arResponse">String as an array of Unicode values</param>
        /// <param name="lBuffer">Response Size</param>
        /// <returns></returns>
        public virtual bool GetResponse(int lRespType, ref byte[] arResponse, int lBuffer)
        {
            
            ResponseType respType = (ResponseType)lRespType;
            if (this.ScoringComponent != null)
            {
                switch (respType)
                {
                    case ResponseType.CandidateResponse:
                        if (this.ScoringComponent.DisplayStatus != DisplayStatus.NotAttempted)
                        {
                            String res = this.ScoringComponent.GetCandidateResponse();
                            arResponse = ComponentBase.StringToArray(res,true);
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    case ResponseType.CorrectResponse:
                        arResponse = ComponentBase.StringToArray(this.ScoringComponent.CorrectResponse,true);
                        break;
                }
                                
                return true;
            }
            return false;
        }
        /// <summary>
        /// Releases the external display.
        /// </summary>
        /// <returns></returns>
        public virtual bool FreeExternalDisplay()
        {
            SetParent(this.Handle, (IntPtr)this._oldParent);
            SetMediaStatus(MediaStatus.Complete);
            Dispose();
            _tmrState.Stop();
            _tmrState.Enabled = false;
            return true;
        }
        /// <summary>
        /// Reading Handle creates the window handle if it doesn't exist yet; the pointer is
        /// returned narrowed to int.
        /// </summary>
        public virtual int hWnd
        {
            get
            {
                return (int)this.Handle;
            }
        }
        /// <summary>
        /// Indicates the number of bytes needed to save the current state.
        /// </summary>
        /// <returns></returns>
        public virtual int GetExternalStateBytes()
        {
            if (ScoringComponent != null)
            {
                string state = String.Format("{0}|{1}", this.GetMediaStatus(), ScoringComponent.GetCurrentState());
                return ComponentBase.Encoding.GetByteCount(state);
            }
            return 0;
        }
        public virtual bool  SelfNavigation
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// For an external item, reset the state based on the contents of the passed byte array, then perform a score
        /// </summary>
        /// <param name="arResponse">The response</param>
        /// <param name="lRespBytes">Length of the response</param>
        /// <param name="nCorrect">Total correct</param>
        /// <param name="nIncorrect">Total incorrect</param>
        /// <param name="nNotAttempted">Total not attempted</param>
        /// <param name="nNotScored">Total not scored</param>
        /// <param name="fRawScore">Raw score.</param>
        /// <returns>True</returns>
        public bool RescoreExternalDisplay(ref byte[] arResponse, int lRespBytes, ref short nCorrect, ref short nIncorrect, ref short nNotAttempted, ref short nNotScored, ref float fRawScore)
        {
        	String 	state;
        	
            state = ComponentBase.ArrayToString(arResponse, true);
            if (ScoringComponent != null)
            {
                ScoringComponent.SetCurrentState(state);
            }
            return ScoreExternalDisplay(ref nCorrect, ref nIncorrect,
                ref nNotAttempted, ref nNotScored, ref fRawScore);
        }
        /// <summary>
        /// Resizes the external item to the desired property.
        /// </summary>
        /// <param name="lLeft">Screen coordinate of the left side</param>
        /// <param name="lTop">Screen coordinate of the top</param>
        /// <param name="lWidth">Initial requested external item width</param>
        /// <param name="lHeight">Initial requested external item height</param>
        private void ResizeExternalItem(int lLeft, int lTop, int lWidth, int lHeight)
        {
            lLeft = Gdi32.TwipsToPixelX(lLeft);
            lWidth = Gdi32.TwipsToPixelX(lWidth);
            lTop = Gdi32.TwipsToPixelY(lTop);
            lHeight = Gdi32.TwipsToPixelY(lHeight);
            Location = new Point(lLeft, lTop);
            Size previousSize = this.PreferredSize;

            if (previousSize.Height <= TestQuestion.MaximumHeight - 17 && (this.PreferredSize.Width <= (TestQuestion.MaximumWidth - 17)))
            {
                lWidth = TestQuestion.MaximumWidth;
                lHeight = TestQuestion.MaximumHeight;
            }
            this.Size = new System.Drawing.Size(lWidth, lHeight);

            // With a horizontal scroll bar shown, the width counts as seen only if the control is
            // now at least as wide as it was after loading; with no scroll bar it is seen at once.
            if (this.HScroll)
            {
                this._ViewAllH = _InitialWidth <= this.Width;
            }
            else
            {
                this._ViewAllH = true;
            }
            if (this.VScroll)
            {
                _ViewAllV = _InitialHeight <= this.Height;
            }
            else
            {
                this._ViewAllV = true;
            }
        }
        /// <summary>
        /// Shows the external item at the desired position and size.
        /// </summary>
        /// <param name="lLeft">Screen coordinate of the left side</param>
        /// <param name="lTop">Screen coordinate of the top</param>
        /// <param name="lWidth">Initial requested external item width</param>
        /// <param name="lHeight">Initial requested external item height</param>
        public bool ShowExternalDisplay(int lLeft, int lTop, int lWidth, int lHeight)
        {
            try
            {
                if (hWndParent != IntPtr.Zero)
                    SetParent(this.Handle, this.hWndParent);

                LoadAccomodations();
                ApplyAccommodations(this, true);

                ResizeExternalItem(lLeft, lTop, lWidth, lHeight);

                this.Visible = true;
                this.BringToFront();
                if (this.HScroll)
                {
                    this._ViewAllH = _InitialWidth <= this.Width;
                }
                else
                {
                    this._ViewAllH = true;
                }
                if (this.VScroll)
                {
                    _ViewAllV = _InitialHeight <= this.Height;
                }
                else
                {
                    this._ViewAllV = true;
                }
                UpdateControl();
                // Sends this window the message that WndProc handles as WM_VSCROLL, with wParam 6.
                SendMessage(this.Handle, 0x115, (IntPtr)6, 0);
                return true;
            }
            catch (Exception ex)
            {
                object[] oErrs = new object[] { };
                _Parent.LogError(0, "TestQuestion ShowExternalDisplay: " + ex.Message, "", "", "", 0, ref oErrs);
                return false;
            }
        }
        /// <summary>
        /// The default implemetation call UpdateControl on all contained controls.
        /// </summary>
        public override void UpdateControl()
        {
            for (int i = 0; i < Controls.Count; ++i)
            {
                ComponentBase comp = Controls[i] as ComponentBase;
                if (comp != null)
                    comp.UpdateControl();
            }
        }
        /// <summary>
        /// Returns the response's byte count from the item .
        /// </summary>
        /// <param name="lRespType">The response type.</param>
        /// <param name="bIsASCII">ASCII response</param>
        /// <returns></returns>
        public virtual int GetResponseBytes(int lRespType, ref bool bIsASCII)
        {
            bIsASCII = true;//all of our responses are ascii so I'll default this

            byte[] ar = null;
            GetResponse(lRespType, ref ar, 0);//lbuffer is not used for my implementation
            int lRetBytes = 0;
            if (ar != null)
            {
                lRetBytes = ar.Length;
            }
            return lRetBytes;//length of the byte array
        }

        /// <summary>
        /// Sets the external item state.
        /// </summary>
        /// <param name="arState">The state to be used to modify the control.</param>
        /// <param name="lBytes">The length of the state array.</param>
        public virtual void SetExternalStateArray(ref byte[] arState, int lBytes)
        {
            // An empty array returns at once, leaving media and scoring state untouched.
            if (arState.Length == 0)
                return;
            try
            {
                String state = new string(ComponentBase.Encoding.GetChars(arState));
                string[] states = state.Split('|');
                SetMediaStatus((MediaStatus)Enum.Parse(typeof(MediaStatus), states[0], true));
                if (ScoringComponent != null && states.Length > 1)
                    ScoringComponent.SetCurrentState(states[1]);

            }
            catch (Exception ex)
            {
                object[] errors = new object[0];
                _Parent.LogError(0, "SetExternalStateArray failed ", ex.Message, "IIE", "TestQuestion", 0x44f, ref errors);
            }
        }
        /// <summary>
        /// Resizes the external item to the desired property.
        /// </summary>
        /// <param name="lLeft">Screen coordinate of the left side</param>
        /// <param name="lTop">Screen coordinate of the top</param>
        /// <param name="lWidth">Initial requested external item width</param>
        /// <param name="lHeight">Initial requested external item height</param>
        public bool ResizeExternalDisplay(int lLeft, int lTop, int lWidth, int lHeight)
        {
            ResizeExternalItem(lLeft, lTop, lWidth, lHeight);
            Trace.WriteLine("Resize display " + Size);
            return true;
        }
        /// <summary>
        /// Returns the state as an array of Unicode values
        /// </summary>
        /// <param name="arState">State</param>
        /// <param name="lBytes">State size in bytes</param>
        public virtual void GetExternalStateArray(ref byte[] arState, int lBytes)
        {
            String state = String.Empty;
            if (ScoringComponent != null)
            {
                state = String.Format("{0}|{1}", this.GetMediaStatus(), ScoringComponent.GetCurrentState());
            }
            else
                state = this.GetMediaStatus().ToString();
            arState = ComponentBase.Encoding.GetBytes(state);
            lBytes = arState.Length;
        }
        /// <summary>
        /// Get scoring info for this item.
        /// </summary>
        /// <param name="nItems"></param>
        /// <param name="fMaxScore"></param>
        /// <param name="fMinScore"></param>
        /// <returns></returns>
		public virtual bool GetScoreInfo(ref short nItems, ref float fMaxScore, ref float fMinScore)
        {
			if (ScoringComponent != null)
			{
                if (ScoringModelType == SCORINGMODEL_TYPE.Dichotomous || ScoringModelType == SCORINGMODEL_TYPE.External)
                {
                    nItems = 1;
                    fMinScore = 0;// If not scored then the min and max are zero.
                    fMaxScore = (ScoringComponent.IsScored ? (short)ScoringComponent.GetMaximumScore() : (short)0);
                }
                else
                {
                    ScoreInfo scoreInfo = ScoringComponent.ScoreInfo;
                    nItems = (short)scoreInfo.ScorePerResponse;
                    fMinScore = scoreInfo.MinimumScore;
                    fMaxScore = scoreInfo.MaximumScore;
                }
			}
            else
            {
                nItems = 0;
                fMaxScore = 0;
                fMinScore = 0;
            }
			return true;
		}
        /// <summary>
        /// Under code access security this demands full trust from callers. Scroll messages are
        /// inspected only while some direction is still unviewed, and base.WndProc runs for every
        /// message either way. Any exception is logged through the parent.
        /// </summary>
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message m)
        {
            try
            {
                // look for WM_VSCROLL or WM_HSCROLL
                if (!_ViewAllH || !_ViewAllV)
                {
                    switch (m.Msg)
                    {
                        case 0x115: // WM_VSCROLL
                            // Checks only when a vertical scroll ends. The direction counts as
                            // seen once position plus client height plus one reaches the range
                            // maximum. For example, nPos 400 with Height 600 gives 1001, which is
                            // at least an nMax of 1000, so the vertical direction is marked seen.
                            if (!this._ViewAllV && ((m.WParam.ToInt32() == 8 /* SB_ENDSCROLL */)))
                            {
                                SCROLLINFOSTRUCT si = new SCROLLINFOSTRUCT();
                                si.fMask = (int)(User32.ScollInfoMask.SIF_POS | User32.ScollInfoMask.SIF_RANGE |
                                    User32.ScollInfoMask.SIF_TRACKPOS);
                                si.cbSize = Marshal.SizeOf(si);

                                // gets the current scroll position and range
                                User32.GetScrollInfo(m.HWnd, User32.SB_VERT, ref si);
                                if (si.nPos + this.Height + 1 >= si.nMax)
                                {
                                    Trace.WriteLine("Vertical Item Presented");
                                    this._ViewAllV = true;
                                }
                            }
                            break;
                        case 276: // WM_HSCROLL
                            if (!this._ViewAllH)
                            {
                                if (m.WParam.ToInt32() == 8 /* SB_ENDSCROLL */)
                                {
                                    SCROLLINFOSTRUCT si = new SCROLLINFOSTRUCT();
                                    si.fMask = (int)(User32.ScollInfoMask.SIF_POS | User32.ScollInfoMask.SIF_RANGE |
                                        User32.ScollInfoMask.SIF_TRACKPOS);
                                    si.cbSize = Marshal.SizeOf(si);

                                    // gets the current scroll position and range
                                    User32.GetScrollInfo(m.HWnd, User32.SB_HORZ, ref si);
                                    // Same rule as the vertical case, using the client width and
                                    // the horizontal range.
                                    if (si.nPos + this.Width + 1 >= si.nMax)
                                    {
                                        Trace.WriteLine("Horizontal Item Presented");
                                        this._ViewAllH = true;
                                    }
                                }
                            }
                            break;
                    }
                }
                base.WndProc(ref m);
            }
            catch(Exception ex)
            {
                object[] oErrs = new object[] { };
                _Parent.LogError(0, "TestQuestion WndProc: " + ex.Message, "", "", "", 0, ref oErrs);
            }
        }
        /// <summary>
        /// Mono's scroll bars raise Scroll (its orientation not always right) and send no WM_VSCROLL
        /// or WM_HSCROLL: the candidate's scrolling sets the viewed-all flags by the rule of WndProc.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se)
        {
            // Both axes are checked on every scroll, whatever the event says. For example,
            // VerticalScroll.Value 300 plus Height 649 plus 1 is 950, which reaches a Maximum of
            // 900, so the height counts as seen.
            base.OnScroll(se);
            if (VerticalScroll.Value + this.Height + 1 >= VerticalScroll.Maximum)
                this._ViewAllV = true;
            if (HorizontalScroll.Value + this.Width + 1 >= HorizontalScroll.Maximum)
                this._ViewAllH = true;
        }
        /// <summary>
        /// Lets the editor accept or refuse a new control. A second scoring control is refused
        /// unless AddComponent or ReplaceComponent set _addedTemplate just before. Every accepted
        /// call clears that flag, so the permission covers one add. An accepted scoring control
        /// becomes the cached ScoringComponent.
        /// </summary>
        public bool FireControlAdded(ComponentBase addedControl, ref string statusMessage)
        {
            if (addedControl as IScoringComponent != null)
            {
                if (ScoringComponent != null && _addedTemplate == false)
                {
                    statusMessage = "Only one scoring control is allowed per question";
                    return false;
                }

                _scoringComponent = addedControl as IScoringComponent;
                _addedTemplate = false;
                statusMessage = "Scoring Control added";
                return true;
            }
            else
            {
                statusMessage = "Control added";
                _addedTemplate = false;
                return true;
            }
        }

        /// <summary>
        /// Compares references; removing the current scoring control clears the cache, so the next
        /// ScoringComponent read rescans the children.
        /// </summary>
        public void FireControlRemoved(ComponentBase removedControl)
        {
            if (removedControl == ScoringComponent)
                _scoringComponent = null;
        }

        #endregion

        #region Events
        /// <summary>
        /// Each newly added child goes to the front, so content added after the margin panels draws
        /// above them.
        /// </summary>
        private void TestQuestion_ControlAdded(object sender, ControlEventArgs e)
        {
            e.Control.BringToFront();
        }
        private void TestQuestion_ControlRemoved(object sender, ControlEventArgs e)
        {

        }
        /// <summary>
        /// Builds the margin frame when the control first loads, as LoadItem also does before
        /// deserializing.
        /// </summary>
        private void TestQuestion_Load(object sender, EventArgs e)
        {
            AddFrame();
        }
        #endregion
    }
}
