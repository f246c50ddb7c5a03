/*
 * Shows one saved party preset as a list item, with actor thumbnails, a memo, and select and
 * delete buttons. A null preset shows an empty-slot entry instead. Init captures the placeholder
 * texture from the first thumbnail, so Init must run before SetItemInfo. SetItemInfo resolves each
 * preset slot key through the inventory storage to find the actor the player still owns. It loads
 * that actor's thumbnail by skin name and falls back to the placeholder when the actor is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI 
{
    public class PartyPresetItemView : ViewBase
    {
        [SerializeField] GameObject ThumbnailParent;
        [SerializeField] GameObject DeleteButton;
        [SerializeField] GameObject SelectButton;

        [SerializeField] List<UITexture> thumbNailList; 

        [SerializeField] UILabel2 partyMemoLabel;
        [SerializeField] UILabel2 currentPartyLabel;
        [SerializeField] UILabel2 deleteButtonLabel;
        [SerializeField] UILabel2 selectButtonLabel;

        /// <summary>
        /// Placeholder for slots with no owned actor: whatever texture the first thumbnail holds
        /// when Init first runs.
        /// </summary>
        Texture emptySlotTexture;

        public override void Init()
        {
            base.Init();

            // Captured only once, so a later Init does not pick up an actor thumbnail that
            // SetItemInfo has since written into slot 0.
            if (emptySlotTexture == null)
            {
                emptySlotTexture = thumbNailList[0].mainTexture;
            }

            if (deleteButtonLabel != null)
            {
                deleteButtonLabel.text = TextManager.Instance["PartyPreset.Button.Delete"];
            }

            if (selectButtonLabel != null)
            {
                selectButtonLabel.text = TextManager.Instance["PartyPreset.Button.Select"];
            }

            if (currentPartyLabel != null)
            {
                currentPartyLabel.text = TextManager.Instance["PartyPreset.CurrentParty"];
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetItemInfo(PartyPresetModel partyPresetModel)
        {
            if (partyPresetModel == null)
            {
                // A null preset switches to the empty presentation and writes nothing into the
                // thumbnails.
                SetEmptyParty();

                return;
            }

            var inventoryStorage = ModelManager.Instance.InventoryStorage;

            SetThumbnailShow(true);
            SetDeleteButtonShow(true);

            // When the storage is null, the thumbnails are shown but keep whatever textures they
            // held before.
            if (inventoryStorage != null)
            {
                // Index i addresses thumbNailList directly, so the list needs at least as many
                // entries as the preset has slots.
                for(int i = 0; i < partyPresetModel.SlotsList.Count; i++)
                {
                    var presetSlotItem = partyPresetModel.SlotsList[i];

                    var presetSlot = presetSlotItem.ActorSlot;
                    // The preset stores a slot key, not an actor; a null lookup means the actor is
                    // no longer in the inventory, and that slot shows the placeholder.
                    var currentOwnedData = inventoryStorage.GetActorByKey(presetSlot);

                    if (currentOwnedData == null)
                    {
                        thumbNailList[i].mainTexture = emptySlotTexture;
                    }
                    else
                    {
                        thumbNailList[i].mainTexture = ResourceManager.Instance.LoadThumbResource(currentOwnedData.skinName);
                    }
                }
            }

            // Visibility of the current-party label is not restored here; SetEmptyParty hides it,
            // and callers show it again through SetCurrentPartyLabelShow.
            SetSelectButtonShow(true);

            if (partyMemoLabel != null)
            {
                partyMemoLabel.text = partyPresetModel.PartyMemo;
            }
        }

        /// <summary>
        /// Hides thumbnails, both buttons and the current-party label, and replaces the memo with
        /// the localized empty-slot text.
        /// </summary>
        private void SetEmptyParty()
        {
            SetThumbnailShow(false);
            SetSelectButtonShow(false);
            SetDeleteButtonShow(false);
            SetCurrentPartyLabelShow(false);

            if (partyMemoLabel != null)
            {
                partyMemoLabel.text = TextManager.Instance["PartyPreset.EmptyPartySlot"];
            }
        }

        /// <summary>
        /// Each visibility setter does nothing when its reference is unassigned.
        /// </summary>
        public void SetThumbnailShow(bool show)
        {
            if (ThumbnailParent != null)
            {
                ThumbnailParent.SetActive(show);
            }
        }

        public void SetSelectButtonShow(bool show)
        {
            if (SelectButton != null)
            {
                SelectButton.SetActive(show);
            }
        }

        public void SetDeleteButtonShow(bool show)
        {
            if (DeleteButton != null)
            {
                DeleteButton.SetActive(show);
            }
        }

        public void SetCurrentPartyLabelShow(bool show)
        {
            if (currentPartyLabel != null)
            {
                currentPartyLabel.gameObject.SetActive(show);
            }
        }
    }
}
