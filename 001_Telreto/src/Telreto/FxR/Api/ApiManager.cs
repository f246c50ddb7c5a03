using System;
using System.Collections;
using UnityEngine;
using Telreto.FxR.Locale;
using Telreto.FxR.Common;

namespace Telreto.FxR.Api
{
	/// <summary>
	/// Api manager.
	/// </summary>
	public class ApiManager : MonoBehaviour {

		// Constants
		public const int STATUS_WWW_ERROR = 1;	// has no relation with server
		public const int STATUS_SUCCEED = 0;
		
		public const int STATUS_VERSION_ERROR = -1;
		public const int STATUS_DB_ERROR = -2;
		public const int STATUS_INVALID_AUTH = -3;
		public const int STATUS_INVALID_REQUEST = -4;
		public const int STATUS_INVITED_USER = -5;	// Invited but not finished tutorial
		public const int STATUS_REGISTERED_USER = -6;	// finished tutorial
		public const int STATUS_NO_USER = -7;
		public const int STATUS_NOT_ENOUGH_ERROR = -8;
		public const int STATUS_INVENTORY_FULL = -9;
		public const int STATUS_INVALID_PLATFORM = -10;
		public const int STATUS_INVALID_USER = -11;	// multi device login
		public const int STATUS_MAILBOX_FULL = -12;
		public const int STATUS_MAILBOX_NEAR_FULL = -14;
		public const int STATUS_UNREGISTERED_USER = -15;	// no user data found
		public const int STATUS_BANNED_USER = -16;
		public const int STATUS_GAME_FRIEND_ALREADY_REQUEST = -17;
		public const int STATUS_GAME_FRIEND_FULL = -18;
		public const int STATUS_GAME_FRIEND_REQUEST_FULL = -19;
		public const int STATUS_PRODUCT_MODIFIED = -20;
		public const int STATUS_GAME_FRIEND_REQUEST_UNKNOWN = -21;
		public const int STATUS_GAME_FRIEND_CANNOT_BE_ME = -22;
		public const int STATUS_TARGET_GAME_FRIEND_FULL = -23;
		public const int STATUS_STORY_DUE_OVER = -24;
		public const int STATUS_INVALID_COUPON = -25;
		public const int STATUS_GAME_FRIEND_REMOVE_OVER = -26;
		public const int STATUS_INVENTORY_NEAR_FULL = -30;
		public const int STATUS_DUPLICATE_PAYMENT = -50;

		public const int STATUS_GAME_ID_ERROR = -100;
		public const int STATUS_RECEIVED_AWARD = -110;
		public const int STATUS_RECEIVED_TYPE_OF_COUPON = -120;
		public const int STATUS_INVALID_SOCIAL_CODE = -52;
		public const int STATUS_INVALID_INVITE_CODE = -53;
		public const int STATUS_MIGRATION_INVALID_INPUT = -150;
		public const int STATUS_MIGRATION_EXPIRE = -151;
		public const int STATUS_INVALID_CRYPTO = -160;
		public const int STATUS_SEARCHED_TOO_MANY = -161;

		public const int STATUS_MAINTENANCE = -500;	// no relation with server
		public const int STATUS_UNKNOWN_ERROR = -1000;	// no relation with server

		// STATUS Callback
		public delegate void OnFailed(int errorCode, string errorMessage, Hashtable param);
		public delegate void OnResponse(Hashtable datas);

		// Singletone
		// -----------------------------------------------------
		private static bool didFindBefore = false;
		private static ApiManager instance;
		protected static string lookupName = "ApiManager";
		
