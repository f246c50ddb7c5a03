/*
 * Holds the daily login reward state read from the API cache. Init registers for the daily_award
 * key. When that key changes, RefreshDailyAward reads the cached table, marks the reward as
 * received, stores the day index and beginner flag, and adds one DailyAward per day to a
 * dictionary keyed by day number. ClearDailyAward resets the received flag and empties the
 * dictionary so the next update can fill it again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Common;
using Telreto.FxR.Api;

namespace Telreto.FxR
{
    /**
     * 일일보상 데이터 저장소 
     */
    public class DailyRewardStorage : StorageBase
    {
        [Serializable]
        public class DailyAward
        {
            [SerializeField]
            public int amount;
            [SerializeField]
            public AwardTypeEnum awardType;
            public DailyAward(int amount, string type)
            {
                this.amount = amount;
                // AwardTypeEnum.None is passed as the fallback for the type string.
                this.awardType = EnumParser.Parse<AwardTypeEnum>(type, AwardTypeEnum.None);
            }

            public override string ToString()
            {
                return string.Format("[DailyAward]\nAmount:{0}, Type: {1}", this.amount, this.awardType);
            }
        }

        /**
         * Day별 Award 정보 Dictionary
         */
        Dictionary<int, DailyAward> dailyAwards = new Dictionary<int, DailyAward>();
        public Dictionary<int, DailyAward> DailyAwards
        {
            get
            {
                return dailyAwards;
            }
        }

        /**
        * 현재 요일 index
        */
        [SerializeField]
        int progress;
        public int Progress
        {
            get
            {
                return progress;
            }
        }

        /**
        * 이미 보상을 받았는지
        */
        [SerializeField]
        bool receivedAward;
        public bool ReceivedAward
        {
            get
            {
                return receivedAward;
            }
        }


        /**
        * 첫 만남 일일보상(Day1) 이벤트인지
        */
        [SerializeField]
        bool isBeginnerReward;

        public bool IsBeginnerReward
        {
            get
            {
                return isBeginnerReward;
            }
        }

        public override void Init()
        {
            var cache = ApiManager.Instance.Cache;
            cache.Register(OnApiDailyRewardChanged, new string[] {
                "daily_award"
            });
            Debug.Log("DailyRewardStorage => Init)");
        }
        public void OnDestroy()
        {
            var api = ApiManager.Instance;
            if (api != null && api.Cache != null)
            {
                api.Cache.Unregister(OnApiDailyRewardChanged);
            }
        }

        /**
         * ApiCache에서 DailyReward가 변경된경우 호출 
         */
        void OnApiDailyRewardChanged(Hashtable previous, Hashtable changed)
        {
            // Nothing is refreshed for a batch that does not carry daily_award.
            RefreshDailyAward(changed.ContainsKey("daily_award"));
        }


        /**
         * DailyReward 정보 갱신 
         * Api 호출상황에 따라 파라미터 사용
         */
        void RefreshDailyAward(bool isDailyRewardChanged)
        {
            if (isDailyRewardChanged == true)
            {
                MemoryKeyValueCache cache = ApiManager.Instance.Cache;
                if (cache != null)
                {
                    // Reads the current cached value instead of the changed table.
                    Hashtable dailyRewardData = cache["daily_award"] as Hashtable;
                    // The arrival of award data counts as the reward having been given; only
                    // ClearDailyAward sets this back to false.
                    receivedAward = true;
                    progress = (int)(double)dailyRewardData["progress"];
                    // Cast straight to bool, so is_beginner must be a boolean, unlike the numeric
                    // fields stored as doubles.
                    isBeginnerReward = (bool)dailyRewardData["is_beginner"];
                    Hashtable awardTable = dailyRewardData["award_table"] as Hashtable;

                    // Day keys arrive as strings, e.g. "3" becomes day 3. A key that is not an
                    // integer makes int.Parse throw.
                    foreach (string key in awardTable.Keys)
                    {
                        Hashtable award = awardTable[key] as Hashtable;

                        // Dictionary.Add throws on a day that is already present, so
                        // ClearDailyAward has to empty the dictionary before the next refresh.
                        dailyAwards.Add(int.Parse(key), new DailyAward((int)(double)award["amount"], award["type"] as string));

                    }
                }
            }
        }

        /// <summary>
        /// Resets the state so a later daily_award update can refill the dictionary without
        /// duplicate keys.
        /// </summary>
        public void ClearDailyAward()
        {
            receivedAward = false;
            dailyAwards.Clear();
        }

    }
}
