namespace Telreto.FxR.GUI
{
using UnityEngine;

/// <summary>
/// 일별 보상 슬롯
/// </summary>
public class RewardDayView : ViewBase
{
    // Fields ------------------------------------------------------------

    /// <summary>
    /// 날짜 표시 라벨
    /// </summary>
    [SerializeField] private UILabel2 dateLabel;

    /// <summary>
    /// 보상 갯수 표시 라벨
    /// </summary>
    [SerializeField] private UILabel2 amountLabel;

    /// <summary>
    /// 보상 화살표 sprite
    /// </summary>
    [SerializeField] private UISprite infoBoxTail;

    /// <summary>
    /// 보상 배경 sprite
    /// </summary>
    [SerializeField] private UISprite background;

    /// <summary>
    /// 보상 아이템의 화살표 sprite
    /// </summary>
    [SerializeField] private UISprite arrowSprite;

    /// <summary>
    /// 보상 아이템의 icon sprite
    /// </summary>
    [SerializeField] private UISprite awardIcon;

    private SpriteScaler scaledAwardIcon;

    /// <summary>
    /// 보상 아이템의 icon이 포함되어  있는 atlas
    /// </summary>
    [SerializeField] private UIAtlas commonAtlas;

    private Color completedColor;
    private Color originalColor;
    private Color completedLabelColor;
    private Color originalLabelColor;

    // Methods -----------------------------------------------------------

    /// <summary>
    /// 초기화 함수
    /// </summary>
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// 파괴되기 전에 호출됨
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 해당 슬롯이 포함된 날짜 세팅
    /// </summary>
    /// <param name="isOn">해당 슬롯이 포함된 날짜인지 여부</param>
    /// <param name="date">일</param>
    public void SetDateLabel(bool isOn, int date)
    {
        if (dateLabel != null)
        {
            dateLabel.text = string.Format(TextManager.Instance["DailyReward.Date"], date);
            // The colours come from SetDefaultColors; before that call they are the default Color.
            dateLabel.color = isOn ? completedLabelColor : originalLabelColor;
        }
    }

    /// <summary>
    /// 현재까지 연속으로 달성한 날짜인지 설정
    /// </summary>
    /// <param name="isCompleted">달성한 날짜인지 여부</param>
    public void SetSpriteComplete(bool isCompleted)
    {
        if (arrowSprite != null)
        {
            arrowSprite.color = isCompleted ? completedColor : originalColor;
        }
        // The sprite mapping is inverted: true gives the plain background, false gives the "_get"
        // one. Callers pass "not yet reached" as true.
        background.spriteName = isCompleted ? "reward_day_bg" : "reward_day_bg_get";
    }

    /// <summary>
    /// 말풍선 꼬리 표기 여부 설정
    /// </summary>
    /// <param name="isOn">말풍선 꼬리 표기 여부</param>
    public void SetTail(bool isOn)
    {
        // Unlike SetBeginner, this has no null check, so infoBoxTail must be assigned.
        infoBoxTail.enabled = isOn;
    }

    /// <summary>
    /// 비기너 전용 배경 설정
    /// </summary>
    public void SetBeginner(bool isBeginner)
    {
        if (infoBoxTail != null)
        {
            infoBoxTail.spriteName = isBeginner ? "beginner_infobox_tail" : "reward_infobox_tail";
        }
    }

    /// <summary>
    /// 보상 아이템의 icon을 변경
    /// </summary>
    /// <param name="type">보상 종류</param>
    public void SetAwardSprite(AwardTypeEnum type)
    {
        // The scaler is created on first use, so Init does not need the atlas to be ready.
        if (this.scaledAwardIcon == null)
        {
            this.scaledAwardIcon = new SpriteScaler(this.awardIcon, this.commonAtlas);
        }

        // Award types not listed here keep the previous icon.
        switch (type)
        {
            case AwardTypeEnum.Ap:
                this.scaledAwardIcon.SetSprite("common_ap");
                break;

            case AwardTypeEnum.Cash:
                // Cash uses the sprite name stored on the user, which differs by region.
                this.scaledAwardIcon.SetSprite(ModelManager.Instance.UserDataStorage.CrystalType);
                break;
            
            case AwardTypeEnum.Gotcha_ticket:
                this.scaledAwardIcon.SetSprite("common_gotcha_ticket");
                break;

            case AwardTypeEnum.Money:
                this.scaledAwardIcon.SetSprite("common_ruby");
                break;
        }
    }

    /// <summary>
    /// 보상 갯수 설정
    /// </summary>
    /// <param name="amount">보상 갯수</param>
    public void SetAmount(int amount)
    {
        // For example, 3 shows as "x3".
        amountLabel.text = string.Format("x{0}", amount);
    }

    /// <summary>
    /// 해당 슬롯에 포함된 보상 갯수의 enable 여부
    /// </summary>
    /// <param name="enable">숨길지 여부. 만약 false라면 해당 슬롯은 숨겨진다.</param>
    public void SetAmount(bool enable)
    {
        amountLabel.enabled = enable;
    }

    /// <summary>
    /// Called once from RewardPopupView.Init; until then every colour is zero.
    /// </summary>
    public void SetDefaultColors(Color completed, Color original, Color completedLabel, Color originalLabel)
    {
        this.completedColor = completed;
        this.originalColor = original;
        this.completedLabelColor = completedLabel;
        this.originalLabelColor = originalLabel;
    }
}
}
