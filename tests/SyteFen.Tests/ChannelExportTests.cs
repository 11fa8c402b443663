using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    [Collection("Vault")]
    public class ChannelExportTests : IClassFixture<StandInServer>
    {
        private static readonly string Svc = Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc";
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;

        public ChannelExportTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;
        }

        /// <summary>
        /// Sales channel 18101 with two listings under the repricer, one inactive, and an export folder emptied.
        /// </summary>
        private string RepricerListings(string folder)
        {
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (18101, 'Repricer test', 1); " +
                      "REPLACE INTO Product (ProductId, MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES (18101, 'Logitech', 'K120-T', 'Keyboard', '097855070001', NOW(), 1); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, ListPrice, ModifyDate) VALUES (18101, 18101, 14.99, NOW()), (18102, NULL, 5.00, NOW()); " +
                      "REPLACE INTO VendorProduct (VendorProductId, VendorId, VendorSku, ProductId, Cost) VALUES (18101, 1, 'T-18101', 18101, 9.10); " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, SellerSku, MarketplaceSku, ListPrice, Map, Quantity, Active) VALUES " +
                      "(18101, 18101, 18101, 'KB,120', 'B00ASIN001', 14.99, 13.00, 7, 1), (18102, 18102, 18101, 'OFF-1', NULL, 5.00, NULL, 2, 0); " +
                      "REPLACE INTO ProductListingRepricer (ProductListingSalesChannelId, MinPrice, MaxPrice, ManualPrice, StrategyId, Managed) VALUES " +
                      "(18101, 12.5, 19.99, NULL, 4, 1), (18102, 4, 6, NULL, 4, 1)");
            string path = Path.Combine(Svc, "tests", folder) + "/";
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return path;
        }

        private BaseWorker Run(string taskName, bool isFtp, string path, params string[] parameters)
        {
            var worker = db.CreateWorker(taskName, 0, isFtp, new[] { "SalesChannelId", "18101", "ExportFilePath", path, "ExportFileName", taskName }.Concat(parameters).ToArray());
            worker.Process();
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            return worker;
        }

        [Fact]
        public void CmaxExportWritesItsHeaderAndRowsToTheDatedFile()
        {
            string path = RepricerListings("cmax");

            Run("AmazonExportCmax", false, path);

            string file = Assert.Single(Directory.GetFiles(path));
            Assert.StartsWith("AmazonExportCmax_", Path.GetFileName(file));
            Assert.Equal(new[] { "SKU\tSellingVenue\tUPC\tASIN\tMinSellingPrice\tMaxSellingPrice\tMAP\tRepricingModelId\tQuantity",
                "\"KB,120\"\tAmazonUS\t097855070001\tB00ASIN001\t12.50\t19.99\t13.00\t4\t7" }, File.ReadAllLines(file));
        }

        [Fact]
        public void AppEagleExportArchivesTheLastFileAndWritesTheFileTheRepricerPicksUp()
        {
            string path = RepricerListings("appeagle");
            File.WriteAllText(path + "EbayAppEagleExport_20261201_0900.csv", "old");

            var worker = Run("EbayAppEagleExport", false, path, "AppEagleMarketplaceId", "3");

            Assert.True(File.Exists(path + "Archive/EbayAppEagleExport_20261201_0900.csv"));
            string[] expected = { "SKU,INVENTORY,MARKETPLACE_ID,CURRENCY,MIN_PRICE,MAX_PRICE,MANUAL_PRICE,MAP_PRICE,MANAGED,STRATEGY_ID",
                "\"KB,120\",7,3,USD,12.50,19.99,,13.00,1,4" };
            Assert.Equal(expected, File.ReadAllLines(path + worker.LastFileName));
            Assert.Equal(expected, File.ReadAllLines(path + "AppEagle.csv"));
        }

        [Fact]
        public void FeedvisorExportUploadsThePricingFileByFtpAndArchivesIt()
        {
            string path = RepricerListings("feedvisor");
            string ftpFile = Path.Combine(Svc, "ftproot", "tests-feedvisor", "PricingFBM.csv");
            Directory.CreateDirectory(Path.GetDirectoryName(ftpFile));
            File.Delete(ftpFile);

            Run("AmazonRenroTixFeedvisorExport", true, path, "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass", "FtpFilePath", "/tests-feedvisor/");

            Assert.Equal(new[] { "SKU,Amazon Seller SKU,ASIN,Cost ($),Amazon Fee (%),Shipping Cost ($),Floor Price,Ceiling Price,Reprice (0/1),Buy Box Share,Available Quantity,Listed Price on Amazon,Shipping Price on Amazon",
                "18101,\"KB,120\",B00ASIN001,9.10,10.00,0.00,12.50,19.99,1,,7,14.99," }, File.ReadAllLines(ftpFile));
            Assert.Single(Directory.GetFiles(path + "Archive/"));
        }

        [Fact]
        public void GoogleShoppingListingUpdatesWritesTheFeedsListingsAndReportsThoseWithoutPage()
        {
            string path = RepricerListings("google");
            db.Scalar("DELETE FROM ProductListingShoppingFeed WHERE ShoppingFeedId = 18101; " +
                      "INSERT INTO ProductListingShoppingFeed (ShoppingFeedId, ProductListingSalesChannelId, GoogleProductCategory, GoogleProductType, Link, ImageLink, Active) VALUES " +
                      "(18101, 18101, 'Keyboards', 'Input', 'https://shop.example/p/18101', NULL, 1), (18101, 18102, NULL, NULL, NULL, NULL, 1), (18101, 18102, NULL, NULL, 'https://shop.example/p/18102', NULL, 0)");
            var worker = db.CreateWorker("GoogleShoppingListingUpdates", 0, false, "ShoppingFeedId", "18101", "ExportFilePath", path, "ExportFileName", "Google");

            worker.Process();

            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            Assert.StartsWith("An error occured while trying to initialize Google Listing", Assert.Single(worker.TaskErrors));
            string[] lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(path, "Google_*.txt"))).Where(l => l != "").ToArray();
            Assert.Equal(2, lines.Length);
            Assert.Equal("18101\tLogitech Keyboard\tKeyboard\tKeyboards\tInput\thttps://shop.example/p/18101\t\tnew\tin stock\t14.99 USD\t\tLogitech\t097855070001\tK120-T\t" + new string('\t', 11), lines[1]);
        }

        private const string CHANNEL_ADVISOR_ORDERS = "DELETE FROM ChannelAdvisorOrderLine WHERE ChannelAdvisorOrderId BETWEEN 18301 AND 18303; DELETE FROM ChannelAdvisorOrder WHERE ChannelAdvisorOrderId BETWEEN 18301 AND 18303; " +
            "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (10, 'eBay'); REPLACE INTO ProductListing (ProductListingId, ProductId, ListPrice, ModifyDate) VALUES (18001, 18101, 14.99, NOW()); ";

        [Fact]
        public void ChannelAdvisorGetOrdersStoresTheOrdersOfEachPageWithTheirLinesEarningsAndInternalOrder()
        {
            RepricerListings("ca-orders");
            db.Scalar(CHANNEL_ADVISOR_ORDERS);
            var worker = db.CreateWorker("ChannelAdvisorGetOrders", 0, false, "DeveloperKey", "key-18", "Password", "pw-18", "AccountId", "acct-18",
                "EbayEstimatedEarningsMultiplier", "0.88", "EbayPayPalMarkup", "0.03");

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal("10 Cleared Unshipped Ground 34.98 1 1830101 18001 K120-T 2 26.38", db.Scalar(
                "SELECT CONCAT_WS(' ', o.SalesChannelId, o.OrderStatus, o.ShippingStatus, o.ShippingClass, o.OrderTotal, i.MarketplaceOrderId = '18301', l.LineItemId, l.Sku, l.MfgPartNo, l.Quantity, l.EstimatedEarnings) " +
                "FROM ChannelAdvisorOrder o JOIN ChannelAdvisorOrderLine l ON l.ChannelAdvisorOrderId = o.ChannelAdvisorOrderId JOIN `Order` i ON i.OrderId = o.InternalOrderId WHERE o.ChannelAdvisorOrderId = 18301"));
            string[] requests = standIn.Received("POST /channeladvisor/OrderService.asmx").Where(r => r.Contains("<DeveloperKey>key-18<")).ToArray();
            Assert.Equal(2, requests.Length);
            Assert.Contains("<PageNumberFilter>2</PageNumberFilter>", requests[1]);
        }

        /// <summary>
        /// CA orders 18302 (one UPS package) and 18303 (two FedEx packages, ordered quantity 2, of which shippedOf18303 shipped).
        /// </summary>
        private BaseWorker RunTrackingUpdates(int shippedOf18303)
        {
            RepricerListings("ca-tracking");
            string orders = Path.Combine(Svc, "ftproot", "Orders");
            Directory.CreateDirectory(orders);
            foreach (string file in Directory.GetFiles(orders, "TrackingNumbers_ChannelAdvisorTracking_*"))
                File.Delete(file);
            db.Scalar(CHANNEL_ADVISOR_ORDERS +
                      "DELETE FROM VendorOrderPackageItem WHERE VendorOrderPackageId BETWEEN 18302 AND 18304; DELETE FROM VendorOrderPackage WHERE VendorOrderPackageId BETWEEN 18302 AND 18304; " +
                      "REPLACE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (18302, '18302', NOW(), NOW(), 1), (18303, '18303', NOW(), NOW(), 1); " +
                      "REPLACE INTO VendorOrder (VendorOrderId, OrderId, VendorId) VALUES (18302, 18302, 1), (18303, 18303, 1); " +
                      "INSERT INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, CarrierDescription, ShipDate) VALUES " +
                      "(18302, 18302, '1ZT18', 'UPSG', 'UPS Ground', '2026-12-16'), (18303, 18303, '7700A', 'FDXG', 'FedEx Ground', '2026-12-16'), (18304, 18303, '7700B', 'FDXG', 'FedEx Ground', '2026-12-16'); " +
                      "INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (18302, 'K120', 1), (18303, 'K120', 1), (18304, 'K-120', @shipped - 1); " +
                      "INSERT INTO ChannelAdvisorOrder (ChannelAdvisorOrderId, SalesChannelId, ShippingStatus, ShippingClass, InternalOrderId, CreateDate) VALUES " +
                      "(18302, 10, 'Unshipped', 'Ground', 18302, NOW()), (18303, 10, 'PartiallyShipped', 'Standard', 18303, NOW()); " +
                      "INSERT INTO ChannelAdvisorOrderLine (ChannelAdvisorOrderId, LineItemId, Sku, MfgPartNo, Quantity) VALUES (18302, 1, '18001', 'K120', 1), (18303, 1, '18001', 'K120', 2)",
                new MySqlParameter("@shipped", shippedOf18303));
            var worker = db.CreateWorker("ChannelAdvisorTrackingUpdates", 0, false, "DeveloperKey", "key-shipped-" + shippedOf18303, "Password", "pw-18", "AccountId", "acct-18",
                "ExportFilePath", Path.Combine(Svc, "tests", "ca-tracking") + "/");
            worker.Process();
            return worker;
        }

        [Fact]
        public void ChannelAdvisorTrackingUpdatesShipsASinglePackageByTheServiceAndSeveralByTheFtpFile()
        {
            var worker = RunTrackingUpdates(2);

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            string update = Assert.Single(standIn.Received("POST /channeladvisor/FulfillmentService.asmx"), r => r.Contains("<UpdateOrderFulfillments") && r.Contains("<DeveloperKey>key-shipped-2<"));
            Assert.Contains("<orderID>18302</orderID><fulfillmentUpdateList><FulfillmentUpdateSubmit><FulfillmentID>183021</FulfillmentID><FulfillmentType>Ship</FulfillmentType>" +
                "<FulfillmentStatus>Complete</FulfillmentStatus><CarrierCode>UPS</CarrierCode><ClassCode>Ground</ClassCode><TrackingNumber>1ZT18</TrackingNumber>", update);
            string file = Assert.Single(Directory.GetFiles(Path.Combine(Svc, "ftproot", "Orders"), "TrackingNumbers_ChannelAdvisorTracking_*"));
            Assert.Equal(new[] { "18303\t18001\t7700A\t12/16/2026\tFedEx\tGround\t1\t\t\t\t", "18303\t18001\t7700B\t12/16/2026\tFedEx\tGround\t1\t\t\t\t" },
                File.ReadAllLines(file).Skip(1));
        }

        [Fact]
        public void ChannelAdvisorTrackingUpdatesReportsAnOrderShippedInPartAndSendsNothingForIt()
        {
            var worker = RunTrackingUpdates(1);

            Assert.Equal("ChannelAdvisorOrderId 18303: Qty Ordered Items (2) <> Qty Shipped Items (1)", Assert.Single(worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            Assert.Empty(Directory.GetFiles(Path.Combine(Svc, "ftproot", "Orders"), "TrackingNumbers_ChannelAdvisorTracking_*"));
        }

        /// <summary>
        /// Runs the PayPal updates on the settlement report in an SFTP folder of its own, CA orders 18302 and 18303 having the invoice ids given.
        /// </summary>
        private BaseWorker RunPayPalUpdates(string invoiceOf18303)
        {
            string paypal = Path.Combine(Svc, "tests", "paypal") + "/";
            if (Directory.Exists(paypal))
                Directory.Delete(paypal, true);
            Directory.CreateDirectory(paypal + "errors");
            Directory.CreateDirectory("/home/sftpuser/paypal-tests");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorFiles", "STL-20261217.01.009.CSV"), "/home/sftpuser/paypal-tests/STL-20261217.01.009.CSV", true);
            db.Scalar(CHANNEL_ADVISOR_ORDERS + "DELETE FROM EbayTransaction WHERE TransactionId LIKE '5TY1830%'; " +
                      "INSERT INTO ChannelAdvisorOrder (ChannelAdvisorOrderId, ClientOrderIdentifier, CreateDate) VALUES (18302, '18302-EBAY', NOW()), (18303, @invoice, NOW())",
                new MySqlParameter("@invoice", invoiceOf18303));
            var worker = db.CreateWorker("PayPalTransactionUpdates", 0, true, "FtpUrl", "127.0.0.1", "FtpUserId", "sftpuser", "FtpPassword", "sftppass",
                "FtpFilePath", "/home/sftpuser/paypal-tests/", "FtpPartialFileName", "STL-", "LocalFilePath", paypal, "ErrorFilePath", paypal + "errors/");
            worker.TaskLastRunFileDate = new DateTime(2026, 1, 1);
            worker.Process();
            return worker;
        }

        [Fact]
        public void PayPalTransactionUpdatesRecordsTheSettlementsPaymentsAndRefundsOfTheOrders()
        {
            var worker = RunPayPalUpdates("18303-EBAY");

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal("18302 Payment 14.99 -0.74 2026-12-17 10:15:05|18303 Refund -29.98 0.87 2026-12-17 16:40:02", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', ChannelAdvisorOrderId, TransactionType, Amount, FeeAmount, TransactionDate) ORDER BY TransactionId SEPARATOR '|') FROM EbayTransaction WHERE TransactionId LIKE '5TY1830%'"));
            Assert.Equal(new[] { "STL-20261217.01.009.CSV" }, Directory.GetFiles(Path.Combine(Svc, "tests", "paypal", "Archive")).Select(Path.GetFileName));
        }

        [Fact]
        public void PayPalTransactionUpdatesWritesTheRowsOfNoKnownOrderToTheErrorFile()
        {
            var worker = RunPayPalUpdates("OTHER");

            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            Assert.Contains("No ChannelAdvisor order has the invoice id 18303-EBAY.", Assert.Single(worker.TaskErrors));
            string errors = Assert.Single(Directory.GetFiles(Path.Combine(Svc, "tests", "paypal", "errors")));
            Assert.StartsWith("5TY18303RF0000002,18303-EBAY,", File.ReadAllLines(errors)[1]);
        }

        /// <summary>
        /// Runs the ChannelAdvisor report task on the report put in an FTP folder of its own.
        /// </summary>
        private BaseWorker RunReportDownload(string taskName, string fileName, string content)
        {
            string ftp = Path.Combine(Svc, "ftproot", "tests-ca-reports");
            string local = Path.Combine(Svc, "tests", "ca-reports") + "/";
            foreach (string folder in new[] { ftp, local })
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(Path.Combine(ftp, fileName), content);
            var worker = db.CreateWorker(taskName, 0, true, "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass", "FtpFilePath", "/tests-ca-reports/",
                "FtpPartialFileName", fileName.Substring(0, fileName.LastIndexOf('_') + 1), "LocalFilePath", local, "SalesChannelId", "18101", "MarketplaceId", "3");
            worker.Process();
            return worker;
        }

        [Fact]
        public void WalmartTransactionUpdatesRecordsTheLinesTransactionsAsTheOrdersPaymentAndReportsUnknownLines()
        {
            db.Scalar("DELETE t FROM WalmartOrderTransaction t JOIN WalmartOrderLine l ON l.WalmartOrderLineId = t.WalmartOrderLineId WHERE l.WalmartOrderId = 18401; " +
                      "INSERT IGNORE INTO WalmartOrder (WalmartOrderId, PurchaseOrderId, OrderDate, Status, CreateDate, ModifyDate, ModifyUser) VALUES (18401, 'W18-PO-1', NOW(), 'Shipped', NOW(), NOW(), 1); " +
                      "INSERT IGNORE INTO WalmartOrderLine (WalmartOrderLineId, WalmartOrderId, LineNumber, Status, QtyAmount, ProductAmount, EstimatedEarnings) VALUES (18401, 18401, 1, 'Shipped', 1, 24.99, 21.99)");

            var worker = RunReportDownload("WalmartTransactionUpdates", "CA_Walmart_Transactions_12182026.csv", "PurchaseOrderId,LineNumber,TransactionType,TransactionDate,Amount\n" +
                "W18-PO-1,1,Sale,2026-12-18 09:00:00,24.99\nW18-PO-1,1,Commission,2026-12-18 09:00:00,-3.24\nW18-PO-1,2,Sale,2026-12-18 09:00:00,5.00\n");

            Assert.Equal("Walmart order W18-PO-1 has no line 2.", Assert.Single(worker.TaskErrors));
            Assert.Equal("21.75 2026-12-18 09:00:00", db.Scalar("SELECT CONCAT_WS(' ', PaymentAmount, PaymentDate) FROM WalmartOrder WHERE WalmartOrderId = 18401"));
        }

        [Fact]
        public void WalmartProductTypeUpdatesGivesTheChannelsListingsTheirPreferredOrSuggestedProductType()
        {
            RepricerListings("ca-product-types");

            var worker = RunReportDownload("WalmartProductTypeUpdates", "CA_Walmart_Product_Type_Report_20261218.txt",
                "Walmart SKU\tProduct Listing ID\tItem ID\tItem Title\tSuggested Product Type\tSuggested Product Type ID\tPreferred Product Type\tPreferred Product Type ID\n" +
                "A\t18101\t1\tKeyboard\tKeyboards\t1\tComputer Keyboards\t2\nB\t18102\t2\tOff\tCables\t3\t\t\nC\t18999\t3\tNone\tMice\t4\t\t\n");

            Assert.StartsWith("No listing 18999 (None) on sales channel 18101", Assert.Single(worker.TaskErrors));
            Assert.Equal("18101 Computer Keyboards|18102 Cables", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', ProductListingId, MarketplaceClassificationCode) ORDER BY ProductListingId SEPARATOR '|') FROM ProductListingSalesChannel WHERE SalesChannelId = 18101"));
        }

        [Fact]
        public void EbayTransactionUpdatesAddsTheChangedEbayOrdersPaymentsAndRefundsNotRecordedYet()
        {
            db.Scalar(CHANNEL_ADVISOR_ORDERS + "DELETE FROM EbayTransaction WHERE TransactionId LIKE '5TY1830%'; " +
                      "INSERT INTO ChannelAdvisorOrder (ChannelAdvisorOrderId, ClientOrderIdentifier, SalesChannelId, OrderStatus, ModifyDate, CreateDate) VALUES " +
                      "(18303, '18303-EBAY', 10, 'Cleared', NOW(), NOW()), (18302, '18302-EBAY', 10, 'Pending', NOW(), NOW()); " +
                      "INSERT INTO EbayTransaction (ChannelAdvisorOrderId, TransactionId, TransactionType, Amount, CreateDate, CreateUser) VALUES (18303, '5TY18303AA0000001', 'Payment', 29.98, NOW(), 1)");
            var worker = db.CreateWorker("EbayTransactionUpdates", 0, false);
            worker.TaskLastRunDate = DateTime.Now;

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal("Payment 29.98 |Refund -5.00 2026-12-17 16:40:02", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT(TransactionType, ' ', Amount, ' ', IFNULL(TransactionDate, '')) ORDER BY TransactionId SEPARATOR '|') FROM EbayTransaction WHERE ChannelAdvisorOrderId = 18303"));
            Assert.Contains("<OrderID>18303-EBAY</OrderID>", Assert.Single(standIn.Received("POST /ebay/ws/api.dll")));
        }

        [Fact]
        public void ChannelAdvisorListingAllUpdatesSendsTheChangedEbayListingsAndTakesOffThoseWithoutDetails()
        {
            string path = RepricerListings("ca-listings");
            string ftp = Path.Combine(Svc, "ftproot", "tests-ca-listings");
            if (Directory.Exists(ftp))
                Directory.Delete(ftp, true);
            Directory.CreateDirectory(ftp);
            db.Scalar("INSERT INTO Marketplace (MarketplaceId, Name) SELECT 18001, 'eBay' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM Marketplace WHERE Name = 'eBay'); " +
                      "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (10, 'eBay'); INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (18103, 'Walmart 18103', 3); " +
                      "UPDATE SalesChannel SET ChannelAdvisor = 1, MarketplaceId = (SELECT MarketplaceId FROM Marketplace WHERE Name = 'eBay') WHERE SalesChannelId = 10; " +
                      "UPDATE ProductListing SET EtilizeCategoryId = 18101 WHERE ProductListingId = 18101; " +
                      "INSERT IGNORE INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode) SELECT MarketplaceId, 18101, '33963' FROM Marketplace WHERE Name = 'eBay'; " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, SourceProductId, ListPrice, Quantity, Active, CreateDate, ModifyDate) VALUES " +
                      "(18111, 18101, 10, 18101, 14.99, 0, 1, NOW(), NOW()), (18112, 18102, 10, 18102, 5.00, 0, 1, NOW(), NOW()), (18113, 18101, 18103, 18101, 13.49, 0, 1, NOW(), NOW())");
            var worker = db.CreateWorker("ChannelAdvisorListingAllUpdates", 0, true, "EbaySalesChannelId", "10", "ExportFilePath", path, "ExportFileName", "CaListings",
                "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass", "FtpFilePath", "/tests-ca-listings/");
            worker.TaskLastRunFileDate = DateTime.Now.AddMinutes(-5);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            string[][] rows = File.ReadAllLines(Assert.Single(Directory.GetFiles(ftp))).Select(r => r.Split('\t')).ToArray();
            Func<string, int> column = name => Array.IndexOf(rows[0], name);
            Assert.Equal("18101 Logitech Keyboard K120-T 097855070001 0 33963 14.99", string.Join("|", rows.Skip(1).Select(r => string.Join(" ", r[0], r[1], r[3], r[8],
                r[column("Quantity")], r[column("eBay Category ID")], r[column("eBay Price")]))));
            // the keyboard's price on the Walmart sales channel
            Assert.Equal("13.49", rows[1][column("Walmart Price")]);
            Assert.Equal("0 3", db.Scalar("SELECT CONCAT_WS(' ', Active, ProductListingStatusReasonId) FROM ProductListingSalesChannel WHERE ProductListingSalesChannelId = 18112"));
        }

        [Fact]
        public void ChannelAdvisorListingAllUpdatesFailsAndKeepsItsFileDateWhenTheFtpServerRefusesTheFile()
        {
            string path = RepricerListings("ca-listings-refused");
            db.Scalar("INSERT INTO Marketplace (MarketplaceId, Name) SELECT 18001, 'eBay' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM Marketplace WHERE Name = 'eBay'); " +
                      "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (10, 'eBay'); " +
                      "UPDATE SalesChannel SET ChannelAdvisor = 1, MarketplaceId = (SELECT MarketplaceId FROM Marketplace WHERE Name = 'eBay') WHERE SalesChannelId = 10; " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, SourceProductId, ListPrice, Quantity, Active, CreateDate, ModifyDate) VALUES " +
                      "(18111, 18101, 10, 18101, 14.99, 0, 1, NOW(), NOW())");
            var worker = db.CreateWorker("ChannelAdvisorListingAllUpdates", 0, true, "EbaySalesChannelId", "10", "ExportFilePath", path, "ExportFileName", "CaListings",
                "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "not-the-password", "FtpFilePath", "/tests-ca-listings/");
            DateTime fileDate = DateTime.Now.AddMinutes(-5);
            worker.TaskLastRunFileDate = fileDate;

            worker.Process();

            Assert.Contains(worker.TaskErrors, e => e.StartsWith("Failed to Write File to Server"));
            Assert.Equal(TaskStatusEnum.Failed, worker.TaskStatus);
            Assert.Equal(fileDate, worker.TaskLastRunFileDate);
        }

        [Fact]
        public void AmazonReportPickupLogsMwsErrorAnswerWithItsStatusTypeRequestIdAndXml()
        {
            const string ERROR = "<ErrorResponse><Error><Type>Sender</Type><Code>AccessDenied</Code><Message>Access denied</Message></Error><RequestId>7a9f-mws</RequestId></ErrorResponse>";
            db.Scalar("DELETE FROM MarketplaceReportRequest; DELETE FROM AmazonFeed; INSERT INTO AmazonFeed (FeedId, FeedType, FeedProcessingStatus, CreateDate, ModifyUser) " +
                      "VALUES ('18001', '_POST_FLAT_FILE_FULFILLMENT_DATA_', '_SUBMITTED_', NOW(), 1)");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8093/");
            listener.Start();
            Task.Run(() =>
            {
                var context = listener.GetContext();
                context.Request.InputStream.CopyTo(Stream.Null);
                context.Response.StatusCode = 401;
                byte[] body = Encoding.UTF8.GetBytes(ERROR);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            try
            {
                var worker = db.CreateWorker("AmazonReportPickup", 0, false, "AccessKeyId", "AKIAIOSFODNN7EXAMPLE", "SecretAccessKey", "wJalrXUtnFEMI/K7MDENG",
                    "ServiceUrl", "http://127.0.0.1:8093/amazon", "MarketplaceId", "ATVPDKIKX0DER", "MerchantId", "A2SELLER", "ReportFilePath", "/tmp/");
                worker.Process();

                Assert.Contains("Caught Exception Retrieving Feed: Access denied Response Status Code: 401 Error Code: AccessDeniedError Type: Sender Request ID: 7a9f-mws\nXML: " + ERROR,
                    Assert.Single(worker.TaskErrors));
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
