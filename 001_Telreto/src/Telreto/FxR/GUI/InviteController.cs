/*
 * Shows a lazily built list of friends who can be invited. It takes the friends storage's
 * KakaoOnlyFriends minus those with MessageBlocked, and keeps only their ids. Init subscribes to
 * storage changes, builds the id list, fills the invited count and banner from the API cache,
 * scrolls to the first row and sets GUI focus. A storage change rebuilds the ids, refreshes rows
 * and updates the count, and each row resolves its friend by id when drawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class InviteController : ListControllerBase2
    {
        InviteView inviteView;
        /// <summary>
        /// Only ids are kept, so GetListItem reads each friend's current model from the storage
        /// indexer at draw time.
        /// </summary>
        List<string> friendIds = new List<string>();

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            if (ModelManager.Instance.FriendsStorage != null)
            {
                FriendsStorage Storage = ModelManager.Instance.FriendsStorage;
                // Subscribed only if the storage exists at Init; OnDestroy removes the handler.
                Storage.FriendsStorageChanged += OnItemListChanged;
            }

            inviteView = view as InviteView;
            MakeFriendList();
            SetInviteNums();
            SetInviteBanner();
            
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);

            // 포커스
            if (GUIController.Instance != null)
            {
                GUIController.Instance.IsFocusing = GUIController.FocusTo.Invite;
            }
        }

        void Start()
        {
            StatisticsManager.Instance.LogEvent("enter_invite");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ModelManager.Instance != null)
            {
                FriendsStorage storage = ModelManager.Instance.FriendsStorage;
                if (storage != null)
                {
                    storage.FriendsStorageChanged -= OnItemListChanged;
                }
            }
        }

        /// <summary>
        /// Ids are rebuilt before RefreshAll so the row count and row contents read the new list.
        /// </summary>
        private void OnItemListChanged()
        {
            MakeFriendList();
            UiList.RefreshAll();       //UI를 갱신한다.
            SetInviteNums();
        }

        /// <summary>
        /// Blocked friends are left out and storage order is kept.
        /// </summary>
        private void MakeFriendList()
        {
            friendIds.Clear();

            List<FriendModel> kakaoList = ModelManager.Instance.FriendsStorage.KakaoOnlyFriends;
            foreach (FriendModel model in kakaoList)
            {
                if (model.MessageBlocked == false)
                {
                    friendIds.Add(model.UserId);
                }
            }   
        }

        /// <summary>
        /// Shows the element count of the "invited_friends" ArrayList in the API cache; the entry
        /// must be present.
        /// </summary>
        public void SetInviteNums()
        {
            MemoryKeyValueCache cache = Telreto.FxR.Api.ApiManager.Instance.Cache;
            ArrayList invitedFriendsList = cache["invited_friends"] as ArrayList;
            inviteView.SetInviteNum(invitedFriendsList.Count);
        }

        /// <summary>
        /// The banner is set only when both the config entry and its url are present; otherwise the
        /// view keeps what it had.
        /// </summary>
        private void SetInviteBanner()
        {
            MemoryKeyValueCache cache = Telreto.FxR.Api.ApiManager.Instance.Cache;
            if (cache["config_invite"] != null)
            {
                Hashtable nameHash = cache["config_invite"] as Hashtable;

                if (nameHash["invite_banner_url"] != null)
                {
                    string imageUrl = nameHash["invite_banner_url"] as string;
                    inviteView.SetBannerImage(imageUrl);
                }
            }
        }


        public override int GetListItemCount()
        {
            return friendIds.Count;
        }
        /// <summary>
        /// Assumes each row prefab has an InviteItemController and that the id still resolves in
        /// the storage.
        /// </summary>
        public override Transform GetListItem(int idx, Transform recycle)
        {
            Transform item = recycle;
            if (item == null)
            {
                item = MakeItemToAdd();
            }

            FriendsStorage storage = ModelManager.Instance.FriendsStorage;

            InviteItemController ic = item.GetComponent<InviteItemController>();
            FriendModel friendModel = storage[friendIds[idx]];
            ic.SetItemInfo(friendModel);
            ic.Count = idx;
            return item;
        }
    }
}
