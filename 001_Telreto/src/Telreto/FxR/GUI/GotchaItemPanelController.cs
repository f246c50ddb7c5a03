/*
 * Controls an item panel that shows the given draw type. Like the actor panel, SetItem runs the
 * parameterless Init on first use, so it works without the metadata Init, and then passes the type
 * to the view.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class GotchaItemPanelController : ControllerBase
    {
        private GotchaItemPanelView gotchaItemPanelView;
        private bool isInited = false;

        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);

            Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void Init()
        {
            gotchaItemPanelView = view as GotchaItemPanelView;
            isInited = true;
        }

        public void SetItem(GotchaType type)
        {
            if (!isInited)
            {
                Init();
            }
            gotchaItemPanelView.SetItem(type);
        }
    }
}
