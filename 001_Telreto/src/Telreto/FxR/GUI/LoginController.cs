/*
 * Drives the login screen as a frame-polled state machine, from the gateway and config calls
 * through resource downloads, terms consent, account sign-in and the initial game-data loads,
 * ending on the main or opening page or an in-game guest session. Each frame, Update checks
 * _phaseStatus and runs the handler for _phase at most once. Callbacks from the API, the Kakao
 * plugin and popups call SetPhase to queue the next step, or set the status back to Wait to rerun
 * the current one. Responses are mostly read from ApiManager's cache rather than from callback
 * arguments. Shared fields carry results between steps, such as the update flag, the terms texts,
 * the invite code and the crypto-check result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;


using UnityEngine;

using AdFresca;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Util;
using Telreto.FxR.Locale;
using Telreto.HttpUtil;


using Telreto.Plugins.KakaoGameCenter;
using Debug = UnityEngine.Debug;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Every Phase value has a case in Update, so any phase passed to SetPhase is dispatched on the
    /// next frame.
    /// </summary>
    public class LoginController : LocaleController
    {
        /// <summary>
        /// The enum order is not the run order. The order comes from the SetPhase calls. Gateway,
        /// Configs, an optional CryptoCheck, DownloadUpdateIntro, resources, terms, login,
        /// UserInfo, FeverData, AdventureLevelData, UserMiscData, Mercenary, Friends,
        /// TelretoFriends, StoryList, StoryUnlock, TutorialCompletion, GlobalRanking, HellRanking,
        /// GotchaMileage, notices, then End.
        /// </summary>
        public enum Phase
        {
            LoadingGateway,
            DisplayingUpdatePopup,
            DisplayingNoticePopup,
            DownloadUpdateIntro,
            CheckingUpdateResource,
            DownloadUpdateResource,
            CheckingTermVersion,
            LoadingTerms,
            DisplayingTermsPopup,
            CheckingKakaoLogin,
            WaitingKakaoLoginButtonClick,
            LoadingKakaoLocalUser,
            LoadingKakaoFriends,
            LoadingUserInfo,
            LoadingFriends,
            LoadingTelretoFriends,
            LoadingMercenary,
            LoadingGlobalRanking,
            LoadingHellRanking,
            LoadingGotchaMileage,
            LoadingConfigs,
            End,
            LoadingStoryList,
            LoadingStoryUnlock,
            Guest,
            CheckingFeverData,
            LoadingAdventureLevelData,
            LoadingUserMiscData,
            CheckingDefaultLogin,
            LoadingPlayedInfo,
            WaitingDefaultLoginButtonClick,
            WaitingInputJoinInfo,
            WaitingInputMigrationInfo,
            LoadingAccountInfo,
            LoadingTutorialCompletion,
            CryptoCheck,
        }

        /// <summary>
        /// Wait means Update should run the current phase's handler on its next frame. Procceessing
        /// means the handler has run and the controller is idle until a callback changes the phase
        /// or status.
        /// </summary>
        public enum PhaseStatus
        {
            Wait,
            Procceessing
        }

        /// <summary>
        /// The step Update dispatches. It starts at LoadingGateway, so the gateway call is the
        /// first request sent.
        /// </summary>
        [SerializeField]
        private Phase _phase = Phase.LoadingGateway;
        /// <summary>
        /// Starting at Wait makes the very first Update run the gateway phase without any prior
        /// SetPhase call.
        /// </summary>
        [SerializeField]
        private PhaseStatus _phaseStatus = PhaseStatus.Wait;
        /// <summary>
        /// Index of the next entry in the cached notice list that OpenNoticePopup will show.
        /// OnMileageResponse resets it to 0 before the notice phase.
        /// </summary>
        [SerializeField]
        private int _noticeIdx = 0;

        private LoginView _loginView;
        /// <summary>
        /// Notice list taken from the gateway response. It is only checked for being non-empty, to
        /// decide whether to enter the notice phase. The notices actually shown come from the API
        /// cache.
        /// </summary>
        private ArrayList notices;
        /// <summary>
        /// Copied from the gateway's need_update flag. DownloadUpdateIntro reads it to choose
        /// between the update popup and the resource check.
        /// </summary>
        private bool needUpdate = false;

        /// <summary>
        /// Terms document URLs, fetched one at a time in list order. Only reads of this list appear
        /// here, so its entries come from the serialized data.
        /// </summary>
        [SerializeField]
        private List<string> nxnURL = new List<string>();
        /// <summary>
        /// Fetched terms texts, added in the same order as nxnURL. The non-Japanese terms popup
        /// uses entries 0 and 1.
        /// </summary>
        private List<string> nxnTerms = new List<string>();
        private HttpConnector HttpConnector;
        /// <summary>
        /// Index of the next terms URL to fetch. It is not reset on failure, so a retry resumes
        /// with the document that failed.
        /// </summary>
        private int loadTermsCounter = 0;
        /// <summary>
        /// Set by the Wi-Fi alert's OK callback to release the download coroutine. The coroutine
        /// clears it again afterwards.
        /// </summary>
        private bool isCheck = false;
        /// <summary>
        /// Invite code typed in the join popup, sent by CallJoinWithoutUserId.
        /// </summary>
        private string inviteCode = null;
        /// <summary>
        /// True only after crypto_check succeeds in this session. It becomes the update_devid_id
        /// flag (1 or 0) on the login call.
        /// </summary>
        private bool isCryptoCheckSuccess = false;

        /// <summary>
        /// Sets up the view with the default background and makes sure an HttpConnector exists for
        /// fetching terms.
        /// </summary>
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            _loginView = view as LoginView;
            _loginView.SetDefaultSetting(false);
            _loginView.SelectBackground("up_default");

            HttpConnector = GetComponent<HttpConnector>();
            // When a connector is already attached, the method returns here. The saved join
            // nickname is cleared only on the path that adds a new connector.
            if (HttpConnector != null)
            {
                return;
            }

            HttpConnector = gameObject.AddComponent<HttpConnector>();
            FxRPlayerPrefs.DeleteKey("JoinNickNameInfo");
        }

        void Start()
        {
            StatisticsManager.Instance.LogEvent("login");
        }

        /// <summary>
        /// A handler that needs to wait for a callback leaves the status at Procceessing. Nothing
        /// else runs until SetPhase or a direct reset to Wait, which avoids issuing the same
        /// request on every frame.
        /// </summary>
        void Update()
        {
            if (_phaseStatus.Equals(PhaseStatus.Wait))
            {
                // The status is switched before dispatch so that a handler calling SetPhase
                // synchronously sets it back to Wait. In that case the next phase runs on the
                // following frame.
                _phaseStatus = PhaseStatus.Procceessing;

                switch (_phase)
                {
                    case Phase.LoadingGateway:
                        CallGatewayApi();
                        break;
                    case Phase.LoadingConfigs:
                        CallConfigApi();
                        break;
                    case Phase.DownloadUpdateIntro:
                        DownloadUpdateIntro();
                        break;
                    case Phase.DisplayingUpdatePopup:
                        OpenUpdatePopup();
                        break;
                    case Phase.CheckingUpdateResource:
                        CheckUpdateResource();
                        break;
                    case Phase.DisplayingNoticePopup:
                        OpenNoticePopup();
                        break;
                    case Phase.DownloadUpdateResource:
                        DownloadUpdateResource();
                        break;
                    case Phase.CheckingFeverData:
                        CheckFeverData();
                        break;
                    case Phase.CheckingTermVersion:
                        CheckTermVersion();
                        break;
                    case Phase.LoadingTerms:
                        CallTermsURL();
                        break;
                    case Phase.DisplayingTermsPopup:
                        OpenTermsPopup();
                        break;
                    case Phase.CheckingKakaoLogin:
                        CheckKakaoLogin();
                        break;
                    case Phase.WaitingKakaoLoginButtonClick:
                        EnableKakaoLoginButton();
                        break;
                    case Phase.LoadingKakaoLocalUser:
                        CallKakaoLocalUser();
                        break;
                    case Phase.LoadingKakaoFriends:
                        CallkakaoFriends();
                        break;
                    case Phase.LoadingUserInfo:
                        CallUserInfoApi();
                        break;
                    case Phase.LoadingFriends:
                        CallFriendListApi();
                        break;
                    case Phase.LoadingTelretoFriends:
                        CallTelretoGameFriendsApi();
                        break;
                    case Phase.LoadingMercenary:
                        CallMercenaryListApi();
                        break;
                    case Phase.LoadingGlobalRanking:
                        CallGlobalRankingApi();
                        break;
                    case Phase.LoadingHellRanking:
                        CallHellRankingApi();
                        break;
                    case Phase.LoadingGotchaMileage:
                        CallGotchaMileageApi();
                        break;
                    case Phase.End:
                        ReplaceSceneToMain();
                        break;
                    case Phase.Guest:
                        ReplaceSceneForGuest();
                        break;
                    case Phase.LoadingStoryList:
                        CallStoryListApi();
                        break;
                    case Phase.LoadingStoryUnlock:
                        CallStoryUnlockApi();
                        break;
                    case Phase.CheckingDefaultLogin:
                        CheckingDefaultLogin();
                        break;
                    case Phase.LoadingPlayedInfo:
                        CallCheckPlayedApi();
                        break;
                    case Phase.WaitingDefaultLoginButtonClick:
                        EnableDefaultLoginButton();
                        break;
                    case Phase.WaitingInputJoinInfo:
                        InputJoin();
                        break;
                    case Phase.WaitingInputMigrationInfo:
                        ShowMigrationInputPopup();
                        break;
                    case Phase.LoadingAccountInfo:
                        CallJoinWithoutUserId();
                        break;
                    case Phase.LoadingTutorialCompletion:
                        CallTutorialClearApi();
                        break;
                    case Phase.CryptoCheck:
                        CallCryptoCheckApi();
                        break;
                    case Phase.LoadingAdventureLevelData:
                        LoadingAdventureLevelData();
                        break;
                    case Phase.LoadingUserMiscData:
                        LoadingUserMiscData();
                        break;                        
                }
            }
        }

        /// <summary>
        /// Loads and shows the AdFresca plugin, then calls the gateway API behind a loading popup.
        /// </summary>
        private void CallGatewayApi()
        {
            Plugin.Instance.SetPrintTestDeviceId(false);
            Plugin.Instance.Load();
            Plugin.Instance.Show();

            PopupUtil.ShowLoadingPopupTextKey("Login.GatewayLoading");
            ApiManager.Instance.CallApi("gateway", null, OnGatewayApiResponse, OnApiFailed);
        }

        private void OnGatewayApiResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            // The value is cast directly, so the gateway response must contain need_update as a
            // boolean.
            needUpdate = (bool)datas["need_update"];
            notices = datas["notices"] as ArrayList;

            var baseUrl = datas["server"] as string;
            // The server value is only checked for presence. When it is present, the stored access
            // info is loaded from UserDataStorage.
            if (null != baseUrl)
            {
                var userDataStorage = ModelManager.Instance.UserDataStorage;
                userDataStorage.LoadAccessInfo();
            }

            SetPhase(Phase.LoadingConfigs);
        }

        private void CallConfigApi()
        {
            ApiManager.Instance.CallApi("config", null, OnConfigResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.ConfigLoading");
        }

        /// <summary>
        /// The response body is not read. The branch depends only on whether the stored token can
        /// be decrypted; if it can, the crypto check is skipped.
        /// </summary>
        private void OnConfigResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            if (true == ModelManager.Instance.UserDataStorage.IsTokenDecryptable)
            {
                SetPhase(Phase.DownloadUpdateIntro);
            }
            else 
            {
                SetPhase(Phase.CryptoCheck);
            }
        }

        /// <summary>
        /// Sends the stored nickname to crypto_check. On success, or on any error other than -160
        /// and -161, the flow continues to the intro step.
        /// </summary>
        private void CallCryptoCheckApi()
        {
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");

            // Cleared before the request so that a failed check always leaves the login call
            // flagged 0.
            isCryptoCheckSuccess = false;

            ApiManager.Instance.CallApi(
                "crypto_check",
                new Hashtable() 
                { 
                    { "nickname" , ModelManager.Instance.UserDataStorage.Nickname }
                },
                (Hashtable data) =>
                {
                    isCryptoCheckSuccess = true;

                    GUIController.Instance.CloseEntityPopupExceptTooltip();
                    SetPhase(Phase.DownloadUpdateIntro);
                },
                (int code, string err, Hashtable param) =>
                {
                    GUIController.Instance.CloseEntityPopupExceptTooltip();

                    // For -160 or -161 only the authentication-failed alert is shown. No phase is
                    // set, so the flow halts there until the user acts on that alert.
                    if(-160 == code || -161 == code)
                    {
                        ShowAuthenticationFailedAlert();
                    }
                    else
                    {
                        SetPhase(Phase.DownloadUpdateIntro);
                    }
                });
        }

        /// <summary>
        /// Picks the intro background from the cached config_intro_background entry, then branches
        /// on needUpdate. The custom image URL is applied only when intro_background_switch is the
        /// string "Y".
        /// </summary>
        private void DownloadUpdateIntro()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            string backGroundImageUrl = null;
            if (cache["config_intro_background"] != null)
            {
                var config = cache["config_intro_background"] as Hashtable;

                if (config["intro_background_url"] != null)
                    backGroundImageUrl = config["intro_background_url"] as string;
                
                // Any value other than "Y", or a missing key, falls back to the default background
                // just as a missing config entry does.
                if (config.ContainsKey("intro_background_switch") && config["intro_background_switch"] as string == "Y")
                {
                    _loginView.SelectBackground("up_bg");
                    _loginView.SetUpdateBackground( backGroundImageUrl );
                }
                else
                {
                    _loginView.SelectBackground("up_default");
                }
            }
            else
            {
                _loginView.SelectBackground("up_default");
            }

            if (needUpdate)
            {
                SetPhase(Phase.DisplayingUpdatePopup);
            }
            else
            {
                SetPhase(Phase.CheckingUpdateResource);
            }
        }

        /// <summary>
        /// Shows the cached update_popup title and message. OK opens the popup's URL and quits the
        /// app, and no phase follows, so login cannot continue past a required update.
        /// </summary>
        private void OpenUpdatePopup()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            Hashtable popupData = cache["update_popup"] as Hashtable;

            PopupUtil.ShowAlertPopup(popupData["title"] as string, popupData["msg"] as string,
                () =>
                {
                    OpenURLUtil.OpenURL(popupData["url"] as string);
                    Application.Quit();
                }
            );

        }

        /// <summary>
        /// Shows the cached notices one at a time. Each dismissal increments _noticeIdx and reruns
        /// this phase, and when the index passes the end the flow moves to End. For example, with
        /// two notices it shows index 0, then index 1, then at index 2 it sets End.
        /// </summary>
        private void OpenNoticePopup()
        {
            // When IsAppleQa is true, notices are skipped and the flow goes straight to End.
            if (CommonUtil.IsAppleQa())
            {
                SetPhase(Phase.End);
                return;
            }

            var cache = ApiManager.Instance.Cache;
            // This local reads the cache entry and hides the field of the same name. The field
            // only decided whether this phase was entered.
            var notices = cache["notices"] as ArrayList;

            if (notices == null || notices.Count <= _noticeIdx)
            {
                SetPhase(Phase.End);
                return;
            }

            var notice = notices[_noticeIdx] as Hashtable;
            var nextProc = new System.Action(() =>
            {
                _noticeIdx++;
                SetPhase(Phase.DisplayingNoticePopup);
            });

            // A null entry is skipped without a popup, so the flow still advances to the next
            // index.
            if (null == notice)
            {
                nextProc();
                return;
            }

            if (notice["type"] as string == "popup")
            {
                PopupUtil.ShowAlertPopup(notice["title"] as string, notice["msg"] as string, nextProc);
            }
            else if (notice["type"] as string == "image")
            {
                // The first callback opens the notice's link, if that value is a string, before
                // moving on. The second callback moves on without opening anything.
                PopupUtil.ShowImagePopup(notice["image_url"] as string, 
                () =>
                {
                    if (notice["link"] is string)
                    {
                        OpenURLUtil.OpenURL(notice["link"] as string);
                    }
                    nextProc();
                },
                nextProc);
            }
        }

        private void CheckUpdateResource()
        {
            ApiManager.Instance.CallApi("res_version", null, OnCheckUpdateResourceApiResponcse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UpdateResourceInfoLoading");
        }

        /// <summary>
        /// The version data is not read here. The download coroutine reads it from the res_version
        /// cache entry.
        /// </summary>
        private void OnCheckUpdateResourceApiResponcse(Hashtable data)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.DownloadUpdateResource);
        }

        private void DownloadUpdateResource()
        {
            StartCoroutine(DownloadUpdateResourceCoroutine());
        }

        /// <summary>
        /// Reads the four resource groups, warns about the download size when needed, then
        /// downloads text, textures and sound in that order. It polls IsDownloadingUpdate each
        /// frame so that each download finishes before the next starts.
        /// </summary>
        private IEnumerator DownloadUpdateResourceCoroutine()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            Hashtable resourceVersions = cache["res_version"] as Hashtable;

            Hashtable plainTextVersion = resourceVersions["text_plain"] as Hashtable;
            Hashtable dataTextVersion = resourceVersions["text_data"] as Hashtable;
            Hashtable textureDataVersion = resourceVersions["texture"] as Hashtable;
            Hashtable soundDataVersion = resourceVersions["sound"] as Hashtable;

            // A group missing from the response keeps version -1 and an empty path. A -1 version
            // also excludes that group from the Wi-Fi check below.
            int plainVersion = -1;
            string plainPath = string.Empty;
            int dataVersion = -1;
            string dataPath = string.Empty;
            int textureVersion = -1;
            string texturePath = string.Empty;
            int soundVersion = -1;
            string soundPath = string.Empty;


            if (plainTextVersion != null)
            {
                // Numbers from the parsed response arrive as double, so they are unboxed as double
                // before converting. For example, 12.0 becomes 12.
                plainVersion = (int)(double)plainTextVersion["ver"];
                plainPath = plainTextVersion["url"] as string;
            }

            if (dataTextVersion != null)
            {
                dataVersion = (int)(double)dataTextVersion["ver"];
                dataPath = dataTextVersion["url"] as string;
            }

            if (textureDataVersion != null)
            {
                textureVersion = (int)(double)textureDataVersion["ver"];
                texturePath = textureDataVersion["url"] as string;
            }

            if (soundDataVersion != null)
            {
                soundVersion = (int)(double)soundDataVersion["ver"];
                soundPath = soundDataVersion["url"] as string;
            }

            // The && parts bind before ||, so the prompt appears if either textures or sound are
            // newer than the stored setting version and not already in Unity's cache. For example,
            // stored texture version 3 against server version 5 with nothing cached prompts, while
            // stored 5 against server 5 does not.
            if (textureVersion != -1 && (ModelManager.Instance.SettingStorage.Version.Texture < textureVersion && !Caching.IsVersionCached(texturePath, textureVersion)) 
                || soundVersion != -1 && (ModelManager.Instance.SettingStorage.Version.Sound < soundVersion && !Caching.IsVersionCached(soundPath, soundVersion)))
            {
                ShowCheckWifi();
                // The coroutine yields each frame until the Wi-Fi alert is confirmed. It then
                // clears the flag so a later wait starts blocked again.
                while (!isCheck)
                {
                    yield return 1;
                }
                isCheck = false;
            }

            // The text step shows no progress bar. Only the texture and sound steps update it with
            // CurrentPhaseProgress.
            ResourceManager.Instance.DownloadText(dataPath, dataVersion, plainPath, plainVersion);
            PopupUtil.ShowLoadingPopupNoRabbitText(TextManager.Instance["Login.UpdateResourceInfoLoading"] + " (1/3)");

            while (ResourceManager.Instance.IsDownloadingUpdate)
            {
                yield return 1;
            }

            GUIController.Instance.CloseEntityPopupExceptTooltip();
            ResourceManager.Instance.DownloadTexture(texturePath, textureVersion);
            PopupUtil.ShowLoadingPopupNoRabbitText(TextManager.Instance["Login.UpdateResourceInfoLoading"] + " (2/3)");

            while (ResourceManager.Instance.IsDownloadingUpdate)            
            {
                _loginView.SetProgressValue(ResourceManager.Instance.CurrentPhaseProgress);
                yield return 1;
            }
            
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            ResourceManager.Instance.DownloadSound(soundPath, soundVersion);
            PopupUtil.ShowLoadingPopupNoRabbitText(TextManager.Instance["Login.UpdateResourceInfoLoading"] + " (3/3)");

            while (ResourceManager.Instance.IsDownloadingUpdate)
            {
                _loginView.SetProgressValue(ResourceManager.Instance.CurrentPhaseProgress);
                yield return 1;
            }

            GUIController.Instance.CloseEntityPopupExceptTooltip();
            // The progress bar is reset before moving on to the terms check.
            _loginView.SetProgressValue(0.0f);
            

            SetPhase(Phase.CheckingTermVersion);
        }


        /// <summary>
        /// Fever data is requested even if it may already be present. A failure goes through the
        /// shared API failure handler.
        /// </summary>
        private void CheckFeverData()
        {
            FeverManager.Instance.ForceRequestFeverData(OnFeverInfoReceived, OnApiFailed);
        }

        private void OnFeverInfoReceived()
        {
           SetPhase(Phase.LoadingAdventureLevelData);
        }

        /// <summary>
        /// This alert's OK callback is the only code shown that sets isCheck, releasing the waiting
        /// coroutine.
        /// </summary>
        private void ShowCheckWifi()
        {
            PopupUtil.ShowAlertPopupTextKey("Login.CheckWifi",
            () =>
            {
                isCheck = true;
            });
        }
        /// <summary>
        /// Compares the cached terms_ver with the version saved on the last consent. A match skips
        /// the terms and goes to the Kakao or default login check, depending on the locale.
        /// </summary>
        private void CheckTermVersion()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            // terms_ver arrives as a double and is truncated to int, matching how OnTermApplied
            // stores it.
            int serverTermsVer = (int)(double)cache["terms_ver"];
            int appliedTermsVer = FxRPlayerPrefs.GetInt("termsVer");
            if (serverTermsVer == appliedTermsVer)
            {
                if (true == IsKakaoUsedLocale())
                {
                    SetPhase(Phase.CheckingKakaoLogin);
                }
                else
                {
                    SetPhase(Phase.CheckingDefaultLogin);
                }
            }
            else
            {
                SetPhase(Phase.LoadingTerms);
            }
        }

        /// <summary>
        /// The Japanese locale uses a fixed terms panel and fetches nothing. Other locales fetch
        /// the first outstanding URL, and each response chains the next fetch.
        /// </summary>
        private void CallTermsURL()
        {
            if (LocalizationManager.Instance.IsLocaleType(LocaleType.ja_JP))
            {
                GUIController.Instance.CloseEntityPopupExceptTooltip();
                SetPhase(Phase.DisplayingTermsPopup);
            }
            else
            {
                PopupUtil.ShowLoadingPopupTextKey("Login.TermsLoading");
                HttpConnector.LoadUrl(nxnURL[loadTermsCounter], OnTermUrlResponse, OnTermUrlResponseFailed);
            }
        }

        /// <summary>
        /// Each successful fetch appends the text and either requests the next URL or, once all are
        /// loaded, opens the terms popup. For example, with two URLs the first response requests
        /// index 1 and the second moves to the popup.
        /// </summary>
        private void OnTermUrlResponse(string datas)
        {
            nxnTerms.Add(datas);
            loadTermsCounter++;

            if (loadTermsCounter == nxnURL.Count)
            {
                GUIController.Instance.CloseEntityPopupExceptTooltip();
                SetPhase(Phase.DisplayingTermsPopup);
            }
            else if (loadTermsCounter < nxnURL.Count)
            {
                HttpConnector.LoadUrl(nxnURL[loadTermsCounter], OnTermUrlResponse, OnTermUrlResponseFailed);
            }
        }

        /// <summary>
        /// The error text serves as both title and message. Dismissing it resets only the status,
        /// so LoadingTerms reruns and resumes at loadTermsCounter, keeping the texts already
        /// loaded.
        /// </summary>
        private void OnTermUrlResponseFailed(string datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            PopupUtil.ShowAlertPopup(datas, datas, () => {
                _phaseStatus = PhaseStatus.Wait;
            });
        }

        /// <summary>
        /// Both variants call OnTermApplied on OK. The non-Japanese panel has no cancel button, so
        /// agreeing is the only way forward.
        /// </summary>
        private void OpenTermsPopup()
        {            
            if (LocalizationManager.Instance.IsLocaleType(LocaleType.ja_JP))
            {
                GUIController.Instance.CloseEntityPopupExceptTooltip();
                PopupEntityMetaData popupData = new PopupEntityMetaData()
                {
                    OkayAction = OnTermApplied,
                    OkayButtonText = TextManager.Instance["Login.JpTermsPopup.OkayButtonText"],
                    CancelButtonText = TextManager.Instance["Login.JpTermsPopup.CancelButtonText"],
                };
                GUIController.Instance.OpenEntityPopup("Popup/TermsPopup/JpTermsPopupPanel", popupData);
            }
            else
            {
                TextManager textManager = TextManager.Instance;
                PopupEntityMetaData popupData;
                popupData = new PopupEntityMetaData()
                {
                    Title = textManager["Login.TermsPopup.Title"],
                    OkayButtonText = textManager["Login.TermsPopup.OkayButton"],
                    Message = nxnTerms[0],
                    SubMessage = nxnTerms[1],
                    CancelButtonEnabled = false,
                    StatusCheck = false,
                    OkayAction = OnTermApplied,
                    SoundType = SoundType.NORMAL_POPUP.ToString()
                };
                GUIController.Instance.OpenEntityPopup("Popup/TermsPopup/TermsPopupPanel", popupData);
            }
        }

        /// <summary>
        /// Saves the server terms version so that CheckTermVersion matches on later launches, then
        /// continues to the same login branch as an unchanged version would.
        /// </summary>
        private void OnTermApplied()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            int serverTermsVer = (int)(double)cache["terms_ver"];
            FxRPlayerPrefs.SetInt("termsVer", serverTermsVer);
            if (true == IsKakaoUsedLocale())
            {
                SetPhase(Phase.CheckingKakaoLogin);
            }
            else
            {
                SetPhase(Phase.CheckingDefaultLogin);
            }
        }

        private void CheckKakaoLogin()
        {
            // When IsAppleQa is true and a game token is stored, Kakao is bypassed and the game
            // login is called directly.
            if (CommonUtil.IsAppleQa() && ModelManager.Instance.UserDataStorage.HasToken)
            {
                SetPhase(Phase.LoadingUserInfo);
                return;
            }

            if (KakaoManager.Instance.HasToken)
            {
                SetPhase(Phase.LoadingKakaoLocalUser);
                return;
            }
            else
            {
                SetPhase(Phase.WaitingKakaoLoginButtonClick);
                return;
            }
        }

        /// <summary>
        /// A stored game token goes straight to the login call. Without one, the server is asked
        /// whether this device has played before.
        /// </summary>
        private void CheckingDefaultLogin()
        {
            if (ModelManager.Instance.UserDataStorage.HasToken)
            {
                SetPhase(Phase.LoadingUserInfo);
                return;
            }
            else
            {
                SetPhase(Phase.LoadingPlayedInfo);
                return;
            }
        }

        /// <summary>
        /// A missing played_device key counts as false, so the user just sees the default login
        /// button.
        /// </summary>
        private void CallCheckPlayedApi()
        {
            ApiManager.Instance.CallApi("check_played", null, 
                (Hashtable data) => {
                    if (data.ContainsKey("played_device"))
                    {
                        bool isPlayedDevice = (bool)data["played_device"];
                        if (true == isPlayedDevice)
                        {
                            ShowMigrationAlert();
                            return;
                        }
                    }

                    SetPhase(Phase.WaitingDefaultLoginButtonClick);

                }, OnApiFailed);
        }

        /// <summary>
        /// OK opens the migration input. Cancel falls back to the default login button.
        /// </summary>
        private void ShowMigrationAlert()
        {
            PopupUtil.ShowAlertPopupOKCancel(
                "Login.MigrationAlert",
                () =>
                {
                    OnContinueButtonPressed();
                },
                () =>
                {
                    SetPhase(Phase.WaitingDefaultLoginButtonClick);
                });
        }

        /// <summary>
        /// Only the button is shown. The phase stays in Procceessing until OnLoginButtonPressed's
        /// Kakao callbacks set a new phase.
        /// </summary>
        private void EnableKakaoLoginButton()
        {
            _loginView.SetLoginButtonVisibility(true);
        }

        /// <summary>
        /// The status stays at Procceessing here, so nothing advances until the join or continue
        /// button handler sets a phase.
        /// </summary>
        private void EnableDefaultLoginButton()
        {
            _loginView.SetDefaultLoginButtonVisivility(true);
        }

        /// <summary>
        /// Starts the Kakao login. Success moves to loading the local user, and failure shows the
        /// login button again.
        /// </summary>
        public void OnLoginButtonPressed()
        {
            KakaoManager.Instance.Login(OnKakaoLoginResponse, OnKakaoLoginFailed);
        }

        /// <summary>
        /// In Apple QA mode, the guest button makes an account named "Guest" through join_telreto.
        /// Otherwise it starts the in-game guest session without signing in.
        /// </summary>
        public void OnGuestButtonPressed()
        {
            if (CommonUtil.IsAppleQa())
            {
                _loginView.SetLoginButtonVisibility(false);
                // The nickname is set before the phase change, so the join step runs with "Guest"
                // as the stored nickname.
                ModelManager.Instance.UserDataStorage.RefreshNickname("Guest");
                SetPhase(Phase.LoadingAccountInfo);
            }
            else
            {
                SetPhase(Phase.Guest);
            }
          
        }

        /// <summary>
        /// Entered from the migration alert's OK, or called directly as a button handler.
        /// </summary>
        public void OnContinueButtonPressed()
        {
            SetPhase(Phase.WaitingInputMigrationInfo);
        }

        public void OnJoinButtonPressed()
        {
            SetPhase(Phase.WaitingInputJoinInfo);
        }

        /// <summary>
        /// Opens the join popup prefilled with the last nickname the user typed. The invite code
        /// field is hidden when IsAppleQa is true.
        /// </summary>
        private void InputJoin()
        {
            _loginView.SetDefaultLoginButtonVisivility(false);

            GUIController.Instance.OpenEntityPopup("Popup/LoginPopup/JoinPopupPanel", new KeyCodePairePopupEntityMetaData()
            {
                Title = TextManager.Instance["Login.StableLabels.JoinPopupTitle"],
                Message = TextManager.Instance["Login.StableLabels.JoinNicknameInfo"],
                KeyTitle = TextManager.Instance["Login.StableLabels.JoinNicknameTitle"],
                CodeTitle = TextManager.Instance["Login.StableLabels.JoinInviteCodeTitle"],
                KeyValue = FxRPlayerPrefs.GetString("JoinNickNameInfo"),
                HideCode = CommonUtil.IsAppleQa(),
                OkayActionTypeHashtable = (Hashtable response) =>
                {
                    var nickname = response["key_value"] as string;
                    inviteCode = response["code_value"] as string;
                    // The nickname is saved before validation, so after an invalid-nickname alert
                    // the reopened popup still shows what was typed.
                    FxRPlayerPrefs.SetString("JoinNickNameInfo", nickname);          
                    string invalidNicknameMessage;
                    if (ModelManager.Instance.UserDataStorage.IsValidNickname(nickname, out invalidNicknameMessage))
                    {
                        ModelManager.Instance.UserDataStorage.RefreshNickname(nickname);
                        SetPhase(Phase.LoadingAccountInfo);
                    }
                    else
                    {
                        PopupUtil.ShowAlertPopup(TextManager.Instance["Login.NicknameInvalidChar.Title"], invalidNicknameMessage, () =>
                        {
                            // Re-entering WaitingInputJoinInfo makes Update run InputJoin again,
                            // which reopens the popup.
                            SetPhase(Phase.WaitingInputJoinInfo);
                        });
                    }
                },
                CancelAction = () =>
                {
                    // Cancelling forgets the typed nickname, so the next join popup opens with the
                    // field cleared.
                    FxRPlayerPrefs.DeleteKey("JoinNickNameInfo");
                    SetPhase(Phase.WaitingDefaultLoginButtonClick);
                }
            });
        }

        /// <summary>
        /// Takes a user id and migration code, calls migrate, then migrate_expire with the same id.
        /// On success it clears the saved MigrationCode and logs in through LoadingUserInfo.
        /// </summary>
        private void ShowMigrationInputPopup()
        {
            _loginView.SetDefaultLoginButtonVisivility(false);
            GUIController.Instance.OpenEntityPopup("Popup/LoginPopup/MigrationPopupPanel", new KeyCodePairePopupEntityMetaData()
            {
                Title = TextManager.Instance["Login.StableLabels.MigrationTitle"],
                Message = TextManager.Instance["Login.StableLabels.MigrationInfo"],
                KeyTitle = TextManager.Instance["Login.StableLabels.MigrationIdTitle"],
                CodeTitle = TextManager.Instance["Login.StableLabels.MigrationCodeTitle"],
                OkayActionTypeHashtable = (Hashtable response) =>
                {
                    string userId = response["key_value"] as string;
                    string code = response["code_value"] as string;
                    if (IsValidMigrationInfo(userId, code))
                    {
                        // Commas are stripped from the id, so "1,234,567" is sent as "1234567".
                        // The id is stored in AuthData before the request.
                        userId = userId.Replace(",", string.Empty);
                        ApiManager.Instance.AuthData.Id = userId;                        
                        ApiManager.Instance.CallApi("migrate",
                            new Hashtable() { { "user_id", userId }, { "migration_code", code } },
                            (Hashtable data) =>
                            {
                                ApiManager.Instance.CallApi("migrate_expire",
                                    new Hashtable() { { "user_id", ApiManager.Instance.AuthData.Id } },
                                    (Hashtable data2) =>
                                    {
                                        FxRPlayerPrefs.DeleteKey("MigrationCode");
                                        GUIController.Instance.CloseEntityPopupExceptTooltip();
                                        SetPhase(Phase.LoadingUserInfo);
                                    }, OnApiFailed);
                            },
                            (int err, string msg, Hashtable param) =>
                            {
                                if (err == -7 || err == -150)
                                {

                                    // For -7 and -150 the popup is reopened directly from the
                                    // alert callback without SetPhase, so the phase stays
                                    // WaitingInputMigrationInfo.
                                    PopupUtil.ShowAlertPopupTextKey("Login.MigrationFailedAlert", ShowMigrationInputPopup);
                                }
                                else if (err == -151)
                                {
                                    PopupUtil.ShowAlertPopupTextKey("Login.MigrationExpireAlert", ShowMigrationInputPopup);
                                }
                                else
                                {
                                    ErrorHandleUtil.HandleApiError(err, msg, () =>
                                    {
                                        // Resetting the status reruns WaitingInputMigrationInfo,
                                        // which reopens this popup for another attempt.
                                        _phaseStatus = PhaseStatus.Wait;
                                   
                                    });
                                }
                            });
                    }
                    else
                    {
                        // The alert and the phase change both happen immediately, so the login
                        // button reappears behind the alert.
                        PopupUtil.ShowAlertPopupTextKey("Login.MigrationFailedAlert");
                        SetPhase(Phase.WaitingDefaultLoginButtonClick);
                    }

                },
                CancelAction = () =>
                {
                    SetPhase(Phase.WaitingDefaultLoginButtonClick);
                }
            });
        }

        /// <summary>
        /// Only null values are rejected. Empty strings pass and are left for the server to reject.
        /// </summary>
        private bool IsValidMigrationInfo(string userId, string code)
        {
            if (userId == null || code == null)
            {
                return false;
            }

            return true;
        }

        private void KakaoLogin()
        {
            KakaoManager.Instance.Login(
                OnKakaoLoginResponse,
                OnKakaoLoginFailed);
        }

        /// <summary>
        /// Hides the Kakao button, then loads the local Kakao user on the next frame.
        /// </summary>
        private void OnKakaoLoginResponse(Hashtable result)
        {
            _loginView.SetLoginButtonVisibility(false);
            SetPhase(Phase.LoadingKakaoLocalUser);
            return;
        }

        private void CallKakaoLocalUser()
        {
            PopupUtil.ShowLoadingPopupTextKey("Login.KakaoLocalUserLoading");
            KakaoManager.Instance.LocalUser(OnKakaoLocalUser, OnKakaoLocalUserFailed);
        }

        /// <summary>
        /// Passes the Kakao user_id to StatisticsManager as the user id before the friends list is
        /// loaded.
        /// </summary>
        private void OnKakaoLocalUser(Hashtable hashtable)
        {
            StatisticsManager.Instance.SetUserId(hashtable["user_id"] as string);
            SetPhase(Phase.LoadingKakaoFriends);
            GUIController.Instance.CloseEntityPopupExceptTooltip();
        }

        private void CallkakaoFriends()
        {
            PopupUtil.ShowLoadingPopupTextKey("Login.KakaoFriendsLoading");
            KakaoManager.Instance.Friends(OnKakaoFriends, OnKakaoFailed);
        }

        private void OnKakaoFriends(Hashtable result)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingUserInfo);
        }

        /// <summary>
        /// The update_devid_id flag is 1 only when crypto_check succeeded earlier in this session.
        /// </summary>
        private void CallUserInfoApi()
        {
            var sendParam = new Hashtable()
            {
                { "update_devid_id", isCryptoCheckSuccess ? 1 : 0 }
            };

            ApiManager.Instance.CallApi("login", sendParam, OnUserInfoResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        /// <summary>
        /// Cancels notification 5000, then schedules it again when push is enabled and the cached
        /// local-push config turns dormancy on with a body and a duration. Each login therefore
        /// moves the reminder forward instead of adding another one.
        /// </summary>
        private void OnUserInfoResponse(Hashtable datas)
        {
            
            GUIController.Instance.CloseEntityPopupExceptTooltip();            
            NotificationManager.CancelNotification(5000);            
            var cache = ApiManager.Instance.Cache;
            var settingStorage = ModelManager.Instance.SettingStorage;
            Debug.Log("settingStorage is " + settingStorage);
            if (cache.ContainsKey("config_local_push") && settingStorage != null && settingStorage.Push == true)
            {
                bool dormancy_use = false;

                var localPushInfo = cache["config_local_push"] as Hashtable;
                if (localPushInfo.ContainsKey("dormancy_use"))
                {
                    // Only the exact string "Y" enables the dormancy notice. Any other value, or a
                    // missing key, leaves it off.
                    dormancy_use = (string)localPushInfo["dormancy_use"] == "Y" ? true : false;
                }

                if (dormancy_use && localPushInfo.ContainsKey("dormancy_body") && localPushInfo.ContainsKey("dormancy_duration"))
                {
                    var message = localPushInfo["dormancy_body"] as string;
                    var duration_string = localPushInfo["dormancy_duration"] as string;                    
                    var duration = 0;
                    // A duration that does not parse falls back to 604800 seconds, which is seven
                    // days. For example, "86400" schedules the notice one day from now, while
                    // "abc" schedules it seven days out.
                    if (int.TryParse(duration_string, out duration) == false)
                    {
                        duration = 604800;
                    }

                    var dt = System.DateTime.Now.AddSeconds(duration);

                    NotificationManager.ScheduleNotification(5000, message, dt);
                }
            }

            SetPhase(Phase.CheckingFeverData);
        }

        /// <summary>
        /// Success continues to the misc data. Failure only resets the status, so the level info
        /// request is retried on the next frame.
        /// </summary>
        private void LoadingAdventureLevelData()
        {
            ModelManager.Instance.AdventureLevelStorage.CallLevelInfoApi(
                ()=> 
                {
                    SetPhase(Phase.LoadingUserMiscData);
                },
                ()=> 
                {
                    _phaseStatus = PhaseStatus.Wait;
                }
                ,false);
        }

        /// <summary>
        /// Loads locked items and then party presets. Every success or failure callback leads to
        /// LoadingMercenary, so neither load can block login.
        /// </summary>
        private void LoadingUserMiscData()
        {
            ModelManager.Instance.InventoryStorage.LoadLockedItemList(
                ()=> 
                {
                    ModelManager.Instance.PartyPresetStorage.LoadPartyPresetList(
                        ()=> 
                        {
                            SetPhase(Phase.LoadingMercenary);

                        },
                        ()=> 
                        {
                            SetPhase(Phase.LoadingMercenary);

                        });
                },
                ()=> 
                {
                    SetPhase(Phase.LoadingMercenary);

                });

            
        }

        /// <summary>
        /// Shared by the join, Kakao join and restore responses. It logs both join events and then
        /// sends the login request itself.
        /// </summary>
        private void OnUserJoinResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            StatisticsManager.Instance.LogEventWithParameters("raw_join", new Dictionary<string, string>(){{"join_time", StatisticsManager.GetNowForLog()}});
            StatisticsManager.Instance.LogEventWithParameters("join", new Dictionary<string, string>(){{"join_time", StatisticsManager.GetNowForRangedLog()}});

            // _phase is set without SetPhase and the login call is made directly. The status is
            // left untouched, so the request goes out now instead of on the next frame.
            _phase = Phase.LoadingUserInfo;
            CallUserInfoApi();
        }

        #region FriendListApi
        /// <summary>
        /// Sends the app friend ids copied into an ArrayList under friend_ids. Success continues to
        /// the game friends list.
        /// </summary>
        private void CallFriendListApi()
        {
            List<string> appFriendIds = ModelManager.Instance.FriendsStorage.AppFriendIds;

            Hashtable param = new Hashtable()
            {
                {"friend_ids", new ArrayList(appFriendIds) },
            };

            ApiManager.Instance.CallApi("score_and_friends", param, OnFriendListResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.FriendListLoading");
        }
        #endregion

        #region TelretoGameFriends
        private void CallTelretoGameFriendsApi()
        {
            ApiManager.Instance.CallApi("game_friends", new Hashtable(), OnTelretoFriendsResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.FriendListLoading");
        }

        private void OnTelretoFriendsResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingStoryList);
        }
        #endregion

        #region Storys
        /// <summary>
        /// Uses the locally cached stories when the server hash matches the cached hash. Otherwise
        /// it fetches story_list and saves the new hash together with the data.
        /// </summary>
        private void CallStoryListApi()
        {
            StoryStorage storyStorage = ModelManager.Instance.StoryStorage;

            // Because && short-circuits, the local load is attempted only when the hashes match. A
            // failed local load falls through to the network fetch.
            if(storyStorage.ServerStoryHashCode == storyStorage.CachedStoryHashCode
                && storyStorage.LoadStoryFromLocalCache())
            {
                SetPhase(Phase.LoadingStoryUnlock);
            }
            else
            {
                ApiManager.Instance.CallApi("story_list", null,
                (Hashtable data) =>
                {
                    storyStorage.SaveStoryHashCode(storyStorage.ServerStoryHashCode, data);
                    GUIController.Instance.CloseEntityPopupExceptTooltip();

                    SetPhase(Phase.LoadingStoryUnlock);
                }, OnApiFailed);

                // The loading popup is shown only on the network path. The cache path needs none.
                PopupUtil.ShowLoadingPopupTextKey("Login.StoryList");
            }
        }

        private void CallStoryUnlockApi()
        {
            ApiManager.Instance.CallApi("story_info", null,
                (Hashtable data) =>
                {
                    GUIController.Instance.CloseEntityPopupExceptTooltip();

                    SetPhase(Phase.LoadingTutorialCompletion);
                }, OnApiFailed);

            PopupUtil.ShowLoadingPopupTextKey("Login.StoryList");
        }
        #endregion

        #region MercenaryList
        private void CallMercenaryListApi()
        {
            ApiManager.Instance.CallApi("mercenary", null, OnMercenaryListResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.MercenaryListLoading");
        }

        private void OnMercenaryListResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingFriends);
        }
        #endregion

        #region Join
        /// <summary>
        /// Reached from OnApiFailed when code -7 arrives in a Kakao locale. Its response goes
        /// through OnUserJoinResponse.
        /// </summary>
        private void CallJoinKakaoApi()
        {
            ApiManager.Instance.CallApi("join", null, OnUserJoinResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        /// <summary>
        /// Creates a new account with an empty id and token in the auth block, sending the invite
        /// code or an empty string. Success shows a confirmation and then continues as a join.
        /// </summary>
        private void CallJoinWithoutUserId()
        {
            var sendParam = new Hashtable()
            {
                { "auth",new Hashtable { { "id", string.Empty }, { "token", string.Empty } } },
            };

            if (string.IsNullOrEmpty(inviteCode))
            {
                sendParam["invite_code"] = string.Empty;
            }
            else
            {
                sendParam["invite_code"] = inviteCode; 
            }

            ApiManager.Instance.CallApi("join_telreto", sendParam,
                (Hashtable data) =>
                {
                    GUIController.Instance.CloseEntityPopupExceptTooltip();
                    PopupUtil.ShowAlertPopupTextKey("Login.NicknameSuccess", () =>
                    {
                        OnUserJoinResponse(data);
                    });
                }, (int code, string err, Hashtable param) =>
                {
                    OnApiFailed(code, err, param);
                    // For -53, OnApiFailed's own alert returns to the login button when dismissed.
                    // Every other code returns to the button immediately, after the shared handler
                    // has shown its error.
                    if (code != -53)
                    {
                        SetPhase(Phase.WaitingDefaultLoginButtonClick);
                    }
                });

            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }

        /// <summary>
        /// Offered by OnApiFailed for code -15. Its response is handled like a new join.
        /// </summary>
        private void CallRestoreApi()
        {
            var sendParam = new Hashtable();

            ApiManager.Instance.CallApi("restore", sendParam, OnUserJoinResponse, OnApiFailed);
            PopupUtil.ShowLoadingPopupTextKey("Login.UserInfoLoading");
        }
        #endregion

        #region GlobalRankingApi
        /// <summary>
        /// Sends the nickname and profile image when UserDataStorage exists. Success continues to
        /// the hell ranking.
        /// </summary>
        private void CallGlobalRankingApi()
        {
            Hashtable param = new Hashtable();
            if (ModelManager.Instance.UserDataStorage != null)
            {
                param.Add("nickname", ModelManager.Instance.UserDataStorage.Nickname);
                param.Add("profile_image", ModelManager.Instance.UserDataStorage.ProfileImageUrl);
            }
            ApiManager.Instance.CallApi("global_ranking", param, OnGlobalRankingListResponse, OnApiFailed);

            PopupUtil.ShowLoadingPopupTextKey("Login.GlobalRankingLoading");
        }

        private void OnGlobalRankingListResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingHellRanking);
        }
        #endregion

        #region HellRankingApi
        private void CallHellRankingApi()
        {
            Hashtable param = new Hashtable();
            if (ModelManager.Instance.UserDataStorage != null)
            {
                param.Add("nickname", ModelManager.Instance.UserDataStorage.Nickname);
                param.Add("profile_image", ModelManager.Instance.UserDataStorage.ProfileImageUrl);
            }
            // A failure is routed to the success handler with null data, so the hell ranking can
            // never stop login.
            ApiManager.Instance.CallApi("hell_ranking", param,
                OnHellRankingListResponse, (int code, string msg, Hashtable failParam) =>
                {
                    OnHellRankingListResponse(null);
                });

            PopupUtil.ShowLoadingPopupTextKey("Login.HellRankingLoading");
        }

        private void OnHellRankingListResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingGotchaMileage);
        }

        private void OnFriendListResponse(Hashtable datas)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            SetPhase(Phase.LoadingTelretoFriends);
        }
        #endregion

        #region GotchaMileage
        /// <summary>
        /// No loading popup is shown for this call. The response data is ignored by the handler.
        /// </summary>
        private void CallGotchaMileageApi()
        {
            Hashtable param = new Hashtable();
            if (ModelManager.Instance.UserDataStorage != null)
            {
                param.Add("nickname", ModelManager.Instance.UserDataStorage.Nickname);
                param.Add("profile_image", ModelManager.Instance.UserDataStorage.ProfileImageUrl);
            }

            ApiManager.Instance.CallApi("gotcha_mileage", param, OnMileageResponse, OnApiFailed);
        }

        private void OnMileageResponse(Hashtable datas)
        {
            // Uses the notice list from the gateway only to choose between showing the cached
            // notices and going straight to End.
            if (notices != null && notices.Count > 0)
            {
                _noticeIdx = 0;
                SetPhase(Phase.DisplayingNoticePopup);
            }
            else
            {
                SetPhase(Phase.End);
            }
        }
        #endregion

        /// <summary>
        /// Reports the completed CPI action and marks the user as a logged-in member. It opens the
        /// opening page until the in-game tutorial is complete, and the main page after that.
        /// </summary>
        private void ReplaceSceneToMain()
        {
            CPIManager.Instance.ActionCompleted();

            if (ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.isGuest = false;
                ModelManager.Instance.UserDataStorage.IsLogined = true;
            }
            
            if(!TutorialManager.Instance.IsIngameTutorialCompleted())
            {
                GUIController.Instance.OpenEntityPage("Page/Opening/OpeningPanel", null);
            }
            else
            {
                GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", null);
            }
            
        }

        /// <summary>
        /// Fades out and loads the in-game scene directly. The user is marked as a guest, and the
        /// logged-in flag is not touched.
        /// </summary>
        private void ReplaceSceneForGuest()
        {
            GUIController.Instance.ShowFadeOutImmediate();
            SceneLoadManager.Instance.LoadInGame();
            if (ModelManager.Instance.UserDataStorage != null)
            {
                ModelManager.Instance.UserDataStorage.isGuest = true;
            }
        }

        /// <summary>
        /// Used for the Kakao friends request. Dismissing the error resets the status so the same
        /// phase is retried.
        /// </summary>
        private void OnKakaoFailed(Error error)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            ErrorHandleUtil.HandleKakakaoError(error, () =>
            {
                _phaseStatus = PhaseStatus.Wait;
            });
        }

        /// <summary>
        /// Sets the fields directly, which is equivalent to SetPhase(WaitingKakaoLoginButtonClick):
        /// the login button is shown again on the next frame.
        /// </summary>
        private void OnKakaoLocalUserFailed(Plugins.KakaoGameCenter.Error error)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            _phase = Phase.WaitingKakaoLoginButtonClick;
            _phaseStatus = PhaseStatus.Wait;
        }

        private void OnKakaoLoginFailed(Plugins.KakaoGameCenter.Error error)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            _phase = Phase.WaitingKakaoLoginButtonClick;
            _phaseStatus = PhaseStatus.Wait;
        }

        /// <summary>
        /// Shared API failure handler. Handled codes are -7, -15, -16, -3 and -53. Any other code
        /// shows the generic error and then retries the current phase by resetting the status.
        /// </summary>
        private void OnApiFailed(int code, string msg, Hashtable param)
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            // With a Kakao locale, code -7 leads to a Kakao join. Otherwise the user goes back to
            // the default login button.
            if (code == -7)
            {
                if (IsKakaoUsedLocale())
                {
                    CallJoinKakaoApi();
                }
                else
                {
                    SetPhase(Phase.WaitingDefaultLoginButtonClick);
                }
                
                return;
            }
            else if (code == -15)
            {
                // OK calls the restore API. Cancel unregisters the Kakao account and shows a
                // farewell alert.
                PopupUtil.ShowAlertPopupOKCancel("Login.Restore", () =>
                {
                   CallRestoreApi();
               }, ()=> 
               {
                    // The delegate is declared as null first so that the lambda can refer to
                    // itself. Each Kakao error is handled and then the unregister call is retried
                    // once the error is dismissed.
                    System.Action kakaoUnregister = null;
                    kakaoUnregister = () 
                    =>
                    {
                        KakaoManager.Instance.Unregister(
                       // disconnection success
                       (Hashtable result) =>
                       {
                           // After the farewell alert no phase is set, so the flow stays where it
                           // is.
                           PopupUtil.ShowAlertPopupTextKey("Login.SeeYou");
                       },
                       // disconnection failure
                       (Error error) =>
                       {
                           ErrorHandleUtil.HandleKakakaoError(error, ()=> 
                           {
                               if (null != kakaoUnregister)
                               {
                                   kakaoUnregister();
                               }
                           });
                       });
                    };

                    kakaoUnregister();
               });

                return;
            }
            else if (code == -16)
            {
                // Unlike the generic case, this passes the failure param to the error handler
                // before retrying the phase.
                ErrorHandleUtil.HandleApiError(code, msg, 
                param, ()=> {
                     _phaseStatus = PhaseStatus.Wait;
                });

                return;
            }
            else if(code == -3)
            {
                // Kakao locales get the generic error and a retry. Other locales get the
                // authentication-failed alert, which does not retry.
                if(LocalizationManager.Instance.UseKakaoLocale())
                {
                    ErrorHandleUtil.HandleApiError(code, msg, ()=>  { _phaseStatus = PhaseStatus.Wait; });
                }
                else
                {
                    ShowAuthenticationFailedAlert();
                }

                return;
            }
            else if(code == -53)
            {
                PopupUtil.ShowAlertPopupTextKey("Login.InvalideInviteCode", ()=> 
                {
                    SetPhase(Phase.WaitingDefaultLoginButtonClick);
                });
                return;
            }

            ErrorHandleUtil.HandleApiError(code, msg, () => {
                _phaseStatus = PhaseStatus.Wait;
            });
        }

        /// <summary>
        /// The first button hands this method to ShowLogout as its callback. The second opens
        /// customer support.
        /// </summary>
        private void ShowAuthenticationFailedAlert()
        {
            PopupUtil.ShowTextButtonAlertPopupTextKey("Error.AuthenticationFailedLogin", 
            TextManager.Instance["Error.AuthenticationFailedLogin.LogoutButton"], TextManager.Instance["Error.AuthenticationFailedLogin.CsButton"],
                ()=> {
                    CommonUtil.ShowLogout(ShowAuthenticationFailedAlert);
                },()=> {
                    OpenURLUtil.OpenCs();
                });
        }

        /// <summary>
        /// Every normal transition goes through this method. Setting the status to Wait makes
        /// Update run the new phase on its next frame, not inside the caller.
        /// </summary>
        private void SetPhase(Phase phase)
        {
            _phase = phase;
            _phaseStatus = PhaseStatus.Wait;
        }

        /// <summary>
        /// Only the Japanese locale fetches tutorial_info and refreshes tutorial completion from
        /// it. Other locales go straight to the global ranking.
        /// </summary>
        private void CallTutorialClearApi()
        {
            if( LocalizationManager.Instance.IsLocaleType(LocaleType.ja_JP))
            {
                ApiManager.Instance.CallApi("tutorial_info", null,
                (Hashtable data) =>
                {
                    TutorialManager.Instance.RefreshTutorialCompletion(data);

                    SetPhase(Phase.LoadingGlobalRanking);
                }, OnApiFailed);
            }
            else
            {
                SetPhase(Phase.LoadingGlobalRanking);
            }
        }
    }
}
