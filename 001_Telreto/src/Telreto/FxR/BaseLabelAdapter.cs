/*
 * Abstract MonoBehaviour that gives label components one surface: text and colour to read and
 * write, plus read-only sizes.
 */
using UnityEngine;

namespace Telreto.FxR {
    public abstract class BaseLabelAdapter : MonoBehaviour {

        public abstract string text { get; set; }
        public abstract Vector2 relativeSize { get; }
        public abstract Vector2 totalLocalSize { get; }
        public abstract float fontSize { get; }
        public abstract Color color { get; set; }
    }
}
