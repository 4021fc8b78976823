/*
 * Gives managed code a typed view of a COM editor component. It can create the control, ask it for
 * an editor, drive the editor through its properties and commands, and handle its EditorEvent1
 * notifications. Adding a handler makes EditorEvents_EventProvider find the connection point on
 * the control, create an EditorEvents_SinkHelper holding the delegate, advise that sink and keep
 * the returned cookie. The event source then calls EditorEvent1 on the sink, and the sink passes
 * the message string on to the delegate. Removing a handler unadvises the matching sink by its
 * cookie, and removing the last one also releases the connection point.
 */
namespace QuadeLio {
    /// <summary>
    /// With ClassInterfaceType.None the runtime exposes no class interface for this type, so the
    /// event source reaches the sink only through the EditorEvents interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class EditorEvents_SinkHelper : QuadeLio.EditorEvents {
        
        /// <summary>
        /// The one handler this sink forwards to. The provider's add accessor sets it after Advise
        /// has succeeded; while it is null, incoming events are dropped.
        /// </summary>
        public QuadeLio.EditorEvents_EditorEvent1EventHandler m_EditorEvent1Delegate;
        
        /// <summary>
        /// Cookie returned by Advise, which Unadvise later needs to detach exactly this sink. It
        /// stays 0 until the sink is advised.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Runs when the event source fires EditorEvent1 through the EditorEvents interface. It
        /// forwards the message only when a delegate is attached.
        /// </summary>
        public void EditorEvent1(string message) {
            if ((this.m_EditorEvent1Delegate != null)) {
                this.m_EditorEvent1Delegate(message);
            }
        }
        
