/*
 * Plays scripted clicks from the main page through a PlayerRun, then checks the printed screens
 * and requests for the shop, hot deals, gacha draws and mileage. Each test starts a fresh
 * PlayerRun. Where a test needs a refusal, it overrides that endpoint's answer in Answers. The
 * checks read the whole output, a slice that starts at a given request, or the last screen from
 * PlayerRun.LastScreen. A run played twice keeps its state, and the hot deal test uses this to
 * check what survives a restart.
 */
using System.IO;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The shop, hot deals, purchases, gacha and mileage as a user runs them: the Player from the main page
	/// against the server stand-in.
	/// </summary>
	public class ShopJobTests
	{
		[Fact]
		public void RubyPurchase_ShowsTheBalancesTheServerAnswered()
		{
			string output = new PlayerRun().PlayFromMainPage("click RubyButton", "show", "click ShopSlot0", "click OkButton", "show");

			// Before buying, the slot shows its price as 1000, and the purchase request made after
			// clicking ShopSlot0 carries product_id money_1.
			Assert.Contains("sellitemLabel \"1000\"", output);
			Assert.Contains("\"product_id\":\"money_1\"", output);
			string shown = PlayerRun.LastScreen(output);
			Assert.Contains("ルビーを購入しました。", shown);
			Assert.Contains("rubyLabel \"2200\"", shown);
			Assert.Contains("crystalLabel \"20\"", shown);
		}

		[Fact]
		public void PurchaseWithTooLittleMoney_ShowsTheNotEnoughPopupAndCreditsNothing()
		{
			PlayerRun run = new PlayerRun();
			// The server refuses with status -8 and params need 45, has 30, type cash, so the
			// popup shows the shortfall: 45 - 30 = 15 crystals.
			run.Answers["shop_purchase"] = "{\"common\":{\"status\":-8,\"msg\":\"Not enough cash\"},\"params\":{\"need\":45,\"has\":30,\"type\":\"cash\"}}";
			string output = run.PlayFromMainPage("click RubyButton", "click ShopSlot1", "click OkButton", "show");

			string shown = PlayerRun.LastScreen(output);
			Assert.Contains("クリスタルが15足りません。", shown);
			// Ruby 1200 and crystal 30 are the balances from before the click, so the refusal
			// credited nothing.
			Assert.Contains("rubyLabel \"1200\"", shown);
			Assert.Contains("crystalLabel \"30\"", shown);
		}
	

		[Fact]
		public void CashPurchase_AsksTheAgeFirstThenFailsUnpaidAndCreditsNothing()
		{
			// TradeLawButton is clicked after the final show, so its OpenURL line is looked for in
			// the whole output and not in the last screen.
			string output = new PlayerRun().PlayFromMainPage("click CrystalButton", "click ShopSlot0", "show", "click OkButton", "click OkButton", "show", "click TradeLawButton");

			// The age question is searched only after the first OutGame scene line, so text
			// printed before the menus load cannot satisfy it.
			Assert.Contains("20歳以上ですか?", output.Substring(output.IndexOf("scene OutGame\n")));
			string shown = PlayerRun.LastScreen(output);
			Assert.Contains("購入できませんでした。", shown);
			Assert.Contains("crystalLabel \"30\"", shown);
			Assert.Contains("OpenURL: http://policy.example/telreto/tradelaw", output);
		}

		[Fact]
		public void HotDeals_AreAllListedWithTheExpiredOneMarked_ABonusOpensItsInfo_AndStayHiddenAfterARestart()
		{
			PlayerRun run = new PlayerRun();
			// The template holds JSON braces, so {0} is filled with string.Replace rather than
			// string.Format, which would take the other braces as format items. "3" gives
			// package_3 with amount 300 and order 3, and "4" gives package_4 with amount 400. Its
			// end_date is the value the rule tests treat as not expired.
			string package = "{ \"product_id\": \"package_{0}\", \"market_id\": \"telreto.package_{0}\", \"award_type\": \"cash\", \"amount\": {0}00, \"bonus_amount\": 0, \"order\": {0}, "
				+ "\"purchased_count\": 0, \"purchasable_count\": 1, \"mod_date\": 1, \"end_date\": 4102444800, \"bonus_items\": [] }, ";
			// Both packages are spliced in at the head of the shop_hotdeal array, so the file's
			// own deals stay listed; the 50 amount and the ended label come from those.
			run.Answers["shop_info"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "shop_info.json"))
				.Replace("\"shop_hotdeal\": [", "\"shop_hotdeal\": [" + package.Replace("{0}", "3") + package.Replace("{0}", "4"));
			// HiddenBox is clicked before closing, and that choice is what the second
			// PlayFromMainPage below checks.
			string output = run.PlayFromMainPage("click Bonus0", "show", "click HiddenBox", "click HotDealCloseButton");

			string shown = PlayerRun.LastScreen(output);
			Assert.Contains("HotDealPopupPanel", shown);
			Assert.Contains("amountLabel \"50\"", shown);
			Assert.Contains("amountLabel \"300\"", shown);
			Assert.Contains("amountLabel \"400\"", shown);
			Assert.Contains("stateLabel \"期間終了\"", shown);
			// The exact newlines and indentation pin normalBG and rankIcon as children of Bonus0.
			Assert.Contains("Bonus0\n                normalBG []\n                rankIcon [rank_c]", shown);
			Assert.Contains("InfoPopupPanel", shown);
			// Playing from the main page again on the same PlayerRun starts over with its kept
			// state, so the hot deal popup must stay hidden.
			shown = PlayerRun.LastScreen(run.PlayFromMainPage("show"));
			Assert.Contains("MainPanel", shown);
			Assert.DoesNotContain("HotDealPopupPanel", shown);
		}
	

		[Fact]
		public void GachaDraw_ShowsTheWonCharacterAndAddsItToTheInventory()
		{
			string output = new PlayerRun().PlayFromMainPage("click GotchaButton", "click PremiumGotchaButton", "click OkButton", "click RandomInfoButton", "click InfoButton", "show");

			string shown = PlayerRun.LastScreen(output);
			Assert.Contains("InfoEffectPopupPanel", shown);
			Assert.Contains("nameLabel \"弓使い\"", shown);
			Assert.Contains("actorCountLabel \"5/50\"", shown);
			// The premium draw takes the crystals from 30 to 15.
			Assert.Contains("crystalLabel \"15\"", shown);
			Assert.Contains("OpenURL: http://policy.example/telreto/gotcha_rates", output);
			Assert.Contains("itemName \"Lv.1 弓使い\"", shown);
		}

		[Fact]
		public void BundleDraw_ShowsTheWonWeaponAndAddsItToTheInventory()
		{
			string shown = PlayerRun.LastScreen(new PlayerRun().PlayFromMainPage("click GotchaButton", "click BundleGotchaButton", "click OkButton", "click NextButton", "show"));

			Assert.Contains("nameLabel \"木の杖\"", shown);
			Assert.Contains("weaponCountLabel \"6/50\"", shown);
			// The bundle draw spends all 30 crystals.
			Assert.Contains("crystalLabel \"0\"", shown);
		}

		[Fact]
		public void GachaWithTooFewCrystals_ShowsTheNotEnoughPopupAndNoResult()
		{
			PlayerRun run = new PlayerRun();
			// A -8 status on the draw keeps the crystals at 30 and brings no result panel.
			run.Answers["single_blind_gotcha"] = "{\"common\":{\"status\":-8,\"msg\":\"Not enough cash\"}}";
			string shown = PlayerRun.LastScreen(run.PlayFromMainPage("click GotchaButton", "click PremiumGotchaButton", "click OkButton", "show"));

			Assert.Contains("クリスタル不足", shown);
			Assert.DoesNotContain("InfoEffectPopupPanel", shown);
			Assert.Contains("crystalLabel \"30\"", shown);
		}
	

		[Fact]
		public void BoardDrawAndRefresh_ShowTheWonCharacterThenTheRenewedBoards()
		{
			string output = new PlayerRun().PlayFromMainPage("click GotchaButton", "click NormalGotchaButton", "click BoardGotchaButton", "show", "click CloseButton",
				"click GotchaRefreshButton", "click OkButton", "click GuidebookButton", "show");

			// The asserts read only the output after the first /api/gotcha request, so screens
			// shown before the draw cannot match.
			string drawn = output.Substring(output.IndexOf("/api/gotcha\n"));
			Assert.Contains("itemName \"弓使い\"", drawn);
			Assert.Contains("rubyLabel \"700\"", drawn);
			Assert.Contains("actorCountLabel \"5/50\"", drawn);
			string shown = PlayerRun.LastScreen(output);
			Assert.Contains("rankSprite [gotcha_base_s]", shown);
			Assert.Contains("crystalLabel \"25\"", shown);
			Assert.Contains("GuidebookPopupPanel", shown);
		}

		[Fact]
		public void BoardDrawResult_DrawsAgain_SellsTheWonCharacter_AndLeadsToTheMainPage()
		{
			string output = new PlayerRun().PlayFromMainPage("click GotchaButton", "click NormalGotchaButton", "click BoardGotchaButton", "click ReGotchaButton",
				"click SellButton", "click OkButton", "click BoardGotchaButton", "click MainButton", "show");

			// There are three draw requests: BoardGotchaButton, then ReGotchaButton on the result,
			// then BoardGotchaButton again after the sale.
			Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(output, "/api/gotcha\n").Count);
			// The first sell request in the output must carry inven_key 5.
			Assert.Contains("\"inven_key\":\"5\"", output.Substring(output.IndexOf("api/inventory_sell")));
			Assert.Contains("MainPanel", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void Mileage_ShowsTheGaugeAndTheReachedRewardsAndMovesAfterADraw()
		{
			string output = new PlayerRun().PlayFromMainPage("click GotchaButton", "click NormalGotchaButton", "click MileageGauge", "show", "click MileageCloseButton",
				"click BoardGotchaButton", "click CloseButton", "click MileageGauge", "show");

			// The first mileage popup is cut off at its 20/100 gauge value, so the reward marks of
			// the second popup, opened after the draw, are not counted.
			string before = output.Substring(output.IndexOf("MileagePopupPanel"));
			before = before.Substring(0, before.IndexOf("valueLabel \"20/100\""));
			Assert.Matches("MileageSlot0\n +Reward \"達成\"", before);
			// At 20/100, only slot 0 carries the reached mark.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(before, "達成"));
			Assert.Contains("nameLabel \"ガチャチケット 1\"", before);
			// The draw moves the gauge from 20 to 30.
			Assert.Contains("valueLabel \"30/100\"", PlayerRun.LastScreen(output));
		}
	

		[Fact]
		public void BoardDrawWithAFullInventory_OffersToSellAndOpensTheInventory()
		{
			PlayerRun run = new PlayerRun();
			// Status -9 on the board draw brings the sell offer, and OkButton on that offer opens
			// the inventory.
			run.Answers["gotcha"] = "{\"common\":{\"status\":-9,\"msg\":\"Inventory full\"}}";
			string output = run.PlayFromMainPage("click GotchaButton", "click NormalGotchaButton", "click BoardGotchaButton", "show", "click OkButton", "show");

			Assert.Contains("所持数がいっぱいです。売却しますか?", output);
			Assert.Contains("InventoryPopupPanel", PlayerRun.LastScreen(output));
		}
	}
}
