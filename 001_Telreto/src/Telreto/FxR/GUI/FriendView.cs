/*
 * Drives the friend screen's widgets. Init fills the localized labels through TextManager and
 * shows the tab group for the current locale: ja_JP gets its own group, and every other locale
 * gets the ko_KR one. It also shows the invite button only when the cached config_ui hashtable
 * holds a flag set to "Y". Callers then pass a FriendController menu type to SetSelectedTab, which
 * lights the matching tab in the visible TabButtonGroup and toggles the invite counter and the
 * search page. Each TabButtonGroup maps one menu type to each TabOnOffButton, which flips an
 * on/off pair of GameObjects.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Locale;
using System.Collections.Generic;
using UnityEngine;


namespace Telreto.FxR.GUI
{
    public class FriendView : ViewBase
    {
        /// <summary>
        /// Visible only while the invite tab is selected; its label text comes from SetInviteNum.
        /// </summary>
        [SerializeField] private GameObject                           _inviteFriendsCount;
        [SerializeField] private UILabel2                             _inviteFriendsCountLabel;
        /// <summary>
        /// Hidden by Init and shown only when SetSelectedTab receives SEARCH_MENU.
        /// </summary>
        [SerializeField] private GameObject                           searchFriendPage;
        [SerializeField] private StableLabels                         stableLabels;
        [SerializeField] private UILabel2                             mySocialTitleLabel;
        [SerializeField] private UILabel2                             mySocialCodeLabel;
        [SerializeField] private UILabel2                             mySocialInfoLabel;
        [SerializeField] private UILabel2                             searchButtonLabel;
        [SerializeField] private UILabel2                             inviteButtonLabel;
        [SerializeField] private UIInput2                             codeInput;
        [SerializeField] private TabButtonGroup                       _tabButtonGroup_ko_KR;
        [SerializeField] private TabButtonGroup                       _tabButtonGroup_ja_JP;
        [SerializeField] private GameObject                           _tabGroupObj_ko_KR;
        [SerializeField] private GameObject                           _tabGroupObj_ja_JP;
        /// <summary>
        /// Init leaves this hidden unless the config_ui cache entry carries the flag value "Y".
        /// </summary>
        [SerializeField] private GameObject                           inviteButton;   //  Apple App store QA 용 기능 테스트 추가 (애플 심사)

        /// <summary>
        /// Uses the same locale test that Init uses to activate the group objects, so
        /// SetSelectedTab always drives the group that is actually shown.
        /// </summary>
        private TabButtonGroup useTabButtonGroup
        {
            get
            {
                if(LocalizationManager.Instance.IsLocaleType(LocaleType.ja_JP))
                {
                    return _tabButtonGroup_ja_JP;
                }
                else
                {
                    return _tabButtonGroup_ko_KR;
                }
            }
        }

        /// <summary>
        /// Call once the localization, text and model singletons are ready, since every step below
        /// reads them.
        /// </summary>
        public override void Init()
        {
            base.Init();
            stableLabels.SetStableLabels();

            if(LocalizationManager.Instance.IsLocaleType(LocaleType.ja_JP))
            {
                _tabGroupObj_ko_KR.SetActive( false );
                _tabGroupObj_ja_JP.SetActive( true );
            }
            else 
            {
                _tabGroupObj_ko_KR.SetActive( true );
                _tabGroupObj_ja_JP.SetActive( false );
            }

            // When no social code is stored (null or empty), the label keeps whatever text it
            // already had.
            if(mySocialCodeLabel != null && !string.IsNullOrEmpty(ModelManager.Instance.UserDataStorage.SocialCode))
            {
                mySocialCodeLabel.text = ModelManager.Instance.UserDataStorage.SocialCode;
            }

            if( mySocialTitleLabel != null )
            {
                mySocialTitleLabel.text = TextManager.Instance["Invite.SocialCodeTitle"];
            }

            if( mySocialInfoLabel != null )
            {
                mySocialInfoLabel.text = TextManager.Instance["Invite.SocialCodeInfo"];
            }

            if( searchButtonLabel != null )
            {
                searchButtonLabel.text = TextManager.Instance["Invite.SearchButtonLabel"];
            }

            if( inviteButtonLabel != null )
            {
                inviteButtonLabel.text = TextManager.Instance["Invite.InviteButtonLabel"];
            }

            searchFriendPage.SetActive(false);

            //  Apple App store QA 용 기능 테스트 추가 (애플 심사)
            MemoryKeyValueCache Cache = ApiManager.Instance.Cache;
            // If the entry is missing or is not a Hashtable, the button is hidden. A flag with any
            // value other than the string "Y" also hides it, including a non-string value, which
            // the as cast turns into null.
            if((Cache["config_ui"] is System.Collections.Hashtable))
            {
                System.Collections.Hashtable config_ui = Cache["config_ui"] as System.Collections.Hashtable;
                if (config_ui.ContainsKey("apple_qa") && (config_ui["apple_qa"] as string) == "Y")
                {
                    inviteButton.SetActive(true);
                }
                else 
                {
                    inviteButton.SetActive(false);
                }
            }
            else 
            {
                inviteButton.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Returns the raw input text; no trimming or validation happens here.
        /// </summary>
        public string GetInputCode()
        {
            return codeInput.text;
        }

        /// <summary>
        /// Example: SEARCH_MENU lights the search tab, hides the invite counter and shows the
        /// search page. LIST_MENU and ACCEPT_MENU fall into the default branch, which hides both
        /// the counter and the page.
        /// </summary>
        public void SetSelectedTab(FriendController.FriendMenuType tabType)
        {
            useTabButtonGroup.SetSelectedTabButton(tabType);

            switch(tabType)
            {
                case FriendController.FriendMenuType.INVITE_MENU:
                    _inviteFriendsCount.SetActive(true);
                    searchFriendPage.SetActive(false);
                    break;
                case FriendController.FriendMenuType.SEARCH_MENU:
                    _inviteFriendsCount.SetActive(false);
                    searchFriendPage.SetActive(true);
                    break;
                default:
                    searchFriendPage.SetActive(false);
                    _inviteFriendsCount.SetActive(false);
                    break;
            }
        }

        public void SetInviteNum(int num)
        {
            // The count is formatted into the localized "Invite.InviteNum" template, so that
            // template may only use the {0} placeholder, or string.Format throws FormatException.
            _inviteFriendsCountLabel.text = string.Format(TextManager.Instance["Invite.InviteNum"], num);
        }

        /// <summary>
        /// Holds the tab caption labels that are assigned in the inspector. Each list gets a single
        /// localized string for every label in it, so every list must be assigned, because foreach
        /// over a null list throws.
        /// </summary>
        [System.Serializable]
        private class StableLabels
        {
            [SerializeField] private List<UILabel2> inviteButtonLabels;
            [SerializeField] private List<UILabel2> listButtonLabels;
            [SerializeField] private List<UILabel2> acceptButtonLabels;
            [SerializeField] private List<UILabel2> searchButtonLabels;

            public void SetStableLabels()
            {
                foreach(var inviteButtonLabel in inviteButtonLabels)
                {
                    inviteButtonLabel.text =  TextManager.Instance["Invite.StableLabels.KakaoTalkTap"];
                }

                foreach(var listButtonLabel in listButtonLabels)
                {
                    listButtonLabel.text =  TextManager.Instance["Invite.StableLabels.GameFriendTap"];
                }

                foreach(var acceptButtonLabel in acceptButtonLabels)
                {
                    acceptButtonLabel.text =  TextManager.Instance["Invite.StableLabels.FriendPermitTap"];
                }

                foreach(var searchButtonLabel in searchButtonLabels)
                {
                    searchButtonLabel.text =  TextManager.Instance["Invite.StableLabels.SearchTap"];
                }
            }
        }
    }

    /// <summary>
    /// Holds one on/off button per friend menu; the instance used comes from
    /// FriendView.useTabButtonGroup.
    /// </summary>
    [System.Serializable]
    public class TabButtonGroup
    {
        [SerializeField] private TabOnOffButton _kakaoButton;
        [SerializeField] private TabOnOffButton _listButton;
        [SerializeField] private TabOnOffButton _searchButton;
        [SerializeField] private TabOnOffButton _acceptButton;

        /// <summary>
        /// Each button compares tabType with its own menu type. A known menu type turns on exactly
        /// one button, and any other value turns all four off.
        /// </summary>
        public void SetSelectedTabButton(FriendController.FriendMenuType tabType)
        {
            _kakaoButton.SetInOn(tabType == FriendController.FriendMenuType.INVITE_MENU);
            _listButton.SetInOn(tabType == FriendController.FriendMenuType.LIST_MENU);
            _searchButton.SetInOn(tabType == FriendController.FriendMenuType.SEARCH_MENU);
            _acceptButton.SetInOn(tabType == FriendController.FriendMenuType.ACCEPT_MENU);
        }

        /// <summary>
        /// Gives the same result as passing a menu type that none of the four buttons match.
        /// </summary>
        public void HideAll()
        {
            _kakaoButton.SetInOn(false);
            _listButton.SetInOn(false);
            _searchButton.SetInOn(false);
            _acceptButton.SetInOn(false);
        }
    }

    [System.Serializable]
    public class TabOnOffButton
    {
        [SerializeField] private GameObject off;
        [SerializeField] private GameObject on;

        /// <summary>
        /// Either object may be null; the other one is still toggled, so a button with only an "on"
        /// object simply appears and disappears.
        /// </summary>
        public void SetInOn(bool isOn)
        {
            if( on != null )
            {
                on.SetActive(isOn);
            }
            if( off != null )
            {
                off.SetActive(!isOn);
            }
        }
    }
}
