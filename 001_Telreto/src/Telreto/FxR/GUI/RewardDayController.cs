/*
 * Day cell controller that only defers Init and OnDestroy to ControllerBase.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class RewardDayController : ControllerBase {
		
		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}
}
