/*
 * The dialog of AnswerTypeEditor, the twin of ParagraphEditorForm: the author types the answer
 * text, with {answer,alternative} items, and OK hands it back parsed as a TextSourceResponse.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Evsanor.IIEditor.Components
{
	public class AnswerEditorForm : Form
	{
		private AnswerTypeEditor _editor;
		private TextBox textBox1;
		private Button btnOK;
		private Button btnCancel;
		/// <summary>
		/// Stays null until it is set or OK is pressed; Cancel leaves it as it was.
		/// </summary>
		private TextSourceResponse _editValue;

		public AnswerEditorForm(AnswerTypeEditor editor)
		{
			_editor = editor;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.textBox1 = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.textBox1.Multiline = true;
			this.textBox1.ScrollBars = ScrollBars.Vertical;
			this.textBox1.Location = new Point(8, 8);
			this.textBox1.Size = new Size(464, 200);
			this.textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.btnOK.Text = "OK";
			this.btnOK.Location = new Point(316, 216);
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(396, 216);
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(480, 248);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Text = "Answer Editor";
			this.ResumeLayout(false);
		}

		public TextSourceResponse EditValue
		{
			get { return _editValue; }
			set
			{
				_editValue = value;
				// A null value shows an empty box.
				textBox1.Text = (_editValue == null ? string.Empty : _editValue.SourceText);
			}
		}

		internal DialogResult ShowEditorDialog(IWindowsFormsEditorService edSvc)
		{
			return edSvc.ShowDialog(this);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// OK builds a new object instead of changing the one passed in, so the caller's value
			// is untouched. The answer items are parsed from the text at the moment OK is pressed.
			_editValue = new TextSourceResponse();
			_editValue.SourceText = textBox1.Text;
			_editValue.ResponseItems.AddRange(ProcessText.TextToTextResponseItems(textBox1.Text));
			// Setting DialogResult before Close makes ShowEditorDialog return OK.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
