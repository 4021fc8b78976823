using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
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

		private static Driver Show(string file)
		{
			Driver driver = new Driver(Path.Combine(Data, file), 0, null, null, new StringWriter());
			driver.Show();
			for (int i = 0; i < 20; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return driver;
		}

		/// <summary>The colours on screen where the control is.</summary>
		private static Bitmap Screen(Control control)
		{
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
				Assert.InRange(dark, 20, shot.Width * shot.Height / 4);
			}
		}

		[Fact]
		public void The_graphic_shows_its_picture()
		{
			using (Driver driver = Show("graphic.xml"))
			using (Bitmap shot = Screen(((TestQuestion)driver.Item).GetControlByDisplayName("Picture")))
			{
				Color sky = shot.GetPixel(100, 5), sun = shot.GetPixel(30, 30);
				Assert.True(sky.B > 200 && sky.R < 180, sky.ToString());
				Assert.True(sun.R > 200 && sun.G > 200 && sun.B < 100, sun.ToString());
			}
		}

		[Fact]
		public void The_authors_comment_is_hidden_at_delivery()
		{
			using (Driver driver = Show("authoringcomment.xml"))
				Assert.False(((TestQuestion)driver.Item).GetControlByDisplayName("Comment").Visible);
		}
	}
}
