/*
 * Builds and displays the main screen's ranking strip, switching between a global league list and
 * a Hell-mode league list, with a friends list builder alongside. Each Init method clears the
 * rows, resets the view's notice and toggle, copies entries from its storage, appends the player's
 * own entry, sorts by score and then positions the scroll. The list base class pulls rows back
 * through GetListItemCount and GetListItem, which pick the row setter by IsGlobal and GameMode.
 * The shared FocusToGlobalRanking setting decides which list OnItemListChanged rebuilds, and
 * Toggle flips it.
 */
using Telreto.FxR.Api;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI {
    public class MainRankingController : ListControllerBase2 {
        /// <summary>
        /// Rows in display order once SortList has run; GetListItem reads them by the list's index.
        /// </summary>
        [SerializeField]
        private List<MainRankingItem> rankingItems = new List<MainRankingItem>();

        [SerializeField]
        private UIPanel rankingListPanel = null;

        /// <summary>
        /// Index of the player's own row, found by SetList and used both for scrolling and by
        /// SetPostion.
        /// </summary>
        [SerializeField]
        private int myIndex = 0;

        private const int maxLeaguUser = 100;

        private MainRankingView mainRankingView = null;

        /// <summary>
        /// Scaled by SetPostion, where each row index moves the view by maxInch / 100.
        /// </summary>
        [SerializeField]
        private float maxInch = 0f;

        /// <summary>
        /// Optional; when present, its MovedOnce event reruns SetList so the scroll position is
        /// recomputed whenever it fires.
        /// </summary>
        [SerializeField]
        private UIPanelClipAreaWidthStrech panelClipStretch = null;

        /// <summary>
        /// Forces the global list to show first and builds it once, then subscribes so that any
        /// global, Hell or friends storage change rebuilds whichever list is focused.
        /// </summary>
        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);
            mainRankingView = view as MainRankingView;

            // 처음에는 글로벌 화면으로 보여줍니다.
            ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking = true;

            OnItemListChanged();
            ModelManager.Instance.GlobalRankingStorage.GlobalRankingChanged += OnItemListChanged;
            ModelManager.Instance.HellRankingStorage.HellRankingChanged += OnItemListChanged;
            ModelManager.Instance.FriendsStorage.FriendsStorageChanged += OnItemListChanged;

            if (panelClipStretch != null) {
                panelClipStretch.MovedOnce += SetList;
            }
        }

        /// <summary>
        /// Builds the friends list from app friends with a score of zero or more who are not NPCs,
        /// each carrying a lowercase "grade_subgrade" badge from their league. The player's own row
        /// is added before sorting and the invite row after it, so the invite row always ends up
        /// last.
        /// </summary>
        protected void InitFriendList() {
            rankingItems.Clear();
            UiList.RefreshAll();

            mainRankingView.SetNotice(false);
            mainRankingView.SettingToggle(true);

            // 친구 가져오기
            var friendStorage = ModelManager.Instance.FriendsStorage;

            foreach (var item in friendStorage.AppFriends) {
                if (item.Score >= 0 && !item.IsNpc) {
                    var badgeInfo = item.FriendApi.LeagueMainGrade.ToString().ToLower() + "_" + item.FriendApi.LeagueSubgrade.ToString().ToLower();

                    MainRankingItem newItem = new MainRankingItem() {
                        UserId = item.UserId,
                        Score = item.Score,
                        IsNpc = item.IsNpc,
                        badgeInfo = badgeInfo
                    };

                    rankingItems.Add(newItem);
                }
            }

            AddMyItem(false);
            SortList();

            if (LocalizationManager.Instance.UseRankingInvite()) {
                rankingItems.Add(new MainRankingItem() { IsInvite = true });
            }

            SetList();
        }

        /// <summary>
        /// Builds the Hell league list. If the player's privacy type is Self, only the notice is
        /// shown and the list stays empty; otherwise rows are tagged global and Hell so that
        /// GetListItem uses the Hell row setter.
        /// </summary>
        protected void InitHellRivalList() {
            rankingItems.Clear();
            UiList.RefreshAll();

            mainRankingView.SetNotice(false);
            mainRankingView.SettingToggle(true);

            if (ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Self) {
                mainRankingView.SetNotice(true);
                return;
            }

            var HellRankingStorage = ModelManager.Instance.HellRankingStorage;
            foreach (var item in HellRankingStorage.HellLeagueList) {
                MainRankingItem newItem = new MainRankingItem() {
                    UserId = item.UserId,
                    Score = item.Score,
                    IsGlobal = true,
                    GameMode = (int)GameMode.GameModeType.Hell
                };

                rankingItems.Add(newItem);
            }

            mainRankingView.SetHellLeagueInfo(HellRankingStorage.UserLeagueGrade, HellRankingStorage.UserLeagueSubgrade);

            // Passing true leaves the own row without a badge and routes it through the Hell
            // setter like the other rows.
            AddMyHellItem(true);
            SortList();
            SetList();
            SetPostion();
        }

        /// <summary>
        /// Same flow as InitHellRivalList, but with the global league storage, the toggle set to
        /// false and no GameMode, so rows go to the global row setter.
        /// </summary>
        protected void InitGlobalRivalList() {
            rankingItems.Clear();
            UiList.RefreshAll();

            mainRankingView.SetNotice(false);
            mainRankingView.SettingToggle(false);

            if (ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Self) {
                mainRankingView.SetNotice(true);
                return;
            }

            var globalRankingStorage = ModelManager.Instance.GlobalRankingStorage;
            foreach (var item in globalRankingStorage.GlobalLeagueList) {
                MainRankingItem newItem = new MainRankingItem() {
                    UserId = item.UserId,
                    Score = item.Score,
                    IsGlobal = true
                };

                rankingItems.Add(newItem);
            }

            mainRankingView.SetLeagueInfo(globalRankingStorage.UserLeagueGrade, globalRankingStorage.UserLeagueSubgrade);

            AddMyItem(true);
            SortList();
            SetList();
            SetPostion();
        }

        /// <summary>
        /// Appends the player's own row with their normal score. A badge string is built from the
        /// global league grade only in the non-global (friends) case; otherwise it is null.
        /// </summary>
        private void AddMyItem(bool isGlobal) {
            var userDataStorage = ModelManager.Instance.UserDataStorage;
            var globalStorage = ModelManager.Instance.GlobalRankingStorage;

            string badgeInfo = isGlobal ? null : globalStorage.UserLeagueGrade.ToString().ToLower() + "_" + globalStorage.UserLeagueSubgrade.ToString().ToLower();

            MainRankingItem newItem = new MainRankingItem() {
                UserId = userDataStorage.UserId,
                IsMine = true,
                Score = userDataStorage.Score,
                badgeInfo = badgeInfo,
                IsGlobal = isGlobal
            };

            rankingItems.Add(newItem);
        }

        /// <summary>
        /// Hell counterpart of AddMyItem, using HellScore and the Hell league grade, with GameMode
        /// set to Hell.
        /// </summary>
        private void AddMyHellItem(bool isGlobal) {
            var userDataStorage = ModelManager.Instance.UserDataStorage;
            var HellStorage = ModelManager.Instance.HellRankingStorage;

            string badgeInfo = isGlobal ? null : HellStorage.UserLeagueGrade.ToString().ToLower() + "_" + HellStorage.UserLeagueSubgrade.ToString().ToLower();

            MainRankingItem newItem = new MainRankingItem() {
                UserId = userDataStorage.UserId,
                IsMine = true,
                Score = userDataStorage.HellScore,
                badgeInfo = badgeInfo,
                IsGlobal = isGlobal,
                GameMode = (int)GameMode.GameModeType.Hell
            };

            rankingItems.Add(newItem);
        }

        /// <summary>
        /// Orders rows by score from highest to lowest, and rows with equal scores by UserId in
        /// descending string.Compare order. Example: for item 500 and rankingItem 300,
        /// compareResult is -200, so -1 puts the 500 row first.
        /// </summary>
        private void SortList() {
            rankingItems.Sort(new Comparison<MainRankingItem>(
                (MainRankingItem item, MainRankingItem rankingItem) =>
                {
                    long compareResult = rankingItem.Score - item.Score;
                    if (compareResult == 0) {
                        return string.Compare(rankingItem.UserId, item.UserId);
                    } else if (compareResult < 0) {
                        return -1;
                    } else {
                        return 1;
                    }
                }
            ));
        }

        /// <summary>
        /// Records the player's row index, then picks a scroll. Rows near the top show from the
        /// front, a list narrower than the panel is centred by moving the panel, and a longer list
        /// is centred on the player's row.
        /// </summary>
        private void SetList() {
            for (int i = 0; i < rankingItems.Count; i++) {
                MainRankingItem item = rankingItems[i];

                item.Ranking = i + 1;
                if (item.IsMine) {
                    myIndex = i;
                }
            }

            // An own row among the first four (indices 0 to 3) is already visible from the front.
            if (myIndex < 4) {
                UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
            } else if ((CellSize.x * GetListItemCount()) < rankingListPanel.clipRange.z) {
                float xPos = (-CellSize.x * GetListItemCount()) / 2;
                Vector3 pos = rankingListPanel.transform.localPosition;
                pos.x = xPos;
                rankingListPanel.transform.localPosition = pos;
                Vector4 clip = rankingListPanel.clipRange;
                clip.x = -xPos;
                rankingListPanel.clipRange = clip;
            } else {
                UiList.SetVisibleIdx(myIndex, UIListLazy.Alignment.Center);
            }
        }

        /// <summary>
        /// Rebuilds the list that the shared focus flag selects; the friends list is not one of the
        /// choices here.
        /// </summary>
        private void OnItemListChanged() {
            if (ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking) {
                InitGlobalRivalList();
            } else {
                InitHellRivalList();
            }
        }

        /// <summary>
        /// Unsubscribes from every event Init hooked. ModelManager and each storage are
        /// null-checked so that teardown does not throw when they are absent.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            if (ModelManager.Instance != null) {
                FriendsStorage friendsStorage = ModelManager.Instance.FriendsStorage;
                GlobalRankingStorage globalRankingStorage = ModelManager.Instance.GlobalRankingStorage;
                HellRankingStorage HellRankingStorage = ModelManager.Instance.HellRankingStorage;

                if (friendsStorage != null) {
                    friendsStorage.FriendsStorageChanged -= OnItemListChanged;
                }

                if (globalRankingStorage != null) {
                    globalRankingStorage.GlobalRankingChanged -= OnItemListChanged;
                }

                if (HellRankingStorage != null) {
                    HellRankingStorage.HellRankingChanged -= OnItemListChanged;
                }
            }

            if (panelClipStretch != null) {
                panelClipStretch.MovedOnce -= SetList;
            }
        }

        public override int GetListItemCount() {
            return rankingItems.Count;
        }

        /// <summary>
        /// Reuses a recycled row when one is given, else makes a new one. Global rows with Hell
        /// GameMode use the Hell setter and other global rows use the global setter; friend and
        /// invite rows use the full setter, which takes the badge and the invite flag.
        /// </summary>
        public override Transform GetListItem(int idx, Transform recycle) {
            if (recycle == null) {
                recycle = MakeItemToAdd();
            }

            MainRankingItemController itemController = recycle.GetComponent<MainRankingItemController>();
            MainRankingItem item = rankingItems[idx];
            if (item.IsGlobal) {
                switch (item.GameMode) {
                    case (int)GameMode.GameModeType.Hell:
                        itemController.SetHellItemInfo(this, idx, item.IsMine, item.UserId, item.Score);
                        break;

                    default:
                        itemController.SetGlobalItemInfo(this, idx, item.IsMine, item.UserId, item.Score);
                        break;
                }
                
            } else {
                itemController.SetItemInfo(this, idx, item.IsMine, item.UserId, item.Score, item.badgeInfo, item.IsInvite);
            }

            return recycle;
        }

        /// <summary>
        /// Flips the shared focus flag and rebuilds the newly selected list. It enables the global
        /// button in both directions, then tells the view that the ranking period changed.
        /// </summary>
        public void Toggle() {
            mainRankingView.SetNotice(false);

            var mainView = transform.root.GetComponentInChildren<MainView>();
            
            if (!ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking) {
                // 토글 Global Down
                ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking = true;
                InitGlobalRivalList();

                mainView.SetGlobalButtonEnabled(true);
            } else {
                // 토글 Global Up
                ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking = false;
                InitHellRivalList();
                mainView.SetGlobalButtonEnabled(true);
            }
            mainRankingView.OnRankingPeriodModelChanged();
        }

        /// <summary>
        /// Example: maxInch 200 and myIndex 12 give a step of 2 and a position of 24.
        /// </summary>
        public void SetPostion() {
            var inch = maxInch / 100;
            var yPos = myIndex * inch;
            mainRankingView.SetPosition(yPos);
        }

        /// <summary>
        /// One row's data. IsGlobal selects the row setter, GameMode holds a GameModeType as an int
        /// and matters only for global rows, and badgeInfo is the "grade_subgrade" string or null.
        /// </summary>
        private struct MainRankingItem {
            public string UserId;
            public bool IsMine;
            public int Ranking;
            public long Score;
            public bool IsNpc;
            public bool IsInvite;
            public string badgeInfo;
            public bool IsGlobal;
            public int GameMode;
        }
    }
}
