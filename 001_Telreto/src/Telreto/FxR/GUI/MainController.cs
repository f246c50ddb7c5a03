/*
 * Runs the main page. Init fills the per-slot hero labels and 3D hero models from the inventory.
 * It subscribes those two refreshes, plus a notice-queue rebuild, to user-data, inventory and
 * ranking events, and OnDestroy removes the same handlers. MainNotifyActions queues pending notice
 * popups in a fixed order and runs only the first. Most popup methods take the next queued action
 * as their okay callback, so the notices appear one after another. Button handlers open inventory
 * popups or pages after loading their data, or call the slot swap and representative-slot APIs
 * behind a loading overlay that is closed on both success and error.
 */
using UnityEngine;
using System;
using System.Collections;
using Telreto.FxR.Api;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class MainController : ControllerBase
    {
        /// <summary>
        /// Key passed to TutorialManager.HasPlayableTutorial; while a tutorial for this page is
        /// playable, the auto-opened popups and the notice chain are held back.
        /// </summary>
        public const string ENTITY_NAME = "Page/Main/MainPanel";

        /// <summary>
        /// Set in Init by casting view; every refresh and handler below draws through it.
        /// </summary>
        private MainView mainView;

        [SerializeField]
        private string trainResultIconPath = null;

        /// <summary>
        /// Inspector-set popup path, shared by OnCharacterPressed and OnWeaponPressed; the
        /// InventoryType in the metadata selects actor or weapon.
        /// </summary>
        [SerializeField]
        private string inventoryPopupPath = null;

        /// <summary>
        /// Inspector-set page path opened by OnInviteButtonPressed once invite info has loaded.
        /// </summary>
        [SerializeField]
        private string invitePath = null;

        [SerializeField]
        private string gotchaPath = null;

        /// <summary>
        /// Inspector-set page path opened by OnMailBoxButtonPressed once message info has loaded.
        /// </summary>
        [SerializeField]
        private string mailBoxPath = null;

        /// <summary>
        /// FIFO of pending notice popups. MainNotifyActions fills it and runs the head; each popup
        /// method pops the following entry and passes it on as the callback for its own close
        /// button.
        /// </summary>
        private Queue<Action> actionItems = new Queue<Action>();

        /// <summary>
        /// Handles returned by ShowHero; InitActors hides these before showing fresh ones, so
        /// repeated refreshes do not stack models.
        /// </summary>
        private List<SlotToActor> heroList = new List<SlotToActor>();

        #region override
        /// <summary>
        /// Init the specified metadata.
        /// </summary>
        /// <param name="metadata">Metadata.</param>
        public override void Init(EntityMetaData metadata)
        {
            // The base call comes first because the next line reads view, and every later step in
            // Init depends on mainView.
            base.Init(metadata);

            this.mainView = this.view as MainView;

            var userDataStorage = ModelManager.Instance.UserDataStorage;

            if (userDataStorage != null)
            {
                // Both refreshes are attached, so any user data change redraws the labels and the
                // hero models; OnDestroy detaches both.
                userDataStorage.UserDataChangedEvent += this.InitMainview;
                userDataStorage.UserDataChangedEvent += this.InitActors;
            }

            // The events only fire on later changes, so the page is drawn once here directly.
            this.InitMainview();
            this.InitActors();

            // Builds the notice queue from current storage state and opens the first notice unless
            // a tutorial is playable.
            this.MainNotifyActions();

            if (ModelManager.Instance.InventoryStorage != null)
            {
                ModelManager.Instance.InventoryStorage.SlotChanged += InitActors;
                ModelManager.Instance.InventoryStorage.SlotChanged += InitMainview;
            }

            if (GUIController.Instance != null)
            {
                // Marks the main page as the GUI focus target.
                GUIController.Instance.IsFocusing = GUIController.FocusTo.Main;
            }

            this.mainView.SetGlobalButtonEnabled(true);
            this.mainView.SetPartyPresetButtonEnabled(true);
            
            if (ModelManager.Instance.GlobalRankingStorage != null)
            {
                // When the privacy type changed, the current type is sent to the "privacy" API as
                // a lowercase string; success shows an alert and failure goes to the shared error
                // handler.
                if (ModelManager.Instance.GlobalRankingStorage.IsPrivacyTypeChanged == true)
                {
                    var param = new Hashtable
                    {
                        {"type", ModelManager.Instance.UserDataStorage.Privacy_type.ToString().ToLower()}
                    };
                    
                    ApiManager.Instance.CallApi("privacy", param, 
                        datas => PopupUtil.ShowAlertPopupTextKey("Main.PrivacyTypeChanged"), 
                        (code, msg, par) => ErrorHandleUtil.HandleApiError(code, msg, par)
                    );
                }
                
                // Reward and sleep events rebuild the whole queue; MainNotifyActions clears it
                // first, so repeated events never stack the same popup twice.
                ModelManager.Instance.GlobalRankingStorage.GlobalRankingRewardChanged += this.MainNotifyActions;
                ModelManager.Instance.GlobalRankingStorage.GlobalRankingSleeped += this.MainNotifyActions;
            }
            if (ModelManager.Instance.HellRankingStorage != null)
            {
                ModelManager.Instance.HellRankingStorage.HellRankingRewardChanged += this.MainNotifyActions;
                ModelManager.Instance.HellRankingStorage.HellRankingSleeped += this.MainNotifyActions;
            }

            // The story check wins: auto_open_ready is only read when auto_open_story is absent. A
            // story value other than 1 opens nothing.
            if (TutorialManager.Instance.HasPlayableTutorial(ENTITY_NAME) == false)
            {
                if (metadata["auto_open_story"] != null)
                {
                    // Unboxing cast, so the metadata value must be a boxed int or this throws.
                    int open_story = (int) metadata["auto_open_story"];

                    if (open_story == 1)
                    {
                        this.OpenStoryPopup();
                    }
                }
                else if (metadata["auto_open_ready"] != null)
                {
                    int open_auto = (int) metadata["auto_open_ready"];

                    if (open_auto == 1)
                    {
                        PopupEntityMetaData openData = new PopupEntityMetaData();
                        openData.Title = TextManager.Instance["GamePlay.StableLabels.Title"];
                        // Missing blitz or hell keys default to false, so the ready popup opens in
                        // normal mode.
                        openData["is_blitz_mode"] = (metadata.Dictionary.ContainsKey("is_blitz_mode")) ? (bool) metadata["is_blitz_mode"] : false;
		                openData["is_hell_mode"] = (metadata.Dictionary.ContainsKey("is_hell_mode")) ? (bool)metadata["is_hell_mode"] : false;
                        // Item shop info is loaded before the ready popup is opened, which happens
                        // in the callback.
                        PageInfoUtil.LoadShopInfo("item", () =>{                            
                            GUIController.Instance.OpenEntityPopup("Popup/ReadyPopup/ReadyPopupPanel", openData);
                        });
                    }
                }
            }

            // Blitz counts as enabled only if the cached config_ui is a Hashtable whose
            // using_blitz_mode is the string "Y". A missing key is read as "N", and a non-string
            // value becomes null through the as cast; both leave this false.
            bool isOpenBlitz = false;
            
            var apiCache = ApiManager.Instance.Cache;
                                    
            if (apiCache["config_ui"] is Hashtable)
            {
                Hashtable checkData = apiCache["config_ui"] as Hashtable;

                var activateBlitz = checkData.ContainsKey("using_blitz_mode") ? checkData["using_blitz_mode"] as string : "N";
                
                if (activateBlitz == "Y")
                {
                    isOpenBlitz = true;
                }
            }

            if (isOpenBlitz == true)
            {
                // While blitz is still closed the stored check is reset to 0, which re-arms the
                // unlock popup for when it opens.
                if (ModelManager.Instance.AdventureLevelStorage.CurBlitzModeOpen == false)
                {
                    ModelManager.Instance.SettingStorage.UserRecord.BlitzModeOpenCheck = 0;
                }
                
                // Shows the unlock popup once, then stores 1 so later visits skip it until the
                // check is reset above.
                if (ModelManager.Instance.AdventureLevelStorage.CurBlitzModeOpen == true && ModelManager.Instance.SettingStorage.UserRecord.BlitzModeOpenCheck <= 0)
                {
                    var popupData = new PopupEntityMetaData
                    {
                        Title = TextManager.Instance["Message.BlitzModeButtonActive.Title"],
                        Message = TextManager.Instance["Message.BlitzModeButtonActive.Contents"]
                    };
                    
                    GUIController.Instance.OpenEntityPopup("Popup/LevelPopup/UnlockSkillPopup", popupData);
                    ModelManager.Instance.SettingStorage.UserRecord.BlitzModeOpenCheck = 1;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // Removes exactly the handlers added in Init; removing a delegate that is not
            // attached, such as InitActors during a swap, is a no-op.
            if (ModelManager.Instance != null)
            {
                if (ModelManager.Instance.UserDataStorage != null)
                {
                    ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= InitActors;
                    ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= InitMainview;
                }

                if (ModelManager.Instance.InventoryStorage != null)
                {
                    ModelManager.Instance.InventoryStorage.SlotChanged -= InitActors;
                    ModelManager.Instance.InventoryStorage.SlotChanged -= InitMainview;
                }
            }
            
            if (ModelManager.Instance != null && ModelManager.Instance.GlobalRankingStorage != null)
            {
                ModelManager.Instance.GlobalRankingStorage.GlobalRankingRewardChanged -= this.MainNotifyActions;
                ModelManager.Instance.GlobalRankingStorage.GlobalRankingSleeped -= this.MainNotifyActions;
            }
            if (ModelManager.Instance != null && ModelManager.Instance.HellRankingStorage != null)
            {
                ModelManager.Instance.HellRankingStorage.HellRankingRewardChanged -= this.MainNotifyActions;
                ModelManager.Instance.HellRankingStorage.HellRankingSleeped -= this.MainNotifyActions;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the notice queue from scratch and starts it. The order is event, weekly
        /// ranking, global ranking reward, hell reward or else sleep alert, daily reward, hot deal.
        /// For example, with VoteItem and ReceivedAward both true, the queue is [ShowEventPopup,
        /// GetDailyReward]. ShowEventPopup is run, and it pops GetDailyReward as the okay action of
        /// its popup.
        /// </summary>
        private void MainNotifyActions()
        {
            // Clearing first means the queue mirrors current state; callbacks already handed to
            // open popups keep their captured action.
            this.actionItems.Clear();

            if (ModelManager.Instance.PresentStorage.VoteItem)
            {
                if (!this.actionItems.Contains(this.ShowEventPopup))
                {
                    this.actionItems.Enqueue(this.ShowEventPopup);
                }
            }

            if (ModelManager.Instance.FriendsStorage.UseWeeklyInfo != null)
            {
                if (!this.actionItems.Contains(this.ShowWeeklyRankingPopup))
                {
                    this.actionItems.Enqueue(this.ShowWeeklyRankingPopup);
                }
            }

            if (ModelManager.Instance.GlobalRankingStorage.GlobalRankingReward != null)
            {
                if (!this.actionItems.Contains(this.ShowGlobalRankingPopup))
                {
                    this.actionItems.Enqueue(this.ShowGlobalRankingPopup);
                }
            }

            // 지구방 보상이 있는 경우 보여준다.
            // 지구방 보상은 지구방 랭킹보다 우선
            // 없을 경우 지구방 슬립 알림
            if (ModelManager.Instance.HellRankingStorage.HellRankingReward != null)
            {
                if (!this.actionItems.Contains(this.ShowHellRankingPopup))
                {
                    this.actionItems.Enqueue(this.ShowHellRankingPopup);
                }
            }
            else if (ModelManager.Instance.GlobalRankingStorage.CheckSleeped == true)
            {
                if (!this.actionItems.Contains(this.ShowAlretGlobalRankingPopup))
                {
                    this.actionItems.Enqueue(this.ShowAlretGlobalRankingPopup);
                }
            }

            if (ModelManager.Instance.DailyRewardStorage.ReceivedAward)
            {
                if (!this.actionItems.Contains(this.GetDailyReward))
                {
                    this.actionItems.Enqueue(this.GetDailyReward);
                }
            }

            // Queued while the hot deal package list has not been requested yet; it is always the
            // last entry when present.
            if (ModelManager.Instance.HotDealStorage.HasRequestPackageList == false)
            {
                if (!this.actionItems.Contains(this.ShowHotdealShop))
                {
                    this.actionItems.Enqueue(this.ShowHotdealShop);
                }
            }

            // Only the head is run here; the rest are popped one by one by the popup methods
            // themselves.
            if (TutorialManager.Instance.HasPlayableTutorial(ENTITY_NAME) == false && this.actionItems.Count != 0)
            {
                var doAction = this.actionItems.Dequeue();
                doAction();
            }
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
			 // Logs one enter_main event each time this component starts.
			 StatisticsManager.Instance.LogEvent("enter_main");               
        }

        #region entity_parts control
        void InitMainview()
        {
            // For each slot index i, a filled slot shows its localized hero name ("Hero." + Id +
            // ".Name") and rank and hides the empty board. An empty slot hides name and rank and
            // shows the board. The shadow is on in both cases.
            var inven = ModelManager.Instance.InventoryStorage;
            for (int i = 0; i < inven.SlotList.Count; ++i)
            {
                var slot = inven.SlotList[i];
                if (slot.ActorModel != null && mainView != null)
                {
                    mainView.SetName(i, TextManager.Instance["Hero." + slot.ActorModel.Id + ".Name"]);
                    mainView.SetRank(i, slot.ActorModel.Rank);
                    mainView.SetShadow(i, true);
                    mainView.SetBoard(i, false);
                }
                else
                {
                    mainView.SetName(i, false);
                    mainView.SetShadow(i, true);
                    mainView.SetBoard(i, true);
                    mainView.SetRank(i, false);
                }
            }
            // Crown buttons depend on Typical_Slot, so they are redrawn with every label refresh.
            initTypicalSlot();
        }

        void InitActors()
        {
            var inven = ModelManager.Instance.InventoryStorage;
            // Hides the models from the previous call before clearing the handle list.
            for (int j = 0; j < heroList.Count; j++)
            {
                GUIController.Instance.ActorWeaponPanel.HideHero(heroList[j]);
            }
            heroList.Clear();

            // One hero per HeroPosition, using the slot of the same index, so SlotList needs at
            // least as many entries as HeroPosition.
            for (int i = 0; i < this.mainView.HeroPosition.Count; ++i)
            {
                heroList.Add(GUIController.Instance.ActorWeaponPanel.ShowHero(inven.SlotList[i], this.mainView.HeroPosition[i], 1f, 0, false));
            }
        }
        #endregion

        #region POPUP
        void ShowEventPopup()
        {
            Action okayAction = null;
            // Pops the next notice to run when this popup is confirmed; stays null when the queue
            // is empty, which ends the chain.
            if (actionItems.Count != 0)
            {
                okayAction = this.actionItems.Dequeue();
            }
            
            // Cleared before opening so a later rebuild does not queue the event popup again.
            ModelManager.Instance.PresentStorage.VoteItem = false;
            GUIController.Instance.OpenEntityPopup("Popup/EventNotyPopup/EventNotyPopupPanel", new PopupEntityMetaData
                {
                    OkayAction = okayAction,
                });
        }

        void ShowGlobalRankingPopup()
        {
            Action okayAction = null;
            if (actionItems.Count != 0)
            {
                okayAction = this.actionItems.Dequeue();
            }
            
            // The next action was already popped above, so if the reward is gone by now no popup
            // opens and the chain stops here.
            if (ModelManager.Instance.GlobalRankingStorage.GlobalRankingReward != null)
            {
                var usingPara = new PopupEntityMetaData();
                // The global and hell popups share one panel; game_mode tells it which ranking to
                // show.
                usingPara["game_mode"] = GameMode.NORMAL;
                usingPara.OkayAction = okayAction;
                GUIController.Instance.OpenEntityPopup("Popup/GlobalRankingPopup/GlobalRankingPopupPanel", usingPara);
            }
        }

        void ShowHellRankingPopup()
        {
            Action okayAction = null;

            if (actionItems.Count != 0)
            {
                okayAction = actionItems.Dequeue();
            }
            
            if (ModelManager.Instance.HellRankingStorage.HellRankingReward != null)
            {
                var usingPara = new PopupEntityMetaData();
                // Same panel as the global ranking popup, switched to the hell ranking through
                // game_mode.
                usingPara["game_mode"] = GameMode.HELL;
                usingPara.OkayAction = okayAction;
                GUIController.Instance.OpenEntityPopup("Popup/GlobalRankingPopup/GlobalRankingPopupPanel", usingPara);
            }
        }

        private void ShowAlretGlobalRankingPopup()
        {
            Action okayAction = null;
            if (actionItems.Count != 0)
            {
                okayAction = this.actionItems.Dequeue();
            }
            
            if (ModelManager.Instance.GlobalRankingStorage.CheckSleeped == true)
            {
                // The flag is cleared before showing, so the sleep alert appears once per flag
                // being set.
                ModelManager.Instance.GlobalRankingStorage.CheckSleeped = false;
                PopupUtil.ShowAlertPopup(TextManager.Instance["GlobalRanking.GlobalRankingAlertPopup.Title"], TextManager.Instance["GlobalRanking.GlobalRankingAlertPopup.Contents"], okayAction);
            }
        }

        private void ShowWeeklyRankingPopup()
        {
            Action okayAction = null;
            if (actionItems.Count != 0)
            {
                okayAction = this.actionItems.Dequeue();
            }
            
            if (ModelManager.Instance.FriendsStorage.UseWeeklyInfo != null)
            {
                // The popped action runs when the weekly ranking popup is confirmed.
                var weeklyData = new PopupEntityMetaData { OkayAction = okayAction };
                GUIController.Instance.OpenEntityPopup("Popup/WeeklyRankingPopup/WeeklyRankingPopupPanel", weeklyData);
            }
        }

        void GetDailyReward()
        {
            // Named nextAction because it is wrapped below instead of passed straight through.
            Action nextAction = null;
            if (actionItems.Count != 0)
            {
                nextAction = this.actionItems.Dequeue();
            }
            
            if (ModelManager.Instance.DailyRewardStorage != null && ModelManager.Instance.DailyRewardStorage.ReceivedAward)
            {
                // 스케줄된 초보자 보상 알림 취소
                ScheduleRewardNotification();
                
                var param = new PopupEntityMetaData
                {
                    Title = TextManager.Instance["DailyReward.Title"],
                    SoundType = SoundType.GOOD_POPUP.ToString(),
                    OkayAction = () =>
                    {
                        // The award is cleared only when the popup is confirmed, and only then
                        // does the chain go on to the next notice.
                        ModelManager.Instance.DailyRewardStorage.ClearDailyAward();
                        if (nextAction != null)
                        {
                            nextAction();
                        }
                    }
                };
                GUIController.Instance.OpenEntityPopup("Popup/RewardPopupPanel", param);
                
                // The first-login event is logged twice: once with the raw time and friend count,
                // and once with ranged values built by StatisticsInfoHelper.
                StatisticsManager.Instance.LogEventWithParameters("raw_first_login", new Dictionary<string, string>
                    {
                        // Raw data 에만 전달
                        { "login_time", StatisticsManager.GetNowForLog() },
                        { "app_friends_count", ModelManager.Instance.FriendsStorage.AppFriends.Count.ToString() },
                    }
                );
    
    
                // Ranged data 에만 전달
                StatisticsManager.Instance.LogEventWithParameters("first_login", StatisticsInfoHelper.DictionaryFactory(
                    new KeyValuePair<string, string>(
                        "login_time", StatisticsManager.GetNowForRangedLog()
                    ),
                    StatisticsInfoHelper.GetRangedSet(
                        "app_friends_count", ModelManager.Instance.FriendsStorage.AppFriends.Count, 25
                    )
                ));
            }
        }
        
        private void ShowHotdealShop()
        {
            // Loads package info first; the popup opens with the hidden box shown unless the user
            // has already hidden the hot deal. No next action is popped here, since this entry is
            // always queued last.
            PageInfoUtil.LoadHotdealPackageInfo(
                () =>
                {
                    if (!ModelManager.Instance.HotDealStorage.IsHiddenHotDeal())
                    {
                        this.OpenPackagePopup(true);
                    }
                }, false
            );
        }
        #endregion
        #region LOCAL_NOTIFICATION

        /// <summary>
        /// Local reminder for beginner daily rewards under notification id 5001. The old one is
        /// always cancelled first, so an earlier reminder is dropped even when no new one is
        /// scheduled.
        /// </summary>
        private void ScheduleRewardNotification()
        {
            NotificationManager.CancelNotification(5001);

            if (ModelManager.Instance.DailyRewardStorage == null)
            {
                return;
            }
            if (!ModelManager.Instance.DailyRewardStorage.IsBeginnerReward)
            {
                return;
            }

            // Compared below with the config's daily_reward_progress; a reminder is scheduled only
            // when the two are equal.
            var progress = ModelManager.Instance.DailyRewardStorage.Progress;

            var apiCache = ApiManager.Instance.Cache;
            var setting = ModelManager.Instance.SettingStorage;
            if(apiCache.ContainsKey("config_local_push") && setting != null && setting.Push)
            {
                var config = apiCache["config_local_push"] as Hashtable;

                bool configUse = false;

                if(config.ContainsKey("daily_reward_use"))
                {
                    // Any value other than the string "Y" leaves the reminder off; a non-string
                    // value makes this cast throw.
                    configUse = (string)config["daily_reward_use"] == "Y";
                }

                if (configUse 
                    && config.ContainsKey("daily_reward_body")
                    && config.ContainsKey("daily_reward_duration")
                    && config.ContainsKey("daily_reward_progress"))
                {
                    string rewardBodyText = config["daily_reward_body"] as string;
                    var durationText = config["daily_reward_duration"] as string;
                    string previousProgress = config["daily_reward_progress"] as string;

                    int duration, dayOfReward;

                    if (int.TryParse(previousProgress, out dayOfReward))
                    {
                        if (dayOfReward == progress)
                        {
                            if (int.TryParse(durationText, out duration) == false)
                            {
                                // Falls back to 3 days, or 259200 seconds, when the duration text
                                // does not parse.
                                duration = 3 * 24 * 60 * 60;
                            }
                            // The body is a format string filled with the next day. For example,
                            // progress 2 with config progress "2" puts 3 into {0}, and the
                            // reminder fires duration seconds after local now.
                            rewardBodyText = string.Format(rewardBodyText, dayOfReward + 1);

                            var notificationDate = DateTime.Now.AddSeconds(duration);
                            NotificationManager.ScheduleNotification(5001, rewardBodyText, notificationDate);
                        }
                    }
                }
            }
        }
        #endregion


        public void OnCharacterPressed(GameObject sender)
        {
            // The NumberTag on the pressed button carries the slot index.
            int clickedButton = sender.GetComponent<NumberTag>().IntTag;
            var param = new InventoryEntityMetaData { TargetSlot = clickedButton, InventoryType = InventoryItemType.ACTOR.ToString() };

            GUIController.Instance.OpenEntityPopup(this.inventoryPopupPath, param);
        }

        public void OnWeaponPressed(GameObject sender)
        {
            int clickedButton = sender.GetComponent<NumberTag>().IntTag;

            var inven = ModelManager.Instance.InventoryStorage;
            // Weapons can only be edited for a slot that holds an actor; otherwise the press is
            // ignored.
            if (inven.GetSlotWithIndex(clickedButton).ActorModel == null)
            {
                return;
            }

            var param = new InventoryEntityMetaData { TargetSlot = clickedButton, InventoryType = InventoryItemType.WEAPON.ToString() };

            GUIController.Instance.OpenEntityPopup(this.inventoryPopupPath, param);
        }
        public void OnInviteButtonPressed()
        {
            PageInfoUtil.LoadInviteInfo(() => 
            {
                GUIController.Instance.OpenEntityPage(invitePath, null);
            });
        }
        public void OnQuestButtonPressed()
        {
            // Stops the quest box animation and records the current succeeded-quest count as
            // PrevQuestBoxCount before the quest page loads.
            ModelManager.Instance.SettingStorage.questBoxAni = false;
            ModelManager.Instance.SettingStorage.PrevQuestBoxCount = ModelManager.Instance.QuestStorage.CheckSucceedQuestCount;
            PageInfoUtil.LoadShopInfo("quest", () =>
            {
                GUIController.Instance.OpenEntityPage("Page/Quest/QuestPanel", null);
            });
        }
        public void OnMailBoxButtonPressed()
        {
            // Stops the mailbox animation before message info is loaded.
            ModelManager.Instance.SettingStorage.messageBoxAni = false;
            PageInfoUtil.LoadMessageInfo(() => 
            {
                GUIController.Instance.OpenEntityPage(this.mailBoxPath, null);
            });
        }

        public void OnSwapPressed(GameObject sender)
        {
            // Swaps slot n with slot n + 1; for example, tag 0 swaps slots 0 and 1.
            int clickedButton = sender.GetComponent<NumberTag>().IntTag;

            InventoryStorage inven = ModelManager.Instance.InventoryStorage;
            if (inven != null)
            {
                SlotModel leftSlot = inven.GetSlotWithIndex(clickedButton);
                SlotModel rightSlot = inven.GetSlotWithIndex(clickedButton + 1);

                // Both neighbours must hold an actor; otherwise an alert is shown and no API call
                // is made.
                if (leftSlot.ActorModel == null || rightSlot.ActorModel == null)
                {
                    PopupUtil.ShowAlertPopupTextKey("Main.SlotSwapFailed");
                    return;
                }

                if (ModelManager.Instance.InventoryStorage != null)
                {
                    // InitActors is detached for the duration of the call so that slot changes do
                    // not rebuild hero models. AfterSwap reattaches it on success and on error
                    // alike.
                    ModelManager.Instance.InventoryStorage.SlotChanged -= InitActors;
                }

                Hashtable param = new Hashtable();
                param.Add("slot_1", clickedButton);
                param.Add("slot_2", clickedButton + 1);

                PopupUtil.ShowLoadingOverlayPopupTextKey("Main.SwapSlot");
                ApiManager.Instance.CallApi("swap_slot", param, 
                    (datas) => 
                    {
                        // On success the view swaps its own slot n with the next one before the
                        // shared cleanup.
                        mainView.Swap(clickedButton);
                        AfterSwap();
                    },
                    (errorCode, errorMessage, param2) => 
                    {
                        ErrorHandleUtil.HandleApiError(errorCode, errorMessage, param2);
                        AfterSwap();
                    }
                );
            }
        }

        /// <summary>
        /// Shared cleanup for both swap outcomes: closes the loading overlay, redraws the labels
        /// and restores the InitActors handler removed in OnSwapPressed.
        /// </summary>
        private void AfterSwap()
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            InitMainview();
            if (ModelManager.Instance.InventoryStorage != null)
            {
                ModelManager.Instance.InventoryStorage.SlotChanged += InitActors;
            }
        }

        public void OnGlobalRankingInfoButtonPressed()
        {
            GUIController.Instance.OpenEntityPopup("Popup/GlobalRankingInfoPopup/GlobalRankingInfoPopupPanel", new PopupEntityMetaData());
        }

        public void OnPartyPresetPressed()
        {
            var path = "Popup/PartyPresetPopup/PartyPresetPopupPanel";
            var param = new PopupEntityMetaData
                {
                    Title = TextManager.Instance["PartyPreset.Title"],    
                };

            GUIController.Instance.OpenEntityPopup(path, param);
        }

        public void OnForgeButtonPressed()
        {
            // Fever data is fetched before the forge page opens; on error the handler runs and any
            // overlays are closed.
            FeverManager.Instance.RequestFeverData(() =>
                    {
                        GUIController.Instance.OpenEntityPage("Page/Forge/ForgePanel", new EntityMetaData());
                    },
                    (errorCode, errorMessage, param) =>
                    {
                        ErrorHandleUtil.HandleApiError(errorCode, errorMessage, param);
                        GUIController.Instance.CloseEntityAllOverlayPanels();
                    }
            );
        }

        public void OnCrownButtonPressed(GameObject sender)
        {
            int clickedButton = sender.GetComponent<NumberTag>().IntTag;
            
            InventoryStorage inven = ModelManager.Instance.InventoryStorage;

            if (inven != null)
            {
                // Only a slot holding an actor can become the representative slot.
                SlotModel slot = inven.GetSlotWithIndex(clickedButton);
                if( slot.ActorModel == null)
                {
                    PopupUtil.ShowAlertPopupTextKey("Main.TypicalSlotFailed");
                    return;
                }

                Hashtable param = new Hashtable();
                param.Add("slot_num", clickedButton);

                PopupUtil.ShowLoadingOverlayPopupTextKey("Main.TypicalSlot");
                ApiManager.Instance.CallApi("represent_slot_change", param ,
                    (datas) =>
                    {
                        // The server accepted the change, so the local Typical_Slot is updated and
                        // the crown buttons are redrawn.
                        ModelManager.Instance.UserDataStorage.Typical_Slot = clickedButton;
                        initTypicalSlot();
                        GUIController.Instance.CloseEntityAllOverlayPanels();
                    },
                    (errorCode, errorMessage, param2) =>
                    {
                        ErrorHandleUtil.HandleApiError(errorCode, errorMessage, param2);
                        GUIController.Instance.CloseEntityAllOverlayPanels();
                    }
                );
            }
        }

        /// <summary>
        /// Unlike the automatic notice, this passes true when loading package info and opens the
        /// popup without the hidden box.
        /// </summary>
        private void OnHotDealShopButtonPressed(GameObject sender)
        {
            PageInfoUtil.LoadHotdealPackageInfo(
                () => {
                    this.OpenPackagePopup(false);
                },
                true
            );
        }

        private void OpenPackagePopup(bool showHidden)
        {
            HotDealStorage hotDealStorage = ModelManager.Instance.HotDealStorage;
            if (hotDealStorage != null)
            {
                // Refreshes the stored modification date before the popup opens; HiddenAction
                // forwards the user's hide toggle to the storage.
                hotDealStorage.RefreshLastModDate();

                GUIController.Instance.OpenEntityPopup("Popup/HotDealPopup/HotDealPopupPanel", new HotDealPopupEntityMetaData
                    {
                        Title = TextManager.Instance["Hotdeal.Popup.Title"],
                        Message = TextManager.Instance["Hotdeal.Popup.Contents"],
                        Packages = hotDealStorage.HotDealPackages,
                        ShowHiddenBox = showHidden,
                        HiddenAction = (isActive) => { hotDealStorage.HiddenHotdeal(isActive); },
                    }
                );
            }
        }

        /// <summary>
        /// Covers exactly three crown indices, 0 to 2. The slot equal to Typical_Slot shows the on
        /// crown and the others show the off crown; for example, Typical_Slot 1 lights only index
        /// 1.
        /// </summary>
        public void initTypicalSlot()
        {
            for (int i = 0; i < 3; ++i)
            {
                mainView.SetCrownButtonOffEnabled(i, ModelManager.Instance.UserDataStorage.Typical_Slot == i ? false : true);
                mainView.SetCrownButtonOnEnabled(i, ModelManager.Instance.UserDataStorage.Typical_Slot == i ? true : false);
            }
        }

        /// <summary>
        /// Confirming the story popup loads item shop info and opens the ready popup in story mode.
        /// Cancelling that ready popup reopens this story popup, so the user returns here instead
        /// of leaving.
        /// </summary>
        void OpenStoryPopup()
        {
            var storyData = new PopupEntityMetaData();
            storyData.Title = TextManager.Instance["Story.PopupTitle"];
            storyData.OkayAction = () =>
            {
                PageInfoUtil.LoadShopInfo("item", () =>
                    {
                        var autoData = new PopupEntityMetaData();
                        autoData.CancelAction = () =>
                        {
                            OpenStoryPopup();
                        };
                        autoData.Title = TextManager.Instance["Story.PopupTitle"];
                        autoData["is_story_mode"] = true;
                        GUIController.Instance.OpenEntityPopup("Popup/ReadyPopup/ReadyPopupPanel", autoData);
                    }
                );
            };

            GUIController.Instance.OpenEntityPopup("Popup/StoryPopup/StoryPopupPanel", storyData);
        }   
    }
}
