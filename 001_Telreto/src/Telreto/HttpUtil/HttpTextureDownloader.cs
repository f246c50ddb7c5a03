using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Telreto.HttpUtil
{
	public class HttpTextureDownloader : MonoBehaviour
	{
		private static HttpTextureDownloader instance;

		public static HttpTextureDownloader Instance
		{
			get
			{
				// Found lazily by object name. Returns null when no such object exists, and
				// searches again on the next access.
				if (instance == null)
				{
					GameObject go = GameObject.Find(lookupName);

					if (go == null)
					{
						return null;
					}

					instance = go.GetComponent<HttpTextureDownloader>();

					return instance;
				}
				else
				{
					return instance;
				}
			}
		}

		protected static string lookupName = "HttpTextureDownloader";
		public string cacheDir;

		private void Start()
		{
			// Set in Start, so a LoadTexture call before Start builds the cache path without this
			// directory.
			cacheDir = Application.temporaryCachePath + "/_img_cache/";
		}

		public void LoadTexture(string url, Action<string, Texture2D> succeed, Action<string, string> failed)
		{
			// A null or empty URL fails at once with an empty error.
			if (url == null || url == string.Empty)
			{
				failed(url, string.Empty);
				return;
			}

			string cachePath = CacheFilePath(url);
			string cacheUrl = "file://" + cachePath;

			Action<string, string> cacheFailed = (cachedUrl, error) =>
			{
				Action<string, Texture2D> download = (urlToUse, texture) =>
				{
					// save to cache
					string directoryName = System.IO.Path.GetDirectoryName(cachePath);
					System.IO.Directory.CreateDirectory(directoryName);

					// Stored as PNG whatever the downloaded format was.
					byte[] byte_texture = texture.EncodeToPNG();
					FileStream fs = File.Open(cachePath, FileMode.OpenOrCreate);
					BinaryWriter bw = new BinaryWriter(fs);
					bw.Write(byte_texture);
					fs.Close();

					succeed(urlToUse, texture);
				};

				StartCoroutine(LoadTextureCoroutine(url, download, failed));
			};

			// The cached file is tried first. Only when that fails is the URL downloaded, then
			// written to the cache before succeed runs.
			StartCoroutine(LoadTextureCoroutine(cacheUrl, succeed, cacheFailed));
		}

		private IEnumerator LoadTextureCoroutine(string url, Action<string, Texture2D> succeed, Action<string, string> failed)
		{
			WWW www = new WWW(url);
			// Waits until the request finishes; there is no timeout here.
			yield return www;

			if (www.error != null)
			{
				if (failed != null)
				{
					failed(url, www.error);
				}
			}
			else
			{
				if (succeed != null)
				{
					succeed(url, www.texture);
				}
			}
		}

		private string CacheFilePath(string url)
		{
			url = url.Replace(":", "_");
			url = url.Replace("?", "_");
			url = url.Replace("&", "_");

			return cacheDir + url;
		}
	}
}
