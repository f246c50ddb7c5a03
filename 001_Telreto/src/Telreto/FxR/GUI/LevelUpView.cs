/*
 * Drives the level-up screen, which has target, source and result panels, each with an empty and a
 * full group. SetTarget fills the target and result panels, SetSource enables the level-up button
 * only for a non-empty list, and SetExpInfo draws the current and expected experience gauges with
 * a percentage. ClearTarget and ClearSource return to the empty state. Init subscribes to fever
 * state changes to toggle the training fever banner, and OnDestroy must remove that subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class LevelUpView : ViewBase
	{
		[SerializeField] GameObject emtpyTargetGroup;
		[SerializeField] GameObject fullTargetGroup;
		[SerializeField] GameObject emtpySourceGroup;
		[SerializeField] GameObject fullSourceGroup;
		[SerializeField] GameObject emtpyResultGroup;
		[SerializeField] GameObject fullResultGroup;

		[SerializeField] UITexture targetTexture;
		[SerializeField] UILabel2 targetDamageLabel;
		[SerializeField] UILabel2 targetSpeedLabel;
		[SerializeField] UILabel2IntCache targetLevelLabel;
		[SerializeField] UILabel2 targetNameLabel;
		[SerializeField] UISprite targetRankIcon;

		[SerializeField] UITexture resultTexture;
		[SerializeField] UILabel2 resultDamageLabel;
		[SerializeField] UILabel2 resultSpeedLabel;
		[SerializeField] UISlider resultCurExpGauge;
		[SerializeField] UISlider resultNextExpGauge;
		[SerializeField] UILabel2IntCache resultLevelLabel;
		[SerializeField] UILabel2 resultNameLabel;
		[SerializeField] UISprite resultRankIcon;
		[SerializeField] UILabel2 resultDiffLabel;
		[SerializeField] UILabel2 resultPercentLabel;

		[SerializeField] FeverLongBannerView feverInfoLabel;
		[SerializeField] FeverLongBannerView feverLongLabel;

		[SerializeField] GameObject levelUpButton;
		[SerializeField] UISprite levelUpButtonBG;
		[SerializeField] UILabel2 levelUpCommissionLabel;
		[SerializeField] UILabel2 levelUpButtonLabel;

		[SerializeField] GameObject levelUpMark;

		[SerializeField] Color rankColorDefaultColor;
		[SerializeField] Color expectExpColor;
		[SerializeField] Color curExpColor;
		[SerializeField] Color disabledButtonColor;

		[SerializeField] private StableLabels stableLabels;

		/// <summary>
		/// Holds the placeholder picture the target texture had at load time; ClearTarget puts it
		/// back into both the target and the result textures.
		/// </summary>
		Texture defaultTargetTexture;

		public override void Init()
		{
			base.Init();
			SetFeverBannerIcon();

			// This subscription is paired with the removal in OnDestroy; without it, the manager
			// would keep calling into a destroyed view.
			FeverManager.Instance.FeverStateChange += SetFeverBannerIcon;

			// The placeholder is captured before ClearTarget runs, because ClearTarget assigns it
			// to both textures.
			defaultTargetTexture = targetTexture.mainTexture;

			stableLabels.SetStableLabels();

			ClearTarget();
			ClearSource();
		}

		protected override void OnDestroy()
		{
			FeverManager.Instance.FeverStateChange -= SetFeverBannerIcon;
			base.OnDestroy();
		}

		public void ClearSource()
		{
			emtpySourceGroup.SetActive(true);
			fullSourceGroup.SetActive(false);
		}

		/// <summary>
		/// Both null and empty lists clear the source panel and disable the button; the early
		/// return in the null case keeps items.Count from being read.
		/// </summary>
		public void SetSource(List<IngredientModel> items)
		{
			// 빈 값
			if (items == null) { 
				ClearSource();
				SetLevelUpButtonEnabled(false);
				return;
			}

			if (items.Count == 0)
			{
				ClearSource();
				SetLevelUpButtonEnabled(false);
			}
			else
			{
				emtpySourceGroup.SetActive(false);
				fullSourceGroup.SetActive(true);
				SetLevelUpButtonEnabled(true);
			}
		}

		public void ClearTarget()
		{
			emtpyTargetGroup.SetActive(true);
			fullTargetGroup.SetActive(false);

			emtpyResultGroup.SetActive(true);
			fullResultGroup.SetActive(false);

			// The fever info banner is hidden here even during a fever; SetTarget shows it again
			// if training fever is active.
			if (feverInfoLabel != null)
				feverInfoLabel.gameObject.SetActive(false);

			targetDamageLabel.text = string.Empty;
			targetSpeedLabel.text = string.Empty;
			targetNameLabel.text = string.Empty;

			// The result panel is reset to zeros and empty text so that values from the previous
			// target do not remain.
			resultCurExpGauge.sliderValue = 0;
			resultNextExpGauge.sliderValue = 0;
			resultLevelLabel.IntValue = 0;
			resultNameLabel.text = string.Empty;
			resultDamageLabel.text = string.Empty;
			resultSpeedLabel.text = string.Empty;
			levelUpButtonLabel.text = TextManager.Instance["LevelUp.LevelUpButtonDefault"];

			targetTexture.mainTexture = defaultTargetTexture;
			resultTexture.mainTexture = defaultTargetTexture;

			// LabelToUser is checked for null here but not in SetTarget.
			if (targetLevelLabel.LabelToUser != null)
			{
				targetLevelLabel.LabelToUser.color = rankColorDefaultColor;
			}

			if (feverLongLabel != null)
			{
				// HideBanner 함수의 콜백으로 destroy()수행하도록 구성.
				feverLongLabel.HideBanner(() => Destroy(feverLongLabel.gameObject));
			}
			
			targetNameLabel.color = rankColorDefaultColor;
			if (resultLevelLabel.LabelToUser != null)
			{
				resultLevelLabel.LabelToUser.color = rankColorDefaultColor;
			}
			resultNameLabel.color = rankColorDefaultColor;
		}

		/// <summary>
		/// Example: maxExp 100, curExp 60, expectExp 50 gives a current gauge of 0.6 and an
		/// expected ratio of 1.1. That shows the level-up mark and clamps the next gauge to 1. A
		/// maxExp of 0 zeroes both gauges instead of dividing by zero.
		/// </summary>
		public void SetExpInfo(int maxExp, int curExp, int expectExp, float getRatio, bool isPreview)
		{
			if (maxExp == 0) {
				resultCurExpGauge.sliderValue = 0;
				resultNextExpGauge.sliderValue = 0;
			}
			else
			{
				resultCurExpGauge.sliderValue = (float)curExp / maxExp;

				float expectedSliderValue = (float)(curExp + expectExp) / maxExp;
				if (expectedSliderValue > 1f)
				{
					levelUpMark.SetActive(true);
				}
				else
				{
					levelUpMark.SetActive(false);
				}

				resultNextExpGauge.sliderValue = Mathf.Min(expectedSliderValue, 1f);
			}

			// Previews, or a zero expected gain, show the current fill with truncation: curExp 2
			// of maxExp 3 gives 66%. Otherwise getRatio is rounded to the nearest integer, so 0.42
			// shows 42%, and the label uses expectExpColor.
			if (isPreview || expectExp == 0)
			{
				int percent = maxExp == 0 ? 0 : (int)(((float)curExp / maxExp) * 100.0f);
				resultPercentLabel.color = curExpColor;
				resultPercentLabel.text = string.Format("{0}%", percent);
			}
			else
			{
				int percent = (int)Math.Round((getRatio * 100.0f));
				resultPercentLabel.color = expectExpColor;
				resultPercentLabel.text = string.Format("{0}%", percent);
			}
		}

		public void SetResultLevel(int level)
		{
			resultLevelLabel.IntValue = level;
		}

		public void SetCommissionInfo(int commission)
		{
			levelUpCommissionLabel.text = commission.ToString();
		}

		/// <summary>
		/// The same skin, level, name and rank fill both the target and the result panels. The
		/// result's damage and speed show "???", and its level starts at the target level until
		/// SetResultLevel changes it.
		/// </summary>
		public void SetTarget(string skinName, int level, int damage, int speed, string name, string rank)
		{
			emtpyTargetGroup.SetActive(false);
			fullTargetGroup.SetActive(true);

			emtpyResultGroup.SetActive(false);
			fullResultGroup.SetActive(true);

			if (FeverManager.Instance.CheckFeverState(FeverType.TRAINING) && feverInfoLabel != null)
				feverInfoLabel.gameObject.SetActive(true);

			string rankSpriteName = ModelManager.Instance.RankDataStorage.GetIconName(rank);
			targetRankIcon.spriteName = rankSpriteName;
			resultRankIcon.spriteName = rankSpriteName;

			targetTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
			targetDamageLabel.text = damage.ToString();
			targetSpeedLabel.text = speed.ToString();
			targetLevelLabel.IntValue = level;
			targetNameLabel.text = name;

			resultTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
			resultDamageLabel.text = "???";
			resultSpeedLabel.text = "???";
			resultLevelLabel.IntValue = level;
			resultNameLabel.text = name;

			// Rank font color is applied to the level and name labels of both panels; ClearTarget
			// resets them to rankColorDefaultColor.
			Color rankFontColor = ModelManager.Instance.RankDataStorage.GetFontColor(rank);
			targetLevelLabel.LabelToUser.color = rankFontColor;
			targetNameLabel.color = rankFontColor;
			resultLevelLabel.LabelToUser.color = rankFontColor;
			resultNameLabel.color = rankFontColor;
		}

		void SetLevelUpButtonEnabled(bool isEnabled)
		{
			// Disabling the collider stops taps on the button; the background is tinted to match.
			levelUpButton.collider.enabled = isEnabled;
			levelUpButtonBG.color = isEnabled ? Color.white : disabledButtonColor;
		}

		/// <summary>
		/// Runs at Init and on every FeverStateChange; the banner is shown only while training
		/// fever is active, and views without a banner skip it.
		/// </summary>
		void SetFeverBannerIcon()
		{
			if (feverInfoLabel == null)
				return;

			bool isFeverState = FeverManager.Instance.CheckFeverState(FeverType.TRAINING);
			feverInfoLabel.SetMainLabel(TextManager.Instance["Fever.LevelUp.InfoLabel.Title"]);
			feverInfoLabel.gameObject.SetActive(isFeverState);
		}

		/// <summary>
		/// Serializable group of labels whose text never changes; Init fills them once from fixed
		/// TextManager keys.
		/// </summary>
		[System.Serializable]
		class StableLabels
		{
			[SerializeField] UILabel2 levelUpInfoLabel;
			[SerializeField] UILabel2 sourceButtonLabel;
			[SerializeField] UILabel2 sourceSubLabel;
			[SerializeField] UILabel2 targetButtonLabel;
			[SerializeField] UILabel2 targetSubLabel;
			[SerializeField] UILabel2 levelUpTapLabel;
			[SerializeField] UILabel2 rankUpTapLabel;
			[SerializeField] UILabel2 levelUpButtonLabel;
			[SerializeField] UILabel2 levelUpMarkLabel;

			public void SetStableLabels()
			{
				levelUpInfoLabel.text = TextManager.Instance["Forge.LevelUp.StableLabels.LevelUpInfo"];
				sourceButtonLabel.text = TextManager.Instance["Forge.LevelUp.StableLabels.SourceButtonTitle"];
				sourceSubLabel.text = TextManager.Instance["Forge.LevelUp.StableLabels.SourceButtonSub"];
				targetButtonLabel.text = TextManager.Instance["Forge.LevelUp.StableLabels.TargetButtonTitle"];
				targetSubLabel.text = TextManager.Instance["Forge.LevelUp.StableLabels.TargetButtonSub"];
				levelUpTapLabel.text = TextManager.Instance["Forge.LevelUp.StableLabels.LevelUpTap"];
				rankUpTapLabel.text = TextManager.Instance["Forge.LevelUp.StableLabels.RankUpTap"];
				levelUpButtonLabel.text = TextManager.Instance["Forge.LevelUp.StableLabels.LevelUpButton"];
				levelUpMarkLabel.text = TextManager.Instance["Forge.LevelUp.StableLabels.LevelUpMark"];
			}
		}
	}
}
