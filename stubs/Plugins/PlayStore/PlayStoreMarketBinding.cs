// Stand-in for the Play Store billing binding: the store answers unpaid. Product queries succeed
// with nothing owned, and every purchase fails with MarketErrorCode.Unknown through onFailed,
// unless a test sets SucceedNextPurchase, which lets one purchase succeed.
using System;
using UnityEngine;

public class PlayStoreMarketBinding : MonoBehaviour, IMarketBinding
{
	/// <summary>
	/// Set only by tests: the next purchase calls onSucceed instead of onFailed, then this resets.
	/// </summary>
	public static bool SucceedNextPurchase;

	public void Init()
	{
	}

	public bool IsMarketAvailable()
	{
		return true;
	}

	public void RequestProductData(string[] identifiers, Action onSucceed, Action onFailed)
	{
		onSucceed();
	}

	public void PurchaseProduct(string indentifier, Action<MarketPurchasePhase> onPhasePassed, Action onSucceed, Action<MarketErrorCode> onFailed)
	{
		if (SucceedNextPurchase)
		{
			SucceedNextPurchase = false;
			onSucceed();
			return;
		}
		onFailed(MarketErrorCode.Unknown);
	}
}
