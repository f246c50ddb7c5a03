/*
 * Keeps a fixed set of end-of-game counters as longs and persists them through FxRPlayerPrefs, one
 * key per field named "GameEndCache." plus the field name, with true passed as the extra flag on
 * every read and write. The parameterless constructor loads each stored field that exists and
 * passes CheckDecrytableAndDestroyIfCorrupted, and defaults game_id to NULL_GAMEID. The Hashtable
 * constructor copies the given values and writes them all back. GetCache returns a Hashtable only
 * when a game id is recorded and every field is present, and the static RemoveCache deletes the
 * stored keys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Util;

namespace Telreto.FxR.Cache
{
	public class GameEndCache
	{
		// ゲームをしていない時
		public const long NULL_GAMEID = -1;
		/// <summary>
		/// Index 0 must stay game_id, since isExist reads _LIST[0]. Each name is both a Hashtable
		/// key and, after the "GameEndCache." prefix, a storage key.
		/// </summary>
		private static string[] _LIST = {"game_id", "score", "kill", "distance", "combo", "got_money", "berserk", "revival", "used_money"};
		private bool isInited;
		private Dictionary<string, long> _CACHE = new Dictionary<string, long>();
		public GameEndCache()
		{
			this.Init();
		}

		/// <summary>
		/// Each non-null value must be a boxed long for the cast; a boxed int, for example, throws
		/// InvalidCastException.
		/// </summary>
		public GameEndCache(Hashtable caching)
		{
			for (int i = 0; i < GameEndCache._LIST.Length; i++)
			{
				if (caching[GameEndCache._LIST[i]] != null)
				{
					this._CACHE.Add(GameEndCache._LIST[i], (long)caching[GameEndCache._LIST[i]]);
				}
			}
			this.SaveStatus();
		}

		private void Init()
		{
			if (this.isInited)
			{
				return;
			}
			this.isInited = true;
			this._CACHE.Clear();
			for (int i = 0; i < GameEndCache._LIST.Length; i++)
			{
				if (FxRPlayerPrefs.HasKey("GameEndCache." + GameEndCache._LIST[i]) && FxRPlayerPrefs.CheckDecrytableAndDestroyIfCorrupted("GameEndCache." + GameEndCache._LIST[i]))
				{
					this._CACHE.Add(GameEndCache._LIST[i], long.Parse(FxRPlayerPrefs.GetString("GameEndCache." + GameEndCache._LIST[i], true)));
				}
				else
				{
					// Only game_id gets a default; other missing fields stay out of the
					// dictionary, and GetCache returns null when any is missing.
					if (GameEndCache._LIST[i] == "game_id")
					{
						this._CACHE.Add(GameEndCache._LIST[i], GameEndCache.NULL_GAMEID);
					}
				}
			}
		}

		/// <summary>
		/// Every listed name must already be in _CACHE, or the indexer throws KeyNotFoundException.
		/// </summary>
		private void SaveStatus()
		{
			for (int i = 0; i < GameEndCache._LIST.Length; i++)
			{
				FxRPlayerPrefs.SetString("GameEndCache." + GameEndCache._LIST[i], this._CACHE[GameEndCache._LIST[i]].ToString(), true);
			}
		}

        // **********************************
        // 
        // キャッシュを Hashtable に変換して取得する
        // 
        // **********************************
        public Hashtable GetCache()
		{
            if (this.isExist == false)
            {
                return null;
            }
			Hashtable hashtable = new Hashtable();
			// A single missing field makes the whole result null rather than a partial table.
			for (int i = 0; i < GameEndCache._LIST.Length; i++)
			{
				if (!this._CACHE.ContainsKey(GameEndCache._LIST[i]))
				{
					return null;
				}
				hashtable[GameEndCache._LIST[i]] = this._CACHE[GameEndCache._LIST[i]];
			}
			return hashtable;
		}

		// **********************************
		// 
		// 削除する
		// 
		// **********************************
		public static void RemoveCache()
		{
			for (int i = 0; i < GameEndCache._LIST.Length; i++)
			{
				if (FxRPlayerPrefs.HasKey("GameEndCache." + GameEndCache._LIST[i]))
				{
					FxRPlayerPrefs.DeleteKey("GameEndCache." + GameEndCache._LIST[i]);
				}
			}
		}

        private bool isExist
        {
            get
            {
                if (this._CACHE != null)
                {
                    if (this._CACHE[GameEndCache._LIST[0]] == GameEndCache.NULL_GAMEID)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
	}
}
