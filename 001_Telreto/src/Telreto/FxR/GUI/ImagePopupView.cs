/*
 * Shows an image in a popup, either from a texture handed to SetImageTexture or from a URL given
 * to SetImageTextureUrl and loaded through lazyTexture. In the URL case, Update polls lazyTexture
 * each frame until it reports loaded and then calls ShowImage. ShowImage shows a failure text when
 * image has no texture. Otherwise SetImagePopup switches to the image layout and sizes the tap
 * collider to the image.
 */
using Holoville.HOTween;
using Telreto.FxR.GUI;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// 画像表示ポップアップView
	/// </summary>
	public class ImagePopupView : PopupView
	{

		#region SerializeFields

		[SerializeField]
		private UITexture image;
		[SerializeField]
		private LazyTexture lazyTexture;
		[SerializeField]
		private bool isLoaded = false;
		[SerializeField]
		private GameObject loading;
		[SerializeField]
		private UILabel2 label;
		[SerializeField]
		private GameObject background;
		[SerializeField]
		private GameObject closeButton;
		[SerializeField]
		private BoxCollider imageButtonCollider;
		[SerializeField]
		public bool ImageButtonEnabled = false;

		#endregion

		public void SetImageTexture(Texture texture)
		{

			image.mainTexture = texture;
			ShowImage();

		}
		
		public void SetImageTextureUrl(string url)
		{
			lazyTexture.SetTexture(url);
			// The loading text stays until ShowImage either swaps it for the failure text or hides
			// the label.
			label.text = TextManager.Instance["Common.ImagePopup.Loading"];
		}

		public void Update()
		{
			if (!isLoaded)
			{
				if (lazyTexture.IsLoaded)
				{
					ShowImage();
					isLoaded = true;
				}
			}

		}

		private void ShowImage()
		{
			// On failure only the loading object is hidden; the label and background stay visible
			// to show the message.
			if (image.mainTexture == null)
			{
				label.text = TextManager.Instance["Common.ImagePopup.Failed"];
				loading.SetActive(false);
			}
			else
			{
				SetImagePopup();
			}
		}

		public void SetImagePopup()
		{
			loading.SetActive(false);
			label.gameObject.SetActive(false);
			background.SetActive(false);
			closeButton.GetComponent<UIAnchorByPixel>().enabled = true;
			image.MakePixelPerfect();

			// Runs after MakePixelPerfect so the collider's x and y take the image's resulting
			// scale; z keeps its existing value.
			Vector3 size = imageButtonCollider.size;
			size.x = this.image.transform.localScale.x;
			size.y = this.image.transform.localScale.y;
			imageButtonCollider.size = size;
			imageButtonCollider.enabled = ImageButtonEnabled;
		}
	}
}
