/*
 * Popup that shows the party now in the inventory slots and offers to save it as a preset. Init
 * sets the fixed labels, draws the party once, then subscribes to InventoryStorage.SlotChanged;
 * OnDestroy unsubscribes. On each change, OnSlotChanged redraws the thumbnails and then calls
 * CheckCurrentPartyAlreadyExist. That method hides the save button and shows the stored memo when
 * an identical preset already exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{ 
   public class PartyPresetPopupView : PopupView
   {
        [SerializeField] GameObject saveButton;
        [SerializeField] UILabel2 partyMemoLabel;

        [SerializeField] List<UITexture> thumbnailList;
        [SerializeField] StableLabels stableLabels;

        /// <summary>
        /// Captured lazily on the first OnSlotChanged call, which Init makes before any thumbnail
        /// is replaced.
        /// </summary>
        Texture emptySlotTexture;

        public override void Init()
        {
            base.Init();
            stableLabels.SetStableLabels();
            // Draws the current party right away instead of waiting for the first SlotChanged
            // event.
            OnSlotChanged();
            ModelManager.Instance.InventoryStorage.SlotChanged += OnSlotChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the handler so the storage stops calling into this destroyed view.
            ModelManager.Instance.InventoryStorage.SlotChanged -= OnSlotChanged;
        }

        public void SetSaveButtonShow(bool show)
        {
            if (saveButton != null)
            {
                saveButton.SetActive(show);
            }
        }

        public void CheckCurrentPartyAlreadyExist()
        {
            var inventoryStorage = ModelManager.Instance.InventoryStorage;
            // A non-null result is a saved preset whose slots equal the current slot list.
            var currentPartyPreset = ModelManager.Instance.PartyPresetStorage.GetEqualParty(inventoryStorage.SlotList);

            // canShowSaveButton is true when a matching preset exists. The save button takes its
            // negation, so a party that is already saved gets no save button and shows its memo
            // instead.
            bool canShowSaveButton = currentPartyPreset != null ? true : false;

            SetSaveButtonShow(!canShowSaveButton);

            if (partyMemoLabel != null)
            {
                partyMemoLabel.gameObject.SetActive(canShowSaveButton);

                if (canShowSaveButton)
                {
                    partyMemoLabel.text = currentPartyPreset.PartyMemo;
                }
            }
        }

        void OnSlotChanged()
        {
            if (emptySlotTexture == null)
            {
                emptySlotTexture = thumbnailList[0].mainTexture;
            }

            var inventoryStorage = ModelManager.Instance.InventoryStorage;

            // One thumbnail per inventory slot by index, so thumbnailList needs at least
            // SlotList.Count entries.
            for (int i = 0; i < inventoryStorage.SlotList.Count; i++)
            {
                var currentOwnedData = inventoryStorage.SlotList[i].ActorModel;

                if (currentOwnedData == null)
                {
                    thumbnailList[i].mainTexture = emptySlotTexture;
                }
                else
                {
                    thumbnailList[i].mainTexture = ResourceManager.Instance.LoadThumbResource(currentOwnedData.skinName);
                }
            }

            // Runs after the thumbnails so the save and memo state reflect the same slot list just
            // drawn.
            CheckCurrentPartyAlreadyExist();
        }

        /// <summary>
        /// Groups the labels whose text never changes; they are filled once from Init.
        /// </summary>
        [Serializable]
        public class StableLabels
        {
            [SerializeField] UILabel2 sideLabelInUsing;
            [SerializeField] UILabel2 sideLabelPresetList;
            [SerializeField] UILabel2 saveButtonLabel;

            public void SetStableLabels()
            {
                if (sideLabelInUsing != null)
                {
                    sideLabelInUsing.text = TextManager.Instance["PartyPreset.CurrentParty"];
                }

                if (sideLabelPresetList != null)
                {
                    sideLabelPresetList.text = TextManager.Instance["PartyPreset.PresetList"];
                }

                if (saveButtonLabel != null)
                {
                    saveButtonLabel.text = TextManager.Instance["PartyPreset.Button.Save"];
                }
            }
        }
   }
}
