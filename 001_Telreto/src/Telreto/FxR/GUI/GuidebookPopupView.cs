/*
 * Drives the guidebook popup frame: three tab buttons for characters, weapons and parties, fixed
 * localized labels, and a collected-count label. Init fills the labels and shows the party tab
 * only when LocalizationManager allows parties. SelectButton marks one tab as active by sprite
 * name and label colour, applying the change one frame later through a coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GuidebookPopupView : PopupView
	{
		[System.Serializable]
		private class TabButtons
		{
			[System.Serializable]
			private class ButtonSet
			{
				[SerializeField]
				public UISprite button;

				[SerializeField]
				public UILabel2 label;
			}

			[SerializeField]
			private TabButtons.ButtonSet characterButton;

			[SerializeField]
			private TabButtons.ButtonSet weaponButton;

			[SerializeField]
			private TabButtons.ButtonSet partyButton;

			[SerializeField]
			private Color selectedLabel;

			[SerializeField]
			private Color deselectedLabel;

			/// <summary>
			/// Each tab is set on if its type matches and off otherwise, so at most one tab looks
			/// selected; a type not among the three turns all of them off.
			/// </summary>
			public void SelectButton(GuidebookListController.GuidebookItemType type)
			{
				this.characterButton.button.spriteName = this.ButtonEnable(type == GuidebookListController.GuidebookItemType.Actor);
				this.characterButton.label.color = this.LabelColorEnable(type == GuidebookListController.GuidebookItemType.Actor);
				this.weaponButton.button.spriteName = this.ButtonEnable(type == GuidebookListController.GuidebookItemType.Weapon);
				this.weaponButton.label.color = this.LabelColorEnable(type == GuidebookListController.GuidebookItemType.Weapon);
				this.partyButton.button.spriteName = this.ButtonEnable(type == GuidebookListController.GuidebookItemType.Party);
				this.partyButton.label.color = this.LabelColorEnable(type == GuidebookListController.GuidebookItemType.Party);
			}

			public void TabButtonsLocaleSetting()
			{
				// The button and its label are separate objects, so both are toggled together.
				if (LocalizationManager.Instance.UseParty())
				{
					this.partyButton.button.gameObject.SetActive(true);
					this.partyButton.label.gameObject.SetActive(true);
				}
				else
				{
					this.partyButton.button.gameObject.SetActive(false);
					this.partyButton.label.gameObject.SetActive(false);
				}
			}

			private string ButtonEnable(bool enable)
			{
				if (enable)
				{
					return "common_tap_on";
				}
				return "common_tap_off";
			}

			private Color LabelColorEnable(bool enable)
			{
				if (enable)
				{
					return this.selectedLabel;
				}
				return this.deselectedLabel;
			}
		}

		[System.Serializable]
		private class StableLabels
		{
			[SerializeField]
			private UILabel2 characterTapLabel;

			[SerializeField]
			private UILabel2 partyTapLabel;

			[SerializeField]
			private UILabel2 weaponTapLabel;

			[SerializeField]
			private UILabel2 titleLabel;

			public void SetStableLabels()
			{
				this.characterTapLabel.text = TextManager.Instance["Guidebook.StableLabels.CharacterTap"];
				this.partyTapLabel.text = TextManager.Instance["Guidebook.StableLabels.PartyTap"];
				this.weaponTapLabel.text = TextManager.Instance["Guidebook.StableLabels.WeaponTap"];
				this.titleLabel.text = TextManager.Instance["Guidebook.StableLabels.Title"];
			}
		}

		[SerializeField]
		private UILabel2 countLabel;

		[SerializeField]
		private GuidebookPopupView.TabButtons tabButtons;

		[SerializeField]
		private GuidebookPopupView.StableLabels stableLabels;

		public override void Init()
		{
			base.Init();
			this.stableLabels.SetStableLabels();
			this.tabButtons.TabButtonsLocaleSetting();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SelectButton(GuidebookListController.GuidebookItemType type)
		{
			// The coroutine runs on this component, so it stops if the object is disabled or
			// destroyed before the next frame.
			base.StartCoroutine(this.SelectButtonCoroutine(type));
		}

		private IEnumerator SelectButtonCoroutine(GuidebookListController.GuidebookItemType type)
		{
			// Yielding a plain value makes Unity resume the coroutine on the next frame, so the
			// tab look changes one frame after the call. If several calls land in one frame, the
			// one started last is applied last.
			yield return 1;
			this.tabButtons.SelectButton(type);
			yield break;
		}

		public void SetCountLabel(int counted, int maxsize)
		{
			// Example: 12 and 40 give "12/40".
			this.countLabel.text = string.Format("{0}/{1}", counted, maxsize);
		}
	}
}
