/*
 * Runs the friend screen, whose tabs share one lazily built UiList. Init reads the invite URLs
 * from the API cache and subscribes to FriendsStorage changes. It then builds three id lists:
 * Kakao-only invitees, game friends and pending requests, and picks the starting tab. UiList pulls
 * rows through GetListItemCount and GetListItem, which read those lists according to menuType.
 * OnItemListChanged rebuilds the lists whenever storage changes, and OnDestroy removes the
 * subscription.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;

using Telreto.FxR.Api;
using Telreto.Plugins.KakaoGameCenter;
using Telreto.FxR.Locale;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class FriendController : ListControllerBase2
    {
        public enum FriendMenuType
        {
            INVITE_MENU,
            LIST_MENU,
            SEARCH_MENU,
            ACCEPT_MENU
        }

        private FriendView friendView;

        private List<string> inviteFriendIds = new List<string>();
        private List<string> gameFriendIds = new List<string>();
        private List<string> askFriendIds = new List<string>();

        /// <summary>
        /// ACCEPT_MENU is never chosen by Init, so the first ChageTap call always sees a different
        /// tab and updates the view.
        /// </summary>
        private FriendMenuType menuType = FriendMenuType.ACCEPT_MENU;

        private string inviteUrl;
        private string inviteBannerUrl;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            this.friendView = this.view as FriendView;

            inviteFriendIds.Clear();
            gameFriendIds.Clear();
            askFriendIds.Clear();

            MemoryKeyValueCache cache = ApiManager.Instance.Cache;

            // If config_invite is missing or is not a Hashtable, both URLs stay null. The invite
            // tab then has no banner row, and OpenInvitePage does nothing.
            if (cache["config_invite"] != null && cache["config_invite"] is Hashtable) {
                Hashtable ht = cache["config_invite"] as Hashtable;
                inviteUrl = ht["invite_friend_url"] as string;
                inviteBannerUrl = ht["invite_banner_url"] as string;
            }

            if (ModelManager.Instance != null && ModelManager.Instance.FriendsStorage != null)
            {
                // Removing a freshly built Action in OnDestroy still works, because delegates
                // compare equal by target and method.
                ModelManager.Instance.FriendsStorage.FriendsStorageChanged += new Action(OnItemListChanged);
            }

            RefreshInvitedFriendNum();
            RefreshInviteFriendList();
            RefreshGameFriendList();


            // Under ja_JP the screen opens on search when there are no game friends and on the
            // list otherwise. Every other locale opens on the invite tab.
            if( LocalizationManager.Instance.IsLocaleType(LocaleType.ja_JP) )
            {
                if( this.gameFriendIds.Count == 0 )
                {
                    ChageTap(FriendMenuType.SEARCH_MENU);
                }
                else
                {
                    ChageTap(FriendMenuType.LIST_MENU);
                }
            }
            else
            {
                ChageTap(FriendMenuType.INVITE_MENU);
            }

            // This refresh runs even when ChageTap skipped its own, for example on a repeat Init
            // where the tab is already set.
            UiList.RefreshAll();
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
        }

        void Start()
        {
            // 친구 화면 진입 로그
            StatisticsManager.Instance.LogEvent("enter_friend");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ModelManager.Instance != null && ModelManager.Instance.FriendsStorage != null)
            {
                ModelManager.Instance.FriendsStorage.FriendsStorageChanged -= new Action(OnItemListChanged);
            }
        }


        public void OnTabButtonPressed(GameObject sender)
        {
            string tab = sender.GetComponent<StringTag>().StrTag;
            // The tag is uppercased to match the enum names, and INVITE_MENU is passed as the
            // fallback value.
            FriendMenuType tabType = EnumParser.Parse<FriendMenuType>(tab.ToUpper(), FriendMenuType.INVITE_MENU);
            ChageTap(tabType);
        }

        private void ChageTap(FriendMenuType tabType)
        {
            // Pressing the current tab again does nothing, so the scroll position is kept.
            if (this.menuType != tabType)
            {
                this.menuType = tabType;
                this.friendView.SetSelectedTab(menuType);

                UiList.RefreshAll();
                UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
            }
        }

        private void OnItemListChanged()
        {
            RefreshInvitedFriendNum();
            RefreshInviteFriendList();
            RefreshGameFriendList();

            UiList.RefreshAll();

            // The list snaps back to the front only when it is already at the top, so a user who
            // has scrolled down keeps their place.
            if (UiList.VisibleStartIndex == 0)
                UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);

        }


        private void RefreshInvitedFriendNum()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;

            if (cache.ContainsKey("invited_friends"))
            {
                // The cached value is read as an ArrayList, and only its Count is shown.
                ArrayList arr = cache["invited_friends"] as ArrayList;
                friendView.SetInviteNum(arr.Count);
            }
            else
            {
                friendView.SetInviteNum(0);
            }
        }

        private void RefreshInviteFriendList()
        {
            inviteFriendIds.Clear();
            
            if ((Telreto.FxR.ModelManager.Instance.FriendsStorage != null))
            {
                FriendsStorage storage = ModelManager.Instance.FriendsStorage;
                List<FriendModel> list = storage.KakaoOnlyFriends;
                foreach( FriendModel friend in list )
                {
                    // Friends who block messages cannot receive an invite, so they are not listed.
                    if (friend.MessageBlocked) continue;
                    inviteFriendIds.Add(friend.UserId);
                }
            }
           
        }

        private void RefreshGameFriendList()
        {
            gameFriendIds.Clear();
            // Both lists are rebuilt together because they come from the same storage snapshot.
            askFriendIds.Clear();

            if (Telreto.FxR.ModelManager.Instance.FriendsStorage != null)
            {
                FriendsStorage friendStorage = ModelManager.Instance.FriendsStorage;
                gameFriendIds.AddRange(friendStorage.GameFriendIds);
                // Game friends are sorted by LastGamePlayTime, most recent first. For example,
                // times 200 and 100 give a difference of +100, the comparer returns -1, and the
                // friend at 200 comes first. Entries whose platform is not FriendTelreto compare
                // as equal.
                gameFriendIds.Sort(delegate (string lh, string rh)
                {
                    FriendTelreto lFriend = friendStorage[lh].FriendSocialPlatform as FriendTelreto;
                    FriendTelreto rFriend = friendStorage[rh].FriendSocialPlatform as FriendTelreto;
                    if (lFriend == null || rFriend == null)
                    {
                        return 0;
                    }

                    double timeDiff = lFriend.LastGamePlayTime - rFriend.LastGamePlayTime;
                    if (timeDiff > 0)
                    {
                        return -1;
                    }
                    else if (timeDiff < 0)
                    {
                        return 1;
                    }
                    return 0;
                });

                // Requests keep the storage order and are not sorted.
                askFriendIds.AddRange(friendStorage.AskFriendIds);
            }

        }

        public override int GetListItemCount()
        {
            switch (this.menuType)
            {
                case FriendMenuType.INVITE_MENU:
                    // A banner adds one extra row at the front. For example, 3 invitees plus a
                    // banner make 4 rows.
                    if (string.IsNullOrEmpty(this.inviteBannerUrl))
                        return this.inviteFriendIds.Count;
                    else
                        return this.inviteFriendIds.Count + 1;

                case FriendMenuType.LIST_MENU:
                    return this.gameFriendIds.Count;

                case FriendMenuType.ACCEPT_MENU:
                    return this.askFriendIds.Count;
            }
            // SEARCH_MENU and any other tab produce no rows.
            return 0;
        }

        public override Transform GetListItem(int idx, Transform recycle)
        {
            // A recycled transform is reused, and a new item is made only when none is passed in.
            Transform item = recycle;
            if (item == null) 
            {
                item = MakeItemToAdd();
            }

            FriendsStorage friendStorage = ModelManager.Instance.FriendsStorage;
            FriendListItemController friendListItemController = item.GetComponent<FriendListItemController>();

            friendListItemController.Count = idx;
            friendListItemController.SetItemType(menuType);

            switch (this.menuType)
            {
                case FriendMenuType.INVITE_MENU:
                    if (string.IsNullOrEmpty(this.inviteBannerUrl))
                    {
                        string fId = this.inviteFriendIds[idx];
                        FriendModel fModel = friendStorage[fId];
                        friendListItemController.SetItemInfo(fModel);
                    }
                    else {
                        // Row 0 is the banner, so row n shows inviteFriendIds[n-1]. For example,
                        // row 1 shows the first invitee.
                        if (idx <= 0)
                        {
                            friendListItemController.SetBannerImage(this.inviteBannerUrl);
                        }
                        else {
                            string fId = this.inviteFriendIds[idx-1];
                            FriendModel fModel = friendStorage[fId];
                            friendListItemController.SetItemInfo(fModel);
                        }
                    }
                    break;

                case FriendMenuType.LIST_MENU:
                    {
                        string fId = this.gameFriendIds[idx];
                        FriendModel fModel = friendStorage[fId];
                        friendListItemController.SetItemInfo(fModel);
                    }
                    break;

                case FriendMenuType.ACCEPT_MENU:
                    {
                        string fId = this.askFriendIds[idx];
                        // Requests are looked up through AskFriendTable, not through the storage
                        // indexer the other tabs use.
                        FriendModel fModel = friendStorage.AskFriendTable[fId];
                        friendListItemController.SetItemInfo(fModel);
                    }
                    break;

                default:
                    break;
            }


            return item;
        }


        private void OpenInvitePage()
        {
            if (inviteUrl != null)
            {
                // The user's social code is appended directly to the configured URL.
                Application.OpenURL(inviteUrl + ModelManager.Instance.UserDataStorage.SocialCode);
            }
        }

        private void OnSearchButtonPressed()
        {
            // The typed code is sent as social_code. On success the user info is cached under that
            // code, and the popup opens with UseSocialCode set so it looks the user up by code.
            string socialCode = this.friendView.GetInputCode();

            Hashtable reqData = new Hashtable() 
            {
                {"social_code",socialCode}
            };

            ApiManager.Instance.CallApi("social_user_info", reqData, delegate (Hashtable data) {
                Hashtable user_info = data["user_info"] as Hashtable;
                ModelManager.Instance.UserInfoStorage.AddUserInfoData(user_info, socialCode);
                GUIController.Instance.OpenEntityPopup("Popup/FriendInfoPopup/FriendInfoPopupPanel", new FriendInfoPopupEntityMetaData() { UserId = socialCode, UseSocialCode = true });
            }, delegate (int code, string msg, Hashtable param) {
                // Codes -52 and -15 get their own alert texts, and every other code goes to the
                // general handler.
                if (code == -52) {
                    PopupUtil.ShowAlertPopupTextKey("Invite.InvalidSocialCodeError");
                }
                else if (code == -15)
                {
                    PopupUtil.ShowAlertPopupTextKey("Invite.UnregisterdSocialCodeError");
                }
                else {
                    ErrorHandleUtil.HandleApiError(code, msg, param);
                }
            });
        }
    }



}
