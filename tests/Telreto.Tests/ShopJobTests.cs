using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The shop, hot deals, purchases, gacha and mileage as a user runs them: the Player from the main page
	/// against the server stand-in.
	/// </summary>
	public class ShopJobTests
	{
		static string LastShow(string output)
		{
			return output.Substring(output.LastIndexOf("scene OutGame\n"));
		}

		[Fact]
		public void RubyPurchase_ShowsTheBalancesTheServerAnswered()
		{
			string output = new PlayerRun().PlayFromMainPage("click RubyButton", "show", "click ShopSlot0", "click OkButton", "show");

			Assert.Contains("sellitemLabel \"1000\"", output);
			Assert.Contains("\"product_id\":\"money_1\"", output);
			string shown = LastShow(output);
			Assert.Contains("ルビーを購入しました。", shown);
			Assert.Contains("rubyLabel \"2200\"", shown);
			Assert.Contains("crystalLabel \"20\"", shown);
		}

		[Fact]
		public void PurchaseWithTooLittleMoney_ShowsTheNotEnoughPopupAndCreditsNothing()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["shop_purchase"] = "{\"common\":{\"status\":-8,\"msg\":\"Not enough cash\"},\"params\":{\"need\":45,\"has\":30,\"type\":\"cash\"}}";
			string output = run.PlayFromMainPage("click RubyButton", "click ShopSlot1", "click OkButton", "show");

			string shown = LastShow(output);
			Assert.Contains("クリスタルが15足りません。", shown);
			Assert.Contains("rubyLabel \"1200\"", shown);
			Assert.Contains("crystalLabel \"30\"", shown);
		}
	}
}
