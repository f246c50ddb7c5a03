/*
 * Binds one quest to a list row, showing the averaged objective progress and a countdown to the
 * due date, and handles the row's refresh and complete buttons. SetItemInfo keeps the due
 * timestamp in remainTime, and SetDateType reads it both when the row is bound and whenever
 * QuestStorage raises QuestRefreshTimeChanged. The refresh button asks to confirm a paid refresh
 * priced from the refresh_quest shop product, then calls quest_refresh. The complete button calls
 * quest_complete, and on success it rebuilds the parent QuestController's list and QuestView's
 * counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class QuestItemController : ControllerBase
	{
		/// <summary>
		/// Holds the quest's due date as a Unix timestamp in seconds, not a duration; zero or less
		/// shows no countdown.
		/// </summary>
		double remainTime;
		QuestItemView questItemView;
		QuestContainer questToUse;
		int count;
		
		public QuestItemController() : base()
		{
		}

		public QuestContainer QuestToUse
		{ 
			get 
			{
				return questToUse;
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
		
		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			questItemView = (view as QuestItemView);
			if (ModelManager.Instance.QuestStorage != null) {
				ModelManager.Instance.QuestStorage.QuestRefreshTimeChanged += new System.Action(SetDateType);
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (ModelManager.Instance.QuestStorage != null) {
				ModelManager.Instance.QuestStorage.QuestRefreshTimeChanged -= new System.Action(SetDateType);
			}
		}

		/// <summary>
		/// With no view nothing is stored, so questToUse keeps its previous quest.
		/// </summary>
		public void SetItemInfo (QuestContainer questContainerToUse)
		{
			if (questItemView != null) {
				settingProgress(questContainerToUse);
				remainTime = questContainerToUse.timeStampDuedate;
				SetDateType();
				questItemView.SetItemInfo (questContainerToUse);
				questToUse = questContainerToUse;
			}
		}

		void SetDateType()
		{
			double remainDate = remainTime;
			if (remainDate > 0) {
				double nowDate = TimeUtil.UnixTimeNow();
				
				DateTime newRemainDate = UnixTimeStampToDateTime(remainDate);
				DateTime newNowDate = UnixTimeStampToDateTime(nowDate);
			
				TimeSpan span = newRemainDate - newNowDate;
				
				// Exactly one format is picked. 1 day 3 hours shows "1" as days; 2 h 15 min shows
				// "2" and "15"; 0 h 40 min shows "40"; 0 h 0 min 30 s shows "30". A span already
				// in the past has no positive part and leaves the view's text as it was.
				if (span.Days > 0) {
					questItemView.SetDateDayType(span.Days.ToString());
				} else {
					if (span.Hours > 0 && span.Minutes > 0) {
						questItemView.SetDateType (span.Hours.ToString (), span.Minutes.ToString ());
					} else if (span.Hours == 0 && span.Minutes > 0) {
						questItemView.SetDateMinuteType (span.Minutes.ToString ());
					} else if (span.Hours == 0 && span.Minutes == 0 && span.Seconds > 0) {
						questItemView.SetDateTypeSecond (span.Seconds.ToString ());
					}
				}
			}
		}

		static DateTime UnixTimeStampToDateTime( double unixTimeStamp )
		{
			// Unix timestamp is seconds past epoch
			System.DateTime dtDateTime = new DateTime(1970,1,1,0,0,0,0);
			// The epoch value has no Kind, and ToLocalTime treats it as UTC. Both the due date and
			// now go through this conversion, so the span compares two local times.
			dtDateTime = dtDateTime.AddSeconds( unixTimeStamp ).ToLocalTime();
			return dtDateTime;
		}
		
		void settingProgress(QuestContainer questContainerToUse)
		{
			float completed = 0;
			int valuesCount = questContainerToUse.QuestProgress.Count;
			// Each objective adds its fraction, capped at 1 by clamping progress to the target,
			// and the sum is averaged. Progress 5 of 10 and 3 of 2 give 0.5 and 1, so the bar is
			// set to 0.75.
			foreach(KeyValuePair<QuestObjectiveType, SecureInt> qContainer in questContainerToUse.QuestProgress) {
				int proValue = qContainer.Value.Value;
				int tarValue = questContainerToUse.Objective[qContainer.Key].TargetValue;

				if(proValue > tarValue) {
					proValue = tarValue;
				} else if (proValue == tarValue && tarValue == 0) {
					if(questContainerToUse.ProgressCompleted) {
						proValue = 1;
						tarValue = 1;
					} else {
						proValue = 0;
						tarValue = 1;
					}
				}
				float proCompleted = (float)proValue / tarValue;
				completed += proCompleted;
			}	
			questItemView.setProgressBarValue(completed / valuesCount);
		}

		void onRefreshButtonPressed()
		{
			// The PriceText of the "refresh_quest" product fills the placeholder in the
			// Quest.Contents text.
			string contentsKey = string.Format(TextManager.Instance["Quest.Contents"], ModelManager.Instance.ShopStorage.QuestProducts["refresh_quest"].PriceText);
			string titleKey = TextManager.Instance["Quest.Title"];
			
			PopupUtil.ShowAlertPopupOKCancel(
				titleKey,
				contentsKey,
				sendRefresh);
		}

		void sendRefresh()
		{
			// The product's ModDate is sent with the request together with the quest and product
			// ids.
			int modDate =  ModelManager. Instance.ShopStorage.QuestProducts["refresh_quest"].ModDate;
			PopupUtil.ShowLoadingOverlayPopupText(string.Format(TextManager.Instance["Quest.TryQuestRefresh"]));
			ApiManager.Instance.CallApi ("quest_refresh", new Hashtable(){{"quest_id", questToUse.Quest_id}, {"product_id", "refresh_quest"}, {"mod_date", modDate}}, delegate(Hashtable datas) {
				// Success only closes the overlay; no row is updated here.
				GUIController.Instance.CloseEntityAllOverlayPanels();
			}, delegate(int code, string message, Hashtable param) {
				GUIController.Instance.CloseEntityAllOverlayPanels();
				ErrorHandleUtil.HandleApiError(code, message, param);
			});
		}
		
		void OnSucceedButtonPressed()
		{
			PopupUtil.ShowLoadingOverlayPopupText(string.Format(TextManager.Instance["Quest.TryQuestSucceed"]));
			ApiManager.Instance.CallApi ("quest_complete", new Hashtable(){{"quest_id", questToUse.Quest_id}}, delegate(Hashtable datas) {
				// On success the parent list is rebuilt, and the counts show completed quests
				// against all quests in QuestStorage.
				QuestController questController = transform.root.GetComponentInChildren<QuestController> ();
				questController.OnItemListChanged();
				QuestStorage questStorage = ModelManager.Instance.QuestStorage;
				QuestView questView = transform.root.GetComponentInChildren<QuestView> ();
				questView.SetAmountCount (questStorage.SucceedQuestDictionaryCount, 
				                          questStorage.QuestDictionary.Count);
				questItemView.SetMarkTween (false);
				GUIController.Instance.CloseEntityAllOverlayPanels();
			}, delegate(int code, string message, Hashtable param) {
				GUIController.Instance.CloseEntityAllOverlayPanels();
				ErrorHandleUtil.HandleApiError(code, message, param);
				GUIController.Instance.CloseEntityAllOverlayPanels();
			});
		}
	}
}
