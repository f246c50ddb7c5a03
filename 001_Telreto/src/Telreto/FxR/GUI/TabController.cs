/*
 * Fills the shop's slot grid for a tab and highlights that tab's button. SlotChange picks the
 * product dictionary, fetching it first through PageInfoUtil.LoadShopInfo when it is empty, and
 * MakeTabSlots sorts products into slots and empties the rest; currentTab guards against loads
 * that finish after the user moved on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class TabController : ControllerBase {
		public static class AwardType {
			/// <summary>
			/// These strings match the tab names SlotChange tests.
			/// </summary>
			public const string Coin = "coin";
			public const string Ruby = "ruby2";
			public const string Crystal = "crystal";
		}

		private static int MAXSLOT = 6;

		private string currentTab;
		
		[SerializeField]
		private GameObject tabs;
		public GameObject Tabs {
			get {
				return tabs;
			}
		}
		
		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
		
		public void TabChanger(GameObject slots, string whatTab) {
			SlotChange(slots, whatTab);
			TabButtonChange(whatTab);
		}
		
		private void SlotChange(GameObject slots, string productType) {
			ShopSlotController[] slotlist = slots.GetComponentsInChildren<ShopSlotController>();
			ShopStorage shopStorage = ModelManager.Instance.ShopStorage;
			Dictionary<string, ShopStorage.ProductInfo> products = null;
			// Set before any load starts, so a callback finishing after another tab was chosen
			// returns without drawing; e.g. tap coin with no ap data, then crystal, and the late
			// ap callback sees crystal and stops.
			currentTab = productType;
			
			
			// coin uses ApProducts, ruby2 MoneyProducts, crystal CashProducts, and any other name
			// GotchaProducts; an empty dictionary leaves products null here, so only the load
			// callback fills the slots.
			if (productType == "coin") {
				 if (shopStorage.ApProducts.Count == 0){
					Action callback = delegate() {
						if (currentTab != productType) return;
						products = shopStorage.ApProducts;
						MakeTabSlots(slotlist, products, productType);
					};
					
					PageInfoUtil.LoadShopInfo("ap", callback);
				}
				else{
					products = shopStorage.ApProducts;
				}
			} else if (productType == "ruby2") {
				if (shopStorage.MoneyProducts.Count == 0) {
				Action callback = delegate() {
						if (currentTab != productType) return;
						products = shopStorage.MoneyProducts;
						MakeTabSlots(slotlist, products, productType);
					};
					
					PageInfoUtil.LoadShopInfo("money", callback);
				}
				else{
					products = shopStorage.MoneyProducts;
				}
			} else if (productType == "crystal") {
				if (shopStorage.CashProducts.Count == 0) {
					Action callback = delegate () {
						if (currentTab != productType) return;
						products = shopStorage.CashProducts;
						MakeTabSlots(slotlist, products, productType);
					};
					
					PageInfoUtil.LoadShopInfo("cash", callback);
				}
				else {
					products = shopStorage.CashProducts;
				}
			} else {
				if (shopStorage.GotchaProducts.Count == 0) {
					Action callback = delegate () {
						if (currentTab != productType) return;
						products = shopStorage.GotchaProducts;
						MakeTabSlots(slotlist, products, productType);
					};
					
					PageInfoUtil.LoadShopInfo("gotcha", callback);
				}
				else {
					products = shopStorage.GotchaProducts;
				}
			}
			
			if (null != products) {
				MakeTabSlots(slotlist, products, productType);
			}
		}

		private void MakeTabSlots(ShopSlotController[] slotlist, Dictionary<string, ShopStorage.ProductInfo> products, string productType) {
			int dictCount = 0;
			List<ShopStorage.ProductInfo> productList = new List<ShopStorage.ProductInfo>();

			foreach (var item in products) {
				productList.Add(item.Value);
			}
			
			// Products are placed in the order of Sorters.ShopProductSortByAmount; any beyond the
			// slot count are dropped.
			productList.Sort(Sorters.ShopProductSortByAmount);


			foreach (var item in productList) {
				if(dictCount >= slotlist.Length) {
					break;
				}
				
				ShopSlotController slot = slotlist[dictCount];
				slot.SetSlot(ShopSlotController.SlotType.HasItem);
				slot.ShopSlotItemChange(productType, item);
				dictCount++;
			}
			
			// Slots from the filled count up to MAXSLOT (6) are emptied, so 4 products fill slots
			// 0 to 3 and empty 4 and 5; slotlist must hold at least six slots.
			if (dictCount < MAXSLOT) {
				for (int i = dictCount; i < MAXSLOT; i++) {
					 slotlist[i].SetSlot(ShopSlotController.SlotType.Empty);
				}
			}
		}
		
		private void TabButtonChange(string whatTab) {
			TabButtonController[] tblist = tabs.GetComponentsInChildren<TabButtonController>();
			StringTag[] tblist_stringtag = tabs.GetComponentsInChildren<StringTag>();
			
			for(int i = 0; i < tblist.Length; i++) {
				// Buttons and StringTags are paired by index, so the tab object needs one
				// StringTag per button in the same order; only the match stays enabled.
				if(tblist_stringtag[i].StrTag != whatTab) {
					tblist[i].Enabled(false);
					continue;
				} else {
					tblist[i].Enabled(true);
				}
			}

		}
		
	}
}
