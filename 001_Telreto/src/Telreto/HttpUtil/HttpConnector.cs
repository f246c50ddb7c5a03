/*
 * Fetches a URL through Unity's WWW inside a coroutine, optionally posting a body with headers,
 * and reports the result through callbacks. Each coroutine checks once per frame until the request
 * finishes or its 30-second budget runs out, then hands off to HandleWwwResult. A request that is
 * still running or has a non-empty error goes to onFailed. Otherwise the response text goes to
 * onResponse, and a missing callback only logs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.HttpUtil
{
	public class HttpConnector : MonoBehaviour
	{
		public delegate void			OnResponse(string data);
		public delegate void			OnFailed(string error);

		private const float				_timeout	= 30.0f;
		
		public void	LoadUrl(string url, OnResponse onResponse, OnFailed onFailed)
		{
			StartCoroutine(LoadUrlCoroutine(url, onResponse, onFailed));
		}

		public void	LoadUrl(string url, byte[] postData, Hashtable headers, OnResponse onResponse, OnFailed onFailed)
		{
			StartCoroutine(LoadUrlCoroutine(url, postData, headers, onResponse, onFailed));
		}
		
		IEnumerator LoadUrlCoroutine(string url, OnResponse onResponse, OnFailed onFailed) 
		{
			var timeout	= _timeout;
	        WWW www		= new WWW(url);
	        
	        while (timeout > 0.0f && (www == null || !www.isDone))
	        {
	        	// The timeout subtracts scaled frame time, so it follows game time. With a time
	        	// scale of zero it never expires.
	        	timeout	-= Time.deltaTime;
				yield return 0;        	
	        }
					
			HandleWwwResult(www, onResponse, onFailed);
        } 

		IEnumerator LoadUrlCoroutine(string url, byte[] postData, Hashtable headers, OnResponse onResponse, OnFailed onFailed)
		{
			var timeout	= _timeout;
	        WWW www		= new WWW(url, postData, headers);

	        while (timeout > 0.0f && (www == null || !www.isDone))
	        {
	        	timeout	-= Time.deltaTime;
				yield return 0;        	
	        }
			
			HandleWwwResult(www, onResponse, onFailed);
        } 

        void HandleWwwResult(WWW www, OnResponse onResponse, OnFailed onFailed)
        {
       		if (www == null || www.isDone == false || String.IsNullOrEmpty(www.error) == false)
	        {
	        	if (onFailed != null) {
	        		onFailed(www.error);	
	        	} else {
					Debug.Log("Http Error: " + www.error);
				}
	        }
	        else
	        {
	        	if (onResponse != null) {
	        		onResponse(www.text);
				} else {
					Debug.Log("Http Succeed: " + www.text);
				}
			}
        }
	}
}
