/*
 * A modal dialog for editing a rich-text value. The constructor loads the given string, and a
 * right-click menu on the text box opens font and color dialogs that restyle the current
 * selection. TextString returns the content as RTF. OK sets the dialog result, and Cancel is also
 * bound to the Escape key through CancelButton.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Evsanor.IIEditor.Framework
{
	public class TextEditorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components;
		private FormattedTextBox edtText;
		private System.Windows.Forms.ImageList images;

		public string TextString
		{
			// Always RTF markup, even when plain text was loaded.
			get
			{
				return this.edtText.Rtf;
			}
		}

		private ContextMenu popup = new ContextMenu();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inputValue"></param>
		public TextEditorForm(string inputValue)
		{
            try
            {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
                // Create the popup menu to be displayed on right click on the RichTextBox
				CreatePopupMenu();
                // Strings starting with '{\rtf' are loaded as RTF, anything else (a plain text may
                // start with '{' too) as plain text; a null value leaves the box empty. Any exception,
                // such as one from malformed RTF, is swallowed, so the form is still created with
                // whatever was loaded.
                if (inputValue != null)
                {
                    if (inputValue.StartsWith("{\\rtf"))
                    {
                        edtText.Rtf = inputValue;
                    }
                    else
                    {
                        edtText.Clear();
                        edtText.AppendText(inputValue);
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing.  Eat the exception and move on.  We don't want to crash the whole tool.
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The container owns the image list created in InitializeComponent.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.images = new System.Windows.Forms.ImageList(components);
            this.edtText = new FormattedTextBox();
            this.SuspendLayout();
            //  
            // btnOK  
            //  
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.Location = new System.Drawing.Point(160, 248);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //  
            // btnCancel  
            //  
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(240, 248);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            //  
            // edtText  
            //  
            this.edtText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
            this.edtText.Location = new System.Drawing.Point(8, 16);
            this.edtText.Name = "edtText";
            this.edtText.Size = new System.Drawing.Size(304, 224);
            this.edtText.TabIndex = 2;
            this.edtText.Text = "";
            this.edtText.MouseUp += new System.Windows.Forms.MouseEventHandler(this.edtText_MouseUp);
            //  
            // images  
            //  
            this.images.ImageSize = new System.Drawing.Size(16, 16);
            this.images.TransparentColor = System.Drawing.Color.Transparent;
            //  
            // TextEditorForm  
            //  
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(320, 309);
            this.Controls.Add(this.edtText);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "TextEditorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Text Editor";
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Handles the event raised when 'Font' menu item is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		protected void OnFontClick(object sender, EventArgs e)
		{
			FontDialog fontDialog = new FontDialog();

            // The dialog starts from the selection's current font and color, and its values are
            // applied back to the selection only when the dialog returns OK.
            fontDialog.Font = this.edtText.SelectionFont;
            fontDialog.Color = this.edtText.SelectionColor;

            fontDialog.ShowColor = true;
            fontDialog.ShowEffects = true;
            
            if (fontDialog.ShowDialog() == DialogResult.OK)
            {
                this.edtText.SelectionFont = fontDialog.Font;
                this.edtText.SelectionColor = fontDialog.Color;
            }
		}
        /// <summary>
        /// Handles the event raised when 'Font Color' menu item is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		protected void OnFontColorClick(object sender, EventArgs e)
		{
            ColorDialog dlg = new ColorDialog();
			// The color is applied only when the dialog returns OK.
			if (dlg.ShowDialog() == DialogResult.OK)
			{
                this.edtText.SelectionColor = dlg.Color;
			}
		}
        /// <summary>
        /// Handles the event raised when right click pop-up menu item is clicked
        /// </summary>
        /// <param name="mc"></param>
		protected void OnSelected(MenuItem mc)
		{
			// The font handler ignores its arguments, so nulls are enough.
			this.OnFontClick(null, null);
		}
        /// <summary>
        /// Event handler for RichTextBox's Mouse Up event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void edtText_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// pop up the edit menu
			if((this.popup != null) && (e.Button == MouseButtons.Right))
				this.popup.Show(sender as Control, new Point(e.X, e.Y));
		}
        /// <summary>
        /// Event handler for OK button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it.
			this.DialogResult = DialogResult.OK;
		}
        /// <summary>
        /// Creates the popup menu items "Font" and "Font Color" with their event handlers. 
        /// </summary>
        private void CreatePopupMenu()
		{
			// The popup is created at field initialization, so it exists when these items are
			// added in the constructor.
			this.popup.MenuItems.Add("Font", new EventHandler(this.OnFontClick));
			this.popup.MenuItems.Add("Font Color", new EventHandler(this.OnFontColorClick));
		}
	}
}
