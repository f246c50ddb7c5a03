/*
 * Builds a summary popup that stacks SummaryItemView entries inside an inner and an outer
 * background, then anchors the whole panel and an optional pointing arrow. Entries are added
 * through AddItem, which parents them under pivotParent. ResizePanel then scales both backgrounds
 * from the entries' ItemSize values and the paddings, and positions the entries from top to
 * bottom. SetAnchorPosition and SetArrowVisible read the outer background's scale, so they reflect
 * the current entries only after ResizePanel has run. Background sizes are held in localScale, so
 * scale serves as width and height throughout.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Separate outer margins for each side. ResizePanel adds them to the inner size and shifts the
    /// outer background by half the difference between opposite sides.
    /// </summary>
    [System.Serializable]
    public class Padding
    {
        public float Left;
        public float Right;
        public float Top;
        public float Bottom;
    }

    public class SummaryPopupView : PopupView
    {
        /// <summary>
        /// Horizontal and vertical gap between the inner background's edges and the entries,
        /// applied on both sides.
        /// </summary>
        [SerializeField]
        private Vector2 innerPadding;
        [SerializeField]
        private Padding outerPadding;
        [SerializeField]
        private float itemSpace;
        [SerializeField]
        private List<SummaryItemView> itemList;

        [SerializeField]
        private Transform innerBackground;
        [SerializeField]
        private Transform outerBackground;
        [SerializeField]
        private Transform arrow;
        [SerializeField]
        private Transform pivotParent;
        [SerializeField]
        private Vector2 arrowOffset;

        /// <summary>
        /// Widest ItemSize.x among the non-null entries, or 0 when there are none.
        /// </summary>
        private float maxItemWidth
        {
            get
            {
                float maxWidth = 0;
                foreach (SummaryItemView i in itemList)
                {
                    if (i == null)
                        continue;

                    maxWidth = (i.ItemSize.x > maxWidth) ? i.ItemSize.x : maxWidth;
                }
                return maxWidth;
            }
        }

        /// <summary>
        /// Sum of ItemSize.y over the non-null entries, without the gaps between them.
        /// </summary>
        private float allItemHeight
        {
            get
            {
                float totalHeight = 0;
                foreach (SummaryItemView i in itemList)
                {
                    if (i == null)
                        continue;

                    totalHeight += i.ItemSize.y;
                }
                return totalHeight;
            }
        }

        public override void Init()
        {
            base.Init();
            // The list starts empty here, so entries come only from AddItem or from the
            // context-menu rebuild.
            itemList = new List<SummaryItemView>();
        }

        public void AddItem(SummaryItemView item)
        {
            // Parenting under pivotParent lets SetAnchorPosition move all entries together by
            // moving that one transform.
            item.transform.parent = (pivotParent != null) ? pivotParent : this.transform;
            this.itemList.Add(item);
        }

        public void SetAnchorPosition(Vector2 position, UIWidget.Pivot pivot)
        {
            // Without a pivot parent, neither the pivot offset nor the popup position is applied.
            if (pivotParent == null)
            {
                return;
            }

            Vector3 anchorPosition = Vector3.zero;

            // The pivot names the edge of the outer background that should sit on the popup
            // origin, so the content is shifted half the outer size the opposite way; Center and
            // any unlisted pivot leave the offset at zero.
            switch (pivot)
            {
                case UIWidget.Pivot.Left:
                    anchorPosition.x = this.outerBackground.localScale.x / 2;
                    break;
                case UIWidget.Pivot.Right:
                    anchorPosition.x = -this.outerBackground.localScale.x / 2;
                    break;
                case UIWidget.Pivot.Top:
                    anchorPosition.y = -this.outerBackground.localScale.y / 2;
                    break;
                case UIWidget.Pivot.TopLeft:
                    anchorPosition.x = this.outerBackground.localScale.x / 2;
                    anchorPosition.y = -this.outerBackground.localScale.y / 2;
                    break;
                case UIWidget.Pivot.TopRight:
                    anchorPosition.x = -this.outerBackground.localScale.x / 2;
                    anchorPosition.y = -this.outerBackground.localScale.y / 2;
                    break;
                case UIWidget.Pivot.Bottom:
                    anchorPosition.y = this.outerBackground.localScale.y / 2;
                    break;
                case UIWidget.Pivot.BottomLeft:
                    anchorPosition.x = this.outerBackground.localScale.x / 2;
                    anchorPosition.y = this.outerBackground.localScale.y / 2;
                    break;
                case UIWidget.Pivot.BottomRight:
                    anchorPosition.x = -this.outerBackground.localScale.x / 2;
                    anchorPosition.y = this.outerBackground.localScale.y / 2;
                    break;
            }

            // Undoes the half-difference shift that ResizePanel gave the outer background. For
            // example, an outer size of 268 by 158 with top 6, bottom 20, left and right 4, and
            // TopLeft gives (134, -79) and then (134, -72).
            anchorPosition.x += -(this.outerPadding.Right - this.outerPadding.Left) / 2;
            anchorPosition.y += -(this.outerPadding.Top - this.outerPadding.Bottom) / 2;
            this.pivotParent.localPosition = anchorPosition;

            this.transform.localPosition = new Vector3(position.x, position.y, 0);
        }

        public void SetArrowVisible(SummaryOpenOption option)
        {
            // The arrow object follows showArrow, and nothing is placed when showArrow is false.
            if (arrow != null)
            {
                arrow.gameObject.SetActive(option.showArrow);
            }

            if (!option.showArrow)
            {
                return;
            }

            // Left is also the fallback for any unlisted position.
            switch (option.arrowPosition)
            {
                case SummaryOpenOption.ArrowPosition.UP:
                    SetArrowUpside(option.useFixedArrowOffset, option.arrowOffsetValue);
                    break;
                case SummaryOpenOption.ArrowPosition.DOWN:
                    SetArrowDownside(option.useFixedArrowOffset, option.arrowOffsetValue);
                    break;
                case SummaryOpenOption.ArrowPosition.RIGHT:
                    SetArrowRightside(option.useFixedArrowOffset, option.arrowOffsetValue);
                    break;
                case SummaryOpenOption.ArrowPosition.LEFT:
                default:
                    SetArrowLeftside(option.useFixedArrowOffset, option.arrowOffsetValue);
                    break;
            }
        }

        private void SetArrowUpside(bool useFixedOffset, float offsetValue)
        {
            // Up and down rotate the arrow a quarter turn in opposite directions. offsetValue is
            // either a fixed distance from the left edge or, when not fixed, a fraction of the
            // width, so 0.5 on a width of 268 puts the arrow at x 0 and a fixed 20 puts it at
            // -114.
            arrow.transform.rotation = Quaternion.Euler(0, 0, -90f);
            Vector3 scale = outerBackground.transform.localScale;
            // arrowOffset.y moves the arrow down from the top edge into the background.
            Vector3 position = new Vector3(-scale.x / 2, scale.y / 2 - this.arrowOffset.y);
            if (useFixedOffset)
            {
                position.x += offsetValue;
            }
            else
            {
                position.x += scale.x * offsetValue;
            }

            arrow.transform.localPosition = position;
        }

        private void SetArrowDownside(bool useFixedOffset, float offsetValue)
        {
            arrow.transform.rotation = Quaternion.Euler(0, 0, 90f);
            Vector3 scale = outerBackground.transform.localScale;
            Vector3 position = new Vector3(-scale.x / 2, -scale.y / 2 + this.arrowOffset.y);
            if (useFixedOffset)
            {
                position.x += offsetValue;
            }
            else
            {
                position.x += scale.x * offsetValue;
            }

            arrow.transform.localPosition = position;
        }

        private void SetArrowLeftside(bool useFixedOffset, float offsetValue)
        {
            Vector3 scale = outerBackground.transform.localScale;
            // The left arrow keeps its rotation and is measured upward from the bottom edge, with
            // arrowOffset.x moving it in from the left side.
            Vector3 position = new Vector3(-scale.x / 2 + this.arrowOffset.x, -scale.y / 2);
            if (useFixedOffset)
            {
                position.y += offsetValue;
            }
            else
            {
                position.y += scale.y * offsetValue;
            }

            arrow.transform.localPosition = position;
        }

        private void SetArrowRightside(bool useFixedOffset, float offsetValue)
        {
            // The right arrow is mirrored by negating the arrow's current x scale instead of being
            // rotated.
            Vector3 arrowScale = arrow.transform.localScale;
            arrowScale.x *= -1;
            arrow.transform.localScale = arrowScale;

            Vector3 scale = outerBackground.transform.localScale;
            Vector3 position = new Vector3(scale.x / 2 - this.arrowOffset.x, -scale.y / 2);
            if (useFixedOffset)
            {
                position.y += offsetValue;
            }
            else
            {
                position.y += scale.y * offsetValue;
            }

            arrow.transform.localPosition = position;
        }

        public void ResizePanel()
        {
            //Set panel size
            int itemCount = itemList.Count;
            // Widths of 240 and 180, heights of 60 and 40, itemSpace 8 and inner padding (10, 12)
            // give an inner size of 260 by 132 (100 + 8 + 24). There is one fewer gap than
            // entries, so an empty list gives a height of 2 * 12 - 8.
            float innerWidth = this.maxItemWidth + (this.innerPadding.x * 2);
            float innerHeight = this.allItemHeight + (this.itemSpace * (itemCount - 1)) + (this.innerPadding.y * 2);
            Vector3 innerScale = new Vector3(innerWidth, innerHeight, 1);
            this.innerBackground.localScale = innerScale;
            // The outer size adds all four margins: left and right 4, top 6 and bottom 20 make 268
            // by 158. The center then moves by ((4 - 4) / 2, (6 - 20) / 2) = (0, -7), so each
            // margin lies on its own side.
            this.outerBackground.localScale = new Vector3(innerWidth + this.outerPadding.Left + this.outerPadding.Right,
                innerHeight + this.outerPadding.Top + this.outerPadding.Bottom, 1);
            this.outerBackground.localPosition = new Vector3((this.outerPadding.Right / 2) - (this.outerPadding.Left / 2),
                (this.outerPadding.Top / 2) - (this.outerPadding.Bottom / 2), 0);

            //Set items position
            this.SetItemsPosition();
        }

        [ContextMenu("Resize Panel")]
        public void ResizePanelForTesting()
        {
            this.itemList.Clear();
            this.itemList.AddRange(this.GetComponentsInChildren<SummaryItemView>());
            foreach (SummaryItemView s in itemList)
            {
                if (s == null)
                    continue;

                s.UpdateItemSize();
            }

            this.ResizePanel();
        }

        private void SetItemsPosition()
        {
            //첫번째 Item의 Position세팅
            Vector3 position = new Vector3(-innerBackground.localScale.x / 2 + innerPadding.x, innerBackground.localScale.y / 2 - innerPadding.y, 0);
            // The start is the inner background's top-left corner moved in by the inner padding,
            // then offset by that background's own position; with 260 by 132, padding (10, 12) and
            // the background at the origin, it is (-120, 54).
            position += innerBackground.transform.localPosition;
            position.z = 0;

            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].transform.localPosition = position;
                // Each next entry starts below this entry's height plus itemSpace, so a 60-high
                // first entry puts the second at y -14.
                position.y -= this.itemSpace + itemList[i].ItemSize.y;

                // Every entry except the last shows its separator line.
                if (i != itemList.Count - 1)
                {
                    itemList[i].SetLineVisibility(true);
                }
                else
                {
                    itemList[i].SetLineVisibility(false);
                }
            }
        }

        private void RepositionArrow()
        {
            // Places the arrow at the outer background's bottom-left corner, shifted by
            // arrowOffset.
            Vector3 backgroundPos = this.outerBackground.transform.localPosition;
            backgroundPos.x -= outerBackground.transform.localScale.x / 2;
            backgroundPos.y -= outerBackground.transform.localScale.y / 2;
            this.arrow.localPosition = new Vector3(backgroundPos.x + this.arrowOffset.x, backgroundPos.y + this.arrowOffset.y, 0);
        }
    }
}
