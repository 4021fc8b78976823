/*
 * Shows a modal dialog in which the author types paragraph text, previews it and confirms it. Each
 * preview creates a new instance of the component type being edited through reflection and sets
 * its Source property to a TextSourceResponse parsed from the text. The last parsed response is
 * kept in _responses. Process asks for confirmation, parses the text again and stores that
 * response as the edit value before closing with OK. Setting EditValue loads its source text into
 * the box and previews it straight away.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Windows.Forms.Design;

namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// Form used to define the behaivor for the paragraph editor for test techology.
	/// </summary>
	public class ParagraphEditorForm : Form
	{
		/// <summary>
		/// Supplies the Context whose Instance type is recreated for each preview and whose
		/// services provide the change service.
		/// </summary>
		private ParagraphTypeEditor _editor;
		private System.ComponentModel.Container components = null;
		private TextBox textBox1;
		private Button btnProcess;
		private Label label1;
		private Button btnPreview;
		private Button btnCancel;
		private Panel panelPreview;
		private Label lblWordCount;
		/// <summary>
		/// Rebuilt by every ProcessPreview call; Process hands the latest one back as the edit
		/// value.
		/// </summary>
		private TextSourceResponse _responses;

		private TextSourceResponse _editValue;

		public TextSourceResponse EditValue
		{
			get
			{
				return _editValue;
			}
			set
			{
				// Assigning through the property reloads the text box and the preview;
				// btnProcess_Click writes the field directly so nothing is reloaded.
				_editValue = value;
				OnEditValueChanged();
			}
		} 

		/// <summary>
		/// Initializes a new instance of the <see cref="ParagraphEditorForm"/> class.
		/// </summary>
		/// <param name="editor">The display to process the item.</param>
		public ParagraphEditorForm(ParagraphTypeEditor editor)
		{
			_editor = editor;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.btnProcess = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.lblWordCount = new System.Windows.Forms.Label();
			this.btnPreview = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panelPreview = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.textBox1.Location = new System.Drawing.Point(0, 0);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(416, 144);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "Type text to use in the paragraph here";
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// btnProcess
			// 
			this.btnProcess.Location = new System.Drawing.Point(8, 152);
			this.btnProcess.Name = "btnProcess";
			this.btnProcess.Size = new System.Drawing.Size(64, 24);
			this.btnProcess.TabIndex = 1;
			this.btnProcess.Text = "Process";
			this.btnProcess.Click += new System.EventHandler(this.btnProcess_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(168, 160);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Word Count:";
			// 
			// lblWordCount
			// 
			this.lblWordCount.Location = new System.Drawing.Point(240, 160);
			this.lblWordCount.Name = "lblWordCount";
			this.lblWordCount.Size = new System.Drawing.Size(64, 16);
			this.lblWordCount.TabIndex = 3;
			this.lblWordCount.Text = "0";
			// 
			// btnPreview
			// 
			this.btnPreview.Location = new System.Drawing.Point(320, 152);
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.Size = new System.Drawing.Size(88, 24);
			this.btnPreview.TabIndex = 4;
			this.btnPreview.Text = "Reset Preview";
			this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(80, 152);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(64, 24);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// panelPreview
			// 
			this.panelPreview.AutoScroll = true;
			this.panelPreview.BackColor = System.Drawing.SystemColors.Window;
			this.panelPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelPreview.Location = new System.Drawing.Point(0, 190);
			this.panelPreview.Name = "panelPreview";
			this.panelPreview.Size = new System.Drawing.Size(416, 208);
			this.panelPreview.TabIndex = 6;
			// 
			// ParagraphEditorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(416, 398);
			this.ControlBox = false;
			this.Controls.Add(textBox1);
			this.Controls.Add(btnProcess);
			this.Controls.Add(btnCancel);
			this.Controls.Add(btnPreview);
			this.Controls.Add(label1);
			this.Controls.Add(lblWordCount);
			this.Controls.Add(panelPreview);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ParagraphEditorForm";
			this.Text = "ParagraphEditorForm";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnProcess_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show("Please review the carefully. Once the correct answers have been set any modification will reset the answers. \n Do you wish to continue?", "Editor Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				// Parses again so the result matches the current text even if Reset Preview was
				// not pressed after the last edit.
				ProcessPreview();
				_editValue = _responses;
				// Setting DialogResult closes the modal dialog with OK; answering No leaves it
				// open.
				DialogResult = DialogResult.OK;
			}
		}

		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
			// Only the word count follows each keystroke; the preview changes only when Reset
			// Preview or Process is used.
			lblWordCount.Text = ProcessText.TextToWordCount(textBox1.Text).ToString();
		}

		/// <summary>
		/// Development intregation with the dialog for the editor call back.
		/// </summary>
		internal DialogResult ShowEditorDialog(IWindowsFormsEditorService edSvc)
		{
			IComponentChangeService cs = null;
			try
			{
				// The handler stays attached only while the dialog is shown; the finally block
				// detaches it even if ShowDialog throws.
				cs = (IComponentChangeService)_editor.Context.GetService(typeof(IComponentChangeService));
				if (cs != null)
				{
					cs.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
				}
				return edSvc.ShowDialog(this);
			}
			finally
			{
				if (cs != null)
				{
					cs.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
				}
			}
		}
		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{

		}

		/// <summary>
		/// Shows the source text of the new edit value and refreshes the preview.
		/// </summary>
		protected void OnEditValueChanged()
		{
			// A null edit value shows empty text; setting Text raises TextChanged, which refreshes
			// the word count.
			textBox1.Text = (_editValue == null ? string.Empty : _editValue.SourceText);
			ProcessPreview();
		}

		protected void OnProcessValueChanged()
		{
		
		}

		private void btnPreview_Click(object sender, System.EventArgs e)
		{
			ProcessPreview();
		} 

		/// <summary>
		/// Processs the item and displayes the preview.
		/// </summary>
		private void ProcessPreview()
		{
			// The edited type must have a public parameterless constructor, derive from Control
			// and expose a writable Source property that accepts a TextSourceResponse.
			Type t = _editor.Context.Instance.GetType();

			Control c = t.Assembly.CreateInstance(t.FullName) as Control;
			// Removes the previous preview before the new instance is added, so the panel shows
			// only one preview at a time.
			panelPreview.Controls.Clear();
			panelPreview.Controls.Add(c);
			PropertyInfo pi = t.GetProperty( "Source" );

			_responses = new TextSourceResponse();
			_responses.SourceText = textBox1.Text;
			_responses.ResponseItems.AddRange(ProcessText.TextToTextResponseItems(textBox1.Text));

			pi.SetValue( c, _responses, null );
		}




	}
}
