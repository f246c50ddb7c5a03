/*
 * Exposes a tk2dSlicedSprite through the BaseSlicedSpriteAdapter interface. It forwards dimensions
 * and color to the cached sprite component, and derives alpha and a pixel texture size from them.
 */
using Telreto.FxR;
using UnityEngine;

namespace Telreto.FxR {
    [RequireComponent(typeof (tk2dSlicedSprite))]
    public class tk2dSlicedSpriteAdapter : BaseSlicedSpriteAdapter {
        tk2dSlicedSprite  _targetSprite;

        #region Internal implementation

        protected tk2dSlicedSprite  targetSprite {
            get  {
                if (_targetSprite == null)
                    _targetSprite = gameObject.GetComponent<tk2dSlicedSprite>();

                return _targetSprite;
            }
        }

        #endregion

        #region Accessors

        public override Vector2  dimensions {
            set  {
                targetSprite.dimensions = value;
            }
            get  {
                return targetSprite.dimensions;
            }
        }

        /// <summary>
        /// Pixel size of the sprite's region on the collection's first texture: the UV span between
        /// its first and fourth UV entries, times the texture size. Example: a 512 by 256 texture
        /// with spans 0.25 and 0.5 gives (128, 128). Returns zero when the sprite or that texture
        /// is missing.
        /// </summary>
        protected Vector2  textureSize {
            get  {
                if (targetSprite == null)
                    return Vector2.zero;
                if (_targetSprite.Collection.textures[0] == null)
                    return Vector2.zero;
                tk2dSpriteDefinition  def;
                Texture  tex;
                float  u;
                float  v;
                def = _targetSprite.Collection.spriteDefinitions [_targetSprite.spriteId];
                tex = _targetSprite.Collection.textures[0];
                u = def.uvs[3].x - def.uvs[0].x;
                v = def.uvs[3].y - def.uvs[0].y;
                return new Vector2(tex.width * u, tex.height * v);
            }
        }

        public override Color  color {
            set  {
                targetSprite.color = value;
            }
            get  {
                return targetSprite.color;
            }
        }

        /// <summary>
        /// Color is a struct, so alpha is changed on a copy and written back through the color
        /// setter.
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
