/// <summary>
/// Five purchase phases in declared order, int-backed from Preprocess (zero) to Postprocess (four).
/// </summary>
public enum MarketPurchasePhase : int
{
	Preprocess,
	Restore,
	Store,
	Api,
	Postprocess
}
