/*
 * Shows the shop panel: item name, description, price and the owned counts of the two items, with
 * a selection ring for each item. Init subscribes to the ShopStorage and ItemStorage change
 * events, then calls the handlers once so the counts show before any event fires. OnDestroy
 * removes the same handlers. The public setters are called from outside to update the texts and
 * choose which ring is lit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    using Util;

    public class ShopView : ViewBase
    {
        public enum ShopItemType
        {
            BERSERK,

            REVIVAL
        }

        [SerializeField]
        private UILabel2 priceLabel;

        [SerializeField]
        private UILabel2 berserkAmount;

        [SerializeField]
        private UILabel2 revivalAmount;

        [SerializeField]
        private UILabel2 itemName;

        [SerializeField]
        private UILabel2 itemDescription;

        [SerializeField]
        private List<UISprite> selectedRings;

        public override void Init()
        {
            ShopStorage shopStorage = ModelManager.Instance.ShopStorage;

            if (shopStorage != null)
            {
                shopStorage.OnShopInfoChanged += OnShopInfoChanged;
            }

            ItemStorage itemStorage = ModelManager.Instance.ItemStorage;

            if (itemStorage != null)
            {
                itemStorage.ItemChanged += OnItemsChanged;
            }

            OnShopInfoChanged();
            // Runs once even without events, when ItemStorage exists.
            if (itemStorage != null)
            {
                OnItemsChanged();
            }
        }

        private void OnShopInfoChanged()
        {
        }

        /// <summary>
        /// Writes the integer as plain text, e.g. 12 becomes 12.
        /// </summary>
        private void SetText(UILabel2 label, int price)
        {
            label.text = string.Format(@"{0}", price);
        }

        /// <summary>
        /// selectedRings must hold at least two sprites: index 0 is lit for BERSERK and index 1 for
        /// REVIVAL, and the other is turned off.
        /// </summary>
        public void SetRings(ShopItemType type)
        {
            switch (type)
            {
                case ShopItemType.BERSERK:
                    this.selectedRings[0].enabled = true;
                    this.selectedRings[1].enabled = false;
                    break;

                case ShopItemType.REVIVAL:
                    this.selectedRings[0].enabled = false;
                    this.selectedRings[1].enabled = true;
                    break;
            }
        }

        public void SetPrice(string price)
        {
            priceLabel.text = price;
        }

        public void SetItemName(string name)
        {
            itemName.text = name;
        }

        public void SetItemDescription(string des)
        {
            itemDescription.text = des;
        }

        /// <summary>
        /// Reads ItemStorage afresh on every call and shows BerserkCount and RevivalCount.
        /// </summary>
        private void OnItemsChanged()
        {
            ItemStorage itemStorage = ModelManager.Instance.ItemStorage;

            SetText(berserkAmount, itemStorage.BerserkCount);
            SetText(revivalAmount, itemStorage.RevivalCount);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // ModelManager and its storages may already be gone during teardown, so each is
            // checked before its handler is removed.
            if(ModelManager.Instance != null)
            {
                if (ModelManager.Instance.ShopStorage != null)
                {
                    ModelManager.Instance.ShopStorage.OnShopInfoChanged -= OnShopInfoChanged;
                }

                if (ModelManager.Instance.ItemStorage != null)
                {
                    ModelManager.Instance.ItemStorage.ItemChanged -= OnItemsChanged;
                }
            }
        }
    }
}
