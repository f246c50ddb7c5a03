/*
 * Hot deal failure reasons; NotFindPackage is zero, so it is also the default.
 */
namespace Telreto.FxR
{
    public enum HotDealErrorCode
    {
        NotFindPackage,
        SoldOut,
        Expired,
        MarketError,
        Unknown,
    }
}
