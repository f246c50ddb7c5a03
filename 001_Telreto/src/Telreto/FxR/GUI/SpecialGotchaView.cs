namespace Telreto.FxR.GUI
{
using System;
using UnityEngine;

/// <summary>
/// 특별 가챠 팝업 view
/// </summary>
public class SpecialGotchaView : PopupView
{
    // Fields ------------------------------------------------------------

    /// <summary>
    /// 특별 가챠 배경 이미지 표시 UI
    /// </summary>
    [SerializeField] private LazyTexture gotchaBanner;

    /// <summary>
    /// 가챠 가격 아이콘
    /// </summary>
    [SerializeField] private UISprite premiumGotchaPriceIcon;

    private SpriteScaler premiumPriceIcon;

    /// <summary>
    /// 최상단 영역의 아틀라스
    /// </summary>
    [SerializeField] private UIAtlas mainAtlas;

    /// <summary>
    /// 고정된 텍스트에 대한 번역들
    /// </summary>
    [SerializeField] private StableLabels stableLabels;

    /// <summary>
    /// 가챠 티켓 사용 유무
    /// </summary>
    [SerializeField] private UILabel2 TicketLabel;

    // Methods -----------------------------------------------------------

    /// <summary>
    /// 초기화 함수
    /// </summary>
    public override void Init()
    {
        base.Init();

        // The scaler must exist before SetGotchaInfo, which uses it.
        this.premiumPriceIcon = new SpriteScaler(this.premiumGotchaPriceIcon, this.mainAtlas);

        this.stableLabels.SetDefaultLabels();
        SetGotchaInfo();
    }

    /// <summary>
    /// 파괴하기 전에 호출됨
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 배너의 이미지를 설정해준다.
    /// </summary>
    /// <param name="url">이미지의 url</param>
    public void SetBannerImage(string url)
    {
        // "N" means keep the default banner and its text; any other URL loads an image and clears
        // the banner text.
        if (url != "N")
        {
            this.gotchaBanner.SetTexture(url);
            stableLabels.BannerLabel.text = String.Empty;
        }
    }

    /// <summary>
    /// 가챠 티켓 사용 유무에 따른 인포 세팅
    /// </summary>
    public void SetGotchaInfo()
    {       
        // With no tickets the price is the premium_gotcha product's price with the crystal icon;
        // otherwise one ticket is shown. That product must be present.
        if(ModelManager.Instance.UserDataStorage.GotchaTicket == 0)
        {
            this.TicketLabel.text = ModelManager.Instance.ShopStorage.GotchaProducts["premium_gotcha"].PriceText.ToString();
            this.premiumPriceIcon.SetSprite(ModelManager.Instance.UserDataStorage.CrystalType);
        }
        else
        {
            this.TicketLabel.text = "1";
            this.premiumPriceIcon.SetSprite("common_gotcha_ticket");
        }
    }

    /// <summary>
    /// 번역 표시 전담 클래스
    /// </summary>
    [Serializable]
    private class StableLabels
    {
        [SerializeField] public UILabel2 ButtonLabel;
        [SerializeField] public UILabel2 BannerLabel;

        public void SetDefaultLabels()
        {
            // The button and banner labels must be assigned; the banner text is the default until
            // a banner image is set.
            this.ButtonLabel.text = TextManager.Instance["Gotcha.StableLabels.SpecialGotchaPopup.Button"];
            this.BannerLabel.text = TextManager.Instance["Gotcha.StableLabels.SpecialGotchaPopup.Banner"];
        }
    }
}
}
