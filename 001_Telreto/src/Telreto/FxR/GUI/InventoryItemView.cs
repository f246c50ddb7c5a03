/*
 * Fills one inventory cell from either a WeaponModel or an ActorModel. Both SetItemInfo overloads
 * run the same sequence: SetRank colors the name and picks the rank icon, SetSlot shows a numbered
 * badge if the item is equipped in one of InventoryStorage's slots, and SetLocked toggles the lock
 * icon. Each overload then writes the stats, the localized name, the thumbnail and one skill icon
 * per option. A weapon shows its Cooltime as a float in the speed label, while an actor shows its
 * Speed as an integer.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Telreto.FxR.GUI
{
	public class InventoryItemView : ViewBase
	{
		[SerializeField] UISprite background;
		[SerializeField] UILabel2 attack;
		[SerializeField] UILabel2 itemname;
		[SerializeField] UILabel2 speed;
		[SerializeField] UILabel2 slotNumber;
		[SerializeField] GameObject slot;
		[SerializeField] UISprite rankIcon;
		[SerializeField] UITexture face;
		[SerializeField] List<UISprite> skillIcon;
		[SerializeField] UISprite lockIcon;
		[SerializeField] UILabel2 type;

		public override void Init()
		{
			base.Init();
		}

		public void SetItemInfo(WeaponModel weaponModel)
		{
			SetRank(weaponModel.Rank);
			SetSlot(InventoryItemType.WEAPON, weaponModel.InventoryKey);
			SetLocked(weaponModel);
			
			UiUtil.SetLabelInt(attack, (int)weaponModel.Attack);
			UiUtil.SetLabelFloat(speed, weaponModel.Cooltime);
			// The name text is looked up under "Weapon.<Id>.Name": Level 3 and Id 12 produce "Lv.3
			// " followed by the text for "Weapon.12.Name".
			itemname.text = String.Format("Lv.{0} {1}", weaponModel.Level, TextManager.Instance["Weapon." + weaponModel.Id + ".Name"]);
			type.text = EnumToText.WeaponTypeToString(weaponModel.type);
			// Only the type label is auto-sized for weapons; the actor overload auto-sizes the
			// name label instead.
			type.GetComponent<NGUIFontAutoSize>().AdjustSize();

			face.mainTexture = ResourceManager.Instance.LoadThumbResource(weaponModel.keyImageValue);

			// Every icon is hidden first, so icons filled for an earlier item do not stay visible
			// when this view is refilled.
			foreach (var skill in skillIcon) { 
				skill.gameObject.SetActive(false);
			}

			// si counts the options and assigns icons in OptionList order; after the loop, exactly
			// the first si icons are turned back on.
			int si = 0;
			foreach (var optionKey in weaponModel.OptionList)
			{
				skillIcon[si].spriteName = ModelManager.Instance.OptionStorage.GetInfo(optionKey).IconSpriteName;
				si++;
			}
			for (int i = 0; i < si; i++)
			{
				skillIcon[i].gameObject.SetActive(true);
			}
		}

		public void SetItemInfo(ActorModel actorModel)
		{
			SetRank(actorModel.Rank);
			SetSlot(InventoryItemType.ACTOR, actorModel.InventoryKey);
			SetLocked(actorModel);

			UiUtil.SetLabelInt(attack, (int)actorModel.Attack);
			UiUtil.SetLabelInt(speed, (int)actorModel.Speed);
			itemname.text = String.Format("Lv.{0} {1}", actorModel.Level, TextManager.Instance["Hero." + actorModel.Id + ".Name"]);
			itemname.GetComponent<NGUIFontAutoSize>().AdjustSize();

			face.mainTexture = ResourceManager.Instance.LoadThumbResource(actorModel.skinName);

			foreach (var skill in skillIcon)
			{
				skill.gameObject.SetActive(false);
			}

			int si = 0;
			foreach (var optionKey in actorModel.OptionList)
			{
				skillIcon[si].spriteName = ModelManager.Instance.OptionStorage.GetInfo(optionKey).IconSpriteName;
				si++;
			}
			for (int i = 0; i < si; i++)
			{
				skillIcon[i].gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// The lock state comes from InventoryStorage, not from the model; the lock icon is
		/// optional, so a view without one skips it.
		/// </summary>
		void SetLocked(IngredientModel model)
		{
			InventoryStorage storage = ModelManager.Instance.InventoryStorage;
			bool isLocked = storage.IsLocked(model);
			if(lockIcon != null)
				lockIcon.gameObject.SetActive(isLocked);
		}

		void SetSlot(InventoryItemType itemType, string inventoryKey)
		{
			// The badge starts hidden and is shown only when a slot holds an item with the same
			// InventoryKey.
			slot.SetActive(false);
			
			InventoryStorage storage = ModelManager.Instance.InventoryStorage;
			List<SlotModel> slotList = storage.SlotList;
			// The loop does not stop at the first match, so if the key appears in several slots,
			// the last matching slot sets the number.
			for (int i = 0; i < slotList.Count; ++i)
			{
				if (itemType == InventoryItemType.WEAPON)
				{
					WeaponModel weaponModel = slotList[i].WeaponModel;
					if (weaponModel != null && weaponModel.InventoryKey == inventoryKey) { 
						slot.SetActive(true);
						// Slot numbers are 1-based: a match at index 0 displays "1".
						UiUtil.SetLabelInt(slotNumber, (i + 1));
					}
				}
				else if (itemType == InventoryItemType.ACTOR)
				{
					ActorModel actorModel = slotList[i].ActorModel;
					if (actorModel != null && actorModel.InventoryKey == inventoryKey)
					{
						slot.SetActive(true);
						UiUtil.SetLabelInt(slotNumber, (i + 1));
					}
				}
			}
		}

		void SetRank(string rank)
		{
			itemname.color = ModelManager.Instance.RankDataStorage.GetFontColor(rank);
			rankIcon.spriteName = ModelManager.Instance.RankDataStorage.GetIconName(rank);
		}
	}
}
