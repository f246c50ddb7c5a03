/*
 * Draws one row of the forge material list and forwards presses to the enclosing
 * ForgeSourceListPopupController. SetData stores the model and type, and RefreshItemInfo redraws
 * from them, so a row can be redrawn after selections change without being handed the model again.
 * Each draw reads selection, disabled state and mode from the popup controller. It then sets the
 * enabled state, the lock mark and, in level-up mode, the exp bar.
 */
using System;

namespace Telreto.FxR.GUI {
	public class ForgeSourceListItemController : ControllerBase {
		ForgeSourceListItemView forgeSourceListItemView;
		int count = 0;
		public int Count {
			get {
				return count;
			}
			set {
				count = value;
			}
		}

		IngredientModel savedModel;
		ForgeSourceListController.ItemType type;

		ForgeSourceListPopupController cachedPopupController;

		/// <summary>
		/// Looked up under the root on first use and cached afterwards.
		/// </summary>
		public ForgeSourceListPopupController CachedPopupController {
			get {
				if (cachedPopupController == null) {
					cachedPopupController = transform.root.GetComponentInChildren<ForgeSourceListPopupController>();
				}
				return cachedPopupController;
			}
		}
		
		public override void Init (EntityMetaData metaData) {
			base.Init (metaData);
			forgeSourceListItemView = view as ForgeSourceListItemView;
		}

		void OnItemPressed() {
			if (CachedPopupController.NeedMaxLevel == false) {
				// In level-up mode with single selection, a max-level item raises an alert instead
				// of being selected; every other case passes the press on.
				if (savedModel.IsMaxLevel && CachedPopupController.MaxSelectedNum == 1) {
					PopupUtil.ShowAlertPopupTextKey("LevelUp.MaxLevelAlert");
				} else {
					CachedPopupController.SetItemSelected(savedModel);
				}
			} else {
				CachedPopupController.SetItemSelected(savedModel);
			}
		}

		public void RefreshItemInfo() {
			switch (type) {
				case ForgeSourceListController.ItemType.Actor :
					SetActorItemInfo (savedModel as ActorModel);
					break;
				case ForgeSourceListController.ItemType.Weapon :
					SetWeaponItemInfo (savedModel as WeaponModel);
					break;
				case ForgeSourceListController.ItemType.Trophy :
					SetTrophyItemInfo (savedModel as TrophyModel);
					break;
				default :
					break;
			}
		}

		public void SetData(IngredientModel tmpModel, ForgeSourceListController.ItemType tmpType) {
			savedModel = tmpModel;
			type = tmpType;

			RefreshItemInfo();
		}

		public void SetActorItemInfo (ActorModel actorModel) {
			string hName = TextManager.Instance["Hero." + actorModel.Id + ".Name"];
			string skinName = actorModel.skinName;
			string gradeAlphabet = actorModel.Rank;

			bool isSelected = false;
			
			if (CachedPopupController.SelectedItems.Contains(actorModel))
				isSelected = true;
			
			forgeSourceListItemView.SetItemInfo(actorModel.Level, hName, skinName, gradeAlphabet, isSelected);

			bool selectable = CachedPopupController.IsSelectableModel(actorModel);
			// CheckPossibleItem sets the enabled state first, so that SetLock, called after it,
			// can override that state for locked items.
			CheckPossibleItem(selectable, actorModel.Rank, actorModel.Level);

			bool isLocked = ModelManager.Instance.InventoryStorage.IsLockedActor(actorModel);
			// The lock mark shows only for a locked item that is not disabled; disabled items keep
			// their disabled message.
			SetLock(selectable && isLocked);

			if (CachedPopupController.NeedMaxLevel == false) {
				forgeSourceListItemView.ShowProgressBar(true);
				int requireExp = 0;

				// The exp bar is shown only in level-up mode, and only when required exp for this
				// rank and level is found; otherwise it is hidden.
				if (ModelManager.Instance.LocalDataStorage.TryGetRequireExp(actorModel.Rank, actorModel.Level, out requireExp)) {
					forgeSourceListItemView.SetExpInfo(actorModel.CurExp, requireExp);
				} else {
					forgeSourceListItemView.ShowProgressBar(false);
				}
			} else {
				forgeSourceListItemView.ShowProgressBar(false);
			}
		}

