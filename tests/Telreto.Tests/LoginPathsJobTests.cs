using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The login's other paths, each as a user runs it: the Player against the server stand-in.
	/// </summary>
	public class LoginPathsJobTests
	{
		static string LastScreen(string output)
		{
			return output.Substring(output.LastIndexOf("scene OutGame\n"));
		}

		[Fact]
		public void ReturningPlayer_LogsInWithTheStoredAccount_TermsAgainOnlyWhenNewer()
		{
			PlayerRun run = new PlayerRun();
			run.PlayFromMainPage();
			string again = run.Play("click OkButton", "show");

			Assert.DoesNotContain("api/check_played", again);
			Assert.DoesNotContain("api/join_telreto", again);
			Assert.DoesNotContain("JpTermsPopupPanel", again);
			Assert.Contains("\"auth\":{\"token\":\"token-1001\",\"id\":\"1001\"}", again.Substring(again.IndexOf("api/login")));
			Assert.Contains("MainPanel", LastScreen(again));

			run.Answers["config"] = "{\"terms_ver\": 2}";
			Assert.Contains("JpTermsPopupPanel", LastScreen(run.Play("show")));
		}
	}
}
