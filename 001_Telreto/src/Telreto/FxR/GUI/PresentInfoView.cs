/*
 * Present-point panel with a progress slider plus labels for present point, boast and ranking
 * progress, the receivable count and a receive button. Init fills the fixed labels through
 * StableLabels. Controller code then calls the setters with current values. The receive button
 * switches between an enabled green look and a disabled grey look and turns its collider on or off
 * to match.
 */
using UnityEngine;
using System;

namespace Telreto.FxR.GUI
{
    public class PresentInfoView : LocaleView
    {
        [SerializeField] UISlider presentSlider;
        [SerializeField] UILabel2 presentLabel;

        [SerializeField] UILabel2 receivableValue;

        [SerializeField] UILabel2 todayPresentBoastLabel;
        [SerializeField] UILabel2 todayPresentRankingLabel;

        [SerializeField] ReceiveButton receiveButton;

        [SerializeField] StableLabels stableLabels;

        public override void Init()
        {
            base.Init();
            stableLabels.SetStableLabels();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetPresentPoint(int point, int target)
        {
            // The cast makes this a float division: 30 of 120 gives 0.25. A target of 0 yields
            // infinity, or NaN when the point is also 0, instead of an exception.
            presentSlider.sliderValue = (float)point / target;

            // Point and target fill the localized format as arguments 0 and 1.
            presentLabel.text = string.Format(TextManager.Instance["PresentPoint.PresentPoint"], point, target);
        }

        public void SetPresentBoast(int point, int target)
        {
            // Same point-of-target pattern as the slider label, with its own localized format.
            todayPresentBoastLabel.text = string.Format(TextManager.Instance["PresentPoint.PresentBoast"], point, target);
        }

        public void SetPresentRanking(int point, int target)
        {
            // Same pattern again, for the ranking progress text.
            todayPresentRankingLabel.text = string.Format(TextManager.Instance["PresentPoint.PresentRanking"], point, target);
        }

        public void SetReceivableValue(int value)
        {
            receivableValue.text = value.ToString();
        }

        /// <summary>
        /// Forwards to the button group, which changes both the look and clickability.
        /// </summary>
        public void SetButtonBackground(bool enable)
        {
            receiveButton.SetReceiveButton(enable);
        }

        /// <summary>
        /// Labels set once at Init. None is null-checked, so each must be assigned, or Init throws
        /// and the remaining labels are left unset.
        /// </summary>
        [Serializable]
        class StableLabels
        {
            [SerializeField] UILabel2 presentPoint;
            [SerializeField] UILabel2 receiveLabel;
            [SerializeField] UILabel2 mainTitleLabel;
            [SerializeField] UILabel2 titleLabel;
            [SerializeField] UILabel2 thankToFriend;
            [SerializeField] UILabel2 thankFromFriend;
            [SerializeField] UILabel2 boastToFriend;
            [SerializeField] UILabel2 beatTheFriend;
            [SerializeField] UILabel2 todayHero;
            [SerializeField] UILabel2 todayHeroMax;
            [SerializeField] UILabel2 inviteFriend;

            public void SetStableLabels()
            {
                presentPoint.text = TextManager.Instance["PresentPoint.StableLabels.PresentPoint"];
                receiveLabel.text = TextManager.Instance["PresentPoint.StableLabels.ReceiveLabel"]; 
                // Keys are used exactly as written, mixed casing included, and must match the text
                // table.
                mainTitleLabel.text = TextManager.Instance["PresentPoint.StableLabels.mainTitleLabel"];
                titleLabel.text = TextManager.Instance["PresentPoint.StableLabels.titleLabel"];
                thankToFriend.text = TextManager.Instance["PresentPoint.StableLabels.thankToFriend"];
                thankFromFriend.text = TextManager.Instance["PresentPoint.StableLabels.thankFromFriend"];
                boastToFriend.text = TextManager.Instance["PresentPoint.StableLabels.boastToFriend"];
                beatTheFriend.text = TextManager.Instance["PresentPoint.StableLabels.beatTheFriend"];
                todayHero.text = TextManager.Instance["PresentPoint.StableLabels.todayHero"];
                todayHeroMax.text = TextManager.Instance["PresentPoint.StableLabels.todayHeroMax"];
                inviteFriend.text = TextManager.Instance["PresentPoint.StableLabels.InviteFriends"];
            }
        }

        /// <summary>
        /// Receive button parts, with the colors used for its enabled and disabled looks.
        /// </summary>
        [Serializable]
        class ReceiveButton
        {
            [SerializeField] UISlicedSprite receiveButton;
            [SerializeField] UILabel2 receiveLabel;
            [SerializeField] BoxCollider boxColider;

            [SerializeField] Color selectableLabelOutline;
            [SerializeField] Color unselectableLabelOutline;
            [SerializeField] Color selectedButtonColor;
            [SerializeField] Color unselectedButtonColor;

            public void SetReceiveButton(bool enable)
            {
                // The collider follows the enable flag, so the grey button cannot be pressed.
                boxColider.enabled = enable;

                if (enable) 
                { 
                    // Enabled look: green sprite, selected tint and selectable label outline.
                    receiveButton.spriteName = "button_green";
                    receiveButton.color = selectedButtonColor;
                    receiveLabel.effectColor = selectableLabelOutline;
                }
                else
                {
                    // Disabled look: grey sprite, unselected tint and unselectable outline.
                    receiveButton.spriteName = "common_button_grey";
                    receiveButton.color = unselectedButtonColor;
                    receiveLabel.effectColor = unselectableLabelOutline;
                }
            }
        }
    }
}
