#if !UNITY_WEBPLAYER

using UnityEngine;
using Telreto.Plugins.KakaoGameCenter;
using Telreto.FxR.Common;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
    public class KakaoManager : MonoBehaviour
    {
        [SerializeField]
        private MemoryKeyValueCache _cache;
        public MemoryKeyValueCache Cache { get { return _cache; } }

        private static bool didFindBefore;

        private static KakaoManager instance;
        protected static string lookupName = "KakaoManager";

        public string ClientId;
        public string ClientSecret;
        public string RedirectUrl;

        public static KakaoManager Instance
        {
            get
            {
                if (instance == null && !didFindBefore)
                {
                    GameObject goToFind = GameObject.Find(lookupName);
                    if (goToFind != null)
                    {
                        instance = goToFind.GetComponent<KakaoManager>();
                    }
                    else
                    { // the lookup failed
                        return null;
                    }
                    if (instance == null)
                    {
                        Debug.Log("Couldn't find GameObject: " + lookupName);
                    }
                    didFindBefore = true;
                    return instance;
                }
                else
                {
                    return instance;
                }
            }
        }

        public string AccessToken
        {
            get
            {
                return Kakao.Instance.AccessToken;
            }
        }

        public string RefreshToken
        {
            get
            {
                return Kakao.Instance.RefreshToken;
            }
        }

        public string OldUser
        {
            get
            {
                return Kakao.Instance.OldUser;
            }
        }

        public bool HasToken
        {
            get
            {
                return Kakao.Instance.HasToken;
            }
        }

        public bool IsGuestLoggedOn
        {
            get
            {
                return Kakao.Instance.IsGuestLoggedOn;
            }
        }

        public string PushToken
        {
            get
            {
                return Kakao.Instance.GetPushToken;
            }
        }

        public bool IsPushAlert
        {
            get
            {
                return Kakao.Instance.IsPushAlert;
            }
        }

        private string LocalAccessToken
        {
            get
            {
                if (FxRPlayerPrefs.HasKey("accessToken") && FxRPlayerPrefs.CheckDecrytableAndDestroyIfCorrupted("accessToken"))
                {
                    return FxRPlayerPrefs.GetString("accessToken", true);
                }
                else
                {
                    return string.Empty;
                }
            }

            set
            {
                if (value != null)
                {
                    FxRPlayerPrefs.SetString("accessToken", value, true);
                }
            }
        }

        private string LocalRefreshToken
        {
            get
            {
                if (FxRPlayerPrefs.HasKey("refreshToken") && FxRPlayerPrefs.CheckDecrytableAndDestroyIfCorrupted("refreshToken"))
                {
                    return FxRPlayerPrefs.GetString("refreshToken", true);
                }
                else
                {
                    return string.Empty;
                }
            }

            set
            {
                if (value != null)
                {
                    FxRPlayerPrefs.SetString("refreshToken", value, true);
                }
            }
        }

        public void ClearTokens()
        {
            LocalAccessToken = string.Empty;
            LocalRefreshToken = string.Empty;
        }

        public void Login(Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.Login(MakeOnResponse(onResponse), onFailed);
        }

        public void GuestLogin(Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.GuestLogin(MakeOnResponse(onResponse), onFailed);
        }

        public void Logout(Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.Logout(MakeOnResponse(onResponse), onFailed);
        }

        public void Unregister(Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.Unregister(MakeOnResponse(onResponse), onFailed);
        }

        public void LocalUser(Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.LocalUser(MakeOnResponse(onResponse), onFailed);
        }

        public void Friends(Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.Friends(MakeOnResponse(onResponse), onFailed);
        }

        public void SendKakaoMessage(string receiverId, string chatToken, string message, string executeUrl, Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.SendKakaoMessage(receiverId, chatToken, message, executeUrl, MakeOnResponse(onResponse), onFailed);
        }

        public void ClearRegisteration()
        {
            Kakao.Instance.ClearRegistration();
        }

        //Always success
        public void SendPaymentInfo(string platform, float price, string currency, Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            if(onResponse != null){
                onResponse(null);
            }
        }

        public void RegisterPush(string token, Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.RegisterPush(token, onResponse, onFailed);
        }

        public void SetPushAlert(bool pushAlert, Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.SetPushAlert(pushAlert, onResponse, onFailed);
        }

        public void GetPushInfo(Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.GetPushInfo(onResponse, onFailed);
        }

        public void SendPush(string id, string message, Kakao.OnResponse onResponse, Kakao.OnFailed onFailed)
        {
            Kakao.Instance.SendPush(id, message, onResponse, onFailed);
        }

        void Awake()
        {
            Kakao.Instance.Init(ClientId, ClientSecret, RedirectUrl, LocalAccessToken, LocalRefreshToken);
            Telreto.FxR.Api.ApiManager.Instance.AuthData.Token = LocalAccessToken;

            Kakao.Instance.TokenChangedEvent += (accessToken, refreshToken) =>
            {
                LocalAccessToken = accessToken;
                LocalRefreshToken = refreshToken;
                Telreto.FxR.Api.ApiManager.Instance.AuthData.Token = accessToken;
            };
        }

        private Kakao.OnResponse MakeOnResponse(Kakao.OnResponse onResponse)
        {
            return result =>
            {
                _cache.Apply(result);
                onResponse(result);
            };
        }
    }
}

#endif
