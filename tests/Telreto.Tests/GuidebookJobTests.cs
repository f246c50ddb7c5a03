/*
 * Opens the guidebook from the others menu and checks its per-tab owned counts, owned and
 * not-owned thumbnails and the info popup. The characters tab is read as the text from the first
 * guidebook panel up to the last screen, and the weapons tab as the last screen.
 */
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The guidebook as a user opens it from the others menu: item_book's characters and weapons, owned entries
	/// told apart from those not yet owned.
	/// </summary>
	public class GuidebookJobTests
	{
		[Fact]
		public void Guidebook_ListsOwnedAndNotYetOwned_PerTab()
		{
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click GuidebookButton", "click GuidebookItem(Clone)/P0", "show", "click OkButton", "click WeaponTab", "show");

			Assert.Contains("api/item_book", output);
			// Substring takes a length, so the end index minus the start gives the span between
			// the first GuidebookPopupPanel and the final screen marker.
			string characters = output.Substring(output.IndexOf("GuidebookPopupPanel"), output.LastIndexOf("scene OutGame\n") - output.IndexOf("GuidebookPopupPanel"));
			string weapons = output.Substring(output.LastIndexOf("scene OutGame\n"));
			// The count reads owned over total, two of three characters here.
			Assert.Contains("Count \"2/3\"", characters);
			Assert.Contains("P2\n                    Bg [Guide_BG_Thumb_Off]", characters);
			// The item info popup opened from P0 comes after the list, so the search starts at
			// InfoPopupPanel.
			Assert.Contains("itemName \"剣士\"", characters.Substring(characters.IndexOf("InfoPopupPanel")));
			Assert.Contains("Count \"1/2\"", weapons);
			Assert.Contains("P0\n                    Bg [Guide_BG_Thumb_On]", weapons);
			Assert.Contains("P1\n                    Bg [Guide_BG_Thumb_Off]", weapons);
		}

		[Fact]
		public void PartyTab_ShowsEachPartysBonus_AndEquipsAPartyTheSlotsDoNotHold()
		{
			// A character is equipped from slot 1 first, so the chosen party differs from what the
			// slots hold and the equip calls that follow must change the slots.
			string output = new PlayerRun().PlayFromMainPage("click Slot1/CharacterButton", "click InventoryItem(Clone)", "click EquipButton",
				"click OthersButton", "click GuidebookButton", "click PartyTab", "show", "click SelectButton", "click OkButton");

			Assert.Contains("PartyName \"はじまりの三人\"\n                  PartyEffect \"撃破スコア 小\"", output);
			Assert.Contains("PartyName \"剣と弓\"\n                  PartyEffect \"攻撃力 中\"", output);
			// Everything after the last party bonus holds the equip requests made by SelectButton
			// and OkButton; the first must name inventory key 4 and the last key 3.
			string equips = output.Substring(output.LastIndexOf("PartyEffect"));
			Assert.Contains("\"inven_key\":\"4\"", equips.Substring(equips.IndexOf("api/equip")));
			Assert.Contains("\"inven_key\":\"3\"", equips.Substring(equips.LastIndexOf("api/equip")));
		}
	}
}
