/*
 * Mirrors gotcha-mileage values pushed through ApiManager's key-value cache. Init registers one
 * callback per cache key, and OnDestroy removes the same five. The callbacks copy the max, earned,
 * current and previous mileage, rebuild the reward threshold list and update the last reward popup
 * in place. The properties derive ratios, a "cur/max" label and per-slot reward states from those
 * fields. Values change only when the cache invokes a callback or ResetCachedMileage zeroes
 * current and previous.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR
{
    public class MileageStorage : StorageBase
    {
        //최대 마일리지값
        [HideInInspector, SerializeField]
        private int _maxGotchaMileage;
        //증가된 마일리지 값
        [SerializeField, HideInInspector]
        private int _earnGotchaMileage;
        //이전 마일리지 값
        [SerializeField, HideInInspector]
        private int _prevGotchaMileage;
        //현재 마일리지 값
        [SerializeField, HideInInspector]
        private int _curGotchaMileage;

        // 마일리지 보상 정보 리스트
        [HideInInspector, SerializeField]
        private List<GotchaMileageReward> _mileageRewardList;

        /// <summary>
        /// One reward threshold: reaching gotchaMileage grants presentAmount of presentType, and
        /// presentName is display text looked up at construction.
        /// </summary>
        [System.Serializable]
        public class GotchaMileageReward
        {
            // 보상에 필요한 마일리지 값
            [SerializeField]
            public int gotchaMileage;
            // 보상 개수
            [SerializeField]
            public int presentAmount;
            // 보상 종류
            [SerializeField]
            public string presentType;
            // 보상에 대한 이름
            [SerializeField]
            public string presentName;

            public GotchaMileageReward (int gotchaMileage, int presentAmount, string presentType)
            {
                this.gotchaMileage = gotchaMileage;
                this.presentAmount = presentAmount;
                this.presentType = presentType;
                // The text key is "Gotcha.StableLabels.MileageItem." followed by the type.
                // presentName is assigned only here, never by the popup callback.
                this.presentName = TextManager.Instance["Gotcha.StableLabels.MileageItem." + presentType];
            }

            public override string ToString ()
            {
                // The placeholder indices follow the argument order, not reading order: Type uses
                // {2} (presentType) and Amount uses {1} (presentAmount).
                return string.Format ("[GotchaMileageReward]\n Hurdle:{0}, Type:{2}, Amount:{1}",
                                      gotchaMileage, presentAmount, presentType);
            }
        }


        public MileageStorage ()
        {

        }

        public override void Init ()
        {
            // Each callback is registered under the cache key it reads. earn_gotcha_mileage has no
            // registration of its own and is read inside the max callback.
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Register (this.OnApiMaxGotchaMileageChanged, "max_gotcha_mileage");
			cache.Register (this.OnApiCurGotchaMileageChanged, "cur_gotcha_mileage");
			cache.Register (this.OnApiPrevGotchaMileageChanged, "prev_gotcha_mileage");
			cache.Register (this.OnApiGotchaMileageRewardListChanged, "gotcha_mileage_achievements");
            cache.Register (this.OnApiGotchaMileageRewardChanged, "gotcha_mileage_popup");
            Debug.Log ("MileageStorage => Init)");
        }

        public void OnDestroy ()
        {
            ApiManager apiManager = ApiManager.Instance;

            // Teardown still proceeds when ApiManager.Instance or its Cache is null. Unregister
            // gets only the delegate, matching the five that Init registered.
            if (apiManager != null) {
                if (apiManager.Cache != null) {
                    apiManager.Cache.Unregister (this.OnApiMaxGotchaMileageChanged);
                    apiManager.Cache.Unregister (this.OnApiCurGotchaMileageChanged);
                    apiManager.Cache.Unregister (this.OnApiPrevGotchaMileageChanged);
                    apiManager.Cache.Unregister (this.OnApiGotchaMileageRewardListChanged);
                    apiManager.Cache.Unregister (this.OnApiGotchaMileageRewardChanged);
                }
            }
        }

        /// <summary>
        /// 현재 마일리지 비율 계산
        /// </summary>
        /// <value>The current mileage of the normal.</value>
        public float curGotchaMileageValue {
            // Gives the fraction of the cap: 50 of 200 gives 0.25. With a cap of 0, float division
            // yields NaN or infinity rather than throwing.
            get { return (float)_curGotchaMileage / _maxGotchaMileage; }
        }

        /// <summary>
        /// 이전 마일리지 비율 계산
        /// </summary>
        /// <value>The previous mileage of the normal.</value>
        public float prefGotchaMileageValue {
            get { return (float)_prevGotchaMileage / _maxGotchaMileage; }
        }

        // 획득 마일리지 리턴
        public int earnGotchaMileage {
            get { return _earnGotchaMileage; }
        }

        // 마일리지 정도 리턴(예 : 50 / 100)
        public string curMileageValueInfo {
            get { return _curGotchaMileage + "/" + _maxGotchaMileage; }
        }
        
        public List<GotchaMileageReward> mileageRewardList {
            get { return _mileageRewardList; }
        }

        //--------------------------------------------------
        // 보상 지급 미완료 상태인지 체크
        //--------------------------------------------------
        [HideInInspector, SerializeField]
        private GotchaMileageReward _lastReward;
        public bool hasReward {
            // True when the last popup's threshold equals the current mileage. _lastReward is
            // updated only by the popup callback.
            get { return _lastReward.gotchaMileage == _curGotchaMileage; }
        }
        
        public bool isIncreased {
            // After ResetCachedMileage both values are 0, so this stays false until new values
            // arrive.
            get { return _curGotchaMileage != _prevGotchaMileage; }
        }

        //--------------------------------------------------
        // 인덱스번호에 해당하는 슬롯의 보상 지급 여부 판단
        //--------------------------------------------------
        public bool IsRewarded (int slotIndex) {
            // A slot counts as rewarded once its threshold is at or below the current mileage.
            // With thresholds 10, 30, 50 and current 30, slots 0 to 2 give true, true, false. An
            // index past the end gives false; slotIndex must not be negative.
            if (slotIndex >= _mileageRewardList.Count) {
                return false;
            }
            if (_mileageRewardList[slotIndex].gotchaMileage > _curGotchaMileage) {
                return false;
            }
            return true;
        }

        //--------------------------------------------------
        // 마지막 보상 정보 리턴
        //--------------------------------------------------
        public GotchaMileageReward lastReward {
            get { return _lastReward; }
        }
        
        //--------------------------------------------------
        // 마일리지가 최대값인지 판단
        //--------------------------------------------------
        public bool IsMaxMileage {
            get { return _curGotchaMileage == _maxGotchaMileage; }
        }
        
        
        //--------------------------------------------------
        // 인덱스번호에 해당하는 슬롯이 현재 보상 진행 중인지 판단
        //--------------------------------------------------
        public bool IsCurrentReward(int slotIndex) {
            if (slotIndex >= _mileageRewardList.Count) {
                return false;
            }
            // Exact match only: with thresholds 10, 30, 50 and current 30, only slot 1 is current.
            if (_mileageRewardList[slotIndex].gotchaMileage != _curGotchaMileage) {
                return false;
            }
            return true;
        }
        
        //--------------------------------------------------
        // 인벤토리에(백가챠에) 들어갔다 나왔을 때, 
        // 현재 값과 이전 값을 지우기 위해 사용, 마일리지 슬라이드 보여주기 방지
        //--------------------------------------------------
        public void ResetCachedMileage () {
            // The max, earned value, reward list and _lastReward are left as they are.
            _curGotchaMileage = 0;
            _prevGotchaMileage = 0;
        }

        //--------------------------------------------------
        // ApiResult전달
        //--------------------------------------------------
        private void OnApiMaxGotchaMileageChanged (Hashtable previous, Hashtable changed) {
            if (changed.ContainsKey ("max_gotcha_mileage")) {
                // Convert.ToInt32 accepts the boxed JSON number whatever its numeric type. It
                // rounds doubles to the nearest integer, with ties to even, so 2.5 gives 2.
                _maxGotchaMileage = System.Convert.ToInt32 (changed ["max_gotcha_mileage"]);
            }
            // Earned mileage is taken from the same changed table that carries the max.
            if (changed.ContainsKey ("earn_gotcha_mileage")) {
                _earnGotchaMileage = System.Convert.ToInt32 (changed ["earn_gotcha_mileage"]);
            }
        }
        // ApiResult전달
        private void OnApiCurGotchaMileageChanged (Hashtable previous, Hashtable changed) {
            if (changed.ContainsKey ("cur_gotcha_mileage")) {
                _curGotchaMileage = System.Convert.ToInt32 (changed ["cur_gotcha_mileage"]);
            }
        }
        // ApiResult전달
        private void OnApiPrevGotchaMileageChanged(Hashtable previous, Hashtable changed) {
            if (changed.ContainsKey ("prev_gotcha_mileage")) {
                _prevGotchaMileage = System.Convert.ToInt32 (changed ["prev_gotcha_mileage"]);
            }
        }
        // ApiResult전달
        private void OnApiGotchaMileageRewardListChanged (Hashtable previous, Hashtable changed) {
            // The list is cleared before the key check, so a change without
            // gotcha_mileage_achievements leaves it empty. Entries keep their received order,
            // which IsRewarded and IsCurrentReward index by slot.
            _mileageRewardList.Clear ();
            if (changed.ContainsKey ("gotcha_mileage_achievements")) {
                IEnumerable mileageAchievements = changed ["gotcha_mileage_achievements"] as IEnumerable;
                
                foreach(object achievement in mileageAchievements) {
                    Hashtable achievementTable = achievement as Hashtable;
                    // Each entry must be an object with gotcha_mileage, present_amount and
                    // present_type keys.
                    GotchaMileageReward reward = new GotchaMileageReward(System.Convert.ToInt32(achievementTable["gotcha_mileage"]), 
                                                                          System.Convert.ToInt32(achievementTable["present_amount"]),
                                                                          achievementTable["present_type"] as string);
                    _mileageRewardList.Add(reward);
                } 
            }
        }
        // ApiResult전달
        private void OnApiGotchaMileageRewardChanged (Hashtable previous, Hashtable changed) {
            if (changed.ContainsKey ("gotcha_mileage_popup")) {
                Hashtable gmp = changed ["gotcha_mileage_popup"] as Hashtable;
                // The existing _lastReward instance is updated in place. presentName is not
                // refreshed, so it keeps whatever it held before.
                _lastReward.gotchaMileage = System.Convert.ToInt32(gmp["gotcha_mileage"]);
                _lastReward.presentAmount = System.Convert.ToInt32(gmp["present_amount"]);
                _lastReward.presentType = gmp["present_type"]  as string;
            }
        }
    }
}
