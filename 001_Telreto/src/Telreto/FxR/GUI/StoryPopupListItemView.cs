/*
 * Drives one row of a story list, which has a timed layout (normalObjects) and a no-time layout
 * (noTimeObjects) that each carry their own title, lock and new markers, so most setters update
 * both copies. SetState shows the timed layout with a remaining-time text, while HideState and
 * SetNoTimeObjects switch to or between the layouts; the fee widgets and the limit tag are set
 * independently of the layout.
 */
using UnityEngine;
using Telreto.FxR;
using System;

namespace Telreto.FxR.GUI
{
	public class StoryPopupListItemView : ViewBase
	{
		[SerializeField]
		private UISprite feeApOnlyIcon;
		[SerializeField] 
		private UILabel2 feeApOnlyLabel;
		[SerializeField] 
		private UISprite feeApIcon;
		[SerializeField] 
		private UILabel2 feeApLabel;
		[SerializeField] 
		private UISprite feeMoneyIcon;
		[SerializeField] 
		private UILabel2 feeMoneyLabel;
		[SerializeField]
		private UISprite lockIcon;
		[SerializeField]
		private UISprite newIcon;
		[SerializeField]
		private UISprite lockNoTimeIcon;
		[SerializeField]
		private UISprite newNoTimeIcon;
		[SerializeField]
		private UILabel2 stateLabel;
		[SerializeField]
		private UILabel2 titleLabel;
		[SerializeField]
		private UILabel2 titleNoTimeLabel;
		[SerializeField]
		private UISprite disableCover;
		[SerializeField]
		private UISprite limitTagIcon;

		[SerializeField]
		private GameObject normalObjects;

		[SerializeField]
		private GameObject noTimeObjects;

		public override void Init()
		{
			base.Init();
		}

		public void SetTitle(string title)
		{
			titleLabel.text = title;
			titleNoTimeLabel.text = title;
		}

		/// <summary>
		/// A money cost of zero selects the single AP-only widgets, and any other value shows the
		/// AP and money widgets side by side. Values get a leading minus sign, so ap 5 and money
		/// 300 show as "-5" and "-300".
		/// </summary>
		public void SetFee(int ap, int money)
		{
			if (money == 0)
			{
				feeApIcon.gameObject.SetActive(false);
				feeApLabel.gameObject.SetActive(false);
				feeMoneyIcon.gameObject.SetActive(false);
				feeMoneyLabel.gameObject.SetActive(false);
				feeApOnlyIcon.gameObject.SetActive(true);
				feeApOnlyLabel.gameObject.SetActive(true);
				feeApOnlyLabel.text = "-" + ap.ToString();
			}
			else
			{
				feeApIcon.gameObject.SetActive(true);
				feeApLabel.gameObject.SetActive(true);
				feeMoneyIcon.gameObject.SetActive(true);
				feeMoneyLabel.gameObject.SetActive(true);
				feeApOnlyIcon.gameObject.SetActive(false);
				feeApOnlyLabel.gameObject.SetActive(false);
				feeApLabel.text = "-" + ap.ToString();
				feeMoneyLabel.text = "-" + money.ToString();
			}
		}

		public void SetUnlock(bool isUnlocked)
		{
			// The two lock icons change only when both are assigned, while the disable cover is
			// checked on its own; an unlocked row hides all three.
			if (lockIcon != null && lockNoTimeIcon != null)
			{
				lockIcon.gameObject.SetActive(!isUnlocked);
				lockNoTimeIcon.gameObject.SetActive(!isUnlocked);
			}

			if (disableCover != null)
				disableCover.gameObject.SetActive(!isUnlocked);
		}

		public void SetNew(bool isNew)
		{
			if (newIcon == null || newNoTimeIcon == null)
				return;
			newIcon.gameObject.SetActive(isNew);
			newNoTimeIcon.gameObject.SetActive(isNew);
		}

		/// <summary>
		/// Switches to the no-time layout and also clears the state text, so a later SetState
		/// always writes fresh text.
		/// </summary>
		public void HideState()
		{
			stateLabel.gameObject.SetActive(false);
			normalObjects.gameObject.SetActive(false);
			noTimeObjects.gameObject.SetActive(true);
			stateLabel.text = string.Empty;
		}

		public void SetState(TimeSpan remainTime)
		{
			stateLabel.gameObject.SetActive(true);
			normalObjects.gameObject.SetActive(true);
			noTimeObjects.gameObject.SetActive(false);

			// Only the largest nonzero unit is shown: 1 day 5 hours gives "1" plus the days
			// suffix, 0:00:30 gives the few-left text, and zero or negative spans fall through to
			// the nothing-left text.
			if (remainTime.Days > 0)
			{
				stateLabel.text = remainTime.Days.ToString() + TextManager.Instance["Story.RemainDays"];
			}
			else if (remainTime.Hours > 0)
			{
				stateLabel.text = remainTime.Hours.ToString() + TextManager.Instance["Story.RemainHours"];
			}
			else if (remainTime.Minutes > 0)
			{
				stateLabel.text = remainTime.Minutes.ToString() + TextManager.Instance["Story.RemainMinutes"];
			}
			else if (remainTime.Seconds > 0)
			{
				stateLabel.text = TextManager.Instance["Story.RemainFew"];
			}
			else
			{
				stateLabel.text = TextManager.Instance["Story.RemainNothing"];
			}
		}
		
		/// <summary>
		/// Only swaps the layouts; the state label and its text stay as they are.
		/// </summary>
		public void SetNoTimeObjects(bool setting)
		{
			this.noTimeObjects.SetActive(setting);
			this.normalObjects.SetActive(!setting);
		}

		public void SetLimitTagIcon(StoryType type)
		{
			// The sprite name comes from the type's numeric value, so a value of 2 gives
			// icon_limit_line2; nothing in this view hides the tag again.
			limitTagIcon.gameObject.SetActive(true);
			limitTagIcon.spriteName = string.Format("icon_limit_line{0}", (int)type);
		}
	}
}
