using System.Collections;
using Telreto.FxR.Cache;
using Telreto.FxR.Util;
using UnityEngine;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>A game_end that failed is kept in the prefs and read back on the next start, to be sent again.</summary>
	public class GameEndCacheTests
	{
		[Fact]
		public void KeptResult_IsReadBackForTheResend_UntilRemoved()
		{
			FxRPlayerPrefs.SetString(FxRPlayerPrefs.USER_DID_KEY, "device-a");
			Hashtable result = new Hashtable();
			foreach (string key in new[] { "game_id", "score", "kill", "distance", "combo", "got_money", "berserk", "revival", "used_money" }) result[key] = 7L;
			result["score"] = 12345L;

			new GameEndCache(result);
			Hashtable kept = new GameEndCache().GetCache();
			GameEndCache.RemoveCache();

			Assert.Equal(12345L, kept["score"]);
			Assert.Equal(7L, kept["game_id"]);
			Assert.Null(new GameEndCache().GetCache());
			PlayerPrefs.DeleteAll();
		}
	}
}
