/*
 * Forwards the size, color and alpha of a UISlicedSprite through BaseSlicedSpriteAdapter, with the
 * sprite component looked up once and cached.
 */
using UnityEngine;
namespace Telreto.FxR
{
    [RequireComponent(typeof(UISlicedSprite))]
    public class UISlicedSpriteAdapter : BaseSlicedSpriteAdapter
    {
        private UISlicedSprite _targetSprite;

        protected UISlicedSprite targetSprite
        {
            get
            {
                if (_targetSprite == null)
                {
                    _targetSprite = gameObject.GetComponent<UISlicedSprite>();
                }
                return _targetSprite;
            }
        }

        /// <summary>
        /// Size is the transform's x and y scale. Assigning a Vector2 to localScale converts it
        /// with z set to 0.
        /// </summary>
        public override Vector2 dimensions
        {
            get
            {
                return new Vector2(transform.localScale.x, transform.localScale.y);
            }
            set
            {
                transform.localScale = value;
            }
        }

        /// <summary>
        /// Color and alpha forward to the sprite without a null check, relying on RequireComponent.
        /// </summary>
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
