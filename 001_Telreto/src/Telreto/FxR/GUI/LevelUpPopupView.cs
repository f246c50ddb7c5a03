/*
 * Fills the level up popup with the new level, the boosts or modes the level up changed, and the
 * rewards received. Init hides every reward icon and label, localizes the fixed labels and sets
 * the popup title. SetLevelUpBoostUnlock first puts every boost slot into a locked "unmodified"
 * state, then fills slots in a fixed order, one per change found, until the changes or the slots
 * run out. SetRewardItem reveals and fills one reward slot at a time, scaling each icon to fit the
 * slot.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

namespace Telreto.FxR.GUI
{
    public class LevelUpPopupView : PopupView
    {
        [SerializeField]
        private UILabel2 levelLabel;

        [SerializeField]
        private StableLabels stableLabels;

        /// <summary>
        /// Filled from index 0 upward; slots with no change keep the locked "unmodified" message.
        /// </summary>
        [SerializeField]
        private List<LevelBoostItemView> levelupBoostItems;

        /// <summary>
        /// Reward slots addressed by index; each one stays hidden until SetRewardItem fills it.
        /// </summary>
        [SerializeField] 
        private List<LevelUpRewardItem> rewardItems;

        /// <summary>
        /// Reward items are hidden before anything else, so only slots later passed to
        /// SetRewardItem appear.
        /// </summary>
        public override void Init()
        {
            base.Init();

            InitRewardItems();

            stableLabels.Init();

            SetTitle(TextManager.Instance["AdventureLevel.LevelPopup.Title"]);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetLevel(int level)
        {
            if(levelLabel!=null)
            {
                levelLabel.text = level.ToString();
            }
        }

        /// <summary>
        /// Six checks run in a fixed order: score boost, berserk slot, blitz mode, hell mode, story
        /// resurrect and damage boost. Each change that applies takes the next slot, and the method
        /// stops once the slots are full. Example: three slots with the score boost changed and
        /// hell mode newly opened puts the score boost in slot 0, hell mode in slot 1, and leaves
        /// slot 2 locked. At least one slot must exist if any change is present, since the slot is
        /// indexed before the count is checked.
        /// </summary>
        public void SetLevelUpBoostUnlock(LevelUpPopupEntityMetaData data)
        {
            // Index of the next free slot; it moves forward only when a change is written.
            int unlockSlotHead = 0;

            foreach(var item in levelupBoostItems)
            {
                // Every slot starts locked, with the "unmodified" message and no lock icon, so
                // slots left unused after the checks still show that message.
                item.ShowLockWidthMessage(TextManager.Instance["AdventureLevel.BoostItem.UnmodifiedBoost"], false);
            }

            // Numeric changes show both values through the same localized template, with the arrow
            // between them.
            if(data.PrevScoreBoostValue!=data.CurScoreBoostValue)
            {
                levelupBoostItems[unlockSlotHead].ShowLock(false);
                levelupBoostItems[unlockSlotHead].SetBoostInfo(
                    TextManager.Instance["AdventureLevel.ScoreBoost.Title"],
                    string.Format(TextManager.Instance["AdventureLevel.ScoreBoost.Value"],data.PrevScoreBoostValue),
                    string.Format(TextManager.Instance["AdventureLevel.ScoreBoost.Value"],data.CurScoreBoostValue),
                    true);

                unlockSlotHead += 1;

                if(unlockSlotHead>=levelupBoostItems.Count)
                {
                    return;
                }
            }

            if(data.PrevBerserkSlotAdd!=data.CurBerserkSlotAdd)
            {
                levelupBoostItems[unlockSlotHead].ShowLock(false);
                levelupBoostItems[unlockSlotHead].SetBoostInfo(
                    TextManager.Instance["AdventureLevel.BerserkSlotAdd.Title"],
                    string.Format(TextManager.Instance["AdventureLevel.BerserkSlotAdd.Value"],data.PrevBerserkSlotAdd),
                    string.Format(TextManager.Instance["AdventureLevel.BerserkSlotAdd.Value"],data.CurBerserkSlotAdd),
                    true);

                unlockSlotHead += 1;

                if(unlockSlotHead>=levelupBoostItems.Count)
                {
                    return;
                }
            }

            
            // A mode counts only when it goes from closed to open; no values are shown and the
            // arrow is hidden.
            if(!data.PrevBlitzModeOpen && data.CurBlitzModeOpen)
            {
                levelupBoostItems[unlockSlotHead].ShowLock(false);
                levelupBoostItems[unlockSlotHead].SetBoostInfo(
                    TextManager.Instance["AdventureLevel.BlitzModeOpen.Title"],
                    string.Empty,
                    string.Empty,
                    false);
                
                unlockSlotHead += 1;
                
                if(unlockSlotHead>=levelupBoostItems.Count)
                {
                    return;
                }
            }

            if (!data.PrevHellModeOpen && data.CurHellModeOpen)
            {
                levelupBoostItems[unlockSlotHead].ShowLock(false);
                levelupBoostItems[unlockSlotHead].SetBoostInfo(
                    TextManager.Instance["AdventureLevel.HellModeOpen.Title"],
                    string.Empty,
                    string.Empty,
                    false);

                unlockSlotHead += 1;

                if (unlockSlotHead >= levelupBoostItems.Count)
                {
                    return;
                }
            }

            // Counts only when the value changed and is now true.
            if(data.PrevStoryResurrect!=data.CurStoryResurrect && data.CurStoryResurrect==true)
            {
                levelupBoostItems[unlockSlotHead].ShowLock(false);
                levelupBoostItems[unlockSlotHead].SetBoostInfo(
                    TextManager.Instance["AdventureLevel.StoryResurrect.Title"],
                    string.Empty,
                    string.Empty,
                    false);

                unlockSlotHead += 1;

                if(unlockSlotHead>=levelupBoostItems.Count)
                {
                    return;
                }
            }

            // This is the last check, so its early return ends the method at the same point as
            // falling through.
            if(data.PrevDamageBoost!=data.CurDamageBoost)
            {
                levelupBoostItems[unlockSlotHead].ShowLock(false);
                levelupBoostItems[unlockSlotHead].SetBoostInfo(
                    TextManager.Instance["AdventureLevel.DamageBoost.Title"],
                    string.Format(TextManager.Instance["AdventureLevel.DamageBoost.Value"],data.PrevDamageBoost),
                    string.Format(TextManager.Instance["AdventureLevel.DamageBoost.Value"],data.CurDamageBoost),
                    true);

                unlockSlotHead += 1;

                if(unlockSlotHead>=levelupBoostItems.Count)
                {
                    return;
                }
            }

        }

        /// <summary>
        /// An index at or past the list's count is ignored. The icon and label hidden by
        /// InitRewardItems are shown again here.
        /// </summary>
        public void SetRewardItem(int index, string skinName, int amount)
        {
            if (index >= rewardItems.Count)
                return;

            LevelUpRewardItem itemView = rewardItems[index];
            if (itemView!=null)
            {
                //SetIcon
                if (itemView.Icon != null)
                {
                    itemView.Icon.gameObject.SetActive(true);
                    itemView.Icon.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);

                    // The scale from before MakePixelPerfect is the bound the icon must fit.
                    // Example: a 80x80 slot and a 160x40 texture give x greater than y and rate
                    // 0.5, so the result is 80x20. Because the bound is read on every call, a
                    // second call on the same slot measures against the scale the first call left.
                    var texScale = itemView.Icon.transform.localScale;
                    itemView.Icon.MakePixelPerfect();
                    var texScale1 = itemView.Icon.transform.localScale;
                    if (texScale1.x > texScale1.y)
                    {
                        float rate = texScale.x / texScale1.x;
                        if (rate < 1.0f)
                        {
                            itemView.Icon.transform.localScale = new Vector3(
                                texScale.x,
                                texScale1.y * rate,
                                texScale1.z);
                        }
                    }
                    else
                    {
                        var rate = texScale.y / texScale1.y;
                        if (rate < 1.0f)
                        {
                            itemView.Icon.transform.localScale = new Vector3(
                                texScale1.x * rate,
                                texScale.y,
                                texScale1.z);
                        }
                    }
                }

                //SetAmountText
                if (itemView.AmountLabel != null)
                {
                    itemView.AmountLabel.gameObject.SetActive(true);
                    itemView.AmountLabel.text = amount.ToString();
                }
            }
        }

        /// <summary>
        /// Hides both parts of each slot; null entries and parts are skipped.
        /// </summary>
        void InitRewardItems()
        {
            foreach (var item in rewardItems)
            {
                if (item != null)
                {
                    if (item.Icon != null)
                    {
                        item.Icon.gameObject.SetActive(false);
                    }

                    if (item.AmountLabel != null)
                    {
                        item.AmountLabel.gameObject.SetActive(false);
                    }
                }
            }
        }

        

        /// <summary>
        /// Fixed localized labels; every locked boost title gets the same message, and unassigned
        /// labels are skipped.
        /// </summary>
        [System.Serializable]
        private class StableLabels
        {
            [SerializeField]
            private List<UILabel2> boostLockTitles;
            [SerializeField]
            private UILabel2 levelUnitLabel;
            [SerializeField]
            private UILabel2 rewardTitleLabel;
            [SerializeField]
            private UILabel2 okButtonLabel;

            public void Init()
            {
                foreach(var label in boostLockTitles)
                {
                    if(label!=null)
                    {
                        label.text = TextManager.Instance["AdventureLevel.BoostItem.LockedMessage"];
                    }
                }

                if(levelUnitLabel!=null)
                {
                    levelUnitLabel.text = TextManager.Instance["AdventureLevel.LevelPopup.LevelUnit"];
                }

                if(rewardTitleLabel!=null)
                {
                    rewardTitleLabel.text = TextManager.Instance["AdventureLevel.LevelPopup.RewardedTitle"];
                }

                if(okButtonLabel!=null)
                {
                    okButtonLabel.text = TextManager.Instance["AdventureLevel.LevelPopup.OkButton"];
                }
            }
        };

        /// <summary>
        /// Boost slot with separate lock and unlock groups; SetLocked toggles them to opposite
        /// states.
        /// </summary>
        [System.Serializable]
        public class LevelUpBoostInfo
        {
            [SerializeField]
            public GameObject lockObj;
            [SerializeField]
            private UILabel2 lockedTitlLabel;

            [SerializeField]
            public GameObject unlockObj;
            [SerializeField]
            private UISprite arrowIcon;
            [SerializeField]
            private UILabel2 boostTitleLabel;
            [SerializeField]
            private UILabel2 boostPrevValueLabel;
            [SerializeField]
            private UILabel2 boostCurValueLabel;

            public void SetTitle(string title)
            {
                if(boostTitleLabel!=null)
                {
                    boostTitleLabel.text = title;
                }
            }

            /// <summary>
            /// With hideNext true, the arrow and the current value label are hidden while the
            /// previous value stays visible; the current text is still written.
            /// </summary>
            public void SetValue(string prevText, string nextText, bool hideNext)
            {
                if(arrowIcon!=null)
                {
                    arrowIcon.gameObject.SetActive(!hideNext);
                }

                if(boostPrevValueLabel!=null)
                {
                    boostPrevValueLabel.text = prevText;
                }

                if(boostCurValueLabel!=null)
                {
                    boostCurValueLabel.text = nextText;
                    boostCurValueLabel.gameObject.SetActive(!hideNext);
                }
            }

            public void SetLocked(bool isLocked)
            {
                lockObj.SetActive(isLocked);
                unlockObj.SetActive(!isLocked);
            }
        }

        /// <summary>
        /// Public fields let the popup reach the icon and label directly during InitRewardItems and
        /// SetRewardItem.
        /// </summary>
        [System.Serializable]
        class LevelUpRewardItem
        {
            [SerializeField]
            public UITexture Icon;
            [SerializeField]
            public UILabel2 AmountLabel;
        }
    }
}
