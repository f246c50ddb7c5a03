// Stand-in for the Play Store billing binding: the store answers unpaid. Product queries succeed
// with nothing owned, and every purchase fails with MarketErrorCode.Unknown through onFailed.
using System;
using UnityEngine;

public class PlayStoreMarketBinding : MonoBehaviour, IMarketBinding
{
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
		onFailed(MarketErrorCode.Unknown);
	}
}
