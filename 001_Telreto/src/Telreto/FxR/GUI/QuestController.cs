/*
 * Fills a lazy list with the quests held in the shared QuestStorage. Init subscribes to
 * QuestListChanged, builds questList from the dictionary keys, scrolls to the first item and
 * resets unfinished progress. Each later list change rebuilds the keys and refreshes every row.
 * questList holds only keys, and GetListItem looks each quest up again in the dictionary when a
 * row is bound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
	public class QuestController : ListControllerBase2
	{
		/// <summary>
		/// Dictionary keys in display order, rebuilt from scratch by MakeQuestList.
		/// </summary>
		public List<string> questList = new List<string>();

		public QuestController():base()
		{
		}

		public override void Init(EntityMetaData metaData)
		{
			base.Init (metaData);
			if (ModelManager.Instance.QuestStorage.QuestDictionary != null) {
				ModelManager.Instance.QuestStorage.QuestListChanged += new Action(OnItemListChanged);
			}
			if(GUIController.Instance != null) {
				GUIController.Instance.IsFocusing = GUIController.FocusTo.Quest;
			}
			MakeQuestList();
			UiList.SetVisibleIdx (0, UIListLazy.Alignment.Front);
			QuestProgressReset ();
		}

		void Start()
		{
			StatisticsManager.Instance.LogEvent ("enter_quest");
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy ();
			if (ModelManager.Instance.QuestStorage.QuestDictionary != null) {
				// A new delegate for the same method and instance compares equal, so this removes
				// the handler added in Init.
				ModelManager.Instance.QuestStorage.QuestListChanged -= new Action(OnItemListChanged);
			}
		}
		
		public void OnItemListChanged()
		{
			MakeQuestList ();
			UiList.SetVisibleIdx (0, UIListLazy.Alignment.Front);
			// The list scrolls back to the front first, then every visible row is rebound in the
			// new order.
			UiList.RefreshAll ();
		}
		
		void MakeQuestList()
		{
			questList.Clear();
			Dictionary<string, QuestContainer> questItems = ModelManager.Instance.QuestStorage.QuestDictionary;
			foreach(KeyValuePair<string, QuestContainer> kv in questItems) {
				questList.Add(kv.Key);
			}
			questListSort();
		}
		
		void QuestProgressReset()
		{
			if (ModelManager.Instance.QuestStorage != null) {
				foreach (QuestContainer questItem in ModelManager.Instance.QuestStorage.QuestDictionary.Values) {
					foreach (KeyValuePair<QuestObjectiveType,QuestContainer.QuestObjective> objective in questItem.Objective) {						
						// Progress is zeroed for each objective that is neither flagged
						// DontResetAfterGameOver nor already met according to CheckSucceed. Met
						// objectives keep their value.
						if (!objective.Value.DontResetAfterGameOver && !questItem.CheckSucceed (objective.Key, questItem.QuestProgress [objective.Key].Value)) {							
							questItem.QuestProgress[objective.Key].Value = 0;				
						}
					}	
				}
			}
		}
		
		void questListSort() 
		{
			Dictionary<string, QuestContainer> questItems = ModelManager.Instance.QuestStorage.QuestDictionary;
			// Higher Type sorts first, and within the same Type lower Difficulty sorts first. For
			// an item of Type 1 against one of Type 2, typeComp is -1 and the result is 1, so the
			// Type 1 quest goes after the Type 2 one.
			questList.Sort(delegate(string item, string rankingItem) {
				int typeComp = questItems[item].Type - questItems[rankingItem].Type;
				if(typeComp == 0) {
					return questItems[item].Difficulty - questItems[rankingItem].Difficulty;
				} else if (typeComp < 0) {
					return 1;
				} else {
					return -1;
				}
			});
		}

		public override int GetListItemCount()
		{
			return questList.Count;
		}
		
		public override Transform GetListItem(int idx, Transform recycle)
		{
			// A recycled row is rebound in place; a new one is made only when none is passed.
			Transform retTr = recycle;
			if (retTr == null) {
				retTr = MakeItemToAdd();
			}
			
			Dictionary<string, QuestContainer> questItems = ModelManager.Instance.QuestStorage.QuestDictionary;
			QuestItemController itemCtrl = retTr.GetComponent<QuestItemController>();
			QuestContainer questItem = questItems[questList[idx]];
			itemCtrl.SetItemInfo(questItem);
			// Count records the row's index in the sorted questList.
			itemCtrl.Count = idx;
			
			return retTr;
		}
	}
}
