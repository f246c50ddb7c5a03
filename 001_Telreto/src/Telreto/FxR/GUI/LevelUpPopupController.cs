/*
 * Fills the level-up popup: Init shows the new adventure level, hands the whole metadata to the
 * view for the boost unlock display, and places each rewarded item into the view by its position.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI
{
	public class LevelUpPopupController : PopupController 
	{	
		//--------------------------- public member variables ------------------------//
		
		//-------------------------- private member variables ------------------------//
		private LevelUpPopupView levelUpPopupView;

		//--------------------------------- MonoBehaviour Functions ------------------------//
		public LevelUpPopupController() {}
		
		public override void Init(EntityMetaData metaData) 
		{
			base.Init(metaData);

			// Without metadata the view is not touched at all.
			if(metaData == null) return;
			LevelUpPopupEntityMetaData levelUpPopupMetaData = metaData as LevelUpPopupEntityMetaData;
			levelUpPopupView = view as LevelUpPopupView;

			levelUpPopupView.SetLevel(levelUpPopupMetaData.AdventureLevel);
			// The full metadata is passed because it carries paired current and previous values
			// for each boost and mode.
			levelUpPopupView.SetLevelUpBoostUnlock(levelUpPopupMetaData);

			int rewardIndex = 0;
			
			// Each entry is read as a Hashtable with a string skin_name and a boxed int amount;
			// the first entry goes to reward slot 0.
			foreach(object reward in levelUpPopupMetaData.RewardedItems)
			{
				Hashtable item = reward as Hashtable;
				string skinName = item["skin_name"] as string;
				int amount = (int)item["amount"];
				
				levelUpPopupView.SetRewardItem(rewardIndex, skinName, amount);
				rewardIndex++;
			}
		}

		//---------------------------------- Event Listeners ------------------------------//
		
		//------------------------------ Private Functions ----------------------------//
		
		//############################# Public Functions ##############################//
		
		//****************************** Property ********************************
		
		//****************************** Event Listener ********************************
		
		//****************************** Delegate ********************************
		
		//****************************** Coroutine ********************************
	}
}
