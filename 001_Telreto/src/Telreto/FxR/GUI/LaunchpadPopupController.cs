/*
 * Drives the launchpad menu popup. Init reads the cafe and FAQ links from the cached config_ui
 * table, chooses between the whole and the reduced menu, and shows the receivable present count.
 * Each button handler then opens another page, popup or external URL through GUIController.
 * Several handlers close all popups first, and the present popup reopens the launchpad by its
 * prefab path when it is cancelled.
 */
using UnityEngine;
using System.Collections;
using System;

using Telreto.FxR.Common;
using Telreto.FxR.Api;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
	public class LaunchpadPopupController : PopupController 
	{	
		//--------------------------- public member variables ------------------------//
	
		//-------------------------- private member variables ------------------------//
		private LaunchpadPopupView launchpadPopupView;
		/// <summary>
		/// Resolved against the current LocaleType when the option button is pressed.
		/// </summary>
		[SerializeField] LocaleString settingPath;
		[SerializeField] string presentPath;
		[SerializeField] string couponPath;
		[SerializeField] string guidebookPath;

		/// <summary>
		/// Both links stay null when config_ui is missing or lacks their key; the cafe handler
		/// tests only for null, the FAQ handler for null or empty.
		/// </summary>
		private string cafeUrl;
		private string faqUrl;



		//--------------------------------- MonoBehaviour Functions ------------------------//
		public LaunchpadPopupController() {}

		public override void Init(EntityMetaData metaData) 
		{
			base.Init(metaData);

			launchpadPopupView = view as LaunchpadPopupView;
			
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			if(cache["config_ui"] is Hashtable) 
			{
				Hashtable config = cache["config_ui"] as Hashtable;

				if(config.ContainsKey("cafe_url"))
				{
					cafeUrl = config["cafe_url"] as string;
				}
				
				if(config.ContainsKey("Launchpad_FAQ_url"))
				{
					faqUrl = config["Launchpad_FAQ_url"] as string;
				}

				// Only reached when config_ui is present; without it SetWholeMenu is not called at
				// all.
				if(CommonUtil.IsAppleQa())
				{
					launchpadPopupView.SetWholeMenu(false);
				}
				else
				{
					launchpadPopupView.SetWholeMenu(true);
				}
			}

			// Runs whether or not config_ui was found.
			launchpadPopupView.SetPresentPoint(
				ModelManager.Instance.UserDataStorage.Receivable_Present);
		}

		//---------------------------------- Event Listeners ------------------------------//

		private void OnOptionButtonPressed() 
		{
			// Opens the settings page for the current locale, then closes every open popup, this
			// one included.
			string path = settingPath.GetLocaleString(LocalizationManager.Instance.LocaleType);
			GUIController.Instance.OpenEntityPage(path);
			GUIController.Instance.CloseEntityAllPopups();
		}

		private void OnPresentButtonPressed() 
		{
			GUIController.Instance.CloseEntityAllPopups();
			// The cancel action reopens the launchpad, which was closed just above, so cancelling
			// the present popup brings the launchpad back.
			GUIController.Instance.OpenEntityPopup(presentPath,
					new PopupEntityMetaData() { CancelAction = () => 
					{
						GUIController.Instance.OpenEntityPopup(
							"Popup/LaunchpadPopup/LaunchpadPopupPanel"
						);
					}}
			);
		}
		
		private void OnCafeButtonPressed() 
		{
			GUIController.Instance.CloseEntityAllPopups();

			// With no cafe link the popups still close, but nothing is logged or opened.
			if(cafeUrl != null)
			{
				StatisticsManager.Instance.LogEvent("press_cafe_button");
				OpenURLUtil.OpenURL(cafeUrl);				
			}
		}

		public void OnCouponButtonPressed() 
		{
			GUIController.Instance.OpenEntityPopup(couponPath,
					new PopupEntityMetaData() 
					{ 
						Title = TextManager.Instance["Shop.CouponPopup.Title"],
					 	Message = TextManager.Instance["Shop.CouponPopup.Contents"]
					});
		}

		public void OnGuidebookPressed()
		{
			// The guidebook popup opens only from the callback, after the guidebook info has
			// loaded.
			PageInfoUtil.LoadGuidebookInfo(() => 
				GUIController.Instance.OpenEntityPopup(guidebookPath)
			);
		}

		private void OnCheckCrystalButtonPressed()
		{
			GUIController.Instance.OpenEntityPopup("Popup/LaunchpadPopup/CheckCrystalPopupPanel");
		}

		public void OnTermsButton() 
		{
			// An empty list still opens the scroll menu popup, just with no entries.
			ArrayList links = MakeLaunchPadItemArray();

			GUIController.Instance.OpenEntityPopup(
				"Popup/LaunchpadPopup/ScrollMenuPopupPanel",
				new ScrollMenuPopupEntityMetaData() { Items = links }
			);
		}

		public void OnMigrationButtonPressed() 
		{
			// The key value comes from the auth data id and the code value from the code cached in
			// user storage; RequestMigrationPopupController's Init can then replace the code
			// shown.
			GUIController.Instance.OpenEntityPopup(
				"Popup/LaunchpadPopup/RequestMigrationPopupPanel", 
					new RequestMigrationPopupEntityMetaData() 
					{
						Title = TextManager.Instance["Login.StableLabels.MigrationIdTitle"],
						Message = TextManager.Instance["Login.StableLabels.MigrationRequestInfo"],
						KeyTitle = TextManager.Instance["Login.StableLabels.MigrationIdTitle"],
						KeyValue = StringUtil.GetUserID(ApiManager.Instance.AuthData.Id),
						CodeTitle = TextManager.Instance["Login.StableLabels.MigrationCodeTitle"],
						CodeValue = ModelManager.Instance.UserDataStorage.CachedMigrationCode,
						RequestButtonTitle = TextManager.Instance["Migration.Request"],
						SendMailButtonTitle = TextManager.Instance["Migration.SendMail"]
					}
			);
		}

		public void OnChangeNickButtonPressed()
		{
			GUIController.Instance.OpenEntityPopup("Popup/ChangeNickPopup/ChangeNickPopupPanel");
		}

		private void OnFAQButtonPressed() 
		{
			GUIController.Instance.CloseEntityAllPopups();

			// Unlike the cafe link, an empty FAQ string is also skipped here.
			if(!string.IsNullOrEmpty(faqUrl)) 
			{
				OpenURLUtil.OpenURL(faqUrl);
			}
		}
		

		//------------------------------ Private Functions ----------------------------//
		private string GetPlatformTermKey() 
		{		
			// These keys match the ones JpTermsPopupController builds from its platform suffix.
			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				return "UsingTerm_Ios_url";
			} else {
				return "UsingTerm_Andro_url";
			}		
		}

		/// <summary>
		/// Builds the terms scroll menu entries from config_ui in a fixed order: platform terms,
		/// privacy, settlement of funds, trade law, FAQ. An entry is added only when its key holds
		/// a non-null value, since a Hashtable indexer returns null for a missing key. If config_ui
		/// is not a Hashtable, the list is empty. Example: a table with only Privacy_url and
		/// FAQ_url gives two entries, privacy then FAQ.
		/// </summary>
		private ArrayList MakeLaunchPadItemArray()
		{
			ArrayList linkItems = new ArrayList();
			
			MemoryKeyValueCache config = ApiManager.Instance.Cache;
			if(config["config_ui"] is Hashtable) 
			{
				Hashtable termPath = config["config_ui"] as Hashtable;

				string platformTermKey = GetPlatformTermKey();
				if(termPath[platformTermKey] != null)
				{
					linkItems.Add(new ScrollMenuPopupItemEntityMetaData()
					{
						ItemText = TextManager.Instance["ScrollMenu.StableLabels.UsingTerm"],
						ItemSpriteName = string.Empty,
						ItemUrl = termPath[platformTermKey] as string
					});
				}
				
				if(termPath["Privacy_url"] != null)
				{
					linkItems.Add(new ScrollMenuPopupItemEntityMetaData()
					{
						ItemText = TextManager.Instance["ScrollMenu.StableLabels.Privacy"],
						ItemSpriteName = string.Empty,
						ItemUrl = termPath["Privacy_url"] as string
					});
				}

				if(termPath["SettlementOfFund_url"] != null)
				{
					linkItems.Add(new ScrollMenuPopupItemEntityMetaData()
					{
						ItemText = TextManager.Instance["ScrollMenu.StableLabels.SettlementOfFund"],
						ItemSpriteName = string.Empty,
						ItemUrl = termPath["SettlementOfFund_url"] as string
					});
				}
				
				if(termPath["TradeLaw_url"] != null)
				{
					linkItems.Add(new ScrollMenuPopupItemEntityMetaData()
					{
						ItemText = TextManager.Instance["ScrollMenu.StableLabels.TradeLaw"],
						ItemSpriteName = string.Empty,
						ItemUrl = termPath["TradeLaw_url"] as string
					});
				}
				
				if(termPath["FAQ_url"] != null)
				{
					// The FAQ link is the config value with the user id appended directly; no
					// separator is added here.
					linkItems.Add(new ScrollMenuPopupItemEntityMetaData()
					{
						ItemText = TextManager.Instance["ScrollMenu.StableLabels.FAQ"],
						ItemSpriteName = string.Empty,
						ItemUrl = string.Concat(termPath["FAQ_url"],
							ModelManager.Instance.UserDataStorage.UserId)
					});
				}
			}
			return linkItems;
		}
	
		//############################# Public Functions ##############################//
	
		//****************************** Property ********************************

		//****************************** Event Listener ********************************
	
		//****************************** Delegate ********************************
		
		//****************************** Coroutine ********************************
	}
}
