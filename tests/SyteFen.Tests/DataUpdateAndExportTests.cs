/*
 * Integration tests that run the data-update and export workers end to end against a shared
 * database fixture and a server fixture that records the requests it receives. Each test follows
 * the same pattern: seed tables with raw SQL, build a worker by task name with CreateWorker, call
 * Process, then check the task status, the rows written and the requests or files produced. The
 * trailing string arguments to CreateWorker are read as name/value pairs of task parameters. Tests
 * in the "Vault" collection share the database, the temp folders and the FTP root, and xUnit runs
 * tests of one collection one at a time.
 */
using System;
using System.IO;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    [Collection("Vault")]
    public class DataUpdateAndExportTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// Root of the directory the FTP tests read from and write to; it comes from the SVC
        /// environment variable and falls back to a fixed temp directory when that is unset.
        /// </summary>
        private static readonly string FtpRoot = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "ftproot");
        /// <summary>
        /// Ends with a slash so that Folder and the tests can build paths by plain string
        /// concatenation.
        /// </summary>
        private static readonly string Temp = Path.Combine(Path.GetTempPath(), "sytefen-w17tests") + "/";
        private const string RATINGS = "testfreaks_ratings.csv";
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;

        public DataUpdateAndExportTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;
        }

        /// <summary>
        /// Gives each test an empty working folder: whatever an earlier run left there is deleted
        /// recursively before the folder is recreated. The returned path ends with a slash, so
        /// callers append file names directly.
        /// </summary>
        private static string Folder(string name)
        {
            string folder = Temp + name + "/";
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static void AssertCompleted(BaseWorker worker)
        {
            // The error list is checked before the status so that a failure message shows every
            // task error, joined one per line, rather than only a status mismatch.
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
        }

        [Fact]
        public void CnetLeadUpdatesMakesTheNewLeadsCnetCustomers()
        {
            // Seeds two leads: 17001 has no CnetCustomerNo, while 17002 already has one. The
            // assertions below expect only the lead without a number to become a customer.
            db.Scalar("DELETE FROM CnetAccount; DELETE FROM MarketplaceOrderLeads; INSERT INTO MarketplaceOrderLeads " +
                      "(MarketplaceOrderLeadsId, CompanyName, FirstName, LastName, AccountId, AddressId, ContactId, CnetCustomerNo) VALUES " +
                      "(17001, 'Reyes Dental', 'Dana', 'Reyes', 1, 2, 3, NULL), (17002, 'Park Labs', 'Lee', 'Park', 4, 5, 6, 'C-9')");
            var worker = db.CreateWorker("CnetLeadUpdates", 0, false);

            worker.Process();

            AssertCompleted(worker);
            // GROUP_CONCAT over the whole table equals a single row, which proves that exactly one
            // account was created. Its customer number is "C-" followed by the lead id, 17001 →
            // C-17001, and it carries the lead's account, address and contact ids.
            Assert.Equal("C-17001 Dana Reyes 1 2 3 17001", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', CustomerNo, FirstName, LastName, AccountId, AddressId, ContactId, MarketplaceOrderLeadsId)) FROM CnetAccount"));
            Assert.Equal("C-17001", db.Scalar("SELECT CnetCustomerNo FROM MarketplaceOrderLeads WHERE MarketplaceOrderLeadsId = 17001"));
            // Assert.Single also checks that only one import request was posted, so the lead that
            // already had a number was not sent.
            Assert.Contains("<companyName>Reyes Dental</companyName>", Assert.Single(standIn.Received("POST /channelonline/import_customers?version=7.5")));
        }

        [Fact]
        public void BlitzDataUpdatesSendsTheNewCnetOrderAndTellsFinanceOfItsCancellation()
        {
            // Seeds a sales rep, a customer linked to that rep, and a cancelled sales order for
            // that customer. REPLACE INTO lets the rep row be rewritten on every run without a
            // duplicate-key failure.
            db.Scalar("DELETE FROM BlitzIntegration; DELETE FROM Email; DELETE FROM CnetPurchaseOrder; DELETE FROM CnetDocument; DELETE FROM CnetDocumentProduct; DELETE FROM QuickBooksCustomer; " +
                      "REPLACE INTO QuickBooksSalesRep (QuickBooksSalesRepId, FirstName, LastName, Initials, UserActive, ModifyDate) VALUES (17001, 'Morgan', 'Lee', 'ML', 1, NOW()); " +
                      "INSERT INTO QuickBooksCustomer (QuickBooksCustomerId, MarketplaceBuyerNo, CustomerName, QuickBooksSalesRepId, ModifyDate) VALUES (17003, 'C-17003', 'Austin Dental', 17001, NOW()); " +
                      "INSERT INTO CnetDocument (CnetDocumentId, DocumentNumber, DocumentType, CustomerNo, Total, Status, ModifyDate, ModifyUser) VALUES " +
                      "(17003, 'SO-17003', 'SALESORDER', 'C-17003', 980.50, 'Cancelled', NOW(), 1)");
            var worker = db.CreateWorker("BlitzDataUpdates", 0, false, "FinanceNotificationEmail", "finance.test@company.example");

            worker.Process();

            AssertCompleted(worker);
            // Each of the three entities is expected to get one integration row holding the id
            // that was returned when it was sent.
            Assert.Equal("Customer BZ-customers-1|Order BZ-orders-1|SalesRep BZ-salesreps-1", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', EntityType, BlitzId) ORDER BY EntityType SEPARATOR '|') FROM BlitzIntegration WHERE EntityType IN ('Customer', 'Order', 'SalesRep')"));
            string order = standIn.Received("POST /blitz/api/orders")[0];
            // The order body must refer to the customer by the id mapped for it, not by its
            // CustomerNo.
            Assert.Contains("\"CustomerId\":\"BZ-customers-1\",\"OrderNumber\":\"SO-17003\"", order);
            // The cancelled status is expected to produce an email to the address given in the
            // FinanceNotificationEmail parameter.
            Assert.Equal("finance.test@company.example CNET Order SO-17003 Cancelled - Blitz Action Needed",
                db.Scalar("SELECT CONCAT_WS(' ', EmailTo, Subject) FROM Email WHERE EmailType = 'BlitzActionNotification'"));
        }

        [Fact]
        public void CnetGetDataUpdatesSyncsChannelOnlineAndSendsQuickBooksCredit()
        {
            // INSERT IGNORE keeps the sales channel insert from failing when the row survives a
            // previous run. The two credit rows differ in ModifyDate: C-17001 is current and C-OLD
            // is long past.
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (17002, 'CALVINO B2B'); DELETE FROM CnetPurchaseOrder; DELETE FROM CnetDocument; DELETE FROM CnetAccount; " +
                      "DELETE FROM QuickBooksCustomer; INSERT INTO QuickBooksCustomer (MarketplaceBuyerNo, CreditLimit, TotalBalance, ModifyDate) VALUES ('C-17001', 5000, 1250, NOW()), ('C-OLD', 10, 0, '2020-01-01')");
            var worker = db.CreateWorker("CnetGetDataUpdates", 0, false);
            // A last-run date one day back marks the window of changes this run should pick up.
            worker.TaskLastRunDate = DateTime.Now.AddDays(-1);

            worker.Process();

            AssertCompleted(worker);
            // None of the documents, purchase orders, accounts or salespeople asserted here are
            // seeded, so they must all come from the sync.
            Assert.Equal("Q-17001 QUOTE 17002|SO-17002 SALESORDER 17002", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', DocumentNumber, DocumentType, SalesChannelId) ORDER BY CnetDocumentId SEPARATOR '|') FROM CnetDocument"));
            Assert.Equal("CPO-17001 17002", db.Scalar("SELECT CONCAT_WS(' ', PurchaseOrderNo, CnetDocumentId) FROM CnetPurchaseOrder"));
            Assert.Equal("Reyes Dental", db.Scalar("SELECT CompanyName FROM CnetAccount WHERE CustomerNo = 'C-17001'"));
            Assert.Equal("Morgan Lee", db.Scalar("SELECT Description FROM CnetSalesperson WHERE CnetSalespersonId = 17001"));
            // Only the recently modified credit row is expected to be sent, and the limit is
            // formatted with two decimals, so 5000 is sent as 5000.00.
            string credit = Assert.Single(standIn.Received("POST /channelonline/update_customer_credit"));
            Assert.Contains("<customerNumber>C-17001</customerNumber>", credit);
            Assert.Contains("<creditLimit>5000.00</creditLimit>", credit);
        }

        [Fact]
        public void MarketplaceScheduledExportsRunsTheScheduledExportAndTellsTheUser()
        {
            // ON DUPLICATE KEY UPDATE keeps user 17001 present with a known address. That user is
            // the one who receives the completion email.
            db.Scalar("DELETE FROM Cart3DOrder; DELETE FROM ScheduledExport; DELETE FROM Email; " +
                      "INSERT INTO `User` (UserId, UserName, EmailAddress) VALUES (17001, 'sam', 'sam@company.example') ON DUPLICATE KEY UPDATE EmailAddress = VALUES(EmailAddress)");
            // Creates the export task that the schedule points to; its TaskId links the
            // ScheduledExport row inserted below.
            var export = db.CreateWorker("TestFreaksReviewExport", 0, false, "ExportFilePath", Folder("scheduled"), "ExportFileName", "Reviews");
            db.Scalar("INSERT INTO ScheduledExport (ExportTaskId, ProcessorName, ZeroQty, Status, CreateDate, CreateUser) VALUES (@taskId, 'MARKETPLACEPROCESSOR', NULL, 'SCHEDULED', NOW(), 17001)",
                new MySqlParameter("@taskId", export.TaskId));
            string appEagle = Folder("repricing");
            // Pre-writes a stale file dated two hours earlier. The final assertion expects it to
            // be replaced by a file that holds only the full header line.
            File.WriteAllText(appEagle + "AppEagle.csv", "SKU\nOLD");
            File.SetLastWriteTime(appEagle + "AppEagle.csv", DateTime.Now.AddHours(-2));
            // This is static state, so it stays set for any test that runs later in the same
            // process.
            General.ProcessorName = "MarketplaceProcessor";
            var worker = db.CreateWorker("MarketplaceScheduledExports", 0, false, "AppEagleFilePath", appEagle);

            worker.Process();

            AssertCompleted(worker);
            // Both the schedule row and the scheduled task's LastRunResult must read Completed,
            // which shows the worker ran the referenced task itself.
            Assert.Equal("Completed", db.Scalar("SELECT Status FROM ScheduledExport"));
            Assert.Equal("Completed", db.Scalar("SELECT LastRunResult FROM Task WHERE TaskId = @taskId", new MySqlParameter("@taskId", export.TaskId)));
            Assert.Equal("sam@company.example Scheduled Export Completed for TestFreaksReviewExport", db.Scalar("SELECT CONCAT_WS(' ', EmailTo, Subject) FROM Email WHERE EmailType = 'ScheduledExportAlert'"));
            Assert.Equal(new[] { "SKU,INVENTORY,MARKETPLACE_ID,CURRENCY,MIN_PRICE,MAX_PRICE,MANUAL_PRICE,MAP_PRICE,MANAGED,STRATEGY_ID" }, File.ReadAllLines(appEagle + "AppEagle.csv"));
        }

        [Fact]
        public void FinaleProductFeedAddsTheWarehousesNewProductsAndListsThemOnAmazon()
        {
            // The deletes go from child tables to parent tables (xref, listing sales channel,
            // listing, then parent) so that no row is removed while others still refer to it.
            // After that, products and vendor rows from earlier runs are cleared.
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (2, 'Amazon RenroTix', 1); " +
                      "DELETE x FROM MarketplaceProductListingXref x JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId " +
                      "JOIN ProductListing l ON l.ProductListingId = c.ProductListingId JOIN ProductParent p ON p.ProductParentId = l.ProductParentId; " +
                      "DELETE c FROM ProductListingSalesChannel c JOIN ProductListing l ON l.ProductListingId = c.ProductListingId JOIN ProductParent p ON p.ProductParentId = l.ProductParentId; " +
                      "DELETE l FROM ProductListing l JOIN ProductParent p ON p.ProductParentId = l.ProductParentId; " +
                      "DELETE FROM ProductParent; DELETE FROM ProductParentAttribute; DELETE FROM VendorProduct WHERE VendorId = 17001; DELETE FROM Product WHERE MfgPartNo IN ('910-002225-R', 'A8346-R')");
            var worker = db.CreateWorker("FinaleProductFeed", 0, false, "LocalFilePath", Folder("finale"), "LocalFileName", "finale_products.csv");
            // Setting the last file date one day back makes the feed file count as newer than the
            // previous run.
            worker.TaskLastRunFileDate = DateTime.Now.AddDays(-1);

            worker.Process();

            AssertCompleted(worker);
            // Each warehouse product must have its stock quantity and a Condition attribute.
            Assert.Equal("WH-17001 4 Like New|WH-17002 2 Very Good", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', vp.VendorSku, vp.QtyAvailable, a.DisplayValue) ORDER BY vp.VendorSku SEPARATOR '|') FROM VendorProduct vp JOIN Product p ON p.ProductId = vp.ProductId " +
                "JOIN ProductParentAttribute a ON a.ProductParentId = p.ProductParentId JOIN ProductAttribute n ON n.ProductAttributeId = a.ProductAttributeId AND n.Name = 'Condition' WHERE vp.VendorId = 17001"));
            // Both listings are priced at unit cost × 1.15 (12.00 → 13.80, 20.00 → 23.00). Their
            // quantities equal the vendor quantities, and each one is linked to a verified
            // marketplace listing.
            Assert.Equal("RT-17001 13.80 12.00 4 B004YAVF8I VERIFIED|RT-17002 23.00 20.00 2 B07ZVKTP53 VERIFIED", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', c.SellerSku, c.ListPrice, c.UnitCost, c.Quantity, x.MarketplaceSku, s.StatusName) ORDER BY c.SellerSku SEPARATOR '|') " +
                "FROM ProductListingSalesChannel c JOIN MarketplaceProductListingXref x ON x.ProductListingSalesChannelId = c.ProductListingSalesChannelId " +
                "JOIN MarketplaceProductListingStatus s ON s.MarketplaceProductListingStatusId = x.MarketplaceProductListingStatusId WHERE c.SellerSku LIKE 'RT-1700%'"));
        }

        #region TestFreaks

        // the web store's listings 17001 and 17002 (of product parents 17001, 17002), which its catalog ids 17001 and 17002 are
        private void AddStoreListings()
        {
            // REPLACE deletes and reinserts each listing, so rating columns left by an earlier
            // test fall back to their defaults. Ratings and sales channel rows are cleared first,
            // so each test starts with exactly these two listings on channel 17001.
            db.Scalar("DELETE FROM ProductTestFreaksRating; DELETE FROM ProductListingSalesChannel WHERE ProductListingId IN (17001, 17002); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductParentId, ModifyDate) VALUES (17001, 17001, NOW()), (17002, 17002, NOW()); " +
                      "INSERT INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, ListPrice, Quantity) VALUES (17001, 17001, 14.99, 1), (17002, 17001, 39.99, 1)");
        }

        [Fact]
        public void TestFreaksRatingFeedRatesTheStoresListings()
        {
            AddStoreListings();
            Directory.CreateDirectory(FtpRoot + "/w17tests/");
            // Copies the rating file shipped in the test output's VendorFiles folder into the FTP
            // root, overwriting any copy from an earlier run.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorFiles", RATINGS), FtpRoot + "/w17tests/" + RATINGS, true);
            string local = Folder("ratings");
            var worker = db.CreateWorker("TestFreaksRatingFeed", 0, true, "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass",
                "FtpFilePath", "/w17tests/", "FtpFileName", RATINGS, "LocalFilePath", local, "LocalFileName", RATINGS, "SalesChannelId", "17001");

            worker.Process();

            AssertCompleted(worker);
            // Ratings are written onto the listings themselves, with the star rating to two
            // decimals and the review count.
            Assert.Equal("17001 4.50 12|17002 3.80 5", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', ProductListingId, StarRating, ReviewCount) ORDER BY ProductListingId SEPARATOR '|') FROM ProductListing WHERE ProductListingId IN (17001, 17002)"));
            // The worker is expected to look up listing 17002 on the store.
            Assert.NotEmpty(standIn.Received("GET /3dcart/Products/17002"));
            // After processing, the downloaded file must be archived under a new name in Archive/.
            Assert.Single(Directory.GetFiles(local + "Archive/", "testfreaks_solvodor_*.csv"));
        }

        [Fact]
        public void TestFreaksRatingFeedFromALocalFileKeepsTheFilesDateForTheNextRun()
        {
            AddStoreListings();
            string local = Folder("localratings");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorFiles", RATINGS), local + RATINGS, true);
            DateTime fileDate = DateTime.Now.AddMinutes(-5);
            // Gives the file a known modification time, so the assertion below can compare the
            // stored date exactly.
            File.SetLastWriteTime(local + RATINGS, fileDate);
            var worker = db.CreateWorker("TestFreaksRatingFeed", 0, false, "LocalFilePath", local, "LocalFileName", RATINGS, "SalesChannelId", "17001");
            worker.TaskLastRunFileDate = fileDate.AddDays(-1);

            worker.Process();

            AssertCompleted(worker);
            // After a successful run, the task's file date becomes the file's own write time, not
            // the time of the run.
            Assert.Equal(fileDate, worker.TaskLastRunFileDate);
            // COUNT comes back as a long, hence 2L. Both ratings must be matched to a product
            // parent.
            Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM ProductTestFreaksRating WHERE ProductParentId IS NOT NULL"));
        }

        [Fact]
        public void TestFreaksRatingFeedReportsACatalogIdTheStoreDoesNotKnow()
        {
            AddStoreListings();
            string local = Folder("unknownratings");
            // The single data row uses catalog id 17009, which no listing seeded by
            // AddStoreListings matches.
            File.WriteAllText(local + RATINGS, "CatalogId,ProductName,ProductUrl,Rating,ReviewCount,ExpertRating,ExpertReviewCount,UserRating,UserReviewCount\n17009,Gone,,2.00,1,,,2.00,1\n");
            var worker = db.CreateWorker("TestFreaksRatingFeed", 0, false, "LocalFilePath", local, "LocalFileName", RATINGS, "SalesChannelId", "17001");
            worker.TaskLastRunFileDate = DateTime.Now.AddDays(-1);

            worker.Process();

            // An unknown id does not stop the run: it ends CompletedWithErrors with exactly one
            // error.
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            Assert.Contains("Not Found", Assert.Single(worker.TaskErrors));
            // The rating row is still stored, but with a NULL parent, which Scalar returns as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, db.Scalar("SELECT ProductParentId FROM ProductTestFreaksRating WHERE CatalogId = 17009"));
        }

        [Fact]
        public void TestFreaksRatingFeedKeepsAFileWhoseLastRowIsCutShort()
        {
            AddStoreListings();
            string local = Folder("shortratings");
            // The data row stops after the fourth of the nine header columns.
            File.WriteAllText(local + RATINGS, "CatalogId,ProductName,ProductUrl,Rating,ReviewCount,ExpertRating,ExpertReviewCount,UserRating,UserReviewCount\n17001,Logitech M185 Wireless Mouse,https://store.example/p/17001,4.50\n");
            var worker = db.CreateWorker("TestFreaksRatingFeed", 0, false, "LocalFilePath", local, "LocalFileName", RATINGS, "SalesChannelId", "17001");
            DateTime lastFileDate = DateTime.Now.AddDays(-1);
            worker.TaskLastRunFileDate = lastFileDate;

            worker.Process();

            // A short row fails the whole run. The stored file date stays at its old value, and
            // the file is not archived.
            Assert.Equal(TaskStatusEnum.Failed, worker.TaskStatus);
            Assert.Equal(lastFileDate, worker.TaskLastRunFileDate);
            // The check passes both when the Archive folder was never created and when it exists
            // but is empty.
            Assert.False(Directory.Exists(local + "Archive/") && Directory.GetFiles(local + "Archive/").Length > 0);
        }

        [Fact]
        public void TestFreaksReviewExportSendsTheDeliveredOrdersOnce()
        {
            // Order 17001 had its estimated delivery yesterday and 17002 is due in two days, so
            // only the first is ready for a review request. The first customer name contains a
            // comma to test CSV quoting.
            db.Scalar("DELETE FROM Cart3DOrder; DELETE FROM Cart3DOrderItem; " +
                      "INSERT INTO Cart3DOrder (Cart3DOrderId, CustomerId, InvoiceNo, OrderDate, CustomerName, CustomerEmail, EstimatedDeliveryDate) VALUES " +
                      "(17001, 1, 117001, '2026-12-01', 'Dana Reyes, Jr.', 'dana@customer.example', NOW() - INTERVAL 1 DAY), " +
                      "(17002, 2, 117002, '2026-12-01', 'Lee Park', 'lee@customer.example', NOW() + INTERVAL 2 DAY); " +
                      "INSERT INTO Cart3DOrderItem (Cart3DOrderId, CatalogId, ItemName) VALUES (17001, 17001, 'Mouse'), (17002, 17002, 'Hub')");
            string ftpFolder = "/w17tests/reviews/";
            // Empties the FTP folder so the file count below reflects only this test.
            if (Directory.Exists(FtpRoot + ftpFolder))
                Directory.Delete(FtpRoot + ftpFolder, true);
            Directory.CreateDirectory(FtpRoot + ftpFolder);
            string[] parameters = { "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass", "FtpFilePath", ftpFolder,
                "ExportFilePath", Folder("reviews"), "ExportFileName", "TestFreaksReviewRequests" };
            var worker = db.CreateWorker("TestFreaksReviewExport", 0, true, parameters);

            worker.Process();
            // A second worker runs with the same parameters. The assertions show it must not send
            // the delivered order again.
            db.CreateWorker("TestFreaksReviewExport", 0, true, parameters).Process();

            AssertCompleted(worker);
            string[] sent = Directory.GetFiles(FtpRoot + ftpFolder);
            // Both runs together must leave exactly one file.
            Assert.Single(sent);
            // Dates are written with ToShortDateString, so the expected line is built in the
            // current culture. The name containing a comma is quoted.
            Assert.Equal(new[] { "OrderNumber,OrderDate,CustomerId,CustomerName,CustomerEmail,ProductCatalogId,ProductName,EstimatedDeliveryDate",
                "117001," + new DateTime(2026, 12, 1).ToShortDateString() + ",1,\"Dana Reyes, Jr.\",dana@customer.example,17001,Mouse," + DateTime.Now.AddDays(-1).ToShortDateString() }, File.ReadAllLines(sent[0]));
            // Exactly one order is marked as submitted; the undelivered order stays unmarked.
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM Cart3DOrder WHERE ReviewRequestSubmitDate IS NOT NULL"));
        }

        #endregion
    }
}
