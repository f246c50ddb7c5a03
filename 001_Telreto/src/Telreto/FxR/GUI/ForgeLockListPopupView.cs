/*
 * Runs the forge source popup's confirm label and tab row. Init localizes the confirm button and
 * each tab's on and off labels. SetSelectedTab then compares each tab's StringTag values with the
 * selected tag. A matching tab shows its "on" object and hides its "off" object, and every other
 * tab does the reverse. GetTabStringByStrTag turns the tag strings used by the tabs into display
 * text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Telreto.FxR.GUI
{
    /// <summary>
    ///  강화 팝업 
    /// </summary>
    public class ForgeLockListPopupView : PopupView
    {
        [SerializeField]
        UILabel2 confirmButtonLabel;
        [SerializeField]
        List<TabButtonInfo> tabButtons;

        public override void Init()
        {
            base.Init();

            if (confirmButtonLabel != null)
            {
                confirmButtonLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.ConfirmButton"];
            }

            // Each tab fills its own labels from its tags. The popup holds no list of tag names.
            foreach (TabButtonInfo tButton in tabButtons)
            {
                tButton.Init();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Applies the same tag to every tab. A tag that no tab carries leaves all tabs in the off
        /// state.
        /// </summary>
        public void SetSelectedTab(string selectedTabTag)
        {
            foreach (TabButtonInfo tButton in tabButtons)
            {
                tButton.SetSelected(selectedTabTag);
            }
        }

        [Serializable]
        public class TabButtonInfo
        {
            /// <summary>
            /// 비선택상태를 표시하는 루트오브젝트
            /// </summary>
            [SerializeField]
            StringTag tabOffTag;
            [SerializeField]
            UILabel2 tabOffLabel;

            /// <summary>
            /// 선택상태를 표시하는 루트오브젝트
            /// </summary>
            [SerializeField]
            StringTag tabOnTag;
            [SerializeField]
            UILabel2 tabOnLabel;

            /// <summary>
            /// Each label is filled only when both the tag and the label are assigned.
            /// </summary>
            public void Init()
            {
                if (tabOffTag != null && tabOffLabel != null)
                {
                    tabOffLabel.text = GetTabStringByStrTag(tabOffTag.StrTag);
                }
                if (tabOnTag != null && tabOnLabel != null)
                {
                    tabOnLabel.text = GetTabStringByStrTag(tabOnTag.StrTag);
                }
            }

            /// <summary>
            /// The on and off objects are tested separately against their own tags. A tab whose two
            /// tags differ could show both objects or neither.
            /// </summary>
            public void SetSelected(string selectedTabTag)
            {
                if (tabOffTag != null)
                {
                    bool isSelect = (tabOffTag.StrTag == selectedTabTag);
                    tabOffTag.gameObject.SetActive(!isSelect);
                }

                if (tabOnTag != null)
                {
                    bool isSelect = (tabOnTag.StrTag == selectedTabTag);
                    tabOnTag.gameObject.SetActive(isSelect);
                }
            }
        }

        /// <summary>
        /// "Actor", "Weapon" and "Trophy" map to localized tab names. Any other tag comes back
        /// unchanged and becomes the label text as it is.
        /// </summary>
        public static string GetTabStringByStrTag(string strTag)
        {
            if (strTag == "Actor")
            {
                return TextManager.Instance["Forge.ForgeSourcePopup.TapCharacter"];
            }
            else if (strTag == "Weapon")
            {
                return TextManager.Instance["Forge.ForgeSourcePopup.TapWeapon"];
            }
            else if (strTag == "Trophy")
            {
                return TextManager.Instance["Forge.ForgeSourcePopup.TapTrophy"];
            }
            return strTag;
        }
    }
}
