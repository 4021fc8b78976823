/*
 * Opens display items in the driver and checks what actually reaches the screen. The checks cover
 * pixels copied from a control's screen area, fonts and colours read from the rich text box inside
 * a component, and the item's viewed-all status after scrolling. Show starts the driver and Pump
 * lets it paint before any copy is taken, and each test disposes the driver through using. Screen
 * copies whatever is on screen at the control's location, so anything covering the window shows in
 * the copy.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using TestDriver;
using Xunit;

namespace IIEditor.Tests
{
	/// <summary>
	/// The components that only show something, as the driver shows them.
	/// </summary>
	public class DisplayTests
	{
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

		private static Driver Show(string file, string settings = null)
		{
			// The log is discarded; a settings file is used only when one is named.
			Driver driver = new Driver(Path.Combine(Data, file), 0, null, settings == null ? null : Path.Combine(Data, settings), new StringWriter());
			driver.Show();
			Pump();
			return driver;
		}

		private static void Pump()
		{
			// Twenty rounds of message processing 10 ms apart, about 200 ms, give the controls
			// time to paint before the screen is read.
			for (int i = 0; i < 20; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>The colours on screen where the control is.</summary>
		private static Bitmap Screen(Control control)
		{
			// The caller disposes the bitmap.
			Bitmap shot = new Bitmap(control.Width, control.Height);
			using (Graphics g = Graphics.FromImage(shot))
				g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
			return shot;
		}

		[Fact]
		public void The_formatted_text_shows_through_its_glass_pane()
		{
			using (Driver driver = Show("formattedtext.xml"))
			using (Bitmap shot = Screen(((TestQuestion)driver.Item).GetControlByDisplayName("Stem")))
			{
				int dark = 0;
				for (int x = 0; x < shot.Width; x++)
					for (int y = 0; y < shot.Height; y++)
						if (shot.GetPixel(x, y).GetBrightness() < 0.3)
							dark++;
				// At least 20 dark pixels show that text came through; at most a quarter of the
				// area rules out a dark block over it, for example 5000 pixels for a 200 × 100
				// control.
				Assert.InRange(dark, 20, shot.Width * shot.Height / 4);
			}
		}

		/// <summary>The first rich text box inside the control.</summary>
		private static RichTextBox RichText(Control control)
		{
			foreach (Control c in control.Controls)
			{
				// Returns the first rich text box found at any depth, searching depth first, or
				// null if there is none.
				RichTextBox found = (c as RichTextBox) ?? RichText(c);
				if (found != null)
					return found;
			}
			return null;
		}

		private static Font FontOf(RichTextBox box, string text)
		{
			// Selects the first occurrence and leaves it selected, so the selection's other
			// properties can be read after the call.
			box.Select(box.Text.IndexOf(text), text.Length);
			return box.SelectionFont;
		}

		[Fact]
		public void The_formatted_text_and_a_formatted_option_show_their_formatting()
		{
			using (Driver driver = Show("styledtext.xml"))
			{
				TestQuestion item = (TestQuestion)driver.Item;
				RichTextBox stem = RichText(item.GetControlByDisplayName("Stem"));
				Assert.True(FontOf(stem, "bold words").Bold);
				Assert.Equal(14, FontOf(stem, "Plain start").Size);
				// Only selects the text, so the next line reads the colour of that selection.
				FontOf(stem, "red text");
				Assert.Equal(Color.FromArgb(200, 0, 0).ToArgb(), stem.SelectionColor.ToArgb());
				RichTextBox option = RichText(item.GetControlByDisplayName("Choices"));
				Assert.True(FontOf(option, "Marseille").Bold);
				Assert.False(FontOf(option, "(port)").Bold);
			}
		}

		[Theory]
		[InlineData("12pt")]
		[InlineData("16pt")]
		public void A_font_accommodation_zooms_the_formatted_text_and_keeps_its_sizes(string stemFont)
		{
			// the stem's font is stemFont, the accommodation's 14pt
			string item = Path.GetTempFileName();
			// Writes a temp copy of the item with the stem's font replaced; the stem is found by
			// its Location of 30, 30.
			File.WriteAllText(item, File.ReadAllText(Path.Combine(Data, "styledtext.xml")).Replace("12pt</Font><Location>30, 30", stemFont + "</Font><Location>30, 30"));
			using (Driver driver = Show(item, "settings.xml"))
			{
				FormattedTextComponent stem = (FormattedTextComponent)((TestQuestion)driver.Item).GetControlByDisplayName("Stem");
				// Whether the stem's font is 12pt or 16pt, it shows between 16 and 16.5 points,
				// and the bold text stays bold.
				Assert.InRange(FontOf(RichText(stem), "Plain start").Size, 16f, 16.5f);
				Assert.True(FontOf(RichText(stem), "bold words").Bold);
				// The RTF still holds \fs28, 14 points in RTF's half-point sizes, the
				// accommodation's size.
				Assert.Contains(@"\fs28", stem.Rtf);
			}
			File.Delete(item);
		}

		[Fact]
		public void A_formatted_text_longer_than_its_box_shows_its_first_line()
		{
			using (Driver driver = Show("longtext.xml"))
			{
				RichTextBox stem = RichText(((TestQuestion)driver.Item).GetControlByDisplayName("Stem"));
				// the third line's red word is on screen where the third line is laid out
				Point red = stem.GetPositionFromCharIndex(stem.Text.IndexOf("red"));
				int reds = 0;
				using (Bitmap shot = Screen(stem))
					for (int x = red.X; x < red.X + 20; x++)
						for (int y = red.Y; y < red.Y + 16; y++)
							if (shot.GetPixel(x, y).R > 150 && shot.GetPixel(x, y).G < 80)
								reds++;
				// The sampled box is 20 × 16, so 320 is every pixel; the lower bound of 10 is what
				// shows red is drawn there.
				Assert.InRange(reds, 10, 320);
				Assert.True(FontOf(stem, "bold").Bold);
			}
		}

		[DllImport("user32.dll")]
		private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		private static bool ViewedAll(TestQuestion item)
		{
			int state = 0;
			bool viewedAll = false;
			string message = null;
			// Only viewedAll is used; the state and the message are discarded.
			item.GetExternalDisplayStatus(ref state, ref viewedAll, ref message);
			return viewedAll;
		}

		[Fact]
		public void A_tall_item_is_viewed_all_once_scrolled_to_its_end()
		{
			using (Driver driver = Show("tall.xml"))
			{
				TestQuestion item = (TestQuestion)driver.Item;
				// the item fills the driver's panel, its scroll bar within it
				Assert.Equal(new Size(1026, 649), item.Size);
				Assert.False(ViewedAll(item));
				// the candidate clicks the scroll bar below its thumb, a page down to the end (Mono's
				// bar is a control of its own)
				Control bar = (Control)typeof(ScrollableControl).GetField("vscrollbar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
				// Packs the point as y in the high 16 bits and x in the low ones: 30 pixels above
				// the bar's bottom, centred across its width.
				IntPtr below = (IntPtr)((bar.Height - 30) << 16 | bar.Width / 2);
				// A button press and release posted to the bar's own handle, handled when Pump
				// runs.
				PostMessage(bar.Handle, 0x201, (IntPtr)1, below);
				PostMessage(bar.Handle, 0x202, IntPtr.Zero, below);
				Pump();
				// Maximum − LargeChange + 1 is the highest value the bar scrolls to, so the view
				// reached the end.
				Assert.Equal(item.VerticalScroll.Maximum - item.VerticalScroll.LargeChange + 1, item.VerticalScroll.Value);
				Assert.True(ViewedAll(item));
			}
		}

		[Fact]
		public void The_graphic_shows_its_picture()
		{
			using (Driver driver = Show("graphic.xml"))
			using (Bitmap shot = Screen(((TestQuestion)driver.Item).GetControlByDisplayName("Picture")))
			{
				// The point near the top middle must be blue and the one near the top-left corner
				// yellow; each colour goes in its failure message.
				Color sky = shot.GetPixel(100, 5), sun = shot.GetPixel(30, 30);
				Assert.True(sky.B > 200 && sky.R < 180, sky.ToString());
				Assert.True(sun.R > 200 && sun.G > 200 && sun.B < 100, sun.ToString());
			}
		}

		[Fact]
		public void The_authors_comment_is_hidden_at_delivery()
		{
			// Delivery hides the comment even though the item holds it.
			using (Driver driver = Show("authoringcomment.xml"))
				Assert.False(((TestQuestion)driver.Item).GetControlByDisplayName("Comment").Visible);
		}
	}
}
