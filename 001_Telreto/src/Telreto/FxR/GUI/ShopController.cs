/*
 * Drives a shop page with two selectable items (berserk and revival) plus three currency buttons.
 * Selecting an item stores it in the shared ShopItemMatch, whose setter also picks the product
 * key, and then fills the view with that product's price and localized name and description. The
 * buy button posts a "shop_purchase" API call for the selected key with the product's mod_date and
 * shows a loading overlay. The overlay is closed in both the success and error callbacks. Each
 * currency button loads shop info for one category and then opens the currency shop popup.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;

namespace Telreto.FxR.GUI
{
	public class ShopController : ControllerBase
	{
		#region var.

		/// <summary>
		/// Set in Init by casting the base view; it is null if the attached view is not a ShopView.
		/// </summary>
		ShopView shopView;
		
		/// <summary>
		/// Holds the current selection that both the view setup and the buy button read; its
		/// SelectedItem is the product key that gets purchased.
		/// </summary>
		ShopItemMatch shopItemMatch = new ShopItemMatch();
		
		#endregion
		
		public override void Init (EntityMetaData metaData)
		{
			// The view is only available after base.Init, so the cast must follow it.
			base.Init (metaData);
			
			shopView = view as ShopView;			
			// Selecting berserk at start fills the view and makes SelectedItem non-null before the
			// buy button can be pressed.
			OnBerserkItemPressed();
		}
		
		public void OnBerserkItemPressed()
		{
			// Setting ItemType also sets SelectedItem to "berserk" through the setter.
			shopItemMatch.ItemType = ShopView.ShopItemType.BERSERK;
			
			// The dictionary indexer throws KeyNotFoundException if the shop storage has no
			// "berserk" product.
			var itemProduct = ModelManager.Instance.ShopStorage.ItemProducts["berserk"];
			ShopViewSetting(itemProduct);

		}
		public void OnRevivalItemPressed()
		{
			shopItemMatch.ItemType = ShopView.ShopItemType.REVIVAL;
			
			var itemProduct = ModelManager.Instance.ShopStorage.ItemProducts["revival"];
			ShopViewSetting(itemProduct);
		}
		
		void ShopViewSetting(ShopStorage.ProductInfo itemProduct)
		{
			shopView.SetRings(shopItemMatch.ItemType);
			shopView.SetPrice(itemProduct.PriceText);

			// Text keys are built from the product id, so an id of "revival" reads
			// "Items.revival.Name" and "Items.revival.Description".
			shopView.SetItemName(TextManager.Instance["Items." + itemProduct.ProductId + ".Name"]);
			shopView.SetItemDescription(TextManager.Instance["Items." + itemProduct.ProductId + ".Description"]);	
		}
		
		public void OnRubyPressed()
		{
			// The three currency handlers differ only in the PressedPlus tag and the shop category
			// that is loaded before the popup opens.
			var metaData = new PopupEntityMetaData(){PressedPlus = "ruby2", SoundType = SoundType.NORMAL_POPUP.ToString()};
			PageInfoUtil.LoadShopInfo ("money",()=>
			{
				GUIController.Instance.OpenEntityShopPopup(metaData);
			});
		}
		
		public void OnCrystalPressed()
		{
			var metaData = new PopupEntityMetaData(){PressedPlus = "crystal", SoundType = SoundType.NORMAL_POPUP.ToString()};
			PageInfoUtil.LoadShopInfo ("cash",()=>
			{
				GUIController.Instance.OpenEntityShopPopup(metaData);
			});
		}
		
		public void OnCoinPressed()
		{
			var metaData = new PopupEntityMetaData(){PressedPlus = "coin", SoundType = SoundType.NORMAL_POPUP.ToString()};
			PageInfoUtil.LoadShopInfo ("ap",()=>
			{
				GUIController.Instance.OpenEntityShopPopup(metaData);
			});
		}
		
		public void OnBuyButtonPressed(GameObject Sender)
		{
			BuySomething("item", shopItemMatch.SelectedItem);
		}
		
		public void BuySomething (string type, string id)
		{
			var products = ModelManager.Instance.ShopStorage.ItemProducts;
			int mod_date = 0;
			if (ModelManager.Instance.ShopStorage != null) 
			{
				// The mod_date is sent with the product type and id; it stays 0 unless it is read
				// from the product entry.
				mod_date = products [id].ModDate;
			}
			PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");
			ApiManager.Instance.CallApi ("shop_purchase", new System.Collections.Hashtable () {
				{
					"product_type",
					type
				},
				{
					"product_id",
					id
				},
				{
					"mod_date",
					mod_date
				}
			}, datas => {
				// SelectedItem is read when the response arrives, not when the request was sent.
				HandlePurchaseSucceed(shopItemMatch.SelectedItem);
			}, (code, message, param) => {
				GUIController.Instance.CloseEntityAllOverlayPanels();
				ErrorHandleUtil.HandleApiError(code, message, param);
			});
			
				
		}

		
		void HandlePurchaseSucceed (string itemtype)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			
			string openKey = null;
			switch(itemtype)
			{
			case "berserk":
				openKey = "BerserkPurchaseSucceedPopup";
				break;
			case "revival":
				openKey = "RevivalPurchaseSucceedPopup";
				break;
			default:
				break;
			}
			// The key is "Shop." plus the chosen suffix, e.g. "berserk" gives
			// "Shop.BerserkPurchaseSucceedPopup".
			PopupUtil.ShowAlertPopupTextKey("Shop."+openKey);
		}
		
		private class ShopItemMatch
		{
			string selectedItem;
			public string SelectedItem
			{
				get {return selectedItem;}
			}
			ShopView.ShopItemType itemType;
			public ShopView.ShopItemType ItemType
			{
				get{return itemType;}
				set
				{
					itemType = value;
					// Any other enum value changes itemType but leaves selectedItem as it was.
					switch(value)
					{
					case ShopView.ShopItemType.BERSERK:
						selectedItem = "berserk";
						break;
					case ShopView.ShopItemType.REVIVAL:
						selectedItem = "revival";
						break;
					default: 
						break;
					}
				}
			}
			
			public ShopItemMatch ()
			{
			}
		}
	}
}
