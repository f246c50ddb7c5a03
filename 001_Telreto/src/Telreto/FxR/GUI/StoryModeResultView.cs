/*
 * Drives the story mode result screen: clear and penalty outcome icons, a key count message, a row
 * of reward boxes to open, a remaining-box purchase panel and an animated level and experience
 * plate. Init hides and resets everything. The caller then fills in results with
 * SetStoryResultInfo, which also fires the Intro tweens, fills and lays out reward boxes with
 * SetItemInfo and RefreshRewardItemPosition, and opens boxes by index or by root GameObject. Each
 * reward box is a StoryRewardItemView whose open state is read from whether its open object is
 * active. Its animations run through TelretoTween components called by ID, such as Pack, Shuffle,
 * Blink and FadeOut.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    using Util;
    using Common;
    public class StoryModeResultView : ViewBase
    {
        [SerializeField]
        private GameObject rewardObject;

        [SerializeField]
        private UILabel2 title;

        [SerializeField]
        private UILabel2 clearLabel;

        [SerializeField]
        private UISprite clearSuccessIcon;

        [SerializeField]
        private UISprite clearFailedIcon;

        [SerializeField]
        private UISprite clearKey;

        [SerializeField]
        private UILabel2 penaltyLabel;

        [SerializeField]
        private UISprite penaltySuccessIcon;

        [SerializeField]
        private UISprite penaltyFailedIcon;

        [SerializeField]
        private UISprite penaltyKey;

        [SerializeField]
        private UILabel2 successLabel;

        [SerializeField]
        private UILabel2 failedLabel;

        [SerializeField]
        private List<StoryRewardItemView> rewardItems;

        [SerializeField]
        private GameObject exitButton;

        [SerializeField]
        private GameObject retryButton;

        [SerializeField]
        private UILabel2 retryButtonLabel;

        [SerializeField]
        private UILabel2 closeButtonLabel;

        [SerializeField]
        private GameObject openMessage;

        [SerializeField]
        private UILabel2 openMessageLabel;

        [SerializeField]
        private LevelPlate levelPlate;

        [SerializeField]
        private RemainBoxOpenPanel remainBoxOpenPanel;

        private SpriteScaler presentIcon;

        /// <summary>
        /// Groups the level plate widgets; level and experience are shown statically through
        /// SetLevel, SetGrade and SetExpInfo, or animated through PlayExpInfo.
        /// </summary>
        [Serializable]
        private class LevelPlate
        {
            [SerializeField]
            public UISlider expGauge;
            [SerializeField]
            public UILabel2 expRatioLabel;
            [SerializeField]
            public UILabel2 getExpLabel;
            [SerializeField]
            public UISprite gradeIcon;
            [SerializeField]
            public UILabel2 levelLabel;
            
            /// <summary>
            /// Tween state: expValue holds the levels gained so far plus the fraction of the
            /// current level, levelValue the level shown, and prevExpValue the expValue from the
            /// last update.
            /// </summary>
            public int levelValue;
            public float expValue;
            float prevExpValue;

            public void SetLevel(int level)
            {
                if(levelLabel != null)
                {
                    levelLabel.text = level.ToString();
                }
            }

            public void SetGrade(string mainGrade, string subGrade)
            {
                if(gradeIcon != null)
                {
                    gradeIcon.spriteName = CommonUtil.LeagueGradeToPlateName(mainGrade, subGrade);
                }
            }

            /// <summary>
            /// expRatio is a 0 to 1 fraction; the percent text truncates, e.g. 0.999 shows 99%
            /// while the gauge gets the exact value.
            /// </summary>
            public void SetExpInfo(float expRatio, double getExp)
            {
				float expPercent = expRatio * 100;
                if (expRatioLabel != null)
                {
					expRatioLabel.text = string.Format("{0}%", (int)expPercent);
                }

                if (expGauge != null)
                {
                    expGauge.sliderValue = expRatio;
                }

                if(getExpLabel != null)
                {
                    getExpLabel.text = string.Format(TextManager.Instance["GameResult.GainedExp"], getExp);
                }
            }

            /// <summary>
            /// Animates from startLevel at startRatio to endLevel at endRatio over 1.5 seconds,
            /// unaffected by time scale. It only runs when both the gauge and the ratio label
            /// exist; otherwise onComplete is never called.
            /// </summary>
            public void PlayExpInfo(int startLevel, int endLevel, float startRatio, float endRatio, double getExp, System.Action onComplete)
            {
                levelValue = startLevel;

                if (levelLabel != null)
                {
                    levelLabel.text = levelValue.ToString();
                }

                if (getExpLabel != null)
                {
                    getExpLabel.text = string.Format(TextManager.Instance["GameResult.GainedExp"], getExp);
                }

                if (expGauge != null && expRatioLabel != null)
                {
                    expValue = startRatio;
                    expGauge.sliderValue = startRatio;
					expRatioLabel.text = string.Format("{0}%", (int)(startRatio * 100));
                    // Level and ratio are packed into one float: startLevel 5 at 0.4 to endLevel 7
                    // at 0.25 tweens expValue from 0.4 to 2.25, and each whole number crossed is
                    // one level gained.
                    float endValue = endRatio + (endLevel - startLevel);
                    Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
                    // The field is named by string, so renaming expValue would break the tween.
                    parms.Prop("expValue", endValue);
                    parms.Ease(Holoville.HOTween.EaseType.EaseInOutQuad);
                    parms.UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
                    parms.OnUpdate(OnExpTweenUpdate);
                    // On completion the plate is snapped to the exact end level and the fractional
                    // end ratio, so the final display does not depend on how the frames fell.
                    parms.OnComplete(() => {
                        SetLevel(endLevel);
                        SetExpInfo(endRatio - (int)endRatio, getExp);
                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    });

                    Holoville.HOTween.HOTween.To(this, 1.5f, parms);
                }
            }

            void OnExpTweenUpdate()
            {
                // A change in the integer part since the last update counts as one level up; two
                // integers crossed in a single frame still add only one.
                if ((int)prevExpValue != (int)expValue)
                {
                    levelValue++;
                    if (levelLabel != null)
                    {
                        levelLabel.text = levelValue.ToString();
                    }
                }
                
                // Only the fractional part is shown: expValue 1.3 displays a gauge of 0.3 and 30%.
                var ratioValue = expValue - (int)expValue;
                expGauge.sliderValue = ratioValue;
                expRatioLabel.text = string.Format("{0}%", (int)(ratioValue*100));
                prevExpValue = expValue;
            }
        }

        /// <summary>
        /// Sets the static texts and hides every icon, label, message, button and panel, then
        /// resets all reward boxes to inactive and without collision; results are filled in later
        /// by the other methods.
        /// </summary>
        public override void Init()
        {
            base.Init();

            title.text = TextManager.Instance["StoryModeResult.Title"];
            failedLabel.text = TextManager.Instance["StoryModeResult.StoryFailed"];
            retryButtonLabel.text = TextManager.Instance["StoryModeResult.RetryButton"];

            if (closeButtonLabel != null)
            {
                closeButtonLabel.text = TextManager.Instance["GameResult.CloseButton"];
            }

            clearLabel.text = string.Empty;
            penaltyLabel.text = string.Empty;

            clearSuccessIcon.gameObject.SetActive(false);
            clearFailedIcon.gameObject.SetActive(false);
            clearKey.gameObject.SetActive(false);

            penaltySuccessIcon.gameObject.SetActive(false);
            penaltyFailedIcon.gameObject.SetActive(false);
            penaltyKey.gameObject.SetActive(false);

            successLabel.gameObject.SetActive(false);
            failedLabel.gameObject.SetActive(false);

            openMessage.gameObject.SetActive(false);
            SetNextButtonsActive(false);

            SetRemainBoxOpenView(false);

            foreach (StoryRewardItemView view in rewardItems)
            {
                view.Reset();
            }
        }

        protected override void OnDestroy()
        {
            // Stops tweens targeting the level plate so their update and completion callbacks
            // don't write to labels after the view is destroyed.
            Holoville.HOTween.HOTween.Kill(levelPlate);
            base.OnDestroy();
        }

        /// <summary>
        /// Exit and retry buttons are always shown or hidden together.
        /// </summary>
        public void SetNextButtonsActive(bool active)
        {
            exitButton.SetActive(active);
            retryButton.SetActive(active);
        }

        public void SetRemainBoxOpenView(bool active)
        {
            remainBoxOpenPanel.SetView(active);
        }

        /// <summary>
        /// Only unopened boxes blink; PlayBlinkItem activates the open object, so those boxes
        /// report IsOpen afterwards.
        /// </summary>
        public void BlinkRemainReward()
        {
            foreach(StoryRewardItemView view in rewardItems)
            {
                if (!view.IsOpen)
                {
                    view.PlayBlinkItem();
                }
            }
        }

        public void SetRemainBoxOpenInfo(int remainBox, int price)
        {
            remainBoxOpenPanel.SetRemainInfo(remainBox, price);
        }

        public void ShowSuccessLabel(bool show)
        {
            successLabel.gameObject.SetActive(show);
        }

        public void SetStoryInfo(string clearText, string penaltyText)
        {
            clearLabel.text = clearText;
            penaltyLabel.text = penaltyText;
        }

        public void SetStoryResultInfo(bool isClear, bool isPenalty, int keyCount)
        {
            SetStoryClear(isClear);
            SetStoryPenalty(isPenalty);
            SetKeyCount(keyCount);

            // Intro is fired on every TelretoTween on this GameObject after the result widgets are
            // set.
            TelretoTween[] tweens = this.GetComponents<TelretoTween>();
            foreach(TelretoTween tween in tweens)
            {
                tween.OnCall("Intro");
            }
        }

        /// <summary>
        /// Marks the end of reward opening: success label on, end message shown, remaining-box
        /// panel hidden.
        /// </summary>
        public void SetAllRewardReceived()
        {
            ShowSuccessLabel(true);

            openMessageLabel.text = TextManager.Instance["StoryModeResult.OpenEndMessage"];
            openMessage.gameObject.SetActive(true);
            SetRemainBoxOpenView(false);
        }

        /// <summary>
        /// On clear the success and key icons show together; otherwise only the failed icon shows.
        /// SetStoryPenalty follows the same pattern.
        /// </summary>
        private void SetStoryClear(bool isClear)
        {
            clearSuccessIcon.gameObject.SetActive(isClear);
            clearFailedIcon.gameObject.SetActive(!isClear);
            clearKey.gameObject.SetActive(isClear);
        }

        private void SetStoryPenalty(bool isPenalty)
        {
            penaltySuccessIcon.gameObject.SetActive(isPenalty);
            penaltyFailedIcon.gameObject.SetActive(!isPenalty);
            penaltyKey.gameObject.SetActive(isPenalty);
        }

        /// <summary>
        /// Zero keys shows the failed label; any other count shows the success label formatted with
        /// the count, e.g. 2 fills the StorySuccess template with 2.
        /// </summary>
        private void SetKeyCount(int keyCount)
        {
            if (keyCount == 0)
            {
                failedLabel.gameObject.SetActive(true);
                successLabel.gameObject.SetActive(false);
            }
            else
            {
                failedLabel.gameObject.SetActive(false);
                successLabel.gameObject.SetActive(true);

                successLabel.text = string.Format(TextManager.Instance["StoryModeResult.StorySuccess"], keyCount);
            }
        }

        /// <summary>
        /// Only boxes whose root is active in the hierarchy shuffle.
        /// </summary>
        public void PlayShuffleItem()
        {
            foreach(StoryRewardItemView item in rewardItems)
            {
                if (item.IsActive)
                {
                    item.PlayShffule();
                }
            }
        }

        /// <summary>
        /// Indexes at or past the list length report not opened.
        /// </summary>
        public bool IsRewardOpened(int index)
        {
            if (index < rewardItems.Count)
            {
                return rewardItems[index].IsOpen;
            }

            return false;
        }

        /// <summary>
        /// Filling a box also activates its root, which makes it count as active for layout and
        /// shuffling; indexes at or past the list length are ignored.
        /// </summary>
        public void SetItemInfo(int index, string skinName, int amount)
        {
            if (index < rewardItems.Count)
            {
                rewardItems[index].SetRewardInfo(skinName, amount);
            }
        }

        public void SetAllItemOpen()
        {
            foreach(StoryRewardItemView view in rewardItems)
            {
                if (view.IsActive)
                {
                    view.SetOpen(true);
                }
            }
        }

        public void SetAllItemClose()
        {
            foreach (StoryRewardItemView view in rewardItems)
            {
                if (view.IsActive)
                {
                    view.SetOpen(false);
                }
            }
        }

        /// <summary>
        /// Boxes are matched by their root GameObject; an unknown object reports false.
        /// </summary>
        public bool IsOpenItem(GameObject itemRoot)
        {
            StoryRewardItemView item = rewardItems.Find(i => i.Root == itemRoot);

            if (item != null)
            {
                return item.IsOpen;
            }

            return false;
        }

        /// <summary>
        /// Fills the box with this root, opens it and removes its question mark; opening also
        /// disables its collider. Unknown roots do nothing.
        /// </summary>
        public void SetItemOpen(GameObject itemRoot, string skinName, int amount)
        {
            StoryRewardItemView item = rewardItems.Find(i => i.Root == itemRoot);

            if (item != null)
            {
                item.SetRewardInfo(skinName, amount);
                item.SetOpen(true);
                item.QuestionMark.SetActive(false);
            }
        }

        /// <summary>
        /// Centers active boxes 200 units apart: 3 boxes start at x = -100 * 2 = -200 and sit at
        /// -200, 0 and 200, while a single box sits at 0. Each box is then opened and plays Pack.
        /// </summary>
        public void RefreshRewardItemPosition()
        {
            List<StoryRewardItemView> enabledItems = rewardItems.FindAll(item => item.IsActive);
            Vector3 position = new Vector3( -100 * (enabledItems.Count - 1), 0, 0);

            foreach (StoryRewardItemView view in enabledItems)
            {
                view.SetPosition(position);
                position.x += 200;
                view.PlayPack();
            }
        }

        /// <summary>
        /// With no keys left the end message shows and all question marks hide; otherwise the open
        /// prompt shows and question marks appear on unopened boxes only.
        /// </summary>
        public void ShowOpenMessage(int keyCount)
        {
            openMessage.gameObject.SetActive(true);

            if (keyCount == 0)
            {
                openMessageLabel.text = TextManager.Instance["StoryModeResult.OpenEndMessage"];

                foreach (StoryRewardItemView item in rewardItems)
                {
                    item.QuestionMark.SetActive(false);
                }
            }
            else
            {
                openMessageLabel.text = TextManager.Instance["StoryModeResult.OpenMessage"];

                foreach(StoryRewardItemView item in rewardItems)
                {
                    if (!item.IsOpen)
                    {
                        item.QuestionMark.SetActive(true);
                    }
                }
            }
        }

        public void HideOpenMessage()
        {
            openMessage.gameObject.SetActive(false);
        }

        /// <summary>
        /// With exceptOpened, opened boxes keep their collider state; all other boxes are set to
        /// the given state.
        /// </summary>
        public void SetItemEnabled(bool enabled, bool exceptOpened)
        {
            foreach (StoryRewardItemView view in rewardItems)
            {
                if (view.IsOpen && exceptOpened)
                {
                    continue;
                }

                view.SetEnabled(enabled);
            }
        }

        /// <summary>
        /// Unopened boxes fade out once opening is finished.
        /// </summary>
        public void SetItemDone()
        {
            foreach (StoryRewardItemView view in rewardItems)
            {
                if (!view.IsOpen)
                {
                    view.PlayFadeOut();
                }
            }
        }

        public void SetGrade(string mainGrade, string subGrade)
        {
            levelPlate.SetGrade(mainGrade, subGrade);
        }

        public void SetLevelInfo(int level, float expRatio, double getExp)
        {
            levelPlate.SetLevel(level);
            levelPlate.SetExpInfo(expRatio, getExp);
        }

        public void PlayLevelInfo(int startLevel, int endLevel, float startExp, float endExp, int getExp, System.Action onComplete)
        {
            // The getExp argument is passed on to the plate as the gained
            // experience.
            levelPlate.PlayExpInfo(startLevel, endLevel, startExp, endExp, getExp, onComplete);
        }
    }

    /// <summary>
    /// Panel offering to open the remaining boxes; every widget is null-checked, so any of them can
    /// be left unassigned.
    /// </summary>
    [System.Serializable]
    public class RemainBoxOpenPanel
    {
        [SerializeField]
        private GameObject remainBoxSet;

        [SerializeField]
        private UILabel2 title;

        [SerializeField]
        private UILabel2 body;

        [SerializeField]
        private UILabel2 remainBox;

        [SerializeField]
        private UILabel2 price;

        public void SetRemainInfo(int remainBox, int price)
        {
            if (title != null)
            {
                title.text = TextManager.Instance["StoryModeResult.Remain.Title"];
            }

            if (body != null)
            {
                body.text = TextManager.Instance["StoryModeResult.Remain.Contents"];
            }

            // The parameters share names with the fields, so this. selects the label and the bare
            // name the number.
            if (this.price != null)
            {
                this.price.text = price.ToString();
            }

            if (this.remainBox != null)
            {
                this.remainBox.text = remainBox.ToString();
            }
        }

        public void SetView(bool enable)
        {
            if (remainBoxSet != null)
            {
                remainBoxSet.SetActive(enable);
            }
        }
    }

    /// <summary>
    /// One reward box: a root with closed and open states, a box sprite, a question mark, a
    /// portrait and an amount. Its state lives in which child objects are active.
    /// </summary>
    [Serializable]
    public class StoryRewardItemView
    {
        [SerializeField]
        private GameObject rootObj;

        [SerializeField]
        private GameObject closeRewardObj;

        [SerializeField]
        private GameObject openRewardObj;

        [SerializeField]
        private GameObject openBoxSprite;

        [SerializeField]
        private GameObject questionMark;

        [SerializeField]
        private UITexture portrait;

        [SerializeField]
        private UILabel2 amountLabel;

        public GameObject QuestionMark
        {
            get
            {
                return questionMark;
            }
        }

        public GameObject Root
        {
            get
            {
                return rootObj;
            }
        }

        /// <summary>
        /// Uses activeInHierarchy, so a box under an inactive parent counts as inactive; IsOpen
        /// below reads the open object the same way.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return rootObj.activeInHierarchy;
            }
        }

        public bool IsOpen
        {
            get
            {
                return openRewardObj.activeInHierarchy;
            }
        }

        public void SetPosition(Vector3 position)
        {
            rootObj.transform.localPosition = position;
        }

        /// <summary>
        /// Hides the box completely and disables its collider, so it neither shows nor receives
        /// raycast hits until SetRewardInfo activates the root.
        /// </summary>
        public void Reset()
        {
            rootObj.SetActive(false);
            closeRewardObj.SetActive(false);
            openRewardObj.SetActive(false);
            questionMark.SetActive(false);

            SetEnabled(false);
        }

        public void SetRewardInfo(string skinName, int amount)
        {
            rootObj.SetActive(true);
            // MakePixelPerfect resizes the portrait to the loaded thumbnail's size.
            portrait.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
            portrait.MakePixelPerfect();

            amountLabel.text = amount.ToString();
        }

        /// <summary>
        /// Opens the box before firing the Pack tweens, so packing always shows the open state with
        /// the collider disabled.
        /// </summary>
        public void PlayPack()
        {
            SetOpen(true);

            TelretoTween[] tweens = rootObj.GetComponents<TelretoTween>();
            foreach (TelretoTween tween in tweens)
            {
                tween.OnCall("Pack");
            }
        }

        public void PlayShffule()
        {
            TelretoTween[] tweens = rootObj.GetComponents<TelretoTween>();
            foreach (TelretoTween tween in tweens)
            {
                tween.OnCall("Shuffle");
            }
        }

        public void PlayFadeOut()
        {
            TelretoTween[] tweens = rootObj.GetComponents<TelretoTween>();
            foreach (TelretoTween tween in tweens)
            {
                tween.OnCall("FadeOut");
            }
        }

        /// <summary>
        /// Shows the open object without the box sprite while Blink plays; SetOpen later stops the
        /// Blink tween and sets both objects together.
        /// </summary>
        public void PlayBlinkItem()
        {
            openRewardObj.SetActive(true);
            openBoxSprite.SetActive(false);

            TelretoTween[] tweens = rootObj.GetComponents<TelretoTween>();
            foreach (TelretoTween tween in tweens)
            {
                tween.OnCall("Blink");
            }
        }

        /// <summary>
        /// A disabled collider keeps raycasts from hitting the box.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            rootObj.collider.enabled = isEnabled;
        }

        /// <summary>
        /// The open and closed objects are mutually exclusive. Opening disables the collider so a
        /// box can't be hit again; closing leaves the collider as it was.
        /// </summary>
        public void SetOpen(bool isOpen)
        {
            openRewardObj.SetActive(isOpen);
            openBoxSprite.SetActive(isOpen);
            closeRewardObj.SetActive(!isOpen);
            StopBlinkItem();

            if (isOpen)
            {
                SetEnabled(false);
            }
        }

        private void StopBlinkItem()
        {
            TelretoTween[] tweens = rootObj.GetComponents<TelretoTween>();

            foreach (TelretoTween tween in tweens)
            {
                // Only tweens with ID Blink are killed and reset; other tweens keep running.
                if(tween.ID.Equals("Blink"))
                {
                    tween.KillHotweenAndReset();
                }
            }
        }
    }
}
