/*
 * Forwards the color and alpha of a UISprite through BaseSpriteAdapter, looking the sprite up on
 * first access and caching it.
 */
using UnityEngine;
namespace Telreto.FxR
{
    [RequireComponent(typeof(UISprite))]
    public class UISpriteAdapter : BaseSpriteAdapter
    {
        private UISprite _targetSprite;
        /// <summary>
        /// RequireComponent keeps a UISprite on the object, and the members below use it without a
        /// null check.
        /// </summary>
        protected UISprite targetSprite
        {
            get
            {
                if (_targetSprite == null)
                {
                    _targetSprite = gameObject.GetComponent<UISprite>();
                }
                return _targetSprite;
            }
        }

        public override Color color
        {
            get
            {
                return targetSprite.color;
            }
            set
            {
                targetSprite.color = value;
            }
        }

        public override float alpha
        {
            get
            {
                return targetSprite.alpha;
            }
            set
            {
                targetSprite.alpha = value;
            }
        }
    }
}
