using System;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    [Collection("Vault")]
    public class AmazonTests : IClassFixture<StandInServer>
    {
        // the order of StandInFiles/POST/amazon/Orders/2013-09-01/ListOrders
        private const string AMAZON_ORDER = "114-3941689-8772232";
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;

        public AmazonTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;
        }

        private BaseWorker RunGetOrders()
        {
            var worker = db.CreateWorker("AmazonGetOrders", 0, false, "AccessKeyId", "AKIAIOSFODNN7EXAMPLE", "SecretAccessKey", "wJalrXUtnFEMI/K7MDENG",
                "ServiceUrl", "http://127.0.0.1:8091/amazon", "MarketplaceId", "ATVPDKIKX0DER", "MerchantId", "A2SELLER", "SalesChannelId", "2", "SalesChannelIdFBA", "3");
            worker.Process();
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            return worker;
        }

        [Fact]
        public void AmazonGetOrdersStoresNewOrdersWithTheirItemsAndSkipsUnchangedOnes()
        {
            db.Scalar("DELETE l FROM AmazonOrderLineNew l JOIN AmazonOrderNew o ON o.AmazonOrderNewId = l.AmazonOrderNewId WHERE o.AmazonOrderId = @id; DELETE FROM AmazonOrderNew WHERE AmazonOrderId = @id",
                new MySqlParameter("@id", AMAZON_ORDER));

            RunGetOrders();

            Assert.Equal("Unshipped 37.98 1 68828574383266 CALVINO6001 2 37.98 18.99 1.14 2.49 0.15", db.Scalar(
                "SELECT CONCAT_WS(' ', o.OrderStatus, o.OrderTotal, o.InternalOrderId IS NOT NULL, l.OrderItemId, l.SellerSku, l.QuantityOrdered, l.ItemPrice, l.UnitPrice, l.UnitTax, l.ShippingPrice, l.ShippingTax) " +
                "FROM AmazonOrderNew o JOIN AmazonOrderLineNew l ON l.AmazonOrderNewId = o.AmazonOrderNewId WHERE o.AmazonOrderId = @id", new MySqlParameter("@id", AMAZON_ORDER)));
            string listOrders = Assert.Single(standIn.Received("POST /amazon/Orders/2013-09-01"), r => r.Contains("Action=ListOrders&"));
            Assert.Contains("SellerId=A2SELLER", listOrders);
            Assert.Contains("MarketplaceId.Id.1=ATVPDKIKX0DER", listOrders);
            Assert.Contains("&Signature=", listOrders);

            // Amazon gives the same order again, unchanged: its items are not fetched again
            RunGetOrders();
            Assert.Single(standIn.Received("POST /amazon/Orders/2013-09-01"), r => r.Contains("Action=ListOrderItems&"));
        }

        /// <summary>
        /// Runs the tracking export on an Amazon order whose vendor shipped its item M185 by UPS.
        /// </summary>
        private BaseWorker RunTrackingExport(string taskName, string exports)
        {
            if (Directory.Exists(exports))
                Directory.Delete(exports, true);
            db.Scalar("DELETE l FROM AmazonOrderLineNew l JOIN AmazonOrderNew o ON o.AmazonOrderNewId = l.AmazonOrderNewId WHERE o.AmazonOrderId = '114-0000000-0000001'; " +
                      "DELETE FROM AmazonOrderNew WHERE AmazonOrderId = '114-0000000-0000001'; " +
                      "DELETE i FROM VendorOrderPackageItem i JOIN VendorOrderPackage p ON p.VendorOrderPackageId = i.VendorOrderPackageId WHERE p.TrackingNo = '1Z999AA10000000001'; " +
                      "DELETE FROM VendorOrderPackage WHERE TrackingNo = '1Z999AA10000000001'; DELETE FROM AmazonFeed; " +
                      "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (2, 'Amazon RenroTix', 1); " +
                      "INSERT IGNORE INTO MarketplaceCarrierXref VALUES (1, 'UPSG', 'UPS', 'UPS', 'Ground'); " +
                      "INSERT INTO `Order` (MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES ('114-0000000-0000001', NOW(), NOW(), 1); " +
                      "INSERT INTO AmazonOrderNew (AmazonOrderId, PurchaseDate, LastUpdateDate, OrderStatus, InternalOrderId, ModifyDate, ModifyUser) VALUES ('114-0000000-0000001', NOW(), NOW(), 'Unshipped', (SELECT MAX(OrderId) FROM `Order`), NOW(), 1); " +
                      "INSERT INTO AmazonOrderLineNew (AmazonOrderNewId, OrderItemId, SellerSku, QuantityOrdered, QuantityShipped) VALUES (LAST_INSERT_ID(), '11111111111111', 'M185', 1, 0); " +
                      "INSERT INTO VendorOrder (OrderId, VendorId) VALUES ((SELECT MAX(OrderId) FROM `Order`), 1); " +
                      "INSERT INTO VendorOrderPackage (VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (LAST_INSERT_ID(), '1Z999AA10000000001', 'UPSG', '2026-12-18'); " +
                      "INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (LAST_INSERT_ID(), 'm185', 1)");
            var worker = db.CreateWorker(taskName, 0, false, "AccessKeyId", "AKIAIOSFODNN7EXAMPLE", "SecretAccessKey", "wJalrXUtnFEMI/K7MDENG",
                "ServiceUrl", "http://127.0.0.1:8091/amazon", "MarketplaceId", "ATVPDKIKX0DER", "MerchantId", "A2SELLER", "SalesChannelId", "2",
                "ExportFilePath", exports, "ExportFileName", "AmazonTracking", "ExportNotification", "amazon.team@company.example");
            worker.Process();
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            string row = File.ReadAllLines(Assert.Single(Directory.GetFiles(exports, "AmazonTracking_*.txt")))[1];
            Assert.Equal("114-0000000-0000001\t11111111111111\t1\t2026-12-18\tUPS\tUPS\t1Z999AA10000000001\t", row);
            return worker;
        }

        [Fact]
        public void AmazonTrackingExportRenroTixSubmitsTheTrackingFileAsAFeed()
        {
            RunTrackingExport("AmazonTrackingExportRenroTix", Path.Combine(Path.GetTempPath(), "sytefen-amazon-tracking") + "/");

            string feed = Assert.Single(standIn.Received("POST /amazon/?"), r => r.Contains("Action=SubmitFeed"));
            Assert.Contains("FeedType=_POST_FLAT_FILE_FULFILLMENT_DATA_", feed);
            Assert.Contains("1Z999AA10000000001", feed);
            Assert.Equal("_SUBMITTED_", db.Scalar("SELECT FeedProcessingStatus FROM AmazonFeed WHERE FeedId = '50012018346'"));
        }

        [Fact]
        public void AmazonRenewedTrackingExportLeavesTheFileForAManualLoad()
        {
            var worker = RunTrackingExport("AmazonRenewedTrackingExport", Path.Combine(Path.GetTempPath(), "sytefen-amazon-renewed") + "/");

            Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM AmazonFeed"));
            Assert.Contains("FAILED to send to Marketplace.  Please load file manually", (string)db.Scalar(
                "SELECT Body FROM Email WHERE EmailType = 'MarketplaceFeedSubmitError' AND EmailTo = 'amazon.team@company.example' AND Body LIKE @file ORDER BY EmailId DESC LIMIT 1",
                new MySqlParameter("@file", "%" + worker.LastFileName + "%")));
        }

        /// <summary>
        /// Runs the inventory export of the Amazon sales channel's listing CALVINO7001 (12.50, 3 in stock); returns the
        /// file's lines.
        /// </summary>
        private string[] RunInventoryExport(string taskName, bool feedInProcess, params string[] parameters)
        {
            string exports = Path.Combine(Path.GetTempPath(), "sytefen-amazon-inventory") + "/";
            if (Directory.Exists(exports))
                Directory.Delete(exports, true);
            db.Scalar("DELETE FROM AmazonFeed; INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (2, 'Amazon RenroTix', 1); " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES (7001, 2, 'CALVINO7001', 12.50, 3)");
            if (feedInProcess)
                db.Scalar("INSERT INTO AmazonFeed (FeedId, FeedType, FeedProcessingStatus, CreateDate, ModifyUser) VALUES ('50012018300', '_POST_FLAT_FILE_PRICEANDQUANTITYONLY_UPDATE_DATA_', '_IN_PROGRESS_', NOW(), 1)");
            var worker = db.CreateWorker(taskName, 0, false, new[] { "AccessKeyId", "AKIAIOSFODNN7EXAMPLE", "SecretAccessKey", "wJalrXUtnFEMI/K7MDENG",
                "ServiceUrl", "http://127.0.0.1:8091/amazon", "MarketplaceId", "ATVPDKIKX0DER", "MerchantId", "A2SELLER", "SalesChannelId", "2",
                "ExportFilePath", exports, "ExportFileName", "AmazonInventory", "ExportNotification", "amazon.team@company.example" }.Concat(parameters).ToArray());
            worker.ScheduledExport = parameters.Length > 0;
            worker.Process();
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            return File.ReadAllLines(exports + worker.LastFileName);
        }

        [Fact]
        public void AmazonExportMainSubmitsTheInventoryLoaderFile()
        {
            string[] lines = RunInventoryExport("AmazonExportMain", false);

            Assert.StartsWith("sku\tproduct-id\tproduct-id-type\tprice", lines[0]);
            Assert.StartsWith("CALVINO7001\t\t\t12.50\t\t\t11\t3\ta\t", lines.Single(l => l.StartsWith("CALVINO7001")));
            Assert.Equal(lines[0].Split('\t').Length, lines[1].Split('\t').Length);
            Assert.Contains(standIn.Received("POST /amazon/?"), r => r.Contains("FeedType=_POST_FLAT_FILE_INVLOADER_DATA_") && r.Contains("CALVINO7001"));
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM AmazonFeed WHERE FeedType = '_POST_FLAT_FILE_INVLOADER_DATA_' AND FeedId = '50012018346'"));
        }

        [Fact]
        public void AmazonExportQtyUpdatesWaitsForTheFeedStillInProcess()
        {
            string[] lines = RunInventoryExport("AmazonExportQtyUpdates", true);

            Assert.Equal(new[] { "sku\tquantity", "CALVINO7001\t3" }, lines.Where(l => l.StartsWith("sku") || l.StartsWith("CALVINO7001")));
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM AmazonFeed"));
            Assert.Contains("a previous file is still in process", (string)db.Scalar(
                "SELECT Body FROM Email WHERE EmailType = 'MarketplaceFeedSubmitError' AND Subject LIKE '%AmazonExportQtyUpdates%' ORDER BY EmailId DESC LIMIT 1"));
        }

        [Fact]
        public void AmazonRenewedInventoryExportSendsNoStockInAZeroQuantityExport()
        {
            string[] lines = RunInventoryExport("AmazonRenewedInventoryExport", false, "ZeroQtyExport", "true");

            Assert.Equal("CALVINO7001\t12.50\t\t\t0\t\t\tDEFAULT", lines.Single(l => l.StartsWith("CALVINO7001")));
            Assert.Contains(standIn.Received("POST /amazon/?"), r => r.Contains("FeedType=_POST_FLAT_FILE_PRICEANDQUANTITYONLY_UPDATE_DATA_") && r.Contains("CALVINO7001\t12.50"));
        }

        /// <summary>
        /// Runs the task on its report of AmazonReports, a file newer than the task's last file date.
        /// </summary>
        private BaseWorker RunProcessReports(string taskName, string report)
        {
            string reports = Path.Combine(Path.GetTempPath(), "sytefen-amazon-process-reports") + "/";
            if (Directory.Exists(reports))
                Directory.Delete(reports, true);
            Directory.CreateDirectory(reports);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AmazonReports", report), reports + report);
            File.SetLastWriteTime(reports + report, DateTime.Now);
            var worker = db.CreateWorker(taskName, 0, false, "LocalFileImportPath", reports, "LocalFileName", report);
            worker.TaskLastRunFileDate = new DateTime(2026, 1, 1);
            worker.Process();
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Single(Directory.GetFiles(reports + "Archive/"));
            return worker;
        }

        private void AddAmazonListing(int productListingId, string sellerSku)
        {
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (2, 'Amazon RenroTix', 1); " +
                      "DELETE x FROM MarketplaceProductListingXref x JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId WHERE c.SellerSku = @sku; " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES (@id, 2, @sku, 19.99, 5); " +
                      "INSERT INTO MarketplaceProductListingXref (MarketplaceId, ProductListingSalesChannelId, MarketplaceProductListingStatusId, SourceId, CreateDate) " +
                      "SELECT 1, ProductListingSalesChannelId, 1, 2, NOW() FROM ProductListingSalesChannel WHERE ProductListingId = @id AND SalesChannelId = 2",
                new MySqlParameter("@id", productListingId), new MySqlParameter("@sku", sellerSku));
        }

        private string Match(string sellerSku)
        {
            return (string)db.Scalar("SELECT CONCAT_WS(' ', v.StatusName, v.MarketplaceSku, v.MarketplaceListingId, o.OverrideIssue) FROM vMarketplaceProductListingXref v " +
                "JOIN MarketplaceProductListingXref x ON x.MarketplaceProductListingXrefId = v.MarketplaceProductListingXrefId LEFT JOIN OverrideReason o ON o.OverrideReasonId = x.OverrideReasonId " +
                "JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId WHERE c.SellerSku = @sku", new MySqlParameter("@sku", sellerSku));
        }

        [Fact]
        public void AmazonActiveListingUpdatesTakesTheAsinsOfNewMatchesAndFlagsIncompleteListings()
        {
            AddAmazonListing(6101, "CALVINO6001");
            AddAmazonListing(6104, "CALVINO5004");

            RunProcessReports("AmazonActiveListingUpdates", "ALL_LISTINGS.TXT");

            Assert.Equal("UNVERIFIED B004VF3TNK 1218ZK0Q6L1", Match("CALVINO6001"));
            Assert.Equal("ERROR 1218ZK0Q6L4 Incomplete Listing", Match("CALVINO5004"));
        }

        [Fact]
        public void AmazonReferralFeeUpdatesStoresTheFeeOfEachListing()
        {
            AddAmazonListing(6101, "CALVINO6001");

            RunProcessReports("AmazonReferralFeeUpdates", "REFERRAL_FEES.TXT");

            Assert.Equal(3.00m, db.Scalar("SELECT ReferralFee FROM ProductListingSalesChannel WHERE SellerSku = 'CALVINO6001'"));
        }

        [Fact]
        public void AmazonUnshippedOrdersReportTakesTheQuantitiesShipped()
        {
            RunGetOrders();

            RunProcessReports("AmazonUnshippedOrdersReport", "UNSHIPPED_ORDERS.TXT");

            Assert.Equal(1, db.Scalar("SELECT QuantityShipped FROM AmazonOrderLineNew WHERE OrderItemId = '68828574383266'"));
        }

        [Fact]
        public void AmazonListingDataManagementVerifiesTheMatchAmazonFindsByUpcAndTakesBrands()
        {
            // listing 6201 of the Logitech mouse (UPC 097855000022), its Amazon match in error; the match 6101 knows its ASIN
            // but not its brand
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (2, 'Amazon RenroTix', 1); " +
                      "INSERT IGNORE INTO Product (MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES ('Logitech', '910-005565', 'Wireless mouse', '097855000022', NOW(), 1); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, ModifyDate) SELECT 6201, ProductId, 62, NOW() FROM Product WHERE MfgName = 'Logitech' AND MfgPartNo = '910-005565'; " +
                      "DELETE x FROM MarketplaceProductListingXref x JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId WHERE c.ProductListingId = 6201; " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES (6201, 2, 'CALVINO6201', 21.99, 1); " +
                      "INSERT INTO MarketplaceProductListingXref (MarketplaceId, ProductListingSalesChannelId, MarketplaceProductListingStatusId, OverrideReasonId, SourceId, CreateDate) " +
                      "SELECT 1, ProductListingSalesChannelId, 4, 1, 2, NOW() FROM ProductListingSalesChannel WHERE ProductListingId = 6201; " +
                      "DELETE FROM MarketplaceListingAttribute WHERE MarketplaceSku = 'B004VF3TNK'");
            AddAmazonListing(6101, "CALVINO6001");
            db.Scalar("UPDATE MarketplaceProductListingXref x JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId " +
                      "SET x.MarketplaceSku = 'B004VF3TNK' WHERE c.SellerSku = 'CALVINO6001'");
            var worker = db.CreateWorker("AmazonListingDataManagement", 0, false);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal("VERIFIED B004VF3TNK", Match("CALVINO6201"));
            Assert.Equal("Marketplace Search", db.Scalar("SELECT v.SourceDescription FROM vMarketplaceProductListingXref v JOIN MarketplaceProductListingXref x ON x.MarketplaceProductListingXrefId = v.MarketplaceProductListingXrefId " +
                "JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId WHERE c.SellerSku = 'CALVINO6201'"));
            Assert.Equal("Logitech", db.Scalar("SELECT AttributeValue FROM MarketplaceListingAttribute WHERE MarketplaceId = 1 AND MarketplaceSku = 'B004VF3TNK' AND AttributeName = 'Brand'"));
            Assert.Contains(standIn.Received("POST /amazon/Products/2011-10-01"), r => r.Contains("IdType=UPC") && r.Contains("IdList.Id.1=097855000022"));
        }

        [Fact]
        public void AmazonReportPickupRequestsDueReportsSavesDoneOnesAndFollowsFeeds()
        {
            // an all-listings report requested before (now done at Amazon), an unshipped-orders report due every hour,
            // and a tracking feed submitted earlier
            string reports = Path.Combine(Path.GetTempPath(), "sytefen-amazon-reports") + "/";
            if (Directory.Exists(reports))
                Directory.Delete(reports, true);
            Directory.CreateDirectory(reports);
            db.Scalar("DELETE FROM MarketplaceReportRequest; DELETE FROM AmazonFeed; " +
                      "INSERT INTO MarketplaceReportRequest (MarketplaceId, ReportType, BaseFileName, Frequency, IntervalMinutes, RequestStatus, RequestId, RequestDate) VALUES " +
                      "(1, '_GET_MERCHANT_LISTINGS_ALL_DATA_', 'ALL_LISTINGS.TXT', 'INTERVAL', 60, 'RequestInProcess', '2291326450', NOW() - INTERVAL 30 MINUTE), " +
                      "(1, '_GET_FLAT_FILE_ACTIONABLE_ORDER_DATA_', 'UNSHIPPED_ORDERS.TXT', 'INTERVAL', 60, 'NoRequestPending', NULL, NOW() - INTERVAL 2 HOUR); " +
                      "INSERT INTO AmazonFeed (FeedId, FeedType, FeedProcessingStatus, CreateDate, ModifyUser) VALUES ('50012018345', '_POST_FLAT_FILE_FULFILLMENT_DATA_', '_SUBMITTED_', NOW(), 1)");
            var worker = db.CreateWorker("AmazonReportPickup", 0, false, "AccessKeyId", "AKIAIOSFODNN7EXAMPLE", "SecretAccessKey", "wJalrXUtnFEMI/K7MDENG",
                "ServiceUrl", "http://127.0.0.1:8091/amazon", "MarketplaceId", "ATVPDKIKX0DER", "MerchantId", "A2SELLER", "ReportFilePath", reports);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Contains("CALVINO6001", File.ReadAllText(reports + "ALL_LISTINGS.TXT"));
            Assert.Equal("NoRequestPending  3538561173 _DONE_ 1|RequestInProcess 2291326454   0", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', RequestStatus, RequestId, IFNULL(ReportId, ''), IFNULL(LastMarketplaceStatus, ''), RequestCount) ORDER BY MarketplaceReportRequestId SEPARATOR '|') FROM MarketplaceReportRequest"));
            Assert.Equal("_DONE_", db.Scalar("SELECT FeedProcessingStatus FROM AmazonFeed WHERE FeedId = '50012018345'"));
            Assert.Contains("ReportType=_GET_FLAT_FILE_ACTIONABLE_ORDER_DATA_", Assert.Single(standIn.Received("POST /amazon/"), r => r.Contains("Action=RequestReport&")));
        }
    }
}
