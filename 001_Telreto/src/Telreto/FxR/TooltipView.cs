/*
 * Drives a tooltip bubble with text, a punctuation mark object, an optional portrait and an
 * animated pointer arrow. Init hides the arrow, stops its tween and stores the starting local
 * position, which SetDialogPosition later uses for the top and bottom layouts, so Init must run
 * first. InitTooltip sets the text and mark, then rotates, places and starts the arrow tween.
 * SetArrowPosition does the same arrow work on its own, using local coordinates.
 */
using UnityEngine;
using System.Collections.Generic;

using Telreto.FxR.GUI;

namespace Telreto.FxR
{
    public class TooltipView : ViewBase
    {
        public enum PositionType
        {
            TOP = 0,
            BOTTOM = 1,
        }

        [SerializeField]
        private BaseLabelAdapter label;

        [SerializeField]
        private BaseSlicedSpriteAdapter nameBackground;

        [SerializeField]
        private BaseSlicedSpriteAdapter background;

        [SerializeField]
        private BaseSpriteAdapter arrow;
      
        [SerializeField]
        private BaseTextureAdapter leftPotrait;

		[SerializeField]
		private BaseSpriteAdapter leftSprite;

		[SerializeField]
		private List<GameObject> toMoveSeperately;

		/// <summary>
		/// Mark objects used by InitTooltip: index 0 for text with "!", 1 for plain text and 2 for
		/// text with "?". When the list is not empty, it needs at least three entries.
		/// </summary>
		[SerializeField]
		private List<GameObject> markList;

        [SerializeField]
        private TelretoTween arrowTween;

        /// <summary>
        /// Optional anchors for the arrow: 0 for BOTTOM with negative x, 1 for BOTTOM with positive
        /// x, 2 for TOP.
        /// </summary>
        [SerializeField]
        private List<GameObject> positionTarget;

        /// <summary>
        /// Added to the stored original position when the dialog is placed at the bottom.
        /// </summary>
        [SerializeField]
        private Vector3 bottomPositionOffset;
        private Vector3 originalPosition;

        public override void Init()
        {
            base.Init ();
            this.SetArrow(false);
            this.arrowTween.KillHotweenAndReset ();
            this.originalPosition = transform.localPosition;

        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
        }
      
        public void InitTooltip(string text)
        {
            this.label.text = text;



            // Marks change only for non-empty text; otherwise the previous mark stays. "!" is
            // tested first, so "Really?!" shows mark 0.
            if (!string.IsNullOrEmpty(text) && markList.Count != 0)
            {
                foreach (GameObject item in markList)
                {
                    item.SetActive(false);
                }


                if (text.Contains("!"))
                {
                    markList[0].SetActive(true);
                }
                else if (text.Contains("?"))
                {

                    markList[2].SetActive(true);
                }
                else
                {
                    markList[1].SetActive(true);
                }
            }
        }


