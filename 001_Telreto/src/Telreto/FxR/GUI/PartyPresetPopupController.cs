/*
 * Lists party presets in a recycled lazy list with one row per preset slot, up to
 * PartyPresetStorage.PartyPresetMaximum. Init subscribes to OnPartyPresetChanged, validates the
 * stored presets and builds the list. Each change event rebuilds the list from the top and
 * rechecks the save button. Rows are PartyPresetItemController components filled by GetListItem.
 */
namespace Telreto.FxR.GUI
{
	using UnityEngine;
	using System.Collections.Generic;
	
	public class PartyPresetPopupController : ListPopupControllerBase2
	{
		private PartyPresetPopupView presetView;
		
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			
			presetView = this.view as PartyPresetPopupView;
			
			PartyPresetStorage partyPresetStorage = ModelManager.Instance.PartyPresetStorage;
			if(partyPresetStorage != null)
			{
				partyPresetStorage.OnPartyPresetChanged += OnItemListChanged;
			}
			
			partyPresetStorage.ValidatePartyPreset();
			
			OnItemListChanged();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			PartyPresetStorage partyPresetStorage = ModelManager.Instance.PartyPresetStorage;
			if(partyPresetStorage != null)
			{
				partyPresetStorage.OnPartyPresetChanged -= OnItemListChanged;
			}
		}
		
		/// <summary>
		/// ContextMenu lets the Unity inspector run this rebuild by hand; passing true always
		/// scrolls back to the first row.
		/// </summary>
		[ContextMenu("Init List")]
		private void OnItemListChanged()
		{
			this.InitList(true);
			
			presetView.CheckCurrentPartyAlreadyExist();
			
			PartyPresetStorage partyPresetStorage = ModelManager.Instance.PartyPresetStorage;
			// The save button is only hidden here, when no more presets fit; this method never
			// makes it visible.
			if(!partyPresetStorage.CanSaveMoreParty)
			{
				presetView.SetSaveButtonShow(false);
			}
		}
		
		protected void InitList(bool refreshScroll)
		{
			// With refreshScroll false, the list is realigned to the front only if it already
			// starts at the first row.
			if (refreshScroll || this.UiList.VisibleStartIndex == 0)
				this.UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
			
			this.UiList.RefreshAll();
		}
		
		public override int GetListItemCount()
		{
			PartyPresetStorage partyPresetStorage = ModelManager.Instance.PartyPresetStorage;
			if(partyPresetStorage != null)
			{
				// The row count is the maximum, not the number of saved presets, so every slot
				// index gets a row and GetPresetModel decides what it holds.
				return partyPresetStorage.PartyPresetMaximum;
			}
			
			return 0;
		}
		
		public override Transform GetListItem(int idx, Transform recycle)
		{
			// A fresh row is made only when the list has no recycled transform to reuse.
			if (recycle == null)
				recycle = this.MakeItemToAdd();
            
			PartyPresetStorage partyPresetStorage = ModelManager.Instance.PartyPresetStorage;
			PartyPresetModel presetModel = partyPresetStorage.GetPresetModel(idx);
			PartyPresetItemController itemController = recycle.GetComponent<PartyPresetItemController>();
			
			if(partyPresetStorage != null && itemController != null)
			{
				itemController.SetItemInfo(presetModel);
				// Count records the row's slot index.
				itemController.Count = idx;
			}
			
			return recycle;
		}
		
		public void OnCurrentPartySavePressed()
		{
			PartyPresetStorage partyPresetStorage = ModelManager.Instance.PartyPresetStorage;
			if(partyPresetStorage != null)
			{
				partyPresetStorage.SaveCurrentParty();
			}
		}
	}
}
