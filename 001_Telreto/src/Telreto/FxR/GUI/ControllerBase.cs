/*
 * Base for GUI controllers: Init finds the ViewBase on the same object and initialises it, and
 * OnDestroy raises a flag that subclasses can check.
 */
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ControllerBase : MonoBehaviour
    {
        [SerializeField] protected ViewBase view;

        protected bool isDestroyed;

        public virtual void Init(EntityMetaData metaData)
        {
            // This replaces any serialized view and becomes null when no ViewBase is attached;
            // metaData is not used here.
            this.view = this.GetComponent<ViewBase>();
            if (this.view != null)
            {
                this.view.Init();
            }
        }

        protected virtual void OnDestroy()
        {
            isDestroyed = true;
        }

        public virtual void PrepareToDestory()
        {
        }
    }
}
