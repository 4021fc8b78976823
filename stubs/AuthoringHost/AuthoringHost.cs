/*
 * Stand-in for the authoring host program that loads the item editing module (the real host is a
 * Windows program that is not available here). It does the host's part and no more: it creates the
 * module (IIENetModuleProxy) through IPIENetModule, sets its callback, initializes it, creates the
 * module's window and places it in its own, loads the item (Create when the file does not exist)
 * and delivers the contents the module asks for. Its buttons send the host's requests: Save (the
 * item is written back to its file), Lock and Unlock (IsEditable), Is Modified. It answers the
 * module's request to insert a graphic, audio or video by letting the user choose a file (or taking
 * --media FILE). Every message that goes either way is printed.
 *
 *   AuthoringHost ITEM.xml [--media FILE]
 *
 * The module exchanges the item as UTF-16 text; the item files are plain (ASCII) XML, as the test
 * driver reads them, and the host converts between the two.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using IIENetModule;

namespace AuthoringHost
{
	public class Host : Form
	{
		private const string Schemas = "http://www.examvendor.example/certs/PIEMessageSchemas/";
		private const string ItemTag = "item";
		private const string ItemType = "text/xml";

		[DllImport("user32.dll")]
		private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		private IPIENetModule mModule;
		private Panel mModulePanel = new Panel();
		private string mItemFile;
		private string mMediaFile;
		/// <summary>The files of the references the host has handed the module, by tag.</summary>
		private Dictionary<string, string> mFiles = new Dictionary<string, string>();

		/// <summary>Where the messages are printed.</summary>
		public TextWriter Output = Console.Out;

		public Host(string itemFile, string mediaFile)
		{
			Text = "Authoring Host - " + Path.GetFileName(itemFile);
			mItemFile = Path.GetFullPath(itemFile);
			mMediaFile = mediaFile == null ? null : Path.GetFullPath(mediaFile);

			mModulePanel.Size = new Size(1026, 649);
			mModulePanel.Dock = DockStyle.Fill;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 34;
			AddButton(buttons, "Save", delegate { Save(); });
			AddButton(buttons, "Lock", delegate { SetEditable(false); });
			AddButton(buttons, "Unlock", delegate { SetEditable(true); });
			AddButton(buttons, "Is Modified", delegate { IsModified(); });
			Controls.Add(mModulePanel);
			Controls.Add(buttons);
			ClientSize = new Size(1026, 649 + buttons.Height);

			mModule = new IIENetModuleProxy();
			mModule.SetModuleRequest(new CallbackString(OnModuleRequest));
			Output.WriteLine("module: GetMessagingSchemas: {0}", mModule.GetMessagingSchemas());
			Output.WriteLine("host -> module: InitializeModule");
			Print("module -> host", mModule.InitializeModule(""));
		}

		public IPIENetModule Module
		{
			get { return mModule; }
		}

		private static void AddButton(Control buttons, string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			button.Click += click;
			buttons.Controls.Add(button);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			ShowModule();
			LoadItem();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Output.WriteLine("host -> module: Destroy");
			mModule.Destroy();
			base.OnFormClosed(e);
		}

		/// <summary>Creates the module's window and places it in the host's.</summary>
		public void ShowModule()
		{
			IntPtr hWnd = mModule.CreatePIEWindow(mModulePanel.Handle, 0, 0, mModulePanel.Width, mModulePanel.Height);
			Output.WriteLine("host -> module: CreatePIEWindow -> {0}", hWnd);
			SetParent(hWnd, mModulePanel.Handle);
		}

		/// <summary>Loads the item file in the module, or creates a new item when there is none.</summary>
		public void LoadItem()
		{
			if (File.Exists(mItemFile))
				Request("HostRequests", "<Load><Contents><Content tag=\"" + ItemTag + "\" type=\"" + ItemType + "\" /></Contents></Load>");
			else
				Request("HostRequests", "<Create><Contents /></Create>");
		}

		public void Save()
		{
			Request("HostRequests", "<Save />");
		}

		public void SetEditable(bool editable)
		{
			Request("HostRequests", "<SetBoolean name=\"IsEditable\">" + (editable ? "true" : "false") + "</SetBoolean>");
		}

		public string IsModified()
		{
			return Request("HostRequests", "<GetBoolean name=\"IsModified\" />");
		}

		/// <summary>
		/// Sends a host request or response to the module and answers its replies until it asks for
		/// nothing more; returns its last reply.
		/// </summary>
		private string Request(string root, string body)
		{
			string message = string.Format("<{0} xmlns=\"{1}{0}V2\">{2}</{0}>", root, Schemas, body);
			Print("host -> module: ProcessHostMessage", message);
			return Answer(mModule.ProcessHostMessage(message));
		}

		/// <summary>Does what the module's reply asks: deliver a content or a file, give a tag, take the saved data.</summary>
		private string Answer(string reply)
		{
			Print("module -> host", reply);
			XmlElement command = FirstCommand(reply);
			if (command == null)
				return reply;
			string tag = command.GetAttribute("tag");
			switch (command.LocalName)
			{
				case "GetContent":
					byte[] blob = Encoding.Unicode.GetBytes(Encoding.ASCII.GetString(File.ReadAllBytes(mItemFile)));
					Output.WriteLine("host -> module: SetContentBlob({0}, {1} bytes)", tag, blob.Length);
					return Answer(mModule.SetContentBlob(tag, blob));
				case "GetFile":
					Output.WriteLine("host -> module: SetContentFile({0}, {1})", tag, mFiles[tag]);
					return Answer(mModule.SetContentFile(tag, mFiles[tag]));
				case "GetTag":
					return Request("HostResponses", "<Tags><Tag tag=\"" + ItemTag + "\" /></Tags>");
				case "SaveData":
					foreach (XmlElement content in command.GetElementsByTagName("Content", command.NamespaceURI))
					{
						if (content.GetAttribute("filepath") != "" || content.GetAttribute("tag") != ItemTag)
							continue;
						byte[] data = mModule.GetContentBlob(ItemTag);
						Output.WriteLine("host -> module: GetContentBlob({0}) -> {1} bytes, written to {2}", ItemTag, data.Length, mItemFile);
						File.WriteAllBytes(mItemFile, Encoding.ASCII.GetBytes(Encoding.Unicode.GetString(data)));
					}
					return reply;
			}
			return reply;
		}

		/// <summary>The module's own request (the callback): let the author pick a resource.</summary>
		private void OnModuleRequest(string request)
		{
			Print("module -> host: callback", request);
			XmlElement command = FirstCommand(request);
			if (command != null && command.LocalName == "SelectReference")
			{
				string usage = command.GetAttribute("usage"), family = command.GetAttribute("family");
				BeginInvoke((MethodInvoker)delegate { AddReference(usage, family); });
			}
		}

		/// <summary>Lets the author choose a file of the family and hands it to the module as a reference.</summary>
		public void AddReference(string usage, string family)
		{
			string file = mMediaFile;
			if (file == null)
			{
				using (OpenFileDialog dialog = new OpenFileDialog())
				{
					dialog.Title = "Insert " + family;
					if (dialog.ShowDialog(this) != DialogResult.OK)
						return;
					file = dialog.FileName;
				}
			}
			string tag = "R" + (mFiles.Count + 1);
			mFiles[tag + ".1"] = file;
			Request("HostRequests", string.Format(
				"<AddReference usage=\"{0}\"><References><Reference family=\"{1}\" tag=\"{2}\"><Content tag=\"{2}.1\" type=\"{3}\" /></Reference></References></AddReference>",
				usage, family, tag, MimeType(file)));
		}

		private static string MimeType(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".wav": return "audio/wav";
				case ".mp3": return "audio/mpeg";
				case ".avi": return "video/avi";
				case ".mpg": case ".mpeg": return "video/mpeg";
				case ".wmv": return "video/x-ms-wmv";
				case ".gif": return "image/gif";
				case ".jpg": case ".jpeg": return "image/jpeg";
				case ".png": return "image/png";
				case ".bmp": return "image/bmp";
			}
			return "application/octet-stream";
		}

		/// <summary>The first element in the message's root, or null when there is no message.</summary>
		private static XmlElement FirstCommand(string message)
		{
			if (string.IsNullOrEmpty(message))
				return null;
			XmlDocument document = new XmlDocument();
			document.LoadXml(message);
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				if (node is XmlElement)
					return (XmlElement)node;
			}
			return null;
		}

		private void Print(string what, string message)
		{
			Output.WriteLine("{0}: {1}", what, string.IsNullOrEmpty(message) ? "(nothing)" : Regex.Replace(message, @">\s+<", "><"));
			Output.Flush();
		}

		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: AuthoringHost ITEM.xml [--media FILE]");
				return 2;
			}
			string media = null;
			for (int i = 1; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--media")
					media = args[i + 1];
			}
			Application.Run(new Host(args[0], media));
			return 0;
		}
	}
}
