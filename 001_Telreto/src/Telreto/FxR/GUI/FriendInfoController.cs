/*
 * Shows another user's profile popup and drives one friend button whose meaning depends on the
 * local friend lists. Init reads the target id and social-code flag from the metadata, then checks
 * the sent-request, incoming-request and existing-friend lists in that order to set the button. It
 * then fills the slots and the last-play time from UserInfoStorage. ButtonControl sends a press
 * either to an add request, made by user id or by social code, or to an accept. Each of these
 * shows a loading overlay, calls the API and closes overlays on success or error. Error codes -18,
 * -23 and -19 map to specific alert keys, and any other code goes to ErrorHandleUtil.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class FriendInfoController : PopupController
    {
        private FriendInfoView friendInfoView;
        private string selectedUerId;
        private UserInfoStorage userInfoStroage;
        /// <summary>
        /// Starts true and is set false only when the user is in AskFriendIds, which turns the
        /// button into an accept action for ButtonControl.
        /// </summary>
        private bool addFriendFunction=true;
        private bool useSocialCode;
        
        public override void Init(EntityMetaData metaData)
        {
            userInfoStroage = ModelManager.Instance.UserInfoStorage;
            base.Init(metaData);

            friendInfoView = view as FriendInfoView;

            FriendInfoPopupEntityMetaData friendInfoPopupMeta = metaData as FriendInfoPopupEntityMetaData;
            // metaData must be a FriendInfoPopupEntityMetaData; with any other type the as cast
            // gives null and this line throws.
            selectedUerId = friendInfoPopupMeta.UserId;
            useSocialCode = friendInfoPopupMeta.UseSocialCode;
            
            // The raw entry is checked for null first because Ranking unboxes with (int) and would
            // throw on null. Only ranks above zero are shown.
            if (metaData["ranking"] != null && friendInfoPopupMeta.Ranking > 0)
            {
                friendInfoView.SetRanking(friendInfoPopupMeta.Ranking);
            }

            // A request already sent to this user disables the button.
            foreach (var friend in ModelManager.Instance.FriendsStorage.RequestFriends)
            {
                if (friend.UserId == selectedUerId)
                {
                    friendInfoView.SetButtonDisenable();
                    break;
                }
            }

            // An incoming request from this user turns the button into an accept button and
            // switches ButtonControl to AcceptGameFriend.
            foreach (var askFriendId in ModelManager.Instance.FriendsStorage.AskFriendIds)
            {
                if (askFriendId == selectedUerId)
                {
                    friendInfoView.SetButtonActive(true);
                    friendInfoView.SetGameFriendAcceptText();
                    addFriendFunction = false;
                    break;
                }
            }

            // This check runs last, so its SetButtonActive call comes after whatever the two loops
            // above set.
            if (ModelManager.Instance.FriendsStorage.AppFriendIds.Contains(selectedUerId))
            {
                friendInfoView.SetButtonActive(false);
            }
            else
            {
                friendInfoView.SetButtonActive(true);
            }

            GetInfoFromLocal();
        }
        
        /// <summary>
        /// Indexes UserInfoStorage by selectedUerId, so it must run after Init has set the id. The
        /// slot index i is passed to the view, and a slot without an ActorModel is shown empty.
        /// </summary>
        public void GetInfoFromLocal()
        {
            List<SlotModel> slots = userInfoStroage[selectedUerId].SlotModels;
            for(int i = 0 ; i < slots.Count; i++)
            {
                if(slots[i].ActorModel != null)
                {
                    friendInfoView.SetPreviewActor(slots[i], i);
                }
                else
                {
                    friendInfoView.SetEmptySlot(i);
                }
            }
            
            
            
            friendInfoView.SetFriendInfo(userInfoStroage[selectedUerId]);
            
            SetDateType(userInfoStroage[selectedUerId].LastGameTime);
        }

        /// <summary>
        /// Picks the largest unit that applies. For example, 3 days 5 hours gives
        /// SetDateDayType("3"); 2 hours 10 minutes gives SetDateType("2"); 45 minutes gives
        /// SetDateMinuteType("45"); and 20 seconds gives SetDateSecondType. More than 30 days, or a
        /// time of zero or less, gives SetDefault. An elapsed time of zero or below calls nothing.
        /// </summary>
        private void SetDateType(double lastGameTime)
        {
            if (lastGameTime > 0)
            {
                double currentTime = TimeUtil.UnixTimeNow();
                
                // Both stamps go through the same conversion, so the local-time shift cancels and
                // the difference is the elapsed time.
                TimeSpan timeSpan = UnixTimeStampToDateTime(currentTime) -
                                    UnixTimeStampToDateTime(lastGameTime);

                if (timeSpan.Days > 30)
                {
                    friendInfoView.SetDefault();
                }
                else if (timeSpan.Days > 0)
                {
                    friendInfoView.SetDateDayType(timeSpan.Days.ToString());
                }
                else if (timeSpan.Hours > 0)
                {
                    friendInfoView.SetDateType(timeSpan.Hours.ToString());
                }
                else if (timeSpan.Hours == 0 && timeSpan.Minutes > 0)
                {
                    friendInfoView.SetDateMinuteType(timeSpan.Minutes.ToString());
                }
                else if (timeSpan.Seconds > 0)
                {
                    friendInfoView.SetDateSecondType();
                }
            }
            else
            {
                friendInfoView.SetDefault();
            }
        }
        
        private static DateTime UnixTimeStampToDateTime( double unixTimeStamp )
        {              
            // The Unix epoch, built with an unspecified Kind, which ToLocalTime treats as UTC;
            // AddSeconds also keeps fractional seconds.
            System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                dateTime = dateTime.AddSeconds( unixTimeStamp ).ToLocalTime();
            return dateTime;
        }
        
        // 친구 신청 or 수락 handle
        public void ButtonControl()
        {
            if (addFriendFunction)
            {
                if (useSocialCode)
                {
                    AddSocialFriend();
                }
                else
                {
                    AddGameFriend();    
                }
                
            }
            else
            {
                AcceptGameFriend();
            }
            
        }
        
        // 친구 신청
        private void AddGameFriend()
        {
            string text = string.Format(TextManager.Instance["GameFriendInfo.TryAddGameFriend"],
                ModelManager.Instance.UserInfoStorage[selectedUerId].Nickname);
            PopupUtil.ShowLoadingOverlayPopupTextKey(text);
            // The request is keyed by "user_id"; on success the "request_game_friend" table of the
            // response is handed to AddHandleGetRequestSucceed.
            ApiManager.Instance.CallApi("request_game_friend",
                                        new Hashtable
                                        {
                                            {"user_id", selectedUerId}
                                        },
                                        delegate(Hashtable datas)
                                        {
                                            AddHandleGetRequestSucceed(
                                                datas["request_game_friend"] as
                                                Hashtable);
                                        }, delegate(int code, string message, Hashtable param)
                                           {
                                               // The loading overlay is closed before any alert is
                                               // shown, on every error path.
                                               GUIController.Instance.CloseEntityAllOverlayPanels();
                                               if (code == -18)
                                               {
                                                   PopupUtil.ShowAlertPopupTextKey("Error.GameFriendFull");
                                               }
                                               else if (code == -23)
                                               {
                                                   PopupUtil.ShowAlertPopupTextKey("Error.TagetGameFriendFull");
                                               }
                                               else if (code == -19)
                                               {
                                                   PopupUtil.ShowAlertPopupTextKey("Error.GameFriendRequestFull");
                                               }
                                               else
                                               {
                                                   ErrorHandleUtil.HandleApiError(code, message, param);
                                               }
                                           });
            
        }

        private void AddSocialFriend()
        {
            string text = string.Format(TextManager.Instance["GameFriendInfo.TryAddGameFriend"],
                ModelManager.Instance.UserInfoStorage[selectedUerId].Nickname);
            PopupUtil.ShowLoadingOverlayPopupTextKey(text);
            
            // In this path selectedUerId is sent as "social_code". The nickname text above still
            // looks it up in UserInfoStorage, and success reads the same "request_game_friend" key
            // as the user-id path.
            ApiManager.Instance.CallApi("social_request_game_friend",
                new Hashtable
                {
                    {"social_code", selectedUerId}
                },
                delegate(Hashtable datas)
                {
                    AddHandleGetRequestSucceed(
                        datas["request_game_friend"] as Hashtable);
                }, delegate(int code, string message, Hashtable param)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    if (code == -18)
                    {
                        PopupUtil.ShowAlertPopupTextKey("Error.GameFriendFull");
                    }
                    else if (code == -23)
                    {
                        PopupUtil.ShowAlertPopupTextKey("Error.TagetGameFriendFull");
                    }
                    else if (code == -19)
                    {
                        PopupUtil.ShowAlertPopupTextKey("Error.GameFriendRequestFull");
                    }
                    else
                    {
                        ErrorHandleUtil.HandleApiError(code, message, param);
                    }
                });
        }
        
        /// <summary>
        /// The response table is not read; the overlay is closed, a success alert is shown and the
        /// button is disabled.
        /// </summary>
        private void AddHandleGetRequestSucceed(Hashtable datas)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            PopupUtil.ShowAlertPopupTextKey("GameFriendInfo.SuccessAddGameFriend");
            friendInfoView.SetButtonDisenable();
        }
        
        // 친구 수락
        private void AcceptGameFriend()
        {
            string text = string.Format(TextManager.Instance["GameFriendInfo.TryAcceptGameFriend"],
                ModelManager.Instance.UserInfoStorage[selectedUerId].Nickname);
            PopupUtil.ShowLoadingOverlayPopupTextKey(text);
            // Same flow as the add request, but it calls "accept_game_friend" and reads that key
            // from the response.
            ApiManager.Instance.CallApi("accept_game_friend",
                                        new Hashtable
                                        {
                                            {"user_id", selectedUerId}
                                        },
                                        delegate(Hashtable datas)
                                        {
                                            AcceptHandleGetRequestSucceed(
                                                datas["accept_game_friend"] as
                                                Hashtable);
                                        }, delegate(int code, string message, Hashtable param)
                                           {
                                               GUIController.Instance.CloseEntityAllOverlayPanels();
                                               if (code == -18)
                                               {
                                                   PopupUtil.ShowAlertPopupTextKey("Error.GameFriendFull");
                                               }
                                               else if (code == -23)
                                               {
                                                   PopupUtil.ShowAlertPopupTextKey("Error.TagetGameFriendFull");
                                               }
                                               else if (code == -19)
                                               {
                                                   PopupUtil.ShowAlertPopupTextKey("Error.GameFriendRequestFull");
                                               }
                                               else
                                               {
                                                   ErrorHandleUtil.HandleApiError(code, message, param);
                                               }
                                           });
            
        }
        
        
        /// <summary>
        /// After a successful accept the button is deactivated; addFriendFunction stays false.
        /// </summary>
        private void AcceptHandleGetRequestSucceed(Hashtable datas)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            friendInfoView.SetButtonActive(false);
        }

        /// <summary>
        /// Hides the hero of each slot in the shared ActorWeaponPanel, then closes every popup
        /// except tooltips; the hiding is skipped when SlotModels is null.
        /// </summary>
        private void CloseButton()
        {
            if( userInfoStroage[selectedUerId].SlotModels != null)
            {
                List<SlotModel> slots = userInfoStroage[selectedUerId].SlotModels;
                for(int i = 0 ; i < slots.Count; i++)
                {
                    GUIController.Instance.ActorWeaponPanel.HideHero(slots[i]);
                }
            }
            
            GUIController.Instance.CloseEntityPopupExceptTooltip();
        }
    }
}
