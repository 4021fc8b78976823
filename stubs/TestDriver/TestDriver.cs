/*
 * Stand-in for the test driver that delivers items to candidates (the real driver is a Windows
 * host program that is not available here). It does the host's part and no more: it creates the
 * item whose ProgId is IIEItem.TestQuestion through INCSExternalDisplay, hands it the item file,
 * the display options and a saved state, shows it in its window, answers the item's calls as
 * INCSExternalParent, and when the candidate leaves the item prints what the driver would record.
 *
 *   TestDriver ITEM.xml [--options N] [--state FILE] [--settings FILE]
 *
 * The settings file answers InfoRequest by request name:
 *   <Settings><Request name="reqGetFontAccommodation"><FontSizes .../></Request></Settings>
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using VTSExternalItem;

namespace TestDriver
{
	public class Driver : Form, INCSExternalParent
	{
		public const string ItemProgId = "IIEItem.TestQuestion";

		private INCSExternalDisplay mItem;
		private Panel mItemPanel = new Panel();
		private string mStateFile;
		private XmlDocument mSettings = new XmlDocument();
		private byte[] mState;
		private bool mLeft;

		/// <summary>Where the results go when the candidate leaves the item.</summary>
		public TextWriter Output = Console.Out;
		/// <summary>Where the item's log calls go.</summary>
		public readonly TextWriter Log;

		public Driver(string itemFile, int options, string stateFile, string settingsFile, TextWriter log)
		{
			Log = log;
			Text = "Test Driver - " + Path.GetFileName(itemFile);
			mStateFile = stateFile;
			if (settingsFile != null)
				mSettings.Load(settingsFile);

			mItemPanel.Size = new Size(1026, 649);
			mItemPanel.Dock = DockStyle.Fill;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 34;
			Button back = new Button();
			back.Text = "Back";
			back.Click += delegate { Navigate(NavigationCommand.vtsNavCmdBack); };
			Button next = new Button();
			next.Text = "Next";
			next.Click += delegate { Navigate(NavigationCommand.vtsNavCmdNext); };
			buttons.Controls.Add(back);
			buttons.Controls.Add(next);
			Controls.Add(mItemPanel);
			Controls.Add(buttons);
			ClientSize = new Size(1026, 649 + buttons.Height);

			mItem = CreateItem();
			INCSExternalParent parent = this;
			mItem.set_ExternalParent(ref parent);
			byte[] init = File.ReadAllBytes(itemFile);
			if (!mItem.InitExternalDisplay(ref init, init.Length, options))
				Log.WriteLine("InitExternalDisplay failed");
		}

		public INCSExternalDisplay Item
		{
			get { return mItem; }
		}

		/// <summary>
		/// Finds the item class by its ProgId among the assemblies beside the driver (there is
		/// no COM registry here) and creates it.
		/// </summary>
		public static INCSExternalDisplay CreateItem()
		{
			foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				try { Assembly.LoadFrom(dll); }
				catch (BadImageFormatException) { }
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException) { continue; }
				foreach (Type type in types)
				{
					ProgIdAttribute progId = (ProgIdAttribute)System.Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
					if (progId != null && progId.Value == ItemProgId)
						return (INCSExternalDisplay)Activator.CreateInstance(type);
				}
			}
			throw new InvalidOperationException("No class with ProgId " + ItemProgId);
		}

		/// <summary>
		/// Shows the item in the driver's window and restores the saved state, if there is one.
		/// </summary>
		public void ShowItem()
		{
			mItem.SetParentWnd((int)mItemPanel.Handle);
			float dpiX, dpiY;
			using (Graphics g = CreateGraphics())
			{
				dpiX = g.DpiX;
				dpiY = g.DpiY;
			}
			mItem.ShowExternalDisplay(0, 0, (int)(mItemPanel.Width * 1440 / dpiX), (int)(mItemPanel.Height * 1440 / dpiY));
			if (mStateFile != null && File.Exists(mStateFile))
			{
				byte[] state = File.ReadAllBytes(mStateFile);
				if (state.Length > 0)
					mItem.SetExternalStateArray(ref state, state.Length);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			ShowItem();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			LeaveItem();
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Records the item as the driver does when the candidate leaves it, prints the record
		/// and frees the item.
		/// </summary>
		public void LeaveItem()
		{
			if (mLeft)
				return;
			mLeft = true;

			int dispState = 0;
			bool viewedAll = false;
			string stateMsg = string.Empty;
			mItem.GetExternalDisplayStatus(ref dispState, ref viewedAll, ref stateMsg);
			Output.WriteLine("display status: {0}, viewed all: {1}, message: {2}", dispState, viewedAll, stateMsg);

			SaveState();
			Output.WriteLine("state: {0}", Encoding.Unicode.GetString(mState));
			Output.WriteLine("correct response: {0}", Response(0));
			Output.WriteLine("candidate response: {0}", Response(1));

			short correct = 0, incorrect = 0, notAttempted = 0, notScored = 0;
			float rawScore = 0;
			mItem.ScoreExternalDisplay(ref correct, ref incorrect, ref notAttempted, ref notScored, ref rawScore);
			Output.WriteLine("score: correct {0}, incorrect {1}, not attempted {2}, not scored {3}, raw score {4}",
				correct, incorrect, notAttempted, notScored, rawScore);

			short items = 0;
			float maxScore = 0, minScore = 0;
			mItem.GetScoreInfo(ref items, ref maxScore, ref minScore);
			Output.WriteLine("score info: items {0}, max {1}, min {2}", items, maxScore, minScore);
			Output.Flush();

			mItem.FreeExternalDisplay();
		}

		private string Response(int type)
		{
			bool isAscii = false;
			int size = mItem.GetResponseBytes(type, ref isAscii);
			byte[] response = null;
			if (!mItem.GetResponse(type, ref response, size) || response == null)
				return "(none)";
			return Encoding.Unicode.GetString(response);
		}

		private void SaveState()
		{
			int size = mItem.GetExternalStateBytes();
			byte[] state = null;
			mItem.GetExternalStateArray(ref state, size);
			mState = state ?? new byte[0];
			if (mStateFile != null)
				File.WriteAllBytes(mStateFile, mState);
		}

		#region INCSExternalParent

		public void LogNote(string module, string note, ref object[] args)
		{
			Log.WriteLine("LogNote {0}: {1} {2}", module, note, Join(args));
		}

		public void LogError(int number, string description, string detail, string module, string method, int code, ref object[] args)
		{
			Log.WriteLine("LogError {0} {1}.{2} ({3}): {4} {5} {6}", number, module, method, code, description, detail, Join(args));
		}

		public void LogWarning(string description, string module, ref object[] args)
		{
			Log.WriteLine("LogWarning {0}: {1} {2}", module, description, Join(args));
		}

		public void InfoRequest(Request request, ref object data, ref object result)
		{
			XmlElement answer = (XmlElement)mSettings.SelectSingleNode(string.Format("/Settings/Request[@name='{0}']", request));
			if (answer == null)
				result = null;
			else if (answer.SelectSingleNode("*") != null)
				result = answer.InnerXml;
			else
				result = answer.InnerText;
			Log.WriteLine("InfoRequest {0}: {1}", request, result ?? "(no answer)");
		}

		public void Navigate(NavigationCommand command)
		{
			Log.WriteLine("Navigate {0}", command);
			// ExitActiveItem: the item reports that the candidate let go of a part of it (a
			// DragDropListComponent sends it after each move instead of the save-state timer);
			// the candidate stays on the item, so the driver only records the state.
			if (command == NavigationCommand.commandSaveState || command == NavigationCommand.ExitActiveItem)
			{
				SaveState();
				return;
			}
			LeaveItem();
			if (Visible)
				Close();
		}

		public void ShowMessage(string text, vtsMsgBoxStyle style, string title)
		{
			Log.WriteLine("ShowMessage {0}: {1}", title, text);
			MessageBox.Show(this, text, title, MessageBoxButtons.OK,
				style == vtsMsgBoxStyle.vtsMsgInformation ? MessageBoxIcon.Information : MessageBoxIcon.None);
		}

		public void CloseMessage()
		{
			Log.WriteLine("CloseMessage");
		}

		#endregion

		private static string Join(object[] args)
		{
			return args == null ? string.Empty : string.Join(" ", Array.ConvertAll(args, delegate(object a) { return Convert.ToString(a); }));
		}

		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: TestDriver ITEM.xml [--options N] [--state FILE] [--settings FILE]");
				return 2;
			}
			int options = 0;
			string stateFile = null, settingsFile = null;
			for (int i = 1; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--options": options = int.Parse(args[i + 1]); break;
					case "--state": stateFile = args[i + 1]; break;
					case "--settings": settingsFile = args[i + 1]; break;
				}
			}
			Application.Run(new Driver(args[0], options, stateFile, settingsFile, Console.Error));
			return 0;
		}
	}
}
