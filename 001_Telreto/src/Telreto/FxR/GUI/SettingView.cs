/*
 * Fills the settings screen from stored state. Init runs the base setup, hides the logout button
 * in one case and writes the localized labels. It then sets each toggle switch to match
 * SettingStorage and the privacy type, and finally shows the user ID and a version string. Toggle
 * buttons are found by the StrTag of StringTag components under switchParent; that same tag picks
 * the Settings.<tag> label text and is the name SetIsChecked and SetIsEnabled take. Setting a
 * toggle rewrites its sprite names by swapping the last underscore token for on or off, and
 * recolours its label.
 */
using System.Collections;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	using FxR.Util;

    public class SettingView : ViewBase
    {
        [SerializeField]
        private GameObject leaveButton;

        [SerializeField]
        private GameObject switchParent;

        [SerializeField]
        private UILabel2 grbLabel;

        [SerializeField]
        private UILabel2 unregisterLabel;

        [SerializeField]
        private UILabel2 csLabel;

        [SerializeField]
        private UILabel2 logoutLabel;

        [SerializeField]
        private UILabel2 creditLabel;

        [SerializeField]
        private UILabel2 userID;

        [SerializeField]
        private UILabel2 versionName;

        [SerializeField]
        private Color switchOnColor;

        [SerializeField]
        private Color switchOffColor;

        [SerializeField]
        private UILabel2 userIdLabel;

        [SerializeField]
        private UILabel2 versionLabel;

        [SerializeField]
        private UILabel2 termsLabel;

        [SerializeField]
        private GameObject logoutButton;

        /// <summary>
        /// Logout is hidden only when CommonUtil.IsAppleQa() is true and the user data has a token;
        /// otherwise it is shown.
        /// </summary>
        private void InitButtonActive()
        {
            if (logoutButton != null)
            {
                logoutButton.SetActive(!(CommonUtil.IsAppleQa() && ModelManager.Instance.UserDataStorage.HasToken));
            }
        }

        private void InitButtonTexts()
        {
            // Each tagged child gets the text under key Settings.<StrTag>, e.g. tag Bgm reads
            // Settings.Bgm; tags with no UILabel2 below them are skipped.
            StringTag[] tagGroup = switchParent.GetComponentsInChildren<StringTag>();

            foreach (StringTag tag in tagGroup)
            {
                UILabel2 label = tag.gameObject.GetComponentInChildren<UILabel2>();

                if (label != null)
                {
                    label.text = TextManager.Instance["Settings." + tag.StrTag];
                }
            }
        }

        private void InitLocaleTexts()
        {
            InitButtonTexts();

            // Entries are read straight from the Settings table; a missing or non-string entry
            // gives null through the as cast rather than an exception.
            var settings = TextManager.Instance.GetValue<Hashtable>("Settings");

            csLabel.text = settings["Cs"] as string;
            creditLabel.text = settings["Credit"] as string;
            userIdLabel.text = TextManager.Instance["Settings.UserId"];
            versionLabel.text = TextManager.Instance["Settings.Version"];

            if(logoutLabel != null)
            {
                logoutLabel.text = settings["Logout"] as string;
            }

            if (termsLabel != null)
            {
                termsLabel.text = TextManager.Instance["Settings.Terms"];
            }

            if(grbLabel != null)
            {
                grbLabel.text = settings["GRB"] as string;
            }

            if(unregisterLabel != null)
            {
                unregisterLabel.text = settings["Unregister"] as string;
            }
        }

        /// <summary>
        /// Returns the first tagged child whose StrTag equals tag, or null; GetComponentsInChildren
        /// without includeInactive only looks at active objects.
        /// </summary>
        private GameObject GetButtonGameObject(string tag)
        {
            StringTag[] tagGroup = switchParent.GetComponentsInChildren<StringTag>();

            foreach (StringTag t in tagGroup)
            {
                if (t.StrTag == tag)
                {
                    return t.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Worked example: switch_bg_off splits to last token off (3 chars), keeps the first 10
        /// chars switch_bg_ and appends on, giving switch_bg_on. A name with no underscore is
        /// replaced entirely by on or off.
        /// </summary>
        private string ConvertSpriteName(string spriteName, bool isOn)
        {
            string onOffText = isOn ? "on" : "off";

            string[] tokens = spriteName.Split('_');
            string lastStr = tokens[tokens.Length - 1];

            return spriteName.Substring(0, (spriteName.Length - lastStr.Length)) + onOffText;
        }

        public void SetIsChecked(string settingName, bool isChecked)
        {
            GameObject buttonGameObject = GetButtonGameObject(settingName);

            if (buttonGameObject != null)
            {
                UISlicedSprite slicedSprite = buttonGameObject.GetComponentInChildren<UISlicedSprite>();
                slicedSprite.spriteName = ConvertSpriteName(slicedSprite.spriteName, isChecked);

                UISprite headSprite = buttonGameObject.GetComponentInChildren<UISprite>();
                headSprite.spriteName = ConvertSpriteName(headSprite.spriteName, isChecked);

                UILabel2 label = buttonGameObject.GetComponentInChildren<UILabel2>();
                // Alpha is forced back to 1 after the colour is set, so the label is fully opaque
                // whatever alpha the on or off colour carries.
                label.color = isChecked ? switchOnColor : switchOffColor;
                label.alpha = 1.0f;
            }
        }

        public void SetIsChecked(string settingName, UserDataStorage.PrivacyType privacyType)
        {
            GameObject buttonGameObject = GetButtonGameObject(settingName);
            // Only Everyone counts as on; every other privacy type shows as off.
            bool isChecked = privacyType == UserDataStorage.PrivacyType.Everyone ? true : false;

            if (buttonGameObject != null)
            {
                UISlicedSprite slicedSprite = buttonGameObject.GetComponentInChildren<UISlicedSprite>();
                slicedSprite.spriteName = ConvertSpriteName(slicedSprite.spriteName, isChecked);

                UISprite headSprite = buttonGameObject.GetComponentInChildren<UISprite>();
                headSprite.spriteName = ConvertSpriteName(headSprite.spriteName, isChecked);

                UILabel2 label = buttonGameObject.GetComponentInChildren<UILabel2>();

                label.color = isChecked ? switchOnColor : switchOffColor;
                label.alpha = 1.0f;
            }
        }

        /// <summary>
        /// Shows or hides the whole tagged button; an unknown name does nothing.
        /// </summary>
        public void SetIsEnabled(string settingName, bool isEnabled)
        {
            GameObject buttonGameObject = GetButtonGameObject(settingName);

            if (buttonGameObject != null)
            {
                buttonGameObject.SetActive(isEnabled);
            }
        }

        public override void Init()
        {
            base.Init();

            InitButtonActive ();

            InitLocaleTexts();

            // Each name here must match a StrTag under switchParent, or the call silently does
            // nothing.
            SetIsChecked("SoundEffect", ModelManager.Instance.SettingStorage.EffectSound);
            SetIsChecked("Bgm", ModelManager.Instance.SettingStorage.BGM);
            SetIsChecked("Vibration", ModelManager.Instance.SettingStorage.Vibration);
            SetIsChecked("Push", ModelManager.Instance.SettingStorage.Push);
            SetIsChecked("ApRecover", ModelManager.Instance.SettingStorage.ApPush);

            SetIsChecked("Global", ModelManager.Instance.UserDataStorage.Privacy_type);

            SetIsChecked("LowOption", ModelManager.Instance.SettingStorage.LowOption);

            // With the Kakao locale the ID comes from the KakaoManager cache under user_id;
            // otherwise StringUtil formats the stored UserId.
            if (LocalizationManager.Instance.UseKakaoLocale())
            {
                if (userID != null && KakaoManager.Instance != null)
                {
                    var cache = KakaoManager.Instance.Cache;

                    var user_id = cache["user_id"] as string;

                    if (user_id != null)
                    {
                        userID.text = user_id;
                    }
                }
            }
            else
            {
                if(ModelManager.Instance.UserDataStorage.UserId != null)
                {
                    userID.text = StringUtil.GetUserID(ModelManager.Instance.UserDataStorage.UserId);
                }
            }

            if (versionName != null && ModelManager.Instance != null)
            {
                var s = ModelManager.Instance.SettingStorage;

                // Example: Client 1.2, Build 3, DataText 4, PlainText 5, Sound 6, Texture 7 yield
                // 1.2.3 (d4:p5:s6:t7).
                versionName.text = s.Version.Client + "." + s.Version.Build + " (d" + s.Version.DataText + ":p" + s.Version.PlainText + ":s" + s.Version.Sound + ":t" + s.Version.Texture + ")";
            }
        }
    }
}
