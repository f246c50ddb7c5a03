/*
 * Empty list view that adds nothing to ViewBase initialization.
 */
namespace Telreto.FxR.GUI
{
	public class InventoryListView : ViewBase
	{
		public override void Init()
		{
			base.Init();
		}
	}
}
