/*
 * Runs the server calls that start and end a run, in both the regular game mode and story mode,
 * and then hands control to the in-game scene. Each public Call...Api method sets the shared
 * isWorking flag and returns early while it is already set. The flag is cleared only inside a
 * wrapper built by WrapCallbackAction, so every outcome must run such a wrapper before the next
 * call is accepted. Start calls refresh fever data, call the server and play the wing/ruby cost
 * effect before loading the in-game scene. End calls force a fever refresh, post results, update
 * quest progress and may offer a review popup.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Cache;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
	/// <summary>
	/// 게임 실행 쪽 로직 컨트롤
	/// </summary>
	public class GamePlayController : MonoBehaviour {
		
		/// <summary>
		/// Page path that MoveToMain opens when a start request fails with its matching error code.
		/// </summary>
		[SerializeField]
		string mainPath;

		[SerializeField]
		string androidStarCallPath;

		[SerializeField]
		string iphoneStarCallPath;

		/// <summary>
		/// Awake gives this object this name, so Instance can locate it with GameObject.Find.
		/// </summary>
		protected static string lookupName = "GamePlayController";
		static GamePlayController instance;
		/// <summary>
		/// Resolves the instance lazily: with no cached reference it finds the object by lookupName
		/// and caches its component. If no object has that name in the scene it returns null, so
		/// callers must handle null.
		/// </summary>
		public static GamePlayController Instance {
			get {
				if (instance == null) {
					GameObject target = GameObject.Find(lookupName);
					if (target == null)
						return null;
					instance = target.GetComponent<GamePlayController>();
					return instance;
				}
				return instance;
			}
		}

		/// <summary>
		/// Remembers the NPC friend chosen for a start call. Only a successful start response uses
		/// it: that response sets the friend's NpcGetPoint and clears this field.
		/// </summary>
		string usedNpcId;



		#region Unity Methods

		/// <summary>
		/// Renaming the object here lets Instance find it whatever name it had in the scene.
		/// </summary>
		void Awake() {
			gameObject.name = lookupName;
		}

		void Start () {
			Init();
		}

		/// <summary>
		/// Dropping the static reference makes Instance look the object up again once this one is
		/// destroyed.
		/// </summary>
		void OnDestroy() {
			instance = null;
		}

		#endregion


		#region Initialization

		bool isInited = false;
		/// <summary>
		/// Guards against running the one-time setup twice.
		/// </summary>
		void Init() {
			if (isInited == true)
				return;

			isInited = true;
		}

		#endregion

		#region API Calling Methods

		/// <summary>
		/// The game_key is the client time string AES-encrypted with the GameKey held in settings.
		/// Callers send the same clientTime as client_time, so both request fields must come from
		/// one value.
		/// </summary>
		private string GenerateGameKey(double clientTime) {
			string secret = ModelManager.Instance.SettingStorage.GameKey;
			string source = clientTime.ToString(); // milliseconds

			string encrypted = Util.Crypto.EncryptStringAES(secret, source);

			return encrypted;
		}

		/// <summary>
		/// 스토리모드 게임 시작 통신
		/// </summary>
		public void CallStoryStartApi(string storyId, string friendId, Action succeedAction, Action failedAction) {
			// Re-entrancy guard. A call made while a request is in flight is dropped, and neither
			// callback runs for it.
			if (isWorking == true)
				return;
			isWorking = true;

			ModelManager.Instance.SettingStorage.EventModeActive = false;
			if(ModelManager.Instance.PartyStorage != null) {
				// Pushes the slots in use into PartyStorage before ActivatedPartyName is read
				// below.
				ModelManager.Instance.PartyStorage.PartyList = HeroController.GetSlotsToUse();
			}
			string partyName = ModelManager.Instance.PartyStorage.ActivatedPartyName;

			// Only an NPC friend whose PresentPointTime is zero is remembered here, so its
			// NpcGetPoint flag can be set after a successful start.
			if(friendId != null && ModelManager.Instance.FriendsStorage[friendId].IsNpc == true &&
				ModelManager.Instance.FriendsStorage[friendId].PresentPointTime == 0) {
				usedNpcId = friendId;
			}

			double clientTime = TimeUtil.UnixTimeNow();
			string gameKey = GenerateGameKey(clientTime);
			Hashtable req = new Hashtable() {
				{ "story_id", storyId },
				{ "friend_id", friendId },
				{ "activated_party_name", partyName },
				{ "client_time", clientTime },
				{ "game_key", gameKey }
			};

			// The loading overlay stays up until a wrapper closes popups with
			// CloseEntityPopupExceptTooltip.
			PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");
			CallStoryStartWithFeverCheck(req, succeedAction, failedAction);
		}

		/// <summary>
		/// 스토리모드 게임 시작 통신 호출
		/// </summary>
		void CallStoryStart(Hashtable req, Action succeedAction, Action failedAction) {
			// On success the AP cost shown comes from the selected story's EntranceAp, not from
			// the response. During the REDUCE_AP fever it is shown as 1, so a story with
			// EntranceAp 5 shows 5 normally and 1 in that fever.
			ApiManager.Instance.CallApi("story_start", req,
			(Hashtable datas) => {
				// 사용량 팝업 띄우기
				int apReduceValue = ModelManager.Instance.StoryStorage.SelectedStoryModel.EntranceAp;
				int rubyReduceValue = ModelManager.Instance.StoryStorage.SelectedStoryModel.EntranceMoney;
				if (FeverManager.Instance.CheckFeverState(FeverType.REDUCE_AP)) {
					apReduceValue = 1;
				}
				// The coroutine runs until its 1.2 second wait, so the item flags below are
				// assigned before the success wrapper and the scene load run.
				StartCoroutine(ShowReduceWingEffect(apReduceValue, rubyReduceValue, succeedAction));
				// The casts expect these keys to be present as booleans. A missing key yields
				// null, and unboxing null throws.
				ModelManager.Instance.ItemStorage.ShieldApply = (bool)datas["shield_use"];
				ModelManager.Instance.ItemStorage.RubyplusApply = (bool)datas["rubyplus_use"];
				ModelManager.Instance.ItemStorage.MagnetApply = (bool)datas["magnet_use"];
				if(usedNpcId != null) {
					ModelManager.Instance.FriendsStorage[usedNpcId].NpcGetPoint = true;
					usedNpcId = null;
				}
			},
			(int code, string message, Hashtable param) => {
				// The wrapper clears isWorking and closes popups before the error is handled.
				// MoveToMain then navigates only for its one code.
				WrapCallbackAction(failedAction)();
				ErrorHandleUtil.HandleApiError(code, message, param);
				MoveToMain(code);
			});
		}

		/// <summary>
		/// Fever data가 있는지 체크하고 Story start call
		/// </summary>
		void CallStoryStartWithFeverCheck(Hashtable req, Action succeedAction, Action failedAction) {
			// The story start waits for fever data so that RubyCoefficient is stored before the
			// request is sent.
			FeverManager.Instance.RequestFeverData(() => {
				ModelManager.Instance.SettingStorage.RubyCoefficient = FeverManager.Instance.RubyCoefficient;
				CallStoryStart(req, succeedAction, failedAction);
			});
		}

		/// <summary>
		/// 스토리모드 게임 종료 통신
		/// </summary>
		public void CallStoryEndApi(string storyId, long gameId, Hashtable gameResult, string friendId, Action<StoryModeResultValue> succeedAction, Action<StoryModeResultValue> failedAction) {
			if (isWorking == true)
				return;
			isWorking = true;

			// Writes into the caller's table, so a retry re-sends the same table with these keys
			// already set.
			gameResult["story_id"] = storyId;
			gameResult["game_id"] = gameId;

			PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameEnding");
			// Fixed order: forced fever refresh, then shop_info, then story_end. A failed
			// shop_info still continues to story_end.
			FeverManager.Instance.ForceRequestFeverData(() => {
				CallStoryShopInfo(() => {
					ApiManager.Instance.CallApi("story_end", gameResult,
					(Hashtable datas) => {
						GUIController.Instance.CloseEntityAllOverlayPanels();

						CallQuestProgress(0, friendId);
						StoryModeResultValue scores = new StoryModeResultValue();
						// Numbers arrive as double in the response, so they are unboxed as double
						// and then narrowed to int.
						scores.SetClearValue((int)(double)datas["clear_value"]);
						scores.SetPenaltyValue((int)(double)datas["penalty_value"]);
						scores.SetProductId((string)datas["product_id"]);
						scores.SetRemainReward((string)datas["remain_rewards"]);
						
						// succeedAction receives the parsed result only after the wrapper clears
						// isWorking and closes popups.
						WrapCallbackAction(() => succeedAction(scores))();
						ModelManager.Instance.FriendsStorage.ResetRecommendFriendList();
						CallStarPopup();
					},
					(int code, string message, Hashtable param) => {
						GUIController.Instance.CloseEntityAllOverlayPanels();

						// For positive codes the error handler gets a retry callback: it clears
						// isWorking and calls CallStoryEndApi again with the same arguments. Codes
						// of zero or below fail at once, and failedAction receives an empty
						// result.
						if (code > 0) {
							ErrorHandleUtil.HandleApiError(code, message, param, () => {
								WrapCallbackAction(()=> { })();
								CallStoryEndApi(storyId, gameId, gameResult, friendId, succeedAction, failedAction);
							});
						} else {
							WrapCallbackAction(() => failedAction(new StoryModeResultValue()))();
							ErrorHandleUtil.HandleApiError(code, message, param);
						}
					});
				});
			});
		}

		/// <summary>
		/// Requests shop_info for story products and continues with onComplete on either outcome.
		/// The response is not read here.
		/// </summary>
		private void CallStoryShopInfo(Action onComplete) {
			ApiManager.Instance.CallApi("shop_info", new Hashtable() {
				{ "product_type", "story" }
			}, (Hashtable datas) => {
				if (onComplete != null)
					onComplete();
			}, (int code, string message, Hashtable param) => {
				if (onComplete != null)
					onComplete();
			});
		}

		/// <summary>
		/// 게임 시작 api 콜
		/// </summary>
		public void CallGameStartApi(string friendId, Action succeedAction, Action failedAction) {
			if (isWorking == true)
				return;
			isWorking = true;

			// The slots in use are written to PartyStorage first, so ActivatedPartyName reflects
			// them.
			List<SlotModel> usingSlot = HeroController.GetSlotsToUse();
            SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
			PartyStorage partyStorage = ModelManager.Instance.PartyStorage;

			// send party info express
			partyStorage.PartyList = usingSlot;
			string partyName = partyStorage.ActivatedPartyName;

			//이벤트 : 여신용사 리나가 친구이거나 파티 0번 슬롯에 있다면 기본으로 이뤄진다.
			// 하지만 특정 조건 이후에는 보스전 예외 적용, 해당 기능이 발동된 GameEnd 이후로 계속적인 게임 적용됨.
			if (settingStorage.StoryModeActive) {
				settingStorage.EventModeActive = false;
			} else if (friendId == "Hero_Event_1" || usingSlot.Exists(n => n.ActorModel.Id == "Hero_Event_1")) {
				settingStorage.EventModeActive = true;
			} else {
				settingStorage.EventModeActive = false;
			}

			long mode = ModelManager.Instance.SettingStorage.GameModeCode;

			// Same NPC rule as the story start: only an NPC with PresentPointTime of zero is
			// remembered.
			if(friendId != null) {
				FriendModel model = ModelManager.Instance.FriendsStorage[friendId];
				if(model.IsNpc == true && model.PresentPointTime == 0) {
					usedNpcId = friendId;
				}
			}

			double clientTime = TimeUtil.UnixTimeNow();
			string gameKey = GenerateGameKey(clientTime);
			Hashtable req = new Hashtable() {
				{ "friend_id", friendId },
				{ "activated_party_name", partyName },
				{ "client_time", clientTime },
				{ "game_key", gameKey },
                { "game_mode", mode }
			};

			// check cached data
			CacheController cache = new CacheController();
			// If a game_end request is cached and holds game_id, it is replayed before the new
			// start. The start goes out only after the replay succeeds or fails with -100.
			Hashtable cacheData = null;
			if (cache != null && cache.InstanceofGameEndCache != null)
				cacheData = cache.InstanceofGameEndCache.GetCache();
			
			if (cacheData != null) {     // if there is cached data
				if (cacheData.ContainsKey("game_id") == true) {  // game_id exists in the cache
					PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameEnding");
					ApiManager.Instance.CallApi("game_end", cacheData,
					(Hashtable datas) => {
						// The wrapper clears isWorking and closes popups, and then the starting
						// overlay is shown again for the chained start request.
						WrapCallbackAction(() => {
							// 들어갔던 response대로 결과창과 관련된 응답을 해줌
							GUIController.Instance.CloseEntityAllOverlayPanels();
							if(cache != null){
								GameEndCache.RemoveCache();
							}
							PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");
							CallGameStartApiWithFeverData(req, succeedAction, failedAction);
						})();
					},
					(int code, string message, Hashtable param) => {
						GUIController.Instance.CloseEntityAllOverlayPanels();
						// 계정 동기화 이슈로 실패
						if (code == -100) {
							GameEndCache.RemoveCache();
							PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");
							CallGameStartApiWithFeverData(req, succeedAction, failedAction);
						// game_id expired
						} else if (code == -1000) {
							// The cache is dropped, so the next start call skips the replay.
							GameEndCache.RemoveCache();
							WrapCallbackAction(failedAction)();
							ErrorHandleUtil.HandleApiError(code, message, param);
						} else {
							// For any other code the cache is kept.
							WrapCallbackAction(failedAction)();
							ErrorHandleUtil.HandleApiError(code, message, param);
						}
					});
				}
			}
			else {
				PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");
				CallGameStartApiWithFeverData(req, succeedAction, failedAction);
			}
		}

		/// <summary>
		/// Overload that sends a finished request. The item flags are reset first, so a failed
		/// start leaves none of them applied.
		/// </summary>
		void CallGameStartApi(Hashtable req, Action succeedAction, Action failedAction) {
            ModelManager.Instance.ItemStorage.ShieldApply = false;
            ModelManager.Instance.ItemStorage.RubyplusApply = false;
            ModelManager.Instance.ItemStorage.MagnetApply = false;

			// Snapshots AP and money so the cost shown is the drop reported by the server. For
			// example, Ap 10 before and ap 9 returned show a cost of 1. Without both keys the
			// effect shows 1 AP and 0 ruby.
			int tmpAp = ModelManager.Instance.ApModel.Ap;
			int tmpMoney = ModelManager.Instance.UserDataStorage.Money;

            ApiManager.Instance.CallApi("game_start", req,
       (Hashtable datas) => {
		   // 게임 시작 팝업
		   if(datas.ContainsKey("ap") && datas.ContainsKey("money")) {
				int apReduceValue = (int)(double)datas["ap"];
				int rubyReduceValue = (int)(double)datas["money"];
				StartCoroutine(ShowReduceWingEffect(tmpAp - apReduceValue, tmpMoney - rubyReduceValue, succeedAction));
		   } else {
				StartCoroutine(ShowReduceWingEffect(1, 0, succeedAction));
		   }
            ModelManager.Instance.ItemStorage.ShieldApply = (bool)datas["shield_use"];
            ModelManager.Instance.ItemStorage.RubyplusApply = (bool)datas["rubyplus_use"];
            ModelManager.Instance.ItemStorage.MagnetApply = (bool)datas["magnet_use"];
			if(usedNpcId != null) {
				ModelManager.Instance.FriendsStorage[usedNpcId].NpcGetPoint = true;
				usedNpcId = null;
			}
        },
        (int code, string message, Hashtable param) => {
			WrapCallbackAction(failedAction)();
			ErrorHandleUtil.HandleApiError(code, message, param);
			MoveToMain(code);
        });
		}

		/// <summary>
		/// Same ordering as the story start: fever data first, then RubyCoefficient is stored, then
		/// game_start is sent.
		/// </summary>
		void CallGameStartApiWithFeverData(Hashtable req, Action succeedAction, Action failedAction) {
			FeverManager.Instance.RequestFeverData(() => {
				ModelManager.Instance.SettingStorage.RubyCoefficient = FeverManager.Instance.RubyCoefficient;
				CallGameStartApi(req, succeedAction, failedAction);
			});
		}

		/// <summary>
		/// 게임 종료 api 콜
		/// </summary>
		public void CallGameEndApi(long gameid, ScoreModel scoreModel
			, Action succeedAction
			, Action failedAction) {
			if (isWorking == true)
				return;
			isWorking = true;

			// The Rubyplus item adds half the gold using integer division. For example, 25 golds
			// become 25 + 12 = 37. Only got_money uses the boosted value; the event log receives
			// the raw Golds.
			long gold = scoreModel.Golds;
            if (ModelManager.Instance.GamePlayStorage.RubyplusItemApply) {
                gold += gold / 2;
            }

			string friendId = ModelManager.Instance.SettingStorage.SelectedFriend;
			string friendIdForQuest = friendId;
			// "InAppNPC" is sent as a null friend_id, but the original id still goes to
			// CallQuestProgress.
			if(friendId.Equals("InAppNPC")) {
				friendIdForQuest = null;
			}

			long totalscore = scoreModel.TotalScore;
			long prevScore = ModelManager.Instance.UserDataStorage.PrevScore;
			
			// Friends whose scores fall between the previous score and this run's total, sent as
			// beat.
			ArrayList beat = ModelManager.Instance.FriendsStorage.GetFriendIdArrayByScoreRange(prevScore, totalscore);
            long mode = ModelManager.Instance.SettingStorage.GameModeCode;
            // The quest kill counters are keyed by the QuestObjectiveType names, so renaming an
            // enum member changes the request keys.
            Hashtable req = new Hashtable() {
				{ "game_id", gameid },
				{ "score", scoreModel.Score },
				{ "kill", (long)scoreModel.Kills },
				{ "distance", (long)scoreModel.Distance },
				{ "combo", (long)scoreModel.MaxCombo },
				{ "got_money", gold },
				{ "berserk", (long)scoreModel.BerserkUse },
				{ "revival", (long)scoreModel.RevivalUse },
				{ "used_money", (long)scoreModel.MoneyUse },
				{ "friend_id", friendIdForQuest },
				{ "beat", beat },
                { "game_mode", mode },
				{ QuestObjectiveType.Destroyed_Barrier.ToString(), scoreModel.DestroyedBarrier },
				{ QuestObjectiveType.Destroyed_Slime.ToString(), scoreModel.DestroyedSlime },
				{ QuestObjectiveType.Destroyed_Minion.ToString(), scoreModel.DestroyedMinion },
				{ QuestObjectiveType.Destroyed_Multileg.ToString(), scoreModel.DestroyedMultileg },
				{ QuestObjectiveType.Destroyed_Champion.ToString(), scoreModel.DestroyedChampion },
				{ QuestObjectiveType.Destroyed_Air.ToString(), scoreModel.DestroyedAir },
				{ QuestObjectiveType.Destroyed_Box.ToString(), scoreModel.DestroyedBox },
				{ QuestObjectiveType.Destroyed_Bat.ToString(), scoreModel.DestroyedBat }
			};

			PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameEnding");
			// The same request table goes to a CacheController for GameEndCache. On success, the
			// wrapper built with this cache calls GameEndCache.RemoveCache.
			CacheController cache = new CacheController(typeof(GameEndCache), req);
			FeverManager.Instance.ForceRequestFeverData(() => {
				ApiManager.Instance.CallApi("game_end", req,
				(Hashtable datas) => {
					// When the server returns total_score, it replaces the local total used for
					// the event log and quest progress.
					Hashtable scoreInfo = datas["score_info"] as Hashtable;
					if (scoreInfo.ContainsKey("total_score") == true) {
						totalscore = (long)(double)scoreInfo["total_score"];
					}
					
					GUIController.Instance.CloseEntityAllOverlayPanels();
					ModelManager.Instance.FriendsStorage.ResetRecommendFriendList();
					CallGameEndEvent(scoreModel.Kills, (long)scoreModel.Distance, scoreModel.Golds, totalscore, scoreModel.totalPlayTime, scoreModel.Stage, scoreModel.MoneyUse);
					CallQuestProgress(totalscore, friendId);
        
					// This wrapper clears isWorking, removes the cache, closes popups and runs
					// succeedAction before any tutorial or review popup.
					WrapCallbackAction(succeedAction, cache)();
					// On the first completed in-game tutorial, an "awards" key triggers an alert
					// that shows the current Money and Cash. The review popup then waits until
					// that alert is dismissed.
					if (!TutorialManager.Instance.IsIngameTutorialCompleted()) {
						TutorialManager.Instance.CompleteIngameTutorialContents();
						if(datas.ContainsKey("awards")) {
							PopupUtil.ShowAlertPopupTextKey("GameResult.TutorialReward", new string[] { (string.Format("{0}{1}, {2}{3}", ModelManager.Instance.UserDataStorage.Money, TextManager.Instance["Common.Ruby"], ModelManager.Instance.UserDataStorage.Cash, TextManager.Instance["Common.Crystal"])) }, () => {
								CallStarPopup();
							});
						} else {
							CallStarPopup();
						}
					} else {
						CallStarPopup();
					}
				},
				(int code, string message, Hashtable param) => {
					GUIController.Instance.CloseEntityAllOverlayPanels();
					// Same retry rule as the story end: positive codes retry with the same
					// arguments, and the rest fail.
					if (code > 0) {
						ErrorHandleUtil.HandleApiError(code, message, param, () => {
							WrapCallbackAction(()=>{ })();
							CallGameEndApi(gameid, scoreModel, succeedAction, failedAction);
						});
					} else {
						WrapCallbackAction(failedAction)();
						ErrorHandleUtil.HandleApiError(code, message, param);
					}
				});
			});
		}

		/// <summary>
		/// Runs only when the four storages are non-null. Every value except totalScore is read
		/// from GamePlayStorage.ScoreModel.
		/// </summary>
		private void CallQuestProgress(long totalScore, string friend_id) {
			if (ModelManager.Instance.DailyRewardStorage != null && ModelManager.Instance.FriendsStorage != null
				&& ModelManager.Instance.SettingStorage != null && ModelManager.Instance.PartyStorage != null) {

				ScoreModel scoreModel = ModelManager.Instance.GamePlayStorage.ScoreModel;

				Dictionary<QuestObjectiveType, string> questObjective = new Dictionary<QuestObjectiveType, string>() {
					{ QuestObjectiveType.Money,					scoreModel.Golds.ToString() },						// 확정골드
					{ QuestObjectiveType.Score,					totalScore.ToString() },							// 백플 붙은 최종 점수
					{ QuestObjectiveType.Score_kill,			scoreModel.Score.ToString() },						// raw score - 점수 연산되기 전
					{ QuestObjectiveType.Kills,					scoreModel.Kills.ToString() },						// 처치 수
					{ QuestObjectiveType.Combo,					scoreModel.MaxCombo.ToString() },					// 최대 콤보
					{ QuestObjectiveType.Distance,				((long)scoreModel.Distance).ToString() },					// 이동거리
					{ QuestObjectiveType.Used_ruby,				scoreModel.MoneyUse.ToString() },					// 소모 ruby
					{ QuestObjectiveType.Used_berserk,			scoreModel.BerserkUse.ToString() },					// 소모 berserk
					{ QuestObjectiveType.Used_revival,			scoreModel.RevivalUse.ToString() },					// 소모 revival
					{ QuestObjectiveType.Last_stage,			scoreModel.Stage.ToString() },						// 마지막 스테이지 진입에 도달했는지
					{ QuestObjectiveType.Jumped,				scoreModel.Jumped.ToString() },						// 1회 jump
					{ QuestObjectiveType.Double_jumped,			scoreModel.DoubleJumped.ToString() },				// 2회 jump
					{ QuestObjectiveType.Destroyed_Air,			scoreModel.DestroyedAir.ToString() },				// Jancus 포함
					{ QuestObjectiveType.Destroyed_Bat,			scoreModel.DestroyedBat.ToString() },				// 나주악
					{ QuestObjectiveType.Destroyed_Box,			scoreModel.DestroyedBox.ToString() },				// Leno 포함
					{ QuestObjectiveType.Destroyed_Barrier,		scoreModel.DestroyedBarrier.ToString() },			// 장벽
					{ QuestObjectiveType.Destroyed_Champion,	scoreModel.DestroyedChampion.ToString() },			// 챔피언
					{ QuestObjectiveType.Destroyed_Minion,		scoreModel.DestroyedMinion.ToString() },			// 미니언
					{ QuestObjectiveType.Destroyed_Multileg,	scoreModel.DestroyedMultileg.ToString() },			// 지네
					{ QuestObjectiveType.Destroyed_Slime,		scoreModel.DestroyedSlime.ToString() },				// 슬라임
					{ QuestObjectiveType.Playtime,				"1" },												// 플레이여부
					{ QuestObjectiveType.Party_activated,		(ModelManager.Instance.PartyStorage.ActivatedPartyName != null).ToString() }		// 사용한 파티 ~ append
				};

				// 스테이지에 반응하는 오브젝트들은 범위를 계산해서 다시 갱신해줘야함
				if(ModelManager.Instance.QuestStorage.QuestDictionary != null) {
					// For each quest with stage-dependent objectives whose GetStageRange returns
					// true, the stage-ranged counts overwrite the totals. Since one dictionary is
					// shared, when several quests match, the values for the last one in iteration
					// order are stored.
					foreach(var item in ModelManager.Instance.QuestStorage.QuestDictionary) {
						if(item.Value.IsContainStageDependObject()) {
							int currentStage = scoreModel.Stage;
							int prevStage = 0;
							int changedStage = currentStage;
							if(item.Value.GetStageRange(currentStage, out prevStage, out changedStage)) {
								questObjective[QuestObjectiveType.Double_jumped] = scoreModel.GetRangedValue(QuestObjectiveType.Double_jumped, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Jumped] = scoreModel.GetRangedValue(QuestObjectiveType.Jumped, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Distance] = scoreModel.GetRangedValue(QuestObjectiveType.Distance, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Destroyed_Air] = scoreModel.GetRangedValue(QuestObjectiveType.Destroyed_Air, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Destroyed_Bat] = scoreModel.GetRangedValue(QuestObjectiveType.Destroyed_Bat, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Destroyed_Barrier] = scoreModel.GetRangedValue(QuestObjectiveType.Destroyed_Barrier, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Destroyed_Box] = scoreModel.GetRangedValue(QuestObjectiveType.Destroyed_Box, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Destroyed_Minion] = scoreModel.GetRangedValue(QuestObjectiveType.Destroyed_Minion, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Destroyed_Slime] = scoreModel.GetRangedValue(QuestObjectiveType.Destroyed_Slime, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Destroyed_Multileg] = scoreModel.GetRangedValue(QuestObjectiveType.Destroyed_Multileg, prevStage, changedStage).ToString();
								questObjective[QuestObjectiveType.Destroyed_Champion] = scoreModel.GetRangedValue(QuestObjectiveType.Destroyed_Champion, prevStage, changedStage).ToString();
							}
						}
					}
					// Stored once, after the loop. If QuestDictionary is null, nothing is stored.
					ModelManager.Instance.QuestStorage.StoreQuestObject(questObjective);
				}
			}
		}


		/// <summary>
		/// 게임 이벤트 발생 체크
		/// 보상 지급으로 인한, UserDataStorage 변경 이후로
		/// 수집 데이터 수정 필요 - ex score
		/// </summary>
		private void CallGameEndEvent(long kills, long distance, long gotMoney, long score, float totalPlaytime, int stage, long used_money) {
			// The weapon from inventory slot 0, if any. The log sends the string "null" when that
			// slot has no weapon.
			WeaponModel lastWeapon = null;
			if (ModelManager.Instance.InventoryStorage.GetSlotWithIndex(0).WeaponModel != null) {
				lastWeapon = ModelManager.Instance.InventoryStorage.GetSlotWithIndex(0).WeaponModel;
            }

			// The raw event carries the exact values as strings.
			StatisticsManager.Instance.LogEventWithParameters("raw_game_end"
			, new Dictionary<string, string> {
				{ "kills", kills.ToString() },
				{ "distance", distance.ToString() },
				{ "received_money", gotMoney.ToString() },
				{ "playtime", totalPlaytime.ToString() },
				{ "score", score.ToString() },
				{ "stage", stage.ToString() },
				{ "used_money", used_money.ToString() },
				{ "die_reason", ModelManager.Instance.GamePlayStorage.endReason.ToString() },
				{ "first_hero_id", ModelManager.Instance.InventoryStorage.GetSlotWithIndex(0).ActorModel.Id },
				{ "first_weapon_id", lastWeapon != null ? lastWeapon.Id : "null" },
				{ "paid_user", ModelManager.Instance.SettingStorage.UserRecord.IsPaid.ToString() }
			});

			// The second event passes the same values through GetRangedSet, each with its own
			// step: 100 for kills, 1000 for distance, 2000 for score, and so on.
			StatisticsManager.Instance.LogEventWithParameters("game_end",
				StatisticsInfoHelper.DictionaryFactory(new KeyValuePair<string, string>[] {
					StatisticsInfoHelper.GetRangedSet("kills", kills, 100),
					StatisticsInfoHelper.GetRangedSet("distance", distance, 1000),
					StatisticsInfoHelper.GetRangedSet("received_money", gotMoney, 100),
					StatisticsInfoHelper.GetRangedSet("used_money", used_money, 500),
					StatisticsInfoHelper.GetRangedSet("playtime", totalPlaytime, 30),
					StatisticsInfoHelper.GetRangedSet("score", score, 2000)
				})
			);
		}
		#endregion

		#region Call popup in game result
		/// <summary>
		/// Shows the review popup only if the user has not reviewed, IsAskReview is true, review
		/// info exists, and PlayTimeOnVersion is even and at most 10. Counts 0, 2, ..., 10 qualify;
		/// 3 or 12 do not.
		/// </summary>
		private void CallStarPopup() {
			// 이미 리뷰함
			if (ModelManager.Instance.UserDataStorage.IsReviewed) {
				return;
			}

			if (CommonUtil.IsAskReview() == false) {
				return;
			}

			// 별점 팝업
			int playTimeOnVersion = ModelManager.Instance.SettingStorage.PlayTimeOnVersion;
			if (playTimeOnVersion % 2 == 0 && playTimeOnVersion <= 10
			&& ModelManager.Instance.UserDataStorage != null
			&& ModelManager.Instance.UserDataStorage.UserReviewInfo != null) {
				PopupUtil.ShowAlertPopupOKCancel("GameResult.StarCallPopup", 
				new string[] {
					EnumToText.AwardTypeToString(ModelManager.Instance.UserDataStorage.UserReviewInfo.awardType),
					ModelManager.Instance.UserDataStorage.UserReviewInfo.amount.ToString()
				}
				,() => {
					// OK opens the review URL and then requests the review reward.
					OpenURLUtil.OpenURL(ModelManager.Instance.UserDataStorage.UserReviewInfo.url);
					StartCoroutine(CallServerReviewReward());
				});
			}
		}

		private IEnumerator CallServerReviewReward() {
			// Waits one second after opening the URL before calling reward_review.
			yield return new WaitForSeconds(1f);
			
			ApiManager.Instance.CallApi("reward_review", null,
			(Hashtable datas) => {
				PopupUtil.ShowAlertPopupTextKey("GameResult.StarCallReceived");
			},
			(int code, string message, Hashtable param) => {
				// Review reward errors are handled without the param table.
				ErrorHandleUtil.HandleApiError(code, message);
			});
		}
		#endregion

		#region Transition method
		/// <summary>
		/// 스토리 or 게임모드 switching 관련 후 시작으로 변경
		/// </summary>
		/// <param name="reduceAp">차감되는 Ap</param>
		/// <param name="reduceMoney">차감되는 Ruby</param>
		/// <param name="succeedAction">GamePlay 씬으로 갈 때 수행되는 action</param>
		private IEnumerator ShowReduceWingEffect(int reduceAp, int reduceMoney, Action succeedAction) {
			// Enable 되면 레디 상태에서 버튼 누를때 변경사항이 없으면 실패할 수 있음
			GUIController.Instance.CloseEntityPopupExceptTooltip();

			// The cost panel is skipped until the in-game tutorial is complete. The coin sound
			// plays in both cases.
			if (TutorialManager.Instance.IsIngameTutorialCompleted()) {
				WingReduceMetaData metaData = new WingReduceMetaData() {
					isOverlayPanel = true,
					Wing = reduceAp,
					Ruby = reduceMoney
				};
				GUIController.Instance.OpenEntityPopup(
					"Popup/ReadyPopup/WingReducePanel", metaData);
			}

			SoundController.Instance.PlayEffect(SoundType.USE_COIN);

			yield return new WaitForSeconds(1.2f);

			// 첫 게임 시작 및 로비씬 처음 시작
			ModelManager.Instance.SettingStorage.PlayTimeOnVersion++;

			// The wrapper clears isWorking and runs succeedAction. Gameplay is then prepared and
			// the in-game scene loads, in that order.
			WrapCallbackAction(succeedAction)();
			ModelManager.Instance.GamePlayStorage.PrepareForGameplay();
			SceneLoadManager.Instance.LoadInGame();
		}
		#endregion

		#region 리턴 액션 생성기
		/// <summary>
		/// Shared busy flag set by every public Call...Api method. Only a wrapper from
		/// WrapCallbackAction resets it.
		/// </summary>
		private bool isWorking = false;
		protected Action WrapCallbackAction(Action action) {
			return WrapCallbackAction(action, null);
		}
		/// <summary>
		/// The work is deferred: the flag is cleared and the cache removed when the returned action
		/// is invoked, not when it is built. A null action still clears the flag and closes popups.
		/// </summary>
		protected Action WrapCallbackAction(Action action, CacheController cache) {
			Action retVal = () => {
				isWorking = false;
				if (cache != null) {
					GameEndCache.RemoveCache();
				}

				// 관계 UI만 남긴다 - Moved popupLayer to GUIController's lower layer than popup's
				GUIController.Instance.CloseEntityPopupExceptTooltip();
                
				if (action != null) {
					action();
				}
			};

			return retVal;
		}
		#endregion

		#region Overrid call back, 에러 처리
		/// <summary>
		/// 메인으로 다시 이동
		/// </summary>
		private void MoveToMain(int code) {
			// Any other failure code leaves the current page open.
			if (code == -8) { // GameMode
				GUIController.Instance.OpenEntityPage(mainPath, null);
			}
		}
		#endregion
	}
}
