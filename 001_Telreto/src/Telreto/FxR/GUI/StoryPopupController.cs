/*
 * Controls the story start popup: it shows the story currently selected in StoryStorage and offers
 * a paid skip. If the "crystal_story_clear" shop product exists, Init reads it to enable skipping
 * and to set the price text and currency. Init then subscribes to SelectedStoryChanged, and
 * OnDestroy unsubscribes. Each selection fills the view, toggles the start and disabled buttons,
 * and keeps selectedStory as the skip target. OnSkipPressed confirms the price, and CallSkipApi
 * sends the skip and refreshes the list on success.
 */
using System;
using System.Collections;
using UnityEngine;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class StoryPopupController : PopupController
    {
        [SerializeField] StoryPopupListController storyList;
        [SerializeField] StoryPopupRewardListController storyRewardList;
        [SerializeField] GameObject gameStartButton;
        [SerializeField] GameObject disabledStargButton;
        /// <summary>
        /// Shadow color handed to the reward list on every selection, used for rewards of locked
        /// stories.
        /// </summary>
        [SerializeField] Color lockedStoryRewardColor;

        StoryPopupView storyPopupView;
        StoryModel selectedStory;
        ShopStorage.ProductInfo productInfo;
        /// <summary>
        /// Currency key for the skip confirmation alert; it stays null for price types other than
        /// Cash and Money.
        /// </summary>
        string priceType;

        /// <summary>
        /// True when the shop offers the skip product; it gates the skip button.
        /// </summary>
        bool activeSkip;

        void Start()
        {
            StatisticsManager.Instance.LogEvent("enter_story_start");
            ModelManager.Instance.StoryStorage.RefreshSelect();
        }
        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);
            storyPopupView = view as StoryPopupView;

            activeSkip = ModelManager.Instance.ShopStorage.ItemProducts.ContainsKey("crystal_story_clear");
            if (activeSkip)
            {

                productInfo = ModelManager.Instance.ShopStorage.ItemProducts["crystal_story_clear"];
                storyPopupView.SetSkipPrice(productInfo.PriceText);
                storyPopupView.SetPriceType(productInfo.PriceType);
                // Cash uses the user's crystal type as the currency key, and Money uses
                // "common_ruby".
                if (productInfo.PriceType == ShopStorage.PriceType.Cash)
                {
                    priceType = ModelManager.Instance.UserDataStorage.CrystalType;
                }
                else if (productInfo.PriceType == ShopStorage.PriceType.Money)
                {
                    priceType = "common_ruby";
                }
            }

            ModelManager.Instance.StoryStorage.SelectedStoryChanged += OnSelectedStory;
        }
        protected override void OnDestroy()
        {
            ModelManager.Instance.StoryStorage.SelectedStoryChanged -= OnSelectedStory;
            base.OnDestroy();
        }
        void OnSelectedStory(StoryModel story)
        {
            // A null story leaves the view unchanged.
            if (story != null)
            {
                storyPopupView.SetStoryType(story.Type);
                storyRewardList.SetShadowColor(lockedStoryRewardColor);
                if (story.IsUnlocked)
                {
                    // selectedStory changes only for unlocked stories, so a locked selection
                    // leaves the previous story as the skip target.
                    selectedStory = story;
                    storyPopupView.SetStoryInfo(story.Title, story.Description);
                    storyPopupView.SetRestrictionInfo(story.RestrictionText);
                    storyPopupView.SetClearInfo(story.ClearFullText);
                    storyPopupView.SetPenaltyInfo(story.PenaltyFullText);

                    string objectName = ModelManager.Instance.LocalDataStorage.GetActorSkinName(story.OwnerId);
                    storyPopupView.SetOwnerInfo(objectName);

                    storyPopupView.SetLockObject(false);
                    storyPopupView.SetComplete(story.IsCleared);
                    // Skip is offered only for uncleared stories, and only when the skip product
                    // exists.
                    storyPopupView.SetSkipButton(!story.IsCleared && activeSkip);

                    // Remaining time is measured from the storage's current story date; for
                    // example, a due date 3600 seconds after it gives TotalSeconds 3600 and an
                    // active start button.
                    DateTime dueDateTime = TimeUtil.UnixTimeStampToDateTime(story.TimeStampDuedate);
                    DateTime now = TimeUtil.UnixTimeStampToDateTime(ModelManager.Instance.StoryStorage.CurrentStoryDate);
                    TimeSpan timespan = dueDateTime - now;
                    // Default stories can always be started; other types only while the due date
                    // lies ahead, otherwise start and skip are both disabled.
                    if (story.Type == StoryType.DEFAULT)
                    {
                        gameStartButton.SetActive(true);
                        disabledStargButton.SetActive(false);
                    }
                    else if (timespan.TotalSeconds > 0)
                    {
                        gameStartButton.SetActive(true);
                        disabledStargButton.SetActive(false);
                    }
                    else
                    {
                        gameStartButton.SetActive(false);
                        storyPopupView.SetSkipButton(false);
                        disabledStargButton.SetActive(true);
                    }
                }
                else
                {
                    // Locked stories show localized lock text, clear every info field and hide
                    // start, complete and skip.
                    storyPopupView.SetStoryInfo(TextManager.Instance["Story.LockTitle"], TextManager.Instance["Story.LockDescription"]);
                    storyPopupView.SetRestrictionInfo(string.Empty);
                    storyPopupView.SetClearInfo(string.Empty);
                    storyPopupView.SetPenaltyInfo(string.Empty);
                    storyPopupView.SetOwnerInfo(null);
                    gameStartButton.SetActive(false);
                    disabledStargButton.SetActive(true);

                    storyPopupView.SetLockObject(true);
                    storyPopupView.SetComplete(false);
                    storyPopupView.SetSkipButton(false);
                }
            }
        }

        public override void OnOkayPressed()
        {
            base.OnOkayPressed();
        }

        public void OnSkipPressed()
        {
            // CallSkipApi runs only if the user confirms; the alert shows the price type text and
            // price of the skip product.
            PopupUtil.ShowAlertPopupOKCancel("Story.StorySkipConfirm",
                new string[] {
                    EnumToText.PriceTypeToString(productInfo.PriceType),
                    productInfo.PriceText.ToString()
                }, priceType, CallSkipApi);
        }
        public void CallSkipApi()
        {
            Hashtable ht = new Hashtable();

            ht.Add("product_id", "crystal_story_clear");
            // Uses the last unlocked story chosen in OnSelectedStory.
            ht.Add("story_id", selectedStory.Id);
            ht.Add("mod_date", productInfo.ModDate);

            PopupUtil.ShowLoadingOverlayPopupTextKey("Story.StorySkipLoading");
            ApiManager.Instance.CallApi("crystal_story_clear", ht,
                (Hashtable datas) =>
                {
                    // Closes the loading overlay, then refreshes every list item so the skipped
                    // story's state is redrawn.
                    GUIController.Instance.CloseEntityPopupExceptTooltip();
                    storyList.UiList.RefreshAll();
                    storyPopupView.SetSkipButton(false);

                    PopupUtil.ShowAlertPopupTextKey("Story.StorySkipSucceed");
                },
                OnSkipStoryFailed);
        }
        /// <summary>
        /// Closes the loading overlay before the generic error handling runs.
        /// </summary>
        void OnSkipStoryFailed(int code, string msg, Hashtable param)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            ErrorHandleUtil.HandleApiError(code, msg, param);
        }
    }
}
