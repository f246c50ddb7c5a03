/*
 * Drives one shop slot: ShopSlotItemChange stores the product's type, id and market id and fills
 * the view, and pressing the slot buys it. Cash products go through the platform store via
 * CommonUtil.PurchaseMarketItem, with an age check first where localization requires it; other
 * products are confirmed in a popup and sent to the shop_purchase API. ShopInfoMatch translates
 * tab names into display keys, product types, product dictionaries and success popup names.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Util;
using Telreto.Plugins.KakaoGameCenter;

namespace Telreto.FxR.GUI {
	public class ShopSlotController : ControllerBase {
		
		private ShopSlotView shopSlotView;
		
		private string product_type;
		private string product_id;
		private string market_id;
		
		public enum SlotType {
			Empty,
			SoldOut,
			HasItem
		}
		
		
		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			shopSlotView = view as ShopSlotView;
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
		
		public void ShopSlotItemChange(string itemtype, ShopStorage.ProductInfo table) {
			
			// itemtype is a tab name; Match gives the display key and Reverse the product type, so
			// crystal shows as crystal and is bought as cash.
			shopSlotView.SetSells(ShopInfoMatch.Match(itemtype), 
			                      table.Amount.ToString(), 
			                      ShopInfoMatch.Match(table.PriceType), 
			                      table.PriceText.ToString());
			product_type = ShopInfoMatch.Reverse(itemtype);
			product_id = table.ProductId;
			market_id = table.MarketId;


			// The ribbon appears only for non-empty text, and the bonus only for amounts above
			// zero.
			if (string.IsNullOrEmpty(table.RibbonText)) {
				shopSlotView.SetRibbonEnable(false);
			}else{
				shopSlotView.SetRibbonEnable(true);
				shopSlotView.SetRibbonText(table.RibbonText);
			}

			if (table.BonusAmount > 0)
			{
				shopSlotView.SetBonusAmountEnable (true);
				shopSlotView.SetBonusAmount (table.BonusAmount);
			}
			else
			{
				shopSlotView.SetBonusAmountEnable (false);
			}
		}
		
		public void SetSlot(SlotType dis) {
			switch(dis) {
				case SlotType.Empty:
					shopSlotView.SetActiveSlot(false);
					break;
				case SlotType.SoldOut:
					shopSlotView.DisableSoldOut();
					break;
				case SlotType.HasItem:
				shopSlotView.SetActiveSlot(true);
					break;
			}
		}
		
		/// <summary>
		/// 슬롯을 눌렀을 때 구매를 시작
		/// </summary>
		public void OnSlotPressed(GameObject sender) {
			// Only cash products get the age check popup, which runs PurchaseItem as its continue
			// callback.
			if (LocalizationManager.Instance.CheckShopAge () && product_type == "cash") {
				CommonUtil.ShowPurchaseAgeCheckPopup(PurchaseItem, null);
			} else {
				PurchaseItem();
			}
		}
		
		private void PurchaseItem() {
			// Non-cash products need both type and id and play a sound per type before the confirm
			// popup; cash products need a market id. A slot never filled leaves these fields null,
			// so pressing it does nothing.
			if (product_type != null && product_id != null && product_type !=  "cash") {
				switch(product_type) {
				case "money":
					SoundController.Instance.PlayEffect(SoundType.RUBY);
					break;
				case "ap":
					SoundController.Instance.PlayEffect(SoundType.COIN);
					break;
				}
				
				CallAPI();
			} else if (market_id != null && product_type == "cash") {	
				CommonUtil.PurchaseMarketItem(product_id, market_id, OnPhasePassed, OnSucceed);
			}
		}
		
		private void OnSucceed()
		{
			// The lookup throws if product_id is not in the cash dictionary.
			ShopStorage.ProductInfo table = ShopInfoMatch.ProductToUse(product_type)[product_id];
			PluginManager.SendFoxLtvPurchase(table);

			// paid_user is logged before IsPaid is set below, so it records whether the user had
			// paid before this purchase; received_cash is Amount plus BonusAmount.
			StatisticsManager.Instance.LogEventWithParameters("raw_purchase_cash",
			                                                  new Dictionary<string, string>() {
				{
					"received_cash",
					(table.Amount + table.BonusAmount).ToString()
				},
				{
					"paid_real_money",
					table.Price.ToString()
				},
				{
					"paid_currency",
					ModelManager.Instance.ShopStorage.currency
				},
				{
					"paid_user",
					ModelManager.Instance.SettingStorage.UserRecord.IsPaid.ToString()
				}
			});
			if(!ModelManager.Instance.SettingStorage.UserRecord.IsPaid)
			{
				ModelManager.Instance.SettingStorage.UserRecord.IsPaid = true;
			}

			// After the alert closes, the cash product list is reloaded and the shop reopens on
			// the crystal tab.
			PopupUtil.ShowAlertPopupTextKey ("Shop.CristalPurchaseSucceedPopup", () => {
				PageInfoUtil.LoadShopInfo("cash", () => {
					EntityMetaData data = new PopupEntityMetaData { 
						PressedPlus = "crystal",
						SoundType = SoundType.NORMAL_POPUP.ToString(),
					};
					GUIController.Instance.OpenEntityShopPopup(data);
				});
			});

		}

		private void OnPhasePassed(MarketPurchasePhase marketPurchasePhase)
		{
			switch (marketPurchasePhase)
			{
			case MarketPurchasePhase.Store:
				break;
			}
		}

		private void CallAPI() {
			if (ModelManager.Instance.ShopStorage != null) {
				ShopStorage.ProductInfo product = ShopInfoMatch.ProductToUse(product_type)[product_id];
				// The confirm popup shows price type, price text, award name and Amount plus
				// BonusAmount; AwardType gets its first letter upper-cased before parsing into
				// AwardTypeEnum. Only confirming calls BuySomething.
				PopupUtil.ShowAlertPopupOKCancel("Shop.CashProduct", new string[]{EnumToText.PriceTypeToString(product.PriceType), product.PriceText.ToString(), EnumToText.AwardTypeToString(EnumParser.Parse<AwardTypeEnum>(StringUtil.ToUpperStart(product.AwardType), AwardTypeEnum.Cash)), (product.Amount + product.BonusAmount).ToString()}, ModelManager.Instance.UserDataStorage.CrystalType, () => {
					BuySomething(product);
				});
			}
		}
		
		private void BuySomething(ShopStorage.ProductInfo product) {
			int mod_date = 0;
			
			mod_date = product.ModDate;
			
			// The loading overlay shown here is closed in both the success and failure callbacks.
			PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");
			
			{
				// E.g. Amount 100 and BonusAmount 10 log received_<type> as 110, while the paid_
				// key uses the lower-cased price type name.
				var receivedAmount = product.Amount + product.BonusAmount;
				var paidType = product.PriceType.ToString();
				var paidPrice = product.Price;

				ApiManager.Instance.CallApi ("shop_purchase", new System.Collections.Hashtable {
					{"product_type", product_type}, 
					{"product_id", product_id}, 
					{"mod_date", mod_date}
				}, /*resp*/(datas) => {
					// InstanceMatch turns the product type into a popup key, e.g. money gives
					// Shop.RubyPurchaseSucceedPopup.
					HandlePurchaseSucceed(ShopInfoMatch.InstanceMatch(product_type));
					
					StatisticsManager.Instance.LogEventWithParameters("raw_purchase_" + product_type, 
					                                                  new Dictionary<string, string>() {{
							"received_" + product_type,
							receivedAmount.ToString()
						},{
							"paid_" + paidType.ToLower(),
							paidPrice.ToString()
						}});
					StatisticsManager.Instance.LogEventWithParameters("purchase_" + product_type, StatisticsInfoHelper.DictionaryFactory(
						StatisticsInfoHelper.GetRangedSet("received_" + product_type, receivedAmount), 
						StatisticsInfoHelper.GetRangedSet("paid_" + paidType.ToLower(), paidPrice))
					                                 );
				}, /*failed*/(code, message, param) => {
					GUIController.Instance.CloseEntityAllOverlayPanels ();
					ErrorHandleUtil.HandleApiError(code, message, param);
				});
			}
		}
		
		/// <summary>
		/// 구매 성공을 처리
		/// </summary>
		private void HandlePurchaseSucceed(string popupName) {
			GUIController.Instance.CloseEntityAllOverlayPanels ();
			PopupUtil.ShowAlertPopupTextKey("Shop." + popupName);
		}
		
		private void OnKakaoInviteFailed (Telreto.Plugins.KakaoGameCenter.Error error)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels ();
			ErrorHandleUtil.HandleKakakaoError (error);
		}
		
		private void OnKakaoInviteSucceed (System.Collections.Hashtable result)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels ();
		}
	}

	public static class ShopInfoMatch {
		/// <summary>
		/// Compares case-insensitively; coin maps to ap, ruby2 to ruby, and anything else comes
		/// back lower-cased.
		/// </summary>
		public static string Match(string whatTab) {
			if (whatTab.ToLower () == "coin")
				return "ap";
			else if (whatTab.ToLower () == "crystal")
				return "crystal";
			else if (whatTab.ToLower () == "ruby2")
				return "ruby";
			else if (whatTab.ToLower () == "real_money")
				return "real_money";
			
			return whatTab.ToLower ();
		}
		
		/// <summary>
		/// coin, crystal and ruby2 map to the product types ap, cash and money; other input comes
		/// back unchanged, not lower-cased.
		/// </summary>
		public static string Reverse(string t) {
			if (t.ToLower () == "coin")
				return "ap";
			else if (t.ToLower () == "crystal")
				return "cash";
			else if (t.ToLower () == "ruby2")
				return "money";
			
			return t;
		}
		
		/// <summary>
		/// Returns null when ShopStorage is null or the type is not ap, cash or money; callers
		/// index the result directly.
		/// </summary>
		public static Dictionary<string, ShopStorage.ProductInfo> ProductToUse(string whatTab) {
			if (ModelManager.Instance.ShopStorage != null) {
				if (whatTab.ToLower () == "ap")
					return ModelManager.Instance.ShopStorage.ApProducts;
				if (whatTab.ToLower () == "cash")
					return ModelManager.Instance.ShopStorage.CashProducts;
				if (whatTab.ToLower () == "money")
					return ModelManager.Instance.ShopStorage.MoneyProducts;
				
				return null;
			}
			return null;
		}
		
		/// <summary>
		/// Cash prices show as crystal, Money as ruby, and every other price type as real_money.
		/// </summary>
		public static string Match(ShopStorage.PriceType what) {
			if (what == ShopStorage.PriceType.Cash)
				return "crystal";
			else if (what == ShopStorage.PriceType.Money)
				return "ruby";
			else
				return "real_money";
		}

		public static string InstanceMatch (string s)
		{
			// Unknown types are returned as given, so the alert key becomes Shop. plus that type.
			if (s == "ap")
				return "ApPurchaseSucceedPopup";
			else if (s == "cash")
				return "CristalPurchaseSucceedPopup";
			else if (s == "money")
				return "RubyPurchaseSucceedPopup";
			else 
				return s;
		}
	}
}
