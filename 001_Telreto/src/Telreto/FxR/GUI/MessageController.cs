/*
 * Shows the mailbox of presents and claims them in bulk. Init hooks the present storage's change
 * event and draws the list; each change redraws rows through GetListItemCount and GetListItem,
 * which read the storage directly. The two receive buttons check whether anything can be claimed,
 * then share one request that claims either everything or everything except AP. Before the request
 * it totals the presents by award type for analytics and the trophies by id for quest progress.
 * After a successful reply it credits only the trophies that left the mailbox and shows a popup
 * chosen by the server's result code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class MessageController : ListControllerBase2
    {
        private MessageView messageView = null;

        /// <summary>
        /// Logs the screen visit once, when Unity starts the component.
        /// </summary>
        private void Start()
        {
            StatisticsManager.Instance.LogEvent("enter_message");
        }

        /// <summary>
        /// Marks the message screen as the GUI focus and draws the list scrolled to the top.
        /// </summary>
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            messageView = view as MessageView;
            
            PresentStorage storage = ModelManager.Instance.PresentStorage;
            if( storage != null )
            {
                storage.PresentListChanged += OnItemListChanged;
            }

            if (GUIController.Instance != null)
            {
                GUIController.Instance.IsFocusing = GUIController.FocusTo.Message;
            }

            InitList(true);
        }

        /// <summary>
        /// Removes the handler hooked in Init so a destroyed screen no longer receives list
        /// changes; each object is null-checked first.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ModelManager.Instance != null)
            {
                PresentStorage storage = ModelManager.Instance.PresentStorage;
                if (storage != null)
                {
                    storage.PresentListChanged -= OnItemListChanged;
                }
            }
        }


        private void OnItemListChanged()
        {
            InitList(false);
        }

        /// <summary>
        /// Updates the count label from Present_count and Max_present, then refreshes the rows. The
        /// scroll jumps to the top only on the first draw or when the list is already at the top,
        /// so a change while the player is scrolled down keeps their place.
        /// </summary>
        protected void InitList(bool refreshScroll)
        {
            // 메일 받기 숫자.
            var presentStorage = ModelManager.Instance.PresentStorage;
            messageView.SetCount( presentStorage.Present_count, presentStorage.Max_present);

            if(refreshScroll || UiList.VisibleStartIndex == 0)
            {
                UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
            }
            UiList.RefreshAll();
        }

        /// <summary>
        /// Claims everything, or shows an alert when nothing is receivable.
        /// </summary>
        public void OnReceiveAllButtonPressed()
        {
            if (ModelManager.Instance.PresentStorage != null)
            {
                if (ModelManager.Instance.PresentStorage.Receivable)
                {
                    CallReceivePresentWithCondition(true);
                }
                else
                {
                    PopupUtil.ShowAlertPopupTextKey("Error.NoPresentError");
                }
            }
        }

        /// <summary>
        /// Claims everything except AP, with availability checked through ReceivableExceptAP.
        /// </summary>
        public void OnReceiveExceptForAPButtonPressed()
        {
            if (ModelManager.Instance.PresentStorage != null)
            {
                if (ModelManager.Instance.PresentStorage.ReceivableExceptAP)
                {
                    CallReceivePresentWithCondition(false);
                }
                else
                {
                    PopupUtil.ShowAlertPopupTextKey("Error.NoPresentError");
                }
            }
        }

        /// <summary>
        /// receiveAll sets the API flag except_for_ap to 0 when true and 1 when false. The call
        /// returns silently whenever Receivable is false, in either mode.
        /// </summary>
        private void CallReceivePresentWithCondition(bool receiveAll)
        {
            if (ModelManager.Instance.PresentStorage == null)
            {
                // just for safe
                return;
            }

            if (!ModelManager.Instance.PresentStorage.Receivable)
            {
                return;
            }

            PopupUtil.ShowLoadingOverlayPopupText(TextManager.Instance["Message.TryAcceptAll"]);

            // Totals amounts per award type under keys "received_<type>", stored as strings for
            // the analytics call. Image, Text and yg_win_13_ticket are never added, so their keys
            // never exist and later presents of those types are skipped too. Example: trophy
            // presents of 1 and 2 give received_trophy = "3".
            Dictionary<string, string> allPresent = new Dictionary<string, string>();
            var presents = ModelManager.Instance.PresentStorage.Presents;
            foreach (var present in presents)
            {
                string key = "received_" + present.AwardType.ToString().ToLower();
                if (allPresent.ContainsKey(key))
                {
                    allPresent[key] = (int.Parse(allPresent[key]) + present.Amount).ToString();
                }
                else if(present.AwardType != AwardTypeEnum.Image &&
                    present.AwardType != AwardTypeEnum.Text &&
                    present.AwardType != AwardTypeEnum.yg_win_13_ticket)
                {
                    allPresent.Add(key, present.Amount.ToString());
                }
            }

            // 트로피 별도로 추가 로깅 
            Dictionary<string, int> trophyList = new Dictionary<string, int>();
            // Sums trophy amounts per Item_id before the call; the reply then subtracts whatever
            // is still in the mailbox.
            foreach (var present in presents) {
                if (present.AwardType == AwardTypeEnum.Trophy) {
                    // quest 관련 정보
                    string trophyId = present.Item_id;
                    int trophyCount = present.Amount;

                    if (!trophyList.ContainsKey(trophyId)) {
                        trophyList.Add(trophyId, trophyCount);
                    } else {
                        trophyList[trophyId] = trophyList[trophyId] + trophyCount;
                    }
                }
            }

            ApiManager.Instance.CallApi("receive_present_all",
                new Hashtable { { "except_for_ap", receiveAll ? 0 : 1 } },
                (datas) => 
                {
                    // 트로피 획득 로깅
                    var questStorage = ModelManager.Instance.QuestStorage;
                    if (questStorage != null) {
                        // Trophies still in the mailbox after the call were not received and are
                        // not credited.
                        if (datas.ContainsKey("presents")) {
                            // Reads the storage at callback time. Example: Trophy_7 totalled 3
                            // before the call and 1 is still present, so 2 is credited.
                            foreach (var present in ModelManager.Instance.PresentStorage.Presents) {
                                if (present.AwardType == AwardTypeEnum.Trophy && trophyList.ContainsKey(present.Item_id)) {
                                    trophyList[present.Item_id] = trophyList[present.Item_id] - present.Amount;
                                }
                            }
                        }
                        foreach (KeyValuePair<string, int> trophyInfo in trophyList) {
                            // Trophy ids look like "Trophy_<n>". Ids whose remainder is not an
                            // integer, and trophies none of which were received, are not reported.
                            string trophyIdFormat = trophyInfo.Key.Replace("Trophy_", string.Empty);
                            int trophyId = 0;
                            if (trophyInfo.Value > 0 && int.TryParse(trophyIdFormat, out trophyId)) {
                                questStorage.StoreQuestObject(QuestObjectiveType.Collect_Trophy, trophyInfo.Value, 
                                    QuestObjectiveType.Trophy, trophyId);
                            }
                        }
                    }

                    if (datas.ContainsKey("receive_result"))
                    {
                        // The code arrives as a double and is cast to int. A code of 0 means full
                        // success and logs the analytics totals; codes 1 to 3 close the overlay
                        // and show their own alert.
                        int results = (int)((double)datas["receive_result"]);

                        switch(results)
                        {
                            case 0:
                                HandleInviteSucceed("PresentAcceptPopup");
                                StatisticsManager.Instance.LogEventWithParameters("raw_message_receive_all", allPresent);
                                break;

                            case 1:
                                GUIController.Instance.CloseEntityAllOverlayPanels();
                                PopupUtil.ShowAlertPopupTextKey("Message.PresentAcceptPopup.ContentsType1");
                                break;

                            case 2:
                                GUIController.Instance.CloseEntityAllOverlayPanels();
                                PopupUtil.ShowAlertPopupTextKey("Message.PresentAcceptPopup.ContentsType2");
                                break;

                            case 3:
                                GUIController.Instance.CloseEntityAllOverlayPanels();
                                PopupUtil.ShowAlertPopupTextKey("Message.PresentAcceptPopup.ContentsType3");
                                break;
                        }
                    }
                },
                (code, message, param) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.HandleApiError(code, message, param);
                }
            );
        }

        /// <summary>
        /// Closes the loading overlay and shows the alert keyed "Message." plus the given name.
        /// </summary>
        private void HandleInviteSucceed(string popupName)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            PopupUtil.ShowAlertPopupTextKey("Message."+popupName);
        }

        public void Update()
        {
            
        }


        /// <summary>
        /// Uses Present_count rather than the Presents collection's size, so the two must agree for
        /// GetListItem's index to stay in range.
        /// </summary>
        public override int GetListItemCount ()
		{
			PresentStorage presentStorage = ModelManager.Instance.PresentStorage;
			return presentStorage.Present_count;
		}


        /// <summary>
        /// Reuses a recycled row or makes a new one, binds it to the present at idx and stores idx
        /// in the row's Count.
        /// </summary>
        public override UnityEngine.Transform GetListItem (int idx, UnityEngine.Transform recycle)
		{
            if(recycle == null)
            {
                recycle = MakeItemToAdd();
            }

			PresentStorage presentStorage = ModelManager.Instance.PresentStorage;
			PresentModel model = presentStorage.Presents[idx];
			MessageItemController itemController = recycle.GetComponent<MessageItemController>();
			itemController.SetItemInfo(model);
			itemController.Count = idx;
            return recycle;
		}
    }
}
