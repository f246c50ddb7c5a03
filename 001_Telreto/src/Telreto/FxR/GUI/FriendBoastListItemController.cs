/*
 * Controls one row of the boast list. Init collects every app friend with a non-negative score.
 * SetItemInfo adds the player's previous score, sorts, sets the button state and shows the
 * friend's rank among them. Boasting first asks for confirmation, sends a message to the friend,
 * and reports the boast to the server. It then marks the friend as boasted and makes the parent
 * list rebuild.
 */
using System.Collections.Generic;
using Telreto.FxR.Api;

using System.Collections;

using System;
namespace Telreto.FxR.GUI
{
	public class FriendBoastListItemController : ControllerBase
	{
		private struct RankingItem
		{
			public string UserId;
			public long Score;
			public bool ismine;
		}

		private List<RankingItem> rankingItems = new List<RankingItem>();
		private FriendBoastListItemView friendBoastListItemView;

		private int count;
		private string userid;

		/// <summary>
		/// Row index, set by the list controller from the item's position.
		/// </summary>
		public int Count {
			get { return count; }
			set { count = value; }
		}
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
		
			friendBoastListItemView = view as FriendBoastListItemView;

			for(int i=0; i < ModelManager.Instance.FriendsStorage.AppFriends.Count; i++)
			{
				if (ModelManager.Instance.FriendsStorage.AppFriends[i].Score >= 0)
				{
					RankingItem item = new RankingItem();
					item.UserId = ModelManager.Instance.FriendsStorage.AppFriends[i].UserId;
					item.Score = ModelManager.Instance.FriendsStorage.AppFriends[i].Score;
					rankingItems.Add(item);
				}
			}
		}

		public void SetItemInfo(string userid, long prvscore, bool chk)
		{
			var myItem = new RankingItem();
			myItem.UserId = ModelManager.Instance.UserDataStorage.UserId;
			myItem.Score = prvscore;
			myItem.ismine = true;
			rankingItems.Add(myItem);
			// Descending by score, with UserId descending on ties, the same order the parent list
			// uses.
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

			if(friendBoastListItemView != null) {
				// chk marks a friend already in the boasted list, so that row's button starts
				// disabled.
				if(chk) {
					friendBoastListItemView.SetButtonEnable(false);
				} else {
					friendBoastListItemView.SetButtonEnable(true);
				}
				friendBoastListItemView.SetItemInfo(userid);
				
				this.userid = userid;
				// Rank is the 1-based position among friends and the player's previous score.
				// Friend scores 900 and 400 with prvscore 600 sort as 900, 600, 400, which gives
				// the friend at 400 rank 3.
				for (int i=0; i < rankingItems.Count; i++)
				{
					var tempItem = rankingItems[i];
					if(tempItem.UserId == this.userid) {
						friendBoastListItemView.SetRankInfo(i+1);
					}
				}
			}
		}

		public void OnBoastButton()
		{
			string boastMessage = string.Format(TextManager.Instance["Boast.Contents"], ModelManager.Instance.FriendsStorage[userid].Name);
			string rewardMessage = TextManager.Instance["Boast.RewardContests"];
			
			string title = TextManager.Instance["Boast.Title"];
			
			// SendBoast runs only if the player confirms.
			PopupUtil.ShowRewardAlertPopupOKCancel(title, boastMessage, rewardMessage, SendBoast);
		}

		public void SendBoast()
		{
			if (userid != null)
			{
				PopupUtil.ShowLoadingOverlayPopupText(string.Format(TextManager.Instance["Boast.TryBoast"], ModelManager.Instance.FriendsStorage[userid].Name));
				// The success and failure handlers both close this loading overlay.
				KakaoManager.Instance.SendKakaoMessage(ModelManager.Instance.FriendsStorage[this.userid].UserIdForKakao, null,
				                                       string.Format(TextManager.Instance["Boast.BoastMessage"], ModelManager.Instance.UserDataStorage.Nickname), null, OnKakaoBoastSucceed, OnKakaoBoastFailed);
			}
		}

		private void OnKakaoBoastSucceed(Hashtable result)
		{
			// Once the message is delivered, the boast is reported to the "send_boast_point" API
			// with the friend's id.
			ApiManager.Instance.CallApi("send_boast_point", new Hashtable { { "friend_id", userid } },
				(Hashtable datas) =>
				{
					HandleBoastSucceed("TryBoastSucceedPopup");
				},
				(int code, string message, Hashtable param) =>
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();
					ErrorHandleUtil.HandleApiError(code, message, param);
				}
			);
		}

		private void OnKakaoBoastFailed(Plugins.KakaoGameCenter.Error error)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ErrorHandleUtil.HandleKakakaoError(error);
		}
		
		private void HandleBoastSucceed(string popupName)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			PopupUtil.ShowAlertPopupTextKey("Boast." + popupName);
			friendBoastListItemView.SetButtonEnable(false);
			BoastFriendListController boastFriendListController = transform.root.GetComponentInChildren<BoastFriendListController>();

			List<FriendModel> friendList = ModelManager.Instance.FriendsStorage.AppFriends;
			foreach(FriendModel fm in friendList) {
				if(fm.UserId == userid) {
					// CheckBoast drops this friend in the parent's filter, so the rebuild removes
					// the row and closes the popup when no friend remains.
					fm.CheckBoast = true;
				}
			}
			boastFriendListController.OnItemListChanged();
		}
	}
}
