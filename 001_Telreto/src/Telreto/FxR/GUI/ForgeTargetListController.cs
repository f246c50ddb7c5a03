/*
 * Drives a popup that lists forge targets on two tabs, actors and weapons, and lets the user pick
 * one model to hand to a confirm callback. Init copies the lists, callback, sort flag, forge type
 * and preselected model out of the metadata, opens the Actor tab, then builds the sort dropdown
 * and sorts both lists. The base list (UiList) pulls rows through GetListItemCount and
 * GetListItem, which read whichever list selectedTab names. Each row is then marked enabled,
 * disabled or locked according to the forge type. selectedModel is the single shared selection:
 * row clicks set or clear it, and the confirm button passes it on, possibly as null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ForgeTargetListController : ListPopupControllerBase2
    {
        public enum ForgeType
        {
            LevelUp,
            RankUp,
        }
        public enum TabType
        {
            Actor,
            Weapon
        }
        private enum SortBy
        {
            Rank,
            Level,
            /// <summary>
            /// The numeric values matter: GetSortPopupItem builds the text key from them, and
            /// OnSelectionChangeSortPopup casts sortPopup.selectedId straight back to SortBy.
            /// </summary>
            ReaminExp,
        }
        private ForgeTargetListView forgeTargetListView;
        private System.Action<IngredientModel> onConfirmAction;    
        
        [SerializeField] private UIPopupList2 sortPopup;
        [SerializeField] private UISprite sortArrow;
        private SortBy selectedSort;
        /// <summary>
        /// These lists are filled by AddRange, so sorting reorders these copies and not the lists
        /// the caller put in the metadata.
        /// </summary>
        private List<IngredientModel> targetActorItems = new List<IngredientModel>();
        private List<IngredientModel> targetWeaponItems = new List<IngredientModel>();
        private TabType selectedTab;
        private ForgeType forgeType;
        private IngredientModel selectedModel;
        private bool isSortable;

        public override void Init( EntityMetaData metaData)
        {
            // Cleared before anything else so a reused controller does not keep an earlier pick;
            // InitByForgeMeta replaces it only when the metadata is non-null.
            selectedModel = null;
            base.Init(metaData);
            forgeTargetListView = popupView as ForgeTargetListView;
            // Must run before ChangeTab and InitSortPopup, which read the lists, forgeType and
            // isSortable it fills. If the metadata is null or of another type, the lists stay
            // empty and the flags keep their current values.
            InitByForgeMeta(metaData as ForgeTargetListEntityMetaData);
            // The popup always opens on the Actor tab, whatever tab was shown before.
            ChangeTab(TabType.Actor.ToString());
            InitSortPopup();
        }

        private void InitSortPopup()
        {
            // The sort resets to Rank on every Init. SortList at the end runs even when the popup
            // is not sortable or the widgets are unassigned, so both lists always start in rank
            // order.
            selectedSort = SortBy.Rank;
            if (sortPopup != null && sortArrow != null)
            {
                sortPopup.gameObject.SetActive(isSortable);
                sortArrow.gameObject.SetActive(isSortable);
                
                if (isSortable)
                {
                    sortPopup.items.Clear();
                    foreach (SortBy sortType in Enum.GetValues(typeof(SortBy)))
                    {
                        sortPopup.items.Add(GetSortPopupItem(sortType));
                    }
                    // Opening and folding both rotate the arrow by 180 degrees, so it points the
                    // right way only while those two events alternate.
                    sortPopup.onDropdownClicked = OnClickSortPopup;
                    sortPopup.onDropdownFolded = OnClickSortPopup;
                    sortPopup.textLabel.text = GetSortPopupItem(selectedSort);
                }
            }
            SortList();
        }

        private void OnClickSortPopup()
        {
            sortArrow.transform.Rotate(new Vector3(0,0,180));
        }
        
        private string GetSortPopupItem(SortBy sortBy)
        {
            // For example, SortBy.Level has value 1, giving the key "LevelUp.DropdownList.1"; when
            // that key yields null or empty text, the enum name "Level" is shown instead.
            var key = string.Format("LevelUp.DropdownList.{0}", (int) sortBy);
            var text = TextManager.Instance[key];

            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }

            return sortBy.ToString();
        }
        
        protected override void OnDestroy()
        {
            if (sortPopup != null)
            {
                // Drops the dropdown's references to this controller's handler before the object
                // goes away.
                sortPopup.onDropdownClicked = null;
                sortPopup.onDropdownFolded = null;
            }
            base.OnDestroy();
                
        }

        private void InitByForgeMeta(ForgeTargetListEntityMetaData forgeMeta)
        {
            targetActorItems.Clear();
            targetWeaponItems.Clear();
            
            if (forgeMeta != null)
            {
                if (forgeMeta.TargetActorItems != null)
                {
                    targetActorItems.AddRange(forgeMeta.TargetActorItems);
                }
                
                if (forgeMeta.TargetWeaponItems != null)
                {
                    targetWeaponItems.AddRange(forgeMeta.TargetWeaponItems);
                }

                onConfirmAction = forgeMeta.ConfirmAction;
                isSortable      = forgeMeta.IsSortable;
                forgeType       = forgeMeta.ForgeType;
                // A null ConfirmAction leaves onConfirmAction null; OnConfirmButton invokes it
                // through ?., so that case is tolerated.
                selectedModel   = forgeMeta.SelectedTargetModel;
            }
        }

        private void OnSelectionChangeSortPopup()
        {
            // Relies on the dropdown id lining up with the SortBy value; the lists are re-sorted
            // and the visible rows refreshed.
            selectedSort = (SortBy)sortPopup.selectedId;
            SortList();
        }
        
        private void OnTabButtonPressed(GameObject sender)
        {
            var tabString = sender.GetComponent<StringTag>();
            ChangeTab(tabString.StrTag);
        }
        
        private void ChangeTab(string tabString)
        {
            // TabType.Actor is passed as the default; the view gets the raw tag string, while
            // selectedTab keeps the parsed value.
            selectedTab = EnumParser.Parse(tabString, TabType.Actor);
            forgeTargetListView.SetSelectedTab(tabString);
            // The row count and contents change with the tab, so all rows are rebuilt and the list
            // scrolls back to its first row.
            UiList.RefreshAll();
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
        }
        
        private void OnConfirmButton()
        {
            // OnOkayPressed runs first; the callback then receives selectedModel, which is null
            // when nothing is selected.
            OnOkayPressed();
            onConfirmAction?.Invoke(selectedModel);
        }

        /// <summary>
        /// Only one model can be selected at a time. Deselecting any row clears the selection
        /// outright, and the visible rows are redrawn so the earlier highlight goes away; rows off
        /// screen get their state when GetListItem binds them.
        /// </summary>
        private void OnSelectedItem(IngredientModel model, bool isSelected)
        {
            if (isSelected)
            {
                selectedModel = model;
            }
            else
            {
                selectedModel = null;
            }

            RefreshVisibleItemSelection();
        }
        private void RefreshVisibleItemSelection()
        {
            foreach (Transform obj in UiList.VisibleItems)
            {
                ForgeListItemController listItemController = obj.GetComponent<ForgeListItemController>();
                if (listItemController != null)
                {
                    // Compares by reference, so a row is highlighted only when it shows the very
                    // object held in selectedModel.
                    if (listItemController.SavedModel == selectedModel)
                        listItemController.SetItemSelected(true);
                    else
                        listItemController.SetItemSelected(false);
                }
            }
        }

        private void SortList()
        {
            // Any forge type other than LevelUp uses the RankUp comparers. Both lists are sorted
            // whatever tab is active, so switching tabs needs no re-sort.
            if (forgeType == ForgeType.LevelUp)
            {
                switch (selectedSort)
                {
                    case SortBy.Rank:
                        targetActorItems.Sort(Sorters.ForgeSorters.SortByRankForLevelUp);
                        targetWeaponItems.Sort(Sorters.ForgeSorters.SortByRankForLevelUp);
                        break;
                    case SortBy.Level:
                        targetActorItems.Sort(Sorters.ForgeSorters.SortByLevelForLevelUp);
                        targetWeaponItems.Sort(Sorters.ForgeSorters.SortByLevelForLevelUp);
                        break;
                    case SortBy.ReaminExp:
                        targetActorItems.Sort(Sorters.ForgeSorters.SortByExpForLevelUp);
                        targetWeaponItems.Sort(Sorters.ForgeSorters.SortByExpForLevelUp);
                        break;
                }
            }
            else
            {
                switch (selectedSort)
                {
                    case SortBy.Rank:
                        targetActorItems.Sort(Sorters.ForgeSorters.SortByRankForRankUp);
                        targetWeaponItems.Sort(Sorters.ForgeSorters.SortByRankForRankUp);
                        break;
                    case SortBy.Level:
                        targetActorItems.Sort(Sorters.ForgeSorters.SortByLevelForRankUp);
                        targetWeaponItems.Sort(Sorters.ForgeSorters.SortByLevelForRankUp);
                        break;
                    case SortBy.ReaminExp:
                        targetActorItems.Sort(Sorters.ForgeSorters.SortByExpForRankUp);
                        targetWeaponItems.Sort(Sorters.ForgeSorters.SortByExpForRankUp);
                        break;
                }
            }
            
            UiList.RefreshAll();
        }

        /// <summary>
        /// Returns the size of the list behind the active tab; an unknown tab gives an empty list.
        /// </summary>
        public override int GetListItemCount()
        {
            switch (selectedTab)
            {
                case TabType.Actor:
                    return targetActorItems.Count;

                case TabType.Weapon:
                    return targetWeaponItems.Count;

                default:
                    return 0;
            }
        }

        public override Transform GetListItem(int idx, Transform recycle)
        {
            // A recycled transform already had OnSelectedAction wired when it was first made, so
            // only a new one needs hooking up.
            var itemTransform = recycle;
            
            if (itemTransform == null)
            {
                itemTransform = MakeItemToAdd();

                var itemController = itemTransform.GetComponent<ForgeListItemController>();
                if (itemController != null)
                {
                    itemController.OnSelectedAction = OnSelectedItem;
                }
                
            }

            var swapItemController = itemTransform.GetComponent<ForgeListItemController>();
            if (swapItemController != null)
            {
                // Starts at the actor list as a default; the as casts pass null to the view if a
                // model is not of the type the tab expects.
                var listToCheck = targetActorItems;
                switch (selectedTab)
                {
                    case TabType.Actor:
                        listToCheck = targetActorItems;
                        swapItemController.SetActorItemInfo(targetActorItems[idx] as ActorModel);
                        break;

                    case TabType.Weapon:
                        listToCheck = targetWeaponItems;
                        swapItemController.SetWeaponItemInfo(targetWeaponItems[idx] as WeaponModel);
                        break;
                }
                // Selection is recomputed on every bind because a recycled row may still show the
                // highlight of the model it held before.
                swapItemController.SetItemSelected(selectedModel == listToCheck[idx]);

                SetItemByForgeType(swapItemController, listToCheck[idx]);
            }
            

            return itemTransform;
        }

        /// <summary>
        /// LevelUp shows exp info and disables max-level models with the "Forge.FullLevel" text.
        /// RankUp shows "Forge.NotRankUpTarget" on models below max level, yet leaves them enabled,
        /// and disables max-rank models. Only the remaining rank-up candidates query the lock
        /// state. The message stays empty when no case sets it.
        /// </summary>
        private void SetItemByForgeType(ForgeListItemController itemCtrl, IngredientModel model)
        {
            string message = string.Empty;
            bool enable = true;
            bool lock_enable = false;
            switch (forgeType)
            {
                case ForgeType.LevelUp:
                    itemCtrl.SetItemExpInfo(model);

                    if (model.IsMaxLevel)
                    {
                        message = TextManager.Instance["Forge.FullLevel"];  
                        enable = false;
                    }
                    
                    break;
                case ForgeType.RankUp:
                    if (!model.IsMaxLevel)
                    {
                        message = TextManager.Instance["Forge.NotRankUpTarget"];
                    }
                    else if (model.IsMaxRank)
                    {
                        message = TextManager.Instance["Forge.NotRankUpTarget"];
                        enable = false;
                    }
                    else
                    {
                        lock_enable = InLockedModel(model);
                    }
                    break;
                default:
                    break;
            }
            itemCtrl.SetItemState(message, enable);
            itemCtrl.SetItemLock(lock_enable);
        }

        /// <summary>
        /// Falls back to false, not locked, when ModelManager or its InventoryStorage is not
        /// available.
        /// </summary>
        private bool InLockedModel(IngredientModel model)
        {
            if (ModelManager.Instance           != null 
              && ModelManager.Instance.InventoryStorage != null)
            {
                return ModelManager.Instance.InventoryStorage.IsLocked(model);
            }

            return false;
        }
    }
}
