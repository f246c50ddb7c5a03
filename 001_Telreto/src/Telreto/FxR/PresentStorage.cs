/*
 * Mirrors the player's present mailbox from the API cache into scene objects and flags. Whenever
 * the cache reports a change to the present list, count or mailbox size, every PresentModel child
 * is destroyed and rebuilt from the cached "presents" array, and then PresentListChanged notifies
 * listeners. A separate handler copies the vote-ticket flag. Outside the in-game scene, Update
 * feeds elapsed wall-clock time to each model's expiry timer about once a second, and asks for a
 * fresh message list when any timer has gone negative.
 */
namespace Telreto.FxR
{
    using Telreto.FxR.Api;
    using Telreto.FxR.Common;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class PresentStorage : StorageBase
    {
        /// <summary>
        /// Seconds of wall-clock time gathered since the expiry timers were last advanced; it is
        /// handed to the models and reset to zero once it passes 1.
        /// </summary>
        private double _accTime;
        /// <summary>
        /// Unix time of the previous Update; it is negative until the first frame, so that frame
        /// measures zero elapsed time.
        /// </summary>
        private double _lastUpdatedTime = -1.0;
        /// <summary>
        /// Mailbox capacity, taken from the cached "mailbox_size"; it stays 1 until that key
        /// arrives.
        /// </summary>
        private int max_present = 1;
        [SerializeField]
        private GameObject presentsParent;
        [SerializeField]
        private readonly List<PresentModel> presents = new List<PresentModel>();
        private int present_count;
        /// <summary>
        /// True while a LoadMessageInfo request started by RefreshMessage is outstanding, so at
        /// most one is started at a time.
        /// </summary>
        private bool isOnApi;
        private bool voteItem;

        public event Action PresentListChanged;

        /// <summary>
        /// Destroys each model's GameObject immediately rather than at frame end, then empties the
        /// list, so the rebuild that follows never sees stale entries.
        /// </summary>
        private void ClearPresentsModels()
        {
            foreach (PresentModel model in this.presents)
            {
                UnityEngine.Object.DestroyImmediate(model.gameObject);
            }
            this.presents.Clear();
        }

        public override void Init()
        {
            base.Init();
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            string[] names = new string[] { "presents", "present_count", "mailbox_size" };
            // A change to any of the three keys reruns the full rebuild; the handler reads the
            // cache itself, so which key triggered it does not matter.
            cache.Register(new MemoryKeyValueCache.DataChanged(this.OnPresentDataChanged), names);
            string[] voteNames = new string[] { "event_win_13_vote_ticket" };
            cache.Register(new MemoryKeyValueCache.DataChanged(this.OnWinVoteDataChanged), voteNames);
            Debug.Log("PresentStorage => Init)");
        }

        private void OnPresentDataChanged(Hashtable previous, Hashtable changed)
        {
            this.ClearPresentsModels();
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            if (cache.ContainsKey("presents"))
            {
                foreach (object entry in cache["presents"] as ArrayList)
                {
                    Hashtable presentHashtable = entry as Hashtable;
                    // Each array entry is expected to be a Hashtable; its "id" names the new
                    // GameObject (id 42 gives "present-42"), and the object is parented under
                    // presentsParent before Init reads the rest of the table.
                    PresentModel model = new GameObject("present-" + presentHashtable["id"]).AddComponent<PresentModel>();
                    model.transform.parent = this.presentsParent.transform;
                    model.Init(presentHashtable);
                    this.presents.Add(model);
                }
            }
            if (cache.ContainsKey("mailbox_size"))
            {
                // Cached numbers are unboxed as double before being narrowed to int, so a value
                // stored as any other boxed type would throw here.
                this.max_present = (int) ((double) cache["mailbox_size"]);
            }
            if (cache.ContainsKey("present_count"))
            {
                // The animation flag is raised only when the count has grown since the last
                // change: from 3 to 5 sets it, while 5 to 5 or 5 to 4 clears it. The new count
                // then becomes the baseline for the next comparison.
                if (ModelManager.Instance.SettingStorage.PrevMessageBoxCount < ((int) ((double) cache["present_count"])))
                {
                    ModelManager.Instance.SettingStorage.messageBoxAni = true;
                }
                else
                {
                    ModelManager.Instance.SettingStorage.messageBoxAni = false;
                }
                ModelManager.Instance.SettingStorage.PrevMessageBoxCount = (int) ((double) cache["present_count"]);
                this.present_count = (int) ((double) cache["present_count"]);
            }
            // Raised after the list, capacity and count have all been updated, so listeners see a
            // consistent state.
            if (this.PresentListChanged != null)
            {
                this.PresentListChanged();
            }
        }

        private void OnWinVoteDataChanged(Hashtable previous, Hashtable changed)
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            if (cache.ContainsKey("event_win_13_vote_ticket"))
            {
                // The cached value must be a boxed bool; the flag is left unchanged when the key
                // is absent.
                this.voteItem = (bool) cache["event_win_13_vote_ticket"];
            }
        }

