using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Picks the image source by key priority: a single texture, then a URL, then a texture list.
    /// </summary>
    public class ImagePopupController : PopupController
    {
        [SerializeField]
        private ImageListController imageListController;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            ImagePopupView popupView = view as ImagePopupView;

            if (metaData.Dictionary.ContainsKey ("okay_action"))
            {
                // The image button turns on whenever the key is present, whatever its value. Set
                // first, as a texture is shown at once and sets the collider from it.
                popupView.ImageButtonEnabled = true;
            } 

            if (metaData.Dictionary.ContainsKey ("texture"))
            {
                popupView.SetImageTexture(metaData["texture"] as Texture);
            }
            else if (metaData.Dictionary.ContainsKey ("url"))
            {
                popupView.SetImageTextureUrl(metaData["url"] as string);
            }
            else if (metaData.Dictionary.ContainsKey ("texture_list"))
            {
                imageListController.SetImageTexture(metaData["texture_list"] as List<Texture>);
            }
        }

        public void OnSkipButtonPressed()
        {
            OnCancelPressed();
        }
    }
}
