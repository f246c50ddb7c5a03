/*
 * Popup whose Init only sets the inherited title label, when assigned, to the localized
 * present-point title.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PresentPointView : PopupView
    {
        public override void Init()
        {
            base.Init();

            if (titleLabel != null)
            {
                titleLabel.text = TextManager.Instance["PresentPoint.StableLabels.Title"];
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
