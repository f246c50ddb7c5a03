/*
 * Checks two shop data parsers against theory rows, each built as a Hashtable of the server's
 * fields with numbers given as doubles. ProductInfo is checked for its price type and price text,
 * HotDealPackage for its expiry and sold-out state.
 */
using System.Collections;
using Telreto.FxR;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>The rules with branches of their own that the shop and hot deal jobs rest on.</summary>
	public class ShopRuleTests
	{
		[Theory]
		[InlineData("money", ShopStorage.PriceType.Money)]
		[InlineData("cash", ShopStorage.PriceType.Cash)]
		[InlineData("ticket", ShopStorage.PriceType.Money)]
		public void ProductInfo_TakesItsPriceTypeFromTheServersName(string priceType, ShopStorage.PriceType expected)
		{
			ShopStorage.ProductInfo product = new ShopStorage.ProductInfo(new Hashtable {
				{ "product_id", "p" }, { "award_type", "money" }, { "amount", 1.0 }, { "price_type", priceType }, { "price", 300.0 }, { "mod_date", 1.0 } });

			Assert.Equal(expected, product.PriceType);
			// A price of 300.0 is shown as "300", with no decimal part.
			Assert.Equal("300", product.PriceText);
			Assert.False(product.NeedMarketData);
		}

		[Theory]
		[InlineData(null, 0.0, false, false)]
		[InlineData(4102444800.0, 0.0, false, false)]
		[InlineData(1000000000.0, 0.0, true, false)]
		[InlineData(null, 1.0, false, true)]
		public void HotDealPackage_IsExpiredOnlyPastItsEndDateAndSoldOutAtItsLimit(object endDate, double purchased, bool expired, bool soldOut)
		{
			Hashtable data = new Hashtable {
				{ "product_id", "p" }, { "amount", 1.0 }, { "bonus_amount", 0.0 }, { "order", 1.0 }, { "purchased_count", purchased },
				{ "purchasable_count", 1.0 }, { "mod_date", 1.0 }, { "bonus_items", new ArrayList() } };
			// end_date is left out rather than set to null, so the first and last rows test a
			// package with no end date at all.
			if (endDate != null) data["end_date"] = endDate;
			HotDealPackage package = new HotDealPackage(data);

			Assert.Equal(expired, package.IsExpired());
			Assert.Equal(soldOut, package.IsSoldOut);
		}
	}
}
