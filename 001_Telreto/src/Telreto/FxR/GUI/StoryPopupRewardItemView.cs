/*
 * Shows one reward in a story popup: a thumbnail loaded by skin name, an amount label, and an
 * optional tint over the thumbnail.
 */
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR.GUI
{
	public class StoryPopupRewardItemView : ViewBase
	{
		//====================================================================================
		//Models
		//====================================================================================
		[SerializeField] 
		private UITexture rewardTexture;
		[SerializeField] 
		private UILabel2 rewardAmountLabel;
		
		public override void Init()
		{
			base.Init();
		}

		public void SetRewardTexture(string skinName)
		{
			if (rewardTexture == null)
				return;
			rewardTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
			rewardTexture.MakePixelPerfect();
		}

		public void SetAmount(int amount)
		{
			if (rewardAmountLabel == null)
				return;

			// Amounts of 1 or less, including zero and negatives, hide the label, so only counts
			// above one are shown.
			if (amount <= 1)
			{
				rewardAmountLabel.gameObject.SetActive(false);
			}
			else
			{
				rewardAmountLabel.gameObject.SetActive(true);
				rewardAmountLabel.text = amount.ToString();
			}
		}

		public void SetShadow(bool enable, Color shadowColor)
		{
			// Turning the shadow off restores white, which leaves the texture untinted.
			rewardTexture.color = enable ? shadowColor : Color.white;
		}
	}
}
