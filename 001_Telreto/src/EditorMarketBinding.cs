/*
 * Stub market binding: it always reports the market as available, calls the success callback at
 * once for product data requests, and fails every purchase with MarketErrorCode.Unknown.
 */
using System;
using Telreto.FxR.Api;
using Telreto.FxR;


using UnityEngine;

public class EditorMarketBinding : MonoBehaviour, IMarketBinding {
	 
	public void Init ()
	{

	}
	
	public bool IsMarketAvailable()
	{
	    return true;
	}
	
	public void RequestProductData (string[] identifiers, Action onSucceed, Action onFailed)
	{
		onSucceed ();
	}

	public void PurchaseProduct (string indentifier, Action<MarketPurchasePhase> onPhasePassed, Action onSucceed, Action<MarketErrorCode> onFailed)
	{
		onFailed(MarketErrorCode.Unknown);
	}
}
