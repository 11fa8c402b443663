/*
 * Tests of the vendor order submission jobs against a local FTP server, a local SFTP account and
 * the shared MySQL database. AddPurchaseOrder seeds an Order, a VendorPurchaseOrder, its
 * VendorOrder and one VendorOrderLine in a named status, with a request text and request time that
 * the jobs read. Submit empties the upload and export folders and runs the task through Run, which
 * merges FTP defaults with the test's settings before building and processing the worker. Status
 * and Notes then read back the order and line statuses and any automation-failure notes. xUnit
 * creates a new instance for each test, so the constructor clears the order tables before every
 * test. The static helpers are internal so other test classes can seed and run orders the same
 * way.
 */
using System;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// The vendor order submission jobs: each purchase order awaiting submission to the job's vendor has its request
    /// uploaded to the vendor's FTP folder (Essendant's by SFTP) and waits for the vendor's confirmation.
    /// </summary>
    [Collection("Vault")]
    public class VendorOrderPlacementTests
    {
        private static readonly string FtpRoot = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "ftproot");
        /// <summary>
        /// Local path of the SFTP user's home folder; the tests pass it as the remote folder and
        /// also read and delete files in it directly, so the SFTP server must run on this machine.
        /// </summary>
        private const string SftpHome = "/home/sftpuser/";
        private readonly VaultDatabase db;

        public VendorOrderPlacementTests(VaultDatabase db)
        {
            this.db = db;
            // Runs once per test, because xUnit makes a new instance for each test method.
            ClearVendorOrders(db);
        }

        /// <summary>
        /// No vendor orders, notes, accounts, invoice statements or queued mails; the vendors available.
        /// </summary>
        internal static void ClearVendorOrders(VaultDatabase db)
        {
            // Deletes run from line and package rows up to VendorPurchaseOrder, child rows before
            // the rows they point to. Only Order rows numbered PO-14% are removed, the numbers
            // these tests use. Every vendor is made active and available all day. Sales channel 1,
            // which AddPurchaseOrder's orders use, is added if it is missing.
            db.Scalar("DELETE FROM VendorOrderLine; DELETE FROM VendorOrderPackageItem; DELETE FROM VendorOrderPackage; DELETE FROM VendorOrder; DELETE FROM VendorPurchaseOrder; " +
                      "DELETE FROM OrderNote; DELETE FROM `Order` WHERE MarketplaceOrderId LIKE 'PO-14%'; DELETE FROM VendorAccount; DELETE FROM Email; DELETE FROM VendorInvoiceStatement; " +
                      "UPDATE Vendor SET Active = 1, UnavailableFrom = NULL, UnavailableTo = NULL; INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (1, 'Walmart RenroTix', 3)");
        }

        internal static int VendorId(VaultDatabase db, string vendor)
        {
            return Convert.ToInt32(db.Scalar("SELECT VendorId FROM Vendor WHERE Name = @name", new MySqlParameter("@name", vendor)));
        }

        /// <summary>
        /// Instance shorthand for the static lookup, which throws from Convert.ToInt32 if no row
        /// comes back as a convertible value.
        /// </summary>
        private int VendorId(string vendor)
        {
            return VendorId(db, vendor);
        }

        private void AddPurchaseOrder(string vendor, string purchaseOrderNo, string status, int minutesAgo = 0, int? vendorAccountId = null)
        {
            AddPurchaseOrder(db, vendor, purchaseOrderNo, status, minutesAgo, vendorAccountId);
        }

        /// <summary>
        /// A purchase order of the vendor in the status, its request made minutesAgo, with a vendor order of one line (line 1,
        /// the purchase order's digits in its vendor SKU-n and part MPN-n).
        /// </summary>
        internal static void AddPurchaseOrder(VaultDatabase db, string vendor, string purchaseOrderNo, string status, int minutesAgo = 0, int? vendorAccountId = null)
        {
            // Four statements chain through LAST_INSERT_ID: the Order's id feeds the purchase
            // order, the purchase order's id feeds the VendorOrder, and that row's id feeds the
            // line. For PO-14101 the request text is "request of PO-14101" and the line has
            // SKU-14101 and MPN-14101, quantity 2 at 9.50. The request time is set minutesAgo
            // back, which the jobs' time limits compare against. A null account id becomes SQL
            // NULL. A status with no OrderStatus row makes the SELECT-based inserts add nothing.
            db.Scalar("INSERT INTO `Order` (MarketplaceOrderId, SalesChannelId, Status, OrderDate, CreateDate, CreateUser) VALUES (@po, 1, 'Processing', NOW(), NOW(), 1); " +
                      "INSERT INTO VendorPurchaseOrder (OrderId, VendorId, PurchaseOrderNo, OrderStatusId, VendorAccountId, RequestXml, RequestXmlDate, CreateDate) " +
                      "SELECT LAST_INSERT_ID(), @vendorId, @po, OrderStatusId, @account, CONCAT('request of ', @po), NOW() - INTERVAL @minutes MINUTE, NOW() FROM OrderStatus WHERE Description = @status; " +
                      "INSERT INTO VendorOrder (OrderId, VendorId, VendorPurchaseOrderId) SELECT OrderId, VendorId, VendorPurchaseOrderId FROM VendorPurchaseOrder WHERE VendorPurchaseOrderId = LAST_INSERT_ID(); " +
                      "INSERT INTO VendorOrderLine (VendorOrderId, VendorOrderLineNo, VendorSku, MfgPartNo, QtyOrdered, UnitPrice, InternalStatusId) " +
                      "SELECT LAST_INSERT_ID(), '1', REPLACE(@po, 'PO-', 'SKU-'), REPLACE(@po, 'PO-', 'MPN-'), 2, 9.50, OrderStatusId FROM OrderStatus WHERE Description = @status",
                new MySqlParameter("@po", purchaseOrderNo), new MySqlParameter("@vendorId", VendorId(db, vendor)), new MySqlParameter("@status", status),
                new MySqlParameter("@minutes", minutesAgo), new MySqlParameter("@account", (object)vendorAccountId ?? DBNull.Value));
        }

        private string Status(string purchaseOrderNo)
        {
            return Status(db, purchaseOrderNo);
        }

        /// <summary>
        /// The purchase order's status / its line's status.
        /// </summary>
        internal static string Status(VaultDatabase db, string purchaseOrderNo)
        {
            // Inner joins require a vendor order with a line, so a purchase order seeded without
            // one returns no row. The result reads like "Awaiting Vendor Submission/Awaiting
            // Vendor Submission".
            return (string)db.Scalar("SELECT CONCAT(s.Description, '/', ls.Description) FROM VendorPurchaseOrder p JOIN OrderStatus s ON s.OrderStatusId = p.OrderStatusId " +
                                     "JOIN VendorOrder o ON o.VendorPurchaseOrderId = p.VendorPurchaseOrderId JOIN VendorOrderLine l ON l.VendorOrderId = o.VendorOrderId " +
                                     "JOIN OrderStatus ls ON ls.OrderStatusId = l.InternalStatusId WHERE p.PurchaseOrderNo = @po", new MySqlParameter("@po", purchaseOrderNo));
        }

        private object Notes(string purchaseOrderNo)
        {
            // Only AutomationFailedReason notes are read; with none, GROUP_CONCAT yields SQL NULL,
            // which callers treat as "no note".
            return db.Scalar("SELECT GROUP_CONCAT(n.NoteText) FROM OrderNote n JOIN `Order` o ON o.OrderId = n.OrderId WHERE o.MarketplaceOrderId = @po AND n.NoteType = 'AutomationFailedReason'",
                new MySqlParameter("@po", purchaseOrderNo));
        }

        /// <summary>
        /// Runs the job of the vendor's task as the program does, uploading to an empty /ordertests/(task)/ on the FTP server unless
        /// another folder is given, and returns the worker and its export folder.
        /// </summary>
        private Tuple<BaseWorker, string> Submit(string taskName, string vendor, string ftpFolder = null, params string[] parameters)
        {
            // Only the default folder is recreated empty, so GetFiles(...).Single() sees just this
            // run's upload; a given folder is used as it is, which lets tests point at the SFTP
            // home or at a folder that does not exist.
            if (ftpFolder == null)
            {
                ftpFolder = "/ordertests/" + taskName + "/";
                if (Directory.Exists(FtpRoot + ftpFolder))
                    Directory.Delete(FtpRoot + ftpFolder, true);
                Directory.CreateDirectory(FtpRoot + ftpFolder);
            }
            string exportFolder = Path.Combine(Path.GetTempPath(), "sytefen-ordertests", taskName) + "/";
            // The export folder is deleted so its Archive check sees only files written by this
            // run.
            if (Directory.Exists(exportFolder))
                Directory.Delete(exportFolder, true);
            // The export and FTP folders come before the caller's parameters, so a caller's own
            // values for the same names replace them in Run.
            var worker = Run(db, taskName, vendor, true, new[] { "ExportFilePath", exportFolder, "FtpFilePath", ftpFolder }.Concat(parameters).ToArray());
            return Tuple.Create(worker, exportFolder);
        }

        /// <summary>
        /// Runs the job of a task of the vendor with this machine's FTP account and the parameters (a later value of a name
        /// replacing an earlier one).
        /// </summary>
        internal static BaseWorker Run(VaultDatabase db, string taskName, string vendor, bool isFtp, params string[] parameters)
        {
            var all = new[] { "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass" }.Concat(parameters).ToArray();
            var settings = new System.Collections.Generic.Dictionary<string, string>();
            for (int i = 0; i < all.Length; i += 2)
                settings[all[i]] = all[i + 1];
            // The merged dictionary is flattened back into alternating name/value strings, the
            // form CreateWorker takes.
            var worker = db.CreateWorker(taskName, VendorId(db, vendor), isFtp, settings.SelectMany(p => new[] { p.Key, p.Value }).ToArray());
            worker.Process();
            return worker;
        }

        /// <summary>
        /// The job sent the purchase order's request as one file of the name, uploaded and archived, and the order awaits
        /// the vendor's confirmation.
        /// </summary>
        private void AssertSubmitted(Tuple<BaseWorker, string> run, string purchaseOrderNo, string uploaded)
        {
            // The message joins the task's errors, so a failure shows why the job did not
            // complete.
            Assert.True(run.Item1.TaskErrors.Count == 0, string.Join("\n", run.Item1.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, run.Item1.TaskStatus);
            // The uploaded content must equal the seeded request text; TrimEnd allows a trailing
            // newline written by the job.
            Assert.Equal("request of " + purchaseOrderNo, File.ReadAllText(uploaded).TrimEnd());
            // The export folder's Archive must hold a copy with the same name as the uploaded
            // file.
            Assert.True(File.Exists(run.Item2 + "Archive/" + Path.GetFileName(uploaded)));
            Assert.Equal("Awaiting Vendor Confirmation/Awaiting Vendor Confirmation", Status(purchaseOrderNo));
        }

        private string Today(string format)
        {
            // Local time, matching the date the jobs put into file names when they run on the same
            // machine.
            return DateTime.Now.ToString(format);
        }

        [Fact]
        public void AcdDistributionOrderSubmitUploadsTheRequestAndMovesLongUnconfirmedOrdersToVendorIssue()
        {
            // PO-14102 is 241 minutes into confirmation, one past the 240-minute limit; PO-14103,
            // at 200, is within it. The last order belongs to another vendor, so this job must
            // leave it alone.
            AddPurchaseOrder("AcdDistribution", "PO-14101", "Awaiting Vendor Submission");
            AddPurchaseOrder("AcdDistribution", "PO-14102", "Awaiting Vendor Confirmation", 241);
            AddPurchaseOrder("AcdDistribution", "PO-14103", "Awaiting Vendor Confirmation", 200);
            AddPurchaseOrder("Wynit", "PO-14104", "Awaiting Vendor Submission");

            var run = Submit("AcdDistributionOrderSubmit", "AcdDistribution");

            string file = Directory.GetFiles(FtpRoot + "/ordertests/AcdDistributionOrderSubmit/").Single();
            // The name is the purchase order, the run date, six digits of time and .txt, for
            // example PO-14101_ followed by the date, an underscore, six digits and .txt.
            Assert.Matches("/PO-14101_" + Today("yyyyMMdd") + "_[0-9]{6}[.]txt$", file);
            AssertSubmitted(run, "PO-14101", file);
            Assert.Equal("Vendor Issue/Vendor Issue", Status("PO-14102"));
            // The note names the status in capitals and the limit in minutes.
            Assert.Equal("Automated processing in status AWAITING VENDOR CONFIRMATION for more than 240 minutes.", Notes("PO-14102"));
            Assert.Equal("Awaiting Vendor Confirmation/Awaiting Vendor Confirmation", Status("PO-14103"));
            Assert.Equal("Awaiting Vendor Submission/Awaiting Vendor Submission", Status("PO-14104"));
        }

        [Fact]
        public void BlueStarProductOrderSubmitNamesTheFileByTheRunDateAndThePurchaseOrdersDigits()
        {
            AddPurchaseOrder("BlueStar", "PO-14111", "Awaiting Vendor Submission");

            // ExportFileExtension sets the extension; the name is the fixed prefix, the run date
            // as MMddyy and the purchase order's digits, so PO-14111 is expected as ...14111.850.
            var run = Submit("BlueStarProductOrderSubmit", "BlueStar", null, "ExportFileExtension", ".850");

            AssertSubmitted(run, "PO-14111", FtpRoot + "/ordertests/BlueStarProductOrderSubmit/CALVINO." + Today("MMddyy") + ".14111.850");
        }

        [Fact]
        public void EssendantOrderSubmitUploadsBySftp()
        {
            AddPurchaseOrder("Essendant", "PO-14121", "Awaiting Vendor Submission");
            // Submit does not empty a folder it is given, so files left in the SFTP home by
            // earlier runs are removed here; otherwise Single below would fail.
            foreach (string old in Directory.GetFiles(SftpHome, "ProcessPO_*.xml"))
                File.Delete(old);

            // Passes the SFTP home as the folder and overrides the FTP defaults with the SFTP
            // address, login and port 22.
            var run = Submit("EssendantOrderSubmit", "Essendant", SftpHome, "FtpUrl", "127.0.0.1", "FtpUserId", "sftpuser", "FtpPassword", "sftppass", "FtpPort", "22");

            string file = Directory.GetFiles(SftpHome, "ProcessPO_*.xml").Single();
            AssertSubmitted(run, "PO-14121", file);
            // Removes the upload so the SFTP home holds no ProcessPO files for later runs.
            File.Delete(file);
        }

        [Fact]
        public void EssendantOrderSubmitPutsAnOrderItCannotUploadInVendorIssueAtOnceAndQueuesAnAlert()
        {
            AddPurchaseOrder("Essendant", "PO-14122", "Awaiting Vendor Submission");

            // The remote folder does not exist, so the upload fails; unlike the FTP case in the
            // hour-limit test, this order moves to Vendor Issue on the first failure.
            var run = Submit("EssendantOrderSubmit", "Essendant", "/home/sftpuser/missing/", "FtpUrl", "127.0.0.1", "FtpUserId", "sftpuser", "FtpPassword", "sftppass", "FtpPort", "22");

            Assert.Equal(TaskStatusEnum.CompletedWithErrors, run.Item1.TaskStatus);
            Assert.Equal("Vendor Issue/Vendor Issue", Status("PO-14122"));
            // Exactly one VendorError mail is queued for the failed order.
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM Email WHERE EmailType = 'VendorError' AND Subject = 'Essendant Order Submit Error'"));
        }

        [Fact]
        public void NotionsMarketingOrderSubmitNamesTheFileByThePurchaseOrdersAccountAndSendsNothingAtTenToTwentyAndFortyToFiftyPastTheHour()
        {
            // An active, non-XML account tied to the purchase order below; its number begins the
            // upload's file name.
            db.Scalar("INSERT INTO VendorAccount (VendorAccountId, VendorId, AccountNo, Active, IsXml) VALUES (14101, @vendorId, 'NM-77', 1, 0)",
                new MySqlParameter("@vendorId", VendorId("NotionsMarketing")));
            AddPurchaseOrder("NotionsMarketing", "PO-14131", "Awaiting Vendor Submission", 0, 14101);
            // Read before the run, because the job skips sending during minutes 10 to 20 and 40 to
            // 50 of each hour (both ends included): at minute 15 no file is expected, at minute 25
            // one is.
            int minute = DateTime.Now.Minute;

            var run = Submit("NotionsMarketingOrderSubmit", "NotionsMarketing");

            var files = Directory.GetFiles(FtpRoot + "/ordertests/NotionsMarketingOrderSubmit/");
            if (minute >= 10 && minute <= 20 || minute >= 40 && minute <= 50)
            {
                Assert.Empty(files);
                Assert.Equal("Awaiting Vendor Submission/Awaiting Vendor Submission", Status("PO-14131"));
                return;
            }
            Assert.Matches("/NM-77_PO-14131_" + Today("yyyyMMdd") + "_[0-9]{6}[.]txt$", files.Single());
            AssertSubmitted(run, "PO-14131", files.Single());
        }

        [Fact]
        public void SpRichardsOrderSubmitNamesTheFileByTheRunDateAndThePurchaseOrdersDigits()
        {
            AddPurchaseOrder("SpRichards", "PO-14141", "Awaiting Vendor Submission");

            var run = Submit("SpRichardsOrderSubmit", "SpRichards");

            // Same naming as the .850 case but without an extension, because no
            // ExportFileExtension is given.
            AssertSubmitted(run, "PO-14141", FtpRoot + "/ordertests/SpRichardsOrderSubmit/CALVINO." + Today("MMddyy") + ".14141");
        }

        [Fact]
        public void SportsmansSupplyIncOrderSubmitNamesTheFileByTheVendorsActiveXmlAccount()
        {
            // Three accounts: an inactive XML account, an active non-XML account and an active XML
            // account. Only SSI-9 is both active and XML, and the purchase order has no account of
            // its own, so the file name must use SSI-9.
            db.Scalar("INSERT INTO VendorAccount (VendorAccountId, VendorId, AccountNo, Active, IsXml) VALUES (14102, @vendorId, 'SSI-OLD', 0, 1), (14103, @vendorId, 'SSI-PHONE', 1, 0), (14104, @vendorId, 'SSI-9', 1, 1)",
                new MySqlParameter("@vendorId", VendorId("SportsmansSupplyInc")));
            AddPurchaseOrder("SportsmansSupplyInc", "PO-14151", "Awaiting Vendor Submission");

            var run = Submit("SportsmansSupplyIncOrderSubmit", "SportsmansSupplyInc");

            string file = Directory.GetFiles(FtpRoot + "/ordertests/SportsmansSupplyIncOrderSubmit/").Single();
            // This vendor's file is a .csv named by the account, the purchase order and the run's
            // date and time.
            Assert.Matches("/SSI-9_PO-14151_" + Today("yyyyMMdd") + "_[0-9]{6}[.]csv$", file);
            AssertSubmitted(run, "PO-14151", file);
        }

        [Fact]
        public void WynitOrderSubmitUploadsTheRequestAsXml()
        {
            AddPurchaseOrder("Wynit", "PO-14161", "Awaiting Vendor Submission");

            var run = Submit("WynitOrderSubmit", "Wynit");

            string file = Directory.GetFiles(FtpRoot + "/ordertests/WynitOrderSubmit/").Single();
            // Same name pattern as the .txt uploads, but with .xml.
            Assert.Matches("/PO-14161_" + Today("yyyyMMdd") + "_[0-9]{6}[.]xml$", file);
            AssertSubmitted(run, "PO-14161", file);
        }

        [Fact]
        public void AnOrderThatCannotBeUploadedWaitsForTheNextRunAndAfterAnHourGoesToVendorIssue()
        {
            // 30 minutes is within the 60-minute limit for awaiting submission; 61 is one minute
            // over it.
            AddPurchaseOrder("Wynit", "PO-14171", "Awaiting Vendor Submission", 30);
            AddPurchaseOrder("Wynit", "PO-14172", "Awaiting Vendor Submission", 61);

            // The folder does not exist on the FTP server, so both uploads fail.
            var run = Submit("WynitOrderSubmit", "Wynit", "/ordertests/missing/");

            Assert.Equal(TaskStatusEnum.CompletedWithErrors, run.Item1.TaskStatus);
            // One error for each order that could not be uploaded.
            Assert.Equal(2, run.Item1.TaskErrors.Count);
            Assert.Equal("Awaiting Vendor Submission/Awaiting Vendor Submission", Status("PO-14171"));
            // Notes returns DBNull when there are none; "as string" turns that into null.
            Assert.Null(Notes("PO-14171") as string);
            Assert.Equal("Vendor Issue/Vendor Issue", Status("PO-14172"));
            Assert.Equal("Automated processing in status AWAITING VENDOR SUBMISSION for more than 60 minutes.", Notes("PO-14172"));
        }

        [Fact]
        public void NothingIsSentWhileTheVendorsSystemIsDown()
        {
            AddPurchaseOrder("SpRichards", "PO-14181", "Awaiting Vendor Submission");
            // A window from midnight to 23:59:59 makes the vendor unavailable whenever the test
            // runs.
            db.Scalar("UPDATE Vendor SET UnavailableFrom = '00:00:00', UnavailableTo = '23:59:59' WHERE Name = 'SpRichards'");

            Submit("SpRichardsOrderSubmit", "SpRichards");

            Assert.Empty(Directory.GetFiles(FtpRoot + "/ordertests/SpRichardsOrderSubmit/"));
            Assert.Equal("Awaiting Vendor Submission/Awaiting Vendor Submission", Status("PO-14181"));
        }
    }
}
