// Stand-in for the Play Store billing binding: the store answers unpaid, as the game's own
// EditorMarketBinding does. Product queries succeed with nothing owned, and every purchase fails
// with MarketErrorCode.Unknown through onFailed.
public class PlayStoreMarketBinding : EditorMarketBinding
{
}
