/*
 * UI tests that drive the ItemEditor's designers and type editors as an author would. Each test
 * loads an item file from the data folder into an editor on a shown form, acts on the designed
 * component through posted mouse messages, focus changes and the type editors' dialogs, then saves
 * the item, loads the saved XML into a fresh TestQuestion and checks the result. Pump lets the
 * posted messages and timers run between steps. WhenModal must be armed before the step that opens
 * a modal dialog, since that step blocks until the dialog closes. EditorService stands in for the
 * property grid so a type editor's dialog can be worked and closed with OK.
 */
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
		/// <summary>
		/// The item files and media the tests load sit in a data folder beside the test assembly.
		/// </summary>
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		private Form mForm = new Form();
		private ItemEditor mEditor = new ItemEditor();

		[DllImport("user32.dll")]
		private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("winmm.dll")]
		private static extern int mciSendString(string command, System.Text.StringBuilder buffer, int bufferSize, IntPtr hwndCallback);

		/// <summary>
		/// The form is shown so the editor and its designer get window handles, which the posted
		/// messages and focus changes need.
		/// </summary>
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

		/// <summary>
		/// Runs about 150 ms of message processing, 30 rounds of 5 ms, long enough for posted
		/// messages and the 50 ms WhenModal timer to be handled.
		/// </summary>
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
			// WM_LBUTTONDOWN then WM_LBUTTONUP, posted rather than sent, so they reach the control
			// through the message loop that Pump runs.
			PostMessage(control.Handle, 0x201, IntPtr.Zero, IntPtr.Zero);
			PostMessage(control.Handle, 0x202, IntPtr.Zero, IntPtr.Zero);
			Pump();
		}

		private ComponentBase Designed(string file, string displayName)
		{
			// Setting ItemData loads the XML into the designer; Pump lets it build the components
			// before the root is searched.
			mEditor.ItemData = File.ReadAllText(Path.Combine(Data, file));
			Pump();
			return ((TestQuestion)FindRoot(mEditor)).GetControlByDisplayName(displayName);
		}

		/// <summary>The item in the designer, read back from what the editor saves.</summary>
		private TestQuestion Saved()
		{
			TestQuestion item = new TestQuestion();
			// LoadItem's result is asserted, so a save the item cannot read back fails here and
			// not at a later cast.
			Assert.True(item.LoadItem(mEditor.ItemData));
			return item;
		}

		private static Control FindRoot(Control parent)
		{
			// Depth-first over the control tree; returns the first TestQuestion found, or null if
			// there is none.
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
			// The comment is expected in comments.txt in the temp folder; deleting it first means
			// only this test's writes can be read back.
			string file = Path.Combine(Path.GetTempPath(), "comments.txt");
			File.Delete(file);
			ComponentBase comment = Designed("authoringcomment.xml", "Comment");
			foreach (string text in new[] { "A longer first comment", "Short" })
			{
				Click(Part<TextBox>(comment));
				TextBox overlay = null;
				// The overlay TextBox is a child of the component's grandparent; the last TextBox
				// found there is taken.
				foreach (Control c in comment.Parent.Parent.Controls)
					if (c is TextBox)
						overlay = (TextBox)c;
				overlay.Focus();
				overlay.Text = text;
				// Moving the focus to the editor ends the overlay edit, and the file must hold the
				// text at once, for the longer text and then the shorter one.
				mEditor.Focus();
				Pump();
				Assert.Equal(text, File.ReadAllText(file));
			}
			// After the form is disposed the file must still hold the last text, "Short", not a
			// leftover of the longer first comment.
			mForm.Dispose();
			Assert.Equal("Short", File.ReadAllText(file));
		}

		[Fact]
		public void The_media_designers_Play_button_previews_the_file()
		{
			ComponentBase audio = Designed("audioplayback.xml", "Audio");
			mEditor.AddFileReference("audio", Path.Combine(Data, "tone.wav"));
			Click(Part<GroupBox>(audio));
			Button play = null;
			foreach (Control c in audio.Parent.Parent.Controls)
				if (c is Button && c.Text == "Play")
					play = (Button)c;
			// Counts open MCI digitalvideo devices before the click, so the preview must open
			// exactly one more and close it again when the focus leaves.
			int open = OpenDevices();
			Click(play);
			Assert.True(play.Focused);
			Assert.Equal(open + 1, OpenDevices());
			Assert.Equal("Stop", play.Text);
			// a click elsewhere takes the focus: the preview stops and the button goes
			mEditor.Focus();
			Pump();
			Assert.Equal(open, OpenDevices());
			Assert.False(play.Visible);
		}

		/// <summary>
		/// The property grid's part for a type editor: it shows the editor's dialog, lets the author
		/// act on it, then clicks OK.
		/// </summary>
		private sealed class EditorService : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			/// <summary>
			/// The component and property under edit; the context's Instance and PropertyDescriptor
			/// come from these.
			/// </summary>
			private readonly ComponentBase mComponent;
			private readonly PropertyDescriptor mProperty;
			/// <summary>
			/// What the author does in the dialog; EditModal passes null because its dialog does
			/// not come through ShowDialog here.
			/// </summary>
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
				// A type editor asks the context for IWindowsFormsEditorService, which gets this
				// object so its dialog comes through ShowDialog below; any other service comes
				// from the component's site.
				return service == typeof(IWindowsFormsEditorService) ? this : mComponent.Site.GetService(service);
			}

			public DialogResult ShowDialog(Form dialog)
			{
				// Shown modeless rather than modal, so this code keeps running, can act on the
				// dialog and then press its OK button.
				dialog.Show();
				Pump();
				mAuthor(dialog);
				Pump();
				Button(dialog, "OK").PerformClick();
				Pump();
				// The result is whatever the OK button left in DialogResult; the type editor
				// decides from it whether to keep the edit.
				return dialog.DialogResult;
			}

			public void DropDownControl(Control control) { }

			public void CloseDropDown() { }
		}

		private static Button Button(Control parent, string text)
		{
			// Depth-first search of the control tree by exact button text; returns the first match
			// or null, so a renamed button such as "&OK" is not found.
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
			// Looks at direct children only and returns the first one of type T, or null.
			foreach (Control c in parent.Controls)
				if (c is T)
					return (T)c;
			return null;
		}

		/// <summary>Edits a property with its type editor, as the property grid's "..." button does: a value other than the one edited is set.</summary>
		private static void Edit(ComponentBase component, string property, Action<Form> author)
		{
			EditorService service = new EditorService(component, property, author);
			object value = service.PropertyDescriptor.GetValue(component);
			object edited = ((UITypeEditor)service.PropertyDescriptor.GetEditor(typeof(UITypeEditor))).EditValue(service, service, value);
			// The value is set only when the editor returned a different object; a property that
			// is read-only, or an edit returned as the same instance, is left as the editor leaves
			// it.
			if (!service.PropertyDescriptor.IsReadOnly && !Equals(edited, value))
				service.PropertyDescriptor.SetValue(component, edited);
		}

		[Fact]
		public void A_loaded_choice_component_shows_its_correct_options_in_the_designer()
		{
			ComponentBase choices = Designed("multiplechoice.xml", "Choices");
			string checkedIDs = "";
			// The IDs of the checked boxes are joined in control order, so "0201" means the boxes
			// named 02 and 01 are checked, in that order.
			foreach (Control panel in choices.Controls)
				foreach (Control option in panel.Controls)
					if (option is CheckBox && ((CheckBox)option).Checked)
						checkedIDs += option.Name;
			Assert.Equal("0201", checkedIDs);
		}

		[Fact]
		public void The_choices_dialog_marks_an_option_correct_and_gives_a_new_one_the_next_ID()
		{
			ComponentBase choices = Designed("multiplechoice.xml", "Choices");
			Edit(choices, "ListItems", delegate(Form dialog)
			{
				ListBox items = Part<ListBox>(dialog);
				// ClearSelected first, so that only the third option, index 2, is selected when
				// the grid shows it.
				items.ClearSelected();
				items.SelectedIndex = 2;
				Pump();
				PropertyGrid grid = Part<PropertyGrid>(dialog);
				TypeDescriptor.GetProperties(grid.SelectedObject)["Correct"].SetValue(grid.SelectedObject, true);
				Button(dialog, "Add").PerformClick();
			});
			TestQuestion saved = Saved();
			MultipleChoiceComponent reloaded = (MultipleChoiceComponent)saved.GetControlByDisplayName("Choices");
			// Five after one Add shows the file holds four options, and the added fifth one gets
			// ID "05".
			Assert.Equal(5, reloaded.ListItems.Count);
			Assert.True(reloaded.ListItems[2].Correct);
			Assert.Equal("05", reloaded.ListItems[4].ID);
		}

		[Fact]
		public void An_option_takes_formatted_text_as_its_answer()
		{
			ComponentBase choices = Designed("multiplechoice.xml", "Choices");
			Edit(choices, "ListItems", delegate(Form dialog)
			{
				object option = Part<PropertyGrid>(dialog).SelectedObject;
				PropertyDescriptor rtf = TypeDescriptor.GetProperties(option)["RtfAnswer"];
				EditorService text = new EditorService(choices, "ListItems", delegate(Form editor)
				{
					// Only "Paris", the first five characters, is selected before the font dialog
					// is answered with Bold.
					Part<RichTextBox>(editor).Text = "Paris, the capital";
					Part<RichTextBox>(editor).Select(0, 5);
					AnswerFontDialogBold();
					((ContextMenu)Popup(editor)).MenuItems[0].PerformClick();
					// the whole text, of two fonts: the dialog cancelled leaves them as they are
					Part<RichTextBox>(editor).SelectAll();
					// The cancelled font dialog over the whole mixed-font text must keep the bold
					// on "Paris" alone, which the RTF assertion checks.
					WhenModal(delegate(Form font) { Button(font, "Cancel").PerformClick(); });
					((ContextMenu)Popup(editor)).MenuItems[0].PerformClick();
					// Renamed so EditorService.ShowDialog, which looks for "OK" by exact text,
					// finds and clicks this dialog's OK button.
					Button(editor, "&OK").Text = "OK";
				});
				rtf.SetValue(option, ((UITypeEditor)rtf.GetEditor(typeof(UITypeEditor))).EditValue(text, text, rtf.GetValue(option)));
			});
			TestQuestion saved = Saved();
			ResponseItem answer = ((MultipleChoiceComponent)saved.GetControlByDisplayName("Choices")).ListItems[0];
			Assert.Equal(RESPONSE_TYPE.Rtf, answer.Type);
			Assert.Contains(@"\b Paris\b0 , the capital", answer.RtfAnswer);
		}

		[Fact]
		public void A_right_click_adds_a_target_there_and_the_collection_editors_set_targets_and_tokens()
		{
			ComponentBase map = Designed("dragtokengraphic.xml", "Map");
			// The cursor is moved to the same point the message carries, 40 by 50 in the map's
			// client area.
			Cursor.Position = map.PointToScreen(new System.Drawing.Point(40, 50));
			// WM_RBUTTONDOWN with MK_RBUTTON (2) in wParam; lParam packs y in the high word and x
			// in the low one, (50 << 16) | 40.
			PostMessage(map.Handle, 0x204, (IntPtr)2, (IntPtr)(50 << 16 | 40));
			PostMessage(map.Handle, 0x205, IntPtr.Zero, (IntPtr)(50 << 16 | 40));
			Pump();
			Assert.Equal(new System.Drawing.Point(40, 50), Part<DragTargetButton>(map).Location);
			Edit(map, "Targets", delegate(Form dialog)
			{
				PropertyGrid grid = Part<PropertyGrid>(dialog);
				TypeDescriptor.GetProperties(grid.SelectedObject)["TokenID"].SetValue(grid.SelectedObject, "02");
			});
			Edit(map, "Tokens", delegate(Form dialog)
			{
				// Two tokens are added; the grid then shows the second, which the later asserts
				// find under ID "02".
				Button(dialog, "Add").PerformClick();
				Button(dialog, "Add").PerformClick();
				Pump();
				PropertyGrid grid = Part<PropertyGrid>(dialog);
				TypeDescriptor.GetProperties(grid.SelectedObject)["RtfAnswer"].SetValue(grid.SelectedObject, "Tower");
			});
			Assert.Equal("Tower", map.Controls.Find("02", false)[0].Text);
			DragTokenGraphicComponent reloaded = (DragTokenGraphicComponent)Saved().GetControlByDisplayName("Map");
			// Count minus one being 0 checks that the right click made exactly one target, placed
			// at 40, 50.
			Assert.Equal(new[] { 40, 50, 0 }, new[] { reloaded.Targets[0].Left, reloaded.Targets[0].Top, reloaded.Targets.Count - 1 });
			Assert.Equal("02", reloaded.Targets[0].TokenID);
			Assert.Equal(new[] { "01", "02" }, new[] { reloaded.Tokens[0].ID, reloaded.Tokens[1].ID });
			Assert.Equal("Tower", reloaded.Tokens[1].RtfAnswer);
		}

		/// <summary>What the author does in the modal dialog that opens next, which a test cannot reach otherwise.</summary>
		private static void WhenModal(Action<Form> author)
		{
			// Polls every 50 ms among the open forms for a modal one; the timer's ticks still run
			// inside the modal dialog's message loop.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
					if (dialog.Modal)
					{
						// Disposed before the author acts, so the author runs once and not again
						// on a later tick.
						timer.Dispose();
						author(dialog);
						return;
					}
			};
			timer.Start();
		}

		/// <summary>The author's answer to the file dialog that opens next: the file's name, then Open.</summary>
		private static void AnswerFileDialog(string file)
		{
			WhenModal(delegate(Form dialog)
			{
				// The file-name box is taken to be the combo box of DropDown style; its text is
				// set, then Open is clicked.
				foreach (Control c in dialog.Controls)
					if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
						c.Text = file;
				Button(dialog, "Open").PerformClick();
			});
		}

		[Fact]
		public void An_option_takes_a_picture_file_as_its_answer()
		{
			string picture = Path.Combine(Path.GetTempPath(), "option-picture.png");
			// A 40 by 20 bitmap, so the saved answer's image size can be checked against it.
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(40, 20))
				bitmap.Save(picture);
			ComponentBase choices = Designed("multiplechoice.xml", "Choices");
			Edit(choices, "ListItems", delegate(Form dialog)
			{
				Part<ListBox>(dialog).ClearSelected();
				Part<ListBox>(dialog).SelectedIndex = 3;
				Pump();
				object option = Part<PropertyGrid>(dialog).SelectedObject;
				PropertyDescriptor image = TypeDescriptor.GetProperties(option)["ImageAnswer"];
				// Armed before EditValue, which opens the file dialog and blocks until it closes.
				AnswerFileDialog(picture);
				// This image editor is called with no context or provider, as null.
				image.SetValue(option, ((UITypeEditor)image.GetEditor(typeof(UITypeEditor))).EditValue(null, null, image.GetValue(option)));
			});
			TestQuestion saved = Saved();
			ResponseItem answer = ((MultipleChoiceComponent)saved.GetControlByDisplayName("Choices")).ListItems[3];
			Assert.Equal(RESPONSE_TYPE.IMAGE, answer.Type);
			Assert.Equal(new System.Drawing.Size(40, 20), answer.ImageAnswer.Image.Size);
		}

		private static int OpenDevices()
		{
			System.Text.StringBuilder open = new System.Text.StringBuilder(16);
			// The MCI string holds the count of open digitalvideo devices, parsed as an integer,
			// with a buffer of 16 characters.
			mciSendString("sysinfo digitalvideo quantity open", open, 16, IntPtr.Zero);
			return int.Parse(open.ToString());
		}

		/// <summary>
		/// Edits a property whose type editor shows its dialog with a plain ShowDialog: once the dialog
		/// is up, the author acts on it and clicks OK.
		/// </summary>
		private static void EditModal(ComponentBase component, string property, Action<Form> author)
		{
			// The dialog is answered from the timer, since this type editor's ShowDialog blocks
			// the call below.
			WhenModal(delegate(Form dialog)
			{
				author(dialog);
				Pump();
				Button(dialog, "OK").PerformClick();
			});
			Edit(component, property, null);
		}

		[Fact]
		public void The_token_editor_sets_the_drag_tokens()
		{
			ComponentBase tokens = Designed("dragtokentext.xml", "Tokens");
			// Four comma-separated names give four token controls in the component's panelTokens
			// and four saved tokens, in that order.
			EditModal(tokens, "Tokens", delegate(Form dialog) { Part<TextBox>(dialog).Text = "red,blue,green,grey"; });
			Assert.Equal(4, tokens.Controls.Find("panelTokens", true)[0].Controls.Count);
			TestQuestion saved = Saved();
			DragTokenTextComponent reloaded = (DragTokenTextComponent)saved.GetControlByDisplayName("Tokens");
			Assert.Equal(new[] { "red", "blue", "green", "grey" }, reloaded.Tokens.Items);
		}

		[Fact]
		public void A_list_option_added_in_the_options_dialog_is_put_in_the_correct_order()
		{
			ComponentBase order = Designed("dragdroplist.xml", "Order");
			Edit(order, "ListItems", delegate(Form dialog)
			{
				// The added option becomes the fourth option with ID "04"; its text is set to
				// "Night".
				Button(dialog, "Add").PerformClick();
				Pump();
				PropertyGrid grid = Part<PropertyGrid>(dialog);
				TypeDescriptor.GetProperties(grid.SelectedObject)["Text"].SetValue(grid.SelectedObject, "Night");
			});
			EditModal(order, "CorrectResponse", delegate(Form dialog)
			{
				ListBox source = (ListBox)dialog.Controls.Find("source", true)[0];
				ListBox target = (ListBox)dialog.Controls.Find("target", true)[0];
				// The first source entry is moved right into the target, and then index 3 of the
				// target is moved up one place.
				source.SelectedIndex = 0;
				((Button)dialog.Controls.Find("btnRight", true)[0]).PerformClick();
				target.SelectedIndex = 3;
				((Button)dialog.Controls.Find("btnUp", true)[0]).PerformClick();
			});
			Assert.Equal(4, ((ListBox)order.Controls.Find("source", true)[0]).Items.Count);
			TestQuestion saved = Saved();
			DragDropListComponent reloaded = (DragDropListComponent)saved.GetControlByDisplayName("Order");
			Assert.Equal("Night", reloaded.ListItems[3].Text);
			Assert.Equal("04", reloaded.ListItems[3].ID);
			// The saved order 01,02,04,03 shows option 04 placed before 03.
			Assert.Equal("01,02,04,03", reloaded.CorrectResponse);
		}

		[Fact]
		public void The_text_is_edited_in_place()
		{
			ComponentBase stem = Designed("formattedtext.xml", "Stem");
			// the text paints itself in the designer, beside the designer's hold on its clicks
			using (System.Drawing.Bitmap shot = new System.Drawing.Bitmap(1, 1))
			{
				// A single screen pixel at 300, 30 inside the component's RichTextBox must match
				// the component's back colour.
				using (System.Drawing.Graphics screen = System.Drawing.Graphics.FromImage(shot))
					screen.CopyFromScreen(Part<RichTextBox>(stem).PointToScreen(new System.Drawing.Point(300, 30)), System.Drawing.Point.Empty, shot.Size);
				Assert.Equal(stem.BackColor.ToArgb(), shot.GetPixel(0, 0).ToArgb());
			}
			Click(Part<RichTextBox>(stem));
			// Clicking opens an editor RichTextBox as a direct child of the component's
			// grandparent, and it must take the focus.
			RichTextBox editor = Part<RichTextBox>(stem.Parent.Parent);
			Assert.True(editor.Focused);
			editor.Select(0, 0);
			editor.SelectedText = "Now read this. ";
			mEditor.Focus();
			Pump();
			TestQuestion saved = Saved();
			Assert.StartsWith("Now read this. Read this text", ((FormattedTextComponent)saved.GetControlByDisplayName("Stem")).Text);
			// delivered, the edited text takes the whole width of its component
			mForm.Controls.Add(saved);
			saved.BringToFront();
			Pump();
			RichTextBox shown = Part<RichTextBox>(saved.GetControlByDisplayName("Stem"));
			// Shown in a form, the word "answer" must be on the first line, index 0, of the
			// delivered text box.
			Assert.Equal(0, shown.GetLineFromCharIndex(shown.Text.IndexOf("answer")));
		}

		[Fact]
		public void The_text_menus_commands_act_on_the_selection()
		{
			ComponentBase stem = Designed("formattedtext.xml", "Stem");
			Click(stem);
			RichTextBox editor = Part<RichTextBox>(stem.Parent.Parent);
			editor.Select(0, 4);
			Choose(editor, "Superscript");
			// Superscript and then Normal must leave the character offset at 0, and Center must
			// set the alignment of the selection.
			Choose(editor, "Normal");
			Choose(editor, "Center");
			// Mono's RichTextBox keeps no character offset and writes no alignment into its RTF
			Assert.Equal(HorizontalAlignment.Center, editor.SelectionAlignment);
			Assert.Equal(0, editor.SelectionCharOffset);
			AnswerFontDialogBold();
			// The font dialog is answered with Bold, so the first four characters, "Read", are
			// saved with \b in the RTF.
			Choose(editor, "Font");
			Assert.Contains(@"\b Read", ((FormattedTextComponent)Saved().GetControlByDisplayName("Stem")).Rtf);
		}

		/// <summary>The author's answer to the font dialog that opens next: the Bold style, then OK.</summary>
		private static void AnswerFontDialogBold()
		{
			WhenModal(delegate(Form dialog)
			{
				foreach (ListBox list in dialog.Controls.OfType<ListBox>())
					if (list.Items.Contains("Bold"))
						list.SelectedItem = "Bold";
				Button(dialog, "OK").PerformClick();
			});
		}

		/// <summary>A text editor's right-click menu, which it keeps to itself.</summary>
		private static object Popup(Control editor)
		{
			// Reads the editor's private popup field by reflection; its type differs by editor, a
			// ContextMenu or a PopupMenu, so the caller casts it.
			return editor.GetType().GetField("popup", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(editor);
		}

		/// <summary>The author's choice of a command in the text editor's right-click menu.</summary>
		private static void Choose(RichTextBox editor, string text)
		{
			foreach (Crownwood.Magic.Menus.MenuCommand command in ((Crownwood.Magic.Menus.PopupMenu)Popup(editor)).MenuCommands)
			{
				// A top-level command with subcommands is searched through them; one without is
				// searched as itself.
				Crownwood.Magic.Menus.MenuCommands items = command.MenuCommands.Count > 0 ? command.MenuCommands : new Crownwood.Magic.Menus.MenuCommands { command };
				// Each command whose text matches is clicked through its non-public RaiseClick, as
				// a menu click would do.
				foreach (Crownwood.Magic.Menus.MenuCommand item in items)
					if (item.Text == text)
						typeof(Crownwood.Magic.Menus.MenuCommand).GetMethod("RaiseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(item, null);
			}
			Pump();
		}

		[Theory]
		[InlineData(typeof(ParagraphTypeEditor))]
		[InlineData(typeof(AnswerTypeEditor))]
		public void A_text_dialog_sets_a_first_value(Type editor)
		{
			ComponentBase blanks = Designed("fillinblank.xml", "Blanks");
			EditorService service = new EditorService(blanks, "Source", delegate(Form dialog)
			{
				Part<TextBox>(dialog).Text = "Paris is in {France} .";
				// A dialog with a Process button is closed by it; it is renamed to "OK" for
				// ShowDialog, and the question it asks is answered Yes.
				Button process = Button(dialog, "Process");
				if (process != null)
				{
					process.Text = "OK";
					WhenModal(delegate(Form question) { question.DialogResult = DialogResult.Yes; });
				}
			});
			// Edited from a null value, the editor must return a new TextSourceResponse that holds
			// the typed source.
			object first = ((UITypeEditor)Activator.CreateInstance(editor)).EditValue(service, service, null);
			Assert.Equal("Paris is in {France} .", ((TextSourceResponse)first).SourceText);
		}

		[Fact]
		public void The_paragraph_dialog_gives_the_blanks_a_new_source()
		{
			ComponentBase blanks = Designed("fillinblank.xml", "Blanks");
			Edit(blanks, "Source", delegate(Form dialog)
			{
				Part<TextBox>(dialog).Text = "The capital of France is {Paris,Lutetia} .";
				// Process is this dialog's OK; it asks first, and the author answers Yes.
				Button(dialog, "Process").Text = "OK";
				WhenModal(delegate(Form question) { question.DialogResult = DialogResult.Yes; });
			});
			Assert.Single(blanks.Controls[0].Controls.OfType<TextBox>());
			TestQuestion saved = Saved();
			TextSourceResponse source = ((FillInBlankComponent)saved.GetControlByDisplayName("Blanks")).Source;
			Assert.Equal("The capital of France is {Paris,Lutetia} .", source.SourceText);
			// Seven items match the seven space-separated pieces of the source, with the braced
			// blank at index 5 and "Lutetia" as its second answer.
			Assert.Equal(7, source.ResponseItems.Count);
			Assert.Equal("Lutetia", source.ResponseItems[5].CollectionAnswer[1].TextAnswer);
		}
	}
}
