/*
 * Shows one image in a lazy list cell, scaled to the cell width with its aspect kept, and stops
 * the list's auto-scroll when pressed.
 */
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class ImageItemController : ControllerBase
	{
        [SerializeField]
        private UITexture texture;

		public override void Init(EntityMetaData metaData)
		{
            base.Init(metaData);
		}

        protected override void OnDestroy()
        {
			base.OnDestroy();
        }

		public void SetTexture(Texture tex, UIListLazy listlazy)
		{
			texture.mainTexture = tex;

			// Width is the cell width and height keeps the texture's aspect; a 640 cell and a
			// 1280x720 texture give 640 by 360.
			float widgetWidth = listlazy.CellSize.x; 
			float widgetHeight = tex.height * (listlazy.CellSize.x / tex.width);

			texture.transform.localScale = new Vector3(widgetWidth, widgetHeight, 0.1f);
            transform.GetComponent<BoxCollider>().size = new Vector3(widgetWidth, widgetHeight, 0.1f);

			if (widgetHeight != widgetWidth)
			{
				// Raises the image and collider by half of width minus height, so the image's top
				// meets the top of the square cell; 640 by 360 moves up 140.
				texture.transform.localPosition = new Vector3(0, ((widgetWidth - widgetHeight) / 2), 0);	
				transform.GetComponent<BoxCollider>().center = new Vector3(0, ((widgetWidth - widgetHeight) / 2), 0);
			}
			else
			{
                texture.transform.localPosition = new Vector3(0, 0, 0);
				transform.GetComponent<BoxCollider>().center = new Vector3(0, 0, 0);
			}
			
			// Only the parent's x is reset to 0; y and z are kept.
			texture.transform.parent.localPosition = new Vector3(0, texture.transform.parent.localPosition.y, texture.transform.parent.localPosition.z);
		}

		public void OnItemPressed()
		{
			// Sets the flag on the first ImageListController under the root, which halts its
			// auto-scroll in Update.
			transform.root.GetComponentInChildren<ImageListController>().isStopped = true;
		}
	}
}
