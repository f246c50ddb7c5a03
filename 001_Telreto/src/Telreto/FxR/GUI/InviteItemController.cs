/*
 * One row of the invite list. It holds a friend, asks the user to confirm, and checks that the
 * present box is not full. It then sends a message through KakaoManager and, once that succeeds,
 * reports the invite to the server with the "invite" API. Calls run in order:
 * OnInviteButtonPressed, OnUserWantsInvite, OnKakaoInviteSucceed, HandleInviteSucceed. A failure
 * in either the send or the API call closes the overlays and hands the error to ErrorHandleUtil.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class InviteItemController : ControllerBase, ItemControllerBase
    {
        InviteItemView inviteItemView;
        FriendModel friendModelToUse;
        /// <summary>
        /// Row index set by the list controller; nothing in this class reads it.
        /// </summary>
        int count;

        public FriendModel FriendModelToUse
        {
            get
            {
                return friendModelToUse;
            }
        }

        public int Count
        {
            get
            {
                return count;
            }

            set
            {
                count = value;
            }
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            inviteItemView = this.view as InviteItemView;
        }

        /// <summary>
        /// A model that is not a FriendModel casts to null; the friend is stored only once Init has
        /// found the view, so earlier calls change nothing.
        /// </summary>
        public void SetItemInfo (ModelBase modelToUse)
        {
            FriendModel model = modelToUse as FriendModel;

            if(inviteItemView != null)
            {
                inviteItemView.SetItemInfo(model);
                friendModelToUse = model;
            }
        }

        /// <summary>
        /// Requires a friend from SetItemInfo; the friend's name fills the content text's format
        /// placeholder.
        /// </summary>
        public void OnInviteButtonPressed()
        {
            string inviteTitle = TextManager.Instance["Invite.TryInvitePopup.Title"];
            string inviteMessage = string.Format(TextManager.Instance["Invite.TryInvitePopup.Contents"], friendModelToUse.Name);

            PopupUtil.ShowAlertPopupOKCancel(inviteTitle, inviteMessage, OnUserWantsInvite);
        }

        void OnUserWantsInvite()
        {
            if (ModelManager.Instance.PresentStorage != null && friendModelToUse != null)
            {
                // With Max_present 100 and Present_count 100, the box-full popup is shown and
                // nothing is sent.
                if(ModelManager.Instance.PresentStorage.Present_count < ModelManager.Instance.PresentStorage.Max_present)
                {
                    // The loading overlay stays up until a callback closes it with
                    // CloseEntityAllOverlayPanels.
                    PopupUtil.ShowLoadingOverlayPopupText(string.Format(TextManager.Instance["Invite.TryInvite"], friendModelToUse.Name));
                    KakaoManager.Instance.SendKakaoMessage(friendModelToUse.UserIdForKakao, null, TextManager.Instance["Invite.InviteMessage"], null, OnKakaoInviteSucceed, OnKakaoInviteFailed);
                }
                else
                {
                    PopupUtil.ShowAlertPopupTextKey("Invite.FailInviteMessageBoxFull");
                }
            }
        }

        void OnKakaoInviteFailed(Telreto.Plugins.KakaoGameCenter.Error error)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            ErrorHandleUtil.HandleKakakaoError(error, null);
        }

        void OnKakaoInviteSucceed(Hashtable result)
        {
            // The server hears of the invite only after the message send succeeded.
            Telreto.FxR.Api.ApiManager.Instance.CallApi("invite", new Hashtable() { 
                    { "friend_id", friendModelToUse.UserId } 
                },
                (Hashtable datas) =>
                {
                    HandleInviteSucceed("TryInviteSucceedPopup");
                },
                (int code, string message, Hashtable param) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.HandleApiError(code, message, param);
                });
        }

        private static Telreto.FxR.Api.ApiManager.OnFailed vs;

        /// <summary>
        /// popupName is appended to "Invite." to form the popup's text key; the row's button is
        /// then disabled.
        /// </summary>
        void HandleInviteSucceed(string popupName)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            PopupUtil.ShowAlertPopupTextKey("Invite." + popupName);
            inviteItemView.SetButtonEnable(false);
            // Logs raw friend counts: all friends is the message-only friends plus app friends.
            StatisticsManager.Instance.LogEventWithParameters("raw_invite",
                    new Dictionary<string, string> 
                    {
                        {"all_friends", (ModelManager.Instance.FriendsStorage.KakaoOnlyFriends.Count + ModelManager.Instance.FriendsStorage.AppFriends.Count).ToString()},
                        {"app_friends", ModelManager.Instance.FriendsStorage.AppFriends.Count.ToString()},
                        {"invited_friends", ModelManager.Instance.FriendsStorage.InvitedCount.ToString()}
                    });
            // Logs the same three counts passed through GetRangedSet, with 50 for all friends and
            // 25 for the other two.
            StatisticsManager.Instance.LogEventWithParameters("invite",
                StatisticsInfoHelper.DictionaryFactory(StatisticsInfoHelper.GetRangedSet("all_friends", (ModelManager.Instance.FriendsStorage.KakaoOnlyFriends.Count + ModelManager.Instance.FriendsStorage.AppFriends.Count), 50)
                                                                                        , StatisticsInfoHelper.GetRangedSet("app_friends", (ModelManager.Instance.FriendsStorage.AppFriends.Count), 25)
                                                                                        , StatisticsInfoHelper.GetRangedSet("invited_friends", (ModelManager.Instance.FriendsStorage.InvitedCount), 25))); // Invite 블럭화

            // Quest progress is recorded only when a quest storage exists.
            if (ModelManager.Instance.QuestStorage != null)
            {
                ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.Send_invite, "1");
            }
        }
    }
}
