/*
 * Shows floating HUD text. ShowText styles an EasyFontTextMesh with a two-colour gradient, an
 * outline and a shadow whose sizes come from HUDController. It then pops the label's scale and
 * slides it upward with HOTween. Each LateUpdate follows the target through the base HUD
 * positioning, optionally on the X axis only. When the slide finishes, OnComplete restores the
 * scale and, if autoDespawn is set, returns the object to HUDController.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;

namespace Telreto.FxR.GUI
{
    public class HUDText : HUD
    {
        [SerializeField]
        private EasyFontTextMesh label;
        [SerializeField]
        private bool autoDespawn;
        [SerializeField]
        private bool breakTargetYRefImmediately;
        private Vector3 originalScale = new Vector3(0f, 0f, 0f);

        #region Private Functions

        protected override void LateUpdate()
        {
            // When set, only the X position tracks the target, so the rising text is not pulled
            // along as the target moves vertically.
            if (breakTargetYRefImmediately)
            {
                base.ApplyPositionX();
            }
            else
            {
                base.ApplyPosition();
            }
        }

        #endregion

        #region Public Functions

        public void ShowText(string textContents, Vector3 startingOffset,
                             float moveAmount, float duration, float after, Color topColor, Color bottomColor,
                             Color outlineColor, Color shadowColor)
        {
            // Overload that uses a pop size of 1.5 times the label's current scale.
            ShowText(textContents, startingOffset, moveAmount, duration, after, topColor, bottomColor,
                    outlineColor, shadowColor, 1.5f);
        }

        public void ShowText(string textContents, Vector3 startingOffset,
                             float moveAmount, float duration, float after, Color topColor, Color bottomColor,
                             Color outlineColor, Color shadowColor, float size)
        {
            // Without a label no tween starts, so OnComplete never runs for this call and the
            // object is not despawned by it.
            if (label == null)
            {
                return;
            }

            label.Text = textContents;
            label.FontColorTop = topColor;
            label.FontColorBottom = bottomColor;
            label.EnableOutline = true;
            label.EnableShadow = true;
            label.OutlineColor = outlineColor;
            label.OutLineWidth = HUDController.Instance.outlineWidth;
            label.ShadowColor = shadowColor;
            label.ShadowDistance = HUDController.Instance.shadowVector;

            label.transform.localPosition = startingOffset;
            // Saved before zeroing; the shrink tween and OnComplete return to this scale.
            originalScale = label.transform.localScale;
            label.transform.localScale = new Vector3(0, 0, originalScale.z);
            // After `after` seconds, the scale grows from zero to size times the original over
            // duration/16 and shrinks back over the next duration/16. The label also rises by
            // moveAmount over the full duration.
            HOTween.To(label.transform, duration / 16f, new TweenParms().Prop("localScale", originalScale * size).OnComplete( () =>
                {
                    HOTween.To(label.transform, duration / 16f, new TweenParms().Prop("localScale", originalScale));
                } ).Delay( after ) );
            HOTween.To(label.transform, duration,
                new TweenParms().Prop("localPosition", startingOffset + new Vector3(0f, moveAmount, 0f)).Delay( after )
                .OnComplete( OnComplete) );
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Waits 80% of duration and then lowers the alpha of all four colours linearly over the
        /// remaining 20%. With duration 1 it waits 0.8 s and fades over 0.2 s; at 0.1 s into the
        /// fade the alpha is 0.5.
        /// </summary>
        private IEnumerator AnimateAlpha(float duration)
        {
            yield return new WaitForSeconds( duration * 0.8f );
            // From here on, duration holds only the fade length, which the alpha fraction below is
            // divided by.
            duration *= 0.2f;
            float passed = 0f;
            while (passed < duration)
            {
                label.FontColorTop = new Color(label.FontColorTop.r, label.FontColorTop.g, label.FontColorTop.b,
                                               1f - passed/duration);
                label.FontColorBottom = new Color(label.FontColorBottom.r, label.FontColorBottom.g, label.FontColorBottom.b,
                                                  1f - passed/duration);
                label.OutlineColor = new Color(label.OutlineColor.r, label.OutlineColor.g, label.OutlineColor.b, 1f - passed / duration);
                label.ShadowColor = new Color(label.ShadowColor.r, label.ShadowColor.g, label.ShadowColor.b,
                                              1f - passed/duration);
                passed += Time.deltaTime;

                yield return passed;
            }
        }

        #endregion

        #region Action

        private void OnComplete()
        {
            if (autoDespawn)
            {
                HUDController.Instance.RemoveHUD(this.gameObject);
            }
            if (label != null)
            {
                label.transform.localScale = originalScale;
            }
        }

        #endregion

        #region OnDestroy

        /// <summary>
        /// Kills tweens on the label and its transform so none keep running on the destroyed
        /// objects.
        /// </summary>
        private void OnDestroy()
        {
            HOTween.Kill (this.label);
            if (this.label != null)
            {
                HOTween.Kill (this.label.transform);
            }
        }

        #endregion
    }
}
