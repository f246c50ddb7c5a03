/*
 * Sets up the launch pad popup: it localizes the fixed labels, picks which menu variant is visible
 * and shows the present point count. Init localizes the labels through the nested StableLabels and
 * hides all four menu objects. SetWholeMenu then shows the Japanese pair when the locale is ja_JP
 * and the Korean pair for any other locale, with either the long or the small menu of that pair
 * visible. SetPresentPoint writes one number into every label in the point count list.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR.Locale;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
    public class LaunchpadPopupView : PopupView
    {
        [SerializeField]
        private List<UILabel2> presentPointCountList;
        
        /// <summary>
        /// Two locale pairs of long and small menus; at most one menu of one pair is shown after
        /// SetWholeMenu.
        /// </summary>
        [SerializeField]
        private GameObject jpLongMenu;
        [SerializeField]
        private GameObject jpSmallMenu;
        [SerializeField]
        private GameObject koLongMenu;
        [SerializeField]
        private GameObject koSmallMenu;

        [SerializeField]
        private GameObject termsButton;
        
        [SerializeField]
        private StableLabels stableLabels;


        /// <summary>
        /// All four menus start hidden, so nothing shows until SetWholeMenu is called; the locale
        /// pair that is not chosen stays hidden from here on.
        /// </summary>
        public override void Init()
        {
            base.Init();            
            stableLabels.SetStableLabels();

            jpLongMenu.SetActive(false);
            jpSmallMenu.SetActive(false);
            koLongMenu.SetActive(false);
            koSmallMenu.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Any locale other than ja_JP takes the Korean branch. For example, ja_JP with
        /// showWholeButtons true shows jpLongMenu and hides jpSmallMenu. The terms button is shown
        /// only in the Japanese branch.
        /// </summary>
        public void SetWholeMenu(bool showWholeButtons)
        {
            if (LocalizationManager.Instance.IsLocaleType(LocaleType.ja_JP))
            {
                jpLongMenu.SetActive(showWholeButtons);
                jpSmallMenu.SetActive(!showWholeButtons);

                termsButton.SetActive(true);
            }
            else
            {
                koLongMenu.SetActive(showWholeButtons);
                koSmallMenu.SetActive(!showWholeButtons);
                
                termsButton.SetActive(false);
            }
        }

        /// <summary>
        /// Writes the plain decimal form with no digit grouping, so 1200 becomes "1200"; an empty
        /// list leaves nothing to update.
        /// </summary>
        public void SetPresentPoint(int point)
        {
            foreach (var item in presentPointCountList)
            {
                item.text = point.ToString();
            }
        }
        
        
        /// <summary>
        /// Holds the labels whose text is fixed per locale; it is serialized so the labels can be
        /// wired in the inspector and filled once from Init.
        /// </summary>
        [System.Serializable]
        private class StableLabels
        {

            [SerializeField]
            private UILabel2 communityLabel;
            [SerializeField]
            private UILabel2 termButtonLabel;
            [SerializeField]
            private List<UILabel2> couponLabelList;

            [SerializeField]
            private List<UILabel2> optionLabelList;
            [SerializeField]
            private List<UILabel2> presentPointLabelList;
            [SerializeField]
            private List<UILabel2> guideBookLabelList;
            [SerializeField]
            private List<UILabel2> migrationLabelList;
            [SerializeField]
            private List<UILabel2> changeNickLabelList;
            [SerializeField]
            private List<UILabel2> crystalCheckLabelList;
            [SerializeField]
            private List<UILabel2> faqLabelList;
            
            /// <summary>
            /// Each list maps to a single text key, and every label in that list gets the same
            /// string. The lists are iterated without null checks, so each must be assigned (a
            /// foreach over null throws). The two single labels are set last.
            /// </summary>
            public void SetStableLabels()
            {
                foreach (var label in optionLabelList)
                {
                    label.text = TextManager.Instance["LaunchPad.StableLabels.Option"];
                }
                foreach (var label in presentPointLabelList)
                {
                    label.text = TextManager.Instance["LaunchPad.StableLabels.PresentPoint"];
                }
                foreach (var label in guideBookLabelList)
                {
                    label.text = TextManager.Instance["LaunchPad.StableLabels.GuideBook"];
                }
                foreach (var label in couponLabelList)
                {
                    label.text = TextManager.Instance["LaunchPad.StableLabels.Coupon"];
                }
                foreach (var label in migrationLabelList)
                {
                    label.text = TextManager.Instance["LaunchPad.StableLabels.Migration"];
                }
                foreach (var label in changeNickLabelList)
                {
                    label.text = TextManager.Instance["LaunchPad.StableLabels.ChangeNick"];
                }
                foreach (var label in crystalCheckLabelList)
                {
                    label.text = TextManager.Instance["LaunchPad.StableLabels.CrystalCheck"];
                }
                foreach (var label in faqLabelList)
                {
                    label.text = TextManager.Instance["LaunchPad.StableLabels.Faq"];
                }


                communityLabel.text = TextManager.Instance["LaunchPad.StableLabels.Community"];
                termButtonLabel.text = TextManager.Instance["LaunchPad.StableLabels.Terms"];
            }
        }
    }
}
