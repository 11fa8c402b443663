/*
 * Lists CMAX column names along with a tab FileDelimiter for joining them. All these members are
 * static, so reading them needs no instance from the empty constructor. CostHeader holds the
 * MinSellingPrice column name.
 */
namespace SyteFen.MarketplaceProcessor.CMAX
{
	using Ionic.Zip;
	using Calvino.EnterpriseLibrary;
	using SyteFen.BLL;

	public class CmaxFileDefinition
	{
        public CmaxFileDefinition()
		{
		}
		public static string SkuHeader = "SKU";
        public static string SellingVenueHeader = "SellingVenue";
        public static string UpcHeader = "UPC";
        public static string AsinHeader = "ASIN";
        public static string CostHeader = "MinSellingPrice";
        public static string MaxPriceHeader = "MaxSellingPrice";
        public static string MapHeader = "MAP";
        public static string RepricingModelIdHeader = "RepricingModelId";
        public static string QuantityHeader = "Quantity";
        public static string FileDelimiter = "\t";
    }
}
