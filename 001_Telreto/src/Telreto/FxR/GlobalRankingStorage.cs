/*
 * Tracks the player's weekly global league: the rival list, main and sub grade, a locally computed
 * rank, the weekly reward and two countdowns. Init subscribes four handlers to API cache keys and
 * replays any stored GlobalRankingCache table through the session and reward handlers. Outside the
 * game scene, for players whose privacy is Everyone, Update subtracts wall-clock seconds from the
 * weekly countdown and the list refresh countdown. On the main screen, when either one reaches
 * zero, ResetRanking sends the "global_ranking" request; _isApiCalling allows only one such
 * request at a time. Events tell listeners when the period, grades, rankings, reward or sleep
 * state change.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Cache;
using Telreto.FxR.Common;
using Telreto.FxR.GUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public interface ISupportGlobalRankingMapper
    {
        void OnCheckVersion();
        void OnCacheFail();
    }

    public class GlobalRankingStorage : StorageBase
    {
        public event Action GlobalRankingPeriodChanged;
        public event Action GlobalRankingChanged;
        public event Action GradeChanged;
        public event Action SubgradeChanged;
        public event Action GlobalRankingRewardChanged;
        public event Action GlobalRankingSleeped;

        /// <summary>
        /// 604800 seconds is seven days; the weekly countdown restarts from this value when it runs
        /// out locally.
        /// </summary>
        private const double GLOBAL_RANKING_ITERATION_DEFAULT = 604800.0;
        [SerializeField]
        private double _global_ranking_iteration = GLOBAL_RANKING_ITERATION_DEFAULT;
        /// <summary>
        /// 600 seconds is ten minutes between forced list refreshes.
        /// </summary>
        private const double GLOBAL_LIST_FORCE_RESET_DEFAULT = 600.0;
        [SerializeField]
        private double _global_list_force_reset = GLOBAL_LIST_FORCE_RESET_DEFAULT;
        /// <summary>
        /// A negative value means Update has not run yet, so the first delta is 0 instead of the
        /// whole Unix time.
        /// </summary>
        private double _lastUpdatedTime = -1.0;

        public enum LeagueMainGrade { Bronze = 0, Silver = 3, Gold = 6, Platinum = 9, Diamond = 12 };
        public enum LeagueSubgrade { C = 0, B = 1, A = 2 };
        private LeagueMainGrade user_league_grade;
        private LeagueSubgrade user_league_subgrade;
        private int user_league_ranking;

        /// <summary>
        /// The countdown value when GlobalRankingPeriodChanged last fired; it limits that event to
        /// changes of more than one second.
        /// </summary>
        private double _previousCallbackValue;
        /// <summary>
        /// Set while a global_ranking request is in flight and cleared in both the success and the
        /// error callback; ResetRanking and ForceToResetRanking do nothing while it is set.
        /// </summary>
        private bool _isApiCalling;
        private bool _isRefreshList;

        private List<LeagueMate> globalLeagueList = new List<LeagueMate>();

        private WeeklyGlobalRankingReward global_ranking_reward;

        /// <summary>
        /// Parsed from the cache; a value that cannot be parsed becomes Self.
        /// </summary>
        private UserDataStorage.PrivacyType privacy_type; // 현재 가지고 있는 privacy_type

        private bool testInit;

        public LeagueMainGrade UserLeagueGrade { get { return user_league_grade; } }
        public LeagueSubgrade UserLeagueSubgrade { get { return user_league_subgrade; } }
        public int UserLeagueRanking { get { return user_league_ranking; } }
        public double RestOfIteration { get { return _global_ranking_iteration; } }
        public List<LeagueMate> GlobalLeagueList { get { return globalLeagueList; } }
        /// <summary>
        /// Null until a weekly reward has been parsed, and again after RemoveGlobalRankingReward.
        /// </summary>
        public List<LeagueMate> OldGlobalLeagueList
        {
            get
            {
                if (global_ranking_reward != null)
                {
                    return global_ranking_reward.OldRivalList;
                }

                return null;
            }
        }

        public WeeklyGlobalRankingReward GlobalRankingReward { get { return global_ranking_reward; } }

        /// <summary>
        /// Compares the privacy type last seen in the cache with the user's current one; it reports
        /// true when UserDataStorage is missing.
        /// </summary>
        public bool IsPrivacyTypeChanged
        {
            get
            {
                if (ModelManager.Instance.UserDataStorage != null)
                {
                    return !(ModelManager.Instance.UserDataStorage.Privacy_type == privacy_type);
                }
                else
                {
                    return true;
                }
            }
        }

        private bool _check_sleeped = false;
        public bool CheckSleeped { get { return _check_sleeped; } set { _check_sleeped = value; } }

        /// <summary>
        /// LoadRewardCache runs after the handlers are registered, so stored rivals, grades and
        /// reward are in place before any new server data arrives.
        /// </summary>
        public override void Init()
        {
            base.Init();
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Register(this.OnSessionChanged, new string[] { "rivals", "global_ranking_iteration", "rest_of_global_ranking_iteration" ,"league_main_grade","league_sub_grade"});
            cache.Register(this.OnRankingDataChanged, new string[] { "global_ranking_dirty","score" });
            cache.Register(this.OnWeeklyRankingRewardChanged, new string[] { "weekly_global_ranking", "old_rivals" });
            cache.Register(this.OnPrivacyTypeChanged, new string[] { "privacy_type" });

            LoadRewardCache();
            Debug.Log("GlobalRankingStorage => Init)");
        }

        public void OnDestroy()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            if (ApiManager.Instance != null)
            {
                cache.Unregister(this.OnSessionChanged);
                cache.Unregister(this.OnRankingDataChanged);
                cache.Unregister(this.OnWeeklyRankingRewardChanged);
                cache.Unregister(this.OnPrivacyTypeChanged);
            }
        }

        /// <summary>
        /// Counts down the weekly and list timers using wall-clock seconds, skipped in game and for
        /// players whose privacy is not Everyone.
        /// </summary>
        private void Update()
        {
            if (SceneLoadManager.Instance.IsInGameLoaded)
            {
                //게임안에서는 아래 로직을 타지 않도록함.
                return;
            }
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                _global_ranking_iteration = 0;
            }

            // The delta is measured in Unix seconds, not frame time. For example, a last time of
            // 1000 and a current time of 1060 subtract 60 from both countdowns. Because
            // _lastUpdatedTime is not updated during gameplay, the first frame back outside the
            // game subtracts the whole time spent in game.
            double currentTime = TimeUtil.UnixTimeNow();
            if (_lastUpdatedTime < 0)
            {
                _lastUpdatedTime = currentTime;
            }
            var deltaTime = currentTime - _lastUpdatedTime;
            _lastUpdatedTime = currentTime;

            // Both countdowns, and the refreshes they trigger, run only for players whose privacy
            // type is Everyone.
            if (ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Everyone)
            {
                ResetGlobalRanking(deltaTime);
                RefreshRankingListInfo(deltaTime);
            }
        }

        private void OnSessionChanged(Hashtable previous, Hashtable changed)
        {
            RefreshRankingData(changed);
        }

        private void OnRankingDataChanged(Hashtable previous, Hashtable changed)
        {
            // The dirty flag must be stored as a bool; when it is true, a new list fetch is
            // requested.
            if (changed.ContainsKey("global_ranking_dirty") && (bool)changed["global_ranking_dirty"])
            {
                ResetRanking();
            }

            // score가 바뀔 때는 매번 체크해서 local ranking을 계산한다.
            RefreshUserLeagueRanking();
        }

        private void OnWeeklyRankingRewardChanged(Hashtable previous, Hashtable changed)
        {
            // The reward object is only rebuilt when weekly_global_ranking is present; a change to
            // old_rivals alone still passes the table to CacheController.
            RefreshRankingReward(changed, changed.ContainsKey("weekly_global_ranking"));
        }

        private void OnPrivacyTypeChanged(Hashtable previous, Hashtable changed)
        {
            if (changed.ContainsKey("privacy_type"))
            {
                privacy_type = EnumParser.Parse(changed["privacy_type"] as string, UserDataStorage.PrivacyType.Self);
            }
        }

        /// <summary>
        /// Rank is one plus the number of mates strictly ahead: a higher score, or an equal score
        /// with a UserId that string.Compare orders after the user's. For example, a user with 500
        /// points and id "b" against mates with 700, 500 "c" and 500 "a" has two ahead and gets
        /// rank 3. An entry for the user itself is not counted, because its score is equal and the
        /// ids compare equal.
        /// </summary>
        private void RefreshUserLeagueRanking()
        {
            UserDataStorage userData = ModelManager.Instance.UserDataStorage;
            if(userData != null)
            {
                // FindAll is left with an empty list when no mate is ahead, so the rank becomes 1.
                var better = globalLeagueList.FindAll(lm =>
                    { 
                        if (lm.Score > userData.Score)
                        {
                            return true;
                        }
                        if (lm.Score == userData.Score && string.Compare(lm.UserId, userData.UserId) > 0)
                        {
                            return true;
                        }
                        return false;
                    });
                user_league_ranking = better.Count + 1;
            }
        }

        /// <summary>
        /// Each key is handled on its own, and any subset may be present. rivals replaces the whole
        /// list and recomputes the rank. GlobalRankingChanged fires at the end of every call, even
        /// when no known key matched.
        /// </summary>
        private void RefreshRankingData(Hashtable changed)
        {
            if (changed.ContainsKey("rivals"))
            {
                ArrayList rivals_info = changed["rivals"] as ArrayList;
                globalLeagueList.Clear();
                foreach (Hashtable tb in rivals_info)
                {
                    globalLeagueList.Add(new LeagueMate(tb));
                }
                RefreshUserLeagueRanking();
            }
            if (changed.ContainsKey("rest_of_global_ranking_iteration"))
            {
                // The server's remaining time replaces the local countdown and resets the
                // one-second event baseline through OnGlobalRankingPeriodChanged.
                _global_ranking_iteration = (double)changed["rest_of_global_ranking_iteration"];
                OnGlobalRankingPeriodChanged();
            }
            if (changed.ContainsKey("league_main_grade"))
            {
                // Unknown grade strings fall back to Bronze and C.
                user_league_grade = EnumParser.Parse(changed["league_main_grade"] as string,LeagueMainGrade.Bronze);
                if (GradeChanged != null)
                {
                    GradeChanged();
                }
            }
            if (changed.ContainsKey("league_sub_grade"))
            {
                user_league_subgrade = EnumParser.Parse(changed["league_sub_grade"] as string, LeagueSubgrade.C);
                if (SubgradeChanged != null)
                {
                    SubgradeChanged();
                }
            }
            if (changed.ContainsKey("check_sleeped"))
            {
                _check_sleeped = (bool)changed["check_sleeped"];
                if (GlobalRankingSleeped != null)
                {
                    GlobalRankingSleeped();
                }
            }
            if (GlobalRankingChanged != null)
            {
                GlobalRankingChanged();
            }

        }

        /// <summary>
        /// The countdown drops on every call, but the reset and the period event only happen while
        /// the main screen has focus. A period that ran out elsewhere is therefore handled on the
        /// first frame back on main. The event fires once the value has moved more than one second
        /// from the last fired value, for example from 3600 to 3598.9.
        /// </summary>
        private void ResetGlobalRanking(double deltaTime)
        {
            _global_ranking_iteration -= deltaTime;

            if (GUIController.Instance != null && GUIController.Instance.IsFocusing == GUIController.FocusTo.Main)
            {
                if (_global_ranking_iteration <= 0)
                {
                    //랭킹이 초기화 되야할 타이밍
                    _global_ranking_iteration = GLOBAL_RANKING_ITERATION_DEFAULT;
                    ResetRanking();
                }

                if(Math.Abs(_global_ranking_iteration - _previousCallbackValue) > 1)
                {
                    OnGlobalRankingPeriodChanged();
                }
            }
        }

        /// <summary>
        /// Works like the weekly countdown, but with the ten-minute interval and no event; it only
        /// triggers ResetRanking on the main screen.
        /// </summary>
        private void RefreshRankingListInfo(double deltaTime)
        {
            _global_list_force_reset -= deltaTime;

            if (GUIController.Instance != null && GUIController.Instance.IsFocusing == GUIController.FocusTo.Main)
            {
                //강제 리스트 갱신로직
                if (_global_list_force_reset <= 0)
                {
                    _global_list_force_reset = GLOBAL_LIST_FORCE_RESET_DEFAULT;
                    ResetRanking();
                }
            }
        }

        private void RefreshRankingReward(Hashtable changed, bool isContainReward)
        {
            if (isContainReward)
            {
                global_ranking_reward = new WeeklyGlobalRankingReward(changed["weekly_global_ranking"] as Hashtable);
            }

            CacheController cacheController = new CacheController(typeof(GlobalRankingCache),changed);

            if (GlobalRankingRewardChanged != null && isContainReward)
            {
                GlobalRankingRewardChanged();
            }
        }

        /// <summary>
        /// True only when GlobalRankingCache currently holds a table.
        /// </summary>
        public bool IsCacheValid()
        {
            CacheController cacheController = new CacheController();

            if(cacheController.InstanceofGlobalRankingCache.GetCache() == null)
            {
                return false;
            }
            return true;
        }

        private void RemoveGlobalRankingCache()
        {
            GlobalRankingCache.RemoveCache();
        }

        /// <summary>
        /// Clears the in-memory reward, so OldGlobalLeagueList returns null, and also removes the
        /// stored cache.
        /// </summary>
        public void RemoveGlobalRankingReward()
        {
            this.global_ranking_reward = null;
            RemoveGlobalRankingCache();
        }

        /// <summary>
        /// The same stored table goes through both handlers with a null previous table; neither
        /// handler reads previous.
        /// </summary>
        private void LoadRewardCache()
        {
            CacheController cacheController = new CacheController();

            if (cacheController.InstanceofGlobalRankingCache.GetCache() == null)
            {
                return;
            }

            OnSessionChanged(null, cacheController.InstanceofGlobalRankingCache.GetCache());
            OnWeeklyRankingRewardChanged(null, cacheController.InstanceofGlobalRankingCache.GetCache());
        }

        /// <summary>
        /// Nothing is sent when user data is missing or a request is already in flight. Each send
        /// restarts the ten-minute list timer, so a refresh triggered by the dirty flag or the
        /// weekly reset delays the next timed one.
        /// </summary>
        private void ResetRanking()
        {
            if (ModelManager.Instance.UserDataStorage != null && !_isApiCalling)
            {
                Hashtable form = new Hashtable();
                form.Add("nickname", ModelManager.Instance.UserDataStorage.Nickname);
                form.Add("profile_image", ModelManager.Instance.UserDataStorage.ProfileImageUrl);
                _isApiCalling = true;
                _global_list_force_reset = GLOBAL_LIST_FORCE_RESET_DEFAULT;
                ApiManager.Instance.CallApi("global_ranking", form,
                    (datas) =>
                    {
                        // The flag clears on success and on error, so a later ranking request can
                        // be sent after a failure.
                        _isApiCalling = false;
                    },
                    (code, msg, param) =>
                    {
                        _isApiCalling = false;
                        Debug.LogWarning("GlobalRankingStorage => global_ranking failed: " + code + " " + msg);
                    });
            }
        }

        /// <summary>
        /// Chains the requests: the hell ranking request runs first and, when it succeeds, the
        /// global ranking follows. When it fails, all popups close and the error handler runs.
        /// </summary>
        private void ResetAllRanking()
        {
            if (ModelManager.Instance.HellRankingStorage != null)
            {
                ModelManager.Instance.HellRankingStorage.CallHellRanking(() =>
                {
                    ResetRanking();
                }, (code, msg, param) =>
                {
                    GUIController.Instance.CloseEntityAllPopups();
                    ErrorHandleUtil.HandleApiError(code,msg,param);
                });
            }
        }

        /// <summary>
        /// Sends the same request as ResetRanking, but shows the "ChangeNick.Success" alert on
        /// success and routes errors to ErrorHandleUtil, closing popups in both cases. While
        /// another request is in flight, the call does nothing and shows nothing.
        /// </summary>
        public void ForceToResetRanking()
        {
            if (ModelManager.Instance.UserDataStorage != null && !_isApiCalling)
            {
                Hashtable form = new Hashtable();
                form.Add("nickname", ModelManager.Instance.UserDataStorage.Nickname);
                form.Add("profile_image", ModelManager.Instance.UserDataStorage.ProfileImageUrl);
                _isApiCalling = true;
                _global_list_force_reset = GLOBAL_LIST_FORCE_RESET_DEFAULT;
                ApiManager.Instance.CallApi("global_ranking", form,
                    (datas) =>
                    {
                        _isApiCalling = false;
                        GUIController.Instance.CloseEntityAllPopups();
                        PopupUtil.ShowAlertPopupTextKey("ChangeNick.Success");
                    },
                    (code, msg, param) =>
                    {
                        _isApiCalling = false;
                        GUIController.Instance.CloseEntityAllPopups();
                        ErrorHandleUtil.HandleApiError(code, msg, param);
                    });
            }
        }

        protected virtual void OnGlobalRankingPeriodChanged()
        {
            // Global ranking period changed.
            if (GlobalRankingPeriodChanged != null)
            {
                GlobalRankingPeriodChanged();
            }
            // Storing the current value here is the baseline for the more-than-one-second check in
            // ResetGlobalRanking.
            _previousCallbackValue = _global_ranking_iteration;
        }

        /// <summary>
        /// Representor of leagure mate.     
        /// </summary>
        [Serializable]
        public class LeagueMate
        {
            private string user_id;
            private long score;
            private string nickname;
            private string profile_image;
            private string leader_hero_id;
            /// <summary>
            /// Expects a nested leader.character.id table; the score arrives as a double and is
            /// cast to long.
            /// </summary>
            public LeagueMate(Hashtable info)
            {
                user_id = info["user_id"] as string;
                score = (long)(double)info["score"];
                nickname = info["nickname"] as string;
                profile_image = info["profile_image"] as string;
                Hashtable leader = info["leader"] as Hashtable;
                Hashtable character = leader["character"] as Hashtable;
                leader_hero_id = character["id"] as string;
            }

            /// <summary>
            /// Used for old rivals, whose data has no leader, so LeaderHeroID is empty.
            /// </summary>
            public LeagueMate(string user_id, long score, string nickname, string profile_image)
            {
                this.user_id = user_id;
                this.score = score;
                this.nickname = nickname;
                this.profile_image = profile_image;
                this.leader_hero_id = string.Empty;
            }

            public string UserId { get { return user_id; } }
            public long Score { get { return score; } set { score = value; } }
            public string Nickname { get { return nickname; } }
            public string ProfileImageURL { get { return profile_image; } }

            public string LeaderHeroID { get { return leader_hero_id; } }

            public override string ToString()
            {
                return user_id + " : " + score + " : " + nickname;
            }
        }
        /// <summary>
        /// Container of global ranking reward.
        /// </summary>
        [Serializable]
        public class WeeklyGlobalRankingReward
        {
            private long my_score;
            private LeagueMainGrade old_league_main_grade;
            private LeagueSubgrade old_league_sub_grade;
            private List<LeagueMate> old_rival_list;
            private Dictionary<AwardTypeEnum, int> rewards = new Dictionary<AwardTypeEnum, int>();
            /// <summary>
            /// Each field is read only when its key is present; a missing key leaves a default:
            /// score 0, Bronze, C, or a null old rival list.
            /// </summary>
            public WeeklyGlobalRankingReward(Hashtable data)
            {
                if (data != null)
                {
                    if (data["my_score"] != null)
                    {
                        my_score = (long)(double)data["my_score"];
                    }
                    if (data["old_league_main_grade"] != null)
                    {
                        old_league_main_grade = EnumParser.Parse(data["old_league_main_grade"] as string, LeagueMainGrade.Bronze);
                    }

                    if (data["old_league_sub_grade"] != null)
                    {
                        old_league_sub_grade = EnumParser.Parse(data["old_league_sub_grade"] as string, LeagueSubgrade.C);
                    }

                    if (data["old_rivals"] != null)
                    {
                        ArrayList old_rivals_info = data["old_rivals"] as ArrayList;
                        old_rival_list = new List<LeagueMate>();
                        foreach (Hashtable tb in old_rivals_info)
                        {
                            old_rival_list.Add(new LeagueMate(tb["user_id"] as string, (long)((double)tb["score"]), tb["nickname"] as string, tb["profile_image"] as string));
                        }
                    }

                    // Reward keys are parsed to AwardTypeEnum, with None for unknown names. When
                    // two keys map to the same type, the larger count is kept. For example,
                    // unknown keys with counts 3 and 5 leave None at 5.
                    if (data["reward"] != null)
                    {
                        Hashtable rewardsRaw = data["reward"] as Hashtable;
                        foreach (var key in rewardsRaw.Keys)
                        {
                            var type = EnumParser.Parse(key as string, AwardTypeEnum.None);
                            var count = (int)((double)rewardsRaw[key]);
                            if (rewards.ContainsKey(type))
                            {
                                if (rewards[type] < count)
                                {
                                    rewards[type] = count;
                                }
                            }
                            else
                            {
                                rewards.Add(type, count);
                            }
                        }
                    }
                }
            }

            public Dictionary<AwardTypeEnum, int> Rewards { get { return this.rewards; } }
            public long Score { get { return my_score; } }
            public LeagueMainGrade OldLeagueGrade { get { return old_league_main_grade; } }

            public LeagueSubgrade OldLeagueSubGrade { get { return old_league_sub_grade; } }
            public List<LeagueMate> OldRivalList { get { return old_rival_list; } }
        }
    }
}
