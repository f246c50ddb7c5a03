/*
 * Runs the hot-deal popup: a lazy list with one row per package, a hidden-box toggle, two legal
 * links and the purchase flow. Init reads the link URLs from the cached UI config and takes
 * packages, the hidden-box callback and its visibility from the metadata. It then refreshes the
 * list and scrolls it to the front. Rows are built through GetListItemCount and GetListItem and
 * wired to OnPurchasePressed. A purchase passes an age check, shows a loading overlay, calls
 * HotDealStorage and ends in a success alert or an error popup chosen by error code.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
    public class HotDealPopupController : ListPopupControllerBase2
    {
        private HotDealPopupView hotdealPopupView;

        private List<HotDealPackage> packages;
        private Action<bool> hiddenAction;

        [SerializeField]
        private string tradeLawUrl;
        [SerializeField]
        private string settlementOfFundUrl;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            
            // The serialized URLs are replaced only when config_ui is a Hashtable; a key missing
            // from it sets that URL to null.
            var cache = ApiManager.Instance.Cache;
            if (cache["config_ui"] is Hashtable)
            {
                Hashtable config = cache["config_ui"] as Hashtable;
                
                tradeLawUrl = config["TradeLaw_url"] as string;
                settlementOfFundUrl = config["SettlementOfFund_url"] as string;
            }
            
            hotdealPopupView = view as HotDealPopupView;

            HotDealPopupEntityMetaData hotdealPopupEntityMetaData = 
                metaData as HotDealPopupEntityMetaData;

            // Metadata of another type leaves packages null, so the list shows no rows.
            if (hotdealPopupEntityMetaData != null)
            {
                packages = hotdealPopupEntityMetaData.Packages;
                hiddenAction = hotdealPopupEntityMetaData.HiddenAction;
                
                hotdealPopupView.SetActiveHiddenBox(
                    hotdealPopupEntityMetaData.ShowHiddenBox
                );
            }
            
			// Runs after packages are set so the refresh sees the current row count.
			UiList.RefreshAll();
		    UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void OnHiddenButtonPressed(bool isActive)
        {
            if (hiddenAction != null)
                hiddenAction(isActive);
        }

        #region ListController

        public override int GetListItemCount()
        {
            if (packages != null)
                return packages.Count;

            return 0;
        }

        /// <summary>
        /// Reuses the recycled transform when one is given. An index past the package list returns
        /// the row unfilled. The purchase callback is reassigned on every fill, so recycled rows
        /// always report to this popup.
        /// </summary>
        public override Transform GetListItem(int idx, Transform recycle)
        {
            Transform item = recycle;
            if (item == null)
				item = this.MakeItemToAdd();

            if (idx < packages.Count)
            {
                HotDealListItemController itemCtrl = 
                    item.GetComponent<HotDealListItemController>();

                if (itemCtrl != null)
                {
                    itemCtrl.SetInfo(packages[idx]);
                    itemCtrl.OnPurchaseAction = OnPurchasePressed;
                }
            }

            return item;
        }

        #endregion ListController

        /// <summary>
        /// The purchase starts only through the age check's confirm callback.
        /// </summary>
        private void OnPurchasePressed(string productId)
        {
            CommonUtil.ShowPurchageHotdealAgeCheckPopup(
                () => PurchasePackage(productId), null
            );
        }

        private void PurchasePackage(string productId)
        {   
            // The overlay shows before the request. On success all popups close, this one
            // included, before the alert; on failure the overlay panels close, removing the
            // loading overlay, before the error popup.
            PopupUtil.ShowLoadingOverlayPopupTextKey("Hotdeal.Purchasing");

            ModelManager.Instance.HotDealStorage.PurchasePackage(productId, 
                () => {
                    GUIController.Instance.CloseEntityAllPopups();
                    PopupUtil.ShowAlertPopupTextKey("Hotdeal.PurchaseSuccess");
                }, 
                (hotdealError, marketError) => { 
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    OnPurchaseFailedWithHotDealError(hotdealError, marketError);
                }
            );
        }

        private void OnPurchaseFailedWithHotDealError(HotDealErrorCode hotdealError, MarketErrorCode marketError)
        {
            // SoldOut and Expired get their own messages, MarketError defers to the market code,
            // and any other code shows nothing.
            switch (hotdealError)
            {
			case HotDealErrorCode.SoldOut:
				PopupUtil.ShowAlertPopupTextKey("Hotdeal.SoldOut");
                break;
			case HotDealErrorCode.Expired:
                PopupUtil.ShowAlertPopupTextKey("Hotdeal.Expired");
                break;
			case HotDealErrorCode.MarketError:
                OnPurchaseFailedWithMarketError(marketError);
				break;
			default:
				break;
            }
        }

        private void OnPurchaseFailedWithMarketError(MarketErrorCode errorCode)
        { 
            // Canceled shows no popup; market codes not listed fall back to the generic store
            // failure text.
            switch (errorCode) {
            case MarketErrorCode.Canceled:
                // nop
                break;
            case MarketErrorCode.ApiErrorByDuplicatePayment:
                PopupUtil.ShowAlertPopupTextKey("Shop.ShopDuplicatedRequest");
                break;
            case MarketErrorCode.ApiErrorByInvalidRequest:
                PopupUtil.ShowAlertPopupTextKey("Shop.ApiErrorByInvalidRequest");
                break;
            case MarketErrorCode.ApiErrorByNetwork:
                PopupUtil.ShowAlertPopupTextKey("Shop.ShopPurchaseUnkwonError");
                break;
            default:
                PopupUtil.ShowAlertPopupTextKey("Shop.ShopPurchaseFailInStore");
                break;
            }
        }

        private void OnSettlementOfFundButton()
        {
            OpenURLUtil.OpenURL(settlementOfFundUrl);
        }
        
        private void OnTradeLawButton()
        {
            OpenURLUtil.OpenURL(tradeLawUrl);
        }
    }
}
