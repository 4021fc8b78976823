/*
 * Drives the drag-token text and drag-drop list components through a Driver window, and checks
 * their responses, saved and restored state, and scores. Each test calls Start, which loads an
 * item file from the data directory. All Starts in one test share one temporary state file, so a
 * second Start reloads what the first session saved. Private fields and protected event methods
 * are reached by reflection to reproduce mouse drags without a real drag loop. Score, Response and
 * SetState read and write the item through its external counter and byte calls, with strings as
 * UTF-16 bytes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using TestDriver;
using Xunit;

namespace IIEditor.Tests
{
	/// <summary>
	/// The drag components delivered through the stand-in driver: DragTokenTextComponent and
	/// DragDropListComponent answer, save, restore and score.
	/// </summary>
	public class DragDeliveryTests : IDisposable
	{
		/// <summary>
		/// Binding flags for the private instance members that the helpers read, write and invoke
		/// by reflection.
		/// </summary>
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		/// <summary>
		/// GetTempFileName creates the file empty, so the first Start in a test begins with no
		/// saved state, and every Start in the same test reads and writes this one path.
		/// </summary>
		private readonly string mStateFile = Path.GetTempFileName();
		private Driver mDriver;
		private StringWriter mOutput;
		private StringWriter mLog;

		/// <summary>
		/// Disposes any earlier driver and opens a new one on the same state file. The output and
		/// log writers are fresh, so later assertions see only this session's text. Passing 1 as
		/// options gives a disabled item, as the locked-item theory shows.
		/// </summary>
		private TestQuestion Start(string file, int options)
		{
			if (mDriver != null)
				mDriver.Dispose();
			mOutput = new StringWriter();
			mLog = new StringWriter();
			mDriver = new Driver(Path.Combine(Data, file), options, mStateFile, null, mLog);
			mDriver.Output = mOutput;
			mDriver.Show();
			// Lets the shown window handle its pending messages before the test reads the item's
			// controls.
			Application.DoEvents();
			return (TestQuestion)mDriver.Item;
		}

		public void Dispose()
		{
			if (mDriver != null && !mDriver.IsDisposed)
				mDriver.Dispose();
			// Removes the temporary state file created for this instance.
			File.Delete(mStateFile);
		}

		/// <summary>
		/// Reads a private instance field; with a wrong name GetField returns null and the call
		/// throws a NullReferenceException.
		/// </summary>
		private static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, Private).GetValue(o);
		}

		/// <summary>Raises a control's DragDrop as a drop at its top left corner.</summary>
		private static void DropOn(Control target, object data)
		{
			// DragEventArgs carries screen coordinates, so the point two pixels inside the
			// target's client area is converted first; OnDragDrop is protected and is reached by
			// reflection.
			Point p = target.PointToScreen(new Point(2, 2));
			typeof(Control).GetMethod("OnDragDrop", Private).Invoke(target, new object[] {
				new DragEventArgs(new DataObject(data), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy) });
		}

		/// <summary>What the candidate's drag does: the mouse-down marks the token, the drop lands on the gap or panel.</summary>
		private static void Drag(DragTokenTextComponent tokens, string token, string gapOrPanel)
		{
			Panel text = Field<Panel>(tokens, "panelText"), panel = Field<Panel>(tokens, "panelTokens");
			Label dragged = null;
			// The token is looked for first among the free labels and then inside the gaps; a gap
			// holding it overrides a panel match, so a token already placed is dragged out of its
			// gap.
			foreach (Control c in panel.Controls)
				if (c.Text == token) dragged = (Label)c;
			foreach (Control gap in text.Controls)
				if (gap.Controls.Count > 0 && gap.Controls[0].Text == token) dragged = (Label)gap.Controls[0];
			// Sets the field the component's mouse-down would set, so the drop handler knows which
			// label is moving.
			tokens.GetType().GetField("mDragItem", Private).SetValue(tokens, dragged);
			// Controls[string] finds a gap by its Name, and an unknown name gives null so the drop
			// throws. The dropped data is the token text itself.
			DropOn(gapOrPanel == "panel" ? panel : text.Controls[gapOrPanel], token);
		}

		private static string Score(TestQuestion item)
		{
			// Only correct, incorrect, not attempted and raw are formatted; notScored is filled
			// but left out of the string.
			short correct = 0, incorrect = 0, notAttempted = 0, notScored = 0;
			float raw = 0;
			item.ScoreExternalDisplay(ref correct, ref incorrect, ref notAttempted, ref notScored, ref raw);
			return string.Format("correct {0}, incorrect {1}, not attempted {2}, raw {3}", correct, incorrect, notAttempted, raw);
		}

		private static string Response(TestQuestion item)
		{
			byte[] response = null;
			// A false return from GetResponse shows as "(none)"; the response bytes are read as
			// UTF-16.
			return item.GetResponse(1, ref response, 0) ? Encoding.Unicode.GetString(response) : "(none)";
		}

		private static void SetState(TestQuestion item, string state)
		{
			// The state is passed as UTF-16 bytes with its byte count, the same encoding the state
			// file holds.
			byte[] bytes = Encoding.Unicode.GetBytes(state);
			item.SetExternalStateArray(ref bytes, bytes.Length);
		}

		[Fact]
		public void Tokens_dragged_into_the_gaps_are_scored_saved_and_restored()
		{
			TestQuestion item = Start("dragtokentext.xml", 0);
			DragTokenTextComponent tokens = (DragTokenTextComponent)item.ScoringComponent;
			// Each token label must be tall enough for its text in its own font, measured with the
			// label's Graphics.
			foreach (Control token in Field<Panel>(tokens, "panelTokens").Controls)
				using (Graphics g = token.CreateGraphics())
					Assert.True(g.MeasureString(token.Text, token.Font).Height <= token.ClientSize.Height, token.Text + " has no room for its text");

			// the gaps mark only their answers correct; red is an answer of the first gap, weighted but not correct
			Drag(tokens, "red", "04");
			// With red in gap 04 and blue in gap 08 the item is answered but scores no point. The
			// saved state stores red in gap 04 as 02 and blue in gap 08 by its text.
			Drag(tokens, "blue", "08");
			Assert.Equal("correct 0, incorrect 1, not attempted 0, raw 0", Score(item));
			mDriver.LeaveItem();
			Assert.Contains("state: Complete|04:02*08:blue", mOutput.ToString());

			// The second session restores the first session's state from the shared state file
			// before any drag.
			item = Start("dragtokentext.xml", 0);
			tokens = (DragTokenTextComponent)item.ScoringComponent;
			Assert.Equal("04:02*08:blue", Response(item));
			// Blue dropped on gap 04 replaces red there. The response and score show blue as 01 of
			// gap 04 and green as 01 of gap 08, both correct, for raw 2 out of a maximum of 2.
			Drag(tokens, "blue", "04");
			Drag(tokens, "green", "08");
			mDriver.LeaveItem();
			Assert.Contains("candidate response: 04:01*08:01", mOutput.ToString());
			Assert.Contains("score: correct 1, incorrect 0, not attempted 0, not scored 0, raw score 2", mOutput.ToString());
			Assert.Contains("score info: items 1, max 2, min 0", mOutput.ToString());
		}

		[Fact]
		public void The_token_status_follows_the_filled_gaps_and_an_empty_state_restores_nothing()
		{
			TestQuestion item = Start("dragtokentext.xml", 0);
			DragTokenTextComponent tokens = (DragTokenTextComponent)item.ScoringComponent;
			// A state with nothing after the bar must restore without logging an error.
			SetState(item, "Complete|");
			Assert.DoesNotContain("LogError", mLog.ToString());

			// Red still lies in the panel, so dropping it there changes nothing before the status
			// checks.
			Drag(tokens, "red", "panel");
			Drag(tokens, "red", "04");
			Assert.Equal(DisplayStatus.Answered, tokens.DisplayStatus);
			Drag(tokens, "red", "panel");
			Assert.Equal(DisplayStatus.NotAttempted, tokens.DisplayStatus);

			Drag(tokens, "red", "04");
			// Dropping blue on the gap red fills takes red out of it. Moving blue on to 08 and
			// back to the panel then leaves both gaps empty, which reads as 04:*08: and not
			// attempted.
			Drag(tokens, "blue", "04");
			Drag(tokens, "blue", "08");
			Drag(tokens, "blue", "panel");
			Assert.Equal("04:*08:", tokens.GetCandidateResponse());
			Assert.Equal(DisplayStatus.NotAttempted, tokens.DisplayStatus);
		}

		[Fact]
		public void Options_moved_with_the_buttons_are_saved_at_each_move_restored_and_reordered()
		{
			TestQuestion item = Start("dragdroplist.xml", 0);
			DragDropListComponent list = (DragDropListComponent)item.ScoringComponent;
			DragDropList source = Field<DragDropList>(list, "source"), target = Field<DragDropList>(list, "target");
			// With the source holding 01, 02, 03, indexes 1, 0, 0 move 02, then 01, then 03. Each
			// lands at the end of the target, giving 02,01,03.
			foreach (int i in new[] { 1, 0, 0 })
			{
				source.SelectedIndex = i;
				Field<Button>(list, "btnRight").PerformClick();
			}
			// Nothing is printed because the item has not been left, yet each move has already
			// written the state file.
			Assert.Equal("", mOutput.ToString());
			Assert.Equal("Complete|02,01,03", Encoding.Unicode.GetString(File.ReadAllBytes(mStateFile)));
			Assert.Equal("correct 0, incorrect 1, not attempted 0, raw 0", Score(item));

			item = Start("dragdroplist.xml", 0);
			list = (DragDropListComponent)item.ScoringComponent;
			target = Field<DragDropList>(list, "target");
			Assert.Equal(3, target.Items.Count);
			// Index 1 holds 01 in the restored 02,01,03; moving it up gives the correct 01,02,03
			// for raw 1.
			target.SelectedIndex = 1;
			Field<Button>(list, "btnUp").PerformClick();
			mDriver.LeaveItem();
			Assert.Contains("candidate response: 01,02,03", mOutput.ToString());
			Assert.Contains("score: correct 1, incorrect 0, not attempted 0, not scored 0, raw score 1", mOutput.ToString());
		}

		[Fact]
		public void An_ordering_under_AdjacentOrdering_earns_a_point_per_right_neighbour()
		{
			TestQuestion item = Start("dragdroplist-adjacent.xml", 0);
			DragDropListComponent list = (DragDropListComponent)item.ScoringComponent;
			// The restored order has 04 and 03 swapped, which scores raw 2 but not correct.
			SetState(item, "Complete|01,02,04,03");
			Assert.Equal("correct 0, incorrect 1, not attempted 0, raw 2", Score(item));

			// Index 2 holds 04; moving it down swaps it with 03, giving the full order and raw 3.
			Field<DragDropList>(list, "target").SelectedIndex = 2;
			Field<Button>(list, "btnDown").PerformClick();
			Assert.Equal("01,02,03,04", Response(item));
			Assert.Equal("correct 1, incorrect 0, not attempted 0, raw 3", Score(item));
		}

		[Fact]
		public void A_dragged_option_moves_to_the_other_list_even_when_the_drop_comes_after_the_drag_returned()
		{
			// Mono's DoDragDrop can return before the drop: the source list has then put the option back.
			DragDropListComponent list = (DragDropListComponent)Start("dragdroplist.xml", 0).ScoringComponent;
			DragDropList source = Field<DragDropList>(list, "source"), target = Field<DragDropList>(list, "target");
			ListOption morning = (ListOption)source.Items[0];
			// Raises the source list's drag start by reflection, then drops on the target an
			// instance of the private nested DragDropItem built from the source and its first
			// option.
			typeof(DragDropList).GetMethod("Fire_DragStarted", Private).Invoke(source, null);
			Type dragItem = typeof(DragDropList).GetNestedType("DragDropItem", BindingFlags.NonPublic);
			DropOn(target, Activator.CreateInstance(dragItem, source, morning));
			// The option must leave the source, and the target's answer must read 01.
			Assert.False(source.Items.Contains(morning));
			Assert.Equal("01", list.GetCandidateResponse());
		}

		[Fact]
		public void Other_data_than_an_option_is_refused_by_the_lists_and_the_answer_kept()
		{
			DragDropListComponent list = (DragDropListComponent)Start("dragdroplist.xml", 0).ScoringComponent;
			DragDropList source = Field<DragDropList>(list, "source"), target = Field<DragDropList>(list, "target");
			source.SelectedIndex = 0;
			// Puts the first option, 01, in the target before foreign data is tried.
			Field<Button>(list, "btnRight").PerformClick();
			DragEventArgs over = new DragEventArgs(new DataObject("Night"), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
			// OnDragOver is protected; a plain string must get no drop effect, and dropping it
			// must leave the answer as it was.
			typeof(Control).GetMethod("OnDragOver", Private).Invoke(target, new object[] { over });
			Assert.Equal(DragDropEffects.None, over.Effect);
			DropOn(target, "Night");
			Assert.Equal("01", list.GetCandidateResponse());
		}

		[Fact]
		public void An_option_with_five_superscripts_is_drawn_for_its_drag()
		{
			DragDropListComponent list = (DragDropListComponent)Start("dragdroplist.xml", 0).ScoringComponent;
			DragDropList source = Field<DragDropList>(list, "source");
			ListOption option = (ListOption)source.Items[0];
			// A long text with five exponent terms; the drag image drawn for it must still be
			// exactly as wide as the list's client area.
			option.Text = "x^5 + x^4 + x^3 + x^2 + x^1 + 1";
			using (Bitmap image = source.ItemBitmap(option, 0))
				Assert.Equal(source.ClientSize.Width, image.Width);
		}

		[Theory]
		[InlineData("dragtokentext.xml")]
		[InlineData("dragdroplist.xml")]
		public void A_locked_item_left_unanswered_reports_not_attempted(string file)
		{
			// Options 1 gives a disabled item; with nothing answered it counts one not attempted
			// and has no response to give.
			TestQuestion item = Start(file, 1);
			Assert.False(item.Enabled);
			Assert.Equal("correct 0, incorrect 0, not attempted 1, raw 0", Score(item));
			Assert.Equal("(none)", Response(item));
		}
	}
}
