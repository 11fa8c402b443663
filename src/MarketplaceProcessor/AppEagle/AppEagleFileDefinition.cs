/*
 * Names the ten column headers of the AppEagle price/quantity update file as public static
 * strings. No delimiter or header-building property exists here, so callers choose the separator
 * and the column order. The values are uppercase with underscores and are emitted as written.
 */
namespace SyteFen.MarketplaceProcessor.AppEagle
{
	using Ionic.Zip;
	using Calvino.EnterpriseLibrary;
	using SyteFen.BLL;

	/// <summary>
	/// This class define the column headers of the price/quantity update file for AppEagle. 
	/// </summary>
	public static class AppEagleFileDefinition
    {
		public static string SkuHeader = "SKU";
        public static string InventoryHeader = "INVENTORY";
        public static string AppEagleMarketplaceIdHeader = "MARKETPLACE_ID";
        public static string CurrencyHeader = "CURRENCY";
        public static string MinPriceHeader = "MIN_PRICE";
        public static string MaxPriceHeader = "MAX_PRICE";
        public static string ManualPriceHeader = "MANUAL_PRICE";
        public static string MapPriceHeader = "MAP_PRICE";
        public static string ManagedHeader = "MANAGED";
		public static string AppEagleStrategyIdHeader = "STRATEGY_ID";		
    }
}
