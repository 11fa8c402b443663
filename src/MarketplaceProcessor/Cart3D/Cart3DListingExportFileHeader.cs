/*
 * Holds each column header of the product import file as a static read-only string field, one
 * field per column, with no methods or other state. Code that writes the file refers to these
 * fields rather than spelling the header text itself. Because the fields are static readonly and
 * not const, they are set once when the class is first used and cannot appear in switch case
 * labels or attribute arguments.
 */
namespace SyteFen
{
    /// <summary>
    /// The column headers of the web store's (3dCart) product import files that Cart3DListingUpdates writes.
    /// </summary>
    static class Cart3DListingExportFileHeader
    {
        #region Headers
        /// <summary>
        /// The listing id is written under the plain header "id".
        /// </summary>
        public readonly static string ProductListingIdHeader = "id";
        /// <summary>
        /// The product title goes under "name", while the page title below uses the separate
        /// "title" header.
        /// </summary>
        public readonly static string ProductTitleHeader = "name";
        public readonly static string CategoriesHeader = "categories";
        public readonly static string MfgPartNoHeader = "mfgid";
        public readonly static string MfgNameHeader = "manufacturer";
        /// <summary>
        /// Three price columns are kept apart: the list price under "price", the MSRP under
        /// "retailprice" and the sales price under "saleprice".
        /// </summary>
        public readonly static string ListPriceHeader = "price";
        public readonly static string MsrpHeader = "retailprice";
        public readonly static string SalesPriceHeader = "saleprice";
        public readonly static string OnSaleHeader = "onsale";
        public readonly static string StockQtyHeader = "stock";
        public readonly static string WeightHeader = "weight";
        public readonly static string WidthHeader = "width";
        public readonly static string HeightHeader = "height";
        public readonly static string DepthHeader = "depth";
        public readonly static string ShortDescriptionHeader = "description";
        public readonly static string ProductOverviewHeader = "extended_description";
        /// <summary>
        /// The extra_field_N headers are known only by their number, so changing a number moves
        /// that data into a different column of the file.
        /// </summary>
        public readonly static string AboutTheBrandHeader = "extra_field_2";
        public readonly static string ProductDetailedSpecsHeader = "extra_field_6";
        public readonly static string ThumbnailUrlHeader = "thumbnail";
        public readonly static string PrimaryImageUrlHeader = "image1";
        public readonly static string PrimaryImageCaptionHeader = "imagecaption1";
        public readonly static string FreeShippingHeader = "free_shipping";
        /// <summary>
        /// The UPC value is written under the "gtin" header.
        /// </summary>
        public readonly static string UpcHeader = "gtin";
        public readonly static string ProductTypeHeader = "extra_field_13";
        public readonly static string RewardRedeemPointsHeader = "reward_redeem";
        public readonly static string PriceDisplayTextHeader = "displaytext";
        /// <summary>
        /// This field has no "Header" suffix, but like its neighbours it holds a header string.
        /// </summary>
        public readonly static string SearchSpringCategoryNavigation = "extra_field_7";
        public readonly static string SearchSpringFilterHeader = "extra_field_8";
        public readonly static string HideProductHeader = "hide";
        public readonly static string ProductNotForSaleHeader = "notforsale";
        public readonly static string ShowOutOfStockHeader = "show_out_stock";
        public readonly static string TestFreaksReviewHeader = "extra_field_12";
        public readonly static string MetaTitleHeader = "title";
        public readonly static string MetaFileNameHeader = "customfilename";
        public readonly static string MetaDescriptionHeader = "metatags";
        #endregion
    }
}