        public void InitTooltip(string text, TooltipEntityMetadata.ArrowDirection direction, Vector2 arrowPosition)
        {
            this.InitTooltip(text);

            // Rotation is reset before turning, so repeated calls do not add up. The arrow turns
            // 90 degrees times the direction's enum value around z.
            arrow.transform.eulerAngles = new Vector3(0, 0, 0);
            // NONE hides the arrow and returns before any placement or tween.
            if (direction == TooltipEntityMetadata.ArrowDirection.NONE)
            {
                this.SetArrow (false);
                return;
            }

            this.SetArrow(true);
            arrow.transform.Rotate(new Vector3(0, 0, 90 * (int)direction) );

           
            // With anchor objects set, the arrow snaps to a world-space anchor and arrowPosition
            // only shifts y; direction BOTTOM with x exactly 0 matches no branch and leaves the
            // arrow where it was.
            if (positionTarget.Count != 0)
            {
                if(direction == TooltipEntityMetadata.ArrowDirection.BOTTOM && arrowPosition.x < 0)
                {
                    this.arrow.transform.position = new Vector3(this.positionTarget[0].transform.position.x,
                        this.positionTarget[0].transform.position.y + arrowPosition.y,
                        this.positionTarget[0].transform.position.z);
                }
                else if (direction == TooltipEntityMetadata.ArrowDirection.BOTTOM && arrowPosition.x > 0)
                {
                    this.arrow.transform.position = new Vector3(this.positionTarget[1].transform.position.x,
                        this.positionTarget[1].transform.position.y + arrowPosition.y,
                        this.positionTarget[1].transform.position.z);
                }
                else if (direction == TooltipEntityMetadata.ArrowDirection.TOP)
                {
                    this.arrow.transform.position = new Vector3(this.positionTarget[2].transform.position.x,
                        this.positionTarget[2].transform.position.y + arrowPosition.y,
                        this.positionTarget[2].transform.position.z);
                }    
            }

            else
            {
                // Without anchors, arrowPosition is taken as local x and y, and the arrow keeps
                // its own z.
                this.arrow.transform.localPosition = new Vector3(arrowPosition.x, arrowPosition.y, this.arrow.transform.localPosition.z);
            }


            // The tween moves 15 units along x for LEFT and RIGHT and along y otherwise, and
            // OnCall("arrow") starts it.
            if (direction == TooltipEntityMetadata.ArrowDirection.LEFT || direction == TooltipEntityMetadata.ArrowDirection.RIGHT)
			    this.arrowTween.TargetPosition = new Vector3(15, 0, 0);
		    else
				this.arrowTween.TargetPosition = new Vector3(0, 15, 0);

			arrowTween.OnCall("arrow");
            
        }

        public void SetArrowPosition(TooltipEntityMetadata.ArrowDirection direction, Vector3 arrowPosition)
        {
            if (direction == TooltipEntityMetadata.ArrowDirection.NONE)
                return;

            // Unlike InitTooltip, this stops and resets any running arrow tween before
            // repositioning. It always uses local coordinates, ignoring the anchors and
            // arrowPosition.z.
            this.arrowTween.KillHotweenAndReset();

            arrow.transform.eulerAngles = new Vector3(0, 0, 0);
            arrow.transform.Rotate(new Vector3(0, 0, 90 * (int)direction));
            this.SetArrow(true);

            this.arrow.transform.localPosition = new Vector3(arrowPosition.x, arrowPosition.y, this.arrow.transform.localPosition.z);

            if (direction == TooltipEntityMetadata.ArrowDirection.LEFT || direction == TooltipEntityMetadata.ArrowDirection.RIGHT)
                this.arrowTween.TargetPosition = new Vector3(15, 0, 0);
            else
                this.arrowTween.TargetPosition = new Vector3(0, 15, 0);

            arrowTween.OnCall("arrow");
        }

        public void SetPortrait(string skinName, bool isLeft)
        {
            // The thumbnail is loaded only when a portrait texture is assigned, skinName is
            // non-empty and isLeft is true; otherwise nothing changes.
            if (leftPotrait != null)
            {
                if (!string.IsNullOrEmpty(skinName))
                {

                    if (isLeft)
                    {
                        leftPotrait.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);

                        string skin = skinName.Substring(skinName.Length - 3);
                        skin = int.Parse(skin).ToString();
                    }
                }
            }
        }

        public void SetArrow(bool setting)
        {
            this.arrow.gameObject.SetActive (setting);
        }

        public void SetDialogPosition(PositionType type)
        {
            // Positions are relative to the local position stored by Init; before Init runs, that
            // value is the zero vector.
            switch (type)
            {
                case PositionType.TOP:
                    transform.localPosition = originalPosition;
                    break;
                case PositionType.BOTTOM:
                    transform.localPosition = originalPosition + bottomPositionOffset;
                    break;
            }
        }
    }
}
