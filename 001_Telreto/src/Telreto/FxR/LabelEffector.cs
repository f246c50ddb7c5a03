/*
 * Draws an underline or strike-through sprite for a label and keeps its width in step with the
 * label's text. Awake starts a coroutine that builds the sprite a frame later and hooks the
 * label's textChanged event to resize it. OnDestroy removes the sprite and the handlers. MARQUEE
 * creates no sprite, so EnableEffect and resizing have nothing to act on.
 */
using System.Collections;
using UnityEngine;

namespace Telreto.FxR
{
    public class LabelEffector : MonoBehaviour
    {
        [SerializeField]
        private UILabel2 targetLabel;
        [SerializeField]
        private UIAtlas atlas;
        [SerializeField]
        private GameObject effectContainer;
        [SerializeField]
        private Effect Selected = Effect.UNDERLINE;
        [SerializeField]
        private Color effectColor = DefaultColor;

        private UISprite effector;
        /// <summary>
        /// Serves only as that sentinel, so fully transparent black cannot be chosen as a real
        /// effect colour.
        /// </summary>
        private static Color DefaultColor = new Color(0, 0, 0, 0);
        private string effector_name = "Effector";
        private string whitepot = "white_pot";

        public void Awake()
        {
            Effector();
            if(this.targetLabel != null){
                // The handler ignores the previous text and only resizes; it does nothing until
                // the coroutine has created the sprite.
                this.targetLabel.textChanged += (string prev, string text) => ChangeLength(text);
            }
        }

        public void EnableEffect(bool enable)
        {
            if (this.effector != null)
            {
                this.effector.gameObject.SetActive(enable);
            }
        }

        public void Effector()
        {
            StartCoroutine(MakeEffect());
        }

        private IEnumerator MakeEffect()
        {
            // Yielding a plain value waits one frame, not one second, before the label is
            // measured.
            yield return 1f;

            switch (Selected)
            {
                case Effect.UNDERLINE:
                case Effect.STRIKE:
                    // Without a container, the sprite goes under this object's parent, so in that
                    // case the component needs a parent.
                    effectContainer = ( effectContainer == null ? transform.parent.gameObject : effectContainer );
                    effector = NGUITools.AddSprite(effectContainer, atlas, whitepot);
                    effector.gameObject.name = effector_name;
                    // Effect의 Length 설정
                    this.effector.transform.localScale = new Vector3(
                        this.targetLabel.transform.localScale.x * this.targetLabel.relativeSize.x, 2, this.effector.transform.localScale.z);
                    this.effector.color = this.effectColor == DefaultColor ? this.targetLabel.color : this.effectColor;
                    break;
                case Effect.MARQUEE:
                    break;
            }
            switch (Selected)
            {
                case Effect.STRIKE:
                    Striking();
                    break;
                case Effect.UNDERLINE:
                    Underlining();
                    break;
            }
        }

        private void ChangeLength(string text)
        {
            if (this.effector != null && this.targetLabel != null)
            {
                this.effector.transform.localScale = new Vector3(
                    this.targetLabel.transform.localScale.x * this.targetLabel.relativeSize.x, 2, this.effector.transform.localScale.z);
            }
        }

        private void Striking()
        {
            // A strike copies the label's position and pivot, so the line is drawn through the
            // label's anchor point.
            effector.transform.localPosition = targetLabel.transform.localPosition;
            effector.pivot = targetLabel.pivot;
        }

        private void Underlining()
        {
            // The line sits half the label's height below its position, e.g. y 0 with y scale 24
            // puts it at y -12.
            effector.transform.localPosition = new Vector3(targetLabel.transform.localPosition.x, targetLabel.transform.localPosition.y - targetLabel.transform.localScale.y / 2, targetLabel.transform.localPosition.z);
            effector.pivot = targetLabel.pivot;
        }

        public void OnDestroy()
        {
            if (this.effector != null)
            {
                Destroy(this.effector.gameObject);
            }
            if(this.targetLabel != null){
                // Assigning null removes every handler on the label's event, not only the one
                // added in Awake.
                this.targetLabel.textChanged = null;
            }
        }

        public enum Effect
        {
            UNDERLINE,
            STRIKE,
            MARQUEE
        }
    }
}
