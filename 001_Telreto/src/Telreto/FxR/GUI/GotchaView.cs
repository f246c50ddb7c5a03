/*
 * Runs the gacha board screen. Init fills the labels, builds a sprite scaler for the premium price
 * icon, and fills the inventory, price and mileage displays. It also subscribes to storage events,
 * which OnDestroy removes. A draw goes through StartGotchaAnimation: it blocks touches with an
 * overlay popup, tweens the mileage gauge from its previous value to its current one, may open a
 * chain of reward popups, and then runs DoBlinkAnimationCoroutine. That coroutine cycles a
 * highlight across the controller's boards and lands on the drawn model's board. It then plays
 * that board's animation, closes the overlay and raises GotchaAnimationEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Telreto.FxR.Common;
using UnityEngine;

using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class GotchaView : LocaleView
    {
        [SerializeField] private UILabel2 normalGotchaPriceLabel;
        [SerializeField] private UISprite premiumGotchaPriceIcon;
        [SerializeField] private UILabel2 premiumGotchaPriceLabel;
        [SerializeField] private UISprite refreshPriceIcon;
        [SerializeField] private UILabel2 refreshPrice;
        [SerializeField] private UILabel2 characters;
        [SerializeField] private UILabel2 weapons;
        [SerializeField] private UILabel2 tickets;
        [SerializeField] private UILabel2 timecheck;
        // for premium gotcha button
        private SpriteScaler premiumPriceIcon;
        [SerializeField] private UIAtlas mainAtlas;
        /// <summary>
        /// Popup path opened as an overlay to block touches during a draw;
        /// CloseEntityPopupExceptTooltip removes it again.
        /// </summary>
        [SerializeField] private string TouchBlockerPath;
        [SerializeField] private StableLabels stableLabels;

        // jira 474
        [SerializeField] private GameObject mileageGauge;
        [SerializeField] private GameObject premiumGotchaButton;
        [SerializeField] private GameObject ticketInvens;
        /// <summary>
        /// Only the previous gauge is tweened, while the current gauge is set straight to the new
        /// value, so during the tween the gap between the two shows the gain.
        /// </summary>
        [SerializeField] private UISlider mileagePrevGauge;
        [SerializeField] private UISlider mileageCurGauge;
        [SerializeField] private UISprite gaugeBlickTargetSprite;

        /// <summary>
        /// The blink tween swings the target sprite's color between these two colors; stopping the
        /// blink resets the color to white.
        /// </summary>
        [SerializeField] private Color mileageGaugeBlickColor1 = Color.red;
        [SerializeField] private Color mileageGaugeBlickColor2 = new Color(1.0f, 0.5f, 0.0f, 1.0f);
        /// <summary>
        /// Tint applied to the mileage reward message text.
        /// </summary>
        [SerializeField] private Color mileageAlerthighlightColor = Color.white;

        /// <summary>
        /// Taken from the base controller in Init; the blink coroutine reads its Boards, so Init
        /// must run before any draw animation.
        /// </summary>
        private GotchaController gotchaController;

        /// <summary>
        /// Raised last in the blink coroutine, after the overlay is closed and every board's
        /// highlight is cleared.
        /// </summary>
        public event Action GotchaAnimationEnd;

        public override void Init() {
            base.Init();

            stableLabels.SetDefaultLabels();

            premiumPriceIcon = new SpriteScaler(premiumGotchaPriceIcon, mainAtlas);
            gotchaController = controller as GotchaController;

            // RefreshGotchaButtons must come after the premiumPriceIcon assignment above, because
            // it sets that icon's sprite.
            SetInvenPreviews();
            RefreshGotchaButtons();
            SetGotchaMileage();

            // Each subscription is guarded by the same null check that OnDestroy uses when
            // removing it.
            if(ModelManager.Instance.InventoryStorage != null) {
                ModelManager.Instance.InventoryStorage.InventoryChanged += OnInventoryChanged;
            }
            if(ModelManager.Instance.GotchaStorage != null) {
                ModelManager.Instance.GotchaStorage.GotchaRefreshTimeChanged += OnRefreshTimeChanged;
            }
            if(ModelManager.Instance.UserDataStorage != null) {
                ModelManager.Instance.UserDataStorage.UserDataChangedEvent += RefreshGotchaButtons;
            }
        }

        protected override void OnDestroy() {
            if(ModelManager.Instance.InventoryStorage != null) {
                ModelManager.Instance.InventoryStorage.InventoryChanged -= OnInventoryChanged;
            }
            if(ModelManager.Instance.GotchaStorage != null) {
                ModelManager.Instance.GotchaStorage.GotchaRefreshTimeChanged -= OnRefreshTimeChanged;
            }
            if(ModelManager.Instance.UserDataStorage != null) {
                ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= RefreshGotchaButtons;
            }

            // Kills the gauge tweens so their OnComplete callbacks, which open popups and start
            // the blink, do not run after destruction.
            HOTween.Kill(mileagePrevGauge);
            StopMileageGaugeBlickAnimation();
        }

        public void OnInventoryChanged() {
            
        }

        public void OnRefreshTimeChanged() {
            SetTimePreview();
        }

        public void SetInvenPreviews() {
            var invenStorage = ModelManager.Instance.InventoryStorage;
            if(invenStorage != null) {
                characters.text = String.Format("{0}/{1}", invenStorage.Actors.Count, invenStorage.MaxActor);
                weapons.text = String.Format("{0}/{1}", invenStorage.Weapons.Count, invenStorage.MaxWeapon);
            }

            if(ModelManager.Instance.UserDataStorage != null) {
                tickets.text = String.Format("{0}", ModelManager.Instance.UserDataStorage.GotchaTicket);
            }


            if(ModelManager.Instance.ShopStorage != null) {
                // The ticket display is shown only when the shop offers "ticket_gotcha". With no
                // shop storage, the display keeps its current state.
                if(ModelManager.Instance.ShopStorage.HasGotchaProduct("ticket_gotcha"))
                {
                    ticketInvens.SetActive(true);
                }
                else
                {
                    ticketInvens.SetActive(false);
                }
            }
        }

        private void SetTimePreview() {
            if(ModelManager.Instance.GotchaStorage != null) {
                // The timer is truncated to int, and one second is added, so 0.4 shows 00:01.
                // Hours are dropped by the modulo: 3725.2 becomes 3726, then 126 after % 3600,
                // which shows as 02:06.
                int remainSec = (int)ModelManager.Instance.GotchaStorage.GotchaRefreshTimer + 1;
                remainSec = remainSec % (60 * 60);
                int min = remainSec / 60;
                remainSec = remainSec % 60;
                int sec = remainSec;
                if(timecheck != null) {
                    timecheck.text = string.Format("{0:00}:{1:00}", min, sec);
                }
            }
        }

        /// <summary>
        /// Nothing changes unless both shop storage and user data storage exist. The normal and
        /// refresh prices always come from their own products. The premium button depends on the
        /// locale flag and on which of "premium_gotcha" and "ticket_gotcha" the shop offers.
        /// </summary>
        private void RefreshGotchaButtons(){
            ShopStorage shop = ModelManager.Instance.ShopStorage;
            UserDataStorage userData = ModelManager.Instance.UserDataStorage;

            if(shop != null && userData != null){
                normalGotchaPriceLabel.text = shop.GetGotchaProductPriceText("gotcha");
                
                // In this branch, premium_gotcha sets the price unless both products exist and the
                // player holds tickets. In the other branch, only the ticket product can show the
                // premium button.
                if(LocalizationManager.Instance.UsePremiunGotcha()) {
                    // 티켓 재고에 따라 가격 설정
                    if(shop.HasGotchaProduct("premium_gotcha") && shop.HasGotchaProduct("ticket_gotcha")) {
                        // 티켓 기본가 ON
                        if(userData.GotchaTicket == 0) {
                            // Exactly zero tickets shows the crystal price; any other count shows
                            // the ticket price with the ticket sprite.
                            premiumPriceIcon.SetSprite(userData.CrystalType);
                            premiumGotchaPriceLabel.text = shop.GetGotchaProductPriceText("premium_gotcha");
                        }
                        // 티켓 재고있음
                        else {
                            premiumPriceIcon.SetSprite(userData.TicketTypeSpriteName);
                            premiumGotchaPriceLabel.text = shop.GetGotchaProductPriceText("ticket_gotcha");
                        }

                        premiumGotchaButton.SetActive(true);
                    }
                    // 원래 일반가 ON
                    else if(shop.HasGotchaProduct("premium_gotcha")) {
                        premiumPriceIcon.SetSprite(userData.CrystalType);
                        premiumGotchaPriceLabel.text = shop.GetGotchaProductPriceText("premium_gotcha");

                        premiumGotchaButton.SetActive(true);
                    }
                    // 기존 이벤트용으로 티켓가 ON
                    else if(shop.HasGotchaProduct("ticket_gotcha")) {
                        premiumPriceIcon.SetSprite(userData.TicketTypeSpriteName);
                        premiumGotchaPriceLabel.text = shop.GetGotchaProductPriceText("ticket_gotcha");

                        premiumGotchaButton.SetActive(true);
                    }
                    else {
                        premiumGotchaButton.SetActive(false);
                    }
                }
                else {
                    // 기존 이벤트용으로 티켓가 ON
                    if(shop.HasGotchaProduct("ticket_gotcha")) {
                        premiumPriceIcon.SetSprite(userData.TicketTypeSpriteName);
                        premiumGotchaPriceLabel.text = shop.GetGotchaProductPriceText("ticket_gotcha");

                        premiumGotchaButton.SetActive(true);
                    }
                    else {
                        premiumGotchaButton.SetActive(false);
                    }
                }

                // The refresh cost is always shown with the player's crystal type sprite.
                refreshPriceIcon.spriteName = userData.CrystalType;
                refreshPrice.text = shop.GetGotchaProductPriceText("refresh_gotcha");
            }
        }

        // jira 474
        private void SetGotchaMileage() {
            // At max mileage both gauges show empty; otherwise both show the current value. A
            // value of 0.9 or more starts the blink loop.
            if(ModelManager.Instance.MileageStorage != null) {
                if(ModelManager.Instance.MileageStorage.IsMaxMileage) {
                    mileagePrevGauge.sliderValue = 0f;
                    mileageCurGauge.sliderValue = 0f;
                }
                else {
                    mileagePrevGauge.sliderValue = ModelManager.Instance.MileageStorage.curGotchaMileageValue;
                    mileageCurGauge.sliderValue = ModelManager.Instance.MileageStorage.curGotchaMileageValue;
                }

                if(mileageCurGauge.sliderValue >= 0.9f) {
                    PlayMileageGaugeBlickAnimation();
                }
            }
        }

        /// <summary>
        /// Reopens the touch blocker because StartGotchaAnimation closes its overlay before reward
        /// popups or the blink. The coroutine closes this one when it finishes.
        /// </summary>
        private void StartBlinkAnimation(GotchaModel modelToUse, bool isPremium) {
            GUIController.Instance.OpenEntityPopup(TouchBlockerPath, new PopupEntityMetaData { isOverlayPanel = true });
            StartCoroutine(DoBlinkAnimationCoroutine(modelToUse, isPremium));
        }

        // jira 474
        public void StartGotchaAnimation(GotchaModel gotchaReward, bool isPremiumGotcha, bool hasMileageReward) {
            // Blocks touches while the gauge tween runs; every path below closes this overlay
            // before starting the blink.
            GUIController.Instance.OpenEntityPopup(TouchBlockerPath, new PopupEntityMetaData { isOverlayPanel = true });

            float prevValue = ModelManager.Instance.MileageStorage.prefGotchaMileageValue;
            float curValue = ModelManager.Instance.MileageStorage.curGotchaMileageValue;

            // Both gauges first jump to their end points: the previous gauge to the old value, the
            // current gauge to the new one.
            mileagePrevGauge.sliderValue = prevValue;
            mileageCurGauge.sliderValue = curValue;

            // Without an increase, the blink starts at once. With an increase, the previous gauge
            // tweens to the current value over one second, and everything after that happens in
            // OnComplete.
            if(ModelManager.Instance.MileageStorage.isIncreased) {
                HOTween.To(mileagePrevGauge, 1.0f, new TweenParms()
                    .Prop("sliderValue", curValue)
                    .OnComplete(() => {
                        // The blink starts only when this draw crosses 0.9, for example 0.85 to
                        // 0.92. A gauge already at 0.9 or above had its blink started earlier,
                        // either by SetGotchaMileage or by a previous crossing.
                        if(prevValue < 0.9f && curValue >= 0.9f) {
                            PlayMileageGaugeBlickAnimation();
                        }

                        GUIController.Instance.CloseEntityPopupExceptTooltip();

                        // The reward chain runs in this order: the mileage popup with its reward
                        // animation, then an alert naming lastReward, then, on OK, the reset at
                        // max mileage, then the blink. If lastReward is null, no alert opens and
                        // this path starts no blink.
                        if(hasMileageReward) {
                            var mileageRewardPopupEntityMetaData = new PopupEntityMetaData();
                            mileageRewardPopupEntityMetaData["isShowFirework"] = ModelManager.Instance.MileageStorage.IsMaxMileage;
                            mileageRewardPopupEntityMetaData["isShowRewardAnimation"] = true;
                            mileageRewardPopupEntityMetaData["onCompleteRewardAnimation"] = new Action(() => {
                                var reward = ModelManager.Instance.MileageStorage.lastReward;
                                if(reward != null) {
                                    // The title and message keys are built by appending
                                    // reward.presentType, so each present type needs both text
                                    // entries.
                                    var mileageRewardPopupMetaData = new PopupEntityMetaData {
                                        Title = TextManager.Instance["Gotcha.StableLabels.MileageRewardTitle." + reward.presentType],
                                        TitleIconPath = "common_icon_labelGold",
                                        Message = StringUtil.Coloring(TextManager.Instance["Gotcha.StableLabels.MileageRewardMessage." + reward.presentType], mileageAlerthighlightColor),
                                        Style = AlertPopupType.SINGLE.ToString(),
                                        SoundType = SoundType.NORMAL_POPUP.ToString(),
                                        OkayAction = () => {
                                            GUIController.Instance.CloseEntityPopupExceptTooltip();

                                            if(ModelManager.Instance.MileageStorage.IsMaxMileage) {

                                                // The previous gauge tweens down to 0 while the
                                                // current gauge drops at once. When the tween ends,
                                                // the blink stops and the cached mileage is reset.
                                                HOTween.To(mileagePrevGauge, 1.0f, new TweenParms()
                                                    .Prop("sliderValue", 0.0f)
                                                    .OnComplete(() => {
                                                        StopMileageGaugeBlickAnimation();
                                                        ModelManager.Instance.MileageStorage.ResetCachedMileage();
                                                    }));

                                                mileageCurGauge.sliderValue = 0.0f;
                                            }

                                            StartBlinkAnimation(gotchaReward, isPremiumGotcha);
                                        }
                                    };

                                    GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", mileageRewardPopupMetaData);
                                }
                            });

                            GUIController.Instance.OpenEntityPopup("Popup/MileagePopupPanel", mileageRewardPopupEntityMetaData);
                        }
                        else {
                            StartBlinkAnimation(gotchaReward, isPremiumGotcha);
                        }
                    })
                );
            }
            else {
                GUIController.Instance.CloseEntityPopupExceptTooltip();
                StartBlinkAnimation(gotchaReward, isPremiumGotcha);
            }
        }

        /// <summary>
        /// Sets the first color, then tweens to the second over 0.5s. It loops back and forth
        /// without end (Loops -1 with Yoyo) until StopMileageGaugeBlickAnimation kills the tween.
        /// </summary>
        private void PlayMileageGaugeBlickAnimation() {
            if(gaugeBlickTargetSprite == null) {
                return;
            }

            gaugeBlickTargetSprite.color = mileageGaugeBlickColor1;
            HOTween.To(gaugeBlickTargetSprite,0.5f, new TweenParms()
                .Prop("color", mileageGaugeBlickColor2)
                .Loops(-1, LoopType.Yoyo)
                .Ease(EaseType.Linear));
        }

        private void StopMileageGaugeBlickAnimation() {
            if(gaugeBlickTargetSprite == null) {
                return;
            }

            HOTween.Kill(gaugeBlickTargetSprite);
            gaugeBlickTargetSprite.color = Color.white;
        }

        private IEnumerator DoBlinkAnimationCoroutine(GotchaModel modelToUse, bool isPremium)
        {
            GotchaBoardController targetBoard = null;
            int targetIndex = modelToUse.IndexOnBoard;

            // A special model uses its IndexOnBoard to choose the board and highlights slot 3 of
            // that board. Other models use their Grade string to choose the board and keep
            // IndexOnBoard as the slot.
            if(modelToUse.Grade == "special") {
                targetBoard = gotchaController.Boards[targetIndex];
                targetIndex = 3;
            }
            else {
                targetBoard = gotchaController.Boards[modelToUse.Grade];
            }

            if(SoundController.Instance != null) {
                SoundController.Instance.PlayEffect(SoundType.GOTCHA_1);
            }

            // The cycle starts one board after the target and wraps past 2 back to 0. For example,
            // target board 2 starts at 0, and target board 0 starts at 1.
            int blinkIndex = targetBoard.BoardIndex+1;
            if(blinkIndex > 2) {
                blinkIndex -= 3;
            }

            int times = 8;
            int passed = 0;

            // Each step lights exactly one board for 0.1s. The loop can stop only when passed
            // exceeds 8, that is from the tenth lighting on, and only when the lit board is the
            // target.
            while(true) {
                for(int i = 0; i < gotchaController.Boards.Count; ++i) {
                    gotchaController.Boards[i].SetBling(false);
                }
                gotchaController.Boards[blinkIndex].SetBling(true);

                if(passed > times && gotchaController.Boards[blinkIndex] == targetBoard) {
                    break;
                }

                blinkIndex++;
                // The highest index is Count-1 for normal draws and Count-2 for premium draws;
                // with 4 boards, premium cycles through 0..2. The target board must lie in that
                // range for the loop to end.
                if(blinkIndex > (gotchaController.Boards.Count-(isPremium ? 2 : 1))) {
                    blinkIndex = 0;
                }

                yield return new WaitForSeconds(0.1f);
                passed++;
            }

            if(SoundController.Instance != null) {
                SoundController.Instance.PlayEffect(SoundType.GOTCHA_2);
            }

            // Starts the target board's own animation on the chosen slot, passing 20 as given,
            // then waits 2.8s before clearing the screen.
            targetBoard.StartBlingAnimation(targetIndex, 20);

            yield return new WaitForSeconds(2.8f);

            // 뷰 데이터를 반영
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            for(int i = 0; i < gotchaController.Boards.Count; ++i) {
                gotchaController.Boards[i].SetBling(false);
            }

            if(GotchaAnimationEnd != null) {
                GotchaAnimationEnd();
            }
        }

        /// <summary>
        /// Every label set in SetDefaultLabels must be assigned in the inspector;
        /// labelCommonGotchaBonus reuses the GotchaBonus text that labelGotchaBonus gets.
        /// </summary>
        [Serializable]
        private class StableLabels
        {
            [SerializeField] public UILabel2 labelSinceRefresh;

            [SerializeField] public UILabel2 labelDefaultRefresh;
            [SerializeField] public UILabel2 labelRefreshNow;
            [SerializeField] public UILabel2 labelPremiumGotcha;
            [SerializeField] public UILabel2 labelPremiumGotchaBonus;
            [SerializeField] public UILabel2 labelGotchaBonus;
            [SerializeField] public UILabel2 labelGotchaFull;
            [SerializeField] public UILabel2 labelGuidebook;
            [SerializeField] public UILabel2 labelGuidebookDetail;
            [SerializeField] public UILabel2 labelMileageGauge;

            //복장의 가챠 이벤트
            [SerializeField] public UILabel2 labelCommonGotcha;
            [SerializeField] public UILabel2 labelCommonGotchaBonus;

            public void SetDefaultLabels()
            {
                labelSinceRefresh.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.SinceRefresh"];
                labelDefaultRefresh.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.DefaultRefresh"];
                labelRefreshNow.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.RefreshNow"];
                labelGotchaFull.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.Gotcha"];
                labelPremiumGotcha.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.PremiumGotcha"];
                labelPremiumGotchaBonus.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.PremiumGotchaBonus"];
                labelGotchaBonus.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.GotchaBonus"];
                labelGuidebook.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.Guidebook"];
                labelGuidebookDetail.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.GuidebookDetail"];
                labelMileageGauge.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.Mileage"];

                labelCommonGotcha.text =  TextManager.Instance["Gotcha.StableLabels.SpecialGotchaPopup.Button"];
                labelCommonGotchaBonus.text =  TextManager.Instance["Gotcha.StableLabels.Gotcha.GotchaBonus"];
            }
        }
    }
}
