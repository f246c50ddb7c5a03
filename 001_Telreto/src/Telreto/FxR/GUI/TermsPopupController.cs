/*
 * Controls the terms consent popup. Init reads the "msg", "sub_msg" and "status_check" metadata
 * keys. Two checkbox handlers keep one flag each and enable the view's button only while both
 * flags are true. The detail handlers show the stored terms text in a scroll popup. When the
 * device language is English, they open an external policy page and return instead.
 */
using UnityEngine;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class TermsPopupController : PopupController
    {
        /// <summary>
        /// Taken from the inherited view in Init. Every handler below depends on it.
        /// </summary>
        TermsPopupView temrsPopupView;
        [SerializeField]
        UICheckbox topCheckBox;
        [SerializeField]
        UICheckbox BottomCheckBox;


        /// <summary>
        /// Both flags start false, so checking one box leaves the button disabled until the other
        /// handler also reports true.
        /// </summary>
        bool topChecked = false;
        bool BottomChecked = false;

        /// <summary>
        /// Saved in Init for the detail popups. They stay null when the matching metadata key is
        /// absent.
        /// </summary>
        string topText = null;
        string bottomText = null;

        public override void Init(EntityMetaData metaData)
        {
            temrsPopupView = this.view as TermsPopupView;

            base.Init(metaData);

            if (metaData["msg"] != null)
            {
                temrsPopupView.SetSubMessage(metaData["msg"] as string);
                topText = metaData["msg"] as string;
            }

            if (metaData["sub_msg"] != null)
            {
                temrsPopupView.SetSubMessage(metaData["sub_msg"] as string);
                bottomText = metaData["sub_msg"] as string;
            }

            // The value must be a boxed bool, or the cast throws. When true, both boxes are set
            // checked and then hidden, so the user cannot change them.
            if (metaData["status_check"] != null)
            {
                bool isStatus = (bool)metaData["status_check"];
                if (isStatus)
                {
                    topCheckBox.isChecked = true;
                    BottomCheckBox.isChecked = true;

                    topCheckBox.gameObject.SetActive(false);
                    BottomCheckBox.gameObject.SetActive(false);

                }
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
           
        }


        /// <summary>
        /// Enables the button only when both flags are true. For example, top true and bottom false
        /// keeps it disabled.
        /// </summary>
        void OnTopBoxActivate(bool value)
        {
            topChecked = value;
            if (topChecked &&  BottomChecked)
            {
                temrsPopupView.SetButtonEnable(true);
            }
            else
            {
                temrsPopupView.SetButtonEnable(false);
            }
            
        }

        void OnBottomBoxActivate(bool value)
        {
            BottomChecked = value;
            if (topChecked && BottomChecked)
            {
                temrsPopupView.SetButtonEnable(true);
            }
            else
            {
                temrsPopupView.SetButtonEnable(false);
            }
        }

        /// <summary>
        /// An English system language opens an external page and returns. Every other language
        /// opens the scroll popup with topText, which may be null.
        /// </summary>
        void OnTopDetailPressed()
        {
            if (Application.systemLanguage == SystemLanguage.English)
            {
                OpenURLUtil.OpenURL("https://policy.example/policy/terms?language=en");
                return;
            }

            TextManager tManager = TextManager.Instance;
            // Builds a popup with a cancel button and the normal popup sound. Its message is the
            // text saved from the "msg" key.
            PopupEntityMetaData metaData = new PopupEntityMetaData
            {
                Title = tManager["Login.DetailTermsPopup.TopTermsTitle"],
                Message = topText,
                CancelButtonEnabled = true,
                SoundType = SoundType.NORMAL_POPUP.ToString()
            };
            GUIController.Instance.OpenEntityPopup("Popup/TermsPopup/ScrollPopupPanel", metaData);
        }

        /// <summary>
        /// Same flow as the top handler, but it uses the privacy page and bottomText from
        /// "sub_msg".
        /// </summary>
        void OnBottomDetailPressed()
        {
            if (Application.systemLanguage == SystemLanguage.English)
            {
                OpenURLUtil.OpenURL("https://policy.example/policy/privacy?language=en");
                return;
            }

            TextManager tManager = TextManager.Instance;
            PopupEntityMetaData metaData = new PopupEntityMetaData
            {
                Title = tManager["Login.DetailTermsPopup.BottomTermsTitle"],
                Message = bottomText,
                CancelButtonEnabled = true,
                SoundType = SoundType.NORMAL_POPUP.ToString()
            };
            GUIController.Instance.OpenEntityPopup("Popup/TermsPopup/ScrollPopupPanel", metaData);
        }
    }
}
