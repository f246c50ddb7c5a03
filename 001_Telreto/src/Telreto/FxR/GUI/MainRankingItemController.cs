/*
 * Fills and handles one row of the main ranking list. MainRankingController calls one of the
 * Set*Info methods with the row's index, owner flag, user id and score; the row keeps these values
 * and passes them to its view. For friend rows it also points the row's button at the invite or
 * select handler. The friend-info path checks that the player has a nickname in the currently
 * focused league list, then opens the info popup from cached data or after fetching it from the
 * server.
 */
using System.Collections;
using Telreto.FxR.Api;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class MainRankingItemController : LocaleController
    {
        private MainRankingController parentListController = null;

        private string userId = null;
        private bool isMine = false;
        private long score = 0L;
        private int index = 0;
        private string badgeInfo = null;
        private MainRankingItemView mainRankingItemView = null;
        private int count = 0;

        public int Count{
            get{
                return count;
            }
            set{
                count = value;
            }
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            mainRankingItemView = view as MainRankingItemView;
        }

        /// <summary>
        /// Points the row's UIButtonMessage at a handler by name, so a tap calls OnInviteSelected
        /// on invite rows and OnItemSelected on other rows. The badge key gets a "badge_" prefix,
        /// so a null badge becomes just "badge_".
        /// </summary>
        public void SetItemInfo(MainRankingController parentListController, int index, bool isMine, string userId, long score, string badgeInfo, bool isInvite)
        {
            var itemUiButtonMessage = GetComponent<UIButtonMessage>();
            if(isInvite)
            {
                itemUiButtonMessage.functionName = "OnInviteSelected"; // 초대하기(용도바뀜)
            }
            else
            {
                itemUiButtonMessage.functionName = "OnItemSelected";
            }

            this.parentListController = parentListController;
            this.userId = userId;
            this.isMine = isMine;
            this.score = score;
            this.index = index;
            this.badgeInfo = "badge_" + badgeInfo;

            // The view is assigned in Init; without it the row keeps its data but draws nothing.
            if(mainRankingItemView != null)
            {
                mainRankingItemView.SetItemInfo(index, isMine, userId, score, isInvite, this.badgeInfo);
            }
        }

        /// <summary>
        /// Global rows carry no badge or invite flag, and the button's handler name is left as it
        /// was.
        /// </summary>
        public void SetGlobalItemInfo(MainRankingController parentListController, int index, bool isMine, string userId, long score)
        {
            this.parentListController = parentListController;
            this.userId = userId;
            this.isMine = isMine;
            this.score = score;
            this.index = index;

            if(mainRankingItemView != null)
            {
                mainRankingItemView.SetGlobalItemInfo(index, isMine, userId, score);
            }
        }

        /// <summary>
        /// Same as SetGlobalItemInfo, except that the view draws the row as a Hell-mode row.
        /// </summary>
        public void SetHellItemInfo(MainRankingController parentListController, int index, bool isMine, string userId, long score) {
            this.parentListController = parentListController;
            this.userId = userId;
            this.isMine = isMine;
            this.score = score;
            this.index = index;

            if (mainRankingItemView != null) {
                mainRankingItemView.SetHellItemInfo(index, isMine, userId, score);
            }
        }

        public void SetItemInfo(bool isDebug, int index)
        {
            mainRankingItemView.SetItemInfo(isDebug, index);
        }


        #region 아래는 현재 사용 X
        public void OnSendApButtonPressed()
        {

        }


        public void OnInvitePageButtonPressed()
        {
        }

        public void OnRecvOnOffButtonPressed()
        {
        }

        public void OnNPCPresentButtonPressed()
        {
        }

        #endregion


        public void OnItemSelection()
        {

        }


        /// <summary>
        /// Loads invite data first and opens the friend page only from the completion callback.
        /// </summary>
        public void OnInviteSelected()
        {
            PageInfoUtil.LoadInviteInfo(() =>
            {
                GUIController.Instance.OpenEntityPage("Page/Friend/FriendPanel", null);
            });
        }

        /// <summary>
        /// Does nothing for the player's own row. A player whose entry in the focused league list
        /// has an empty nickname gets an alert instead of the popup; the Hell list is also read as
        /// GlobalRankingStorage.LeagueMate.
        /// </summary>
        private void FriendInfo()
        {
            var userInfoStorage = ModelManager.Instance.UserInfoStorage;
            var globalRankingStorage = ModelManager.Instance.GlobalRankingStorage;
            var HellRankingStorage = ModelManager.Instance.HellRankingStorage;

            if (userId == ModelManager.Instance.UserDataStorage.UserId)
            {
                return;
            }

            // 이름이 없는 경우
            if (ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking) {
                foreach (GlobalRankingStorage.LeagueMate leagueMate in globalRankingStorage.GlobalLeagueList) {
                    if (leagueMate.UserId == userId && string.IsNullOrEmpty(leagueMate.Nickname)) {
                        PopupUtil.ShowAlertPopupTextKey("GameFriendInfo.NoNameUser");
                        return;
                    }
                }
            } else {
                foreach (GlobalRankingStorage.LeagueMate leagueMate in HellRankingStorage.HellLeagueList) {
                    if (leagueMate.UserId == userId && string.IsNullOrEmpty(leagueMate.Nickname)) {
                        PopupUtil.ShowAlertPopupTextKey("GameFriendInfo.NoNameUser");
                        return;
                    }
                }
            }

            // Cached info opens the popup at once; otherwise the info is fetched and the popup
            // opens on success.
            if (userInfoStorage.CheckUserInfo(userId))
            {
                OpenGameFriendInfoPanel();
            }
            else
            {
                GetInfoFromServer();
            }

        }

        /// <summary>
        /// index is zero-based, so the popup shows index + 1 as the rank.
        /// </summary>
        private void OpenGameFriendInfoPanel()
        {
            GUIController.Instance.OpenEntityPopup("Popup/FriendInfoPopup/FriendInfoPopupPanel", 
                new FriendInfoPopupEntityMetaData(){ UserId = userId, UseSocialCode = false, Ranking = index + 1 }
                );
        }

        /// <summary>
        /// Shows a loading overlay naming the row's displayed user, then calls user_info. Both the
        /// success and the failure path close the overlay, and on failure the error goes to the
        /// shared handler.
        /// </summary>
        private void GetInfoFromServer()
        {

            var userName = mainRankingItemView.DisplayedUserName;
            var format = TextManager.Instance["GameFriendInfo.TryGetFriendInfo"];
            var text = string.Format(format, userName);

            PopupUtil.ShowLoadingOverlayPopupText(text);
            ApiManager.Instance.CallApi("user_info",
                new Hashtable() { {"user_id", userId } }, 
                (datas) => { HandleGetInfoSucceed(datas["user_info"] as Hashtable);}, 
                (code, message, param) => { GUIController.Instance.CloseEntityAllOverlayPanels(); ErrorHandleUtil.HandleApiError(code, message, param); }
            );
        }

        /// <summary>
        /// Caches the fetched info under this row's userId before opening the popup, so
        /// CheckUserInfo finds it next time.
        /// </summary>
        private void HandleGetInfoSucceed(Hashtable datas)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            ModelManager.Instance.UserInfoStorage.AddUserInfoData(datas, userId);
            OpenGameFriendInfoPanel();
        }
    }
}
