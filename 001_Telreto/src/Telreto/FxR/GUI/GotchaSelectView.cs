/*
 * Sets up the gacha selection screen. Init fills the button captions from TextManager and shows
 * either the enabled or the disabled free-get button. It then applies the current fever state to
 * the icons and the banner. SetFeverBannerIcon is subscribed to FeverManager.FeverStateChange in
 * Init and removed in OnDestroy, so the fever display follows state changes while the view exists.
 * Outside code calls SetBannerImage and SetBundleGotcha to set the banner texture and the
 * visibility of the bundle button.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class GotchaSelectView : ViewBase
    {
        [SerializeField] private LazyTexture                   gotchaBanner;
        [SerializeField] private UILabel2                      premiumGotchaButtonTitleLabel;
        [SerializeField] private UILabel2                      premiumGotchaButtonSubLabel;
        [SerializeField] private UILabel2                      normalGotchaButtonTitleLabel;
        [SerializeField] private UILabel2                      normalGotchaButtonSubLabel;
        [SerializeField] private UILabel2                      bundleGotchaButtonTitleLabel;
        [SerializeField] private UILabel2                      bundleGotchaButtonSubLabel;
        [SerializeField] private GameObject                    bundleGotchaButtonObj;

        /// <summary>
        /// After Init, exactly one of these two objects is active, chosen by IsEnableFreeGetButton.
        /// </summary>
        [SerializeField] private GameObject                    freeGetButtonEnable;
        [SerializeField] private GameObject                    freeGetButtonDisable;
        [SerializeField] private UILabel2                      freeGetButtonLabel;

        /// <summary>
        /// Every label in this list receives the same localized caption.
        /// </summary>
        [SerializeField] private List<UILabel2>                randomInfoButtonLabels;

        [SerializeField] private GameObject                    feverGotchaIcon;
        [SerializeField] private GameObject                    feverBundleIcon;
        [SerializeField] private FeverLongBannerView           feverBanner;

        public override void Init() {
            base.Init();

            premiumGotchaButtonTitleLabel.text = TextManager.Instance["Gotcha.PremiumButton.Title"];
            premiumGotchaButtonSubLabel.text = TextManager.Instance["Gotcha.PremiumButton.Sub"];
            normalGotchaButtonTitleLabel.text = TextManager.Instance["Gotcha.NormalButton.Title"];
            normalGotchaButtonSubLabel.text = TextManager.Instance["Gotcha.NormalButton.Sub"];
            bundleGotchaButtonTitleLabel.text = TextManager.Instance["Gotcha.BundleButton.Title"];
            bundleGotchaButtonSubLabel.text = TextManager.Instance["Gotcha.BundleButton.Sub"];

            freeGetButtonLabel.text = TextManager.Instance["Gotcha.FreeCrytalGetButton.Title"];

            foreach(var infoLabel in randomInfoButtonLabels)
            {
                infoLabel.text = TextManager.Instance["Gotcha.RandomInfoButton.Title"];
            }

            if(IsEnableFreeGetButton())
            {
                freeGetButtonEnable.SetActive(true);
                freeGetButtonDisable.SetActive(false);
            }
            else
            {
                freeGetButtonEnable.SetActive(false);
                freeGetButtonDisable.SetActive(true);
            }

            //이벤트 확률
            SetFeverBannerIcon();
            FeverManager.Instance.FeverStateChange += SetFeverBannerIcon;
        }

        /// <summary>
        /// Returns true only on Android, and only when the cached config_ui hashtable exists and
        /// holds the string "Y" under "using_free_get". Any other platform, a missing cache entry
        /// or key, or any other value gives false.
        /// </summary>
        private bool IsEnableFreeGetButton()
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                MemoryKeyValueCache Cache = ApiManager.Instance.Cache;
                System.Collections.Hashtable config_ui = Cache["config_ui"] as System.Collections.Hashtable;
                if(config_ui != null && config_ui.ContainsKey("using_free_get") && (config_ui["using_free_get"] as string) == "Y")
                {

                    return true;
                }
            }

            return false;
        }

        protected override void OnDestroy() {
            // Removes the handler added in Init, so fever changes no longer reach a destroyed
            // view.
            FeverManager.Instance.FeverStateChange -= SetFeverBannerIcon;

            base.OnDestroy();
        }

        /// <summary>
        /// The value "N" leaves the current texture unchanged; any other string is passed to the
        /// lazy texture as a URL.
        /// </summary>
        public void SetBannerImage(string url)
        {
            if(url != "N")
            {
                gotchaBanner.SetTexture(url);
            }
        }

        public void SetBundleGotcha(bool show)
        {
            bundleGotchaButtonObj.SetActive(show);
        }

        /// <summary>
        /// One flag from CheckFeverState(FeverType.GOTCHA) drives both icons and the banner. The
        /// banner texts are refreshed even when the banner is being hidden, and a null banner is
        /// skipped.
        /// </summary>
        public void SetFeverBannerIcon()
        {
            bool isEventRate = FeverManager.Instance.CheckFeverState(FeverType.GOTCHA);
            feverGotchaIcon.SetActive(isEventRate);
            feverBundleIcon.SetActive(isEventRate);

            if(feverBanner != null)
            {
                feverBanner.SetMainLabel(FeverManager.Instance.EventTitle);
                feverBanner.SetSubLabel(FeverManager.Instance.EventSubMessage);
                feverBanner.gameObject.SetActive(isEventRate);
            }
        }
    }
}
