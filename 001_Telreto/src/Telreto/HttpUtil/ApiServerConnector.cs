/*
 * Sends JSON requests to the API server and turns the replies into success or failure callbacks.
 * CallApi encodes a Hashtable with MiniJSON, posts it as UTF-8 through the HttpConnector component
 * with a JSON content-type header, and wraps the caller's callbacks. The response wrapper decodes
 * the reply and checks its common block, while the transport-failure wrapper reports WwwError.
 * Initialize needs to run before CallApi so that HttpConnector is set, unless the field was
 * assigned some other way.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Telreto.FxR;

namespace Telreto.HttpUtil
{
	public class ApiServerConnector : MonoBehaviour
	{
		/// <summary>
		/// These are error codes passed to OnFailed. Server status codes also go to OnFailed,
		/// unchanged.
		/// </summary>
		public const int JsonFormatError = 3;
		public const int JsonError = 2;
		public const int WwwError = 1;
		public const int ApiCallSucceed = 0;

		public HttpConnector HttpConnector;

		private readonly Hashtable _headers;
		public ApiServerConnector()
		{
			_headers = new Hashtable();
			_headers.Add("Content-Type", "application/json");
		}
		/// <summary>
		/// Reuses an HttpConnector already on the GameObject and adds one only when none exists.
		/// </summary>
		public void Initialize()
		{
			HttpConnector = GetComponent<HttpConnector>();
			if (HttpConnector != null)
				return;

			HttpConnector = gameObject.AddComponent<HttpConnector>();
		}

		public delegate void OnResponse(Hashtable response);
		public delegate void OnFailed(int errorCode, string errorMessage, Hashtable param);
		public void CallApi(string url, Hashtable request, OnResponse onResponse, OnFailed onFailed)
		{
			// A null request is sent as an empty JSON object.
			if (request == null)
				request = new Hashtable();

			var jsonStr = MiniJSON.jsonEncode(request);
			var requestBytes = Encoding.UTF8.GetBytes(jsonStr);

			// The time is taken before the call, so the elapsed time both wrappers log covers the
			// whole round trip.
			var apiCallTime = DateTime.Now;
			var onResponseCallback = this.MakeOnResponseCallback(apiCallTime, onResponse, onFailed);
			var onFailedCallback = this.MakeOnFailedCallback(apiCallTime, onFailed);
			
			HttpConnector.LoadUrl(url, requestBytes, _headers, onResponseCallback, onFailedCallback);

			// The request is logged after LoadUrl has started, and only when settings exist and
			// debug mode is on.
			LogApiRequest(url, jsonStr);
		}

		private void LogApiRequest(string url, string jsonStr)
		{
			var debugStr = string.Format("Call API: {0}\n\tRequest: {1}", url, jsonStr);
			if (ModelManager.Instance.SettingStorage != null && ModelManager.Instance.SettingStorage.IsDebug)
			{
				Debug.Log(debugStr);
			}
		}

		private HttpConnector.OnResponse MakeOnResponseCallback(DateTime apiCallTime, OnResponse onResponse, OnFailed onFailed)
		{
			return (data) =>
			{
				var timeSpan = DateTime.Now - apiCallTime;
				var debugStr = string.Format("API Response: {0}\n\tElapsed Time: {1}", data, timeSpan.TotalSeconds);
				if (ModelManager.Instance.SettingStorage != null && ModelManager.Instance.SettingStorage.IsDebug)
				{
					Debug.Log(debugStr);
				}

				var result = MiniJSON.jsonDecode(data) as Hashtable;
				if (result == null)
				{
					if (onFailed != null)
					{
						onFailed(JsonError, "Json Decode Failed.", null);
					}
					return;
				}

				var commonObj = result["common"] as Hashtable;
				if (commonObj == null)
				{
					if (onFailed != null)
					{
						onFailed(JsonFormatError, "Json Format Error!", null);
					}
					return;
				}

				// Numbers in the decoded table are checked as double and cast back to int. A
				// missing or non-numeric status counts as success.
				var status = (commonObj["status"] is double) ? (int)((double)commonObj["status"]) : ApiCallSucceed;
				if (status != ApiCallSucceed)
				{
					if (onFailed != null)
					{
						// The caller receives the server's message and params block along with the
						// status code.
						onFailed(status, commonObj["msg"] as string, result["params"] as Hashtable);
					}
					return;
				}

				if (onResponse != null)
				{
					onResponse(result);
				}
			};
		}
		private HttpConnector.OnFailed MakeOnFailedCallback(DateTime apiCallTime, OnFailed onFailed)
		{
			return (error) =>
			{
				var timeSpan = DateTime.Now - apiCallTime;
				var debugStr = string.Format("API Call Failed. => {0}\n\tElapsed Time: {1}", error, timeSpan.TotalSeconds);
				// Transport failures are logged whatever the debug setting.
				Debug.Log(debugStr);

				if (onFailed != null)
				{
					onFailed(WwwError, error, null);
				}
			};
		}

		/// <summary>
		/// Splits str into pieces of maxChunkSize characters, the last one possibly shorter:
		/// "abcdefg" with 3 gives "abc", "def", "g".
		/// </summary>
		private static IEnumerable<string> ChunkForUnity_4_5(string str, int maxChunkSize)
		{
			for (int i = 0; i < str.Length; i += maxChunkSize)
				yield return str.Substring(i, Math.Min(maxChunkSize, str.Length - i));
		}

	}
}
