/*
 * Result popup that shows one reward's thumbnail, sized pixel-perfect, and its amount as plain
 * text; unlike the list item, it shows an amount of 1 as well.
 */
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR.GUI
{
	public class StoryRewardResultPopupView : PopupView
	{
		//====================================================================================
		//Models
		//====================================================================================
		[SerializeField] 
		private UITexture portrait;
		[SerializeField] 
		private UILabel2 amountLabel;

		public override void Init()
		{
			base.Init();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetRewardItem(string skinName, int amount)
		{
			this.portrait.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
			this.portrait.MakePixelPerfect();
			this.amountLabel.text = amount.ToString();
		}
	}
}
