using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
	public class FriendsStorage : StorageBase
	{
		public event Action FriendsStorageChanged;
		public event Action FriendTimerChanged;
		public event Action FriendsSort;

		/// <summary>
		/// 인앱 친구 목록(게임 친구 + 인앱 친구 + 레벨업 모집 용병)
		/// </summary>
		public List<FriendModel> AppFriends { get { return _appFriendModels; } }

		/// <summary>
		/// 카카오 친구 목록
		/// </summary>
		public List<FriendModel> KakaoOnlyFriends { get { return _kakaoOnlyFriendModels; } }

		/// <summary>
		/// 인앱 친구 아이디 목록
		/// </summary>
		public List<string> AppFriendIds { get { return _appFriendModels.Select(appFriend => appFriend.UserId).ToList(); } }

		/// <summary>
		/// 랜덤으로 선정된 리턴맨 목록
		/// </summary>
		public List<FriendModel> SelectedRecommendFriends;
		public List<string> SelectedRecommendFriendIds { get { return _selectedRecommendFriendIds; } }

		/// <summary>
		/// 리턴맨 목록
		/// </summary>
		public List<string> RecommendFriendIds { get { return _recommendFriendModels.Select(recommendFriend => recommendFriend.UserId).ToList(); } }

		/// <summary>
		/// 티켓 신청한 친구 목록
		/// </summary>
		public Dictionary<string, FriendModel> AskFriendTable { get { return _askFriendModelTable; } }
		public List<string> AskFriendIds { get { return _askFriendModelTable.Keys.ToList(); } }

		/// <summary>
		/// 리턴맨 목록(랜덤 선정 전)
		/// </summary>
		public List<FriendModel> RecommendFriends { get { return _recommendFriendModels; } }

		/// <summary>
		/// 티켓 요청 온 친구 목록
		/// </summary>
		public List<FriendModel> RequestFriends { get { return _requestFriendModels; } }
		public List<string> RequestFriendIds { get { return _requestFriendModels.Select(requesetFriend => requesetFriend.UserId).ToList(); } }

		/// <summary>
		/// 전송 가능한(시간 남지 않은) 친구 수.
		/// </summary>
		public int AvailableFriendCount { get { return _appFriendModels.FindAll(fm => fm.ApSendable).Count; } }

		/// <summary>
		/// 빠른 접근을 위한 테이블. (유저 아이디, 유저 정보)
		/// </summary>
		[SerializeField]
		protected List<FriendModel> _appFriendModels = new List<FriendModel>();

		/// <summary>
		/// 빠른 접근을 위한 테이블. (유저 아이디, 유저 정보)
		/// </summary>
		[SerializeField]
		protected List<FriendModel> _kakaoOnlyFriendModels = new List<FriendModel>();

		List<string> _selectedRecommendFriendIds = new List<string>();

		/// <summary>
		/// 빠른 접근을 위한 테이블. (유저 아이디, 유저 정보)
		/// </summary>
		[SerializeField]
		protected Dictionary<string, FriendModel> _askFriendModelTable = new Dictionary<string, FriendModel>();

		/// <summary>
		/// 빠른 접근을 위한 Slot 목록.
		/// </summary>
		[SerializeField]
		protected List<FriendModel> _recommendFriendModels = new List<FriendModel>();

		/// <summary>
		/// 빠른 접근을 위한 테이블. (유저 아이디, 유저 정보)
		/// </summary>
		[SerializeField]
		protected List<FriendModel> _requestFriendModels = new List<FriendModel>();

		/// <summary>
		/// 빠른 접근을 위한 테이블. (유저 아이디, 유저 정보)
		/// </summary>
		protected Dictionary<string, FriendModel> _fastAccessTable = new Dictionary<string, FriendModel>();

		/// <summary>
		/// 마지막으로 업데이트한 시간.
		/// </summary>
		double _lastUpdatedTime = -1;

		/// <summary>
		/// 마지막 타이머 업데이트 기준 누적 시간.
		/// </summary>
		double _accTimer = 0;

		private bool countable = false;

		private int _invitedCount = 0;
		public int InvitedCount { get { return _invitedCount; } }

		[SerializeField]
		private GameObject friendParent;

		/// <summary>
		/// 인덱스로 친구 리스트에 접근.
		/// </summary>
		public FriendModel this[string userId] {
			// Returns null for unknown ids instead of throwing. Callers use this to test for
			// existence.
			get {
				if (_fastAccessTable.ContainsKey(userId)) {
					return _fastAccessTable[userId];
				} else {
					return null;
				}
			}
			private set {
				if (_fastAccessTable.ContainsKey(userId)) {
					_fastAccessTable[userId] = value;
				} else {
					_fastAccessTable.Add(userId, value);
				}
			}
		}

		/// <summary>
		/// 개별 취득이 불가 하므로 FindIndex()를 사용하도록 한다.
		/// </summary>
		public int this[FriendModel friendModel] {
			get { return GetIndexByFriendId(friendModel.UserId); }
		}

		/// <summary>
		/// 아직 게임친구 등록이 되지 않은 앱 친구 색출용
		/// </summary>
		public List<string> GameFriendIds {
			get {
				var gameFriends = _appFriendModels
					.FindAll(fm => {
						if (fm.FriendSocialPlatform.GetType() == typeof(FriendKakao)) {
							FriendKakao friend = fm.FriendSocialPlatform as FriendKakao;
							return friend.IsTelretoFriend;
						}
						else if (fm.FriendSocialPlatform.GetType() == typeof(FriendTelreto)) {
							return true;
						}
						else {
							return false;
						}
					});
				return gameFriends.Select(fm => fm.UserId).ToList();
			}
		}

		public bool Contains(string id)
		{
			return _fastAccessTable.ContainsKey(id);
		}

		public bool Countable
		{
			set
			{
				countable = value;
			}

			get
			{
				return countable;
			}
		}

		// Sub Classes
		public class WeeklyInfo
		{
			public long							my_score;

			public int							play_point;
			public int							beat_point;

			public Dictionary<string, int>		lastFriendsInfo = new Dictionary<string, int>();

			/// <summary>
			/// The cache holds numbers as double, so each value is cast through double before being
			/// cast to int or long. For example, 1234.0 becomes 1234.
			/// </summary>
			public WeeklyInfo(System.Collections.Hashtable lastWeekCache)
			{
				if (lastWeekCache != null)
				{
					if (lastWeekCache.ContainsKey("played_friends"))
					{
						System.Collections.Hashtable playedFriends	= lastWeekCache["played_friends"] as System.Collections.Hashtable;
						if (lastFriendsInfo != null)
						{
							foreach (var key in playedFriends.Keys)
							{
								var pFriendId = key as string;
								if(pFriendId != null)
								{
									// A non-string key is skipped. A value that is missing or not
									// a double would throw on the cast.
									this.lastFriendsInfo[pFriendId]	= (int)((double)playedFriends[pFriendId]);
								}
							}
						}
					}
					
					if (lastWeekCache.ContainsKey("my_score"))
					{
						this.my_score		= (long)(double)lastWeekCache["my_score"];
					}
					if (lastWeekCache.ContainsKey("play_point"))
					{
						this.play_point		= (int)(double)lastWeekCache["play_point"];
					}
					if (lastWeekCache.ContainsKey("beat_point"))
					{
						this.beat_point		= (int)(double)lastWeekCache["beat_point"];
					}
				}
			}
		}

		private WeeklyInfo _weeklyInfo	= null;
		public WeeklyInfo	UseWeeklyInfo
		{
			get { return _weeklyInfo; }
			set { _weeklyInfo = value; }
		}

		#region abstract members implementation...
		public override void Init ()
		{
			// Api 결과 Delegate 설정
			var apiCache = ApiManager.Instance.Cache;
			// Each handler receives only the keys it registered. Registration happens once here
			// and is undone in OnDestroy.
			apiCache.Register (OnApiFriendsDataChanged, "friends", "friend_hiring_timer_table", "invited_friends", "rivals");
			apiCache.Register (OnMercenarysDataChanged, "mercenaries", "mercenary_hiring_point_table");
			apiCache.Register (OnWeeklyDataChanged,		"weekly_tournament");
			apiCache.Register (OnGameFriendsRefresh, "game_friends", "ask_friends", "request_friends");

			// 카카오 결과 Delegate 설정
			var kakaoCache = KakaoManager.Instance.Cache;
			kakaoCache.Register (OnKakaoFriendsDataChanged, "friends_count", "app_friends_info", "friends_info");

			Debug.Log ("FriendsStorage => Init)");
		}

		public void OnDestroy()
		{
			ApiManager apiInstance = ApiManager.Instance;
			if (apiInstance != null && apiInstance.Cache != null) {
				apiInstance.Cache.Unregister (OnApiFriendsDataChanged);
				apiInstance.Cache.Unregister (OnMercenarysDataChanged);
				apiInstance.Cache.Unregister (OnWeeklyDataChanged);
				apiInstance.Cache.Unregister (OnGameFriendsRefresh);
			}
			KakaoManager kakaoInstance = KakaoManager.Instance;
			if (kakaoInstance != null && kakaoInstance.Cache != null) {
				kakaoInstance.Cache.Unregister (OnKakaoFriendsDataChanged);
			}
		}
		#endregion

		private void Update()
		{
			// The send cooldown countdown pauses while the in-game scene is loaded.
			// _lastUpdatedTime is not touched, so the first tick afterwards takes off the whole
			// paused span.
			if (SceneLoadManager.Instance.IsInGameLoaded) return;

			UpdateFriendsAPSentTimer();

		}

		/// <summary>
		/// Queues a server request to accept a pending game friend. No success callback is passed,
		/// so the lists are rebuilt only when the server's "game_friends", "ask_friends" or
		/// "request_friends" keys change in the API cache.
		/// </summary>
		void CallApiAcceptGameFriend(string userID)
		{
			Hashtable param = new Hashtable ();
			param.Add ("user_id", userID);
			ApiManager.Instance.CallApi ("accept_game_friend", param, null, OnGameFriendsFailed);
		}

		void CallApiRefuseGameFriend(string userID)
		{
			Hashtable param = new Hashtable ();
			param.Add ("user_id", userID);
			ApiManager.Instance.CallApi ("refuse_game_friend", param, null, OnGameFriendsFailed);
		}

		private void OnGameFriendsRefresh (Hashtable previous, Hashtable changed)
		{
			OnGameFriendsResponse (changed);

		}

		/// <summary>
		/// Raises the game friends response event.
		/// </summary>
		/// <param name="datas">Datas.</param>
		private void OnGameFriendsResponse(Hashtable datas)
		{
			if (datas.ContainsKey ("game_friends")) {
				RefreshGameFriends (datas);
			}

			if (datas.ContainsKey ("ask_friends")) {
				RefreshAskFriends (datas);
			}

			if (datas.ContainsKey ("request_friends")) {
				RefreshRequestFriends (datas);
			}

			if (FriendsStorageChanged != null) {
				FriendsStorageChanged ();
			}
		}

		public void RefreshGameFriends(Hashtable datas)
		{
			// 친구 삭제 시나리오: 친구 -> 친구 대기(add_game_friend) -> 친구 삭제(del_game_friend) -> 게임 친구 리프레시(game_friends)
			// 친구 취소: 게임 친구 리프레시시 친구 대기 리스트(ask_friends)에서 삭제
			_appFriendModels.RemoveAll(fm => {
				if (fm.FriendSocialPlatform.GetType() == typeof(FriendTelreto)) {
					DestroyImmediate(fm.gameObject);
					_fastAccessTable.Remove (fm.UserId);
					return true;
				}
				else if (fm.FriendSocialPlatform.GetType() == typeof(FriendKakao)) {
					// 인앱 친구 대비 카카오 친구 처리
					FriendKakao kakaoPlayer = (fm.FriendSocialPlatform as FriendKakao);
					kakaoPlayer.IsTelretoFriend = false;
				}
				return false;
			});

			ArrayList tFriends = datas ["game_friends"] as ArrayList;
			if (tFriends != null) {
				foreach (object rawData in tFriends) {
					Hashtable data = rawData as Hashtable;
					if (data == null)
						continue;
					string userId = data ["user_id"] as string;
					if (_fastAccessTable.ContainsKey (userId)) {
						// 추가: 기존에 있는 카카오 친구 issue
						FriendModel originFriendModel = _fastAccessTable [userId];
						// A user who was only a recommended player becomes a real game friend. The
						// recommend entry is dropped from both the lookup table and the recommend
						// list before the game friend entry is added.
						if (originFriendModel.FriendSocialPlatform.GetType () == typeof(RecommandFriend)) {
							_fastAccessTable.Remove (userId);
							_recommendFriendModels.Remove (originFriendModel);
							Destroy (originFriendModel);

							AddGameFriend(data);
						} else if (originFriendModel.FriendSocialPlatform.GetType () == typeof(FriendKakao)) {
							FriendKakao kakaoFriend = originFriendModel.FriendSocialPlatform as FriendKakao;
							kakaoFriend.IsTelretoFriend = true;
							kakaoFriend.LastGamePlayTime = (double)data["last_game_time"];

							Debug.Log ("Kakao Friends Too:" + userId);
						} else {
							Debug.Log("Aleady have FriendModel(type:" + originFriendModel.FriendSocialPlatform.GetType () + ")");
						}
					}
					else {
						AddGameFriend (data);
					}
				}
				// Any change to game friends invalidates the current random picks.
				ResetRecommendFriendList ();
			}

			// Hiring timers are reapplied because the friend models may have just been recreated.
			RefreshFriendsHiringTimer();
		}

		// API에서 수신된 인앱 게임 친구 추가
		private void AddGameFriend(Hashtable data)
		{
			FriendModel friendModel	= new GameObject("Game FriendModel (" + data["nickname"] + ")").AddComponent<FriendModel>();
			friendModel.FriendSocialPlatform	= new FriendTelreto(data, true);
			friendModel.FriendApi				= new FriendApi(data);
			friendModel.transform.parent = friendParent.transform;

			if (data.ContainsKey("leader"))
			{
				friendModel.Slot				= GenerateSlotModel(friendModel, data["leader"] as Hashtable);
			}

			_appFriendModels.Add(friendModel);

			// 빠른 취득을 위해 테이블에 입력한다.
			this[friendModel.UserId]			= friendModel;
		}

		public void RefreshAskFriends(Hashtable datas)
		{
			// clear current friend ask list
			foreach (FriendModel fm in _askFriendModelTable.Values) {
				DestroyImmediate (fm.gameObject);
			}
			_askFriendModelTable.Clear ();

			// create friend ask list
			ArrayList tFriends = datas ["ask_friends"] as ArrayList;
			if(tFriends != null) {
				foreach (object rawData in tFriends) {
					Hashtable data = rawData as Hashtable;
					if (data == null)
						continue;

					// create new friend model
					FriendModel friendModel	= new GameObject("Ask FriendModel (" + data["nickname"] + ")").AddComponent<FriendModel>();
					friendModel.FriendSocialPlatform	= new FriendTelreto(data, false);
					friendModel.FriendApi				= new FriendApi(data);
					friendModel.transform.parent = friendParent.transform;

					// slot model
					if (data.ContainsKey("leader"))
					{
						friendModel.Slot				= GenerateSlotModel(friendModel, data["leader"] as Hashtable);
					}

					_askFriendModelTable.Add(friendModel.UserId, friendModel);
				}
			}
		}

		public void RefreshRequestFriends(Hashtable datas)
		{
			// clear request friend list
			foreach (FriendModel fm in _requestFriendModels) {
				DestroyImmediate (fm.gameObject);
				_fastAccessTable.Remove (fm.UserId);
			}
			_requestFriendModels.Clear ();

			// create friend ask list
			ArrayList tFriends = datas ["request_friends"] as ArrayList;
			if(tFriends != null) {
				foreach (object rawData in tFriends) {
					Hashtable data = rawData as Hashtable;
					if (data == null)
						continue;

					// create new friend model
					FriendModel friendModel	= new GameObject("Requested FriendModel (" + data["user_id"] + ")").AddComponent<FriendModel>();
					friendModel.FriendSocialPlatform	= new FriendTelreto(data, false);
					friendModel.transform.parent = friendParent.transform;

					// slot model
					if (data.ContainsKey("leader"))
					{
						friendModel.Slot				= GenerateSlotModel(friendModel, data["leader"] as Hashtable);
					}

					_requestFriendModels.Add(friendModel);
					this[friendModel.UserId] = friendModel;
				}
			}

			// A changed incoming-request list can invalidate the current random picks.
			ResetRecommendFriendList ();
		}

		/// <summary>
		/// Raises the game friends faield event.
		/// </summary>
		/// <param name="code">Code.</param>
		/// <param name="msg">Message.</param>
		/// <param name="param">Parameter.</param>
		private void OnGameFriendsFailed (int code, string msg, Hashtable param)
		{
			ErrorHandleUtil.HandleApiError (code, msg, param);
		}

		/// <summary>
		/// 매 프레임 체크하여 ApSentTimer를 갱신한다.
		/// </summary>
		void UpdateFriendsAPSentTimer()
		{
			if(_lastUpdatedTime < 0)
			{
				_lastUpdatedTime = TimeUtil.UnixTimeNow();
			}


			double deltaTime = TimeUtil.UnixTimeNow() - _lastUpdatedTime;
			_lastUpdatedTime = TimeUtil.UnixTimeNow();

			_accTimer += deltaTime;

			// 성능을 고려하여 1초 간격으로 갱신.
			if(_accTimer > 1)
			{
				if(FriendTimerChanged != null) {
					FriendTimerChanged();
				}

				// Only friends that are still waiting are counted down. NotifyChanged fires once,
				// on the tick where a friend becomes sendable again.
				foreach(FriendModel fm in _appFriendModels)
				{
					if(fm.IsValid && !fm.ApSendable){
						fm.ApSentTimer -= _accTimer;
						if(fm.ApSendable){
							fm.NotifyChanged();
						}
					}
				}

				// Leftover time is discarded rather than carried over to the next tick.
				_accTimer = 0;
			}
		}

		private void OnApiFriendsDataChanged (Hashtable previous, Hashtable changed)
		{
			if (changed.ContainsKey("rivals")) {
				RefreshRcommendFriendData();
			}

			// A "rivals"-only change still runs RefreshStorage, but passes false, so the ladder
			// data is not reparsed.
			RefreshStorage (changed.ContainsKey("friends"));

			if (FriendsStorageChanged != null) {
				FriendsStorageChanged ();
			}
		}

		private void OnKakaoFriendsDataChanged (Hashtable previous, Hashtable changed)
		{
			RefreshKakaoFriendsData ();
			// A messaging-platform refresh recreates friend models that carry no API data. Forcing
			// a full reparse reattaches that data. It also lets the removal pass below drop
			// entries the ladder no longer lists.
			RefreshStorage (true);

			if (FriendsStorageChanged != null) {
				FriendsStorageChanged ();
			}
		}
		
		/// <summary>
		/// Raises the weekly data changed event.
		/// </summary>
		/// <param name="previous">Previous.</param>
		/// <param name="changed">Changed.</param>
		private void OnWeeklyDataChanged (Hashtable previous, Hashtable changed)
		{
			bool isWeeklyChanged			= changed.ContainsKey("weekly_tournament");

			RefreshWeeklyData(isWeeklyChanged);
		}

		/// <summary>
		/// 용병, 추천 용병 리턴 맨 데이터를 갱신한다.
		/// </summary>
		/// <param name="previous">Previous.</param>
		/// <param name="changed">Changed.</param>
		private void OnMercenarysDataChanged(Hashtable previous, Hashtable changed)
		{
			// 용병
			if (changed.ContainsKey("mercenaries"))
			{
				RefreshMercenarysData();
			}

			if (changed.ContainsKey("mercenary_hiring_point_table"))
			{
				RefreshMercenaryTimeData();
			}
		}

		/// <summary>
		/// Refreshs the rcommend friend data.
		/// 추천친구는 로드시에만 갱신
		/// </summary>
		private void RefreshRcommendFriendData()
		{
			MemoryKeyValueCache apiCache	= ApiManager.Instance.Cache;
			if(apiCache == null){
				return;
			}

			// Once any recommend models exist, later "rivals" updates are ignored. The list is
			// only rebuilt after it has been emptied elsewhere.
			if (_recommendFriendModels.Count > 0) {
				return;
			}

			ArrayList rivalFriends = apiCache["rivals"] as ArrayList;
			if (rivalFriends == null)
				return;
			
			foreach(object raw in rivalFriends) {
				Hashtable rivalFriendData = raw as Hashtable;
				string rivalId = rivalFriendData ["user_id"] as string;

				// The lookup returns null for unknown ids, and the list never contains null here,
				// so unknown rivals fall through to be created.
				if(_appFriendModels.Contains(this[rivalId]))
					continue;

				// Rivals whose leader has no character hash or character id are skipped entirely.
				if(rivalFriendData.ContainsKey("leader") && IsValidRecommandFriend(rivalFriendData["leader"] as Hashtable)){
					FriendModel friendModel	= new GameObject("Recommend FriendModel (" + rivalFriendData["user_id"] + ")").AddComponent<FriendModel>();
					friendModel.FriendSocialPlatform	= new RecommandFriend(rivalFriendData);
					friendModel.FriendApi				= new FriendApi(rivalFriendData);
					friendModel.transform.parent = friendParent.transform;

					friendModel.Slot					= GenerateSlotModel(friendModel, rivalFriendData["leader"] as Hashtable);
					_recommendFriendModels.Add(friendModel);

					// 빠른 접근 취득을 위해 테이블에 입력한다.
					this[friendModel.UserId]			= friendModel;
				}
			}

			ResetRecommendFriendList ();
		}

		/// <summary>
		/// 리턴맨 인포 갱신 시 무의미한 리턴맨(서버 시점이슈)제외
		/// </summary>
		/// <returns><c>true</c>, if valid recommand friend was ised, <c>false</c> otherwise.</returns>
		/// <param name="leaderData">Leader data.</param>
		private bool IsValidRecommandFriend(Hashtable leaderData)
		{
			Hashtable charData = leaderData["character"] as Hashtable;
			if(charData == null){
				return false;
			}
			string charId = charData["id"] as string;
			if (string.IsNullOrEmpty (charId)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Refreshs the weekly data.
		/// </summary>
		/// <param name="isWeeklyChanged">If set to <c>true</c> is weekly changed.</param>
		private void RefreshWeeklyData(bool isWeeklyChanged)
		{
			if(isWeeklyChanged) {
				MemoryKeyValueCache apiCache		= ApiManager.Instance.Cache;
				if(apiCache != null){
					Hashtable weeklyCache			= apiCache["weekly_tournament"] as Hashtable;
					if(weeklyCache != null){
						_weeklyInfo					= new WeeklyInfo(weeklyCache);

						var lastFriendsInfo			= _weeklyInfo.lastFriendsInfo;

						if(lastFriendsInfo != null){
							// 주간에 지난 친구들의 점수 갱신.
							foreach(FriendModel fm in _appFriendModels){
								if (fm.FriendApi == null) continue;
								
								string userId	= fm.UserId;
								long lastScore	= 0;

								if(lastFriendsInfo != null && lastFriendsInfo.ContainsKey(userId))
								{
									lastScore	= lastFriendsInfo[userId];
								}

								fm.FriendApi.LastScore	= lastScore;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 협동/용병/전투/우정 점수를 갱신한다.
		/// </summary>
		private void RefreshMercenarysData()
		{
			// API Cache 에 접근 하여 새로운 데이터를 취득한다.
			MemoryKeyValueCache apiCache	= ApiManager.Instance.Cache;

			// 용병은 매번 지운다.
			_appFriendModels.RemoveAll(fm => {
				if (fm.IsNpc) {
					DestroyImmediate(fm.gameObject);
					_fastAccessTable.Remove (fm.UserId);
					return true;
				}
				return false;
			});

			if(apiCache == null){
				return;
			}

			// NPC 용병 추가
			string mercenaryId = LocalizationManager.Instance.GetNPCRank();

			FriendInAppNpc friendNpc	= new FriendInAppNpc(mercenaryId);

			FriendModel npcFriendModel	= new GameObject("Npc FriendModel (" + friendNpc.UserId + ")").AddComponent<FriendModel>();
			npcFriendModel.transform.parent = friendParent.transform;
			npcFriendModel.FriendSocialPlatform		= friendNpc;

			npcFriendModel.Slot			= ResourceManager.Instance.LoadInstructorSlotHeroModel(mercenaryId);
			npcFriendModel.Slot.transform.parent = npcFriendModel.transform;

			// A fixed score of -4.0 is given to the built-in NPC. It puts that NPC below any
			// friend with a non-negative score in the score sort.
			npcFriendModel.FriendApi				= new FriendApi(
				new Hashtable() {
					{ "user_id", friendNpc.UserId },
					{ "score", -4.0 },
					{ "message_allow", false }
				}
			);

			_appFriendModels.Add(npcFriendModel);

			// 빠른 접근을 위해 테이블에 입력.
			this[npcFriendModel.UserId]			= npcFriendModel;

			// 실제 용병
			ArrayList mercenaries		= apiCache["mercenaries"] as ArrayList;
			if(mercenaries == null){
				return;
			}
			
			foreach(object rawData in mercenaries)
			{
				Hashtable mercenary = rawData as Hashtable;
				
				// Friends
				FriendModel friendModel	= new GameObject("Npc FriendModel (" + mercenary["mercenary_id"] + ")").AddComponent<FriendModel>();
				friendModel.FriendSocialPlatform	= new FriendNpc(mercenary);
				friendModel.FriendApi				= new FriendApi(mercenary, friendModel.IsNpc);
				friendModel.transform.parent = friendParent.transform;

				// Slot Model.
				if (mercenary.ContainsKey("leader"))
				{
					friendModel.Slot				= GenerateSlotModel(friendModel, mercenary["leader"] as Hashtable);
				}

				_appFriendModels.Add(friendModel);
				
				this[friendModel.UserId]			= friendModel;
			}
		}

		private void RefreshMercenaryTimeData()
		{
			MemoryKeyValueCache apiCache	= ApiManager.Instance.Cache;
			if(apiCache == null){
				return;
			}

			Hashtable timerTable	= apiCache["mercenary_hiring_point_table"] as Hashtable;
			if(timerTable == null){
				return;
			}
			
			foreach(FriendModel fm in _appFriendModels)
			{
				if(fm.FriendApi == null) continue;
				
				string userId	= fm.UserId;
				
				if(!timerTable.ContainsKey(userId)){
					continue;
				}
				fm.PresentPointTime = (double)timerTable[userId];
			}
		}

		// API가 아닌 카카오 서버에서 직접 취득한 카카오 친구 정보 파싱
		private void RefreshKakaoFriendsData()
		{
			MemoryKeyValueCache kakaoCache = KakaoManager.Instance.Cache;

			// 초대가능한 카카오 친구 리프레시(초대 가능 카운트 리프레시 및 초대 버튼 갱신)
			_kakaoOnlyFriendModels.RemoveAll(fm => {
				DestroyImmediate(fm.gameObject);
				return true;
			});

			ArrayList friendDataList = kakaoCache["friends_info"] as ArrayList;
			if (friendDataList != null) {
				foreach (object rawData in friendDataList) {
					Hashtable data = rawData as Hashtable;

					// create new friend model
					FriendKakao kakaoPlayer = new FriendKakao(data, false);
					FriendModel friendModel = new GameObject("FriendModel (" + data["nickname"] + ")").AddComponent<FriendModel>();
					friendModel.transform.parent = friendParent.transform;
					friendModel.FriendSocialPlatform = kakaoPlayer;
					_kakaoOnlyFriendModels.Add(friendModel);
					this[friendModel.UserId] = friendModel;
				}
			}

			// 모집 가능한 카카오 친구 정보 리프레시(도움받기)
			_appFriendModels.RemoveAll(fm => {
				if(fm.IsNpc){
					return false;
				}

				if (fm.FriendSocialPlatform.GetType () != typeof(FriendKakao))
					return false;
				
				DestroyImmediate(fm.gameObject);
				_fastAccessTable.Remove (fm.UserId);
				return true;
			});
			
			ArrayList friendGameUserDataList = kakaoCache["app_friends_info"] as ArrayList;
			if (friendGameUserDataList != null) {
				foreach (object rawData in friendGameUserDataList) {
					Hashtable data = rawData as Hashtable;

					string userId = data ["user_id"] as string;
					if (_fastAccessTable.ContainsKey (userId)) {
						FriendModel originFriendModel = _fastAccessTable [userId];
						// A user already known as a game-platform friend is replaced by the
						// platform entry. The old model is unlisted but its GameObject is not
						// destroyed here.
						if (originFriendModel.FriendSocialPlatform.GetType () == typeof(FriendTelreto)) {
							_appFriendModels.Remove (originFriendModel);
							_fastAccessTable.Remove (userId);
						}

					}
					FriendKakao kakaoPlayer = new FriendKakao(data, true);
					FriendModel friendModel = new GameObject("App FriendModel (" + data["nickname"] + ")").AddComponent<FriendModel>();
					friendModel.transform.parent = friendParent.transform;
					friendModel.FriendSocialPlatform = kakaoPlayer;
					_appFriendModels.Add(friendModel);
					this[friendModel.UserId] = friendModel;
				}

			}
		}

		// 새로운 데이터를 갱신한다.
		private void RefreshStorage(bool isApiFriendsChanged)
		{
			MemoryKeyValueCache apiCache	= ApiManager.Instance.Cache;

			#region 친구 리스트 갱신
			// friends(레더보드) - 앱 친구 정보(stats, personality, activity)
			// weekly(주간 레더보드) - stats
			// 서버에서 보장못하므로 업데이트 시마다 반복 검색으로 데이터 매치.
			if(isApiFriendsChanged)
			{
				ArrayList friends				= apiCache["friends"] as ArrayList;
				ArrayList gameFriends			= apiCache["game_friends"] as ArrayList;

				if(friends != null)
				{
					// 친구들의 데이터를 갱신한다.
					foreach(object bar in friends)
					{
						Hashtable barData		= bar as Hashtable;
						
						FriendApi barParsed		= new FriendApi(barData);
						FriendModel foundModel	= this[barParsed.UserId];
						if (foundModel != null && barData.ContainsKey ("leader")) {
							foundModel.Slot = GenerateSlotModel (foundModel, barData ["leader"] as Hashtable);
						}

						// Ladder entries whose ids are not in the table are ignored. Only friends
						// that already exist get new API data.
						if(foundModel != null) {
							foundModel.FriendApi	= barParsed;
						}
					}
				}

				if (gameFriends != null)
				{
					// 게임 친구들의 데이터를 갱신한다.
					foreach(object bar in gameFriends)
					{
						Hashtable barData		= bar as Hashtable;
						
						FriendApi barParsed		= new FriendApi(barData);
						// A game friend not yet known is created here, with API data but no slot
						// until the "leader" check below.
						if(this[barParsed.UserId] == null)
						{
							FriendModel friendModel	= new GameObject("Game FriendModel (" + barData["nickname"] + ")").AddComponent<FriendModel>();
							friendModel.FriendSocialPlatform	= new FriendTelreto(barData, true);
							friendModel.FriendApi				= new FriendApi(barData);
							friendModel.transform.parent = friendParent.transform;

							_appFriendModels.Add(friendModel);
							
							this[friendModel.UserId]			= friendModel;
						}
						FriendModel foundModel	= this[barParsed.UserId];
						if (barData.ContainsKey ("leader")) {
							foundModel.Slot = GenerateSlotModel (foundModel, barData ["leader"] as Hashtable);
						}

						if(foundModel != null) {
							foundModel.FriendApi	= barParsed;
						}
					}
				}

				// 친구가 삭제된 경우
				if (friends != null)
				{
					// After the reparse, any app friend that never received API data is treated as
					// removed. This includes platform-only friends absent from the ladder.
					_appFriendModels.RemoveAll(fm => {
						if(fm.FriendApi == null) {
							DestroyImmediate(fm.gameObject);
							_fastAccessTable.Remove (fm.UserId);
							return true;
						}
						return false;
					});

					// 배틀 점수로만 정렬.
					_appFriendModels.Sort(delegate(FriendModel f1, FriendModel f2) {
						if(f2.Score == f1.Score)
						{
							return string.Compare(f2.UserId, f1.UserId);
						}

						return f2.Score.CompareTo(f1.Score);
					});
				}
			}

			// 시간 갱신
			RefreshFriendsHiringTimer();

			// 초대 횟수
			ArrayList invitedFriends		= apiCache["invited_friends"] as ArrayList;
			if(invitedFriends != null)
			{
				// The count is the number of raw entries, including duplicates. The HashSet below
				// deduplicates only for the IsInvited flag.
				_invitedCount	= invitedFriends.Count;
				HashSet<string> invitedFriendIds	= new HashSet<string>();

				foreach(object obj in invitedFriends)
				{
					invitedFriendIds.Add(obj as string);
				}

				foreach(var fm in _kakaoOnlyFriendModels)
				{
					fm.IsInvited = invitedFriendIds.Contains(fm.UserId);
				}
			}
			#endregion
		}

		/// <summary>
		/// 캐시에서 친구들의 emoticon 전송 가능 타이머를 가져온다.
		/// </summary>
		private void RefreshFriendsHiringTimer()
		{
			MemoryKeyValueCache apiCache	= ApiManager.Instance.Cache;
			
			Hashtable timerTable	= apiCache["friend_hiring_timer_table"] as Hashtable;
			if(timerTable != null)
			{
				foreach(FriendModel fm in _appFriendModels)
				{
					if(fm.FriendApi == null) continue;
					
					string userId	= fm.UserId;
					// Friends with no entry in the timer table are reset to 0, which makes them
					// sendable.
					double time		= 0;
					
					if(timerTable != null && timerTable.ContainsKey(userId))
					{
						time		= (double)timerTable[userId];
					}

					fm.FriendApi.ApSentTimer		= time;
				}
			}
		}

		/// <summary>
		/// Generates the slot model.
		/// </summary>
		/// <returns>The slot model.</returns>
		/// <param name="leader">Leader.</param>
		private SlotModel GenerateSlotModel(FriendModel friendModel, Hashtable leader)
		{
			GameObject actorGO			= new GameObject("ActorModel");
			ActorModel actorModel		= actorGO.AddComponent<ActorModel>();
			if (actorModel != null)
			{
				actorModel.Init(leader["character"] as Hashtable);
			}

			// Weapon Model
			GameObject weaponGO			= new GameObject("WeaponModel");
			WeaponModel weaponModel		= weaponGO.AddComponent<WeaponModel>();
			if (weaponModel != null)
			{
				Hashtable weapon		= leader["weapon"] as Hashtable;

				// With no weapon data, the weapon model is taken from the empty hero template. It
				// is detached from that template so it survives the template's destruction.
				if(weapon == null)  {
					DestroyImmediate(weaponModel.gameObject);

					SlotModel emptyModel	= ResourceManager.Instance.LoadEmptySlotHeroModel ();
					weaponModel				= emptyModel.WeaponModel;
					weaponModel.transform.parent	= null;
					DestroyImmediate(emptyModel.gameObject);
				}
				else {
					weaponModel.Init(weapon);
				}
			}

			// Slot Model
			GameObject slotGO			= new GameObject("SlotModel");
			// The slot is parented under the friend's GameObject, so destroying the friend also
			// destroys its slot, actor and weapon.
			slotGO.transform.parent = friendModel.transform;
			SlotModel slotModel			= slotGO.AddComponent<SlotModel>();
			slotModel.ActorModel		= actorModel;
			slotModel.ActorModel.transform.parent = slotModel.transform;
			slotModel.WeaponModel		= weaponModel;
			slotModel.WeaponModel.transform.parent = slotModel.transform;

			return slotModel;
		}

		/// <summary>
		/// 인덱스로 친구 리스트에 접근.
		/// </summary>
		/// <returns>The slot with index.</returns>
		/// <param name="index">Index.</param>
		public FriendModel GetSlotWithIndex(int index, List<FriendModel> m)
		{
			if(m != null)
			{
				// Only the upper bound is checked. A negative index would throw.
				if (index < m.Count)
				{
					return m[index];
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 무조건 onchange 이벤트 발생.
		/// </summary>
		public void ForceInvoke( )
		{
			if(FriendsStorageChanged != null) {
				FriendsStorageChanged();
			}
		}

		public void ForceSort()
		{
			// 갱신 된 데이터를 기반으로 친구 목록을 갱신한다.
			// UI(Mediator)에게 변경을 알려서 적용되도록 갱신한다.

			if (FriendsSort != null) {
				FriendsSort ();
			}
		}

		/// <summary>
		/// Gets the index by friend identifier.
		/// </summary>
		/// <returns>The index by friend identifier.</returns>
		/// <param name="id">Identifier.</param>
		public int GetIndexByFriendId(string id)
		{
			// Returns -1 when the id is not among the app friends.
			return _appFriendModels.FindIndex(fm => fm.UserId == id);
		}

		/// <summary>
		/// 카카오 친구를 모두 초대했을 경우 주간 랭킹 점수를 초기화하기 위함.
		/// </summary>
		public void ResetScores()
		{
			foreach(FriendModel fm in _appFriendModels)
			{
				// Assumes every app friend has FriendApi set. Friends created only from platform
				// data have none at creation.
				fm.FriendApi.Score	= 0;
			}
			
			ForceInvoke();
		}

		/// <summary>
		/// 랜덤한 친구 리스트 3명 생성
		/// </summary>
		public void MakeRecommendFriendList()
		{
			// Filters the rival list to candidates that have a usable slot, actor id and nickname.
			// It excludes current app friends and users already in the incoming request list.
			List<FriendModel> recommendList = _recommendFriendModels.FindAll(fm => {
				if(fm.Slot == null){
					Debug.Log("Invalid recommend Friend(Empty Slot:" + fm.UserId+")");
					return false;
				}

				if(fm.Slot.ActorModel == null){
					Debug.Log("Invalid recommend Friend(Empty Actor:" + fm.UserId+")");
					return false;
				}

				if(string.IsNullOrEmpty(fm.Slot.ActorModel.Id)){
					Debug.Log("Invalid recommend Friend(Empty Actor Id:" + fm.UserId+")");
					return false;
				}

				if(string.IsNullOrEmpty(fm.Nickname)){
					Debug.Log("Invalid recommend Friend(Empty Nickname:" + fm.UserId+")");
					return false;
				}

				// NPC 리턴맨을 받았으나 유저가 이미 친구일 때
				if(ModelManager.Instance.FriendsStorage.AppFriendIds.Contains(fm.UserId)){
					Debug.Log("Invalid recommend Friend(Aleady friend:" + fm.UserId+")");
					return false;
				}

				// 이미 대기 중인 리턴맨인 경우.
				List<FriendModel> matchingList = _requestFriendModels.FindAll(rm => {
					if (rm.UserId == fm.UserId)
						return true;
					return false;
				});

				if(matchingList.Count != 0) {
					Debug.Log("Invalid recommend Friend(Requested friend:" + fm.UserId+")");
					return false;
				}

				// Candidates with a Score of exactly 0 are dropped silently, with no log line,
				// unlike the other checks above.
				if(fm.Score == 0) {
					return false;
				}

				return true;
			});

			// Only the id list is cleared here. SelectedRecommendFriends keeps its old entries
			// unless ResetRecommendFriendList ran first, so calling this twice in a row appends a
			// second set of picks.
			_selectedRecommendFriendIds.Clear ();

			if(CommonUtil.IsActiveRecommandFriend()) {
				// Nothing is chosen while recommendations are switched off, but the ids above are
				// still cleared.
				int count = Mathf.Min(3, recommendList.Count);
				for (int i = 0; i < count; i++)
				{
					// Picks without replacement. Removing the chosen entry shrinks the range for
					// the next draw.
					int r		= UnityEngine.Random.Range(0, recommendList.Count);
					SelectedRecommendFriends.Add(recommendList[r]);

					_selectedRecommendFriendIds.Add (recommendList [r].UserId);

					recommendList.RemoveAt(r);
				}

				SelectedRecommendFriends.Sort (Sorters.FriendSorters.SortByRank);
			}
		}

		/// <summary>
		/// 리턴맨 갱신
		/// </summary>
		public void ResetRecommendFriendList() {
			SelectedRecommendFriends.Clear();
		}

		/// <summary>
		/// Gets the friend identifier array by score range.
		/// </summary>
		/// <returns>The friend identifier array by score range.</returns>
		/// <param name="startScore">Start score.</param>
		/// <param name="endScore">End score.</param>
		public ArrayList GetFriendIdArrayByScoreRange(long startScore, long endScore) 
		{
			// 시작 점수와 끝 점수에 해당하는 인앱 친구들 순위 탐색 결과.
			List<FriendModel> matchedFriends = _appFriendModels.FindAll( fm => {
				// The range includes startScore and excludes endScore. For example, 100–200
				// matches 100 and 199 but not 200.
				if(startScore <= fm.Score && fm.Score < endScore) {
					return true;
				}
				return false;
			});

			if(matchedFriends.Count != 0) {
				ArrayList friendsIdList = new ArrayList ();

				foreach(FriendModel fm in matchedFriends) {
					friendsIdList.Add (fm.UserId);
				}
				return friendsIdList;
			}

			// An empty match returns null, not an empty list, so callers must check for null.
			return null;
		}
    }
}
