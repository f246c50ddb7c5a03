/*
 * Runs the inventory popup from a main-page slot button through PlayerRun and checks equip, sort,
 * sell and lock, both in the API requests logged and in the screens shown. Some tests change the
 * login or load_user_data answer before the run to set up ranks or a lock.
 */
using System.IO;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The inventory job as a user runs it: from a main-page slot's button, the inventory popup's list of
	/// owned characters and weapons (newest first), equip, sell and lock.
	/// </summary>
	public class InventoryJobTests
	{
		[Fact]
		public void Equip_PutsTheChosenCharacterInTheSlot()
		{
			string output = new PlayerRun().PlayFromMainPage("click Slot1/CharacterButton", "click InventoryItem(Clone)", "click EquipButton", "show", "click Slot1/CharacterButton", "show");

			Assert.Contains("\"item_type\":\"character\"", output.Substring(output.IndexOf("api/equip")));
			string[] shown = output.Split("scene OutGame\n");
			// The screen just after the equip: the slot shows the chosen character and the popup
			// has closed.
			Assert.Contains("Slot1\n            Name \"剣士\"", shown[shown.Length - 2]);
			Assert.DoesNotContain("InventoryPopupPanel", shown[shown.Length - 2]);
			// The slot numbers follow the equip: the chosen one in slot 2, the one it replaced in none.
			Assert.Matches("\"Lv.5 剣士\"\n *type \"\"\n *slot\n *slotNumber \"2\"(.|\n)*\"Lv.1 弓使い\"\n *type \"\"\n *background", shown[shown.Length - 1]);
		}

		[Fact]
		public void SortedByRank_TheRowsFollowTheRanks_AndTheChoiceIsKeptOnReopening()
		{
			PlayerRun run = new PlayerRun();
			// The shipped login answer is edited so one character becomes rank B and another rank
			// A, which makes rank order differ from the default newest-first order.
			run.Answers["login"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "login.json"))
				.Replace("\"Hero_002\", \"lv\": 1, \"rank\": \"C\"", "\"Hero_002\", \"lv\": 1, \"rank\": \"B\"").Replace("\"Hero_003\", \"lv\": 1, \"rank\": \"C\"", "\"Hero_003\", \"lv\": 1, \"rank\": \"A\"");
			// Entry4 of the sort popup is the rank order choice, whose label the regex expects.
			string output = run.PlayFromMainPage("click Slot0/CharacterButton", "click SortPopup", "click Entry4", "show", "click CloseButton", "click Slot0/CharacterButton", "show");

			// Rank A, B, then the Cs by id and level (before the pick the newest came first).
			string ranked = "(?s)\"Lv.1 魔法使い\".*\"Lv.1 弓使い\".*\"Lv.2 弓使い\".*\"Lv.5 剣士\".*\"Lv.1 剣士\".*SortPopup\n *Label \"ランク順\"";
			string[] shown = output.Split("scene OutGame\n");
			// Both screens must match, the one just after the pick and the one after closing and
			// reopening, which proves the choice is kept.
			Assert.Matches(ranked, shown[shown.Length - 2]);
			Assert.Matches(ranked, shown[shown.Length - 1]);
		}

		[Fact]
		public void Sell_RemovesTheWeaponAndRaisesTheRubies()
		{
			string output = new PlayerRun().PlayFromMainPage("click Slot0/WeaponButton", "click InventoryItem(Clone)", "click SellButton", "click OkButton", "show");

			// The sell request must name the weapon picked from the list, inventory key 5.
			Assert.Contains("\"inven_key\":\"5\"", output.Substring(output.IndexOf("api/inventory_sell")));
			Assert.Contains("rubyLabel \"1400\"", PlayerRun.LastScreen(output));
			Assert.Contains("weaponCountLabel \"4/50\"", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void Lock_IsStoredWithStoreUserData_AndShownInTheList()
		{
			string output = new PlayerRun().PlayFromMainPage("click Slot2/CharacterButton", "click LockButton", "click ForgeListItem(Clone)", "click ConfirmButton", "show");

			Assert.Contains("\"key\":\"INVENTORY_LOCK_LIST\"", output.Substring(output.IndexOf("api/store_user_data")));
			// The lock list travels as a JSON string inside the request, hence the escaped quotes
			// around the list and key "3".
			Assert.Contains("actor_locked_list\\\":[\\\"3\\\"]", output.Substring(output.IndexOf("api/store_user_data")));
			Assert.Contains("lockIcon []", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void ALockAnsweredAtLogin_IsShown_AndTheItemCannotBeSold()
		{
			PlayerRun run = new PlayerRun();
			// The lock arrives inside user_misc_data, which is itself a JSON string, so its quotes
			// are escaped twice.
			run.Answers["load_user_data"] = "{\"common\":{\"status\":0},\"data\":{\"user_misc_data\":\"{\\\"actor_locked_list\\\":[\\\"3\\\"]}\"}}";
			string output = run.PlayFromMainPage("click Slot2/CharacterButton", "show", "click SellButton");

			Assert.Contains("lockIcon []", PlayerRun.LastScreen(output));
			// The click is refused by the driver because the button is disabled, and no sell
			// request follows.
			Assert.Contains("'SellButton' is disabled", output);
			Assert.DoesNotContain("api/inventory_sell", output);
		}

		[Fact]
		public void TheSlotsCharacter_ShowsItsSkillInfo_AndCannotBeSoldWhileEquipped()
		{
			string output = new PlayerRun().PlayFromMainPage("click Slot0/CharacterButton", "click SkillButton", "show", "click PreviewButton", "click ActorPanel(Clone)/SkillButton", "show",
				"click SellButton", "show");

			Assert.Contains("mainTitle \"クリティカル Lv1\"", output);
			string[] shown = output.Split("scene OutGame\n");
			// Piece 2 is the second shown screen, taken after the preview's skill button; piece 0
			// is the text before the first screen.
			string info = shown[2].Substring(shown[2].IndexOf("InfoPopupPanel"));
			Assert.Contains("itemName \"Lv.1 剣士\"", info);
			Assert.Contains("SummaryPopup", info.Substring(info.IndexOf("itemName")));
			// The character sits in a slot, so the sell attempt ends in a message and no request.
			Assert.Contains("装備中のため売却できません。", PlayerRun.LastScreen(output));
			Assert.DoesNotContain("api/inventory_sell", output);
		}
	}
}
