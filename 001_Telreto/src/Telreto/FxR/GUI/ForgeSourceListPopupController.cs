/*
 * Runs the forge material picker. It keeps the chosen materials, the items that may not be chosen,
 * and the mode read from ForgeSourceListPopupEntityMetaData, and returns the choice through the
 * confirm action. Row presses arrive at SetItemSelected, which updates selectedItems; stacked
 * trophies go through a split popup first. After each change it redraws the visible rows through
 * ForgeSourceListController. In level-up mode (NeedMaxLevel false) it also recomputes the exp and
 * cost summary for the first disabled item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class ForgeSourceListPopupController : PopupController {
		List<IngredientModel> disabledItems = new List<IngredientModel>();
		List<IngredientModel> selectedItems = new List<IngredientModel>();
		public List<IngredientModel> SelectedItems {
			get {
				return selectedItems;
			}
		}
		
		/// <summary>
		/// 1 for single selection; Init raises it to 9 when the metadata asks for multi-select.
		/// </summary>
		public int MaxSelectedNum;
		public bool NeedMaxLevel;

		ForgeSourceListController forgeSourceListController;
		ForgeSourceListPopupView forgeSourceListPopupView;

		Action<List<IngredientModel>> onConfirmAction;
		
		public override void Init (EntityMetaData metaData) {
			base.Init (metaData);

			forgeSourceListController = GetComponentInChildren<ForgeSourceListController>();
			forgeSourceListPopupView = view as ForgeSourceListPopupView;

			selectedItems.Clear();
			disabledItems.Clear();

			MaxSelectedNum = 1;
			ForgeSourceListPopupEntityMetaData data = metaData as ForgeSourceListPopupEntityMetaData;
			if (data != null) {
				onConfirmAction = data.ConfirmAction;

				// Multi-select also shows the trophy tab and the level-up texts.
				if (data.IsMultiSelect) {
					forgeSourceListPopupView.SetTrophyTap(true);
					forgeSourceListPopupView.ChangeTitle();
					forgeSourceListPopupView.SetLevelUpSourceText();
					MaxSelectedNum = 9;
				}

				if (data.SelectedItems != null)
					selectedItems.AddRange(data.SelectedItems);

				if (data.DisabledItems != null)
					disabledItems.AddRange(data.DisabledItems);

				// Actors and weapons placed in slots are added to the disabled list so they cannot
				// be used as material.
				if (data.DisableSlotItems) {
					var invenStorage = ModelManager.Instance.InventoryStorage;
					foreach (var slotModel in invenStorage.SlotList) {
						if (slotModel.ActorModel != null) {
							disabledItems.Add(slotModel.ActorModel);
						}
						if (slotModel.WeaponModel != null) {
							disabledItems.Add(slotModel.WeaponModel);
						}
					}
				}

				NeedMaxLevel  = data.NeedMaxLevel;
			}
			
			if (NeedMaxLevel) {
				forgeSourceListPopupView.EnabledDropDown(false);
			} else {
				RefreshLevelUpInfo();
				forgeSourceListPopupView.EnabledDropDown(true);
			}

			forgeSourceListController.RefreshAllItemInfo();
			// Rows are redrawn with the new selection, then the view's tab is set to match the
			// list's current type.
			TabChange(forgeSourceListController.ListType.ToString());
		}

		protected override void OnDestroy () {
			base.OnDestroy ();
		}

		public void OnTabButtonPressed(GameObject sender) {
			StringTag stringTag = sender.GetComponent<StringTag> ();
			string tab = stringTag.StrTag;
			TabChange (tab);
		}

		void TabChange(string tab) {
			forgeSourceListPopupView.SetSelectedTab(tab);

			// Falls back to Actor when the tag does not parse. The list is rebuilt only when the
			// type actually changes.
			ForgeSourceListController.ItemType curItemType = EnumParser.Parse<ForgeSourceListController.ItemType>(tab.ToUpper(), ForgeSourceListController.ItemType.Actor);

			if (curItemType != forgeSourceListController.ListType) {
				forgeSourceListController.ListType = curItemType;
				if (NeedMaxLevel == false) {	// 초월 가능한 목록을 보는 것이 아닌 경수
					// Trophies ignore the sort dropdown, so it is disabled on the Trophy tab.
					forgeSourceListPopupView.EnabledDropDown(!(curItemType == ForgeSourceListController.ItemType.Trophy));
				}
			}
		}

		void OnConfirmButton() {
			OnOkayPressed();

			if (onConfirmAction != null)
				onConfirmAction.Invoke(selectedItems);
		}

		void OnSelectClearButton() {
			foreach (var trophy in ModelManager.Instance.InventoryStorage.Trophys) {
				// Trophy split counts live on the shared inventory models, so they are reset here
				// along with the selection.
				trophy.SelectedCount = 0;
			}
			selectedItems.Clear();

			forgeSourceListController.RefreshAllItemInfo();
			if (NeedMaxLevel == false) {
				RefreshLevelUpInfo();
			}
		}

		void ShowTrophyDivPopup(TrophyModel trophyModel, Action<Hashtable> okAction) {
			var entityData = new PopupEntityMetaData();
			entityData["inven_count"] = trophyModel.Count;
			entityData["select_count"]  = trophyModel.SelectedCount;

			entityData["item_name"] = TextManager.Instance[trophyModel.Id + ".Name"];
			entityData["item_skin_name"] = trophyModel.SkinName;

			entityData.OkayActionTypeHashtable = okAction;

			
			GUIController.Instance.OpenEntityPopup("Popup/ForgeSourceListPopup/LevelUpSourceDivPopupPanel", entityData);
		}

		public void SetItemSelected(IngredientModel selectModel) {
			if (disabledItems.Contains(selectModel)) {
				return;
			}

			if (ModelManager.Instance.InventoryStorage.IsLocked(selectModel)) {
				return;
			}

			// 선택가능한 최대 갯수가 1개이면 그냥 선택. 다를때는 최대 갯수를 넘는지 확인.
			if (MaxSelectedNum != 1 && selectedItems.Count == MaxSelectedNum && !selectedItems.Contains(selectModel)) {
				PopupUtil.ShowAlertPopupTextKey("Forge.OverflowSourceCount");
				return;
			}

			if (selectModel.GetType () == typeof(TrophyModel)) {
				
				if (selectedItems.Count < MaxSelectedNum || selectedItems.Contains(selectModel)) {
					TrophyModel trophyModel = selectModel as TrophyModel;

					if (trophyModel.Count != 1) {
						// Stacked trophies open the split popup. Its returned count replaces the
						// trophy's selection: the trophy is removed when the count is zero and
						// added once otherwise.
						ShowTrophyDivPopup (trophyModel, (t) => {
							trophyModel.SelectedCount = (int)t["selected_count"];

							if (selectedItems.Contains (selectModel)) {
								selectedItems.Remove (selectModel);
							}

							if (trophyModel.SelectedCount != 0) {
								selectedItems.Add (selectModel);
							}

							forgeSourceListController.RefreshAllItemInfo ();
							if (NeedMaxLevel == false) {
								RefreshLevelUpInfo ();
							}
						});
					} else {
						// A single trophy toggles: it is set to 1, or set back to 0 and removed if
						// it was already chosen.
						trophyModel.SelectedCount = 1;
						if (selectedItems.Contains (selectModel)) {
							trophyModel.SelectedCount = 0;
							selectedItems.Remove (selectModel);
						}

						if (trophyModel.SelectedCount != 0) {
							selectedItems.Add (selectModel);
						}

						forgeSourceListController.RefreshAllItemInfo ();
						if (NeedMaxLevel == false) {
							RefreshLevelUpInfo ();
						}
					}
				}
			} else {
				if (MaxSelectedNum == 1) {
					// In single-select mode the selection is cleared first, so pressing any item,
					// including the one already chosen, leaves just that item selected.
					selectedItems.Clear ();
				}

				if (selectedItems.Contains (selectModel)) {
					selectedItems.Remove (selectModel);
				} else {
					if (selectedItems.Count < MaxSelectedNum) {
						selectedItems.Add (selectModel);
					}
				}

				forgeSourceListController.RefreshAllItemInfo ();
				if (NeedMaxLevel == false) {
					RefreshLevelUpInfo ();
				}
			}
		}

		void RefreshLevelUpInfo() {
			int commission = 0;
			int expectExp = 0;
			int curExp = 0;
			int maxExp = 0;
			float expRatio = 0;
			int expectLevel = 0;
			bool isMaxLevel = false;

			foreach (var material in selectedItems) {
				// Each selected entry adds its IngredientExp once; with materials of 100 and 250,
				// expectExp is 350.
				expectExp += material.IngredientExp;
			}

			string rank = string.Empty;

			// 기준 어떻게? -> 리스트에서 disable인 아이템 중 가장 앞에 있는 것
			if (disabledItems.Count != 0) {
				var disabledItem = disabledItems[0];
				curExp = disabledItem.CurExp;
				maxExp = disabledItem.MaxExp;
				rank = disabledItem.Rank;

				IngredientModel.LevelUpResultInfo resultInfo = disabledItem.GetIngredientResult(selectedItems);

				commission = resultInfo.Commission;
				expRatio = resultInfo.ExpRatio;
				expectLevel = resultInfo.Level;
				isMaxLevel = resultInfo.IsMaxLevel;
			}

			forgeSourceListPopupView.SetLevelUpCommission(commission);
			forgeSourceListPopupView.SetLevelUpExp(curExp, expectExp, maxExp);
			forgeSourceListPopupView.SetLevelUpExpRatio(expRatio);
			forgeSourceListPopupView.SetExpectLevel(expectLevel, rank, isMaxLevel);
		}

		/// <summary>
		/// Only the disabled list decides this; locked items are checked separately in
		/// SetItemSelected.
		/// </summary>
		public bool IsSelectableModel(IngredientModel model) {
			if (disabledItems.Contains(model)) {
				return false;
			}
			return true;
		}

		void OnLockButton() {
			// Other entity popups, except tooltips, are closed before the lock list opens.
			GUIController.Instance.CloseEntityPopupExceptTooltip ();
			GUIController.Instance.OpenEntityPopup("Popup/ForgeSourceListPopup/ForgeLockListPopupPanel");
		}
	}
}
