/*
 * Checks every listed item file in two ways. Loading it into a TestQuestion and saving it again
 * must keep each component's properties, and opening it in the driver with the shared settings
 * file must log no error. Components and Value turn saved XML into comparable text, keyed by each
 * component's display name. Two further tests check a table's row layout and the conversion of a
 * version 1 item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using TestDriver;
using Xunit;

namespace IIEditor.Tests
{
	/// <summary>
	/// The components in items: saved and loaded by the serializer, and shown by the driver.
	/// </summary>
	public class ComponentTests
	{
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

		/// <summary>
		/// One row per item file, fed to both theories through MemberData.
		/// </summary>
		public static readonly object[][] Items =
		{
			new object[] { "multiplechoice.xml" }, new object[] { "singleresponse.xml" }, new object[] { "fillinblank.xml" },
			new object[] { "dropdowntext.xml" }, new object[] { "selectabletext.xml" }, new object[] { "dragtokentext.xml" },
			new object[] { "dragdroplist.xml" }, new object[] { "formattedtext.xml" }, new object[] { "graphic.xml" },
			new object[] { "audioplayback.xml" }, new object[] { "audiorecording.xml" }, new object[] { "video.xml" },
			new object[] { "testvideo.xml" }, new object[] { "authoringcomment.xml" },
		};

		/// <summary>The saved components of an item by display name.</summary>
		private static Dictionary<string, XmlElement> Components(string itemXml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(itemXml);
			Dictionary<string, XmlElement> components = new Dictionary<string, XmlElement>();
			// Keyed by DisplayName; Dictionary.Add throws on a repeated name, so two components
			// sharing one fail the test.
			foreach (XmlElement component in doc.SelectNodes("/*/Controls/*"))
				components.Add(component["DisplayName"].InnerText, component);
			return components;
		}

		/// <summary>What a saved property holds: a picture's size, a rich text's text, else the XML.</summary>
		private static string Value(XmlElement property)
		{
			// Pictures are compared by their decoded size, not by their Base64 text.
			if (property.Name == "Image")
				using (Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String(property.InnerText))))
					return image.Size.ToString();
			if (property.Name == "Rtf")
				using (RichTextBox text = new RichTextBox())
				{
					// The RTF is parsed and compared as plain text with trailing whitespace
					// trimmed, so its formatting codes may differ.
					text.Rtf = property.InnerText;
					return text.Text.TrimEnd();
				}
			return property.InnerXml;
		}

		[Theory]
		[MemberData(nameof(Items))]
		public void Each_component_survives_a_save_and_load(string file)
		{
			string saved = File.ReadAllText(Path.Combine(Data, file));
			TestQuestion item = new TestQuestion();
			Assert.True(item.LoadItem(saved));
			// GetItemData serializes the loaded item back to XML for the comparison.
			Dictionary<string, XmlElement> before = Components(saved), after = Components(item.GetItemData(""));
			Assert.Equal(before.Count, after.Count);
			foreach (KeyValuePair<string, XmlElement> component in before)
				foreach (XmlElement property in component.Value.ChildNodes)
					Assert.Equal(component.Key + "." + property.Name + "=" + Value(property),
						component.Key + "." + property.Name + "=" + Value(after[component.Key][property.Name]));
		}

		[Theory]
		[MemberData(nameof(Items))]
		public void Each_component_shows_in_the_driver_without_an_error(string file)
		{
			StringWriter log = new StringWriter();
			using (Driver driver = new Driver(Path.Combine(Data, file), 0, null, Path.Combine(Data, "settings.xml"), log))
			{
				driver.Show();
				Application.DoEvents();
				Assert.DoesNotContain("LogError", log.ToString());
				Assert.True(((TestQuestion)driver.Item).Controls.Count > 4);
			}
		}

		[Fact]
		public void A_table_leaves_its_space_between_each_row()
		{
			using (LayoutControl.Controls.TableControl table = new LayoutControl.Controls.TableControl())
			{
				table.Size = new Size(100, 300);
				for (int i = 0; i < 3; i++)
					table.Rows.Add(new LayoutControl.Controls.RowControl());
				// Space follows every row, the last included: 300 less 3 × 10 leaves 270, so each
				// row is 90 high, giving 0–90, 100–190 and 200–290.
				table.Space = 10;
				table.PerformLayout();
				Assert.Equal(new[] { 0, 90, 100, 190, 200, 290 }, new[] { table.Rows[0].Top, table.Rows[0].Bottom, table.Rows[1].Top, table.Rows[1].Bottom, table.Rows[2].Top, table.Rows[2].Bottom });
			}
		}

		[Fact]
		public void A_version_1_item_converts_to_the_current_components()
		{
			TestQuestion item = new TestQuestion();
			Assert.True(item.LoadItem(File.ReadAllText(Path.Combine(Data, "version1.xml"))));
			DragDropListComponent list = (DragDropListComponent)item.GetControlByDisplayName("Order");
			// The converted list keeps its items in order with IDs 01 to 03.
			Assert.Equal(new[] { "01", "02", "03" }, new[] { list.ListItems[0].ID, list.ListItems[1].ID, list.ListItems[2].ID });
			Assert.Equal("Source", list.LabelSource.Text);
			Assert.IsType<FormattedTextComponent>(item.GetControlByDisplayName("Stem"));
			Assert.NotNull(((GraphicComponent)item.GetControlByDisplayName("Picture")).Image);
		}
	}
}
