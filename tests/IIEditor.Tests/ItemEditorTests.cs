/*
 * Hosts an ItemEditor in a 1200 by 800 form and drives it through its toolbox, command buttons,
 * properties and IEditor calls. Each test gets a fresh form and editor configured from
 * Configuration.xml. Load sets the item text and pumps messages. Saved parses the editor's
 * ItemData into a new TestQuestion, so assertions see what the editor would save. Designed finds a
 * component on the design surface, and Selection reaches it through the designer's
 * ISelectionService to select components and check the selection after clicks.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Evsanor.IIEditor;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using QuadeLio;
using Xunit;

namespace IIEditor.Tests
{
	/// <summary>
	/// The item editor as the authoring module hosts it.
	/// </summary>
	public class ItemEditorTests : IDisposable
	{
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		private Form mForm = new Form();
		private ItemEditor mEditor = new ItemEditor();

		public ItemEditorTests()
		{
			mForm.ClientSize = new Size(1200, 800);
			mEditor.Dock = DockStyle.Fill;
			mForm.Controls.Add(mEditor);
			// The configuration is set before the form is shown.
			mEditor.ConfigurationXml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration.xml"));
			mForm.Show();
			Application.DoEvents();
		}

		public void Dispose()
		{
			mForm.Dispose();
		}

		private void Load(string file)
		{
			mEditor.ItemData = File.ReadAllText(Path.Combine(Data, file));
			Application.DoEvents();
		}

		/// <summary>The item in the designer, read back from what the editor saves.</summary>
		private TestQuestion Saved()
		{
			TestQuestion item = new TestQuestion();
			// The saved text must load; a failed load fails the test here rather than at a later
			// assertion.
			Assert.True(item.LoadItem(mEditor.ItemData));
			return item;
		}

		/// <summary>
		/// Depth-first search in control order: it returns the first match, with a child's
		/// descendants before its later siblings, or null.
		/// </summary>
		private T Find<T>(Control root) where T : Control
		{
			foreach (Control c in root.Controls)
			{
				if (c is T)
					return (T)c;
				T inner = Find<T>(c);
				if (inner != null)
					return inner;
			}
			return null;
		}

		/// <summary>The editor's own control of the type (its toolbox, its tool strip).</summary>
		private T Part<T>() where T : Control
		{
			// Looks only at the editor's direct children, unlike Find.
			foreach (Control c in mEditor.Controls)
				if (c is T)
					return (T)c;
			return null;
		}

		private void Click(string button)
		{
			// Commands are matched by their text; a non-Button with the same text would fail the
			// cast.
			foreach (Control command in Part<FlowLayoutPanel>().Controls)
				if (command.Text == button)
					((Button)command).PerformClick();
		}

		private void AddFromToolbox(string name)
		{
			ListBox toolbox = Part<ListBox>();
			// Tools are matched by their display text; when none matches, the selection stays as
			// it was and Add still runs.
			foreach (object tool in toolbox.Items)
				if (toolbox.GetItemText(tool) == name)
					toolbox.SelectedItem = tool;
			Click("Add");
		}

		private static ISelectionService Selection(IComponent component)
		{
			// The component must be sited on the design surface, or Site is null.
			return (ISelectionService)component.Site.GetService(typeof(ISelectionService));
		}

		[Fact]
		public void An_item_built_from_the_toolbox_saves_with_its_components()
		{
			AddFromToolbox("Formatted Text");
			AddFromToolbox("Multiple Choice");
			// A second scoring tool adds nothing. The saved item keeps the multiple choice as its
			// scoring component and has no SingleResponseComponent1.
			AddFromToolbox("Single Response");
			TestQuestion item = Saved();
			Assert.IsType<FormattedTextComponent>(item.GetControlByDisplayName("FormattedTextComponent1"));
			Assert.IsType<MultipleChoiceComponent>(item.ScoringComponent);
			Assert.Null(item.GetControlByDisplayName("SingleResponseComponent1"));
			Assert.True(mEditor.IsModified);
		}

		[Fact]
		public void Removing_an_editor_event_handler_that_was_never_added_does_nothing()
		{
			Type provider = typeof(IEditor).Assembly.GetType("QuadeLio.EditorEvents_EventProvider");
			// The provider is created by reflection with a null argument, then a handler it never
			// had is removed; the test passes as long as nothing throws.
			EditorEvents_Event events = (EditorEvents_Event)Activator.CreateInstance(provider, new object[] { null });
			events.EditorEvent1 -= delegate(string message) { };
		}

		/// <summary>The component of the item in the designer.</summary>
		private ComponentBase Designed(string displayName)
		{
			// The first TestQuestion in the editor's tree, the one being designed.
			return Find<TestQuestion>(mEditor).GetControlByDisplayName(displayName);
		}

		[Fact]
		public void A_loaded_item_keeps_its_content_and_is_not_modified_until_changed()
		{
			Load("multiplechoice.xml");
			Assert.False(mEditor.IsModified);
			Assert.StartsWith("Which of these are cities in France?", Saved().GetControlByDisplayName("Stem").Text);

			ComponentBase choices = Designed("Choices");
			// Setting the value through the property descriptor goes through the designer's change
			// notifications, which is what marks the editor modified.
			TypeDescriptor.GetProperties(choices)["MaximumResponses"].SetValue(choices, 1);
			Assert.True(mEditor.IsModified);
			Assert.Equal(1, ((MultipleChoiceComponent)Saved().GetControlByDisplayName("Choices")).MaximumResponses);
		}

		[Fact]
		public void A_locked_editor_takes_no_component()
		{
			// While the editor is locked, Add places nothing; after unlocking, the same tool adds
			// the component.
			mEditor.Locked = true;
			AddFromToolbox("Multiple Choice");
			Assert.Null(Saved().ScoringComponent);
			mEditor.Locked = false;
			AddFromToolbox("Multiple Choice");
			Assert.NotNull(Saved().ScoringComponent);
		}

		[Fact]
		public void Validation_reports_an_item_without_a_scoring_component()
		{
			Load("formattedtext.xml");
			string message;
			// The failed check gives its message both through the out value and in the editor's
			// own label.
			Assert.False(mEditor.ValidateItem(out message));
			Assert.Contains("does not contain a scoring control", message);
			Assert.Contains("does not contain a scoring control", Part<Label>().Text);
			Load("singleresponse.xml");
			Assert.True(mEditor.IsItemValid());
		}

		[Fact]
		public void Initialize_starts_an_empty_item()
		{
			Load("multiplechoice.xml");
			mEditor.Initialize();
			// Even an empty item holds four controls, and starting one clears the modified flag.
			Assert.Equal(4, Saved().Controls.Count);
			Assert.False(mEditor.IsModified);
		}

		[Fact]
		public void The_test_emulation_shows_the_item_as_delivered_in_the_mode_asked()
		{
			Load("singleresponse.xml");
			mEditor.Mode = EditorMode.CorrectAnswer;
			TestQuestion emulation = null;
			// The emulation is the TestQuestion that is a direct child of an editor panel. In
			// CorrectAnswer mode it is disabled and shows the right answer, 03, as its response.
			foreach (Control c in mEditor.Controls)
				if (c is Panel && Find<TestQuestion>(c) != null)
					foreach (Control shown in c.Controls)
						if (shown is TestQuestion)
							emulation = (TestQuestion)shown;
			Assert.NotNull(emulation);
			Assert.False(emulation.Enabled);
			Assert.Equal("03", emulation.ScoringComponent.GetCandidateResponse());
			mEditor.Mode = EditorMode.Design;
			Assert.True(Find<TestQuestion>(mEditor).Visible);
		}

		[Fact]
		public void Menu_commands_align_size_and_delete_the_selection()
		{
			Load("multiplechoice.xml");
			ComponentBase stem = Designed("Stem"), choices = Designed("Choices");
			// Both components are selected before the size and align commands, which give choices
			// the stem's width and right edge.
			Selection(stem).SetSelectedComponents(new object[] { stem, choices });
			mEditor.InvokeMenuCommand(Command.SizeControlWidth);
			mEditor.InvokeMenuCommand(Command.AlignRight);
			Assert.Equal(stem.Right, choices.Right);
			Assert.Equal(stem.Width, choices.Width);
			Selection(stem).SetSelectedComponents(new object[] { choices });
			mEditor.InvokeMenuCommand(Command.Delete);
			Assert.Null(Saved().GetControlByDisplayName("Choices"));
			Assert.True(mEditor.IsModified);
		}

		[Fact]
		public void Through_IEditor_the_QTI_item_type_exports_the_components()
		{
			IEditor editor = mEditor;
			editor.ItemData = File.ReadAllText(Path.Combine(Data, "multiplechoice.xml"));
			// Switching the item type to QTI turns ItemData into exported text that starts with an
			// item element and keeps the stem.
			editor.ItemType = "QTI";
			Assert.Contains("Which of these are cities in France?", editor.ItemData);
			Assert.StartsWith("<item", editor.ItemData);
		}

		private class Host : Control
		{
			/// <summary>
			/// The last message in the watched range, or 0 until one arrives.
			/// </summary>
			public int Received;

			protected override void WndProc(ref Message m)
			{
				// 1025 to 1027 are WM_USER plus 1 to 3. Other messages are not recorded, and every
				// message still goes on to the base handler.
				if (m.Msg >= 1025 && m.Msg <= 1027)
					Received = m.Msg;
				base.WndProc(ref m);
			}
		}

		[Fact]
		public void Insert_asks_the_parent_window_and_the_file_goes_into_the_component_of_its_family()
		{
			Host host = new Host();
			mForm.Controls.Add(host);
			mEditor.SetParentWnd(host.Handle);
			Click("Insert Audio");
			// The message is posted, so messages are pumped for up to about half a second (50
			// rounds of 10 ms) until one arrives.
			for (int i = 0; i < 50 && host.Received == 0; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			// Insert Audio sends WM_USER plus 2 to the parent window.
			Assert.Equal(1026, host.Received);

			AddFromToolbox("Audio Playback");
			// An audio file goes into the audio playback component, which keeps only the file
			// name.
			mEditor.AddFileReference("audio", Path.Combine(Data, "clip.avi"));
			Assert.Equal("clip.avi", ((AudioPlaybackComponent)Saved().GetControlByDisplayName("AudioPlaybackComponent1")).FileLocation);
			Load("graphic.xml");
			string picture = Path.Combine(Path.GetTempPath(), "editor-picture.png");
			// A 30 by 20 image written to the temp folder must reach the graphic component at that
			// size.
			using (Bitmap bitmap = new Bitmap(30, 20))
				bitmap.Save(picture);
			mEditor.AddFileReference("graphic", picture);
			Assert.Equal(new Size(30, 20), ((GraphicComponent)Saved().GetControlByDisplayName("Picture")).Image.Size);
		}

		[Fact]
		public void A_click_on_a_part_of_a_loaded_component_selects_the_component()
		{
			Load("dragdroplist.xml");
			ComponentBase list = Designed("Order");
			// The first label inside the loaded list: a part of the component, not the component
			// itself.
			Label part = Find<Label>(list);
			ClickOn(part);
			Assert.Same(list, Selection(list).PrimarySelection);
		}

		[DllImport("user32.dll")]
		private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>A click on a part of a designed component, as the mouse sends it: button down and up.</summary>
		private static void ClickOn(Control part)
		{
			// 0x201 and 0x202 are WM_LBUTTONDOWN and WM_LBUTTONUP; with lParam zero the click is
			// at the part's top left corner.
			PostMessage(part.Handle, 0x201, IntPtr.Zero, IntPtr.Zero);
			PostMessage(part.Handle, 0x202, IntPtr.Zero, IntPtr.Zero);
			// The messages are posted, so about 150 ms of pumping lets the part and the designer
			// handle them.
			for (int i = 0; i < 30; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
		}

		[Theory]
		[InlineData("Multiple Choice", "MultipleChoiceComponent1")]
		[InlineData("Single Response", "SingleResponseComponent1")]
		public void A_new_choice_component_has_four_options_and_a_click_on_one_selects_it(string tool, string name)
		{
			AddFromToolbox(tool);
			ComponentBase choices = Designed(name);
			// Selecting the parent first means any later selection of the component can only come
			// from the click.
			Selection(choices).SetSelectedComponents(new object[] { choices.Parent });
			Application.DoEvents();
			Assert.Equal(4, ((ResponseItemCollection)TypeDescriptor.GetProperties(choices)["ListItems"].GetValue(choices)).Count);
			ButtonBase option = Find<ButtonBase>(choices);
			ClickOn(option);
			Assert.Same(choices, Selection(choices).PrimarySelection);
			// The click selects the whole component and only it, not the option button that was
			// clicked.
			Assert.Equal(1, Selection(choices).SelectionCount);
		}
	}
}
