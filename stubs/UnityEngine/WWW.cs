// Stand-in for Unity's WWW: an HTTP GET or POST over HttpClient, run on a task and polled through
// isDone. The frame loop waits at the start of each frame for the requests in flight, and a request
// is done no earlier than the frame after the one that made it. LoadFromCacheOrDownload answers a bundle kept by Caching, else
// downloads it (GET) and keeps it there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<Task> inFlight = new List<Task>();

		readonly Task task;
		volatile bool done;
		readonly int frame = Time.frameCount;
		string errorText;
		byte[] data = new byte[0];

		/// <summary>Where a relative URL points (a view's URL to a file the server stand-in serves); the Player sets it to the server.</summary>
		public static Uri BaseAddress;

		public WWW(string url) : this(url, null, null) { }

		/// <summary>POST when postData is given; the headers go on the request (Content-Type on the body).</summary>
		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, headers, null) { }

		/// <summary>When cacheFile is given, a successful answer is kept there.</summary>
		WWW(string url, byte[] postData, Hashtable headers, string cacheFile)
		{
			this.url = url;
			HttpMethod method = postData == null ? HttpMethod.Get : HttpMethod.Post;
			HttpRequestMessage request = BaseAddress == null || string.IsNullOrEmpty(url) || Uri.IsWellFormedUriString(url, UriKind.Absolute)
				? new HttpRequestMessage(method, url) : new HttpRequestMessage(method, new Uri(BaseAddress, url));
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry header in headers)
				{
					string name = header.Key.ToString(), value = header.Value == null ? "" : header.Value.ToString();
					if (request.Content != null && name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						request.Content.Headers.TryAddWithoutValidation(name, value);
					else
						request.Headers.TryAddWithoutValidation(name, value);
				}
			task = Task.Run(() => Send(request, cacheFile));
			lock (inFlight) inFlight.Add(task);
		}

		/// <summary>Already done, with the bytes of a cached bundle.</summary>
		WWW(string url, byte[] cached)
		{
			this.url = url;
			data = cached;
			done = true;
		}

		async Task Send(HttpRequestMessage request, string cacheFile)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					else if (cacheFile != null) File.WriteAllBytes(cacheFile, data);
				}
			}
			catch (Exception exception)
			{
				errorText = exception.Message;
			}
			done = true;
		}

		public string url { get; private set; }

		public bool isDone { get { return done && Time.frameCount > frame; } }

		public float progress { get { return isDone ? 1f : 0f; } }

		/// <summary>Null on success, else the failure (HTTP status or exception message).</summary>
		public string error { get { return isDone ? errorText : null; } }

		public byte[] bytes { get { return isDone ? data : new byte[0]; } }

		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		/// <summary>A blank texture: images are not decoded.</summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }

		public AssetBundle assetBundle { get { return new AssetBundle(bytes); } }

		public void Dispose() { }

		public static string EscapeURL(string text) { return WebUtility.UrlEncode(text); }

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string file = Caching.FileOf(url, version);
			if (File.Exists(file))
			{
				Debug.Log("WWW => " + url + " (version " + version + ") from the cache");
				return new WWW(url, File.ReadAllBytes(file));
			}
			Debug.Log("WWW => downloading " + url + " (version " + version + ")");
			return new WWW(url, null, null, file);
		}

		/// <summary>Blocks until every request in flight has finished (each has its own 30 s timeout).</summary>
		internal static void WaitForRequests()
		{
			Task[] tasks;
			lock (inFlight)
			{
				tasks = inFlight.ToArray();
				inFlight.Clear();
			}
			if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(40));
		}
	}
}
