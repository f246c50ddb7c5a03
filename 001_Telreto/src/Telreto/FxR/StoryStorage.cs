/*
 * Builds the story list as StoryModel components and keeps their state in step with the API cache.
 * Init reads the stored list hash and registers handlers: "stories" rebuilds the models,
 * "story_hash" records the server hash, and the unlock, clear, play and date keys update flags and
 * the clock. "story_reward" fills three reward lists. CheckRefreshStoryListAndInfo compares the
 * server and stored hashes; on a mismatch it refetches the list, saves it to a file with the hash
 * and then fetches story info. Selection, restriction and penalty queries all read
 * SelectedStoryModel.
 */
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
	public class StoryStorage : StorageBase
	{
		const string STORY_LIST_CACHE_PATH = "story_list.json.txt";
		[SerializeField] private GameObject storyParent;
		[SerializeField] private List<StoryModel> storyModels = new List<StoryModel>();
		[SerializeField] private List<StoryModel.RewardItem> lastRewardedItems = new List<StoryModel.RewardItem>();
		[SerializeField] private List<StoryModel.RewardItem> lastOpenedRewardedItems = new List<StoryModel.RewardItem>();
		[SerializeField] private List<StoryModel.RewardItem> lastClosedRewardedItems = new List<StoryModel.RewardItem>();
		[SerializeField] private double storyServerDate;

		/// <summary>
		/// Story clock: currentStoryDate starts from the last server date and advances in Update by
		/// elapsed wall-clock seconds. A lastUpdatedTime of -1 means the next tick only records a
		/// reference time.
		/// </summary>
		private double lastUpdatedTime;
		private double currentStoryDate;

		public List<StoryModel> StoryModels { get { return storyModels; } }
		public List<StoryModel.RewardItem> LastRewardedItems { get { return lastRewardedItems; } }
		public List<StoryModel.RewardItem> LastOpenedRewardedItems { get { return lastOpenedRewardedItems; } }
		public List<StoryModel.RewardItem> LastClosedRewardedItems { get { return lastClosedRewardedItems; } }

		public string ServerStoryHashCode { get; private set; }
		public string CachedStoryHashCode { get; private set; }

		public StoryModel SelectedStoryModel { get; private set; }
		public double CurrentStoryDate { get { return currentStoryDate; } }

		public event Action<StoryModel> SelectedStoryChanged;

		public override void Init()
		{
			base.Init();

			// This key is written in SaveStoryHashCode, and both places must use the same string.
			CachedStoryHashCode = FxRPlayerPrefs.GetString("stroy_hash_code");
			ApiManager.Instance.Cache.Register(this.OnApiStoriesChange, new string[1] { "stories" });
			ApiManager.Instance.Cache.Register(this.OnApiStoryRewardChange, new string[1] { "story_reward" });
			ApiManager.Instance.Cache.Register(this.OnApiStoryHachCodeChange, new string[1] { "story_hash" });
			// One handler serves four keys and checks which of them the change table carries.
			ApiManager.Instance.Cache.Register(this.OnApiStoryInfoChange, new string[4] { "story_unlock", "story_clear", "story_server_date", "story_play" });

			currentStoryDate = -1;
			lastUpdatedTime = -1;

			Debug.Log("StoryStorage => Init)");
		}

		public void OnDestroy()
		{
			var cache = ApiManager.Instance.Cache;
			cache.Unregister(OnApiStoriesChange);
			cache.Unregister(OnApiStoryRewardChange);
			cache.Unregister(OnApiStoryHachCodeChange);
			cache.Unregister(OnApiStoryInfoChange);
		}

		public void CheckRefreshStoryListAndInfo(Action onSucceed)
		{
			// Equal hashes mean the saved list is current, so the callback runs at once without
			// any request.
			if(ServerStoryHashCode == CachedStoryHashCode) {
				if (onSucceed != null) onSucceed();
			} else {
				ForceRefreshStoryListAndInfo(onSucceed);
			}
		}

		/// <summary>
		/// Chains three requests in order: fever data, then story_list, then story_info. Each
		/// loading popup is shown after its request is issued and closed inside the next callback,
		/// and onSucceed runs only after story_info returns. The list is saved under the server
		/// hash current when the reply arrives.
		/// </summary>
		public void ForceRefreshStoryListAndInfo(Action onSucceed)
		{
			FeverManager.Instance.ForceRequestFeverData(() => {
				ApiManager.Instance.CallApi("story_list", null, delegate (Hashtable data) {
					SaveStoryHashCode(ServerStoryHashCode, data);
					GUIController.Instance.CloseEntityAllOverlayPanels();

					ApiManager.Instance.CallApi("story_info", null, delegate (Hashtable infoData) {
						GUIController.Instance.CloseEntityAllOverlayPanels();
						if (onSucceed != null) onSucceed();
					} , null);
					PopupUtil.ShowLoadingOverlayPopupTextKey("Login.StoryList");
				}, null);
				PopupUtil.ShowLoadingOverlayPopupTextKey("Login.StoryList");
			}, null);
		}

		/// <summary>
		/// The hash is stored only when the file write succeeds, so a failed save leaves the stored
		/// hash unchanged and the next check fetches again.
		/// </summary>
		public void SaveStoryHashCode(string hashCode, Hashtable storyData)
		{
			if(FileCacheUtil.SaveObjectToFile(STORY_LIST_CACHE_PATH, storyData)) {
				FxRPlayerPrefs.SetString("stroy_hash_code", hashCode);
				CachedStoryHashCode = hashCode;
			}
		}

		/// <summary>
		/// Every present list rewrites the flag on every model, so a model whose Id is absent from
		/// story_unlock becomes locked. Flags only reach models that already exist in storyModels.
		/// </summary>
		private void OnApiStoryInfoChange(Hashtable previous, Hashtable changed)
		{
			if(changed.ContainsKey("story_unlock")) {
				var list = changed["story_unlock"] as ArrayList;
				foreach(var model in storyModels) {
					model.SetUnlocked(list.Contains(model.Id));
				}
			}
			if (changed.ContainsKey("story_clear")) {
				var list = changed["story_clear"] as ArrayList;
				foreach (var model in storyModels) {
					model.SetCleared(list.Contains(model.Id));
				}
			}
			if (changed.ContainsKey("story_play")) {
				var list = changed["story_play"] as ArrayList;
				foreach (var model in storyModels) {
					model.SetPlayed(list.Contains(model.Id));
				}
			}
			// Resetting lastUpdatedTime keeps time that passed before this date arrived from being
			// added on the next tick.
			if(changed.ContainsKey("story_server_date")) {
				storyServerDate = (double)changed["story_server_date"];
				currentStoryDate = storyServerDate;
				lastUpdatedTime = -1;
			}
		}

		/// <summary>
		/// Replays the saved list through the same handler as live data, passing the table as both
		/// previous and changed. Returns false when the file yields nothing or is not a JSON
		/// object.
		/// </summary>
		public bool LoadStoryFromLocalCache()
		{
			var data = FileCacheUtil.LoadJsonFile(STORY_LIST_CACHE_PATH);

			if(data != null) {
				var storyData = data as Hashtable;
				if(storyData != null) {
					OnApiStoriesChange(storyData, storyData);
					return true;
				}
			}
			return false;
		}

		private void Update()
		{
			UpdateStoryTime();
		}

		/// <summary>
		/// Example: a server date of 1000 arrives. The next tick, at Unix time 5000, only records
		/// 5000. A tick at 5002 then adds 2, giving 1002.
		/// </summary>
		private void UpdateStoryTime()
		{
			var unixTimeNow = TimeUtil.UnixTimeNow();
			if(lastUpdatedTime < 0) {
				lastUpdatedTime = unixTimeNow;
			} else {
				var diffTime = unixTimeNow - lastUpdatedTime;
				currentStoryDate += diffTime;
				lastUpdatedTime = unixTimeNow;
			}
		}

		public void RefreshSelect()
		{
			if (SelectedStoryChanged != null) {
				SelectedStoryChanged(SelectedStoryModel);
			}
		}
		/// <summary>
		/// Selecting the current id again returns without raising the event; RefreshSelect raises
		/// it regardless. An unknown id selects null and still raises the event, with null.
		/// </summary>
		public void SetSelectdStoryModelById(string storyId)
		{
			if (SelectedStoryModel != null && SelectedStoryModel.Id == storyId)
				return;

			SelectedStoryModel = storyModels.Find((m) => { return m.Id == storyId; });

			if (SelectedStoryChanged != null) {
				SelectedStoryChanged(SelectedStoryModel);
			}
		}

		public bool IsActiveRestrictionType(IngameRestrictionType type)
	    {
			if (SelectedStoryModel != null && SelectedStoryModel.RestrictionType == type) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Requires both a matching restriction type and the value in RestrictionValues; the first
		/// check also covers the case of no selection.
		/// </summary>
		public bool IsActiveRestrictionType(IngameRestrictionType type, string value)
	    {
			if(IsActiveRestrictionType(type) && SelectedStoryModel.RestrictionValues.Contains(value)) {
				return true;
			}
			return false;
		}

		public bool IsActivePenaltyType(QuestObjectiveType type)
		{
			if (SelectedStoryModel != null && SelectedStoryModel.PenaltyType == type) {
				return true;
			}
			return false;
		}

		public bool IsActiveClearType(QuestObjectiveType type)
		{
			if (SelectedStoryModel != null && SelectedStoryModel.ClearType == type) {
				return true;
			}
			return false;
		}

		private void OnApiStoryHachCodeChange(Hashtable previous, Hashtable changed)
		{
			if(changed.ContainsKey("story_hash")) {
				ServerStoryHashCode = changed["story_hash"] as string;
			}
		}

		/// <summary>
		/// A change without "stories" leaves the current models alone. Otherwise every child of
		/// storyParent is destroyed, and one GameObject with a StoryModel is created per entry and
		/// named by its Id. Hashtable enumeration has no set order, so the list is then sorted by
		/// Order. List.Sort is not stable, so stories sharing an Order may come out in any order.
		/// </summary>
		private void OnApiStoriesChange(Hashtable previous, Hashtable changed)
		{
			if(changed.ContainsKey("stories")) {
				storyModels.Clear();
				ClearItem(storyParent.transform);

				var dic = changed["stories"] as Hashtable;
				foreach (var key in dic.Keys) {
					var item = dic[key] as Hashtable;

					GameObject go = new GameObject();
					var model = go.AddComponent<StoryModel>();
					model.Init(item);

					go.transform.parent = storyParent.transform;
					go.name = model.Id;
					storyModels.Add(model);
				}
				storyModels.Sort(new Comparison<StoryModel>(
					(StoryModel lh, StoryModel rh) =>
					{
						return lh.Order.CompareTo(rh.Order);
					}
				));
			}
		}

		/// <summary>
		/// All three lists are rebuilt together. Each reward goes into lastRewardedItems and into
		/// either the opened list (opened equal to 1) or the closed list, and each list gets its
		/// own RewardItem instance. The "id" value is both the first argument and the key for the
		/// skin name lookup.
		/// </summary>
		private void OnApiStoryRewardChange(Hashtable previous, Hashtable changed)
		{
			if(changed.ContainsKey("story_reward")) {
				lastRewardedItems.Clear();
				lastOpenedRewardedItems.Clear();
				lastClosedRewardedItems.Clear();

				var reward = changed["story_reward"] as ArrayList;
				foreach(var _item in reward) {
					var item = _item as Hashtable;

					string type = item["id"] as string;
					string award = item["type"] as string;
					int amount = (int)(double)item["amount"];
					double opened = (double)item["opened"];
					string name = ModelManager.Instance.LocalDataStorage.GetSkinNameById(type);
					if(opened == 1) {
						lastOpenedRewardedItems.Add(new StoryModel.RewardItem(type, award, amount, name));
					} else  {
						lastClosedRewardedItems.Add(new StoryModel.RewardItem(type, award, amount, name));
					}
					lastRewardedItems.Add(new StoryModel.RewardItem(type, award, amount, name));
				}
			}
		}
	}
}
