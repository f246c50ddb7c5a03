/*
 * Holds the daily quest set delivered through the API cache, records the progress that gameplay
 * reports, and sends that progress back to the server. The cache handler rebuilds a map from quest
 * key to QuestContainer and sets a countdown to the earliest quest due date. The StoreQuestObject
 * overloads pick the matching activated quests, write progress through StoreProgress, and queue
 * their keys in call_server via MakeSendServerList. Every frame, Update ticks the secure values;
 * outside the in-game scene it also uploads the queue in a coroutine and forces a quest reload
 * once the countdown expires while the quest screen has focus.
 */
namespace Telreto.FxR
{
    using Telreto.FxR.Api;
    using Telreto.FxR.Common;
    using Telreto.FxR.GUI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class QuestStorage : StorageBase
    {
        /// <summary>
        /// Last value received for "daily_quest_progress"; each change raises
        /// QuestProgressBarChanged.
        /// </summary>
        private int daily_quest_progress;
        private double _lastUpdatedTime = -1.0;
        /// <summary>
        /// Set while a forced quest reload is pending. It stays set when a reload still leaves the
        /// countdown expired, which blocks further reloads.
        /// </summary>
        private bool onChangeQuest;
        private Dictionary<string, QuestContainer> questStorage = new Dictionary<string, QuestContainer>();
        /// <summary>
        /// Keys of quests whose progress is waiting to be uploaded; the Contains checks in
        /// MakeSendServerList keep each key in the list at most once.
        /// </summary>
        private List<string> call_server = new List<string>();
        /// <summary>
        /// Seconds until the earliest non-zero due date, counted down by UpdateQuestList; only
        /// RefreshDailyQuest raises it again.
        /// </summary>
        private double questRefreshTimer = 9999.0;
        /// <summary>
        /// Countdown value at the last QuestRefreshTimeChanged. Starting at -1 makes the first
        /// UpdateQuestList notify, since 9999 minus -1 is far above 1.
        /// </summary>
        private double QuestTimeWhenCallbacked = -1.0;

        public event Action QuestListChanged;

        public event Action QuestProgressBarChanged;

        public event Action QuestRefreshTimeChanged;

        public override void Init()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            string[] names = new string[] { "quests", "daily_quest_progress" };
            cache.Register(new MemoryKeyValueCache.DataChanged(this.OnApiDailyQuestChanged), names);
            Debug.Log("QuestStorage => Init)");
        }

        public void OnDestroy()
        {
            ApiManager instance = ApiManager.Instance;
            if ((instance != null) && (instance.Cache != null))
            {
                instance.Cache.Unregister(new MemoryKeyValueCache.DataChanged(this.OnApiDailyQuestChanged));
            }
        }

        private void OnApiDailyQuestChanged(Hashtable previous, Hashtable changed)
        {
            // Works only from the changed table, so a change carrying just "daily_quest_progress"
            // updates the progress bar and leaves the quest list alone.
            this.RefreshDailyQuest(changed.ContainsKey("quests"), changed);
        }

        private void RefreshDailyQuest(bool isDailyQuestChanged, Hashtable changed)
        {
            if (changed.Contains("daily_quest_progress"))
            {
                this.daily_quest_progress = (int) ((double) changed["daily_quest_progress"]);
                if (this.QuestProgressBarChanged != null)
                {
                    this.QuestProgressBarChanged();
                }
            }
            if (isDailyQuestChanged)
            {
                // The map is rebuilt from scratch: quests missing from the new table disappear,
                // and every remaining container is recreated from the new data.
                this.questStorage.Clear();
                Hashtable hashtable = changed["quests"] as Hashtable;
                foreach (object keyObject in hashtable.Keys)
                {
                    string key = keyObject as string;
                    if (this.questStorage.ContainsKey(key))
                    {
                        this.questStorage[key] = new QuestContainer(hashtable[keyObject] as Hashtable);
                    }
                    else
                    {
                        this.questStorage.Add(key, new QuestContainer(hashtable[keyObject] as Hashtable));
                    }
                }
                // Zero due dates are ignored. For example, due dates 0, 1500 and 1000 with the
                // clock at 900 give a countdown of 100 seconds. If every due date is zero, or
                // there are no quests, the countdown starts near double.MaxValue.
                double earliestDueDate = double.MaxValue;
                foreach (QuestContainer container in this.questStorage.Values)
                {
                    if ((earliestDueDate > container.timeStampDuedate) && (container.timeStampDuedate != 0.0))
                    {
                        earliestDueDate = container.timeStampDuedate;
                    }
                }
                this.questRefreshTimer = earliestDueDate;
                this.questRefreshTimer -= TimeUtil.UnixTimeNow();
                if (this.QuestListChanged != null)
                {
                    this.QuestListChanged();
                }
            }
        }

