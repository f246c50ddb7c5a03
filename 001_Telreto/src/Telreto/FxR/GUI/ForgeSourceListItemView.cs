/*
 * Drives one row of a forge source list: a thumbnail, an info text copied to every label in
 * shortInfoLabels, rank icons that tint those labels, a selection cover and mark, a count badge,
 * an experience bar or trophy panel, a reason text and an optional lock icon. Both SetItemInfo
 * overloads hide the count badge, so SetCount has to follow them when a count should show. Init
 * starts the row unlocked.
 */
using System;
using System.Collections.Generic;
using Telreto.FxR.Util;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Telreto.FxR.GUI
{
    public class ForgeSourceListItemView : ViewBase
    {
        public ForgeSourceListItemView()
        {
        }

        public override void Init()
        {
            base.Init();
            ShowLock(false);
        }

        /// <summary>
        /// Builds the text as "Lv." plus the level, a space and the name, e.g. level 5 and name Axe
        /// give "Lv.5 Axe". It then applies the rank tint and icon before setting the thumbnail and
        /// the check state.
        /// </summary>
        public void SetItemInfo(int level, string name, string path, string rank, bool setting)
        {
            string nameInfo = "Lv." + level + " " + name;
            SetInfoLabel(nameInfo);
            SetRankIcon(rank);
            
            thumbNail.mainTexture = ResourceManager.Instance.LoadThumbResource(path);
            countLabel.gameObject.SetActive(false);
            SetCheckMark(setting);
        }

        /// <summary>
        /// Variant without level or rank. Passing null to SetRankIcon hides every rank icon and
        /// restores defaultRankColor on the labels.
        /// </summary>
        public void SetItemInfo(string name, string path, bool setting)
        {
            SetInfoLabel(name);
            SetRankIcon(null);

            thumbNail.mainTexture = ResourceManager.Instance.LoadThumbResource(path);
            countLabel.gameObject.SetActive(false);
            SetCheckMark(setting);
        }

        private void SetInfoLabel(string info)
        {
            foreach (UILabel2 shortInfoLabel in shortInfoLabels)
            {
                shortInfoLabel.text = info;
            }
        }

        /// <summary>
        /// The label tint is applied inside the loop over rankIcons, so with an empty rankIcons
        /// list the labels keep whatever color they had. A non-null rank takes both the font color
        /// and the icon sprite name from RankDataStorage.
        /// </summary>
        private void SetRankIcon(string rank)
        {
            foreach (UISprite rankIcon in rankIcons)
            {
                if (rank != null)
                {
                    RankDataStorage rankStorage = ModelManager.Instance.RankDataStorage;
                    Color color = rankStorage.GetFontColor(rank);
                    foreach (UILabel2 shortInfoLabel in shortInfoLabels)
                    {
                        shortInfoLabel.color = color;
                    }

                    rankIcon.gameObject.SetActive(true);
                    rankIcon.spriteName = rankStorage.GetIconName(rank);
                }
                else
                {
                    rankIcon.gameObject.SetActive(false);
                    foreach (UILabel2 shortInfoLabel in shortInfoLabels)
                    {
                        shortInfoLabel.color = defaultRankColor;
                    }
                }
            }
        }

        /// <summary>
        /// A maxCount of zero hides the badge, and a maxCount of 1 or a count of zero shows only
        /// maxCount. Otherwise the text is count/maxCount with the count wrapped in an [RGB] marker
        /// for StringUtil.Coloring, e.g. 2 and 5 give "[RGB]2[-]/5" colored with countLabelColor.
        /// </summary>
        public void SetCount(int count, int maxCount)
        {
            if (maxCount == 0)
            {
                countLabel.gameObject.SetActive(false);
            }
            else
            {
                countLabel.gameObject.SetActive(true);
                if (maxCount == 1 || count == 0)
                {
                    countLabel.text = maxCount.ToString();
                }
                else
                {
                    countLabel.text = StringUtil.Coloring(string.Format("[RGB]{0}[-]/{1}", count, maxCount),
                        countLabelColor);
                }
            }
        }

        public void SetCheckMark(bool setting)
        {
            selectedCover.gameObject.SetActive(setting);
            selectedMark.gameObject.SetActive(setting);
        }

        /// <summary>
        /// With true, only withProgress is active and trophyView is hidden. With false,
        /// withOutProgress takes its place.
        /// </summary>
        public void ShowProgressBar(bool isShow)
        {
            withOutProgress.SetActive(!isShow);
            trophyView.SetActive(false);
            withProgress.SetActive(isShow);
        }

        public void ShowTrophyView(bool isShow)
        {
            withOutProgress.SetActive(!isShow);
            trophyView.SetActive(isShow);
            withProgress.SetActive(!isShow);
        }

        /// <summary>
        /// The ratio is clamped to 0..1 before use and the percentage is truncated. For example, 45
        /// of 60 gives 0.75 and "75%", 1 of 3 gives 33%, and 70 of 60 is held at 100%.
        /// </summary>
        public void SetExpInfo(int curExp, int maxExp)
        {
            float ratio = (float)curExp / (float)maxExp;
            ratio = Math.Max(0.0f, ratio);
            ratio = Math.Min(1.0f, ratio);

            expProgressBar.sliderValue = ratio;
            int value = (int)(ratio * 100.0f);
            expProgressLabel.text = value.ToString() + "%";
        }

        /// <summary>
        /// An enabled row clears the reason text, and a disabled one shows the given reason.
        /// </summary>
        public void SetEnabled(bool isEnabled, string reason)
        {
            if (isEnabled)
            {
                reasonLabel.text = string.Empty;
            }
            else
            {
                reasonLabel.text = reason;
            }
        }

        public void ShowLock(bool isShow)
        {
            // lockIcon is optional, and rows without one ignore the call.
            if (lockIcon != null)
            {
                lockIcon.SetActive(isShow);
            }
        }
        
        [SerializeField]
        private UILabel2 reasonLabel;

        [SerializeField]
        private UITexture thumbNail;

        [SerializeField]
        private UISprite selectedCover;

        [SerializeField]
        private UISprite selectedMark;

        [SerializeField]
        private UILabel2 countLabel;

        [SerializeField]
        private Color countLabelColor;

        [SerializeField]
        private GameObject withOutProgress;

        [SerializeField]
        private GameObject withProgress;

        /// <summary>
        /// 레벨업 아이템 대신에 쓰이는 트로피 UI
        /// </summary>
        [SerializeField]
        private GameObject trophyView;

        [SerializeField]
        private List<UISprite> rankIcons;

        [SerializeField]
        private List<UILabel2> shortInfoLabels;

        [SerializeField]
        private UILabel2 expProgressLabel;

        [SerializeField]
        private UISlider expProgressBar;

        [SerializeField]
        private Color defaultRankColor;

        [SerializeField]
        private GameObject lockIcon;
    }
}
