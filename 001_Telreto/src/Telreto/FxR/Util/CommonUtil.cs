/*
 * Static helpers for the game UI. They pick the crystal sprite by locale and platform, and chain
 * age-check popups before purchases. One runs a market purchase and turns each error code into an
 * alert. Others build league names and sprite names from grade strings, and read feature flags
 * from config hashtables in ApiManager's cache. The logout flow either signs out through Kakao or
 * clears local state. EnumParser, declared after the namespace, turns grade strings into enum
 * values case-insensitively and supplies a default when a string does not match.
 */
using System;
using System.Collections;
using System.Linq;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using Telreto.FxR.Locale;
using Telreto.Plugins.KakaoGameCenter;
using UnityEngine;
using Telreto.FxR.Common;

namespace Telreto.FxR.Util
{
	public static class CommonUtil
	{
		/// <summary>
		/// Only the ja_JP locale gets a sprite that depends on the platform. A missing
		/// LocalizationManager, any other locale, or another platform such as the editor falls back
		/// to "common_crystal".
		/// </summary>
		public static string GetCrystalSpriteName()
		{
			if(LocalizationManager.Instance == null)
			{
				return "common_crystal";
			}

			if(!LocalizationManager.Instance.IsLocaleType(LocaleType.ja_JP))
			{
				return "common_crystal";
			}

			if(Application.platform == RuntimePlatform.Android)
			{
				return "common_crystal_Android";
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return "common_crystal_IPhone";
			}

			return "common_crystal";
		}

		/// <summary>
		/// Answering yes shows the inform popup and answering no shows the re-check popup. Both
		/// popups receive the same okAction and cancelAction, so the caller learns only the final
		/// choice.
		/// </summary>
		public static void ShowPurchaseAgeCheckPopup(Action okAction, Action cancelAction)
		{
			PopupUtil.ShowTextButtonAlertPopupTextKey("Shop.ShopCheckAge", TextManager.Instance["Shop.ShopCheckAge.Yesbutton"], TextManager.Instance["Shop.ShopCheckAge.Nobutton"], () => {
				PopupUtil.ShowTextButtonAlertPopupTextKey("Shop.ShopInform", TextManager.Instance["Shop.OkayButtonText"], TextManager.Instance["Shop.CancelButtonText"], okAction, cancelAction);
			}, () => {
				PopupUtil.ShowAlertAgeCheckPopup("Shop.ShopReCheckAge", TextManager.Instance["Shop.OkayButtonText"], TextManager.Instance["Shop.CancelButtonText"], okAction, cancelAction);
			});
		}

		/// <summary>
		/// The flow matches the shop age check, but the first prompt and the re-check prompt use
		/// Hotdeal text keys; the button labels are shared.
		/// </summary>
		public static void ShowPurchageHotdealAgeCheckPopup(Action okAction, Action cancelAction)
		{
			PopupUtil.ShowTextButtonAlertPopupTextKey("Hotdeal.ShopCheckAge", TextManager.Instance["Shop.ShopCheckAge.Yesbutton"], TextManager.Instance["Shop.ShopCheckAge.Nobutton"], () => {
				PopupUtil.ShowTextButtonAlertPopupTextKey("Shop.ShopInform", TextManager.Instance["Shop.OkayButtonText"], TextManager.Instance["Shop.CancelButtonText"], okAction, cancelAction);
			}, () => {
				PopupUtil.ShowAlertAgeCheckPopup("Hotdeal.ShopReCheckAge", TextManager.Instance["Shop.OkayButtonText"], TextManager.Instance["Shop.CancelButtonText"], okAction, cancelAction);
			});
		}

		/// <summary>
		/// The sound plays before the check. Without a MarketManager nothing else happens and
		/// neither callback runs. On success all popups are closed before onSuccess, which may be
		/// null.
		/// </summary>
		public static void PurchaseMarketItem(string productId, string marketId, Action<MarketPurchasePhase> onPhasePassed, Action onSuccess)
		{
			SoundController.Instance.PlayEffect(SoundType.CRYSTAL);
			if(MarketManager.Instance != null)
			{
				PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");
				MarketManager.Instance.PurchaseProduct(marketId, onPhasePassed, () => {
					GUIController.Instance.CloseEntityAllPopups();
					
					if(onSuccess != null)
					{
						onSuccess();
					}
				}, (marketErrorCode) => {
					GUIController.Instance.CloseEntityAllOverlayPanels();
					// Canceled shows nothing. Duplicate payment and invalid request share one
					// message key, network errors get the unknown-error key, and every other code
					// gets the store-failure key.
					switch(marketErrorCode)
					{
					case MarketErrorCode.Canceled:
						break;
					
					case MarketErrorCode.ApiErrorByDuplicatePayment:
						PopupUtil.ShowAlertPopupTextKey("Shop.ShopDuplicatedRequest"); 
						break;

					case MarketErrorCode.ApiErrorByInvalidRequest:
						PopupUtil.ShowAlertPopupTextKey("Shop.ShopDuplicatedRequest"); 
						break;

					case MarketErrorCode.ApiErrorByNetwork:
						PopupUtil.ShowAlertPopupTextKey("Shop.ShopPurchaseUnkwonError");
						break;

					default:
						PopupUtil.ShowAlertPopupTextKey("Shop.ShopPurchaseFailInStore");
						break;
					}
				});
			}
		}

