/*
 * Drives choice and text items through the test driver as a candidate would. Start writes a saved
 * state to a temp file and opens the driver on an item. The tests then find controls by type,
 * click or type into them, and read back the score, the saved state and the report printed when
 * the item is left. AnswerMessage closes any message box the driver opens, so a refused answer
 * does not block the test. The state file, driver, output and log belong to one test instance, and
 * Dispose leaves the driver and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using TestDriver;
using Xunit;

namespace IIEditor.Tests
{
	/// <summary>
	/// The choice and text components answered, saved, restored and scored as the driver delivers them.
	/// </summary>
	public class ChoiceTextDeliveryTests : IDisposable
	{
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		/// <summary>
		/// A fresh temp file for each test instance; Start overwrites it with the state to restore
		/// and Dispose deletes it.
		/// </summary>
		private readonly string mStateFile = Path.GetTempFileName();
		private Driver mDriver;
		/// <summary>
		/// Collects what the driver prints, which Leave returns; mLog collects the driver's log,
		/// where a refused answer shows up as a ShowMessage line.
		/// </summary>
		private StringWriter mOutput = new StringWriter();
		private StringWriter mLog = new StringWriter();

		/// <summary>Starts the driver on an item, restoring the given saved state if there is one.</summary>
		private TestQuestion Start(string file, int options = 0, string state = "")
		{
			// Written as UTF-16 bytes, the same encoding State decodes, so a state such as
			// "Complete|01*02" round-trips.
			File.WriteAllBytes(mStateFile, Encoding.Unicode.GetBytes(state));
			// The tests pass 0 for a plain start, 1 where they expect a disabled item and 4 where
			// they expect the correct answer shown.
			mDriver = new Driver(Path.Combine(Data, file), options, mStateFile, null, mLog);
			mDriver.Output = mOutput;
			mDriver.Show();
			// Processes pending messages so the item's controls exist and are laid out before the
			// tests search them.
			Application.DoEvents();
			return (TestQuestion)mDriver.Item;
		}

		/// <summary>The controls of type T inside a control, in the order of its Controls.</summary>
		private static List<T> Find<T>(Control root) where T : Control
		{
			List<T> found = new List<T>();
			// Depth first, each control before its own children, so an index such as options[3]
			// follows that order across nesting levels.
			foreach (Control c in root.Controls)
			{
				if (c is T)
					found.Add((T)c);
				found.AddRange(Find<T>(c));
			}
			return found;
		}

		/// <summary>A click on the control, as the mouse gives it.</summary>
		private static void Click(Control c)
		{
			// Invokes the protected OnClick through reflection, which raises Click with no real
			// mouse input.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
		}

		/// <summary>Does something that makes the item call ShowMessage, and answers the driver's message box.</summary>
		private void AnswerMessage(Action action)
		{
			// A Windows Forms timer ticks on the UI thread, so it still fires inside the message
			// loop of a modal box that action opens.
			Timer close = new Timer();
			close.Interval = 200;
			close.Tick += delegate
			{
				// Closes the first open form owned by the driver and stops, so no later form is
				// closed; with none open it tries again on the next tick.
				foreach (Form f in Application.OpenForms)
					if (f.Owner == mDriver)
					{
						f.Close();
						close.Stop();
						return;
					}
			};
			close.Start();
			action();
			close.Dispose();
		}

		private string Score()
		{
			// The returned string reads correct, incorrect, not attempted, not scored, raw, so "0
			// 1 0 0 0" is one incorrect response with raw score 0.
			short correct = 0, incorrect = 0, notAttempted = 0, notScored = 0;
			float raw = 0;
			((TestQuestion)mDriver.Item).ScoreExternalDisplay(ref correct, ref incorrect, ref notAttempted, ref notScored, ref raw);
			return string.Format("{0} {1} {2} {3} {4}", correct, incorrect, notAttempted, notScored, raw);
		}

		private string State()
		{
			byte[] state = null;
			mDriver.Item.GetExternalStateArray(ref state, 0);
			return Encoding.Unicode.GetString(state);
		}

		private string Leave()
		{
			// Leaving makes the driver print its report to mOutput; the whole output so far is
			// returned.
			mDriver.LeaveItem();
			return mOutput.ToString();
		}

		public void Dispose()
		{
			// Only a driver that Start created and that is not yet disposed is left and disposed;
			// the state file is deleted either way.
			if (mDriver != null && !mDriver.IsDisposed)
			{
				mDriver.LeaveItem();
				mDriver.Dispose();
			}
			File.Delete(mStateFile);
		}

		[Fact]
		public void Multiple_choice_the_right_options_score_their_weights_and_a_third_check_is_refused()
		{
			List<MultipleSelectOption> options = Find<MultipleSelectOption>(Start("multiplechoice.xml"));
			Click(options[3]);
			Click(options[1]);
			Assert.Equal("0 1 0 0 0", Score());
			// A third check passes the maximum of two; AnswerMessage closes the refusal and the
			// option stays unchecked.
			AnswerMessage(delegate { Click(options[2]); });
			Assert.Contains("ShowMessage Too many responses: You are allowed to select a maximum of 2 responses.", mLog.ToString());
			Assert.False(options[2].Checked);
			// Clicking option 1 again clears it, leaving room to check option 2.
			Click(options[1]);
			Click(options[2]);
			Assert.Equal("Complete|01*02", State());
			string printed = Leave();
			Assert.Contains("candidate response: 01*02", printed);
			// The two right options together give raw score 3, the item's maximum.
			Assert.Contains("score: correct 1, incorrect 0, not attempted 0, not scored 0, raw score 3", printed);
			Assert.Contains("score info: items 1, max 3, min 0", printed);
		}

		[Fact]
		public void Multiple_choice_the_right_options_score_no_more_than_the_maximum_score()
		{
			MultipleChoiceComponent choices = Find<MultipleChoiceComponent>(Start("multiplechoice.xml", 0, "Complete|01*02"))[0];
			// Capping the component at 2 lowers both the raw score and the reported maximum from 3
			// to 2.
			choices.MaximumScore = 2;
			string printed = Leave();
			Assert.Contains("raw score 2", printed);
			Assert.Contains("score info: items 1, max 2, min 0", printed);
		}

		[Fact]
		public void Multiple_choice_an_option_drawn_again_disposes_its_old_label()
		{
			MultipleSelectOption option = Find<MultipleSelectOption>(Start("multiplechoice.xml"))[0];
			Label label = Find<Label>(option)[0];
			// Resizing the option redraws it: its first label is disposed and a new one carries
			// the option's text.
			option.Width -= 10;
			Assert.True(label.IsDisposed);
			Assert.Equal("Geneva", Find<Label>(option)[0].Text);
		}

		[Theory]
		[InlineData("multiplechoice.xml", "03*04")]
		[InlineData("singleresponse.xml", "01")]
		public void Choices_take_a_correct_response_set_by_its_IDs(string file, string ids)
		{
			IScoringComponent choices = Start(file).ScoringComponent;
			// SetCorrectResponse is looked up on the component's runtime type, and the IDs come
			// back unchanged from CorrectResponse.
			choices.GetType().GetMethod("SetCorrectResponse").Invoke(choices, new object[] { ids });
			Assert.Equal(ids, choices.CorrectResponse);
		}

		[Fact]
		public void Single_response_restores_the_pick_and_a_new_pick_replaces_it()
		{
			List<SingleListOption> options = Find<SingleListOption>(Start("singleresponse.xml", 0, "Complete|02"));
			Assert.True(options[2].Checked);
			Assert.Equal("0 1 0 0 0", Score());
			// A new pick unchecks the restored one; the state saved on leaving is 03, which scores
			// correct with raw score 1.
			Click(options[1]);
			Assert.False(options[2].Checked);
			string printed = Leave();
			Assert.Contains("state: Complete|03", printed);
			Assert.Contains("score: correct 1, incorrect 0, not attempted 0, not scored 0, raw score 1", printed);
		}

		[Fact]
		public void Fill_in_blank_restores_the_typed_text_and_scores_it_by_the_items_model()
		{
			// Each blank's state is its ID, a colon and its text, with blanks joined by *.
			FillInBlankComponent fib = Find<FillInBlankComponent>(Start("fillinblank.xml", 0, "Complete|06:London*13:Milan"))[0];
			List<TextBox> blanks = Find<TextBox>(fib);
			Assert.Equal("London", blanks[0].Text);
			Assert.Equal("0 1 0 0 0", Score());
			Assert.False(fib.IsCorrect);
			blanks[0].Text = "Paris";
			// The response is reported as typed, spaces included, yet " roma " still scores, so
			// both blanks count and the raw score reaches the maximum of 2.
			blanks[1].Text = " roma ";
			string printed = Leave();
			Assert.Contains("display status: 2", printed);
			Assert.Contains("candidate response: 06:Paris*13: roma ", printed);
			Assert.Contains("score: correct 1, incorrect 0, not attempted 0, not scored 0, raw score 2", printed);
			Assert.Contains("score info: items 1, max 2, min 0", printed);
		}

		[Fact]
		public void Fill_in_blank_drawn_again_disposes_its_old_boxes()
		{
			FillInBlankComponent fib = Find<FillInBlankComponent>(Start("fillinblank.xml"))[0];
			TextBox blank = Find<TextBox>(fib)[0];
			fib.UpdateControl();
			Assert.True(blank.IsDisposed);
			Assert.Equal(2, Find<TextBox>(fib).Count);
		}

		[DllImport("libc")]
		private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
		[DllImport("libc")]
		private static extern int munmap(IntPtr addr, UIntPtr length);

		[Fact]
		public void Fill_in_blank_Tab_from_the_hook_moves_between_the_blanks_and_is_swallowed()
		{
			FillInBlankComponent fib = Find<FillInBlankComponent>(Start("fillinblank.xml"))[0];
			List<TextBox> blanks = Find<TextBox>(fib);
			// Focus starts in the last blank, so the Tab below has to wrap to the first.
			blanks[1].Focus();
			Application.DoEvents();
			// the hook's key record, in the low 2 GB as the native stand-in puts it (the component reads lParam.ToInt32())
			IntPtr key = mmap(IntPtr.Zero, (UIntPtr)4096, 3, 0x62, -1, IntPtr.Zero);
			try
			{
				Marshal.WriteInt32(key, (int)Keys.Tab);
				// Tab returns 1, so the key is swallowed, and focus moves to blanks[0]; a plain
				// key such as A returns zero and is not swallowed.
				Assert.Equal(new IntPtr(1), fib.Callback(0, (IntPtr)0x100, key));
				Assert.True(blanks[0].Focused);
				Marshal.WriteInt32(key, (int)Keys.A);
				Assert.Equal(IntPtr.Zero, fib.Callback(0, (IntPtr)0x100, key));
			}
			finally
			{
				// Frees the page even when an assertion fails.
				munmap(key, (UIntPtr)4096);
			}
		}

		[Fact]
		public void Drop_down_lists_restore_and_score_the_picks()
		{
			// Each part is a list's ID, a colon and the ID of its pick.
			List<ComboBox> lists = Find<ComboBox>(Start("dropdowntext.xml", 0, "Complete|03:02*07:01"));
			Assert.Equal("dry", ((ResponseItem)lists[0].SelectedItem).TextAnswer);
			// The restored picks score incorrect yet earn raw score 1 of the maximum 2.
			Assert.Equal("0 1 0 0 1", Score());
			lists[0].SelectedIndex = 1;
			string printed = Leave();
			Assert.Contains("candidate response: 03:01*07:01", printed);
			Assert.Contains("score: correct 1, incorrect 0, not attempted 0, not scored 0, raw score 2", printed);
			Assert.Contains("score info: items 1, max 2, min 0", printed);
		}

		[Fact]
		public void Drop_down_lists_refuse_an_answer_past_the_maximum()
		{
			List<ComboBox> lists = Find<ComboBox>(Start("dropdowntext-max.xml"));
			lists[0].SelectedIndex = 1;
			// The second pick passes the item's limit of one answer, so after the message that
			// list's part of the state stays empty.
			AnswerMessage(delegate { lists[1].SelectedIndex = 1; });
			Assert.Contains("ShowMessage Maximum Responses Exceeded: You only allowed to answer 1 text boxes", mLog.ToString());
			Assert.Equal("Complete|03:01*07:", State());
		}

		[Fact]
		public void Selectable_text_restores_the_selected_words_as_answered()
		{
			// Word IDs here are one more than their index: "03*12" selects words[2] and words[11].
			List<ResponseLabel> words = Find<ResponseLabel>(Start("selectabletext.xml", 0, "Complete|03*12"));
			Assert.True(words[2].Selected && words[11].Selected);
			Assert.Equal("0 1 0 0 1", Score());
			// Clicking a selected word clears it and clicking another selects it, giving 03*06 and
			// raw score 2.
			Click(words[11]);
			Click(words[5]);
			string printed = Leave();
			Assert.Contains("display status: 3", printed);
			Assert.Contains("candidate response: 03*06", printed);
			Assert.Contains("score: correct 1, incorrect 0, not attempted 0, not scored 0, raw score 2", printed);
		}

		[Theory]
		[InlineData("multiplechoice.xml")]
		[InlineData("singleresponse.xml")]
		[InlineData("fillinblank.xml")]
		[InlineData("dropdowntext.xml")]
		[InlineData("selectabletext.xml")]
		public void A_locked_item_left_unanswered_is_not_attempted(string file)
		{
			// Option 1 disables the item, so nothing is answered and leaving reports display
			// status 1, no response and one not attempted.
			Assert.False(Start(file, 1).Enabled);
			string printed = Leave();
			Assert.Contains("display status: 1", printed);
			Assert.Contains("candidate response: (none)", printed);
			Assert.Contains("not attempted 1", printed);
		}

		[Theory]
		[InlineData("multiplechoice.xml", "01*02")]
		[InlineData("singleresponse.xml", "03")]
		[InlineData("fillinblank.xml", "06:Paris*13:Rome,Roma")]
		[InlineData("selectabletext.xml", "03*06")]
		public void Show_correct_puts_the_correct_answer_in_the_components_controls(string file, string shown)
		{
			// Option 4 puts the correct answer in the controls, where the state reads it back; a
			// blank with alternatives holds them joined by commas, as in Rome,Roma.
			Start(file, 4);
			Assert.Equal("Complete|" + shown, State());
		}
	}
}
