/*
 * Drives the real Player process through whole gameplay sessions and checks its printed screens
 * and logged API requests. Each test builds a PlayerRun and may swap a stub server answer through
 * Answers. It then plays a new user to the main page, types the test's clicks, frame waits and
 * shows, and searches the returned text. The text is cut at markers such as "scene OutGame\n",
 * "scene InGame\n" or "api/<name>" so each assertion sees only one screen or request. Field and
 * Distance pull single values out of those slices.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The gameplay jobs as a user runs them: from the main page's start button through the mode select
	/// and the ready popup to the runner (the InGame scene).
	/// </summary>
	public class GameplayJobTests
	{
		/// <summary>
		/// The two clicks that lead from the main page to the ready popup of the normal mode. Tests
		/// of other modes take only the first and click their own mode button after it.
		/// </summary>
		static readonly string[] ToReady = { "click NormalStartButton", "click NormalButton" };

		[Fact]
		public void GetSet_WithTooLittleAp_ShowsTheGamesPopupAndStaysInTheMenus()
		{
			// Each new PlayerRun has its own prefs folder and port, so no account or setting
			// carries over between tests.
			PlayerRun run = new PlayerRun();
			// The game_start answer is replaced by a refusal with status -8 and its params: 1
			// needed, 0 held, of type ap.
			run.Answers["game_start"] = "{\"common\":{\"status\":-8},\"params\":{\"need\":1,\"has\":0,\"type\":\"ap\"}}";
			string output = run.PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "show");

			// From the last OutGame scene header on, which is the screen printed by the final
			// show.
			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("AlertPopupPanel", shown);
			Assert.Contains("羽があと1個必要です。", shown);
			// Checked against the whole output: the runner scene must never load after the refused
			// start.
			Assert.DoesNotContain("scene InGame loaded", output);
		}

		[Fact]
		public void ABooster_BoughtInTheReadyPopup_ShowsTheAnsweredCountAndRubies()
		{
			PlayerRun run = new PlayerRun();
			// After the purchase, the stub answers with 900 money and 2 berserk, and the ready
			// popup must show exactly these numbers.
			run.Answers["shop_purchase"] = "{\"money\": 900, \"items\": {\"berserk\": 2, \"revival\": 1, \"shield\": 0, \"rubyplus\": 0, \"magnet\": 0}}";
			string output = run.PlayFromMainPage(ToReady[0], ToReady[1], "click BuyButton", "click ReadyPopupPanel/RubyButton", "show");

			// Searches only from the first shop_purchase request on, so it checks the product that
			// request sent.
			Assert.Contains("\"product_id\":\"berserk\"", output.Substring(output.IndexOf("api/shop_purchase")));
			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("berserkAmount \"2\"", shown);
			Assert.Contains("rubyLabel \"900\"", shown);
			// (.|\n)* lets the match span lines, so the ruby item only has to appear somewhere
			// after the shop popup's header.
			Assert.Matches("ShopPopupPanel\n(.|\n)*sellitem \\[common_ruby\\]", shown);
		}

		[Fact]
		public void AMercenaryRowCentred_GoesWithThePartyToGameStart()
		{
			string output = new PlayerRun().PlayFromMainPage(ToReady[0], ToReady[1], "click Row(Clone)", "click GetSetButton");

			Assert.Contains("\"friend_id\":\"rival1\"", output.Substring(output.IndexOf("api/game_start")));
		}

		[Fact]
		public void ThreeOfFourRivals_AreTheRecommendedMercenaries()
		{
			PlayerRun run = new PlayerRun();
			string rivals = "";
			// Three extra rivals with ids rival2 to rival4 and scores built by concatenation, e.g.
			// i = 2 gives 9002. The trailing ", " lets them go before the stock entries of the
			// list.
			for (int i = 2; i <= 4; i++) rivals += "{\"user_id\": \"rival" + i + "\", \"score\": 900" + i + ", \"nickname\": \"Rival" + i + "\", \"leader\": {\"character\": {\"id\": \"Hero_002\", \"lv\": 1, \"rank\": \"C\"}, \"weapon\": {\"id\": \"Weapon_002\", \"lv\": 1, \"rank\": \"C\"}}}, ";
			// The stock rival Kuma is renamed Rival1, so all four rivals share the "Rival" prefix
			// that the count below looks for.
			run.Answers["global_ranking"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "global_ranking.json")).Replace("\"rivals\": [ ", "\"rivals\": [ " + rivals).Replace("\"Kuma\"", "\"Rival1\"");
			// The list centres on the NPC after the picks; a selected row is centred, which brings the row before it into view.
			string shown = PlayerRun.LastScreen(run.PlayFromMainPage(ToReady[0], ToReady[1], "click Row(Clone)", "click Row(Clone)#4", "click PartyInfoButton", "show"));

			// Exactly three friendname lines start with "Rival", so one of the four is left out of
			// the recommended list.
			Assert.Equal(3, Regex.Matches(shown, "friendname \"Rival").Count);
			Assert.Matches("GuidebookPopupPanel\n(.|\n)*PartyName \"はじまりの三人\"", shown);
		}

		[Fact]
		public void MercenariesSortedByScore_AfterTheRecommendations_AndTheChoiceIsKept()
		{
			PlayerRun run = new PlayerRun();
			// Aoi is put first in the friends list with 9500, above the stock Kuma. Only the score
			// sort can move Aoi ahead of Kuma in the list.
			run.Answers["game_friends"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "game_friends.json")).Replace("\"game_friends\": [", "\"game_friends\": [{\"user_id\": \"1004\", \"nickname\": \"Aoi\", "
				+ "\"last_game_time\": 1767225600, \"score\": 9500, \"message_allow\": true, \"leader\": {\"character\": {\"id\": \"Hero_003\", \"lv\": 1, \"rank\": \"C\"}, \"weapon\": {\"id\": \"Weapon_003\", \"lv\": 1, \"rank\": \"C\"}}},");
			// After the score sort is picked, ModeChangeButton and NormalButton reopen the ready
			// popup, so the last screen shows whether the sort choice survived.
			string shown = PlayerRun.LastScreen(run.PlayFromMainPage(ToReady[0], ToReady[1], "click SortPopup", "click Entry1", "click ModeChangeButton", "click NormalButton", "show"));

			// The recommended rival Kuma (9100) first, then the game friends Aoi (9500) and Kuma (9100), then the NPC.
			Assert.Matches("(?s)friendname \"Kuma\".*friendname \"Aoi\".*friendname \"Kuma\".*friendname \"助っ人\".*Label \"スコア順\"", shown);
		}

		[Fact]
		public void LockedMercenaries_AreStillSortedByScore()
		{
			PlayerRun run = new PlayerRun();
			// The hiring timer table gives both 1002 and 1004 a running timer, so both rows are
			// locked. Aoi, id 1004, gets 8000, below Kuma's 9100.
			run.Answers["game_friends"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "game_friends.json")).Replace("\"game_friends\": [", "\"friend_hiring_timer_table\": {\"1002\": 3600, \"1004\": 3600}, \"game_friends\": [{\"user_id\": \"1004\", \"nickname\": \"Aoi\", "
				+ "\"last_game_time\": 1767225600, \"score\": 8000, \"message_allow\": true, \"leader\": {\"character\": {\"id\": \"Hero_003\", \"lv\": 1, \"rank\": \"C\"}, \"weapon\": {\"id\": \"Weapon_003\", \"lv\": 1, \"rank\": \"C\"}}},");
			string shown = PlayerRun.LastScreen(run.PlayFromMainPage(ToReady[0], ToReady[1], "click SortPopup", "click Entry1", "show"));

			// Both locked (their hiring timers run): Kuma (9100) before Aoi (8000), not by user id.
			Assert.Matches("(?s)score \"スコア 9100\".*score \"スコア 8000\"", shown);
		}

		[Fact]
		public void ALockedMercenary_IsUnlockedWithUnlockFriend_ThenGoesToGameStart()
		{
			PlayerRun run = new PlayerRun();
			string friends = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "game_friends.json"));
			// Only 1004 (Neko) has a running timer, so picking that row needs an unlock before the
			// game can start.
			run.Answers["game_friends"] = friends.Replace("\"game_friends\": [", "\"friend_hiring_timer_table\": {\"1004\": 3600}, \"game_friends\": [{\"user_id\": \"1004\", \"nickname\": \"Neko\", "
				+ "\"last_game_time\": 1767225600, \"score\": 7000, \"message_allow\": true, \"leader\": {\"character\": {\"id\": \"Hero_003\", \"lv\": 1, \"rank\": \"C\"}, \"weapon\": {\"id\": \"Weapon_003\", \"lv\": 1, \"rank\": \"C\"}}},");
			// GetSet on the locked row asks for the unlock, and OkButton confirms it.
			string output = run.PlayFromMainPage(ToReady[0], ToReady[1], "click Row(Clone)#4", "click GetSetButton", "click OkButton");

			Assert.Contains("\"friend_id\":\"1004\"", output.Substring(output.IndexOf("api/unlock_friend")));
			Assert.Contains("\"friend_id\":\"1004\"", output.Substring(output.IndexOf("api/game_start")));
			// The unlock must be sent before game_start, or the start would carry a friend that is
			// still locked.
			Assert.True(output.IndexOf("api/unlock_friend") < output.IndexOf("api/game_start"));
		}

		[Fact]
		public void GetSet_StartsTheGameAndTheRunRuns()
		{
			// Two shows inside the runner, 60 frames apart, give two InGame screens to compare.
			string output = new PlayerRun().PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "show", "frames 60", "show");

			Assert.Contains("\"game_key\":", output.Substring(output.IndexOf("api/game_start")));
			string[] shown = output.Split("scene InGame\n");
			// Splitting at the InGame header gives 3 parts: the text before the first screen, then
			// each screen.
			Assert.Equal(3, shown.Length);
			// The distance line differs after 60 frames, so the runner has moved.
			Assert.NotEqual(Distance(shown[1]), Distance(shown[2]));
			// The HUD's numbers show from the start, 0 before the first kill and ruby.
			Assert.Contains("scoreLabel \"0\"", shown[1]);
			Assert.Contains("gemCountLabel \"0\"", shown[1]);
		}

		/// <summary>The slime killed drops a ruby (5) beside the two on the tiles (10); a ruby fever (x2) drops it twice.
		/// The kills quest, one kill short, is completed: its toast.</summary>
		[Theory]
		[InlineData(false, 15)]
		[InlineData(true, 20)]
		public void AttacksThenPauseAndMain_ReportTheRunsScoreAsTheUsersEnd(bool rubyFever, int rubies)
		{
			List<string> commands = new List<string> { ToReady[0], ToReady[1], "click GetSetButton" };
			// Twelve rounds of a right touch followed by 5 frames: 60 frames of attacks in all.
			for (int i = 0; i < 12; i++) commands.AddRange(new[] { "touch right", "frames 5" });
			// The first show prints the runner. Pause and Main end the run, the result is skipped
			// and closed, and the last show prints the main page.
			commands.AddRange(new[] { "show", "click PauseButton", "click MainButton", "show", "click SkipButton", "click CloseButton", "show" });
			PlayerRun run = new PlayerRun();
			string data = Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data");
			// Two edits of the login answer: one value goes from 15 to 29, and the Distance quest
			// is made increasing with its progress reset to 0. The q_run check below relies on
			// this.
			run.Answers["login"] = File.ReadAllText(Path.Combine(data, "login.json")).Replace("\"value\": 15", "\"value\": 29")
				.Replace("\"value\": 1000 } }, \"progress\": { \"Distance\": { \"value\": 1000 }", "\"value\": 1000, \"increasing\": true } }, \"progress\": { \"Distance\": { \"value\": 0 }");
			// Setting the fever's start_time to 0 makes the ruby fever already running, which
			// doubles the slime's drop: 10 + 5 × 2 = 20.
			if (rubyFever) run.Answers["fever"] = File.ReadAllText(Path.Combine(data, "fever.json")).Replace("\"start_time\": 1900000000", "\"start_time\": 0");
			string output = run.PlayFromMainPage(commands.ToArray());

			// Everything from the first game_end request on, including the result screen printed
			// after it.
			string gameEnd = output.Substring(output.IndexOf("api/game_end"));
			// 1000m走る, kept across runs from 0, takes the run's whole metres and is sent.
			Assert.Contains("\"q_run\":{" + Field(gameEnd, "distance") + "}", output.Substring(output.IndexOf("api/quest_progress_update")));
			string running = output.Substring(output.IndexOf("scene InGame\n"));
			Assert.Contains("scoreLabel \"165\"", running);
			Assert.Contains("gemCountLabel \"" + rubies + "\"", running);
			Assert.Contains("toast\n      label \"撃破 達成!\"", running);
			Assert.Contains("\"score\":165", gameEnd);
			Assert.Contains("\"got_money\":" + rubies, gameEnd);
			Assert.Contains("\"Destroyed_Slime\":1", gameEnd);
			// Equal rather than Contains, so a count such as 10 cannot pass as a match for 1.
			Assert.Equal("\"kill\":1", Field(gameEnd, "kill"));
			Assert.Contains("\"game_id\":5001", gameEnd);
			// Pause and Main end the run as the user's own choice.
			Assert.Contains("die_reason\":\"USER_END\"", output);
			Assert.Contains("ResultStatPanel", gameEnd.Substring(gameEnd.IndexOf("scene OutGame\n")));
			string main = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("MainPanel", main);
			// The same in both cases, so the main page's rubies do not follow the rubies picked up
			// in the run.
			Assert.Contains("rubyLabel \"1350\"", main);
		}

		/// <summary>The result page's retry opens the main page with the ready popup of the run's mode: hell's start button.</summary>
		[Fact]
		public void Retry_OnTheResultPage_OpensTheReadyPopupInTheSameMode()
		{
			string output = new PlayerRun().PlayFromMainPage(ToReady[0], "click HellButton", "click HellGetSetButton", "click PauseButton", "click MainButton",
				"click SkipButton", "click RetryButton", "click HellGetSetButton");

			// Two game_start requests give 3 parts, and starts[2] is the request sent after the
			// retry.
			string[] starts = output.Split("api/game_start\n");
			Assert.Equal(3, starts.Length);
			Assert.Contains("\"game_mode\":1", starts[2]);
		}

		[Fact]
		public void ANewBest_ShowsTheLevelUp_ThenTheRankingOfPassedFriends_ThenTheMainPageWithTheNewScore()
		{
			PlayerRun run = new PlayerRun();
			string gameEnd = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "game_end.json"));
			// Both the total and the run score become 9500, above the stock 5280, so the run
			// counts as a new best.
			run.Answers["game_end"] = gameEnd.Replace("\"total_score\": 5280", "\"total_score\": 9500").Replace("\"score\": 5280", "\"score\": 9500");
			string output = run.PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "click PauseButton", "click MainButton", "click SkipButton", "frames 150", "show",
				"click OkButton", "click CloseButton", "show", "click ConfirmButtonJp", "show");

			// The last three OutGame screens belong to the three shows: level up, ranking, then
			// the main page.
			string[] shown = output.Split("scene OutGame\n");
			Assert.Contains("LevelupPopup", shown[shown.Length - 3]);
			Assert.Contains("Level \"3\"", shown[shown.Length - 3]);
			Assert.Contains("ResultRankingPopupPanel", shown[shown.Length - 2]);
			Assert.Contains("Nickname \"Kuma\"", shown[shown.Length - 2]);
			Assert.Contains("levelLabel \"3\"", shown[shown.Length - 1]);
			Assert.Contains("score \"9500\"", shown[shown.Length - 1]);
		}

		[Theory]
		[InlineData("HellButton", "HellGetSetButton", 1, "hellScoreLabel \"ヘルスコア\"")]
		[InlineData("BlitzButton", "BlitzGetSetButton", 2, "hellScoreLabel \"Lv.0\"")]
		public void OtherModes_StartWithTheirGameMode_AndEndAtTheirTimeLimit(string mode, string getSet, int gameMode, string hudLabel)
		{
			// 1900 frames without a pause let the run reach the mode's time limit and end by
			// itself.
			string output = new PlayerRun().PlayFromMainPage(ToReady[0], "show", "click " + mode, "click " + getSet, "show", "frames 1900", "show");

			Assert.Contains("\"game_mode\":" + gameMode, output.Substring(output.IndexOf("api/game_start")));
			Assert.Contains(hudLabel, output.Substring(output.IndexOf("scene InGame\n")));
			Assert.Contains("\"game_mode\":" + gameMode, output.Substring(output.IndexOf("api/game_end")));
			Assert.Contains("ResultStatPanel", output.Substring(output.LastIndexOf("scene OutGame\n")));
			// The mode's level lock message must never appear, so both modes are open to the new
			// user.
			Assert.DoesNotContain("レベルが上がると遊べます", output);
		}

		[Fact]
		public void Teleport_PaysTheStagesPrice_RaisesTheStage_AndTheRunEndsWhenABatReachesTheHeroes()
		{
			string output = new PlayerRun().PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "show", "click TeleportButton", "show", "frames 600");

			// shown[1] is the screen before the teleport and shown[2] the one after it.
			string[] shown = output.Split("scene InGame\n");
			Assert.Contains("targetLabel \"300\"", shown[1]);
			Assert.Contains("teleportPriceLabel \"100\"", shown[1]);
			Assert.Contains("stageLabel \"2\"", shown[2]);
			Assert.Contains("targetLabel \"600\"", shown[2]);
			Assert.Contains("teleportPriceLabel \"200\"", shown[2]);
			// The teleport price of stage 1, 100, is reported as used money when the run ends.
			Assert.Contains("\"used_money\":100", output.Substring(output.IndexOf("api/game_end")));
			Assert.Contains("\"die_reason\":\"DIE_FALL\"", output);
		}

		/// <summary>Teleported to stage 2 at once, the heroes fall: the revival offer. Used, the run goes on and its
		/// game_end sends the revival; declined, game_end at once with the fall and the result page.</summary>
		[Fact]
		public void TheRevivalOffer_UsedTheRunGoesOn_DeclinedTheRunEnds()
		{
			// Used path: teleport, 100 frames to fall, show the offer, revive, show again, then
			// end the run by hand so that game_end is sent.
			string used = new PlayerRun().PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "click TeleportButton", "frames 100", "show",
				"click UseButton", "show", "click PauseButton", "click MainButton");
			string declined = new PlayerRun().PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "click TeleportButton", "frames 100", "click ExitButton", "show");

			string[] shown = used.Split("scene InGame\n");
			Assert.Contains("Offer\n        situationTitle \"ゲームオーバー\"", shown[1]);
			Assert.DoesNotContain("Offer", shown[2]);
			// Splitting the distance line at quotes leaves the number at index 1. For example,
			// distanceLabel "120" gives 120.
			Assert.True(int.Parse(Distance(shown[2]).Split('"')[1]) > int.Parse(Distance(shown[1]).Split('"')[1]));
			Assert.Contains("\"revival\":1", used.Substring(used.IndexOf("api/game_end")));
			string ended = declined.Substring(declined.IndexOf("api/game_end"));
			Assert.Contains("\"revival\":0", ended);
			Assert.Contains("\"die_reason\":\"DIE_FALL\"", ended);
			Assert.Contains("ResultStatPanel", PlayerRun.LastScreen(declined));
		}

		[Fact]
		public void AFailedGameEnd_IsSentAgainBeforeTheNextGameStart()
		{
			PlayerRun run = new PlayerRun();
			// A busy refusal with status -4, so the game_end is kept to be sent again.
			run.Answers["game_end"] = "{\"common\":{\"status\":-4,\"msg\":\"busy\"}}";
			string failed = run.PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "click PauseButton", "click MainButton");
			// Without this answer, the stub's stock game_end file answers the resend.
			run.Answers.Remove("game_end");
			// Play on the same run restarts the Player with the kept prefs and port, and so with
			// the same stored account.
			string again = run.Play("click OkButton", ToReady[0], ToReady[1], "click GetSetButton");

			string sent = failed.Substring(failed.IndexOf("api/game_end"));
			string resent = again.Substring(again.IndexOf("api/game_end"));
			Assert.True(again.IndexOf("api/game_end") < again.IndexOf("api/game_start"));
			Assert.Contains("\"game_id\":5001", resent);
			// The resent body carries the same distance as the failed one, so it is the kept
			// request and not a new one.
			Assert.Contains(Field(sent, "distance"), resent);
			// The resend is followed by game_start, and the runner loads.
			Assert.Contains("scene InGame loaded", resent);
		}

		/// <summary>A resend of the cached game_end that fails again (busy: the cache is kept; -1000, the game expired: it is
		/// dropped) leaves the start free: the next Get Set sends the cache once more, or starts the game.</summary>
		[Theory]
		[InlineData(-4, "api/game_end\n")]
		[InlineData(-1000, "api/game_start\n")]
		public void AResentGameEndFailingAgain_LeavesTheNextGetSetFree(int status, string next)
		{
			PlayerRun run = new PlayerRun();
			run.Answers["game_end"] = "{\"common\":{\"status\":" + status + "}}";
			// The first game_end fails, and its resend on the next GetSet fails too. The third
			// GetSet shows what is sent after the second failure.
			string output = run.PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "click PauseButton", "click MainButton", "click OkButton",
				ToReady[0], ToReady[1], "click GetSetButton", "click OkButton", ToReady[0], ToReady[1], "click GetSetButton");

			// IndexOf from first + 1 finds the second game_end, the resend. Substring starts one
			// character past it, so that resend cannot match the search: a third game_end (cache
			// kept) or a game_start (cache dropped) must follow.
			string resent = output.Substring(output.IndexOf("api/game_end\n", output.IndexOf("api/game_end\n") + 1) + 1);
			Assert.Contains(next, resent);
		}

		static string Field(string request, string name)
		{
			// Finds the "name": key. The value then runs up to the next comma or closing brace,
			// e.g. {"kill":1,"x":2} gives "kill":1.
			int at = request.IndexOf("\"" + name + "\":");
			return request.Substring(at, request.IndexOfAny(new[] { ',', '}' }, at) - at);
		}

		/// <summary>The ja_JP table's text of the key, or the key where the table has none (as TextManager answers).</summary>
		static string Distance(string shown)
		{
			// Returns the whole distanceLabel line, label and quotes included, e.g. distanceLabel
			// "120", up to the newline.
			int at = shown.IndexOf("distanceLabel \"");
			return shown.Substring(at, shown.IndexOf('\n', at) - at);
		}
	}
}
