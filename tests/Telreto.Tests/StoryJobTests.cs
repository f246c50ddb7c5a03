/*
 * Plays scripted story-mode sessions from the main page through a PlayerRun, then checks the
 * printed screens and the requests sent. It covers the story list and its cache, skipping with
 * crystals, runs with their clear and penalty counts, and the remaining rewards. Tests that need a
 * refusal or other story data replace an endpoint's answer in Answers before playing. run.Play
 * continues a session without going back to the main page. ToStoryRun holds the steps from the
 * main page into a run, and the tests pick from it.
 */
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The story mode's jobs as a user runs them: the Player against the server stand-in, from the main page.
	/// </summary>
	public class StoryJobTests
	{
		const string OpenStory = "click StoryStartButton";

		[Fact]
		public void StoryList_ShowsTheStories_AndTheNextStartTakesItFromTheCache()
		{
			PlayerRun run = new PlayerRun();
			// Clicking a reward item opens its detail, which the mainTitle and subTitle lines
			// show.
			string shown = PlayerRun.LastScreen(run.PlayFromMainPage(OpenStory, "click StoryPopupRewardItem(Clone)", "show"));

			Assert.Contains("StoryPopupPanel", shown);
			Assert.Contains("Title \"The First Road\"", shown);
			Assert.Contains("clearLabel \"Run 1000 m\"", shown);
			// Slime Hunt's title must follow a lockIcon, so the second story is listed as locked.
			Assert.Contains("titleLabel \"Slime Hunt\"\n", shown.Substring(shown.IndexOf("lockIcon")));
			Assert.Contains("stateLabel \"3日\"", shown);
			Assert.Contains("mainTitle \"ショートボウ\"\n              subTitle \"軽くて引きやすい弓\"", shown);

			// Play continues on the same PlayerRun, so the second opening asks only for story_info
			// and takes the list from the cache.
			string again = run.Play("click OkButton", "show");
			Assert.Contains("api/story_info", again);
			Assert.DoesNotContain("api/story_list", again);
			Assert.Contains("MainPanel", PlayerRun.LastScreen(again));
		}

		[Fact]
		public void Skip_PaysCrystals_ClearsTheStory_AndUnlocksTheNext_WhichTheSecondRowSelectsAndStarts()
		{
			string output = new PlayerRun().PlayFromMainPage(OpenStory, "click SkipButton", "show", "click Double/OkButton", "show",
				"click StoryPopupListItem(Clone)#2", "click GameStartButton", "click StoryGetSetButton");

			// 30 crystals less the 10 paid leaves 20.
			Assert.Contains("クリスタル10個を使ってこのストーリーをクリアしますか?", output);
			string shown = PlayerRun.LastScreen(output);
			Assert.Contains("\"story_id\":\"story_001\"", output.Substring(output.IndexOf("api/crystal_story_clear")));
			Assert.Contains("ストーリーをクリアしました。", shown);
			Assert.Contains("crystalLabel \"20\"", shown);
			Assert.DoesNotContain("lockIcon", shown);
			Assert.DoesNotContain("SkipButton", shown);
			// "#2" picks the second list row, the story just unlocked, and its start request names
			// story_002.
			Assert.Contains("\"story_id\":\"story_002\"", output.Substring(output.IndexOf("api/story_start")));
			Assert.Contains("scene InGame loaded", output);
		}

		[Fact]
		public void Skip_RefusedByTheServerForWantOfCrystals_ShowsTheShortfall()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["crystal_story_clear"] = "{\"common\":{\"status\":-8,\"msg\":\"not enough\"},\"params\":{\"need\":10,\"has\":3,\"type\":\"cash\"}}";
			string shown = PlayerRun.LastScreen(run.PlayFromMainPage(OpenStory, "click SkipButton", "click Double/OkButton", "show"));

			Assert.Contains("クリスタルが7足りません。ショップへ移動しますか?", shown);
			Assert.Contains("crystalLabel \"30\"", shown);
			Assert.Contains("SkipButton", shown);
		}

		/// <summary>
		/// The last step, "frames 4000", lets the run go on until the tests' result screens are
		/// printed.
		/// </summary>
		static readonly string[] ToStoryRun = { OpenStory, "click GameStartButton", "click StoryGetSetButton", "frames 4000" };

		[Fact]
		public void StoryRun_EndsWithStoryEnd_ShowsTheResult_AndTheListThenShowsItCleared()
		{
			PlayerRun run = new PlayerRun();
			// Touches at frames 150 and 210 give Jumped 2. The first show is mid-run, the second
			// comes after the run ends, and then Box1 and RetryButton lead back to the list.
			string output = run.PlayFromMainPage(ToStoryRun[0], ToStoryRun[1], ToStoryRun[2], "frames 150", "touch left", "frames 60", "touch left", "show", ToStoryRun[3], "show",
				"click Box1", "click RetryButton", "show");

			string running = output.Substring(output.IndexOf("scene InGame\n"));
			// Before the scene returns to OutGame, the in-game clear label must show a figure from
			// 100 to 999.
			Assert.Matches("clearLabel \"Run [1-9][0-9]{2} m\"", running.Substring(0, running.IndexOf("scene OutGame")));
			Assert.Contains("penaltyLabel \"Jump 18 times: failed\"", running);
			// Distance is written with a fractional part, so "1000." matches 1000 followed by its
			// decimals.
			Assert.Contains("\"Distance\":1000.", output.Substring(output.IndexOf("api/story_end")));
			string storyEnd = output.Substring(output.IndexOf("api/story_end"));
			Assert.Contains("\"Jumped\":2", storyEnd);
			Assert.Contains("\"story_id\":\"story_001\"", storyEnd);
			Assert.Contains("\"clear\":{", storyEnd);
			// Splitting on the OutGame scene line makes the last two pieces the result screen and
			// the list after Retry.
			string[] shows = output.Split("scene OutGame\n");
			Assert.Contains("StoryModeResultPanel", shows[shows.Length - 2]);
			Assert.Contains("Success [icon_success]", shows[shows.Length - 2]);
			Assert.Contains("successLabel \"成功! カギ1個\"", shows[shows.Length - 2]);
			Assert.Contains("Cleared\n            Label \"クリア済み\"", shows[shows.Length - 1]);
			Assert.DoesNotContain("lockIcon", shows[shows.Length - 1]);
			// The AP timer must read minutes and two-digit seconds, such as 4:59.
			Assert.Matches("apGetTimerLabel \"\\d+:\\d\\d\"", shows[shows.Length - 1]);
		}

		/// <summary>A jump and a double jump, then two touches while the leader is still in the air: it jumps once on landing.</summary>
		[Fact]
		public void TwoJumpTouchesInTheAir_JumpOnceOnLanding()
		{
			string output = new PlayerRun().PlayFromMainPage(ToStoryRun[0], ToStoryRun[1], ToStoryRun[2], "touch left", "touch left", "frames 3", "touch left", "touch left",
				"frames 30", "click PauseButton", "click MainButton");

			// Leaving through PauseButton and MainButton still sends story_end, which is where the
			// jump counts are read.
			string storyEnd = output.Substring(output.IndexOf("api/story_end"));
			Assert.Contains("\"Jumped\":2", storyEnd);
			Assert.Contains("\"Double_jumped\":1", storyEnd);
		}

		[Fact]
		public void StoryRun_RefusedForWantOfAp_ShowsTheGamesPopupAndStaysInTheMenus()
		{
			PlayerRun run = new PlayerRun();
			// With need 1, has 0, type ap, the popup asks for 1 more and the run's scene never
			// loads.
			run.Answers["story_start"] = "{\"common\":{\"status\":-8},\"params\":{\"need\":1,\"has\":0,\"type\":\"ap\"}}";
			string output = run.PlayFromMainPage(ToStoryRun[0], ToStoryRun[1], ToStoryRun[2], "show");

			Assert.Contains("羽があと1個必要です。", PlayerRun.LastScreen(output));
			Assert.Contains("MainPanel", PlayerRun.LastScreen(output));
			Assert.DoesNotContain("scene InGame loaded", output);
		}

		[Fact]
		public void RemainingRewards_OpenedWithCrystals_AfterTheBoxPicked()
		{
			string output = new PlayerRun().PlayFromMainPage(ToStoryRun[0], ToStoryRun[1], ToStoryRun[2], ToStoryRun[3],
				"click Box1", "show", "click OpenButton", "click Double/OkButton", "show");

			string[] shows = output.Split("scene OutGame\n");
			// Once Box1 is picked it shows its amount of 1, while Box2 stays closed with an
			// opening price of 5.
			Assert.Contains("Box1\n              Open\n                Amount \"1\"", shows[shows.Length - 2]);
			Assert.Contains("Box2\n              Closed", shows[shows.Length - 2]);
			Assert.Contains("Price \"5\"", shows[shows.Length - 2]);
			Assert.Contains("\"remain_rewards\":\"remain-6001\"", output.Substring(output.IndexOf("api/open_story_remain_rewards")));
			Assert.Contains("Box2\n              Open\n                Amount \"2\"", shows[shows.Length - 1]);
			Assert.Contains("Label \"報酬を受け取りました\"", shows[shows.Length - 1]);
		}

		[Fact]
		public void StoryRun_CountsOnlyTheStorysClearType_AndFailsAtTheRunsEnd()
		{
			PlayerRun run = new PlayerRun();
			// The replaced list holds one story whose clear type is Kills with value 30, so the
			// in-game label must read "Defeat 30 enemies".
			run.Answers["story_list"] = "{\"stories\":{\"story_001\":{\"story_id\":\"story_001\",\"title\":\"Slime Hunt\",\"story_type\":\"DEFAULT\",\"order\":1,"
				+ "\"stage_id\":\"Stage_Story\",\"clear\":{\"type\":\"Kills\",\"value\":30},\"clear_text\":\"Defeat {0} enemies\",\"penalty_text\":\"\",\"entrance_fee\":{\"ap\":1,\"money\":0}}}}";
			// With a story_end answer whose values are all zero, the run ends on the failed
			// result.
			run.Answers["story_end"] = "{\"clear_value\":0,\"penalty_value\":0,\"product_id\":\"\",\"remain_rewards\":\"\",\"score_info\":{\"total_score\":0,\"distance_score\":0,\"distance\":0,\"combo_score\":0}}";
			// The first show comes 600 frames in, mid-run, and after 6000 more the run has ended
			// at distance 2000.
			string output = run.PlayFromMainPage(ToStoryRun[0], ToStoryRun[1], ToStoryRun[2], "frames 600", "show", "frames 6000", "show");

			string running = output.Substring(output.IndexOf("scene InGame\n"));
			Assert.Contains("clearLabel \"Defeat 30 enemies\"", running.Substring(0, running.IndexOf("scene OutGame")));
			Assert.Contains("\"Distance\":2000.", output.Substring(output.IndexOf("api/story_end")));
			Assert.Contains("failedLabel \"失敗…\"", PlayerRun.LastScreen(output));
		}
	}
}
