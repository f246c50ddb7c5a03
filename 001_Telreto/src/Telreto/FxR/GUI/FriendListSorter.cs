/*
 * Keeps the friend lists ordered by the option chosen in a dropdown popup. InitSortList fills the
 * dropdown with localized labels and restores the stored choice into savedId. OnSelectionChange
 * stores a new choice in player prefs and re-sorts. SortList is also subscribed to the storage's
 * FriendsSort event, so the storage can trigger a re-sort with the current savedId. Both the app
 * friend list and the selected recommended friends are sorted in place, and Countable is set to
 * true only for the score order.
 */
namespace Telreto.FxR.GUI {
	using UnityEngine;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Telreto.FxR;
	using Telreto.FxR.Util;
	
	public class FriendListSorter : ControllerBase
	{
		// 정렬 방식에 대한 열거 타입
		private enum SortBy
		{
			CharacterRankUp = 0,
			Score = 1,
			AttackUp = 2,
			CooltimeUp = 3,
			ByName = 4,
			LastGamePlayTime = 5
		}
		
		[SerializeField] private UIPopupList2 popup = null;
		[SerializeField] private UILabel2 selectedLabel = null;
		[SerializeField] private UISprite downMark = null;
		
		// Sort 방식에 대한 상태를 저장하는 변수
		private int savedId;
		
		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);
			
			if(ModelManager.Instance.FriendsStorage != null)
			{
				ModelManager.Instance.FriendsStorage.FriendsSort += SortList;
				// True only when the saved order is Score (value 1), the same as SortList sets for
				// that case.
				ModelManager.Instance.FriendsStorage.Countable = (1 == savedId);
			}
			
			if(popup != null)
			{
				// Opening and folding each rotate the arrow by 180 degrees, so it flips on open
				// and flips back on fold.
				popup.onDropdownClicked = delegate()
				{
					downMark.transform.Rotate(new Vector3(0, 0, 180));
				};
				
				popup.onDropdownFolded = delegate()
				{
					downMark.transform.Rotate(new Vector3(0, 0, 180));
				};
			}
		}
		
		protected override void OnDestroy()
		{
			if(ModelManager.Instance.FriendsStorage != null)
			{
				ModelManager.Instance.FriendsStorage.FriendsSort -= SortList;
			}
			
			if(popup != null)
			{
				popup.onDropdownClicked = null;
				popup.onDropdownFolded = null;
			}
		}
		
		public void OnSelectionChange()
		{
			savedId = popup.selectedId;
			FxRPlayerPrefs.SetInt("friends_sort_by", this.savedId);
			
			// 리스트 정렬 수행
			SortList();
			
			if(ModelManager.Instance.FriendsStorage != null)
			{
				ModelManager.Instance.FriendsStorage.ForceSort();
			}
		}
		
		public void SortList()
		{
			FriendsStorage friendStorage = ModelManager.Instance.FriendsStorage;
			
			List<FriendModel> friendModels = friendStorage.AppFriends;
			List<FriendModel> selectedFriendModels = friendStorage.SelectedRecommendFriends;
			
			// A value outside 0 to 5 matches no case: neither list is sorted and Countable keeps
			// its previous value.
			switch(savedId)
			{
			case (int)SortBy.Score:
				selectedFriendModels.Sort(Sorters.FriendSorters.SortByScore);
				friendModels.Sort(Sorters.FriendSorters.SortByScore);
				
				// 스코어만 값이 표기되도록 변경
				friendStorage.Countable = true;
				break;
			case (int)SortBy.AttackUp:
				selectedFriendModels.Sort(Sorters.FriendSorters.SortByAttack);
				friendModels.Sort(Sorters.FriendSorters.SortByAttack);
				
				friendStorage.Countable = false;
				break;
			case (int)SortBy.CooltimeUp:
				selectedFriendModels.Sort(Sorters.FriendSorters.SortBySpeed);
				friendModels.Sort(Sorters.FriendSorters.SortBySpeed);
				
				friendStorage.Countable = false;
				break;
			case (int)SortBy.CharacterRankUp:
				selectedFriendModels.Sort(Sorters.FriendSorters.SortByRank);
				friendModels.Sort(Sorters.FriendSorters.SortByRank);

				friendStorage.Countable = false;
				break;
			case (int)SortBy.ByName:
				selectedFriendModels.Sort(Sorters.FriendSorters.SortByName);
				friendModels.Sort(Sorters.FriendSorters.SortByName);

				friendStorage.Countable = false;
				break;
			case (int)SortBy.LastGamePlayTime:
				selectedFriendModels.Sort(Sorters.FriendSorters.SortByRank);
				friendModels.Sort(Sorters.FriendSorters.SortByLastGamePlayTime);

				friendStorage.Countable = false;
				break;
			}
		}
		
		public void InitSortList()
		{
			// 마지막으로 선택된 정렬 방식을 가져온다.
			int preferedSortBy = FxRPlayerPrefs.GetInt("friends_sort_by");
			
			// 열거 값을 Hashtable로 변환
			selectedLabel.text = TextManager.Instance["Party.ListOverlayPanel.DropdownDefault"];
			
			popup.items.Clear();
			
			Hashtable hashtable = TextManager.Instance.GetValue<Hashtable>("Party.ListOverlayPanel.DropdownList");
			// Enum.GetValues yields members in ascending value order. Example: CooltimeUp looks up
			// key "3", and if the table has no "3" the raw name "CooltimeUp" is shown.
			foreach(SortBy sortItem in Enum.GetValues(typeof(SortBy)))
			{
				string key = string.Format("{0}", (int)sortItem);
				string value = sortItem.ToString();
				
				if(hashtable.Contains(key))
				{
					value = hashtable[key] as string;
				}
				
				popup.items.Add(value);
				
				// If the stored value matches no member, savedId is unchanged and the label keeps
				// the default dropdown text.
				if(preferedSortBy == (int)sortItem)
				{
					savedId = preferedSortBy;
					selectedLabel.text = value;
				}
			}
		}
	}
}
