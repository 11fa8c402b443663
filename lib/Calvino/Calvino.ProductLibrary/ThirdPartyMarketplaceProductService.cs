using System;
using System.Linq;
using VaultDbModel;

namespace Calvino.ProductLibrary
{
    /// <summary>
    /// The marketplaces' view of the company's products.
    /// </summary>
    public class ThirdPartyMarketplaceProductService
    {
        private readonly int userId;

        public ThirdPartyMarketplaceProductService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Walmart's category for the listing: the marketplace's category for its product's Etilize category; null, with
        /// the reason, when there is none.
        /// </summary>
        public MarketplaceProductClassification GetWalmartMarketplaceClassification(int productListingId, int marketplaceId, int? productParentId, int? etilizeProductId,
            int? etilizeCategoryId, int sourceProductId, out string errorMessage)
        {
            return MarketplaceClassification("Walmart", productListingId, marketplaceId, etilizeCategoryId, out errorMessage);
        }

        /// <summary>
        /// Rakuten's category for the listing, found as Walmart's is.
        /// </summary>
        public MarketplaceProductClassification GetRakutenMarketplaceClassification(int productListingId, int marketplaceId, int? productParentId, int? etilizeProductId,
            int? etilizeCategoryId, int sourceProductId, out string errorMessage)
        {
            return MarketplaceClassification("Rakuten", productListingId, marketplaceId, etilizeCategoryId, out errorMessage);
        }

        private static MarketplaceProductClassification MarketplaceClassification(string marketplace, int productListingId, int marketplaceId, int? etilizeCategoryId, out string errorMessage)
        {
            using (var context = new VaultDbContext())
            {
                MarketplaceProductClassification classification = context.MarketplaceProductClassifications
                    .FirstOrDefault(c => c.MarketplaceId == marketplaceId && c.EtilizeCategoryId == etilizeCategoryId);
                errorMessage = classification == null ? "No " + marketplace + " category for product listing " + productListingId + " (Etilize category " + etilizeCategoryId + ")." : null;
                return classification;
            }
        }

        /// <summary>
        /// eBay's category for the listing, found as Walmart's is (debug gets the reason when there is none).
        /// </summary>
        public MarketplaceProductClassification GetEbayMarketplaceClassification(int productListingId, int marketplaceId, int? productParentId, int? etilizeProductId,
            int? etilizeCategoryId, int sourceProductId, ref string debug)
        {
            return GetTargetMarketplaceClassification(productListingId, marketplaceId, productParentId, etilizeProductId, etilizeCategoryId, sourceProductId, ref debug);
        }

        /// <summary>
        /// Target's item type for the listing, found as Walmart's category is.
        /// </summary>
        public MarketplaceProductClassification GetTargetMarketplaceClassification(int productListingId, int marketplaceId, int? productParentId, int? etilizeProductId,
            int? etilizeCategoryId, int? sourceProductId, ref string debug)
        {
            return GetWalmartMarketplaceClassification(productListingId, marketplaceId, productParentId, etilizeProductId, etilizeCategoryId, sourceProductId ?? 0, out debug);
        }

        /// <summary>
        /// The listing's Sears item (SSIN) on the sales channel, as Sears matched it.
        /// </summary>
        public void InsertUpdateSearsProductMarketplaceSku(int marketplaceId, int salesChannelId, int productListingId, string mfgPartNo, string ssin, int userId, out string errorMessage)
        {
            using (var context = new VaultDbContext())
            {
                ProductListingSalesChannel listing = context.ProductListingSalesChannels.FirstOrDefault(c => c.ProductListingId == productListingId && c.SalesChannelId == salesChannelId);
                errorMessage = listing == null ? "Product listing " + productListingId + " is not on the Sears sales channel." : null;
                if (listing == null)
                    return;
                listing.MarketplaceSku = ssin;
                listing.ModifyDate = DateTime.Now;
                listing.ModifyUser = userId;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// The listing's Sears category, as Sears' content matching gave it.
        /// </summary>
        public void InsertUpdateSearsProductListingClassification(int productListingSalesChannelId, int marketplaceId, string classificationCode, out string errorMessage)
        {
            using (var context = new VaultDbContext())
            {
                ProductListingSalesChannel listing = context.ProductListingSalesChannels.Find(productListingSalesChannelId);
                errorMessage = string.IsNullOrEmpty(classificationCode) ? "Sears gave no category for listing " + listing.ProductListingId + "." : null;
                if (errorMessage != null)
                    return;
                listing.MarketplaceClassificationCode = classificationCode;
                listing.ModifyDate = DateTime.Now;
                listing.ModifyUser = userId;
                context.SaveChanges();
            }
        }
    }
}
