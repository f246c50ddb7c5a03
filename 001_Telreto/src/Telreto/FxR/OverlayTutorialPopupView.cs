/*
 * Shows the overlay texture handed in by OverlayTutorialPopupController.Init at its native pixel
 * size; does nothing when no texture widget is assigned.
 */
using UnityEngine;
using Telreto.FxR.GUI;

namespace Telreto.FxR
{
    public class OverlayTutorialPopupView : ViewBase
    {
        [SerializeField]
        private UITexture overlayImage;
        
        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetImange(Texture image)
        {
            if(overlayImage != null)
            {
                overlayImage.mainTexture = image;
                overlayImage.MakePixelPerfect();
            }
        }
    }
}
