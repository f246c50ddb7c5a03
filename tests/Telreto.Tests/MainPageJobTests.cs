using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The main page, its bars and menus as a user runs them: the Player against the server stand-in.
	/// </summary>
	public class MainPageJobTests
	{
		static string LastShow(string output)
		{
			return output.Substring(output.LastIndexOf("scene OutGame\n"));
		}

		[Fact]
		public void SwapSlots_ExchangesTheNamesOfSlot0AndSlot1()
		{
			string shown = LastShow(new PlayerRun().PlayFromMainPage("click Slot0/SwapButton", "show"));

			Assert.Matches("Slot0\n *Name \"弓使い\"(.|\n)*Slot1\n *Name \"剣士\"", shown);
		}

		[Fact]
		public void Crown_MovesToTheChosenSlot()
		{
			string output = new PlayerRun().PlayFromMainPage("show", "click Slot2/CrownOff", "show");

			Assert.Matches("Slot0\n(.|\n)*CrownOn(.|\n)*Slot1\n", output.Substring(0, output.LastIndexOf("scene OutGame\n")));
			Assert.Matches("Slot0\n(.|\n)*CrownOff(.|\n)*Slot2\n(.|\n)*CrownOn", LastShow(output));
			Assert.Contains("api/represent_slot_change", output);
		}

		[Fact]
		public void RankingBoard_TogglesToHellAndOpensTheRankingInfo()
		{
			string shown = LastShow(new PlayerRun().PlayFromMainPage("click MainRanking/ToggleButton", "click GlobalRankingHelpButton", "show"));

			Assert.Contains("userName \"Tora\"", shown);
			Assert.Contains("targetModeLabel \"ヘル\"", shown);
			Assert.Contains("leagueInfo \"ブロンズC\"", shown);
			Assert.Contains("remainingTime \"残り1時間59分\"", shown);
			Assert.Matches("GlobalRankingInfoPopupPanel\n(.|\n)*leagueInfo \"ブロンズB\"", shown);
		}
	}
}