		public void SetWeaponItemInfo (WeaponModel weaponModel) {
			string wName = TextManager.Instance["Weapon." + weaponModel.Id + ".Name"];
			string skinName = weaponModel.keyImageValue;

			bool isSelected = false;
			if (CachedPopupController.SelectedItems.Contains(weaponModel))
				isSelected = true;

			forgeSourceListItemView.SetItemInfo(weaponModel.Level, wName, skinName, weaponModel.Rank, isSelected);

			bool selectable = CachedPopupController.IsSelectableModel(weaponModel);
			CheckPossibleItem(selectable, weaponModel.Rank, weaponModel.Level);

			bool isLocked = ModelManager.Instance.InventoryStorage.IsLockedWeapon(weaponModel);
			SetLock(selectable && isLocked);

			if (CachedPopupController.NeedMaxLevel == false) {
				forgeSourceListItemView.ShowProgressBar(true);
				int requireExp = 0;

				if (ModelManager.Instance.LocalDataStorage.TryGetRequireExp(weaponModel.Rank, weaponModel.Level, out requireExp)) {
					forgeSourceListItemView.SetExpInfo(weaponModel.CurExp, requireExp);
				} else {
					forgeSourceListItemView.ShowProgressBar(false);
				}
			} else {
				forgeSourceListItemView.ShowProgressBar(false);
			}
		}

		void SetTrophyItemInfo(TrophyModel trophyModel) {
			string tName = TextManager.Instance[trophyModel.Id + ".Name"];
			string skinName = trophyModel.SkinName;

			bool isSelected = false;
			if (CachedPopupController.SelectedItems.Contains(trophyModel))
				isSelected = true;

			forgeSourceListItemView.SetItemInfo(tName, skinName, isSelected);
			// Shows the chosen amount against the held count, as set through the split popup.
			forgeSourceListItemView.SetCount(trophyModel.SelectedCount, trophyModel.Count);

			forgeSourceListItemView.ShowTrophyView(true);
			
			
			bool selectable = CachedPopupController.IsSelectableModel(trophyModel);

			// Trophies skip CheckPossibleItem. Only level-up trophies follow the selectable state;
			// all others are disabled with the "Forge.PossibleRankUp" text.
			if (trophyModel.OnlyLevelUp) {
				forgeSourceListItemView.SetEnabled(selectable, null);
			} else {
				forgeSourceListItemView.SetEnabled(false, TextManager.Instance["Forge.PossibleRankUp"]);
			}

			forgeSourceListItemView.ShowTrophyView(true);

			bool isLocked = ModelManager.Instance.InventoryStorage.IsLockedTrophy(trophyModel);
			SetLock(selectable && isLocked);

		}


		/// <summary>
		/// Decides whether a non-trophy row is enabled and which text explains it. Rank-up mode
		/// needs an item at max level whose rank can rank up, or it shows "Forge.NotRankUpTarget".
		/// Level-up mode rejects max-level items with "Forge.FullLevel". A disabled item gets
		/// "Forge.SelectedTarget". The looked-up text, not the key, is passed to the view.
		/// </summary>
		void CheckPossibleItem(bool selectable, string rank, int level) {
			string messageKey = null;

			if (selectable) {
				if (CachedPopupController.NeedMaxLevel) {
					if (!ModelManager.Instance.LocalDataStorage.IsMaxLevel(rank, level)) {
						selectable = false;
						messageKey = TextManager.Instance["Forge.NotRankUpTarget"];
					} else if (!ModelManager.Instance.RankDataStorage.CanRankUp(rank)) {
						selectable = false;
						messageKey = TextManager.Instance["Forge.NotRankUpTarget"];
					}
				} else {
					if (ModelManager.Instance.LocalDataStorage.IsMaxLevel(rank, level)) {
						selectable = false;
						messageKey = TextManager.Instance["Forge.FullLevel"];
					}
				}
			} else {
				messageKey = TextManager.Instance["Forge.SelectedTarget"];
			}

			forgeSourceListItemView.SetEnabled(selectable, messageKey);
		}

		void SetLock(bool isLock) {
			forgeSourceListItemView.ShowLock(isLock);

			if (isLock) {
				// Runs after CheckPossibleItem, so a locked row's message is replaced with an
				// empty one.
				forgeSourceListItemView.SetEnabled(false ,string.Empty);
			}
		}
	}
}
