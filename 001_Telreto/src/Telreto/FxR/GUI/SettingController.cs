/*
 * Drives the settings screen, where each toggle button flips one value in SettingStorage or
 * UserDataStorage and then shows what the storage reports back. Account unregistering calls the
 * game server, then Kakao, then wipes local login state and reloads the intro scene. In-app terms
 * loading fetches the nxnURL pages one after another through an HttpConnector before showing them
 * in one popup. loadTermsCounter and nxnTerms carry the terms fetch between callbacks and are
 * reset once the popup opens.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Telreto.HttpUtil;
using Telreto.FxR.Api;
using Telreto.FxR.Util;
using Telreto.FxR.Common;
using Telreto.Plugins.KakaoGameCenter;

namespace Telreto.FxR.GUI
{
	public class SettingController : ControllerBase
	{
		// 설정화면 controller
		private SettingView settingView;
		
		[SerializeField] private Texture grbTexture;
		
		private HttpConnector HttpConnector;
		/// <summary>
		/// Index of the next URL to fetch in nxnURL, which also equals the number of pages received
		/// so far in the current fetch.
		/// </summary>
		private int loadTermsCounter = 0;
		
		// In APP URL
		[SerializeField] private List<string> nxnURL = new List<string>();
		private List<string> nxnTerms = new List<string>();
		

		void Start()
		{
			StatisticsManager.Instance.LogEvent("enter_config");
		}
		
		public override void Init(EntityMetaData metaData)
		{
			// base.Init runs before the view is cast. An HttpConnector already on the GameObject
			// is reused and the method returns at once, so focus moves to Setting only when a new
			// connector had to be added.
			base.Init(metaData);
			
			settingView = view as SettingView;
			
			HttpConnector = GetComponent<HttpConnector>();
			if (HttpConnector != null)
			{
				return;
			}
			HttpConnector = gameObject.AddComponent<HttpConnector>();
			
			if (GUIController.Instance != null)
			{
				GUIController.Instance.IsFocusing = GUIController.FocusTo.Setting;
			}
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}


		/// <summary>
		/// 효과음 버튼 터치
		/// </summary>
		public void OnEffectButtonPressed()
		{
			// The value is read back after writing, so the checkbox shows what the storage kept
			// rather than the requested value. The other toggles below follow the same pattern.
			bool checkedIt = !ModelManager.Instance.SettingStorage.EffectSound;
			ModelManager.Instance.SettingStorage.EffectSound = checkedIt;
			
			checkedIt = ModelManager.Instance.SettingStorage.EffectSound;
			settingView.SetIsChecked("SoundEffect", checkedIt);
		}

		/// <summary>
		/// 음악 버튼 터치
		/// </summary>
		public void OnMusicButtonPressed()
		{
			bool checkedIt = !ModelManager.Instance.SettingStorage.BGM;
			ModelManager.Instance.SettingStorage.BGM = checkedIt;
			
			checkedIt = ModelManager.Instance.SettingStorage.BGM;
			settingView.SetIsChecked("Bgm", checkedIt);
		}

		/// <summary>
		/// 진동 버튼 터치
		/// </summary>
		public void OnVibrationButtonPressed()
		{
			// On devices where IsVibratable is false, a tap changes neither the setting nor the
			// checkbox.
			if (ModelManager.Instance.SettingStorage.IsVibratable())
			{
				bool checkedIt = !ModelManager.Instance.SettingStorage.Vibration;
				ModelManager.Instance.SettingStorage.Vibration = checkedIt;
			
				checkedIt = ModelManager.Instance.SettingStorage.Vibration;
				settingView.SetIsChecked("Vibration", checkedIt);
			}
		}

		/// <summary>
		/// 푸쉬 버튼 터치
		/// </summary>
		public void OnPushButtonPressed()
		{
			bool checkedIt = !ModelManager.Instance.SettingStorage.Push;
			ModelManager.Instance.SettingStorage.Push = checkedIt;
			
			checkedIt = ModelManager.Instance.SettingStorage.Push;
			settingView.SetIsChecked("Push", checkedIt);
		}

		/// <summary>
		/// Ap Recover 푸시 버튼 터치
		/// </summary>
		public void OnApPushPressed()
		{
			bool checkedIt = !ModelManager.Instance.SettingStorage.ApPush;
			ModelManager.Instance.SettingStorage.ApPush = checkedIt;
			
			checkedIt = ModelManager.Instance.SettingStorage.ApPush;
			settingView.SetIsChecked("ApRecover", checkedIt);
		}

		/// <summary>
		/// 저사양 옵션 버튼 터치
		/// </summary>
		public void OnLowOptionButtonPressed()
		{
			bool checkedIt = !ModelManager.Instance.SettingStorage.LowOption;
			ModelManager.Instance.SettingStorage.LowOption = checkedIt;
			
			checkedIt = ModelManager.Instance.SettingStorage.LowOption;
			settingView.SetIsChecked("LowOption", checkedIt);
		}

		/// <summary>
		/// 전체공개 버튼 터치
		/// </summary>
		public void OnGlobalButtonPressed()
		{
			// Turning public ranking off needs confirmation, while turning it on does not. While
			// the confirm popup is up, the checkbox keeps the unchanged Everyone value, and
			// CheckPrivacyChange switches it to Self only when OK is pressed.
			UserDataStorage.PrivacyType checkedIt = ModelManager.Instance.UserDataStorage.Privacy_type;

			if (checkedIt == UserDataStorage.PrivacyType.Everyone)
			{
				PopupUtil.ShowAlertPopupOKCancel("GlobalRanking.GlobalRankingOptionChange", CheckPrivacyChange);
			}
			else
			{
				ModelManager.Instance.UserDataStorage.Privacy_type = UserDataStorage.PrivacyType.Everyone;
				checkedIt = ModelManager.Instance.UserDataStorage.Privacy_type;
			}
			
			settingView.SetIsChecked("Global", checkedIt);
		}

		private void CheckPrivacyChange()
		{
			UserDataStorage.PrivacyType checkedIt = ModelManager.Instance.UserDataStorage.Privacy_type;
			
			ModelManager.Instance.UserDataStorage.Privacy_type = UserDataStorage.PrivacyType.Self;
			checkedIt = ModelManager.Instance.UserDataStorage.Privacy_type;
			
			settingView.SetIsChecked("Global", checkedIt);
		}

		/// <summary>
		/// 고객센터
		/// </summary>
		public void OnCsButtonPressed()
		{
			OpenURLUtil.OpenCs();
		}
		
		/// <summary>
		/// 로그아웃
		/// </summary>
		public void OnLogoutButtonPressed()
		{
			CommonUtil.ShowLogout();
		}


		/// <summary>
		/// Staffs
		/// </summary>
		public void OnStaffButtonPressed()
		{
		}

		public void OnGRBButtonPressed()
		{
			PopupUtil.ShowImagePopup(grbTexture);
		}

		/// <summary>
		/// 계정연결해제 
		/// </summary>
		public void OnUnregisterButtonPressed()
		{
			PopupEntityMetaData metaData = new PopupEntityMetaData()
			{
				Title = TextManager.Instance["Settings.UnregisterCheck.Title"],
				Message = TextManager.Instance["Settings.UnregisterCheck.Contents"],
				Style = AlertPopupType.DOUBLE.ToString(),
				OkayAction = OnUnregisterAgree,
				SoundType = SoundType.NORMAL_POPUP.ToString(),
			};
			GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", metaData);
		}

		/// <summary>
		/// Unregistering runs in a fixed order: game server first, then Kakao only after the server
		/// succeeded, and local state is cleared only after both. A failure at either step closes
		/// the overlay and shows the same failure popup.
		/// </summary>
		private void OnUnregisterAgree()
		{
			PopupUtil.ShowLoadingOverlayPopupTextKey("Settings.UnregisterLoadingText");
			ApiManager.Instance.CallApi("unregister", null, OnApiUnregisterSucceed, (int a, string b, Hashtable c) => { ShowUnregisterFailedPoup(); });
		}

		private void OnApiUnregisterSucceed(Hashtable resp)
		{
			KakaoManager.Instance.Unregister(OnKakaoUnregisterSucceed, (Error error) => { ShowUnregisterFailedPoup(); });
		}

		private void OnKakaoUnregisterSucceed(Hashtable response)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ClearAndOpenLoginPanel();
		}
		
		private void ShowUnregisterFailedPoup()
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			PopupEntityMetaData metaData = new PopupEntityMetaData()
			{
				Title = TextManager.Instance["Settings.UnregisterFailedPopup.Title"],
				Message = TextManager.Instance["Settings.UnregisterFailedPopup.Contents"],
				SoundType = SoundType.NORMAL_POPUP.ToString()
			};
			GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", metaData);
		}

		private void ClearAndOpenLoginPanel()
		{
			// Deletes the stored terms version and selected friend and marks the user logged out.
			// It then empties the API cache and Kakao tokens before reloading the intro scene.
			FxRPlayerPrefs.DeleteKey("termsVer");
			FxRPlayerPrefs.DeleteKey("Selected_Friend");
			ModelManager.Instance.UserDataStorage.IsLogined = false;

			ApiManager.Instance.Cache.Clear();
			KakaoManager.Instance.ClearTokens();
			SceneLoadManager.Instance.LoadIntroScene();
		}


		/// <summary>
		/// 인앱 약관 버튼 터치
		/// </summary>
		private void OnInAppTermsButton()
		{
			PopupUtil.ShowLoadingOverlayPopupTextKey("Login.TermsLoading");
			// Starts the fetch chain at the current counter, and each response callback then
			// requests the next URL.
			HttpConnector.LoadUrl(nxnURL[loadTermsCounter], OnTermUrlResponse, OnTermUrlResponseFailed);
		}

		private void OnTermUrlResponse(string datas)
		{
			// Pages are appended in fetch order, so nxnTerms lines up with nxnURL. With two URLs,
			// the second response makes the counter 2, which closes popups except tooltips and
			// opens the terms popup.
			nxnTerms.Add(datas);
			loadTermsCounter++;
			
			if (loadTermsCounter == nxnURL.Count)
			{
				GUIController.Instance.CloseEntityPopupExceptTooltip();
				OnOpenTermsPopup();
			}
			else if (loadTermsCounter < nxnURL.Count)
			{
				HttpConnector.LoadUrl(nxnURL[loadTermsCounter], OnTermUrlResponse, OnTermUrlResponseFailed);
			}
		}

		private void OnTermUrlResponseFailed(string datas)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			// The failure text is used as both the title and the message of the alert.
			PopupUtil.ShowAlertPopup(datas, datas, null);
		}

		private void OnOpenTermsPopup()
		{
			// Needs at least two fetched pages: the first fills the main message and the second
			// the sub message. The counter and list are reset after opening, so the next request
			// fetches every page again.
			TextManager textManager = TextManager.Instance;
			PopupEntityMetaData metaData = new PopupEntityMetaData()
			{
				Title = textManager["Login.TermsPopup.Title"],
				OkayButtonText = textManager["Login.TermsPopup.OkayButton"],
				Message = nxnTerms[0],
				SubMessage = nxnTerms[1],
				StatusCheck = true,
				CancelButtonEnabled = false,
				SoundType = SoundType.NORMAL_POPUP.ToString()
			};
						
			GUIController.Instance.OpenEntityPopup("Popup/TermsPopup/TermsPopupPanel", metaData);

			loadTermsCounter = 0;
			nxnTerms.Clear();
		}
	}
}
