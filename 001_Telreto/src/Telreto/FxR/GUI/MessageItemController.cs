/*
 * Drives one row of a message list whose entries are gifts. SetItemInfo keeps the PresentModel and
 * passes it to the view, and the row's buttons then act on that stored gift. Gifts with a payload,
 * and any gift deleted here, go through the receive_present API. Text and Image gifts go through
 * present_detail and open a popup, and the two team vote buttons send event/win_13_vote. Each API
 * call shows a loading overlay first and closes overlays in both its success and its error
 * callback.
 */
using System;
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class MessageItemController : ControllerBase, ItemControllerBase
	{
		/// <summary>
		/// Taken from the controller's view in Init. It stays null when the view is not a
		/// MessageItemView, and then no view updates happen.
		/// </summary>
		MessageItemView messageItemView;
		/// <summary>
		/// The gift that every button handler acts on; null until SetItemInfo receives a
		/// PresentModel.
		/// </summary>
		PresentModel presentToUse;
		int count;

		public MessageItemController()
			: base()
		{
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

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			messageItemView = (view as MessageItemView);
		}

		/// <summary>
		/// Models that are not a PresentModel are ignored, so the previously stored gift stays in
		/// place.
		/// </summary>
		public void SetItemInfo (ModelBase modelToUse)
		{
			if (modelToUse is PresentModel) {
				SetItemInfo(modelToUse as PresentModel);
			}
		}

		void SetItemInfo(PresentModel presentToUse)
		{
			if (messageItemView != null) {
				// The thumbnail is copied from the cached config_special_vote table before the
				// view's own SetItemInfo call, so it is already set when that call runs. A missing
				// table or key leaves the view's earlier value.
				if(presentToUse.AwardType == AwardTypeEnum.yg_win_13_ticket) {
					MemoryKeyValueCache mc = ApiManager.Instance.Cache;
					if (mc ["config_special_vote"] != null) {
						Hashtable reponseData = mc ["config_special_vote"] as Hashtable;
						if (reponseData ["special_vote_url_thumbnail"] != null) {
							messageItemView.WinThumNailUrl = reponseData ["special_vote_url_thumbnail"] as string;
						}
					}
				}
				messageItemView.SetItemInfo (presentToUse);
			}
			// Stored even when the view is null, so the buttons still act on this gift.
			this.presentToUse = presentToUse;
		}

		public void OnPresentButtonPressed()
		{
			if (presentToUse != null) {
				// Gifts with a payload are claimed directly; Text and Image gifts only fetch
				// their detail, which does not claim them.
				if (presentToUse.AwardType != AwardTypeEnum.Text && presentToUse.AwardType != AwardTypeEnum.Image) {
					ReceivePresent (presentToUse, true);
				} 
				else {
					PopupUtil.ShowLoadingOverlayPopupText(TextManager.Instance["Message.TryReceive"]);
					ApiManager.Instance.CallApi("present_detail", new Hashtable(){{"present_id", presentToUse.Id}},
					                   delegate(Hashtable datas) {
						GUIController.Instance.CloseEntityAllOverlayPanels();
						HandleDetailPresent(datas);
					}, 
					                   delegate(int code, string message, Hashtable param) {
						GUIController.Instance.CloseEntityAllOverlayPanels();
						ErrorHandleUtil.HandleApiError (code, message, param);
					});
				}
			}
		}

		void HandleReceiveSucceed(string popupName, bool showResult)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels ();
			if (showResult) {
				PopupUtil.ShowAlertPopupTextKey ("Message." + popupName);
			}
		}

		void HandleDetailPresent(Hashtable datas)
		{
			// The response must hold a present_detail table with type, id and url_or_text, or
			// nothing is shown. A missing or unknown type string parses to Text and falls into the
			// default case.
			if (datas.ContainsKey("present_detail")) {
				Hashtable presentDetail = datas["present_detail"] as Hashtable;
				if (presentDetail.ContainsKey("type") && presentDetail.ContainsKey("id") && presentDetail.ContainsKey("url_or_text")) {
					AwardTypeEnum awardType = EnumParser.Parse<AwardTypeEnum>(presentDetail["type"] as string, AwardTypeEnum.Text);
					switch(awardType) {
					default :
						// Any type other than Image shows the text in an alert, and its callback
						// opens link only when link is a string.
						PopupUtil.ShowAlertPopup(TextManager.Instance["Message.DefaultMessage"], presentDetail["url_or_text"] as string, delegate(){
							if(presentDetail["link"] is string) {
								OpenURLUtil.OpenURL(presentDetail["link"] as string);
							}} );
						break;
					case AwardTypeEnum.Image :
							PopupUtil.ShowImagePopup(presentDetail["url_or_text"] as string, presentDetail["link"]as string );
						break;	
					}
				}
			}
		}
		
		public void OnDeleteButtonPressed()
		{
			// Deleting is a receive without the result popup: after confirmation the gift is
			// claimed with showResult false.
			PopupUtil.ShowAlertPopupOKCancel("Message.AskReallyDelete",
			                                 delegate
			{
				ReceivePresent(presentToUse, false);
			});
		}

		void ReceivePresent(PresentModel presentToUse, bool showResult)
		{
			if (presentToUse != null) {
				// The type and amount strings are taken before the call so the success callback
				// can use them for the statistics event.
				string awardTypeString = presentToUse.AwardType.ToString();
				string amountString = presentToUse.Amount.ToString();
				PopupUtil.ShowLoadingOverlayPopupText(TextManager.Instance["Message.TryAccept"]);
				ApiManager.Instance.CallApi("receive_present", new Hashtable(){{"present_id", presentToUse.Id}}, delegate(Hashtable datas) {
					HandleReceiveSucceed("PresentAcceptPopup", showResult);
					// Trophy gifts also count toward quests. An Item_id of "Trophy_12" becomes 12,
					// and the amount is stored as Collect_Trophy progress; an id that does not
					// parse to an int is skipped.
					if (presentToUse.AwardType == AwardTypeEnum.Trophy) {
						QuestStorage questStorage = ModelManager.Instance.QuestStorage;
						if (questStorage != null) {
							string trophyId = presentToUse.Item_id.Replace("Trophy_", string.Empty);
							int convertedTrophyId = 0;
							if (int.TryParse(trophyId, out convertedTrophyId)) {
								questStorage.StoreQuestObject (QuestObjectiveType.Collect_Trophy, presentToUse.Amount, QuestObjectiveType.Trophy, convertedTrophyId);
							}
						}
					}
					// The parameter key holds the lowercased type, so a Trophy gift with Amount 3
					// logs {"received_trophy": "3"}.
					StatisticsManager.Instance.LogEventWithParameters("raw_message_receive",
					                                                  new System.Collections.Generic.Dictionary<string, string>(){{"received_" + awardTypeString.ToLower(), amountString}});
					}, delegate(int code, string message, Hashtable param) {
					GUIController.Instance.CloseEntityAllOverlayPanels();
					ErrorHandleUtil.HandleApiError (code, message, param);
				});
			}
		}

		void sendVoteResult(string team)
		{
			if(presentToUse != null) {
				PopupUtil.ShowLoadingOverlayPopupText(TextManager.Instance["WinVote.TryVote"]);
				// The team letter is sent in upper case, so "a" becomes "A".
				ApiManager.Instance.CallApi("event/win_13_vote", new Hashtable(){{"team", team.ToUpper()}, {"present_id", presentToUse.Id}}, delegate(Hashtable datas) {
					GUIController.Instance.CloseEntityAllOverlayPanels();

					// On success all popups close as well as the overlays, and the result popup is
					// built from the team and the config_special_vote cache keys.
					GUIController.Instance.CloseEntityAllPopups();

					PopupUtil.ShowImageButtonPopup(
						team.ToUpper(),
						"config_special_vote",
						"special_vote_url_noty"
						);
				}, delegate(int code, string message, Hashtable param) {
					GUIController.Instance.CloseEntityAllOverlayPanels();
					ErrorHandleUtil.HandleApiError (code, message, param);
				});
			}
		}

		public void OnATeamVoteButtonPressed()
		{
			string team = "a";
			// The popup's input string is not used; the team fixed above is what gets sent.
			PopupUtil.ShowEventVotePopup (team, (string input) => {
				sendVoteResult(team);
			});
		}

		public void OnBTeamVoteButtonPressed()
		{
			string team = "b";
			PopupUtil.ShowEventVotePopup (team, (string input) => {
				sendVoteResult(team);
			});
		}
	}
}
