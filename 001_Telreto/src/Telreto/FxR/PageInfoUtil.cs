/*
 * Loads page data before a screen opens. Each loader shows a loading overlay, calls an API through
 * ApiManager, closes the overlays, then runs the caller's onSucceed or shows a failure popup. The
 * shared Load skips the request when its check key is already in ApiManager's in-memory cache. The
 * Force variants remove a cache entry first so that Load finds it missing. Several loaders chain:
 * gotcha data needs fever data and gotcha shop info first, and the hot-deal loader ends by
 * reloading the guidebook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.GUI;
using UnityEngine;

namespace Telreto.FxR
{
    internal static class PageInfoUtil
    {
        #region Method
        /// <summary>
        /// Fetches "shop_info" with product_type set to type unless "shop_" plus type is already
        /// cached, then runs loadShopAction.
        /// </summary>
        public static void LoadShopInfo(string type, System.Action onSucceed)
        {
            // Runs once shop data is in place and decides whether store product data must also be
            // fetched before onSucceed.
            System.Action loadShopAction =
                () =>
                {
                    ShopStorage shopStorage = ModelManager.Instance.ShopStorage;
                    HotDealStorage hotDealStorage = ModelManager.Instance.HotDealStorage;

                    bool needMarketInfo = false;
                    if (shopStorage.NeedMarketData() == true)
                    {
                        needMarketInfo = true;
                    }

                    if (hotDealStorage.NeedMarketData() == true)
                    {
                        needMarketInfo = true;
                    }

                    if (ModelManager.Instance.SettingStorage.IsDebug)
                    {
                        Debug.Log("need marketdata: " + needMarketInfo);
                    }

                    // Product data is requested only for "cash" when either storage reports
                    // missing market data and the market is available; other types, and cases with
                    // no missing data, call onSucceed directly.
                    if (needMarketInfo && type == "cash")
                    {
                        if (MarketManager.Instance.IsMarketAvailable() == true)
                        {
                            // The shop's missing IDs are passed through the hot-deal storage's
                            // NeedMarketIds, and that result is what gets requested.
                            string[] productIds = hotDealStorage.NeedMarketIds(shopStorage.NeedMarketIds());
                            PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopCashInfoLoading");
                            MarketManager.Instance.RequestProductData(productIds,
                                () =>
                                {
                                    GUIController.Instance.CloseEntityAllOverlayPanels();
                                    onSucceed();
                                },
                                () =>
                                {
                                    GUIController.Instance.CloseEntityAllOverlayPanels();
                                    PopupUtil.ShowAlertPopupTextKey("Shop.ShopPurchaseItemLoadFailedPopup");
                                }                        
                                );
                        }
                    }
                    else
                    {
                        onSucceed();
                    }
                };     
            // Load
            string cacheKey = "shop_" + type;
            Hashtable param = new Hashtable {{"product_type", type}};
            string failkey;
            string loadingKey;
            // The "quest" type uses quest wording for the overlay and failure text; all other
            // types use the shop keys.
            if (type == "quest")
            {
                loadingKey = "Quest.QuestInfoLoading";
                failkey = "Quest.QuestInfoLoadFailedPopup";
            }
            else
            {
                loadingKey = "Shop.ShopInfoLoading";
                failkey = "Shop.ShopInfoLoadFailedPopup";
            }
            Load(loadShopAction, cacheKey, failkey, loadingKey, "shop_info", param);
        }

        /// <summary>
        /// Checks the "invited_friends" cache entry and calls "invited_list" if it is missing, then
        /// calls "game_friends" before onSucceed. If that second call fails, it shows its own popup
        /// and skips onSucceed.
        /// </summary>
        public static void LoadInviteInfo(System.Action onSucceed)
        {
            Load(
                () =>
                {
                    PopupUtil.ShowLoadingOverlayPopupTextKey("GameFriend.Loading");
                    ApiManager.Instance.CallApi(
                        "game_friends",
                        new Hashtable(),
                        (data) =>
                        {
                            GUIController.Instance.CloseEntityAllOverlayPanels();
                            onSucceed();
                        },
                        (code, message, param) =>
                        {
                            GUIController.Instance.CloseEntityAllOverlayPanels();
                            PopupUtil.ShowAlertPopupTextKey("GameFriend.LoadingFailedPopup");
                        }
                        );
                }, "invited_friends", "Invite.InviteInfoLoadingFailedPopup", "Invite.InviteInfoLoading", "invited_list");
        }

        /// <summary>
        /// The order is fever data, then gotcha shop info, then the "gotcha_list" request. A fever
        /// failure goes through the param-aware API error handler and closes the overlays, and
        /// onSucceed is not called.
        /// </summary>
        public static void LoadGotchaInfo(System.Action onSucceed)
        {
            // Fever 로딩
            FeverManager.Instance.RequestFeverData(() =>
            {
                LoadShopInfo(
                    "gotcha", 
                    () =>
                    {
                        Load(onSucceed, "gotcha_list", "Gotcha.GotchaInfoLoadFailedPopup", "Gotcha.GotchaInfoLoading", "gotcha_list");
                    }
                    );
            }, 
                (errorCode, errorMessage, param) =>
                {
                    ErrorHandleUtil.HandleApiError(errorCode, errorMessage, param);
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                }
                );
        } 

        /// <summary>
        /// Guidebook data is always re-requested, because ForceLoad removes "item_book", the same
        /// key that Load checks.
        /// </summary>
        public static void LoadGuidebookInfo(System.Action onSucceed)
        {
            // item_book 호출 
            ForceLoad(onSucceed, "item_book", "Guidebook.GuidebookInfoLoadingFailedPopup", "Guidebook.GuidebookInfoLoading", "item_book");
        }

        /// <summary>
        /// Removes "gotcha_list" so the later Load re-requests it, but shop info may still come
        /// from the cache.
        /// </summary>
        public static void ForceLoadGotchaInfo(System.Action onSucceed)
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Remove("gotcha_list");
            LoadShopInfo(
                "gotcha",
                () =>
                {
                    ActuallyLoadGotchaInfo(onSucceed);
                }
            );
        }

        public static void ForceLoadQuestInfo(System.Action onSucceed)
        {
            // Here the check key "quests" differs from the API name "quest", so
            // ForceLoadRemoveCheck clears the check key to make Load send the request.
            ForceLoadRemoveCheck(onSucceed, "quests", "Quest.QuestInfoLoadingFailedPopup", "Quest.QuestInfoLoading", "quest");
        }

        public static void LoadMessageInfo(System.Action onSucceed)
        {
            // Message data is re-requested each time, because the check key and the API name are
            // both "refresh_presents".
            ForceLoad(onSucceed, "refresh_presents", "Message.MessageInfoLoadingFailedPopup", "Message.MessageInfoLoading", "refresh_presents");
        }

        #endregion

        #region Function
        private static void ActuallyLoadGotchaInfo(System.Action onSucceed)
        {
            onSucceed();
            Load(onSucceed, "gotcha_list", "Gotcha.GotchaInfoLoadFailedPopup", "Gotcha.GotchaInfoLoading", "gotcha_list");        
        }

        private static void Load(System.Action onSucceed, string checkkey, string failtextkey, string loadingkey, string cachekey)
        {
            Load(onSucceed, checkkey, failtextkey, loadingkey, cachekey, null);
        }

        /// <summary>
        /// Removes the entry under the API name. That forces a request only when it equals the
        /// check key, as in both calls in this class.
        /// </summary>
        private static void ForceLoad( 
            System.Action onSucceed, 
            string checkkey, 
            string failtextkey, 
            string loadingkey, 
            string cachekey, 
            Hashtable hash = null)
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Remove(cachekey);
            Load(onSucceed, checkkey, failtextkey, loadingkey, cachekey, hash);
        }

        /// <summary>
        /// Removes the check key itself, so Load finds it missing and sends the request.
        /// </summary>
        private static void ForceLoadRemoveCheck(
            System.Action onSucceed,
            string checkkey,
            string failtextkey,
            string loadingkey,
            string cachekey,
            Hashtable hash = null)
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Remove(checkkey);
            Load(onSucceed, checkkey, failtextkey, loadingkey, cachekey, hash);
        }

        /// <summary>
        /// checkkey decides whether a request is needed, cachekey names the API that is called, and
        /// hash holds its parameters. On a cache hit, onSucceed runs at once with no overlay; on
        /// failure, onSucceed never runs.
        /// </summary>
        private static void Load(System.Action onSucceed, string checkkey, string failtextkey, string loadingkey, string cachekey,Hashtable hash)
        {
            // Load
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            if (cache[checkkey] == null)
            {
                System.Action onFailed = () =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    PopupUtil.ShowAlertPopupTextKey(failtextkey);
                };
                System.Action newOnSucceed = () =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    onSucceed();
                };
                PopupUtil.ShowLoadingOverlayPopupTextKey(loadingkey);
                // The response data is discarded, and the error code and message are replaced by
                // the fixed failtextkey popup.
                ApiManager.Instance.CallApi(
                    cachekey,
                    hash,
                    (datas) =>
                    {                   
                        newOnSucceed();
                    },
                    (code, message, param) =>
                    {
                        onFailed();
                    }
                    );
            }
            else
            {
                onSucceed();
            }
        }

        public static void LoadHotdealPackageInfo(System.Action onSucceed)
        {
            // The shorter overloads pass no onFailed; this one also sets showAlert to true.
            LoadHotdealPackageInfo(onSucceed, null, true);
        }

        public static void LoadHotdealPackageInfo(System.Action onSucceed, bool showAlert)
        {
            LoadHotdealPackageInfo(onSucceed, null, showAlert);
        }

        public static void LoadHotdealPackageInfo(System.Action onSucceed, System.Action onFailed, bool showAlert)
        {
            HotDealStorage hotDealStorage = ModelManager.Instance.HotDealStorage;
            // With no hot-deal storage, the method returns before any overlay or callback, so
            // neither onSucceed nor onFailed runs.
            if (hotDealStorage == null)
            {
                return;
            }

            PopupUtil.ShowLoadingOverlayPopupTextKey("Hotdeal.LoadingPackages");
            // There are two steps, each behind its own loading overlay: the package list, then
            // prices requested with the shop's missing market IDs.
            hotDealStorage.RequestPackageList(
                () =>
                { 
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    PopupUtil.ShowLoadingOverlayPopupTextKey("Hotdeal.LoadingPackagePrice");
                    hotDealStorage.RequestPackagePriceInfo(
                        () =>
                        {
                            GUIController.Instance.CloseEntityAllOverlayPanels();
                            // An empty package list counts as a failure even though both requests
                            // succeeded.
                            if (hotDealStorage.HotDealPackages.Count == 0)
                            {
                                // On every failure path onFailed runs before the optional alert,
                                // so a caller can pass showAlert false to suppress the popup and
                                // still react.
                                if (onFailed != null)
                                {
                                    onFailed();
                                }

                                if (showAlert)
                                {
                                    PopupUtil.ShowAlertPopupTextKey("Hotdeal.EmptyPackage");
                                }
                            }
                            else
                            {
                                // Success ends with a forced guidebook reload, so onSucceed runs
                                // only after "item_book" has been fetched again.
                                LoadGuidebookInfo(onSucceed);
                            }
                        },
                        () =>
                        { 
                            GUIController.Instance.CloseEntityAllOverlayPanels();
                            if (onFailed != null)
                            {
                                onFailed();
                            }

                            if (showAlert)
                            {
                                PopupUtil.ShowAlertPopupTextKey("Hotdeal.LoadingPriceFailed");
                            }
                        },
                        ModelManager.Instance.ShopStorage.NeedMarketIds()
                    );
                },
                (errCode) =>
                { 
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    if (onFailed != null)
                    {
                        onFailed();
                    }

                    if (showAlert)
                    {
                        // Error code -4 shares the empty-package text with the empty-list case;
                        // other codes get the generic package-failure text.
                        if (errCode == -4)
                        {
                            PopupUtil.ShowAlertPopupTextKey("Hotdeal.EmptyPackage");
                        }
                        else
                        {
                            PopupUtil.ShowAlertPopupTextKey("Hotdeal.LoadingPackageFailed");
                        }
                    }
                }
            );
        }

        #endregion
    }
}
