/*
 * Typed string accessors for one boost slot's title and value; a null or empty title makes
 * LevelBoostItemController show the slot as locked.
 */
namespace Telreto.FxR.GUI
{
	public class LevelBoostItemEntityMetaData : EntityMetaData 
	{
		//------------------------------ Public Properties --------------------------//
		public string BoostTitle
		{
			get { return this["boost_title"] as string; }
			set { this["boost_title"] = value; }	
		}

		public string BoostValue
		{
			get { return this["boost_value"] as string; }
			set { this["boost_value"] = value; }	
		}
	}
}
