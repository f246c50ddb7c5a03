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

			string[] shows = output.Split("scene OutGame\n");
			Assert.Contains("TutorialTooltip\n          Label \"ようこそ!ここがメイン画面です。\"", shows[shows.Length - 3]);
			Assert.Contains("Label \"ストーリーに挑戦してみましょう。\"\n", shows[shows.Length - 2]);
			Assert.Contains("Arrow [tutorial_arrow]", shows[shows.Length - 2]);
			Assert.Contains("StoryPopupPanel", shows[shows.Length - 1]);
			Assert.Contains("\"tutorial_ids\":[\"Main_Story\"]", output);

			string again = run.Play("click OkButton", "show");
			Assert.DoesNotContain("TutorialTooltip", again);
			Assert.DoesNotContain("api/tutorial_clear", again);
		}

		[Fact]
		public void Opening_ForANewPlayer_ShowsItsImages_ThenStartsTheTutorialRun()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["tutorial_info"] = "{\"tutorial_clear\":[]}";
			string output = run.PlayFromMainPage("show", "click SkipButton", "frames 30");

			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("OpeningPanel", shown);
			Assert.Contains("ImagePopupPanel\n          SkipButton\n            Label \"次へ\"", shown);
			Assert.DoesNotContain("MainPanel", shown);
			Assert.Contains("scene InGame loaded", output.Substring(output.IndexOf("api/game_start")));
		}
	}
}
