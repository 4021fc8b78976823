using System.Drawing;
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
			string saved = item.GetItemData("");

			TestQuestion loaded = new TestQuestion();
			Assert.True(loaded.LoadItem(saved));
			ReflectingComponent copy = (ReflectingComponent)loaded.GetControlByDisplayName("Reflecting");
			Assert.Equal(new Point(40, 50), copy.Location);
			Assert.Equal(Color.LightBlue, copy.BackColor);
			Assert.Equal(SCORINGMODEL_TYPE.WordListMatching, loaded.ScoringModelType);
			Assert.Equal(saved, loaded.GetItemData(""));
		}
	}
}
