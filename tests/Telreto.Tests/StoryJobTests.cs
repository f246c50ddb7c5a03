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
	}
}
