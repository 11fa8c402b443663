using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Calvino.IntegrationLibrary.Walmart.PurchaseOrderV3;
using Calvino.OrderLibrary;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// IClassFixture gives every test in this class the same StandInServer instance.
    /// </summary>
    [Collection("Vault")]
    public class WalmartTests : IClassFixture<StandInServer>
    {
        // the purchase order of StandInFiles/GET/walmart/v3/orders
        private const string PURCHASE_ORDER = "1796277083022";
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;

        public WalmartTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;

            // the program's Walmart settings (Mono reads none from a test's config), pointed at the tests' stand-in
            var program = ConfigurationManager.OpenExeConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SyteFen.exe"));
            var settings = (ClientSettingsSection)program.GetSection("applicationSettings/SyteFen.Properties.Settings");
            Properties.Settings.Default["WalmartPrivateKey"] = settings.Settings.Get("WalmartPrivateKey").Value.ValueXml.InnerText;
            Properties.Settings.Default["WalmartApiUrl"] = "http://127.0.0.1:8091/walmart";
        }

        private void DeleteWalmartOrder(string purchaseOrderId)
        {
            // The lines are deleted through a join before their order row, in a single call, so
            // nothing is left pointing at a removed order.
            db.Scalar("DELETE l FROM WalmartOrderLine l JOIN WalmartOrder o ON o.WalmartOrderId = l.WalmartOrderId WHERE o.PurchaseOrderId = @po; DELETE FROM WalmartOrder WHERE PurchaseOrderId = @po",
                new MySqlParameter("@po", purchaseOrderId));
        }

        private string WalmartOrder(string purchaseOrderId)
        {
            return (string)db.Scalar(
                "SELECT CONCAT_WS(' ', o.Status, o.ShipMethod, o.InternalOrderId IS NOT NULL, l.LineNumber, l.MfgPartNo, l.Status, l.QtyAmount, l.ProductAmount, l.EstimatedEarnings) " +
                "FROM WalmartOrder o JOIN WalmartOrderLine l ON l.WalmartOrderId = o.WalmartOrderId WHERE o.PurchaseOrderId = @po", new MySqlParameter("@po", purchaseOrderId));
        }

        [Fact]
        public void WalmartGetOrdersStoresNewOrdersAndAcknowledgesThem()
        {
            // The order is removed first so the job sees it as new.
            DeleteWalmartOrder(PURCHASE_ORDER);
            var worker = db.CreateWorker("WalmartGetOrders", 0, false);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal("Created Standard 1 1 C1009 Created 2 24.99 21.99", WalmartOrder(PURCHASE_ORDER));
            // Exactly one internal Order row must be linked to the Walmart order.
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM `Order` o JOIN WalmartOrder w ON w.InternalOrderId = o.OrderId WHERE w.PurchaseOrderId = @po", new MySqlParameter("@po", PURCHASE_ORDER)));
            // Exactly one fetch of created orders is expected, and the order must then be
            // acknowledged by a POST.
            Assert.Single(standIn.Received("GET /walmart/v3/orders?status=Created&createdStartDate="));
            Assert.NotEmpty(standIn.Received("POST /walmart/v3/orders/" + PURCHASE_ORDER + "/acknowledge"));
        }

        [Fact]
        public void WalmartTrackingUpdatesConfirmsTheShipmentOfFullyShippedLines()
        {
            // an acknowledged order whose vendor shipped its one line by UPS
            DeleteWalmartOrder("1796277083023");
            db.Scalar("DELETE i FROM VendorOrderPackageItem i JOIN VendorOrderPackage p ON p.VendorOrderPackageId = i.VendorOrderPackageId WHERE p.TrackingNo = '1Z999AA10123456784'; " +
                      "DELETE FROM VendorOrderPackage WHERE TrackingNo = '1Z999AA10123456784'; " +
                      "INSERT INTO `Order` (MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES ('1796277083023', NOW(), NOW(), 1); " +
                      "INSERT INTO WalmartOrder (PurchaseOrderId, OrderDate, Status, ShipMethod, InternalOrderId, CreateDate, ModifyDate, ModifyUser) VALUES ('1796277083023', NOW(), 'Unshipped', 'Standard', (SELECT MAX(OrderId) FROM `Order`), NOW(), NOW(), 1); " +
                      "INSERT INTO WalmartOrderLine (WalmartOrderId, LineNumber, MfgPartNo, Status, QtyAmount, QtyUnitOfMeasure, ProductAmount, EstimatedEarnings) VALUES (LAST_INSERT_ID(), 1, '910-005565', 'Acknowledged', 1, 'EACH', 21.75, 19.14); " +
                      "INSERT INTO VendorOrder (OrderId, VendorId) VALUES ((SELECT MAX(OrderId) FROM `Order`), 1); " +
                      "INSERT INTO VendorOrderPackage (VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (LAST_INSERT_ID(), '1Z999AA10123456784', 'UPSG', NOW()); " +
                      "INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (LAST_INSERT_ID(), '910 005565', 1); " +
                      "INSERT IGNORE INTO MarketplaceVendorCarrierXref VALUES ('Walmart', 1, 'UPSG', 'UPS Ground', 'ups')");
            var worker = db.CreateWorker("WalmartTrackingUpdates", 0, false);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            // Exactly one shipping request is expected, carrying the line number, the tracking
            // number and the mapped carrier name.
            string shipment = Assert.Single(standIn.Received("POST /walmart/v3/orders/1796277083023/shipping"));
            Assert.Contains("<lineNumber>1</lineNumber>", shipment);
            Assert.Contains("<trackingNumber>1Z999AA10123456784</trackingNumber>", shipment);
            Assert.Contains("<carrier>UPS</carrier>", shipment);
            Assert.Contains("<methodCode>Standard</methodCode>", shipment);
        }

        [Fact]
        public void WalmartFeedAndItemStatusRecordsTheFeedsResultAndRetriesFailedPrices()
        {
            // a price feed sent an hour ago, whose items 5001 (timed out) and 5002 (system error) failed
            db.Scalar("DELETE e FROM WalmartFeedError e JOIN WalmartFeed f ON f.WalmartFeedId = e.WalmartFeedId WHERE f.DocumentId = @feedId; DELETE FROM WalmartFeed WHERE DocumentId = @feedId; " +
                      "INSERT INTO WalmartFeed (FeedType, DocumentId, Status, SubmissionDate, CreateDate) VALUES ('Price', @feedId, 'SUBMITTED', NOW() - INTERVAL 1 HOUR, NOW() - INTERVAL 1 HOUR); " +
                      "INSERT IGNORE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, ListPrice, Quantity) VALUES (5001, 1, 23.49, 4)",
                new MySqlParameter("@feedId", FEED));
            var worker = db.CreateWorker("WalmartFeedAndItemStatus", 0, false, "WalmartSalesChannelId", "1");

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            // The expected string reads status PROCESSED with 3 items received, 1 succeeded, 2
            // failed and 0 still processing.
            Assert.Equal("PROCESSED 3 1 2 0", db.Scalar("SELECT CONCAT_WS(' ', Status, ItemsReceived, ItemsSucceeded, ItemsFailed, ItemsProcessing) FROM WalmartFeed WHERE DocumentId = @feedId", new MySqlParameter("@feedId", FEED)));
            // Both failed items are recorded. The test expects 5001 to be marked as fixed by a
            // retry and 5002 to be kept as a system error.
            Assert.Equal("5001 SYSTEM_ERROR - FIXED WITH RETRY ERR_EXT_SYS_0001|5002 INGESTION_ERROR SYSTEM_ERROR", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', e.Sku, e.ErrorType, e.Code) ORDER BY e.Sku SEPARATOR '|') FROM WalmartFeedError e JOIN WalmartFeed f ON f.WalmartFeedId = e.WalmartFeedId WHERE f.DocumentId = @feedId",
                new MySqlParameter("@feedId", FEED)));
            // The retry resends 5001 at the list price stored for sales channel 1.
            Assert.Contains(standIn.Received("PUT /walmart/v3/price"), r => r.Contains("<sku>5001</sku>") && r.Contains("amount=\"23.49\""));
        }

        /// <summary>
        /// Gives the item a reduced (promo) price on the stand-in's Walmart; returns the answer's file, for the test to delete.
        /// </summary>
        private string PromoPriceOnWalmart(string sku)
        {
            string answer = Path.Combine(standIn.Data, "GET/walmart/v3/promo/sku", sku);
            Directory.CreateDirectory(Path.GetDirectoryName(answer));
            File.WriteAllText(answer, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<ns2:ServiceResponse xmlns:ns2=\"http://walmart.com/\"><ns2:payload><ns2:itemIdentifier><ns2:sku>" + sku +
                "</ns2:sku></ns2:itemIdentifier><ns2:pricingList><ns2:pricing><ns2:currentPrice><ns2:value currency=\"USD\" amount=\"21.99\"/></ns2:currentPrice>" +
                "<ns2:currentPriceType>REDUCED</ns2:currentPriceType></ns2:pricing></ns2:pricingList></ns2:payload></ns2:ServiceResponse>");
            return answer;
        }

        /// <summary>
        /// Drops the stand-in's records of the requests received since the records given, for the tests that count requests.
        /// </summary>
        private void ForgetRequestsSince(string[] received)
        {
            // Any file in Data/received that is not in the snapshot was recorded after it and is
            // deleted.
            foreach (string request in Directory.GetFiles(Path.Combine(standIn.Data, "received")).Except(received))
                File.Delete(request);
        }

        [Fact]
        public void WalmartFeedAndItemStatusTakesOffThePromoPriceOfAFailedPriceAndSendsThePrice()
        {
            // the feed of the test above, but item 5001 has a promo price on Walmart
            db.Scalar("DELETE e FROM WalmartFeedError e JOIN WalmartFeed f ON f.WalmartFeedId = e.WalmartFeedId WHERE f.DocumentId = @feedId; DELETE FROM WalmartFeed WHERE DocumentId = @feedId; " +
                      "INSERT INTO WalmartFeed (FeedType, DocumentId, Status, SubmissionDate, CreateDate) VALUES ('Price', @feedId, 'SUBMITTED', NOW() - INTERVAL 1 HOUR, NOW() - INTERVAL 1 HOUR); " +
                      "INSERT IGNORE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, ListPrice, Quantity) VALUES (5001, 1, 23.49, 4)",
                new MySqlParameter("@feedId", FEED));
            string promoAnswer = PromoPriceOnWalmart("5001");
            try
            {
                var worker = db.CreateWorker("WalmartFeedAndItemStatus", 0, false, "WalmartSalesChannelId", "1");

                worker.Process();

                // 5001 is still recorded as fixed by a retry even though it first had a promo
                // price to remove.
                Assert.Equal("5001 SYSTEM_ERROR - FIXED WITH RETRY", db.Scalar(
                    "SELECT CONCAT_WS(' ', e.Sku, e.ErrorType) FROM WalmartFeedError e JOIN WalmartFeed f ON f.WalmartFeedId = e.WalmartFeedId WHERE f.DocumentId = @feedId AND e.Sku = '5001'",
                    new MySqlParameter("@feedId", FEED)));
                string[] prices = standIn.Received("PUT /walmart/v3/price");
                // The last two price requests show the order of steps: the promo price is deleted
                // first, and then the base price of 23.49 is sent.
                Assert.Contains("<currentPriceType>BASE</currentPriceType>", prices.Last());
                Assert.Contains("amount=\"23.49\"", prices.Last());
                Assert.Contains("<processMode>DELETE</processMode>", prices[prices.Length - 2]);
            }
            finally
            {
                // The answer file is removed so later tests see no promo price for 5001.
                File.Delete(promoAnswer);
            }
        }

        /// <summary>
        /// Runs WalmartProcessReports on the item report of StandInFiles/GET/walmart/v3/getReport: on Walmart, listing
        /// 5001 costs 25.99 (the listing: 23.49) and 5004 has no stock (the listing: 6).
        /// </summary>
        private BaseWorker RunItemReport(string outbound)
        {
            // The import folder is recreated empty, so the single archived report asserted below
            // comes from this run.
            string reports = Path.Combine(Path.GetTempPath(), "sytefen-walmart-reports") + "/";
            if (Directory.Exists(reports))
                Directory.Delete(reports, true);
            Directory.CreateDirectory(reports);
            // Sales channel 1 and both listings are seeded with INSERT IGNORE, so existing rows
            // keep their values.
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (1, 'Walmart RenroTix', 3); " +
                      "INSERT IGNORE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, ListPrice, Quantity) VALUES (5001, 1, 23.49, 4), (5004, 1, 10.00, 6)");
            // The outbound path passed in is where the job writes its failure files; callers that
            // expect none pass a path that does not exist.
            var worker = db.CreateWorker("WalmartProcessReports", 0, false, "LocalFileImportPath", reports, "LocalFileNameZip", "WalmartItems.zip",
                "LocalFileName", "ItemReport", "ExportFilePath", outbound);
            worker.TaskLastRunFileDate = new DateTime(2026, 1, 1);
            worker.Process();
            // Every caller thus checks that exactly one item report was archived.
            Assert.Single(Directory.GetFiles(reports + "Archive/", "ItemReport_*.csv"));
            return worker;
        }

        [Fact]
        public void WalmartProcessReportsSendsThePriceAndStockChangesWalmartLacks()
        {
            var worker = RunItemReport("/nonexistent/");

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal("price 5001 23.49 4|inventory 5004 10.00 6", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', UpdateType, ProductListingId, ListPrice, Quantity) ORDER BY WalmartItemReportUpdateId SEPARATOR '|') FROM WalmartItemReportUpdate"));
            Assert.Contains(standIn.Received("PUT /walmart/v3/price"), r => r.Contains("<sku>5001</sku>") && r.Contains("amount=\"23.49\""));
            Assert.Contains("<amount>6</amount>", Assert.Single(standIn.Received("PUT /walmart/v3/inventory?sku=5004")));
        }

        [Fact]
        public void WalmartProcessReportsTakesOffAPromoPriceAndSendsThePrice()
        {
            string promoAnswer = PromoPriceOnWalmart("5001");
            // This snapshot lets the finally block drop the extra price requests this test causes.
            string[] received = Directory.GetFiles(Path.Combine(standIn.Data, "received"));
            try
            {
                var worker = RunItemReport("/nonexistent/");

                Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
                string[] prices = standIn.Received("PUT /walmart/v3/price");
                Assert.Contains("<currentPriceType>BASE</currentPriceType>", prices.Last());
                Assert.Contains("amount=\"23.49\"", prices.Last());
                Assert.Contains("<processMode>DELETE</processMode>", prices[prices.Length - 2]);
            }
            finally
            {
                File.Delete(promoAnswer);
                ForgetRequestsSince(received);
            }
        }

        [Fact]
        public void WalmartProcessReportsWritesTheStockUpdatesWalmartRefusedToTheOutboundFolder()
        {
            string outbound = Path.Combine(Path.GetTempPath(), "sytefen-walmart-outbound") + "/";
            if (Directory.Exists(outbound))
                Directory.Delete(outbound, true);
            Directory.CreateDirectory(outbound);
            string inventoryAnswer = Path.Combine(standIn.Data, "PUT/walmart/v3/inventory");
            File.Move(inventoryAnswer, inventoryAnswer + ".off");
            try
            {
                var worker = RunItemReport(outbound);

                Assert.Contains(worker.TaskErrors, e => e.Contains("Error updating inventory for SKU 5004 to 6: Not Found"));
                Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
                string failures = File.ReadAllText(Assert.Single(Directory.GetFiles(outbound, "InventoryFailures_*.csv")));
                // The refused update for 5004 with quantity 6 is written to a CSV in the outbound
                // folder.
                Assert.Contains("5004,6,1,PUBLISHED,", failures);
            }
            finally
            {
                File.Move(inventoryAnswer + ".off", inventoryAnswer);
            }
        }

        [Fact]
        public void WalmartListingUpdatesSendsThePriceStockAndItemFeedsOfChangedListings()
        {
            // listing 6001 (a mouse with stock 5 at a vendor) is on Walmart as item 246810 at 21.00 with no stock and no category
            string exports = Path.Combine(Path.GetTempPath(), "sytefen-walmart-listings") + "/";
            if (Directory.Exists(exports))
                Directory.Delete(exports, true);
            Directory.CreateDirectory(exports);
            // Listing 6001 costs 19.99 with a MAP of 24.99. Its sales channel row still shows
            // 21.00 and no stock, and its ProductModifyDate is a day older than the listing's
            // ModifyDate. The vendor holds 5 units, and category 77 maps to the classification
            // "Computer Mice".
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (1, 'Walmart RenroTix', 3); " +
                      "INSERT IGNORE INTO Product (ProductId, MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES (6001, 'Logitech', 'M185', 'Wireless mouse M185', '097855066001', NOW(), 1); " +
                      "DELETE FROM VendorProduct WHERE VendorSku = 'LIST-6001'; INSERT INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, QtyAvailable, ProductId) VALUES (2, 'LIST-6001', 'Logitech', 'M185', 5, 6001); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, EtilizeCategoryId, ListPrice, Map, ModifyDate) VALUES (6001, 6001, 77, 19.99, 24.99, NOW()); " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SourceProductId, MarketplaceSku, ListPrice, Quantity, ProductModifyDate) VALUES (6001, 1, 6001, '246810', 21.00, 0, NOW() - INTERVAL 1 DAY); " +
                      "INSERT IGNORE INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode) VALUES (3, 77, 'Computer Mice')");
            // MaxFeedsPerHour is 4, which is enough for the price, promo, inventory and item feeds
            // in one run.
            var worker = db.CreateWorker("WalmartListingUpdates", 0, false, "WalmartSalesChannelId", "1", "MaxFeedsPerHour", "4", "ExportFilePath", exports, "ExportFileExtension", ".xml");
            // The last-run date is set an hour back, before the listing's ModifyDate of now.
            worker.TaskLastRunFileDate = DateTime.Now.AddHours(-1);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            // After the run, the sales channel row holds the new price, the stock and the mapped
            // classification.
            Assert.Equal("19.99 5 Computer Mice", db.Scalar("SELECT CONCAT_WS(' ', ListPrice, Quantity, MarketplaceClassificationCode) FROM ProductListingSalesChannel WHERE ProductListingId = 6001 AND SalesChannelId = 1"));
            Assert.Contains("<value amount=\"19.99\">19.99</value>", Assert.Single(standIn.Received("POST /walmart/v3/feeds?feedType=price")));
            string promo = Assert.Single(standIn.Received("POST /walmart/v3/feeds?feedType=promo"));
            Assert.Contains("<currentPriceType>REDUCED</currentPriceType>", promo);
            Assert.Contains("<value amount=\"24.99\">24.99</value>", promo);
            Assert.Contains("<amount>5</amount>", Assert.Single(standIn.Received("POST /walmart/v3/feeds?feedType=inventory")));
            Assert.Contains("<category>Computer Mice</category>", Assert.Single(standIn.Received("POST /walmart/v3/feeds?feedType=item")));
            // Each of the four feeds is also exported as a file and logged as a Submitted
            // WalmartFeed row.
            Assert.Equal(4, Directory.GetFiles(exports, "Walmart*.xml").Length);
            Assert.Equal(4L, db.Scalar("SELECT COUNT(*) FROM WalmartFeed WHERE Status = 'Submitted' AND SubmissionDate >= NOW() - INTERVAL 1 MINUTE"));
        }

        [Fact]
        public void WalmartListingUpdatesLeavesThePromoPricesPastTheFeedsPerHourToTheNextRun()
        {
            // 5001 listings of their own sales channel whose prices fell under their MAP; one promo feed (5000 prices) an hour
            string exports = Path.Combine(Path.GetTempPath(), "sytefen-walmart-promos") + "/";
            if (Directory.Exists(exports))
                Directory.Delete(exports, true);
            Directory.CreateDirectory(exports);
            // The sequence table yields one row for each number from 320001 to 325001, which is
            // 5001 listings. Each has a price of 19.99 under its 24.99 MAP and sits on its own
            // sales channel, 32001, so no other listing joins these feeds.
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (32001, 'Walmart 32001', 3); " +
                      "REPLACE INTO ProductListing (ProductListingId, ListPrice, Map, ModifyDate) SELECT seq, 19.99, 24.99, NOW() - INTERVAL 2 DAY FROM seq_320001_to_325001; " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, MarketplaceSku, MarketplaceClassificationCode, ListPrice, Map, Quantity, ProductModifyDate) " +
                      "SELECT seq, 32001, seq, 'Computer Mice', 21.00, 24.99, 0, NOW() - INTERVAL 1 DAY FROM seq_320001_to_325001");
            string[] received = Directory.GetFiles(Path.Combine(standIn.Data, "received"));
            // Promo requests recorded before this test are counted, so only this test's requests
            // are compared.
            int promosBefore = standIn.Received("POST /walmart/v3/feeds?feedType=promo").Length;
            // Every feed with an id above this value was created by this test and is deleted in
            // the finally block.
            object lastFeed = db.Scalar("SELECT COALESCE(MAX(WalmartFeedId), 0) FROM WalmartFeed");
            try
            {
                var worker = db.CreateWorker("WalmartListingUpdates", 0, false, "WalmartSalesChannelId", "32001", "MaxFeedsPerHour", "1", "ExportFilePath", exports, "ExportFileExtension", ".xml");
                worker.TaskLastRunFileDate = DateTime.Now.AddHours(-1);
                worker.Process();
                var nextRun = db.CreateWorker("WalmartListingUpdates", 0, false, "WalmartSalesChannelId", "32001", "MaxFeedsPerHour", "1", "ExportFilePath", exports, "ExportFileExtension", ".xml");
                // The second run starts from the last-run date the first run left on its worker.
                nextRun.TaskLastRunFileDate = worker.TaskLastRunFileDate;

                nextRun.Process();

                Assert.True(nextRun.TaskErrors.Count == 0, string.Join("\n", nextRun.TaskErrors));
                string[] promos = standIn.Received("POST /walmart/v3/feeds?feedType=promo").Skip(promosBefore).ToArray();
                // With one feed an hour, the first run sends a promo feed without the last
                // listing, and the second run sends a second feed containing 325001.
                Assert.Equal(2, promos.Length);
                Assert.Contains("<sku>325001</sku>", promos[1]);
            }
            finally
            {
                ForgetRequestsSince(received);
                // All listings, channel rows and feeds the test created are removed, so the 5001
                // rows cannot affect other tests.
                db.Scalar("DELETE FROM WalmartFeed WHERE WalmartFeedId > @lastFeed; DELETE FROM ProductListingSalesChannel WHERE SalesChannelId = 32001; DELETE FROM ProductListing WHERE ProductListingId BETWEEN 320001 AND 325001",
                    new MySqlParameter("@lastFeed", lastFeed));
            }
        }

        // the feed of StandInFiles/GET/walmart/v3/feeds
        private const string FEED = "184A1C3F-FEED-4C1D-9D55-3E0B0F4B2C7A";

        private static Order Order(string purchaseOrderId, params string[] lineStatuses)
        {
            // One line is built per status given, numbered from 1, with SKU0, SKU1 and so on, a
            // quantity of "1" and a product charge of 10.
            return new Order
            {
                purchaseOrderId = purchaseOrderId,
                orderLines = lineStatuses.Select((status, i) => new orderLineType
                {
                    lineNumber = (i + 1).ToString(),
                    item = new itemType { sku = "SKU" + i },
                    orderLineQuantity = new quantityType { amount = "1" },
                    charges = new[] { new chargeType { chargeTypeName = "PRODUCT", chargeAmount = new moneyType { amount = 10m } } },
                    orderLineStatuses = new[] { new orderLineStatusType { status = status } }
                }).ToArray()
            };
        }

        [Fact]
        public void WalmartOrderStatusFollowsItsLines()
        {
            var service = new WalmartOrderService(1);
            // Each entry maps a pair of line statuses to the order status expected. For example,
            // one shipped line and one still acknowledged give "Partially Shipped", while shipped
            // plus cancelled gives "Shipped".
            var expected = new Dictionary<string, string[]>
            {
                { "Unshipped", new[] { "Acknowledged", "Acknowledged" } },
                { "Partially Shipped", new[] { "Shipped", "Acknowledged" } },
                { "Shipped", new[] { "Shipped", "Cancelled" } },
                { "Cancelled", new[] { "Cancelled", "Cancelled" } }
            };
            foreach (var statuses in expected)
            {
                // The order is deleted on each pass, so every status pair is processed as a new
                // order.
                DeleteWalmartOrder("STATUS-TEST");
                List<string> errors;
                service.ProcessWalmartOrderChanges(Order("STATUS-TEST", statuses.Value), 0.88, out errors);
                Assert.Empty(errors);
                Assert.Equal(statuses.Key, db.Scalar("SELECT Status FROM WalmartOrder WHERE PurchaseOrderId = 'STATUS-TEST'"));
            }
        }

        [Fact]
        public void WalmartOrderWithAnUnreadableLineIsNotSaved()
        {
            DeleteWalmartOrder("BAD-LINE");
            var order = Order("BAD-LINE", "Created");
            // A quantity that does not parse must produce exactly one error and no saved order.
            order.orderLines[0].orderLineQuantity.amount = "two";
            List<string> errors;
            new WalmartOrderService(1).ProcessWalmartOrderChanges(order, 0.88, out errors);
            Assert.Single(errors);
            Assert.Null(db.Scalar("SELECT WalmartOrderId FROM WalmartOrder WHERE PurchaseOrderId = 'BAD-LINE'"));
        }
    }
}
