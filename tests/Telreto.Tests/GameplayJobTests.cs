using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The gameplay jobs as a user runs them: from the main page's start button through the mode select
	/// and the ready popup to the runner (the InGame scene).
	/// </summary>
	public class GameplayJobTests
	{
		static readonly string[] ToReady = { "click NormalStartButton", "click NormalButton" };

		[Fact]
		public void GetSet_WithTooLittleAp_ShowsTheGamesPopupAndStaysInTheMenus()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["game_start"] = "{\"common\":{\"status\":-8},\"params\":{\"need\":1,\"has\":0,\"type\":\"ap\"}}";
			string output = run.PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "show");

			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("AlertPopupPanel", shown);
			Assert.Contains("羽があと1個必要です。", shown);
			Assert.DoesNotContain("scene InGame loaded", output);
		}

		[Fact]
		public void GetSet_StartsTheGameAndLoadsTheRunner()
		{
			string output = new PlayerRun().PlayFromMainPage(ToReady[0], ToReady[1], "click GetSetButton", "frames 30", "show");

			Assert.Contains("\"game_key\":", output.Substring(output.IndexOf("api/game_start")));
			Assert.Contains("scene InGame loaded", output);
			Assert.Contains("scene InGame\n", output.Substring(output.LastIndexOf("scene ")));
		}
	}
}
