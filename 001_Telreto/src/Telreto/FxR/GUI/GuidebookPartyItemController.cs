/*
 * Shows one party in the guidebook and lets the player equip it. SetItem reads the party at a list
 * index from PartyStorage. It fills the member portraits, the name, the bonus effect and the
 * collected mark, then decides whether the party can be equipped and whether it already is.
 * Pressing the selectable button asks for confirmation and then equips the party's owned actors
 * through the equip API, one slot after another. When the last call succeeds, it returns to the
 * main screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Telreto.FxR.Sorters;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class GuidebookPartyItemController : ControllerBase
	{
		/// <summary>
		/// Sets the number of portrait slots in the item. Slots from the member count up to this
		/// size are hidden.
		/// </summary>
		[SerializeField]
		private int MaxSize;
		[SerializeField]
		private List<StringTag> strTags;
		[SerializeField]
		private string infoPopupPath;

		private GuidebookPartyItemView guidebookPartyItemView;

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			guidebookPartyItemView = view as GuidebookPartyItemView;
		}



		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetItem(int idx)
		{
			// An index past the end of the party list leaves the item as it was.
			if (ModelManager.Instance.PartyStorage.PartyIds.Count > idx)
			{
				int collectedHeroCount = 0;

				GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;

				string currentPartyID = ModelManager.Instance.PartyStorage.PartyIds[idx];
				PartyStorage.PartyModel currentParty = ModelManager.Instance.PartyStorage.PartyBonusDictionary[currentPartyID];
				// strTags and the view's slots are indexed by member position, so a party can have
				// no more members than there are tags.
				for (int i = 0; i < currentParty.Members.Count; i++)
				{
					var memberID = currentParty.Members[i] as string;
					strTags[i].StrTag = memberID;

					SlotModel slotModel = guidebookStorage.GetInstantSlotModel(memberID);
					if (slotModel != null)
					{
						guidebookPartyItemView.SetTargetItem(i, slotModel.ActorModel, guidebookStorage.isCollected(memberID));

						if (guidebookStorage.isCollected(memberID))
						{
							collectedHeroCount++;
						}
					}
				}

				// Hides the remaining slots; for example, a 3-member party in an item of size 5
				// hides slots 3 and 4.
				for (int i = currentParty.Members.Count; i < MaxSize; i++)
				{
					guidebookPartyItemView.SetTargetItem(i, false);
				}

				guidebookPartyItemView.SetPartyName(currentParty.PartyName);
				guidebookPartyItemView.SetPartyEffect(currentParty.BonusType, currentParty.Cycle, currentParty.Plus, currentParty.Multiplied);
				guidebookPartyItemView.SetCollected(ModelManager.Instance.PartyStorage.IsCollected(currentPartyID));

				// Collects the owned actors that belong to the party, then drops extra actors with
				// the same id, so owning two copies of one member counts once.
				var actorList = ModelManager.Instance.InventoryStorage.Actors;
				actorList = actorList.FindAll((at) =>
				{
					foreach (string member in currentParty.Members)
					{
						if (member == at.Id)
						{
							return true;
						}
					}
					return false;
				});

				var resultList = new List<ActorModel>();
				foreach (var actor in actorList)
				{
					if (resultList.Find((at) => actor.Id == at.Id) != null)
						continue;
					resultList.Add(actor);
				}

				// The party is selectable only when its distinct owned members are at least as
				// many as the inventory slots. With 3 slots, owning 2 of the members is not
				// enough.
				if (resultList.Count >= ModelManager.Instance.InventoryStorage.SlotList.Count)
				{
					guidebookPartyItemView.SetSelectable(currentPartyID, true);
				}
				else
				{
					guidebookPartyItemView.SetSelectable(currentPartyID, false);
				}

				guidebookPartyItemView.SetSelected(IsSelectedParty(currentParty));
			}
		}

		/// <summary>
		/// Counts equipped actor ids across the slots, then subtracts one for each party member
		/// found among them. The party counts as selected when every count ends at zero. Slots A,
		/// B, C against members A, B, C give all zeros, while slots A, A, B leave A at 1 and return
		/// false. Empty slots are skipped, and with no equipped actors the dictionary is empty, so
		/// All returns true.
		/// </summary>
		private bool IsSelectedParty(PartyStorage.PartyModel partyModel)
		{
			var dic = new Dictionary<string, int>();
			var slotList = ModelManager.Instance.InventoryStorage.SlotList;
			var partyList = partyModel.Members;
			foreach (var slot in slotList)
			{
				if (slot.ActorModel == null)
					continue;
				if (dic.ContainsKey(slot.ActorModel.Id))
					dic[slot.ActorModel.Id] += 1;
				else
					dic.Add(slot.ActorModel.Id, 1);
			}
			foreach (string member in partyList)
			{
				if (dic.ContainsKey(member))
					dic[member] -= 1;
			}
			return dic.Values.All((c) => c == 0);
		}

		public void OnPortraitPressed(GameObject sender)
		{
			string targetId = sender.GetComponent<StringTag>().StrTag;

			GotchaPopupEntityMetaData metaData = null;

			if (ModelManager.Instance.GuidebookStorage.WhereIt(targetId) == typeof(ActorModel))
			{
				metaData = new GotchaPopupEntityMetaData()
				{
					Popup = GotchaPopupType.INFO.ToString(),
					Slot = ModelManager.Instance.GuidebookStorage.GetInstantSlotModel(targetId),
					SoundType = SoundType.NORMAL_POPUP.ToString(),
				};
			}
			else if (ModelManager.Instance.GuidebookStorage.WhereIt(targetId) == typeof(WeaponModel))
			{
				metaData = new GotchaPopupEntityMetaData()
				{
					Popup = GotchaPopupType.INFO.ToString(),
					Weapon = ModelManager.Instance.GuidebookStorage.GetInstantWeaponModel(targetId),
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};
			}
			if (metaData != null)
			{
				GUIController.Instance.OpenEntityPopup(infoPopupPath, metaData);
			}
		}

		public void OnSelectableButtonPressed(GameObject sender)
		{
			string currentPartyId = sender.GetComponent<StringTag>().StrTag;
			PartyStorage.PartyModel party = ModelManager.Instance.PartyStorage.PartyBonusDictionary[currentPartyId];

			var actorList = ModelManager.Instance.InventoryStorage.Actors;
			actorList = actorList.FindAll((at) =>
			{
				foreach (string member in party.Members)
				{
					if (member == at.Id)
					{
						return true;
					}
				}
				return false;
			});
			// Sorting happens before duplicates are dropped, so the copy kept for each id is the
			// first one in SortByLevelForForge order.
			actorList.Sort(InventorySorters.SortByLevelForForge);

			var actors = new List<ActorModel>();
			foreach (var actor in actorList)
			{
				if (actors.Find((at) => actor.Id == at.Id) != null)
					continue;
				actors.Add(actor);
			}

			int actorCount = actors.Count;

			PopupUtil.ShowAlertPopupOKCancel(TextManager.Instance["Party.PartySettingPopup.Title"],
											 "[" + party.PartyName + "]" + TextManager.Instance["Party.PartySettingPopup.Contents"],
											 () =>
											 {
												 if (actorCount >= ModelManager.Instance.InventoryStorage.SlotList.Count)
												 {
													 PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.EquipLoading");
													 // Equips slots 0, 1 and 2 in sequence, and each call
													 // starts from the previous call's success callback.
													 // A failure at any step goes to OnEquipFailed, and
													 // the remaining calls are not made.
													 EquipPartyActor(0, actors[0].InventoryKey, (param0) =>
													 {
														 EquipPartyActor(1, actors[1].InventoryKey, (param1) =>
														 {
															 EquipPartyActor(2, actors[2].InventoryKey, OnEquipSuccess);
														 });
													 });
												 }
											 });
		}

		private void EquipPartyActor(int slot, string actorKey, ApiManager.OnResponse onSuccess)
		{
			ApiManager.Instance.CallApi("equip", new Hashtable()
			{
				{"item_type", "character"},
				{"inven_key", actorKey},
				{"slot", slot}
			}, onSuccess, OnEquipFailed);
		}

		/// <summary>
		/// Closes the overlays, sends the player to the main screen through the bottom bar, then
		/// closes all popups.
		/// </summary>
		private void OnEquipSuccess(Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();

			BottomBarController bottomBarController = transform.root.GetComponentInChildren<BottomBarController>();
			bottomBarController.OnMainButtonPressed();

			GUIController.Instance.CloseEntityAllPopups();
		}

		private void OnEquipFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ErrorHandleUtil.HandleApiError(errorCode, errorMsg, param);
		}
	}
}
