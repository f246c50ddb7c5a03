/*
 * Drives one tutorial tooltip from a TooltipEntityMetadata. Init fills the view, shows the blocker
 * for skippable tooltips, stores the skip and next callbacks, then starts a coroutine. After its
 * yield, the coroutine lays an invisible button over the named target, aims the arrow at it,
 * positions the dialog and only then enables input. OnScreenPressed and OnNextPressed run their
 * callbacks only once that flag is set.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.GUI;
using System;

namespace Telreto.FxR
{
    public class TooltipController : ControllerBase
    {
        [SerializeField]
        private GameObject tooltipBlocker;

        [SerializeField]
        private GameObject invisibleButton;
        private TooltipView tooltipView;

        private bool isTooltipSkipEnabled;

        private Vector2 arrowPosition = new Vector2(0, 0);

        private TooltipEntityMetadata.ArrowDirection direction = TooltipEntityMetadata.ArrowDirection.NONE;

        public bool Paused = false;

        private Action OnSkipAction;
        private Action OnNextAction;

        public int tooltipNumber = -1;

        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);
            
            tooltipView = view as TooltipView;

            TooltipEntityMetadata tooltipMeta = metadata as TooltipEntityMetadata;
            // Any other metadata type stops here, so no coroutine starts and both press handlers
            // stay disabled.
            if (tooltipMeta == null) { return; }

            tooltipNumber = tooltipMeta.TooltipNum;
            tooltipView.SetPortrait(tooltipMeta.SkinName, true);
            // A missing or unparsable direction falls back to NONE, which shows the text without
            // an arrow.
            direction = EnumParser.Parse<TooltipEntityMetadata.ArrowDirection>(tooltipMeta.Direction, TooltipEntityMetadata.ArrowDirection.NONE);
            
            // blocker
            if (tooltipBlocker != null)
            {
                tooltipBlocker.SetActive(tooltipMeta.Skippable);
            }
            
            if (direction == TooltipEntityMetadata.ArrowDirection.NONE)
            {
                tooltipView.InitTooltip(tooltipMeta.Message);
            }
            else
            {
                var arrowTarget = GameObject.Find(tooltipMeta.TargetName);
                // If the named target is not in the scene, the tooltip still appears, only without
                // an arrow.
                if (arrowTarget == null)
                {
                    Debug.Log("Checking Object : " + tooltipMeta.TargetName);
                    tooltipView.InitTooltip(tooltipMeta.Message);
                }
                else
                {
                    var targetPosition = arrowTarget.transform.localPosition;
                    tooltipView.InitTooltip(tooltipMeta.Message, direction, targetPosition);
                }
            }

            // += adds to any handlers already stored, so a second Init on this controller runs
            // both the old and the new callbacks.
            OnSkipAction += tooltipMeta.SkipAction;
            OnNextAction += tooltipMeta.NextAction;

            StartCoroutine(EnableInputCoroutine(tooltipMeta));
        }

        void OnEnable()
        {
            // While the in-game scene is loaded, the blocker is hidden each time this object is
            // enabled, whatever Skippable said.
            if (SceneLoadManager.Instance.IsInGameLoaded == true)
            {
                tooltipBlocker.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private IEnumerator EnableInputCoroutine(TooltipEntityMetadata tooltipMeta)
        {
            yield return 1.0f;

            SetInvisibleButton(tooltipMeta.TargetName);

            if (invisibleButton != null)
            {
                // The arrow points at the button's local position plus the x and y of ArrowOffset;
                // the offset's z is ignored.
                var position = invisibleButton.transform.localPosition;
                position.x += tooltipMeta.ArrowOffset.x;
                position.y += tooltipMeta.ArrowOffset.y;

                tooltipView.SetArrowPosition(direction, position);
            }

            // Tooltip Position setting
            TooltipView.PositionType positionType = TooltipView.PositionType.TOP;

            // TOP is used when no position type is given. Otherwise the name must match a
            // TooltipView.PositionType member exactly, as Enum.Parse is case-sensitive and throws
            // on unknown names.
            if (string.IsNullOrEmpty(tooltipMeta.PositionType) == false)
            {
                positionType = (TooltipView.PositionType)Enum.Parse(typeof(TooltipView.PositionType), tooltipMeta.PositionType);
            }
            
            tooltipView.SetDialogPosition(positionType);

            isTooltipSkipEnabled = true;
        }

        private void SetInvisibleButton(string targetName)
        {
            // invisibleButton automatically map target position 
            if (invisibleButton == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(targetName))
            {
                invisibleButton.SetActive(false);
            }
            else
            {
                invisibleButton.SetActive(true);
                
                var target = GameObject.Find(targetName);
                if (target != null)
                {
                    // The world position is copied first, then local z is zeroed so the button
                    // sits in this UI's plane.
                    invisibleButton.transform.position = target.transform.position;

                    var pos = invisibleButton.transform.localPosition;
                    pos.z = 0;

                    invisibleButton.transform.localPosition = pos;

                    var collider = invisibleButton.GetComponent<BoxCollider>();

                    // The target must carry a BoxCollider. Its size and centre are copied, with
                    // centre z set to -1, so the button's hit area matches the target's.
                    var tutorialTargetCollider = target.GetComponent<BoxCollider>();

                    var center = tutorialTargetCollider.center;
                    center.z = -1f;
                    
                    collider.center = center;
                    collider.size = tutorialTargetCollider.size;
                }
            }
        }

        public void OnScreenPressed()
        {
            if (isTooltipSkipEnabled && OnSkipAction != null)
            {
                OnSkipAction();
            }
        }

        public void OnNextPressed()
        {
            if(isTooltipSkipEnabled && OnNextAction != null)
            {
                OnNextAction();
            }
        }
    }
}
