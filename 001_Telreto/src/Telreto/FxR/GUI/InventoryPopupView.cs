/*
 * Previews one slot's actor and weapon pairing: level, attack and interval numbers, rank icons,
 * skill options and a 3D hero model. Init fills fixed texts. Callers then set the mode, the
 * counts, the button states and the focused slot. SetPreview builds the view: SetCombinationLabels
 * writes the numbers and calls SetSkillInfo, SetAlteredColor colours each number against a
 * previous slot, and SetOptionValues sets the weapon-type texts. SetPreview then shows the hero.
 * savedHero carries the shown hero from one call to the next, so each preview hides the old one
 * and OnDestroy hides it before the popup goes.
 */
using Holoville.HOTween;
using Telreto.FxR.GUI;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Telreto.FxR.GUI
{
	/// <summary>
	/// インベントリ表示ポップアップView
	/// </summary>
	public class InventoryPopupView : PopupView
	{

		#region SerializeFields

		[SerializeField]
		private List<Color> attributeColors;
		[SerializeField]
		private ColorSet colorSet;
		[SerializeField]
		private CombinationSet combinationSet;
		[SerializeField]
		private UILabel2 levelLabel;
		/// <summary>
		/// x and y give the hero's place. The z value, cut to an int and added to the parent's
		/// local z (also cut to an int), goes to ShowHero as a separate integer.
		/// </summary>
		[SerializeField]
		private Vector3 heroPosition;
		[SerializeField]
		private UILabel2 maxSize;
		/// <summary>
		/// Used for options the actor owns, and for weapon options the slot lists as active or when
		/// the slot has no active list.
		/// </summary>
		[SerializeField]
		private float alphaOfEnableSkill = 1.0f;
		/// <summary>
		/// Used only for options the actor lacks that are missing from a non-null ActiveOptionList.
		/// </summary>
		[SerializeField]
		private float alphaOfDisableSkill = 0.5f;
		[SerializeField]
		private GameObject equipButton;
		[SerializeField]
		private UISlicedSprite equipButtonSprite;
		[SerializeField]
		private GameObject sellButton;
		[SerializeField]
		private GameObject trainButton;
		[SerializeField]
		private UILabel2 equipButtonLabel;
		[SerializeField]
		private UILabel2 sellButtonLabel;
		[SerializeField]
		private UILabel2 trainButtonLabel;
		[SerializeField]
		private UILabel2 lockButtonLabel;
		[SerializeField]
		private UILabel2 combinationLabel;
		[SerializeField]
		private UILabel2 characterListLabel;

		[SerializeField]
		private UILabel2 possessSkillLabel;
		[SerializeField]
		private UILabel2 noSkillLabel;

		[SerializeField]
		private List<OptionSet> optionSet;

		[SerializeField]
		private UISlicedSprite optionBackground;

		/// <summary>
		/// The hero last returned by ShowHero. It is hidden at the start of the next SetPreview and
		/// in OnDestroy.
		/// </summary>
		private SlotToActor savedHero;

		/// <summary>
		/// Set by SetFocusedSlot. SetPreview uses it to find an actor for a slot that has none.
		/// </summary>
		private int focusedSlotNum;

		/// <summary>
		/// Read only by SetFocusedSlot, so set it before that call.
		/// </summary>
		[NonSerialized]
		public bool isForSell = false;

		#endregion

		#region UnityMethods

		public override void Init()
		{
			base.Init();

			// trainButtonLabel is checked here, but its text is set later by SetCombinationLabels,
			// which depends on useWeapon.
			if (equipButtonLabel != null && sellButtonLabel != null
				&& trainButtonLabel != null && combinationLabel != null
				&& characterListLabel != null)
			{
				equipButtonLabel.text = TextManager.Instance["Inventory.EquipButtonLabel"];
				sellButtonLabel.text = TextManager.Instance["Inventory.SellButtonLabel"];
				combinationLabel.text = TextManager.Instance["Inventory.Combination"];
				characterListLabel.text = TextManager.Instance["Inventory.CharacterList"];
			}

			if (lockButtonLabel != null)
			{
				lockButtonLabel.text = TextManager.Instance["Forge.ForgeSourcePopup.LockButton"];
			}

			// Each pair of labels is null-checked together; if either one is missing, neither gets
			// its text.
			if (combinationSet.damageFromMainWeapon != null && combinationSet.damageFromUniqueWeapon != null)
			{
				combinationSet.damageFromMainWeapon.text = TextManager.Instance["Inventory.MainWeaponBonusLabel"];
				combinationSet.damageFromUniqueWeapon.text = TextManager.Instance["Inventory.UniqueWeaponBonusLabel"];
			}

			if (combinationSet.labelSpeed != null && combinationSet.labelDamage != null)
			{
				combinationSet.labelDamage.text = TextManager.Instance["Inventory.AttackLabel"];
				combinationSet.labelSpeed.text = TextManager.Instance["Inventory.SpeedLabel"];
			}

			if (possessSkillLabel != null)
			{
				possessSkillLabel.text = TextManager.Instance["Inventory.PossessedSKill"];
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			//Heroは遅延処理で破棄するので、ポップアップが破棄されてしまう前に破棄して再利用可能にしておく
			if (GUIController.Instance != null && GUIController.Instance.ActorWeaponPanel != null && this.savedHero != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(this.savedHero);
			}
		}

		#endregion


		/// <summary>
		/// Types other than ACTOR and WEAPON leave the label's current text.
		/// </summary>
		public void SetInventoryItemType(InventoryItemType type)
		{
			switch (type)
			{
				case InventoryItemType.ACTOR:
					characterListLabel.text = TextManager.Instance["Inventory.CharacterList"];
					break;
				case InventoryItemType.WEAPON:
					characterListLabel.text = TextManager.Instance["Inventory.WeaponList"];
					break;
				default:

					break;
			}
		}

		/// <summary>
		/// Any combination not listed leaves equipButtonLabel unchanged.
		/// </summary>
		public void SetEquipMode(InventoryStorage.EquipType equipType, EquipMode equip)
		{
			switch (equipType)
			{
				case InventoryStorage.EquipType.Actor:
					switch (equip)
					{
						case EquipMode.Equip:
							equipButtonLabel.text = TextManager.Instance["Inventory.EquipActorButtonLabel"];
							break;
						case EquipMode.Unequip:
							equipButtonLabel.text = TextManager.Instance["Inventory.UnequipActorButtonLabel"];
							break;
					}
					break;
				case InventoryStorage.EquipType.Weapon:
					switch (equip)
					{
						case EquipMode.Equip:
							equipButtonLabel.text = TextManager.Instance["Inventory.EquipButtonLabel"];
							break;
						case EquipMode.Unequip:
							equipButtonLabel.text = TextManager.Instance["Inventory.UnequipButtonLabel"];
							break;
					}
					break;
			}



		}

		public void SetCountMax(int maxSize, int nowSize)
		{
			// The first parameter is the maximum but is shown second, e.g. SetCountMax(50, 12)
			// shows "12/50".
			this.maxSize.text = string.Format("{0}/{1}", nowSize, maxSize);
		}

		public void SetEquipButtonShown(bool enabled)
		{
			this.equipButton.SetActive(enabled);
		}

		public void SetEquipButtonEnabled(bool enabled)
		{
			// Finishing any running tween on the label first stops it from later overwriting the
			// outline colour set below.
			HOTween.Complete(equipButtonLabel);
            this.equipButton.transform.GetComponent<BoxCollider>().enabled = enabled;
			this.equipButtonSprite.spriteName = enabled ? "button_green" : "common_button_grey";
			this.equipButtonLabel.effectColor = enabled ? colorSet.EnableButtonOutlineColor : colorSet.DisableButtonOutlineColor;
		}

		public void SetSellButtonEnabled(bool enabled)
		{
			HOTween.Complete(sellButtonLabel);
			// The collider turns taps on or off; the sell button shows its state by label colour,
			// not by outline.
			this.sellButton.transform.GetComponent<BoxCollider>().enabled = enabled;
            sellButtonLabel.color = enabled ? colorSet.EnableButtonColor : colorSet.DisableButtonColor;
		}

		public void SetTrainButtonEnabled(bool enabled)
		{
			HOTween.Complete(trainButtonLabel);
			this.trainButton.transform.GetComponent<BoxCollider>().enabled = enabled;
			trainButtonLabel.color = enabled ? colorSet.TrainButtonColor : colorSet.DisableButtonColor;
		}

		public void SetFocusedSlot(int slotNum, InventoryStorage.EquipType equipType)
		{
			this.focusedSlotNum = slotNum;
			// The key is built from the enum name, e.g. EquipType.Weapon gives
			// "Inventory.WeaponTitle".
			string typeTitle = TextManager.Instance["Inventory." + equipType.ToString() + "Title"];

			if (!this.isForSell)
			{
				// The slot key, e.g. "Inventory.FocusedSlot.2", is a pattern that takes typeTitle
				// as {0}.
				this.SetTitle(string.Format(TextManager.Instance["Inventory.FocusedSlot." + slotNum.ToString()], typeTitle));
			}
			else
			{
				this.SetTitle(TextManager.Instance["Inventory.SellTitle"]);
			}
			
		}

		/// <summary>
		/// Colours by how the first value compares with the second. Callers pass the new value
		/// first for attack, but the previous one first for interval and cooltime, so a shorter new
		/// interval still counts as better.
		/// </summary>
		private void SetVariationColor(UILabel2 label, float attack, float attackPrv)
		{
			//攻撃力増減による色の変更
			if (attack > attackPrv)
			{
				label.color = colorSet.PositiveValueColor;
			}
			else if (attack < attackPrv)
			{
				label.color = colorSet.NegativeValueColor;
			}
			else
			{
				label.color = colorSet.NormalValueColor;
			}
		}

		/// <summary>
		/// Fills optionSet in order with the options IntersectOptionList returns and hides the
		/// rest. The returned list must not be longer than optionSet. For each entry,
		/// actor.OptionList is read, so a non-empty result needs a non-null actor.
		/// </summary>
		private void SetSkillInfo(SlotModel slot)
		{
			ActorModel actor = slot.ActorModel;
			WeaponModel weapon = slot.WeaponModel;
			int index = 0;

			OptionStorage storage = ModelManager.Instance.OptionStorage;

			List<string> option = storage.IntersectOptionList(actor, weapon);

			foreach (string optionName in option)
			{
				optionSet[index].ShowOption(optionName);

				// Options the actor owns are always full alpha. A weapon-side option is dimmed
				// only when the slot has an ActiveOptionList that lacks it.
				if (actor.OptionList.Contains(optionName))
				{
					optionSet[index].SetAlpha(alphaOfEnableSkill);
				}
				else
				{
					if (slot.ActiveOptionList != null && !slot.ActiveOptionList.Contains(optionName))
					{
						optionSet[index].SetAlpha(alphaOfDisableSkill);
					}
					else
					{
						optionSet[index].SetAlpha(alphaOfEnableSkill);

					}
				}
				index++;
			}

			// Hides the entries left over from an earlier preview that had more options.
			for (int i = index; i < optionSet.Count; i++)
			{
				optionSet[i].HideOption();
			}

			// noSkillLabel is emptied rather than hidden when options exist.
			if(index > 0)
			{
				this.noSkillLabel.text = string.Empty;
			}
			else
			{
				this.noSkillLabel.text = TextManager.Instance["Inventory.NoSkill"];
			}

		}

		public void SetPreview(SlotModel slotToUse, SlotModel prvSlot)
		{
			SetPreview(slotToUse, prvSlot, false);
		}

		/// <summary>
		/// Order matters: SetCombinationLabels turns both bonus labels off, and SetOptionValues
		/// after it turns on the one that applies. A null slotToUse only hides the old hero and
		/// leaves every label as it was.
		/// </summary>
		public void SetPreview(SlotModel slotToUse, SlotModel prvSlot, bool useWeapon)
		{
			//プレビュー「中」の表示がちらつくため対処
			if (savedHero != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideHero(savedHero);
			}

			// A slot without an actor takes the actor of the inventory slot at focusedSlotNum.
			// This changes the slotToUse object that was passed in.
			if (slotToUse != null && slotToUse.ActorModel == null)
			{
				SlotModel source = ModelManager.Instance.InventoryStorage.GetSlotWithIndex(focusedSlotNum, ModelManager.Instance.InventoryStorage.SlotList);

				if (source != null)
				{
					slotToUse.ActorModel = ModelManager.Instance.InventoryStorage.GetSlotWithIndex(focusedSlotNum, ModelManager.Instance.InventoryStorage.SlotList).ActorModel;
				}
			}

			if (slotToUse != null)
			{
				SetCombinationLabels(slotToUse, useWeapon);
			}

			if (prvSlot != null && slotToUse != null)
			{
				SetAlteredColor(slotToUse, prvSlot);
			}

			if (slotToUse != null)
			{
				// Must follow SetCombinationLabels, which resets the bonus labels this step may
				// turn back on.
				SetOptionValues(slotToUse);
			}

			if (slotToUse != null)
			{
				//３Ｄのズレ
				savedHero = GUIController.Instance.ActorWeaponPanel.ShowHero(slotToUse, heroPosition, 0.9f, (int)heroPosition.z + (int)this.transform.parent.localPosition.z, false);
				if (savedHero != null)
				{
					TurnOnTargetMove(savedHero.transform);
				}
			}

		}

		/// <summary>
		/// Uses the same defaults as SetCombinationLabels when a model is missing: speed 100,
		/// cooltime 0.28, weapon attack 10, actor attack 0. That way the colours match the numbers
		/// shown.
		/// </summary>
		private void SetAlteredColor(SlotModel slotToUse, SlotModel prvSlot)
		{
			//攻撃力はアクター、武器return
			ActorModel actor = slotToUse.ActorModel;
			WeaponModel weapon = slotToUse.WeaponModel;
			//攻撃間隔はアクター、武器return
			float speed = actor != null ? actor.Speed : 100.0f;
			float cooltime = weapon != null ? weapon.Cooltime : 0.28f;
			float atk = weapon != null ? weapon.Attack : 10;
			float actorAtk = actor != null ? actor.Attack : 0;

			float prvActorAtk = prvSlot.ActorModel != null ? prvSlot.ActorModel.Attack : 0;
			float prvAtk = prvSlot.WeaponModel != null ? prvSlot.WeaponModel.Attack : 10;
			//攻撃間隔はアクター、武器return
			float prvSpeed = prvSlot.ActorModel != null ? prvSlot.ActorModel.Speed : 100.0f;
			float prvCooltime = prvSlot.WeaponModel != null ? prvSlot.WeaponModel.Cooltime : 0.28f;

			//攻撃力増減による色の変更
			SetVariationColor(combinationSet.damage, (int)actorAtk + (int)atk + (int)slotToUse.BonusAttack, (int)prvActorAtk + (int)prvAtk + (int)prvSlot.BonusAttack);
			SetVariationColor(combinationSet.damageFromActor, actorAtk, prvActorAtk);
			SetVariationColor(combinationSet.damageFromWeapon, atk, prvAtk);

			// Previous first: previous 0.3 / (100/100) = 0.3 and new 0.28 / (120/100) ≈ 0.233, so
			// 0.3 > 0.233 gives the positive colour.
			SetVariationColor(combinationSet.attackSpeed, prvCooltime / (prvSpeed / 100.0f), cooltime / (speed / 100.0f));
			SetVariationColor(combinationSet.attackSpeedFromActor, speed, prvSpeed);
			// Previous first, so a shorter new cooltime shows as positive.
			SetVariationColor(combinationSet.attackCooltimeFromWeapon, prvCooltime, cooltime);
		}

		/// <summary>
		/// useWeapon picks whether the level and the train button text come from the weapon or the
		/// actor. A missing model shows "Lv.0".
		/// </summary>
		private void SetCombinationLabels(SlotModel slotToUse, bool useWeapon)
		{
			//攻撃力はアクター、武器return
			ActorModel actor = slotToUse.ActorModel;
			WeaponModel weapon = slotToUse.WeaponModel;
			RankDataStorage rankDataStorage = ModelManager.Instance.RankDataStorage;

			if (useWeapon)
			{
				int level = weapon != null ? weapon.Level : 0;
				levelLabel.text = string.Format("Lv.{0}", level);
				trainButtonLabel.text = TextManager.Instance["Inventory.FusionWeaponButtonLabel"];
			}
			else
			{
				int level = actor != null ? actor.Level : 0;
				levelLabel.text = string.Format("Lv.{0}", level);
				trainButtonLabel.text = TextManager.Instance["Inventory.FusionCharacterButtonLabel"];
			}

			//攻撃間隔はアクター、武器return
			float speed = actor != null ? actor.Speed : 100.0f;
			float cooltime = weapon != null ? weapon.Cooltime : 0.28f;
			// The "###" format drops the value 0, so a speed of 0 shows just "%". A speed of 120
			// shows "120%".
			combinationSet.attackSpeedFromActor.text = string.Format("{0:###}%", speed);
			combinationSet.attackCooltimeFromWeapon.text = string.Format("{0}", cooltime);
			// Interval is cooltime divided by speed as a fraction, e.g. 0.5 / (150/100) ≈ 0.333,
			// shown as "0.33".
			combinationSet.attackSpeed.text = string.Format("{0:0.##}", cooltime / (speed / 100.0f));

			float atk = weapon != null ? weapon.Attack : 10;
			float actorAtk = actor != null ? actor.Attack : 0;
			// The total cuts each part to an int before adding the slot's BonusAttack, the same
			// way SetAlteredColor does.
			combinationSet.damage.text = string.Format("{0}", (int)actorAtk + (int)atk + (int)slotToUse.BonusAttack);
			combinationSet.damageFromActor.text = string.Format("{0}", (int)actorAtk);
			combinationSet.damageFromWeapon.text = string.Format("{0}", (int)atk);


			// A missing actor or weapon clears its rank icon with an empty sprite name.
			combinationSet.actorRank.spriteName = actor != null ? rankDataStorage.GetIconName(actor.Rank) : string.Empty;
			combinationSet.weaponRank.spriteName = weapon != null ? rankDataStorage.GetIconName(weapon.Rank) : string.Empty;

			SetSkillInfo(slotToUse);

			// Both bonus labels are reset here; SetOptionValues decides which, if any, to show
			// again.
			combinationSet.damageFromMainWeapon.enabled = false;
			combinationSet.damageFromUniqueWeapon.enabled = false;

		}

		/// <summary>
		/// With no actor, mainWeapon is hidden and equipWeaponType is left as it was. With an actor
		/// but no weapon, equipWeaponType is hidden.
		/// </summary>
		private void SetOptionValues(SlotModel slotToUse)
		{
			ActorModel actor = slotToUse.ActorModel;
			WeaponModel weapon = slotToUse.WeaponModel;

			if (actor != null)
			{
				combinationSet.mainWeapon.enabled = true;
				if (actor.prefer != WeaponType.None)
				{
					combinationSet.mainWeapon.text = string.Format(TextManager.Instance["Inventory.MainWeapon"], EnumToText.WeaponTypeToString(actor.prefer));
				}
				else
				{
					combinationSet.mainWeapon.text = "None";
				}
			}
			else
			{
				combinationSet.mainWeapon.enabled = false;
			}

			if (weapon != null && actor != null)
			{
				combinationSet.equipWeaponType.enabled = true;
				// A weapon whose type matches the actor's preferred type shows the main-weapon
				// bonus label and the positive colour.
				if (actor.prefer == weapon.type)
				{
					combinationSet.damageFromMainWeapon.enabled = true;
					combinationSet.equipWeaponType.color = this.colorSet.PositiveValueColor;
				}
				else
				{
					combinationSet.equipWeaponType.color = this.colorSet.NegativeValueColor;
				}

				// A weapon whose Id equals actor.best shows the unique bonus in place of the main
				// bonus, even when the types also match.
				if (actor.best != string.Empty && actor.best != null && weapon.Id == actor.best)
				{
					combinationSet.damageFromMainWeapon.enabled = false;
					combinationSet.damageFromUniqueWeapon.enabled = true;
				}

				combinationSet.equipWeaponType.text = string.Format(TextManager.Instance["Inventory.EquippedType"], EnumToText.WeaponTypeToString(slotToUse.WeaponModel.type));
			}
			else if (weapon == null && actor != null)
			{
				combinationSet.equipWeaponType.enabled = false;
			}
		}

		/// <summary>
		/// Colours set in the inspector, read through getters only.
		/// </summary>
		[Serializable]
		private class ColorSet
		{
			[SerializeField]
			private Color enableButtonColor;
			[SerializeField]
			private Color enableBeigeButtonColor;
			[SerializeField]
			private Color disableButtonColor;
            [SerializeField]
            private Color enableButtonOutlineColor;
            [SerializeField]
            private Color disableButtonOutlineColor;
			[SerializeField]
			private Color negativeValueColor;
			[SerializeField]
			private Color positiveValueColor;
			[SerializeField]
			private Color normalValueColor;
			[SerializeField]
			private Color trainButtonColor;

			public Color EnableButtonColor
			{
				get { return enableButtonColor; }
			}

			public Color EnableBeigeButtonColor
			{
				get { return enableBeigeButtonColor; }
			}

			public Color DisableButtonColor
			{
				get { return disableButtonColor; }
			}

			public Color EnableButtonOutlineColor
			{
				get { return enableButtonOutlineColor; }
			}

			public Color DisableButtonOutlineColor
			{
				get { return disableButtonOutlineColor; }
			}

			public Color NegativeValueColor
			{
				get { return negativeValueColor; }
			}

			public Color PositiveValueColor
			{
				get { return positiveValueColor; }
			}

			public Color NormalValueColor
			{
				get { return normalValueColor; }
			}

			public Color TrainButtonColor
			{
				get { return trainButtonColor; }
			}

		}

		/// <summary>
		/// Label and sprite references that SetCombinationLabels, SetAlteredColor and
		/// SetOptionValues write into.
		/// </summary>
		[Serializable]
		private class CombinationSet
		{
			[SerializeField]
			public UILabel2 attackSpeed;
			[SerializeField]
			public UILabel2 attackSpeedFromActor;
			[SerializeField]
			public UILabel2 attackCooltimeFromWeapon;
			[SerializeField]
			public UILabel2 damage;
			[SerializeField]
			public UILabel2 damageFromWeapon;
			[SerializeField]
			public UILabel2 damageFromActor;
			[SerializeField]
			public UILabel2 damageFromMainWeapon;
			[SerializeField]
			public UILabel2 damageFromUniqueWeapon;
			[SerializeField]
			public UILabel2 mainWeapon;
			[SerializeField]
			public UILabel2 equipWeaponType;
			[SerializeField]
			public UISprite actorRank;
			[SerializeField]
			public UISprite weaponRank;
			[SerializeField]
			public UILabel2 labelDamage;
			[SerializeField]
			public UILabel2 labelSpeed;
			[SerializeField]
			public GameObject underWeaponEffect;

		}

		/// <summary>
		/// One skill icon and level label. Visibility is switched through the icon's parent object,
		/// and every method does nothing to a null reference.
		/// </summary>
		[Serializable]
		private class OptionSet
		{
			[SerializeField]
			public UISprite optionIcon;
			[SerializeField]
			public UILabel2 optionLevelLabel;

			public void ShowOption(string optionName)
			{
				if (optionIcon != null)
				{
					OptionStorage storage = ModelManager.Instance.OptionStorage;

					optionIcon.transform.parent.gameObject.SetActive(true);

					// An invalid name still shows the parent object but keeps the previous icon
					// and level text.
					if (storage.IsValidOption(optionName))
					{
						SetOptionInfo(storage.GetInfo(optionName));
					}
				}

			}

			public void HideOption()
			{
				if (optionIcon != null)
				{
					optionIcon.transform.parent.gameObject.SetActive(false);
				}
			}

			private void SetOptionInfo(OptionInfo info)
			{
				if (optionIcon != null)
				{
					optionIcon.spriteName = info.IconBigSpriteName;
				}

				if (optionLevelLabel != null)
				{
					optionLevelLabel.text = string.Format(TextManager.Instance["Inventory.SkillLevel"], info.Level);
				}
			}

			public void SetAlpha(float alpha)
			{
				if (optionIcon != null)
					optionIcon.alpha = alpha;

				if (optionLevelLabel != null)
					optionLevelLabel.alpha = alpha;

			}
		}

		/// <summary>
		/// Picks whether SetEquipMode shows the equip or the unequip text.
		/// </summary>
		public enum EquipMode
		{
			Equip,
			Unequip,
		}

	}

}
