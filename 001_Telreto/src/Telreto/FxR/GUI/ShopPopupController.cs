/*
 * Runs the shop popup: it picks the starting tab from metadata (default ruby2), redraws slots
 * through TabController when shop data or store prices change, and reads two legal-page URLs from
 * the cached config_ui table. The first tab switch waits one frame in a coroutine, and each
 * storage subscription made in Init is removed in OnDestroy so the storage does not call back into
 * a destroyed popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI {
	public class ShopPopupController : PopupController {
		private ShopPopupView shopPopupView;
		private TabController tabController;
		private string curTab = "ruby2";
		[SerializeField] private string couponPath;

		public event System.Action<GameObject> MakeTab;

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			// Raising MakeTab with a tab button object switches to that button's tab.
			MakeTab += OnTabPressed;

			if (metaData["pressed_button_type"] != null) {
				//이건 아이템을 사고 난 후에 다시 그려줄 때 필요함 
				curTab = metaData["pressed_button_type"] as string;
			}

			shopPopupView = view as ShopPopupView;
			tabController = base.GetComponentInChildren<TabController>();

			if(ModelManager.Instance.ShopStorage != null)
			{
				ModelManager.Instance.ShopStorage.OnShopInfoChanged += OnShopInfoChanged;

				ModelManager.Instance.ShopStorage.OnShopPurchaseListInfoChanged += ShopPriceReset;
			}

			Common.MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			if (cache["config_ui"] is System.Collections.Hashtable)
			{
				System.Collections.Hashtable config_ui = cache["config_ui"] as System.Collections.Hashtable;
				// Both URLs stay null when config_ui is absent or not a Hashtable.
				tradeLawUrl = config_ui[ "TradeLaw_url" ] as string;
				settlementOfFundUrl = config_ui[ "SettlementOfFund_url" ] as string;
			}

			StartCoroutine(SetRubyTabAfter1Frame());
		}
		
		void Start () {
		}

		private string tradeLawUrl;
		private string settlementOfFundUrl;


		private IEnumerator SetRubyTabAfter1Frame () {
			// Yielding a plain object resumes the coroutine on the next frame.
			yield return 1f;
			if (shopPopupView != null && tabController != null) {
				tabController.TabChanger (shopPopupView.Slots, curTab);
				
				LoggingPressedTabChange ("open");
			}
		}
		private void LoggingPressedTabChange(string type) {

			// Event names join the action and a tab suffix, e.g. move on coin logs move_shop_ap;
			// tabs outside these three log nothing.
			switch (curTab) {
			case "coin":
				StatisticsManager.Instance.LogEvent(type + "_shop_ap");
				break;
			case "crystal":
				StatisticsManager.Instance.LogEvent(type + "_shop_cash");
				break;
			case "ruby2":
				StatisticsManager.Instance.LogEvent(type + "_shop_money");
				break;
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			MakeTab -= OnTabPressed;
			if (ModelManager.Instance.ShopStorage != null)
			{
				ModelManager.Instance.ShopStorage.OnShopInfoChanged -= OnShopInfoChanged;

				ModelManager.Instance.ShopStorage.OnShopPurchaseListInfoChanged -= ShopPriceReset;
			}
		}
		
		
		private void RefreshCrystalPrice() {
			if (tabController != null && shopPopupView != null) {
				tabController.TabChanger(shopPopupView.Slots, "crystal");
			}
		}

		public void OnTabPressed(GameObject sender){
			// The sender must carry a StringTag whose StrTag names the tab.
			curTab = sender.GetComponent<StringTag>().StrTag;
			TabChange(curTab);
			LoggingPressedTabChange("move");
		}

		public void TabChange(string selectedTab) {
			curTab = selectedTab;
			tabController.TabChanger(shopPopupView.Slots, selectedTab);
		}

		private void OnShopInfoChanged()
		{
			TabChange (curTab);
		}

		public void OnCouponPressed()
		{
			GUIController.Instance.OpenEntityPopup (couponPath, new PopupEntityMetaData() {
				Title = TextManager.Instance["Shop.CouponPopup.Title"],
				Message = TextManager.Instance["Shop.CouponPopup.Contents"],
			});
		}

		private void ShopPriceReset(Dictionary<string, string> prices)
		{
			int cnt = 0;
			// Copies each cash product's store price by MarketId; at the first product whose
			// MarketId is absent from prices it shows a load-failure alert and stops, so later
			// products keep their previous price text. E.g. with three products and only the first
			// two ids in prices, two are updated and the third triggers the alert.
			foreach (string strKey in ModelManager.Instance.ShopStorage.CashProducts.Keys)
			{
				if(prices.ContainsKey(ModelManager.Instance.ShopStorage.CashProducts[strKey].MarketId))
				{
					ModelManager.Instance.ShopStorage.CashProducts[ strKey ].PriceText = prices[ModelManager.Instance.ShopStorage.CashProducts[strKey].MarketId];
					Debug.Log(ModelManager.Instance.ShopStorage.CashProducts[strKey].PriceText);
				}
				else
				{
					PopupUtil.ShowAlertPopupTextKey("Shop.ShopPurchaseItemLoadFailedPopup");
					break;
				}
				cnt++;				
			}

			if (curTab == "crystal") {
				RefreshCrystalPrice();
			}
		}


		private void OnSettlementOfFundButton()
		{
			OpenURLUtil.OpenURL(settlementOfFundUrl);
		}

		private void OnTradeLawButton()
		{
			OpenURLUtil.OpenURL(tradeLawUrl);
		}
	}
}
