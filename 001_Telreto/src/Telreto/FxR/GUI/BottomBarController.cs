/*
 * Keeps the bottom bar view in step with page navigation and sends its buttons to pages and
 * popups. Init subscribes OnEntityNameChanged to the GUI controller's page-opened event, and
 * OnDestroy removes that subscription. Each opened path sets the title labels, resets the back and
 * home buttons, and picks a sub-menu, quest or main layout by matching the serialized paths. The
 * same handler moves curPath into prevPath, which is the only history the back button has. Several
 * buttons load gotcha, shop, story or fever data first and open their page or popup from the
 * completion callback.
 */
using System;
using System.Collections.Generic;
using Telreto.FxR.Api;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class BottomBarController : LocaleController
    {
        /// <summary>
        /// Page paths are matched to the opened path by plain string equality, and the first branch
        /// that matches decides the layout.
        /// </summary>
        [SerializeField]
        private string mainPath;
        [SerializeField]
        private string invitePath;
        [SerializeField]
        private string mailBoxPath;
        /// <summary>
        /// Several option pages share one sub-menu. The first entry also supplies the title key for
        /// all of them.
        /// </summary>
        [SerializeField]
        private List<string> optionPath;
        [SerializeField]
        private string gotchaPath;
        [SerializeField]
        private string gotchaSelectPath;
        [SerializeField]
        private string presentPath;
        [SerializeField]
        private string questPath;
        [SerializeField]
        private string forgePath;
        [SerializeField]
        private string othersPath;
        [SerializeField]
        private string couponPath;
        [SerializeField]
        private string guidebookPath;

        private BottomBarView bottomBarView;

        /// <summary>
        /// Both start empty. After the first page change prevPath is still empty, so the back
        /// button does nothing until a second page has opened.
        /// </summary>
        private string curPath = string.Empty;
        private string prevPath = string.Empty;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            bottomBarView = view as BottomBarView;

            GUIController.Instance.EntityPageOpenedEvent += OnEntityNameChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Guards the unsubscribe for the case where the GUI controller instance is already
            // null at teardown.
            if (GUIController.Instance != null)
            {
                GUIController.Instance.EntityPageOpenedEvent -= OnEntityNameChanged;
            }
        }


        /// <summary>
        /// 페이지 변경이 있을 때마다 실행하여 타이틀 라벨을 변경하고 상황에 맞게 행동을 변경한다.
        /// </summary>
        public void OnEntityNameChanged(string path)
        {
            // All option paths use the first option entry's title key: with entries A and B,
            // opening B shows "TopBar.A". The quest title always uses the raw path.
            if (optionPath.Contains(path))
                this.bottomBarView.SetTitleLabel(TextManager.Instance["TopBar." + optionPath[0]]);
            else
                this.bottomBarView.SetTitleLabel(TextManager.Instance["TopBar." + path]);
            this.bottomBarView.QuestSetTitleLabel(TextManager.Instance["TopBar." + path]);

            // Back off and home on are the defaults. Only the gotcha branch can turn back on, and
            // a path that matches no branch keeps these defaults and the view's current layout.
            this.bottomBarView.SetActiveBackButton(false);
            this.bottomBarView.SetActiveHomeButton(true);

            if (path == invitePath)
            {
                this.bottomBarView.ToSubMenu(TextManager.Instance["BottomBar.SubLabel.Invite"]);
            }
            else if (path == mailBoxPath)
            {
                this.bottomBarView.ToSubMenu(TextManager.Instance["BottomBar.SubLabel.Mailbox"]);
            }
            else if (optionPath.Contains(path))
            {
                this.bottomBarView.ToSubMenu(TextManager.Instance["BottomBar.SubLabel.Option"]);
            }
            else if (path == forgePath)
            {
                this.bottomBarView.ToSubMenu(TextManager.Instance["BottomBar.SubLabel.Forge"]);
            }
            else if (path == gotchaPath)
            {
                // The same product check drives OnGotchaButtonPressed, which sends holders of this
                // product to the selection page instead.
                if (ModelManager.Instance.ShopStorage.HasGotchaProduct("single_blind_gotcha"))
                {
                    this.bottomBarView.SetActiveBackButton(true);
                }
                else
                {
                    this.bottomBarView.SetActiveBackButton(false);
                }
                this.bottomBarView.ToSubMenu(TextManager.Instance["BottomBar.SubLabel.Gotcha"]);
            }
            else if (path == gotchaSelectPath)
            {
                this.bottomBarView.ToSubMenu(TextManager.Instance["BottomBar.SubLabel.Gotcha"]);
            }
            else if (path == questPath)
            {
                this.bottomBarView.ToQuestMenu();
            }
            else if (path == mainPath)
            {
                this.bottomBarView.ToMainMenu();
            }
            // Only one step of history is kept: each change overwrites prevPath with the page
            // being left.
            prevPath = curPath;
            curPath = path;
        }
        #region Pressed

        private void OnBackButtonPressed()
        {
            // Reopens the page recorded before the current one. With an empty history nothing
            // happens.
            if (!string.IsNullOrEmpty(prevPath))
                GUIController.Instance.OpenEntityPage(prevPath, null);
        }

        public void OnMainButtonPressed()
        {
            GUIController.Instance.OpenEntityPage(mainPath, null);
        }

        public void OnOthersButtonPressed()
        {
            GUIController.Instance.OpenEntityPopup(othersPath, new PopupEntityMetaData() { Title = TextManager.Instance["LaunchPad.MainTitle"] });
        }

        /// <summary>
        /// 가챠 버튼 기능 변경사항
        /// 한번이라도 가챠를 눌렀으면 그 다음부터 가챠를 누를 경우 단챠 다챠 선택판으로 가게 됨
        /// </summary>
        public void OnGotchaButtonPressed(GameObject sender)
        {
            // The page is chosen only after gotcha info has loaded, so the product check sees the
            // loaded shop state. Holders of the product go to the selection page and others go to
            // the plain gotcha page.
            PageInfoUtil.LoadGotchaInfo(() =>
            {
                if (ModelManager.Instance.ShopStorage.HasGotchaProduct("single_blind_gotcha"))
                {
                    GUIController.Instance.OpenEntityPage(gotchaSelectPath, null);
                }
                else
                {
                    GUIController.Instance.OpenEntityPage(gotchaPath, null);
                }
            });
        }

        public void OnNormalStartButtonPressed()
        {
            // Opens the mode select popup at once with only a title and a message. Unlike
            // OpenModeSelectPopup, it sets no OkayAction and loads no shop info.
            GUIController.Instance.OpenEntityPopup("Popup/ModeSelectPopup/ModeSelectPopup", new PopupEntityMetaData() { Title = TextManager.Instance["GameMode.ModeSelect.Title"], Message = TextManager.Instance["GameMode.ModeSelect.Contents"] });
        }
        private void OpenModeSelectPopup()
        {
            var metaData = new PopupEntityMetaData();
            metaData.Title = TextManager.Instance["GameMode.ModeSelect.Title"];
            metaData.Message = TextManager.Instance["GameMode.ModeSelect.Contents"];

            // Okay opens the ready panel flagged as story mode. Cancelling that panel opens the
            // story popup rather than returning to mode select.
            metaData.OkayAction = () =>
            {
                var readyevent = new PopupEntityMetaData();
                readyevent.CancelAction = () =>
                {
                    OpenStoryPopup();
                };
                readyevent.Title = TextManager.Instance["Story.PopupTitle"];
                readyevent["is_story_mode"] = true;
                GUIController.Instance.OpenEntityPopup("Popup/ReadyPopup/ReadyPopupPanel", readyevent);
            };
            // The popup opens only from the callback that runs after the "item" shop info has
            // loaded.
            PageInfoUtil.LoadShopInfo("item", () =>
            {
                GUIController.Instance.OpenEntityPopup("Popup/ModeSelectPopup/ModeSelectPopup", metaData);
            });
        }
        private void OnStoryStartButtonPressed()
        {
            StoryStorage storageForStoryState = ModelManager.Instance.StoryStorage;
            // Without a story storage the press does nothing. Otherwise the story list is
            // refreshed before the popup opens.
            if (storageForStoryState != null)
            {
                storageForStoryState.ForceRefreshStoryListAndInfo(OpenStoryPopup);
            }
        }
        private void OpenStoryPopup()
        {
            var metaData = new PopupEntityMetaData();
            metaData.Title = TextManager.Instance["Story.PopupTitle"];
            metaData.OkayAction = () =>
            {
                var readyevent = new PopupEntityMetaData();
                // Cancel reopens this popup through a fresh call that builds new metadata each
                // time, so the story and ready popups can alternate without limit.
                readyevent.CancelAction = () =>
                {
                    OpenStoryPopup();
                };
                readyevent.Title = TextManager.Instance["Story.PopupTitle"];
                readyevent["is_story_mode"] = true;
                GUIController.Instance.OpenEntityPopup("Popup/ReadyPopup/ReadyPopupPanel", readyevent);
            };
            PageInfoUtil.LoadShopInfo("item", () =>
            {
                GUIController.Instance.OpenEntityPopup("Popup/StoryPopup/StoryPopupPanel", metaData);
            });
        }
        public void OnForgeButtonPressed()
        {
            // The forge page opens only after fever data arrives. On failure the error is handled
            // and every overlay panel is closed instead.
            FeverManager.Instance.RequestFeverData(() =>
              {
                  GUIController.Instance.OpenEntityPage("Page/Forge/ForgePanel", new EntityMetaData());
              }, (errorCode, errorMessage, param) =>
              {
                  ErrorHandleUtil.HandleApiError(errorCode, errorMessage, param);
                  GUIController.Instance.CloseEntityAllOverlayPanels();
              });
        }
        #endregion
    }
}
