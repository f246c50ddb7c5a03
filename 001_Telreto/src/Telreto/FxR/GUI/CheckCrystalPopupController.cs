/*
 * Popup controller that forwards initialization and destruction to its base and keeps its view
 * cast to the crystal check view.
 */
namespace Telreto.FxR.GUI
{
	public class CheckCrystalPopupController : PopupController
	{
		private CheckCrystalPopupView checkCrystalPopupView;
		
		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);
			
			checkCrystalPopupView = view as CheckCrystalPopupView;
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
