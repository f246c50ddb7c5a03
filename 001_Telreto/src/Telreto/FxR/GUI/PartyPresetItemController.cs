/*
 * Shows one party preset row and marks whether that preset matches the party now in the inventory
 * slots. SetItemInfo stores the preset and runs the comparison, which also reruns on every
 * InventoryStorage.SlotChanged event while the row exists. The delete and select buttons pass the
 * stored preset to PartyPresetStorage.
 */
namespace Telreto.FxR.GUI {
	using UnityEngine;
	using System.Collections.Generic;
	
	public class PartyPresetItemController : ControllerBase, ItemControllerBase
	{
		private PartyPresetItemView itemView;
		private PartyPresetModel usePartyPresetModel;
		
		private int count;
		public int Count
		{
			set { this.count = value; }
			get { return this.count; }
		}
		
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			
			itemView = this.view as PartyPresetItemView;
			ModelManager.Instance.InventoryStorage.SlotChanged += CheckEqualParty;
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			ModelManager.Instance.InventoryStorage.SlotChanged -= CheckEqualParty;
		}
		
		/// <summary>
		/// Any other ModelBase subtype is ignored and the previous preset stays; null is passed on
		/// to the view and clears the stored preset.
		/// </summary>
		public void SetItemInfo(ModelBase modelToUse)
		{
			if(modelToUse is PartyPresetModel)
			{
				SetItemInfo(modelToUse as PartyPresetModel);
			}
			
			if(modelToUse == null)
			{
				SetItemInfo((PartyPresetModel)null);
			}
		}
		
		private void SetItemInfo(PartyPresetModel partyPresetModel)
		{
			if(itemView != null)
			{
				itemView.SetItemInfo(partyPresetModel);
			}
			
			usePartyPresetModel = partyPresetModel;
			CheckEqualParty();
		}
		
		private void CheckEqualParty()
		{
			if(usePartyPresetModel == null)
			{
				return;
			}
			
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			List<SlotModel> currentSlotList = inventoryStorage.SlotList;
			
			bool isEqualParty = false;
			
			// Slot i of the preset is compared with slot i of the inventory by actor name, so the
			// inventory must hold at least as many slots as the preset. An empty inventory slot
			// matches only a null preset entry. One mismatch ends with false, and a preset with no
			// slots also gives false.
			for(int i=0; i<usePartyPresetModel.SlotsList.Count; i++)
			{
				string actorActiveSlotName = null;
				
				if(currentSlotList[i].ActorModel != null)
				{
					actorActiveSlotName = currentSlotList[i].ActorModel.name;
				}
				
				if(usePartyPresetModel.SlotsList[i].ActorSlot == actorActiveSlotName)
				{
					isEqualParty = true;
				}
				else
				{
					isEqualParty = false;
					break;
				}
			}
			
			// A match shows the current-party label and hides the select button; no match does the
			// reverse.
			itemView.SetCurrentPartyLabelShow(isEqualParty);
			itemView.SetSelectButtonShow(!isEqualParty);
		}
		
		public void OnDeleteButtonPressed()
		{
			PartyPresetStorage partyPresetStorage = ModelManager.Instance.PartyPresetStorage;
			if(partyPresetStorage != null && usePartyPresetModel != null)
			{
				partyPresetStorage.RemovePartyPreset(usePartyPresetModel);
			}
		}
		
		public void OnSelectButtonPressed()
		{
			PartyPresetStorage partyPresetStorage = ModelManager.Instance.PartyPresetStorage;
			if(partyPresetStorage != null && usePartyPresetModel != null)
			{
				partyPresetStorage.LoadPartyPreset(usePartyPresetModel);
			}
		}
	}
}
