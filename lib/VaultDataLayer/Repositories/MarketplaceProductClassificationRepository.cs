using System.Linq;
using MySql.Data.MySqlClient;

namespace VaultDataLayer.Repositories
{
    public class MarketplaceProductClassificationRepository : RepositoryBase
    {
        /// <summary>
        /// The referral fee (a percent) of the marketplace category of the product of the part number on the sales
        /// channel's marketplace; null when it has none.
        /// </summary>
        public double? FindMarketplaceCommissionCategoryReferralFee(string mfgPartNo, int salesChannelId)
        {
            return Context.Database.SqlQuery<double?>(
                "SELECT CAST(m.ReferralFeePercent AS DOUBLE) FROM Product p JOIN ProductListing pl ON pl.ProductId = p.ProductId JOIN SalesChannel sc ON sc.SalesChannelId = @salesChannelId " +
                "JOIN MarketplaceProductClassification m ON m.MarketplaceId = sc.MarketplaceId AND m.EtilizeCategoryId = pl.EtilizeCategoryId " +
                "WHERE p.MfgPartNo = @mfgPartNo AND m.ReferralFeePercent IS NOT NULL LIMIT 1",
                new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@mfgPartNo", mfgPartNo)).FirstOrDefault();
        }
    }
}
