/*
 * Builds and shows the friends the player can boast to after a game. The list is rebuilt on init,
 * and again whenever the subscribed friends storage raises its change event or a row calls
 * OnItemListChanged. The lazy UI list then pulls rows through GetListItem. When a rebuild leaves
 * no friends, the enclosing boast popup is closed.
 */
using System.Collections.Generic;
using System.Collections;
using System;
namespace Telreto.FxR.GUI
{
	public class BoastFriendListController : ListControllerBase2
	{
		private struct RankingItem
		{
			public string UserId;
			public long Score;
			public bool ismine;
		}

		/// <summary>
		/// Lower bound for friend scores, set by the enclosing boast popup from its "prv_score"
		/// metadata.
		/// </summary>
		public long prvScore;
		private List<RankingItem> rankingItems = new List<RankingItem>();
		ArrayList boastedlist = new ArrayList();
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			if(ModelManager.Instance.FriendsStorage != null) {
				FriendsStorage storage = ModelManager.Instance.FriendsStorage;
				// Unsubscribed again in OnDestroy so a destroyed list is not called back.
				storage.FriendsStorageChanged += OnItemListChanged;
			}

			MakeFriendList();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if(ModelManager.Instance != null) {
				FriendsStorage storage = ModelManager.Instance.FriendsStorage;
				if(storage != null) {
					storage.FriendsStorageChanged -= OnItemListChanged;
				}
			}
		}

		public void OnItemListChanged()
		{
			MakeFriendList();

			UiList.RefreshAll();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
			// With no friend left to boast to, the boast popup closes all popups and returns to
			// the main page.
			if (rankingItems.Count == 0) {

				BoastToFriendController popup = transform.root.GetComponentInChildren<BoastToFriendController>();
				popup.OnCloseButton();
			}
		}

		private void MakeFriendList()
		{
			List<FriendModel> friendList = ModelManager.Instance.FriendsStorage.AppFriends;
			long curScore = ModelManager.Instance.GamePlayStorage.CurrentGameResult.totalScore;
			rankingItems.Clear();
		
			foreach(FriendModel fm in friendList) {
				// Keeps friends the player just passed, where prvScore <= score < curScore. For
				// example, prvScore 300 and curScore 800 keep a friend at 500 but drop friends at
				// 800 or 250. Blocked, NPC and already-boasted friends are dropped as well.
				if(fm.MessageBlocked == false && fm.Score < curScore && fm.Score >= prvScore && fm.IsNpc == false && fm.CheckBoast == false) {
					var item = new RankingItem();
					item.UserId = fm.UserId;
					item.Score = fm.Score;
					rankingItems.Add(item);
				}
			}

			var myItem = new RankingItem();
			myItem.UserId = ModelManager.Instance.UserDataStorage.UserId;
			myItem.Score = ModelManager.Instance.UserDataStorage.Score;
			myItem.ismine = true;
			rankingItems.Add(myItem);
			// Descending by score, with ties ordered by UserId descending.
			rankingItems.Sort((item, rankingItem) => {
				long result = rankingItem.Score - item.Score;

				if(result == 0)
				{
					return string.Compare(rankingItem.UserId, item.UserId);
				}
				else
				{
					if(result < 0)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
			});

			// Removing the player's own entry after the sort leaves only friends, highest score
			// first.
			for(int i=0; i < rankingItems.Count; i++)
			{
				var tempItem = rankingItems[i];

				if(tempItem.ismine == true) {
					rankingItems.RemoveAt(i);
				}
			}
		}

		public override int GetListItemCount()
		{
			return rankingItems.Count;
		}

		public override UnityEngine.Transform GetListItem(int idx, UnityEngine.Transform recycle)
		{
			var item = recycle;
			bool chk = false;

			if (item == null)
			{
				item = MakeItemToAdd();
			}
			FriendBoastListItemController itemController = item.GetComponent<FriendBoastListItemController>();

			RankingItem itemInfo = rankingItems[idx];

			// A user found in boastedlist gets its boast button disabled through chk.
			if(boastedlist.Contains(itemInfo.UserId)) {
				chk = true;
			}
			itemController.SetItemInfo(itemInfo.UserId, prvScore, chk);

			itemController.Count = idx;
			return item;
		}
	}
}
