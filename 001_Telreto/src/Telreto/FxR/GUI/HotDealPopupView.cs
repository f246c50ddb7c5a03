/*
 * Holds the hot-deal popup frame. Init fills its fixed labels, including a hidden-box message
 * formatted with the day count from CommonUtil.GetHotdealHiddenDay. SetActiveHiddenBox shows or
 * hides that box when it is assigned.
 */
using System;


using UnityEngine;

using Telreto.FxR.GUI;
using Telreto.FxR.Util;


namespace Telreto.FxR.GUI
{
	public class HotDealPopupView : PopupView
	{
		[SerializeField]
		private GameObject hiddenBox;

		[SerializeField]
		private StableLabels stableLabels;
		
		public override void Init()
		{
			base.Init();
			stableLabels.SetStableLabels();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetActiveHiddenBox( bool isActive )
		{
			if( hiddenBox != null )
			{
				hiddenBox.SetActive( isActive );
			}
		}

		[Serializable]
		private class StableLabels
		{
			[SerializeField]
			public UILabel2 hiddenMessageLabel;

			[SerializeField]
			private UILabel2 settlementOfFundLabel;

			[SerializeField]
			private UILabel2 tradeLawButtonLabel;

			/// <summary>
			/// Each label is used without a null check, so all three must be assigned in the
			/// inspector before Init.
			/// </summary>
			public void SetStableLabels()
			{
				hiddenMessageLabel.text 
					= String.Format(TextManager.Instance["Hotdeal.Popup.HiddenMessage"], CommonUtil.GetHotdealHiddenDay()); 
				settlementOfFundLabel.text 
					= TextManager.Instance["ScrollMenu.StableLabels.SettlementOfFund"];
				tradeLawButtonLabel.text 
					= TextManager.Instance["ScrollMenu.StableLabels.TradeLaw"];
			}
		}
	}
}
