/*
 * Shows the post-game ranking popup: the player's nickname and score, then the friends whose
 * scores the player passed this round, then layout and animation sized by how many were found.
 * Init resets cnt, binds the view and reads prv_score before AddFriend, which depends on all
 * three.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI {
	public class ResultRankingPopupController : PopupController {
		private ResultRankingPopupView resultRankingPopupView;
		public int cnt;
		private long PrvScore;
		
		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);

			cnt = 0;

			resultRankingPopupView = (ResultRankingPopupView)view;
			resultRankingPopupView.ReadySetting ();

			long userScore = ModelManager.Instance.GamePlayStorage.CurrentGameResult.totalScore;
			string userNickName = ModelManager.Instance.UserDataStorage.Nickname;
			// metaData must hold prv_score as a boxed long; the unboxing cast throws if the value
			// is null or of another type.
			PrvScore = (long)metaData ["prv_score"];

			resultRankingPopupView.PrintMyInfo (userNickName, userScore);
			AddFriend (userScore, PrvScore);
			resultRankingPopupView.SettingPosition (cnt);
			resultRankingPopupView.Animation (cnt);
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		public void AddFriend(long userScore, long prvScore)
		{
			List<FriendModel> sortedList = ModelManager.Instance.FriendsStorage.AppFriends;
			// Orders by score, highest first, with ties in descending UserId string order; e.g.
			// item 500 and rankingItem 300 give 300 - 500 = -200, so the 500 entry comes first.
			// The list returned by AppFriends is sorted in place.
			sortedList.Sort ((FriendModel item, FriendModel rankingItem) => {
				long score = rankingItem.Score - item.Score;
				if (score == 0)
					return string.Compare (rankingItem.UserId, item.UserId);
				else if (score < 0)
					return -1;
				else
					return 1;
			});

			for (int i = 0; i < sortedList.Count; i++) {
				if (IsAddableFriend (sortedList[i], userScore, prvScore)) {
					// The first four qualifying friends fill rows 0 to 3; each later one calls
					// PrintCount with the running count, so six friends end with PrintCount(4),
					// PrintCount(5) and cnt = 6.
					if (cnt < 4)
					{
						resultRankingPopupView.PrintFriendInfo (sortedList [i], cnt);
						cnt++;
					}
					else
					{
						resultRankingPopupView.PrintCount(cnt);
						cnt++;
					}
				}
			}
		}

		// 차단하지 않은 상위에 랭크된 친구만 추가
		public bool IsAddableFriend(FriendModel friendModel, long userScore, long prevScore)
		{
			// A friend qualifies when prevScore <= Score < userScore, is not an NPC and has a
			// nickname; with message blocking active, MessageBlocked friends are dropped as well.
			if(LocalizationManager.Instance.CheckMessageBlocked())
			{
				if(friendModel.Score < userScore && friendModel.Score >= prevScore
				   && !friendModel.IsNpc && !string.IsNullOrEmpty(friendModel.Nickname)
				   && !friendModel.MessageBlocked)
				{
					return true;
				}
			}
			else
			{
				if(friendModel.Score < userScore && friendModel.Score >= prevScore
				   && !friendModel.IsNpc && !string.IsNullOrEmpty(friendModel.Nickname))
				{
					return true;
				}
			}

			return false;
		}

		public void OnConfirmButton()
		{
			GUIController.Instance.CloseEntityAllPopups ();
			GUIController.Instance.OpenEntityPage ("Page/Main/MainPanel", null);
		}

		public void OnBoastButton()
		{
			GUIController.Instance.CloseEntityAllPopups ();
			BoastToFriendPopupEntityMetaData metaData = new BoastToFriendPopupEntityMetaData {
				PrvScore = this.PrvScore
			};
			GUIController.Instance.OpenEntityPopup ("Popup/BoastToFriendPopup/BoastToFriendPanel", metaData);
		}
	}
}