		public static ApiManager Instance
		{
			get
			{
				if (instance == null && didFindBefore == false)
				{
					instance = GameObject.Find(lookupName)?.GetComponent<ApiManager>();
					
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
		// Singletone
		// -----------------------------------------------------

		// members

		[SerializeField] private Telreto.HttpUtil.ApiServerConnector _serverConnector;
		[SerializeField] private MemoryKeyValueCache _cache;
		[SerializeField] private AuthData _authData = new AuthData();
		[SerializeField] private CommandHandler _commandHandler;

		[SerializeField] private string _defaultServerUrl = "http://api-server.example";
		// public property

		public string DefaultServerUrl { get { return _defaultServerUrl; } set { _defaultServerUrl = value; } }
		
		public Telreto.HttpUtil.ApiServerConnector ServerConnector { get { return _serverConnector; } }
		public MemoryKeyValueCache Cache { get { return _cache; } }

		public AuthData AuthData { get { return _authData; } }

		public void CallApi(string apiPath, Hashtable request, OnResponse onResponse, OnFailed onFailed)
		{
			Hashtable finalRequest = MakeDefaultRequest();

			if (request != null)
			{
				foreach (var key in request.Keys)
				{
					finalRequest[key] = request[key];
				}
			}

			Telreto.HttpUtil.ApiServerConnector.OnResponse resCallback = (Hashtable response) =>
			{
				// handle command
				Hashtable common = response["common"] as Hashtable;
				if (common != null)
				{
					Hashtable command = common["command"] as Hashtable;

					if (command != null)
					{
						_commandHandler.HandleCommand(command);
					}
				}


				Hashtable changes = response["data"] as Hashtable;
				ArrayList deleted = response["del"] as ArrayList;
				Hashtable update = response["update"] as Hashtable;
				_cache.Apply(changes, update, deleted);
				
				if (onResponse != null)
				{
					onResponse(changes);
				}
			};

			Telreto.HttpUtil.ApiServerConnector.OnFailed failCallBack = (int code, string message, Hashtable param) =>
			{
				// 接続エラーの時API失敗大阪サーバステータスを確認し、
				// メンテ時のみごめんねメッセージを表示する
				if (code == STATUS_WWW_ERROR && LocalizationManager.Instance.LocaleType == LocaleType.ja_JP)
				{
					CallServerStatus(() =>
					{
						Application.OpenURL("http://notice.example/fr2/app/notice/");
					},
					()=>{
						if(onFailed != null)
						{
							onFailed(code, message, param);
						}
					});
				}
				else if(onFailed != null)
				{
					onFailed(code, message, param);
				}

				if(TutorialManager.Instance != null)
				{
					TutorialManager.Instance.OnApiFailed();
				}

			};
			string fullUrl = MakeFullUrl(apiPath);
			ServerConnector.CallApi(fullUrl, finalRequest, resCallback, failCallBack);
			
			
		}

		private void CallServerStatus(Action onShutdown, Action onFailed)
		{
			string url = "http://status.example/fr2/server_status?device=";
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				url += "iOS";
			}
			else
			{
				url += "Android";
			}

			Debug.Log("API SERVER STAUS:" + url);

			Telreto.HttpUtil.HttpConnector con = ServerConnector.HttpConnector;
			con.LoadUrl(url, (string data) =>
			{
				Debug.Log(data);
				Hashtable serverStatus = MiniJSON.jsonDecode(data) as Hashtable;
				Hashtable ios = serverStatus["iOS"] as Hashtable;
				Hashtable android = serverStatus["Android"] as Hashtable;
				
				bool isMaintenance = false;
				if(ios != null)
				{
					if((double)ios["status"] == 0)
					{
						isMaintenance = true;
					}
				}
				else if(android != null)
				{
					if((double)android["status"] == 0)
					{
						isMaintenance = true;
					}
				}


				if(isMaintenance)
				{
					if(onShutdown != null)
					{
						onShutdown();
					}
				}
				else
				{
					if(onFailed != null)
					{
						onFailed();
					}
				}
			}, (string error) =>
			{
				if(onFailed != null)
				{
					onFailed();
				}
			});
		}

		public void RegisterToSession(MemoryKeyValueCache.DataChanged dataChanged, System.Collections.Generic.List<string> subscriptionItems)
		{
			_cache.Register(dataChanged, subscriptionItems);
		}

		public void UnregisterFromSession(MemoryKeyValueCache.DataChanged dataChanged)
		{
			_cache.Unregister(dataChanged);
		}

		string MakeFullUrl(string apiPath)
		{
			string overrideServer = _cache["server"] as string;
			if (overrideServer == null)
			{
				overrideServer = _defaultServerUrl;
			}
			return overrideServer + "/api/" + apiPath;
		}

		Hashtable MakeDefaultRequest()
		{
			ModelManager model = ModelManager.Instance;

			if (model == null)
			{
				return null;
			}

			SettingStorage setting = model.SettingStorage;

			if (setting == null)
			{
				return null;
			}

			Hashtable request = new Hashtable
			{
				{"auth", new Hashtable
					{
						{"id", _authData.Id != null ? _authData.Id : string.Empty},
						{"token", _authData.Token != null ? _authData.Token : string.Empty}
					}
				},
				{"version", new Hashtable
					{
						{"client", setting.Version.Client},
						{"content", setting.Version.PlainText},
						{"platform", setting.Version.Platform}, 
						{"market", setting.Version.Market}, 
						{"os_ver", setting.Version.Os_ver}
					}
				},
				{"mode", setting.Mode},
				{"locale", LocalizationManager.Instance.LocaleType.ToString()},
				{"device_id", SystemInfo.deviceUniqueIdentifier},
				{"user_did", Util.FxRPlayerPrefs.GetString("udid")}
			};

			Hashtable cache = request;
			if(_cache["cache"] != null)
			{
				cache["cache"] = _cache["cache"];
			}

			return cache;
		}

		void Awake()
		{
			// alloc here to accept add component in gameobject

			if (_serverConnector == null)
			{
				_serverConnector = gameObject.AddComponent<Telreto.HttpUtil.ApiServerConnector>();
			}

			_serverConnector.Initialize();
	        gameObject.name = lookupName;

			// keep across scene loads
			DontDestroyOnLoad(this);
		}

		private static string ReturnMacAddress()
		{
			string macAddress = string.Empty;
			#if UNITY_ANDROID
			// Create a Java class object with specific name
			using (AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				// Create Android current activity object
				using (AndroidJavaObject joActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					// Get wifi service object
					AndroidJavaObject joWifiService = joActivity.Call<AndroidJavaObject>("getSystemService", "wifi");
					// Get connection info object
					AndroidJavaObject joWifiInformation = joWifiService.Call<AndroidJavaObject>("getConnectionInfo");
					// Return the mac address from the connection info object
					macAddress = joWifiInformation.Call<string>("getMacAddress");
				}
			}
			#endif
			return macAddress;
		}
	}
}
