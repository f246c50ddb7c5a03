/*
 * Keeps the player's adventure level state in step with the API cache and exposes before-and-after
 * values for it. Init registers OnLevelChanged for four cache keys. Each incoming batch moves the
 * current experience and level data into the previous slots before writing the new ones, then
 * raises LevelChanged if experience was part of the batch. The Prev getters read the older
 * snapshot only when the batch that last set experience also carried level-up rewards; otherwise
 * they mirror the current values. CallLevelInfoApi calls the adventure_level_info API inside an
 * optional loading overlay, and OnDestroy unregisters the cache callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Common;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;

namespace Telreto.FxR
{
	public class AdventureLevelStorage : StorageBase
	{
		/// <summary>
		/// Set only when an experience update arrives: true when the same batch also carried
		/// level-up rewards. It decides which snapshot every Prev getter reads.
		/// </summary>
		[SerializeField]
		bool isLevelUp;
        /// <summary>
        /// Experience value before the most recent experience update, paired with curExp to get the
        /// gain.
        /// </summary>
        [SerializeField]
        double prevExp;
        [SerializeField]
        double curExp;
        /// <summary>
        /// Raised at the end of OnLevelChanged, and only for batches that contained an experience
        /// value.
        /// </summary>
        public System.Action LevelChanged;

        /// <summary>
        /// Holds the level data that was current before the last level-data update. It is filled by
        /// value, so later writes to curLevelData leave it intact.
        /// </summary>
        [SerializeField]
        AdventureLevelData prevLevelData;
        [SerializeField]
        AdventureLevelData curLevelData;
        /// <summary>
        /// Rewards for reaching the next level, rebuilt from the batch each time that key changes.
        /// </summary>
        [SerializeField]
        List<AdventureLevelUpReward> nextRewards;
        /// <summary>
        /// Rewards granted by the level-up in the latest batch that carried them, rebuilt on each
        /// such batch.
        /// </summary>
        [SerializeField]
        List<AdventureLevelUpReward> levelupRewards;

        public bool IsLevelUp { get { return isLevelUp; } }

        /// <summary>
        /// Experience gained by the last update, e.g. 1400 before and 1600 after gives 200.
        /// </summary>
        public double GetExp { get { return curExp - prevExp; } }
        public int CurLevel { get { return curLevelData.Level; } }

        public int CurBerserkSlotAdd { get { return curLevelData.BerserkSlotAdd; } }
        /// <summary>
        /// With no level-up, the previous and current levels are the same, so this and the other
        /// Prev getters fall back to curLevelData.
        /// </summary>
        public int PrevBerserkSlotAdd {  get { return isLevelUp ? prevLevelData.BerserkSlotAdd : curLevelData.BerserkSlotAdd; } }

        public float CurScoreBoost { get { return curLevelData.ScoreBoost; } }
        public float PrevScoreBoost { get { return isLevelUp ? prevLevelData.ScoreBoost : curLevelData.ScoreBoost; } }

        public int CurDamageBoost { get { return curLevelData.DamageBoost; } }
        public int PrevDamageBoost { get { return isLevelUp ? prevLevelData.DamageBoost : curLevelData.DamageBoost; } }

        public bool CurStoryResurrect { get { return curLevelData.ActiveStoryResurrect; } }
        public bool PrevStoryResurrect { get { return isLevelUp ? prevLevelData.ActiveStoryResurrect : curLevelData.ActiveStoryResurrect; } }

        public bool CurHellModeOpen { get { return curLevelData.ActiveHellModeOpen; } }
        public bool PrevHellModeOpen { get { return isLevelUp ? prevLevelData.ActiveHellModeOpen : curLevelData.ActiveHellModeOpen; } }

        public bool CurBlitzModeOpen { get { return curLevelData.ActiveBlitzModeOpen; } }
        public bool PrevBlitzModeOpen { get { return isLevelUp ? prevLevelData.ActiveBlitzModeOpen : curLevelData.ActiveBlitzModeOpen; } }

        public List<AdventureLevelUpReward> NextRewards { get { return nextRewards; } }
        public List<AdventureLevelUpReward> LevelUpRewards { get { return levelupRewards; } }

        public float CurExpRatio
        {
            get
            {              
                // Progress through the current level's band: with PrevMaxExp 1000, MaxExp 1500 and
                // curExp 1200 this is 200 / 500 = 0.4. A zero-width band yields 0 instead of
                // dividing by zero.
                double result = curExp - curLevelData.PrevMaxExp;
                double maxResult = curLevelData.MaxExp - curLevelData.PrevMaxExp;
                return maxResult == 0 ? 0 : (float)(result / maxResult);
            }
        }
        /// <summary>
        /// Turns a percentage into a fraction, e.g. 15 becomes 0.15. Like the Prev getters, it uses
        /// the pre-level-up value after a level-up.
        /// </summary>
        public float ResultScoreBoostValue { get { return (isLevelUp ? prevLevelData.ScoreBoost : curLevelData.ScoreBoost) / 100f; } }
        public int PrevLevel { get { return isLevelUp ? prevLevelData.Level : curLevelData.Level; } }
        public float PrevExpRatio
        {
            get
            {
                // After a level-up, the old experience is measured against the old level's band,
                // e.g. prevExp 1400 in 1000..1500 gives 0.8. Otherwise both values share the
                // current band.
                if (isLevelUp)
                {
                    double result = prevExp - prevLevelData.PrevMaxExp;
                    double maxResult = prevLevelData.MaxExp - prevLevelData.PrevMaxExp;
                    return maxResult == 0 ? 0 : (float)(result / maxResult);
                }
                else
                {
                    double result = prevExp - curLevelData.PrevMaxExp;
                    double maxResult = curLevelData.MaxExp - curLevelData.PrevMaxExp;
                    return maxResult == 0 ? 0 : (float)(result / maxResult);
                }
            }
        }

		public override void Init()
		{
			base.Init();
			// Cleared so the Prev getters use current data until an experience update arrives.
			this.isLevelUp = false;
            var cache = ApiManager.Instance.Cache;
            // OnLevelChanged is called for batches containing any of these keys and checks each
            // key itself, since one batch may hold only some of them.
            cache.Register(OnLevelChanged, new string[] {
                "adventure_level_cur_exp",
                "adventure_next_level_rewards",
                "adventure_level_up_rewards",
                "adventure_level_cur_data"
            });
			Debug.Log("AdventureLevelStorage => Init)");
		}

        public void OnDestroy()
        {
            var api = ApiManager.Instance;
            // Guards against the manager or its cache being null when this object is destroyed.
            if (api != null && api.Cache != null)
            {
                api.Cache.Unregister(OnLevelChanged);
            }
        }

		/// <summary>
		/// Experience is handled before the reward and level data keys, and LevelChanged is raised
		/// only after all keys in the batch have been applied.
		/// </summary>
		void OnLevelChanged(Hashtable previous, Hashtable changed)
		{
			if (changed.ContainsKey("adventure_level_cur_exp"))
			{
                // Must run before curExp is overwritten; otherwise GetExp would always return
                // zero.
                prevExp = curExp;
				curExp = (double)changed["adventure_level_cur_exp"];
				// A level-up is inferred from level-up rewards arriving in the same batch as the
				// experience. A batch without experience leaves the flag unchanged.
				this.isLevelUp = (changed.ContainsKey("adventure_level_up_rewards"));
			}
			if (changed.ContainsKey("adventure_level_up_rewards"))
			{
				// Replaces the list instead of appending to it; entries that are not tables are
				// skipped.
				this.levelupRewards.Clear();
				ArrayList list = changed["adventure_level_up_rewards"] as ArrayList;
				foreach (object it in list)
				{
					Hashtable table = it as Hashtable;
					if (table != null)
					{
						AdventureLevelUpReward item = new AdventureLevelUpReward(table);
						this.levelupRewards.Add(item);
					}
				}
			}
			if (changed.ContainsKey("adventure_next_level_rewards"))
			{
				// Same rebuild as the level-up rewards above, for the next-level rewards.
				this.nextRewards.Clear();
				ArrayList list = changed["adventure_next_level_rewards"] as ArrayList;
				foreach (object it in list)
				{
					Hashtable table = it as Hashtable;
					if (table != null)
					{
						AdventureLevelUpReward item = new AdventureLevelUpReward(table);
						this.nextRewards.Add(item);
					}
				}
			}
			if (changed.ContainsKey("adventure_level_cur_data"))
			{
				Hashtable table = changed["adventure_level_cur_data"] as Hashtable;
                // Snapshot the old level before overwriting it. Swapping these two lines would
                // leave prev and cur identical.
                prevLevelData.SetLevelData(curLevelData);
				curLevelData.SetLevelData(table);
			}
			// A batch with only reward or level data updates the fields without notifying
			// listeners.
			if (changed.ContainsKey("adventure_level_cur_exp") && LevelChanged != null) LevelChanged();
		}

        public void CallLevelInfoApi(System.Action onSuccess, System.Action onFailed, bool showOverlay)
        {
            // When the adventure level feature is off, the API is skipped and onSuccess runs at
            // once.
            if (LocalizationManager.Instance.UseAdventureLevel())
            {
                if (showOverlay)
                {
                    PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");
                } 
                
                // The response table is not read here; the success handler only closes the overlay
                // and runs onSuccess.
                ApiManager.Instance.CallApi("adventure_level_info", null,
                               (Hashtable data) =>
                               {
                                   if (showOverlay)
                                   {
                                       GUIController.Instance.CloseEntityAllOverlayPanels();
                                   }
                                   if (onSuccess != null) onSuccess();
                               },
                               (int code, string err, Hashtable param) =>
                               {
                                   if (showOverlay)
                                   {
                                       GUIController.Instance.CloseEntityAllOverlayPanels();
                                   }
                                   // The overlay is closed before the error handler runs so any
                                   // error popup is not hidden behind it; its OK runs onFailed.
                                   ErrorHandleUtil.HandleApiError(code, err, param, () => { if (onFailed != null) onFailed(); });
                               });
            }
            else
            {
                onSuccess();
            }
        }

        /// <summary>
        /// Serializable snapshot of one level's numbers. The feature flags are stored as 0 or 1
        /// ints and exposed as bools.
        /// </summary>
        [System.Serializable]
        public class AdventureLevelData
        {            
            [SerializeField]
            int level;
            [SerializeField]
            double prevMaxExp;
            [SerializeField]
            double maxExp;
            [SerializeField]
            float scoreBoost;
            [SerializeField]
            int berserkSlotAdd;
            [SerializeField]
            int damageBoost;
            [SerializeField]
            int activeStoryResurrect;
            [SerializeField]
            int activeHellModeOpen;
            [SerializeField]
            int activeBlitzModeOpen;

            public int Level { get { return level; } }
            public double PrevMaxExp { get { return prevMaxExp; } }
            public double MaxExp { get { return maxExp; } }
            public float ScoreBoost { get { return scoreBoost; } }
            public int BerserkSlotAdd { get { return berserkSlotAdd; } }
            public int DamageBoost { get { return damageBoost; } }
            public bool ActiveStoryResurrect { get { return activeStoryResurrect == 0 ? false : true; } }
            public bool ActiveHellModeOpen { get { return activeHellModeOpen == 0 ? false : true; } }
            public bool ActiveBlitzModeOpen { get { return activeBlitzModeOpen == 0 ? false : true; } }

            public void SetLevelData(Hashtable dataTable)
            {
                // The table holds numbers as boxed doubles, so each is unboxed as double before
                // narrowing, and the int cast truncates. These first five keys are required,
                // because unboxing a missing (null) entry throws.
                level = (int)(double)dataTable["level"];
                prevMaxExp = (double)dataTable["prev_max_exp"];
                maxExp = (double)dataTable["max_exp"];
                scoreBoost = (float)(double)dataTable["score_boost"];
                berserkSlotAdd = (int)(double)dataTable["berserk_slot_add"];
                // Optional keys: a missing entry reads as null from the Hashtable and defaults to
                // 0, which turns that feature off.
                damageBoost = dataTable["damage_boost"] != null ? (int)(double)dataTable["damage_boost"] : 0;
                activeStoryResurrect = dataTable["active_story_resurrect"] != null ? (int)(double)dataTable["active_story_resurrect"] : 0;
                activeBlitzModeOpen = dataTable["blitz_enter"] != null ? (int)(double)dataTable["blitz_enter"] : 0;
                activeHellModeOpen = dataTable["hell_enter"] != null ? (int)(double)dataTable["hell_enter"] : 0;
            }

            /// <summary>
            /// Copies values field by field so this instance stays independent of the source. The
            /// bools are stored back as 1 or 0.
            /// </summary>
            public void SetLevelData(AdventureLevelData levelData)
            {
                level = levelData.Level;
                prevMaxExp = levelData.PrevMaxExp;
                maxExp = levelData.MaxExp;
                scoreBoost = levelData.ScoreBoost;
                berserkSlotAdd = levelData.BerserkSlotAdd;
                damageBoost = levelData.DamageBoost;
                activeStoryResurrect = levelData.ActiveStoryResurrect ? 1 : 0;
                activeBlitzModeOpen = levelData.ActiveBlitzModeOpen ? 1 : 0;
                activeHellModeOpen = levelData.ActiveHellModeOpen ? 1 : 0;
            }
        }

        [System.Serializable]
        public class AdventureLevelUpReward
        {
            [SerializeField]
            string id;
            [SerializeField]
            int amount;

            public int Amount { get { return amount; } }

            /// <summary>
            /// Looks up a display name for the reward id, and returns the raw id when no
            /// ModelManager instance exists.
            /// </summary>
            public string SkinName
            {
                get
                {
                    if (ModelManager.Instance != null)
                    {
                        return ModelManager.Instance.LocalDataStorage.GetSkinNameById(id);
                    } else
                    {
                        return id;
                    }
                   
                }
            }

            public AdventureLevelUpReward(Hashtable data)
            {
                id = data["id"] as string;
                // amount must be present and numeric; id becomes null if it is absent or not a
                // string.
                amount = (int)(double)data["amount"];
            }
        }
    }
}