        public void StoreQuestObject(QuestObjectiveType type, object value)
        {
            // The value is turned into a string for BoolCheck, so true becomes "True" and counts
            // as 1.
            Dictionary<QuestObjectiveType, string> questObject = new Dictionary<QuestObjectiveType, string> { { type, value.ToString() } };
            this.StoreQuestObject(questObject);
        }

        /// <summary>
        /// Selects activated quests that have the reported type among their objectives. A quest
        /// with no additional conditions always qualifies; a quest with conditions qualifies only
        /// if it defines additionalType and CheckAdditionalSucceed accepts additionalValue.
        /// Matching here goes by Objective keys, whereas the dictionary overloads match on
        /// QuestProgress keys.
        /// </summary>
        public void StoreQuestObject(QuestObjectiveType type, object value, QuestObjectiveType additionalType, int additionalValue)
        {
            Dictionary<QuestObjectiveType, string> dictionary = new Dictionary<QuestObjectiveType, string> {
                { 
                    type,
                    value.ToString()
                }
            };
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, QuestContainer> pair in this.questStorage)
            {
                QuestContainer container = pair.Value;
                if (container.QuestActivated)
                {
                    foreach (QuestObjectiveType type2 in container.Objective.Keys)
                    {
                        if (type2 == type)
                        {
                            if (container.Additional.Count <= 0)
                            {
                                list.Add(pair.Key);
                            }
                            else if (container.Additional.ContainsKey(additionalType))
                            {
                                int targetValue = container.Additional[additionalType].TargetValue;
                                if (container.CheckAdditionalSucceed(additionalType, additionalValue))
                                {
                                    list.Add(pair.Key);
                                }
                            }
                        }
                    }
                }
            }
            // Progress is written before the key is queued, so the completion check in
            // MakeSendServerList sees the new values.
            foreach (string questKey in list)
            {
                this.StoreProgress(questKey, this.questStorage[questKey], dictionary);
                this.MakeSendServerList(questKey, this.questStorage[questKey], dictionary);
            }
        }

        /// <summary>
        /// Updates every activated quest whose tracked progress types overlap the reported ones;
        /// any reported types a quest does not track are ignored by StoreProgress.
        /// </summary>
        public void StoreQuestObject(Dictionary<QuestObjectiveType, string> questObject)
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, QuestContainer> pair in this.questStorage)
            {
                if (pair.Value.QuestActivated)
                {
                    IEnumerable<QuestObjectiveType> source = questObject.Keys.Intersect<QuestObjectiveType>(pair.Value.QuestProgress.Keys);
                    if ((source != null) && (source.Count<QuestObjectiveType>() != 0))
                    {
                        list.Add(pair.Key);
                    }
                }
            }
            foreach (string questKey in list)
            {
                this.StoreProgress(questKey, this.questStorage[questKey], questObject);
                this.MakeSendServerList(questKey, this.questStorage[questKey], questObject);
            }
        }

        /// <summary>
        /// Applies the same overlap test to one named quest; the dictionary indexer throws
        /// KeyNotFoundException if targetQuestKey is not stored.
        /// </summary>
        public void StoreQuestObject(Dictionary<QuestObjectiveType, string> questObject, string targetQuestKey)
        {
            if (this.questStorage[targetQuestKey].QuestActivated)
            {
                IEnumerable<QuestObjectiveType> source = questObject.Keys.Intersect<QuestObjectiveType>(this.questStorage[targetQuestKey].QuestProgress.Keys);
                if ((source != null) && (source.Count<QuestObjectiveType>() != 0))
                {
                    this.StoreProgress(targetQuestKey, this.questStorage[targetQuestKey], questObject);
                    this.MakeSendServerList(targetQuestKey, this.questStorage[targetQuestKey], questObject);
                }
            }
        }

        /// <summary>
        /// A quest is queued once its progress is complete, unless it has already succeeded. An
        /// incomplete quest touched by this report is queued only if one of its objectives keeps
        /// progress across game over. Accumulated progress therefore reaches the server early,
        /// while quests whose progress is only overwritten wait until completion.
        /// </summary>
        private void MakeSendServerList(string itemKey, QuestContainer targetQuest, Dictionary<QuestObjectiveType, string> questObject)
        {
            if (targetQuest.CheckProgress(targetQuest.QuestProgress))
            {
                if (!this.call_server.Contains(itemKey) && !targetQuest.QuestSucceed)
                {
                    this.call_server.Add(itemKey);
                }
            }
            else
            {
                IEnumerable<QuestObjectiveType> source = questObject.Keys.Intersect<QuestObjectiveType>(this.questStorage[itemKey].QuestProgress.Keys);
                if (((source != null) && (source.Count<QuestObjectiveType>() != 0)) && !this.questStorage[itemKey].QuestSucceed)
                {
                    bool hasKeptObjective = false;
                    foreach (QuestContainer.QuestObjective objective in this.questStorage[itemKey].Objective.Values)
                    {
                        if (objective.DontResetAfterGameOver)
                        {
                            hasKeptObjective = true;
                            break;
                        }
                    }
                    if (hasKeptObjective && !this.call_server.Contains(itemKey))
                    {
                        this.call_server.Add(itemKey);
                    }
                }
            }
        }

        /// <summary>
        /// Skips types the quest does not track and quests that are already ProgressCompleted.
        /// Objective is indexed with the same key, so every tracked type must also be an objective.
        /// Kept objectives add and the others overwrite: with 3 stored and "2" reported, a kept
        /// objective becomes 5 and any other becomes 2.
        /// </summary>
        private void StoreProgress(string itemKey, QuestContainer targetQuest, Dictionary<QuestObjectiveType, string> questObject)
        {
            foreach (KeyValuePair<QuestObjectiveType, string> pair in questObject)
            {
                int progressValue = this.BoolCheck(pair.Value);
                if (targetQuest.QuestProgress.ContainsKey(pair.Key) && !this.questStorage[itemKey].ProgressCompleted)
                {
                    if (targetQuest.Objective[pair.Key].DontResetAfterGameOver)
                    {
                        targetQuest.QuestProgress[pair.Key].Value = targetQuest.QuestProgress[pair.Key].Value + progressValue;
                    }
                    else
                    {
                        targetQuest.QuestProgress[pair.Key].Value = progressValue;
                    }
                }
            }
        }

        /// <summary>
        /// Converts a reported string to a count. "True" or "false" in any letter case give 1 or 0,
        /// "7" gives 7, and anything else, such as "1.5" or "", gives 0.
        /// </summary>
        private int BoolCheck(string value)
        {
            bool boolValue;
            int result;
            if (bool.TryParse(value, out boolValue))
            {
                result = boolValue ? 1 : 0;
            }
            else if (!int.TryParse(value, out result))
            {
                return 0;
            }
            return result;
        }

        public void Update()
        {
            // Runs every frame, even in game, unlike the upload and countdown below.
            this.UpdateSecureInt();
            if (!SceneLoadManager.Instance.IsInGameLoaded)
            {
                // Uploading happens only outside the in-game scene, so progress gathered during
                // play is sent after the player returns.
                if ((this.call_server != null) && (this.call_server.Count > 0))
                {
                    base.StartCoroutine(this.StoreQuestProgressToServer());
                }
                this.UpdateQuestList();
            }
        }

        private void UpdateQuestList()
        {
            double time = TimeUtil.UnixTimeNow();
            if (this._lastUpdatedTime < 0.0)
            {
                this._lastUpdatedTime = time;
            }
            // Elapsed time comes from differences of the Unix clock, so the countdown also covers
            // time when this method did not run, such as while in game.
            double elapsed = time - this._lastUpdatedTime;
            this._lastUpdatedTime = time;
            // Listeners are told whenever the countdown has moved at least a second from the last
            // announced value. This gives roughly one tick per second, plus an immediate notice
            // when new data resets the countdown.
            if (Math.Abs((double) (this.questRefreshTimer - this.QuestTimeWhenCallbacked)) >= 1.0)
            {
                this.OnQuestRefreshChanged();
            }
            this.questRefreshTimer -= elapsed;
            // A reload starts only when the countdown has expired, a GUIController exists with
            // focus on the quest screen, and no reload is already pending.
            if (((this.questRefreshTimer < 0.0) && (GUIController.Instance != null)) && ((GUIController.Instance.IsFocusing == GUIController.FocusTo.Quest) && !this.onChangeQuest))
            {
                this.onChangeQuest = true;
                PageInfoUtil.ForceLoadQuestInfo(delegate {
                    // Only RefreshDailyQuest can raise the countdown. If it is still negative
                    // after the reload, the new quests are already overdue, so the flag stays set
                    // to block repeated reloads and an alert is shown instead.
                    if (this.questRefreshTimer < 0.0)
                    {
                        this.onChangeQuest = true;
                        PopupUtil.ShowAlertPopupTextKey("Quest.QuestTimeStampFailed");
                    }
                    else
                    {
                        if (this.QuestProgressBarChanged != null)
                        {
                            this.QuestProgressBarChanged();
                        }
                        if (this.QuestListChanged != null)
                        {
                            this.QuestListChanged();
                        }
                        this.onChangeQuest = false;
                    }
                });
            }
        }

        /// <summary>
        /// Fires QuestRefreshTimeChanged and records the announced countdown, which UpdateQuestList
        /// compares against on later frames.
        /// </summary>
        protected virtual void OnQuestRefreshChanged()
        {
            if (this.QuestRefreshTimeChanged != null)
            {
                this.QuestRefreshTimeChanged();
            }
            this.QuestTimeWhenCallbacked = this.questRefreshTimer;
        }

        /// <summary>
        /// Calls the per-frame update on every objective target, every additional-condition target
        /// and every progress value of each stored quest.
        /// </summary>
        private void UpdateSecureInt()
        {
            foreach (KeyValuePair<string, QuestContainer> pair in this.questStorage)
            {
                foreach (KeyValuePair<QuestObjectiveType, QuestContainer.QuestObjective> pair2 in pair.Value.Objective)
                {
                    pair2.Value.UpdateTargetValue();
                }
                foreach (KeyValuePair<QuestObjectiveType, QuestContainer.QuestObjective> pair3 in pair.Value.Additional)
                {
                    pair3.Value.UpdateTargetValue();
                }
                foreach (KeyValuePair<QuestObjectiveType, SecureInt> pair4 in pair.Value.QuestProgress)
                {
                    pair4.Value.Update();
                }
            }
        }

        public Dictionary<string, QuestContainer> QuestDictionary
        {
            get
            {
                return this.questStorage;
            }
        }

        /// <summary>
        /// Builds a new map on each call, holding quests that are activated, not succeeded and not
        /// yet complete by CheckProgress.
        /// </summary>
        public Dictionary<string, QuestContainer> ActivatedQuestDictionary
        {
            get
            {
                Dictionary<string, QuestContainer> dictionary = new Dictionary<string, QuestContainer>();
                foreach (KeyValuePair<string, QuestContainer> pair in this.questStorage)
                {
                    if (!pair.Value.QuestSucceed && (pair.Value.QuestActivated && !pair.Value.CheckProgress(pair.Value.QuestProgress)))
                    {
                        dictionary.Add(pair.Key, pair.Value);
                    }
                }
                return dictionary;
            }
        }

        /// <summary>
        /// Counts quests whose progress is complete but which are not yet marked succeeded.
        /// </summary>
        public int CheckSucceedQuestCount
        {
            get
            {
                int count = 0;
                foreach (KeyValuePair<string, QuestContainer> pair in this.questStorage)
                {
                    if (!pair.Value.QuestSucceed && pair.Value.CheckProgress(pair.Value.QuestProgress))
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public int SucceedQuestDictionaryCount
        {
            get
            {
                int count = 0;
                foreach (KeyValuePair<string, QuestContainer> pair in this.questStorage)
                {
                    if (pair.Value.QuestSucceed)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public int DailyQuestProgress
        {
            get
            {
                return this.daily_quest_progress;
            }
        }

        /// <summary>
        /// Yielding a plain value makes Unity resume the coroutine on the next frame. The request
        /// nests lower-cased keys: a queued quest "DQ1" with one objective at 3 becomes a "dq1"
        /// entry that maps the lower-cased objective name to 3. Keys no longer stored after a
        /// rebuild are left out.
        /// </summary>
        private IEnumerator StoreQuestProgressToServer()
        {
            yield return 1f;
            if (this.call_server.Count > 0)
            {
                Hashtable quest_progress = new Hashtable();
                Hashtable req = new Hashtable();
                req.Add("quest_progress", quest_progress);
                foreach (string questKey in this.call_server)
                {
                    if (!this.questStorage.ContainsKey(questKey))
                    {
                        continue;
                    }
                    string lowerQuestKey = questKey.ToLower();
                    Hashtable hash = new Hashtable();
                    foreach (KeyValuePair<QuestObjectiveType, SecureInt> pair in this.questStorage[questKey].QuestProgress)
                    {
                        int progress = pair.Value.Value;
                        hash[pair.Key.ToString().ToLower()] = progress;
                    }
                    quest_progress[lowerQuestKey] = hash;
                }
                Action callApi = null;
                callApi = delegate {
                    // Success is ignored. On failure the same request is sent to the "quest" API;
                    // if that succeeds the player is told the quest list was reset, and if it
                    // fails the error goes to ErrorHandleUtil.
                    ApiManager.Instance.CallApi("quest_progress_update", req, (Hashtable datas) => {
                    }, delegate (int code, string msg, Hashtable param) {
                        ApiManager.Instance.CallApi("quest", req, (Hashtable quest_data) => {
                            PopupUtil.ShowAlertPopupTextKey("Quest.QuestListReset", delegate {
                            });
                        }, delegate (int quest_code, string quest_msg, Hashtable quest_param) {
                            ErrorHandleUtil.HandleApiError(quest_code, quest_msg, quest_param);
                        });
                    });
                };
                callApi();
                // The queue is cleared as soon as the call is issued, without waiting for the
                // response.
                this.call_server.Clear();
            }
        }

        /// <summary>
        /// Joins each entry as name, space, value, space; two entries at 3 and 1 give "A 3 B 1 "
        /// with a trailing space.
        /// </summary>
        private string ProgressToString(Dictionary<QuestObjectiveType, SecureInt> questProgress)
        {
            string text = string.Empty;
            foreach (KeyValuePair<QuestObjectiveType, SecureInt> pair in questProgress)
            {
                text = text + pair.Key.ToString() + " " + pair.Value.Value + " ";
            }
            return text;
        }

        public enum QuestType
        {
            Daily,
            Weekly,
            Monthly,
            Special,
            Unique,
            Event
        }
    }
}
