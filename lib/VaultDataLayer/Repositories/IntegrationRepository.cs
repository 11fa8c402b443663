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

        #region Repricer exports

        // the active listings with a seller SKU of the task's sales channel (its parameter SalesChannelId), with their repricer settings
        internal const string REPRICER_LISTINGS = " FROM ProductListingSalesChannel c JOIN vIntegrationParameter t ON t.TaskId = @taskId AND t.ParamName = 'SalesChannelId' " +
            "AND t.ParamValue = CAST(c.SalesChannelId AS CHAR) JOIN ProductListingRepricer r ON r.ProductListingSalesChannelId = c.ProductListingSalesChannelId " +
            "LEFT JOIN ProductListing pl ON pl.ProductListingId = c.ProductListingId LEFT JOIN Product p ON p.ProductId = pl.ProductId ";
        internal const string REPRICER_ORDER = "WHERE c.Active AND c.SellerSku IS NOT NULL ORDER BY c.SellerSku";

        /// <summary>
        /// AppEagle's rows: the listings in US dollars, for the AppEagle marketplace of the task (its parameter AppEagleMarketplaceId).
        /// </summary>
        public IEnumerable<spGetAppEagleExportData_Result> GetAppEagleExportData(int taskId)
        {
            return Context.Database.SqlQuery<spGetAppEagleExportData_Result>(
                "SELECT c.SellerSku AS Sku, c.Quantity AS Inventory, CAST(m.ParamValue AS SIGNED) AS AppEagleMarketplaceId, 'USD' AS Currency, r.MinPrice, " +
                "r.MaxPrice, r.ManualPrice, c.Map AS MapPrice, r.Managed, r.StrategyId" + REPRICER_LISTINGS +
                "LEFT JOIN vIntegrationParameter m ON m.TaskId = @taskId AND m.ParamName = 'AppEagleMarketplaceId' " + REPRICER_ORDER,
                new MySqlParameter("@taskId", taskId)).ToList();
        }

        /// <summary>
        /// CMAX's rows: the listings with their UPC and ASIN, the floor price as the lowest selling price and the strategy as the repricing model.
        /// </summary>
        public IEnumerable<spGetCmaxExportData_Result> GetCmaxExportData(int taskId)
        {
            return Context.Database.SqlQuery<spGetCmaxExportData_Result>(
                "SELECT c.SellerSku AS Sku, p.Upc, c.MarketplaceSku AS Asin, r.MinPrice AS Cost, r.MaxPrice, c.Map AS MAP, r.StrategyId AS RepricingModelId, " +
                "c.Quantity" + REPRICER_LISTINGS + REPRICER_ORDER, new MySqlParameter("@taskId", taskId)).ToList();
        }

        #endregion

        #region PayPal settlements

        // a staged settlement date as PayPalTransactionUpdates writes it (the culture's date and time)
        private const string SETTLEMENT_DATE = "COALESCE(STR_TO_DATE(s.TransactionCompletionDate, '%m/%d/%Y %r'), STR_TO_DATE(s.TransactionCompletionDate, '%m/%d/%Y %H:%i:%s'))";

        /// <summary>
        /// Stages the PayPal settlement rows of the bulk file (comma-delimited, header first); returns their number.
        /// </summary>
        public int BulkInsertPayPalSettlementTransactions(string filePath)
        {
            return BulkInsert("PayPalSettlementTransaction", filePath, ',');
        }

        /// <summary>
        /// The staged settlement rows not recorded as eBay transactions yet, their amounts in dollars.
        /// </summary>
        public List<spGetPayPalTransactionUpdates_Result> GetPayPalTransactionUpdates()
        {
            return Context.Database.SqlQuery<spGetPayPalTransactionUpdates_Result>(
                "SELECT s.TransactionId, s.InvoiceId, " + SETTLEMENT_DATE + " AS TransactionCompletionDate, s.TransactionEventCode AS TransactionEventcode, " +
                "s.CustomField AS Description, s.TransactionCreditDebit, CAST(s.GrossTransactionAmount / 100 AS DECIMAL(12,2)) AS GrossTransactionAmount, s.FeeCreditDebit, " +
                "CAST(s.FeeAmount / 100 AS DECIMAL(12,2)) AS FormattedFeeAmount FROM PayPalSettlementTransaction s " +
                "WHERE NOT EXISTS (SELECT 1 FROM EbayTransaction t WHERE t.TransactionId = s.TransactionId) ORDER BY s.TransactionId").ToList();
        }

        #endregion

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

        /// <summary>
        /// Loads Newegg's inventory report and gives the listings of the inventory task's sales channel whose stock or
        /// price on Newegg differs from the listing's, with the listing's.
        /// </summary>
        public List<spGetNeweggInventoryReportUpdates_Result> GetNeweggInventoryReportUpdates(int inventoryTaskId, string reportFilePathAndName)
        {
            BulkInsert("NeweggInventoryReport", reportFilePathAndName, ',');
            return Context.Database.SqlQuery<spGetNeweggInventoryReportUpdates_Result>(
                "SELECT c.SellerSku AS SellerPartNumber, AsBool(NOT r.Inventory <=> c.Quantity) AS UpdateInventory, AsBool(NOT r.SellingPrice <=> c.ListPrice) AS UpdatePrice, " +
                "c.Quantity AS ExportQty, c.ListPrice AS ExportPrice, c.Msrp AS ExportMsrp, c.Map AS ExportMap, IF(c.Map > c.ListPrice, 'true', 'false') AS ExportCheckoutMap " +
                SalesChannelRespository.TASK_LISTINGS + "JOIN NeweggInventoryReport r ON r.SellerPartNumber = c.SellerSku " +
                "WHERE NOT (r.Inventory <=> c.Quantity AND r.SellingPrice <=> c.ListPrice) ORDER BY c.SellerSku", new MySqlParameter("@taskId", inventoryTaskId)).ToList();
        }
    }
}
