/*
 * Tracks the player's standing in the hell ranking league. A key-value data cache feeds it through
 * three handlers that are registered in Init and dropped in OnDestroy. Those handlers rebuild the
 * rival list, grade, subgrade, remaining period and weekly reward, and raise a matching event for
 * each. Update turns wall-clock time into two countdowns; while the main screen has focus, either
 * countdown reaching zero calls the hell_ranking API through CallHellRanking. The user's rank is
 * worked out locally from the rival list and the user's score. Init also replays a stored reward
 * table through the same handlers, so state and events exist before new server data arrives.
 */
using System.Collections;
using System.Collections.Generic;

using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Cache;
using Telreto.FxR.GUI;

using UnityEngine;

namespace Telreto.FxR
{
    public class HellRankingStorage : StorageBase
    {
        /// <summary>
        /// 604800 seconds, which is seven days. It is used as the starting length of the ranking
        /// period and as the value the countdown restarts from when it runs out.
        /// </summary>
        const double HELL_RANKING_ITERATION_DEFAULT = 60 * 60 * 24 * 7;
        
        [SerializeField]
        double _hell_ranking_iteration = HELL_RANKING_ITERATION_DEFAULT;
        /// <summary>
        /// A value of -1 means no tick has been seen yet, so the first Update measures a delta of
        /// zero instead of the whole Unix time.
        /// </summary>
        double _lastUpdatedTime = -1;
        /// <summary>
        /// 600 seconds. While the main screen has focus, the rival list is requested again at this
        /// interval.
        /// </summary>
        const double HELL_LIST_FORCE_RESET_DEFAULT = 60 * 10;
        List<GlobalRankingStorage.LeagueMate> hellLeagueList = new List<GlobalRankingStorage.LeagueMate>();
        GlobalRankingStorage.LeagueMainGrade user_league_grade;
        GlobalRankingStorage.LeagueSubgrade user_league_subgrade;
        int user_league_ranking;

        double _hell_list_force_reset = HELL_LIST_FORCE_RESET_DEFAULT;
        /// <summary>
        /// The period value at the time listeners were last notified. ResetHellRanking compares
        /// against it to limit how often events are raised.
        /// </summary>
        double _previousCallbackValue = 0;
        /// <summary>
        /// Set while a hell_ranking request is in flight and cleared in both callbacks.
        /// CallHellRanking ignores calls that arrive while it is set.
        /// </summary>
        bool _isApiCalling = false;
        bool _isRefreshList = false;

        GlobalRankingStorage.WeeklyGlobalRankingReward hell_ranking_reward;
        
        bool testInit;
        
        bool _check_sleeped = false;

        // event
        public event System.Action HellRankingPeriodChanged;
        public event System.Action HellRankingChanged;
        public event System.Action GradeChanged;
        public event System.Action SubgradeChanged;
        public event System.Action HellRankingRewardChanged;
        public event System.Action HellRankingSleeped;

        public GlobalRankingStorage.LeagueMainGrade UserLeagueGrade
        {
            get
            {
                return user_league_grade;
            }
        }
        public GlobalRankingStorage.LeagueSubgrade UserLeagueSubgrade
        {
            get
            {
                return user_league_subgrade;
            }
        }
        public int UserLeagueRanking
        {
            get
            {
                return user_league_ranking;
            }
        }
        /// <summary>
        /// Returns the seconds left in the period, not an iteration count.
        /// </summary>
        public double RestOfIteration
        {
            get
            {
                return _hell_ranking_iteration;
            }
        }

        public List<GlobalRankingStorage.LeagueMate> HellLeagueList
        {
            get { return hellLeagueList; }
        }

        /// <summary>
        /// Returns null until a weekly reward has been loaded, and again after
        /// RemoveHellRankingReward.
        /// </summary>
        public List<GlobalRankingStorage.LeagueMate> OldHellLeagueList
        {
            get
            {
                if (hell_ranking_reward != null)
                {
                    return hell_ranking_reward.OldRivalList;
                }

                return null;
            }
        }

