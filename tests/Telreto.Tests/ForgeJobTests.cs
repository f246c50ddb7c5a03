/*
 * Drives the forge through PlayerRun the way a user would, then checks the printed screens and the
 * request bodies logged in the output. Level-up cases pick a target and ingredients, and may lock
 * an item or pick a trophy count, before calling training/levelup. Rank-up cases use the recipe's
 * ingredients, or are refused client-side when they are missing.
 */
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The forge as a user runs it from the bottom bar: level up (target, ingredients, training/levelup) and
	/// rank up (target, the recipe's ingredients, training/rankup).
	/// </summary>
	public class ForgeJobTests
	{
		[Fact]
		public void LevelUp_RaisesTheTargetsLevel_AndUsesUpTheIngredient()
		{
			string output = new PlayerRun().PlayFromMainPage("click ForgeButton", "click LevelUp/TargetButton", "click ForgeListItem(Clone)", "click ConfirmButton",
				"click SourceButton", "click LockButton", "show", "click CloseButton", "click SourceButton", "click ForgeSourceListItem(Clone)", "click ConfirmButton", "click LevelUpButton", "show");

			// Only the text from the level-up call onward is searched, so the ingredient checks
			// apply to that request.
			string call = output.Substring(output.IndexOf("api/training/levelup/character"));
			Assert.Contains("\"ingredients\":[{", call);
			Assert.Contains("\"inven_key\":1", call);
			// LastScreen is the screen printed by the final "show", after levelling up.
			Assert.Contains("TargetLevel \"2\"", PlayerRun.LastScreen(output));
			Assert.Contains("itemName \"Lv.2 剣士\"", PlayerRun.LastScreen(output));
			Assert.Contains("actorCountLabel \"3/50\"", PlayerRun.LastScreen(output));
			Assert.DoesNotContain("Quote", PlayerRun.LastScreen(output));
			// shown[1] is the screen printed while the lock list popup is still open.
			Assert.Contains("ForgeLockListPopupPanel", output.Split("scene OutGame\n")[1]);
		}

		[Fact]
		public void LevelUp_ANewTargetAfterTheIngredients_KeepsTheIngredients()
		{
			// "#4" picks the fourth list item as the new target after the ingredient was already
			// chosen.
			string output = new PlayerRun().PlayFromMainPage("click ForgeButton", "click LevelUp/TargetButton", "click ForgeListItem(Clone)", "click ConfirmButton",
				"click SourceButton", "click ForgeSourceListItem(Clone)", "click ConfirmButton", "click LevelUp/TargetButton", "click ForgeListItem(Clone)#4", "click ConfirmButton", "click LevelUpButton");

			Assert.Contains("api/training/levelup/character", output);
			// The ingredients array must hold exactly one object, and that object must carry
			// inven_key 4.
			Assert.Matches("\"ingredients\":\\[\\{[^}]*\"inven_key\":4[^}]*\\}\\]", output.Substring(output.IndexOf("api/training/levelup/character")));
		}

		[Fact]
		public void LevelUp_WithAStackOfTrophies_UsesTheCountChosen()
		{
			// The "show" comes after three plus clicks and one minus click; the later input of 9
			// must not change the amount that is sent.
			string output = new PlayerRun().PlayFromMainPage("click ForgeButton", "click LevelUp/TargetButton", "click ForgeListItem(Clone)", "click ConfirmButton",
				"click SourceButton", "click TrophyTab", "click ForgeSourceListItem(Clone)", "click PlusButton", "click PlusButton", "click PlusButton", "click MinusButton", "show",
				"input UseCount/Value 9", "click LevelUpSourceDivPopupPanel/ConfirmButton", "click ConfirmButton", "click LevelUpButton");

			string chosen = output.Substring(output.IndexOf("LevelUpSourceDivPopupPanel"));
			Assert.Contains("Name \"経験の結晶\"", chosen);
			// (.|\n)* lets the match run across the lines printed between the two values.
			Assert.Matches("Value \"3\"(.|\n)*Value input \"2\"", chosen);
			// The single ingredient object sent must carry an amount of 3.
			Assert.Matches("\"ingredients\":\\[\\{[^}]*\"amount\":3[^}]*\\}\\]", output.Substring(output.IndexOf("api/training/levelup/character")));
		}

		[Fact]
		public void RankUp_WithTheRecipesIngredients_GivesTheHigherRank()
		{
			string output = new PlayerRun().PlayFromMainPage("click ForgeButton", "click RankUpTab", "click RankUp/TargetButton", "click ForgeListItem(Clone)", "click ConfirmButton",
				"show", "click RankUpButton", "show");

			// The recipe's ingredient name only has to appear somewhere in the output, on any
			// screen.
			Assert.Contains("name \"ランクアップの証\"", output);
			Assert.Contains("\"inven_key\":5", output.Substring(output.IndexOf("api/training/rankup/character")));
			Assert.Contains("rankName \"B\"", PlayerRun.LastScreen(output));
			Assert.DoesNotContain("Quote", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void RankUp_WithoutTheIngredients_IsRefusedBeforeTheServerIsAsked()
		{
			// The target comes from the weapon tab, and OkButton dismisses the message shown
			// before the rank-up click.
			string output = new PlayerRun().PlayFromMainPage("click ForgeButton", "click RankUpTab", "click RankUp/TargetButton", "click WeaponTab", "click ForgeListItem(Clone)",
				"click ConfirmButton", "show", "click OkButton", "click RankUpButton");

			Assert.Contains("素材が足りません。", output);
			Assert.Contains("'RankUpButton' is disabled", output);
			// The absence of the request path in the output shows that the server was never asked.
			Assert.DoesNotContain("api/training/rankup", output);
		}
	}
}
