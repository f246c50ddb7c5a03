/*
 * Shows one level boost slot: Init shows a lock when the boost has no title and otherwise shows
 * its title and value, and ShowLockWidthMessage forwards a message and a lock-icon flag to the
 * view.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class LevelBoostItemController : ControllerBase 
	{	
		private LevelBoostItemView levelBoostItemView;

		//--------------------------------- MonoBehaviour Functions ------------------------//
		public LevelBoostItemController() {}

		public override void Init(EntityMetaData metaData) 
		{
			base.Init(metaData);

			levelBoostItemView = view as LevelBoostItemView;
			
			if(metaData == null) return;
			LevelBoostItemEntityMetaData levelBoostItemEntityMetaData = metaData as LevelBoostItemEntityMetaData;
			
			if(levelBoostItemEntityMetaData == null) return;

			// Null and empty titles both count as locked.
			if(string.IsNullOrEmpty(levelBoostItemEntityMetaData.BoostTitle))
			{
				levelBoostItemView.ShowLock(true);
			}
			else
			{
				levelBoostItemView.ShowLock(false);
				levelBoostItemView.SetBoostInfo(
					levelBoostItemEntityMetaData.BoostTitle, 
					levelBoostItemEntityMetaData.BoostValue
				);
			}
		} 

		protected override void OnDestroy() 
		{
			base.OnDestroy();
		}
		
		public void ShowLockWidthMessage(string body, bool showLockIcon)
		{
			// The view is resolved lazily here because LevelInfoPopupController calls this method
			// on each slot before calling Init.
			if(levelBoostItemView == null)
			{
				levelBoostItemView = view as LevelBoostItemView;
			}

			if(levelBoostItemView != null)
			{
				levelBoostItemView.ShowLockWidthMessage(body, showLockIcon);
			}
		}
	}
}
