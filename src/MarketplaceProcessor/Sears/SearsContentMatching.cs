/*
 * Holds fixed text for Sears item content as static read-only strings: a set of column header
 * labels grouped under Headers, plus a comma-separated list of two-letter region codes and an
 * order prep time kept as the string "48". The class is static and has no methods, so every value
 * is set once when the type initializes and is read directly by name.
 */
using System.IO;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Models;
using SyteFen.Properties;
using VaultDbModel;
using SyteFen.BLL;


namespace SyteFen.MarketplaceProcessor.Sears
{
    static class SearsContentMatching
    {
        #region Headers
        /// <summary>
        /// Each header value is the full label text with its qualifiers, so text such as "(strongly
        /// desired)" or "(FBM only)" is part of the string, and any exact comparison against it
        /// must carry the same text.
        /// </summary>
        public readonly static string ItemIdHeader = "Item ID";
        public readonly static string UpcHeader = "UPC/EAN/GTIN (strongly desired)";
        public readonly static string SearsPartNoHeader = "SHC Item Content ID (Sears SSIN)";
        public readonly static string PackageQtyHeader = "Package Qty";
        public readonly static string TaxCodeHeader = "Tax Code";
        public readonly static string MfgPartNoHeader = "Manufacturer Model #";
        public readonly static string BrandNameHeader = "Brand Name";
        public readonly static string ContentItemDisplayPathHeader = "Content Item Display Path";
        public readonly static string UrlHeader = "URL";
        public readonly static string PriceHeader = "Price";
        public readonly static string SalesPriceHeader = "Sale Price";
        public readonly static string SaleStartDateHeader = "Sale Start Date";
        public readonly static string SaleEndDateHeader = "Sale End Date";
        public readonly static string MsrpHeader = "Msrp";
        public readonly static string MapPriceIndicatorHeader = "MAP Price Indicator";
        public readonly static string ShippingCostGroundHeader = "Shipping Cost: Ground";
        public readonly static string ShippingCost2DayHeader = "Shipping Cost: 2 day";
        public readonly static string ShippingCostNextDayHeader = "Shipping Cost: Next Day";
        public readonly static string ShippingRestrictionsHeader = "Shipping Restrictions";
        public readonly static string ConditionHeader = "Condition";
        public readonly static string ConditionNotesHeader = "Condition Notes";
        public readonly static string ConditionImageUrlHeader = "Condition Specific Image URL";
        public readonly static string InventoryQtyHeader = "Inventory Qty (FBM only)";
        public readonly static string OrderPrepTimeHeader = "Order Prep Time";
        public readonly static string FbsItemHeader = "FBS Item";
        public readonly static string PackingSlipHeader = "Packing Slip Description";
        public readonly static string CostHeader = "Cost";
        public readonly static string AerosolHeader = "Aerosol";
        public readonly static string ChemicalHeader = "Chemical";
        public readonly static string BatteriesHeader = "Batteries";
        public readonly static string PesticideHeader = "Pesticide";
        #endregion 

        /// <summary>
        /// Ten codes separated by commas with no spaces, so splitting on ',' yields the codes with
        /// no trimming needed.
        /// </summary>
        public readonly static string ShippingRestrictions = "AA,AE,AK,AP,AS,GU,HI,MP,PW,VI";

        /// <summary>
        /// Kept as a string, not a number, so it can be written out as text as it stands.
        /// </summary>
        public readonly static string OrderPrepTime = "48";
    }
}
