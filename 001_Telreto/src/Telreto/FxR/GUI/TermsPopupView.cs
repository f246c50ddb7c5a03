/*
 * Terms-agreement popup that writes its fixed captions in Init, shows an optional sub message, and
 * turns the confirm button on or off. SetButtonEnable controls clicks through the button's
 * BoxCollider and recolors its sprite and label, using the disabled colors set in the inspector.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class TermsPopupView : PopupView
    {
        [SerializeField]
        private UILabel2 subMessageLabel;
        [SerializeField]
        private GameObject confirmButton;
        [SerializeField]
        private UISprite buttonSprite;
        [SerializeField]
        private UILabel2 buttonLabel;
        [SerializeField]
        private Color disabledBackground;
        [SerializeField]
        private Color disabledLabelTint;
        /// <summary>
        /// Groups the four fixed labels in one serialized block so that Init can fill them with a
        /// single call.
        /// </summary>
        [SerializeField]
        private StableLabels stableLabels;

        //Color values for enabled confirm button
        Color enabledColor = new Color(255f, 255f, 255f, 255f);
        public override void Init()
        {
            base.Init();
            this.stableLabels.SetStableLabels();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetSubMessage(string value)
        {
            // The sub message label is optional; without it, the value is ignored.
            if (this.subMessageLabel != null)
            {
                this.subMessageLabel.text = value;
            }
        }

        public void SetButtonEnable(bool enable)
        {
            // Clicks are blocked by disabling the BoxCollider that GetComponent finds on
            // confirmButton; the colors only show the state.
            confirmButton.GetComponent<BoxCollider>().enabled = enable;
            buttonSprite.color = (enable == true) ? enabledColor : disabledBackground;
            buttonLabel.color = (enable == true) ? enabledColor : disabledLabelTint;
        }

        [System.Serializable]
        private class StableLabels
        {
            [SerializeField] private UILabel2 topDetailLabel;
            [SerializeField] private UILabel2 bottomDetailLabel;
            [SerializeField] private UILabel2 topCheckBoxLabel;
            [SerializeField] private UILabel2 bottomCheckBoxLabel;
            /// <summary>
            /// Both detail labels share one text key, while each checkbox label has its own key.
            /// </summary>
            public void SetStableLabels()
            {
                topCheckBoxLabel.text = TextManager.Instance["Login.TermsPopup.StableLabels.ServiceAgree"];
                bottomCheckBoxLabel.text = TextManager.Instance["Login.TermsPopup.StableLabels.PrivacyInfoAgree"];
                topDetailLabel.text = TextManager.Instance["Login.TermsPopup.StableLabels.DetailLabel"];
                bottomDetailLabel.text = TextManager.Instance["Login.TermsPopup.StableLabels.DetailLabel"];
            }
        }
    }
}
