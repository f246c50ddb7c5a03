/*
 * Stands in for the device binding inside the editor and answers each request at once from fields
 * set in the Inspector. KakaoBindingFactory picks it when a scene object carries LookupName.
 * Replies are wrapped as an {id, result} JSON string and delivered with SendMessage to the scene
 * object named "Kakao", whose InvokeOnResponse finds the callbacks by id. Login, guest login,
 * logout and unregister also send a token-changed JSON. Init can take the local user and access
 * token from a JSON test asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.Plugins.KakaoGameCenter
{
	// Mock 모듈은 에디터에서 구동될 예정이다.
	public class EditorBinding : MonoBehaviour, IKakaoBinding
	{
		/// <summary>
		/// Name of the scene object whose presence makes KakaoBindingFactory choose this mock over
		/// the device binding.
		/// </summary>
		public const string LookupName = "KakaoEditorBinding";
		
		/// <summary>
		/// Must be assigned before Init, since GetTestIdInfo reads its text unconditionally.
		/// </summary>
		[SerializeField]
		private TextAsset testJson;

		[Serializable]
		public class User {
			
			public string UserId;
			public string NickName;
			public string ProfileImageUrl;
			public bool MessageBlocked;
			
			/// <summary>
			/// Both nickname and friend_nickname carry NickName, so one user record serves both
			/// local-user and friend replies.
			/// </summary>
			public Hashtable ToHashtable() {
				Hashtable userHashtable  = new Hashtable() {
					{ "user_id", UserId },
					{ "nickname", NickName },
					{ "friend_nickname", NickName },
					{ "profile_image_url", ProfileImageUrl },
					{ "message_blocked", MessageBlocked }
				};
				
				return userHashtable;
			}
		}
		
		[SerializeField]
		private User _localUser;

		[SerializeField]
		private bool _isGuestLoggedOn;
		
		[SerializeField]
		private string _accessToken = string.Empty;
		
		[SerializeField]
		private string _refreshToken = string.Empty;
		
		[SerializeField]
		private string _olderUser = string.Empty;
		
		[SerializeField]
		private bool _hasToken;
		
		[SerializeField]
		private List<User> _appFriends = new List<User> {};
		
		[SerializeField]
		private List<User> _friends = new List<User> {};
		
		/// <summary>
		/// Tokens handed out by Login and GuestLogin; Init can overwrite the access one from the
		/// test asset.
		/// </summary>
		[SerializeField]
		private string _dummyAccessToken = "test";
		
		[SerializeField]
		private string _dummyRefreshToken = "test";
		
		[SerializeField]
		private string _getPushToken = "testPush";
		
		[SerializeField]
		private bool _isPushAlert;
		

		public string AccessToken {
			get {
				return _accessToken;
			}
		}

		public string RefreshToken {
			get {
				return _refreshToken;
			}
		}

		public string OldUser {
			get {
				return _olderUser;
			}
		}

		public bool HasToken {
			get {
				return _hasToken;
			}
		}

		public bool IsGuestLoggedOn {
			get { return _isGuestLoggedOn; }
		}
		
		public bool IsPushAlert {
			get {
				return _isPushAlert;
			}
		}
		
		public void RegisterPush (bool force)
		{
		}
		
		public string GetPushToken {
			get { return _getPushToken; }
		}

		public void Init (string clientId, string clientSecret, string redirectUrl, string accessToken, string refreshToken)
		{
			// These tokens survive only when the asset has no test_current_userid entry. Otherwise
			// the access token is replaced below, and the refresh token stays.
			_accessToken = accessToken;
			_refreshToken = refreshToken;

			var idInfo = GetTestIdInfo("test_current_userid");
			
			if( idInfo != null )
			{
				// The entry must contain user_id and access_token. ToString accepts either a
				// string or a numeric JSON value.
				_localUser.UserId = idInfo["user_id"].ToString();
				_accessToken = idInfo["access_token"].ToString();
				// Storing it as the dummy token as well makes later Login and GuestLogin calls
				// hand out this same token.
				_dummyAccessToken = idInfo["access_token"].ToString();
				if( idInfo.ContainsKey("nickname") == true)
				{
					_localUser.NickName = idInfo["nickname"].ToString();
				}
				else
				{
					// Without a nickname, the user id doubles as the nickname.
					_localUser.NickName = _localUser.UserId;
				}
			}
		}
		
		public void Login (long delegateId)
		{
			_accessToken = _dummyAccessToken;
			_refreshToken = _dummyRefreshToken;

			// SendMessage runs the receiver immediately, so the caller's callback fires here. It
			// therefore still reads the previous IsGuestLoggedOn value, because the flag is only
			// set at the end.
			InvokeOnResponse(delegateId, new Hashtable());
			InvokeTokenChanged(_accessToken, _refreshToken);

			_isGuestLoggedOn = false;
		}
		
		public void GuestLogin(long delegateId){
			_accessToken = _dummyAccessToken;
			_refreshToken = _dummyRefreshToken;
			
			InvokeOnResponse(delegateId, new Hashtable());
			InvokeTokenChanged(_accessToken, _refreshToken);
			
			_isGuestLoggedOn = true;
		}

		public void Logout (long delegateId)
		{
			// Logout and Unregister behave identically here: both report an empty token pair and
			// leave the guest flag as it was.
			_accessToken = string.Empty;
			_refreshToken = string.Empty;

			InvokeOnResponse(delegateId, new Hashtable());
			InvokeTokenChanged(_accessToken, _refreshToken);
		}

		public void Unregister (long delegateId)
		{
			_accessToken = string.Empty;
			_refreshToken = string.Empty;

			InvokeOnResponse(delegateId, new Hashtable());
			InvokeTokenChanged(_accessToken, _refreshToken);
		}

		public void LocalUser (long delegateId)
		{
			InvokeOnResponse(delegateId, _localUser.ToHashtable());
		}

		public void Friends (long delegateId)
		{
			// Each list becomes an ArrayList of user tables, and friends_count is their sum. For
			// example, 2 app friends and 3 others give 5.
			ArrayList appFriends = new ArrayList(_appFriends.Count);
			foreach (User user in _appFriends) {
				appFriends.Add(user.ToHashtable());
			}
			
			ArrayList friends = new ArrayList(_friends.Count);
			foreach (User user in _friends) {
				friends.Add(user.ToHashtable());
			}

			Hashtable result = new Hashtable () { 
				{ "friends_count", _appFriends.Count + _friends.Count},
				{ "app_friends_info", appFriends },
				{ "friends_info", friends } };
			
			InvokeOnResponse(delegateId, result);
		}

		public void SendMessage (string receiverId, string chatTokenId, string message, string executeUrl, long delegateId)
		{
			// Every message is accepted with an empty result; nothing is checked or stored.
			InvokeOnResponse(delegateId, new Hashtable());
		}
		
		public void ClearRegisteration ()
		{
		}

		public void SendPaymentInfo (string platform, float price, string currency, long delegateId)
		{
			Hashtable result = new Hashtable();
			
			InvokeOnResponse(delegateId, result);
		}
		
		// #06. 푸시 등록
		public void RegisterPush (string token, long delegateId)
		{
			Hashtable result = new Hashtable();
			
			InvokeOnResponse(delegateId, result);
		}
		
		// #09. 푸시 알럿 설정
		public void SetPushAlert (bool pushAlert, long delegateId)
		{
			// Echoes the requested value but leaves _isPushAlert unchanged, so IsPushAlert keeps
			// its Inspector value.
			Hashtable result = new Hashtable() {
				{ "pushAlert", pushAlert }
			};
			
			InvokeOnResponse(delegateId, result);
		}
		
		// #11. 푸시 설정 정보 가져오기
		public void GetPushInfo (long delegateId)
		{
			Hashtable result = new Hashtable();
			
			InvokeOnResponse(delegateId, result);
		}
		
		// #12. 푸시 보내기
		public void SendPush (string id, string message, long delegateId)
		{
			Hashtable result = new Hashtable();
			
			InvokeOnResponse(delegateId, result);
		}

		/// <summary>
		/// Builds the envelope that Kakao.InvokeOnResponse decodes. Because delivery is
		/// synchronous, the registered callback runs and is removed before this method returns.
		/// </summary>
		private void InvokeOnResponse (long id, Hashtable result)
		{
			Hashtable command = new Hashtable () { 
				{ "id", id }, 
				{ "result", result } };

			string json = MiniJSON.jsonEncode(command);

			GameObject.Find ("Kakao").SendMessage ("InvokeOnResponse", json);
		}

		private void InvokeTokenChanged (string accessToken, string refreshToken)
		{
			Hashtable result = new Hashtable () {
				{ "accessToken", accessToken },
				{ "refreshToken", refreshToken }
			};

			string json = MiniJSON.jsonEncode (result);
			GameObject.Find ("Kakao").SendMessage ("InvokeTokenChangedEvent", json);
		}
		
		/// <summary>
		/// Returns null when the asset text is not a JSON object, lacks the key, or maps the key to
		/// something that is not an object.
		/// </summary>
		private Hashtable GetTestIdInfo(string id)
	    {
			Hashtable ht = MiniJSON.jsonDecode( testJson.text ) as Hashtable;
			
			if( ht == null ) return null;
			
			if( ht.Contains(id) )
			{
				return ht[id] as Hashtable;
			}
			
			return null;
	    }
	}
	
}
