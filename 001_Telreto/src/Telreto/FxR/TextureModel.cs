/*
 * Fetches the texture for the stored Url once through the shared downloader and caches it, handing
 * it to each caller's callback. The isWorking flag lets only one download run: later requests poll
 * it every frame in a coroutine and then receive the cached texture, or null if the download
 * failed.
 */
using UnityEngine;
using System;
using System.Collections;
using Telreto.HttpUtil;

namespace Telreto.FxR
{
	public class TextureModel : ModelBase
	{
		[SerializeField]
		private string url;
		[SerializeField]
		private Texture2D texture;

		public string Url
		{
			get { return url; }
			set { url = value; }
		}

		public Texture2D Texture
		{
			get{ return texture; }
		}

		/// <summary>
		/// Stops the waiting coroutines, so their callbacks never run.
		/// </summary>
		private void OnDestroy()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// A failed download leaves texture null, so the next call starts a new download.
		/// </summary>
		public void RetrieveTexture(string url, Action<Texture2D> retrieveAction)
		{
			if (texture != null)
			{
				retrieveAction(texture);
				return;
			}

			if(isWorking == false)
			{
				isWorking = true;

				HttpTextureDownloader downloader = HttpTextureDownloader.Instance;

				Action<string, Texture2D> downloadSuccess = (string urlToUse, Texture2D textureToUse) =>
															{
																this.texture = textureToUse;

																retrieveAction(textureToUse);
																isWorking = false;
															};

				Action<string,string> downloadFailure = (string urlToUse, string error) =>
														{
															retrieveAction(null);
															
															isWorking = false;
														};

				downloader.LoadTexture(this.url, downloadSuccess, downloadFailure);
				return;
			}
			else
			{
				WaitWhileWorking(retrieveAction);
				return;
			}
		}

		void WaitWhileWorking(Action<Texture2D> retrieveAction)
		{
			StartCoroutine(WaitWhileWorkingCoroutine(retrieveAction));
		}

		IEnumerator WaitWhileWorkingCoroutine(Action<Texture2D> retrieveAction)
		{
			while(isWorking)
			{
				yield return 1;
			}

			if(retrieveAction != null)
			{
				retrieveAction(texture);
			}
		}
	}
}
