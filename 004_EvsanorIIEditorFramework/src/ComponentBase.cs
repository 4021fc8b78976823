/*
 * Defines a Windows Forms user control that serves as the base for editor items. It holds a
 * position, a bitmap and a display name, and enforces a minimum size whenever the control is
 * resized or undocked. Once SetVTSParent supplies an external parent, every paint logs a note
 * through that parent, and a trace listener bound to it is created; Dispose removes that listener
 * from Trace.Listeners. ApplyAccommodations reads colour and font schemes from an
 * IAccommodationService in the control's own service container and pushes them down the control
 * tree through SetAccommodation. The static helpers convert between strings and bytes using either
 * this class's Unicode encoding or the serializer's encoding.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.ComponentModel;
using System.ComponentModel.Design;

using System.Diagnostics;
using System.Drawing;

using System.Text;
using System.Windows.Forms;
using System.Xml;

using Evsanor.IIEditor.Framework.Attribute;
using System.Runtime.InteropServices;

using Evsanor.IIEditor.Framework.Acc;
using Evsanor.IIEditor.Framework.Accommodation;
using VTSExternalItem;
using Evsanor.IIEditor.Framework.Serialization;

namespace Evsanor.IIEditor.Framework
{
    /// <summary>
    /// IIEditorXmlSerializer writes a property when its name is accepted by the
    /// SerializableProperties attribute of the object's type or of its base type, so subclasses get
    /// this list in addition to their own.
    /// </summary>
    [Evsanor.IIEditor.Framework.Attribute.SerializableProperties("DisplayName,Name,Size,Dock,BackColor,Font,Location")]
    [Evsanor.IIEditor.Framework.Attribute.BrowsableProperties("DisplayName,Size,Dock,BackColor,Location")]
    [TypeConverter(typeof(Evsanor.IIEditor.Framework.Serialization.ComponentConverter))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    public class ComponentBase : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Used by ArrayToString and StringToArray when testDriver is true; Unicode here is UTF-16,
        /// so "A" becomes the two bytes 0x41, 0x00.
        /// </summary>
        protected static System.Text.Encoding Encoding = System.Text.Encoding.Unicode;
        /// <summary>
        /// Created at most once, in SetVTSParent, and removed from Trace.Listeners in Dispose.
        /// </summary>
        protected ExternalParentTraceListener Tracer;
        /// <summary>
        /// Stays null until SetVTSParent is called; paint logging is skipped while it is null.
        /// </summary>
        protected INCSExternalParent _Parent;
        /// <summary>
        /// Starts empty; GetService and therefore ApplyAccommodations look only in this container.
        /// </summary>
        protected IServiceContainer mServiceContainer;

        private Position mPos;

        #region interface properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Position Position
        {
            get { return mPos; }
            set { mPos = value; }
        }
        protected Bitmap _Bitmap = null;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Bitmap Bitmap
        {
            get
            {
                return _Bitmap;
            }
            set
            {
                _Bitmap = value;
            }
        }

        #endregion

        public ComponentBase()
        {
            this.InitializeComponent();
            this.mServiceContainer = new ServiceContainer();
        }

        private void InitializeComponent()
        {
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Name = "ExternalItem";
            this.Font = new System.Drawing.Font("Arial", 12F);
            this.TabStop = false;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Event_Paint);
        }

        /// <summary>
        /// Runs on every paint and sends the concrete type name and font to the parent's log;
        /// LogNote takes its arguments as an object array passed by reference.
        /// </summary>
        private void Event_Paint(object sender, PaintEventArgs e)
        {
            if (_Parent != null)
            {
                string note = string.Format("{0} - {1}", this.GetType().ToString(), this.Font.ToString());
                object[] noteArgs = new object[] { note };
                _Parent.LogNote("ComponentBase.cs", "Event Paint", ref noteArgs);
            }
        }

        /// <summary>
        /// Removes focus moving borders from display
        /// </summary>
        protected override bool ShowFocusCues
        {
            get { return false; }
        }

        /// <summary>
        /// OnResize keeps the control at least this size, and OnDockChanged shrinks it to exactly
        /// this size when Dock becomes None, which is 1 x 1 unless a subclass raises these values.
        /// </summary>
        protected int _minimumWidth = 1;
        protected int _minimumHeight = 1;

        #region Display name

        private string _DisplayName = "UNKNOWN";
        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        #endregion

        /// <summary>
        /// Any exception, for example from a null array, yields an empty string. With testDriver
        /// false the serializer's Encoding, which starts as ASCII, reads one byte per character, so
        /// { 0x41, 0x00 } gives "A" followed by a NUL character instead of "A".
        /// </summary>
        public static string ArrayToString(byte[] array, bool testDriver)
        {
            try
            {
                if (testDriver)
                {
                    return new string(ComponentBase.Encoding.GetChars(array));
                }
                else
                {
                    return new string(IIEditorXmlSerializer.Encoding.GetChars(array));
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Any exception, such as a null string, yields an empty array instead of propagating.
        /// </summary>
        public static byte[] StringToArray(string data, bool testDriver)
        {
            try
            {
                if (testDriver)
                {
                    return Encoding.GetBytes(data);
                }
                else
                {
                    return IIEditorXmlSerializer.Encoding.GetBytes(data);
                }
            }
            catch
            {
                return new Byte[0];
            }
        }

        protected override void OnDockChanged(EventArgs e)
        {
            base.OnDockChanged(e);
            // Undocking resets the size instead of keeping the docked size.
            if (Dock == DockStyle.None)
            {
                Height = _minimumHeight;
                Width = _minimumWidth;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Clamping happens before base.OnResize raises Resize, so handlers only see the
            // clamped size; the size change made here triggers another resize, which finds the
            // size already in range.
            if (Height < _minimumHeight) Height = _minimumHeight;
            if (Width < _minimumWidth) Width = _minimumWidth;
            base.OnResize(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The listener is only touched on an explicit dispose, not on the finalizer path.
            if (disposing)
            {
                if (Tracer != null)
                {
                    Trace.Listeners.Remove(Tracer);
                }
            }
            base.Dispose(disposing);
        }

        #region Rendering and event firing methods

        /// <summary>
        /// Hook for subclasses to refresh their display; the base does nothing.
        /// </summary>
        public virtual void UpdateControl()
        {
        }

        /// <summary>
        /// Converts accomodation properties into control appearence behavior.
        /// </summary>
        /// <param name="control">Control to affect.</param>
        /// <param name="foreColor">Foreground display color.</param>
        /// <param name="backColor">Background display Color.</param>
        /// <param name="newFont">Custom display font.</param>
        /// <param name="recursive">Determines whether this should be cascaded into contained controls.</param>
        public virtual void SetAccommodation(Control control, Color foreColor, Color backColor, Font newFont, bool recursive)
        {
            // Color.Empty and a null font mean "leave this property as it is", which is how
            // ApplyAccommodations signals a missing or rejected scheme.
            if (backColor != Color.Empty)
            {
                control.BackColor = backColor;
            }
            if (foreColor != Color.Empty)
            {
                control.ForeColor = foreColor;
            }
            // RichTextBox controls keep their own font. For every other control IsAccessible ends
            // up false afterwards, whatever it was before.
            if (newFont != null && !(control is RichTextBox))
            {
                control.IsAccessible = true;
                control.Font = newFont;
                control.IsAccessible = false;
            }
            // Children get the same values depth-first, before this control's own ListBox check
            // below.
            if (recursive)
            {
                foreach (Control childControl in control.Controls)
                {
                    SetAccommodation(childControl, foreColor, backColor, newFont, recursive);
                }
            }
            // A ListBox whose new font is larger than 15 units gets a permanent scroll bar; a
            // later smaller font does not clear the flag.
            if (newFont != null && newFont.Size > 15 && control is ListBox)
            {
                (control as ListBox).ScrollAlwaysVisible = true;
            }
        }

        /// <summary>
        /// Inspects available conversion services to apply accommodation behavior displays.
        /// </summary>
        /// <param name="control">Control to affect.</param>
        /// <param name="recursive">Determines whether this should be cascaded into contained controls.</param>
        public virtual void ApplyAccommodations(Control control, bool recursive)
        {
            IAccommodationService serv = (IAccommodationService)GetService(typeof(IAccommodationService));
            if (serv != null)
            {
                Color foreColor = Color.Empty;
                Color backColor = Color.Empty;
                Font newFont = null;

                if (serv.ColorAccommodation != null)
                {
                    ColorScheme scheme = serv.ColorAccommodation.SelectedScheme;
                    // A scheme whose back and fore colours are equal is ignored entirely, leaving
                    // both colours Empty; a negative value leaves only that side Empty, and other
                    // values are OLE colours (0x00BBGGRR, so 0x0000FF is red).
                    if (scheme != null && scheme.BackColor != scheme.ForeColor)
                    {
                        backColor = (scheme.BackColor >= 0 ? ColorTranslator.FromOle(scheme.BackColor) : Color.Empty);
                        foreColor = (scheme.ForeColor >= 0 ? ColorTranslator.FromOle(scheme.ForeColor) : Color.Empty);
                    }
                }
                if (serv.FontAccommodation != null)
                {
                    FontScheme scheme = serv.FontAccommodation.SelectedScheme;
                    // Only a positive size produces a font, always Tahoma at that size in points.
                    if (scheme != null && scheme.Size > 0)
                    {
                        newFont = new Font("Tahoma", scheme.Size);
                    }
                }

                // Applies the result to this control and everything it contains.
                SetAccommodation(this, foreColor, backColor, newFont, true);
            }
        }

        /// <summary>
        /// Validates object state.
        /// </summary>
        /// <param name="errors">List of error messages describing validation errors.</param>
        /// <returns>True if valid.</returns>
        public virtual bool Validate(ArrayList errors)
        {
            // The base accepts every state and adds nothing to errors; subclasses append messages
            // and return false.
            return true;
        }

        public virtual void SetVTSParent(INCSExternalParent newParent)
        {
            _Parent = newParent;

            // The tracer is bound to the first non-null parent only; a later call with a different
            // parent updates _Parent but keeps the existing tracer.
            if (Tracer == null && _Parent != null)
            {
                Tracer = new ExternalParentTraceListener("IIE", _Parent);
            }
        }

        #endregion

        #region service functions

        /// <summary>
        /// Queries only this control's own container, not the designer site, and returns null when
        /// nothing of that type is registered.
        /// </summary>
        public object GetService(Type serviceType)
        {
            object objResult = null;
            if (mServiceContainer != null)
                objResult = mServiceContainer.GetService(serviceType);

            return objResult;
        }

        #endregion

        #region Export Xml

        /// <summary>
        /// Hook for subclasses to write their own XML; the base writes nothing.
        /// </summary>
        public virtual void ExportXml(string exportFormat, bool isPresentation, XmlTextWriter itemWriter)
        {
        }

        #endregion
    }
}
