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
            using (var context = new VaultDbContext())
            {
                MarketplaceProductClassification classification = context.MarketplaceProductClassifications
                    .FirstOrDefault(c => c.MarketplaceId == marketplaceId && c.EtilizeCategoryId == etilizeCategoryId);
                errorMessage = classification == null ? "No Walmart category for product listing " + productListingId + " (Etilize category " + etilizeCategoryId + ")." : null;
                return classification;
            }
        }
    }
}

namespace Calvino.ProductLibrary
{
    /// <summary>
    /// What a marketplace listing is built for: its price and stock only, or the whole product.
    /// </summary>
    public enum ProductListingTypeEnum
    {
        QtyAndPrice,
        Product
    }
}
