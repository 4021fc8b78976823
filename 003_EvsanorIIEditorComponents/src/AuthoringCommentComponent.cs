/*
 * A designer-only comment box: a labelled multiline text box whose text is kept in a plain text
 * file. Comments are read from FileLocation when the component loads, if SaveToFile is true, and
 * whenever FileLocation is set, even when it is false. They are written back when the handle is
 * destroyed in design mode or when Writecomments is called, in both cases only while SaveToFile is
 * true. Errors on every file read and write are swallowed, so a missing or unwritable file leaves
 * the text as it was. At run time the component hides itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Serialization;

namespace Evsanor.IIEditor.Components
{
    /// <summary>
    /// Summary description for AuthoringCommentComponent.
    /// </summary>
    [SerializableProperties("FileLocation,SaveToFile")]
    [ToolboxItem(true)]
    [TypeConverter(typeof(Evsanor.IIEditor.Framework.Serialization.ComponentConverter))]
    [Designer(typeof(AuthoringComponentDesigner))]
    public class AuthoringCommentComponent : Evsanor.IIEditor.Framework.ComponentBase
    {
        #region IILearn Editor Properties

        private bool _saveToFile = true;
        public bool SaveToFile
        {
            get { return _saveToFile; }
            set { _saveToFile = value; }
        }

        /// <summary>
        /// Relative default name; Writecomments treats this exact value as not yet resolved and
        /// replaces it with a directory-based path.
        /// </summary>
        string _fileLocation = "comments.txt";
        public string FileLocation
        {
            get { return _fileLocation; }
            set 
            {
                // Try to load the comments file if saved by user in new location.
                _fileLocation = value;
                // Loading replaces the current text only if a file exists at the new location;
                // otherwise the text is kept.
                LoadCommentsFile();
            }
        }

        public override Color BackColor
        {
            set
            {
                // Until InitializeComponent has created the text box, assignments are ignored;
                // afterwards the component and the text box share one background colour.
                if (txtComments != null)
                {
                    base.BackColor = txtComments.BackColor = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Get or set text property for the component
        /// </summary>
        public string Comments
        {
            get { return txtComments.Text; }
            set { txtComments.Text = value; }
        }
        #endregion

        #region Component Designer generated code
        private TextBox txtComments;
        private Label label1;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtComments = new System.Windows.Forms.TextBox();
            this.SuspendLayout();

            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(312, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Comments";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;

            this.txtComments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtComments.ForeColor = System.Drawing.Color.Red;
            this.txtComments.Location = new System.Drawing.Point(0, 16);
            this.txtComments.Multiline = true;
            this.txtComments.Name = "txtComments";
            this.txtComments.ScrollBars = ScrollBars.Vertical;
            this.txtComments.Size = new System.Drawing.Size(312, 112);
            this.txtComments.TabIndex = 2;
            this.txtComments.Text = "";
            
            this.Controls.Add(this.txtComments);
            this.Controls.Add(this.label1);

            this.Font = new Font("Tahoma", 11.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "AuthoringCommentComponent";
            this.Size = new Size(312,128);
            this.ResumeLayout(false);

        }
        #endregion

        public AuthoringCommentComponent()
        {
            InitializeComponent();
            this.DisplayName = "COMMENTS";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Load component with parent form (when user loads component with movie)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (_saveToFile)
            {
                try 
                {
                    if (File.Exists(_fileLocation))
                    {
                        using(FileStream fs = File.OpenRead(_fileLocation))
                        {
                            StreamReader sr = new StreamReader(fs);
                            this.Comments = sr.ReadToEnd();
                            fs.Close(); 
                        }
                    }
                } catch {}
            }

            // Visible only in the designer, so authored comments never show at run time.
            this.Visible = this.DesignMode;  
        }
        /// <summary>
        /// File.Create overwrites any existing file, so the file always ends up holding the current
        /// text, even when it is empty.
        /// </summary>
        protected override void DestroyHandle()
        {
            if (this.DesignMode && _saveToFile)
            {
                try {
                    using (FileStream fs = File.Create(_fileLocation))
                    {
                        StreamWriter sw = new StreamWriter(fs);
                        sw.Write(this.Comments);
                        sw.Flush();
                        fs.Close();
                    }

                } catch {}

            }
            base.DestroyHandle();
        }

        /// <summary>
        /// Load the saved comments file if a new location is provided.
        /// </summary>
        void LoadCommentsFile()
        {
            try 
            {
                if (File.Exists(_fileLocation))
                {
                    using(FileStream fs = File.OpenRead(_fileLocation))
                    {
                        StreamReader sr = new StreamReader(fs);
                        this.Comments = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }
            catch {}
        }

        /// <summary>
        /// Ask the parent for its save directory, or use the temp directory when there is no parent.
        /// </summary>
        void SetFileLocation()
        {
            // Both are filled by the parent's InfoRequest through ref arguments.
            object saveDirectory = null;
            object fileName = null;
            if (_Parent != null)
            {
                _Parent.InfoRequest(VTSExternalItem.Request.SaveDirectory, ref saveDirectory, ref fileName);
                // The directory string and the file name are joined by plain concatenation, with
                // no separator inserted. If the parent returns nothing, the location stays
                // unchanged.
                if (saveDirectory != null || fileName != null)
                {
                    _fileLocation = saveDirectory.ToString() + "comments.txt";
                    return;
                }
            }
            else
            {
                // Path.GetTempPath ends with a directory separator, so the file lands inside the
                // temp folder.
                _fileLocation = Path.GetTempPath() + "comments.txt";
            }
        }

        /// <summary>
        /// Get the Parent save directory and complete the name of the file.
        /// </summary>
        public void Writecomments()
        {
            try 
            {
                // Empty text is never written here, so an existing file keeps its older contents
                // when the user clears the box.
                if (this.Comments == string.Empty || !_saveToFile)
                    return;

                // Only the default relative name is resolved; a location set through FileLocation
                // is used as it is.
                if (_fileLocation == "comments.txt")
                    SetFileLocation();

                using(FileStream fs = File.Create(_fileLocation))
                {
                    StreamWriter sw = new StreamWriter(fs);
                    sw.Write(this.Comments);
                    sw.Flush();
                    sw.Close();
                }
            } catch{}
        }

        /// <summary>
        /// Nothing to refresh; the text box already holds the component's state.
        /// </summary>
        public override void UpdateControl() {}
    }
}
