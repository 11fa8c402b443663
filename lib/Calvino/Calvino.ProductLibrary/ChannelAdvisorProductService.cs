using System.Collections.Generic;
using Calvino.IntegrationLibrary.ChannelAdvisor;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace Calvino.ProductLibrary
{
    /// <summary>
    /// Applies ChannelAdvisor's reports to the listings of a sales channel of a marketplace.
    /// </summary>
    public class ChannelAdvisorProductService
    {
        private readonly int userId;
        private readonly int marketplaceId;
        private readonly int salesChannelId;

        public ChannelAdvisorProductService(int userId, int marketplaceId, int salesChannelId)
        {
            this.userId = userId;
            this.marketplaceId = marketplaceId;
            this.salesChannelId = salesChannelId;
        }

        /// <summary>
        /// Gives the listing on the sales channel its preferred Walmart product type (Walmart's suggestion when none is
        /// preferred) as its marketplace category, and the marketplace's category of that name if there is one. A row
        /// of no listing of the channel is an error.
        /// </summary>
        public void ProcessWalmartProductTypeUpdates(ChannelAdvisorWalmartProductTypeUpdate update, ref List<string> errors)
        {
            int productListingId;
            string productType = string.IsNullOrEmpty(update.PreferredProductType) ? update.SuggestedProductType : update.PreferredProductType;
            int updated = 0;
            if (int.TryParse(update.ProductListingIdString, out productListingId) && !string.IsNullOrEmpty(productType))
            {
                using (var context = new VaultDbContext())
                {
                    updated = context.Database.ExecuteSqlCommand(
                        "UPDATE ProductListingSalesChannel SET MarketplaceClassificationCode = @type, MarketplaceProductClassificationId = " +
                        "(SELECT MIN(MarketplaceProductClassificationId) FROM MarketplaceProductClassification WHERE MarketplaceId = @marketplaceId AND ClassificationCode = @type), " +
                        "ProductModifyDate = NOW(), ModifyDate = NOW(), ModifyUser = @userId WHERE ProductListingId = @id AND SalesChannelId = @salesChannelId",
                        new MySqlParameter("@type", productType), new MySqlParameter("@marketplaceId", marketplaceId), new MySqlParameter("@userId", userId),
                        new MySqlParameter("@id", productListingId), new MySqlParameter("@salesChannelId", salesChannelId));
                }
            }
            if (updated == 0)
                errors.Add("No listing " + update.ProductListingIdString + " (" + update.ItemTitle + ") on sales channel " + salesChannelId + " to give the product type " + productType + ".");
        }
    }
}
