/*
 * Runs a target-list popup that initializes itself in Start. Init fills the title, the confirm
 * button and the actor and weapon tab captions from TextManager. SetSelectedTab passes the chosen
 * tag to a serialized TabContainer, which holds each tab's on and off labels and buttons and shows
 * one state per tab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Telreto.FxR.GUI
{
    public class ForgeTargetListView : PopupView
    {
        /// <summary>
        /// Serializable so the tab labels and buttons can be assigned as one group in the
        /// inspector. Each tab caption is written to both its on and off label, so both states read
        /// alike.
        /// </summary>
        [System.Serializable]
        public class TabContainer
        {
            public void SetActorTabText(string tabText)
            {
                tapActorLabelOn.text = tabText;
                tapActorLabelOff.text = tabText;
            }

            public void SetWeaponTabText(string tabText)
            {
                tapWeaponLabelOn.text = tabText;
                tapWeaponLabelOff.text = tabText;
            }

            /// <summary>
            /// Buttons in tabOnButtons whose StrTag matches are shown and the matching ones in
            /// tabOffButtons are hidden, with the reverse for every other tag. For example, with
            /// tags A and B, selecting A shows A's on button and B's off button and hides the other
            /// two.
            /// </summary>
            public void SetSelectedTab(string selectedTabTag)
            {
                foreach (StringTag tabOnButton in tabOnButtons)
                {
                    if (tabOnButton.StrTag == selectedTabTag)
                    {
                        tabOnButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        tabOnButton.gameObject.SetActive(false);
                    }
                }

                foreach (StringTag tabOffButton in tabOffButtons)
                {
                    if (tabOffButton.StrTag == selectedTabTag)
                    {
                        tabOffButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        tabOffButton.gameObject.SetActive(true);
                    }
                }
            }
            
            [SerializeField]
            private UILabel2 tapActorLabelOff;

            [SerializeField]
            private UILabel2 tapActorLabelOn;

            [SerializeField]
            private UILabel2 tapWeaponLabelOff;

            [SerializeField]
            private UILabel2 tapWeaponLabelOn;

            [SerializeField]
            private List<StringTag> tabOffButtons;

            [SerializeField]
            private List<StringTag> tabOnButtons;
        }
        
        public override void Init()
        {
            base.Init();

            tabContainer.SetActorTabText(TextManager.Instance["Forge.ForgeSourcePopup.TapCharacter"]);
            tabContainer.SetWeaponTabText(TextManager.Instance["Forge.ForgeSourcePopup.TapWeapon"]);
            titleLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.Title"];
            confirmButtonLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.ConfirmButton"];
        }

        /// <summary>
        /// Unity calls Start once before the first frame, so the captions are set without any
        /// caller running Init.
        /// </summary>
        void Start()
        {
            Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetSelectedTab(string selectedTabTag)
        {
            tabContainer.SetSelectedTab(selectedTabTag);
        }

        [SerializeField]
        private UILabel2 confirmButtonLabel;

        [SerializeField]
        private TabContainer tabContainer;
    }

}