        public GlobalRankingStorage.WeeklyGlobalRankingReward HellRankingReward
        {
            get
            {
                return hell_ranking_reward;
            }
        }
        
        public bool CheckSleeped
        {
            get
            {
                return _check_sleeped;
            }
            set
            {
                _check_sleeped = value;
            }
        }

        public override void Init()
        {
            base.Init();

            // register data cache
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            // Key names must match the server payload. RefreshRankingData reads
            // "check_sleeped", which is not in this list, so it is applied only when it
            // arrives in the same change set as a listed key, or from the cached reward table.
            cache.Register(OnSessionChanged, new[]
            {
                "hell_rivals"
                , "hell_ranking_iteration"
                , "rest_of_hell_ranking_iteration"
                , "hell_league_main_grade"
                , "hell_league_sub_grade"
            });
            cache.Register(OnRankingDataChanged, new[]
            {
                "hell_ranking_dirty"
                , "hell_score"
            });
            cache.Register(OnWeeklyRankingRewardChanged, new[]
            {
                "weekly_hell_ranking", "hell_old_rivals"
            });
            // Runs after the handlers are registered, because replaying the stored table goes
            // through those same handlers.
            LoadRewardCache();
            Debug.Log("HellRankingStorage => Init)");
        }

        /// <summary>
        /// Unregisters only when ApiManager.Instance is not null, so teardown that happens after
        /// the manager is gone does nothing.
        /// </summary>
        public void OnDestroy()
        {
            ApiManager apiManager = ApiManager.Instance;
            if (apiManager != null)
            {
                MemoryKeyValueCache cache = apiManager.Cache;
                cache.Unregister(OnSessionChanged);
                cache.Unregister(OnRankingDataChanged);
                cache.Unregister(OnWeeklyRankingRewardChanged);
            }
        }

        void OnSessionChanged(Hashtable previous, Hashtable changed)
        {
            RefreshRankingData(changed);
        }

        void OnRankingDataChanged(Hashtable previous, Hashtable changed)
        {
            // The dirty flag only causes a new request; the rank below is recomputed on every
            // call, for example when only hell_score changed.
            if (changed.ContainsKey("hell_ranking_dirty") && (bool)changed["hell_ranking_dirty"])
            {
                CallHellRanking(null, null);
            }

            // ranking changed
            RefreshUserLeagueRanking();
        }

        void OnWeeklyRankingRewardChanged(Hashtable previous, Hashtable changed)
        {
            // A change that carries only hell_old_rivals still reaches RefreshRankingReward, but
            // with false, so the reward object is not rebuilt and no event fires.
            RefreshRankingReward(changed, changed.ContainsKey("weekly_hell_ranking"));
        }

        /// <summary>
        /// The rank is 1 plus the number of rivals that rank above the user: a higher score, or an
        /// equal score with a UserId that compares greater. For example, with rivals at 100, 80
        /// ("c") and 50, and the user at 80 with id "b", two rivals count, so the rank is 3. The
        /// user's own entry has an equal score and id, so it never counts. With an empty list the
        /// rank is 1.
        /// </summary>
        void RefreshUserLeagueRanking()
        {
            UserDataStorage userData = ModelManager.Instance.UserDataStorage;
            if (userData != null)
            {
                List<GlobalRankingStorage.LeagueMate> filteredList = hellLeagueList.FindAll(lm =>
                {
                    if (lm.Score > userData.HellScore)
                    {
                        return true;
                    }
                    if (lm.Score == userData.HellScore && string.Compare(lm.UserId, userData.UserId) > 0)
                    {
                        return true;
                    }

                    return false;
                });
                user_league_ranking = filteredList.Count + 1;
            }
        }

