/*
 * Persists a purchase's product id and receipt as two FxRPlayerPrefs strings, passing true as the
 * extra flag on each read and write. The parameterless constructor loads each key that exists and
 * passes CheckDecrytableAndDestroyIfCorrupted. The Hashtable constructor takes "product_id" and
 * "receipt_data" and saves both. GetCache rebuilds that two-key Hashtable, and the static
 * RemoveCache deletes both stored keys.
 */
using System.Collections;
using Telreto.FxR.Util;

namespace Telreto.FxR.Cache
{
	public class iOSPurchaseCache
	{
		private const string PRODUCT_LOCAL_ID_CACHE_KEY = "iOSPurchaseCache.product_local_id";
		private const string RECEIPT_CACHE_KEY = "iOSPurchaseCache.receipt";

		private bool isInited;
		private string product_local_id;
		private string receipt;

		public iOSPurchaseCache()
		{
			this.Init();
		}

		/// <summary>
		/// caching must be non-null because its indexer is used directly. A non-string value
		/// becomes null via as, and SaveStatus still writes both fields.
		/// </summary>
		public iOSPurchaseCache(Hashtable caching)
		{
			if (caching["product_id"] != null)
				this.product_local_id = caching["product_id"] as string;

			if (caching["receipt_data"] != null)
				this.receipt = caching["receipt_data"] as string;

			this.SaveStatus();
		}

		private void Init()
		{
			if (this.isInited)
			{
				return;
			}

			this.isInited = true;

			// Each key is checked on its own, so one field can load while the other stays null.
			if (FxRPlayerPrefs.HasKey (iOSPurchaseCache.PRODUCT_LOCAL_ID_CACHE_KEY) && FxRPlayerPrefs.CheckDecrytableAndDestroyIfCorrupted (iOSPurchaseCache.PRODUCT_LOCAL_ID_CACHE_KEY))
				this.product_local_id = FxRPlayerPrefs.GetString(iOSPurchaseCache.PRODUCT_LOCAL_ID_CACHE_KEY, true);
			if (FxRPlayerPrefs.HasKey (iOSPurchaseCache.RECEIPT_CACHE_KEY) && FxRPlayerPrefs.CheckDecrytableAndDestroyIfCorrupted (iOSPurchaseCache.RECEIPT_CACHE_KEY))
				this.receipt = FxRPlayerPrefs.GetString(iOSPurchaseCache.RECEIPT_CACHE_KEY, true);

		}

		private void SaveStatus()
		{
			FxRPlayerPrefs.SetString(iOSPurchaseCache.PRODUCT_LOCAL_ID_CACHE_KEY, this.product_local_id, true);
			FxRPlayerPrefs.SetString(iOSPurchaseCache.RECEIPT_CACHE_KEY, this.receipt, true);
		}

		// **********************************
		// 
		// キャッシュを Hashtable に変換して取得する
		// 
		// **********************************
		public Hashtable GetCache()
		{
			// Only the product id key is tested; the receipt is returned as held, which may be
			// null.
			if (FxRPlayerPrefs.HasKey (iOSPurchaseCache.PRODUCT_LOCAL_ID_CACHE_KEY)) {
				Hashtable hashtable = new Hashtable();
				hashtable.Add("product_id", this.product_local_id);
				hashtable.Add("receipt_data", this.receipt);
				return hashtable;
			}
			else {
				return null;
			}
		}

		// **********************************
		// 
		// 削除する
		// 
		// **********************************
		public static void RemoveCache()
		{
			if (FxRPlayerPrefs.HasKey (iOSPurchaseCache.PRODUCT_LOCAL_ID_CACHE_KEY))
				FxRPlayerPrefs.DeleteKey(iOSPurchaseCache.PRODUCT_LOCAL_ID_CACHE_KEY);
			if (FxRPlayerPrefs.HasKey (iOSPurchaseCache.RECEIPT_CACHE_KEY))
				FxRPlayerPrefs.DeleteKey(iOSPurchaseCache.RECEIPT_CACHE_KEY);
		}
	}
}
