/*
 * Scene singleton that forwards market calls to a binding component. Instance looks up the
 * GameObject named LookupName once and caches the result, even when that result is null. Start
 * renames its own object to that name and keeps it across scene loads. It then takes the
 * PlayStoreMarketBinding on the same object and calls its Init. The forwarding methods use that
 * binding, so they depend on Start having run first.
 */
using UnityEngine;
using System;
using Telreto.FxR;

public class MarketManager : MonoBehaviour
{
	protected static string LookupName = "MarketManager";
	private static bool _didFindBefore = false;
	private static MarketManager _instance;

    public static MarketManager Instance
    {
	    get
	    {
			if (_instance == null && !_didFindBefore) {
			    _instance = GameObject.Find(LookupName)?.GetComponent<MarketManager>();
                if (_instance == null) {
                    Debug.Log("Couldn't find GameObject: " + LookupName);
                }
				// This is set even when the lookup failed, so later accesses return null without
				// searching the scene again.
				_didFindBefore = true;

				return _instance;
			}

			return _instance;
	    }
    }

    
    private IMarketBinding _marketBinding = null;
    
	void Start ()
	{	
		gameObject.name = LookupName;
		DontDestroyOnLoad(gameObject);
		
		_marketBinding = MakeMarketBinding();
		_marketBinding.Init ();
	}

    
    public bool IsMarketAvailable()
    {
		return _marketBinding.IsMarketAvailable();
    }
	
	public void RequestProductData(string[] identifiers, Action OnSucceed, Action OnFailed)
	{
		_marketBinding.RequestProductData (identifiers, OnSucceed, OnFailed);
	}
	
	public void PurchaseProduct(string indentifier, Action<MarketPurchasePhase> OnPhasePassed, Action OnSucceed,
                                Action<MarketErrorCode> OnFailed)
	{
		_marketBinding.PurchaseProduct (indentifier, OnPhasePassed, OnSucceed, OnFailed);
	}
	
	private IMarketBinding MakeMarketBinding()
	{
        return GetComponent<PlayStoreMarketBinding>();
	}
}
