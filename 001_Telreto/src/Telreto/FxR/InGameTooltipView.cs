/*
 * Lays out a tooltip bubble: sets its text, places it and sizes the background from the label's
 * scaled size, optionally adding an arrow on one edge. The two-argument InitTooltip does the text
 * and sizing. The arrow overload calls it first, because the arrow is placed from the background's
 * final scale. SetPortrait loads a thumbnail and, when a name label exists, the hero's name.
 */
using UnityEngine;
using Telreto.FxR.GUI;
using System.Collections.Generic;

namespace Telreto.FxR
{
    public class InGameTooltipView : ViewBase
    {
        [SerializeField]
        private BaseLabelAdapter labelAdapter;

        [SerializeField]
        private BaseLabelAdapter nameLabelAdapter;

        [SerializeField]
        private tk2dSlicedSprite nameBackground;

        [SerializeField]
        private tk2dSlicedSprite background;

        [SerializeField]
        private tk2dSprite arrow;

        [SerializeField]
        private UITexture leftPotrait;
        [SerializeField]
        private tk2dSprite leftSprite;

        [SerializeField]
        private List<GameObject> toMoveSeperately;

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void InitTooltip(Vector2 position, string text)
        {
            labelAdapter.text = text;

            // relativeSize times the label's local scale serves as the label's displayed size in
            // every sizing formula below.
            var relativeSize = labelAdapter.relativeSize;

            this.transform.localPosition = new Vector3(position.x, position.y, this.transform.localPosition.z);

            // With a name background the bubble has a minimum size of 550 by 150. For example, a
            // label 120 high gives 200 > 150, so the text moves down by (120 − 66) / 2 = 27, and
            // the background becomes at least 550 wide and 200 high.
            if (nameBackground != null)
            {
                if (labelAdapter.transform.localScale.y * relativeSize.y + 80 > 150)
                {
                    // move text under
                    float offset = relativeSize.y * labelAdapter.transform.localScale.y;
                    offset -= (33f * 2);
                    offset = offset / 2f;

                    labelAdapter.transform.localPosition -= new Vector3(0, offset, 0);
                }

                background.transform.localScale = new Vector3(
                    Mathf.Max(labelAdapter.transform.localScale.x * relativeSize.x + 70, 550),
                    Mathf.Max(labelAdapter.transform.localScale.y * relativeSize.y + 80, 150),
                    background.transform.localScale.z);
            }
            else
            {
                // Without a name background there is no minimum size: the padding is 70 wide and
                // 60 high.
                background.transform.localScale = new Vector3(labelAdapter.transform.localScale.x * relativeSize.x + 70, labelAdapter.transform.localScale.y * relativeSize.y + 60, background.transform.localScale.z);
            }
        }

        public void InitTooltip(Vector2 position, string text, TooltipEntityMetadata.ArrowDirection direction, Vector2 arrowPosition)
        {
            InitTooltip(position, text);

            // Rotate adds to the current rotation, e.g. LEFT (3) turns the arrow a further 270
            // degrees.
            arrow.transform.Rotate(new Vector3(0f, 0f, 90f * (int)direction));

            // Each case puts the arrow on the matching background edge, half the background scale
            // from the centre, shifted by arrowPosition and pulled 7 or 10 units inward; NONE
            // matches no case and leaves the position as it was.
            switch (direction)
            {
                case TooltipEntityMetadata.ArrowDirection.BOTTOM:
                    arrow.transform.localPosition = new Vector3(arrowPosition.x, (-1) * background.transform.localScale.y / 2f + arrowPosition.y + 7f, arrow.transform.localPosition.z);
                    break;
                case TooltipEntityMetadata.ArrowDirection.LEFT:
                    arrow.transform.localPosition = new Vector3(arrowPosition.x + (-1) * background.transform.localScale.x / 2f + 10f, arrowPosition.y, arrow.transform.localPosition.z);
                    break;
                case TooltipEntityMetadata.ArrowDirection.TOP:
                    arrow.transform.localPosition = new Vector3(arrowPosition.x, 1 * background.transform.localScale.y / 2f + arrowPosition.y - 7f, arrow.transform.localPosition.z);
                    break;
                case TooltipEntityMetadata.ArrowDirection.RIGHT:
                    arrow.transform.localPosition = new Vector3(arrowPosition.x + 1 * background.transform.localScale.x / 2f - 10f, arrowPosition.y, arrow.transform.localPosition.z);
                    break;
            }
        }

        public void SetPortrait(string skinName, bool isLeft)
        {
            if (isLeft)
            {
                leftPotrait.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);

                // The last three characters must be digits. Parsing drops leading zeros, so a name
                // ending in 007 reads the text key Hero.Hero_7.Name.
                string tmpId = skinName.Substring(skinName.Length - 3);
                tmpId = int.Parse(tmpId).ToString();
                if (nameLabelAdapter != null)
                {
                    nameLabelAdapter.text = TextManager.Instance["Hero.Hero_" + tmpId + ".Name"];
                }
            }
        }
    }
}
