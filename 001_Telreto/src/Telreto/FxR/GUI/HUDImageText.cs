/*
 * Shows a floating number or word on the HUD as a row of tk2d sprites. SetText, ShowCombo and
 * ShowDamage first pick the sprite collection for the current locale. They then give one sprite
 * name to each visible slot, hide the slots they don't use, and start HOTween animations on a
 * shared root. Each of these calls sets isChanged, so the next LateUpdate lays the visible sprites
 * out left to right and shifts them so the row is centred. When the upward move ends, OnComplete
 * restores colour and scale, kills the sprite tweens and hands the object back to HUDController.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;
using System;

namespace Telreto.FxR.GUI
{
    [ExecuteInEditMode]
    public class HUDImageText : HUD
    {
        /// <summary>
        /// These caps are applied before formatting. Combo text therefore needs at most five digit
        /// slots plus the "combo" slot, and damage text at most a minus plus six digit slots.
        /// </summary>
        private const int MAX_COMBO = 99999;
        private const int MAX_DAMAGE = 999999;

        [SerializeField]
        private List<tk2dSprite> bottomSprites;
        [SerializeField]
        private tk2dSprite topSprite;
        [SerializeField]
        private GameObject tweenRoot;
        [SerializeField]
        private float offsetX;
        [SerializeField]
        private List<LocaleCollectionData> collectionDatas;

        /// <summary>
        /// Scale of tweenRoot saved by each PlayTween; the pop tween and OnComplete return to it.
        /// </summary>
        private Vector3 originalScale;
        /// <summary>
        /// Set on the first call, so the collection is chosen only once per instance; a later
        /// locale change is not picked up.
        /// </summary>
        private bool isSelectedCollection;
        /// <summary>
        /// Raised by the Show and Set calls and cleared by the next LateUpdate, so the layout runs
        /// once per change rather than every frame.
        /// </summary>
        private bool isChanged;
        //focusing on damage
        private bool isDamageChanged;
        #region Private Functions

        private void SelectCollection()
        {
            if (isSelectedCollection)
            {
                return;
            }

            isSelectedCollection = true;

            // Find returns null when no entry matches the current locale, and then the sprites
            // keep the collection they already have.
            LocaleCollectionData foundData = collectionDatas.Find( data =>
            {
                if (data.LocaleType == LocalizationManager.Instance.LocaleType)
                {
                    return true;
                }

                return false;
            } );

            if (foundData != null)
            {
                topSprite.Collection = foundData.CollectionData;

                foreach (tk2dSprite sprite in bottomSprites)
                {
                    if (sprite != null)
                    {
                        sprite.Collection = foundData.CollectionData;
                    }
                }
            }
        }

        protected override void LateUpdate()
        {
            // The position follows the target every frame, but the layout only reruns after a
            // change.
            base.ApplyPosition();
            if (isChanged == true)
            {
                isChanged = false;
                // Each sprite is centred at a running x. With widths 10 and 20 and offsetX 2, the
                // centres land at 5 and 22, and the running x ends at 34.
                Vector3 lastPos = new Vector3(0, 0, 0);
                foreach (var bottomSprite in bottomSprites)
                {
                    if (bottomSprite == null)
                        continue;

                    if (bottomSprite.gameObject.activeInHierarchy == false)
                        continue;

                    var bounds = bottomSprite.GetBounds();
                    lastPos.x += bounds.size.x / 2;
                    bottomSprite.transform.localPosition = lastPos;
                    lastPos.x += bounds.size.x / 2 + offsetX;
                }
                AlignCenter();
            }
        }

        /// <summary>
        /// Measures the visible row and subtracts half its width from every sprite, so the row is
        /// centred on the root's origin.
        /// </summary>
        private void AlignCenter()
        {
            float length = 0;
            float center = 0;
            foreach (var bottomSprite in bottomSprites)
            {
                if (bottomSprite == null)
                    continue;
                
                if (bottomSprite.gameObject.activeInHierarchy == false)
                    continue;

                var bound = bottomSprite.GetBounds();
                //In this case, since number was all same length, assume any number of length.
                if (center == 0)
                {
                    // Holds the width of the first visible sprite; it is the extra margin added
                    // for damage rows.
                    center = bound.size.x;
                }
                // The gap comes only between sprites. Widths 10 and 20 with offsetX 2 give a
                // length of 32, not 34.
                if (length != 0)
                {
                    length += offsetX;
                }
                length += bound.size.x;
            }
            //Damage uses critical as minus will be default in left position so if not critical, spare that space for alignment
            if(isDamageChanged == true){
                isDamageChanged = false;
                // The flag is consumed here. Adding the first sprite's width moves the row further
                // left by half that width: in the example the offset grows from 16 to 21.
                length += center;
            }
            // With a length of 32, centres at 5 and 22 move to -11 and 6, so the row spans -16 to
            // 16.
            Vector3 offset = new Vector3(length / 2, 0, 0);
            foreach (var bottomSprite in bottomSprites)
            {
                if (bottomSprite == null)
                    continue;
                
                if (bottomSprite.gameObject.activeInHierarchy == false)
                    continue;

                var pos = bottomSprite.transform.localPosition;
                pos -= offset;
                bottomSprite.transform.localPosition = pos;
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Shows the single sprite named text in the first non-null slot and hides the other slots
        /// and the top sprite.
        /// </summary>
        public void SetText(string text, Vector3 startingOffset, float moveAmount, float duration, float after, float size)
        {
            SelectCollection();
            isChanged = true;
            int i = 0;
            foreach (var bottomSprite in bottomSprites)
            {
                if (bottomSprite == null)
                    continue;

                // The counter i only counts non-null slots, because the continue skips the
                // increment, so null entries never use up a position.
                if (i == 0)
                {
                    bottomSprite.SetSprite(text);
                    bottomSprite.gameObject.SetActive(true);
                }
                else
                {
                    bottomSprite.gameObject.SetActive(false);
                }
                i++;
            }
            topSprite.gameObject.SetActive(false);
            PlayTween(startingOffset, moveAmount, duration, after, size);
        }

        /// <summary>
        /// Shows one digit sprite per character and then a "combo" sprite. For 42 the slots get
        /// combo_number_4, combo_number_2 and combo, and the rest are hidden. If there are fewer
        /// slots than characters, the tail is dropped.
        /// </summary>
        public void ShowCombo(int combo, Vector3 startingOffset, float moveAmount, float duration, float after, float size)
        {
            SelectCollection();
            isChanged = true;
            combo = Math.Min(combo, MAX_COMBO);
            string comboText = combo.ToString();
            int i = 0;
            foreach (var bottomSprite in bottomSprites)
            {
                if (bottomSprite == null)
                    continue;

                if (i < comboText.Length)
                {
                    bottomSprite.SetSprite("combo_number_"+ comboText[i]);
                    bottomSprite.gameObject.SetActive(true);
                }
                else if (i == comboText.Length)
                {
                    bottomSprite.SetSprite("combo");
                    bottomSprite.gameObject.SetActive(true);
                }
                else
                {
                    bottomSprite.gameObject.SetActive(false);
                }
                i++;
            }
            if (topSprite != null)
            {
                topSprite.gameObject.SetActive(false);
            }
            PlayTween(startingOffset, moveAmount, duration, after, size);
        }

        /// <summary>
        /// Slot 0 always shows the minus sprite. Index 0 of damageText is the "-", so slots 1 and
        /// up read the digits. For 120 critical the slots get critical_number_minus,
        /// critical_number_1, critical_number_2 and critical_number_0.
        /// </summary>
        public void ShowDamage(int damage, bool isCritical, Vector3 startingOffset, float moveAmount, float duration, float after, float size)
        {
            SelectCollection();
            isChanged = true;
            isDamageChanged = true;
            damage = Math.Min(damage, MAX_DAMAGE);
            string damageText = "-"+damage.ToString();
            int i = 0;
            string damageSet = "damage_number"; //damage, critical
            if(isCritical == true)
                damageSet = "critical_number";
            foreach (var bottomSprite in bottomSprites)
            {
                if (bottomSprite == null)
                    continue;

                if (i == 0)
                {
                    bottomSprite.SetSprite(string.Format("{0}_minus", damageSet));
                    bottomSprite.gameObject.SetActive(true);
                }
                else if (i < damageText.Length)
                {
                    bottomSprite.SetSprite(string.Format("{0}_{1}", damageSet, damageText[i]));
                    bottomSprite.gameObject.SetActive(true);
                }
                else
                {
                    bottomSprite.gameObject.SetActive(false);
                }
                i++;
            }
            if (topSprite != null)
            {
                topSprite.SetSprite("critical");
                // The top "critical" sprite is shown only for critical hits.
                topSprite.gameObject.SetActive(isCritical);
            }
            PlayTween(startingOffset, moveAmount, duration, after, size);
        }

        /// <summary>
        /// After waiting `after` seconds, the root grows from zero to size times its scale over
        /// duration/16 and shrinks back over the next duration/16. At the same time it rises by
        /// moveAmount over the full duration. Visible sprites fade out over the last eighth. For
        /// duration 0.8 and after 0, each pop step takes 0.05 s and the fade runs from 0.7 to 0.8
        /// s.
        /// </summary>
        private void PlayTween(Vector3 startingOffset, float moveAmount, float duration, float after, float size)
        {
            foreach (var bottomSprite in bottomSprites)
            {
                if (bottomSprite == null)
                    continue;

                // Every slot is reset to opaque before the new fade, including hidden ones, so
                // nothing stays transparent from an earlier run.
                bottomSprite.color = new Color (1f, 1f, 1f, 1f);
                if (bottomSprite.gameObject.activeInHierarchy == true)
                {
                    HOTween.To(bottomSprite, duration / 8f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Delay(after + duration * 7f / 8f) );
                }
            }
            if (topSprite.gameObject.activeInHierarchy == true)
            {
                topSprite.color = new Color (1f, 1f, 1f, 1f);
                HOTween.To(topSprite, duration / 8f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Delay(after + duration * 7f / 8f) );
            }
            originalScale = tweenRoot.transform.localScale;
            // Scale starts at zero on x and y, and z is kept, so the text appears to pop in.
            tweenRoot.transform.localScale = new Vector3(0, 0, originalScale.z);
            tweenRoot.transform.localPosition = startingOffset;
            HOTween.To(tweenRoot.transform, duration / 16f, new TweenParms().Prop("localScale", originalScale * size).OnComplete( () =>
                {
                    HOTween.To(tweenRoot.transform, duration / 16f, new TweenParms().Prop("localScale", originalScale));
                } ).Delay( after ) );
            // The fade and this move both end at after + duration; only this move's completion
            // calls OnComplete.
            HOTween.To(tweenRoot.transform, duration,
                new TweenParms().Prop("localPosition", startingOffset + new Vector3(0f, moveAmount, 0f)).Delay( after )
                .OnComplete( OnComplete) );
        }

        #endregion

        #region Action

        private void OnComplete()
        {
            foreach (var bottomSprite in bottomSprites)
            {
                if (bottomSprite == null)
                    continue;

                bottomSprite.color = new Color (1f, 1f, 1f, 1f);
                // Kill stops any fade still running on the sprite, so it cannot fight the colour
                // reset above.
                HOTween.Kill ( bottomSprite );
            }
            if (topSprite != null)
            {
                topSprite.color = new Color (1f, 1f, 1f, 1f);
                HOTween.Kill (topSprite);
            }
            // The object is handed back first, and then the root scale is restored to the value
            // saved in PlayTween.
            HUDController.Instance.RemoveHUD(this.gameObject);
            tweenRoot.transform.localScale = originalScale;
        }

        #endregion

        /// <summary>
        /// One inspector entry linking a locale to the sprite collection used for that locale's
        /// text.
        /// </summary>
        [Serializable]
        private class LocaleCollectionData
        {
            public Telreto.FxR.Locale.LocaleType LocaleType;
            public tk2dSpriteCollectionData CollectionData;
        }
    }
}
