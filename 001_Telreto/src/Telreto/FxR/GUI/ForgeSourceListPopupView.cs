/*
 * Drives the popup for picking forge sources. Init fills captions from TextManager, hides the
 * trophy tab and the experience percentage, and resets the expected level. Later calls switch
 * tabs, change the title, show the commission and fill the current and projected experience
 * gauges. Many references are optional and checked for null, so the same view serves prefabs with
 * and without the level-up parts. SetLevelUpSourceText fills the level-up captions and expects
 * those labels to exist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ForgeSourceListPopupView : PopupView
    {
        public ForgeSourceListPopupView()
        {
        }

        public override void Init()
        {
            base.Init();

            // The trophy tab starts hidden and is turned on only through SetTrophyTap.
            SetTrophyTap(false);
            mainTitleLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.Title"];
            ConfirmButton.text = TextManager.Instance["Forge.ForgeSourcePopup.ConfirmButton"];
            tapOnCharacterLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.TapCharacter"];
            tapOffCharacterLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.TapCharacter"];
            tapOnWeaponLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.TapWeapon"];
            tapOffWeaponLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.TapWeapon"];
            if (levelMaxLabel != null)
            {
                levelMaxLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.MaxLevelTag"];
            }
            if (getExpRatioLabel != null)
            {
                getExpRatioLabel.gameObject.SetActive(false);
            }
            if (lockButtonLabel != null)
            {
                lockButtonLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.LockButton"];
            }
            // Resets the level display to 0 and hides the max-level tag. The empty rank gives the
            // sprite name "icon_maxlevel_" with nothing appended.
            SetExpectLevel(0, string.Empty, false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Replaces the title set in Init, and running Init again restores the original title.
        /// </summary>
        public void ChangeTitle()
        {
            mainTitleLabel.text = (TextManager.Instance["Forge.ForgeSourcePopup.IngredientTitle"]);
        }

        public void SetTrophyTap(bool setting)
        {
            if (trophyTap != null)
            {
                trophyTap.SetActive(setting);
            }
        }

        public void SetLevelUpCommission(int comission)
        {
            if (comissionLabel != null)
            {
                comissionLabel.text = comission.ToString();
            }
        }

        /// <summary>
        /// curExpGauge shows curExp/maxExp and getExpGauge shows (curExp+getExp)/maxExp, e.g. 30,
        /// 50 and 200 give 0.15 and 0.4. The values are passed on unclamped, and a maxExp of zero
        /// sets both gauges to 0.
        /// </summary>
        public void SetLevelUpExp(int curExp, int getExp, int maxExp)
        {
            if (maxExp == 0)
            {
                if (curExpGauge != null)
                {
                    curExpGauge.sliderValue = 0;
                }
                if (getExpGauge != null)
                {
                    getExpGauge.sliderValue = 0;
                }
            }
            else
            {
                if (curExpGauge != null)
                {
                    curExpGauge.sliderValue = (float)curExp / (float)maxExp;
                }
                if (getExpGauge != null)
                {
                    getExpGauge.sliderValue = (float)(curExp + getExp) / (float)maxExp;
                }
            }
        }

        /// <summary>
        /// Shows the label and stores the ratio as a whole percentage with Mathf.Round, e.g. 0.126
        /// becomes 13. A stored value of 0 takes expColor[0] and any other value takes expColor[1],
        /// so expColor needs at least two entries once this label exists.
        /// </summary>
        public void SetLevelUpExpRatio(float ratio)
        {
            if (getExpRatioLabel != null)
            {
                getExpRatioLabel.gameObject.SetActive(true);
                getExpRatioLabel.IntValue = (int)Mathf.Round(ratio * 100.0f);
                if (getExpRatioLabel.IntValue == 0)
                {
                    getExpRatioLabel.LabelToUser.color = expColor[0];
                }
                else
                {
                    getExpRatioLabel.LabelToUser.color = expColor[1];
                }
            }
        }

        /// <summary>
        /// rank must be non-null whenever levelMaxTag is assigned, because ToLower is called on it.
        /// The sprite name is "icon_maxlevel_" plus the lowercased rank, and the tag is shown only
        /// for a max level.
        /// </summary>
        public void SetExpectLevel(int level, string rank, bool isMaxLevel)
        {
            if (levelLabel != null)
            {
                levelLabel.IntValue = level;
            }

            if (levelMaxTag != null)
            {
                levelTag.spriteName = "icon_maxlevel_" + rank.ToLower();
                levelMaxTag.SetActive(isMaxLevel);
            }
        }

        public void EnabledDropDown(bool enabled)
        {
            if (dropDwon != null)
            {
                dropDwon.SetActive(enabled);
            }
        }

        /// <summary>
        /// Buttons in tabOnButtons whose StrTag equals the selected tag are shown and the rest are
        /// hidden, while tabOffButtons do the opposite. A tag matching nothing hides every on
        /// button and shows every off button.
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

        /// <summary>
        /// Unlike the optional labels handled in Init, these six labels are used without null
        /// checks, so this call suits only a popup that has all of them assigned.
        /// </summary>
        public void SetLevelUpSourceText()
        {
            tapOnTrophyLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.TapTrophy"];
            tapOffTrophyLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.TapTrophy"];
            clearButtonLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.ClearButton"];
            expectLvLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.ExpectLv"];
            expectExpLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.ExpectExp"];
            expectComissionLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.ExpectComission"];
        }

        [SerializeField]
        private GameObject trophyTap;

        [SerializeField]
        private GameObject dropDwon;

        [SerializeField]
        private UISlider curExpGauge;

        [SerializeField]
        private UISlider getExpGauge;

        /// <summary>
        /// Optional, and set through its IntValue in SetExpectLevel.
        /// </summary>
        [SerializeField]
        private UILabel2IntCache levelLabel;

        /// <summary>
        /// 레벨업 대상의 경험치 증가량 퍼센트  
        /// </summary>
        [SerializeField]
        private UILabel2IntCache getExpRatioLabel;

        [SerializeField]
        private List<Color> expColor;

        /// <summary>
        /// 재료 소모에 지불할 돈
        /// </summary>  
        [SerializeField]
        private UILabel2 comissionLabel;

        [SerializeField]
        private List<StringTag> tabOnButtons;

        [SerializeField]
        private List<StringTag> tabOffButtons;

        [SerializeField]
        private UILabel2 mainTitleLabel;

        [SerializeField]
        private UILabel2 ConfirmButton;

        [SerializeField]
        private UILabel2 tapOnCharacterLabel;

        [SerializeField]
        private UILabel2 tapOffCharacterLabel;

        [SerializeField]
        private UILabel2 tapOnWeaponLabel;

        [SerializeField]
        private UILabel2 tapOffWeaponLabel;

        [SerializeField]
        private UILabel2 selectedListLabel;

        [SerializeField]
        private UILabel2 tapOnTrophyLabel;

        [SerializeField]
        private UILabel2 tapOffTrophyLabel;

        [SerializeField]
        private UILabel2 clearButtonLabel;

        [SerializeField]
        private UILabel2 expectLvLabel;

        [SerializeField]
        private UILabel2 expectExpLabel;

        [SerializeField]
        private UILabel2 expectComissionLabel;

        [SerializeField]
        private GameObject levelMaxTag;

        [SerializeField]
        private UISprite levelTag;

        [SerializeField]
        private UILabel2 levelMaxLabel;

        [SerializeField]
        private UILabel2 lockButtonLabel;
    }
}
