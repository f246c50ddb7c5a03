using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The forge as a user runs it from the bottom bar: level up (target, ingredients, training/levelup) and
	/// rank up (target, the recipe's ingredients, training/rankup).
	/// </summary>
	public class ForgeJobTests
	{
		static string LastScreen(string output)
		{
			return output.Substring(output.LastIndexOf("scene OutGame\n"));
		}

		[Fact]
		public void LevelUp_RaisesTheTargetsLevel_AndUsesUpTheIngredient()
		{
			string output = new PlayerRun().PlayFromMainPage("click ForgeButton", "click LevelUp/TargetButton", "click ForgeListItem(Clone)", "click ConfirmButton",
				"click SourceButton", "click ForgeSourceListItem(Clone)", "click ConfirmButton", "click LevelUpButton", "show");

			string call = output.Substring(output.IndexOf("api/training/levelup/character"));
			Assert.Contains("\"ingredients\":[{", call);
			Assert.Contains("\"inven_key\":1", call);
			Assert.Contains("TargetLevel \"2\"", LastScreen(output));
			Assert.Contains("itemName \"Lv.2 剣士\"", LastScreen(output));
			Assert.Contains("actorCountLabel \"3/50\"", LastScreen(output));
		}
	}
}
