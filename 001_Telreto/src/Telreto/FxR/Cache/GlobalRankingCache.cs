/*
 * Stores one ranking Hashtable under a single key as the Base64 form of its UTF-8 MiniJSON text.
 * The parameterless constructor decodes it from storage, and the Hashtable constructor takes its
 * "global_ranking_cache" entry and saves it. GetCache returns the in-memory table only while the
 * stored key exists.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using Telreto.FxR.Util;

namespace Telreto.FxR.Cache {

	public class GlobalRankingCache {
		private const string GLOBAL_RANKING_CACHE_KEY = "GlobalRankingCache.global_ranking_cache";

		private bool isInited;
		private Hashtable globalRankingHashtable;

		public GlobalRankingCache() {
			this.Init();
		}

		/// <summary>
		/// A null argument saves nothing; a non-null one without the entry still calls SaveStatus
		/// with the field left null.
		/// </summary>
		public GlobalRankingCache(Hashtable caching) {
			if (caching != null) {
				if (caching["global_ranking_cache"] != null) {
					this.globalRankingHashtable = caching["global_ranking_cache"] as Hashtable;
				}
				this.SaveStatus();
			}
		}

		public static void RemoveCache() {
			if (FxRPlayerPrefs.HasKey(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY)) {
				FxRPlayerPrefs.DeleteKey(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY);
			}
		}

		private void Init() {
			if (this.isInited) {
				return;
			}
			this.isInited = true;
			if (FxRPlayerPrefs.HasKey(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY)) {
				this.globalRankingHashtable = MiniJSON.jsonDecode (Encoding.UTF8.GetString (Convert.FromBase64String (FxRPlayerPrefs.GetString (GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY)))) as Hashtable;
			}
		}

		private void SaveStatus() {
			FxRPlayerPrefs.SetString (GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY, Convert.ToBase64String (Encoding.UTF8.GetBytes (MiniJSON.jsonEncode (this.globalRankingHashtable))));
		}

		// **********************************
		// 
		// キャッシュを Hashtable に変換して取得する
		// 
		// **********************************
		public Hashtable GetCache()
		{
			// This checks storage rather than the field, so after RemoveCache it yields null even
			// though the object still holds its table.
			if (FxRPlayerPrefs.HasKey(GlobalRankingCache.GLOBAL_RANKING_CACHE_KEY)) {
				return this.globalRankingHashtable;
			}
			return null;
		}
	}
}
