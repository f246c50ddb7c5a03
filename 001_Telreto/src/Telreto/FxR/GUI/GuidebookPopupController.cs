/*
 * Opens the guidebook popup and switches it between its actor, weapon and party tabs. Init finds
 * the child list controllers and sorters, shows the actor tab with its collected count and runs
 * PartyStorage.PartyVerifying. It can also jump straight to a tab named in the metadata. A tab
 * change sets the same list type on both the actor/weapon list and the party list, so whichever
 * list does not handle that type drops to 0 rows. It then swaps the visible panel, the count label
 * and the matching sorter's dropdown.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{ 
    public class GuidebookPopupController : PopupController
    {
        private GuidebookPopupView guidebookPopupView;
        private GuidebookListController guidebookListController;
        private GuidebookPartyListController guidebookPartyListController;
        private GuidebookSorter guidebookSorter;
        private GuidebookPartySorter guidebookPartySorter;


        [SerializeField]
        private GameObject actorWeaponPanel;
        [SerializeField]
        private GameObject partyPanel;

        private UIPanel[] panels;

        public void Start()
        {
            // Logs an analytics event each time the popup object starts.
            StatisticsManager.Instance.LogEvent("open_guidebook");
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            // Every UIPanel under the parent is disabled while the children are set up, then
            // enabled again near the end of Init.
            panels = transform.parent.GetComponentsInChildren<UIPanel>();
            foreach (var uiPanel in panels)
            {
                uiPanel.enabled = false;
            }
            guidebookPopupView = view as GuidebookPopupView;            
            guidebookListController = GetComponentInChildren<GuidebookListController>();
            guidebookPartyListController = GetComponentInChildren<GuidebookPartyListController>();
            guidebookSorter = GetComponentInChildren<GuidebookSorter>();
            guidebookPartySorter = GetComponentInChildren<GuidebookPartySorter>();

            GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;
            if (guidebookStorage != null)
            {
                this.SetCollectedNumber(GuidebookListController.GuidebookItemType.Actor);
            }
            if (guidebookPopupView != null)
            {
                this.guidebookPopupView.SelectButton(GuidebookListController.GuidebookItemType.Actor);
            }

            // Without a list controller, Init stops here, before the panels are turned back on and
            // before any metadata tab is applied.
            if (guidebookListController == null)
            {
                return;
            }
            actorWeaponPanel.SetActive(true);
            partyPanel.SetActive(false);

			if (ModelManager.Instance.PartyStorage != null)
			{
				ModelManager.Instance.PartyStorage.PartyVerifying();
			}

            foreach (UIPanel uiPanel in panels)
            {
                uiPanel.enabled = true;
            }

            // An optional metadata entry picks the first tab, and its name goes through the same
            // parsing as a tab button's tag.
            if (metaData["selected_guide_type"] != null)
            {
                string selectedType = metaData["selected_guide_type"] as string;

                TabChange(selectedType);
            }
        }
            

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void OnTabButtonPressed(GameObject sender)
        {
            string tab = sender.GetComponent<StringTag>().StrTag;

            TabChange(tab);
        }

        private void TabChange(string tab)
        {
            // The tag is upper-cased and parsed into the list type, with Actor passed as the
            // fallback.
            GuidebookListController.GuidebookItemType newListType = EnumParser.Parse<GuidebookListController.GuidebookItemType>(tab.ToUpper(), GuidebookListController.GuidebookItemType.Actor);

            // The party tab is ignored while localization turns parties off.
            if (!LocalizationManager.Instance.UseParty() && newListType == GuidebookListController.GuidebookItemType.Party)
            {
                return;
            }

            // Choosing the tab already shown does nothing, so the lists are not refreshed or
            // scrolled back. Assigning ListType on each controller recounts, refreshes and scrolls
            // that list.
            if (newListType != guidebookListController.ListType)
            {
                guidebookListController.ListType = newListType;
                guidebookPartyListController.ListType = newListType;

                this.SetCollectedNumber(newListType);
                this.guidebookPopupView.SelectButton(newListType);
                
                switch (newListType)
                {
                    case GuidebookListController.GuidebookItemType.Actor:
                    case GuidebookListController.GuidebookItemType.Weapon:
                        partyPanel.SetActive(false);
                        actorWeaponPanel.SetActive(true);
                        if (guidebookSorter != null)
                        {
                            guidebookSorter.SwitchDropdownList(newListType);
                        }
                        break;

                    case GuidebookListController.GuidebookItemType.Party:
                        actorWeaponPanel.SetActive(false);
                        partyPanel.SetActive(true);
                        if (guidebookPartySorter != null)
                        {
                            guidebookPartySorter.SwitchDropdownList(newListType);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Shows collected over total for the type, for example 12 of 40 actors. The actor and
        /// weapon counts are skipped when GuidebookStorage is null.
        /// </summary>
        private void SetCollectedNumber(GuidebookListController.GuidebookItemType type)
        {
            GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;

            switch (type)
            {
                case GuidebookListController.GuidebookItemType.Actor:
                    if (guidebookStorage != null)
                    {
                        this.guidebookPopupView.SetCountLabel(guidebookStorage.CollectedActorCount, guidebookStorage.ActorCount);
                    }
                    break;
                case GuidebookListController.GuidebookItemType.Weapon:
                    if (guidebookStorage != null)
                    {
                        this.guidebookPopupView.SetCountLabel(guidebookStorage.CollectedWeaponCount, guidebookStorage.WeaponCount);
                    }
                    break;
                case GuidebookListController.GuidebookItemType.Party:
                    this.guidebookPopupView.SetCountLabel(ModelManager.Instance.PartyStorage.CollectedPartySize, ModelManager.Instance.PartyStorage.PartyListSize);
                    break;
            }
        }

    }
}
