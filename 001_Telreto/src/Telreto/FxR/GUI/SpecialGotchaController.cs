/*
 * Drives a special gacha popup: Init shows a banner from the cached gacha config, and the button
 * spends a ticket when the user holds any, otherwise it uses the premium product. After a
 * confirmation alert, RequestSpecialGotcha calls the "gotcha" API under a loading overlay. On
 * success it logs the price, builds a result model from the cached "gotcha" entry and opens either
 * a plain result popup or a compose popup. Each result popup receives GotchaAction as its
 * RequestGotcha callback, so it can start another draw through RequestCashGotcha. gotchaType
 * records which product the last request used, so that draw repeats it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI  {
 public class SpecialGotchaController : PopupController
    {
        /// <summary>
        /// Delegate handed to result popups as their repeat-draw callback; GotchaEnd resets it and
        /// the Show methods add RequestCashGotcha to it.
        /// </summary>
        event Action<string> GotchaAction;
        /// <summary>
        /// Result model of the last successful draw, built in OnGotchaSuccess and read by GotchaEnd
        /// and ShowGotchaComposing.
        /// </summary>
        GotchaModel savedResultGotcha;

        SpecialGotchaView wingotchaView;

        /// <summary>
        /// Product id of the last requested draw, written by RequestCashGotcha and copied into each
        /// result popup; the initial value is used only if a result is shown before any request.
        /// </summary>
        string gotchaType = "gotcha";
        string closetype = "close_popup";

        void Start()
        {
            StatisticsManager.Instance.LogEvent ("enter_japgotcha");
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            // setGotchaBanner uses this view when a banner url is configured, so it must be
            // assigned before that call.
            wingotchaView = view as SpecialGotchaView;
            setGotchaBanner ();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        void setGotchaBanner()
        {
            MemoryKeyValueCache memoryKeyValue
                = ApiManager.Instance.Cache;

            // The banner is set only when the cache holds a "config_gotcha" table with a
            // "gotcha_info_url" entry; otherwise nothing is changed.
            if (memoryKeyValue ["config_gotcha"] != null) {
                Hashtable config = memoryKeyValue ["config_gotcha"] as Hashtable;
                if (config ["gotcha_info_url"] != null) {
                    string url = config["gotcha_info_url"] as string;
                    wingotchaView.SetBannerImage (url);
                }
            }
        }

        public void OnCloseButtoon()
        {
            GUIController.Instance.CloseEntityAllPopups();
        }
        /// <summary>
        /// Returns the mod date of the shop product with this id, or 0 when shop storage is not
        /// loaded; the value is sent with the purchase request.
        /// </summary>
        int GetModDate(string id)
        {
            int date = 0;
            if (ModelManager.Instance.ShopStorage != null) {
                date = ModelManager.Instance.ShopStorage.GotchaProducts[id].ModDate;
            }
            return date;
        }

        public void SpecialGotchaButton()
        {
            // Any nonzero ticket count selects the ticket product; zero falls back to the premium
            // product paid in cash.
            if (ModelManager.Instance.UserDataStorage.GotchaTicket != 0)
            {
                RequestCashGotcha("ticket_gotcha");
            }
            else
            {
                RequestCashGotcha("premium_gotcha");
            }
        }

        // 가챠 구매 api 콜백
        public void RequestSpecialGotcha(string id)
        {
            // Loading
            PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaInfoLoading");
            // Shared failure handler: it first removes the loading overlay, then picks a follow-up
            // by error code.
            ApiManager.OnFailed onSomethingFailed = (int code, string message, Hashtable param) => {
                GUIController.Instance.CloseEntityAllOverlayPanels();
                // For code -9, confirming opens the inventory popup, preset to the sell view for
                // actors if their count has reached MaxActor, else for weapons if they have
                // reached MaxWeapon, else with null metadata.
                if(code == -9) {
                    ErrorHandleUtil.HandleApiErrorWithOKCancel(code, message, () => {
                        InventoryEntityMetaData inventoryMetaData = null;
                        if(ModelManager.Instance.InventoryStorage.Actors.Count >= ModelManager.Instance.InventoryStorage.MaxActor) {
                            inventoryMetaData = new InventoryEntityMetaData() {
                                InventoryType = InventoryItemType.ACTOR.ToString(),
                                PopupType = InventoryEntityMetaData.InventoryPopupType.For_sell.ToString(),
                            };
                        }
                        else if(ModelManager.Instance.InventoryStorage.Weapons.Count >= ModelManager.Instance.InventoryStorage.MaxWeapon) {
                            inventoryMetaData = new InventoryEntityMetaData() {
                                InventoryType = InventoryItemType.WEAPON.ToString(),
                                PopupType = InventoryEntityMetaData.InventoryPopupType.For_sell.ToString(),
                            };
                        }
                        GUIController.Instance.OpenEntityPopup("Popup/InventoryPopup/InventoryPopupPanel", inventoryMetaData);
                    });
                }
                else if(code == -8) {
                    // For code -8, confirming loads shop info for the crystal tab and opens the
                    // shop popup only after that load completes.
                    ErrorHandleUtil.HandleApiErrorWithOKCancel(code, message, () => {
                        string pressedPlus = "crystal";
                        EntityMetaData shopMetaData = new PopupEntityMetaData() {
                            PressedPlus = pressedPlus,
                            SoundType = SoundType.NORMAL_POPUP.ToString()
                        };
                        PageInfoUtil.LoadShopInfo(ShopInfoMatch.Reverse(pressedPlus), () => {
                            GUIController.Instance.OpenEntityShopPopup(shopMetaData);
                        });
                    });
                }
                else {
                    // Every other code gets the generic error handling, which also receives the
                    // request params.
                    ErrorHandleUtil.HandleApiError(code, message, param);
                }
            };

            // The request carries the product id and its mod date from GetModDate (0 if shop
            // storage is missing).
            ApiManager.Instance.CallApi("gotcha",
                new Hashtable {
                    { "product_id", id},
                    { "mod_date", GetModDate(id) }
                },
                (Hashtable datas) => {
                    // Builds the statistics key from the product's price type; for example, price
                    // type Cash gives "paid_cash", logged under the product id with the price as
                    // its value.
                    string itemType = "paid_" + ModelManager.Instance.ShopStorage.GotchaProducts[id].PriceType.ToString().ToLower();
                    StatisticsManager.Instance.LogEventWithParameters (id, new Dictionary<string, string> {
                        { itemType, ModelManager.Instance.ShopStorage.GotchaProducts[id].Price.ToString() }
                    });
                    OnGotchaSuccess("Gotcha.GotchaSucceed");
				}, onSomethingFailed);
        }

        void RequestCashGotcha(string id)
        {
            // Remembered so that result popups opened later repeat the same product.
            gotchaType = id;
            // Any id containing "ticket" shows the ticket alert with a cost of 1; every other id
            // shows the cash alert, priced from the premium_gotcha product.
            if (id.Contains("ticket"))
            {
                // The draw request is sent only if the user confirms the alert.
                PopupUtil.ShowAlertPopupOKCancel("Gotcha.TicketAlert",
                        new string[] {
                            EnumToText.AwardTypeToString(AwardTypeEnum.Gotcha_ticket),
                            "1"
                        }, "common_gotcha_ticket", () => RequestSpecialGotcha(id));
            }
            else
            {
                PopupUtil.ShowAlertPopupOKCancel("Gotcha.CashAlert",
                        new string[] {
                            EnumToText.AwardTypeToString(AwardTypeEnum.Cash),
                            ModelManager.Instance.ShopStorage.GotchaProducts["premium_gotcha"].PriceText
                        },
                        ModelManager.Instance.UserDataStorage.CrystalType, () => RequestSpecialGotcha(id));
            }
        }

        void OnGotchaSuccess(string popupName)
        {
            // Closes the loading overlay opened by RequestSpecialGotcha.
            GUIController.Instance.CloseEntityAllOverlayPanels();
            MemoryKeyValueCache memoryKeyValue
                = ApiManager.Instance.Cache;
            // Without gacha storage nothing further happens: no result is built or shown.
            if (ModelManager.Instance.GotchaStorage != null) {
                GUIController.Instance.OpenEntityPopup(
                    "Popup/TouchBlocker", new PopupEntityMetaData() {
                        isOverlayPanel = true
                    });
                // Converts the API response cached under "gotcha" into the model shown by the
                // result popups.
                savedResultGotcha = ModelManager.Instance.GotchaStorage.GenerateGotchaModelForResult(memoryKeyValue ["gotcha"] as Hashtable);
                    GotchaEnd();
            }
        }

        void GotchaEnd()
        {
            MemoryKeyValueCache memoryKeyValue
                = ApiManager.Instance.Cache;
            // Reads the same cached response to choose between the compose popup and the plain
            // result.
            Hashtable gotcha = memoryKeyValue ["gotcha"] as Hashtable;
            // Closes open popups, except tooltips, before the result popup opens.
            GUIController.Instance.CloseEntityPopupExceptTooltip();
			// The handler is cleared so that each result popup gets exactly one
			// RequestCashGotcha subscription.
			if(GotchaAction != null) {
				GotchaAction = null;
			}

			// A missing "is_composed" key or a false value shows the plain result; only true shows
			// the compose popup.
			if(gotcha.ContainsKey("is_composed")) {
				if((Boolean)gotcha["is_composed"]) {
                    ShowGotchaComposing();
                }
                else {
                    ShowGotchaResult(savedResultGotcha);
                }
            }
            else {
                ShowGotchaResult(savedResultGotcha);
            }
        }

        public void ShowGotchaResult(GotchaModel gotcha)
        {
            // The popup receives this handler as RequestGotcha together with gotchaType, so it can
            // start RequestCashGotcha again.
            GotchaAction += RequestCashGotcha;
            GotchaPopupEntityMetaData popupMetaData = new GotchaPopupEntityMetaData()
            {
                Popup = GotchaPopupType.GOTCHA.ToString(),
                Gotcha = gotcha,
                GotchaType = gotchaType,
                RequestGotcha = GotchaAction,
				CloseType = closetype,
                SoundType = SoundType.GOOD_POPUP.ToString()
            };
            GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel", popupMetaData);
        }

        void ShowGotchaComposing()
        {
            // Subscribes only when the handler is empty, so one invocation calls RequestCashGotcha
            // once.
            if (GotchaAction == null)
            {
                GotchaAction += RequestCashGotcha;
            }

            // Result types other than ACTOR and WEAPON open no popup here.
            switch (savedResultGotcha.GotchaType)
            {
                case GotchaType.ACTOR:
                    // A temporary slot object is created under this controller to hold the
                    // inventory actor matching the result; the popup's OkayAction destroys it.
                    SlotModel tempSlot = new GameObject("tempSlot").AddComponent<SlotModel>();
                    tempSlot.transform.parent = transform;
                    tempSlot.ActorModel = ModelManager.Instance.InventoryStorage.GetActorByKey(savedResultGotcha.InvenID);
                    // The GameObject is captured up front so the OkayAction closure can destroy it
                    // later.
                    GameObject tempSlotObject = tempSlot.gameObject;

                    GotchaPopupEntityMetaData actorComposingPopup = new GotchaPopupEntityMetaData()
                    {
                        Popup = GotchaPopupType.GOTCHA_COMPOSE.ToString(),
                        Gotcha = savedResultGotcha,
                        GotchaType = gotchaType,
                        RequestGotcha = GotchaAction,
                        Slot = tempSlot,
						CloseType = closetype,
                        SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
                        OkayAction = () => {
                            GameObject.Destroy(tempSlotObject);
                        }
                    };
                    GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel", actorComposingPopup);
                    // Clears the actor's previous-model reference after the popup has been opened
                    // with it.
                    tempSlot.ActorModel.PrevActorModel = null;
                    break;

                case GotchaType.WEAPON:
                    // A temporary GameObject is created and parented here; tempWeapon is then
                    // replaced by the inventory weapon, so the popup shows that weapon while
                    // OkayAction destroys only the temporary object.
                    WeaponModel tempWeapon = new GameObject("tempWeapon").AddComponent<WeaponModel>();
                    GameObject tempGameobject = tempWeapon.gameObject;

                    tempWeapon.transform.parent = transform;
                    tempWeapon = ModelManager.Instance.InventoryStorage.GetWeaponByKey(savedResultGotcha.InvenID);
                    GotchaPopupEntityMetaData weaponComposingPopup = new GotchaPopupEntityMetaData()
                    {
                        Popup = GotchaPopupType.GOTCHA_COMPOSE.ToString(),
                        Gotcha = savedResultGotcha,
                        GotchaType = gotchaType,
                        RequestGotcha = GotchaAction,
                        Weapon = tempWeapon,
						CloseType = closetype,
                        SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
                        OkayAction = () => {
                            UnityEngine.Object.Destroy(tempGameobject);
                        }
                    };
                    GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel", weaponComposingPopup);
                    // Clears the inventory weapon's previous-model reference after the popup has
                    // been opened.
                    tempWeapon.PrevWeaponModel = null;
                    break;
            }
        }
    }
}
