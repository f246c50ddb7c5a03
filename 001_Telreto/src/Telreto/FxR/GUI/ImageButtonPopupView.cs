/*
 * Popup with a caption and a banner image. SetLabel sets the caption, and SetBannerImage loads a
 * url through LazyTexture, skipping the value "N".
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// ImageButton타입의 팝업입니다.
    /// </summary>
    public class ImageButtonPopupView : PopupView
    {
        // ------------------------------------------------------------------------------
        #region variables
        // ------------------------------------------------------------------------------

        [SerializeField]
        UILabel2 label;
        [SerializeField]
        LazyTexture lazyTexture;









        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods
        // ------------------------------------------------------------------------------
        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        /// <summary>
        /// Writes this class's own label field, not the inherited messageLabel.
        /// </summary>
        public void SetLabel(string text)
        {
            label.text = text;
        }

        /// <summary>
        /// When the url is "N", no request is made and the banner keeps its current texture.
        /// </summary>
        public void SetBannerImage(string url)
        {
            if (url != "N")
            {
                lazyTexture.SetTexture(url);
            }
        }


        // ------------------------------------------------------------------------------
        #endregion
    }
}
