/*
 * Wraps one shop tab button so TabController can switch its enabled look through the view.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class TabButtonController : ControllerBase {

		private TabButtonView tabButtonView;

		public override void Init (EntityMetaData metadata)
		{
			base.Init (metadata);
			tabButtonView = view as TabButtonView;
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		public void Enabled(bool enable) {
			tabButtonView.Enabled(enable);
		}
		
	}
}
