/*
 * A list view with no behaviour of its own beyond ViewBase init and destroy.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class BoastFriendListView : ViewBase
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
