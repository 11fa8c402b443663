/*
 * Runs the Rakuten tasks against the Vault database and a local FTP server whose folders live
 * under FtpRoot. Each test seeds its rows, copies or builds its input file in the task's own FTP
 * folder, runs the task through Run with the FTP settings, sales channel 6 and its own name/value
 * parameters, and then checks database rows, written files and the FTP folder. The constructor
 * makes sure marketplace 22000 and sales channel 6 exist before every test.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    [Collection("Vault")]
    public class RakutenTests
    {
        /// <summary>
        /// Folder the FTP server serves; FtpFilePath values in Run are relative to it, so a file
        /// copied under it is the one the task finds.
        /// </summary>
        private static readonly string FtpRoot = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "ftproot");
        /// <summary>
        /// Input files shipped with the test binaries.
        /// </summary>
        private static readonly string Files = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RakutenFiles");
        private readonly VaultDatabase db;

        public RakutenTests(VaultDatabase db)
        {
            this.db = db;
            // INSERT IGNORE leaves the rows as they are when an earlier test already created them.
            db.Scalar("INSERT IGNORE INTO Marketplace (MarketplaceId, Name) VALUES (22000, 'Rakuten'); INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (6, 'Rakuten RenroTix', 22000)");
        }

        private static string Folder(string name)
        {
            // The folder is emptied and recreated; the trailing separator lets callers append file
            // names and the Archive/ subfolder.
            string folder = Path.Combine(Path.GetTempPath(), "sytefen-rakutentests", name) + "/";
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The task's own folder of the FTP server, emptied.
        /// </summary>
        private static string FtpFolder(string taskName)
        {
            // This path under FtpRoot is the same folder that Run passes as FtpFilePath.
            string folder = FtpRoot + "/rakutentests/" + taskName + "/";
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The task run as the program runs it, on its files put in its own folder of the FTP server.
        /// </summary>
        private BaseWorker Run(string taskName, params string[] parameterNamesAndValues)
        {
            // Parameters alternate name and value: the FTP settings, the task's folder and channel
            // 6 come first, then the caller's pairs.
            var worker = db.CreateWorker(taskName, 0, true, new[] { "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass", "FtpFilePath", "/rakutentests/" + taskName + "/",
                "SalesChannelId", "6" }.Concat(parameterNamesAndValues).ToArray());
            // as the demo's tasks: a file date in the past (a first run without one finds nothing)
            worker.TaskLastRunFileDate = new DateTime(2026, 1, 1);
            worker.Process();
            // Any reported error or a status other than Completed fails the test here, so a test
            // expecting errors builds its worker itself.
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            return worker;
        }

        private string Row(string sql)
        {
            // Convert.ToString lets numbers and text from a query be compared as strings.
            return Convert.ToString(db.Scalar(sql));
        }

        [Fact]
        public void RakutenGetOrdersStoresTheReceiptsWithTheirInternalOrders()
        {
            // Lines are deleted before their orders, both limited to receipts starting R-221, the
            // ones in the input file.
            db.Scalar("DELETE l FROM RakutenOrderLine l JOIN RakutenOrder o ON o.RakutenOrderId = l.RakutenOrderId WHERE o.ReceiptId LIKE 'R-221%'; DELETE FROM RakutenOrder WHERE ReceiptId LIKE 'R-221%'");
            File.Copy(Path.Combine(Files, "RakutenOrders_20261217.txt"), FtpFolder("RakutenGetOrders") + "RakutenOrders_20261217.txt");

            // CostMarkup 85 and AdditionalFlatAmount 0.99 drive the earnings checked below: one
            // K120 unit of R-22102 earns 28.75, so the two K120 units of R-22101 earn 2 × 28.75 =
            // 57.50.
            Run("RakutenGetOrders", "FtpPartialFileName", "RakutenOrders", "FtpFileName", "RakutenOrders.txt", "CostMarkup", "85", "AdditionalFlatAmount", "0.99",
                "LocalFilePath", Folder("Orders"), "LocalFileImportPath", Folder("Orders"));

            // earnings: (price x 85% - 0.99) for each unit
            Assert.Equal("R-22101 Austin 6 1 221011 K120 2 0 57.50|R-22101 Austin 6 1 221012 H390 1 0 41.50|R-22102 Reno 6 1 221021 K120 1 1 28.75",
                Row("SELECT GROUP_CONCAT(CONCAT_WS(' ', o.ReceiptId, o.ShipToCity, o.SalesChannelId, o.InternalOrderId IS NOT NULL, l.ReceiptItemId, l.Sku, l.Quantity, l.QtyShipped, l.EstimatedEarnings) " +
                    "ORDER BY l.ReceiptItemId SEPARATOR '|') FROM RakutenOrder o JOIN RakutenOrderLine l ON l.RakutenOrderId = o.RakutenOrderId WHERE o.ReceiptId LIKE 'R-221%'"));
            // The processed file is removed from the FTP folder.
            Assert.False(File.Exists(FtpRoot + "/rakutentests/RakutenGetOrders/RakutenOrders_20261217.txt"));
        }

        [Fact]
        public void RakutenGetPaymentsGivesTheOrdersTheirPayments()
        {
            // ON DUPLICATE KEY UPDATE clears an earlier run's payment so the amount checked is
            // written by this run.
            db.Scalar("INSERT INTO RakutenOrder (ReceiptId, OrderDate, CreateDate, ModifyDate, ModifyUser) VALUES ('R-22001', '2026-12-16', NOW(), NOW(), 1) ON DUPLICATE KEY UPDATE PaymentAmount = NULL");
            using (var zip = new ZipFile())
            {
                // The empty directory name puts PaymentReport.txt at the zip's root, the same name
                // the task is given as LocalFileName.
                zip.AddFile(Path.Combine(Files, "PaymentReport.txt"), "");
                zip.Save(FtpFolder("RakutenGetPayments") + "Payments_20261217.zip");
            }

            Run("RakutenGetPayments", "FtpPartialFileName", "Payments", "FtpFileName", "Payments.zip", "LocalFileNameZip", "Payments.zip", "LocalFileName", "PaymentReport.txt",
                "LocalFilePath", Folder("Payments"), "LocalFileImportPath", Folder("Payments"));

            Assert.Equal("30.00 2026-12-18", Row("SELECT CONCAT_WS(' ', PaymentAmount, DATE(PaymentDate)) FROM RakutenOrder WHERE ReceiptId = 'R-22001'"));
        }

        [Fact]
        public void RakutenInventoryExportSendsPriceChangesAndNewProductsAtTheirListPrice()
        {
            // Listing 22201 is already on the channel as RK-22201 but its channel price 30.00
            // differs from its list price 34.99; listing 22202 has no marketplace SKU yet; listing
            // 22203 has no product at all. Both categories have classification codes for
            // marketplace 22000.
            db.Scalar("INSERT IGNORE INTO Product (ProductId, MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES " +
                      "(22201, 'Logitech', 'K220', 'Keyboard K220', '097855070201', NOW(), 1), (22202, 'Logitech', 'H220', 'Headset H220', '097855070202', NOW(), 1); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, EtilizeCategoryId, ListPrice, Msrp, ModifyDate) VALUES (22201, 22201, 22201, 34.99, 39.99, NOW()), " +
                      "(22202, 22202, 22202, 49.99, 59.99, NOW()), (22203, NULL, 22202, 5.00, NULL, NOW()); " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SourceProductId, SellerSku, MarketplaceSku, ListPrice, Quantity) VALUES " +
                      "(22201, 6, 1, 'CALVINO22201', 'RK-22201', 30.00, 0), (22202, 6, 1, 'CALVINO22202', NULL, 49.99, 0), (22203, 6, 1, 'CALVINO22203', NULL, 5.00, 0); " +
                      "INSERT IGNORE INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode) VALUES (22000, 22201, '4000122'), (22000, 22202, '4000123')");
            string exportFolder = Folder("RakutenExport"), ftpFolder = FtpFolder("RakutenRenroTixInventoryExport");
            Directory.CreateDirectory(FtpRoot + "/NewSku/");

            Run("RakutenRenroTixInventoryExport", "ExportFilePath", exportFolder, "ExportFileName", "Inventory", "LocalFileExtension", ".txt", "DefaultHeaderRow", "TemplateType=Offer");

            string inventory = File.ReadAllText(Directory.GetFiles(ftpFolder, "Inventory_*").Single());
            // The inventory row of CALVINO22201 carries the list price 34.99, not the channel's
            // 30.00.
            Assert.Contains("\tCALVINO22201\t3\t1\t34.99\t", inventory);
            string newProducts = File.ReadAllText(Directory.GetFiles(exportFolder + "Archive/", "NewProducts_*").Single());
            // The new product row of CALVINO22202 has its description, list price 49.99, MSRP
            // 59.99 and its category's classification 4000123.
            Assert.Contains("\tCALVINO22202\tHeadset H220\tHeadset H220\t\t\t\t\t49.99\t59.99\t4000123\t", newProducts);
            // a listing without the details Rakuten requires is taken off the channel
            Assert.Equal("0 3", Row("SELECT CONCAT_WS(' ', Active, ProductListingStatusReasonId) FROM ProductListingSalesChannel WHERE ProductListingId = 22203"));
            // The RakutenFeed row of the new products file records a count of 2.
            Assert.Equal("2", Row("SELECT RecordCount FROM RakutenFeed WHERE FileName = '" + Path.GetFileName(Directory.GetFiles(exportFolder + "Archive/", "NewProducts_*").Single()) + "'"));
        }

        [Fact]
        public void RakutenTrackingExportConfirmsOnlyItemsShippedInFullInOnePackage()
        {
            // Carrier code UPSG maps to tracking type 1; receipt item 223011 ordered 1 unit and
            // the package holds 1, while item 223012 ordered 2 and the package holds only 1.
            db.Scalar("INSERT IGNORE INTO MarketplaceCarrierXref (MarketplaceId, VendorCarrierCode, MarketplaceCarrierCode, MarketplaceCarrierName) VALUES (22000, 'UPSG', '1', 'UPS'); " +
                      "INSERT IGNORE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (22301, 'R-22301', NOW(), NOW(), 1); " +
                      "INSERT IGNORE INTO RakutenOrder (RakutenOrderId, ReceiptId, OrderDate, SalesChannelId, InternalOrderId, CreateDate, ModifyDate, ModifyUser) VALUES (22301, 'R-22301', NOW(), 6, 22301, NOW(), NOW(), 1); " +
                      "REPLACE INTO RakutenOrderLine (RakutenOrderLineId, RakutenOrderId, ReceiptItemId, Sku, Quantity, QtyShipped, Price, EstimatedEarnings) VALUES " +
                      "(22301, 22301, '223011', 'K301', 1, 0, 10, 8), (22302, 22301, '223012', 'H302', 2, 0, 10, 8); " +
                      "INSERT IGNORE INTO VendorOrder (VendorOrderId, OrderId, VendorId, Status) VALUES (22301, 22301, 1, 'Shipped'); " +
                      "INSERT IGNORE INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (22301, 22301, '1Z22301', 'UPSG', '2026-12-17'); " +
                      "INSERT IGNORE INTO VendorOrderPackageItem (VendorOrderPackageItemId, VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (22301, 22301, 'K301', 1), (22302, 22301, 'H302', 1)");
            string exportFolder = Folder("RakutenTracking"), ftpFolder = FtpFolder("RakutenRenroTixTrackingExport");

            Run("RakutenRenroTixTrackingExport", "ExportFilePath", exportFolder, "ExportFileName", "ShipmentConfirmation");

            string[] rows = File.ReadAllLines(Directory.GetFiles(ftpFolder, "ShipmentConfirmation_*").Single());
            // The first row is the header, its column names separated by tabs.
            Assert.Equal("receipt-id\treceipt-item-id\tquantity\ttracking-type\ttracking-number\tship-date", rows[0]);
            // Item 223011 is confirmed with its one shipped unit, tracking type 1, the package's
            // tracking number and its ship date.
            Assert.Contains("R-22301\t223011\t1\t1\t1Z22301\t2026-12-17", rows);
            // Item 223012 is left out because only 1 of its 2 units is in the package.
            Assert.DoesNotContain(rows, r => r.Contains("223012"));
        }

        [Fact]
        public void RakutenProcessNewSkuResponseStoresAcceptedSkusAndDeactivatesRejectedListings()
        {
            // Listings 22004 and 22005 are on channel 6 without a marketplace SKU, and a feed row
            // with the response file's name is inserted, not yet processed.
            db.Scalar("REPLACE INTO ProductListing (ProductListingId, ListPrice, ModifyDate) VALUES (22004, 19.99, NOW()), (22005, 9.99, NOW()); " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SourceProductId, SellerSku, ListPrice, Quantity) VALUES (22004, 6, 1, 'CALVINO22004', 19.99, 0), (22005, 6, 1, 'CALVINO22005', 9.99, 0); " +
                      "INSERT INTO RakutenFeed (FileName, FeedType, RecordCount, CreateDate, CreateUser) VALUES ('NewProducts_20261201_0900.txt', 'NewSku', 2, NOW(), 1)");
            File.Copy(Path.Combine(Files, "NewProducts_20261201_0900.txt"), FtpFolder("RakutenProcessNewSkuResponse") + "NewProducts_20261201_0900.txt");

            // The worker is built here instead of through Run, which would fail the test on the
            // rejection error this run is expected to report.
            var worker = db.CreateWorker("RakutenProcessNewSkuResponse", 0, true, "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass",
                "FtpFilePath", "/rakutentests/RakutenProcessNewSkuResponse/", "FtpPartialFileName", "NewProducts", "FtpFileName", "NewProducts.txt", "SalesChannelId", "6",
                "LocalFilePath", Folder("NewSku"), "LocalFileImportPath", Folder("NewSku"));
            // Same past file date that Run sets.
            worker.TaskLastRunFileDate = new DateTime(2026, 1, 1);
            worker.Process();

            // The rejected SKU and its reason are reported as the only error.
            Assert.Equal("Rakuten rejected the new SKU CALVINO22005: main-image is required", worker.TaskErrors.Single());
            // Accepted listing 22004 gets marketplace SKU RK-22004 and stays active; rejected
            // 22005 is made inactive with status reason 3 and has no SKU, which CONCAT_WS leaves
            // out.
            Assert.Equal("RK-22004 1|0 3", Row("SELECT GROUP_CONCAT(CONCAT_WS(' ', MarketplaceSku, Active, ProductListingStatusReasonId) ORDER BY ProductListingId SEPARATOR '|') " +
                                                "FROM ProductListingSalesChannel WHERE ProductListingId IN (22004, 22005)"));
            // The feed row of the response file is marked processed.
            Assert.Equal("0", Row("SELECT COUNT(*) FROM RakutenFeed WHERE FileName = 'NewProducts_20261201_0900.txt' AND NOT Processed"));
        }
    }
}
