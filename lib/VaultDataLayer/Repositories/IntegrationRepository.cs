using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// Amazon's reports applied to the database. Each Perform/BulkInsert method returns null, or the error.
    /// </summary>
    public class IntegrationRepository : RepositoryBase
    {
        // an Amazon listing: the listing of a sales channel of marketplace 1 by its seller SKU
        private const string AMAZON_LISTINGS = "ProductListingSalesChannel c JOIN SalesChannel sc ON sc.SalesChannelId = c.SalesChannelId AND sc.MarketplaceId = 1 ";

        public string BulkInsertAmazonAllListingsReport(string filePath, DateTime runDate, int userId)
        {
            return Try(() => BulkInsert("AmazonAllListingsReport", filePath, '\t'));
        }

        /// <summary>
        /// The Amazon listings of the staged all-listings report, each with its marketplace match as it is now and what
        /// Amazon says of it: its ASIN, listing id and condition ("Incomplete" for an incomplete listing).
        /// </summary>
        public List<spGetAmazonListingUpdates_Result> GetAmazonListingUpdates()
        {
            return Context.Database.SqlQuery<spGetAmazonListingUpdates_Result>(
                "SELECT x.MarketplaceProductListingXrefId, c.ProductListingSalesChannelId, s.StatusName AS CurrentStatus, x.MarketplaceProductListingStatusId AS CurrentStatusId, " +
                "o.OverrideIssue AS CurrentOverrideIssue, x.OverrideReasonId AS CurrentOverrideReasonId, x.ExcludeReason AS CurrentExcludeReason, " +
                "IF(r.Status = 'Incomplete', 'Incomplete', IF(r.ItemCondition = '11', 'New', 'Used')) AS CurrentItemCondition, r.Asin AS NewMarketplaceSku, " +
                "r.ListingId AS NewMarketplaceListingId, src.SourceDescription FROM AmazonAllListingsReport r JOIN " + AMAZON_LISTINGS + "ON c.SellerSku = r.SellerSku " +
                "LEFT JOIN MarketplaceProductListingXref x ON x.ProductListingSalesChannelId = c.ProductListingSalesChannelId AND x.MarketplaceId = 1 " +
                "LEFT JOIN MarketplaceProductListingStatus s ON s.MarketplaceProductListingStatusId = x.MarketplaceProductListingStatusId " +
                "LEFT JOIN OverrideReason o ON o.OverrideReasonId = x.OverrideReasonId LEFT JOIN MarketplaceProductListingSource src ON src.SourceId = x.SourceId").ToList();
        }

        /// <summary>
        /// Gives each Amazon listing of the referral fee report its estimated referral fee per unit.
        /// </summary>
        public string PerformAmazonReferralFeeUpdates(string filePath, DateTime runDate, int userId)
        {
            return Try(() =>
            {
                BulkInsert("AmazonReferralFeeReport", filePath, '\t');
                return Context.Database.ExecuteSqlCommand("UPDATE " + AMAZON_LISTINGS + "JOIN AmazonReferralFeeReport r ON r.SellerSku = c.SellerSku " +
                    "SET c.ReferralFee = r.EstimatedReferralFeePerUnit, c.ModifyDate = @runDate, c.ModifyUser = @userId",
                    new MySqlParameter("@runDate", runDate), new MySqlParameter("@userId", userId));
            });
        }

        /// <summary>
        /// Makes the Amazon listings of the all-listings report active or not, as the report's status says.
        /// </summary>
        public string PerformAmazonActiveListingsUpdates(string filePath, DateTime runDate, int userId)
        {
            return Try(() =>
            {
                BulkInsert("AmazonAllListingsReport", filePath, '\t');
                return Context.Database.ExecuteSqlCommand("UPDATE " + AMAZON_LISTINGS + "JOIN AmazonAllListingsReport r ON r.SellerSku = c.SellerSku " +
                    "SET c.Active = (r.Status = 'Active'), c.ModifyDate = @runDate, c.ModifyUser = @userId",
                    new MySqlParameter("@runDate", runDate), new MySqlParameter("@userId", userId));
            });
        }

        /// <summary>
        /// Gives the Amazon order items of the unshipped orders report the quantity Amazon shows shipped.
        /// </summary>
        public string PerformAmazonUnshippedOrdersReport(string filePath, int userId)
        {
            return Try(() =>
            {
                BulkInsert("AmazonUnshippedOrdersReport", filePath, '\t');
                return Context.Database.ExecuteSqlCommand(
                    "UPDATE AmazonOrderLineNew l JOIN AmazonOrderNew o ON o.AmazonOrderNewId = l.AmazonOrderNewId " +
                    "JOIN AmazonUnshippedOrdersReport r ON r.AmazonOrderId = o.AmazonOrderId AND r.OrderItemId = l.OrderItemId " +
                    "SET l.QuantityShipped = r.QuantityShipped, o.ModifyDate = NOW(), o.ModifyUser = @userId", new MySqlParameter("@userId", userId));
            });
        }

        #region 3dCart customers

        /// <summary>
        /// Loads the store's customer export (comma-delimited) into Cart3DCustomerImport; the number of customers.
        /// </summary>
        public int? BulkInsert3dCartCustomers(string filePath)
        {
            return BulkInsert("Cart3DCustomerImport", filePath, ',');
        }

        /// <summary>
        /// The customers of the store's export updated since the date, with the sales rep the company gave them.
        /// </summary>
        public List<spGet3dCartCustomersForUpdates_Result> Get3dCartCustomersForUpdates(DateTime since)
        {
            return Context.Database.SqlQuery<spGet3dCartCustomersForUpdates_Result>(
                "SELECT i.CustomerId AS ContactId, CAST(NULL AS SIGNED) AS InternalAccountId, CAST(NULL AS SIGNED) AS BuyCalvinoRegistrationCodeId, c.AssignedUserId " +
                "FROM Cart3DCustomerImport i LEFT JOIN Cart3DCustomer c ON c.CustomerId = i.CustomerId WHERE i.LastUpdate >= @since", new MySqlParameter("@since", since)).ToList();
        }

        #endregion

        private static string Try(Func<int> perform)
        {
            try
            {
                perform();
                return null;
            }
            catch (Exception ex)
            {
                return ex.GetBaseException().Message;
            }
        }
    }
}
