using System;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, and these tests share database rows.
    /// StandInServer is a class fixture, so its recorded requests build up across all tests in the
    /// class. That is why tests count earlier requests or use Last() and Single() with care.
    /// </summary>
    [Collection("Vault")]
    public class NeweggTests : IClassFixture<StandInServer>
    {
        private static readonly string FtpRoot = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "ftproot");
        // the sales channels (of marketplace 201, Newegg) of the orders, the order statuses, the tracking and the listings
        private const int ORDERS = 19001, STATUSES = 19002, TRACKING = 19003, LISTINGS = 19004;
        /// <summary>
        /// The VaultDatabase parameter is taken in the constructor but not listed in IClassFixture,
        /// so xUnit must supply it from the "Vault" collection.
        /// </summary>
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;

        /// <summary>
        /// xUnit builds a new instance for each test, so this seeding runs before every test.
        /// INSERT IGNORE and REPLACE keep reruns from failing on duplicates and reset the listing
        /// rows. The MarketplaceMfgNameReference rows of 201 are deleted so the pickup test only
        /// sees a brand written by its own run.
        /// </summary>
        public NeweggTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;
            // listings 19001 (a mouse, its category's referral fee 12%), 19002 (another category) and 19003 (not on Newegg yet)
            db.Scalar("INSERT IGNORE INTO Marketplace (MarketplaceId, Name) VALUES (201, 'Newegg'); " +
                      "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (19001, 'Newegg 19001', 201), (19002, 'Newegg 19002', 201), (19003, 'Newegg 19003', 201), (19004, 'Newegg 19004', 201); " +
                      "REPLACE INTO Product (ProductId, MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES (19001, 'Logitech', 'M19-1001', 'Wireless mouse', '097855019001', NOW(), 1), " +
                      "(19002, 'Logitech', 'M19-1002', 'Mouse pad', NULL, NOW(), 1), (19003, 'Logitech', 'M19-1003', 'Keyboard', '097855019003', NOW(), 1); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, EtilizeCategoryId, ListPrice, ModifyDate) VALUES (19001, 19001, 1919, 24.99, NOW()), (19002, 19002, 1920, 9.99, NOW()), (19003, 19003, 1919, 49.99, NOW()); " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, MarketplaceSku, ListPrice, Quantity) VALUES " +
                      "(19001, 19004, 'N19-1001', '9SIA19001', 24.99, 5), (19002, 19004, 'N19-1002', '9SIA19002', 9.99, 3), (19003, 19004, 'N19-1003', NULL, 49.99, 0); " +
                      "REPLACE INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode, ReferralFeePercent) VALUES (201, 1919, 'Mice', 12.00); " +
                      "REPLACE INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, QtyAvailable, ProductId) VALUES (19, 'N19-V1001', 'Logitech', 'M19-1001', 5, 19001), (19, 'N19-V1002', 'Logitech', 'M19-1002', 3, 19002); " +
                      "DELETE FROM MarketplaceMfgNameReference WHERE MarketplaceId = 201");
        }

        /// <summary>
        /// Puts the credential and SalesChannelId pairs first, then the caller's pairs. For
        /// example, CreateWorker(name, 19004, "ExportFileName", "Newegg_Inventory") ends with
        /// "SalesChannelId", "19004", "ExportFileName", "Newegg_Inventory".
        /// </summary>
        private BaseWorker CreateWorker(string taskName, int salesChannelId, params string[] parameters)
        {
            return db.CreateWorker(taskName, 0, false, new[] { "ApiAuthorizationId", "A19-AUTH", "SecretKey", "A19-SECRET", "SellerId", "A19S", "SalesChannelId", salesChannelId.ToString() }
                .Concat(parameters).ToArray());
        }

        /// <summary>
        /// Only an expected Completed status also requires an empty error list; the errors joined
        /// by newlines become the assertion message. Callers expecting CompletedWithErrors check
        /// their own errors.
        /// </summary>
        private BaseWorker Run(BaseWorker worker, TaskStatusEnum status = TaskStatusEnum.Completed)
        {
            worker.Process();
            if (status == TaskStatusEnum.Completed)
                Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(status, worker.TaskStatus);
            return worker;
        }

        /// <summary>
        /// Deletes the folder recursively and recreates it so each run starts empty. The trailing
        /// "/" lets callers append names directly, as with local + "Archive/".
        /// </summary>
        private static string Folder(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), "sytefen-newegg", name) + "/";
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A Newegg order of the sales channel, its internal order, its item of listing 19001 and a package the vendor
        /// shipped it in by UPS; the internal order's id.
        /// </summary>
        private int AddShippedOrder(string orderNumber, int salesChannelId)
        {
            // MAX(OrderId) is taken as the order just inserted. LAST_INSERT_ID chains the rows:
            // the VendorOrder id feeds the package row, and the package id feeds the package item.
            // The tracking number is '1Z19' plus the order number, so "19000003" gives
            // "1Z1919000003". INSERT IGNORE lets repeated calls reuse the carrier row.
            return Convert.ToInt32(db.Scalar(
                "INSERT INTO `Order` (MarketplaceOrderId, SalesChannelId, OrderDate, CreateDate, CreateUser) VALUES (@order, @channel, NOW(), NOW(), 1); " +
                "INSERT INTO NeweggOrder (NeweggOrderId, OrderDate, OrderStatus, OrderStatusDescription, OrderItemAmount, ShippingAmount, DiscountAmount, RefundAmount, OrderTotalAmount, OrderQty, " +
                "SalesChannel, FulfillmentOption, SalesChannelId, InternalOrderId, CreateDate, ModifyDate) VALUES (@order, NOW(), 0, 'Unshipped', 19.99, 0, 0, 0, 19.99, 1, 0, 0, @channel, (SELECT MAX(OrderId) FROM `Order`), NOW(), NOW()); " +
                "INSERT INTO NeweggOrderLine (NeweggOrderId, SellerPartNo, NeweggItemNo, MfgPartNo, OrderedQty) VALUES (@order, 'N19-1001', '9SIA19001', 'M19-1001', 1); " +
                "INSERT INTO VendorOrder (OrderId, VendorId) VALUES ((SELECT MAX(OrderId) FROM `Order`), 19); " +
                "INSERT INTO VendorOrderPackage (VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (LAST_INSERT_ID(), CONCAT('1Z19', @order), 'UPSG', NOW()); " +
                "INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (LAST_INSERT_ID(), 'M19-1001', 1); " +
                "INSERT IGNORE INTO MarketplaceVendorCarrierXref VALUES ('Newegg', 19, 'UPSG', 'UPS Ground', 'UPS'); SELECT MAX(OrderId) FROM `Order`",
                new MySqlParameter("@order", orderNumber), new MySqlParameter("@channel", salesChannelId)));
        }

        private void DeleteOrders(int salesChannelId)
        {
            // Lines are deleted first because they are found by joining to their order rows. Rows
            // in `Order` itself are kept.
            db.Scalar("DELETE l FROM NeweggOrderLine l JOIN NeweggOrder o ON o.NeweggOrderId = l.NeweggOrderId WHERE o.SalesChannelId = @channel; DELETE FROM NeweggOrder WHERE SalesChannelId = @channel",
                new MySqlParameter("@channel", salesChannelId));
        }

        [Fact]
        public void NeweggGetOrdersStoresNewOrdersWithTheirEarningsAndConfirmsThem()
        {
            // Clears earlier runs' orders on this channel so the order is new again and gets
            // stored and confirmed.
            DeleteOrders(ORDERS);
            // Parameters are key/value pairs. The {0} in each URL is filled with the seller id, as
            // the recorded "sellerid=A19S" shows.
            string[] urls = { "ServiceUrl", "http://127.0.0.1:8091/newegg/ordermgmt/order/orderinfo?sellerid={0}",
                "ConfirmationServiceUrl", "http://127.0.0.1:8091/newegg/ordermgmt/orderstatus/orders/confirmation?sellerid={0}", "EstimatedEarningsMultiplier", "0.85" };

            Run(CreateWorker("NeweggGetOrdersServiceRenroTix2", ORDERS, urls));

            Assert.Equal("true Unshipped US 1 64.97", db.Scalar("SELECT CONCAT_WS(' ', OrderDownloaded, OrderStatusDescription, ShipToCountry, LockedForAutomatedProcessing, OrderTotalAmount) FROM NeweggOrder WHERE NeweggOrderId = '19000001'"));
            // the mouse's category pays 12% to Newegg; the pad's has no fee known, so it earns the task's multiplier
            Assert.Equal("N19-1001 39.58|N19-1002 16.99", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', SellerPartNo, EstimatedEarnings) ORDER BY SellerPartNo SEPARATOR '|') FROM NeweggOrderLine WHERE NeweggOrderId = '19000001'"));
            Assert.Contains("<OrderDownloaded>1</OrderDownloaded>", standIn.Received("PUT /newegg/ordermgmt/order/orderinfo?sellerid=A19S").Last());
            Assert.Contains("<OrderNumber>19000001</OrderNumber>", Assert.Single(standIn.Received("POST /newegg/ordermgmt/orderstatus/orders/confirmation")));

            // an order stored already is neither stored nor confirmed again
            Run(CreateWorker("NeweggBusinessGetOrdersService2", ORDERS, urls));
            // The second run uses another task name on the same channel. The confirmation count
            // staying at one shows the stored order was skipped.
            Assert.Single(standIn.Received("POST /newegg/ordermgmt/orderstatus/orders/confirmation"));
        }

        [Fact]
        public void NeweggGetOrderStatusCancelsTheInternalOrderOfAVoidedOrder()
        {
            DeleteOrders(STATUSES);
            // Statuses run on their own channel; the returned internal order id links the purchase
            // orders below.
            int orderId = AddShippedOrder("19000002", STATUSES);
            // Two purchase orders, one with status 2 and one with status 3. After the run, the
            // first should change to 4 and the second should stay 3.
            db.Scalar("INSERT INTO VendorPurchaseOrder (OrderId, VendorId, PurchaseOrderNo, OrderStatusId, CreateDate) VALUES (@id, 19, 'PO19-1', 2, NOW()), (@id, 19, 'PO19-2', 3, NOW())",
                new MySqlParameter("@id", orderId));

            Run(CreateWorker("NeweggGetOrderStatusesServiceRenroTix2", STATUSES, "ServiceUrl", "http://127.0.0.1:8091/newegg/ordermgmt/orderstatus/orders?sellerid={0}"));

            // The worker asks for the single order 19000002 by number.
            Assert.NotEmpty(standIn.Received("GET /newegg/ordermgmt/orderstatus/orders/19000002?sellerid=A19S"));
            Assert.Equal("4 Void True", db.Scalar("SELECT CONCAT_WS(' ', OrderStatus, OrderStatusDescription, OrderDownloaded) FROM NeweggOrder WHERE NeweggOrderId = '19000002'"));
            Assert.Equal("Cancelled", db.Scalar("SELECT Status FROM `Order` WHERE OrderId = @id", new MySqlParameter("@id", orderId)));
            // the purchase order already shipped stays shipped
            Assert.Equal("4 3", db.Scalar("SELECT GROUP_CONCAT(OrderStatusId ORDER BY PurchaseOrderNo SEPARATOR ' ') FROM VendorPurchaseOrder WHERE OrderId = @id", new MySqlParameter("@id", orderId)));
        }

        [Fact]
        public void NeweggTrackingUpdatesShipsThePackagesAndReportsThoseNeweggRefused()
        {
            DeleteOrders(TRACKING);
            AddShippedOrder("19000003", TRACKING);
            AddShippedOrder("19000004", TRACKING);

            // Order 19000004 is expected to be refused, so the task ends CompletedWithErrors and
            // Run skips the empty-errors check.
            var worker = Run(CreateWorker("NeweggTrackingExportRenroTix", TRACKING, "ServiceUrl", "http://127.0.0.1:8091/newegg/ordermgmt/orderstatus/orders?sellerid={0}"),
                TaskStatusEnum.CompletedWithErrors);

            string shipment = Assert.Single(standIn.Received("PUT /newegg/ordermgmt/orderstatus/orders/19000003?sellerid=A19S"));
            Assert.Contains("<Action>2</Action>", shipment);
            // The shipment details sit inside the PUT body as escaped XML, hence the &gt; and &lt;
            // in each element.
            foreach (string element in new[] { "SONumber&gt;19000003&lt;", "TrackingNumber&gt;1Z1919000003&lt;", "ShipCarrier&gt;UPS&lt;", "ShipService&gt;UPS Ground&lt;", "SellerPartNumber&gt;N19-1001&lt;" })
                Assert.Contains(element, shipment);
            Assert.Contains(worker.TaskErrors, e => e.Contains("Package with tracking no 1Z19A0000000000004 failed to save for Newegg Order 19000004"));
            // Ordered by order number: 19000003 became Shipped, while the refused 19000004 stayed
            // Unshipped.
            Assert.Equal("Shipped Unshipped", db.Scalar("SELECT GROUP_CONCAT(OrderStatusDescription ORDER BY NeweggOrderId SEPARATOR ' ') FROM NeweggOrder WHERE SalesChannelId = @channel", new MySqlParameter("@channel", TRACKING)));
        }

        /// <summary>
        /// Runs the inventory export of the task name on listings 19001-19003 (a new task: each is sent); the types of the
        /// feeds it submitted.
        /// </summary>
        private string Export(string taskName, string exports, TaskStatusEnum status = TaskStatusEnum.Completed)
        {
            // Counts submissions made before this run so only the new ones are returned. The feed
            // type is the text after the last '=' on a request's first line, so a first line
            // ending "=SubmitPriceFeed" yields "SubmitPriceFeed".
            int before = standIn.Received("POST /newegg/datafeedmgmt/feeds/submitfeed").Length;
            Run(CreateWorker(taskName, LISTINGS, "ExportFileName", "Newegg_Inventory", "ExportFilePath", exports), status);
            return string.Join(" ", standIn.Received("POST /newegg/datafeedmgmt/feeds/submitfeed").Skip(before).Select(r => r.Split('\n')[0].Split('=').Last()));
        }

        [Fact]
        public void NeweggInventoryExportSendsTheStockPriceItemAndVolumeDiscountFeeds()
        {
            string exports = Folder("export");
            // Clears earlier feed rows and gives listing 19001 three tiers: 5 at 21.99, 10 at
            // 20.99 and 25 at 19.99, each marked 'Free'.
            db.Scalar("DELETE FROM NeweggFeed WHERE SalesChannelId = @channel; REPLACE INTO NeweggVolumePricing SELECT ProductListingSalesChannelId, 1, 5, 21.99, 'Free', 10, 20.99, 'Free', 25, 19.99, 'Free' " +
                      "FROM ProductListingSalesChannel WHERE ProductListingId = 19001 AND SalesChannelId = @channel", new MySqlParameter("@channel", LISTINGS));

            Assert.Equal("SubmitInventoryFeed SubmitPriceFeed SubmitItemCreationFeed SubmitVolumeDiscountFeed", Export("NeweggInventoryExport", exports));

            // Takes the last four submissions in their original order, matching the order of the
            // feed types asserted above.
            string[] feeds = standIn.Received("POST /newegg/datafeedmgmt/feeds/submitfeed").Reverse().Take(4).Reverse().ToArray();
            // Inventory 5 is the listing's channel Quantity.
            Assert.Contains("{\"SellerPartNumber\":\"N19-1001\",\"NeweggItemNumber\":\"9SIA19001\",\"WarehouseLocation\":\"USA\",\"FulfillmentOption\":\"Seller\",\"Inventory\":\"5\"}", feeds[0]);
            Assert.Contains("\"SellerPartNumber\":\"N19-1002\",\"NeweggItemNumber\":\"9SIA19002\",\"CountryCode\":\"USA\",\"Currency\":\"USD\",\"MAP\":\"\",\"CheckoutMAP\":\"False\",\"SellingPrice\":\"9.99\"", feeds[1]);
            // only the listing not on Newegg yet is created
            Assert.Contains("\"SellerPartNumber\":\"N19-1003\",\"Manufacturer\":\"Logitech\"", feeds[2]);
            Assert.DoesNotContain("N19-1001", feeds[2]);
            // the mouse's tiers; the pad has none, so its volume discount is switched off
            Assert.Contains("\"SellerPartNumber\":\"N19-1001\",\"NeweggItemNumber\":\"9SIA19001\",\"VolumeActivation\":\"True\",\"DiscountSetting\":{\"Tier\":[{\"Priority\":\"1\",\"Quantity\":\"5\",\"SellingPrice\":\"21.99\"", feeds[3]);
            // The third tier's 'Free' appears as EnableFreeShipping "1".
            Assert.Contains("{\"Priority\":\"3\",\"Quantity\":\"25\",\"SellingPrice\":\"19.99\",\"EnableFreeShipping\":\"1\"}", feeds[3]);
            Assert.Contains("\"SellerPartNumber\":\"N19-1002\",\"NeweggItemNumber\":\"9SIA19002\",\"VolumeActivation\":\"False\"", feeds[3]);
            Assert.Equal(4L, db.Scalar("SELECT COUNT(*) FROM NeweggFeed WHERE SalesChannelId = @channel AND FeedId = '19F0009' AND FeedProcessingStatus = 'SUBMITTED'", new MySqlParameter("@channel", LISTINGS)));
            // the local copy of the price feed has the price file's header
            string price = File.ReadAllText(Assert.Single(Directory.GetFiles(exports, "Newegg_Price_1_*")));
            // The first Replace changes CRLF to LF and the second changes every LF to CRLF, so
            // files with either line ending compare the same. Without the first step, "\r\n" would
            // become "\r\r\n".
            Assert.StartsWith("Version=2.0\r\nSeller Part #\tNE Item #\tCountry Code\tCurrency", price.Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }

        [Theory]
        [InlineData("NeweggBusinessInventoryExport", "SubmitInventoryPriceFeed SubmitItemCreationFeed SubmitVolumeDiscountFeed")]
        [InlineData("NeweggInventoryExportUpdates", "SubmitItemCreationFeed SubmitVolumeDiscountFeed")]
        public void NeweggInventoryExportSendsTheFeedsOfItsTaskName(string taskName, string feeds)
        {
            // Each task name sends a different set of feeds; the Business export sends one
            // combined inventory-and-price feed in place of two.
            Assert.Equal(feeds, Export(taskName, Folder(taskName)));
        }

        [Fact]
        public void NeweggInventoryExportSendsOnlyTheChangesSinceItsLastRun()
        {
            // the task ran yesterday; since then the mouse's price went up, and the listings' stock is the vendors'
            db.Scalar("UPDATE ProductListing SET ListPrice = 26.99 WHERE ProductListingId = 19001");
            // The worker is created first because LastRunDate is set on its Task row by TaskId.
            var worker = CreateWorker("NeweggInventoryExport", LISTINGS, "ExportFileName", "Newegg_Inventory", "ExportFilePath", Folder("changes"));
            db.Scalar("UPDATE Task SET LastRunDate = NOW() - INTERVAL 1 DAY WHERE TaskId = @taskId", new MySqlParameter("@taskId", worker.TaskId));
            int before = standIn.Received("POST /newegg/datafeedmgmt/feeds/submitfeed").Length;

            Run(worker);

            string[] feeds = standIn.Received("POST /newegg/datafeedmgmt/feeds/submitfeed").Skip(before).ToArray();
            // No inventory feed is expected, and the price feed comes first.
            Assert.Equal(new[] { "SubmitPriceFeed", "SubmitItemCreationFeed", "SubmitVolumeDiscountFeed" }, feeds.Select(r => r.Split('\n')[0].Split('=').Last()));
            Assert.Contains("\"SellerPartNumber\":\"N19-1001\"", feeds[0]);
            Assert.Contains("\"SellingPrice\":\"26.99\"", feeds[0]);
            // The pad's price did not change after the last run, so it is left out of the price
            // feed.
            Assert.DoesNotContain("N19-1002", feeds[0]);
        }

        [Fact]
        public void NeweggInventoryExportMailsAFeedNeweggRefused()
        {
            string submitAnswer = Path.Combine(standIn.Data, "POST/newegg/datafeedmgmt/feeds/submitfeed");
            object mails = db.Scalar("SELECT COUNT(*) FROM Email WHERE EmailType = 'NeweggFeedSubmitError'");
            File.Move(submitAnswer, submitAnswer + ".off");
            try
            {
                Assert.Equal("SubmitItemCreationFeed SubmitVolumeDiscountFeed", Export("NeweggBusinessInventoryExportUpdates", Folder("refused"), TaskStatusEnum.CompletedWithErrors));
            }
            finally
            {
                File.Move(submitAnswer + ".off", submitAnswer);
            }
            // Expects exactly two more NeweggFeedSubmitError mails than before the run, the same
            // count as the two feed submissions Export returned.
            Assert.Equal(Convert.ToInt64(mails) + 2, db.Scalar("SELECT COUNT(*) FROM Email WHERE EmailType = 'NeweggFeedSubmitError'"));
        }

        [Fact]
        public void NeweggReportPickupRecordsTheFeedResultsAndResendsRefusedPrices()
        {
            // a price feed whose listing N19-1001 Newegg refused for its price, an item feed whose N19-1003 has another manufacturer name there
            db.Scalar("DELETE FROM NeweggFeed WHERE SalesChannelId = @channel; " +
                      "UPDATE ProductListingSalesChannel SET ListPriceModifyDate = NOW() - INTERVAL 1 DAY WHERE SalesChannelId = @channel; " +
                      "INSERT INTO NeweggFeed (SalesChannelId, FeedId, FeedType, SubmitDate, FeedProcessingStatus, RecordCount) VALUES " +
                      "(@channel, '19F0001', 'SubmitPriceFeed', NOW(), 'SUBMITTED', 2), (@channel, '19F0002', 'SubmitItemCreationFeed', NOW(), 'SUBMITTED', 1)",
                new MySqlParameter("@channel", LISTINGS));

            Run(CreateWorker("NeweggConsumerReportPickup", LISTINGS, "InternalMarketplaceId", "201", "LocalFileImportPath", Folder("pickup")));

            // Columns are FeedId, status, processed, succeeded and errors. The price feed had 2
            // processed, 1 succeeded and 1 failed; the item feed had 1 processed and 1 failed.
            Assert.Equal("19F0001 FINISHED 2 1 1|19F0002 FINISHED 1 0 1", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', FeedId, FeedProcessingStatus, ProcessedCount, SuccessCount, WithErrorCount) ORDER BY FeedId SEPARATOR '|') FROM NeweggFeed WHERE SalesChannelId = @channel",
                new MySqlParameter("@channel", LISTINGS)));
            // Only N19-1001, the refused price, was marked for resending.
            Assert.Equal("N19-1001", db.Scalar("SELECT GROUP_CONCAT(SellerSku) FROM ProductListingSalesChannel WHERE SalesChannelId = @channel AND ListPriceModifyDate > NOW() - INTERVAL 1 HOUR",
                new MySqlParameter("@channel", LISTINGS)));
            // The manufacturer name Newegg uses for Logitech is saved for marketplace 201.
            Assert.Equal("Logitech International", db.Scalar("SELECT Brand FROM MarketplaceMfgNameReference WHERE MarketplaceId = 201 AND MfgName = 'Logitech'"));
        }

        [Fact]
        public void NeweggProcessReportsSendsTheStockAndPricesNeweggLacks()
        {
            // on Newegg N19-1001 has no stock at 30.00 (the listing: 5 at 24.99), N19-1002 has 7 (the listing: 3)
            string ftpFolder = "/newegg-w19-tests/";
            Directory.CreateDirectory(FtpRoot + ftpFolder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NeweggReports", "NeweggInventory.csv"), FtpRoot + ftpFolder + "NeweggInventory.csv", true);
            // This inventory-export worker is never run; it is created only for its TaskId, which
            // is passed as InventoryTaskId.
            string inventoryTaskId = CreateWorker("NeweggInventoryExport", LISTINGS).TaskId.ToString();
            string local = Folder("reports");
            // Built directly, not through CreateWorker, so it gets only these parameters: no API
            // credentials and no SalesChannelId.
            var worker = db.CreateWorker("NeweggConsumerProcessInventoryReport", 0, true, "SellerId", "A19S", "InventoryTaskId", inventoryTaskId, "FtpUrl", "127.0.0.1:2121",
                "FtpUserId", "ftpuser", "FtpPassword", "ftppass", "FtpFilePath", ftpFolder, "FtpFileName", "NeweggInventory.csv", "LocalFilePath", local,
                "LocalFileImportPath", local, "LocalFileName", "NeweggInventory.csv");
            // Set a day back before the run, which must then pick up the copied report.
            worker.TaskLastRunFileDate = DateTime.Now.AddDays(-1);

            Run(worker);

            // N19-1001 differs in both stock and price, so it is sent in one combined call.
            string both = Assert.Single(standIn.Received("PUT /newegg/contentmgmt/item/inventoryandprice?sellerid=A19S"));
            Assert.Contains("\"Value\":\"N19-1001\",\"Inventory\":\"5\",\"SellingPrice\":\"24.99\"", both);
            // N19-1002 differs only in stock, so it goes by the inventory-only call, and no
            // price-only call is made.
            Assert.Contains("\"Value\":\"N19-1002\",\"Inventory\":\"3\"", Assert.Single(standIn.Received("PUT /newegg/contentmgmt/item/inventory?sellerid=A19S")));
            Assert.Empty(standIn.Received("PUT /newegg/contentmgmt/item/price"));
            // Processing moves the report into the local folder's Archive subfolder.
            Assert.Single(Directory.GetFiles(local + "Archive/", "NeweggInventory*"));
        }
    }
}