        /// <summary>
        /// Internal, so only code in this assembly, such as the provider's add accessor, creates
        /// sinks. Each one starts unadvised and with no handler.
        /// </summary>
        internal EditorEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_EditorEvent1Delegate = null;
        }
    }
    
    /// <summary>
    /// Runs the EditorEvent1 event for the control. It keeps the container passed in at
    /// construction, a connection point that is looked up only when first needed, and one sink
    /// helper per added handler; the add and remove accessors share these three fields under a lock
    /// on this instance.
    /// </summary>
    internal sealed class EditorEvents_EventProvider : QuadeLio.EditorEvents_Event, System.IDisposable {

        /// <summary>
        /// Used only by Init to look up the connection point.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// Sink helpers in the order their handlers were added. It is null before the first add and
        /// again after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null means no sink is connected, and the next add calls Init to connect again.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Builds the connection point's interface id from 16 bytes, asks the container for that
        /// connection point, stores it and starts an empty sink list. It runs from add whenever the
        /// stored connection point is null.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.UCOMIConnectionPoint pPoint = null;
            System.Guid tmp;
            byte[] gidBytes= { 165, 240, 132, 53, 60, 113, 138, 67, 186, 61, 117, 206, 6, 15, 35, 156 };
            tmp = new System.Guid(gidBytes);
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pPoint);
            this.m_ConnectionPoint = pPoint;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Locking on this keeps add and remove from racing on the list and the connection point.
        /// Each add creates and advises a new sink even for a delegate that is already attached, so
        /// adding the same handler twice makes it run twice per event.
        /// </summary>
        public event QuadeLio.EditorEvents_EditorEvent1EventHandler EditorEvent1 { add {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                QuadeLio.EditorEvents_SinkHelper helper = new QuadeLio.EditorEvents_SinkHelper();
                int cookie = 0;
                // Advise comes before the sink is stored, so if it throws, nothing has been added
                // to the list. Because the delegate is attached only afterwards, an event that
                // arrives in between finds no handler and is ignored.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_EditorEvent1Delegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        // Searches in add order for the first sink whose delegate equals value and detaches only
        // that sink. A handler added twice therefore needs two removes, and a value that is not
        // found changes nothing.
        remove {
            System.Threading.Monitor.Enter(this);
            try {
                // The list is null when nothing is attached, so count becomes 0 and the loop does
                // not run.
                int count = ((this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count);
                for (int index = 0; (index < count); index = (index + 1)) {
                    QuadeLio.EditorEvents_SinkHelper helper = ((QuadeLio.EditorEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));

                    if (((helper.m_EditorEvent1Delegate != null) && helper.m_EditorEvent1Delegate.Equals(value))) {
                        // The loop breaks right after RemoveAt, so it never reads past the list
                        // that has just shrunk.
                        this.m_aEventSinkHelpers.RemoveAt(index);

                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // count holds the size before removal, so 1 means the list is now empty.
                        // For example, with two handlers the first remove sees count 2 and keeps
                        // the connection point; the second sees count 1, releases it and clears
                        // both fields, and the next add calls Init again.
                        if ((count == 1)) {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        } }
        
        /// <summary>
        /// Throws InvalidCastException when container does not implement the connection point
        /// container interface. No lookup happens until the first add.
        /// </summary>
        public EditorEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.UCOMIConnectionPointContainer)(container));
        }
        
        public void Dispose() {
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// Values passed to IEditor.InvokeMenuCommand; the int backing means they cross to the
    /// component as these numbers.
    /// </summary>
    public enum Command : int {
        
        AlignLeft = 1,
        
        AlignRight = 2,

        AlignVerticalCenters = 3,

        AlignTop = 4,
        
        AlignBottom = 5,
        
        AlignHorizontalCenters = 6,
        
        CenterHorizontally = 7,
        
        CenterVertically = 8,
        
        SizeControlWidth = 9,
        
        SizeControlHeight = 10,
        
        SizeControl = 11,
        
        Delete = 12,
    }
    
    /// <summary>
    /// Factory interface of the control; CreateEditor returns the editor as a COM interface
    /// pointer.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("62806188-AB51-4572-A01E-9D47BA91DB4A")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((short)4288)]
    public interface IEditorControl {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        QuadeLio.IEditor CreateEditor();
    }
    
    /// <summary>
    /// COM class of the control. Its members are extern and InternalCall, so each call goes through
    /// runtime COM interop to the component registered under this Guid. ComSourceInterfaces names
    /// EditorEvents as the interface the control fires events on.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((short)2)]
    [System.Runtime.InteropServices.GuidAttribute("4992EB79-296E-462F-9DEF-7BAED5DAB7AE")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("QuadeLio.EditorEvents\0\0")]
    public class EditorControlClass : IEditorControl, QuadeLio.EditorControl, QuadeLio.EditorEvents_Event {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern QuadeLio.IEditor CreateEditor();

        /// <summary>
        /// The runtime carries out add and remove for this event through the ComEventInterface of
        /// EditorEvents_Event, which points to EditorEvents_EventProvider.
        /// </summary>
        public virtual extern event QuadeLio.EditorEvents_EditorEvent1EventHandler EditorEvent1;
    }

    /// <summary>
    /// The CoClass attribute lets managed code write new EditorControl() and get an
    /// EditorControlClass. It shares its Guid with IEditorControl, so COM treats both as the same
    /// interface.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("62806188-AB51-4572-A01E-9D47BA91DB4A")]
    [System.Runtime.InteropServices.CoClassAttribute(typeof(QuadeLio.EditorControlClass))]
    public interface EditorControl : IEditorControl, QuadeLio.EditorEvents_Event {
    }

    /// <summary>
    /// Managed event view of the control. ComEventInterface pairs the EditorEvents source interface
    /// with the provider class that implements these events, and ComVisible false keeps the
    /// interface out of COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((short)16)]
    [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(QuadeLio.EditorEvents), typeof(QuadeLio.EditorEvents_EventProvider))]
    public interface EditorEvents_Event {
        event QuadeLio.EditorEvents_EditorEvent1EventHandler EditorEvent1;
    }
    
    /// <summary>
    /// Matches the signature of EditorEvents.EditorEvent1, so the sink can forward its message
    /// unchanged; the string crosses as a BSTR.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void EditorEvents_EditorEvent1EventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string message);
    
    /// <summary>
    /// Dispatch-only event interface. The sink implements it, and the event source calls it by
    /// DispId 1.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((short)4096)]
    [System.Runtime.InteropServices.GuidAttribute("3584F0A5-713C-438A-BA3D-75CE060F239C")]
    public interface EditorEvents {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(

        System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void EditorEvent1([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string message);
    }
    
    /// <summary>
    /// Values assigned to and read from IEditor.Mode.
    /// </summary>
    public enum EditorMode : int {
        
        Design = 1,
        
        Review = 2,
        
        CorrectAnswer = 3,
        
        TestDriver = 4,
    }
    
    /// <summary>
    /// Editor object returned by IEditorControl.CreateEditor. Each property and method is reached
    /// by its own DispId from 1 to 9, and strings cross as BSTRs.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("830871E0-D47D-40B9-9B42-E1D05A06D969")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((short)4288)]
    public interface IEditor {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        string ItemData {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        string ItemType {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        QuadeLio.EditorMode Mode {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            get;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void Initialize();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void ShowTestEmulation([System.Runtime.InteropServices.InAttribute()] bool Show);
        
        /// <summary>
        /// Returns the result as a bool and also hands back a message string through the out
        /// parameter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        bool ValidateItem([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pMessage);
        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        bool IsModified {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(7)]
            get;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(7)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        bool Locked {

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(8)]
            get;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(8)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// Takes one of the Command values, which crosses as its int value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        void InvokeMenuCommand([System.Runtime.InteropServices.InAttribute()] QuadeLio.Command Command);
    }
    
    /// <summary>
    /// Exposes one readable and writable string property, Data, which crosses as a BSTR.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("DEBF378C-0906-3F47-A565-4972C5CF1ACE")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((short)4304)]
    public interface IExtenalItemBridge {
        
        [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
        string Data {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
    }
}
