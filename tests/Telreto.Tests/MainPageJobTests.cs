/*
 * Checks the main page, its ranking board, timers, bars and menus through PlayerRun. Several tests
 * edit a shipped answer file before the run, such as the ranking, login, level, or fever data, to
 * reach one state of the page. Screens are matched with regexes, where "(.|\n)*" spans lines and
 * the order of names in the dump stands for the order on screen.
 */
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
		[Fact]
		public void SwapSlots_ExchangesTheNamesOfSlot0AndSlot1()
		{
			string shown = PlayerRun.LastScreen(new PlayerRun().PlayFromMainPage("click Slot0/SwapButton", "show"));

			Assert.Matches("Slot0\n *Name \"弓使い\"(.|\n)*Slot1\n *Name \"剣士\"", shown);
		}

		[Fact]
		public void Crown_MovesToTheChosenSlot()
		{
			string output = new PlayerRun().PlayFromMainPage("show", "click Slot2/CrownOff", "show");

			// Everything before the last screen holds the first show, where the crown is on in
			// slot 0; in the last screen it is off there and on in slot 2.
			Assert.Matches("Slot0\n(.|\n)*CrownOn(.|\n)*Slot1\n", output.Substring(0, output.LastIndexOf("scene OutGame\n")));
			Assert.Matches("Slot0\n(.|\n)*CrownOff(.|\n)*Slot2\n(.|\n)*CrownOn", PlayerRun.LastScreen(output));
			Assert.Contains("api/represent_slot_change", output);
		}

		[Fact]
		public void RankingBoard_TogglesToHellAndOpensTheRankingInfo()
		{
			string shown = PlayerRun.LastScreen(new PlayerRun().PlayFromMainPage("click MainRanking/ToggleButton", "click GlobalRankingHelpButton", "show"));

			Assert.Contains("userName \"Tora\"", shown);
			Assert.Contains("targetModeLabel \"ヘル\"", shown);
			Assert.Contains("leagueInfo \"ブロンズC\"", shown);
			Assert.Contains("remainingTime \"残り1時間59分\"", shown);
			// The info popup shows the next league above the current one.
			Assert.Matches("GlobalRankingInfoPopupPanel\n(.|\n)*leagueInfo \"ブロンズB\"", shown);
		}

		[Fact]
		public void RankingBoard_RankedSixth_ShowsThePlayersOwnRow()
		{
			PlayerRun run = new PlayerRun();
			string shipped = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "global_ranking.json"));
			// The shipped file's single rival entry, with its user id and score 9100, is taken as
			// a template.
			string rival = Regex.Match(shipped, "\\{ \"user_id\".*\\}").Value, rivals = "";
			// Seven rivals are built with the scores listed and the first one's id text changed,
			// and they replace the single entry; a rank of 6 means exactly five of them rank above
			// the player.
			foreach (int score in new[] { 9100, 8000, 7000, 6000, 5500, 4000, 3000 }) rivals += "," + rival.Replace("rival1", "r" + score).Replace("9100", score.ToString());
			run.Answers["global_ranking"] = shipped.Replace(rival, rivals.Substring(1));

			Assert.Matches("userName \"Usagi\"\n *rank \"6\"", PlayerRun.LastScreen(run.PlayFromMainPage("show")));
		}

		[Fact]
		public void GlobalBoard_OfAPublicPlayer_CountsDownTheWeek_AndAsksForTheNextAtZero()
		{
			PlayerRun run = new PlayerRun();
			// The shipped remaining time is cut to 125 so that the frames played reach zero during
			// the run.
			run.Answers["global_ranking"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "global_ranking.json")).Replace("302400", "125");
			string output = run.PlayFromMainPage("show", "frames 300", "show", "frames 3600");

			MatchCollection times = Regex.Matches(output, "remainingTime \"[^\"]*\"");
			Assert.NotEqual(times[0].Value, times[1].Value);
			// A new ranking request must be logged after the second time shown, which is the
			// request made when the countdown ends.
			Assert.True(output.LastIndexOf("api/global_ranking") > times[1].Index);
		}

		[Fact]
		public void LevelPlate_OpensTheLevelInfoWithLevelExperienceAndReward()
		{
			string shown = PlayerRun.LastScreen(new PlayerRun().PlayFromMainPage("click LevelPlateButton", "click LevelPlate", "show"));

			// The level info popup shows the reward amount, the level and the experience ratio of
			// the account.
			Assert.Matches("LevelInfoPopupPanel\n(.|\n)*Amount \"500\"(.|\n)*levelLabel \"Lv.2\"\n *expRatioLabel \"14%\"", shown);
			Assert.Matches("SummaryPopup\n(.|\n)*mainTitle \"ノーマル\"(.|\n)*mainTitle \"ヘル\"", shown);
			Assert.DoesNotContain("ヘルモードはまだ遊べません", shown);
		}

		[Fact]
		public void BlitzModeOpened_IsAnnouncedOnce()
		{
			PlayerRun run = new PlayerRun();
			string level = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "adventure_level_info.json"));
			// The level answer marks blitz mode as entered, which triggers the unlock popup.
			run.Answers["adventure_level_info"] = level.Replace("\"blitz_enter\": 0", "\"blitz_enter\": 1");
			string output = run.PlayFromMainPage("click HotDealCloseButton", "show", "click OkButton", "click ForgeButton", "click HomeButton", "show");

			string[] shown = output.Split("scene OutGame\n");
			Assert.Contains("UnlockSkillPopup\n          Title \"ブリッツモード\"\n          Message \"ブリッツモードが遊べるようになりました!\"", shown[1]);
			// After going to the forge and back home, the popup is not shown again.
			Assert.DoesNotContain("UnlockSkillPopup", shown[2]);
		}

		[Fact]
		public void ApTimer_CountsDownWithTheFramesAndRefillsAPointAtZero()
		{
			PlayerRun run = new PlayerRun();
			string login = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "login.json"));
			// Three of the AP points are full and the refill timer starts at 125 seconds.
			run.Answers["login"] = login.Replace("\"ap\": 5,", "\"ap\": 3,").Replace("\"ap_get_timer\": -1,", "\"ap_get_timer\": 125,");
			string output = run.PlayFromMainPage("show", "frames 300", "show", "frames 3900", "show");
			MatchCollection timers = Regex.Matches(output, "apGetTimerLabel \"(\\d+):(\\d\\d)\"");

			int[] seconds = new int[3];
			// Each label is turned into seconds: for example, 2:05 gives 2 × 60 + 5 = 125.
			for (int i = 0; i < 3; i++) seconds[i] = int.Parse(timers[i].Groups[1].Value) * 60 + int.Parse(timers[i].Groups[2].Value);
			// The label follows the timer by whole seconds, so it may lag by one.
			Assert.InRange(seconds[1], seconds[0] - 11, seconds[0] - 9);
			// 300 then 3900 more frames move the label by about 140 seconds in all, past zero: a
			// point is refilled and the timer restarts 600 seconds higher. Starting at 125, the
			// second reading lies in 114–116 and the third in 584–586.
			Assert.InRange(seconds[2], seconds[0] - 141 + 600, seconds[0] - 139 + 600);
			// Before the refill the fourth AP slot is off; after it, the fourth is on and the
			// fifth is off.
			Assert.Matches("Ap2\n *On \\[ap_on\\]\n *Ap3\n *Off \\[ap_off\\]", output);
			Assert.Matches("Ap3\n *On \\[ap_on\\]\n *Ap4\n *Off \\[ap_off\\]", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void BottomBar_OpensOthersThenSettingsThenHomeAgain_SendingTheGlobalSwitchOnce()
		{
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "show", "click OptionButton", "click GlobalSwitch", "click OkButton", "show", "click HomeButton", "show",
				"click OkButton", "click ForgeButton", "click HomeButton");

			// The dump must show the launchpad, then the settings page with its title, then the
			// main page again, in that order.
			Assert.Matches("LaunchpadPopupPanel(.|\n)*Page\n *SettingPanel(.|\n)*InPage(.|\n)*SubLabel \"設定\"(.|\n)*Page\n *MainPanel", output);
			// The settings' GlobalSwitch is sent as privacy once, when the main page opens after it.
			Assert.Contains("ランキングの公開設定を変更しました。", PlayerRun.LastScreen(output));
			// The first and last positions of the privacy request match, so it was sent once.
			Assert.Equal(output.IndexOf("api/privacy"), output.LastIndexOf("api/privacy"));
			// Back home the settings title is gone from the last screen.
			Assert.DoesNotContain("SubLabel \"設定\"", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void BottomBar_FromTheQuestPageToTheSettings_DropsTheQuestNotice()
		{
			string shown = PlayerRun.LastScreen(new PlayerRun().PlayFromMainPage("click QuestButton", "click OthersButton", "click OptionButton", "show"));

			Assert.Contains("SubLabel \"設定\"", shown);
			// The quest page's notice text must not stay on the settings screen.
			Assert.DoesNotContain("クエストを達成して報酬を受け取ろう", shown);
		}

		[Fact]
		public void Launchpad_CafeButtonOpensTheCafeUrlOfTheConfig()
		{
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click CafeButton");

			// The cafe button opens the cafe link given by the config.
			Assert.Contains("OpenURL: http://cafe.example/telreto", output);
		}

		[Fact]
		public void ChangeNick_SendsTheNewNicknameAndTheMainPageShowsIt()
		{
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click ChangeNickButton", "input ChangeNickPopupPanel/Nickname Momo", "click ChangeNickPopupPanel/SubmitButton", "click OkButton", "show");

			// Searching after the last ranking request finds the nickname sent with it.
			Assert.Contains("\"nickname\":\"Momo\"", output.Substring(output.LastIndexOf("api/global_ranking")));
			Assert.Contains("userName \"Momo\"", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void ChangeNick_EmptyOrProhibitedNickname_IsRefusedWithItsMessage()
		{
			// An empty nickname is refused first; then a name holding a prohibited word is refused
			// with the word shown in the message.
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click ChangeNickButton", "click ChangeNickPopupPanel/SubmitButton", "show",
				"click OkButton", "input ChangeNickPopupPanel/Nickname 運営さん", "click ChangeNickPopupPanel/SubmitButton", "show");

			Assert.Contains("ニックネームは1～8文字で入力してください。", output);
			Assert.Contains("使用できない文字が含まれています。\n(運営)", PlayerRun.LastScreen(output));
			// The first and last ranking requests are the same one, so neither refusal sent the
			// nickname.
			Assert.Equal(output.IndexOf("api/global_ranking"), output.LastIndexOf("api/global_ranking"));
		}

		[Fact]
		public void Migration_RequestedCodeIsShownAndKeptForTheNextOpening()
		{
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click MigrationButton", "click RequestButton",
				"click RequestMigrationPopupPanel/CloseButton", "click MigrationButton", "show");

			Assert.Matches("RequestMigrationPopupPanel\n(.|\n)*CodeInput input \"MG7K2Q9P\"(.|\n)*expiryDateLabel \"有効期限 2030-03-17", PlayerRun.LastScreen(output));
			// Reopening shows the same code and expiry without a second request.
			Assert.Equal(output.IndexOf("api/request_migration"), output.LastIndexOf("api/request_migration"));
		}

		[Fact]
		public void Settings_ASwitchFlippedIsStillFlippedAfterARestart()
		{
			PlayerRun run = new PlayerRun();
			Assert.Contains("LowOptionSwitch \"軽量モード\" [switch_on]", PlayerRun.LastScreen(run.PlayFromMainPage("click OthersButton", "click OptionButton", "click LowOptionSwitch", "show")));

			// The second Play is a fresh start on the same run, so the switch comes back from the
			// saved preferences.
			string shown = PlayerRun.LastScreen(run.Play("click JoinButton", "input Nickname Hana", "click SubmitButton", "click OkButton", "click OkButton", "click OthersButton", "click OptionButton", "show"));

			Assert.Contains("LowOptionSwitch \"軽量モード\" [switch_on]", shown);
		}

		[Fact]
		public void Settings_UnregisterAfterTheConfirmGoesBackToTheIntro()
		{
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click OptionButton", "click UnregisterButton", "click OkButton");

			// The intro scene must be loaded after the unregister request.
			Assert.Contains("scene Intro loaded", output.Substring(output.IndexOf("api/unregister")));
		}

		[Fact]
		public void FeverBanner_ShowsTheActiveEventOnTheMainPage()
		{
			PlayerRun run = new PlayerRun();
			string fever = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "fever.json"));
			// The shipped event start and end times are replaced, and the banner shows them
			// formatted as a from/until pair with the event's label.
			run.Answers["fever"] = fever.Replace("\"start_time\": 1900000000", "\"start_time\": 1000000000").Replace("\"end_time\": 1900086400", "\"end_time\": 2000000000");
			string shown = PlayerRun.LastScreen(run.PlayFromMainPage("show"));

			Assert.Matches("FeverLongBanner\\(Clone\\)\n *StartTime \"2001/09/09 01:46から\"\n *EndTime \"2033/05/18 03:33まで\"\n *mainLabel \"Ruby Fever\"", shown);
		}
	}
}
