/*
 * Keeps the shop catalogue in step with the API cache, where seven cache keys each feed one
 * product dictionary keyed by product id. Init registers one handler per key, and each handler
 * rebuilds its dictionary from the cache's current array through RegisterShopInfo. It then raises
 * that category's event and the general OnShopInfoChanged. Real-money products start with a
 * loading price text and a NeedMarketData flag; a caller collects their ids with NeedMarketIds,
 * fetches store prices and passes them back through ApplyMarketProductPrice, which sets the text
 * and clears the flag.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Telreto.FxR
{
    public class ShopStorage : StorageBase
    {
        public enum PriceType
        {
            Money,
            Cash,
            RealMoney
        }

        [Serializable]
        public class ProductInfo
        {
            public string ProductId;
            public string AwardType;
            public int ModDate;
            public int Amount;
            public ShopStorage.PriceType PriceType;
            public double Price;
            public string PriceText;
            public string MarketId;
            public string RibbonText;
            public int BonusAmount;

            public bool NeedMarketData;

            /// <summary>
            /// Builds a product from one decoded entry. Numbers arrive boxed as double and are
            /// unboxed as double, then truncated to int, so an amount of 12.0 gives 12. The keys
            /// ribbon_text, bonus_amount and market_id are optional: BonusAmount falls back to 0,
            /// and RibbonText and MarketId stay null.
            /// </summary>
            public ProductInfo(Hashtable hashtable)
            {
                ProductId = hashtable["product_id"] as string;
                AwardType = hashtable["award_type"] as string;
                if (hashtable.ContainsKey("ribbon_text"))
                    RibbonText = hashtable["ribbon_text"] as string;

                if (hashtable.ContainsKey("bonus_amount"))
                    BonusAmount = (int)(double)hashtable["bonus_amount"];
                else
                    BonusAmount = 0;

                if (hashtable.ContainsKey("market_id"))
                    MarketId = hashtable["market_id"] as string;

                Amount = (int)(double)hashtable["amount"];
                string priceTypStr = hashtable["price_type"] as string;
                // Any other price_type string leaves PriceType at its default, Money, the first
                // enum member.
                if (priceTypStr == "money")
                    PriceType = PriceType.Money;
                else if (priceTypStr == "cash")
                    PriceType = PriceType.Cash;
                else if (priceTypStr == "iap")
                    PriceType = PriceType.RealMoney;

                ModDate = (int)(double)hashtable["mod_date"];
                Price = (double)hashtable["price"];
                // Store prices are only known after a market query, so iap products show a
                // localized placeholder and stay flagged until ApplyMarketProductPrice supplies
                // the text. Other types format Price with the invariant culture, so 1.5 becomes
                // "1.5" whatever the device locale.
                if(PriceType == PriceType.RealMoney) {
                    PriceText = TextManager.Instance["Shop.PriceLoad"];
                    NeedMarketData = true;
                } else {
                    PriceText = Price.ToString(CultureInfo.InvariantCulture);
                    NeedMarketData = false;
                }
            }
        }

        public bool IsShopInfoLoaded;
        public readonly Dictionary<string, ProductInfo> ItemProducts = new Dictionary<string, ProductInfo>();
        public readonly Dictionary<string, ProductInfo> ApProducts = new Dictionary<string, ProductInfo>();
        public readonly Dictionary<string, ProductInfo> MoneyProducts = new Dictionary<string, ProductInfo>();
        public readonly Dictionary<string, ProductInfo> GotchaProducts = new Dictionary<string, ProductInfo>();
        public readonly Dictionary<string, ProductInfo> CashProducts = new Dictionary<string, ProductInfo>();
        public readonly Dictionary<string, ProductInfo> QuestProducts = new Dictionary<string, ProductInfo>();
        public readonly Dictionary<string, ProductInfo> StoryProducts = new Dictionary<string, ProductInfo>();
        public string currency;
        public event Action OnShopInfoChanged;
        public event Action OnShopItemInfoChanged;
        public event Action OnShopApInfoChanged;
        public event Action OnShopGotchaInfoChanged;
        public Action<Dictionary<string, string>> OnShopPurchaseListInfoChanged;
        public event Action OnShopMoneyInfoChanged;
        public event Action OnShopCashInfoChanged;
        public event Action OnShopQuestInfoChanged;
        public event Action OnShopStoryInfoChanged;
        /// <summary>
        /// Scans the cash products by MarketId and returns the first match in dictionary
        /// enumeration order, or null. This is the same lookup as ProductInfoByMarketId.
        /// </summary>
        public ProductInfo SearchCashProductsByInfo(string product_info)
        {
            foreach (KeyValuePair<string, ProductInfo> a in CashProducts)
            {
                if (a.Value.MarketId == product_info)
                {
                    return a.Value;
                }
            }
            return null;
        }
        public override void Init()
        {
            base.Init();

            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            // Each handler ignores the previous and changed tables and re-reads the whole entry
            // from the cache, so registering only decides when a rebuild happens.
            cache.Register(OnItemChanged, new string[1] { "shop_item" });
            cache.Register(OnApChanged, new string[1] { "shop_ap" });
            cache.Register(OnGotchaChanged, new string[1] { "shop_gotcha" });
            cache.Register(OnMoneyChanged, new string[1] { "shop_money" });
            cache.Register(OnCashChanged, new string[1] { "shop_cash" });
            cache.Register(OnQuestChanged, new string[1] { "shop_quest" });
            cache.Register(OnStoryChanged, new string[1] { "shop_story" });

            UnityEngine.Debug.Log("ShopStorage => Init)");
        }

        public void OnDestroy()
        {
            ApiManager instance = ApiManager.Instance;
            // Skips unregistering when the ApiManager or its cache no longer exists during
            // teardown.
            if (instance != null && instance.Cache != null)
            {
                MemoryKeyValueCache cache = instance.Cache;
                cache.Unregister(OnItemChanged);
                cache.Unregister(OnApChanged);
                cache.Unregister(OnGotchaChanged);
                cache.Unregister(OnMoneyChanged);
                cache.Unregister(OnCashChanged);
                cache.Unregister(OnQuestChanged);
                cache.Unregister(OnStoryChanged);
            }
        }

        /// <summary>
        /// Returns true as soon as any cash product still lacks a store price; only CashProducts is
        /// checked.
        /// </summary>
        public bool NeedMarketData()
        {
            foreach (ProductInfo value in CashProducts.Values)
            {
                if (value.NeedMarketData)
                {
                    Debug.Log("NeedMarketData: " + value.ProductId);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the MarketId of every cash product, including ones already priced and null ids
        /// from entries without market_id.
        /// </summary>
        public string[] NeedMarketIds()
        {
            var ids = new List<string>();
            foreach (ProductInfo value in CashProducts.Values)
            {
                ids.Add(value.MarketId);
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Keys are market ids and values are store-formatted price strings, and ids with no
        /// matching cash product are skipped. Both events fire even when nothing matched, so
        /// listeners are notified after every call.
        /// </summary>
        public void ApplyMarketProductPrice(Dictionary<string, string> marketIdToPrice)
        {
            foreach(var id in marketIdToPrice.Keys)
            {
                var pr = ProductInfoByMarketId(id);
                if (pr != null) {
                    Debug.Log(id + marketIdToPrice[id]);
                    pr.PriceText = marketIdToPrice[id];
                    pr.NeedMarketData = false;
                }
            }
            if (OnShopCashInfoChanged != null) OnShopCashInfoChanged();
            if (OnShopInfoChanged != null) OnShopInfoChanged();
        }
        public ProductInfo ProductInfoByMarketId(string marketId)
        {
            foreach (ProductInfo value in CashProducts.Values)
            {
                if (value.MarketId == marketId)
                    return value;
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string for an unknown key rather than throwing.
        /// </summary>
        public string GetGotchaProductPriceText(string gotchaStatic)
        {
            return GotchaProducts.ContainsKey(gotchaStatic) ? GotchaProducts[gotchaStatic].PriceText : string.Empty;
        }

        public bool HasGotchaProduct(string gotchaStatic) { return GotchaProducts.ContainsKey(gotchaStatic); }

        private void OnItemChanged(Hashtable previous, Hashtable changed)
        {
            RegisterShopInfo("shop_item", OnShopItemInfoChanged, ItemProducts);
        }

        private void OnApChanged(Hashtable previous, Hashtable changed)
        {
            RegisterShopInfo("shop_ap", OnShopApInfoChanged, ApProducts);
        }

        private void OnMoneyChanged(Hashtable previous, Hashtable changed)
        {
            RegisterShopInfo("shop_money", OnShopMoneyInfoChanged, MoneyProducts);
        }

        private void OnGotchaChanged(Hashtable previous, Hashtable changed)
        {
            RegisterShopInfo("shop_gotcha", OnShopGotchaInfoChanged, GotchaProducts);
        }

        private void OnCashChanged(Hashtable previous, Hashtable changed)
        {
            RegisterShopInfo("shop_cash", OnShopCashInfoChanged, CashProducts);
        }

        private void OnQuestChanged(Hashtable previous, Hashtable changed)
        {
            RegisterShopInfo("shop_quest", OnShopQuestInfoChanged, QuestProducts);
        }

        private void OnStoryChanged(Hashtable previous, Hashtable changed)
        {
            RegisterShopInfo("shop_story", OnShopStoryInfoChanged, StoryProducts);
        }

        /// <summary>
        /// Clears the target before reading, so a missing cache entry or a value that is not an
        /// ArrayList leaves the category empty. In that case the category event is skipped, but
        /// OnShopInfoChanged still fires. Entries sharing a product_id overwrite each other, and
        /// the last one wins.
        /// </summary>
        private void RegisterShopInfo(string stuff_type, Action changed, Dictionary<string, ProductInfo> whereTo)
        {
            whereTo.Clear();
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            ArrayList arrayList = cache[stuff_type] as ArrayList;
            if (arrayList != null)
            {
                foreach (Hashtable item in arrayList)
                {
                    ProductInfo productInfo = new ProductInfo(item);
                    whereTo[productInfo.ProductId] = productInfo;
                }

                if (changed != null) changed();
            }
            if (OnShopInfoChanged != null) OnShopInfoChanged();
        }
    }
}
