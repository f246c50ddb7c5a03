/*
 * A popup with no behaviour of its own beyond PopupView init and destroy.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class BoastToFriendView : PopupView
    {
        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }

}
