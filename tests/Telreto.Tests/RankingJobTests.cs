/*
 * Checks last week's global ranking popup shown after login and the ranking caches kept in prefs.
 * The popup test inserts last week's results into the global_ranking answer, then checks rank,
 * badge, reward count and rival order on the first screen. The cache test stores both caches,
 * reads them back through a new CacheController and removes them one at a time.
 */
using System.Collections;
using System.IO;
using Telreto.FxR;
using Telreto.FxR.Cache;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The rankings job: last week's global ranking (GlobalRankingPopupPanel) after login, and the ranking caches in prefs.
	/// </summary>
	public class RankingJobTests
	{
		/// <summary>
		/// My score of 8400 sits below 12000 and 9100 and above 3000, which makes it third. The
		/// reward has cash 5.
		/// </summary>
		const string LastWeek = "\"weekly_global_ranking\": { \"my_score\": 8400, \"old_league_main_grade\": \"Bronze\", \"old_league_sub_grade\": \"C\", \"reward\": { \"cash\": 5 }, "
			+ "\"old_rivals\": [ { \"user_id\": \"r1\", \"score\": 9100, \"nickname\": \"Kuma\" }, { \"user_id\": \"r2\", \"score\": 3000, \"nickname\": \"Tora\" }, "
			+ "{ \"user_id\": \"r3\", \"score\": 12000, \"nickname\": \"Neko\" } ] }, ";

		[Fact]
		public void LastWeeksGlobalRanking_ListsTheRivalsInOrder()
		{
			PlayerRun run = new PlayerRun();
			// Inserts LastWeek just before the answer's rivals key.
			run.Answers["global_ranking"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "global_ranking.json")).Replace("\"rivals\"", LastWeek + "\"rivals\"");
			string output = run.PlayFromMainPage("show", "click CloseButton", "show");

			string[] shown = output.Split("scene OutGame\n");
			string popup = shown[1].Substring(shown[1].IndexOf("GlobalRankingPopupPanel"));
			Assert.Contains("MyRanking \"3\"", popup);
			Assert.Contains("BadgeInfo \"昇格!\"", popup);
			Assert.Contains("Count \"5\"", popup);
			int neko = popup.IndexOf("Nickname \"Neko\""), kuma = popup.IndexOf("Nickname \"Kuma\""), usagi = popup.IndexOf("Nickname \"Usagi\""), tora = popup.IndexOf("Nickname \"Tora\"");
			// Each index must be above 0, so a missing name fails. The names must run from the
			// highest score down, with Usagi, who is not in LastWeek, between Kuma and Tora.
			Assert.True(0 < neko && neko < kuma && kuma < usagi && usagi < tora);
			Assert.DoesNotContain("GlobalRankingPopupPanel", shown[2]);
		}

		[Fact]
		public void RankingCaches_ComeBackFromPrefsUntilRemoved()
		{
			// Each constructor call with a cache type and a table stores that table. The
			// parameterless constructor reads both back.
			new CacheController(typeof(GlobalRankingCache), new Hashtable { { "old_rivals", new ArrayList { "Kuma" } } });
			new CacheController(typeof(HellRankingCache), new Hashtable { { "hell_old_rivals", new ArrayList { "Tora" } } });

			CacheController loaded = new CacheController();
			Assert.Equal("Kuma", ((ArrayList)loaded.InstanceofGlobalRankingCache.GetCache()["old_rivals"])[0]);
			Assert.Equal("Tora", ((ArrayList)loaded.InstanceOfHellRankingCache.GetCache()["hell_old_rivals"])[0]);

			// Removing the global cache leaves the hell cache in place. The hell cache is removed
			// at the end, so later runs start without it.
			GlobalRankingCache.RemoveCache();
			Assert.Null(new CacheController().InstanceofGlobalRankingCache.GetCache());
			Assert.NotNull(new CacheController().InstanceOfHellRankingCache.GetCache());
			HellRankingCache.RemoveCache();
		}
	}
}