		public static string LeagueGradeToString(string mainGrade, string subGrade)
		{
			// Empty or unrecognized grades become Bronze, so the default case below is only a
			// fallback. ("gold", "ii") gives the localized Gold name followed by "II".
			GlobalRankingStorage.LeagueMainGrade enumMainGrade = EnumParser.Parse(mainGrade, GlobalRankingStorage.LeagueMainGrade.Bronze);
				switch(enumMainGrade)
				{
					case (GlobalRankingStorage.LeagueMainGrade.Diamond):
						return TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Diamond"] + subGrade.ToUpper();
					case (GlobalRankingStorage.LeagueMainGrade.Platinum):
						return TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Platinum"] + subGrade.ToUpper();
					case (GlobalRankingStorage.LeagueMainGrade.Gold):
						return TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Gold"] + subGrade.ToUpper();
					case (GlobalRankingStorage.LeagueMainGrade.Silver):
						return TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Silver"] + subGrade.ToUpper();
					case (GlobalRankingStorage.LeagueMainGrade.Bronze):
						return TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Bronze"] + subGrade.ToUpper();
					default:
						return TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Bronze"] + subGrade.ToUpper();
				}
		}

		public static string LeagueGradeToPlateName(string mainGrade, string subGrade)
		{
			// Grades are lowercased: ("Gold", "II") gives "plate_gold_ii"; the badge name below
			// follows the same pattern.
			return "plate_" + mainGrade.ToLower() + "_" + subGrade.ToLower();
		}

		public static string LeagueGradeToBadgeName(string mainGrade, string subGrade)
		{
			return "badge_" + mainGrade.ToLower() + "_" + subGrade.ToLower();
		}

		/// <summary>
		/// Returns true only when "config_ui" is a Hashtable and its value is exactly the string
		/// "Y"; a missing key or any other value gives false.
		/// </summary>
		public static bool IsAppleQa()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;

