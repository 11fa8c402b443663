/*
 * Integration tests for the jobs that read vendor files and apply them to vendor orders. Each test
 * copies sample files from the build output's VendorOrderFiles folder into a folder under FtpRoot
 * or into a local folder, seeds a purchase order, and runs the job through
 * VendorOrderPlacementTests. It then checks the job's errors and status, the archived files, and
 * the vendor order, packages and invoices, read back with GROUP_CONCAT queries that flatten them
 * into one comparable string. Every test starts from vendor orders cleared in the constructor, and
 * the folders are wiped and refilled on each use.
 */
using System;
using System.IO;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;
using Placement = SyteFen.Tests.VendorOrderPlacementTests;

namespace SyteFen.Tests
{
    /// <summary>
    /// The vendor order update jobs: the vendors' acknowledgements, shipment notices and invoices (the files of
    /// VendorOrderFiles, for purchase orders PO-14011 to PO-14017) applied to the vendor orders.
    /// </summary>
    [Collection("Vault")]
    public class VendorOrderUpdateTests
    {
        /// <summary>
        /// Root of the folder tree the tests' FTP server serves; a job's FTP path such as
        /// /updatetests/(task)/ is appended to it, which is why the paths start with a slash.
        /// </summary>
        private static readonly string FtpRoot = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "ftproot");
        private readonly VaultDatabase db;

        /// <summary>
        /// xUnit builds a new instance for every test, so the vendor orders are cleared before each
        /// test. The shared "Vault" collection keeps these tests from running at the same time as
        /// others that use the same database.
        /// </summary>
        public VendorOrderUpdateTests(VaultDatabase db)
        {
            this.db = db;
            Placement.ClearVendorOrders(db);
        }

        /// <summary>
        /// An empty folder holding the sample files.
        /// </summary>
        private static string Folder(string folder, params string[] files)
        {
            // Deleting the whole folder first means files archived or left behind by an earlier
            // run cannot change this run's result.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            // The copy target is folder + file with no separator, so callers must pass a folder
            // ending in "/".
            foreach (string file in files)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorOrderFiles", file), folder + file);
            return folder;
        }

        private static string LocalFolder(string taskName)
        {
            // The local folder of a task lies under the temp directory, keyed by the task name;
            // AssertCompleted looks for archived files in the Archive folder beneath this same
            // path.
            return Folder(Path.Combine(Path.GetTempPath(), "sytefen-updatetests", taskName) + "/");
        }

        /// <summary>
        /// Runs the job of the vendor's task with the files waiting in /updatetests/(task)/ on the FTP server, listed by
        /// the partial name, and the purchase order awaiting the vendor's confirmation.
        /// </summary>
        private BaseWorker Run(string taskName, string vendor, string purchaseOrderNo, string partialFileName, params string[] files)
        {
            // The purchase order is seeded awaiting confirmation so the tests can see the job move
            // it on to Shipped or Cancelled.
            Placement.AddPurchaseOrder(db, vendor, purchaseOrderNo, "Awaiting Vendor Confirmation");
            string ftpFolder = "/updatetests/" + taskName + "/";
            Folder(FtpRoot + ftpFolder, files);
            string local = LocalFolder(taskName);
            // The settings come as name/value pairs. "FtpFileName" is "none", so the job finds its
            // files through "FtpPartialFileName". The same local folder serves as both the
            // download and the import path.
            return Placement.Run(db, taskName, vendor, true, "FtpFilePath", ftpFolder, "FtpPartialFileName", partialFileName, "FtpFileName", "none",
                "LocalFilePath", local, "LocalFileImportPath", local, "OrderFee", "2.00");
        }

