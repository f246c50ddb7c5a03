/*
 * Passes the current fever data from the fever manager to its banner view on Init. The close
 * handler asks the view to hide the banner and destroys this game object once hiding finishes.
 */
using System;
using UnityEngine;

using Telreto.FxR.GUI;

namespace Telreto.FxR
{
    public class FeverLongBannerController : ControllerBase
    {

        private FeverLongBannerView bannerView;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            bannerView = view as FeverLongBannerView;

            bannerView.SetFeverData(FeverManager.Instance.CurrentFeverData);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void OnCloseButtonPressed()
        {
            bannerView.HideBanner(() =>
            {
                UnityEngine.Object.Destroy(gameObject);
            });
        }
    }
}
