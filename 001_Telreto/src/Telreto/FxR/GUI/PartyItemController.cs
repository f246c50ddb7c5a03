/*
 * Binds one FriendModel to a party list row. On selection, it asks the InventoryListController
 * under the same root to center its list on that friend. The model is stored even when the view is
 * missing, so selection still has a friend to center on.
 */
using UnityEngine;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class PartyItemController : ControllerBase, ItemControllerBase
	{
		PartyItemView partyItemView;
		FriendModel friendModel;
		int count;
	
		public PartyItemController() : base()
		{
		}

		public FriendModel FriendModel
		{
			get
			{
				return friendModel;
			}
		}

		public int Count
		{
			get 
			{
				return count;
			}
			set 
			{
				count = value;
			}
		}

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			partyItemView = (view as PartyItemView);
		}

		public void SetItemInfo (ModelBase modelToUse)
		{
			// Without a game mode, 0 is passed through.
			SetItemInfo (modelToUse, 0L);
		}

		public void SetItemInfo (ModelBase modelToUse, long gameMode)
		{
			// This is an exact type match, so subclasses of FriendModel are ignored, unlike with
			// an is check.
			if (modelToUse.GetType() == typeof(FriendModel)) {
				SetItemInfo(modelToUse as FriendModel, gameMode);
			}
		}

		void SetItemInfo(FriendModel friendModel, long gameMode)
		{
			if (partyItemView != null) {
				partyItemView.SetItemInfo(friendModel, gameMode);
			}
			this.friendModel = friendModel;
		}

		public void OnItemSelected(GameObject sender)
		{
			// The friend is read from the sender's own controller, not from this instance.
			PartyItemController itemController = sender.GetComponent<PartyItemController>();
			InventoryListController invenCtrl = itemController.transform.root.GetComponentInChildren<InventoryListController>();
			if (itemController.FriendModel != null) {
				invenCtrl.SetCenterForList(itemController.FriendModel);
			}
		}
	}
}
