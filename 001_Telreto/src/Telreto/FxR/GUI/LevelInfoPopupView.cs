/*
 * Fills the player level info popup. The main view forwards data to serialized helper panels: a
 * name plate (nickname, grade, ranking, score, level), an experience panel (level text, percent
 * label, gauge), a row of reward slots, and two per-mode score panels. Init localizes fixed titles
 * and hides every reward slot, and SetRewardItemInfo reveals only the slots it fills. Grade
 * strings go through CommonUtil to become sprite names and display text, and rankings go through a
 * localized format string. The hell mode panel can be disabled as a whole, which shows a locked
 * notice in its place.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
    public class LevelInfoPopupView : PopupView
    {
        //玩家信息
        [SerializeField]
        private UITexture leaderTexture;
        [SerializeField]
        private LevelInfoPlate levelPlate;

        //经验信息
        [SerializeField]
        private LevelExpInfo expInfo;

        //奖励信息
        [SerializeField]
        private UILabel2 rewardTitle;
        [SerializeField]
        private List<LevelInfoRewardItem> rewardItems;

        //模式成绩
        [SerializeField]
        private ScoreInfoView normalModeScoreSet;
        [SerializeField]
        private ScoreInfoView hellModeScoreSet;

        [SerializeField]
        private UILabel2 hellLockedLabel;
        /// <summary>
        /// Shown only while hell score info is disabled, and hidden while it is enabled.
        /// </summary>
        [SerializeField]
        private GameObject hellLockedCarrier;

        /// <summary>
        /// Each reward item's Init caches its icon, label and default icon scale, and it must run
        /// before that item's SetInfo. Items are hidden right after, so only the slots given data
        /// later become visible.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if(rewardTitle!=null)
            {
                rewardTitle.text = TextManager.Instance["AdventureLevel.LevelInfoPopup.NextRewardTitle"];
            }

            if(hellLockedLabel!=null)
            {
                hellLockedLabel.text = TextManager.Instance["AdventureLevel.HellModeLocked"];
            }

            foreach(var item in rewardItems)
            {
                item.Init();
                item.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetNickname(string nickname)
        {
            levelPlate.SetNickname(nickname);
        }

        /// <summary>
        /// The plate name drives the grade icon sprite and the string form drives the grade label,
        /// both derived from the same main and sub grade pair.
        /// </summary>
        public void SetGradeInfo(string mainGrade, string subGrade)
        {
            var gradeName = CommonUtil.LeagueGradeToPlateName(mainGrade, subGrade);
            var gradeText = CommonUtil.LeagueGradeToString(mainGrade, subGrade);

            levelPlate.SetGradeInfo(gradeName, gradeText);
        }

        /// <summary>
        /// The localized template receives the ranking as its first format argument.
        /// </summary>
        public void SetGlobalRanking(int ranking)
        {
            var rankingText = string.Format(TextManager.Instance["GlobalRanking.Ranking.Postfix"], ranking);

            levelPlate.SetRanking(rankingText);
        }

        public void SetScore(long score)
        {
            levelPlate.SetScore(score.ToString());
        }

        /// <summary>
        /// An index at or past the list's count is ignored, and so is a null slot; a filled slot is
        /// made visible before its info is set.
        /// </summary>
        public void SetRewardItemInfo(int index, string skinName, int amount)
        {
            if(index>=rewardItems.Count)
            {
                return;
            }

            var item = rewardItems[index];
            if(item==null)
            {
                return;
            }

            item.SetActive(true);
            item.SetInfo(skinName, amount);
        }

        /// <summary>
        /// Expects a fraction; the experience panel turns it into a percent label and uses the
        /// fraction directly as the gauge value.
        /// </summary>
        public void SetExpRatio(float expRation)
        {
            expInfo.SetExpRation(expRation);
        }

        /// <summary>
        /// The experience panel shows "Lv.N" while the plate shows the bare number, for example 12
        /// gives "Lv.12" and "12".
        /// </summary>
        public void SetLevel(int level)
        {
            expInfo.SetLevel(level);
            levelPlate.SetLevel(level);
        }

        public void SetLeaderSkin(string leaderSkinName)
        {
            leaderTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(leaderSkinName);
        }

        /// <summary>
        /// Uses a badge name for the icon, unlike SetGradeInfo, which uses a plate name; the hell
        /// mode method below follows the same steps with its own mode label.
        /// </summary>
        public void SetNormalScoreInfo(string mainGrade, string subGrade, int ranking, long score)
        {
            var gradeBadgeName = CommonUtil.LeagueGradeToBadgeName(mainGrade, subGrade);

            var rankingText = string.Format(TextManager.Instance["GlobalRanking.Ranking.Postfix"], ranking);

            normalModeScoreSet.SetModeLabel(TextManager.Instance["GameMode.Normal.Name"]);
            normalModeScoreSet.SetGradeIcon(gradeBadgeName);
            normalModeScoreSet.SetRankingLabel(rankingText);
            normalModeScoreSet.SetScoreLabel(score.ToString());
        }

        public void SetHellModeScoreInfo(string mainGrade, string subGrade, int ranking, long score)
        {
            var gradeBadgeName = CommonUtil.LeagueGradeToBadgeName(mainGrade, subGrade);

            var rankingText = string.Format(TextManager.Instance["GlobalRanking.Ranking.Postfix"], ranking);

            hellModeScoreSet.SetModeLabel(TextManager.Instance["GameMode.Hell.Name"]);
            hellModeScoreSet.SetGradeIcon(gradeBadgeName);
            hellModeScoreSet.SetRankingLabel(rankingText);
            hellModeScoreSet.SetScoreLabel(score.ToString());
        }

        /// <summary>
        /// All four parts of the hell panel follow one flag, and the locked carrier takes the
        /// opposite state, so the locked notice replaces the panel.
        /// </summary>
        public void SetEnableHellScoreInfo(bool enable)
        {
            hellModeScoreSet.SetEnableParts(enable, enable, enable, enable);

            if(hellLockedCarrier!=null)
            {
                hellLockedCarrier.SetActive(!enable);
            }
        }
    }

    /// <summary>
    /// Experience panel showing the level and progress toward the next level as both text and
    /// gauge.
    /// </summary>
    [System.Serializable]
    public class LevelExpInfo
    {
        [SerializeField]
        private UILabel2 levelLabel;
        [SerializeField]
        private UILabel2 expRatioLabel;
        [SerializeField]
        private UISlider expGauge;

        public void SetLevel(int level)
        {
            if(levelLabel!=null)
            {
                levelLabel.text = string.Format("Lv.{0}", level);
            }
        }

        /// <summary>
        /// The cast truncates toward zero, so 0.456 shows "45%" and 0.999 shows "99%"; the gauge
        /// gets the unscaled fraction.
        /// </summary>
        public void SetExpRation(float ratio)
        {
            var ratioPer = ratio * 100.0f;

            if(expRatioLabel!=null)
            {
                expRatioLabel.text = string.Format("{0}%", (int)ratioPer);
            }

            if(expGauge!=null)
            {
                expGauge.sliderValue = ratio;
            }
        }
    }

    /// <summary>
    /// One reward slot; its icon and amount label are found among the item's children in Init, not
    /// serialized.
    /// </summary>
    [System.Serializable]
    public class LevelInfoRewardItem
    {
        [SerializeField]
        private GameObject item;

        private UITexture icon;
        private UILabel2 amountLabel;

        /// <summary>
        /// The icon scale captured in Init, used as the largest size an icon may take.
        /// </summary>
        private Vector3 defaultScale;

        /// <summary>
        /// GetComponentInChildren takes the first matching component under the item, so each slot
        /// should hold one texture and one label.
        /// </summary>
        public void Init()
        {
            icon = item.GetComponentInChildren<UITexture>();
            amountLabel = item.GetComponentInChildren<UILabel2>();

            defaultScale = icon.transform.localScale;
        }

        public void SetActive(bool isActive)
        {
            item.SetActive(isActive);
        }

        /// <summary>
        /// MakePixelPerfect resizes the icon to the texture's native size, then the larger axis is
        /// shrunk to fit the default scale while keeping the aspect ratio. Example: default 100x100
        /// and native 200x100 gives x greater than y, rate 0.5, so the result is 100x50. A smaller
        /// texture gives a rate of 1 or more and keeps its native size.
        /// </summary>
        public void SetInfo(string skinName, int amount)
        {
            if(icon!=null)
            {
                icon.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
                icon.MakePixelPerfect();

                var iconScale = icon.transform.localScale;
                if(iconScale.x>iconScale.y)
                {
                    var rate = defaultScale.x / iconScale.x;
                    if(rate<1.0f)
                    {
                        icon.transform.localScale = new Vector3(
                            defaultScale.x,
                            iconScale.y * rate,
                            iconScale.z);
                    }
                }
                else
                {
                    var rate = defaultScale.y / iconScale.y;
                    if(rate<1.0f)
                    {
                        icon.transform.localScale = new Vector3(
                            iconScale.x * rate,
                            defaultScale.y,
                            iconScale.z);
                    }
                }
            }

            if(amountLabel!=null)
            {
                amountLabel.text = amount.ToString();
            }
        }
    }

    /// <summary>
    /// Name plate widgets; each setter skips any widget left unassigned.
    /// </summary>
    [System.Serializable]
    public class LevelInfoPlate
    {
        [SerializeField]
        private UISprite    gradeIcon;

        [SerializeField]
        private UILabel2    gradeLabel;
        [SerializeField]
        private UILabel2    rankingLabel;
        [SerializeField]
        private UILabel2    levelLabel;
        [SerializeField]
        private UILabel2    nicknameLabel;
        [SerializeField]
        private UILabel2    scoreLabel;

        public void SetLevel(int level)
        {
            if(levelLabel!=null)
            {
                levelLabel.text = level.ToString();
            }
        }

        public void SetNickname(string nickname)
        {
            if(nicknameLabel!=null)
            {
                nicknameLabel.text = nickname;
            }
        }

        public void SetGradeInfo(string iconName, string gradeText)
        {
            if(gradeIcon!=null)
            {
                gradeIcon.spriteName = iconName;
            }

            if(gradeLabel!=null)
            {
                gradeLabel.text = gradeText;
            }
        }

        public void SetRanking(string ranking)
        {
            if(rankingLabel!=null)
            {
                rankingLabel.text = ranking;
            }
        }

        public void SetScore(string score)
        {
            if(scoreLabel!=null)
            {
                scoreLabel.text = score;
            }
        }
    }

    /// <summary>
    /// Score panel for one game mode; the same type serves both normal and hell mode in the popup.
    /// </summary>
    [System.Serializable]
    public class ScoreInfoView
    {
        [SerializeField]
        private UILabel2 modeLabel;
        [SerializeField]
        private UILabel2 rankingLabel;
        [SerializeField]
        private UILabel2 scoreLabel;
        [SerializeField]
        private UISprite gradeIcon;

        public void SetModeLabel(string mode)
        {
            if(modeLabel!=null)
            {
                modeLabel.text = mode;
            }
        }

        public void SetRankingLabel(string ranking)
        {
            if(rankingLabel!=null)
            {
                rankingLabel.text = ranking;
            }
        }

        public void SetScoreLabel(string score)
        {
            if(scoreLabel!=null)
            {
                scoreLabel.text = score;
            }
        }

        public void SetGradeIcon(string iconName)
        {
            if(gradeIcon!=null)
            {
                gradeIcon.spriteName = iconName;
            }
        }

        /// <summary>
        /// Each part's GameObject is toggled on its own, so callers can hide single parts.
        /// </summary>
        public void SetEnableParts(bool modeShow, bool rankingShow, bool scoreShow, bool gradeShow)
        {
            if(modeLabel!=null)
            {
                modeLabel.gameObject.SetActive(modeShow);
            }

            if(rankingLabel!=null)
            {
                rankingLabel.gameObject.SetActive(rankingShow);
            }

            if(scoreLabel!=null)
            {
                scoreLabel.gameObject.SetActive(scoreShow);
            }

            if(gradeIcon!=null)
            {
                gradeIcon.gameObject.SetActive(gradeShow);
            }
        }
    }
}
