/*
 * Keeps the inventory's actor and weapon lists sorted by the order chosen in a dropdown, and shows
 * that choice in a label. Init loads the stored sort id, sorts once, and re-sorts on every
 * InventoryChanged notification until OnDestroy unsubscribes. Start fills the dropdown with the
 * actor entries. SwitchDropdownList rebuilds the entries from a text table, and a coroutine then
 * sets the label to the entry for the stored id. OnSelectionChange takes the new index, sorts,
 * writes it back to the inventory storage and notifies the other listeners.
 */
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.GUI;

namespace Telreto.FxR.GUI
{
    using UnityEngine;
    using static Sorters;

    /// <summary>アイテムリストオーバーレイパネルコントローラ.</summary>
    public class ListOverlayPanelController : ControllerBase
    {
        /// <summary>ソートリストの順番.</summary>
        private enum SortBy
        {
            /// <summary>
            /// Values run from 0 to 4 in declaration order and are compared with the stored sort id
            /// and the popup index, so reordering them changes which sort a saved id selects.
            /// </summary>
            Time,
            AttackUp,
            CooltimeUp,
            TypeUp,
            RankUp
        }

        /// <summary>人物/武器/結晶の選択リスト.</summary>
        [SerializeField]
        private UIPopupList2 popup;

        /// <summary>リストがアクティブな文字列.</summary>
        [SerializeField]
        private UILabel2 selectedLabel;

        /// <summary>マーク.</summary>
        [SerializeField]
        private UISprite downMark;

        /// <summary>セーブしているSortby番号.</summary>
        private int savedId = (int)SortBy.Time;

        /// <summary>初期化.</summary>
        /// <param name="metadata">メタデータ.</param>
        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);

            var storage = ModelManager.Instance.InventoryStorage;

            if (storage != null)
            {
                // The id is kept in the inventory storage rather than in this panel, so a newly
                // created panel starts with the last chosen order.
                this.savedId = storage.SavedSortId;

                this.SortList();

                // The handler is added only when storage exists, and OnDestroy removes this same
                // handler.
                storage.InventoryChanged += this.SortList;
            }

