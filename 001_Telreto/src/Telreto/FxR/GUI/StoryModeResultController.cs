/*
 * Runs the result screen after a story stage. Init copies the clear and penalty flags, product id
 * and remaining rewards from the metadata into a StoryModeResultValue, fills the view, and puts
 * the opened reward items into a shuffled queue. It then runs the friend present-point flow, and
 * that flow's completion callback starts the result coroutine. The coroutine animates the level
 * bar. On a clear it deals face-down reward cards; each press dequeues the next reward. When the
 * queue is empty, the player may buy the remaining boxes if a matching story product exists in the
 * shop.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Plain holder for the result values. The clear and penalty values act as flags that are
	/// compared with 1, and the two strings start empty rather than null.
	/// </summary>
	public class StoryModeResultValue
	{
		#region var
		int clearValue;
		int penaltyValue;
		string productId = string.Empty;
		string remainReward = string.Empty;
		public int ClearValue
		{
			get {return clearValue;}
		}
		public int PenaltyValue
		{
			get {return penaltyValue;}
		}
		public string ProductId
		{
			get { return productId; }
		}
		public string RemainReward
		{
			get { return remainReward; }
		}
		public void SetClearValue(int val)
		{
			clearValue = val;
		}
		public void SetPenaltyValue(int val)
		{
			penaltyValue = val;
		}
		public void SetProductId(string val)
		{
			productId = val;
		}
		public void SetRemainReward(string val)
		{
			remainReward = val;
		}
		#endregion
	}
	
	public class StoryModeResultController : ControllerBase
	{
		#region method
		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			
			storyModeResultView = view as StoryModeResultView;
			storyResultValue = new StoryModeResultValue();
			var storyInfo = ModelManager.Instance.StoryStorage;
						
			if (metaData["clear_value"] != null)
			{
				// The metadata values are unboxed with direct casts, so a value boxed as another
				// type, such as long, throws InvalidCastException.
				storyResultValue.SetClearValue((int)metaData["clear_value"]);
			}
			if (metaData["penalty_value"] != null)
			{
				storyResultValue.SetPenaltyValue((int)metaData["penalty_value"]);
			}
			if (metaData["product_id"] != null)
			{
				storyResultValue.SetProductId((string)metaData["product_id"]);
			}
			if (metaData["remain_rewards"] != null)
			{
				storyResultValue.SetRemainReward((string)metaData["remain_rewards"]);
			}
			
			// set values
			storyModeResultView.SetNextButtonsActive(false);
			// The buy-remaining view stays hidden until the last reward card has been opened.
			storyModeResultView.SetRemainBoxOpenView(false);
			// Queued in random order, so the card the player picks does not decide which reward
			// appears; only the order of the queue does.
			rewardedItems = new Queue<StoryModel.RewardItem>();

			List<StoryModel.RewardItem> items = new List<StoryModel.RewardItem>();
			// Items are copied into a new list so that shuffling does not reorder the storage's
			// own list.
			items.AddRange(storyInfo.LastOpenedRewardedItems);
			Shuffler.Shuffle(items);
			
			foreach (var item in items)
			{
				rewardedItems.Enqueue(item);
			}
			if (storyInfo != null)
			{
				// The count offered for purchase is the rewards not yet opened; for example, 6
				// rewarded and 2 opened gives 4.
				int restReward = storyInfo.LastRewardedItems.Count - storyInfo.LastOpenedRewardedItems.Count;
				if(ModelManager.Instance.ShopStorage != null)
				{
					if(ModelManager.Instance.ShopStorage.StoryProducts.ContainsKey(storyResultValue.ProductId))
					{
						int price = (int)ModelManager.Instance.ShopStorage.StoryProducts[storyResultValue.ProductId].Price;
						storyModeResultView.SetRemainBoxOpenInfo(restReward, price);
					}
				}
			}
			var storyModel = ModelManager.Instance.StoryStorage.SelectedStoryModel;
			storyModeResultView.SetStoryInfo(storyModel.ClearFullText, storyModel.PenaltyFullText);
			
			var globalRankingStorage = ModelManager.Instance.GlobalRankingStorage;
			if(globalRankingStorage != null)
			{
				string grade = globalRankingStorage.UserLeagueGrade.ToString();			
				string subGrade = globalRankingStorage.UserLeagueSubgrade.ToString();
				storyModeResultView.SetGrade(grade, subGrade);
			}
			 
			var levelStorage = ModelManager.Instance.AdventureLevelStorage;
			if(levelStorage != null)
			{
				var prevLevel = levelStorage.PrevLevel;
				float prevExpRatio = levelStorage.PrevExpRatio;				
				var getExp = levelStorage.GetExp;				
				storyModeResultView.SetLevelInfo(prevLevel, prevExpRatio, getExp);
			}
			
			// The result coroutine starts only when the present-point flow invokes its callback,
			// so every branch of that flow must end by calling it or the results never show.
			StartSendPresentPointProcess(() => StartCoroutine(StartResultCoroutine()));
		}
		
		protected override void OnDestroy ()
		{			
			rewardedItems.Clear();
			base.OnDestroy ();
		}
		
		IEnumerator StartResultCoroutine()
		{			
			// A clear or penalty value of 1 means true; the queue count sets how many cards can be
			// opened.
			storyModeResultView.SetStoryResultInfo(storyResultValue.ClearValue == 1, storyResultValue.PenaltyValue == 1, rewardedItems.Count);
			
			yield return new WaitForSeconds (1.5f);
			
			var levelStorage = ModelManager.Instance.AdventureLevelStorage;
			
			// The level-up popup is opened from the view's completion callback; the coroutine goes
			// on to the clear branch as soon as PlayLevelInfo returns.
			storyModeResultView.PlayLevelInfo(levelStorage.PrevLevel, levelStorage.CurLevel, levelStorage.PrevExpRatio, levelStorage.CurExpRatio, 0, () =>
			{
				// level up
				if (levelStorage.IsLevelUp)
				{
					var levelupRewards = new ArrayList();
					
					// setting levelup reward data
					foreach (var reward in levelStorage.LevelUpRewards)
					{
						// Each level-up reward becomes a Hashtable with "skin_name" and "amount"
						// keys for the popup metadata.
						levelupRewards.Add(new Hashtable(){
							{"skin_name", reward.SkinName},
							{"amount", reward.Amount}
						});
					}
					
					// open levelup popup
					GUIController.Instance.OpenEntityPopup("Popup/LevelPopup/LevelupPopup", new LevelUpPopupEntityMetaData(){
						AdventureLevel = levelStorage.CurLevel,
						
						CurScoreBoostValue = levelStorage.CurScoreBoost,
						PrevScoreBoostValue = levelStorage.PrevScoreBoost,
						
						CurBerserkSlotAdd = levelStorage.CurBerserkSlotAdd,
						PrevBerserkSlotAdd = levelStorage.PrevBerserkSlotAdd,
						
						CurDamageBoost = levelStorage.CurDamageBoost,
						PrevDamageBoost = levelStorage.PrevDamageBoost,
						
						CurStoryResurrect = levelStorage.CurStoryResurrect,
						PrevStoryResurrect = levelStorage.PrevStoryResurrect,
						
						CurBlitzModeOpen = levelStorage.CurBlitzModeOpen,
						PrevBlitzModeOpen = levelStorage.PrevBlitzModeOpen,
						
						CurHellModeOpen = levelStorage.CurHellModeOpen,
						PrevHellModeOpen = levelStorage.PrevHellModeOpen,

						RewardedItems = levelupRewards
					});
				}
			});
			
			
			if (storyResultValue.ClearValue == 1)
			{												
				SoundController.Instance.PlayEffect(SoundType.GET_KEY);
				
				yield return new WaitForSeconds (1.5f);
				
				// reward item setting
				var items = new List<StoryModel.RewardItem>();
				// Every item in LastRewardedItems is laid out by index. The queue holds only the
				// opened subset, so the player can open as many cards as the queue holds.
				items.AddRange(ModelManager.Instance.StoryStorage.LastRewardedItems);
				
				int index = 0;
				foreach (var item in items)
				{
					storyModeResultView.SetItemInfo(index, item.SkinName, item.Amount);
					index++;
				}
				storyModeResultView.RefreshRewardItemPosition();
												
				yield return new WaitForSeconds(0.8f);
				storyModeResultView.SetAllItemClose();
				
				yield return new WaitForSeconds(0.4f);
				storyModeResultView.PlayShuffleItem();
				
				yield return new WaitForSeconds(0.8f);				
				storyModeResultView.SetItemEnabled(true, false);
				storyModeResultView.ShowOpenMessage(rewardedItems.Count);
			}
			else
			{				
				// Without a clear there are no cards to open, so the next buttons are shown at
				// once.
				storyModeResultView.SetNextButtonsActive(true);
			}
		}
		
		void OnRewardItemPressed(GameObject sender)
		{
			// Presses on a card that is already open are ignored, so each card can dequeue at most
			// once.
			if (storyModeResultView.IsOpenItem(sender)) return;
			
			StartCoroutine(StartOpenCoroutine(sender));
		}
		
		IEnumerator StartOpenCoroutine (GameObject sender)
		{
			// All cards are disabled during the reveal so a second press cannot dequeue while the
			// animation runs.
			storyModeResultView.SetItemEnabled(false, false);						
			
			// Queue.Dequeue throws InvalidOperationException when the queue is empty; after the
			// last reveal the cards are disabled below.
			var item = rewardedItems.Dequeue();
			storyModeResultView.SetItemOpen(sender, item.SkinName, item.Amount);
					
			// wait for animation has done
			yield return new WaitForSeconds(0.5f);			
			
			storyModeResultView.ShowOpenMessage(rewardedItems.Count);
			
			string title = item.Name;
			
			// An amount above 1 is appended with the unit text, e.g. name "Gem" and amount 3 gives
			// "Gem 3" followed by the unit string.
			if (item.Amount > 1)
			{
				title += " " + item.Amount + TextManager.Instance["StoryModeResult.RewardItemUnit"];
			}
			
			// open reward result panel			
			GUIController.Instance.OpenEntityPopup("Popup/StoryPopup/StoryRewardResultPanel", new StoryRewardResultPopupEntityData(){
				Title = title,
				SkinName = item.SkinName,
				Amount = item.Amount
			});
			
			yield return new WaitForSeconds(1);
			
			if (rewardedItems.Count == 0)
			{			
				// With no matching story product, the cards are just marked done; otherwise the
				// unopened slots show the closed rewards and the buy-remaining view blinks.
				if (IsStoryShopInfoExist(storyResultValue.ProductId) == false)
				{
					storyModeResultView.SetItemDone();
				}
				else
				{					
					//result popup 아이템 리스트 받아서 나머지 아이템 비워진 것에 넣어주기
					SetNotRewardedItemInfo();
					storyModeResultView.ShowSuccessLabel(false);
					storyModeResultView.SetRemainBoxOpenView(true);
					storyModeResultView.HideOpenMessage();
					storyModeResultView.BlinkRemainReward();
				}
				
				storyModeResultView.SetItemEnabled(false, false);
				storyModeResultView.SetNextButtonsActive(true);
			}
			else
			{
				// More rewards remain in the queue, so the cards are enabled again for the next
				// press.
				storyModeResultView.SetItemEnabled(true, true);
			}
		}
		
		/// <summary>
		/// Walks every slot in order and fills each unopened one with the next item from
		/// LastClosedRewardedItems. For example, with 5 slots, slots 1 and 3 opened and 3 closed
		/// items, the items go to slots 0, 2 and 4. The k guard stops when the closed list runs
		/// out.
		/// </summary>
		void SetNotRewardedItemInfo()
		{
			StoryStorage storyStorage = ModelManager.Instance.StoryStorage;
			List<StoryModel.RewardItem> items = new List<StoryModel.RewardItem>();
			int k = 0;
			items.AddRange(storyStorage.LastClosedRewardedItems);
			for(int i=0; i<storyStorage.LastRewardedItems.Count; i++)
			{
				if(storyModeResultView.IsRewardOpened(i) == false && k < items.Count)
				{
					var item = items[k];
					storyModeResultView.SetItemInfo(i, item.SkinName, item.Amount);
					k++;
				}
			}
		}
		
		void OnRetryButtonPressed()
		{
			//replay story
			GUIController.Instance.CloseEntityAllPopups();
			// The auto_open_story entry of 1 is passed to the main panel so that it opens the
			// story again.
			GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", new EntityMetaData(){						
				{"auto_open_story", 1},



			});
			
		}
		
		void OnOpenRewardBoxPressed()
		{
			// Returns without any feedback if shop data is missing or the product id is unknown;
			// the API is called only after the player confirms the price popup.
			if(ModelManager.Instance.ShopStorage == null) return;
			if(ModelManager.Instance.ShopStorage.StoryProducts.ContainsKey(storyResultValue.ProductId))
			{
				int price = (int)ModelManager.Instance.ShopStorage.StoryProducts[storyResultValue.ProductId].Price;
				PopupUtil.ShowAlertPopupOKCancel("StoryModeResult.RemainPopup", new string[]{price.ToString()}, () =>
				{
					CallOpenAllRewardApi();
				});	
			}
		}
		
		void CallOpenAllRewardApi()
		{
			PopupUtil.ShowLoadingOverlayPopupTextKey("StoryModeResult.Remain.ReceiveLoading");
			
			string productId = storyResultValue.ProductId;
			string remainReward = storyResultValue.RemainReward;
			// The mod_date stays 0 when the product is not in StoryProducts.
			int mod_date = 0;
			
			if(ModelManager.Instance.ShopStorage != null)
			{
				if(ModelManager.Instance.ShopStorage.StoryProducts.ContainsKey(productId))
				{
 					var products = ModelManager.Instance.ShopStorage.StoryProducts;
   					mod_date = products[productId].ModDate;
   				}
   			}
			
			var apiParams = new System.Collections.Hashtable(){
				{"product_id", productId},
				{"remain_rewards", remainReward},
				{"mod_date", mod_date}
			};
			ApiManager.Instance.CallApi("open_story_remain_rewards", apiParams,
			(data) =>
			{
				GUIController.Instance.CloseEntityAllOverlayPanels();
				// OnSuccessReceiveAllReward closes the overlays again, then opens every card and
				// marks all rewards received.
				OnSuccessReceiveAllReward();
			},
			(code, msg, param) =>
			{
				GUIController.Instance.CloseEntityAllOverlayPanels();
				ErrorHandleUtil.HandleApiError(code, msg, param);
			});
		}
		
		void OnSuccessReceiveAllReward ()
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			storyModeResultView.SetAllItemOpen();
			storyModeResultView.SetAllRewardReceived();
			SoundController.Instance.PlayEffect(SoundType.GOOD_POPUP);
		}
		
		void CloseButtonPressed()
		{
			GUIController.Instance.CloseEntityAllPopups();
			GUIController.Instance.OpenEntityPage("Page/Main/MainPanel", null);
		}
		
		void SendPresentPoint (string friendId, System.Action onSuccess, System.Action onFailed)
		{				
			// The overlay is closed in both callbacks. The error path uses the two-argument
			// HandleApiError and then runs onFailed, so callers can continue after a failure.
			PopupUtil.ShowLoadingOverlayPopupTextKey("GetPresentPoint");
			ApiManager.Instance.CallApi ("send_present_point", new System.Collections.Hashtable () {
				{
					"friend_id",
					friendId
				}
			}, datas => {
				 GUIController.Instance.CloseEntityAllOverlayPanels ();
				 // Logs the event with the user's total present points grouped by GetRangedSet.
				 StatisticsManager.Instance.LogEventWithParameters("send_present_point", StatisticsInfoHelper.DictionaryFactory(StatisticsInfoHelper.GetRangedSet("present_point", ModelManager.Instance.UserDataStorage.AllPresent_point)));

				 if (onSuccess != null) onSuccess();
			}, (code, message, param) => {
				 GUIController.Instance.CloseEntityAllOverlayPanels ();
				 ErrorHandleUtil.HandleApiError (code, message);
				 
				 if (onFailed != null) onFailed();
			});
			// Runs right after the call is issued, whatever the API result, and moves
			// SelectedFriend to the first eligible app friend.
			SetLatestFriend();
		}
		
		/// <summary>
		/// Shows a confirm popup, and on OK sends a message to the selected friend. Error code -16
		/// goes to onBlocked; any other error is handled and then goes to onFailed; cancelling the
		/// popup goes to onCancel.
		/// </summary>
		void SendKakaoMessage (System.Action onSuccess, System.Action onBlocked, System.Action onFailed, System.Action onCancel)
		{													
			var friendId = ModelManager.Instance.SettingStorage.SelectedFriend;
			var selectedFriend = ModelManager.Instance.FriendsStorage[friendId];
			var userStorage = ModelManager.Instance.UserDataStorage;			
			
			var contents = string.Format(TextManager.Instance["GameResult.PartyReward.Contents"], selectedFriend.Name);
			var title = TextManager.Instance["GameResult.PartyReward.Title"];
			PopupUtil.ShowAlertPopupOKCancel (title, contents, () => KakaoManager.Instance.SendKakaoMessage (selectedFriend.UserIdForKakao, null, string.Format (TextManager.Instance ["GameResult.PartyRewardMessage"], userStorage.Nickname), null, 
				result => {
					if (onSuccess != null) onSuccess();
				}, 
				error => {
					if (error.Code == -16)
					{
						if (onBlocked != null) onBlocked();
					}
					else
					{
						ErrorHandleUtil.HandleKakakaoError (error);
						if (onFailed != null) onFailed();
					}
				}), onCancel);
		}
		
		/// <summary>
		/// Branches by friend type. A game friend who is not a selected recommended friend gets a
		/// present point. A selected recommended friend is offered a friend request unless one was
		/// already requested or asked. A non-NPC friend is messaged and then sent points. An NPC
		/// whose name lacks "InAppNPC" may give a one-time reward. Every branch, including missing
		/// storages, ends by invoking onCompletePresentPoint.
		/// </summary>
		void StartSendPresentPointProcess (System.Action onCompletePresentPoint)
		{
			if (ModelManager.Instance.UserDataStorage != null && ModelManager.Instance.SettingStorage != null && ModelManager.Instance.GamePlayStorage != null)
			{
				var selectedFriendId = ModelManager.Instance.SettingStorage.SelectedFriend;
				var selectedFriend = ModelManager.Instance.FriendsStorage[selectedFriendId];
				
				// The exact GetType comparison means a subclass of FriendTelreto does not match
				// this branch.
				if (selectedFriend.FriendSocialPlatform.GetType() == typeof(FriendTelreto) && !ModelManager.Instance.FriendsStorage.SelectedRecommendFriendIds.Contains(selectedFriendId))
				{
					// The success path shows a reward popup that continues the flow; the failure
					// path continues directly.
					SendPresentPoint (selectedFriendId, () => PopupUtil.ShowAlertPopup (TextManager.Instance ["GameResult.GameFriendReward.Title"], string.Format(TextManager.Instance["GameResult.GameFriendReward.Contents"], selectedFriend.Nickname), onCompletePresentPoint), () => { if (onCompletePresentPoint != null) onCompletePresentPoint();});
					return;
				}
				else if(ModelManager.Instance.FriendsStorage.SelectedRecommendFriendIds.Contains(selectedFriendId))
				{
					if(
					  !ModelManager.Instance.FriendsStorage.RequestFriendIds.Contains(selectedFriendId) 
					  && !ModelManager.Instance.FriendsStorage.AskFriendIds.Contains(selectedFriendId)
					  )
					{
						PopupUtil.ShowAlertPopupOKCancel(TextManager.Instance["GameResult.UsedRecommendFriend.Title"], string.Format(TextManager.Instance["GameResult.UsedRecommendFriend.FormatContents"], selectedFriend.Nickname),
						                                 () => 
					    {
							string loadingKey = string.Format(TextManager.Instance["GameFriendInfo.TryAddGameFriend"], selectedFriend.Nickname);
							PopupUtil.ShowLoadingOverlayPopupTextKey(loadingKey);

							ApiManager.Instance.CallApi("request_game_friend", 
							new Hashtable(){
								{"user_id", selectedFriendId}
							}, 
							(datas) => AddHandleGetRequestSucceed(datas["request_game_friend"] as Hashtable, onCompletePresentPoint),			
							(code, message, param) => 
							{
									GUIController.Instance.CloseEntityAllOverlayPanels();
									
									// Error codes -18, -23 and -19 show their own popups and
									// continue the flow. Other errors go through the generic
									// handler, whose popup continues the flow.
									if (code == -18)
									{
										PopupUtil.ShowAlertPopupTextKey("Error.GameFriendFull", onCompletePresentPoint);
									}
									else if(code == -23)
									{
										PopupUtil.ShowAlertPopupTextKey("Error.TagetGameFriendFull", onCompletePresentPoint);
									}
									else if (code == -19)
									{
										PopupUtil.ShowAlertPopupTextKey("Error.GameFriendRequestFull", onCompletePresentPoint);
									}
									else
									{
										ErrorHandleUtil.HandleApiError(code, message, param, onCompletePresentPoint);
									}
							});
						}, onCompletePresentPoint);					
					}
					else
					{
						if(onCompletePresentPoint != null) onCompletePresentPoint();
					}
				}
				else if (!selectedFriend.IsNpc)
				{
					SendKakaoMessage (
						() => SendPresentPoint (selectedFriendId, () => PopupUtil.ShowAlertPopupTextKey ("GameResult.SendKakaoMessageSucceed", onCompletePresentPoint), onCompletePresentPoint),					
						() => PopupUtil.ShowAlertPopup (TextManager.Instance ["GameResult.SendKakaoMessageFailed.Title"], string.Format (TextManager.Instance ["GameResult.SendKakaoMessageFailed.Contents"],selectedFriend.Name), () => SendPresentPoint (selectedFriendId, onCompletePresentPoint, onCompletePresentPoint)),
						() => { if (onCompletePresentPoint != null) onCompletePresentPoint(); },
						() => { if (onCompletePresentPoint != null) onCompletePresentPoint(); }
					);
				}
				else if (selectedFriend.IsNpc && !selectedFriend.name.Contains("InAppNPC"))
				{
					if (selectedFriend.NpcGetPoint)
					{
						var popupTitle = TextManager.Instance["GameResult.NpcReward.Title"];
						var popupContents = string.Format( TextManager.Instance["GameResult.NpcReward.Contents"], selectedFriend.PresentPoint);
						// The flag is cleared so the NPC reward popup appears only once for this
						// friend object.
						selectedFriend.NpcGetPoint = false;
						PopupUtil.ShowAlertPopup(popupTitle, popupContents,	onCompletePresentPoint);
					}
					else if (onCompletePresentPoint != null)
					{
						onCompletePresentPoint();
					}
				}
				else
				{
					if (onCompletePresentPoint != null)
					{
						onCompletePresentPoint();
					}
				}
			}
			else
			{
				if (onCompletePresentPoint != null)
				{
					onCompletePresentPoint();
				}
			}
		}
		
		void AddHandleGetRequestSucceed (System.Collections.Hashtable datas, System.Action action )
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			// Closes the loading overlay and shows the success popup, whose close continues the
			// flow through the action.
			PopupUtil.ShowAlertPopupTextKey("GameFriendInfo.SuccessAddGameFriend" ,action);
		}
		
		void SetLatestFriend ()
		{						
			foreach (FriendModel friend in ModelManager.Instance.FriendsStorage.AppFriends)
			{
				// Takes the first app friend that can receive points or has the id "InAppNPC"; if
				// none match, SelectedFriend stays as it was.
				if (friend.ApSendable || friend.UserId.Equals("InAppNPC"))
				{
					ModelManager.Instance.SettingStorage.SelectedFriend = friend.UserId;
					break;
				}
			}
		}
		
		bool IsStoryShopInfoExist(string productId)
		{
			if(ModelManager.Instance.ShopStorage != null)
			{
				 // Returns false both when shop data is missing and when the product id is not
				 // listed.
				 if(ModelManager.Instance.ShopStorage.StoryProducts.ContainsKey(productId))
				 {
				 	return true;
				 }
			}				
			return false;
		}
		
		#endregion
		#region var
		StoryModeResultValue storyResultValue;
		StoryModeResultView storyModeResultView;
			
		/// <summary>
		/// Filled in Init and drained one item per card press in StartOpenCoroutine; an empty queue
		/// means every opened reward has been revealed.
		/// </summary>
		Queue<StoryModel.RewardItem> rewardedItems;
		#endregion
	}
}
