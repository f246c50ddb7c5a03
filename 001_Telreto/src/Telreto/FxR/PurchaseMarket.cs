/*
 * Four purchase markets, iOS through TEST, numbered zero to three.
 */
namespace Telreto.FxR
{
	public enum PurchaseMarket
	{
		iOS,
		PLAYSTORE,
		SK,
		TEST
	}
}
