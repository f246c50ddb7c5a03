using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The story mode's jobs as a user runs them: the Player against the server stand-in, from the main page.
	/// </summary>
	public class StoryJobTests
	{
		const string OpenStory = "click StoryStartButton";

		static string LastShow(string output)
		{
			return output.Substring(output.LastIndexOf("scene OutGame\n"));
		}

		[Fact]
		public void StoryList_ShowsTheStories_AndTheNextStartTakesItFromTheCache()
		{
			PlayerRun run = new PlayerRun();
			string shown = LastShow(run.PlayFromMainPage(OpenStory, "show"));

			Assert.Contains("StoryPopupPanel", shown);
			Assert.Contains("Title \"The First Road\"", shown);
			Assert.Contains("clearLabel \"Run 1000 m\"", shown);
			Assert.Contains("titleLabel \"Slime Hunt\"\n", shown.Substring(shown.IndexOf("lockIcon")));
			Assert.Contains("stateLabel \"3日\"", shown);

			string again = run.Play("click OkButton", "show");
			Assert.Contains("api/story_info", again);
			Assert.DoesNotContain("api/story_list", again);
			Assert.Contains("MainPanel", LastShow(again));
		}

		[Fact]
		public void Skip_PaysCrystals_ClearsTheStory_AndUnlocksTheNext()
		{
			string output = new PlayerRun().PlayFromMainPage(OpenStory, "click SkipButton", "show", "click Double/OkButton", "show");

			Assert.Contains("クリスタル10個を使ってこのストーリーをクリアしますか?", output);
			string shown = LastShow(output);
			Assert.Contains("\"story_id\":\"story_001\"", output.Substring(output.IndexOf("api/crystal_story_clear")));
			Assert.Contains("ストーリーをクリアしました。", shown);
			Assert.Contains("crystalLabel \"20\"", shown);
			Assert.DoesNotContain("lockIcon", shown);
			Assert.DoesNotContain("SkipButton", shown);
		}

		[Fact]
		public void Skip_RefusedByTheServerForWantOfCrystals_ShowsTheShortfall()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["crystal_story_clear"] = "{\"common\":{\"status\":-8,\"msg\":\"not enough\"},\"params\":{\"need\":10,\"has\":3,\"type\":\"cash\"}}";
			string shown = LastShow(run.PlayFromMainPage(OpenStory, "click SkipButton", "click Double/OkButton", "show"));

			Assert.Contains("クリスタルが7足りません。ショップへ移動しますか?", shown);
			Assert.Contains("crystalLabel \"30\"", shown);
			Assert.Contains("SkipButton", shown);
		}
	}
}
