/*
 * Round-trips items through their saved text: one item built in code is saved with GetItemData and
 * loaded again, and one file item has a binary-serialized property whose stream holds a type the
 * item does not use.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using Xunit;

namespace IIEditor.Tests
{
	public class SerializerTests
	{
		[Fact]
		public void An_item_saved_and_loaded_again_keeps_its_components_and_properties()
		{
			TestQuestion item = new TestQuestion();
			item.ScoringModelType = SCORINGMODEL_TYPE.WordListMatching;
			ReflectingComponent reflecting = new ReflectingComponent();
			reflecting.DisplayName = "Reflecting";
			reflecting.Location = new Point(40, 50);
			reflecting.BackColor = Color.LightBlue;
			item.AddComponent(reflecting);
			// The saved text must reload with the component's location, colour and scoring model,
			// and must save again to the same string.
			string saved = item.GetItemData("");

			TestQuestion loaded = new TestQuestion();
			Assert.True(loaded.LoadItem(saved));
			ReflectingComponent copy = (ReflectingComponent)loaded.GetControlByDisplayName("Reflecting");
			Assert.Equal(new Point(40, 50), copy.Location);
			Assert.Equal(Color.LightBlue, copy.BackColor);
			Assert.Equal(SCORINGMODEL_TYPE.WordListMatching, loaded.ScoringModelType);
			Assert.Equal(saved, loaded.GetItemData(""));
		}

		[Fact]
		public void A_binary_property_builds_only_the_types_that_an_item_holds()
		{
			TextSourceResponse source = new TextSourceResponse();
			source.SourceText = "The {sky} .";
			((IList)source.ResponseItems).Add(new Version(1, 0));
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, source);
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "fillinblank.xml"));
			// Replaces the Source element's text with the base64 of that stream.
			doc.SelectSingleNode("//Source").InnerText = Convert.ToBase64String(stream.ToArray());

			TestQuestion loaded = new TestQuestion();
			Assert.True(loaded.LoadItem(doc.OuterXml));
			// The load succeeds, but the Blanks source text comes back empty rather than "The
			// {sky} .".
			Assert.Equal("", ((FillInBlankComponent)loaded.GetControlByDisplayName("Blanks")).Source.SourceText);
		}
	}
}