        /// <summary>
        /// Each key present in the change set updates only its own field and event.
        /// HellRankingChanged fires on every call, even when no listed key is present.
        /// </summary>
        void RefreshRankingData(Hashtable changed)
        {
            if (changed.ContainsKey("hell_rivals"))
            {
                // league user list
                ArrayList users = changed["hell_rivals"] as ArrayList;
                // The list is replaced, not merged, so rivals missing from the new payload
                // disappear. The rank is then recomputed against the new list.
                hellLeagueList.Clear();
                foreach (var user in users)
                {
                    Hashtable userHashTable = user as Hashtable;
                    hellLeagueList.Add(new GlobalRankingStorage.LeagueMate(userHashTable));
                }

                RefreshUserLeagueRanking();
            }
            if (changed.ContainsKey("rest_of_hell_ranking_iteration"))
            {
                _hell_ranking_iteration = (double)changed["rest_of_hell_ranking_iteration"];
                // The server value resets the local countdown. OnHellRankingPeriodChanged also
                // records it as the last value listeners were notified of.
                OnHellRankingPeriodChanged();
            }
            if (changed.ContainsKey("hell_league_main_grade"))
            {
                // A missing or unparseable grade string falls back to Bronze, and the subgrade
                // below falls back to C.
                user_league_grade = EnumParser.Parse(changed["hell_league_main_grade"] as string, GlobalRankingStorage.LeagueMainGrade.Bronze);
                if (GradeChanged != null)
                {
                    GradeChanged();
                }
            }
            if (changed.ContainsKey("hell_league_sub_grade"))
            {
                user_league_subgrade = EnumParser.Parse(changed["hell_league_sub_grade"] as string, GlobalRankingStorage.LeagueSubgrade.C);
                if (SubgradeChanged != null)
                {
                    SubgradeChanged();
                }
            }
            if (changed.ContainsKey("check_sleeped"))
            {
                _check_sleeped = (bool)changed["check_sleeped"];
                if (HellRankingSleeped != null)
                {
                    HellRankingSleeped();
                }
            }
            if(HellRankingChanged != null)
            {
                HellRankingChanged();
            }
            

        }
        /// <summary>
        /// When the in-game scene is loaded, the early return also skips updating _lastUpdatedTime.
        /// The first tick after that therefore sees a delta covering the whole in-game time.
        /// </summary>
        public void Update()
        {
            if (SceneLoadManager.Instance.IsInGameLoaded)
            {
                // 인게임 진입 후에는, 더 이상 API 호출 되지 않도록
                return;
            }


            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                // Pressing the 2 key zeroes the countdown, so the next tick with main focus
                // restarts the period and requests the ranking.
                _hell_ranking_iteration = 0;
            }


            double curTime = TimeUtil.UnixTimeNow();
            if (_lastUpdatedTime < 0)
            {
                _lastUpdatedTime = curTime;
            }
            
            double deltaTime = curTime - _lastUpdatedTime;
            _lastUpdatedTime = curTime;

            // Both countdowns advance, and calls can be triggered, only when Privacy_type is 0.
            if (ModelManager.Instance.UserDataStorage.Privacy_type == 0)
            {
                ResetHellRanking(deltaTime);
                RefreshRankingListInfo(deltaTime);
            }
            
        }

        void ResetHellRanking(double deltaTime)
        {
            // The countdown drops even when the main screen has no focus. Only the reaction to it
            // is limited to main focus, so a period that ends off-screen is handled on the next
            // tick with focus.
            _hell_ranking_iteration -= deltaTime;

            if ((GUIController.Instance != null)
                && (GUIController.Instance.IsFocusing == GUIController.FocusTo.Main))
            {
                if (_hell_ranking_iteration <= 0)
                {
                    _hell_ranking_iteration = HELL_RANKING_ITERATION_DEFAULT;
                    CallHellRanking(null, null);
                }
              
                // Listeners are notified only when the value has moved more than one second since
                // the last notice. With small frame deltas this means about one event per second,
                // not one per frame.
                if  (System.Math.Abs(_hell_ranking_iteration - _previousCallbackValue) > 1)
                {
                    OnHellRankingPeriodChanged();
                }
                    
            }
        }

