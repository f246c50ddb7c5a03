/*
 * Plays tutorial flows from the main page through a PlayerRun, each with its own tutorial_info
 * answer naming what the account has cleared. With Ingame_Common cleared, the main page tooltips
 * show at once. With nothing cleared, the opening and the tutorial run come first. The tests then
 * play again on the same run to check that a cleared tutorial is neither shown nor sent again.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The tutorials as a new player meets them: the Player against the server stand-in, whose tutorial_info
	/// lists only what this account has done.
	/// </summary>
	public class TutorialJobTests
	{
		[Fact]
		public void MainPageTutorial_PointsAtTheStoryButton_IsSentOnce_AndNotShownAgain()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["tutorial_info"] = "{\"tutorial_clear\":[\"Ingame_Common\"]}";
			string output = run.PlayFromMainPage("show", "click NextButton", "show", "click NextButton", "show");

			// The last three pieces are the three shows, in order.
			string[] shows = output.Split("scene OutGame\n");
			Assert.Contains("TutorialTooltip\n          Label \"ようこそ!ここがメイン画面です。\"", shows[shows.Length - 3]);
			Assert.Contains("Label \"ストーリーに挑戦してみましょう。\"\n", shows[shows.Length - 2]);
			Assert.Contains("Arrow [tutorial_arrow]", shows[shows.Length - 2]);
			Assert.Contains("StoryPopupPanel", shows[shows.Length - 1]);
			Assert.Contains("\"tutorial_ids\":[\"Main_Story\"]", output);

			// This continues the same session, so the cleared Main_Story must bring no tooltip and
			// no new tutorial_clear request.
			string again = run.Play("click OkButton", "show");
			Assert.DoesNotContain("TutorialTooltip", again);
			Assert.DoesNotContain("api/tutorial_clear", again);
		}

		[Fact]
		public void MainPageOpenedAgainDuringItsTutorial_ShowsTheTooltipOnce()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["tutorial_info"] = "{\"tutorial_clear\":[\"Ingame_Common\"]}";
			// Going to the forge and back home reopens the main page mid-tutorial, and the tooltip
			// must appear once, not stacked.
			string output = run.PlayFromMainPage("click ForgeButton", "click HomeButton", "show");

			Assert.Single(Regex.Matches(PlayerRun.LastScreen(output), "TutorialTooltip\n"));
		}

		[Fact]
		public void Opening_ThenTheTutorialRun_WaitsForJumpAndAttack_SendsTutorialClear_AndReachesTheMainPage()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["tutorial_info"] = "{\"tutorial_clear\":[]}";
			string output = run.PlayFromMainPage("click ImageItem(Clone)", "show", "click SkipButton", "frames 300", "show", "touch left", "frames 150", "show",
				"touch right", "frames 300", "click PauseButton", "click MainButton", "click CloseButton", "show");

			// Splitting on any scene line, InGame or OutGame, separates the opening, the in-run
			// screens and the final main page.
			string[] shows = Regex.Split(output, "\nscene \\w+\n");
			Assert.Contains("OpeningPanel", shows[shows.Length - 4]);
			Assert.Contains("ImagePopupPanel\n          SkipButton\n            Label \"次へ\"", shows[shows.Length - 4]);
			// The opening's image item must be active when clicked, or the output reports it
			// missing.
			Assert.DoesNotContain("no active object 'ImageItem(Clone)'", output);
			Assert.Contains("Dialogue\n      Label \"画面の左側をタッチしてジャンプ!\"", shows[shows.Length - 3]);
			Assert.Contains("Dialogue\n      Label \"画面の右側をタッチして攻撃!\"", shows[shows.Length - 2]);
			// The Ingame_Common clear goes out with game_end.
			Assert.Contains("\"tutorial_ids\":[\"Ingame_Common\"]", output.Substring(output.IndexOf("api/game_end")));
			Assert.Contains("MainPanel", shows[shows.Length - 1]);

			string again = run.Play("click OkButton", "show");
			Assert.DoesNotContain("OpeningPanel", again);
			Assert.Contains("MainPanel", again.Substring(again.LastIndexOf("scene OutGame\n")));
		}
	}
}
