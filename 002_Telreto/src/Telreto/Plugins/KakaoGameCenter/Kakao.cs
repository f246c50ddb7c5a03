/*
 * Keeps one persistent scene object that fronts the platform binding chosen in Init, turning
 * callback-based calls into id-based ones. Each request stores its success and failure delegates
 * under a fresh id from RegisterDelegate and passes only that id to the binding. Replies come back
 * as JSON strings to InvokeOnResponse or InvokeOnFailed, which run the matching delegate and then
 * drop both entries for that id. InvokeTokenChangedEvent relays token updates to TokenChangedEvent
 * subscribers. Init must come before any property or request, since all of them go through
 * _kakaoBinding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Telreto.Plugins.KakaoGameCenter
{
	public class Kakao : MonoBehaviour
	{
		#region Delegates

		public delegate void OnResponse(Hashtable result);
		public delegate void OnFailed(Error error);

		#endregion
		
		public const string LookupName = "Kakao";

		/// <summary>
		/// Last id handed out. Ids start at 1 and grow by one per request, so within a session none
		/// is handed out twice.
		/// </summary>
		private long _callbackCount = 0;
		private IKakaoBinding _kakaoBinding;
		/// <summary>
		/// Pending callbacks keyed by request id. An id sits in either table, both or neither,
		/// depending on which delegates were non-null.
		/// </summary>
		private Dictionary<long, OnResponse> onResponseTable = new Dictionary<long, OnResponse>();
		private Dictionary<long, OnFailed> onFailedTable = new Dictionary<long, OnFailed>();
		
		// forinternal use.
		private static Kakao _instance = null;
		
		/// <summary>
		/// Reuses a scene object named Kakao if one exists, and otherwise creates one with this
		/// component. EditorBinding also finds that name when it delivers replies.
		/// </summary>
		public static Kakao Instance {
			get {
				if( _instance == null )
				{
					var go = GameObject.Find( LookupName );
					
					if( go == null )
					{
						go = new GameObject(LookupName);
						go.AddComponent<Kakao>();
					}
					
					_instance = go.GetComponent<Kakao>();
					
				}
				return _instance;
			}
		}
		
		public event Action<string,string> TokenChangedEvent;
		protected virtual void OnTokenChangedEvent (string accessToken, string refreshToken) {
			// Copying to a local keeps an unsubscribe between the check and the call from leaving
			// a null handler.
			var handler = TokenChangedEvent;
			if (handler != null) handler (accessToken, refreshToken);
		}

		public string AccessToken {
			get { return _kakaoBinding.AccessToken; }
		}

		public string RefreshToken {
			get { return _kakaoBinding.RefreshToken; }
		}
		
		public string OldUser{
			get { return _kakaoBinding.OldUser; }
		}

		public bool HasToken {
			get { return _kakaoBinding.HasToken; }
		}
		
		public bool IsGuestLoggedOn {
			get { return _kakaoBinding.IsGuestLoggedOn; }
		}

		public string GetPushToken {
			get { return _kakaoBinding.GetPushToken; }
		}
		
		public bool IsPushAlert {
			get {
				return _kakaoBinding.IsPushAlert;
			}
		}
		

		public void Awake ()
		{
			// Keeps the object, and with it the pending callback tables, alive across scene loads.
			DontDestroyOnLoad (this);
		}

		public void Init (string clientId, string clientSecret, string redirectUrl, string accessToken, string refreshToken)
		{
			// A second Init asks the factory again and initialises whichever binding it now
			// returns.
			_kakaoBinding = KakaoBindingFactory.GetKakaoBinding ();
			_kakaoBinding.Init (clientId, clientSecret, redirectUrl, accessToken, refreshToken);
		}
		
		#region #02. 로그인

		public void Login (OnResponse onResponse, OnFailed onFailed)
		{
			// The id must be registered before the binding is called, because the editor binding
			// replies synchronously inside this call.
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.Login (delegateId);
		}
		
		public void GuestLogin (OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.GuestLogin (delegateId);
		}
		#endregion
		
		#region #03. 로그아웃

		public void Logout (OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.Logout (delegateId);
		}

		#endregion
		
		#region #04. 계정 탈퇴

		public void Unregister (OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.Unregister (delegateId);
		}

		#endregion
		
		#region #08. 카카오톡 사용자 정보 요청

		public void LocalUser (OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.LocalUser (delegateId);
		}

		#endregion

		#region #09. 친구 목록 얻기

		public void Friends (OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.Friends (delegateId);
		}

		#endregion
		
		#region #10. 카카오톡 메시지 보내기

		public void SendKakaoMessage (string receiverId, string chatTokenId, string message, string executeUrl, OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.SendMessage (receiverId, chatTokenId, message, executeUrl, delegateId);
		}

		#endregion
		
		#region #11. 등록 해제

		/// <summary>
		/// No delegate is registered; the call goes straight to the binding.
		/// </summary>
		public void ClearRegistration () {
			_kakaoBinding.ClearRegisteration ();
		}
		#endregion
		
		[Obsolete]
		public void SendPaymentInfo (string platform, float price, string currency, OnResponse onResponse, OnFailed onFailed) {}

		#region #14. 푸시 등록

		public void RegisterPush (string token, OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.RegisterPush(token, delegateId);
		}
		#endregion
		
		#region #16. 푸시 알럿 설정

		public void SetPushAlert (bool pushAlert, OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.SetPushAlert(pushAlert, delegateId);
		}
		#endregion
		
		#region #17. 푸시 설정 정보 가져오기

		public void GetPushInfo (OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.GetPushInfo(delegateId);
		}
		#endregion
		
		#region #18. 푸시 보내기

		public void SendPush (string id, string message, OnResponse onResponse, OnFailed onFailed)
		{
			long delegateId = RegisterDelegate(onResponse, onFailed);
			_kakaoBinding.SendPush(id, message, delegateId);
		}
		#endregion

		public void InvokeOnResponse (string json)
		{
			// MiniJSON yields numbers as double, hence the double-to-long cast; for example, 7.0
			// becomes id 7. A missing id throws before any callback runs.
			Hashtable command = MiniJSON.jsonDecode (json) as Hashtable;
			long id = (long)((double)command ["id"]);
			Hashtable result = command ["result"] as Hashtable;
			
			OnResponse onResponse;
			// An unknown or already removed id is ignored, so a repeated reply for one id runs its
			// callback at most once.
			if (onResponseTable.TryGetValue (id, out onResponse) && onResponse != null) {
				onResponse (result);
			}

			// Removing both entries means that no failure callback can fire for this id after a
			// success, and the reverse.
			RemoveDelegate(id);
		}

		public void InvokeOnFailed (string json)
		{
			Hashtable command = MiniJSON.jsonDecode (json) as Hashtable;
			long id = (long) ((double) command["id"]);
			// The error object must carry a numeric code, since the Error constructor casts it to
			// double.
			Error error = new Error (command ["error"] as Hashtable);

			OnFailed onFailed;
			if (onFailedTable.TryGetValue (id, out onFailed) && onFailed != null) {
				onFailed (error);
			}
			
			RemoveDelegate (id);
		}

		public void InvokeTokenChangedEvent (string json)
		{
			Hashtable command = MiniJSON.jsonDecode (json) as Hashtable;
			// Values that are not strings arrive as null rather than throwing.
			string accessToken = command ["accessToken"] as string;
			string refreshToken = command ["refreshToken"] as string;

			OnTokenChangedEvent (accessToken, refreshToken);
		}

		private void RemoveDelegate(long delegateId) {

			onResponseTable.Remove(delegateId);
			onFailedTable.Remove(delegateId);

		}

		/// <summary>
		/// Incrementing first makes the first id 1. An id is consumed even when both delegates are
		/// null, and its reply is then simply ignored.
		/// </summary>
		private long RegisterDelegate(OnResponse onResponse, OnFailed onFailed) {
			_callbackCount++;

			if (onResponse != null) {
				onResponseTable [_callbackCount] = onResponse;
			}

			if (onFailed != null) {
				onFailedTable [_callbackCount] = onFailed;
			}

			return _callbackCount;
		}
	}
}
