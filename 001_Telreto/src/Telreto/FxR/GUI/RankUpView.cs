/*
 * Drives the rank-up screen: a target card, a result preview, a row of ingredient slots, a
 * commission button and a training fever banner. Init sets the fixed labels, ties the banner to
 * FeverManager's state changes (dropped again in OnDestroy) and resets to the empty page. The
 * caller then calls SetTarget, which shows the filled groups, colours labels by old and new rank
 * and stores the old rank's max level. Next it calls SetIngerdientSlotList or
 * SetEmptyIngerdientSlotList once per slot in order, each advancing a shared slot cursor that
 * ResetIngerdientPage rewinds to zero.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Telreto.FxR.GUI
{
    public class RankUpView : ViewBase
    {
        [SerializeField] private UnityEngine.GameObject emptyTargetGroup;
        [SerializeField] private UnityEngine.GameObject fullTargetGroup;

        [SerializeField] private UnityEngine.GameObject emptyResultGroup;
        [SerializeField] private UnityEngine.GameObject fullResultGroup;

        [SerializeField] private UITexture targetTexture;
        [SerializeField] private UILabel2 targetLevelLabel;
        [SerializeField] private UILabel2 targetNameLabel;
        [SerializeField] private UISprite targetRankIcon;

        [SerializeField] private UnityEngine.GameObject rankUpButton;
        [SerializeField] private UISprite buttonSprite;
        [SerializeField] private Color disabledBackground;

        [SerializeField] private UISprite commissionType;
        [SerializeField] private UILabel2 commissionValue;

        /// <summary>
        /// Slots are filled by index slotCount, so calls between resets must not exceed this list's
        /// length, or the List indexer throws.
        /// </summary>
        [SerializeField] private List<IngredientSlot> ingredientSlotList = new List<IngredientSlot>();

        [SerializeField] private UITexture resultTexture;
        [SerializeField] private UILabel2 resultLevelLabel;
        [SerializeField] private UILabel2 resultNameLabel;
        [SerializeField] private UILabel2 resultRank;

        [SerializeField] private FeverLongBannerView feverInfoLabel;

        [SerializeField] private List<UISprite> ribbonTopParts;
        [SerializeField] private List<UISprite> ribbonBottomParts;

        [SerializeField] private StableLabels stableLabels;

        /// <summary>
        /// Index of the next ingredient slot to fill. Both slot methods increment it, and
        /// ResetIngerdientPage sets it back to 0.
        /// </summary>
        private int slotCount = 0;
        /// <summary>
        /// Opaque white tint for the rank-up button when it is enabled; disabledBackground is used
        /// otherwise.
        /// </summary>
        private Color enabledColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        private string oldRank;
        private bool isMaxLevel;
        /// <summary>
        /// Max level of the old rank, stored by SetTarget and shown as the "Lv." prefix on the self
        /// ingredient slot.
        /// </summary>
        private string maxLevel;

        public override void Init()
        {
            base.Init();

            SetFeverBannerIcon();
            // Paired with the unsubscribe in OnDestroy so FeverManager stops calling a destroyed
            // view.
            FeverManager.Instance.FeverStateChange += SetFeverBannerIcon;
            stableLabels.SetStableLabels();
            ResetIngerdientPage();
        }

        protected override void OnDestroy()
        {
            FeverManager.Instance.FeverStateChange -= SetFeverBannerIcon;

            base.OnDestroy();
        }

        /// <summary>
        /// Old rank colours the target card and the first slot name, and new rank colours the
        /// result card and ribbons. The result level shows a localized random label.
        /// </summary>
        public void SetTarget(string skinName, int level, string name, string oldRank, string newRank)
        {
            RankDataStorage rankDataStorage = ModelManager.Instance.RankDataStorage;
            Color oldFontColor = rankDataStorage.GetFontColor(oldRank);
            Color newFontColor = rankDataStorage.GetFontColor(newRank);

            emptyTargetGroup.SetActive(false);
            fullTargetGroup.SetActive(true);

            emptyResultGroup.SetActive(false);
            fullResultGroup.SetActive(true);

            // This only turns the banner on. Hiding it is left to ResetIngerdientPage and
            // SetFeverBannerIcon.
            if (FeverManager.Instance.CheckFeverState(FeverType.TRAINING) && feverInfoLabel != null)
            {
                feverInfoLabel.gameObject.SetActive(true);
            }

            string rankIcon = rankDataStorage.GetIconName(oldRank);

            targetRankIcon.spriteName = rankIcon;
            this.oldRank = oldRank;

            resultRank.text = newRank.ToUpper();

            // Every slot gets the old rank icon here, but it stays hidden unless
            // SetIngerdientSlotList marks that slot as self.
            for (int i = 0; i < ingredientSlotList.Count; ++i)
            {
                ingredientSlotList[i].RankIcon.spriteName = rankIcon;
            }

            SetRibbon(newRank);

            targetTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
            targetLevelLabel.text = TextManager.Instance["Forge.RankUp.LevelPrefix"] + level.ToString();
            targetNameLabel.text = name;

            // The auto-size component is optional and runs after the name is assigned so it
            // measures the new text.
            NGUIFontAutoSize targetNameAutoSize = targetNameLabel.gameObject.GetComponent<NGUIFontAutoSize>();

            if (targetNameAutoSize != null)
            {
                targetNameAutoSize.AdjustSize();
            }

            targetNameLabel.color = oldFontColor;
            targetLevelLabel.color = oldFontColor;
            // Only slot 0's name is tinted, so the list needs at least one slot.
            ingredientSlotList[0].Name.color = oldFontColor;

            // Must happen before any self slot is filled, since SetIngerdientSlotList reads
            // maxLevel.
            maxLevel = ModelManager.Instance.RankDataStorage.GetMaxLevel(oldRank);

            resultTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
            resultLevelLabel.text = TextManager.Instance["Forge.RankUp.LevelPrefix"] + TextManager.Instance["Forge.RankUp.Random"];
            resultNameLabel.text = name;

            resultLevelLabel.color = newFontColor;
            resultNameLabel.color = newFontColor;
        }

        /// <summary>
        /// Returns to the no-target state. It shows the empty groups, hides the banner, rewinds the
        /// slot cursor, clears names and thumbnails, shows "???" as the rank, shows the default
        /// commission label without its icon, disables the button, and hides and clears every slot.
        /// </summary>
        public void ResetIngerdientPage()
        {
            emptyTargetGroup.SetActive(true);
            fullTargetGroup.SetActive(false);

            emptyResultGroup.SetActive(true);
            fullResultGroup.SetActive(false);

            if (feverInfoLabel != null)
            {
                feverInfoLabel.gameObject.SetActive(false);
            }

            this.slotCount = 0;

            targetLevelLabel.text = string.Empty;
            targetNameLabel.text = string.Empty;
            targetTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(string.Empty);

            resultNameLabel.text = string.Empty;
            resultTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(string.Empty);
            resultRank.text = "???";

            commissionType.enabled = false;
            commissionValue.text = TextManager.Instance["RankUp.DefaultButtonLabel"];

            SetRankUpButtonEnabled(false);

            for (int i = 0; i < ingredientSlotList.Count; ++i)
            {
                ingredientSlotList[i].SetActive(false);
                ingredientSlotList[i].Reset();
            }
        }

        /// <summary>
        /// Disabling the BoxCollider blocks taps and the tint shows the state; rankUpButton must
        /// have a BoxCollider.
        /// </summary>
        public void SetRankUpButtonEnabled(bool isEnabled)
        {
            rankUpButton.GetComponent<BoxCollider>().enabled = isEnabled;
            buttonSprite.color = isEnabled ? enabledColor : disabledBackground;
        }

        /// <summary>
        /// Fills the slot at the cursor. With curAmount 3 and needAmount 5, Amount shows "5", Need
        /// formats 3 and 5 into its template, and Selected stays hidden; at 5 of 5 Selected
        /// appears. A self slot also shows the rank icon and "Lv." plus maxLevel, a line break and
        /// the name.
        /// </summary>
        public void SetIngerdientSlotList(string skinName, string name, int curAmount, int needAmount, bool isSelf)
        {
            ingredientSlotList[slotCount].SetActive(true);
            // Hidden first so only a self slot shows the rank icon.
            ingredientSlotList[slotCount].RankIcon.gameObject.SetActive(false);

            if (isSelf)
            {
                ingredientSlotList[slotCount].RankIcon.gameObject.SetActive(true);
                ingredientSlotList[slotCount].Name.text = "Lv." + maxLevel + "\n" + name;
            }
            else
            {
                ingredientSlotList[slotCount].Name.text = name;
            }

            ingredientSlotList[slotCount].Amount.text = needAmount.ToString();
            ingredientSlotList[slotCount].Need.text = string.Format(TextManager.Instance["Forge.RankUp.TrophyCountLabel"], curAmount, needAmount);

            ingredientSlotList[slotCount].IngredientSkin.enabled = true;
            ingredientSlotList[slotCount].IngredientSkin.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);

            ingredientSlotList[slotCount].Selected.gameObject.SetActive((curAmount >= needAmount) ? true : false);

            ++slotCount;
        }

        /// <summary>
        /// Shows the slot's empty background and still advances the cursor, so the next ingredient
        /// lands in the following slot.
        /// </summary>
        public void SetEmptyIngerdientSlotList()
        {
            ingredientSlotList[slotCount].SetActive(false);

            ++slotCount;
        }

        public void RankupButtonSetting(CommissionType type, string value)
        {
            commissionType.enabled = true;
            // The icon name is "common_" plus the enum value's name in lower case.
            commissionType.spriteName = "common_" + type.ToString().ToLower();
            commissionValue.text = value;
        }

        /// <summary>
        /// Top ribbon parts take the rank's shadow colour and bottom parts its font colour.
        /// </summary>
        public void SetRibbon(string rank)
        {
            RankDataStorage rankDataStorage = ModelManager.Instance.RankDataStorage;

            for (int i = 0; i < ribbonTopParts.Count; ++i)
            {
                ribbonTopParts[i].spriteName = "ribbon_rank_top";
                ribbonTopParts[i].color = rankDataStorage.GetShadowColor(rank);
            }

            for (int i = 0; i < ribbonBottomParts.Count; ++i)
            {
                ribbonBottomParts[i].spriteName = "ribbon_rank_bottom";
                ribbonBottomParts[i].color = rankDataStorage.GetFontColor(rank);
            }
        }

        /// <summary>
        /// Runs from Init and on every fever change. With no banner assigned it does nothing;
        /// otherwise it sets the title and shows the banner only during training fever.
        /// </summary>
        private void SetFeverBannerIcon()
        {
            if (feverInfoLabel == null)
            {
                return;
            }

            bool isTrainingFever = FeverManager.Instance.CheckFeverState(FeverType.TRAINING);

            feverInfoLabel.SetMainLabel(TextManager.Instance["Fever.LevelUp.InfoLabel.Title"]);
            feverInfoLabel.gameObject.SetActive(isTrainingFever);
        }

        /// <summary>
        /// Fixed localized captions, assigned once from Init.
        /// </summary>
        [Serializable]
        private class StableLabels
        {
            [SerializeField] private UILabel2 rankUpInfoLabel;
            [SerializeField] private UILabel2 targetButtonLabel;
            [SerializeField] private UILabel2 targetSubLabel;
            [SerializeField] private UILabel2 levelUpTapLabel;
            [SerializeField] private UILabel2 rankUpTapLabel;
            [SerializeField] private UILabel2 rankUpButtonLabel;

            public void SetStableLabels()
            {
                rankUpInfoLabel.text = TextManager.Instance["Forge.RankUp.StableLabels.RankUpInfo"];
                targetButtonLabel.text = TextManager.Instance["Forge.RankUp.StableLabels.TargetButtonTitle"];
                targetSubLabel.text = TextManager.Instance["Forge.RankUp.StableLabels.TargetButtonSub"];
                levelUpTapLabel.text = TextManager.Instance["Forge.RankUp.StableLabels.LevelUpTap"];
                rankUpTapLabel.text = TextManager.Instance["Forge.RankUp.StableLabels.RankUpTap"];
                rankUpButtonLabel.text = TextManager.Instance["Forge.RankUp.StableLabels.RankUpButton"];
            }
        }

        /// <summary>
        /// Holds one ingredient slot's widgets. SetActive and Reset are independent, and
        /// ResetIngerdientPage calls both to hide and clear a slot.
        /// </summary>
        [Serializable]
        public class IngredientSlot
        {
            [SerializeField] private UILabel2 name;
            [SerializeField] private UILabel2 amount;
            [SerializeField] private UITexture ingredientSkin;
            [SerializeField] private UILabel2 need;
            [SerializeField] private UISprite selected;
            [SerializeField] private UISprite noneBackground;
            [SerializeField] private UISprite rankIcon;

            public UILabel2 Name
            {
                get
                {
                    return name;
                }
            }

            public UILabel2 Amount
            {
                get
                {
                    return amount;
                }
            }

            public UITexture IngredientSkin
            {
                get
                {
                    return ingredientSkin;
                }
            }

            public UILabel2 Need
            {
                get
                {
                    return need;
                }
            }

            public UISprite Selected
            {
                get
                {
                    return selected;
                }
            }

            public UISprite NoneBackground
            {
                get
                {
                    return noneBackground;
                }
            }

            public UISprite RankIcon
            {
                get
                {
                    return rankIcon;
                }
            }

            /// <summary>
            /// Content widgets and the NoneBackground placeholder are toggled inversely. Selected
            /// and the rank icon are left to the callers.
            /// </summary>
            public void SetActive(bool isActive)
            {
                name.gameObject.SetActive(isActive);
                amount.gameObject.SetActive(isActive);
                ingredientSkin.gameObject.SetActive(isActive);
                need.gameObject.SetActive(isActive);

                NoneBackground.gameObject.SetActive(!isActive);
            }

            /// <summary>
            /// Clears text and texture and hides Selected and the rank icon without changing which
            /// content widgets are visible.
            /// </summary>
            public void Reset()
            {
                name.text = string.Empty;
                amount.text = string.Empty;
                ingredientSkin.mainTexture = null;
                ingredientSkin.enabled = false;
                Selected.gameObject.SetActive(false);
                rankIcon.gameObject.SetActive(false);
            }
        }
    }
}
