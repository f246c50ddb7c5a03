namespace Telreto.FxR.GUI
{
using System;
using UnityEngine;

/// <summary>
/// 판매상품 표시 슬롯
/// </summary>
public class ShopSlotView : ViewBase
{
    // Fields ------------------------------------------------------------
    /// <summary>
    /// 상품 슬롯이 가지고 있는 콜라이더 Container
    /// </summary>
    [SerializeField] private UnityEngine.GameObject slot;

    /// <summary>
    /// 판매 아이템 아이콘 표시 UI
    /// </summary>
    [SerializeField] private UISprite sellitem;

    private SpriteScaler sellitemSet;

    /// <summary>
    /// 판매 아이템 갯수 라벨 표시 UI
    /// </summary>
    [SerializeField] private UILabel2 sellitemLabel;

    /// <summary>
    /// 판매 아이템 '구매/판매/광고시청'할 때 사용되는 가치 화폐 아이콘 표시 UI
    /// </summary>
    [SerializeField] private UISprite sellitemValuable;

    private SpriteScaler sellitemValuableSet;

    /// <summary>
    /// 판매 아이템 가격 라벨 표시 UI
    /// </summary>
    [SerializeField] private UILabel2 sellitemPrice;

    [SerializeField] private UIAtlas commonAtlas;

    /// <summary>
    /// 슬롯 배경 외 강조 요소 표시
    /// </summary>
    [SerializeField] private SlotHighlight slotHighlight;

    // Methods -----------------------------------------------------------

    /// <summary>
    /// 초기화 함수
    /// </summary>
    public override void Init()
    {
        base.Init();

        // Scale Sprite와 Scale SpriteValuable 인스턴스
        if ( sellitem != null && sellitemValuable != null )
        {
            // The current scale is passed as the base size, so the scalers only exist if both
            // sprites are assigned.
            sellitemSet = new SpriteScaler(sellitem, sellitem.transform.localScale.x, sellitem.transform.localScale.y, this.commonAtlas);
            sellitemValuableSet = new SpriteScaler(sellitemValuable, sellitemValuable.transform.localScale.x, sellitemValuable.transform.localScale.y, this.commonAtlas);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 판매할 아이템, 개수, 판매 화폐 종류, 판매 가격 파라미터
    /// </summary>
    /// <param name="item">판매할 아이템 종류 String</param>
    /// <param name="amount">판매할 아이템 개수 String</param>
    /// <param name="valuable">판매 화폐 종류 string</param>
    /// <param name="price">판매 가격 string</param>
    public void SetSells(string item, string amount, string valuable, string price)
    {
        SetSellingItem(item);
        SetSellingItemAmount(amount);
        SetSellingValuable(valuable);
        SetSellingPrice(price);        
    }

    /// <summary>
    /// 판매할 아이템 변경
    /// </summary>
    public void SetSellingItem(string item)
    {
        // When Init found a sprite missing, icon calls do nothing.
        if ( sellitemSet != null )
        {
            // 글로벌의 경우 레몬, 한국의 경우 수정 Getcha로 출력하기 위함 (현재 상점 제품 불러오는 방식이 item id와 product 이름이 연관 되어있지 않기 때문에 강제출력)
            if(item == "crystal")
                sellitemSet.SetSprite(ModelManager.Instance.UserDataStorage.CrystalType);
            else
                sellitemSet.SetSprite("common_" + item);
        }
    }

    /// <summary>
    /// 판매 화폐 아이템 변경
    /// </summary>
    public void SetSellingValuable(string valuable)
    {
        // "real_money" clears the currency icon; "crystal" uses the region's crystal sprite;
        // anything else maps to "common_" plus the name.
        if ( sellitemValuableSet != null && valuable != "real_money" )
        {
            // 글로벌의 경우 레몬, 한국의 경우 수정 Getcha로 출력하기 위함 (현재 상점 제품 불러오는 방식이 item id와 product 이름이 연관 되어있지 않기 때문에 강제출력)
            if(valuable == "crystal")
                sellitemValuableSet.SetSprite(ModelManager.Instance.UserDataStorage.CrystalType);
            else
                sellitemValuableSet.SetSprite("common_" + valuable);
        }
        else if(sellitemValuableSet != null && valuable == "real_money")
        {
            // 현금결제일 경우 image 설정해제
            this.sellitemValuableSet.SetSprite();
        }
    }

    /// <summary>
    /// 판매 가격 변경
    /// </summary>
    public void SetSellingPrice(string price)
    {
        if ( sellitemPrice != null )
        {
            sellitemPrice.text = string.Format("{0}",price);
        }
    }

    /// <summary>
    /// 판매할 아이템 개수 변경
    /// </summary>
    public void SetSellingItemAmount(string amount)
    {
        if ( sellitemLabel != null )
        {
            sellitemLabel.text = string.Format("{0}", amount);
        }
    }

    /// <summary>
    /// 상점 NGUI 슬롯 활성/비활성화 토글
    /// </summary>
    public void SetActiveSlot(bool enable)
    {
        // The slot must have a BoxCollider; turning it off stops clicks on a disabled slot.
        slot.GetComponent<BoxCollider>().enabled = enable;
        sellitem.enabled = enable;
        sellitemLabel.enabled = enable;
        sellitemValuable.enabled = enable;
        sellitemPrice.enabled = enable;
        
        // Enabling a slot also turns the ribbon and bonus on, so hide them again afterwards if
        // this product has none.
        slotHighlight.SetRibbonEnable(enable);
        slotHighlight.SetBonusAmoutEnable(enable);
    }
    
    public void DisableSoldOut()
    {
        // Sold out dims the item to half opacity and replaces the price with fixed text that is
        // not translated.
        sellitem.alpha = .5f;
        sellitemLabel.alpha = .5f;
        sellitemValuable.enabled = false;
        sellitemPrice.text = "SoldOut";
    }

    /// <summary>
    /// 슬롯 리본 영역 활성성/비활성 토글
    /// </summary>
    /// <param name="enable"> 활성화 여부 </param>
    public void SetRibbonEnable(bool enable)
    {
        slotHighlight.SetRibbonEnable(enable);
    }

    /// <summary>
    /// 슬롯 보너스 표시 영역 활성화/비활성화 토글
    /// </summary>
    /// <param name="enable"> 활성화 여부 </param>
    public void SetBonusAmountEnable(bool enable)
    {
        slotHighlight.SetBonusAmoutEnable(enable);
    }

    /// <summary>
    /// 슬롯 리본 영역 데이터 설정
    /// </summary>
    /// <param name="ribbonText"> 리본에 표시될 텍스트 </param>
    public void SetRibbonText(string ribbonText)
    {
        slotHighlight.SetRibbonText(ribbonText);
    }

    /// <summary>
    /// 슬롯 보너스 요구량 설정
    /// </summary>
    /// <param name="amount"> 아이템 요구량 </param>
    public void SetBonusAmount(int amount)
    {
        // An amount of 0 hides the bonus area instead of showing "+0".
        if(amount != 0)
        {
            slotHighlight.SetBonusAmount(amount);
        }
        else
        {
            slotHighlight.SetBonusAmoutEnable(false);
        }
    }
    
    // Private -----------------------------------------------------------

    /// <summary>
    /// 슬롯 강조 영역 클래스
    /// </summary>
    [Serializable]
    private class SlotHighlight
    {
    	[SerializeField] private UILabel2 ribbonText;
    	[SerializeField] private UILabel2 bonusAmount;
    	[SerializeField] private UISprite ribbonSprite;

    	/// <summary>
        /// 리본 영역에 표시될 텍스트 설정
        /// </summary>
        public void SetRibbonText(string text)
        {
            ribbonText.text = text;
        }

        /// <summary>
        /// 보너스 영역에 표시될 텍스트 설정
        /// </summary>
        public void SetBonusAmount(int amount)
        {
            // For example, 5 shows as "+5".
            bonusAmount.text = string.Format("+{0}", amount);
        }

        /// <summary>
        /// 보너스 영역 활성화/비활성화 토글
        /// </summary>
        public void SetBonusAmoutEnable(bool enable)
        {
            bonusAmount.gameObject.SetActive(enable);
        }

        /// <summary>
        /// 리본 영역 활성화/비활성화 토글
        /// </summary>
        public void SetRibbonEnable(bool enable)
        {
            ribbonText.gameObject.SetActive(enable);
            ribbonSprite.gameObject.SetActive(enable);
        }
    }
}
}
