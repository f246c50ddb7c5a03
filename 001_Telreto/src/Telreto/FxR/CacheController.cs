/*
 * Builds and holds four cache objects: game end, iOS purchase, global ranking and hell ranking,
 * each exposed through a read-only property. The parameterless constructor loads all four, and
 * when one fails to construct it clears that cache's stored data and leaves its field null. The
 * second constructor builds only the cache whose type is passed, from the given table, and the
 * other three stay null. Callers should therefore expect any property to return null.
 */
using System;
using System.Collections;
using Telreto.FxR.Cache;

namespace Telreto.FxR
{
    public class CacheController
    {
        GameEndCache gameEndCache;
        iOSPurchaseCache iOSCache;
        GlobalRankingCache globalRankingCache;
        HellRankingCache hellRankingCache;

        /// <summary>
        /// Each cache gets its own try block, so one failing constructor does not stop the others
        /// from loading. A failed cache's field stays null after RemoveCache runs.
        /// </summary>
        public CacheController()
        {
            try
            {
                gameEndCache = new GameEndCache();
            }
            catch
            {
                GameEndCache.RemoveCache();
            }

            try
            {
                iOSCache = new iOSPurchaseCache();
            }
            catch
            {
                iOSPurchaseCache.RemoveCache();
            }

            try
            {
                globalRankingCache = new GlobalRankingCache();
            }
            catch
            {
                GlobalRankingCache.RemoveCache();
            }

            try
            {
                hellRankingCache = new HellRankingCache();
            }
            catch
            {
                HellRankingCache.RemoveCache();
            }
        }

        /// <summary>
        /// Only the field matching t is assigned, and a type that matches none of the four leaves
        /// every field null. The two ranking caches receive data nested under a single key, while
        /// the game end and iOS caches take data as is.
        /// </summary>
        public CacheController(Type t, Hashtable data)
        {
            if (t == typeof(GameEndCache))
            {
                gameEndCache = new GameEndCache(data);
            }
            else if (t == typeof(iOSPurchaseCache))
            {
                iOSCache = new iOSPurchaseCache(data);
            }
            else if (t == typeof(GlobalRankingCache))
            {
                globalRankingCache = new GlobalRankingCache(new Hashtable() { { "global_ranking_cache", data } });
            }
            else if (t == typeof(HellRankingCache))
            {
                hellRankingCache = new HellRankingCache(new Hashtable() { { "hell_ranking_cache", data } });
            }
        }

        /// <summary>
        /// Like the other three properties, this returns null when its cache was not built or
        /// failed to construct.
        /// </summary>
        public GameEndCache InstanceofGameEndCache
        {
            get
            {
                return gameEndCache;
            }
        }

        public iOSPurchaseCache InstanceofiOSCache
        {
            get
            {
                return iOSCache;
            }
        }

        public GlobalRankingCache InstanceofGlobalRankingCache
        {
            get
            {
                return globalRankingCache;
            }
        }

        public HellRankingCache InstanceOfHellRankingCache
        {
            get
            {
                return hellRankingCache;
            }
        }
    }
}
