/*
 * Builds and sorts the list of actors, weapons or trophies offered as forge materials, and feeds
 * rows to ForgeSourceListItemController. Changing ListType rebuilds the copied inventory list, and
 * changing the sort dropdown re-sorts it; both then refresh the rows. Sorting and Start read state
 * from the enclosing ForgeSourceListPopupController, which Init finds under the root before
 * building the list, so that popup must exist before non-trophy lists are sorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class ForgeSourceListController : ListControllerBase2 {
		public enum ItemType {
			Actor,
			Weapon,
			Trophy,
		}

		[SerializeField]
		ItemType listType = ItemType.Actor;
		public ItemType ListType {
			set {
				listType = value;
				OnItemListChanged();
			}
			get {
				return listType;
			}
		}
		
		ForgeSourceListPopupController cachedPopupController;

		[SerializeField]
		UIPopupList2 popup;
		[SerializeField]
		UILabel2 selectedLabel;
		[SerializeField]
		UISprite downMark;

		/// <summary>
		/// Dropdown index of the chosen sort, matched against SortBy in SortList; 0 sorts by rank.
		/// </summary>
		int savedId = 0;

		private enum SortBy {
			Rank,
			Level,
			ReaminExp,

		}

		List<IngredientModel> inventoryItems = new List<IngredientModel>();
		
		public override void Init (EntityMetaData metaData) {
			base.Init (metaData);
			
			cachedPopupController = transform.root.GetComponentInChildren<ForgeSourceListPopupController>();
			MakeItemList();

			if (popup != null && downMark != null) {
				// Both opening and folding turn the arrow by 180 degrees, so it flips back when
				// the dropdown closes.
				popup.onDropdownClicked = () => {
					downMark.transform.Rotate(new Vector3(0f, 0f, 180f));
				};
				popup.onDropdownFolded = () => {
					downMark.transform.Rotate(new Vector3(0f, 0f, 180f));
				};
			}
		}

		protected override void OnDestroy () {
			base.OnDestroy ();

			if (popup != null) {
				popup.onDropdownClicked = null;
				popup.onDropdownFolded = null;
			}
		}

		bool IsMaxRank(string rank) {
			// Returns whether rank storage says this rank can still rank up.
			return ModelManager.Instance.RankDataStorage.CanRankUp(rank);
		}

		bool IsMaxLevel(string rank, int level) {
			return ModelManager.Instance.RankDataStorage.IsMaxLevel(rank, level);
		}

		void MakeItemList() {
			var invenStorage = ModelManager.Instance.InventoryStorage;
			inventoryItems.Clear();

			switch (listType) {
				case ItemType.Actor :
					foreach (var actor in invenStorage.Actors) {
						inventoryItems.Add(actor);
					}
					break;
				case ItemType.Weapon :
					foreach (var weapon in invenStorage.Weapons) {
						inventoryItems.Add(weapon);
					}
					break;
				case ItemType.Trophy :
					foreach (var trophy in invenStorage.Trophys) {
						inventoryItems.Add(trophy);
					}
					break;
				default :
					break;
			}

			SortList();

			// Scrolls to the first row but does not refresh the rows; OnItemListChanged does that.
			UiList.SetVisibleIdx(0);
		}

		public void OnItemListChanged() {
			MakeItemList();
			UiList.RefreshAll();
		}

		public void RefreshAllItemInfo() {
			// Only rows currently visible are refreshed; other rows are filled when GetListItem
			// recycles them.
			foreach (var itemTrasn in UiList.VisibleItems) {
				var itemCtrl = itemTrasn.GetComponent<ForgeSourceListItemController>();
				itemCtrl.RefreshItemInfo();
			}
		}

		public override int GetListItemCount () {
			return inventoryItems.Count;
		}

		public override Transform GetListItem (int idx, Transform recycle) {
			if (recycle == null)
				recycle = MakeItemToAdd();

			var itemCtrl = recycle.GetComponent<ForgeSourceListItemController>();
			itemCtrl.SetData(inventoryItems[idx], listType);

			return recycle;
		}

		public void OnSelectionChange() {
			savedId = popup.selectedId;
			
			// The list is sorted before the rows are refreshed, so the new order shows at once.
			SortList();
			
			UiList.RefreshAll();
		}

		public void SortList() {
			if (listType == ItemType.Trophy) {
				inventoryItems.Sort((IngredientModel lh, IngredientModel rh) => {
					TrophyModel leftModel = lh as TrophyModel;
					TrophyModel rightModel = rh as TrophyModel;

					if (leftModel.OnlyLevelUp && !rightModel.OnlyLevelUp)
						return -1;
					else if (!leftModel.OnlyLevelUp && rightModel.OnlyLevelUp)
						return 1;

					// Trophies that only give level-up exp come first. The rest use
					// SortByRankForForge with its arguments swapped, which reverses that sorter's
					// order.
					return Sorters.InventorySorters.SortByRankForForge(rh, lh);
				});
			} else {
				// A savedId that matches no SortBy value leaves the list unsorted.
				switch (savedId) {
					case (int)SortBy.Rank:
						inventoryItems.Sort((IngredientModel lh, IngredientModel rh) => {
							int result = SortBySelectable(lh, rh);
							if(result == 0) {
								return Sorters.InventorySorters.SortByRankForForge(lh, rh);
							} else {
								return result;
							}
						});
					break;
					case (int)SortBy.Level:
						inventoryItems.Sort((IngredientModel lh, IngredientModel rh) => {
							int result = SortBySelectable(lh, rh);
							if(result == 0) {
								return Sorters.InventorySorters.SortByLevelForForge(lh, rh);
							} else {
								return result;
							}
						});
					break;
					case (int)SortBy.ReaminExp:
						inventoryItems.Sort((IngredientModel lh, IngredientModel rh) => {
							int result = SortBySelectable(lh, rh);
							if(result == 0) {
								return Sorters.InventorySorters.SortByExpForForge(lh, rh);
							} else {
								return result;
							}
						});
					break;
				}
			}
		}

		/// <summary>
		/// Orders items in this sequence: unlocked before locked, then selectable before disabled,
		/// then, in rank-up mode, items whose rank can still rank up first, then items below max
		/// level before max-level ones. A result of 0 lets the caller's secondary key decide.
		/// </summary>
		public int SortBySelectable(IngredientModel lh, IngredientModel rh) {
			var invenStorage = ModelManager.Instance.InventoryStorage;

			bool needMaxLevel = cachedPopupController.NeedMaxLevel;

			bool leftLocked = invenStorage.IsLocked(lh);
			bool rightLocked = invenStorage.IsLocked(rh);

			if (leftLocked && !rightLocked) {
				return 1;
			} else if (!leftLocked && rightLocked) {
				return -1;
			}

			bool leftSelectable = cachedPopupController.IsSelectableModel(lh);
			bool rightSelectable = cachedPopupController.IsSelectableModel(rh);

			if (leftSelectable && !rightSelectable) {
				return -1;
			} else if (!leftSelectable && rightSelectable) {
				return 1;
			}
			
			bool leftIsMaxRank = IsMaxRank(lh.Rank);
			bool rightIsMaxRank = IsMaxRank(rh.Rank);

			if (needMaxLevel && leftIsMaxRank && !rightIsMaxRank) {
				return -1;
			} else if(needMaxLevel && !leftIsMaxRank && rightIsMaxRank) {
				return 1;
			}

			bool leftIsMaxLevel = IsMaxLevel(lh.Rank, lh.Level);
			bool rightIsMaxLevel = IsMaxLevel(rh.Rank, rh.Level);

			if (leftIsMaxLevel && !rightIsMaxLevel) {
				return 1;
			} else if(!leftIsMaxLevel && rightIsMaxLevel) {
				return -1;
			}

			return 0;
		}

		public void Start() {
			if (!cachedPopupController.NeedMaxLevel) {
				if (selectedLabel != null) {
					// The dropdown is filled only in level-up mode. Entry i uses the text key
					// "LevelUp.DropdownList.i", and the label shows the entry for savedId.
					selectedLabel.text = TextManager.Instance["LevelUp.DropdownList." + savedId];
				}

				if (popup != null) {
					popup.items.Clear();

					Hashtable ht = TextManager.Instance.GetValue<Hashtable> ("LevelUp.DropdownList");
					// Items are added by index so that they match the SortBy indices.
					for (int i = 0; i < ht.Count; i++) {
						popup.items.Add (TextManager.Instance["LevelUp.DropdownList." + i]);
					}
				}
			}
		}
	}
}