            if (this.popup != null)
            {
                // Opening and folding each turn the arrow half a turn about z, so the arrow
                // alternates between two orientations.
                this.popup.onDropdownClicked = () =>
                {
                    this.downMark.transform.Rotate(new Vector3(0f, 0f, 180f));
                };

                this.popup.onDropdownFolded = () =>
                {
                    this.downMark.transform.Rotate(new Vector3(0f, 0f, 180f));
                };
            }
        }

        /// <summary>Rename Default Value.</summary>
        /// <param name="equipType">Type of the equip.</param>
        /// <returns>When use Coroutine</returns>
        private IEnumerator RenameDefaultValue(InventoryStorage.EquipType equipType)
        {
            // Yielding a value that Unity does not treat as a wait instruction resumes on the next
            // frame, so the label is set one frame after SwitchDropdownList filled the items.
            yield return 1f;

            Hashtable sortTabel = TextManager.Instance.GetValue<Hashtable>("Inventory.ListOverlayPanel.DropdownList" + equipType);

            foreach (DictionaryEntry sortData in sortTabel)
            {
                var id = sortData.Key as string;

                // Keys are numeric strings, and the first one whose number equals the saved id
                // supplies the label text; if none matches, the label keeps its previous text.
                if (System.Convert.ToInt32(id) == this.savedId)
                {
                    this.selectedLabel.text = sortData.Value as string;
                    break;
                }
            }
        }

        /// <summary>Raises the destroy event.</summary>
        protected override void OnDestroy()
        {
            if (ModelManager.Instance.InventoryStorage != null)
            {
                // This undoes the subscription made in Init, and removing a handler that was never
                // added has no effect.
                ModelManager.Instance.InventoryStorage.InventoryChanged -= this.SortList;
            }

            if (this.popup != null)
            {
                this.popup.onDropdownClicked = null;
                this.popup.onDropdownFolded = null;
            }
        }

        /// <summary>リストが変更されたイベント.</summary>
        public void OnSelectionChange()
        {
            // The popup index is taken directly as a SortBy value; the items are filled in key
            // order, so the dropdown table's keys must match the enum values.
            this.savedId = this.popup.selectedId;

            this.SortList();

            if (ModelManager.Instance.InventoryStorage != null)
            {
                ModelManager.Instance.InventoryStorage.SavedSortId = this.savedId;

                // The handler is detached around ForceInvoke so that the forced notification
                // reaches the other listeners without sorting the lists a second time, and it is
                // attached again afterwards.
                ModelManager.Instance.InventoryStorage.InventoryChanged -= this.SortList;
                ModelManager.Instance.InventoryStorage.ForceInvoke();
                ModelManager.Instance.InventoryStorage.InventoryChanged += this.SortList;
            }
        }

        /// <summary>ソートリストする.</summary>
        public void SortList()
        {
            List<ActorModel> actors = ModelManager.Instance.InventoryStorage.Actors;
            List<WeaponModel> weapons = ModelManager.Instance.InventoryStorage.Weapons;

            // Both lists are sorted in place inside the shared storage, so every reader of Actors
            // and Weapons sees the new order; an id outside the five SortBy values leaves them
            // unchanged.
            switch (this.savedId)
            {
                case (int)SortBy.Time:
                    actors.Sort(InventorySorters.SortByKey);
                    weapons.Sort(InventorySorters.SortByKey);
                    break;

                case (int)SortBy.AttackUp:
                    actors.Sort(InventorySorters.SortByAttack);
                    weapons.Sort(InventorySorters.SortByAttack);
                    break;

                case (int)SortBy.CooltimeUp:
                    actors.Sort(InventorySorters.SortBySpeed);
                    weapons.Sort(InventorySorters.SortBySpeed);
                    break;

                case (int)SortBy.TypeUp:
                    actors.Sort(InventorySorters.SortByType);
                    weapons.Sort(InventorySorters.SortByType);
                    break;

                case (int)SortBy.RankUp:
                    actors.Sort(InventorySorters.SortByRank);
                    weapons.Sort(InventorySorters.SortByRank);
                    break;
            }
        }

        /// <summary>Start this instance.</summary>
        public void Start()
        {
            // 最初は味方を開く
            this.SwitchDropdownList(InventoryStorage.EquipType.Actor);
        }

        /// <summary>switch pull down list.</summary>
        /// <param name="equipType">Type of the equip.</param>
        public void SwitchDropdownList(InventoryStorage.EquipType equipType)
        {
            if (ModelManager.Instance.InventoryStorage != null)
            {
                // The id is read again before the items are rebuilt so that the label coroutine
                // looks up the current stored id.
                this.savedId = ModelManager.Instance.InventoryStorage.SavedSortId;
            }

            this.popup.items.Clear();

            Hashtable sortTabel = TextManager.Instance.GetValue<Hashtable>("Inventory.ListOverlayPanel.DropdownList" + equipType);

            // Hashtable enumeration order is not defined, so the entries are re-keyed as integers
            // in a SortedList to add the items in numeric order; for keys "2", "0", "1" the items
            // become the labels for 0, 1, 2. Two keys that parse to the same number make Add
            // throw.
            SortedList orderedTabel = new SortedList();
            foreach (DictionaryEntry sortData in sortTabel)
            {
                orderedTabel.Add(System.Convert.ToInt32(sortData.Key as string), sortData.Value);
            }

            foreach (DictionaryEntry sortData in orderedTabel)
            {
                this.popup.items.Add(sortData.Value as string);
            }

            this.StartCoroutine(this.RenameDefaultValue(equipType));
        }
    } // ListOverlayPanelController
}
