/*
 * Event notice popup. Init sets a localized description, and SetBannerImage loads a banner through
 * LazyTexture unless the url is the literal "N".
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class EventNotyView : PopupView
    {
        [SerializeField]
        UILabel2 description;

        [SerializeField]
        LazyTexture lazyTexture;

        public override void Init()
        {
            base.Init();
            description.text = TextManager.Instance["WinVote.Noty"];
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        public void SetBannerImage(string url)
        {
            // When the url is "N", no load is requested and the banner keeps its current texture.
            if (url != "N")
            {
                lazyTexture.SetTexture(url);
            }
        }
    }

}
