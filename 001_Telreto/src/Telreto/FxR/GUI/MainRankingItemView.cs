/*
 * Fills one row of a ranking list for a friend ranking, a global league, a hell league or an
 * invite slot, and keeps the row current by listening to model events. Each Set*Info call first
 * detaches the handlers the row attached for its previous user, found through the stored userId
 * and isMine. It then records the new user and fills the row immediately. The player's own row
 * listens to user data and inventory slot changes, and a friend row listens to that friend's
 * model. Global and hell rows for other players are filled once from the storage lists without
 * subscribing. OnDestroy drops whichever subscription the stored pair names.
 */
namespace Telreto.FxR.GUI {
    using Telreto.FxR.Util;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MainRankingItemView : LocaleView {
        [SerializeField]
        private Texture2D textureForNPC;
        [SerializeField]
        private UILabel2 userName;
        [SerializeField]
        private UILabel2 rank;
        [SerializeField]
        private UILabel2 score;
        [SerializeField]
        private UISprite partition;

        [SerializeField]
        private UISprite badge;
        [SerializeField]
        private UIAtlas badgeAtlas;

        /// <summary>
        /// Built in Init from badge and badgeAtlas; SetItemInfo calls SetSprite on it, so Init has
        /// to run before the first SetItemInfo.
        /// </summary>
        private SpriteScaler badgeIcon;

        [SerializeField]
        private UITexture myRankingSprite;
        [SerializeField]
        private UISprite defaultImage;
        [SerializeField]
        private LazyTexture profileImage;
        [SerializeField]
        private UITexture leaderImage;

        [SerializeField]
        private UILabel2 labelInvite;
        [SerializeField]
        private UILabel2 labelReward;

        [SerializeField]
        private GameObject ranking;
        [SerializeField]
        private GameObject invite;

        /// <summary>
        /// userId and isMine record what the row is currently bound to. Every Set*Info call and
        /// OnDestroy read them to remove the matching handlers, so they may only change after that
        /// removal. An invite row sets them to null and false.
        /// </summary>
        private string userId;
        private bool isMine;

        /// <summary>
        /// Returns whatever the name label holds, which can be the localized no-name text rather
        /// than a nickname.
        /// </summary>
        public string DisplayedUserName {
            get {
                return this.userName.text;
            }
        }

        public override void Init() {
            base.Init();

            this.badgeIcon = new SpriteScaler(this.badge, this.badgeAtlas);
        }

        /// <summary>
        /// Fills a friend-ranking row. index is zero-based and shown plus one, so index 0 shows
        /// "1". With isInvite the ranking group is hidden, the invite group is shown with localized
        /// labels, and the binding is cleared so no handler writes into the row. Otherwise the row
        /// binds to the player or to the friend keyed by userId, and the handler runs once so the
        /// row shows data before the first event.
        /// </summary>
        public void SetItemInfo(int index, bool isMine, string userId,
                                long score, bool isInvite, string badgeInfo) {
            var manager = ModelManager.Instance;
            // With no ModelManager the row is left entirely unchanged, including its previous
            // binding.
            if (manager == null) {
                return;
            }

            // Rows are reused for different users. Detaching the old handlers here keeps an
            // earlier user's events from overwriting this row, and keeps a repeat call for the
            // same user from adding a second handler.
            if (this.isMine) {
                manager.UserDataStorage.UserDataChangedEvent -= this.OnMyModelChanged;
                manager.InventoryStorage.SlotChanged -= this.OnMyModelChanged;

            } else if (this.userId != null &&
                       manager.FriendsStorage.Contains(this.userId)) {
                manager.FriendsStorage[this.userId].FriendModelChanged -= this.OnFriendModelChanged;
            }

            this.ranking.SetActive(!isInvite);
            this.invite.SetActive(isInvite);

            if (!isInvite) {
                this.rank.text = (index + 1).ToString();
                this.userId = userId;
                this.isMine = isMine;

                this.badge.enabled = true;
                // badgeInfo is passed straight to the scaler as the sprite to show.
                this.badgeIcon.SetSprite(badgeInfo);

                if (!isMine) {
                    // The friend is indexed without a Contains check, so userId has to be present
                    // in FriendsStorage at this point.
                    manager.FriendsStorage[userId].FriendModelChanged += this.OnFriendModelChanged;
                    this.OnFriendModelChanged();

                } else {
                    manager.UserDataStorage.UserDataChangedEvent += this.OnMyModelChanged;
                    manager.InventoryStorage.SlotChanged += this.OnMyModelChanged;
                    this.OnMyModelChanged();
                }

            } else {
                this.userId = null;
                this.isMine = false;
                this.labelInvite.text = TextManager.Instance["Main.MainRanking.Invite"];
                this.labelReward.text = TextManager.Instance["Main.MainRanking.Reward"];
            }
        }

        /// <summary>
        /// Fills a global-league row. The badge is hidden before the manager check, so it stays
        /// hidden even when the rest of the call returns early. Other players are looked up once
        /// through OnGlobalModelChanged with no subscription, so later list updates reach the row
        /// only through another call. The player's own row subscribes as in SetItemInfo.
        /// </summary>
        public void SetGlobalItemInfo(int index, bool isMine, string userId,
                                      long score) {
            this.badge.enabled = false;

            var manager = ModelManager.Instance;
            if (manager == null) {
                return;
            }

            // Unhook whatever this row was bound to before, including a friend subscription left
            // from an earlier SetItemInfo.
            if (this.isMine) {
                manager.UserDataStorage.UserDataChangedEvent -=
                    this.OnMyModelChanged;
                manager.InventoryStorage.SlotChanged -=
                    this.OnMyModelChanged;
            } else if (this.userId != null &&
                       manager.FriendsStorage.Contains(this.userId)) {
                manager.FriendsStorage[this.userId].FriendModelChanged -= this.OnFriendModelChanged;
            }

            this.ranking.SetActive(true);
            this.invite.SetActive(false);

            this.rank.text = (index + 1).ToString();
            this.userId = userId;
            this.isMine = isMine;

            if (!isMine) {
                this.OnGlobalModelChanged();
            } else {
                manager.UserDataStorage.UserDataChangedEvent +=
                  this.OnMyModelChanged;
                manager.InventoryStorage.SlotChanged +=
                  this.OnMyModelChanged;
                this.OnMyModelChanged();
            }
        }

        /// <summary>
        /// Same flow as SetGlobalItemInfo, except that other players are read from HellLeagueList
        /// through OnHellModeChanged.
        /// </summary>
        public void SetHellItemInfo(int index, bool isMine, string userId,
                                    long score) {
            this.badge.enabled = false;

            var manager = ModelManager.Instance;
            if (manager == null) {
                return;
            }

            if (this.isMine) {
                manager.UserDataStorage.UserDataChangedEvent -=
                    this.OnMyModelChanged;
                manager.InventoryStorage.SlotChanged -=
                    this.OnMyModelChanged;
            } else if (this.userId != null &&
                       manager.FriendsStorage.Contains(this.userId)) {
                manager.FriendsStorage[this.userId].FriendModelChanged -= this.OnFriendModelChanged;
            }

            this.ranking.SetActive(true);
            this.invite.SetActive(false);

            this.rank.text = (index + 1).ToString();
            this.userId = userId;
            this.isMine = isMine;

            if (!isMine) {
                this.OnHellModeChanged();
            } else {
                manager.UserDataStorage.UserDataChangedEvent +=
                  this.OnMyModelChanged;
                manager.InventoryStorage.SlotChanged +=
                  this.OnMyModelChanged;
                this.OnMyModelChanged();
            }
        }

        /// <summary>
        /// Overload that writes only the raw index, without the plus one, and only when isDebug is
        /// true; it touches no binding, badge or image.
        /// </summary>
        public void SetItemInfo(bool isDebug, int index) {
            if (isDebug) {
                this.rank.text = index.ToString();
            }
        }

        /// <summary>
        /// Finds the bound user in GlobalLeagueList by a full scan with no break, so when the same
        /// UserId appears twice the last entry wins. A missing list or no match returns before
        /// anything is written, which leaves the row's previous text and images in place.
        /// </summary>
        private void OnGlobalModelChanged() {
            List<GlobalRankingStorage.LeagueMate> contentsList = ModelManager.Instance.GlobalRankingStorage.GlobalLeagueList;
            string displayedName = null;

            if (contentsList == null) {
                return;
            }

            GlobalRankingStorage.LeagueMate leagueMate = null;
            foreach (var data in contentsList) {
                if (this.userId == data.UserId) {
                    leagueMate = data;
                }
            }

            if (leagueMate == null) {
                return;
            }

            this.score.text = leagueMate.Score.ToString();
            this.score.alpha = 1.0f;

            if (this.userName != null) {
                if (string.IsNullOrEmpty(leagueMate.Nickname)) {
                    displayedName =
                        TextManager.Instance["GlobalRanking.MainRanking.NoNameUser"];
                } else {
                    displayedName = leagueMate.Nickname;
                }

                this.userName.text = displayedName;
            }

            // Hidden here and shown in OnMyModelChanged, so this sprite marks only the player's
            // own row.
            if (this.myRankingSprite != null) {
                this.myRankingSprite.gameObject.SetActive(false);
            }

            // Picture rule: with no nickname, only the default image is shown. With a nickname,
            // the default image is shown first and then hidden by whichever of the profile image
            // or the leader thumbnail is available. Both of those can end up visible together, and
            // with neither the default image stays.
            if (string.IsNullOrEmpty(leagueMate.Nickname)) {
                this.SetVisibilityWithLocale(this.defaultImage.gameObject, true);

                this.SetVisibilityWithLocale(this.leaderImage.gameObject, false);
                this.SetVisibilityWithLocale(this.profileImage.gameObject, false);

            } else {
                this.SetVisibilityWithLocale(this.defaultImage.gameObject,true);

                if (!string.IsNullOrEmpty(leagueMate.ProfileImageURL))  {
                    this.profileImage.SetTexture(leagueMate.ProfileImageURL);
                    this.SetVisibilityWithLocale(this.profileImage.gameObject, true);
                    this.SetVisibilityWithLocale(this.defaultImage.gameObject, false);
                } else {
                    this.SetVisibilityWithLocale(this.profileImage.gameObject, false);
                }

                if (!string.IsNullOrEmpty(leagueMate.LeaderHeroID)) {
                    // The hero ID is mapped to a skin name, which names the thumbnail resource to
                    // load.
                    string leaderResourceName = ModelManager.Instance.LocalDataStorage.GetActorSkinName(leagueMate.LeaderHeroID);
                    this.leaderImage.mainTexture = ResourceManager.Instance.LoadThumbResource(leaderResourceName);
                    this.SetVisibilityWithLocale(this.leaderImage.gameObject, true);
                    this.SetVisibilityWithLocale(this.defaultImage.gameObject, false);
                } else {
                    this.SetVisibilityWithLocale(this.leaderImage.gameObject, false);
                }
            }
        }

        /// <summary>
        /// Mirrors OnGlobalModelChanged but searches HellLeagueList; the same last-match and
        /// early-return rules apply.
        /// </summary>
        private void OnHellModeChanged() {
            List<GlobalRankingStorage.LeagueMate> contentsList = ModelManager.Instance.HellRankingStorage.HellLeagueList;
            string displayedName = null;

            if (contentsList == null) {
                return;
            }

            GlobalRankingStorage.LeagueMate leagueMate = null;
            foreach (var data in contentsList) {
                if (this.userId == data.UserId) {
                    leagueMate = data;
                }
            }

            if (leagueMate == null) {
                return;
            }

            this.score.text = leagueMate.Score.ToString();
            this.score.alpha = 1.0f;

            if (this.userName != null) {
                if (string.IsNullOrEmpty(leagueMate.Nickname)) {
                    displayedName =
                        TextManager.Instance["GlobalRanking.MainRanking.NoNameUser"];
                } else {
                    displayedName = leagueMate.Nickname;
                }

                this.userName.text = displayedName;
            }

            if (this.myRankingSprite != null) {
                this.myRankingSprite.gameObject.SetActive(false);
            }

            if (string.IsNullOrEmpty(leagueMate.Nickname)) {
                this.SetVisibilityWithLocale(this.defaultImage.gameObject, true);

                this.SetVisibilityWithLocale(this.leaderImage.gameObject, false);
                this.SetVisibilityWithLocale(this.profileImage.gameObject, false);

            } else {
                this.SetVisibilityWithLocale(this.defaultImage.gameObject, true);

                if (!string.IsNullOrEmpty(leagueMate.ProfileImageURL)) {
                    this.profileImage.SetTexture(leagueMate.ProfileImageURL);
                    this.SetVisibilityWithLocale(this.profileImage.gameObject, true);
                    this.SetVisibilityWithLocale(this.defaultImage.gameObject, false);
                } else {
                    this.SetVisibilityWithLocale(this.profileImage.gameObject, false);
                }

                if (!string.IsNullOrEmpty(leagueMate.LeaderHeroID)) {
                    string leaderResourceName = ModelManager.Instance.LocalDataStorage.GetActorSkinName(leagueMate.LeaderHeroID);
                    this.leaderImage.mainTexture = ResourceManager.Instance.LoadThumbResource(leaderResourceName);
                    this.SetVisibilityWithLocale(this.leaderImage.gameObject, true);
                    this.SetVisibilityWithLocale(this.defaultImage.gameObject, false);

                } else {
                    this.SetVisibilityWithLocale(this.leaderImage.gameObject, false);
                }
            }
        }

        /// <summary>
        /// Handler for the player's own row, run directly by the Set*Info calls and again on user
        /// data or inventory slot events. The score is chosen by the FocusToGlobalRanking setting
        /// at each call: true shows Score, anything else shows HellScore. A friend-ranking row for
        /// the player therefore also shows one of these two.
        /// </summary>
        private void OnMyModelChanged() {
            var userDataStorage = ModelManager.Instance.UserDataStorage;

            if (this.score != null) {
                if (ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking == true) {
                    this.score.text = userDataStorage.Score.ToString();
                } else {
                    this.score.text = userDataStorage.HellScore.ToString();
                }
            }

            if (this.userName != null) {
                // Unlike the other rows, an empty nickname is written as it is, with no no-name
                // text.
                this.userName.text = userDataStorage.Nickname;
            }

            if (this.myRankingSprite != null) {
                this.myRankingSprite.gameObject.SetActive(true);
            }

            // A profile URL only switches the profile image on; the leader and default images keep
            // whatever state they had.
            if (!string.IsNullOrEmpty(userDataStorage.ProfileImageUrl)) {
                this.profileImage.SetTexture(userDataStorage.ProfileImageUrl);
                this.profileImage.gameObject.SetActive(true);
            } else {
                //  프로필 이미지가 없을 때에는 주력 용병으로
                this.SetMyLeaderImage();
            }

            this.score.alpha = 1.0f;
            this.myRankingSprite.gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows the player's leader thumbnail from the inventory slot at index Typical_Slot and
        /// hides the profile image. The default image is hidden only when a skin name is found.
        /// With a null actor model, neither the leader image nor the default image is changed, and
        /// when either storage is null nothing happens at all.
        /// </summary>
        private void SetMyLeaderImage() {
            var userDataStorage = ModelManager.Instance.UserDataStorage;
            var inventoryStorage = ModelManager.Instance.InventoryStorage;

            if (userDataStorage != null && inventoryStorage != null) {
                this.profileImage.gameObject.SetActive(false);

                int myTypicalSlot = userDataStorage.Typical_Slot;
                // Typical_Slot is used directly as the index into SlotList, so it has to be within
                // the list's range.
                var myTypicalSlotModel = inventoryStorage.SlotList[myTypicalSlot].ActorModel;
                if (myTypicalSlotModel != null) {
                    if (!string.IsNullOrEmpty(myTypicalSlotModel.skinName))
                    {
                        this.leaderImage.mainTexture = ResourceManager.Instance.LoadThumbResource(myTypicalSlotModel.skinName);

                        this.SetVisibilityWithLocale(this.leaderImage.gameObject, true);
                        this.SetVisibilityWithLocale(this.defaultImage.gameObject, false);
                    } else {
                        this.SetVisibilityWithLocale(this.leaderImage.gameObject, false);
                    }
                }
            }
        }

        /// <summary>
        /// Fills a friend row from the FriendModel under userId; a missing storage or friend leaves
        /// the row unchanged. The picture cascade stops at the first match. No nickname shows only
        /// the default image, a profile URL loads that image, and a friend named exactly "NPC" gets
        /// textureForNPC. In every other case the friend's slot skin is used as a leader thumbnail.
        /// </summary>
        private void OnFriendModelChanged() {
            var friendType = ModelManager.Instance.FriendsStorage;

            if (friendType == null) {
                return;
            }

            FriendModel friend = friendType[this.userId];

            if (friend == null) {
                return;
            }

            this.score.text = friend.Score.ToString();
            this.score.alpha = 1.0f;

            if (this.userName != null) {
                if (string.IsNullOrEmpty(friend.Nickname)) {
                    this.userName.text =
                        TextManager.Instance["GlobalRanking.MainRanking.NoNameUser"];
                } else {
                    this.userName.text = friend.Nickname;
                }
            }

            if (this.myRankingSprite != null) {
                this.myRankingSprite.gameObject.SetActive(false);
            }

            if (string.IsNullOrEmpty(friend.Nickname)) {
                this.SetVisibilityWithLocale(this.defaultImage.gameObject, true);

                this.SetVisibilityWithLocale(this.leaderImage.gameObject, false);
                this.SetVisibilityWithLocale(this.profileImage.gameObject, false);

            } else if (!string.IsNullOrEmpty(friend.ProfileImageUrl)) {
                this.profileImage.SetTexture(friend.ProfileImageUrl);
                // Only the profile image is switched on; the leader and default images stay as the
                // previous fill left them.
                this.profileImage.gameObject.SetActive(true);

            } else if (!string.IsNullOrEmpty(friend.Name) &&
                       friend.Name.Equals("NPC")) {
                //  디폴트 NPC는 따로 보여준다
                this.profileImage.OnTextureRetrieved(this.textureForNPC);
                this.profileImage.gameObject.SetActive(true);

            } else {
                //  저장프로필이 없을 때
                this.profileImage.gameObject.SetActive(false);

                // friend.Slot and its ActorModel are dereferenced without a null check, so they
                // have to exist for a friend who reaches this branch.
                if (!string.IsNullOrEmpty(friend.Slot.ActorModel.skinName))
                {
                    string leaderResourceName = friend.Slot.ActorModel.skinName;
                    this.leaderImage.mainTexture = ResourceManager.Instance.LoadThumbResource(leaderResourceName);
                    this.SetVisibilityWithLocale(this.leaderImage.gameObject, true);
                    this.SetVisibilityWithLocale(this.defaultImage.gameObject, false);
                } else {
                    this.SetVisibilityWithLocale(this.leaderImage.gameObject, false);
                }
            }
        }

        /// <summary>
        /// Removes the subscription named by isMine and userId. An invite row, or a row never set,
        /// has userId null and is skipped. Global and hell rows for other players reach the friend
        /// branch only when their userId is also in FriendsStorage.
        /// </summary>
        protected override void OnDestroy() {
            var manager = ModelManager.Instance;
            if (manager == null) {
                return;
            }

            if (!this.isMine) {
                if (manager.FriendsStorage != null &&
                    this.userId != null &&
                    manager.FriendsStorage.Contains(this.userId)) {
                    manager.FriendsStorage[this.userId].FriendModelChanged -= this.OnFriendModelChanged;
                }

            } else if (manager.UserDataStorage != null) {
                manager.UserDataStorage.UserDataChangedEvent -= this.OnMyModelChanged;
                manager.InventoryStorage.SlotChanged -= this.OnMyModelChanged;
            }
        }
    }
}
