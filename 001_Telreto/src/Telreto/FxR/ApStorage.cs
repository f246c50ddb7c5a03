/*
 * Tracks action points from the API cache and counts them up locally between server updates.
 * OnSessionChanged copies the point count, cap, refill countdown and refill period from the cache.
 * Update then lowers the countdown by wall-clock time, adds one point each time it runs out, and
 * raises ApChanged whenever the countdown has moved a second or more. Pausing or quitting
 * schedules a local push for when points should be full, and Init and every pause or quit cancel
 * the pending one first.
 */
using UnityEngine;
using System;
using System.Collections;
using Telreto.FxR.Common;
using Telreto.FxR.Api;

namespace Telreto.FxR
{
	public class ApStorage : StorageBase
	{
		public int Ap;
		public int MaxAp;
		// ap 충전까지 남은 시간
		public double ApGetTimer = -1;
        /// <summary>
        /// Countdown value at the last ApChanged. Update compares against it to raise the event
        /// again once the countdown has moved a second or more.
        /// </summary>
        public double ApGetTimerWhenCallbacked = -1;

		/// <summary>
		/// Seconds added to the countdown per point; -1 until the cache supplies it.
		/// </summary>
		public double ApRefreshPeriod = -1;

		public event System.Action ApChanged;
		protected virtual void OnApChanged()
		{
			if (ApChanged != null)
			{
				ApChanged();
			}
            // Snapshot taken after listeners run, which restarts the one-second check in Update.
            ApGetTimerWhenCallbacked = ApGetTimer;
		}

        public override void Init()
		{
			base.Init();
            var cache = ApiManager.Instance.Cache;
            cache.Register(OnSessionChanged, new string[] {
                "ap",
                "ap_get_timer",
                "ap_refresh_period"
            });
            ApGetTimerWhenCallbacked = ApGetTimer;
            UnscheduleApFullNotification();
			Debug.Log("ApStorage => Init)");
		}
        public void OnDestroy()
        {
            var api = ApiManager.Instance;
            if (api != null && api.Cache != null)
            {
                api.Cache.Unregister(OnSessionChanged);
            }
        }
        private double _lastUpdatedTime = -1;
		private void Update()
		{
			// The clock is not advanced while in game, so the first frame afterwards subtracts the
			// whole in-game span at once.
			if (SceneLoadManager.Instance.IsInGameLoaded) return;

			double now = TimeUtil.UnixTimeNow();
            if (_lastUpdatedTime < 0)
            {
                _lastUpdatedTime = now;
            }
			double elapsed = now - _lastUpdatedTime;
			_lastUpdatedTime = now;
            // E.g. snapshot 100 and countdown 98.9 differ by 1.1, so listeners fire and the
            // snapshot becomes 98.9.
            if(Math.Abs(ApGetTimer - ApGetTimerWhenCallbacked) >= 1.0F)
			{
                OnApChanged();
			}

			// A negative countdown means no refill is running.
			if (ApGetTimer < 0) return;

			ApGetTimer -= elapsed;

			// Catches up on several points after a long gap: countdown 10 and elapsed 25 give -15,
			// then one point with period 300 gives 285. At the cap the loop stops, and the
			// still-negative countdown halts further ticking.
			while (ApGetTimer < 0 && MaxAp > Ap)
			{
				Ap += 1;
				ApGetTimer += ApRefreshPeriod;
			}
		}

		void OnSessionChanged(Hashtable previous, Hashtable changed)
		{
			var cache = ApiManager.Instance.Cache;
			// Reads from the whole cache, not from changed, so all values are refreshed whichever
			// registered key triggered the call.
			Ap = (int)(double)cache["ap"];
			MaxAp = (int)(double)cache["max_ap"];
			ApGetTimer = (double)cache["ap_get_timer"];
			ApRefreshPeriod = (double)cache["ap_refresh_period"];

            OnApChanged();
		}

        private void ScheduleApRecoverNotification()
        {
            if (ModelManager.Instance.SettingStorage.ApPush)
            {
                if (Ap < MaxAp)
                {
                    // Time until full is the current countdown plus one period per further missing
                    // point, e.g. 30 + (5 - 2 - 1) * 300 = 630 seconds.
                    float notificationFireAfter = (float)ApGetTimer + (MaxAp - Ap - 1) * (float)ApRefreshPeriod;
                    if (notificationFireAfter < 0)
                    {
                        return;
                    }
                    bool isActive = false;
                    string notiContent = string.Empty;
                    var cache = ApiManager.Instance.Cache;
                    // The push is scheduled only when the local push config marks it with Y and
                    // supplies body text.
                    Hashtable notification = cache.ContainsKey("config_local_push") ? cache["config_local_push"] as Hashtable : null;
                    if (cache != null && notification != null)
                    {
                        if (notification.ContainsKey("ap_recover_use") && (string)notification["ap_recover_use"] == "Y")
                        {
                            isActive = true;
                            notiContent = notification["ap_recover_body"] as string;  
                        }
                    }

                    if (string.IsNullOrEmpty(notiContent) || !isActive)
                        return;

                    if (isActive && !string.IsNullOrEmpty(notiContent))
                    {
                        NotificationManager.ScheduleNotification(5002, notiContent,
                                                                 0, 0, notificationFireAfter);
                    }
                }
            }
        }

        private void UnscheduleApFullNotification()
        {
            // Uses the same id as the scheduled notification, so this removes any pending one.
            NotificationManager.CancelNotification(5002);
        }

        void OnApplicationPause(bool isPause)
        {
            // Cancelled first, so resuming clears the pending notification and each pause replaces
            // it.
            UnscheduleApFullNotification();
            if (isPause && ModelManager.Instance.SettingStorage.ApPush)
            {
                ScheduleApRecoverNotification();
            }
        }

        void OnApplicationQuit()
        {
            UnscheduleApFullNotification();
            if (ModelManager.Instance.SettingStorage.ApPush)
            {
                ScheduleApRecoverNotification();
            }
        }

    }
}