        void RefreshRankingListInfo(double deltaTime)
        {
            // The countdown decreases without focus, like the period countdown. A request is sent
            // at most once per 600-second cycle, and only when the main screen has focus.
            _hell_list_force_reset -= deltaTime;

            if ((GUIController.Instance != null)
            && (GUIController.Instance.IsFocusing == GUIController.FocusTo.Main))
            {
                if (_hell_list_force_reset <= 0)
                {
                    _hell_list_force_reset = HELL_LIST_FORCE_RESET_DEFAULT;
                    CallHellRanking(null, null);
                }
                   
            }
        }
       
        /// <summary>
        /// The reward object and its event depend on the weekly_hell_ranking key being present. The
        /// CacheController is built from the full change set either way.
        /// </summary>
        void RefreshRankingReward(Hashtable changed, bool isContainReward)
        {
            if (isContainReward)
            {
                hell_ranking_reward = new GlobalRankingStorage.WeeklyGlobalRankingReward(changed["weekly_hell_ranking"] as Hashtable);
            }

            CacheController cacheController = new CacheController(typeof(HellRankingCache), changed);
            
            if (HellRankingRewardChanged != null && isContainReward)
            {
                HellRankingRewardChanged();
            }
        }

        /// <summary>
        /// Returns true when the hell ranking cache holds a table, whatever that table contains.
        /// </summary>
        public bool IsCacheValid()
        {
            CacheController cacheController = new CacheController();
            
            if (cacheController.InstanceOfHellRankingCache.GetCache() == null)
            {
                return false;
            }

            return true;
        }

        void RemoveHellRankingCache()
        {
            HellRankingCache.RemoveCache();
        }

        /// <summary>
        /// Clears both the reward in memory and the stored copy, so the next Init has nothing to
        /// replay.
        /// </summary>
        public void RemoveHellRankingReward()
        {
            hell_ranking_reward = null;
            RemoveHellRankingCache();
                    
        }
        
         
        void LoadRewardCache()
        {
            CacheController cacheController = new CacheController();
            
            if (cacheController.InstanceOfHellRankingCache.GetCache() == null)
            {
                return;
            }
           
           // The stored table is passed as the change set to both handlers, so each one reads only
           // the keys that it recognizes.
           OnSessionChanged(null, cacheController.InstanceOfHellRankingCache.GetCache());
           OnWeeklyRankingRewardChanged(null, cacheController.InstanceOfHellRankingCache.GetCache());
            
          
        }



        /// <summary>
        /// Only nickname and profile image are sent, and the response data is not read here. If
        /// UserDataStorage is null or a call is already in flight, the request is dropped and
        /// neither callback runs.
        /// </summary>
        public void CallHellRanking(System.Action onSucceed, ApiManager.OnFailed onFailed)
        {
            if (ModelManager.Instance.UserDataStorage != null && !_isApiCalling)
            {
                Hashtable param = new Hashtable();
                param.Add("nickname", ModelManager.Instance.UserDataStorage.Nickname);
                param.Add("profile_image", ModelManager.Instance.UserDataStorage.ProfileImageUrl);
                _isApiCalling = true;
                ApiManager.Instance.CallApi("hell_ranking", param,
                    delegate (Hashtable data)
                    {
                        _isApiCalling = false;
                        if (onSucceed != null)
                        {
                            onSucceed();
                        }
                    },
                    delegate (int code, string msg, Hashtable param1)
                    {
                        _isApiCalling = false;
                        if (onFailed != null)
                        {
                            onFailed(code, msg, param1);
                        }
                    });
            }
        }


        protected virtual void OnHellRankingPeriodChanged()
        {
            if (HellRankingPeriodChanged != null)
            {
                HellRankingPeriodChanged();
            }

            // This is recorded after listeners run, so ResetHellRanking measures its one-second
            // threshold from the value that was last announced.
            _previousCallbackValue = _hell_ranking_iteration;
        }

     

     
    }
}
