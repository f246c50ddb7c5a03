/*
 * Ranking list view with no behavior beyond the base ViewBase Init and OnDestroy.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GlobalRankingListView : ViewBase 
	{
		public GlobalRankingListView(){}

		public override void Init()
		{
			base.Init ();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}

}
