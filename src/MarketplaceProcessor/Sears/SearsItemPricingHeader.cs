/*
 * Lists the column titles of a Sears item pricing sheet as static readonly strings, one per
 * column, for code that reads or writes that sheet by title.
 */
using System;

namespace SyteFen.MarketplaceProcessor.Sears {
    /// <summary>
    /// Titles contain spaces, colons and a # sign and are used exactly as written. No header row is
    /// built here, so the order of declaration sets no column order.
    /// </summary>
    static class SearsItemPricingHeader {
        public static readonly String ItemIdHeader = "Item ID";
        public static readonly String TitleHeader = "Title";
        public static readonly String MfgPartNoHeader = "Manufacturer Model #";
        public static readonly String SellerPortalItemIdHeader = "SellPo Item ID";
        public static readonly String StandardPriceHeader = "Standard Price";
        public static readonly String SalePriceHeader = "Sale Price";
        public static readonly String MsrpHeader = "MSRP";
        public static readonly String SaleStartDateHeader = "Sale Start Date";
        public static readonly String CompetitivenessHeader = "Competitiveness";
        public static readonly String LowestCompetitorPriceHeader = "Lowest Competitor Price";
        public static readonly String CompetitorShippingPriceHeader = "Competitor Shipping Price";
        public static readonly String PriceLastUpdatedHeader = "Price Last Updated";
        public static readonly String SaleEndDateHeader = "Sale End Date";
        public static readonly String PromoTextHeader = "Promotional Text";
        public static readonly String ShippingOverrideHeader = "Shipping Override";
        public static readonly String FreeShippingStartDateHeader = "Free Shipping Start Date";
        public static readonly String FreeShippingEndDateHeader = "Free Shipping End Date";
        public static readonly String FreeShippingPromoTextHeader = "Free Shipping Promotional Text";
        public static readonly String Swymax2DayFreeShippingHeader = "SYWMAX 2 Day Free Shipping";
        public static readonly String MapPriceIndicatorHeader = "MAP Price Indicator";
        /// <summary>
        /// Ground, 2 day and next day shipping costs each get their own column, separate from the
        /// single Shipping Override title.
        /// </summary>
        public static readonly String ShippingCostGroundHeader = "Shipping Cost: Ground";
        public static readonly String ShippingCost2DayHeader = "Shipping Cost: 2 day";
        public static readonly String ShippingCostNextDayHeader = "Shipping Cost: Next Day";

    }
}
