/*
 * Builds and feeds the weekly ranking list. The player's own score and friends' scores are merged
 * into one list sorted by score. Init adds the player's entry, subscribes to FriendsStorageChanged
 * and builds the friend entries. Each rebuild re-sorts the list and reports the player's rank and
 * counts to the WeeklyRankingController found under the same root. GetListItem fills recycled rows
 * by index. OnDestroy removes the subscription.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class WeeklyRankingListController : ListControllerBase2
    {
        // ------------------------------------------------------------------------------
        #region variable

        private struct RankingItem
        {
            /// <summary>
            /// For the player's entry this holds the nickname, not a user id.
            /// </summary>
            public string	UserId;
            public long		Score;
            public bool     IsMine;
        }

        /// <summary>
        /// Exactly one entry has IsMine set. Rebuilds remove and re-add only the friend entries.
        /// </summary>
        List<RankingItem> rankingItems = new List<RankingItem>();

        [SerializeField]
        LocaleTransform localeItemToAdd;

        private ArrayList weeklyRankingList = new ArrayList();



        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            
            // 로케일에 따라 리스트 갯수 다르기에 적용
            Transform itemToAdd = localeItemToAdd.GetLocaleTransform(LocalizationManager.Instance.LocaleType);
            // A missing locale-specific prefab leaves the inherited ItemToAdd unchanged.
            if (itemToAdd != null)
            {
                ItemToAdd = itemToAdd;
            }


            if (ModelManager.Instance.FriendsStorage != null)
            {
                ModelManager.Instance.FriendsStorage.FriendsStorageChanged += OnItemListChanged;
            }

            // The player's entry is added once here, before any friends, and rebuilds keep it.
            RankingItem selfItem = new RankingItem();
            selfItem.UserId = ModelManager.Instance.UserDataStorage.Nickname;
            selfItem.Score = ModelManager.Instance.FriendsStorage.UseWeeklyInfo.my_score;
            selfItem.IsMine = true;
            rankingItems.Add(selfItem);

            // After the build, the list is scrolled so the first, highest entry is at the front.
            MakeFriendList();
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ModelManager.Instance != null)
            {
                FriendsStorage friendsStorage = ModelManager.Instance.FriendsStorage;
                if (friendsStorage != null)
                {
                    friendsStorage.FriendsStorageChanged -= OnItemListChanged;
                }
            }
        }

        /// <summary>
        /// Runs on each FriendsStorageChanged event. The subscription is removed in OnDestroy.
        /// </summary>
        void OnItemListChanged()
        {
            // Friend entries are removed before each rebuild; only the player's own entry is kept.
            rankingItems.RemoveAll(i => !i.IsMine);
            MakeFriendList();
            // RefreshAll redraws the visible rows from the rebuilt list.
            UiList.RefreshAll();
        }

        void MakeFriendList()
        {
            List<FriendModel> friends = ModelManager.Instance.FriendsStorage.AppFriends;

            foreach (FriendModel item in friends)
            {
                // Friends with a score of 0 or below are left out of the ranking.
                if (item.lastScore > 0)
                {
                    RankingItem friendItem = new RankingItem();
                    friendItem.UserId = item.UserId;
                    friendItem.Score = item.lastScore;
                    rankingItems.Add(friendItem);
                }
            }

            // Sorts by score, highest first. Equal scores fall back to string.Compare with the
            // arguments reversed, so those ids run in descending order. For example, scores 300,
            // 500, 500 sort as the two 500s first and then 300.
            rankingItems.Sort((RankingItem item, RankingItem rankingItem) =>
            {
                long d = rankingItem.Score - item.Score;
                if (d == 0)
                {
                    return string.Compare(rankingItem.UserId, item.UserId);
                }
                else if (d < 0)
                {
                    return -1;
                }
                return 1;
            });

            // The counts run before the rank so both use the sorted list. Each call reaches the
            // popup controller through transform.root.
            countCaculation();
            setMyRanking();
        }

        /// <summary>
        /// Reports the player's one-based position. For example, sorted scores 500, 400 (mine), 300
        /// give 2.
        /// </summary>
        void setMyRanking()
        {
            int idx = 0;
            foreach (RankingItem item in rankingItems)
            {
                ++idx;
                if (item.IsMine == true)
                {
                    WeeklyRankingController weeklyRankingcontroller = transform.root.GetComponentInChildren<WeeklyRankingController>();
                    weeklyRankingcontroller.SetMyRanking(idx);
                    break;
                }
            }
        }

        void countCaculation()
        {
            // Every entry except the player's own counts as a player. For example, three friends
            // plus me gives 3.
            int playCount = (GetListItemCount() - 1);
            int beatCount = 0;
            long myScore = ModelManager.Instance.FriendsStorage.UseWeeklyInfo.my_score;
            foreach (RankingItem item in rankingItems)
            {
                // Only strictly lower scores count, so ties and the player's own entry are
                // excluded. For example, my 400 against 500, 300 and 100 gives 2.
                if (myScore > item.Score)
                {
                    ++beatCount;
                }
            }
            WeeklyRankingController weeklyRankingcontroller = transform.root.GetComponentInChildren<WeeklyRankingController>();
            weeklyRankingcontroller.SetCount(playCount, beatCount);
        }

        public override int GetListItemCount()
        {
            return rankingItems.Count;
        }

        /// <summary>
        /// Reuses the recycled row when one is given. Otherwise a new row is made from ItemToAdd.
        /// </summary>
        public override Transform GetListItem(int idx, Transform recycle)
        {
            Transform rList = recycle;
            if (rList == null)
            {
                rList = MakeItemToAdd();
            }

            WeeklyRankingListItemController rankingitemcontroller = rList.GetComponent<WeeklyRankingListItemController>();

            RankingItem item = rankingItems[idx];

            rankingitemcontroller.SetItemInfo(item.UserId, item.IsMine);
            // idx is zero-based. The item controller adds one for the displayed rank and stores
            // idx as Count.
            rankingitemcontroller.SetRank(idx);
            rankingitemcontroller.Count = idx;
            // Only the first three rows get a crown, with idx 0 to 2 passed as the medal standing.
            if (idx < 3)
            {
                rankingitemcontroller.SetCrown(true, idx);
            }
            else
            {
                rankingitemcontroller.SetCrown(false);
            }


            return rList;
        }

        // ------------------------------------------------------------------------------
        #endregion
    }

}
