/*
 * Exposes a UILabel2's text, color and size through BaseLabelAdapter, fetching the label component
 * lazily on first use. Every member falls back to a neutral value when no label is found, and the
 * sizes are derived from the transform's local scale.
 */
using UnityEngine;
namespace Telreto.FxR
{
    [RequireComponent(typeof(UILabel2))]
    public class UILabel2Adapter : BaseLabelAdapter
    {
        private UILabel2 _targetLabel;

        /// <summary>
        /// RequireComponent keeps a UILabel2 on this object. The lookup repeats until it returns a
        /// component, and the reference is cached from then on.
        /// </summary>
        protected UILabel2 targetLabel
        {
            get
            {
                if (_targetLabel == null)
                {
                    _targetLabel = gameObject.GetComponent<UILabel2>();
                }
                return _targetLabel;
            }
        }

        /// <summary>
        /// Returns an empty string when no label is present, and setting is ignored then.
        /// </summary>
        public override string text
        {
            get
            {
                if (targetLabel != null)
                {
                    return _targetLabel.text;
                }
                return string.Empty;
            }
            set
            {
                if (targetLabel != null)
                {
                    _targetLabel.text = value;
                }
            }
        }

        public override Vector2 relativeSize
        {
            get
            {
                if (targetLabel != null)
                {
                    return _targetLabel.relativeSize;
                }
                return Vector2.zero;
            }
        }

        /// <summary>
        /// Local scale multiplied by the label's relative size on each axis: scale (20, 20) with
        /// relative size (3.5, 1) gives (70, 20). Without a label, the bare scale is returned.
        /// </summary>
        public override Vector2 totalLocalSize
        {
            get
            {
                Vector2 result = (Vector2)transform.localScale;

                if (targetLabel != null)
                {
                    Vector2 size = _targetLabel.relativeSize;

                    result.x *= size.x ;
                    result.y *= size.y ;
                }

                return result;
            }
        }

        /// <summary>
        /// The x scale of the transform stands for the font size.
        /// </summary>
        public override float fontSize
        {
            get
            {
                return transform.localScale.x;
            }
        }

        /// <summary>
        /// Color.clear is returned when no label is present.
        /// </summary>
        public override Color color
        {
            get
            {
                if (targetLabel != null)
                {
                    return targetLabel.color;
                }
                return Color.clear;
            }
            set
            {
                if (targetLabel != null)
                {
                    targetLabel.color = value;
                }
            }
        }
    }
}
