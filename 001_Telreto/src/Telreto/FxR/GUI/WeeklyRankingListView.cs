/*
 * List container view whose Init and OnDestroy only call the base implementations.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class WeeklyRankingListView : ViewBase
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
