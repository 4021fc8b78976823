using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Evsanor.IIEditor;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using Xunit;

namespace IIEditor.Tests
{
	/// <summary>
	/// The components' designers and type editors in the ItemEditor.
	/// </summary>
	public class AuthoringTests : IDisposable
	{
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		private Form mForm = new Form();
		private ItemEditor mEditor = new ItemEditor();

		[DllImport("user32.dll")]
		private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("winmm.dll")]
		private static extern int mciSendString(string command, System.Text.StringBuilder buffer, int bufferSize, IntPtr hwndCallback);

		public AuthoringTests()
		{
			mForm.ClientSize = new System.Drawing.Size(1200, 800);
			mEditor.Dock = DockStyle.Fill;
			mForm.Controls.Add(mEditor);
			mForm.Show();
		}

		public void Dispose()
		{
			mForm.Dispose();
		}

		private static void Pump()
		{
			for (int i = 0; i < 30; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
		}

		/// <summary>A click, button down and up: a button left down lets the designer start a drag at the next mouse move.</summary>
		private static void Click(Control control)
		{
			PostMessage(control.Handle, 0x201, IntPtr.Zero, IntPtr.Zero);
			PostMessage(control.Handle, 0x202, IntPtr.Zero, IntPtr.Zero);
			Pump();
		}

		private ComponentBase Designed(string file, string displayName)
		{
			mEditor.ItemData = File.ReadAllText(Path.Combine(Data, file));
			Pump();
			return ((TestQuestion)FindRoot(mEditor)).GetControlByDisplayName(displayName);
		}

		private static Control FindRoot(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is TestQuestion)
					return c;
				Control inner = FindRoot(c);
				if (inner != null)
					return inner;
			}
			return null;
		}

		[Fact]
		public void The_authors_comment_is_kept_in_its_file()
		{
			string file = Path.Combine(Path.GetTempPath(), "comments.txt");
			File.Delete(file);
			ComponentBase comment = Designed("authoringcomment.xml", "Comment");
			foreach (string text in new[] { "A longer first comment", "Short" })
			{
				Click(comment);
				TextBox overlay = null;
				foreach (Control c in comment.Parent.Parent.Controls)
					if (c is TextBox)
						overlay = (TextBox)c;
				overlay.Focus();
				overlay.Text = text;
				mEditor.Focus();
				Pump();
				Assert.Equal(text, File.ReadAllText(file));
			}
			mForm.Dispose();
			Assert.Equal("Short", File.ReadAllText(file));
		}

		[Fact]
		public void The_media_designers_Play_button_previews_the_file()
		{
			ComponentBase audio = Designed("audioplayback.xml", "Audio");
			mEditor.AddFileReference("audio", Path.Combine(Data, "tone.wav"));
			Click(audio);
			Button play = null;
			foreach (Control c in audio.Parent.Parent.Controls)
				if (c is Button && c.Text == "Play")
					play = (Button)c;
			Assert.Equal(OpenDevices() + 1, Play(play));
			Assert.Equal("Stop", play.Text);
			play.PerformClick();
		}

		/// <summary>
		/// The property grid's part for a type editor: it shows the editor's dialog, lets the author
		/// act on it, then clicks OK.
		/// </summary>
		private sealed class EditorService : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			private readonly ComponentBase mComponent;
			private readonly PropertyDescriptor mProperty;
			private readonly Action<Form> mAuthor;

			public EditorService(ComponentBase component, string property, Action<Form> author)
			{
				mComponent = component;
				mProperty = TypeDescriptor.GetProperties(component)[property];
				mAuthor = author;
			}

			public IContainer Container { get { return mComponent.Site.Container; } }

			public object Instance { get { return mComponent; } }

			public PropertyDescriptor PropertyDescriptor { get { return mProperty; } }

			public bool OnComponentChanging() { return true; }

			public void OnComponentChanged() { }

			public object GetService(Type service)
			{
				return service == typeof(IWindowsFormsEditorService) ? this : mComponent.Site.GetService(service);
			}

			public DialogResult ShowDialog(Form dialog)
			{
				dialog.Show();
				Pump();
				mAuthor(dialog);
				Pump();
				Button(dialog, "OK").PerformClick();
				Pump();
				return dialog.DialogResult;
			}

			public void DropDownControl(Control control) { }

			public void CloseDropDown() { }
		}

		private static Button Button(Control parent, string text)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is Button && c.Text == text)
					return (Button)c;
				Button inner = Button(c, text);
				if (inner != null)
					return inner;
			}
			return null;
		}

		/// <summary>The dialog's own part of a type (not one inside another part).</summary>
		private static T Part<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls)
				if (c is T)
					return (T)c;
			return null;
		}

		/// <summary>Edits a property with its type editor, as the property grid's "..." button does.</summary>
		private static void Edit(ComponentBase component, string property, Action<Form> author)
		{
			EditorService service = new EditorService(component, property, author);
			object value = service.PropertyDescriptor.GetValue(component);
			object edited = ((UITypeEditor)service.PropertyDescriptor.GetEditor(typeof(UITypeEditor))).EditValue(service, service, value);
			if (edited != value)
				service.PropertyDescriptor.SetValue(component, edited);
		}

		[Fact]
		public void The_choices_dialog_marks_an_option_correct_and_gives_a_new_one_the_next_ID()
		{
			ComponentBase choices = Designed("multiplechoice.xml", "Choices");
			Edit(choices, "ListItems", delegate(Form dialog)
			{
				ListBox items = Part<ListBox>(dialog);
				items.ClearSelected();
				items.SelectedIndex = 2;
				Pump();
				PropertyGrid grid = Part<PropertyGrid>(dialog);
				TypeDescriptor.GetProperties(grid.SelectedObject)["Correct"].SetValue(grid.SelectedObject, true);
				Button(dialog, "Add").PerformClick();
			});
			TestQuestion saved = new TestQuestion();
			Assert.True(saved.LoadItem(mEditor.ItemData));
			MultipleChoiceComponent reloaded = (MultipleChoiceComponent)saved.GetControlByDisplayName("Choices");
			Assert.Equal(5, reloaded.ListItems.Count);
			Assert.True(reloaded.ListItems[2].Correct);
			Assert.Equal("05", reloaded.ListItems[4].ID);
		}

		/// <summary>How many media devices are open, after clicking the button.</summary>
		private static int Play(Button button)
		{
			button.PerformClick();
			return OpenDevices();
		}

		private static int OpenDevices()
		{
			System.Text.StringBuilder open = new System.Text.StringBuilder(16);
			mciSendString("sysinfo digitalvideo quantity open", open, 16, IntPtr.Zero);
			return int.Parse(open.ToString());
		}
	
		[Fact]
		public void The_paragraph_dialog_gives_the_blanks_a_new_source()
		{
			ComponentBase blanks = Designed("fillinblank.xml", "Blanks");
			Edit(blanks, "Source", delegate(Form dialog)
			{
				Part<TextBox>(dialog).Text = "The capital of France is {Paris,Lutetia} .";
				// Process is this dialog's OK; it asks first, and the timer answers Yes.
				Button(dialog, "Process").Text = "OK";
				Timer warning = new Timer();
				warning.Interval = 100;
				warning.Tick += delegate
				{
					foreach (Form open in Application.OpenForms)
						if (open.Modal)
						{
							warning.Stop();
							open.DialogResult = DialogResult.Yes;
							return;
						}
				};
				warning.Start();
			});
			Assert.Single(blanks.Controls[0].Controls.OfType<TextBox>());
			TestQuestion saved = new TestQuestion();
			Assert.True(saved.LoadItem(mEditor.ItemData));
			TextSourceResponse source = ((FillInBlankComponent)saved.GetControlByDisplayName("Blanks")).Source;
			Assert.Equal("The capital of France is {Paris,Lutetia} .", source.SourceText);
			Assert.Equal(7, source.ResponseItems.Count);
			Assert.Equal("Lutetia", source.ResponseItems[5].CollectionAnswer[1].TextAnswer);
		}
}
}
