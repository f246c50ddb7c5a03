/*
 * Builds and feeds the rows of a lazily drawn ranking list. One of the two init methods adds the
 * player's own entry first, then appends the previous league members and sorts everyone by score.
 * It then tells the GlobalRankingController under the same root which 1-based place the player
 * holds. The list later pulls rows through GetListItemCount and GetListItem, which read the shared
 * rankingItems list. Base Init must run before either ranking init so that UiList and the row
 * template are usable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class GlobalRankingListController : ListControllerBase2
	{
		/// <summary>
		/// Holds one row template per locale; the init methods pick the current locale's template.
		/// </summary>
		[SerializeField]
		private LocaleTransform localeItemToAdd;

		/// <summary>
		/// Entries are only ever added in this class, so each init call appends another own entry
		/// plus the whole league list.
		/// </summary>
		private List<RankingItem> rankingItems = new List<RankingItem>();
		
		private ArrayList GlobalRankingList = new ArrayList();
		
		/// <summary>
		/// One row's data. IsMine is set only on the player's own entry; league members keep the
		/// default false.
		/// </summary>
		private struct RankingItem
		{
			public string			UserId;
			public long				Score;
			public bool				IsMine;	
			public string			ProfileUrl;
		};
			
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		public void GlobalRankingInit()
		{
			// The template is assigned before any row is requested, so rows built later use the
			// current locale.
			ItemToAdd									= localeItemToAdd.GetLocaleTransform(LocalizationManager.Instance.LocaleType);

			RankingItem rankingItem						= new RankingItem();
			rankingItem.UserId							= ModelManager.Instance.UserDataStorage.Nickname;
			rankingItem.Score							= ModelManager.Instance.GlobalRankingStorage.GlobalRankingReward.Score;
			rankingItem.IsMine							= true;
			rankingItem.ProfileUrl						= ModelManager.Instance.UserDataStorage.ProfileImageUrl;
			rankingItems.Add(rankingItem);
						
			MakeRivalList(ModelManager.Instance.GlobalRankingStorage.OldGlobalLeagueList);
			
			// Scrolls to the top row, which holds first place after the sort.
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}

		public void HellRankingInit()
		{
			ItemToAdd                                   = localeItemToAdd.GetLocaleTransform(LocalizationManager.Instance.LocaleType);

			RankingItem rankingItem                     = new RankingItem();
			rankingItem.UserId                          = ModelManager.Instance.UserDataStorage.Nickname;
			rankingItem.Score                           = ModelManager.Instance.HellRankingStorage.HellRankingReward.Score;
			rankingItem.IsMine                          = true;
			rankingItem.ProfileUrl                      = ModelManager.Instance.UserDataStorage.ProfileImageUrl;
			rankingItems.Add(rankingItem);

			// Same flow as GlobalRankingInit, but the score and league list come from the hell
			// ranking storage.
			MakeRivalList(ModelManager.Instance.HellRankingStorage.OldHellLeagueList);

			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}

		/// <summary>
		/// A null list skips the sort and the rank report, leaving only the player's own entry as
		/// the single row.
		/// </summary>
		private void MakeRivalList(List<GlobalRankingStorage.LeagueMate> oldLeagueList)
		{
			if (null != oldLeagueList)
			{	
				foreach (GlobalRankingStorage.LeagueMate leageMate in oldLeagueList)
				{
					RankingItem rankingItem           = new RankingItem();
					rankingItem.UserId                = leageMate.Nickname;
					rankingItem.Score                 = leageMate.Score;
					rankingItem.ProfileUrl		      = leageMate.ProfileImageURL;
					rankingItems.Add(rankingItem);
				}
				
				// Sorts by descending score. For scores 100 and 250, compare is 250 - 100 = 150 >
				// 0, so the 100 entry goes after the 250 entry. On equal scores the UserIds are
				// compared in reverse order, so "bob" comes before "amy".
				rankingItems.Sort(delegate(RankingItem item, RankingItem rankingItem) {
					long compare = rankingItem.Score - item.Score;
					if (compare == 0) 
						return string.Compare(rankingItem.UserId, item.UserId);
					return (compare>0) ? 1 : -1;
				});			
				setMyRanking ();
			}		            
		}
		
		/// <summary>
		/// Walks the sorted list while counting from 1 and reports the position of the first IsMine
		/// entry. For example, an own entry at index 2 reports 3.
		/// </summary>
		private void setMyRanking()
		{
			int ranking = 0;
			foreach (RankingItem rankingItem in rankingItems)
			{
				ranking++;
				if (rankingItem.IsMine == true)
				{
					
					GlobalRankingController gRankigCtrl = transform.root.GetComponentInChildren<GlobalRankingController> ();
					gRankigCtrl.SetMyRanking (ranking);
					
					break;
				}
			}
		}
		
		public override int GetListItemCount()
		{
			return rankingItems.Count;
		}
		
		public override Transform GetListItem(int idx, Transform recycle)
		{		
			// A recycled row is refilled in place; a new one is built only when the list has none
			// to reuse.
			Transform item = recycle;
			if (item == null)
			{
                item = MakeItemToAdd();                                                               
			}

			GlobalRankingListItemController itemController = item.GetComponent<GlobalRankingListItemController>();		
			RankingItem listItemInfo = rankingItems[idx];	
			itemController.SetItemInfo (listItemInfo.UserId, listItemInfo.Score, listItemInfo.IsMine, listItemInfo.ProfileUrl);		
			// idx is zero-based here; the item controller adds 1 for display.
			itemController.SetRank (idx);
            itemController.Count = idx;
            // Indexes 0 to 2 get a crown, and the index itself selects the medal standing.
            if (idx < 3)
			    itemController.SetCrown(true, idx);
            else
            {
                itemController.SetCrown(false);
            }
						
			return item;
		}
	}
}
