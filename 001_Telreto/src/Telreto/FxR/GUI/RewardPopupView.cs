namespace Telreto.FxR.GUI
{
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 일별 보상 popup
/// </summary>
public class RewardPopupView : PopupView
{
    // Fields ------------------------------------------------------------

    /// <summary>
    /// 날짜별 보상 slot 리스트 (일요일부터 토요일까지)
    /// </summary>
    [SerializeField] private List<RewardDayView> dayView;

    /// <summary>
    /// 완료/미완료일 색 세트
    /// </summary>
    [SerializeField] private ColorSet colorSet;

    /// <summary>
    /// 중앙에 표시되는 보상 아이템의 icon
    /// </summary>
    [SerializeField] private UISprite bigAward;

    private SpriteScaler scaledAwardIcon;

    /// <summary>
    /// 중앙에 표시되는 보상 조건 표시 라벨
    /// </summary>
    [SerializeField] private UILabel2 condition;

    /// <summary>
    /// 중앙에 표시되는 보상 아이템 명칭 표시 라벨
    /// </summary>
    [SerializeField] private UILabel2 awardLabel;
    
    /// <summary>
    /// 확인 버튼의 라벨
    /// </summary>
    [SerializeField] private UILabel2 ConfirmButtonLabel;

    /// <summary>
    /// 버튼을 포함하는 배경 sprite
    /// </summary>
    [SerializeField] private UISprite bgSprite;

    [SerializeField] private UIAtlas commonAtlas;

    // Methods -----------------------------------------------------------

    /// <summary>
    /// RewardPopupView를 초기화
    /// </summary>
    public override void Init()
    {
        // The scaler is built before base.Init so SetBigSprite works as soon as the popup exists.
        this.scaledAwardIcon = new SpriteScaler(this.bigAward, this.commonAtlas);

   		base.Init();
		ConfirmButtonLabel.text = TextManager.Instance["RewardPopup.ConfirmButtonLabel"];

        // 초기 색 세팅
        foreach (RewardDayView view in this.dayView)
        {
            // Every slot gets the same four colours from this popup's one serialized ColorSet.
            view.SetDefaultColors(this.colorSet.CompletedColor, this.colorSet.OriginalColor, this.colorSet.CompletedLabelColor, this.colorSet.OriginalLabelColor);
        }
    }

    /// <summary>
    /// RewardPopupView가 파괴되기 전에 호출
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 해당 날짜가 유저가 보상을 받은 날짜인지 표기
    /// </summary>
    /// <param name="progress">유저의 진행도</param>
    public void SetProgress(int progress)
    {
        for (int index = 0; index < this.dayView.Count; ++index)
        {
            // Slots past progress count as "on": with progress 4, slots 1 to 4 use the original
            // colours and slots 5 and up use the completed ones.
            this.dayView[index].SetDateLabel(progress < index + 1, index + 1);
            this.dayView[index].SetSpriteComplete(progress < index + 1);
            this.dayView[index].SetTail(false);
        }

        // The tail marks the last day reached, at index progress - 1, so progress must not exceed
        // the slot count. Zero shows no tail.
        if (progress > 0)
        {
            this.dayView[progress - 1].SetTail(true);
        }
    }

    /// <summary>
    /// 일별 보상 아이템의 icon을 변경
    /// </summary>
    /// <param name="day">일별 보상 slot</param>
    /// <param name="type">보상 종류</param>
    public void SetDefaultAwards(int day, AwardTypeEnum type, int amount)
    {
        // day is zero-based and indexes the list directly.
        this.dayView[day].SetAwardSprite(type);
        this.dayView[day].SetAmount(amount);
    }

    /// <summary>
    /// 해당 일별 보상 slot에 포함된 갯수의 enable 여부
    /// </summary>
    /// <param name="day">일별 보상 slot</param>
    /// <param name="enable">숨길지 여부. 만약 false라면 해당 일별 보상 slot은 숨겨진다.</param>
    public void SetAmountEnable(int day, bool enable)
    {
        this.dayView[day].SetAmount(enable);
    }

    /// <summary>
    /// 중앙에 표시되는 보상 아이템의 icon 설정
    /// </summary>
    /// <param name="type">보상 타입</param>
    public void SetBigSprite(AwardTypeEnum type)
    {
        // Mirrors RewardDayView.SetAwardSprite; unlisted types leave the icon as it is.
        switch (type)
        {
            case AwardTypeEnum.Ap:
                this.scaledAwardIcon.SetSprite("common_ap");
                break;

            case AwardTypeEnum.Cash:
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
    /// 중앙에 표시되는 보상 조건 표시 라벨 텍스트 설정
    /// </summary>
    /// <param name="text">라벨에 입력할 텍스트</param>
    public void SetConditionLabel(string text)
    {
        condition.text = text;
    }

    /// <summary>
    /// 중앙에 표시되는 보상 아이템 명칭 표시 라벨 텍스트 설정
    /// </summary>
    /// <param name="text">라벨에 입력할 텍스트</param>
    public void SetAwardLabel(string text)
    {
        awardLabel.text = text;
    }

    /// <summary>
    /// 비기너 보상 팝업 세팅
    /// </summary>
    [ContextMenu("Set Beginner Reward View")]
    public void SetBeginnerRewardView()
    {
        // 임시로 4일까지 완료했다고 가정
        int progress = 4;

        // Beginner mode runs first so the title and backgrounds are set before the progress
        // colours are drawn.
        SetBeginner(true);
        SetProgress(progress);
        SetConditionLabel(string.Format(TextManager.Instance["BeginnerReward.SerializeDay"], progress));
    }

    /// <summary>
    /// 매일 보상 popup 세팅 (기존에 사용하던 함수 불러온 것)
    /// </summary>
    [ContextMenu("Set Normal Reward View")]
    public void SetNormalRewardView()
    {
        // 임시로 4일까지 완료했다고 가정
        int progress = 4;

        SetBeginner(false);
        SetProgress(progress);
        SetConditionLabel(string.Format(TextManager.Instance["DailyReward.SerializeDay"], progress));
    }

    /// <summary>
    /// popup의 색 변경
    /// </summary>
    public void SetBeginner(bool isBeginner)
    {
        // titleLabel comes from PopupView and may be left unassigned, hence the check.
        if (this.titleLabel != null)
        {
            if (isBeginner)
            {
                this.titleLabel.text = TextManager.Instance["BeginnerReward.Title"];
            }
            else
            {
                this.titleLabel.text = TextManager.Instance["DailyReward.Title"];
            }
        }

        if (this.bgSprite != null)
        {
            // The beginner background and the per-day tails switch together in this method.
            this.bgSprite.spriteName = isBeginner ? "beginner_infobox_bg" : "reward_infobox_bg" ;
        }

        foreach (RewardDayView day in dayView)
        {
            day.SetBeginner(isBeginner);
        }
    }

    /// <summary>
    /// 완료/미완료일 색 세트
    /// </summary>
    [Serializable]
    private class ColorSet
    {
        [SerializeField] private Color completedColor;
        [SerializeField] private Color originalColor;

        [SerializeField] private Color completedLabelColor;
        [SerializeField] private Color originalLabelColor;

        public Color CompletedColor
        { get { return this.completedColor; } }

        public Color OriginalColor
        { get { return this.originalColor; } }

        public Color CompletedLabelColor
        { get { return this.completedLabelColor; } }

        public Color OriginalLabelColor
        { get { return this.originalLabelColor; } }
    }
}
}
