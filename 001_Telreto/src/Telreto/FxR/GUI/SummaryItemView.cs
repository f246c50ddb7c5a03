/*
 * Lays out one entry of a summary popup: an icon drawn from either a texture or an atlas sprite, a
 * main title, a subtitle, a message, and an optional bottom separator line. SetView fills the
 * widgets and then derives ItemSize, the area the entry covers to the right of and below its
 * origin. The popup reads that size to scale its background and stack its entries. UpdateItemSize
 * repeats the measurement from the current layout without new data, and both methods place the
 * separator from the result.
 */
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR.GUI
{
    public class SummaryItemView : ViewBase
    {
        [SerializeField]
        private UITexture iconTexture;
        [SerializeField]
        private UISprite iconTextureBg;
        [SerializeField]
        private UISprite iconSprite;
        [SerializeField]
        private UILabel2 mainTitle;
        [SerializeField]
        private UILabel2 subTitle;
        [SerializeField]
        private UILabel2 message;
        [SerializeField]
        private UISprite bottomline;
        /// <summary>
        /// Added to the separator's computed position, which otherwise sits horizontally centered
        /// under the entry at its bottom edge.
        /// </summary>
        [SerializeField]
        private Vector2 BottomLineOffset;
        /// <summary>
        /// Width and downward height of the entry in local units; both stay zero until SetView or
        /// UpdateItemSize runs.
        /// </summary>
        private Vector2 itemSize;
        public Vector2 ItemSize
        {
            get { return itemSize; }
        }

        public void SetView(SummaryData data, bool showIconBackground)
        {
            SetIcon(data);
            SetMainTitle(data.MainTitle, data.SemiTransparent);
            SetSubTitle(data.SubTitle, data.SemiTransparent);
            SetMessage(data.Message);
            iconTextureBg.gameObject.SetActive(showIconBackground);

            // Width is the subtitle's right edge and height is its bottom edge below the origin:
            // lineWidth 200 at x 40 gives 240, and relative height 1 at scale 24 placed at y -10
            // gives 34.
            itemSize.x = this.subTitle.lineWidth + this.subTitle.transform.localPosition.x;
            itemSize.y = (this.subTitle.relativeSize.y * this.subTitle.transform.localScale.y) - this.subTitle.transform.localPosition.y;

            //item이 icon보다 height이 더 커지면 height반영
            if (data.IconType == SummaryIconType.UseTexture)
            {
                // An icon's bottom edge is the negated y of its center plus half its scale, so an
                // icon centered at y -30 with scale 60 reaches 60, which replaces the 34 above.
                float iconSize = -this.iconTexture.transform.localPosition.y + this.iconTexture.transform.localScale.y / 2;
                if (iconSize > this.itemSize.y)
                {
                    this.itemSize.y = iconSize;
                }
            }

            if (data.IconType == SummaryIconType.CommonAtlas)
            {
                float iconSize = -this.iconSprite.transform.localPosition.y + this.iconSprite.transform.localScale.y / 2;
                if (iconSize > this.itemSize.y)
                {
                    this.itemSize.y = iconSize;
                }
            }

            // The background counts only when it is shown, so a hidden background cannot stretch
            // the entry.
            if (showIconBackground)
            {
                float iconBgSize = -this.iconTextureBg.transform.localPosition.y + this.iconTextureBg.transform.localScale.y / 2;
                if (iconBgSize > this.itemSize.y)
                {
                    this.itemSize.y = iconBgSize;
                }
            }
            
            if (bottomline != null)
            {
                // The line is centered under the measured width and placed at the bottom edge;
                // with a size of 240 by 60 and a zero offset it sits at (120, -60).
                bottomline.transform.localPosition = new Vector3(this.itemSize.x / 2 + BottomLineOffset.x, -this.itemSize.y + BottomLineOffset.y, 0);
            }
        }

        public void SetLineVisibility(bool show)
        {
            if (bottomline != null)
                bottomline.gameObject.SetActive(show);
        }

        /// <summary>
        /// Unlike SetView, this measures the texture, the sprite and the background together,
        /// whatever the icon type or visibility, so the tallest of all three sets the height.
        /// </summary>
        public void UpdateItemSize()
        {
            this.itemSize.x = this.subTitle.lineWidth + this.subTitle.transform.localPosition.x;
            this.itemSize.y = (this.subTitle.relativeSize.y * this.subTitle.transform.localScale.y) - this.subTitle.transform.localPosition.y;
            float iconSize;
            iconSize = -this.iconTexture.transform.localPosition.y + this.iconTexture.transform.localScale.y / 2;
            if (iconSize > this.itemSize.y)
            {
                this.itemSize.y = iconSize;
            }
            iconSize = -this.iconSprite.transform.localPosition.y + this.iconSprite.transform.localScale.y / 2;
            if (iconSize > this.itemSize.y)
            {
                this.itemSize.y = iconSize;
            }
            iconSize = -this.iconTextureBg.transform.localPosition.y + this.iconTextureBg.transform.localScale.y / 2;
            if (iconSize > this.itemSize.y)
            {
                this.itemSize.y = iconSize;
            }

            if (bottomline != null)
            {
                bottomline.transform.localPosition = new Vector3(this.itemSize.x / 2 + BottomLineOffset.x, -this.itemSize.y + BottomLineOffset.y, 0);
            }
        }

        /// <summary>
        /// Icon types other than the two handled here leave both icon widgets untouched.
        /// </summary>
        private void SetIcon(SummaryData data)
        {
            switch (data.IconType)
            {
                case SummaryIconType.CommonAtlas:
                    this.SetSprite(data.ItemName, data.SemiTransparent);
                    break;
                case SummaryIconType.UseTexture:
                    this.SetTexture(data.ItemName, data.SemiTransparent);
                    break;
            }
        }

        private void SetTexture(string thumbnailName, bool transparent)
        {
            this.iconTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(thumbnailName);
            this.iconTexture.color = Color.white;
            // The unused icon is hidden by giving it a clear color rather than by deactivating its
            // object.
            this.iconSprite.color = Color.clear;
            this.iconTexture.MakePixelPerfect();

            // Alpha is changed only when transparent is true; an opaque call leaves any earlier
            // alpha in place.
            if (transparent)
                this.iconTexture.alpha = 0.5f;
        }

        private void SetSprite(string spriteName, bool transparent)
        {
            this.iconSprite.spriteName = spriteName;
            this.iconTexture.color = Color.clear;
            this.iconSprite.color = Color.white;
            this.iconSprite.MakePixelPerfect();

            if (transparent)
                this.iconSprite.alpha = 0.5f;
        }

        private void SetMainTitle(string mainTitle, bool transparent)
        {
            this.mainTitle.text = mainTitle;

            if (transparent)
                this.mainTitle.alpha = 0.5f;
        }

        private void SetSubTitle(string subTitle, bool transparent)
        {
            this.subTitle.text = subTitle;

            if (transparent)
                this.subTitle.alpha = 0.5f;
        }

        private void SetMessage(string message)
        {
            this.message.text = message;
        }
    }
}
