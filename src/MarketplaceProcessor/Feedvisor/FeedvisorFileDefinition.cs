/*
 * Names the thirteen Feedvisor column headers as public static strings, with no delimiter or
 * column order defined here. Markers in parentheses such as "($)", "(%)" and "(0/1)" are part of
 * the header text itself. Any lookup must therefore match them exactly, spaces and punctuation
 * included.
 */
namespace SyteFen.MarketplaceProcessor.Feedvisor
{
	using Ionic.Zip;
	using Calvino.EnterpriseLibrary;
	using SyteFen.BLL;

	/// <summary>
	/// This class define the column headers of the price/quantity update file for Feedvisor. 
	/// </summary>
	public static class FeedvisorFileDefinition
    {
	public static string SkuHeader = "SKU";
        public static string AmazonSellerSkuHeader = "Amazon Seller SKU";
        public static string AsinHeader = "ASIN";
        public static string CostHeader = "Cost ($)";
        public static string AmazonFeeHeader = "Amazon Fee (%)";
        public static string ShippingCostHeader = "Shipping Cost ($)";
        public static string FloorPriceHeader = "Floor Price";
        public static string CeilingPriceHeader = "Ceiling Price";
        public static string RepriceHeader = "Reprice (0/1)";
        public static string BuyBoxShareHeader = "Buy Box Share";
        public static string AvailableQuantityHeader = "Available Quantity";
        public static string ListedPriceOnAmazonHeader = "Listed Price on Amazon";
        public static string ShippingPriceOnAmazonHeader = "Shipping Price on Amazon"; 
    }
}
