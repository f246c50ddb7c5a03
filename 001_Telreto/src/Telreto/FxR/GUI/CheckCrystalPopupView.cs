/*
 * Shows the player's free and premium crystal balances in a popup. Init sets the localized title
 * and message, fills the fixed captions through the nested StableLabels group, then writes both
 * balances from the user data model.
 */
using System;
using UnityEngine;


namespace Telreto.FxR.GUI
{
    public class CheckCrystalPopupView : PopupView
    {

        [SerializeField]
        UILabel2 freeCashCount;
        [SerializeField]
        UILabel2 premiumCashCount;

        [SerializeField]
        StableLabels stableLabels;



        public override void Init()
        {
            base.Init();          
            // titleLabel and messageLabel are inherited and are written only after base.Init has
            // run.
            titleLabel.text = TextManager.Instance["CheckCrystal.StableLabels.Title"];
            messageLabel.text = TextManager.Instance["CheckCrystal.StableLabels.Message"];
            stableLabels.SetDefaultLabels();
            // Balances are read once at init. The labels do not follow later changes to FreeCash
            // or PremiumCash.
            InputCrisytalInfo();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
          
        }

        void InputCrisytalInfo()
        {
            freeCashCount.text = ModelManager.Instance.UserDataStorage.FreeCash.ToString();
            premiumCashCount.text = ModelManager.Instance.UserDataStorage.PremiumCash.ToString();
        }


        /// <summary>
        /// Groups the three caption labels so they serialize as one inspector block. Their text
        /// never depends on the user's data.
        /// </summary>
        [Serializable]
        class StableLabels
        {
            [SerializeField]
            UILabel2 freeCashLabel;
            [SerializeField]
            UILabel2 premiumCashLabel;
            [SerializeField]
            UILabel2 guideLineLabel;

            public void SetDefaultLabels()
            {
                freeCashLabel.text = TextManager.Instance["CheckCrystal.StableLabels.FreeCrystalLabel"];
                premiumCashLabel.text = TextManager.Instance["CheckCrystal.StableLabels.PremiumCrystalLabel"];
                guideLineLabel.text = TextManager.Instance["CheckCrystal.StableLabels.CrystalGuideLine"];
            }
        }
    }
}
