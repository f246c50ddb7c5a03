/*
 * Drives the gotcha draw screen. On Init it collects the child board controllers and fills the
 * gold, silver and bronze boards from the gotcha storage, then fills them again whenever that
 * storage reports a changed list. A draw button picks a product and, for paid draws, confirms the
 * price in a popup. It then calls the gotcha API; on success the result is read from the API cache
 * and the view plays its animation. When the animation ends, the result popup opens and quest
 * progress is recorded. gotchaType, savedResultGotcha and GotchaAction carry one draw across these
 * asynchronous steps, so a new draw overwrites them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Screen controller for the draw page. Init must run before any handler below, because they
    /// use gotchaView and boards, which only Init sets.
    /// </summary>
    public class GotchaController : LocaleController
    {
        
        // ReadOnly
        [SerializeField]
        string popupPath;
        /// <summary>
        /// Popup opened from the -9 error flow in RequestGotcha, so the player can sell actors or
        /// weapons.
        /// </summary>
        [SerializeField]
        string inventoryPath;
        /// <summary>
        /// Popup opened by the guidebook button once guidebook info has loaded.
        /// </summary>
        [SerializeField]
        string guidebookPath;

        /// <summary>
        /// Holds the GotchaBoardController children, looked up by class name ("gold", "silver",
        /// "bronze") in SetGotchaBoard. It is filled in Init and cleared in OnDestroy.
        /// </summary>
        BoardSelector boards;

        // Reference
        GotchaView gotchaView;
        /// <summary>
        /// Product kind of the current draw. It sets the view's animation flag, whether the
        /// Premium_gotcha quest objective is advanced, and which requester GotchaAction is bound
        /// to.
        /// </summary>
        string gotchaType;
        /// <summary>
        /// Result of the last successful draw, kept from OnGotchaSuccess until GotchaEnd shows it
        /// after the animation.
        /// </summary>
        GotchaModel savedResultGotcha;
        /// <summary>
        /// Requester handed to the result and compose popups as their RequestGotcha. It is bound
        /// lazily to RequestGotcha or RequestCashGotcha according to gotchaType, and reset in
        /// GotchaEnd.
        /// </summary>
        private event System.Action<string> GotchaAction;

		public BoardSelector Boards 
        { 
            get 
            { 
                return boards; 
            } 
        }

        #region Initialize
        /// <summary>
        /// Logs entry to the screen to statistics once, when Unity starts the component.
        /// </summary>
        void Start()
        {
            StatisticsManager.Instance.LogEvent("enter_gotcha");
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            gotchaView = this.view as GotchaView;

            this.boards = new BoardSelector();

            if (ModelManager.Instance.GotchaStorage != null)
            {
                // Refills the boards whenever the storage reports a reloaded gotcha list. It is
                // skipped when the storage is null.
                ModelManager.Instance.GotchaStorage.GotchaListChanged += OnGotchaListChanged;
            }

            if (GUIController.Instance != null)
            {
                GUIController.Instance.IsFocusing = GUIController.FocusTo.Gotcha;
            }

            // This overload finds only active children. Every board must be added before the list
            // is built, because SetGotchaBoard looks boards up by class name.
            var boardcontrollers = GetComponentsInChildren<GotchaBoardController>();

            foreach (var board in boardcontrollers)
            {
                this.boards.Add(board);
            }

            // Builds the boards once now instead of waiting for the first change event. It does
            // nothing while the storage has no gotcha keys.
            OnGotchaListChanged();

            // GotchaEnd carries the draw on after the view's animation finishes.
            gotchaView.GotchaAnimationEnd += GotchaEnd;
        }

        protected override void OnDestroy()
        {
            // Event destroy
            if (ModelManager.Instance.GotchaStorage != null && ModelManager.Instance.GotchaStorage["gold"].Count != 0)
            {
                ModelManager.Instance.GotchaStorage.GotchaListChanged -= OnGotchaListChanged;
            }

            // Removes the handler added in Init, so the view no longer calls GotchaEnd on this
            // destroyed controller.
            gotchaView.GotchaAnimationEnd -= GotchaEnd;

            this.boards.Clear();
        }

        #endregion

        #region Events
        /// <summary>
        /// Before teardown, hides the weapon and shop-item displays on the actor weapon panel. This
        /// is skipped when no GUIController exists.
        /// </summary>
        public override void PrepareToDestory()
        {
            base.PrepareToDestory();

            if (GUIController.Instance != null)
            {
                GUIController.Instance.ActorWeaponPanel.HideWeaponForOnDestroy();
				GUIController.Instance.ActorWeaponPanel.HideShopItemForOnDestroy();
            }
        }

        void OnMileageGaugePressed()
        {
            // Opens the mileage popup with empty metadata.
            GUIController.Instance.OpenEntityPopup("Popup/MileagePopupPanel", new PopupEntityMetaData());
        }

        void OnGotchaPressed()
        {
            // A normal draw records its type first, so the later result flow treats it as unpaid.
            // It then requests straight away, with no price confirmation.
            gotchaType = "gotcha";
            RequestGotcha(gotchaType);
        }
        
        void OnPremiumGotchaPressed()
        {
            gotchaType = "ticket_gotcha";
            // The ticket type is set here even for a premium request; RequestCashGotcha may
            // switch to a ticket draw, and anything other than "gotcha" counts as a paid draw
            // later on.
            RequestCashGotcha("premium_gotcha");
        }

        void OnGuidebookPressed()
        {
            // The popup opens only in the load callback, after guidebook info has been fetched.
            PageInfoUtil.LoadGuidebookInfo(() =>
            {
            	GUIController.Instance.OpenEntityPopup(guidebookPath, null);
            });
        }

        /// <summary>
        /// 가챠 정보 리로드시
        /// </summary>
        public void OnGotchaListChanged()
        {
            // An empty key list leaves the current boards as they are rather than clearing them.
            if (ModelManager.Instance.GotchaStorage.GotchaKeys.Count != 0)
            {
                RemakeList();
            }
        }

        #endregion

        #region Call APIs
        /// <summary>
        /// Runs on API success and closes all overlay panels opened during the request. If the
        /// gotcha storage exists, it builds the result model and starts the animation. The second
        /// argument is true for every type but "gotcha", and the third tells the view whether
        /// mileage has a reward pending. The result popup waits for GotchaAnimationEnd.
        /// </summary>
        void OnGotchaSuccess(string popupName)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();

            MemoryKeyValueCache cache = ApiManager.Instance.Cache;

            if (ModelManager.Instance.GotchaStorage != null)
            {
                // The result comes from the shared API cache under "gotcha", not from the
                // callback's data.
                this.savedResultGotcha = ModelManager.Instance.GotchaStorage.GenerateGotchaModelForResult(cache["gotcha"] as Hashtable);	
                bool hasReward = ModelManager.Instance.MileageStorage.hasReward;

                gotchaView.StartGotchaAnimation(savedResultGotcha, (gotchaType != "gotcha"), hasReward);
            }
        }

        void GotchaEnd()
        {
            if (GotchaAction != null)
            {
                // Clearing here makes ShowGotchaResult bind a requester for the current
                // gotchaType. A normal draw's popup then never reuses a paid requester, and a paid
                // draw's popup never reuses the normal one.
                GotchaAction = null;
            }

            ShowGotchaResult(savedResultGotcha);

            if (ModelManager.Instance.QuestStorage != null)
            {
                // Each finished draw advances the Gotcha objective by one. Only draws not of type
                // "gotcha" also advance Premium_gotcha. Both steps are skipped when QuestStorage
                // is null.
                ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.Gotcha, "1");

                if (gotchaType != "gotcha")
                {
                    ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.Premium_gotcha, "1");
                }
            }
        }

        /// <summary>
        /// Opens the compose popup for the saved result. For an ACTOR or WEAPON result it builds a
        /// temporary object holding the drawn item from the inventory, looked up by InvenID. The
        /// popup's OK action destroys that object. Other result types open nothing.
        /// </summary>
        void ShowGotchaComposing()
        {
            // Same lazy binding as in ShowGotchaResult; a requester that is already bound is kept.
            if (GotchaAction == null)
            {
                if (gotchaType == "gotcha")
                {
                    GotchaAction += RequestGotcha;
                }
                else
                {
                    GotchaAction += RequestCashGotcha;
                }
            }

            switch (savedResultGotcha.GotchaType)
            {
                case GotchaType.ACTOR:
                    
                    // A SlotModel needs a GameObject, so a temporary one is made under this
                    // controller and given the drawn actor.
                    var temSlot = new GameObject("tempSlot").AddComponent<SlotModel>();
                    temSlot.transform.parent = this.transform;
                    temSlot.ActorModel = ModelManager.Instance.InventoryStorage.GetActorByKey(savedResultGotcha.InvenID);
                    var tempSlotObject = temSlot.gameObject;

                    var popupMetaData = new GotchaPopupEntityMetaData
                    {
                        Popup = GotchaPopupType.GOTCHA_COMPOSE.ToString(),
                        Gotcha = savedResultGotcha,
                        GotchaType = gotchaType,
                        RequestGotcha = GotchaAction,
                        Slot = temSlot,
                        SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
                        OkayAction = () =>
                        {
                            GameObject.Destroy(tempSlotObject);
                        }
                    };

                    GUIController.Instance.OpenEntityPopup(popupPath, popupMetaData);

                    temSlot.ActorModel.PrevActorModel = null;
                    // Refreshes the view's inventory previews once the popup has opened.
                    gotchaView.SetInvenPreviews();

                    break;

                case GotchaType.WEAPON:

                    // Temporary holder parented to this controller; the popup's OK action destroys
                    // its GameObject.
                    var tempWeapon = new GameObject("tempWeapon").AddComponent<WeaponModel>();
                    var tempGameobject = tempWeapon.gameObject;
                    tempWeapon.transform.parent = this.transform;
                    tempWeapon = ModelManager.Instance.InventoryStorage.GetWeaponByKey(savedResultGotcha.InvenID);

                    var weaponPopupMetaData = new GotchaPopupEntityMetaData
                    {
                        Popup = GotchaPopupType.GOTCHA_COMPOSE.ToString(),
                        Gotcha = savedResultGotcha,
                        GotchaType = gotchaType,
                        RequestGotcha = GotchaAction,
                        Weapon = tempWeapon,
                        SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
                        OkayAction = () =>
                        {
                            GameObject.Destroy(tempGameobject);
                        }
                    };

                    GUIController.Instance.OpenEntityPopup(popupPath, weaponPopupMetaData);

                    tempWeapon.PrevWeaponModel = null;
                    gotchaView.SetInvenPreviews();

                    break;
            }
        }

		void OnRefreshSuccess(string description)
        {
            // Closes overlays and advances the Refresh_gotcha quest objective when QuestStorage
            // exists.
            GUIController.Instance.CloseEntityAllOverlayPanels();
            if (ModelManager.Instance.QuestStorage != null)
            {
                ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.Refresh_gotcha, "1");
            }
        }

        public void OnRefreshButtonPressed()
        {
            // The confirmation shows the refresh product's price text with the user's crystal icon
            // type; GotchaRefresh runs only on OK.
            var refreshPrice = ModelManager.Instance.ShopStorage.GotchaProducts["refresh_gotcha"].PriceText;

            PopupUtil.ShowAlertPopupOKCancel("Gotcha.RefreshAlert", new string[] { EnumToText.AwardTypeToString(AwardTypeEnum.Cash), refreshPrice }, 
				ModelManager.Instance.UserDataStorage.CrystalType, () => { GotchaRefresh(); } );
        }

		/// <summary>
		/// Calls "gotcha_refresh" with the refresh product id and its mod date. On failure it
		/// closes overlays and passes the error to the shared handler. On success it logs the price
		/// and records quest progress.
		/// </summary>
		void GotchaRefresh()
		{
			PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaRefreshProcessing");

			ApiManager api = ApiManager.Instance;
			string url = "gotcha_refresh";

            Hashtable parameters = new Hashtable();
            parameters.Add("product_id", "refresh_gotcha");
            parameters.Add("mod_date", GetModDate("refresh_gotcha"));

			ApiManager.OnFailed onGotchaFailed = (code, message, param) =>
			{
				GUIController.Instance.CloseEntityAllOverlayPanels();
				ErrorHandleUtil.HandleApiError(code, message, param);
			};

			api.CallApi(url, parameters,
				(data) =>
				{
                    // tracking										
                    var productinfo = ModelManager.Instance.ShopStorage.GotchaProducts["refresh_gotcha"];

                    // Tracking is skipped when the product entry is null; the refresh still counts
                    // as a success.
                    if (productinfo != null)
                    {
                        // The event key is "paid_" plus the lower-cased price type name, and the
                        // price is the value.
                        string priceType = "paid_" + productinfo.PriceType.ToString().ToLower();
                        string price = productinfo.Price.ToString();

                        StatisticsManager.Instance.LogEventWithParameters("refresh_gotcha",
                            new Dictionary<string, string>() { { priceType, price } });
                    }

					// 새로고침 서버에서 처리
					OnRefreshSuccess("Gotcha.GotchaRefreshSuccessPopup");
				}, onGotchaFailed);
		}

        /// <summary>
        /// Opens the plain result popup for the given model with the GOOD sound, passing gotchaType
        /// and GotchaAction in the metadata. It then refreshes the view's inventory previews.
        /// </summary>
        public void ShowGotchaResult(GotchaModel gotcha)
        {
            if(GotchaAction == null)
            {
                // A "gotcha" type binds RequestGotcha. Any other type binds RequestCashGotcha,
                // which runs the ticket or premium choice again instead of drawing at once.
                if (gotchaType == "gotcha")
                {
                    GotchaAction += RequestGotcha;
                }
                else
                {
                    GotchaAction += RequestCashGotcha;
                }
            }

            var popupMetaData = new GotchaPopupEntityMetaData
            {
                Popup = GotchaPopupType.GOTCHA.ToString(),
                Gotcha = gotcha,
                GotchaType = gotchaType,
                RequestGotcha = GotchaAction,
                SoundType = SoundType.GOOD_POPUP.ToString()
            };

            GUIController.Instance.OpenEntityPopup(popupPath, popupMetaData);

            gotchaView.SetInvenPreviews();
        }
        #endregion

        /// <summary>
        /// Empties every platform under this controller, then rebuilds the boards in the order
        /// gold, silver, bronze.
        /// </summary>
        void RemakeList()
        {
            if(ModelManager.Instance.SettingStorage.IsDebug)
            {
                Debug.Log(this.name + " => Remake Gotcha List");
            }

            GotchaPlatform[] platforms = this.transform.GetComponentsInChildren<GotchaPlatform>();

            foreach (GotchaPlatform platform in platforms)
            {
                // Clearing first keeps items from the earlier list off the platforms before the
                // boards are filled again.
                platform.RemovePlatformItem();
            }

            SetGotchaBoard("gold");
            SetGotchaBoard("silver");
            SetGotchaBoard("bronze");
        }

        /// <summary>
        /// Rebuilds one board: creates its platforms, places that class's items, then places the
        /// shared "special" list, which each board gets in full. Returns the board, or null when
        /// the gotcha storage is absent.
        /// </summary>
        GotchaBoardController SetGotchaBoard(string boardclass)
        {
            if (ModelManager.Instance.GotchaStorage != null)
            {
                List<GotchaModel> gotchaList = null;
                
                gotchaList = ModelManager.Instance.GotchaStorage[boardclass];

                var board = boards[boardclass];

                board.MakePlatforms();
                board.MatchGotchaItems(gotchaList);
                board.MatchSpecialItems(ModelManager.Instance.GotchaStorage["special"]);

                return board;
            }

            return null;
        }

        #region Gotcha
        void ShowTicketGotchaPopup()
        {
            // Confirms a ticket draw, showing the ticket price and ticket icon; OK requests
            // "ticket_gotcha".
            string price = ModelManager.Instance.ShopStorage.GotchaProducts["ticket_gotcha"].Price.ToString();
            PopupUtil.ShowAlertPopupOKCancel("Gotcha.TicketAlert", new string[] { EnumToText.AwardTypeToString(AwardTypeEnum.Gotcha_ticket), price }, "common_gotcha_ticket", () =>
            {
                RequestGotcha("ticket_gotcha");
            });
        }

        void ShowPremiumGotchaPopup()
        {
            // Confirms a crystal draw at the premium price. OK requests "premium_gotcha", which
            // RequestGotcha rejects where the locale disallows premium draws.
            string price = ModelManager.Instance.ShopStorage.GotchaProducts["premium_gotcha"].Price.ToString();
            PopupUtil.ShowAlertPopupOKCancel("Gotcha.CashAlert", new string[] { EnumToText.AwardTypeToString(AwardTypeEnum.Cash), price }, ModelManager.Instance.UserDataStorage.CrystalType, () =>
            {
                RequestGotcha("premium_gotcha");
            });
        }

        /// <summary>
        /// Chooses between a ticket draw and a premium draw and shows the matching confirmation.
        /// Nothing happens when the shop offers neither product. Without locale premium support
        /// only tickets are used: zero tickets shows an error, otherwise the ticket popup. With
        /// support, a ticket id goes to the ticket popup, and a premium id uses tickets first and
        /// falls back to crystals only at zero. Example: premium id with 3 tickets opens the ticket
        /// popup; with 0 tickets, the premium popup.
        /// </summary>
        void RequestCashGotcha(string id)
        {
            var userdatastorage = ModelManager.Instance.UserDataStorage;
            var shopstorage = ModelManager.Instance.ShopStorage;

            var isPremiumGotchaAvailable = shopstorage.HasGotchaProduct("premium_gotcha");
            var isTicketGotchaAvailable = shopstorage.HasGotchaProduct("ticket_gotcha");

            if (!isPremiumGotchaAvailable && !isTicketGotchaAvailable)
                return;

            if (!LocalizationManager.Instance.UsePremiunGotcha())
            {
                if (isTicketGotchaAvailable)
                {
                    if (id == "premium_gotcha")
                        id = "ticket_gotcha";

                    if (userdatastorage.GotchaTicket == 0)
                    {
                        PopupUtil.ShowAlertPopupTextKey("Gotcha.NoMoreTicketError");
                    }
                    else
                    {
                        ShowTicketGotchaPopup();
                    }
                }
            }
            else
            {
                if (id == "ticket_gotcha")
                {
                    ShowTicketGotchaPopup();
                }
                else
                {
                    if (userdatastorage.GotchaTicket == 0)
                    {
                        ShowPremiumGotchaPopup();
                    }
                    else
                    {
                        ShowTicketGotchaPopup();
                    }
                }
            }
        }

        void RequestGotcha(string id)
        {
            // Stops a premium request where the locale has premium draws turned off, before any
            // overlay or API call.
            if (!LocalizationManager.Instance.UsePremiunGotcha() && id == "premium_gotcha")
            {
                Debug.LogError("Cannot use Premium Gotcha");
                return;
            }

            // This loading overlay stays up until the success or failure path closes all overlays.
            PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaInfoLoading");
            
            ApiManager api = ApiManager.Instance;
            string url = "gotcha";

            Hashtable parameters = new Hashtable();
            parameters.Add("product_id", id);
            // mod_date is the product's ModDate, or 0 when the product is unknown.
            parameters.Add("mod_date", GetModDate(id));
            
            ApiManager.OnFailed onGotchaFailed = (code, message, param) =>
            {
                GUIController.Instance.CloseEntityAllOverlayPanels();

                // For -9 the OK action opens the inventory for selling. Actors come first if they
                // are at or over their limit, then weapons; if neither is full, the inventory
                // opens with null metadata.
                if (code == -9)
                {
                    ErrorHandleUtil.HandleApiErrorWithOKCancel(
                        code,
                        message,
                        () =>
                        {
                            InventoryEntityMetaData metaData = null;

                            if (ModelManager.Instance.InventoryStorage.Actors.Count >= ModelManager.Instance.InventoryStorage.MaxActor)
                            {
                                metaData = new InventoryEntityMetaData{
                                    InventoryType = InventoryItemType.ACTOR.ToString(),
                                    PopupType = InventoryEntityMetaData.InventoryPopupType.For_sell.ToString()
                                };
                            }
                            else if (ModelManager.Instance.InventoryStorage.Weapons.Count >= ModelManager.Instance.InventoryStorage.MaxWeapon)
                            {
                                metaData = new InventoryEntityMetaData{
                                    InventoryType = InventoryItemType.WEAPON.ToString(),
                                    PopupType = InventoryEntityMetaData.InventoryPopupType.For_sell.ToString()
                                };
                            }

                            GUIController.Instance.OpenEntityPopup(inventoryPath, metaData);
                        });
                }
                else if (code == -8)
                {
                    // For -8 the OK action opens the shop. Premium and ticket draws go to the
                    // "crystal" tab, a normal draw to "ruby2", and any other id to "coin". Shop
                    // info is loaded before the shop popup opens.
                    ErrorHandleUtil.HandleApiErrorWithOKCancel(
                        code,
                        message,
                        () =>
                        {
                            string pressedTab = null;

                            if (id == "premium_gotcha" || id == "ticket_gotcha")
                            {
                                pressedTab = "crystal";
                            }
							else if(id == "gotcha")
							{
								pressedTab = "ruby2";
							}
                            else
                            {
                                pressedTab = "coin";
                            }

                            EntityMetaData entityMetaData = new PopupEntityMetaData
                            {
                                PressedPlus = pressedTab,
                                SoundType = SoundType.NORMAL_POPUP.ToString()
                            };

                            PageInfoUtil.LoadShopInfo(ShopInfoMatch.Reverse(pressedTab), () =>
                            {
                                GUIController.Instance.OpenEntityShopPopup(entityMetaData);
                            });
                        });
                }
                else
                {
                    // Any other code goes to the generic error handler.
                    ErrorHandleUtil.HandleApiError(code, message, param);
                }
            };

            api.CallApi(url, parameters,
                (datas) =>
                {
                    // tracking
                    var key = (id == "ticket_gotcha") ? "paid_ticket" : "paid_" + ModelManager.Instance.ShopStorage.GotchaProducts[id].PriceType.ToString().ToLower();

                    StatisticsManager.Instance.LogEventWithParameters(id,
                                                                      new Dictionary<string, string>() {
                                                                        { key,
                                                                          ModelManager.Instance.ShopStorage.GotchaProducts[id].Price.ToString()
                                                                        }
                                                                      });

                    // The animation and result flow start from here; the result popup opens later,
                    // in GotchaEnd.
                    OnGotchaSuccess("Gotcha.GotchaSucceed");
                }, onGotchaFailed);
        }

        /// <summary>
        /// Returns 0 when ShopStorage is null or the id is not in GotchaProducts. For example, a
        /// product missing from the map sends mod_date 0.
        /// </summary>
        int GetModDate(string id)
        {
            int modDate = 0;

            if (ModelManager.Instance.ShopStorage != null && ModelManager.Instance.ShopStorage.GotchaProducts.ContainsKey(id))
            {
                modDate = ModelManager.Instance.ShopStorage.GotchaProducts[id].ModDate;
            }

            return modDate;
        }

        /// <summary>
        /// Maps a board class to its index, ignoring case: "Gold" gives 0, "silver" 1, "BRONZE" 2,
        /// and any other class gives -1. A null class throws at ToLower.
        /// </summary>
        public static int GetSpecial(string boardclass)
        {
            int special = -1;

            switch (boardclass.ToLower())
            {
                case "gold":
                    special = 0;
                    break;
                case "silver":
                    special = 1;
                    break;
                case "bronze":
                    special = 2;
                    break;
            }
            return special;
        }
        #endregion
    }
}
