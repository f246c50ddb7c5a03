/*
 * Drives the blind gotcha selection screen. Init reads the cached gotcha and UI configs to set the
 * banner, decide whether the bundle option shows, and store the random item info link. The normal
 * button opens the gotcha board page. The single and bundle buttons confirm the price, then
 * refresh fever data, call their API and show all results in a shared effect popup. That popup's
 * retry goes back through the same confirmation. Both calls share one failure handler: codes -9
 * and -30 lead to the inventory, and -8 to the crystal shop.
 */
using System;
using System.Collections;
using UnityEngine;

using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class GotchaSelectController : ControllerBase
    {
        // reference
        GotchaSelectView selectView;

        /// <summary>
        /// Taken from config_ui "about_random_item_url". It stays null without that config, and the
        /// random info button then does nothing.
        /// </summary>
        string randomUrl;

        #region Initialize
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            selectView = this.view as GotchaSelectView;

            Common.MemoryKeyValueCache cache = ApiManager.Instance.Cache;

            if (selectView != null)
            {
                // The bundle option is hidden by default and shown only when config_gotcha has
                // bundle_gotcha equal to "Y".
                selectView.SetBundleGotcha(false);

                if (cache.ContainsKey("config_gotcha"))
                {
                    Hashtable gotchaConfig = cache["config_gotcha"] as Hashtable;
                
                    // The banner is set only when the config holds a gotcha_info_url.
                    if(gotchaConfig["gotcha_info_url"] != null)
                    {
                        string imgPath = gotchaConfig["gotcha_info_url"] as string;
                        selectView.SetBannerImage(imgPath);
                    }
                    
                    if(gotchaConfig.ContainsKey("bundle_gotcha") && (gotchaConfig["bundle_gotcha"] as string) == "Y")
                    {
                        selectView.SetBundleGotcha(true);
                    }
                }
            }
            
            // The type check skips a config_ui that is missing or is not a Hashtable.
            if(cache["config_ui"] is Hashtable)
            {
                Hashtable configUI = cache["config_ui"] as Hashtable;
                randomUrl = configUI["about_random_item_url"] as string;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion

        #region Events
        void OnClickNormalGotchaButton()
        {
            // The board page opens only in the load callback, after gotcha info has been fetched.
            PageInfoUtil.LoadGotchaInfo(() =>
            {
                GUIController.Instance.OpenEntityPage("Page/Shop/GotchaPanel", null);
            });
        }

        void OnClickPremiumGotchaButton()
        {
            var product = ModelManager.Instance.ShopStorage.GotchaProducts["single_blind_gotcha"];

            // Confirms the single draw with its price; OK runs CallSingleGotcha, and cancel does
            // nothing.
            PopupUtil.ShowAlertPopupOKCancel("Gotcha.Blind.Single.AlertPopup",	new string[]{product.Price.ToString()},
				ModelManager.Instance.UserDataStorage.CrystalType, CallSingleGotcha, null);
        }

        void CallSingleGotcha()
        {
            // Requests fever data first and calls the draw API only in that callback, so the draw
            // is sent after the fever refresh. The loading overlay closes on success or in
            // OnGotchaFailed.
            FeverManager.Instance.ForceRequestFeverData(() =>
            {
                var product = ModelManager.Instance.ShopStorage.GotchaProducts["single_blind_gotcha"];

                PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaInfoLoading");
                
                ApiManager api = ApiManager.Instance;
                string url = "single_blind_gotcha";

                Hashtable parameters = new Hashtable();
                parameters.Add("product_id", "single_blind_gotcha");
                parameters.Add("mod_date", product.ModDate);

     			api.CallApi(url, parameters,
                    (data) =>
                    {
						GUIController.Instance.CloseEntityAllOverlayPanels();

                        // The single result is wrapped in a one-element ArrayList, so the effect
                        // popup gets the same list shape as a bundle draw.
                        var gotcha = data["gotcha"] as Hashtable;
						// The retry action leads back to the price confirmation, not straight to
						// the API. The product price is cast to int for the popup.
						GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoEffectPopupPanel", new GotchaEffectPopupEntityMetaData()
						{
							GotchaResultList = new ArrayList(new object[] { gotcha }),
							GotchaRetryPrice = (int)product.Price,
							GotchaRetryAction = OnClickPremiumGotchaButton
						});
                    }, OnGotchaFailed);
            }, null);
        }

        void OnClickBundleGotchaButton()
        {
            var product = ModelManager.Instance.ShopStorage.GotchaProducts["bundle_blind_gotcha"];

            PopupUtil.ShowAlertPopupOKCancel("Gotcha.Blind.Bundle.AlertPopup",	new string[]{product.Price.ToString()},
				ModelManager.Instance.UserDataStorage.CrystalType, CallBundleGotcha, null);
        }

        void CallBundleGotcha()
        {
            // Same flow as CallSingleGotcha, for the bundle product.
            FeverManager.Instance.ForceRequestFeverData(() =>
            {
                var product = ModelManager.Instance.ShopStorage.GotchaProducts["bundle_blind_gotcha"];

                PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaInfoLoading");
				
				ApiManager api = ApiManager.Instance;
                string url = "bundle_blind_gotcha";

                Hashtable parameters = new Hashtable();
                parameters.Add("product_id", "bundle_blind_gotcha");
                parameters.Add("mod_date", product.ModDate);

                api.CallApi(url, parameters,
                    (data) =>
                    {
						GUIController.Instance.CloseEntityAllOverlayPanels();

                        // Bundle results already arrive as a list under "bundle_gotcha", so they
                        // go to the popup without wrapping.
                        var gotchaResultList = data["bundle_gotcha"] as ArrayList;
						GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoEffectPopupPanel", new GotchaEffectPopupEntityMetaData()
						{
							GotchaResultList = gotchaResultList,
							GotchaRetryPrice = (int)product.Price,
							GotchaRetryAction = OnClickBundleGotchaButton
						});
                    }, OnGotchaFailed);
            }, null);
        }

        /// <summary>
        /// Closes overlays first. For -9 and -30, OK opens the fixed inventory popup for selling:
        /// actors before weapons, and null metadata when neither is full. For -8, OK loads the
        /// crystal shop tab and opens the shop. Any other code uses the generic handler.
        /// </summary>
        void OnGotchaFailed(int errorCode, string errorMessage, Hashtable param)
        {
			GUIController.Instance.CloseEntityAllOverlayPanels();
			
			if (errorCode == -9 || errorCode == -30)
            {
                ErrorHandleUtil.HandleApiErrorWithOKCancel(errorCode, errorMessage, (() =>
                {
	                InventoryEntityMetaData metaData = null;
	
	                if(ModelManager.Instance.InventoryStorage.Actors.Count >= ModelManager.Instance.InventoryStorage.MaxActor)
	                {
	                	metaData = new InventoryEntityMetaData();
	                    metaData.InventoryType = InventoryItemType.ACTOR.ToString();
	                    metaData.PopupType = InventoryEntityMetaData.InventoryPopupType.For_sell.ToString();
	                }
	                else if(ModelManager.Instance.InventoryStorage.Weapons.Count >= ModelManager.Instance.InventoryStorage.MaxWeapon)
	                {
	                    metaData = new InventoryEntityMetaData();
	                    metaData.InventoryType = InventoryItemType.WEAPON.ToString();
	                    metaData.PopupType = InventoryEntityMetaData.InventoryPopupType.For_sell.ToString();
	                }
	
	                GUIController.Instance.OpenEntityPopup("Popup/InventoryPopup/InventoryPopupPanel", metaData);
                }));
            }
            else if (errorCode == -8)
            {
                ErrorHandleUtil.HandleApiErrorWithOKCancel(errorCode, errorMessage, (() =>
                {
                    EntityMetaData entityMetaData = new PopupEntityMetaData
                    {
                        PressedPlus = "crystal",
                        SoundType = SoundType.NORMAL_POPUP.ToString()
                    };

                    PageInfoUtil.LoadShopInfo(ShopInfoMatch.Reverse("crystal"), () =>
                    {
                        GUIController.Instance.OpenEntityShopPopup(entityMetaData);
                    });
                }));
            }
            else
            {
                ErrorHandleUtil.HandleApiError(errorCode, errorMessage, param);
            }
        }

        void OnClickGuidebookButton()
        {
            PageInfoUtil.LoadGuidebookInfo(() =>
            {
                GUIController.Instance.OpenEntityPopup("Popup/GuidebookPopup/GuidebookPopupPanel", null);
            });
        }

        void OnClickRandomInfoButton()
        {
            // An empty or missing link makes the button do nothing.
            if (!string.IsNullOrEmpty(randomUrl))
            {
                OpenURLUtil.OpenURL(randomUrl);
            }
        }

        void OnClickFreeCrystalGetButton()
        {
            MetapsPlugin.LaunchOfferWall();
        }
        #endregion
    }
}
