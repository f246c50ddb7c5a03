/*
 * Keeps the party list's sort order in step with a dropdown. The dropdown items come from a
 * localized table keyed by position. Picking one stores its index, sorts PartyStorage by name or
 * in the Have order, and raises SortingChanged so the list controller recounts and refreshes. The
 * index is also saved on PartyStorage, so reopening the popup restores it and shows its label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GuidebookPartySorter : ControllerBase
	{
		private enum SortBy
		{
			Name,
			Have
		}

		private GuidebookListController.GuidebookItemType selectedListType = GuidebookListController.GuidebookItemType.Party;

		[SerializeField]
		private UIPopupList2 popup;
		[SerializeField]
		private UILabel2 selectedLabel;
		[SerializeField]
		private UISprite downMark;
		[SerializeField]
		private GuidebookPartyListController guidebookListController;

		public event Action SortingChanged;

		/// <summary>
		/// Holds the index of the chosen dropdown entry. 0 matches SortBy.Name and 1 matches
		/// SortBy.Have; any other value leaves the order unchanged.
		/// </summary>
		private int savedPartyId;

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void OnSelectionChange()
		{
			if (selectedListType == GuidebookListController.GuidebookItemType.Party)
			{
				savedPartyId = popup.selectedId;

				SortPartyList();

				if (ModelManager.Instance.PartyStorage != null)
				{
					ModelManager.Instance.PartyStorage.savedPartySortId = savedPartyId;
				}



				if (SortingChanged != null)
				{
					SortingChanged();
				}
			}
		}

		public void SortPartyList()
		{
			PartyStorage guidebookStorage = ModelManager.Instance.PartyStorage;
			switch (savedPartyId)
			{
				case (int)SortBy.Name:
					guidebookStorage.SortByName();
					break;
				case (int)SortBy.Have:
					guidebookStorage.SortByHave();
					break;
			}            
		}

		/// <summary>
		/// Restores the saved sort index and applies it before the player chooses anything.
		/// </summary>
		public void Start()
		{
			SwitchDropdownList(GuidebookListController.GuidebookItemType.Party);
			SortPartyList();
		}

		public void SwitchDropdownList(GuidebookListController.GuidebookItemType guidebookType)
		{
			selectedListType = guidebookType;

			popup.items.Clear();
			var sortTable = TextManager.Instance.GetValue<Hashtable>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType);
			// The table's keys are read as "0", "1" and so on, so a table of n entries needs keys
			// 0 to n - 1.
			for (int i = 0; i < sortTable.Count; i++)
			{
				popup.items.Add(sortTable[i.ToString()] as string);                                
			}            

			if (guidebookType == GuidebookListController.GuidebookItemType.Party)
			{
				if (ModelManager.Instance.PartyStorage != null)
				{
					savedPartyId = ModelManager.Instance.PartyStorage.savedPartySortId;
				}
				StartCoroutine(PartyDefaultValue(guidebookType));
			}
		}

		IEnumerator PartyDefaultValue(GuidebookListController.GuidebookItemType guidebookType)
		{
			// Waits a frame, then sets the label to the entry whose key matches the saved index.
			// If no key matches, the label keeps its text.
			yield return 1f;
			Hashtable sortTable = TextManager.Instance.GetValue<Hashtable>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType);
			foreach (DictionaryEntry item in sortTable)
			{
				int id = Convert.ToInt32(item.Key);
				if (id == savedPartyId)
				{
					selectedLabel.text = item.Value as string;
				}
			}
		}
	}
}
