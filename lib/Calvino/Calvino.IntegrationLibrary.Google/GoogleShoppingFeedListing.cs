/*
 * Turns a listing's shopping-feed record into the values of one Google Shopping feed row, and
 * names the feed's columns. The constructor reads the listing's sales channel and loads its
 * catalog product through ProductListingShoppingFeedRepository. It fills the row's fields and sets
 * Initialized only when the product exists, the feed record has a link and the list price is above
 * zero. Otherwise only ProductListingId is set and every other field stays null. Each name in
 * GoogleShoppingFeedHeader goes with the listing property whose name it carries before "Header".
 */
using System.Globalization;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace Calvino.IntegrationLibrary.Google
{
    /// <summary>
    /// A listing as a row of the Google Shopping feed: its catalog product's title, description, brand, GTIN and part
    /// number, the feed row's category, product type, page and image, and the sales channel's price and stock. It is
    /// initialized when the listing has a product, a page and a price.
    /// </summary>
    public class GoogleShoppingFeedListing
    {
        /// <summary>
        /// Set last in the constructor, so it is true only after every field the constructor fills
        /// has been filled.
        /// </summary>
        public bool Initialized { get; private set; }
        public int ProductListingId { get; private set; }
        public string ProductTitle { get; private set; }
        public string Description { get; private set; }
        public string GoogleProductCategory { get; private set; }
        public string GoogleProductType { get; private set; }
        public string Link { get; private set; }
        public string ImageLink { get; private set; }
        public string Condition { get; private set; }
        public string Availability { get; private set; }
        public string Price { get; private set; }
        /// <summary>
        /// SalePrice, ShippingLabel, the Adwords fields, the custom labels, ExcludedDestination and
        /// ExpirationDate have private setters, and the constructor never assigns them, so they are
        /// always null.
        /// </summary>
        public string SalePrice { get; private set; }
        public string Brand { get; private set; }
        public string Gtin { get; private set; }
        public string MfgPartNo { get; private set; }
        public string ShippingWeight { get; private set; }
        public string ShippingLabel { get; private set; }
        public string AdwordsGrouping { get; private set; }
        public string AdwordsLabels { get; private set; }
        public string AdwordsRedirect { get; private set; }
        public string CustomLabel0 { get; private set; }
        public string CustomLabel1 { get; private set; }
        public string CustomLabel2 { get; private set; }
        public string CustomLabel3 { get; private set; }
        public string CustomLabel4 { get; private set; }
        public string ExcludedDestination { get; private set; }
        public string ExpirationDate { get; private set; }

        public GoogleShoppingFeedListing(ProductListingShoppingFeed shoppingListing)
        {
            var listing = shoppingListing.ProductListingSalesChannel;
            ProductListingId = listing.ProductListingId;
            spGetShoppingFeedProduct_Result product;
            // The repository is disposed as soon as the product is read, before any of the
            // early-return checks.
            using (var repository = new ProductListingShoppingFeedRepository())
            {
                product = repository.GetShoppingFeedProduct(listing.ProductListingId);
            }
            // A missing product, a null or empty link, or a list price of zero or less returns
            // before any field but ProductListingId is set, so a price of 0.00 never reaches the
            // row.
            if (product == null || string.IsNullOrEmpty(shoppingListing.Link) || listing.ListPrice <= 0)
                return;

            // Manufacturer name and description are joined by one space: "Acme" and "Hose Clamp"
            // give "Acme Hose Clamp". A null part becomes an empty string under string
            // concatenation.
            ProductTitle = product.MfgName + " " + product.Description;
            Description = product.Description;
            GoogleProductCategory = shoppingListing.GoogleProductCategory;
            GoogleProductType = shoppingListing.GoogleProductType;
            Link = shoppingListing.Link;
            ImageLink = shoppingListing.ImageLink;
            Condition = "new";
            // Any quantity of zero or below, a negative count included, reads as "out of stock".
            Availability = listing.Quantity > 0 ? "in stock" : "out of stock";
            // The invariant culture keeps the dot as the decimal separator on any machine. A list
            // price of 19.5 gives "19.50 USD".
            Price = listing.ListPrice.ToString("0.00", CultureInfo.InvariantCulture) + " USD";
            Brand = product.MfgName;
            Gtin = product.Upc;
            MfgPartNo = product.MfgPartNo;
            // A product without a carrier weight leaves the column null. A weight of 2.4 gives
            // "2.40 lb".
            ShippingWeight = product.CarrierShipWeight.HasValue ? product.CarrierShipWeight.Value.ToString("0.00", CultureInfo.InvariantCulture) + " lb" : null;
            Initialized = true;
        }
    }

    /// <summary>
    /// The Google Shopping feed's column names.
    /// </summary>
    public static class GoogleShoppingFeedHeader
    {
        /// <summary>
        /// The id column carries ProductListingId, the one value set even on an uninitialized
        /// listing.
        /// </summary>
        public static string ProductListingIdHeader = "id";
        public static string ProductTitleHeader = "title";
        public static string DescriptionHeader = "description";
        public static string GoogleProductCategoryHeader = "google product category";
        public static string GoogleProductTypeHeader = "product type";
        public static string LinkHeader = "link";
        public static string ImageLinkHeader = "image link";
        public static string ConditionHeader = "condition";
        public static string AvailabilityHeader = "availability";
        public static string PriceHeader = "price";
        public static string SalePriceHeader = "sale price";
        public static string BrandHeader = "brand";
        public static string GtinHeader = "gtin";
        public static string MfgPartNoHeader = "mpn";
        public static string ShippingWeightHeader = "shipping weight";
        public static string ShippingLabelHeader = "shipping label";
        public static string AdwordsGroupingHeader = "adwords grouping";
        public static string AdwordsLabelsHeader = "adwords labels";
        public static string AdwordsRedirectHeader = "adwords redirect";
        public static string CustomLabel0Header = "custom label 0";
        public static string CustomLabel1Header = "custom label 1";
        public static string CustomLabel2Header = "custom label 2";
        public static string CustomLabel3Header = "custom label 3";
        public static string CustomLabel4Header = "custom label 4";
        public static string ExcludedDestinationHeader = "excluded destination";
        public static string ExpirationDateHeader = "expiration date";
    }
}
