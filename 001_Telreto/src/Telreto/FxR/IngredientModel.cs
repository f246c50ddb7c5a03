/*
 * Base model for anything that can be levelled and fed as material. The Rank and Level setters
 * recompute required experience, material experience and the commission factor from
 * LocalDataStorage tables, so those values follow every change. GetIngredientResult uses the same
 * tables to preview a level-up from a list of materials without changing this model.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR
{
    public class IngredientModel : ModelBase
    {
        public string Id;

        [NonSerialized]
        public string InventoryKey = string.Empty;

        // INFO: 등급
        private string rank = "C";

        // INFO: 레벨
        private int level = 0;

        // INFO: 최대 경험치
        private int maxExp = 0;

        // INFO: 현재 경험치
        protected int ingredientExp = 0;

        /// <summary>
        /// Experience already earned toward the next level, loaded from cur_exp.
        /// </summary>
        public int CurExp { get; private set; }
        public string Rank 
        { 
            get
            {
                return this.rank;            
            }
            set
            {
                this.rank = value;
                RefreshFromClientData();
            }
        }
        public int Level 
        {
            get
            {
                return this.level;
            }
            set
            {
                this.level = value;
                RefreshFromClientData();
            }
        }
        public int MaxExp { get { return this.maxExp; } }
        public virtual int IngredientExp
        {
            get
            {
                // Scaled and truncated: a base of 150 with multiplier 1.5 gives 225, and with 0.9
                // gives 135.
                return (int)( this.ingredientExp * this.ExpMultiplier );
            }
        }

        public double CommissionFactor { get; private set; }

        public double ExpMultiplier { get; protected set; }
        public double PriceMultiplier { get; protected set; }

        /// <summary>
        /// MaxExp is 0 when no requirement exists for this rank and level, which is read as max
        /// level.
        /// </summary>
        public bool IsMaxLevel { get { return MaxExp <= 0; } }
        public bool IsMaxRank { get; private set; }

        // function
        public override void Init(Hashtable info)
        {
            base.Init(info);
            // Reset before loading, so a subclass that reads multipliers after base.Init keeps its
            // values.
            this.ExpMultiplier = 1.0f;
            this.PriceMultiplier = 1.0f;
            this.LoadServerData(info);
            // Called again so the derived values are set even when info has neither lv nor rank.
            this.RefreshFromClientData();
        }

        public class LevelUpResultInfo
        {
            public LevelUpResultInfo(int level, int commission, float expRatio, bool isMaxLevel)
            {
                this.Level = level;
                this.Commission = commission;
                this.ExpRatio = expRatio;
                this.IsMaxLevel = isMaxLevel;
            }

            public int Level { get; private set; }
            public int Commission { get; private set; }
            public float ExpRatio { get; private set; }
            public bool IsMaxLevel { get; private set; }
        }

        public LevelUpResultInfo GetIngredientResult(List<IngredientModel> ingredientModels)
        {
            var storage = ModelManager.Instance.LocalDataStorage;

            int ingredientExp = 0;
            int curExp = this.CurExp;
            int level = this.Level;

            int totalCommission = 0;
            float totalExpFactor = 0.0f;

            bool isMaxLevel = false;

            foreach (var m in ingredientModels)
            {
                ingredientExp += m.IngredientExp;
            }
            // Fills one level per pass, and only the first pass counts CurExp. Example: CurExp 30
            // of 100 with 150 from materials uses 70 (adding 0.7), then rises one level; if that
            // level needs 200, it uses 80 (adding 0.4), giving an ExpRatio of 1.1. The loop stops
            // at max level or when no requirement exists.
            while (ingredientExp > 0)
            {
                if (storage.IsMaxLevel(this.rank, level))
                {
                    isMaxLevel = true;
                    break;
                }
                int requireExp = 0;
                if (!storage.TryGetRequireExp(this.rank, level, out requireExp))
                {
                    break;
                }

                int exp = System.Math.Min(ingredientExp, requireExp - curExp);
                // Commission uses the factor of the level being filled and is truncated per level.
                totalCommission += (int)(exp * storage.GetRequireCommissionFactor(this.rank, level));
                totalExpFactor += (float)exp / requireExp;
                ingredientExp -= exp;
                curExp = 0;
                if (ingredientExp > 0)
                {
                    level += 1;
                }
            }
            return new LevelUpResultInfo(level, totalCommission, totalExpFactor, isMaxLevel);
        }

        private void LoadServerData(Hashtable info)
        {
            if (info == null)
            {
                return;
            }
            if (info.ContainsKey("id"))
            {
                this.Id = info["id"] as string;
            }
            if (info.ContainsKey("lv"))
            {
                // Level is set before Rank, so the Level setter refreshes with the old rank, and
                // the Rank setter then refreshes with both new values.
                this.Level = (int)((double)info["lv"]);
            }
            if (info.ContainsKey("rank"))
            {
                this.Rank = info["rank"] as string;
            }
            if (info.ContainsKey("cur_exp"))
            {
                this.CurExp = (int)((double)info["cur_exp"]);
            }
            // Checked after the rank is loaded; with no rank key it tests the current Rank, C by
            // default.
            this.IsMaxRank = !ModelManager.Instance.RankDataStorage.CanRankUp(this.Rank);
        }

        private void RefreshFromClientData()
        {
            var storage = ModelManager.Instance.LocalDataStorage;
            if (storage == null)
            {
                return;
            }
            // A failed lookup zeroes MaxExp, which makes IsMaxLevel true.
            if (!storage.TryGetRequireExp(this.rank, this.level, out this.maxExp))
            {
                this.maxExp = 0;
            }
            this.ingredientExp = storage.GetIngredientExp(this.rank, this.level);
            this.CommissionFactor = storage.GetRequireCommissionFactor(this.rank, this.level);
        }

        public virtual string GetName()
        {
            return string.Empty;
        }

        public virtual string GetSkinName()
        {
            return string.Empty;
        }
    }
}
