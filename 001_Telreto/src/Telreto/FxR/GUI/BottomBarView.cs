/*
 * Runs a bottom navigation bar with three layouts: main, sub-page and quest page. It also shows a
 * badge with the present count, sets localized button labels and turns fever icons on or off. Init
 * sets the starting state, with the badge hidden, labels loaded and titles empty. It subscribes
 * LoadButtonLabels to present-list changes and the nested icon set to fever-state changes, and
 * OnDestroy removes both. Each of ToSubMenu, ToQuestMenu and ToMainMenu turns on one layout
 * object, turns off the other two and refreshes the fever icons.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class BottomBarView : LocaleView
	{
		[SerializeField]
		public GameObject badge;
		[SerializeField]
		private UISprite badgeBack;
		[SerializeField]
		private UILabel2 badgeLabel;
		[SerializeField]
		private UILabel2 gotchaLabel;
		[SerializeField]
		private UILabel2 forgeLabel;
		[SerializeField]
		private UILabel2 storyStartLabel;
		[SerializeField]
		private UILabel2 normalStartLabel;
		[SerializeField]
		private UILabel2 titleLabel;
		[SerializeField]
		private UILabel2 questTitleLabel;
		[SerializeField]
		private UILabel2 pageSubLabel;
		[SerializeField]
		private UILabel2 questPageSubLabel;
		[SerializeField]
		private GameObject inMain;
		[SerializeField]
		private GameObject inPage;
		[SerializeField]
		private GameObject questInPage;
		[SerializeField]
		private UILabel2 questDailyPercent;
		[SerializeField]
		private UISlider dailyQuestSlider;
		[SerializeField]
		private Color questColor;
		[SerializeField]
		private GameObject backButton;
		[SerializeField]
		private GameObject homeButton;
		[SerializeField]
		private List<Color> selected;
		/// <summary>
		/// Returns the serialized list itself, so changes made by a caller change the colors stored
		/// on this component.
		/// </summary>
		public List<Color> Selected { get { return this.selected; } }
		[SerializeField]
		private List<Color> unselected;
		public List<Color> UnSelected { get { return this.unselected; } }
		
		[SerializeField]
		private GameObject hidable;
		[SerializeField]
		private UISlicedSprite background;
		
		/// <summary>
		/// The background sprite changes together with the hidable group: "bottom_bar" when it is
		/// shown and "bottom_bar_ready" when it is hidden.
		/// </summary>
		public void SetHidableActive(bool enable)
		{
			this.hidable.SetActive(enable);
			this.background.spriteName = enable ? "bottom_bar" : "bottom_bar_ready";
		}
		[SerializeField]
		private BottomFeverIcons barFeverIcon;
		/// <summary>
		/// Serializable, so the four icon references can be assigned as one group in the Inspector.
		/// </summary>
		[Serializable]
		private class BottomFeverIcons
		{
			[SerializeField]
			private GameObject normalIcon;
			[SerializeField]
			private GameObject storyIcon;
			[SerializeField]
			private GameObject forgeIcon;
			[SerializeField]
			private GameObject gotchaIcon;

			public void SwitchFeverIcon()
			{
				// The normal and story icons share this one flag, which comes from checking RUBY,
				// INCREASE_EXP and REDUCE_AP together. The forge and gotcha icons each follow a
				// single fever type.
				bool normalFever = FeverManager.Instance.CheckFeverState(FeverType.RUBY, FeverType.INCREASE_EXP, FeverType.REDUCE_AP);;
				bool trainingFever = FeverManager.Instance.CheckFeverState(FeverType.TRAINING);
				bool gotchaFever = FeverManager.Instance.CheckFeverState(FeverType.GOTCHA);;
				this.normalIcon.SetActive(normalFever);
				this.storyIcon.SetActive(normalFever);
				this.forgeIcon.SetActive(trainingFever);
				this.gotchaIcon.SetActive(gotchaFever);
			}
		}
		
		private TelretoTween tweenerBadge;

		public override void Init()
		{
			base.Init();
			// If PresentStorage is null here, nothing is subscribed, and the badge reflects only
			// the LoadButtonLabels call made below.
			if(ModelManager.Instance.PresentStorage != null)
			{
				ModelManager.Instance.PresentStorage.PresentListChanged += new Action(this.LoadButtonLabels);
			}
			tweenerBadge = badge.GetComponent<TelretoTween>();
			badge.SetActive (false);
			LoadButtonLabels ();
			BadgeTweenSwitch ();
			SetTitleLabel (string.Empty);
			QuestSetTitleLabel(string.Empty);
			// Applies the current fever state once before subscribing, so the icons are correct
			// even if no change event ever fires.
			barFeverIcon.SwitchFeverIcon();
			FeverManager.Instance.FeverStateChange += new Action(this.barFeverIcon.SwitchFeverIcon);
		}

		protected override void OnDestroy()
		{
			ModelManager manager = ModelManager.Instance;
			if(manager != null && manager.PresentStorage != null)
			{
				// A new delegate still removes the handler added in Init, because delegate
				// equality compares the target and the method. ModelManager and its storage are
				// checked for null first.
				manager.PresentStorage.PresentListChanged -= new Action(this.LoadButtonLabels);
			}
			FeverManager.Instance.FeverStateChange -= new Action(this.barFeverIcon.SwitchFeverIcon);
		}

		private void LoadButtonLabels ()
		{
			TextManager textManager = TextManager.Instance;
			// With no TextManager, nothing is updated here, including the badge.
			if(textManager != null)
			{
				// A count of 3 shows "3" on the badge with its backing sprite. A count of 0, or no
				// storage, hides both.
				if(ModelManager.Instance.PresentStorage != null && ModelManager.Instance.PresentStorage.Present_count != 0)
				{
					this.badgeLabel.text = ModelManager.Instance.PresentStorage.Present_count.ToString();
					this.badgeLabel.gameObject.SetActive(true);
					this.badgeBack.gameObject.SetActive(true);
				}
				else
				{
					this.badgeLabel.gameObject.SetActive(false);
					this.badgeBack.gameObject.SetActive(false);
				}

				this.gotchaLabel.text = textManager["BottomBar.GotchaLabel"];
				this.forgeLabel.text = textManager["BottomBar.ForgeLabel"];
				this.normalStartLabel.text = textManager["BottomBar.NormalStartLabel"];
				this.storyStartLabel.text = textManager["BottomBar.StoryStartLabel"];
			}
		}

		/// <summary>
		/// The quest layout is hidden here too, so switching from quest to a sub menu does not
		/// leave it active.
		/// </summary>
		public void ToSubMenu (string subTitle)
		{
			this.inPage.SetActive (true);
			this.inMain.SetActive (false);
			this.questInPage.SetActive (false);
			this.pageSubLabel.text = subTitle;
			barFeverIcon.SwitchFeverIcon();
		}

		public void ToQuestMenu ()
		{
			this.inPage.SetActive (false);
			this.inMain.SetActive (false);
			this.questInPage.SetActive (true);
			// Unlike ToSubMenu, the quest layout gets its subtitle from a fixed localized key
			// rather than from the caller.
			this.questPageSubLabel.text = TextManager.Instance["BottomBar.SubLabel.Quest.Notice"];
			barFeverIcon.SwitchFeverIcon();
		}

		public void ToMainMenu ()
		{
			this.inPage.SetActive (false);
			this.questInPage.SetActive (false);
			this.inMain.SetActive (true);
			BadgeTweenSwitch ();
			barFeverIcon.SwitchFeverIcon();
		}

		public void SetTitleLabel (string name)
		{
			// The null check lets prefabs without a title label use this method as a no-op.
			if (titleLabel != null) {
				titleLabel.text = name;
			}
		}
	
		public void QuestSetTitleLabel (string name)
		{
			if (questTitleLabel != null) {
				questTitleLabel.text = name;
			}
		}

		public void SetActiveBackButton (bool enable)
		{
			// Visibility goes through the base class's SetVisibilityWithLocale instead of a direct
			// SetActive call.
			this.SetVisibilityWithLocale(this.backButton, enable);
		}

		public void SetActiveHomeButton (bool enable)
		{
			this.SetVisibilityWithLocale(this.homeButton, enable);
		}

		private void BadgeTweenSwitch ()
		{
		}
	}
}
