/*
 * Plays from the main page with a login answer that carries a daily award, then checks the reward
 * popup on the first screen shown and its absence after it is dismissed and after a trip to the
 * forge and back home.
 */
using System.IO;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The daily reward job: RewardPopupPanel after login when the login answer holds today's daily_award.
	/// </summary>
	public class DailyRewardJobTests
	{
		const string Award = "\"daily_award\": { \"progress\": 2, \"is_beginner\": false, \"award_table\": { \"1\": { \"type\": \"money\", \"amount\": 100 }, "
			+ "\"2\": { \"type\": \"cash\", \"amount\": 1 }, \"3\": { \"type\": \"money\", \"amount\": 300 } } }, ";

		[Fact]
		public void TodaysReward_IsShownOnce()
		{
			PlayerRun run = new PlayerRun();
			// The award text ends with a comma and is spliced in just before the "nickname" key,
			// so it lands inside the login answer's object.
			run.Answers["login"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "login.json")).Replace("\"nickname\"", Award + "\"nickname\"");
			string output = run.PlayFromMainPage("show", "click OkButton", "show", "click ForgeButton", "click HomeButton", "show");

			// shown[1], shown[2] and shown[3] are the three screens printed by the three "show"
			// steps.
			string[] shown = output.Split("scene OutGame\n");
			Assert.Contains("Condition \"ログイン2日目\"", shown[1]);
			Assert.Contains("Award \"クリスタル 1をプレゼント!\"", shown[1]);
			Assert.Contains("Day2 [reward_day_bg_get]", shown[1]);
			Assert.Contains("Day3 [reward_day_bg]\n            Date \"3日目\"\n            Amount \"x300\"", shown[1]);
			Assert.DoesNotContain("RewardPopupPanel", shown[2]);
			Assert.Contains("MainPanel", shown[3]);
			Assert.DoesNotContain("RewardPopupPanel", shown[3]);
		}
	}
}
