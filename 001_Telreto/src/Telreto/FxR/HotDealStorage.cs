/*
 * Holds the hot deal shop packages and handles their purchase. Server cache updates under
 * shop_hotdeal are turned into HotDealPackage objects, each with its HotDealPackageBonus items.
 * Packages that have started are appended to a list, which is then sorted so that buyable,
 * non-expiring, still-running packages come first, in server order. Store prices are attached to
 * packages afterward by market id. PurchasePackage checks the chosen package and hands it to the
 * market. The product id being bought is kept in player prefs, so a pending purchase can be
 * matched again by market id. Player prefs also hold the newest modification date the user has
 * seen and the time the hot deal was hidden.
 */
using System;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
    [System.Serializable]
    public class HotDealPackageBonus
    {
        [SerializeField]
        string awardId;

        [SerializeField]
        int awardAmount;
        
        [SerializeField]
        bool isLimited;

        /// <summary>
        /// The amount is read as a double and narrowed to int. A limit_type of exactly "L" marks
        /// the bonus as limited, and any other value, including a missing one, means not limited.
        /// </summary>
        public HotDealPackageBonus(Hashtable itemData)
        {
            awardId = itemData["id"] as string;
            awardAmount = (int)(double)itemData["amount"];
            String limitType = itemData["limit_type"] as string;
            if (limitType == "L")
            {
                isLimited = true;
            }
            else
            {
                isLimited = false;
            }
        }
        
        public string AwardId
        {
            get { return awardId; }
        }

        public int AwardAmount
        {
            get { return awardAmount; }
        }

        public bool Limited
        {
            get { return isLimited; }
        }
    }
    
    [Serializable]
    public class HotDealPackage
    {
        [SerializeField]
        int sortOrder;
        
        [SerializeField]
        string ribbonText;

        [SerializeField]
        string marketId;
        
        [SerializeField]
        string productId;

        [SerializeField]
        string awardId;
        
        [SerializeField]
        int awardAmount;

        [SerializeField]
        int bonusAmount;

        [SerializeField]
        int purchasedCount;

        [SerializeField]
        int purchableCount;

        [SerializeField]
        bool useExpire;

        [SerializeField]
        double startDate;

        [SerializeField]
        double endDate;
        
        [SerializeField]
        double modDate;

        [SerializeField]
        string originPriceText;

        [SerializeField]
        int saleRatio;
        
        [SerializeField]
        bool isLimited;

        [SerializeField]
        List<HotDealPackageBonus> bonusItems = new List<HotDealPackageBonus>();
        
        [SerializeField]
        string marketPriceText; 

        /// <summary>
        /// Required keys are unboxed directly, so each must be present and hold a number.
        /// start_date, end_date, sale_ratio and hotdeal_type are optional. An end_date alone is
        /// what turns on expiry checks.
        /// </summary>
        public HotDealPackage(Hashtable itemData)
        {
            // This resets the bonus list and the market price. The price stays null until
            // ApplyMarketProductPrice fills it.
            Init();
            
            productId = itemData["product_id"] as string;
            marketId = itemData["market_id"] as string;
            awardId = itemData["award_type"] as string;
            awardAmount = (int) (double) itemData["amount"];
            bonusAmount = (int) (double) itemData["bonus_amount"];
            ribbonText = itemData["ribbon_text"] as string;
            sortOrder = (int) (double) itemData["order"];
            purchasedCount = (int) (double) itemData["purchased_count"];
            purchableCount = (int) (double) itemData["purchasable_count"];
            originPriceText = itemData["origin_price_text"] as string;
            modDate = (double) itemData["mod_date"];
            
            startDate = 0;
            if (itemData["start_date"] != null)
            {
                startDate = (double) itemData["start_date"];
            }

            endDate = 0;
            useExpire = false;
            if (itemData["end_date"] != null)
            {
                endDate = (double) itemData["end_date"];
                // An end_date of any value, even 0, makes the package expiring once the key is
                // present.
                useExpire = true;
            }

            saleRatio = 0;
            if (itemData["sale_ratio"] != null)
            {
                saleRatio = (int) (double) itemData["sale_ratio"];
            }
            
            isLimited = false;
            if (itemData["hotdeal_type"] != null)
            {
                String hotDealType = itemData["hotdeal_type"] as string;
                if (hotDealType == "L")
                {
                    isLimited = true;
                }
            }

            // bonus_items must be present as a list. An empty list gives a package with no
            // bonuses.
            ArrayList items = itemData["bonus_items"] as ArrayList;
            foreach (var item in items)
            {
                Hashtable itemTable = item as Hashtable;
                bonusItems.Add(new HotDealPackageBonus(itemTable));
            }
        }

        public int SortOrder
        {
            get { return sortOrder; }
        }

        public string RibbonText
        {
            get { return ribbonText; }
        }

        public string MarketId
        {
            get { return marketId; }
        }
        
        public string ProductId
        {
            get { return productId; }
        }

        public string AwardId
        {
            get { return awardId; }
        }

        public int AwardAmount
        {
            get { return awardAmount; }
        }

        public int BonusAmount
        {
            get { return bonusAmount; }
        }

        public int PurchasedCount
        {
            get { return purchasedCount; }
        }

        public int PurchableCount
        {
            get { return purchableCount; }
        }

        public bool UseExpire
        {
            get { return useExpire; }
        }

        public double StartDate
        {
            get { return startDate; }
        }

        public double EndDate
        {
            get { return endDate; }
        }
        
        public double ModDate
        {
            get { return modDate; }
        }

        public string OriginPriceText
        {
            get { return originPriceText; }
        }

        public int SaleRatio
        {
            get { return saleRatio; }
        }

        public bool Limited
        {
            get { return isLimited; }
        }

        public string MarketPriceText
        {
            get { return marketPriceText; }
            set { marketPriceText = value; }
        }

        /// <summary>
        /// For example, 3 allowed and 3 bought is sold out. A package that allows 0 purchases is
        /// sold out from the start.
        /// </summary>
        public bool IsSoldOut
        {
            get
            {
                return purchableCount <= purchasedCount;
            }
        }

        public List<HotDealPackageBonus> BonusItems
        {
            get { return bonusItems; }
        }
        
        void Init()
        {
            bonusItems.Clear();
            marketPriceText = null;
        }

        /// <summary>
        /// Only packages with an end date can expire, and they do so once the current Unix time is
        /// strictly past it.
        /// </summary>
        public bool IsExpired()
        {
            if (useExpire)
            {
                double curTime = TimeUtil.UnixTimeNow();
                if (curTime > endDate)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public class HotDealStorage : StorageBase
    {
        /// <summary>
        /// Player prefs key for the product id of the purchase in progress. It is written at the
        /// start of PurchasePackage and deleted in the market callbacks.
        /// </summary>
        const string LAST_PURCHASING_PRODUCT_CACHE_KEY = "PackagePurchaseCache.product_local_id";
        /// <summary>
        /// Player prefs key for the newest modification date the user has already seen.
        /// IsPackageModify compares against it.
        /// </summary>
        const string LAST_MODDATE_CACHE_KEY = "PackagePurchaseCache.moddate";


        [SerializeField]
        List<HotDealPackage> hotDealPackages = new List<HotDealPackage>();

        HotDealPackage curPurchasingPackage = null;

        /// <summary>
        /// Set once a package list has been requested, and reset by Init.
        /// </summary>
        bool hasRequestPackageList = false;

        public event System.Action OnHotDealChanged;
        public event System.Action OnUpdateModifyDate;

        public List<HotDealPackage> HotDealPackages
        {
            get
            {
                return hotDealPackages;
            }
        }

        public HotDealPackage CurPurchasingPackage
        {
            get
            {
                return curPurchasingPackage;
            }
        }

        public bool HasRequestPackageList
        {
            get
            {
                return hasRequestPackageList;
            }
        }

        public override void Init()
        {
            base.Init();

            hasRequestPackageList = false;
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Register(OnHotDealItemChanged, new string[]
            {
                "shop_hotdeal"
            });
        }

        public void OnDestroy()
        {
            ApiManager apiManager = ApiManager.Instance;
            if (apiManager != null && apiManager.Cache != null)
            {
                apiManager.Cache.Unregister(OnHotDealItemChanged);
            }
        }

        /// <summary>
        /// Returns true if any package still lacks a store price. An empty list gives false.
        /// </summary>
        public bool NeedMarketData()
        {
            foreach (var package in hotDealPackages)
            {
                if (string.IsNullOrEmpty(package.MarketPriceText))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The extra ids come first, then one id for each package, and duplicates are kept. With no
        /// extra ids and no packages, the array is empty.
        /// </summary>
        public string[] NeedMarketIds(string[] additional)
        {
            List<string> ms = new List<string>();

            if (additional != null)
            {
                ms.AddRange(additional);
            }

            foreach (var package in hotDealPackages)
            {
                ms.Add(package.MarketId);
            }

            return ms.ToArray();
        }


        /// <summary>
        /// A purchase in memory is matched first. Only when there is none is the product id kept in
        /// player prefs looked up, which requires that package to be in the current list. If an
        /// in-memory purchase exists with a different market id, null is returned without checking
        /// the stored id.
        /// </summary>
        public HotDealPackage GetCurPurchasingPackageByMarketId(string marketId)
        {
            if (curPurchasingPackage == null)
            {
                if (FxRPlayerPrefs.HasKey(LAST_PURCHASING_PRODUCT_CACHE_KEY))
                {
                    string product_id = FxRPlayerPrefs.GetString(LAST_PURCHASING_PRODUCT_CACHE_KEY, true);
                    HotDealPackage package = GetPackageByProductId(product_id);
                    if (package != null && package.MarketId == marketId)
                    {
                        return package;
                    }
                }
            }
            else if (curPurchasingPackage.MarketId == marketId)
            {
                return curPurchasingPackage;
            }
            
            return null;
        }

        /// <summary>
        /// Every package that shares a market id gets the same price. Ids that match no package are
        /// ignored, and OnHotDealChanged fires even when nothing matched.
        /// </summary>
        public void ApplyMarketProductPrice(Dictionary<string, string> marketIdToPrice)
        {
            foreach (var marketId in marketIdToPrice.Keys)
            {
                foreach (var package in hotDealPackages)
                {
                    if (package.MarketId == marketId)
                    {
                        package.MarketPriceText = marketIdToPrice[marketId];
                    }
                }
            }

            if (OnHotDealChanged != null)
            {
                OnHotDealChanged();
            }
        }

        /// <summary>
        /// The list is cleared at once. It is filled again only by OnHotDealItemChanged, and the
        /// success callback reads nothing from the response. On failure OnUpdateModifyDate fires
        /// before onFailed.
        /// </summary>
        public void RequestPackageList(System.Action onComplete, System.Action<int> onFailed)
        {
            hasRequestPackageList = true;
            hotDealPackages.Clear();
            ApiManager.Instance.CallApi("shop_info"
                , new Hashtable() {{"product_type", "hotdeal"}}
                , (datas) =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }, (int code, string message, Hashtable param) =>
                {
                    if (OnUpdateModifyDate != null)
                    {
                        OnUpdateModifyDate();
                    }

                    if (onFailed != null)
                    {
                        onFailed(code);
                    }
                });
        }


        /// <summary>
        /// If the market is unavailable, onFailed runs. If there are no ids to ask for, onSuccess
        /// runs at once without a market request.
        /// </summary>
        public void RequestPackagePriceInfo(System.Action onSuccess, System.Action onFailed, string[] cashMarketIds)
        {
            bool isAvailable = MarketManager.Instance.IsMarketAvailable();

            if (isAvailable)
            {
                string[] refineMarketIds = NeedMarketIds(cashMarketIds);
                if (refineMarketIds.Length > 0)
                {
                    MarketManager.Instance.RequestProductData(refineMarketIds,
                        () =>
                        {
                            if (onSuccess != null)
                            {
                                onSuccess();
                            }
                        }, () =>
                        {
                            if (onFailed != null)
                            {
                                onFailed();
                            }
                        });

                }
                else if (onSuccess != null)
                {
                    onSuccess();
                }
            }
            else
            {
                if (onFailed != null)
                {
                    onFailed();
                }
            }
        }
        
        /// <summary>
        /// Returns the newest ModDate among packages that are neither sold out nor expired, or 0
        /// when none qualify.
        /// </summary>
        public double GetLastModDateInPackage()
        {
            double lastModDate = 0;
            foreach (var package in hotDealPackages)
            {
                if (package.IsSoldOut)
                {
                    continue;
                }

                if (package.IsExpired())
                {
                    continue;
                }

                if (package.ModDate > lastModDate)
                {
                    lastModDate = package.ModDate;
                }
            }

            return lastModDate;
        }

        /// <summary>
        /// Returns false when no date has ever been saved, so a new install reports no changes
        /// until RefreshLastModDate runs once.
        /// </summary>
        public bool IsPackageModify()
        {
            if (FxRPlayerPrefs.HasKey(LAST_MODDATE_CACHE_KEY))
            {
                double lastModDate = FxRPlayerPrefs.GetDouble(LAST_MODDATE_CACHE_KEY);
                double curModDate = GetLastModDateInPackage();
                if (lastModDate < curModDate)
                {
                    return true;
                }
            }
  
            return false;
        }
        
        /// <summary>
        /// Saving the current newest date makes IsPackageModify false until a package arrives with
        /// a later ModDate.
        /// </summary>
        public void RefreshLastModDate()
        {
            FxRPlayerPrefs.SetDouble(LAST_MODDATE_CACHE_KEY, GetLastModDateInPackage());

            if (OnUpdateModifyDate != null)
            {
                OnUpdateModifyDate();
            }
        }

        void RemovePurchasingCache()
        {
            if (FxRPlayerPrefs.HasKey(LAST_PURCHASING_PRODUCT_CACHE_KEY))
            {
                FxRPlayerPrefs.DeleteKey(LAST_PURCHASING_PRODUCT_CACHE_KEY);
            }
        }

        void SavePurchasingCache(string productId)
        {
            FxRPlayerPrefs.SetString(LAST_PURCHASING_PRODUCT_CACHE_KEY, productId, true);
        }

        /// <summary>
        /// The product id is saved before any checks, and is removed only inside the market
        /// callbacks. A lookup failure, a sold-out package or an expired package leaves it stored.
        /// If MarketManager.Instance is null, no callback runs and curPurchasingPackage stays set.
        /// </summary>
        public void PurchasePackage(string productId, System.Action onSuccess
            , System.Action<HotDealErrorCode, MarketErrorCode> onFailed)
        {
            curPurchasingPackage = GetPackageByProductId(productId);
            SavePurchasingCache(productId);
            
            if (curPurchasingPackage == null)
            {
                if (onFailed != null)
                {
                    onFailed(HotDealErrorCode.NotFindPackage, MarketErrorCode.Unknown);
                }
            }
            else if (curPurchasingPackage.IsSoldOut)
            {
                curPurchasingPackage = null;
                if (onFailed != null)
                {
                    onFailed(HotDealErrorCode.SoldOut, MarketErrorCode.Unknown);
                }
            }
            else if (curPurchasingPackage.IsExpired())
            {
                curPurchasingPackage = null;
                if (onFailed != null)
                {
                    onFailed(HotDealErrorCode.Expired, MarketErrorCode.Unknown);
                }
            }
            else if (MarketManager.Instance != null)
            {
                MarketManager.Instance.PurchaseProduct(curPurchasingPackage.MarketId
                     , (marketPurchasePhase) => { }
                     , () =>
                    {
                        SoundController.Instance.PlayEffect(SoundType.CRYSTAL);
                        RemovePurchasingCache();
                        // The package is sent here before curPurchasingPackage is cleared on the
                        // next line; with the order reversed, null would be sent.
                        PluginManager.SendFoxLtvPurchase(curPurchasingPackage);

                        curPurchasingPackage = null;
                        if (onSuccess != null)
                        {
                            onSuccess();
                        }
                    }, (marketErrorCode) =>
                    {
                        RemovePurchasingCache();
                        curPurchasingPackage = null;
                        if (onFailed != null)
                        {
                            onFailed(HotDealErrorCode.MarketError, marketErrorCode);
                        }
                    });
            }
         
        }

        /// <summary>
        /// Hiding stores the current time only when the deal is not already hidden, so hiding again
        /// does not extend the window. Unhiding stores 0.
        /// </summary>
        public void HiddenHotdeal(bool hidden)
        {
            if (hidden)
            {
                if (!IsHiddenHotDeal())
                {
                    FxRPlayerPrefs.SetDouble("hot_deal_hide", TimeUtil.UnixTimeNow());
                }
            }
            else
            {
                FxRPlayerPrefs.SetDouble("hot_deal_hide", 0);
            }
        }

        /// <summary>
        /// A stored 0 means not hidden. Otherwise the deal stays hidden while the whole days since
        /// hiding are fewer than GetHotdealHiddenDay. For example, with 3 days it is hidden 2.9
        /// days later, because Days gives 2, and shown again at 3 days.
        /// </summary>
        public bool IsHiddenHotDeal()
        {
            double deltaTime = FxRPlayerPrefs.GetDouble("hot_deal_hide");
            if (deltaTime != 0)
            {
                DateTime time = TimeUtil.UnixTimeStampToDateTime(deltaTime);
                DateTime serverTime = DateTime.UtcNow;
                
                int hiddenday = CommonUtil.GetHotdealHiddenDay();
                if ((DateTime.UtcNow - time).Days < hiddenday)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first package with that product id, or null.
        /// </summary>
        HotDealPackage GetPackageByProductId(string productId)
        {
            return hotDealPackages.Find( (HotDealPackage package) =>
            {
                if (package.ProductId == productId)
                {
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Packages are appended and not cleared here, so clearing depends on RequestPackageList. A
        /// package is kept when it has no start date or its start is already in the past.
        /// </summary>
        void OnHotDealItemChanged(Hashtable previous, Hashtable changed)
        {
            if (changed.ContainsKey("shop_hotdeal"))
            {
                double curTime = TimeUtil.UnixTimeNow();
                ArrayList itemDatas = changed["shop_hotdeal"] as ArrayList;
                foreach (var itemData in itemDatas)
                {
                    Hashtable itemTable = itemData as Hashtable;
                    var package = new HotDealPackage(itemTable);
                    if (package.StartDate == 0 || package.StartDate < curTime)
                    {
                        hotDealPackages.Add(new HotDealPackage(itemTable));
                    }
                }
                
                
                // The order is: sold-out packages last; packages without expiry before expiring
                // ones; packages past their end after those still running; then ascending
                // SortOrder. For example, an unsold package with order 5 comes before a sold-out
                // package with order 1.
                hotDealPackages.Sort((HotDealPackage lh, HotDealPackage rh) =>
                {
                    if (lh.PurchableCount <= lh.PurchasedCount && rh.PurchableCount > rh.PurchasedCount)
                    {
                        return 1;
                    }

                    if (rh.PurchableCount <= rh.PurchasedCount && lh.PurchableCount > lh.PurchasedCount)
                    {
                        return -1;
                    }

                    if (lh.UseExpire == false && rh.UseExpire == true)
                    {
                        return -1;
                    }

                    if (lh.UseExpire == true && rh.UseExpire == false)
                    {
                        return 1;
                    }
                    
                    if (lh.EndDate < curTime && rh.EndDate > curTime)
                    {
                        return 1;
                    }
                    
                    if (lh.EndDate > curTime && rh.EndDate < curTime)
                    {
                        return -1;
                    }

                    if ((lh.SortOrder - rh.SortOrder) > 0)
                    {
                        return 1;
                    }
                    
                    if (lh.SortOrder == rh.SortOrder)
                    {
                        return 0;
                    }
                    
                    return -1;
                });

                // After a new list is built, modification-date listeners are told, so they can
                // call IsPackageModify again.
                if (OnUpdateModifyDate != null)
                {
                    OnUpdateModifyDate();
                }
            }
        }
    }
}
