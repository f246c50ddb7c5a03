/*
 * Tracks the seconds left in the current ranking period. The server's value arrives through the
 * "rest_of_iteration" cache key. Between updates, outside the in-game scene, Update counts it down
 * by wall-clock time, restarts the period locally when it reaches zero, and raises
 * RankingPeriodModelChanged about once per second of change.
 */
namespace Telreto.FxR
{
    using Telreto.FxR.Api;
    using Telreto.FxR.Common;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class RankingPeriodStorage : StorageBase
    {
        private double _lastUpdatedTime = -1.0;
        [SerializeField]
        private double _restOfIteration;
        /// <summary>
        /// Countdown value at the last notification, used to space out notifications.
        /// </summary>
        private double _previousCallbackValue;
        private bool _isApiCalling;

        public event Action RankingPeriodModelChanged;

        protected virtual void OnRankingPeriodModelChanged()
        {
            // The event is copied to a local before the null check; the announced value is then
            // stored for the next comparison.
            Action rankingPeriodModelChanged = this.RankingPeriodModelChanged;
            if (rankingPeriodModelChanged != null)
            {
                rankingPeriodModelChanged();
            }
            this._previousCallbackValue = this._restOfIteration;
        }

        public override void Init()
        {
            base.Init();
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            string[] names = new string[] { "rest_of_iteration" };
            cache.Register(new MemoryKeyValueCache.DataChanged(this.OnSessionChanged), names);
            Debug.Log("RankingPeriodStorage => Init)");
        }

        public void OnDestroy()
        {
            ApiManager instance = ApiManager.Instance;
            if ((instance != null) && (instance.Cache != null))
            {
                instance.Cache.Unregister(new MemoryKeyValueCache.DataChanged(this.OnSessionChanged));
            }
        }

        private void Update()
        {
            if (!SceneLoadManager.Instance.IsInGameLoaded)
            {
                double time = TimeUtil.UnixTimeNow();
                if (this._lastUpdatedTime < 0.0)
                {
                    this._lastUpdatedTime = time;
                }
                double totalSeconds = time - this._lastUpdatedTime;
                this._lastUpdatedTime = time;
                // Elapsed time comes from differences of the Unix clock, so time spent in game is
                // subtracted in one step on the first frame back.
                this._restOfIteration -= totalSeconds;
                // The countdown is clamped at zero, and a local restart happens unless
                // _isApiCalling is set.
                if (this._restOfIteration <= 0.0)
                {
                    this._restOfIteration = 0.0;
                    if (!this._isApiCalling)
                    {
                        this.ResetRanking();
                    }
                }
                // Notifies when the countdown differs from the announced value by more than one
                // second, for example announced 100.0 and now 98.9.
                if (Math.Abs((double) (this._restOfIteration - this._previousCallbackValue)) > 1.0)
                {
                    this.OnRankingPeriodModelChanged();
                }
            }
        }

        private void OnSessionChanged(Hashtable previous, Hashtable changed)
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            // The cached value must be a boxed double; listeners are told about it at once.
            this._restOfIteration = (double) cache["rest_of_iteration"];
            this.OnRankingPeriodModelChanged();
        }

        /// <summary>
        /// Starts a new period of 604800 seconds and zeroes both the friends' scores and the
        /// player's score locally.
        /// </summary>
        private void ResetRanking()
        {
            this._restOfIteration = 604800.0;
            ModelManager.Instance.FriendsStorage.ResetScores();
            ModelManager.Instance.UserDataStorage.Score = 0L;
        }

        public double RestOfIteration
        {
            get
            {
                return this._restOfIteration;
            }
        }
    }
}