			if(cache["config_ui"] is Hashtable)
			{
				Hashtable gameInfo = cache["config_ui"] as Hashtable;

				if(gameInfo.ContainsKey("apple_qa"))
				{
					if(gameInfo["apple_qa"] as string == "Y")
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The default is the opposite of the other flags: any value other than exactly "N", or a
		/// missing key or entry, gives true.
		/// </summary>
		public static bool IsActiveRecommandFriend()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;

			if(cache["config_ui"] is Hashtable)
			{
				Hashtable gameInfo = cache["config_ui"] as Hashtable;

				if(gameInfo.ContainsKey("active_recommand_friends"))
				{
					return gameInfo["active_recommand_friends"] as string == "N" ? false : true;
				}
			}

			return true;
		}

		/// <summary>
		/// Reads "config_purchase" rather than "config_ui"; only the exact string "Y" returns true.
		/// </summary>
		public static bool IsSkipPlayStoreRestore()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			if(cache["config_purchase"] != null)
			{
				Hashtable configGameValue = cache["config_purchase"] as Hashtable;
				if(configGameValue["playstore_skip_restore"] != null)
				{
					string playstoreSkipRestore = configGameValue["playstore_skip_restore"] as string;
					if(!string.IsNullOrEmpty(playstoreSkipRestore) && playstoreSkipRestore.Equals("Y"))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool IsShowPurchaseAlertPopup()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;

			if(cache["config_ui"] is Hashtable)
			{
				Hashtable gameInfo = cache["config_ui"] as Hashtable;

				if(gameInfo.ContainsKey("show_purchase_alert_popup"))
				{
					if(gameInfo["show_purchase_alert_popup"] as string == "Y")
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Defaults to 1 when the entry, key or string is missing or empty; "3" gives 3. Text that
		/// is not an integer makes Convert.ToInt32 throw FormatException.
		/// </summary>
		public static int GetHotdealHiddenDay()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			if(cache["config_ui"] != null)
			{
				Hashtable ui = cache["config_ui"] as Hashtable;
				if(ui["hotdeal_hidden_day"] != null)
				{
					string s_hiddenDay = ui["hotdeal_hidden_day"] as string;
					if(!string.IsNullOrEmpty(s_hiddenDay))
					{
						return Convert.ToInt32(s_hiddenDay);
					}
				}
			}
			return 1;
		}

		public static bool IsAskReview()
		{
			var cache = ApiManager.Instance.Cache;
			// The as-cast plus the null check makes a missing or non-Hashtable entry give false.
			var gameInfo = cache["config_ui"] as Hashtable;

			if(gameInfo != null && gameInfo.ContainsKey("ask_review"))
			{
				return gameInfo["ask_review"] as string == "Y" ? true : false;
			}

			return false;
		}

		public static void ShowLogout()
		{
			ShowLogout(null);
		}

		/// <summary>
		/// The alert text depends on the Kakao locale. On OK, Kakao users holding a token log out
		/// through the server; anyone else is cleared locally. cancelAction is handed to the
		/// popup's cancel button.
		/// </summary>
		public static void ShowLogout(Action cancelAction)
		{
			string s_logoutAlertText = "Settings.LogoutAlert";
			if(!LocalizationManager.Instance.UseKakaoLocale())
			{
				s_logoutAlertText = "Error.AuthenticationFailedLogoutAlert";
			}
			PopupUtil.ShowAlertPopupOKCancel(s_logoutAlertText, () => {
				if(LocalizationManager.Instance.UseKakaoLocale() && KakaoManager.Instance.HasToken)
				{
					PopupUtil.ShowLoadingOverlayPopupTextKey("Settings.LogoutLoadingText");
					KakaoManager.Instance.Logout((response) => {
						//성공
						GUIController.Instance.CloseEntityAllOverlayPanels();
						ClearAndOpenLoginPanel();
						SceneLoadManager.Instance.LoadIntroScene();
					}, (error) => {
						GUIController.Instance.CloseEntityAllOverlayPanels();
						// For codes -1000 and 4 the registration and cache are cleared and the
						// login page opens instead of showing the failure popup.
						if(error.Code == -1000 || error.Code == 4)
						{
							Kakao.Instance.ClearRegistration();
							ApiManager.Instance.Cache.Clear();
							GUIController.Instance.OpenEntityPage("Page/Login/LoginPanel", null);
						}
						else
						{
							PopupEntityMetaData popupData = new PopupEntityMetaData()
							{
								Title = TextManager.Instance["Settings.LogoutFailed.Title"],
								Message = TextManager.Instance["Settings.LogoutFailed.Contents"],
								SoundType = SoundType.NORMAL_POPUP.ToString()
							};
							GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", popupData);
						}
					});
				}
				else
				{
					// After the two keys are removed in ClearAndOpenLoginPanel, every remaining
					// pref is deleted too.
					ClearAndOpenLoginPanel();
					FxRPlayerPrefs.DeleteAll();
					PopupUtil.ShowAlertPopupTextKey("Login.GameInitAlert");
				}
			}, cancelAction);
		}

		/// <summary>
		/// Removes two prefs keys, marks the user logged out, clears the API cache and the Kakao
		/// tokens; callers open the next page or scene themselves.
		/// </summary>
		static void ClearAndOpenLoginPanel()
		{
			FxRPlayerPrefs.DeleteKey("termsVer");
			FxRPlayerPrefs.DeleteKey("Selected_Friend");

			ModelManager.Instance.UserDataStorage.IsLogined = false;
			ApiManager.Instance.Cache.Clear();

			KakaoManager.Instance.ClearTokens();
		}
	}
}

public static class EnumParser
{
    /// <summary>
    /// Throws ArgumentException when T is not an enum. Names are compared after trimming and
    /// upper-casing, and null, empty or unmatched input returns null instead of letting Enum.Parse
    /// throw.
    /// </summary>
    private static T? Parse<T>(string input) where T : struct
    {
        if (!typeof(T).IsEnum) throw new ArgumentException("Generic Type 'T' must be an Enum");

        if (!String.IsNullOrEmpty(input) && Enum.GetNames(typeof(T)).Any(e => e.Trim().ToUpperInvariant() == input.Trim().ToUpperInvariant()))
        {
            return (T)Enum.Parse(typeof(T), input, true);
        }
        return null;
    }

    /// <summary>
    /// Used by LeagueGradeToString with Bronze as the default value.
    /// </summary>
    public static T Parse<T>(string input, T defaultvalue) where T : struct
    {
        T? Result = Parse<T>(input);
        return Result.HasValue ? Result.Value : defaultvalue;
    }
}