        public void RefreshMessage()
        {
            if (!this.isOnApi)
            {
                this.isOnApi = true;
                PageInfoUtil.LoadMessageInfo(delegate {
                    this.isOnApi = false;
                });
            }
        }

        public void Update()
        {
            // While the in-game scene is loaded nothing runs and _lastUpdatedTime stays put, so
            // the first frame afterwards adds the whole gap to _accTime at once.
            if (!SceneLoadManager.Instance.IsInGameLoaded)
            {
                double time = TimeUtil.UnixTimeNow();
                if (this._lastUpdatedTime < 0.0)
                {
                    this._lastUpdatedTime = time;
                }
                double totalSeconds = time - this._lastUpdatedTime;
                this._lastUpdatedTime = time;
                this._accTime += totalSeconds;
                // Timers advance in batches: with frames 0.4 s apart the total goes 0.4, 0.8, 1.2,
                // and at 1.2 every model receives 1.2 seconds before the total resets to 0.
                if (this._accTime > 1.0)
                {
                    bool anyExpired = false;
                    foreach (PresentModel model in this.presents)
                    {
                        model.UpdateExpireTimer(this._accTime);
                        if (model.ExpireTimer < 0.0)
                        {
                            anyExpired = true;
                        }
                    }
                    // A single refresh covers any number of expired presents.
                    if (anyExpired)
                    {
                        this.RefreshMessage();
                    }
                    this._accTime = 0.0;
                }
            }
        }

        /// <summary>
        /// Returns the live list that OnPresentDataChanged clears and refills, not a snapshot.
        /// </summary>
        public List<PresentModel> Presents
        {
            get
            {
                return this.presents;
            }
        }

        public int Max_present
        {
            get
            {
                return this.max_present;
            }
            set
            {
                this.max_present = value;
            }
        }

        public int Present_count
        {
            get
            {
                return this.present_count;
            }
        }

        /// <summary>
        /// True when at least one present has an award type other than Image, Text or
        /// yg_win_13_ticket; an empty list gives false.
        /// </summary>
        public bool Receivable
        {
            get
            {
                int count = 0;
                for (int i = 0; i < this.presents.Count; i++)
                {
                    if (((this.presents[i].AwardType != AwardTypeEnum.Image) && (this.presents[i].AwardType != AwardTypeEnum.Text)) && (this.presents[i].AwardType != AwardTypeEnum.yg_win_13_ticket))
                    {
                        count++;
                    }
                }
                return (count != 0);
            }
        }

        /// <summary>
        /// Applies the same test as Receivable, but also excludes Ap.
        /// </summary>
        public bool ReceivableExceptAP
        {
            get
            {
                int count = 0;
                for (int i = 0; i < this.presents.Count; i++)
                {
                    if ((((this.presents[i].AwardType != AwardTypeEnum.Image) && (this.presents[i].AwardType != AwardTypeEnum.Text)) && (this.presents[i].AwardType != AwardTypeEnum.yg_win_13_ticket)) && (this.presents[i].AwardType != AwardTypeEnum.Ap))
                    {
                        count++;
                    }
                }
                return (count != 0);
            }
        }

        public bool VoteItem
        {
            get
            {
                return this.voteItem;
            }
            set
            {
                this.voteItem = value;
            }
        }
    }
}
