/*
 * Loads a ReflectingComponent item in a Driver window and checks what the driver shows, what it
 * applies from settings, what it prints when the item is left and what it writes to the state
 * file. Start builds the driver on a temporary state file and an optional settings file. Click
 * presses the component's buttons and reads each result from its read-only text box. The output
 * writer gets what is printed on leaving, and the log writer gets the item's logging, info
 * requests and navigation.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using TestDriver;
using Xunit;

namespace IIEditor.Tests
{
	/// <summary>
	/// The delivery start: the stand-in driver loads an item holding a ReflectingComponent.
	/// </summary>
	public class DriverTests : IDisposable
	{
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		private readonly string mStateFile = Path.GetTempFileName();
		private Driver mDriver;
		private StringWriter mOutput = new StringWriter();
		private StringWriter mLog = new StringWriter();

		private Driver Start(string settings)
		{
			// A null settings name passes no settings file to the driver.
			mDriver = new Driver(Path.Combine(Data, "reflecting.xml"), 0, mStateFile,
				settings == null ? null : Path.Combine(Data, settings), mLog);
			mDriver.Output = mOutput;
			mDriver.Show();
			Application.DoEvents();
			return mDriver;
		}

		private TestQuestion Item
		{
			get { return (TestQuestion)mDriver.Item; }
		}

		private ReflectingComponent Reflecting
		{
			get { return (ReflectingComponent)Item.GetControlByDisplayName("Reflecting"); }
		}

		/// <summary>Clicks a button of the ReflectingComponent and gives its result box.</summary>
		private string Click(string button)
		{
			TextBox result = null;
			// One pass both presses the button with the given text and finds the read-only result
			// box. The text is read after the loop, so it holds what the click produced; with no
			// read-only box the return throws.
			foreach (Control c in Reflecting.Controls)
			{
				if (c is Button && c.Text == button)
					((Button)c).PerformClick();
				if (c is TextBox && ((TextBox)c).ReadOnly)
					result = (TextBox)c;
			}
			return result.Text;
		}

		public void Dispose()
		{
			if (mDriver != null && !mDriver.IsDisposed)
				mDriver.Dispose();
			File.Delete(mStateFile);
		}

		[Fact]
		public void The_driver_finds_the_item_by_ProgId_and_shows_it_in_its_window()
		{
			Start(null);
			Assert.True(Item.Visible);
			// The driver's hWnd for the item is the item's own window handle.
			Assert.Equal(mDriver.Item.hWnd, (int)Item.Handle);
			Assert.NotNull(Reflecting);
			Assert.Equal(TestQuestion.MaximumWidth, Item.Width);
		}

		[Fact]
		public void Colour_and_font_accommodations_from_the_settings_are_applied()
		{
			Start("settings.xml");
			Assert.Equal(Color.Black.ToArgb(), Reflecting.BackColor.ToArgb());
			Assert.Equal(Color.Yellow.ToArgb(), Reflecting.ForeColor.ToArgb());
			Assert.Equal(14f, Reflecting.Font.Size);
		}

		[Fact]
		public void Leaving_through_the_items_Next_prints_status_state_responses_and_score()
		{
			Start(null);
			// Leaving through the item's own Next button prints the status, state, response and
			// score lines, and the item is disposed afterwards.
			Click("Next");
			string printed = mOutput.ToString();
			Assert.Contains("display status: 3, viewed all: True", printed);
			Assert.Contains("state: Complete", printed);
			Assert.Contains("candidate response: (none)", printed);
			Assert.Contains("not scored 1", printed);
			Assert.Contains("score info: items 0, max 0, min 0", printed);
			Assert.True(Item.IsDisposed);
		}

		[Fact]
		public void The_saved_state_is_written_to_the_state_file()
		{
			Start(null);
			// UpdateState writes the state to the file at once, as UTF-16 bytes, without the item
			// being left.
			Item.UpdateState();
			Assert.Equal("Complete", System.Text.Encoding.Unicode.GetString(File.ReadAllBytes(mStateFile)));
		}

		[Fact]
		public void The_reflecting_components_buttons_call_the_item_and_the_driver()
		{
			Start("settings.xml");
			Assert.Equal(DisplayStatus.Completed.ToString(), Click("Get Status"));
			Assert.Equal("Correct: -1 Incorrect-1 No Attempt: -1 No Score 1 Raw Score -1", Click("Get Score"));
			Assert.Equal("Complete", Click("Get State"));
			Assert.Equal("Failed", Click("Get Response"));
			Assert.Equal("Items: 0 Max: 0 Min: 0", Click("Score Info"));
			Assert.Equal("Resized: True", Click("Resize+25%"));

			// The combo box picks which request Info Request sends; with settings.xml loaded, the
			// driver answers ExamineeTempDirectory with /tmp.
			foreach (Control c in Reflecting.Controls)
				if (c is ComboBox)
					((ComboBox)c).SelectedItem = "ExamineeTempDirectory";
			Assert.Equal("/tmp", Click("Info Request"));

			Click("Log Error");
			Click("Log Warning");
			Click("Close");
			Assert.Contains("LogError 120 Module.Method (22): Sample Error Log 120 Param2 Test param", mLog.ToString());
			Assert.Contains("LogWarning Module: Sample Warning Test param", mLog.ToString());
			Assert.Contains("CloseMessage", mLog.ToString());

			// Prev navigates back through the driver, which also prints the item's status as on
			// leaving.
			Click("Prev");
			Assert.Contains("Navigate vtsNavCmdBack", mLog.ToString());
			Assert.Contains("display status: 3", mOutput.ToString());
		}
	}
}
