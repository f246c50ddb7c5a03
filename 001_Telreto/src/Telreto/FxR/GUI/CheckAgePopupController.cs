/*
 * Popup controller that only forwards initialization and destruction to its base.
 */
namespace Telreto.FxR.GUI
{
	public class CheckAgePopupController : PopupController
	{
		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
