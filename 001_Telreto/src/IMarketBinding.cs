/*
 * Declares a store binding whose product queries and purchases report their results through
 * callbacks.
 */
using System;

public interface IMarketBinding
{
    void Init();
    bool IsMarketAvailable();
    void RequestProductData(string[] identifiers, Action onSucceed, Action onFailed);
    void PurchaseProduct(string indentifier, Action<MarketPurchasePhase> onPhasePassed, Action onSucceed, Action<MarketErrorCode> onFailed);
}
