/*
 * Lets the player mark actors, weapons and trophies as locked in a tabbed list, editing local
 * copies of the stored lock keys until they are saved. Init copies the stored keys and item lists
 * and sorts each item list with locked items first. GetListItem fills each row for the current tab
 * and routes row presses to OnSelectedItem, which adds or removes keys. SaveCurrentLockInfo hands
 * the three key lists to storage. A tab must be set through SetSelectedTab before any rows show,
 * since an unset tab gives a count of zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class ForgeLockListController : ListControllerBase2 {
		/// <summary>
		/// Tab name set by SetSelectedTab; only "Actor", "Weapon" and "Trophy" are matched, and
		/// anything else shows an empty list.
		/// </summary>
		String curTab;
		/// <summary>
		/// Working copies of the locked inventory keys for each item type; edits land here, not in
		/// storage, until SaveCurrentLockInfo.
		/// </summary>
		List<String> lockedActorInvenKeys = new List<string>();
		List<String> lockedWeaponInvenKeys = new List<string>();
		List<String> lockedTrophyInvenKeys = new List<string>();
		List<ActorModel> actors = new List<ActorModel>();
		List<WeaponModel> weapons = new List<WeaponModel>();
		List<TrophyModel> trophys = new List<TrophyModel>();

		public override void Init (EntityMetaData metaData) {
			base.Init (metaData);

			// Cleared so a repeated Init does not duplicate keys. The model lists are cleared
			// too, so a second Init does not append every item again.
			lockedActorInvenKeys.Clear();
			lockedWeaponInvenKeys.Clear();
			lockedTrophyInvenKeys.Clear();
			actors.Clear();
			weapons.Clear();
			trophys.Clear();
			
			if (ModelManager.Instance != null) {
				var invenStorage = ModelManager.Instance.InventoryStorage;
				// 서버 커밋 전이기때문에 local로 갱신처리한다.
				lockedActorInvenKeys.AddRange(invenStorage.LockedActorInvenKeys);
				lockedWeaponInvenKeys.AddRange(invenStorage.LockedWeaponInvenKeys);
				lockedTrophyInvenKeys.AddRange(invenStorage.LockedTrophyInvenKeys);

				actors.AddRange(invenStorage.Actors);
				actors.Sort(SortBySelectable);

				weapons.AddRange(invenStorage.Weapons);
				weapons.Sort(SortBySelectable);

				trophys.AddRange(invenStorage.Trophys);
				trophys.Sort(SortBySelectable);
			}
		}

		/// <summary>
		/// Puts items that storage already reports as locked ahead of unlocked ones, then orders by
		/// SortByRank. It reads stored lock state and runs only from Init, so toggles made in this
		/// list do not reorder it.
		/// </summary>
		public int SortBySelectable(IngredientModel lh, IngredientModel rh) {
			var invenStorage = ModelManager.Instance.InventoryStorage;

			bool leftLocked = invenStorage.IsLocked(lh);
			bool rightLocked = invenStorage.IsLocked(rh);

			if (leftLocked && !rightLocked) {
				return -1;
			}

			if (!leftLocked && rightLocked) {
				return 1;
			}

			// 여기서 같다는 판단이 되면 정렬기준을 적용한다.
			return Sorters.InventorySorters.SortByRank(lh, rh);
		}

		protected override void OnDestroy () {
			base.OnDestroy ();
		}

		public void SetSelectedTab(String selectedTab) {
			curTab = selectedTab;
			// Rows are rebuilt for the new tab and the list scrolls back to its first row.
			UiList.RefreshAll();
			UiList.SetVisibleIdx(0);
		}

		public void SaveCurrentLockInfo(Action onSaveSuccess) {
			if (ModelManager.Instance != null) {
				var invenStorage = ModelManager.Instance.InventoryStorage;
				// onSaveSuccess is only handed on to StoreLockedItemList; nothing here calls it
				// when ModelManager.Instance is null.
				invenStorage.StoreLockedItemList(lockedActorInvenKeys, lockedWeaponInvenKeys, lockedTrophyInvenKeys, onSaveSuccess);
			}
		}

		public override int GetListItemCount () {
			if (curTab == "Actor")
				return actors.Count;
			else if (curTab == "Weapon")
				return weapons.Count;
			else if (curTab == "Trophy")
				return trophys.Count;

			return 0;
		}

		public override Transform GetListItem (int idx, Transform recycle) {
			if (recycle == null)
				recycle = MakeItemToAdd();

			var controller = recycle.GetComponent<ForgeListItemController>();
			if (controller != null) {
				// Resets a recycled row before filling it; the handler is assigned, not added, so
				// a reused row never collects several handlers.
				controller.SetItemState(String.Empty, true);
				controller.OnSelectedAction = new System.Action<IngredientModel, bool>(OnSelectedItem);

				if (curTab == "Actor") {
					controller.SetActorItemInfo(actors[idx]);
					int invenKeyIdx = lockedActorInvenKeys.IndexOf(actors[idx].InventoryKey);
					// A row shows as selected when its inventory key is in the working lock list
					// for its type.
					controller.SetItemSelected(invenKeyIdx != -1);
				} else if (curTab == "Weapon") {
					controller.SetWeaponItemInfo(weapons[idx]);
					int invenKeyIdx = lockedWeaponInvenKeys.IndexOf(weapons[idx].InventoryKey);
					controller.SetItemSelected(invenKeyIdx != -1);
				} else if (curTab == "Trophy") {
					controller.SetTrophyItemInfo(trophys[idx]);
					int invenKeyIdx = lockedTrophyInvenKeys.IndexOf(trophys[idx].InventoryKey);
					controller.SetItemSelected(invenKeyIdx != -1);
				}
			}

			return recycle;
		}

		void OnSelectedItem(IngredientModel model, bool isSelected) {
			if (model as ActorModel) {
				// The IndexOf check keeps keys unique if the same item is selected twice; Remove
				// on a missing key does nothing.
				if (isSelected) {
					if (lockedActorInvenKeys.IndexOf(model.InventoryKey) == -1)
						lockedActorInvenKeys.Add(model.InventoryKey);
				} else {
					lockedActorInvenKeys.Remove(model.InventoryKey);
				}
			} else if (model as WeaponModel) {
				if (isSelected) {
					if (lockedWeaponInvenKeys.IndexOf(model.InventoryKey) == -1)
						lockedWeaponInvenKeys.Add(model.InventoryKey);
				} else {
					lockedWeaponInvenKeys.Remove(model.InventoryKey);
				}
			} else if (model as TrophyModel) {
				if (isSelected) {
					if (lockedTrophyInvenKeys.IndexOf(model.InventoryKey) == -1)
						lockedTrophyInvenKeys.Add(model.InventoryKey);
				} else {
					lockedTrophyInvenKeys.Remove(model.InventoryKey);
				}
			}
		}
	}
}
