/*
 * Shows one party entry in the guidebook: its member portraits, a name and maker split from one
 * string, an effect line, and either an equip button or an equipped mark. Init hands the view's
 * three background colours to each portrait and sets the fixed texts. SetTargetItem then fills
 * portraits, while SetCollected, SetSelected and SetSelectable switch the dimming and the button
 * state. SetPartyEffect builds the effect text by picking a high, middle or low wording from
 * thresholds read through TextManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GuidebookPartyItemView : ViewBase
	{
		[System.Serializable]
		private class GuidebookPartyPortrait : GuidebookItemView.GuidebookPortrait
		{
			/// <summary>
			/// These fields are not serialized, so they stay zero (transparent black) until
			/// SetColor runs from Init.
			/// </summary>
			private Color nonColor;
			private Color hadColor;
			private Color haveColor;
			public void SetCollected(bool collected)
			{
				if (!collected)
				{
					this.guideBackground.alpha = 0.5f;
					this.actorWeapon.alpha = 0.5f;
				}
			}
			public void SetColor(Color non, Color had, Color have)
			{
				this.nonColor = non;
				this.hadColor = had;
				this.haveColor = have;
			}
			/// <summary>
			/// Calls through guideList reach this method rather than the base one, because the list
			/// is typed to this class. It tints with the colours from SetColor instead of swapping
			/// sprites.
			/// </summary>
			public void SetBackground(bool collected, bool isExist)
			{
				if (!collected)
				{
					this.guideBackground.color = this.nonColor;
					this.actorWeapon.color = new Color(1f, 1f, 1f, 0.5f);
					return;
				}
				if (isExist)
				{
					this.guideBackground.color = this.haveColor;
					this.actorWeapon.color = new Color(1f, 1f, 1f, 1f);
					return;
				}
				this.guideBackground.color = this.hadColor;
				this.actorWeapon.color = new Color(1f, 1f, 1f, 1f);
			}
		}

		[SerializeField]
		private UILabel2 partyName;

		[SerializeField]
		private UILabel2 partyMaker;

		[SerializeField]
		private UILabel2 partyEffect;

		[SerializeField]
		private UISprite selectedMark;

		[SerializeField]
		private UILabel2 selectedLabel;

		[SerializeField]
		private StringTag selectableButton;

		[SerializeField]
		public Color hadColor;

		[SerializeField]
		public Color haveColor;

		[SerializeField]
		public Color nonColor;

		[SerializeField]
		private Color highLabelColor;

		[SerializeField]
		private Color middleLabelColor;

		[SerializeField]
		private Color lowLabelColor;

		[SerializeField]
		private UILabel2 buttonLabel;

		[SerializeField]
		private List<GuidebookPartyItemView.GuidebookPartyPortrait> guideList = new List<GuidebookPartyItemView.GuidebookPartyPortrait>();

		public override void Init()
		{
			base.Init();
			foreach (GuidebookPartyItemView.GuidebookPartyPortrait current in this.guideList)
			{
				// Must run before any SetTargetItem so that SetBackground has real colours to
				// apply.
				current.SetColor(this.nonColor, this.hadColor, this.haveColor);
			}
			this.buttonLabel.text = TextManager.Instance["Guidebook.Party.EquipButton"];
			this.selectedLabel.text = TextManager.Instance["Guidebook.Party.Equiped"];
			this.selectedMark.gameObject.SetActive(false);
			this.selectedLabel.gameObject.SetActive(false);
		}

		public void SetTargetItem(int target, ActorModel actor, bool collected)
		{
			if (target < this.guideList.Count)
			{
				// The bounds check comes first here, so an out-of-range index changes nothing.
				// SetEnable resets the colours before SetBackground applies them.
				this.SetTargetItem(target, true);
				this.guideList[target].SetBackground(collected, ModelManager.Instance.InventoryStorage.ExistActor(actor.Id));
				this.guideList[target].SetPortrait(actor.skinName);
			}
		}

		public void SetTargetItem(int target, bool enable)
		{
			if (target < this.guideList.Count)
			{
				this.guideList[target].SetEnable(enable);
			}
		}

		public void SetPartyName(string partyNameText)
		{
			// Splits on " by ": "Alpha by Beta" gives the name "Alpha" and the maker " by Beta",
			// keeping the separator. Text with no separator, or with more than one, falls back to
			// the whole text as the name and an empty maker.
			string[] separator = new string[]
			{
				" by "
			};
			string[] array = partyNameText.Split(separator, StringSplitOptions.None);
			if (array.Length == 2)
			{
				this.partyName.text = array[0];
				this.partyMaker.text = separator[0] + array[1];
				return;
			}
			this.partyName.text = partyNameText;
			this.partyMaker.text = string.Empty;
		}

		/// <summary>
		/// Hides the equipped mark and label, sets the text alpha to 1 or 0.5, and passes the state
		/// on to each portrait.
		/// </summary>
		public void SetCollected(bool collected)
		{
			this.selectedMark.gameObject.SetActive(false);
			this.selectedLabel.gameObject.SetActive(false);
			if (collected)
			{
				this.partyName.alpha = 1f;
				this.partyMaker.alpha = 1f;
				this.partyEffect.alpha = 1f;
			}
			else
			{
				this.partyName.alpha = 0.5f;
				this.partyMaker.alpha = 0.5f;
				this.partyEffect.alpha = 0.5f;
			}
			foreach (GuidebookPartyItemView.GuidebookPartyPortrait current in this.guideList)
			{
				current.SetCollected(collected);
			}
		}

		public void SetSelected(bool isSelected)
		{
			this.selectedMark.gameObject.SetActive(isSelected);
			this.selectedLabel.gameObject.SetActive(isSelected);
			// Deselecting does not show the button again; SetSelectable decides that.
			if (isSelected)
			{
				this.selectableButton.gameObject.SetActive(false);
			}
		}

		public void SetSelectable(string partyId, bool selectable)
		{
			this.selectableButton.gameObject.SetActive(selectable);
			// The party id is stored on the button tag even when the button is hidden.
			this.selectableButton.StrTag = partyId;
		}

		public void SetPartyEffect(PartyStorage.PartyBonusType type, float cycle, int plus, float multi)
		{
			// Starts with the localized bonus name and a space; a bonus type not listed in the
			// switch leaves only that.
			string text = TextManager.Instance["Guidebook.Party." + type.ToString() + ".Name"] + " ";
			Color[] colors = new Color[]
			{
				this.highLabelColor,
				this.middleLabelColor,
				this.lowLabelColor
			};
			switch (type)
			{
				case PartyStorage.PartyBonusType.AttackRaise:
				case PartyStorage.PartyBonusType.CriticalRaise:
				case PartyStorage.PartyBonusType.CooltimeDecrease:
				case PartyStorage.PartyBonusType.RangeIncrease:
				case PartyStorage.PartyBonusType.BerserkScoreBonus:
				case PartyStorage.PartyBonusType.KillScoreBonus:
				case PartyStorage.PartyBonusType.GainExpensiveRuby:
					// Multiplier bonuses are judged on multi, AttackBonus on plus and PartyAttack
					// on cycle. The boxed type decides whether AddSuffix takes the float or the
					// int branch.
					text += this.AddSuffix(type, multi, colors);
					break;
				case PartyStorage.PartyBonusType.AttackBonus:
					text += this.AddSuffix(type, plus, colors);
					break;
				case PartyStorage.PartyBonusType.PartyAttack:
					text += this.AddSuffix(type, cycle, colors);
					break;
			}
			this.partyEffect.text = text;
		}

		/// <summary>
		/// Compares the number with High.Upper and then Middle.Upper, both parsed from localized
		/// text. It passes the first content text reached, or Low.Content, to StringUtil.Coloring
		/// with the three label colours in high, middle, low order. For example, multi 1.5 with
		/// High.Upper "2" and Middle.Upper "1.2" fails the first check and passes the second,
		/// giving Middle.Content. Parse throws if the text is not a number, and a box that is
		/// neither float nor int returns an empty string.
		/// </summary>
		private string AddSuffix(PartyStorage.PartyBonusType type, object number, Color[] colors)
		{
			if (number is float)
			{
				if ((float)number >= float.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"]))
				{
					return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"], colors);
				}
				if ((float)number >= float.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"]))
				{
					return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"], colors);
				}
				return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"], colors);
			}
			else
			{
				if (number is int)
				{
					if ((int)number >= int.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"]))
					{
						return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"], colors);
					}
					if ((int)number >= int.Parse(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"]))
					{
						return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"], colors);
					}
					return StringUtil.Coloring(TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"], colors);
				}
			}
			return string.Empty;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
