/*
 * Controls one row of the friend list. FriendController sets its index, tab type, and either a
 * banner or a friend model. SetItemInfo keeps the model and passes it to the view along with its
 * last-play time. The button handlers confirm where needed, show a loading overlay, call a server
 * API about that friend, and close the overlay in both the success and failure callbacks. Inviting
 * chains together a confirm popup, a present-box capacity check, a Kakao message and the invite
 * API, then disables the button, logs statistics and records quest progress.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;
using System;
using Telreto.Plugins.KakaoGameCenter;

namespace Telreto.FxR.GUI
{
    public class FriendListItemController : ControllerBase, ItemControllerBase
    {



        private FriendListItemView friendListItemView;

        private FriendModel friendModelToUse;
        public FriendModel FriendModelToUse {
            get { return friendModelToUse; }
        }

        /// <summary>
        /// FriendController.GetListItem stores the row index here.
        /// </summary>
        private int count;
        public int Count { get{ return count; } set { count = value; } }

        private enum apiErrorCode {
            GAME_FRIEND_FULL = -18,
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            this.friendListItemView = this.view as FriendListItemView;
        }


        public void SetItemInfo(ModelBase modelToUse)
        {
            // A null model returns early, so a recycled row keeps the friend it showed before.
            if (modelToUse == null)
            {

                return;
            }

            FriendModel friendModel = modelToUse as FriendModel;

            // The model is stored only once Init has found the view, so before Init the handlers
            // have no friend to act on.
            if (this.friendListItemView != null)
            {
                this.friendModelToUse = friendModel;
                this.friendListItemView.SetItemInfo(this.friendModelToUse);

                // Exact type equality is used, so subclasses and other platform types get no
                // last-play text set.
                if (friendModel.FriendSocialPlatform.GetType() == typeof(FriendTelreto))
                {
                    FriendTelreto pFriend = friendModel.FriendSocialPlatform as FriendTelreto;
                    SetDateType(pFriend.LastGamePlayTime);
                }
                else if (friendModel.FriendSocialPlatform.GetType() == typeof(FriendKakao))
                {
                    FriendKakao kFriend = friendModel.FriendSocialPlatform as FriendKakao;
                    SetDateType(kFriend.LastGamePlayTime);
                }
            }
        }

        /// <summary>
        /// 최근 플레이 날짜, 문구 세팅
        /// <code>lastGameTime</code>이 0보다 크지 않으면
        /// <code>최근 접속 : 1년 전</code>으로 표시
        /// </summary>
        private void SetDateType(double lastGameTime) {
            // Both times are in seconds on the TimeUtil.UnixTimeNow scale. For example, now 1000
            // and last play 400 give a diff of 600, a span of 10 minutes.
            if (lastGameTime > 0)
            {
                double diff = TimeUtil.UnixTimeNow() - lastGameTime; 
                TimeSpan span = TimeSpan.FromSeconds(diff);
                this.friendListItemView.SetLastPlayTime(span);
            }
            else
            {
                this.friendListItemView.SetLastPlayOld();
            }
        }

        public void SetItemType(FriendController.FriendMenuType type)
        {
            if (this.friendListItemView != null)
            {
                this.friendListItemView.SetItemType(type);
            }

        }

        public void SetBannerImage(string url)
        {
            if (this.friendListItemView != null)
            {
                this.friendListItemView.SetBannerImage(url);
            }
        }

        private void OnShowInfoButton(object sender)
        {
            // Tapping your own row does nothing.
            if (friendModelToUse.UserId == ModelManager.Instance.UserDataStorage.UserId)
            {
                return;
            }
            
            // A friend with no nickname gets an alert, and no request is sent.
            if (string.IsNullOrEmpty(friendModelToUse.Nickname))
            {
                PopupUtil.ShowAlertPopupTextKey("GameFriendInfo.NoNameUser");
                return;
            }
            
            // Cached user info opens the popup at once. Otherwise user_info is fetched behind a
            // loading overlay.
            if (ModelManager.Instance.UserInfoStorage.CheckUserInfo(friendModelToUse.UserId))
            {
                GUIController.Instance.OpenEntityPopup("Popup/FriendInfoPopup/FriendInfoPopupPanel", new FriendInfoPopupEntityMetaData() { UserId = friendModelToUse.UserId, UseSocialCode = false });
            }
            else
            {
                string msg = string.Format(TextManager.Instance["GameFriendInfo.TryGetFriendInfo"], friendModelToUse.Nickname);
                PopupUtil.ShowLoadingOverlayPopupText(msg);
                
                ApiManager.Instance.CallApi("user_info", new Hashtable() { { "user_id", friendModelToUse.UserId } }, delegate (Hashtable datas)
                {
                    Hashtable user_info = datas["user_info"] as Hashtable;

                    // The overlay is closed before the popup opens. Caching the info under the
                    // user id lets the next tap skip the request.
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ModelManager.Instance.UserInfoStorage.AddUserInfoData(user_info, friendModelToUse.UserId);
                    GUIController.Instance.OpenEntityPopup("Popup/FriendInfoPopup/FriendInfoPopupPanel", new FriendInfoPopupEntityMetaData() { UserId = friendModelToUse.UserId, UseSocialCode = false });
                }
                , delegate (int code, string message, Hashtable param)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.HandleApiError(code, message, param);
                });
            }
        }

        private void OnAskAcceptButton(object sender)
        {
            // The overlay text is filled with the friend's nickname, and both callbacks close the
            // overlay.
            string msg = string.Format(TextManager.Instance["GameFriendInfo.TryAcceptGameFriend"], friendModelToUse.Nickname);
            PopupUtil.ShowLoadingOverlayPopupText(msg);

            ApiManager.Instance.CallApi("accept_game_friend", new Hashtable() { { "user_id", friendModelToUse.UserId } }, delegate (Hashtable datas)
            {
                GUIController.Instance.CloseEntityAllOverlayPanels();
                PopupUtil.ShowAlertPopupTextKey("GameFriend.SuccessAccept");
            }
            , delegate (int code, string message, Hashtable param)
            {
                GUIController.Instance.CloseEntityAllOverlayPanels();
                ErrorHandleUtil.HandleApiError(code, message, param);
            });
        }

        private void OnAskRefuseButton(object sender)
        {
            // The title and contents texts are joined after the displayed nickname, and
            // refuse_game_friend is called only when the user confirms.
            PopupUtil.ShowAlertPopupOKCancel(TextManager.Instance["GameFriend.RefusePopup.Title"], this.friendListItemView.DisplayedNickname + TextManager.Instance["GameFriend.RefusePopup.Contents"], delegate ()
            {
                string msg = TextManager.Instance["GameFriend.RefusePopup.Title"];
                PopupUtil.ShowLoadingOverlayPopupText(msg);

                ApiManager.Instance.CallApi("refuse_game_friend", new Hashtable() { { "user_id", friendModelToUse.UserId } }, delegate (Hashtable datas)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    PopupUtil.ShowAlertPopupTextKey("GameFriend.SuccessRefuse");
                },
                delegate (int code, string message, Hashtable param)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.HandleApiError(code, message, param);
                });
            });
        }

        private void OnRemoveButton(object sender)
        {
            // Follows the same confirm, overlay and call pattern as refuse, but calls
            // remove_game_friend.
            PopupUtil.ShowAlertPopupOKCancel(TextManager.Instance["GameFriend.RemovePopup.Title"], this.friendListItemView.DisplayedNickname + TextManager.Instance["GameFriend.RemovePopup.Contents"], delegate ()
            {
                string msg = TextManager.Instance["GameFriend.RemovePopup.Title"];
                PopupUtil.ShowLoadingOverlayPopupText(msg);

                ApiManager.Instance.CallApi("remove_game_friend", new Hashtable() { { "user_id", friendModelToUse.UserId } }, delegate (Hashtable datas)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    PopupUtil.ShowAlertPopupTextKey("GameFriend.SuccessRemove");
                },
                delegate (int code, string message, Hashtable param)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.HandleApiError(code, message, param);
                });
            });
        }

        public void OnInviteButtonPressed()
        {
            string title = TextManager.Instance["Invite.TryInvitePopup.Title"];
            // The confirm text uses the friend's Name, where the other popups use Nickname.
            string msg = string.Format(TextManager.Instance["Invite.TryInvitePopup.Contents"], friendModelToUse.Name);
            PopupUtil.ShowAlertPopupOKCancel(title, msg, OnUserWantsInvite);
        }

        private void OnUserWantsInvite()
        {
            // Without a present storage or a friend model, confirming does nothing.
            if (Telreto.FxR.ModelManager.Instance.PresentStorage != null && this.friendModelToUse != null)
            {
                // The invite is allowed only while the present box has room. For example, 50 of 50
                // shows the box-full alert and sends nothing.
                if (Telreto.FxR.ModelManager.Instance.PresentStorage.Present_count < Telreto.FxR.ModelManager.Instance.PresentStorage.Max_present)
                {
                    PopupUtil.ShowLoadingOverlayPopupText(string.Format(Telreto.FxR.TextManager.Instance["Invite.TryInvite"], this.friendModelToUse.Name));

                    // The Kakao message goes to UserIdForKakao, and the server invite is made only
                    // after Kakao reports success.
                    KakaoManager.Instance.SendKakaoMessage(this.friendModelToUse.UserIdForKakao, null
                        , Telreto.FxR.TextManager.Instance["Invite.InviteMessage"], null, OnKakaoInviteSucceed, OnKakaoInviteFailed);
                }
                else
                {
                    PopupUtil.ShowAlertPopupTextKey("Invite.FailInviteMessageBoxFull");
                }
            }

        }

        private void OnKakaoInviteFailed(Telreto.Plugins.KakaoGameCenter.Error error)
        {
            // When Kakao fails, the invite API is never called and the error goes to the Kakao
            // error handler.
            GUIController.Instance.CloseEntityAllOverlayPanels();
            ErrorHandleUtil.HandleKakakaoError(error, null);
        }


        /// <summary>
        /// 카카오에서 전송이 성공한 후 초대 API 전송 
        /// </summary>
        private void OnKakaoInviteSucceed(Hashtable result)
        {
            //초대 API 전송
            ApiManager.Instance.CallApi("invite", new Hashtable() { { "friend_id", friendModelToUse.UserId } }, delegate (Hashtable datas)
            {
                // The alert key is built as "Invite.TryInviteSucceedPopup".
                HandleInviteSucceed("TryInviteSucceedPopup");
            }
            , delegate (int code, string message, Hashtable param)
            {
                GUIController.Instance.CloseEntityAllOverlayPanels();
                ErrorHandleUtil.HandleApiError(code, message, param);

            }
            );
        }

        private void HandleInviteSucceed(string popupName)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            PopupUtil.ShowAlertPopupTextKey("Invite." + popupName);
            // The invite button on this row is disabled after a successful invite.
            friendListItemView.SetInviteEnable(false);

            // 친구 초대 성공 로그
            {
                // The raw counts are logged with all_friends set to Kakao-only plus app friends.
                // For example, 30 plus 12 gives "42".
                StatisticsManager.Instance.LogEventWithParameters("raw_invite",
                    new System.Collections.Generic.Dictionary<string, string>(){
                    { "all_friends", (ModelManager.Instance.FriendsStorage.KakaoOnlyFriends.Count + ModelManager.Instance.FriendsStorage.AppFriends.Count).ToString() },
                    { "app_friends", ModelManager.Instance.FriendsStorage.AppFriends.Count.ToString() },
                    { "invited_friends", ModelManager.Instance.FriendsStorage.InvitedCount.ToString() }
                    });
            }

            // The same counts are logged again through GetRangedSet, with 50, 25 and 25 as the
            // range arguments.
            StatisticsManager.Instance.LogEventWithParameters("invite",
                    StatisticsInfoHelper.DictionaryFactory(
                        StatisticsInfoHelper.GetRangedSet("all_friends", ModelManager.Instance.FriendsStorage.KakaoOnlyFriends.Count + ModelManager.Instance.FriendsStorage.AppFriends.Count,  50)
                        , StatisticsInfoHelper.GetRangedSet("app_friends", ModelManager.Instance.FriendsStorage.AppFriends.Count, 25)
                        , StatisticsInfoHelper.GetRangedSet("invited_friends", ModelManager.Instance.FriendsStorage.InvitedCount, 25)
                ));


            if (ModelManager.Instance.QuestStorage != null) {
                // Each successful invite records one Send_invite step when quest storage exists.
                ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.Send_invite, "1");
            }
        }
    }
}
