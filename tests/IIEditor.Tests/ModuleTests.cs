/*
 * Drives the module through its proxy the way an authoring host does: it sends host messages as
 * XML strings and checks the command element of each reply. Send wraps a body in a root whose
 * namespace is Schemas plus the root name plus "V2", and Command with Describe flattens the
 * reply's first child into one line for comparison. Load performs the host's two-step load of an
 * item. For window-driven tests, Host runs a separate host process under mono and follows the
 * lines it prints. xUnit builds a fresh instance for each test, so each test gets its own proxy,
 * and Dispose destroys it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using IIENetModule;
using Xunit;

namespace IIEditor.Tests
{
	/// <summary>
	/// The authoring module (002) as the authoring host drives it: each IPIENetModule call through
	/// the proxy, with the messages a host sends, and the message classes' XML.
	/// </summary>
	public class ModuleTests : IDisposable
	{
		/// <summary>
		/// Namespace prefix shared by every message: the root name and a version suffix are
		/// appended, so "HostRequests" becomes Schemas + "HostRequestsV2".
		/// </summary>
		private const string Schemas = "http://www.examvendor.example/certs/PIEMessageSchemas/";
		/// <summary>
		/// Folder of item and media files under the test runner's base directory.
		/// </summary>
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		/// <summary>
		/// Created anew for each test, because xUnit constructs this class per test; Dispose pairs
		/// with it.
		/// </summary>
		private readonly IPIENetModule mModule = new IIENetModuleProxy();

		public void Dispose()
		{
			mModule.Destroy();
		}

		private string Send(string root, string body)
		{
			// Example: Send("HostRequests", "<Save />") sends <HostRequests
			// xmlns="…HostRequestsV2"><Save /></HostRequests>. The body is inserted verbatim, so
			// it must already be well-formed XML.
			return mModule.ProcessHostMessage(string.Format("<{0} xmlns=\"{1}{0}V2\">{2}</{0}>", root, Schemas, body));
		}

		/// <summary>The command in a reply: its element name and attributes, e.g. "GetContent tag=item type=text/xml".</summary>
		private static string Command(string reply)
		{
			// Only the root's first child node is described, and the cast requires that node to be
			// an element.
			return Describe((XElement)XElement.Parse(reply).FirstNode);
		}

		private static string Describe(XElement command)
		{
			// LocalName drops the namespace, so expectations stay free of the schema URI.
			string text = command.Name.LocalName;
			foreach (XAttribute attribute in command.Attributes())
				text += " " + attribute.Name + "=" + attribute.Value;
			// Text is appended only to a leaf element that has content, so <ReturnedBoolean
			// name="IsModified">false</ReturnedBoolean> becomes "ReturnedBoolean name=IsModified
			// false", while empty elements and elements with children show only their name and
			// attributes.
			return command.IsEmpty || command.HasElements ? text : text + " " + command.Value;
		}

		/// <summary>Loads a test item as the host does: Load, then the item as UTF-16 bytes.</summary>
		private void Load(string item)
		{
			// The module first answers a Load by asking for the content the Load lists; the test
			// then supplies it.
			Assert.Equal("GetContent tag=item type=text/xml", Command(Send("HostRequests", "<Load><Contents><Content tag=\"item\" type=\"text/xml\" /></Contents></Load>")));
			// Encoding.Unicode yields UTF-16 little-endian bytes with no byte order mark.
			byte[] blob = Encoding.Unicode.GetBytes(File.ReadAllText(Path.Combine(Data, item)));
			// Success here means the module needs nothing more for this item.
			Assert.Equal("Success", Command(mModule.SetContentBlob("item", blob)));
		}

		/// <summary>
		/// The stand-in authoring host as its user starts it (README), on a test item: it reads the
		/// module's Configuration.xml beside its program, which the test runner's program is not.
		/// </summary>
		private sealed class Host : IDisposable
		{
			private readonly Process mProcess = new Process();
			/// <summary>
			/// Filled from the asynchronous output reader, so every access is locked.
			/// </summary>
			private readonly List<string> mLines = new List<string>();
			/// <summary>
			/// Index of the first line WaitFor has not consumed, so lines are matched in print
			/// order and none is returned twice.
			/// </summary>
			private int mNext;
			public readonly IntPtr ModuleWindow;

			public Host(string item, string media)
			{
				string host = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuthoringHost.exe");
				// The host program and item paths are quoted so paths containing spaces stay
				// single arguments.
				mProcess.StartInfo = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" --media \"{2}\"", host, Path.Combine(Data, item), media));
				mProcess.StartInfo.UseShellExecute = false;
				mProcess.StartInfo.RedirectStandardOutput = true;
				mProcess.StartInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
				// e.Data is null once the stream ends; WaitFor skips such entries.
				mProcess.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e) { lock (mLines) mLines.Add(e.Data); };
				mProcess.Start();
				// Reading can begin only after Start.
				mProcess.BeginOutputReadLine();
				string created = WaitFor("CreatePIEWindow -> ");
				// The window handle is the last space-separated token of the host's line, parsed
				// as a 64-bit integer.
				ModuleWindow = new IntPtr(long.Parse(created.Substring(created.LastIndexOf(' ') + 1)));
				// The constructor returns only after the host has set the item and printed a
				// success reply, so each test starts on a loaded item.
				WaitFor("SetContentBlob(item");
				WaitFor("<Success");
			}

			/// <summary>The next line the host prints that holds the text.</summary>
			public string WaitFor(string text)
			{
				// 600 passes with a 100 ms sleep each give roughly a 60-second limit.
				for (int i = 0; i < 600; i++)
				{
					lock (mLines)
						for (; mNext < mLines.Count; mNext++)
							if (mLines[mNext] != null && mLines[mNext].Contains(text))
								return mLines[mNext++];
					// The sleep happens outside the lock so the reader thread can append
					// meanwhile.
					Thread.Sleep(100);
				}
				// Includes every line printed so far, to show what the host did instead.
				throw new TimeoutException("The host printed no line with " + text + ":\n" + string.Join("\n", mLines));
			}

			public void Dispose()
			{
				// Kill is called only on a running process; WaitForExit then lets the process
				// fully end before Dispose.
				if (!mProcess.HasExited)
					mProcess.Kill();
				mProcess.WaitForExit();
				mProcess.Dispose();
			}
		}

		[Fact]
		public void InitializeModule_answers_Success_in_the_schemas_the_module_names()
		{
			// The module names its schema set before it is initialized.
			Assert.Equal("PIE Schemas Version 2", mModule.GetMessagingSchemas());
			string reply = mModule.InitializeModule("");
			// The reply's root must be in the EditorResponsesV2 namespace.
			Assert.Equal(Schemas + "EditorResponsesV2", XElement.Parse(reply).Name.NamespaceName);
			Assert.Equal("Success", Command(reply));
		}

		[Fact]
		public void SetContentBlob_loads_the_item_unmodified_and_GetContentBlob_gives_it_back_as_UTF16()
		{
			Load("multiplechoice.xml");
			// A freshly loaded item reports no changes.
			Assert.Equal("ReturnedBoolean name=IsModified false", Command(Send("HostRequests", "<GetBoolean name=\"IsModified\" />")));
			TestQuestion item = new TestQuestion();
			// Decoding the blob as UTF-16 must give an item that parses and still holds its
			// Choices component as a multiple-choice component.
			Assert.True(item.LoadItem(Encoding.Unicode.GetString(mModule.GetContentBlob("item"))));
			Assert.IsType<MultipleChoiceComponent>(item.GetControlByDisplayName("Choices"));
		}

		[Fact]
		public void A_load_asks_for_each_content_in_turn_and_a_create_with_none_succeeds()
		{
			// Lists the item content and an audio reference R1 that holds one content, R1.1.
			string load = "<Load><Contents><Content tag=\"item\" type=\"text/xml\" /><Reference family=\"audio\" tag=\"R1\"><Content tag=\"R1.1\" type=\"audio/wav\" /></Reference></Contents></Load>";
			Assert.Equal("GetContent tag=item type=text/xml", Command(Send("HostRequests", load)));
			// Once the item arrives, the module asks for the reference by the reference's tag, R1,
			// rather than by its content's tag.
			Assert.Equal("GetFile tag=R1", Command(mModule.SetContentBlob("item", Encoding.Unicode.GetBytes(File.ReadAllText(Path.Combine(Data, "audioplayback.xml"))))));
			// A Create with an empty contents list needs nothing from the host.
			Assert.Equal("Success", Command(Send("HostRequests", "<Create><Contents /></Create>")));
		}

		[Fact]
		public void GetBoolean_answers_IsModified_only_and_SetBoolean_IsEditable_answers_Success()
		{
			Load("audioplayback.xml");
			// IsEditable is accepted; the GetString request below for Title is answered with an
			// Error named Title.
			Assert.Equal("Success", Command(Send("HostRequests", "<SetBoolean name=\"IsEditable\">false</SetBoolean>")));
			Assert.Equal("ReturnedBoolean name=IsModified false", Command(Send("HostRequests", "<GetBoolean name=\"IsModified\" />")));
			Assert.StartsWith("Error name=Title", Command(Send("HostRequests", "<GetString name=\"Title\" />")));
		}

		[Fact]
		public void Save_asks_for_a_tag_then_says_the_item_is_saved_under_it_for_GetContentBlob()
		{
			Load("multiplechoice.xml");
			// Save first asks the host for a tag to store the item under.
			Assert.Equal("GetTag type=text/xml", Command(Send("HostRequests", "<Save />")));
			XElement saved = (XElement)XElement.Parse(Send("HostResponses", "<Tags><Tag tag=\"T9\" /></Tags>")).FirstNode;
			Assert.Equal("SaveData", saved.Name.LocalName);
			// Elements().Elements() goes from SaveData through Contents to its single Content,
			// which carries the tag T9 the host gave.
			Assert.Equal(new[] { "Content tag=T9 type=text/xml" }, saved.Elements().Elements().Select(Describe));
		}

		private static object Field(object owner, string name)
		{
			// Reads a private instance field by name to reach module internals that the interface
			// does not expose.
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		[Fact]
		public void A_save_leaves_the_item_unmodified_until_the_next_change()
		{
			Load("multiplechoice.xml");
			// Walks from the proxy's editor module to its item editor.
			Evsanor.IIEditor.ItemEditor editor = (Evsanor.IIEditor.ItemEditor)Field(Field(mModule, "IIEEditorModule"), "m_itemEditor");
			((IDesignerHost)Field(editor, "mHost")).CreateComponent(typeof(FormattedTextComponent));
			// Adding a component through the designer host marks the item modified.
			Assert.Equal("ReturnedBoolean name=IsModified true", Command(Send("HostRequests", "<GetBoolean name=\"IsModified\" />")));
			// the host saves: Save, the item's tag, then the item that SaveData names
			Send("HostRequests", "<Save />");
			Send("HostResponses", "<Tags><Tag tag=\"item\" /></Tags>");
			// Fetching the blob that SaveData named completes the save, after which the item
			// reports unmodified.
			mModule.GetContentBlob("item");
			Assert.Equal("ReturnedBoolean name=IsModified false", Command(Send("HostRequests", "<GetBoolean name=\"IsModified\" />")));
			ComponentBase choices = ((TestQuestion)Field(editor, "mItem")).GetControlByDisplayName("Choices");
			// A property change made through TypeDescriptor, as a property grid makes it, marks
			// the item modified again.
			TypeDescriptor.GetProperties(choices)["MaximumResponses"].SetValue(choices, 1);
			Assert.Equal("ReturnedBoolean name=IsModified true", Command(Send("HostRequests", "<GetBoolean name=\"IsModified\" />")));
		}

		[Fact]
		public void CreatePIEWindow_gives_the_window_whose_insert_audio_asks_the_host_and_SetContentFile_takes_the_file()
		{
			string tone = Path.Combine(Data, "tone.wav");
			using (Host host = new Host("audioplayback.xml", tone))
			{
				// Sends window message 1026 to the module's window in the host process, then
				// follows the host's printed lines.
				TestQuestion.SendMessage(host.ModuleWindow, 1026, IntPtr.Zero, 0);
				// Expected order: the module asks the host to select an audio reference, then
				// requests its file R1.1 as audio/wav, the host answers with the --media file
				// through SetContentFile, and the module replies Success.
				Assert.Contains("<SelectReference usage=\"a1\" family=\"audio\" />", host.WaitFor("callback"));
				Assert.Contains("<GetFile tag=\"R1.1\" type=\"audio/wav\" />", host.WaitFor("module -> host"));
				host.WaitFor("SetContentFile(R1.1, " + tone + ")");
				Assert.Contains("<Success />", host.WaitFor("module -> host"));
			}
		}

		[Fact]
		public void A_graphic_reference_takes_an_image_variant()
		{
			// An 8×8 PNG written to the temporary folder serves as the host's --media file.
			string picture = Path.Combine(Path.GetTempPath(), "module-test.png");
			using (Bitmap bitmap = new Bitmap(8, 8))
				bitmap.Save(picture, ImageFormat.Png);
			using (Host host = new Host("graphic.xml", picture))
			{
				TestQuestion.SendMessage(host.ModuleWindow, 1025, IntPtr.Zero, 0);
				Assert.Contains("<SelectReference usage=\"g1\" family=\"graphic\" />", host.WaitFor("callback"));
				// The file request asks for image/png, matching the picture.
				Assert.Contains("<GetFile tag=\"R1.1\" type=\"image/png\" />", host.WaitFor("module -> host"));
				host.WaitFor("SetContentFile(R1.1, " + picture + ")");
				Assert.Contains("<Success />", host.WaitFor("module -> host"));
			}
			// Removes the temporary picture.
			File.Delete(picture);
		}

		[Fact]
		public void The_generator_reads_the_hosts_generator_messages()
		{
			// Generator messages use the V1 namespaces and go to the generator module, which keeps
			// each parsed message in a field.
			object generator = Field(mModule, "IIEGenerateModule");
			mModule.ProcessHostMessage("<HostRequests xmlns=\"" + Schemas + "HostGenRequestsV1\" />");
			mModule.ProcessHostMessage("<HostResponses xmlns=\"" + Schemas + "HostGenResponsesV1\" />");
			Assert.NotNull(Field(generator, "m_hostRequest"));
			Assert.NotNull(Field(generator, "m_hostResponse"));
		}

		/// <summary>
		/// Each row pairs a message class with a sample document covering its elements and
		/// attributes; host and editor messages use the V2 namespaces and generator messages the V1
		/// namespaces.
		/// </summary>
		public static readonly object[][] Messages =
		{
			new object[] { typeof(IIENetModule.PIEHostRequests.HostRequests), "<HostRequests xmlns=\"" + Schemas + "HostRequestsV2\"><AddReference usage=\"a1\"><References><Reference family=\"audio\" tag=\"R1\"><Content tag=\"R1.1\" type=\"audio/wav\" /></Reference></References></AddReference><Load><Contents><Content tag=\"item\" type=\"text/xml\" /><Reference family=\"video\" tag=\"R2\" /></Contents></Load><SetNumber name=\"N\">2.5</SetNumber><SetString name=\"S\">s</SetString><SetBoolean name=\"IsEditable\">true</SetBoolean><GetNumber name=\"N\" /><Save /></HostRequests>" },
			new object[] { typeof(IIENetModule.PIEHostResponses.HostResponses), "<HostResponses xmlns=\"" + Schemas + "HostResponsesV2\"><Tags><Tag tag=\"T1\" /><Tag tag=\"T2\" /></Tags></HostResponses>" },
			new object[] { typeof(IIENetModule.PIEEditorResponses.EditorResponses), "<EditorResponses xmlns=\"" + Schemas + "EditorResponsesV2\"><SaveData><Contents><RetainedContent tag=\"T0\" /><Content tag=\"T1\" type=\"text/xml\" filepath=\"/f\" /><Reference tag=\"R1\" /></Contents></SaveData><ReturnedString name=\"S\">s</ReturnedString><ReturnedBoolean name=\"B\">true</ReturnedBoolean><ReturnedNumber name=\"N\">3</ReturnedNumber><Error name=\"E\" usermessage=\"u\" severity=\"warning\">e</Error><Success /></EditorResponses>" },
			new object[] { typeof(IIENetModule.PIEEditorRequests.EditorRequests), "<EditorRequests xmlns=\"" + Schemas + "EditorRequestsV2\"><GetContent tag=\"item\" type=\"text/xml\" /><GetFile tag=\"R1.1\" /><GetTag type=\"text/xml\" /><SelectReference usage=\"v1\" family=\"video\" /></EditorRequests>" },
			new object[] { typeof(IIENetModule.PIEGeneratorResponses.GeneratorResponses), "<GeneratorResponses xmlns=\"" + Schemas + "GeneratorResponsesV1\"><Generated><Fileref tag=\"T1\" fileref=\"/f\" /></Generated></GeneratorResponses>" },
			new object[] { typeof(IIENetModule.PIEGeneratorResponses.GeneratorResponses), "<GeneratorResponses xmlns=\"" + Schemas + "GeneratorResponsesV1\"><Error name=\"E\" severity=\"error\">e</Error></GeneratorResponses>" },
			new object[] { typeof(IIENetModule.PIEHostGenRequests.HostRequests), "<HostRequests xmlns=\"" + Schemas + "HostGenRequestsV1\" />" },
			new object[] { typeof(IIENetModule.PIEHostGenResponses.HostResponses), "<HostResponses xmlns=\"" + Schemas + "HostGenResponsesV1\" />" },
		};

		[Theory]
		[MemberData(nameof(Messages))]
		public void Each_message_reads_and_writes_the_same_XML(Type message, string xml)
		{
			XmlSerializer serializer = new XmlSerializer(message);
			object read = serializer.Deserialize(new StringReader(xml));
			StringWriter written = new StringWriter();
			XmlSerializerNamespaces none = new XmlSerializerNamespaces();
			// Maps the empty prefix to the sample's namespace so the output uses a default
			// namespace, as the samples do.
			none.Add("", XElement.Parse(xml).Name.NamespaceName);
			serializer.Serialize(written, read, none);
			// Both sides are reparsed and printed with XElement, so formatting and the XML
			// declaration do not affect the comparison.
			Assert.Equal(XElement.Parse(xml).ToString(), XElement.Parse(written.ToString()).ToString());
		}
	}
}
