/*
 * Keeps a sort dropdown and the guidebook's hero and weapon id lists in step. SwitchDropdownList
 * fills the popup from a localized table chosen by list type and reloads the stored sort choice: a
 * general id for non-party lists, a separate id for Party. One frame later it sets the label to
 * the matching entry's text. OnSelectionChange reads the popup's selection into the matching id,
 * stores it when storage exists, and raises SortingChanged, but only non-party selections reorder
 * the lists through SortList. Start opens the Actor list and sorts once.
 */
using System;
using System.Collections;
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.GUI;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;

namespace Telreto.FxR.GUI
{
    public class GuidebookSorter : ControllerBase
    {
        [SerializeField]
        private UIPopupList2 popup;
        [SerializeField]
        private UILabel2 selectedLabel;
        [SerializeField]
        private UISprite downMark;
        [SerializeField]
        private GuidebookListController guidebookListController;

        /// <summary>
        /// Sort choice for non-party lists. SortList compares it to SortBy's integer values, so
        /// popup ids must follow the enum order Rank=0, Attack=1, Speed=2, Type=3.
        /// </summary>
        private int savedId;
        /// <summary>
        /// Sort choice for the Party list, kept apart from savedId so each list type keeps its own
        /// choice; SortList never reads it.
        /// </summary>
        private int savedPartyId;
        /// <summary>
        /// Members are compared as ints to popup ids, so reordering them changes which comparer a
        /// stored id selects.
        /// </summary>
        private enum SortBy {Rank, Attack, Speed, Type};
        /// <summary>
        /// Set by SwitchDropdownList; decides which id and which storage OnSelectionChange writes.
        /// </summary>
        private GuidebookListController.GuidebookItemType selectedListType;

        public event Action SortingChanged;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Branches on the list type from the last SwitchDropdownList. For non-party lists the sort
        /// runs before the id is stored and the event raised, so listeners see lists already
        /// reordered. For Party nothing is sorted here; only the id is stored and the event raised.
        /// </summary>
        public void OnSelectionChange()
        {
            if (selectedListType != GuidebookListController.GuidebookItemType.Party)
            {
                savedId = popup.selectedId;
                SortList();

                // Without storage the choice still applies but lives only in savedId.
                if (ModelManager.Instance.GuidebookStorage != null)
                {
                    ModelManager.Instance.GuidebookStorage.savedSortId = savedId;
                }

                if (SortingChanged != null)
                {
                    SortingChanged();
                }
            }
            else
            {
                savedPartyId = popup.selectedId;

                if (ModelManager.Instance.PartyStorage != null)
                {
                    ModelManager.Instance.PartyStorage.savedPartySortId = savedPartyId;
                }

                if (SortingChanged != null)
                {
                    SortingChanged();
                }
            }
        }

        /// <summary>
        /// Sorts storage's heroIds and weaponIds in place with the comparer pair for savedId; e.g.
        /// savedId 2 picks the two speed comparers. An id matching no SortBy value leaves both
        /// lists as they are.
        /// </summary>
        public void SortList()
        {
            GuidebookStorage storage = ModelManager.Instance.GuidebookStorage;

            switch (savedId)
            {
                case (int)SortBy.Rank:  
                    storage.heroIds.Sort(storage.SortByActorRank);
                    storage.weaponIds.Sort(storage.SortByWeaponRank);
                break;

                case (int)SortBy.Attack:
                    storage.heroIds.Sort(storage.SortByActorAttack);
                    storage.weaponIds.Sort(storage.SortByWeaponAttack);
                break;

                case (int)SortBy.Type:
                    storage.heroIds.Sort(storage.SortByActorPrefer);
                    storage.weaponIds.Sort(storage.SortByWeaponType);
                break;
                
                case (int)SortBy.Speed:
                    storage.heroIds.Sort(storage.SortByActorSpeed);
                    storage.weaponIds.Sort(storage.SortByWeaponSpeed);
                break;
            }
        }

        /// <summary>
        /// Opens the Actor dropdown first so savedId is loaded from storage before the initial
        /// sort.
        /// </summary>
        public void Start()
        {
            SwitchDropdownList(GuidebookListController.GuidebookItemType.Actor);
            SortList();
        }

        public void SwitchDropdownList(GuidebookListController.GuidebookItemType guidebookType)
        {
            selectedListType = guidebookType;

            // Cleared before refilling, so switching list types replaces the entries instead of
            // appending.
            popup.items.Clear();

            // The key is the prefix plus the enum name, e.g. the prefix ending in
            // DropdownListActor for Actor.
            Hashtable sortTable = TextManager.Instance.GetValue<Hashtable>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType.ToString());

            // Looks keys up as the strings "0" to Count-1, so entry i lands at popup index i; keys
            // "0","1","2" give three items in that order.
            for (int i = 0; i < sortTable.Count; i++)
            {
                popup.items.Add(sortTable[i.ToString()] as string);
            }

            if (guidebookType != GuidebookListController.GuidebookItemType.Party)
            {
                if (ModelManager.Instance.GuidebookStorage != null)
                {
                    savedId = ModelManager.Instance.GuidebookStorage.savedSortId;
                }
                // The label is not set here but by the coroutine a frame later.
                StartCoroutine(RenameDefaultValue(guidebookType));
            }
            else
            {
                if (ModelManager.Instance.PartyStorage != null)
                {
                    savedPartyId = ModelManager.Instance.PartyStorage.savedPartySortId;
                }
                StartCoroutine(PartyDefaultValue(guidebookType));
            }
        }

        /// <summary>
        /// Waits one frame, rereads the same table and writes the text whose key, converted to int,
        /// equals savedId; key "2" matches savedId 2. If no key matches, the label keeps its old
        /// text.
        /// </summary>
        private IEnumerator RenameDefaultValue(GuidebookListController.GuidebookItemType guidebookType)
        {
            yield return 1f;

            Hashtable sortTable = TextManager.Instance.GetValue<Hashtable>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType.ToString());

            foreach (DictionaryEntry sortItem in sortTable)
            {
                int id = Convert.ToInt32(sortItem.Key);

                if (id == savedId)
                {
                    selectedLabel.text = sortItem.Value as string;
                }
            }
        }

        /// <summary>
        /// Same as RenameDefaultValue, but matched against savedPartyId.
        /// </summary>
        private IEnumerator PartyDefaultValue(GuidebookListController.GuidebookItemType guidebookType)
        {
            yield return 1f;

            Hashtable sortTable = TextManager.Instance.GetValue<Hashtable>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType.ToString());

            foreach (DictionaryEntry sortItem in sortTable)
            {
                int id = Convert.ToInt32(sortItem.Key);

                if (id == savedPartyId)
                {
                    selectedLabel.text = sortItem.Value as string;
                }
            }
        }
    }
}
