/*
 * Fills the gacha mileage popup from MileageStorage when Init runs: fixed localized labels, a
 * colored tip showing the mileage just earned, and a gauge with a value label for the current
 * total. The values are read once at Init and are not refreshed later. PlayFirework plays the
 * firework effect on demand.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class MileagePopupView : PopupView
    {
        [SerializeField]
        private UISlider mileageGauge;
        [SerializeField]
        private UILabel2 valueLabel;

        [SerializeField]
        private GUIFirework firework;

        /// <summary>
        /// Color given to the earned mileage tip through StringUtil.Coloring; white unless changed
        /// in the inspector.
        /// </summary>
        [SerializeField]
        private Color earnLabelColor = Color.white;

        [SerializeField]
        private StableLabels stableLabels;

        public override void Init()
        {
            base.Init();

            // Both steps read model data, so the storage must be filled before the popup's Init
            // runs.
            SetStableLabels();
            SetCurMileage();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void PlayFirework()
        {
            // Plays the firework at the firework object's own transform.
            firework.ShowFirework(firework.transform, true);
        }

        void SetStableLabels()
        {
            stableLabels.labelTitle.text = TextManager.Instance["Gotcha.StableLabels.MileagePopup.Title"];
            stableLabels.labelSubTitle.text = TextManager.Instance["Gotcha.StableLabels.MileagePopup.SubTitle"];

            stableLabels.labelTip2.text = TextManager.Instance["Gotcha.StableLabels.MileagePopup.Tip2"];

            var earnMileage = ModelManager.Instance.MileageStorage.earnGotchaMileage;
            // The earned amount goes into the localized template as its first format argument
            // before the whole string is colored.
            var earnMileageMessage = string.Format(TextManager.Instance["Gotcha.StableLabels.MileagePopup.Tip1"], earnMileage);
            earnMileageMessage = StringUtil.Coloring(earnMileageMessage, earnLabelColor);
            stableLabels.labelTip1.text = earnMileageMessage;

            // Every reward label gets the same localized text.
            for (int idx = 0; idx < stableLabels.RewardLabel.Count; idx++)
            {
                stableLabels.RewardLabel[idx].text = TextManager.Instance["Gotcha.StableLabels.MileagePopup.RewardLabel"];
            }
        }

        void SetCurMileage()
        {
            var mileageStorage = ModelManager.Instance.MileageStorage;

            // The storage value goes straight to the slider, and the label uses a string the
            // storage has already formatted.
            mileageGauge.sliderValue = mileageStorage.curGotchaMileageValue;
            valueLabel.text = mileageStorage.curMileageValueInfo;
        }

        /// <summary>
        /// Public fields, so SetStableLabels can write to the labels directly.
        /// </summary>
        [System.Serializable]
        class StableLabels
        {
            [SerializeField]
            public UILabel2 labelTitle;
            [SerializeField]
            public UILabel2 labelSubTitle;
            [SerializeField]
            public UILabel2 labelTip1;
            [SerializeField]
            public UILabel2 labelTip2;
            [SerializeField]
            public List<UILabel2> RewardLabel;
        }
    }
}