        private static void AssertCompleted(BaseWorker worker, params string[] archived)
        {
            // The errors are joined into the failure message so that a failing test shows what the
            // job reported.
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            // Each named file must sit in the Archive folder of LocalFolder(task), which shows the
            // job took it in and archived it.
            foreach (string file in archived)
                Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "sytefen-updatetests", worker.TaskName, "Archive", file)), file);
        }

        private string Status(string purchaseOrderNo)
        {
            return Placement.Status(db, purchaseOrderNo);
        }

        /// <summary>
        /// The vendor order's number and status, and its packages' tracking number, carrier, ship date, parts and quantities.
        /// </summary>
        private string VendorOrder(string purchaseOrderNo)
        {
            // CONCAT_WS skips NULL values, so an order with no vendor order number starts with its
            // status, as in the tests expecting "Shipped 1Z…". With no packages, the inner
            // CONCAT_WS yields an empty string, so the result ends in a space that TrimEnd
            // removes; "SP-8814 Cancelled" is such a case. Package lines are comma-joined in
            // MfgPartNo order.
            return Convert.ToString(db.Scalar(
                "SELECT CONCAT_WS(' ', o.VendorOrderNo, o.Status, GROUP_CONCAT(CONCAT_WS(' ', k.TrackingNo, k.CarrierCode, DATE_FORMAT(k.ShipDate, '%Y-%m-%d'), i.MfgPartNo, i.QtyShipped) ORDER BY i.MfgPartNo)) " +
                "FROM VendorOrder o JOIN VendorPurchaseOrder p ON p.VendorPurchaseOrderId = o.VendorPurchaseOrderId LEFT JOIN VendorOrderPackage k ON k.VendorOrderId = o.VendorOrderId " +
                "LEFT JOIN VendorOrderPackageItem i ON i.VendorOrderPackageId = k.VendorOrderPackageId WHERE p.PurchaseOrderNo = @po GROUP BY o.VendorOrderId",
                new MySqlParameter("@po", purchaseOrderNo))).TrimEnd();
        }

        private string Invoices(string purchaseOrderNo)
        {
            // Invoices are matched by their ReferencePoNo. Each one is shown with the
            // PurchaseOrderNo of the purchase order it was linked to, so the tests also check that
            // link.
            return Convert.ToString(db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', s.InvoiceNo, DATE_FORMAT(s.InvoiceDate, '%Y-%m-%d'), s.AmountDue, s.Status, p.PurchaseOrderNo)) FROM VendorInvoiceStatement s " +
                "JOIN VendorPurchaseOrder p ON p.VendorPurchaseOrderId = s.VendorPurchaseOrderId WHERE s.ReferencePoNo = @po", new MySqlParameter("@po", purchaseOrderNo)));
        }

        [Fact]
        public void AcdDistributionOrderUpdatesConfirmsAndShipsTheOrderFromItsCsvFilesSkippingTheFlatRateRow()
        {
            var worker = Run("AcdDistributionOrderUpdates", "AcdDistribution", "PO-14011", "ACD_", "ACD_Confirmations_20261218.csv", "ACD_Tracking_20261218.csv");

            AssertCompleted(worker, "ACD_Confirmations_20261218.csv", "ACD_Tracking_20261218.csv");
            Assert.Equal("Shipped/Shipped", Status("PO-14011"));
            Assert.Equal("SO-VP1001 Shipped 1Z999AA10000014011 UPS 2026-12-18 MPN-14011 2", VendorOrder("PO-14011"));
            // An empty FTP folder after the run means the job removed the files it took from the
            // server.
            Assert.Empty(Directory.GetFiles(FtpRoot + "/updatetests/AcdDistributionOrderUpdates/"));
        }

        [Fact]
        public void AcdRowsOfOneBoxLeaveOnePackageHoldingEachLinesItems()
        {
            // Here the setup is built by hand instead of through Run, because the test writes its
            // own file and needs a second order line.
            Placement.AddPurchaseOrder(db, "AcdDistribution", "PO-14011", "Awaiting Vendor Confirmation");
            // A second line is added to every vendor order, in status 5, so the tracking file can
            // ship two different SKUs.
            db.Scalar("INSERT INTO VendorOrderLine (VendorOrderId, VendorOrderLineNo, VendorSku, MfgPartNo, QtyOrdered, InternalStatusId) SELECT VendorOrderId, '2', 'SKU-BOX-2', 'MPN-BOX-2', 1, 5 FROM VendorOrder");
            string ftpFolder = Folder(FtpRoot + "/updatetests/AcdDistributionOrderUpdates/");
            // Both rows share one tracking number. The test expects them to end up as a single
            // package with two items, not two packages. The file has no carrier column, yet the
            // expected string carries FEDEX, so the job supplies the carrier itself.
            File.WriteAllText(ftpFolder + "ACD_Tracking_20261219.csv", "PONumber,OrderNumber,ShipDate,TrackingNumber,VendorSku,Quantity\n" +
                "PO-14011,VP1001,2026-12-18,794600914011,SKU-14011,2\nPO-14011,VP1001,2026-12-18,794600914011,SKU-BOX-2,1\n");
            string local = LocalFolder("AcdDistributionOrderUpdates");

            var worker = Placement.Run(db, "AcdDistributionOrderUpdates", "AcdDistribution", true, "FtpFilePath", "/updatetests/AcdDistributionOrderUpdates/",
                "FtpPartialFileName", "ACD_", "FtpFileName", "none", "LocalFilePath", local, "LocalFileImportPath", local);

            AssertCompleted(worker);
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM VendorOrderPackage"));
            Assert.Equal("Shipped 794600914011 FEDEX 2026-12-18 MPN-14011 2,794600914011 FEDEX 2026-12-18 MPN-BOX-2 1", VendorOrder("PO-14011"));
        }

        [Fact]
        public void BlueStarOrderUpdatesReadsItsLocalFoldersAndAnAcknowledgementAfterTheShipmentLeavesTheOrderShipped()
        {
            Placement.AddPurchaseOrder(db, "BlueStar", "PO-14012", "Awaiting Vendor Confirmation");
            // These local folders act as the vendor's drop folders. The job reads the ASN and SOR
            // files from them and archives each into its own Archive subfolder, as the last two
            // assertions check.
            string asn = LocalFolder("BlueStarAsn"), sor = LocalFolder("BlueStarSor");
            Folder(asn, "CALVINO_14012.ASN");
            Folder(sor, "CALVINO_14012.SOR");

            // The fourth argument is false here, unlike the FTP-based tests, and the folders are
            // passed as LocalFileName and LocalFileNameSOR instead of FTP paths.
            var worker = Placement.Run(db, "BlueStarOrderUpdates", "BlueStar", false, "LocalFileName", asn, "FtpPartialFileName", ".ASN",
                "LocalFileNameSOR", sor, "FtpPartialFileNameSOR", ".SOR", "LocalFilePath", LocalFolder("BlueStarOrderUpdates"));

            AssertCompleted(worker);
            Assert.Equal("Shipped/Shipped", Status("PO-14012"));
            Assert.Equal("BS-5512 Shipped 1Z999AA10000014012 UPS 2026-12-18 MPN-14012 2", VendorOrder("PO-14012"));
            Assert.True(File.Exists(asn + "Archive/CALVINO_14012.ASN"));
            Assert.True(File.Exists(sor + "Archive/CALVINO_14012.SOR"));
        }

        [Fact]
        public void EssendantOrderUpdatesTakesItsXmlFilesBySftpAndKnowsAnAcknowledgementByItsContent()
        {
            Placement.AddPurchaseOrder(db, "Essendant", "PO-14013", "Awaiting Vendor Confirmation");
            // Folder returns the absolute path under FtpRoot, and that absolute path is what the
            // SFTP job gets as FtpFilePath, not a path relative to FtpRoot. The partial name
            // "_14013" matches all three files.
            string remote = Folder(FtpRoot + "/updatetests/EssendantOrderUpdates/", "POResponse_14013.xml", "ShowShipment_14013.xml", "ShowInvoice_14013.xml");
            string local = LocalFolder("EssendantOrderUpdates");

            var worker = Placement.Run(db, "EssendantOrderUpdates", "Essendant", true, "FtpUrl", "127.0.0.1", "FtpUserId", "sftpuser", "FtpPassword", "sftppass",
                "FtpPort", "22", "FtpFilePath", remote, "FtpPartialFileName", "_14013", "LocalFilePath", local);

            AssertCompleted(worker, "POResponse_14013.xml", "ShowShipment_14013.xml", "ShowInvoice_14013.xml");
            Assert.Equal("Shipped/Shipped", Status("PO-14013"));
            Assert.Equal("ES-7713 Shipped 794600014013 FEDEX 2026-12-18 MPN-14013 2", VendorOrder("PO-14013"));
            // The invoice file in this set is saved as a pending statement linked to PO-14013.
            Assert.Equal("ES-INV-14013 2026-12-18 41.25 Pending PO-14013", Invoices("PO-14013"));
        }

        [Fact]
        public void SpRichardsOrderUpdatesCancelsTheLinesTheVendorRejects()
        {
            var worker = Run("SpRichardsOrderUpdates", "SpRichards", "PO-14014", "Export_", "Export_custpo_18.12.2026.10.00.00.xml");

            AssertCompleted(worker, "Export_custpo_18.12.2026.10.00.00.xml");
            Assert.Equal("Cancelled/Cancelled", Status("PO-14014"));
            // The rejected lines leave the vendor order with no packages, so the string stops
            // after its status.
            Assert.Equal("SP-8814 Cancelled", VendorOrder("PO-14014"));
        }

        [Fact]
        public void WynitOrderUpdatesAppliesItsAcknowledgementAndShipmentFiles()
        {
            // The partial name "_85" matches both the 855 acknowledgement and the 856 shipment
            // file.
            var worker = Run("WynitOrderUpdates", "Wynit", "PO-14015", "_85", "20261218_855_14015_1.xml", "20261218_856_14015_2.xml");

            AssertCompleted(worker, "20261218_855_14015_1.xml", "20261218_856_14015_2.xml");
            Assert.Equal("Shipped/Shipped", Status("PO-14015"));
            Assert.Equal("WY-9915 Shipped 9400100000000000014015 USPS 2026-12-18 MPN-14015 2", VendorOrder("PO-14015"));
        }

        [Fact]
        public void NotionsMarketingOrderStatusReadsItsTabDelimitedAcknowledgementAndShipment()
        {
            var worker = Run("NotionsMarketingOrderStatus", "NotionsMarketing", "PO-14016", "NMSTATUS", "NMSTATUS_ACK_20261218.txt", "NMSTATUS_VPSHIP_20261218.txt");

            AssertCompleted(worker, "NMSTATUS_ACK_20261218.txt", "NMSTATUS_VPSHIP_20261218.txt");
            Assert.Equal("Shipped/Shipped", Status("PO-14016"));
            Assert.Equal("NM-6616 Shipped 1Z999AA10000014016 UPS 2026-12-18 MPN-14016 2", VendorOrder("PO-14016"));
        }

        [Fact]
        public void SportsmansSupplyIncOrderStatusShipsTheOrderOfItsTrackingFile()
        {
            var worker = Run("SportsmansSupplyIncOrderStatus", "SportsmansSupplyInc", "PO-14017", "SSISTATUS", "SSISTATUS_Tracking_20261218.csv");

            AssertCompleted(worker, "SSISTATUS_Tracking_20261218.csv");
            Assert.Equal("Shipped/Shipped", Status("PO-14017"));
            // No vendor order number appears in the result, and the carrier code is kept as the
            // file gives it.
            Assert.Equal("Shipped 1Z999AA10000014017 UPS_GR_RES 2026-12-18 MPN-14017 2", VendorOrder("PO-14017"));
        }

        [Fact]
        public void NotionsMarketingInvoiceFeedSavesTheStatementsInvoicesButNotItsTotals()
        {
            var worker = Run("NotionsMarketingInvoiceFeed", "NotionsMarketing", "PO-14016", "NMINVOICE", "NMINVOICE_STMT_20261218.txt");

            AssertCompleted(worker, "NMINVOICE_STMT_20261218.txt");
            Assert.Equal("NI-14016 2026-12-18 46.95 Pending PO-14016", Invoices("PO-14016"));
            // The statement file yields one invoice row in total, so a totals row in it is not
            // stored as an invoice.
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM VendorInvoiceStatement"));
        }

        [Fact]
        public void SportsmansSupplyIncInvoiceFeedFetchesItsFileAndSavesEachInvoiceOnce()
        {
            var worker = Run("SportsmansSupplyIncInvoiceFeed", "SportsmansSupplyInc", "PO-14017", "SSIINVOICE", "SSIINVOICE_Invoice_20261218.csv");
            AssertCompleted(worker, "SSIINVOICE_Invoice_20261218.csv");
            // The first run consumed the file, so it is copied into the FTP folder again. The
            // local folder is also wiped, so the second run's archive check sees only that run's
            // work.
            Folder(FtpRoot + "/updatetests/SportsmansSupplyIncInvoiceFeed/", "SSIINVOICE_Invoice_20261218.csv");
            string local = LocalFolder("SportsmansSupplyIncInvoiceFeed");

            var again = Placement.Run(db, "SportsmansSupplyIncInvoiceFeed", "SportsmansSupplyInc", true, "FtpFilePath", "/updatetests/SportsmansSupplyIncInvoiceFeed/",
                "FtpPartialFileName", "SSIINVOICE", "FtpFileName", "none", "LocalFilePath", local, "LocalFileImportPath", local);

            AssertCompleted(again, "SSIINVOICE_Invoice_20261218.csv");
            // After two runs over the same file there is still one invoice entry, so the job does
            // not save an invoice twice. The expected invoice date is the day the test runs.
            Assert.Equal("SI-14017 " + DateTime.Today.ToString("yyyy-MM-dd") + " 43.50 Pending PO-14017", Invoices("PO-14017"));
        }

        [Fact]
        public void APartialShipmentLeavesThePurchaseOrderInTheStatusOfItsLineThatRanksFirst()
        {
            Placement.AddPurchaseOrder(db, "Wynit", "PO-14015", "Awaiting Vendor Confirmation");
            db.Scalar("INSERT INTO VendorOrderLine (VendorOrderId, VendorOrderLineNo, VendorSku, QtyOrdered, InternalStatusId) SELECT VendorOrderId, '2', 'SKU-2', 1, 5 FROM VendorOrder");
            Folder(FtpRoot + "/updatetests/WynitOrderUpdates/", "20261218_856_14015_2.xml");
            string local = LocalFolder("WynitOrderUpdates");

            var worker = Placement.Run(db, "WynitOrderUpdates", "Wynit", true, "FtpFilePath", "/updatetests/WynitOrderUpdates/", "FtpPartialFileName", "_85",
                "FtpFileName", "none", "LocalFilePath", local, "LocalFileImportPath", local);

            AssertCompleted(worker);
            // One shipped line and one still awaiting leave the purchase order awaiting, while the
            // vendor order itself goes to Submitted with its package recorded.
            Assert.Equal("Awaiting Vendor Confirmation", db.Scalar("SELECT s.Description FROM VendorPurchaseOrder p JOIN OrderStatus s ON s.OrderStatusId = p.OrderStatusId"));
            Assert.Equal("Shipped,Awaiting Vendor Confirmation", db.Scalar(
                "SELECT GROUP_CONCAT(s.Description ORDER BY l.VendorOrderLineNo) FROM VendorOrderLine l JOIN OrderStatus s ON s.OrderStatusId = l.InternalStatusId"));
            Assert.Equal("Submitted 9400100000000000014015 USPS 2026-12-18 MPN-14015 2", VendorOrder("PO-14015"));
        }

        [Fact]
        public void AFileOfAnUnknownPurchaseOrderOrKindIsReportedAsAnError()
        {
            // The only purchase order seeded is PO-14019, so a shipment file for PO-14015 has no
            // vendor order to update.
            Placement.AddPurchaseOrder(db, "Wynit", "PO-14019", "Awaiting Vendor Confirmation");
            Folder(FtpRoot + "/updatetests/WynitOrderUpdates/", "20261218_856_14015_2.xml");
            // The partial name "_85" also matches this 850 file, whose content the job cannot
            // classify.
            File.WriteAllText(FtpRoot + "/updatetests/WynitOrderUpdates/20261218_850_14015_3.xml", "<?xml version=\"1.0\"?><Other/>");
            string local = LocalFolder("WynitOrderUpdates");

            var worker = Placement.Run(db, "WynitOrderUpdates", "Wynit", true, "FtpFilePath", "/updatetests/WynitOrderUpdates/", "FtpPartialFileName", "_85",
                "FtpFileName", "none", "LocalFilePath", local, "LocalFileImportPath", local);

            // Both files yield errors, the run ends CompletedWithErrors instead of stopping, and
            // the seeded PO-14019 stays untouched.
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            Assert.Contains(worker.TaskErrors, e => e.Contains("no vendor order of purchase order PO-14015"));
            Assert.Contains(worker.TaskErrors, e => e.Contains("Unable to identify file type") && e.Contains("20261218_850_14015_3.xml"));
            Assert.Equal("Awaiting Vendor Confirmation/Awaiting Vendor Confirmation", Status("PO-14019"));
        }
    }
}
