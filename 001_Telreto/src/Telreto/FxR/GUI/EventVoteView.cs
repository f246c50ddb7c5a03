/*
 * Event vote popup. It has a settable caption and a banner loaded through LazyTexture, and a url
 * of "N" skips the load.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class EventVoteView : PopupView
    {
        [SerializeField]
        LazyTexture lazyTexture;

        [SerializeField]
        UILabel2 label;

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        public void SetBannerImage(string url)
        {
            // When the url is "N", no request is made and the banner keeps whatever texture it
            // had.
            if (url != "N")
            {
                lazyTexture.SetTexture(url);
            }
        }

        public void SetLabel(string text)
        {
            label.text = text;
        }

    }
}
