/*
 * Shows a texture fetched by URL through the texture storage, hiding the UITexture until the fetch
 * answers. The storage entry calls back OnTextureRetrieved, which either sets the texture and
 * activates this object, or clears the texture and hides the object when it is null. Callbacks
 * that arrive after OnDestroy are ignored.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class LazyTexture : MonoBehaviour
	{

		[SerializeField]
		private string _url;
		[SerializeField]
		private UITexture uiTexture;
		[SerializeField]
		private bool isLoaded;
		private bool isDestroyed;
		bool isInited;

		public UITexture UITexture { get { return uiTexture; } }
		public bool IsLoaded { get { return isLoaded; } }
		public Texture texture { set { uiTexture.mainTexture = value; } }

		void Start()
		{
			Init();
		}

		private void Init()
		{
			if (isInited)
				return;

			isInited = true;

			uiTexture = GetComponent<UITexture>();
		}

		public void SetTexture(string url)
		{
			Init();

			_url = url;
			uiTexture.gameObject.SetActive(false);
			var modelManager = ModelManager.Instance;
			if (modelManager != null)
			{
				// If the manager or the storage entry is missing, no fetch is requested and the
				// texture stays hidden.
				var textureModel = modelManager.TextureStorage[url];
				if (textureModel != null)
				{
					textureModel.RetrieveTexture(url, OnTextureRetrieved);
				}
			}
		}

		public void OnTextureRetrieved(Texture2D texture)
		{
			Init();

			if (isDestroyed)
			{
				return;
			}

			isLoaded = true;

			if(texture == null)
			{
				uiTexture.mainTexture = null;
				gameObject.SetActive(false);
			}
			else
			{
				uiTexture.mainTexture = texture;
				gameObject.SetActive(true);
			}
		}

		void OnDestroy()
		{
			isDestroyed = true;
		}
	}
}
