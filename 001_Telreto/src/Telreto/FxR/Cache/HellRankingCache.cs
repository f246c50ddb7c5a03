/*
 * Persists the hell ranking Hashtable as a single FxRPlayerPrefs string built from MiniJSON text,
 * then UTF-8 bytes, then Base64. The parameterless constructor reverses that chain when loading,
 * and the Hashtable constructor reads "hell_ranking_cache" and writes it. GetCache returns the
 * held table only while the key is stored.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using Telreto.FxR.Util;

namespace Telreto.FxR.Cache {

	public class HellRankingCache {
		private const string HELL_RANKING_CACHE_KEY = "HellRankingCache.hell_ranking_cache";

		private bool isInited;
		private Hashtable hellRankingHashtable;

		public HellRankingCache() {
			this.Init();
		}

		/// <summary>
		/// A null argument writes nothing; otherwise SaveStatus runs even if the entry is missing.
		/// </summary>
		public HellRankingCache(Hashtable caching) {
			if (caching != null) {
				if (caching["hell_ranking_cache"] != null) {
					this.hellRankingHashtable = caching["hell_ranking_cache"] as Hashtable;
				}
				this.SaveStatus();
			}
		}

		public static void RemoveCache() {
			if (FxRPlayerPrefs.HasKey(HellRankingCache.HELL_RANKING_CACHE_KEY)) {
				FxRPlayerPrefs.DeleteKey(HellRankingCache.HELL_RANKING_CACHE_KEY);
			}
		}

		private void Init() {
			if (this.isInited) {
				return;
			}
			this.isInited = true;
			if (FxRPlayerPrefs.HasKey(HellRankingCache.HELL_RANKING_CACHE_KEY)) {
				// A decoded value that is not a Hashtable becomes null through the as cast.
				this.hellRankingHashtable = MiniJSON.jsonDecode (Encoding.UTF8.GetString (Convert.FromBase64String (FxRPlayerPrefs.GetString (HellRankingCache.HELL_RANKING_CACHE_KEY)))) as Hashtable;
			}
		}

		private void SaveStatus() {
			FxRPlayerPrefs.SetString (HellRankingCache.HELL_RANKING_CACHE_KEY, Convert.ToBase64String (Encoding.UTF8.GetBytes (MiniJSON.jsonEncode (this.hellRankingHashtable))));
		}

		// **********************************
		// 
		// キャッシュを Hashtable に変換して取得する
		// 
		// **********************************
		public Hashtable GetCache()
		{
			if (FxRPlayerPrefs.HasKey(HellRankingCache.HELL_RANKING_CACHE_KEY)) {
				return this.hellRankingHashtable;
			}
			return null;
		}
	}
}
