using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Evsanor.IIEditor;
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

		private ComponentBase Designed(string file, string displayName)
		{
			mEditor.ItemData = File.ReadAllText(Path.Combine(Data, file));
			Pump();
			foreach (Control c in mEditor.Controls)
				foreach (Control view in c.Controls)
					if (view.Controls.Count > 0)
						foreach (Control root in view.Controls)
							if (root is TestQuestion)
								return ((TestQuestion)root).GetControlByDisplayName(displayName);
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
				PostMessage(comment.Handle, 0x201, IntPtr.Zero, IntPtr.Zero);
				Pump();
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
	}
}
