/*
 * Fills the story detail popup: title and description, condition texts, owner thumbnail, price
 * icon and skip price, plus the cleared, lock, skip and limited-story markers. Init must run
 * first, because it hides the optional markers, writes the fixed captions, and caches the owner
 * tween and the thumbnail's starting scale that SetOwnerInfo relies on. SetStoryType chooses
 * between the normal and limited layouts, and each other setter fills one widget.
 */
using UnityEngine;
using System.Text.RegularExpressions;

namespace Telreto.FxR.GUI
{
	public class StoryPopupView : PopupView
	{
		[SerializeField] 
		private UITexture storyOwner;
		[SerializeField] 
		private UILabel2 storyTitleLabel;
		[SerializeField] 
		private UILabel2 storyDescLabel;
		[SerializeField] 
		private UILabel2 limitedStoryTitleLabel;
		[SerializeField] 
		private GameObject clearedObject;
		[SerializeField] 
		private UILabel2 clearedLabel;
		[SerializeField] 
		private UILabel2 conditionTitleLabel;
		[SerializeField] 
		private UILabel2 restrictionLabel;
		[SerializeField] 
		private UILabel2 clearLabel;
		[SerializeField] 
		private UILabel2 penaltyLabel;
		[SerializeField] 
		private UILabel2 rewardTitleLabel;
		[SerializeField] 
		private UILabel2 modeEnableLabel;
		[SerializeField]
		private UILabel2 modeUnenableLabel;
		[SerializeField]
		private UILabel2 limitedLabel;
		[SerializeField]
		private UILabel2 skipPriceLabel;
		[SerializeField] 
		private GameObject lockObject;
		[SerializeField]
		private GameObject limitObject;
		[SerializeField]
		private GameObject normalObject;
		[SerializeField] 
		private UISlicedSprite ownerBg;
		[SerializeField]
		private UISprite priceType;
		[SerializeField]
		private UISprite typeTagIcon;
		[SerializeField]
		private GameObject ownerThumb;
		[SerializeField]
		private GameObject skipButton;
		[SerializeField]
		private SummaryOpenOption summaryOpenOption;

		TelretoTween ownerTween;
		Vector3 ownerThumbOriginScale;

		public override void Init()
		{
			base.Init();

			clearedObject.SetActive(false);
			lockObject.SetActive(false);
			skipButton.SetActive(false);
			limitObject.SetActive(false);

            this.clearedLabel.text = TextManager.Instance["Story.ClearedTag"];
            this.rewardTitleLabel.text = TextManager.Instance["Story.RewardTitle"];
            this.modeEnableLabel.text = TextManager.Instance["Story.ModeLabel"];
            this.modeUnenableLabel.text = TextManager.Instance["Story.ModeLabel"];
			limitedLabel.text = TextManager.Instance["Story.LimitedStory"];

			// Cached once, so every later SetOwnerInfo can reset the thumbnail to this scale;
			// ownerTween is null when ownerThumb has no TelretoTween component.
			ownerTween = ownerThumb.GetComponent<TelretoTween>();
			ownerThumbOriginScale = ownerThumb.transform.localScale;
		}

		public void SetStoryInfo(string title, string desc)
		{
            // The pattern removes tabs, line feeds and carriage returns from the main title only,
            // so "Part\n1" becomes "Part1"; the limited-story title keeps them.
            string removeNewLinePattern = "\\t|\\n|\\r";
            storyTitleLabel.text = Regex.Replace(title, removeNewLinePattern, string.Empty);
			limitedStoryTitleLabel.text = title;
			storyDescLabel.text = desc;
		}

		public void SetRestrictionInfo(string restriction)
		{
			this.restrictionLabel.text = restriction;
		}

		public void SetClearInfo(string clearText)
		{
			clearLabel.text = clearText;
		}

		public void SetPenaltyInfo(string penaltyText)
		{
			penaltyLabel.text = penaltyText;
		}

		public void SetStoryType(StoryType type)
		{
			switch (type)
			{
				// DEFAULT shows the normal block. Every other type shows the limited block, with a
				// tag sprite named from the numeric value (3 gives icon_limit3) and a caption from
				// StoryUtil that replaces the one set in Init.
				case StoryType.DEFAULT:
					limitObject.SetActive(false);
					normalObject.SetActive(true);
					break;

				default:
					limitObject.SetActive(true);
					normalObject.SetActive(false);
					typeTagIcon.spriteName = string.Format("icon_limit{0}", (int)type);
					limitedLabel.text = StoryUtil.GetStoryTypeString(type);
					break;
			}
		}

		public void SetPriceType(ShopStorage.PriceType type)
		{
			// Cash uses the crystal sprite name stored with the user data and Money uses a fixed
			// sprite; any other type leaves the sprite name empty.
			string priceTypeString = string.Empty;

			if (type == ShopStorage.PriceType.Cash)
			{
				priceTypeString = ModelManager.Instance.UserDataStorage.CrystalType;
			}
			else if (type == ShopStorage.PriceType.Money)
			{
				priceTypeString = "common_ruby";
			}
			priceType.spriteName = priceTypeString;
		}

		public void SetSkipPrice(string price)
		{
			this.skipPriceLabel.text = price;
		}

		public void SetOwnerInfo(string skinName)
		{
			// A null or empty skin name hides the owner texture and skips the tween.
			if (string.IsNullOrEmpty(skinName))
			{
				this.storyOwner.gameObject.SetActive(false);
				return;
			}

			this.storyOwner.gameObject.SetActive(true);
			storyOwner.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
			
			if (ownerTween != null) 
			{
				// Resetting to the scale captured in Init before starting the tween makes repeated
				// calls start from the same size.
				this.ownerThumb.transform.localScale = ownerThumbOriginScale;
				ownerTween.OnCall();
			}
		}

		public void SetLockObject(bool setting)
		{
			this.lockObject.SetActive(setting);
			// The owner background is hidden while the lock object shows, and it is shown again
			// when the lock is cleared.
			this.ownerBg.enabled = !setting;
		}

		public void SetSkipButton(bool setting)
		{
			this.skipButton.SetActive(setting);
		}
		
		public void SetComplete(bool setting)
		{
			this.clearedObject.SetActive(setting);
		}
	}
}
