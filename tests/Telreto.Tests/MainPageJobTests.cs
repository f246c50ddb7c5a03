using System.IO;
using System.Text.RegularExpressions;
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

		[Fact]
		public void LevelPlate_OpensTheLevelInfoWithLevelExperienceAndReward()
		{
			string shown = LastShow(new PlayerRun().PlayFromMainPage("click LevelPlateButton", "show"));

			Assert.Matches("LevelInfoPopupPanel\n(.|\n)*Amount \"500\"(.|\n)*levelLabel \"Lv.2\"\n *expRatioLabel \"14%\"", shown);
		}

		[Fact]
		public void ApTimer_CountsDownWithTheFramesAndRefillsAPointAtZero()
		{
			PlayerRun run = new PlayerRun();
			string login = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "login.json"));
			run.Answers["login"] = login.Replace("\"ap\": 5,", "\"ap\": 3,").Replace("\"ap_get_timer\": -1,", "\"ap_get_timer\": 125,");
			MatchCollection timers = Regex.Matches(run.PlayFromMainPage("show", "frames 300", "show", "frames 3900", "show"), "apGetTimerLabel \"(\\d+):(\\d\\d)\"");

			int[] seconds = new int[3];
			for (int i = 0; i < 3; i++) seconds[i] = int.Parse(timers[i].Groups[1].Value) * 60 + int.Parse(timers[i].Groups[2].Value);
			// The label follows the timer by whole seconds, so it may lag by one.
			Assert.InRange(seconds[1], seconds[0] - 11, seconds[0] - 9);
			Assert.InRange(seconds[2], seconds[0] - 141 + 600, seconds[0] - 139 + 600);
		}
	}
}
