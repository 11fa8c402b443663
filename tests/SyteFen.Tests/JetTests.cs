/*
 * Runs the marketplace tasks for orders, listings, product sync, tracking, returns and refunds
 * against the Vault database. The marketplace API is answered by the StandInServer class fixture,
 * which records the request bodies it receives by method and path and serves answers from files
 * under its Data folder. The constructor points 3P.Config at that fixture and makes sure sales
 * channel 20501 exists. Each test seeds its rows, often through AddListingsAndShippedOrder, and
 * runs one task through Run or its own worker. It then checks the requests the fixture received
 * and the rows the task wrote.
 */
using System;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// IClassFixture makes xUnit create one StandInServer for all tests of this class, so its
    /// record of received requests builds up across them.
    /// </summary>
    [Collection("Vault")]
    public class JetTests : IClassFixture<StandInServer>
    {
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;

        public JetTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;

            UseStandIn();
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (20501, 'Jet')");
        }

        /// <summary>
        /// Points the program's 3P.Config (the Jet and Sears accounts) at the tests' stand-in.
        /// </summary>
        internal static void UseStandIn()
        {
            // The config next to the test binaries is rewritten in place; a second call changes
            // nothing because the old text is no longer there.
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "3P.Config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1:8089/", "127.0.0.1:8091/"));
        }

        /// <summary>
        /// Runs a new task of the name, last run an hour ago, which must complete without errors.
        /// </summary>
        internal static BaseWorker Run(VaultDatabase db, string taskName, params string[] parameterNamesAndValues)
        {
            // Extra arguments are passed on as parameter name and value pairs.
            var worker = db.CreateWorker(taskName, 0, false, parameterNamesAndValues);
            // Set before Process, so the run treats its last run as one hour ago.
            worker.TaskLastRunDate = DateTime.Now.AddHours(-1);
            worker.Process();
            // The error list is the failure message, so a failing run shows its errors.
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            return worker;
        }

        private BaseWorker Run(string taskName)
        {
            return Run(db, taskName);
        }

        /// <summary>
        /// Listing 20505 (and 20507), a mouse on the Jet channel, whose vendor has 7; Jet order JET-20504 (internal order
        /// 20504) of one, shipped by UPS.
        /// </summary>
        private void AddListingsAndShippedOrder()
        {
            // Clearing the channel rows of 20505 to 20507 makes both listings new to channel 20501
            // on each run. Deleting JET-20501 lets the order download insert it again. Order 20508
            // is cancelled on the marketplace, and the package ships part 910-JET20505 by UPSG,
            // which the carrier xref maps to UPS.
            db.Scalar("DELETE FROM ProductListingSalesChannel WHERE ProductListingId IN (20505, 20506, 20507); " +
                      "REPLACE INTO Product (ProductId, MfgName, MfgPartNo, Upc, CreateDate, CreateUser) VALUES (20505, 'Logitech', '910-JET20505', '097855205050', NOW(), 1), (20507, 'Logitech', '910-JET20507', '097855205074', NOW(), 1); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, ProductListingStatusId, MfgPartNo, ListPrice, ModifyDate) VALUES " +
                      "(20505, 20505, 20505, 2, '910-JET20505', 19.99, NOW()), (20507, 20507, 20507, 2, '910-JET20507', 9.99, NOW()); " +
                      "REPLACE INTO VendorProduct (VendorProductId, VendorId, VendorSku, QtyAvailable, ProductId) VALUES (20505, 1, 'JET20505', 7, 20505); " +
                      "DELETE i FROM JetOrderItem i JOIN JetOrder o ON o.JetOrderId = i.JetOrderId WHERE o.JetOrderId IN (20504, 20508) OR o.merchant_order_id = 'JET-20501'; " +
                      "DELETE FROM JetOrder WHERE JetOrderId IN (20504, 20508) OR merchant_order_id = 'JET-20501'; " +
                      "REPLACE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (20504, 'JET-20504', NOW(), NOW(), 1), (20508, 'JET-20508', NOW(), NOW(), 1); " +
                      "INSERT INTO JetOrder (JetOrderId, merchant_order_id, status, InternalOrderId, CreatedDate, ModifiedDate) VALUES (20504, 'JET-20504', 'inprogress', 20504, NOW(), NOW()), " +
                      "(20508, 'JET-20508', 'cancelled', 20508, NOW(), NOW()); " +
                      "INSERT INTO JetOrderItem (JetOrderId, order_item_id, merchant_sku, request_order_quantity, base_price) VALUES (20504, 'OI-20504-1', '20505', 1, 19.99); " +
                      "DELETE FROM VendorOrderPackageItem WHERE VendorOrderPackageId = 20504; DELETE FROM VendorOrderPackage WHERE VendorOrderPackageId = 20504; " +
                      "REPLACE INTO VendorOrder (VendorOrderId, OrderId, VendorId) VALUES (20504, 20504, 1); " +
                      "INSERT INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (20504, 20504, '1Z999AA10000020504', 'UPSG', NOW()); " +
                      "INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (20504, '910-JET20505', 1); " +
                      "INSERT IGNORE INTO MarketplaceVendorCarrierXref VALUES ('Jet', 1, 'UPSG', 'UPS Ground', 'UPS')");
        }

        [Fact]
        public void JetGetOrdersAcknowledgesReadyOrdersAndSyncsTheInternalOrders()
        {
            AddListingsAndShippedOrder();

            Run("JetGetOrders");

            // JET-20501 was ready, is acknowledged, and Jet's acknowledged order got its internal order
            Assert.Contains("\"order_item_id\":\"OI-20501-1\"", Assert.Single(standIn.Received("PUT /jet/orders/JET-20501/acknowledge")));
            Assert.Equal("acknowledged 1 1", db.Scalar("SELECT CONCAT_WS(' ', o.status, o.InternalOrderId IS NOT NULL, COUNT(i.JetOrderItemId)) FROM JetOrder o JOIN JetOrderItem i ON i.JetOrderId = o.JetOrderId WHERE o.merchant_order_id = 'JET-20501' GROUP BY o.JetOrderId"));
            // the open order's item got its line of the internal order; the order Jet cancelled is cancelled
            Assert.Equal("20505 1 19.99", db.Scalar("SELECT CONCAT_WS(' ', l.ProductParentId, l.Quantity, l.UnitPrice) FROM JetOrderItem i JOIN OrderLine l ON l.OrderLineId = i.OrderLineId WHERE i.JetOrderId = 20504"));
            Assert.Equal("Cancelled", db.Scalar("SELECT Status FROM `Order` WHERE OrderId = 20508"));
        }

        [Fact]
        public void JetListingAllUpdatesSendsNewListingsAndTheirStockInOneJsonFileEach()
        {
            AddListingsAndShippedOrder();
            // One second earlier, so a file written at the very start of the run still counts when
            // file times are coarse.
            DateTime start = DateTime.Now.AddSeconds(-1);

            Run("JetListingAllUpdates");

            // both new listings are in the SKU file, one JSON object keyed by SKU, and are pending on Jet now
            string skuFile = Directory.GetFiles(Path.GetTempPath(), "SkuUpdates_*.json").OrderBy(f => f).Last(f => File.GetLastWriteTime(f) >= start);
            // The file is the newest SkuUpdates JSON in the temp folder written since the run
            // began, so files from earlier runs are skipped. Its top-level keys are the listing
            // ids used as SKUs.
            JObject skus = JObject.Parse(File.ReadAllText(skuFile));
            // Product 20505's UPC is sent as its first standard product code.
            Assert.Equal("097855205050", (string)skus["20505"]["standard_product_codes"][0]["standard_product_code"]);
            Assert.NotNull(skus["20507"]);
            Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM ProductListingSalesChannel c JOIN ProductListingStatus s ON s.ProductListingStatusId = c.ProductListingStatusId " +
                "WHERE c.SalesChannelId = 20501 AND c.ProductListingId IN (20505, 20507) AND s.Description = 'Pending'"));
            // One uploaded-file notice for the SKU file and one for the inventory file.
            Assert.Contains(standIn.Received("POST /jet/files/uploaded"), r => r.Contains("\"file_type\":\"MerchantSKUs\""));
            Assert.Contains(standIn.Received("POST /jet/files/uploaded"), r => r.Contains("\"file_type\":\"Inventory\""));
            // The quantity sent and stored is the vendor's QtyAvailable of 7.
            Assert.Equal(7L, Convert.ToInt64(db.Scalar("SELECT Quantity FROM ProductListingSalesChannel WHERE ProductListingId = 20505 AND SalesChannelId = 20501")));
        }

        [Fact]
        public void JetListingAllUpdatesFailsWhenJetRefusesTheFileAndSendsTheListingsAgainNextRun()
        {
            AddListingsAndShippedOrder();
            // The fixture serves this file as the status of uploaded file FILE20501. The test
            // swaps in an error status and restores the original in finally, so other tests get
            // the processed status even if Process throws.
            string fileAnswer = Path.Combine(standIn.Data, "GET/jet/files/FILE20501");
            string processed = File.ReadAllText(fileAnswer);
            var worker = db.CreateWorker("JetListingAllUpdates", 0, false);
            // Fixed dates, so the check below can show that a failed run leaves
            // TaskLastRunFileDate as it was.
            worker.TaskLastRunDate = worker.TaskLastRunFileDate = DateTime.Now.AddHours(-1);
            DateTime? fileDate = worker.TaskLastRunFileDate;
            File.WriteAllText(fileAnswer, "{\"status\":\"Processed with errors\",\"error_count\":1,\"error_excerpt\":[\"20505: invalid UPC\"]}");
            try
            {
                worker.Process();
            }
            finally
            {
                File.WriteAllText(fileAnswer, processed);
            }

            // A file the marketplace processed with errors fails the whole run.
            Assert.Equal(TaskStatusEnum.Failed, worker.TaskStatus);
            // Keeping the file date means the next run sends the same listings again.
            Assert.Equal(fileDate, worker.TaskLastRunFileDate);
            Func<string, object> listings = status => db.Scalar("SELECT COUNT(*) FROM ProductListingSalesChannel c JOIN ProductListingStatus s ON s.ProductListingStatusId = c.ProductListingStatusId " +
                "WHERE c.SalesChannelId = 20501 AND c.ProductListingId IN (20505, 20507) AND s.Description = @status", new MySqlParameter("@status", status));
            // Both listings stay New instead of becoming Pending.
            Assert.Equal(2L, listings("New"));
            // Counts the inventory uploads so far; the record is shared by the class's tests, so
            // the check below looks at the increase.
            int inventoryFiles = standIn.Received("POST /jet/files/uploaded").Count(r => r.Contains("\"file_type\":\"Inventory\""));

            // A second run on the same worker, with the processed status restored.
            worker.Process();

            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal(2L, listings("Pending"));
            // The retry sent exactly one more inventory file.
            Assert.Equal(inventoryFiles + 1, standIn.Received("POST /jet/files/uploaded").Count(r => r.Contains("\"file_type\":\"Inventory\"")));
        }

        [Fact]
        public void JetProductSyncTakesTheListingsStatusesFromJetsReport()
        {
            // Listing 20506 starts on channel 20501 with status id 3 and no reject rows. The
            // reason row lets the check below join the reason the sync sets.
            db.Scalar("DELETE FROM ProductListingSalesChannelReject WHERE ProductListingSalesChannelId = 20506; DELETE FROM ProductListingSalesChannel WHERE ProductListingId = 20506; " +
                      "INSERT INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, ListPrice, Quantity, ProductListingStatusId) VALUES (20506, 20506, 20501, 29.99, 0, 3); " +
                      "INSERT IGNORE INTO ProductListingStatusReason (ProductListingStatusReasonId, Description) VALUES (20501, 'Archived/Unavailable for Purchase')");

            Run("JetProductSync");

            // From the marketplace report: INACTIVE, the archived reason, and two stored reject
            // rows.
            Assert.Equal("INACTIVE Archived/Unavailable for Purchase 2", db.Scalar(
                "SELECT CONCAT_WS(' ', s.Description, r.Description, (SELECT COUNT(*) FROM ProductListingSalesChannelReject j WHERE j.ProductListingSalesChannelId = 20506)) FROM ProductListingSalesChannel c " +
                "JOIN ProductListingStatus s ON s.ProductListingStatusId = c.ProductListingStatusId JOIN ProductListingStatusReason r ON r.ProductListingStatusReasonId = c.ProductListingStatusReasonId WHERE c.ProductListingSalesChannelId = 20506"));
        }

        [Fact]
        public void JetProcessTrackingUpdatesSendsTheShippedPackagesOfJetOrders()
        {
            AddListingsAndShippedOrder();

            Run("JetProcessTrackingUpdates");

            string shipment = Assert.Single(standIn.Received("PUT /jet/orders/JET-20504/shipped"));
            // The single shipped notice carries the package's tracking number, the carrier that
            // UPSG maps to, and the SKU with its shipped quantity.
            Assert.Contains("\"shipment_tracking_number\":\"1Z999AA10000020504\"", shipment);
            Assert.Contains("\"carrier\":\"UPS\"", shipment);
            Assert.Contains("\"merchant_sku\":\"20505\",\"response_shipment_sku_quantity\":1", shipment);
            // The marketplace order is marked complete afterwards.
            Assert.Equal("complete", db.Scalar("SELECT status FROM JetOrder WHERE JetOrderId = 20504"));
        }

        [Fact]
        public void JetGetReturnsStoresJetsReturnsAndCompletesEveryItemOfTheCompanysCompletedReturns()
        {
            // RET20502 is complete on the company side with two items; RET20501 is left for the
            // run to download.
            db.Scalar("DELETE i FROM JetReturnItemRequest i JOIN JetReturn r ON r.JetReturnId = i.JetReturnId WHERE r.jet_return_id IN ('RET20501', 'RET20502'); " +
                      "DELETE i FROM JetReturnItemResponse i JOIN JetReturn r ON r.JetReturnId = i.JetReturnId WHERE r.jet_return_id IN ('RET20501', 'RET20502'); " +
                      "DELETE FROM JetReturn WHERE jet_return_id IN ('RET20501', 'RET20502'); " +
                      "INSERT INTO JetReturn (JetReturnId, jet_return_id, merchant_return_authorization_id, merchant_order_id, alt_order_id, return_status, CreatedDate, ModifiedDate) " +
                      "VALUES (20502, 'RET20502', 'MRA20502', 'JET-20502', '20502', 'complete', NOW(), NOW()); " +
                      "INSERT INTO JetReturnItemResponse (JetReturnId, alt_order_item_id, total_quantity_returned, order_return_refund_qty, principal, CreatedDate, ModifiedDate) VALUES " +
                      "(20502, '20502', 1, 1, 19.99, NOW(), NOW()), (20502, '20503', 1, 1, 9.5, NOW(), NOW()); " +
                      "INSERT INTO JetReturnItemRequest (JetReturnId, order_item_id, alt_order_item_id, CreatedDate, ModifiedDate) VALUES " +
                      "(20502, 'OI-20502-1', '20502', NOW(), NOW()), (20502, 'OI-20502-2', '20503', NOW(), NOW())");

            Run("JetGetReturns");

            string completed = Assert.Single(standIn.Received("PUT /jet/returns/RET20502/complete"));
            Assert.Contains("\"alt_order_item_id\":\"20502\"", completed);
            // The second item is sent with its quantities and with its principal as the refund
            // amount.
            Assert.Contains("\"alt_order_item_id\":\"20503\",\"total_quantity_returned\":1,\"order_return_refund_qty\":1,\"refund_amount\":{\"principal\":9.5", completed);
            // The local status changes once the complete call has been made.
            Assert.Equal("completed by merchant", db.Scalar("SELECT return_status FROM JetReturn WHERE jet_return_id = 'RET20502'"));
            // RET20501 is stored with its status and return date text as received, plus one
            // request item and one response item.
            Assert.Equal("inprogress 2026-12-17T08:30:00-05:00 1 1", db.Scalar("SELECT CONCAT_WS(' ', r.return_status, r.return_date, (SELECT COUNT(*) FROM JetReturnItemRequest q WHERE q.JetReturnId = r.JetReturnId), " +
                "(SELECT COUNT(*) FROM JetReturnItemResponse s WHERE s.JetReturnId = r.JetReturnId)) FROM JetReturn r WHERE r.jet_return_id = 'RET20501'"));
        }

        [Fact]
        public void JetGetRefundsPostsTheCompanysCompletedRefundsAndStoresJetsRefunds()
        {
            // Refund 20503 of JET-20503 is complete locally and has no authorization id yet;
            // refunds of the other two orders are cleared.
            db.Scalar("DELETE i FROM JetRefundItem i JOIN JetRefund f ON f.JetRefundId = i.JetRefundId WHERE f.merchant_order_id IN ('JET-20501', 'JET-20503', 'JET-20509'); " +
                      "DELETE FROM JetRefund WHERE merchant_order_id IN ('JET-20501', 'JET-20503', 'JET-20509'); " +
                      "INSERT INTO JetRefund (JetRefundId, merchant_order_id, alt_refund_id, refund_status, CreatedDate, ModifiedDate) VALUES (20503, 'JET-20503', 'ALT20503', 'complete', NOW(), NOW()); " +
                      "INSERT INTO JetRefundItem (JetRefundId, order_item_id, alt_order_item_id, order_return_refund_qty, refund_reason, principal, tax, CreatedDate, ModifiedDate) VALUES " +
                      "(20503, 'OI-20503-1', '20503', 1, 'damaged', 12.5, 1, NOW(), NOW())");

            Run("JetGetRefunds");

            // Exactly one post for it, with principal 12.5 and a tax of 1 written as 1.0.
            Assert.Contains("\"refund_amount\":{\"principal\":12.5,\"tax\":1.0", Assert.Single(standIn.Received("POST /jet/refunds/JET-20503/ALT20503")));
            // The authorization id from the answer is stored, and the status becomes created.
            Assert.Equal("REF20503 created", db.Scalar("SELECT CONCAT_WS(' ', refund_authorization_id, refund_status) FROM JetRefund WHERE merchant_order_id = 'JET-20503'"));
            // JET-20501's refund is stored from the marketplace with principal 5.
            Assert.Equal("REF20501 created 5", db.Scalar("SELECT CONCAT_WS(' ', f.refund_authorization_id, f.refund_status, i.principal) FROM JetRefund f JOIN JetRefundItem i ON i.JetRefundId = f.JetRefundId WHERE f.merchant_order_id = 'JET-20501'"));
        }

        [Fact]
        public void JetGetRefundsKeepsAnEarlierRefundOfTheSameOrder()
        {
            // An earlier refund, REF20500, of JET-20501 already exists.
            db.Scalar("DELETE i FROM JetRefundItem i JOIN JetRefund f ON f.JetRefundId = i.JetRefundId WHERE f.merchant_order_id IN ('JET-20501', 'JET-20503', 'JET-20509'); " +
                      "DELETE FROM JetRefund WHERE merchant_order_id IN ('JET-20501', 'JET-20503', 'JET-20509'); " +
                      "INSERT INTO JetRefund (JetRefundId, merchant_order_id, refund_authorization_id, alt_refund_id, refund_status, CreatedDate, ModifiedDate) VALUES (20500, 'JET-20501', 'REF20500', 'ALT20500', 'created', NOW(), NOW()); " +
                      "INSERT INTO JetRefundItem (JetRefundId, order_item_id, alt_order_item_id, order_return_refund_qty, refund_reason, principal, tax, CreatedDate, ModifiedDate) VALUES " +
                      "(20500, 'OI-20501-1', '20501', 1, 'other', 7, 0, NOW(), NOW())");

            Run("JetGetRefunds");

            // Both refunds remain, each with its own item, ordered by authorization id.
            Assert.Equal("REF20500 7|REF20501 5", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', f.refund_authorization_id, i.principal) ORDER BY f.refund_authorization_id SEPARATOR '|') " +
                "FROM JetRefund f JOIN JetRefundItem i ON i.JetRefundId = f.JetRefundId WHERE f.merchant_order_id = 'JET-20501'"));
        }

        [Fact]
        public void JetGetRefundsReportsARefundJetRefusesAndGoesOnWithTheOthers()
        {
            // Refund 20509 is complete locally; its post is the one the marketplace refuses.
            db.Scalar("DELETE i FROM JetRefundItem i JOIN JetRefund f ON f.JetRefundId = i.JetRefundId WHERE f.merchant_order_id IN ('JET-20501', 'JET-20503', 'JET-20509'); " +
                      "DELETE FROM JetRefund WHERE merchant_order_id IN ('JET-20501', 'JET-20503', 'JET-20509'); " +
                      "INSERT INTO JetRefund (JetRefundId, merchant_order_id, alt_refund_id, refund_status, CreatedDate, ModifiedDate) VALUES (20509, 'JET-20509', 'ALT20509', 'complete', NOW(), NOW()); " +
                      "INSERT INTO JetRefundItem (JetRefundId, order_item_id, principal, CreatedDate, ModifiedDate) VALUES (20509, 'OI-20509-1', 3, NOW(), NOW())");
            // Uses its own worker instead of Run, since Run asserts that no errors occur.
            var worker = db.CreateWorker("JetGetRefunds", 0, false);
            worker.TaskLastRunDate = DateTime.Now.AddHours(-1);

            worker.Process();

            // The refusal becomes one task error naming the order, and the run ends
            // CompletedWithErrors instead of stopping.
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            Assert.Contains("JET-20509", Assert.Single(worker.TaskErrors));
            // The refused refund stays complete, and JET-20501's refund is still stored as
            // created.
            Assert.Equal("complete", db.Scalar("SELECT refund_status FROM JetRefund WHERE merchant_order_id = 'JET-20509'"));
            Assert.Equal("created", db.Scalar("SELECT refund_status FROM JetRefund WHERE merchant_order_id = 'JET-20501'"));
        }
    }
}
