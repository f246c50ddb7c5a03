using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Common;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{

/// <summary>
/// 인게임 상점 화면 뷰
/// </summary>
public class ShopPopupView : PopupView
{
	// Fields ------------------------------------------------------------
	
	/// <summary>
	/// 특별 상품을 문자열로 배치했을 때 그 문자열
	/// </summary>
	[SerializeField] private UILabel2 specialLabel;
	
	/// <summary>
	/// 특별 상품을 문자열로 배치했을 때 그 문자열 외곽에 붉은색 배경
	/// </summary>
	[SerializeField] private UISlicedSprite specialBackground;
	
	/// <summary>
	/// 구매할 슬롯 표시에서 특별한 강조 요소가 포함된 슬롯
	/// </summary>
	[SerializeField] private UnityEngine.GameObject slots;

	/// <summary>
	/// 고정 텍스트들의 번역
	/// </summary>
	[SerializeField] private StableLabels stableLabels;

	/// <summary>
	/// 가로형 상점 이벤트 타이틀 부모 오브젝트
	/// </summary>
	[SerializeField] private UnityEngine.GameObject eventTitleParent;

	/// <summary>
	/// 루비 상점에 대한 탭 버튼 오브젝트
	/// </summary>
	[SerializeField] private UnityEngine.GameObject rubyTap;

	/// <summary>
	/// 상점 이벤트 타이틀
	/// </summary>
	[SerializeField] private UILabel2 eventTitle;

	/// <summary>
	/// 자금정산보고서 버튼
	/// </summary>
	[SerializeField] private GameObject settlementOfFundButton;

	/// <summary>
	/// 거래법 버튼
	/// </summary>
	[SerializeField] private GameObject tradeLawButton;

	// Properties --------------------------------------------------------

    /// <summary>
    /// 구매할 슬롯 표시에서 특별한 강조 요소가 포함된 슬롯
    /// </summary>
    public UnityEngine.GameObject Slots
    {
        get 
        { 
            // This returns slots as it is, null included.
            if ( slots != null ) return slots;
            return null; 
        }
    }
	
	// Methods -----------------------------------------------------------
	
	/// <summary>
	/// 초기화 함수
	/// </summary>
	public override void Init()
	{
		// 패렌츠의 Init 함수
		base.Init();

		stableLabels.SetStableLabels(); // 고정 텍스트들 번역적인 설정

		// 특별 라벨을 문자열로 설정했을 때의 이벤트 할당 (글자가 바뀔 때 마다 그것에 맞추어 글자 주위에 붉은 배경을 씌워주려는 목적)
		if ( specialLabel != null )
		{    
		    // Assigning replaces any earlier handler rather than adding to it; OnDestroy clears
		    // it.
		    specialLabel.textChanged = OnSpecialLabelChanged;
		}
		
		// 가로형 상점 이벤트 타이틀
		var cache = ApiManager.Instance.Cache;
		// Without a cached config_ui the event title is hidden.
		if(cache.ContainsKey("config_ui"))
		{
			var config_ui = cache["config_ui"] as Hashtable;
			// If the entry is not a Hashtable, the title keeps its scene state.
			if(config_ui != null)
			{
				string event_title = config_ui.ContainsKey("shop_title") ? config_ui["shop_title"] as string : null;
				
				// A missing or empty shop_title hides the title bar; the label is still set, to
				// null.
				this.eventTitleParent.SetActive(!string.IsNullOrEmpty(event_title));
				this.eventTitle.text = event_title;
			}
		}
		else
		{
			this.eventTitleParent.SetActive(false);
		}

		// Local별 분화 처리
		this.rubyTap.SetActive(LocalizationManager.Instance.UseRubyShop());

		// The two legal notice buttons are shown or hidden together, depending on the locale.
		var useShopTerm = LocalizationManager.Instance.UseShopTerm();
		settlementOfFundButton.SetActive(useShopTerm);
		tradeLawButton.SetActive(useShopTerm);
	}

	// 특별 라벨이 문자열로 할당된 경우, 그 글자가 바뀌었을 경우의 콜백
	public void OnSpecialLabelChanged(string prev, string text)
	{
		// The background follows the label size plus one unit each way for padding: relativeSize
		// (3, 1) at scale 20 gives 80 by 40.
		var relativeSize = specialLabel.relativeSize;
		// with paddings
		specialBackground.transform.localScale = new Vector3(specialLabel.transform.localScale.x * (relativeSize.x + 1f), specialLabel.transform.localScale.y * (relativeSize.y + 1f), specialBackground.transform.localScale.z);
	}

	protected override void OnDestroy()
	{
		// 패렌츠의 OnDestroy 함수
		base.OnDestroy();

		// 특별 라벨의 텍스트에 OnSpecialLabelChanged 할당한 것에 대한 할당 해지
		if ( specialLabel != null )
		{
			// Clears the handler so the label no longer calls back into a destroyed view.
			specialLabel.textChanged = null;
		}
	}

	/// <summary>
	/// 번역 표시 전담 클래스
	/// </summary>
	[Serializable]
	private class StableLabels
	{
		public UILabel2 labelRuby;
		public UILabel2 labelCrystal;
		public UILabel2 labelCoin;
		[SerializeField] private UILabel2 settlementOfFundLabel;
		[SerializeField] private UILabel2 tradeLawButtonLabel;
		public List<UILabel2> labelBadge;

		public void SetStableLabels()
		{
            this.labelRuby.text = TextManager.Instance["Shop.StableLabels.Ruby"];
            this.labelCoin.text = TextManager.Instance["Shop.StableLabels.Coin"];
            this.labelCrystal.text = TextManager.Instance["Shop.StableLabels.Crystal"];
			// These two labels take their keys from the ScrollMenu section of the text table.
			this.settlementOfFundLabel.text = TextManager.Instance["ScrollMenu.StableLabels.SettlementOfFund"];
			this.tradeLawButtonLabel.text = TextManager.Instance["ScrollMenu.StableLabels.TradeLaw"];
			// Every badge label shows the same text.
			for(int i=0; i < this.labelBadge.Count; i++)
            { this.labelBadge[i].text = TextManager.Instance["Shop.StableLabels.Badge"]; }
		}
	}
}
}
