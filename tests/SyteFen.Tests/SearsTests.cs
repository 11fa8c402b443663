/*
 * Tests for the Sears tasks: getting orders, sending tracking, sending listing updates, and
 * reading feed reports. Each test seeds orders, listings or feeds with SQL, runs the task through
 * JetTests.Run against the StandInServer, and checks both the requests the server received and the
 * rows and files the task wrote. The database is shared through the Vault collection. The class
 * shares one StandInServer across its tests, so request assertions use Assert.Single on a request
 * prefix. Export folders are recreated per test so that file counts cover only that run.
 */
using System;
using System.IO;
using System.Linq;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// IClassFixture gives every test in this class one StandInServer instance, created before the
    /// first test and shared after that.
    /// </summary>
    [Collection("Vault")]
    public class SearsTests : IClassFixture<StandInServer>
    {
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;

        public SearsTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;

            // Runs before each test, followed by an upsert of marketplace 20501 so that rows
            // pointing at the Sears marketplace have a parent.
            JetTests.UseStandIn();
            db.Scalar("INSERT INTO Marketplace (MarketplaceId, Name) VALUES (20501, 'Sears') ON DUPLICATE KEY UPDATE Name = VALUES(Name)");
        }

        /// <summary>
        /// Parameters are passed as flat name, value pairs, for example "ExportFilePath", outbound.
        /// </summary>
        private BaseWorker Run(string taskName, params string[] parameterNamesAndValues)
        {
            return JetTests.Run(db, taskName, parameterNamesAndValues);
        }

        /// <summary>
        /// Sears PO 20512 (internal order 20512) of one mouse (listing 20505, part 910-JET20505), open.
        /// </summary>
        private void AddOpenOrder()
        {
            // PO 20511 is deleted too, so SearsGetOrders must insert it fresh; PoNoWithDate is the
            // PO number followed by the order date's digits.
            db.Scalar("DELETE l FROM SearsOrderLine l JOIN SearsOrder o ON o.SearsOrderId = l.SearsOrderId WHERE o.PoNo IN ('20511', '20512'); " +
                      "DELETE FROM SearsOrder WHERE PoNo IN ('20511', '20512'); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, ProductListingStatusId, MfgPartNo, ListPrice, ModifyDate) VALUES (20505, 20505, 20505, 2, '910-JET20505', 19.99, NOW()); " +
                      "REPLACE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (20512, '20512', NOW(), NOW(), 1); " +
                      "INSERT INTO SearsOrder (SearsOrderId, PoNo, PoNoWithDate, PoStatus, PoOrderDate, PoOrderTime, InternalOrderId, CreateDate, ModifyDate, ModifyUser) " +
                      "VALUES (20512, '20512', '2051220261215', 'Open', '2026-12-15', '10:00:00', 20512, NOW(), NOW(), 1); " +
                      "INSERT INTO SearsOrderLine (SearsOrderId, LineNo, ItemId, MfgPartNo, OrderQty, UnitPrice) VALUES (20512, 1, '20505', '910-JET20505', 1, 21.49)");
        }

        [Fact]
        public void SearsGetOrdersStoresNewOrdersAndUpdatesOpenOnes()
        {
            AddOpenOrder();

            Run("SearsGetOrders");

            // The expected row is the new PO 20511: status New, given an internal order, with one
            // line of two mice at 21.49.
            Assert.Equal("New 2026-12-18 08:30:00 1 1 20505 910-JET20505 2 21.49", db.Scalar(
                "SELECT CONCAT_WS(' ', o.PoStatus, DATE(o.PoOrderDate), o.PoOrderTime, o.InternalOrderId IS NOT NULL, l.LineNo, l.ItemId, l.MfgPartNo, l.OrderQty, l.UnitPrice) " +
                "FROM SearsOrder o JOIN SearsOrderLine l ON l.SearsOrderId = o.SearsOrderId WHERE o.PoNoWithDate = '2051120261218'"));
            // One request lists the New POs and another fetches the already open PO 20512, which
            // is how open orders get updated.
            Assert.Single(standIn.Received("GET /sears/oms/purchaseorder/v11/status/New?email="));
            Assert.Single(standIn.Received("GET /sears/oms/purchaseorder/v11/po/20512?"));
        }

        [Fact]
        public void SearsTrackingUpdateSendsTheShippedOrdersAsnAndCompletes()
        {
            AddOpenOrder();
            // Gives order 20512 a vendor package shipped by carrier code UPSG with the mouse part,
            // and maps UPSG to Sears' UPS Ground for marketplace 20501. It also deletes feed
            // ASN-20513 so the status check reads only this run's row.
            db.Scalar("DELETE FROM VendorOrderPackageItem WHERE VendorOrderPackageId = 20512; DELETE FROM VendorOrderPackage WHERE VendorOrderPackageId = 20512; " +
                      "REPLACE INTO VendorOrder (VendorOrderId, OrderId, VendorId) VALUES (20512, 20512, 1); " +
                      "INSERT INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (20512, 20512, '1Z999AA10000020512', 'UPSG', NOW()); " +
                      "INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (20512, '910-JET20505', 1); " +
                      "INSERT IGNORE INTO MarketplaceCarrierXref (MarketplaceId, VendorCarrierCode, MarketplaceCarrierCode, MarketplaceCarrierName, MarketplaceShipMethod) VALUES (20501, 'UPSG', 'UPS', 'UPS', 'Ground'); " +
                      "DELETE FROM SearsFeed WHERE DocumentId = 'ASN-20513'");
            // The folder is emptied and recreated, so the check for a single AsnFeed file counts
            // only this run's export.
            string outbound = Path.Combine(Path.GetTempPath(), "sytefen-sears-tracking") + "/";
            if (Directory.Exists(outbound))
                Directory.Delete(outbound, true);
            Directory.CreateDirectory(outbound);

            Run("SearsTrackingUpdate", "ExportFilePath", outbound);

            string asn = Assert.Single(standIn.Received("PUT /sears/oms/asn/v5?"));
            Assert.Contains("<shipment-feed xmlns=\"http://seller.marketplace.sears.com/oms/v5\">", asn);
            Assert.Contains("<po-number>20512</po-number>", asn);
            Assert.Contains("<tracking-number>1Z999AA10000020512</tracking-number>", asn);
            Assert.Contains("<shipping-carrier>UPS</shipping-carrier>", asn);
            Assert.Contains("<line-number>1</line-number>", asn);
            Assert.Equal("Asn Submitted", db.Scalar("SELECT CONCAT_WS(' ', FeedType, Status) FROM SearsFeed WHERE DocumentId = 'ASN-20513'"));
            Assert.Single(Directory.GetFiles(outbound, "AsnFeed_*.xml"));
        }

        [Fact]
        public void SearsProductListingUpdatesSendsPriceAndStockChangesAndNewListingsToContentMatching()
        {
            // the keyboard (listing 20506) listed on Sears since December at 27.99 with 3, now 29.99 with no stock; the mouse
            // (listing 20505, UPC 097855205050) with stock and not yet on Sears
            db.Scalar("INSERT INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (20511, 'Sears', 20501) ON DUPLICATE KEY UPDATE Name = VALUES(Name); " +
                      "DELETE FROM ProductListingSalesChannel WHERE SalesChannelId = 20511; " +
                      "REPLACE INTO Product (ProductId, MfgName, MfgPartNo, Upc, CreateDate, CreateUser) VALUES (20505, 'Logitech', '910-JET20505', '097855205050', NOW(), 1), (20506, 'Logitech', '920-JET20506', '097855205067', NOW(), 1); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, ProductListingStatusId, MfgPartNo, ListPrice, ModifyDate) VALUES " +
                      "(20505, 20505, 20505, 2, '910-JET20505', 19.99, NOW()), (20506, 20506, 20506, 4, '920-JET20506', 29.99, NOW()); " +
                      "REPLACE INTO VendorProduct (VendorProductId, VendorId, VendorSku, QtyAvailable, ProductId) VALUES (20505, 1, 'JET20505', 7, 20505); " +
                      "INSERT INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, ListPrice, Quantity, ProductListingStatusId, CreateDate) VALUES (20506, 20511, 27.99, 3, 2, '2026-12-01'); " +
                      "DELETE FROM SearsFeed WHERE DocumentId IN ('PRC-20521', 'INV-20522', 'CM-20523')");
            // Recreated empty for the same reason as the tracking folder: the final count expects
            // exactly three XML files, one per feed.
            string outbound = Path.Combine(Path.GetTempPath(), "sytefen-sears-listings") + "/";
            if (Directory.Exists(outbound))
                Directory.Delete(outbound, true);
            Directory.CreateDirectory(outbound);

            Run("SearsProductListingUpdates", "ExportFilePath", outbound);

            // The price change from 27.99 to 29.99 on listing 20506 is sent; carriage returns are
            // removed so the match holds whatever line endings the XML is written with.
            Assert.Contains("<item item-id=\"20506\">\n      <standard-price>29.99</standard-price>", Assert.Single(standIn.Received("PUT /sears/pricing/fbm/v5?")).Replace("\r", ""));
            string inventory = Assert.Single(standIn.Received("PUT /sears/catalog/store-inventory/v7?"));
            Assert.Contains("<store-inventory xmlns=\"http://seller.marketplace.sears.com/catalog/v7\">", inventory);
            // The keyboard has no VendorProduct row, so its stock goes out as 0.
            Assert.Contains("<quantity>0</quantity>", inventory);
            string catalog = Assert.Single(standIn.Received("PUT /sears/catalog/fbm/v1?"));
            // The mouse is in stock and not yet on the Sears channel, so it goes to content
            // matching with its UPC; the keyboard, already listed, does not.
            Assert.Contains("<item item-id=\"20505\">", catalog);
            Assert.Contains("<upc>097855205050</upc>", catalog);
            Assert.DoesNotContain("item-id=\"20506\"", catalog);
            // One SearsFeed row per feed sent, with the feed types listed in alphabetical order.
            Assert.Equal("ContentMatching Inventory Pricing", db.Scalar("SELECT GROUP_CONCAT(FeedType ORDER BY FeedType SEPARATOR ' ') FROM SearsFeed WHERE DocumentId IN ('PRC-20521', 'INV-20522', 'CM-20523')"));
            Assert.Equal(3, Directory.GetFiles(outbound, "*.xml").Length);
        }

        /// <summary>
        /// On the Sears sales channel: the mouse (listing 20505) inactive as no match was found, the keyboard (20506) active
        /// with 3; the pricing feed PRC-20531 and content-matching feed CM-20533 of StandInFiles/GET/sears/reports.
        /// </summary>
        private void AddSentFeeds()
        {
            // Clears every feed error and marks all other feeds Processed, which leaves only
            // PRC-20531 as Submitted and CM-20533 with 2 accepted records for the report tasks to
            // read.
            db.Scalar("INSERT INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (20511, 'Sears', 20501) ON DUPLICATE KEY UPDATE Name = VALUES(Name); " +
                      "DELETE FROM ProductListingSalesChannel WHERE SalesChannelId = 20511; " +
                      "INSERT INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, ListPrice, Quantity, Active, ProductListingStatusReasonId, CreateDate) " +
                      "VALUES (20515, 20505, 20511, 19.99, 0, 0, 1, NOW()), (20516, 20506, 20511, 29.99, 3, 1, NULL, NOW()); " +
                      "DELETE e FROM SearsFeedError e JOIN SearsFeed f ON f.SearsFeedId = e.SearsFeedId; DELETE FROM SearsFeed WHERE DocumentId IN ('PRC-20531', 'CM-20533'); " +
                      "UPDATE SearsFeed SET Status = 'Processed'; " +
                      "INSERT INTO SearsFeed (FeedType, DocumentId, Status, SubmissionDate, RecordAcceptedCount, ModifyDate, ModifyUser) VALUES " +
                      "('Pricing', 'PRC-20531', 'Submitted', NOW(), NULL, NOW(), 1), ('ContentMatching', 'CM-20533', 'Processed', NOW(), 2, NOW(), 1)");
        }

        private string Listings()
        {
            // One "id active quantity reason sku classification" entry per listing on channel
            // 20511; CONCAT_WS drops NULL columns, so a listing with no SKU ends at its reason id.
            return (string)db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', ProductListingId, Active, Quantity, ProductListingStatusReasonId, MarketplaceSku, MarketplaceClassificationCode) " +
                                     "ORDER BY ProductListingId SEPARATOR '|') FROM ProductListingSalesChannel WHERE SalesChannelId = 20511");
        }

        [Fact]
        public void SearsFeedProcessingReportRecordsTheFeedsResultAndDeactivatesRefusedListings()
        {
            AddSentFeeds();

            Run("SearsFeedProcessingReport");

            // The pricing report gives 2 records, 1 warning, 1 error and 1 accepted, and moves the
            // feed from Submitted to Processed.
            Assert.Equal("Processed 2 1 1 1", db.Scalar("SELECT CONCAT_WS(' ', Status, RecordCount, RecordWarningCount, RecordErrorCount, RecordAcceptedCount) FROM SearsFeed WHERE DocumentId = 'PRC-20531'"));
            // Record 2 (the keyboard) has an error and record 1 (the mouse) a warning; sorting by
            // ErrorType puts Error first.
            Assert.Equal("2 20506 Error|1 20505 Warning", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', e.RecordId, e.ProductListingId, e.ErrorType) ORDER BY e.ErrorType SEPARATOR '|') " +
                "FROM SearsFeedError e JOIN SearsFeed f ON f.SearsFeedId = e.SearsFeedId WHERE f.DocumentId = 'PRC-20531'"));
            // The refused keyboard ends inactive with quantity 0 and reason 1, the same as the
            // mouse, which was already inactive.
            Assert.Equal("20505 0 0 1|20506 0 0 1", Listings());
        }

        [Fact]
        public void SearsContentMatchingReportTakesMatchesAndDeactivatesTheUnmatched()
        {
            AddSentFeeds();

            Run("SearsContentMatchingReport");

            // The matched mouse becomes active with a marketplace SKU and classification code, and
            // its reason is cleared, so it drops out of the CONCAT_WS output. The unmatched
            // keyboard ends inactive with reason 1.
            Assert.Equal("20505 1 0 SPM20505 11712|20506 0 0 1", Listings());
            Assert.Equal("Processed Content Matching Report", db.Scalar("SELECT Status FROM SearsFeed WHERE DocumentId = 'CM-20533'"));
        }

        [Fact]
        public void SearsGetOrdersReportsAnOpenOrderSearsDoesNotKnow()
        {
            AddOpenOrder();
            // An open PO 20519 that exists only locally; it is what the run must report as unknown
            // to Sears.
            db.Scalar("DELETE FROM SearsOrder WHERE PoNo = '20519'; INSERT INTO SearsOrder (PoNo, PoNoWithDate, PoStatus, PoOrderDate, CreateDate, ModifyDate, ModifyUser) " +
                      "VALUES ('20519', '2051920261201', 'Open', '2026-12-01', NOW(), NOW(), 1)");
            // Built by hand instead of through Run so the last run date can be set before Process.
            var worker = db.CreateWorker("SearsGetOrders", 0, false);
            worker.TaskLastRunDate = DateTime.Now.AddHours(-1);

            worker.Process();

            // PO 20519 is deleted before any assertion, so a failing check cannot leave it behind
            // for later tests.
            db.Scalar("DELETE FROM SearsOrder WHERE PoNo = '20519'");
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            // The error names the PO by PoNoWithDate, not by PoNo.
            Assert.Equal("Unable to find PO 2051920261201", Assert.Single(worker.TaskErrors));
            // PO 20511 is still stored as New, so the unknown PO does not stop the other orders
            // from being saved.
            Assert.Equal("New", db.Scalar("SELECT PoStatus FROM SearsOrder WHERE PoNo = '20511'"));
        }
    }
}
