/*
 * Builds flat records of BuyCALVINO store listings from the Vault database.
 * BuyCalvinoProductService looks up the marketplace category of an Etilize category. Cart3DListing
 * and GoogleFeedProduct each fill all their properties in the constructor from a
 * ProductListingSalesChannel and its SearchSpringProduct, report problems through an out error
 * list, and set Initialized only after the SearchSpring product was found. Cart3DListing also
 * reads the catalog product and the Etilize descriptions and attributes through SetProductDetails,
 * opening a separate context or repository for each step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace Calvino.ProductLibrary.BuyCALVINO
{
    /// <summary>
    /// The company's web store (BuyCALVINO) view of its products.
    /// </summary>
    public class BuyCalvinoProductService
    {
        private readonly int userId;

        public BuyCalvinoProductService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// The store's category for the listing: the marketplace's category for its product's Etilize category; null, with
        /// the reason, when there is none.
        /// </summary>
        public MarketplaceProductClassification GetBuyCalvinoMarketplaceClassification(int productListingId, int sourceProductId, int marketplaceId, int? productParentId,
            int? etilizeProductId, int? etilizeCategoryId, out string error)
        {
            using (var context = new VaultDbContext())
            {
                // The match is on marketplace and Etilize category only. With several matches,
                // which one comes back is not fixed, because the query has no ordering.
                var classification = context.MarketplaceProductClassifications.FirstOrDefault(c => c.MarketplaceId == marketplaceId && c.EtilizeCategoryId == etilizeCategoryId);
                // The error is null exactly when a classification was found, so callers may test
                // either value.
                error = classification == null ? "No BuyCALVINO category for product listing " + productListingId + " (Etilize category " + etilizeCategoryId + ")." : null;
                return classification;
            }
        }
    }

    /// <summary>
    /// A listing of the web store as the store takes it, from the sales channel's listing (price, stock), its
    /// SearchSpring product (the content the site shows) and its product's dimensions and Etilize content. Initialized
    /// is false, with the errors, when it has no SearchSpring product.
    /// </summary>
    public class Cart3DListing
    {
        /// <summary>
        /// The SearchSpring product is read in a short context that is disposed before any value is
        /// copied.
        /// </summary>
        public Cart3DListing(ProductListingSalesChannel listing, ProductListingTypeEnum type, int userId, DateTime runDate, out List<string> errors)
        {
            errors = new List<string>();
            SearchSpringProduct product;
            using (var context = new VaultDbContext())
            {
                product = context.SearchSpringProducts.FirstOrDefault(p => p.ProductListingSalesChannelId == listing.ProductListingSalesChannelId);
            }
            // Returning here leaves every property at its default and Initialized false.
            if (product == null)
            {
                errors.Add("ProductListingId " + listing.ProductListingId + " has no SearchSpring product.");
                return;
            }

            ProductListingId = listing.ProductListingId;
            Cart3dCatalogId = product.CatalogId;
            ListPrice = listing.ListPrice;
            Msrp = listing.Msrp;
            SalePrice = product.SalePrice;
            OnSale = product.OnSale;
            Quantity = listing.Quantity;
            HideProduct = product.HideProduct;
            // A NotForSale with no value counts as for sale.
            ProductNotForSale = product.NotForSale ?? false;
            RewardRedeemPoints = product.RedeemPoints;
            PriceDisplayText = product.PriceDisplayText;
            AllowBackOrders = listing.AllowBackOrders;
            // Only Product listings get titles, content, images, meta fields and filters; other
            // types keep only price, stock and flags.
            if (type == ProductListingTypeEnum.Product)
            {
                ProductTitle = product.ProductName;
                Categories = product.Categories;
                MfgPartNo = product.MfgPartNo;
                MfgName = product.MfgName;
                ShipWeight = product.ShippingWeight;
                ShortDescription = product.ShortDescription;
                ThumbnailUrl = product.ThumbnailImageUrl;
                PrimaryImageUrl = product.ImageUrl;
                PrimaryImageCaption = product.ProductName;
                FreeShipping = product.FreeShipping;
                Upc = product.Upc;
                ProductType = product.ProductType;
                SearchSpringCategoryNavigation = product.DepartmentHierarchy;
                MetaTitle = product.ProductName;
                // For "Wireless Mouse (Black) 2.4GHz" the lowercased name becomes
                // "wireless-mouse-black-2-4ghz". Each run of other characters, accented letters
                // included, turns into one hyphen, and hyphens at the ends are trimmed.
                MetaFileName = product.ProductName == null ? null : Regex.Replace(product.ProductName.ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
                MetaDescription = product.ShortDescription;
                // The brand falls back to the manufacturer's name.
                AboutTheBrand = product.BrandName ?? product.MfgName;
                // Filters without a value are dropped, and the rest are joined by '|' in this
                // fixed order, as in "Brand: X|Color: Black".
                SearchSpringFilters = string.Join("|", new[]
                {
                    Filter("Brand", product.BrandName), Filter("Review Rating", product.ReviewRating), Filter("Review Count", product.ReviewCount),
                    Filter("Cable Length", product.CableLength), Filter("Cable Type", product.CableType), Filter("Color", product.Color),
                    Filter("Hard Drive Size", product.HardDriveSize), Filter("Memory Size", product.MemorySize), Filter("Operating System", product.OperatingSystem),
                    Filter("Print Color", product.PrintColor), Filter("Processor Core", product.ProcessorCore), Filter("Processor Manufacturer", product.ProcessorMfg),
                    Filter("Processor Supported", product.ProcessorSupported), Filter("Processor Type", product.ProcessorType), Filter("Product Model", product.ProductModel),
                    Filter("Screen Size", product.ScreenSize)
                }.Where(f => f != null));
                // The details are filled before the check below, which reads the MfgName and
                // category set above.
                SetProductDetails(listing.ProductListingId);
                // This error does not stop Initialized from becoming true, so a caller can get an
                // initialized listing together with an error.
                if (string.IsNullOrEmpty(MfgName) || string.IsNullOrEmpty(SearchSpringCategoryNavigation))
                    errors.Add("ProductListingId " + listing.ProductListingId + " has no manufacturer or category.");
            }
            Initialized = true;
        }

        /// <summary>
        /// "Name: value" of a SearchSpring filter, as the store's filters hold it; null when it has no value.
        /// </summary>
        private static string Filter(string name, object value)
        {
            // Convert.ToString gives an empty string for null and formats numbers with the
            // invariant culture, so 4.5 is "4.5" on any machine. Empty text yields null so the
            // caller can drop the filter.
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(text) ? null : name + ": " + text;
        }

        /// <summary>
        /// The dimensions of the listing's product (its carrier's package: width, height, and length as depth), its
        /// Etilize detailed description as the overview, and its Etilize attributes, under their headers, as the specs.
        /// </summary>
        private void SetProductDetails(int productListingId)
        {
            ProductListing productListing;
            Product catalogProduct;
            // Both rows are read in one context, which is closed before the Etilize repository is
            // opened.
            using (var context = new VaultDbContext())
            {
                productListing = context.ProductListings.Find(productListingId);
                catalogProduct = productListing == null || productListing.SourceProductId == null ? null : context.Products.Find(productListing.SourceProductId);
            }
            // Without a catalog product, the dimensions stay null.
            if (catalogProduct != null)
            {
                Width = Convert.ToString(catalogProduct.CarrierWidth, CultureInfo.InvariantCulture);
                Height = Convert.ToString(catalogProduct.CarrierHeight, CultureInfo.InvariantCulture);
                Depth = Convert.ToString(catalogProduct.CarrierLength, CultureInfo.InvariantCulture);
            }
            // Without an Etilize product id, the overview and specs stay null.
            if (productListing == null || productListing.EtilizeProductId == null)
                return;
            using (var repository = new EtilizeRepository())
            {
                // The first description of type "Detailed" is used, in the order the repository
                // returns them.
                ProductOverview = repository.AllEtilizeProductDescriptionsById(productListing.EtilizeProductId.Value)
                    .Where(d => d.typedescription == "Detailed").Select(d => d.description).FirstOrDefault();
                var specs = new StringBuilder();
                // A missing Etilize category is passed as 0.
                foreach (var header in repository.AllEtilizeBasicProductAttributesById(productListing.EtilizeProductId.Value, productListing.EtilizeCategoryId ?? 0)
                    .GroupBy(a => a.headername))
                {
                    // Each header becomes a bold title followed by a list, so header General with
                    // Color Black gives "<b>General</b><ul><li>Color: Black</li></ul>".
                    specs.Append("<b>" + header.Key + "</b><ul>" + string.Concat(header.Select(a => "<li>" + a.attributename + ": " + a.displayvalue + "</li>")) + "</ul>");
                }
                // With no attributes, the specs are null rather than an empty string.
                ProductDetailedSpecs = specs.Length == 0 ? null : specs.ToString();
            }
        }

        /// <summary>
        /// True only once the constructor found the SearchSpring product and filled the properties.
        /// </summary>
        public bool Initialized { get; set; }
        public int ProductListingId { get; set; }
        public int? Cart3dCatalogId { get; set; }
        public string ProductTitle { get; set; }
        public string Categories { get; set; }
        public string MfgPartNo { get; set; }
        public string MfgName { get; set; }
        public decimal ListPrice { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? SalePrice { get; set; }
        public bool OnSale { get; set; }
        public int Quantity { get; set; }
        public decimal? ShipWeight { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string Depth { get; set; }
        public string ShortDescription { get; set; }
        public string ProductOverview { get; set; }
        public string AboutTheBrand { get; set; }
        public string ProductDetailedSpecs { get; set; }
        public string ThumbnailUrl { get; set; }
        public string PrimaryImageUrl { get; set; }
        public string PrimaryImageCaption { get; set; }
        public bool FreeShipping { get; set; }
        public string Upc { get; set; }
        public string ProductType { get; set; }
        public int? RewardRedeemPoints { get; set; }
        public string PriceDisplayText { get; set; }
        public string SearchSpringCategoryNavigation { get; set; }
        public string SearchSpringFilters { get; set; }
        public bool HideProduct { get; set; }
        public bool ProductNotForSale { get; set; }
        public bool AllowBackOrders { get; set; }
        public string MetaTitle { get; set; }
        public string MetaFileName { get; set; }
        public string MetaDescription { get; set; }
    }

    /// <summary>
    /// A listing of the web store as Google Shopping's feed takes it, from the sales channel's listing and its SearchSpring
    /// product; Active while the listing is active and shown.
    /// </summary>
    public class GoogleFeedProduct
    {
        public GoogleFeedProduct(int productListingSalesChannelId, DateTime runDate, int userId, out List<string> errors)
        {
            errors = new List<string>();
            using (var context = new VaultDbContext())
            {
                // Both rows are read in one context by the same sales-channel listing id. If
                // either is missing, nothing is filled and Initialized stays false.
                var product = context.SearchSpringProducts.FirstOrDefault(p => p.ProductListingSalesChannelId == productListingSalesChannelId);
                var listing = context.ProductListingSalesChannels.FirstOrDefault(l => l.ProductListingSalesChannelId == productListingSalesChannelId);
                if (product == null || listing == null)
                {
                    errors.Add("ProductListingSalesChannelId " + productListingSalesChannelId + " has no SearchSpring product.");
                    return;
                }
                ProductListingSalesChannelId = productListingSalesChannelId;
                ProductListingId = listing.ProductListingId;
                // A listing is active for the feed only if it is active and its SearchSpring
                // product is not hidden.
                Active = listing.Active && !product.HideProduct;
                Title = product.ProductName;
                Description = product.ShortDescription;
                BuyCalvinoCategory = product.DepartmentHierarchy;
                ProductUrl = product.ProductUrl;
                ImageUrl = product.ImageUrl;
                Condition = "new";
                // A quantity of zero or less reads as out of stock.
                Availability = listing.Quantity > 0 ? "in stock" : "out of stock";
                Price = listing.ListPrice;
                // The sale price is sent only while the product is on sale.
                SalePrice = product.OnSale ? product.SalePrice : null;
                Upc = product.Upc;
                MfgPartNo = product.MfgPartNo;
                // Brand here is the manufacturer's name, not the SearchSpring BrandName that
                // Cart3DListing prefers.
                Brand = product.MfgName;
                Color = product.Color;
                ShippingWeight = product.ShippingWeight;
                Initialized = true;
            }
        }

        public bool Initialized { get; set; }
        public bool Active { get; set; }
        public int ProductListingSalesChannelId { get; set; }
        public int ProductListingId { get; set; }
        public int? GoogleCategoryId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string BuyCalvinoCategory { get; set; }
        public string ProductUrl { get; set; }
        public string ImageUrl { get; set; }
        public string Condition { get; set; }
        public string Availability { get; set; }
        public decimal Price { get; set; }
        public decimal? SalePrice { get; set; }
        public string Upc { get; set; }
        public string MfgPartNo { get; set; }
        public string Brand { get; set; }
        public string Color { get; set; }
        public string Gender { get; set; }
        public string AgeGroup { get; set; }
        public decimal? ShippingWeight { get; set; }
    }
}
