using UnityEngine;


namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Base for GUI views. It can make another transform follow this view's movement and restores
    /// that transform's position when the view is destroyed.
    /// </summary>
    public class ViewBase : MonoBehaviour
    {
        [SerializeField]
        protected ControllerBase controller;

        protected bool isDestroyed = false;
        
        private Transform targetToMove;
        private Vector3 targetToMoveOrginPosition;
        private bool isMovingTarget = false;

        private Vector3 lastPosition;

        private TelretoTween tweener;

        public virtual void Init()
        {
            controller = gameObject.GetComponent<ControllerBase>();
            tweener = GetComponent<TelretoTween>();
        }

        protected virtual void OnDestroy()
        {
            isDestroyed = true;
            if (targetToMove != null)
            {
                targetToMove.transform.localPosition = targetToMoveOrginPosition;
            }
        }

        /// <summary>
        /// 목표 객체가 이 Transform 이동 값을 따라감.
        /// 주의! 목표 오브젝트가 이 위치를 변경하는 것을 금지함.
        /// 아이템 인벤토리에서만 씀. 향후에도 아이템 인벤토리 사용 외엔 사용 금지.
        /// </summary>
        protected void TurnOnTargetMove(Transform target)
        {
            // Works only when a TelretoTween was found by Init, and only once per view. Later
            // calls are ignored.
            if (tweener != null && !isMovingTarget)
            {
                targetToMove = target;
                targetToMoveOrginPosition = target.transform.localPosition;
                isMovingTarget = true;

                lastPosition = this.transform.localPosition;
                // For a From tween, the target is first offset by the gap between the tween's
                // original position and the current position, so the following motion lines up
                // with it.
                if(tweener.IsFrom)
                {
                    targetToMove.transform.localPosition -= tweener.OriginalPosition - lastPosition;
                }
            }
        }

        /// <summary>
        /// Runs in LateUpdate so that it sees the position the tween set during this frame.
        /// </summary>
        private void LateUpdate()
        {
            MoveTarget();
        }

        private void MoveTarget()
        {
            if (targetToMove != null)
            {
                // Applies only this frame's change. If this view moves from 0 to 5 while the
                // target is at 10, the target moves to 15.
                Vector3 diff = this.transform.localPosition - lastPosition;
                targetToMove.transform.localPosition = diff + targetToMove.transform.localPosition;
                lastPosition = this.transform.localPosition;
            }
        }

        /// <summary>
        /// 클릭시 텍스트, 아이콘 사라지는거 구현.
        /// </summary>
        public void SetButtonVisibility(Transform target, bool show)
        {
            if (target != null)
            {
                target.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// 클릭시 텍스트 사라지는거 구현.
        /// </summary>
        public void SetButtonText(Transform target, string value)
        {
            if (target != null)
            {
                UILabel2 label = target.GetComponentInChildren<UILabel2>();
                if (label != null)
                {
                    label.text = value;
                }
            }
        }

        /// <summary>
        /// 클릭시 타겟 [텍스트ㅣ, 감추나 색은 그대로임.
        /// </summary>
        public void SetLabelVisibility(UILabel2 target, bool show)
        {
            if (target != null)
            {
                // An alpha of 0 is set when show is true and 1 when it is false, so callers have
                // to pass the value the other way round.
                if (show)
                {
                    target.alpha = 0F;
                }
                else
                {
                    target.alpha = 1F;
                }
            }
        }
    }
}
