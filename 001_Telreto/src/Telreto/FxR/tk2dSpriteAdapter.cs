/*
 * Exposes a tk2dSprite through the BaseSpriteAdapter interface, forwarding color to the component,
 * which is found on first access and cached.
 */
using Telreto.FxR;
using UnityEngine;

namespace Telreto.FxR {
    [RequireComponent(typeof (tk2dSprite))]
    public class tk2dSpriteAdapter : BaseSpriteAdapter {
        tk2dSprite  _targetSprite;

        #region Internal implementation

        protected tk2dSprite  targetSprite {
            get  {
                if (_targetSprite == null)
                    _targetSprite = gameObject.GetComponent<tk2dSprite>();

                return _targetSprite;
            }
        }

        #endregion

        #region Accessors

        public override Color  color {
            set  {
                targetSprite.color = value;
            }
            get  {
                return targetSprite.color;
            }
        }

        /// <summary>
        /// Color is a struct, so the setter edits a copy's alpha and assigns it back. Setting alpha
        /// this way leaves the RGB channels unchanged.
        /// </summary>
        public override float  alpha {
            set  {
                Color  c = color;
                c.a = value;
                color = c;
            }
            get  {
                return color.a;
            }
        }

        #endregion
    }
}
