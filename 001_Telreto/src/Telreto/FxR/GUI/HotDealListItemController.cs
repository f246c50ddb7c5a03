/*
 * Fills one hot-deal list row from a package and forwards purchase presses. SetInfo copies ribbon,
 * amounts, purchase counts and price into the view, then walks the fixed bonus slots, resetting
 * each and filling it from the package's bonus item at the same index. The purchase button hands
 * the stored product id to OnPurchaseAction, which the list owner assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
    public class HotDealListItemController : ControllerBase
    {
        [SerializeField]
        private List<HotDealListBonusController> bonusCtrls;

        private HotDealListItemView listItemView;

        /// <summary>
        /// Kept from the last SetInfo so the press handler knows which product to buy.
        /// </summary>
        private string packageId;

        public Action<string> OnPurchaseAction;
        
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            listItemView = view as HotDealListItemView;
        }

        public void SetInfo(HotDealPackage package)
        {
            packageId = package.ProductId;

            listItemView.SetRibbonText(package.RibbonText, package.Limited);
            listItemView.SetMainItemAmount(package.AwardAmount, package.BonusAmount);
            // Without expiry, 0 goes where the end date would be.
            if (package.UseExpire)
            {
                listItemView.SetPurchaseInfo(
                    package.PurchasedCount, 
                    package.PurchableCount, 
                    package.EndDate
                );
            }
            else
            {
                listItemView.SetPurchaseInfo(
                    package.PurchasedCount, 
                    package.PurchableCount, 
                    0
                );
            }
            listItemView.SetPrice(
                package.MarketPriceText, 
                package.OriginPriceText, 
                package.SaleRatio
            );

            // Every slot is reset first so a recycled row drops its previous bonuses. Slots past
            // BonusItems.Count stay empty and extra bonus items are not shown; e.g. 3 slots and 2
            // bonuses fill slots 0 and 1 and leave slot 2 empty.
            int bonusIndex = 0;
            foreach (HotDealListBonusController bonusCtrl in bonusCtrls)
            {
                bonusCtrl.Reset();

                if (bonusIndex < package.BonusItems.Count)
                {
                    bonusCtrl.SetBonusInfo(
                        package.BonusItems[bonusIndex].AwardId, 
                        package.BonusItems[bonusIndex].AwardAmount, 
                        package.BonusItems[bonusIndex].Limited
                    );
                }

                bonusIndex++;
            }
        }

        /// <summary>
        /// Does nothing until an owner assigns OnPurchaseAction.
        /// </summary>
        private void OnPurchaseButtonPressed()
        {
            if (OnPurchaseAction != null)
                OnPurchaseAction(packageId);
        }
    }
}
