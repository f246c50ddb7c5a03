/*
 * Defines inventory item kinds, summary icon sources and four add directions, plus an item
 * controller interface with a read-write Count and a setter that takes a ModelBase.
 */
namespace Telreto.FxR.GUI
{
	public enum InventoryItemType
	{
		ACTOR,
		WEAPON,
		PARTY
	}

	public enum SummaryIconType
	{
		CommonAtlas,
		UseTexture
	}

	public enum ItemAddType
	{
		HORIZONTAL_LEFT,
		HORIZONTAL_RIGHT,
		VERTICAL_TOP,
		VERTICAL_BOTTOM
	}

	public interface ItemControllerBase
	{
		int Count 
		{
			get;set;
		}
		
		void SetItemInfo(ModelBase modelToUse);
	}
}
