/*
 * Displays one boost slot that is either locked, showing a message and an optional lock icon, or
 * unlocked, showing a boost name, its value and optionally a previous value with an arrow. Every
 * widget is null-checked, so a slot missing some parts still works.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class LevelBoostItemView : ViewBase
    {
        [SerializeField]
        private GameObject boostLock;
        [SerializeField]
        private GameObject boostUnlock;

        [SerializeField]
        private UILabel2 lockTitleLabel;

        [SerializeField]
        private UILabel2 boostTitleLabel;
        [SerializeField]
        private UILabel2 boostPrevValueLabel;
        [SerializeField]
        private UILabel2 boostValueLabel;
        [SerializeField]
        private GameObject arrowSprite;

        [SerializeField]
        private GameObject lockIconSprite;



        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Sets only the name and the current value; the previous value label and the arrow keep
        /// whatever they showed before.
        /// </summary>
        public void SetBoostInfo(string boostName, string boostValue)
        {
            if(boostTitleLabel!=null)
            {
                boostTitleLabel.text = boostName;
            }

            if(boostValueLabel!=null)
            {
                boostValueLabel.text = boostValue;
            }
        }

        /// <summary>
        /// Reuses the two-argument overload for name and value, then fills the previous value and
        /// shows or hides the arrow between the two values.
        /// </summary>
        public void SetBoostInfo(string boostName, string boostPrevValue, string boostValue, bool showArrow)
        {
            SetBoostInfo(boostName, boostValue);

            if(boostPrevValueLabel!=null)
            {
                boostPrevValueLabel.text = boostPrevValue;
            }

            if(arrowSprite!=null)
            {
                arrowSprite.SetActive(showArrow);
            }
        }

        /// <summary>
        /// The lock and unlock groups are always set to opposite states.
        /// </summary>
        public void ShowLock(bool isShow)
        {
            if(boostLock!=null)
            {
                boostLock.SetActive(isShow);
            }            

            if(boostUnlock!=null)
            {
                boostUnlock.SetActive(!isShow);
            }
        }

        /// <summary>
        /// Forces the locked state before writing the message, so callers need not call ShowLock
        /// first.
        /// </summary>
        public void ShowLockWidthMessage(string body, bool showLockIcon)
        {
            ShowLock(true);

            if(lockTitleLabel!=null)
            {
                lockTitleLabel.text = body;
            }

            if(lockIconSprite!=null)
            {
                lockIconSprite.gameObject.SetActive(showLockIcon);
            }

        }
    }
}
