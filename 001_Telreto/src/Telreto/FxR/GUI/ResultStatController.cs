/*
 * Runs the post-game result screen. On Init it compares the finished run with the stored best
 * records for the active mode and flags new records in the view. It then adds the run to the
 * cumulative totals and settles the reward for the friend chosen before the run. The previous
 * bests are kept in the public prv fields, and prvScore is used again by BoastFriendCounter when
 * the player leaves. Two coroutines gate input: a tap can skip the score animation once, and the
 * retry button turns on after a timed delay or a skip. Successful present-point sends and Kakao
 * failures move the selected friend to the first eligible app friend.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Util;
using Telreto.FxR.Common;


namespace Telreto.FxR.GUI
{
	public class ResultStatController : ControllerBase
	{
		/// <summary>
		/// Kakao error code checked in OnKakaoPartyRewardFailed. Only this code still leads to the
		/// present point being sent without a delivered message.
		/// </summary>
		private const int KakaoErrorWrongReceiver = -16;

		/// <summary>
		/// 이전 최고 기록
		/// </summary>
		public long prvScore;
		/// <summary>
		/// Previous bests are captured by RefreshUserRecords before the stored values are replaced.
		/// prvCombo holds the stored combo divided by 100 in normal mode or by 1000 in hell mode,
		/// and in hell mode prvDistance holds the stored distance divided by 10.
		/// </summary>
		public long prvKill;
		public int prvRuby;
		public int prvCombo;
		public int prvDistance;
		
		/// <summary>
		/// popup enable
		/// </summary>
		private bool isEnabled = false;
		/// <summary>
		/// isClicked lets OnPopupPressed act at most once. isProceedingAvail becomes true once the
		/// retry button is on, and from then on it blocks further skips.
		/// </summary>
		private bool isClicked = false;
		private bool isProceedingAvail = false;
		
		/// <summary>
		/// 점수 최고 기록 확인
		/// </summary>
		public bool CheckHighScore = false;

		// 결과 화면 View
		private ResultStatView resultStatView;

		public override void Init(EntityMetaData metaData)
		{
			resultStatView = view as ResultStatView;
			
			// RefreshUserRecords reads the stored high values before writing new ones, so it must
			// run before anything else replaces them. It also fills the view's Newer flags that
			// the score rows use later in InitValues.
			RefreshUserRecords();
			RefreshAdventureLevel();
			AccumulateUserRecords();

			resultStatView.EnableRetryButton(false);
			resultStatView.SetPreCumulScores();

			// The coroutine starts before InitValues, so the unlock delay counts from here even
			// when InitValues opens reward popups.
			StartCoroutine(EnablerCoroutine());		
			
			InitValues();
			
			base.Init(metaData);
		}
		
		/// <summary>
		/// Fills the score rows only when a game result exists, then picks at most one reward path
		/// for the selected friend. If any of the four storages is missing, the method stops before
		/// either step.
		/// </summary>
		private void InitValues()
		{
			UserDataStorage userDataStorage = ModelManager.Instance.UserDataStorage;
			SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
			GamePlayStorage gamePlayStorage = ModelManager.Instance.GamePlayStorage;
			FriendsStorage friendsStorage = ModelManager.Instance.FriendsStorage;
			
			if (userDataStorage == null) return;
			if (settingStorage == null) return;
			if (gamePlayStorage == null) return;
			if (friendsStorage == null) return;

			if (gamePlayStorage.CurrentGameResult != null)
			{
				resultStatView.SetTopScores();
				resultStatView.SetMiddleAndBottomScores();
				resultStatView.SetStableBotScores();
			}

			string selectedFriend = settingStorage.SelectedFriend;
			FriendModel selectedFriendModel = friendsStorage[selectedFriend];
			bool isRecommendFriend = friendsStorage.SelectedRecommendFriendIds.Contains(selectedFriend);

			// A friend whose name contains InAppNPC is kept out of the NPC reward popup branch
			// below.
			bool isInAppNPC = selectedFriendModel != null && selectedFriendModel.name.Contains("InAppNPC");


			// Branches are checked in order. A FriendTelreto friend who is not on the recommend
			// list gets a direct present-point call, and a recommended friend gets a friend
			// request. Any other non-NPC gets a confirm popup whose OK sends a Kakao message. A
			// content NPC with NpcGetPoint set gets a reward popup, while in-app NPCs and NPCs
			// with the flag cleared get nothing.
			if (selectedFriendModel != null)
			{

				// 인앱으로 발생되는 NPC 가 아닌 일반적인 콘텐츠 상 NPC 중 선물을 안 보낸(받은) 경우가 있을 수 있음....
				// 인앱으로 발생되는 NPC 중 선물을 안 보낸(받은)경우는 없음...?
				if (selectedFriendModel.FriendSocialPlatform.GetType() == typeof(FriendTelreto) && !isRecommendFriend)
				{
					SendPresentPoint();
				}
				else if (isRecommendFriend)
				{
					SendRequest();
				}
				else if (!selectedFriendModel.IsNpc && !isRecommendFriend)
				{
					PopupUtil.ShowAlertPopupOKCancel(TextManager.Instance["GameResult.PartyReward.Title"],
							string.Format(TextManager.Instance["GameResult.PartyReward.Contents"], selectedFriendModel.Name), 
						() =>
						{
							SendKakao(selectedFriendModel);
						});
				}
				else if (selectedFriendModel.IsNpc && !isInAppNPC && selectedFriendModel.NpcGetPoint)
				{
					// The flag is cleared before the popup is shown, so this NPC's reward popup
					// does not come up again on later results.
					selectedFriendModel.NpcGetPoint = false;
					PopupUtil.ShowAlertPopup(TextManager.Instance["GameResult.NpcReward.Title"],
							string.Format(TextManager.Instance["GameResult.NpcReward.Contents"], selectedFriendModel.PresentPoint));
				}
			}
		}

		/// <summary>
		/// Sends the present point to the selected friend under a loading overlay. On success it
		/// shows a reward popup with the friend's nickname and then moves the selection. Both
		/// callbacks close the overlay before doing anything else.
		/// </summary>
		private void SendPresentPoint()
		{
			SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
			FriendsStorage friendsStorage = ModelManager.Instance.FriendsStorage;
			
			if (settingStorage == null || friendsStorage == null) return;

			string selectedFriendId = settingStorage.SelectedFriend;
			FriendModel selectedFriend = friendsStorage[selectedFriendId];
			
			PopupUtil.ShowLoadingOverlayPopupTextKey("GameResult.GetPresentPoint");
			ApiManager.Instance.CallApi("send_present_point", new Hashtable() { { "friend_id", selectedFriendId } },
				// Response Callback
				(Hashtable datas) => {
					GUIController.Instance.CloseEntityAllOverlayPanels();
					
					PopupUtil.ShowAlertPopup(TextManager.Instance["GameResult.GameFriendReward.Title"],
						string.Format(TextManager.Instance["GameResult.GameFriendReward.Contents"], selectedFriend.Nickname));
					
					SetLatestFriend();
				},
				// Fail Callback
				(int code, string message, Hashtable param) => 
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();
					ErrorHandleUtil.HandleApiError(code, message);
				}
			);
		}
		
		/// <summary>
		/// A friend already in the request list or the ask list is only logged, with no popup and
		/// no call. Any other friend gets a confirm popup, and only its OK sends the game-friend
		/// request.
		/// </summary>
		private void SendRequest()
		{
			SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
			FriendsStorage friendsStorage = ModelManager.Instance.FriendsStorage;
			
			if (settingStorage == null || friendsStorage == null) return;

			string selectedFriendId = settingStorage.SelectedFriend;
			FriendModel selectedFriend = friendsStorage[selectedFriendId];

			bool isRequestFriend = friendsStorage.RequestFriendIds.Contains(selectedFriendId);
			bool isAskFriend = friendsStorage.AskFriendIds.Contains(selectedFriendId);

			if (isRequestFriend)
			{
				Debug.Log(string.Format("Already Request(friend_id:" + "{0}", selectedFriendId));
			}
			else if (isAskFriend)
			{
				Debug.Log(string.Format("Already Ask(friend_id:" + "{0}", selectedFriendId));
			}
			else
			{
				// 게임 추천 친구 'ㄴㄴ'
				PopupUtil.ShowAlertPopupOKCancel("GameResult.UsedRecommendFriend", ()=>
				{					
					string loadingText = string.Format(TextManager.Instance["GameFriendInfo.TryAddGameFriend"], selectedFriend.Nickname);
					PopupUtil.ShowLoadingOverlayPopupTextKey(loadingText);
					ApiManager.Instance.CallApi("request_game_friend", new Hashtable() { { "user_id", selectedFriendId } },
						
						// Response Callback
						(Hashtable datas) =>
						{ 
							GUIController.Instance.CloseEntityAllOverlayPanels();
							PopupUtil.ShowAlertPopupTextKey("GameFriendInfo.SuccessAddGameFriend");
						},
						// Fail Callback
						(int code, string message, Hashtable param) => 
						{
							GUIController.Instance.CloseEntityAllOverlayPanels();
							ErrorHandleUtil.HandleApiError(code, message, param);
						}
					);
				});
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		/// <summary>
		/// Enabler coroutine
		/// </summary>
		/// <returns>The coroutine.</returns>
		private IEnumerator EnablerCoroutine()
		{
			// isEnabled is set at once, so taps can skip from the start. After 4 seconds the
			// proceed step runs, which puts the retry button on no later than about 5 seconds
			// after Init.
			isEnabled = true;
			
			yield return new WaitForSeconds(4f);
			
			StartCoroutine(EnableProceedCoroutine());
		}

		/// <summary>
		/// Enable 상태에서 컨트롤러 Enable
		/// </summary>
		private IEnumerator EnableProceedCoroutine()
		{
			// The flag is checked before the 1-second wait, so once proceeding is available, a
			// later start of this coroutine does nothing.
			if(!isProceedingAvail)
			{
				yield return new WaitForSeconds(1f);
			
				isProceedingAvail = true;
				
				collider.enabled = false;
				
				resultStatView.EnableRetryButton(true);
			}
		}
		
		/// <summary>
		/// Adds this run's ruby, distance and kill values to the cumulative totals of the active
		/// mode. Hell-mode distance is added in tenths: a distance score of 1234 adds 123, because
		/// the int cast happens before the integer division.
		/// </summary>
		private void AccumulateUserRecords()
		{
			GamePlayStorage gamePlayStorage = ModelManager.Instance.GamePlayStorage;
			SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
			
			if (gamePlayStorage == null && settingStorage == null) return;
			
			if (gamePlayStorage.CurrentGameResult == null) return;

			if (settingStorage.hellModeActive)
			{
				settingStorage.UserRecord.CumulRuby_hell += (int)gamePlayStorage.CurrentGameResult.rubyScore;
				settingStorage.UserRecord.Cumuldistance_hell += (int)gamePlayStorage.CurrentGameResult.distanceScore / 10;
				settingStorage.UserRecord.Cumulkill_hell += (int)gamePlayStorage.CurrentGameResult.killScore;
			}
			else
			{
				settingStorage.UserRecord.CumulRuby += (int)gamePlayStorage.CurrentGameResult.rubyScore;
				settingStorage.UserRecord.Cumuldistance += (int)gamePlayStorage.CurrentGameResult.distanceScore;
				settingStorage.UserRecord.Cumulkill += (int)gamePlayStorage.CurrentGameResult.killScore;
			}
		}
		
		/// <summary>
		/// Compares each stat of the run with the stored best for the active mode, writes any
		/// larger value back to UserRecord and marks that stat in the view's Newer collection. The
		/// total score is compared with the previous score from UserDataStorage instead of
		/// UserRecord.
		/// </summary>
		private void RefreshUserRecords()
		{
			GamePlayStorage gamePlayStorage = ModelManager.Instance.GamePlayStorage;
			SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
			
			if (gamePlayStorage == null && settingStorage == null) return;

			if (gamePlayStorage.CurrentGameResult == null) return;
			
			resultStatView.SetMultiplicationLable(settingStorage.hellModeActive);

			int CurrKill = (int)gamePlayStorage.CurrentGameResult.killScore;
			int CurrDist = (int)gamePlayStorage.CurrentGameResult.distanceScore;
			int CurrComb = (int)gamePlayStorage.CurrentGameResult.comboScore;
			int CurrRuby = (int)gamePlayStorage.CurrentGameResult.rubyScore;
			
			long CurrScore = gamePlayStorage.CurrentGameResult.totalScore;
			// This local variable shadows the prvScore field. It is copied into the field only
			// after the mode-specific part.
			long prvScore = ModelManager.Instance.UserDataStorage.PrevScore;

			if (ModelManager.Instance.SettingStorage.hellModeActive)
			{	
				prvScore = ModelManager.Instance.UserDataStorage.HellPrevScore;
				
				long prvKill_Hell = settingStorage.UserRecord.Highkill_hell;
				long prvCombo_Hell = settingStorage.UserRecord.Highcombo_hell;
				long prvRuby_Hell = settingStorage.UserRecord.Highruby_hell;
				long prvDist_Hell = settingStorage.UserRecord.Highdistance_hell;

				// /10
				prvDist_Hell /= 10;
				CurrDist /= 10;
				
				this.prvKill = (int) prvKill_Hell;
				if (CurrKill > prvKill_Hell)
				{
					settingStorage.UserRecord.Highkill_hell = CurrKill;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Kill, true);
				}

				// The exposed previous combo is the stored value divided by 1000, while the
				// comparison just below uses the undivided stored value.
				this.prvCombo = (int) prvCombo_Hell / 1000;
				if (CurrComb > prvCombo_Hell)
				{
					settingStorage.UserRecord.Highcombo_hell = CurrComb;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Combo, true);
				}

				this.prvRuby = (int) prvRuby_Hell;
				if (CurrRuby > prvRuby_Hell)
				{
					settingStorage.UserRecord.Highruby_hell = CurrRuby;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Ruby, true);
				}

				this.prvDistance = (int) prvDist_Hell;
				if (CurrDist > prvDist_Hell)
				{
					settingStorage.UserRecord.Highdistance_hell = CurrDist * 10;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Distance, true);
				}
			}
			else
			{
				long prvKill = settingStorage.UserRecord.Highkill;
				long prvCombo = settingStorage.UserRecord.Highcombo;
				long prvRuby = settingStorage.UserRecord.Highruby;
				long prvDist = settingStorage.UserRecord.Highdistance;

				this.prvKill = (int) prvKill;
				if (CurrKill > prvKill)
				{
					settingStorage.UserRecord.Highkill = CurrKill;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Kill, true);
				}

				// Same pattern as hell mode, with the exposed previous combo divided by 100.
				this.prvCombo = (int) prvCombo / 100;
				if (CurrComb > prvCombo)
				{
					settingStorage.UserRecord.Highcombo = CurrComb;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Combo, true);
				}

				this.prvRuby = (int) prvRuby;
				if (CurrRuby > prvRuby)
				{
					settingStorage.UserRecord.Highruby = CurrRuby;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Ruby, true);
				}

				this.prvDistance = (int) prvDist;
				if (CurrDist > prvDist)
				{
					settingStorage.UserRecord.Highdistance = CurrDist;
					resultStatView.Newer.Add(ResultStatView.ScoreType.Distance, true);
				}
			}

			this.prvScore = prvScore;

			// A total equal to the previous score also counts as a high score, which lets the
			// retry and close buttons offer the boast popup.
			if (CurrScore >= prvScore)
			{
				this.CheckHighScore = true;
				resultStatView.Newer.Add(ResultStatView.ScoreType.Score, true);
			}
		}
		
		private void RefreshAdventureLevel()
		{
			resultStatView.InitAdventureLevelInfo();
		}

		/// <summary>
		/// A tap during the animation shows all results at once and starts the 1-second proceed
		/// step early. It works once, only after isEnabled is set and before the retry button is
		/// on.
		/// </summary>
		public void OnPopupPressed()
		{
			if (isEnabled && !isProceedingAvail && !isClicked)
			{
				isClicked = true;
				resultStatView.SkipAndShowImmediately();
				StartCoroutine(EnableProceedCoroutine());
			}
		}

		/// <summary>
		/// With a high score and at least one friend passed, opens the boast ranking popup with the
		/// old score. Otherwise it closes all popups and opens the main page with auto_open_ready
		/// set to 1 and the current blitz and hell mode flags.
		/// </summary>
		public void OnRetryPressed()
		{
			if (CheckHighScore && BoastFriendCounter() != 0)
			{
				ResultRankingEntityMetaData metadata = new ResultRankingEntityMetaData() { PrvScore = this.prvScore };
				GUIController.Instance.OpenEntityPopup("Popup/BoastToFriendPopup/ResultRankingPopupPanel", metadata);
			}
			else
			{
				GUIController.Instance.CloseEntityAllPopups();
				GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", new EntityMetaData() 
				{
					{"auto_open_ready", 1},
					{"is_blitz_mode", ModelManager.Instance.SettingStorage.BlitzModeActive},
					{"is_hell_mode", ModelManager.Instance.SettingStorage.hellModeActive}
				});
			}
		}
		
		/// <summary>
		/// Makes the same choice as OnRetryPressed, but the main page opens with no metadata.
		/// </summary>
		public void CloseButtonPressed()
		{			
			if (CheckHighScore && BoastFriendCounter() != 0)
			{
				ResultRankingEntityMetaData metadata = new ResultRankingEntityMetaData() { PrvScore = this.prvScore };
				GUIController.Instance.OpenEntityPopup("Popup/BoastToFriendPopup/ResultRankingPopupPanel", metadata);
			}
			else
			{
				GUIController.Instance.CloseEntityAllPopups();
				GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", null);
			}
		}

		/// <summary>
		/// Counts app friends the player has passed: non-NPC friends with a nickname whose score
		/// for the current mode is at least prvScore and below the player's stored score. For
		/// example, with prvScore 1000 and score 1500, a friend at 1200 counts but friends at 1500
		/// or 900 do not. When CheckMessageBlocked is true, friends with MessageBlocked set are
		/// also left out, and any unknown mode uses the normal score.
		/// </summary>
		public int BoastFriendCounter()
		{
			SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
			List<FriendModel> myBoastFriends = ModelManager.Instance.FriendsStorage.AppFriends;
			long score = 0L;
			
			switch (settingStorage.GameModeCode)
			{
				case GameMode.NORMAL_MODE: score = ModelManager.Instance.UserDataStorage.Score; break;
				case GameMode.HELL_MODE: score = ModelManager.Instance.UserDataStorage.HellScore; break;
				default: score = ModelManager.Instance.UserDataStorage.Score; break;
			}

			int counter = 0;
			if (LocalizationManager.Instance.CheckMessageBlocked())
			{
				foreach (FriendModel friend in myBoastFriends)
				{
					if (!friend.MessageBlocked && GetFriendScore(friend, settingStorage.GameModeCode) >= this.prvScore &&
					    GetFriendScore(friend, settingStorage.GameModeCode) < score && !friend.IsNpc &&
					    !string.IsNullOrEmpty(friend.Nickname))			
					{
						counter++;
					}
				}
			}
			else
			{
				foreach (FriendModel friend in myBoastFriends)
				{
					if (GetFriendScore(friend, settingStorage.GameModeCode) >= this.prvScore &&
					    GetFriendScore(friend, settingStorage.GameModeCode) < score && !friend.IsNpc &&
					    !string.IsNullOrEmpty(friend.Nickname))			
					{
						counter++;
					}
				}
			}

			return counter;
		}
		
		/// <summary>
		/// Returns 0 for a null friend. Any mode code other than hell reads the normal score.
		/// </summary>
		private long GetFriendScore(FriendModel friend, long gameModeCode)
		{
			if (friend == null) return 0;
			
			long score = 0L;
			switch (gameModeCode)
			{
				case GameMode.NORMAL_MODE: score = friend.Score; break;
				case GameMode.HELL_MODE: score = friend.HellScore; break;
				default: score = friend.Score; break;
			}
			return score;
		}
		
		// 일반, 인앱우정 NPC에한해서만 사용
		private void SendKakao(FriendModel friendModelToUse)
		{
			UserDataStorage userDataStorage = ModelManager.Instance.UserDataStorage;
			
			if(userDataStorage == null) return;

			if (friendModelToUse == null) return;
			
			string myNickname = userDataStorage.Nickname;
			string message = string.Format(TextManager.Instance["GameResult.PartyRewardMessage"], myNickname);
			
			KakaoManager.Instance.SendKakaoMessage(friendModelToUse.UserIdForKakao, null, message, null, OnKakaoPartyRewardSucceed, OnKakaoPartyRewardFailed);
		}
		
		/// <summary>
		/// On the wrong-receiver error it tells the user the message failed, then still sends the
		/// present point, without the success popup. Any other error goes to the Kakao error
		/// handler. The request table reads SelectedFriend before SetLatestFriend runs at the end,
		/// so the call targets the original friend even though the selection changes immediately.
		/// </summary>
		private void OnKakaoPartyRewardFailed(Telreto.Plugins.KakaoGameCenter.Error error)
		{
			String selectedFriendId = ModelManager.Instance.SettingStorage.SelectedFriend;
			var selectedFriend = ModelManager.Instance.FriendsStorage[selectedFriendId];
			if (error.Code == KakaoErrorWrongReceiver)
			{
				PopupUtil.ShowAlertPopup(TextManager.Instance["GameResult.SendKakaoMessageFailed.Title"], string.Format(TextManager.Instance["GameResult.SendKakaoMessageFailed.Contents"], selectedFriend.Name));
			
				ApiManager.Instance.CallApi("send_present_point", new Hashtable() { { "friend_id", ModelManager.Instance.SettingStorage.SelectedFriend } },
					(Hashtable datas) => { OnSendPresentPointSucceed(datas, false); },
					(int code, string message, Hashtable param) =>
					{
						GUIController.Instance.CloseEntityAllOverlayPanels();
						ErrorHandleUtil.HandleApiError(code, message);		
					});
			}
			else
			{
				ErrorHandleUtil.HandleKakakaoError(error);
			}
			
			SetLatestFriend();
		}

		private void OnKakaoPartyRewardSucceed(Hashtable result)
		{
			// The present point is sent only after the Kakao message went through, and
			// OnSendPresentPointSucceed is told to show the success popup.
			PopupUtil.ShowLoadingOverlayPopupTextKey("GetPresentPoint");
			ApiManager.Instance.CallApi("send_present_point", new Hashtable() { { "friend_id", ModelManager.Instance.SettingStorage.SelectedFriend } },
				(Hashtable datas) => { OnSendPresentPointSucceed(datas, true); },
				(int code, string message, Hashtable param) =>
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();
					ErrorHandleUtil.HandleApiError(code, message);
				});
		}

		/// <summary>
		/// Picks the first app friend in list order that can receive AP or whose id is InAppNPC. If
		/// none matches, SelectedFriend stays unchanged.
		/// </summary>
		private void SetLatestFriend()
		{
			foreach (FriendModel friend in ModelManager.Instance.FriendsStorage.AppFriends)
			{
				if (friend.ApSendable || friend.UserId.Equals("InAppNPC"))
				{
					ModelManager.Instance.SettingStorage.SelectedFriend = friend.UserId;
					break;
				}
			}
		}

		/// <summary>
		/// Shared success end of both Kakao paths. It moves the selection and closes overlays, and
		/// shows the success popup only when asked. It then logs the present-point total as a
		/// ranged statistic and records one Send_thanks quest step when quest storage exists.
		/// </summary>
		private void OnSendPresentPointSucceed(Hashtable datas, bool openPopup)
		{
			SetLatestFriend();
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if (openPopup)
			{
				PopupUtil.ShowAlertPopupTextKey("GameResult.SendKakaoMessageSucceed");
			}
			
			StatisticsManager.Instance.LogEventWithParameters("send_present_point", StatisticsInfoHelper.DictionaryFactory(StatisticsInfoHelper.GetRangedSet("present_point", ModelManager.Instance.UserDataStorage.AllPresent_point)));

			if (ModelManager.Instance.QuestStorage != null)
			{
				ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.Send_thanks, "1");
			}
		}
	}
}
