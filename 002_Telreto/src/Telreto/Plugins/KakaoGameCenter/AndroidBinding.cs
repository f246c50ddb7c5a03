/*
 * Forwards each request of the binding interface on an Android device to a Java singleton that
 * Init obtains. Token and flag reads are direct synchronous calls. Every request that carries a
 * delegate id is packed into a Hashtable and sent as one JSON string through the Java "invoke"
 * method by CallNativeMethod. Init must run before any other member, because until then
 * kakaoObject is null. The iOS-only members only log and return null or nothing, and
 * IsGuestLoggedOn is always false here.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Telreto.Plugins.KakaoGameCenter
{
	public class AndroidBinding : IKakaoBinding
	{
		/// <summary>
		/// Java singleton handle set by Init; every property and CallNativeMethod dereferences it.
		/// </summary>
		private AndroidJavaObject kakaoObject;
		
		public AndroidBinding ()
		{
		}
		
		public string AccessToken {
			get {
				return kakaoObject.Call<string>("getAccessToken");
			}
		}
		
		public string RefreshToken{
			get{
				return kakaoObject.Call<string>("getRefreshToken");
			}
		}
		
		public string OldUser {
			get {
				Debug.Log ("This property is only for iOS");
				return null;
			}
		}
		
		public bool HasToken {
			get {
				return kakaoObject.Call<bool> ("hasToken");
			}
		}
		
		public string GetPushToken {
			get {
				return kakaoObject.Call<string> ("getPushToken");
			}
		}
		
		public bool IsGuestLoggedOn {
			get {
				return false;
			}
		}
		
		public void Init (string clientId, string clientSecret, string redirectUrl, string accessToken, string refreshToken)
		{
			// Attaches the calling thread to the Java VM so that the JNI calls which follow can
			// run on it.
			AndroidJNI.AttachCurrentThread();
			
			var kakaoJavaObject = new AndroidJavaClass("co.telreto.kakaoplugin.KakaoManager");
			// A repeated Init replaces this handle with whatever getInstance returns.
			kakaoObject = kakaoJavaObject.CallStatic<AndroidJavaObject>("getInstance");

			// Null tokens go into the table as null values, and the whole configuration travels as
			// a single JSON string argument.
			Hashtable properties = new Hashtable() { 
				{ "clientId", clientId},
				{ "clientSecret", clientSecret },
				{ "redirectUrl", redirectUrl },
				{ "accessToken", accessToken } ,
				{ "refreshToken", refreshToken }
			};
			
			string json = MiniJSON.jsonEncode (properties);
			kakaoObject.Call("init", json);
		}
		
		public void Login (long delegateId)
		{
			// Requests without arguments pass null, so CallNativeMethod builds a table holding
			// only methodName and delegateId. For example, Login(5) sends methodName "login" with
			// delegateId 5.
			CallNativeMethod("login", delegateId, null);
		}	
		
		public void GuestLogin (long delegateId){
			Debug.Log("This method is only for iOS");
		}
		
		public void Logout (long delegateId)
		{
			CallNativeMethod("logout", delegateId, null);
		}
		
		public void Unregister (long delegateId)
		{
			CallNativeMethod("unregister", delegateId, null);
		}
		
		public void LocalUser (long delegateId)
		{
			CallNativeMethod("localUser", delegateId, null);
		}
		
		public void Friends (long delegateId)
		{
			CallNativeMethod("friends", delegateId, null);
		}
		
		public void SendMessage (string receiverId, string chatTokenId, string message, string executeUrl, long delegateId)
		{
			// Null receiver, chat token and execute URL become empty strings before encoding,
			// while message is passed through unchanged, null included.
			if (receiverId == null) {
				receiverId = String.Empty;
			}

			if (chatTokenId == null) {
				chatTokenId = String.Empty;
			}

			if (executeUrl == null) {
				executeUrl = String.Empty;
			}

			// CallNativeMethod rewrites this delegateId entry with the same value.
			Hashtable properties = new Hashtable() {
				{ "receiverId", receiverId },
				{ "chatTokenId", chatTokenId },
				{ "message", message },
				{ "executeUrl", executeUrl },
				{ "delegateId", delegateId }
			};
			
			CallNativeMethod("sendMessage", delegateId, properties);
		}

		public void ClearRegisteration ()
		{
			Debug.Log("This method is only for iOS");
		}
		
		// #06. 푸시 등록
		public void RegisterPush (string token, long delegateId)
		{
			Hashtable properties = new Hashtable() {
				{ "token", token },
			};
			
			CallNativeMethod("registerPush", delegateId, properties);
		}
		
		// #07. 푸시 등록 해제
		public void UnregisterPush (long delegateId)
		{
			CallNativeMethod("unregisterPush", delegateId, null);
		}
		
		// #08. 푸시 알럿 설정 상태 확인
		public bool IsPushAlert {
			get {
				return kakaoObject.Call<bool> ("isPushAlert");
			}
		}
		
		// #09. 푸시 알럿 설정
		public void SetPushAlert (bool pushAlert, long delegateId)
		{
			Hashtable properties = new Hashtable() {
				{ "pushAlert", pushAlert },
				{ "delegateId", delegateId }
			};

			CallNativeMethod("setPushAlert", delegateId, properties);
		}
		
		// #11. 푸시 설정 정보 가져오기
		public void GetPushInfo (long delegateId)
		{
			CallNativeMethod("getPushInfo", delegateId, null);
		}
		
		// #12. 푸시 보내기
		public void SendPush (string id, string message, long delegateId)
		{
			Hashtable properties = new Hashtable() {
				{ "id", id },
				{ "message", message },
				{ "delegateId", delegateId }
			};

			CallNativeMethod("sendPush", delegateId, properties);
		}
			
		/// <summary>
		/// Shared path for every asynchronous request. It adds the routing keys to the given table,
		/// mutating the caller's table, then sends the encoded JSON to the Java invoke method. The
		/// delegate id is the number that Kakao.InvokeOnResponse and InvokeOnFailed later look up.
		/// </summary>
		private void CallNativeMethod(String methodName, long delegateId, Hashtable parameters) {
			Debug.Log("Call Native Method: " + methodName);

			if (parameters == null) {
				parameters = new Hashtable ();
			}
			// These keys are set after the caller's entries, so they always replace any entry with
			// the same name.
			parameters ["methodName"] = methodName;
			parameters ["delegateId"] = delegateId;
			kakaoObject.Call ("invoke", MiniJSON.jsonEncode(parameters));
		}
	}
}
