/*
 * Draws one entry of a forge item list. The entry has a thumbnail, a name line, selection marks, a
 * count, a lock icon and one of three info panels. SetItemInfo fills all three nested panels and
 * then activates the trophy panel or the rank panel. A later SetItemExpInfo swaps in the progress
 * panel. SetItemInfo also clears the count and the selection, so SetCount and SetItemSelect take
 * effect only when called after it.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ForgeListItemView : ViewBase
    {
        [SerializeField]
        private UILabel2 stateLabel;
        [SerializeField]
        private UITexture itemTexture;
        [SerializeField]
        private UISprite selectedMark;
        [SerializeField]
        private UISprite selectedBack;
        [SerializeField]
        private UILabel2 countLabel;
        [SerializeField]
        private TrophyInfo trophyInfo;
        [SerializeField]
        private WithProgress withProgress;
        [SerializeField]
        private WithOutProgress withOutProgress;
        /// <summary>
        /// Colour for the selected part of the "selected/max" count text in SetCount.
        /// </summary>
        [SerializeField]
        private Color countLabelColor;
        /// <summary>
        /// Name colour used when no rank is given, as for trophies and plain items.
        /// </summary>
        [SerializeField]
        private Color defaultRankColor;

		[SerializeField]
		private UISprite lockIcon;

        public override void Init()
        {
            base.Init();
			// New entries start unlocked.
			SetItemLock (false);
        }

        public void SetItemInfo(string name, string imagePath)
        {
            // Passes null rank and level, so the name shows plainly and the trophy panel is the
            // one activated.
            SetItemInfo(name, imagePath, null, null);
        }

        /// <summary>
        /// Rank and level are optional and independent. A non-empty rank selects the rank panel and
        /// its icon and colour. A non-empty level only prefixes the text.
        /// </summary>
        public void SetItemInfo(string name, string imagePath, string rank, string levelString)
        {
            if (countLabel != null)
            {
                countLabel.text = string.Empty;
            }

            if (itemTexture != null)
            {
                // The thumbnail is loaded by path on each call, so a recycled entry replaces its
                // previous image.
                itemTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(imagePath);
            }
            SetItemSelect(false);

            string infoText = name;
            Color rankColor = defaultRankColor;
            string rankSpriteName = string.Empty;

            bool showTrophy = true;
            if (!string.IsNullOrEmpty(levelString))
            {
                // For example, level "5" and name "Sword" produce "Lv.5 Sword".
                infoText = string.Format("Lv.{0} {1}", levelString, name);
            }

            if (!string.IsNullOrEmpty(rank))
            {
                RankDataStorage rankStorage = ModelManager.Instance.RankDataStorage;
                rankSpriteName = rankStorage.GetIconName(rank);
                rankColor = rankStorage.GetFontColor(rank);
                showTrophy = false;
            }

            // All three panels get the same text and colour, so switching panels later needs no
            // new data.
            trophyInfo.SetInfo(infoText, rankColor);
            withProgress.SetInfo(infoText, rankSpriteName, rankColor);
            withOutProgress.SetInfo(infoText, rankSpriteName, rankColor);

            trophyInfo.SetActive(showTrophy);
            // The progress panel is always hidden here. Call SetItemExpInfo after this method to
            // show it.
            withProgress.SetActive(false);
            withOutProgress.SetActive(!showTrophy);
        }

        /// <summary>
        /// Shows only the progress panel. It relies on SetItemInfo having already set that panel's
        /// text and rank icon.
        /// </summary>
        public void SetItemExpInfo(int curExp, int maxExp)
        {
            withProgress.SetItemExpInfo(curExp, maxExp);

            trophyInfo.SetActive(false);
            withProgress.SetActive(true);
            withOutProgress.SetActive(false);
        }

        public void SetItemSelect(bool isSelect)
        {
            if (selectedMark != null)
            {
                selectedMark.gameObject.SetActive(isSelect);
            }
            if (selectedBack != null)
            {
                selectedBack.gameObject.SetActive(isSelect);
            }
        }

        /// <summary>
        /// A maxCount of 0 hides the label entirely.
        /// </summary>
        public void SetCount(int selectedCount, int maxCount)
        {
            if (countLabel != null)
            {
                if (maxCount == 0)
                {
                    countLabel.gameObject.SetActive(false);
                }
                else
                {
                    countLabel.gameObject.SetActive(true);

                    // 숫자 가리기 기획으로 인해 변경 (최대 수량이 1이거나 가진게 없으면 최대숫자만)
                    if (maxCount == 1 || selectedCount == 0)
                    {
                        countLabel.text = maxCount.ToString();
                    }
                    else
                    {
                        // For example, 2 of 5 formats "[RGB]2[-]/5" before StringUtil.Coloring
                        // applies countLabelColor. Single-quantity or unselected items show just
                        // the maximum, such as "5".
                        countLabel.text = StringUtil.Coloring(string.Format("[RGB]{0}[-]/{1}", selectedCount, maxCount), countLabelColor);
                    }
                }
            }
        }

        public void SetStateMessage(string message)
        {
            stateLabel.text = message;
        }

		public void SetItemLock(bool isLock)
		{
			if (lockIcon != null) {
				lockIcon.gameObject.SetActive (isLock);
			}
		}

        /// <summary>
        /// Panel with a rank icon, name and experience bar, made visible by SetItemExpInfo.
        /// </summary>
        [Serializable]
        class WithProgress
        {
            [SerializeField]
            private GameObject rootObject;
            [SerializeField]
            private UISprite rankIcons;
            [SerializeField]
            private UILabel2 infoLabel;
            [SerializeField]
            private UILabel2 progressLabel;
            [SerializeField]
            private UISlider progressBar;

            public void SetActive(bool isActive)
            {
                if (rootObject != null)
                {
                    rootObject.SetActive(isActive);
                }
            }

            public void SetInfo(string infoText, string rankSpriteName, Color rankColor)
            {
                if (string.IsNullOrEmpty(rankSpriteName))
                {
                    rankIcons.gameObject.SetActive(false);
                }
                else
                {
                    rankIcons.gameObject.SetActive(true);
                    rankIcons.spriteName = rankSpriteName;
                }

                if (infoLabel != null)
                {
                    infoLabel.text = infoText;
                    infoLabel.color = rankColor;
                }
            }

            /// <summary>
            /// A non-positive maximum shows 0% and avoids dividing by zero. Otherwise the ratio is
            /// clamped to 0..1 and the percent is truncated. For example, 37/120 gives 0.308 and
            /// "30%", and 150/100 clamps to 1 and "100%".
            /// </summary>
            public void SetItemExpInfo(int curExp, int maxExp)
            {
                if (maxExp <= 0)
                {
                    progressLabel.text = "0%";
                    progressBar.sliderValue = 0;
                }
                else
                {
                    float value = (float)curExp / (float)maxExp;
                    value = Math.Max(0, value);
                    value = Math.Min(1, value);
                    progressBar.sliderValue = value;

                    int percentOfCurExp = (int)(value * 100);
                    progressLabel.text = percentOfCurExp.ToString() + "%";
                }
            }

        }

        /// <summary>
        /// Panel with a rank icon and name but no bar, shown when SetItemInfo gets a rank.
        /// </summary>
        [Serializable]
        class WithOutProgress
        {
            [SerializeField]
            private GameObject rootObject;
            [SerializeField]
            private UISprite rankIcons;
            [SerializeField]
            private UILabel2 infoLabel;

            public void SetActive(bool isActive)
            {
                if (rootObject != null)
                {
                    rootObject.SetActive(isActive);
                }
            }

            /// <summary>
            /// An empty sprite name hides the rank icon instead of showing a blank sprite.
            /// </summary>
            public void SetInfo(string infoText, string rankSpriteName, Color rankColor)
            {
                if (string.IsNullOrEmpty(rankSpriteName))
                {
                    rankIcons.gameObject.SetActive(false);
                }
                else
                {
                    rankIcons.gameObject.SetActive(true);
                    rankIcons.spriteName = rankSpriteName;
                }

                if (infoLabel != null)
                {
                    infoLabel.text = infoText;
                    infoLabel.color = rankColor;
                }
            }
        }

        /// <summary>
        /// Name-only panel, shown when SetItemInfo gets no rank.
        /// </summary>
        [Serializable]
        class TrophyInfo
        {
            [SerializeField]
            private GameObject rootObject;
            [SerializeField]
            private UILabel2 infoLabel;

            public void SetActive(bool isActive)
            {
                if (rootObject != null)
                {
                    rootObject.SetActive(isActive);
                }
            }

            public void SetInfo(string infoText, Color rankColor)
            {
                if (infoLabel != null)
                {
                    infoLabel.text = infoText;
                    infoLabel.color = rankColor;
                }
            }
        }
    }
}
