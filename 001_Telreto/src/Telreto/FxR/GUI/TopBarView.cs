/*
 * Top bar view that writes player resources and status into its labels, sprites and switches.
 * Callers push values through the Set and Refresh methods, and the view only formats them, for
 * example inventory counts as "cur/max" and AP as icons plus a label. The nested level plate
 * groups the ranking grade, ranking, level and experience widgets. Each of its setters skips
 * widgets left unassigned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Telreto.FxR.Common;
using Telreto.FxR.Api;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
	public class TopBarView : LocaleView
	{
		[SerializeField]
		private UILabel2 apGetTimerLabel;
		[SerializeField]
		private GameObject rubyPlus;
        [SerializeField] private UISprite crytalIcon;
		[SerializeField]
		private UILabel2 rubyLabel;
		[SerializeField]
		private UILabel2 crystalLabel;
		[SerializeField]
		private GameObject hidables;
		[SerializeField]
		private UISlicedSprite background;
		[SerializeField]
		private GameObject timer;
		[SerializeField]
		private GameObject inventory;

		[SerializeField]
		private UILabel2 actorCountLabel;
		[SerializeField]
		private UILabel2 weaponCountLabel;
		[SerializeField]
		private LevelPlateInfo levelPlateInfo;
		[SerializeField]
		private List<OnOffSwitch> apIconList = new List<OnOffSwitch>();
		
		/// <summary>
		/// Serializable so its widget references can be assigned in the Inspector along with the
		/// view's own fields.
		/// </summary>
		[Serializable]
		private class LevelPlateInfo
		{
			[SerializeField]
			private UISprite globalRankingGradeIcon;
			[SerializeField]
			private UILabel2 globalRankingGradeLabel;
			[SerializeField]
			private UILabel2 globalRankingLabel;
			[SerializeField]
			private UILabel2 levelLabel;
			[SerializeField]
			private UILabel2 expRatioLabel;
			[SerializeField]
			private UISlider expGauge;

			public void SetGlobalRankingGrade(string iconSkinName, string gradeText)
			{
				if (globalRankingGradeIcon != null) {
					globalRankingGradeIcon.spriteName = iconSkinName;
				}

				if (globalRankingGradeLabel != null) {
					globalRankingGradeLabel.text = gradeText;
				}
			}

			public void SetGlobalRanking(string ranking)
			{
				if (globalRankingLabel != null) {
					globalRankingLabel.text = ranking;
				}
			}

			public void SetLevel(int level)
			{
				if (levelLabel != null) {
					levelLabel.text = level.ToString();
				}
			}

			public void SetExpRatio(float ratio)
			{
				if (expGauge != null) {
					expGauge.sliderValue = ratio;
				}

				if (expRatioLabel != null) {
					// The percentage is truncated: ratio 0.456 fills the gauge to 0.456 and shows
					// "45%".
					float ratioPercent = ratio * 100f;
					expRatioLabel.text = string.Format("{0}%", (int)ratioPercent);
				}
			}
		}

        public override void Init()
        {
            base.Init();
            // The crystal icon sprite name is taken directly from the user's crystal type.
            crytalIcon.spriteName = ModelManager.Instance.UserDataStorage.CrystalType;

        }

        protected override void OnDestroy()
		{
		}

		public void SetRuby(int money)
		{
			if (rubyLabel != null) {
				rubyLabel.text = money.ToString();
			}
		}

		public void SetCrystal(int crystal)
		{
			if (crystalLabel != null) {
                crystalLabel.text = crystal.ToString();
			}
		}

        public void SetCrystal(int free, int premium)
        {
            if (crystalLabel != null)
            {
                // Shows both values separated by a space, so 10 and 3 give "10 3".
                crystalLabel.text = string.Format("{0} {1}", free, premium);
            }
        }

        public void SetActorInven(int curActor, int maxActor)
		{
			if (actorCountLabel != null) {
				actorCountLabel.text = string.Format("{0}/{1}", curActor, maxActor);
			}
		}

		public void SetWeaponInven(int curWeapon, int maxWeapon)
		{
			if (weaponCountLabel != null) {
				weaponCountLabel.text = string.Format("{0}/{1}", curWeapon, maxWeapon);
			}
		}

		public void SetActiveInven(bool active)
		{
			SetVisibilityWithLocale(inventory, active);
		}

		public void SetActiveTimer(bool active)
		{
			SetVisibilityWithLocale(timer, active);
		}

		public void SetHidableActive(bool enable)
		{
			hidables.SetActive(enable);
			// The background sprite follows the hidable group, using "header_bar" when it is shown
			// and "header_bar_ready" when it is hidden.
			if (enable) {
				background.spriteName = "header_bar";
			} else {
				background.spriteName = "header_bar_ready";
			}
		}

		private void RefreshApLabel(int apCount, int maxApCount, int apGetTimer)
		{
			// At max it shows the localized max text. Above max it shows the excess, so 7 of 5
			// shows "+2". Below max it shows the countdown as m:ss from only the minutes and
			// seconds components, so 75 seconds shows "1:15".
			if (apCount == maxApCount) {
				apGetTimerLabel.text = TextManager.Instance["Main.ApMax"];
			} else if (apCount > maxApCount) {
				int remainValue = apCount - maxApCount;
				apGetTimerLabel.text = string.Format("+{0}", remainValue);
			} else {
				TimeSpan apTimer = TimeSpan.FromSeconds(apGetTimer);
				apGetTimerLabel.text = string.Format("{0:D1}:{1:D2}", apTimer.Minutes, apTimer.Seconds);
			}
		}

		public void RefreshAp(int apCount, int maxApCount, int apGetTimer)
		{
			RefreshApIcons(apCount);
			RefreshApLabel(apCount, maxApCount, apGetTimer);
		}

		private void RefreshApIcons(int apCount)
		{
			// Icon i is on while i < apCount: 3 AP with 5 icons lights the first three, and AP
			// beyond the icon count keeps them all on.
			foreach(OnOffSwitch apIcon in apIconList) {
				apIcon.IsOn = apCount > 0;
				apCount--;
			}
		}

		public void RefreshPlateGrade(string mainGrade, string subGrade)
		{
			// Both grades must be non-null. For example, "Gold" and "II" give the skin
			// "plate_gold_ii".
			string skinName = "plate_" + mainGrade.ToLower() + "_" + subGrade.ToLower();
			string gradeText = CommonUtil.LeagueGradeToString(mainGrade, subGrade);
			levelPlateInfo.SetGlobalRankingGrade(skinName, gradeText);
		}

		public void RefreshPlateRanking(int ranking)
		{
			// The ranking number is placed into the localized postfix text before it reaches the
			// plate.
			string rankingText = string.Format(TextManager.Instance["GlobalRanking.Ranking.Postfix"], ranking);
			levelPlateInfo.SetGlobalRanking(rankingText);
		}

		public void RefreshPlateLevel(int level)
		{
			levelPlateInfo.SetLevel(level);
		}

		public void RefreshPlateExpGauge(float ratio)
		{
			levelPlateInfo.SetExpRatio(ratio);
		}
	}
}
