/*
 * Wraps a UISprite so its sprite can be swapped and resized to fit a fixed box. The box is
 * captured in the constructor, either from the sprite's current localScale or from explicit sizes,
 * and no other member changes it. SetSprite changes the sprite name and resets or keeps the
 * colour. When an atlas was supplied, it also calls AutoScale, which reads the sprite's inner
 * rectangle through GetOriginVectorByName and writes a new localScale.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class SpriteScaler
    {
        private UISprite item;
        private UIAtlas atlas;

        private float fixedHeight;
        private float fixedWidth;

        public SpriteScaler(UISprite item, UIAtlas atlas)
        {
            this.item = item;

            this.fixedWidth = item.transform.localScale.x;
            this.fixedHeight = item.transform.localScale.y;

            this.atlas = atlas;
        }
        /// <summary>
        /// The explicit width and height replace the values just read from the transform.
        /// </summary>
        public SpriteScaler(UISprite item, float width, float height, UIAtlas atlas)
        {
            this.item = item;

            this.fixedWidth = item.transform.localScale.x;
            this.fixedHeight = item.transform.localScale.y;

            this.fixedWidth = width;
            this.fixedHeight = height;

            this.atlas = atlas;
        }

        public UISprite sprite
        {
            get { return this.item; }
        }

        /// <summary>
        /// Hides the sprite by zeroing colour and alpha; the sprite name stays as it was.
        /// </summary>
        public void SetSprite()
        {
            item.color = new Color(0, 0, 0, 0);
        }

        public void SetSprite(string spritename)
        {
            SetSprite(spritename, false);
        }

        /// <summary>
        /// A null or empty name hides the sprite instead. Without an atlas, only the name changes
        /// and the scale stays.
        /// </summary>
        public void SetSprite(string spritename, bool remainColor)
        {
            if (string.IsNullOrEmpty(spritename))
            {
                SetSprite();
                return;
            }
            if (!remainColor)
            {
                item.color = new Color(255, 255, 255, 255);
            }
            item.spriteName = spritename;
            if (atlas != null)
            {
                this.AutoScale(spritename);
            }
        }
        /// <summary>
        /// little bit confusing with low level stuff in the atlas.
        /// </summary>
        private void AutoScale(string spritename)
        {
            Vector2 originVector = this.GetOriginVectorByName(spritename);

            // With a 100x50 box, a 200x20 sprite matches here and becomes 100x10.
            if (originVector.x > this.fixedWidth && originVector.y < this.fixedHeight)
            {
                item.transform.localScale =
                    new Vector3(
                        this.fixedWidth
                        , originVector.y * (this.fixedWidth / originVector.x));
            }
            else if (originVector.x < this.fixedWidth && originVector.y < this.fixedHeight)
            {
                // A sprite smaller than the box on both axes, such as 80x40, keeps its native
                // size.
                item.transform.localScale = new Vector3(originVector.x, originVector.y);
            }
            else
            {
                // Everything else is fitted to the box height, so 60x80 becomes 37.5x50 and
                // 300x100 becomes 150x50. The two-argument Vector3 sets z to 0.
                item.transform.localScale =
                    new Vector3(originVector.x * (this.fixedHeight / originVector.y), this.fixedHeight);
            }
        }

        public Vector2 GetOriginVectorByName(string name)
        {
            // The size is the inner rectangle's width and height, and the atlas must hold the
            // named sprite.
            float x = atlas.GetSprite(name).inner.xMax - atlas.GetSprite(name).inner.xMin;
            float y = atlas.GetSprite(name).inner.yMax - atlas.GetSprite(name).inner.yMin;
            return new Vector2(x, y);
        }





    }
}
