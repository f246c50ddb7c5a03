/*
 * Exposes an EasyFontTextMesh through the BaseLabelAdapter interface. The targetLabel getter looks
 * up the component and caches it. Each member calls that getter, then uses the cached field. When
 * the component is missing, members return empty text, zero sizes or a clear color.
 */
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;

namespace Telreto.FxR {
    [RequireComponent(typeof (EasyFontTextMesh))]
    public class EasyFontLabelAdapter : BaseLabelAdapter {
        EasyFontTextMesh  _targetLabel;

        protected EasyFontTextMesh  targetLabel {
            get  {
                if (_targetLabel == null)
                    _targetLabel = gameObject.GetComponent<EasyFontTextMesh>();

                return _targetLabel;
            }
        }

        public override string  text {
            set  {
                if (targetLabel != null)
                    _targetLabel.Text = value;
            }
            get  {
                if (targetLabel != null)
                    return _targetLabel.Text;

                return string.Empty;
            }
        }

        /// <summary>
        /// Size in font-size units. Example: maxDistance 120 and maxHeight 40 at FontSize 20 give
        /// (6, 2). Abs keeps both values positive whatever the sign of the extents.
        /// </summary>
        public override Vector2  relativeSize {
            get  {
                if (targetLabel != null)
                    return new Vector2(Mathf.Abs(_targetLabel.maxDistance / _targetLabel.FontSize), Mathf.Abs(_targetLabel.maxHeight / _targetLabel.FontSize));

                return Vector2.zero;
            }
        }

        public override Vector2  totalLocalSize {
            get  {
                if (targetLabel != null)
                    return new Vector2(Mathf.Abs(_targetLabel.maxDistance), Mathf.Abs(_targetLabel.maxHeight));

                return Vector2.zero;
            }
        }

        public override float  fontSize {
            get  {
                if (targetLabel != null)
                    return _targetLabel.FontSize;

                return 0;
            }
        }

        /// <summary>
        /// The getter reads only the top gradient color. The setter writes both top and bottom, so
        /// the label ends up one flat color.
        /// </summary>
        public override Color  color {
            get  {
                if (targetLabel != null)
                    return targetLabel.FontColorTop;

                return Color.clear;
            }
            set  {
                if (targetLabel != null) {
                    _targetLabel.FontColorTop = value;
                    _targetLabel.FontColorBottom = value;
                }
            }
        }
    }
}
