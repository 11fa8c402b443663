/*
 * Tests of the vendor order jobs that call the integration service, which is answered by the
 * StandInServer class fixture; its Received method lists the requests that reached it for a given
 * request line. Each test seeds purchase or vendor orders directly in MySQL, builds a worker with
 * vendor id 0 through CreateWorker, runs Process, and checks the statuses, vendor order numbers,
 * packages and product weights the job saved from the service's replies. The constructor runs
 * before every test and clears vendor order, package and note rows. It also makes vendors
 * available and moves New orders to Processing, so each test starts from only the rows it inserts.
 */
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// The vendor-order jobs, against the tests' stand-in of the company's integration service (StandInFiles/POST/integration).
    /// </summary>
    [Collection("Vault")]
    public class VendorOrderTests : IClassFixture<StandInServer>
    {
        private readonly VaultDatabase db;
        /// <summary>
        /// One StandInServer is shared by all tests of this class through IClassFixture, so
        /// requests from earlier tests may still be recorded; checks use request lines with the
        /// test's own purchase order or vendor.
        /// </summary>
        private readonly StandInServer standIn;

        public VendorOrderTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;
            // Moving every New order to Processing leaves only the orders a test inserts without a
            // status for the automatic job to hand out.
            db.Scalar("DELETE FROM VendorOrderPackageItem; DELETE FROM VendorOrderPackage; DELETE FROM VendorOrder; DELETE FROM VendorPurchaseOrder; DELETE FROM OrderNote; " +
                      "UPDATE Vendor SET Active = 1, UnavailableFrom = NULL, UnavailableTo = NULL; UPDATE `Order` SET Status = 'Processing' WHERE Status = 'New'");
        }

        private int AddPurchaseOrder(int vendorId, string purchaseOrderNo, string status)
        {
            // The final SELECT returns the new VendorPurchaseOrderId, which callers use to attach
            // VendorOrder rows. Unlike the helper in the placement tests, no vendor order, line or
            // sales channel is set.
            return System.Convert.ToInt32(db.Scalar(
                "INSERT INTO `Order` (MarketplaceOrderId, Status, OrderDate, CreateDate, CreateUser) VALUES (@po, 'Processing', NOW(), NOW(), 1); " +
                "INSERT INTO VendorPurchaseOrder (OrderId, VendorId, PurchaseOrderNo, OrderStatusId, CreateDate) " +
                "SELECT LAST_INSERT_ID(), @vendorId, @po, OrderStatusId, NOW() FROM OrderStatus WHERE Description = @status; SELECT LAST_INSERT_ID()",
                new MySqlParameter("@po", purchaseOrderNo), new MySqlParameter("@vendorId", vendorId), new MySqlParameter("@status", status)));
        }

        private string PurchaseOrderStatus(string purchaseOrderNo)
        {
            return (string)db.Scalar("SELECT s.Description FROM VendorPurchaseOrder p JOIN OrderStatus s ON s.OrderStatusId = p.OrderStatusId WHERE p.PurchaseOrderNo = @po",
                new MySqlParameter("@po", purchaseOrderNo));
        }

        private string VendorOrder(string purchaseOrderNo)
        {
            // CONCAT_WS drops a NULL order number, so an order not yet numbered by the vendor
            // reads as its status alone, for example "Submitted".
            return (string)db.Scalar("SELECT CONCAT_WS(' ', o.VendorOrderNo, o.Status) FROM VendorOrder o JOIN VendorPurchaseOrder p ON p.VendorPurchaseOrderId = o.VendorPurchaseOrderId WHERE p.PurchaseOrderNo = @po",
                new MySqlParameter("@po", purchaseOrderNo));
        }

        [Fact]
        public void AutomaticOrderProcessingSendsAwaitingPurchaseOrdersAndHandsNewOrdersToPurchasersInTurn()
        {
            AddPurchaseOrder(4, "PO-3001", "Awaiting Vendor Submission");
            // Users 11 and 12 are both scheduled today for marketplace 3, which sales channel 1
            // belongs to. AUTO-1 is an hour older than AUTO-2, so handing out orders in turn gives
            // AUTO-1 to 11 and AUTO-2 to 12.
            db.Scalar("DELETE FROM MarketplaceResourceSchedule; INSERT INTO MarketplaceResourceSchedule (MarketplaceId, AssignedUserId, ScheduleDate) VALUES (3, 11, CURDATE()), (3, 12, CURDATE()); " +
                      "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (1, 'Walmart RenroTix', 3); " +
                      "DELETE FROM `Order` WHERE MarketplaceOrderId IN ('AUTO-1', 'AUTO-2'); " +
                      "INSERT INTO `Order` (MarketplaceOrderId, MarketplaceOrderSource, SalesChannelId, OrderDate, CreateDate, CreateUser) VALUES " +
                      "('AUTO-1', 'RenroTix', 1, NOW() - INTERVAL 1 HOUR, NOW(), 1), ('AUTO-2', 'RenroTix', 1, NOW(), NOW(), 1)");
            // Only OrderProcessorUserId is set; this job runs without FTP settings.
            var worker = db.CreateWorker("AutomaticOrderProcessing", 0, false, "OrderProcessorUserId", "3");

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            // The vendor order number and status come from the service's reply to the submission.
            Assert.Equal("DH-880001 Submitted", VendorOrder("PO-3001"));
            Assert.Equal("Submitted to Vendor", PurchaseOrderStatus("PO-3001"));
            Assert.NotEmpty(standIn.Received("POST /integration/SendPurchaseOrderToVendor?vendor=DAndH&purchaseOrderNo=PO-3001"));
            Assert.Equal("AUTO-1 Processing 11,AUTO-2 Processing 12", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', MarketplaceOrderId, Status, AssignedUserId) ORDER BY MarketplaceOrderId) FROM `Order` WHERE MarketplaceOrderId IN ('AUTO-1', 'AUTO-2')"));
        }

        [Fact]
        public void AutomaticOrderProcessingCancelsARefusedPurchaseOrderAndWaitsForAVendorThatIsDown()
        {
            // Purchase order PO-3009 is one the service refuses (the retry test shows an unknown
            // ship-to account). Vendor 5 is made unavailable all day, so PO-3010 must wait.
            AddPurchaseOrder(4, "PO-3009", "Awaiting Vendor Submission");
            AddPurchaseOrder(5, "PO-3010", "Awaiting Vendor Submission");
            db.Scalar("UPDATE Vendor SET UnavailableFrom = '00:00:00', UnavailableTo = '23:59:59' WHERE VendorId = 5");
            var worker = db.CreateWorker("AutomaticOrderProcessing", 0, false, "OrderProcessorUserId", "3");

            worker.Process();

            Assert.Equal("Cancelled", PurchaseOrderStatus("PO-3009"));
            // The refusal cancels the order and adds exactly one Vendor Order Processing note.
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM OrderNote n JOIN VendorPurchaseOrder p ON p.OrderId = n.OrderId WHERE p.PurchaseOrderNo = 'PO-3009' AND n.NoteType = 'Vendor Order Processing'"));
            Assert.Equal("Awaiting Vendor Submission", PurchaseOrderStatus("PO-3010"));
            // Nothing was sent for the unavailable vendor.
            Assert.Empty(standIn.Received("POST /integration/SendPurchaseOrderToVendor?vendor=DouglasStewart"));
        }

        [Fact]
        public void VendorOrderSubmissionRetrySendsPurchaseOrdersAgainAndReportsRefusals()
        {
            AddPurchaseOrder(4, "PO-3001", "Awaiting Vendor Submission");
            AddPurchaseOrder(4, "PO-3009", "Awaiting Vendor Submission");
            // The retry job is built with no settings at all.
            var worker = db.CreateWorker("VendorOrderSubmissionRetry", 0, false);

            worker.Process();

            // The refusal is reported as a task error; unlike the automatic job, the refused order
            // keeps its status.
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            Assert.Equal("Submitted to Vendor", PurchaseOrderStatus("PO-3001"));
            Assert.Contains(worker.TaskErrors, e => e.Contains("PO-3009") && e.Contains("unknown ship-to account"));
            Assert.Equal("Awaiting Vendor Submission", PurchaseOrderStatus("PO-3009"));
        }

        [Fact]
        public void VendorOrdersStatusUpdateSavesTheVendorsStatusOfOrdersWithAndWithoutPurchaseOrder()
        {
            int purchaseOrderId = AddPurchaseOrder(4, "PO-3002", "Submitted to Vendor");
            // Two vendor orders: one tied to PO-3002 with no vendor number yet, and one with only
            // the vendor number DH-777 and no purchase order.
            db.Scalar("INSERT INTO VendorOrder (OrderId, VendorId, VendorPurchaseOrderId, Status) SELECT OrderId, VendorId, VendorPurchaseOrderId, 'Submitted' FROM VendorPurchaseOrder WHERE VendorPurchaseOrderId = @id; " +
                      "INSERT INTO VendorOrder (OrderId, VendorId, VendorOrderNo, Status) VALUES (@orderId, 4, 'DH-777', 'Submitted')",
                new MySqlParameter("@id", purchaseOrderId), new MySqlParameter("@orderId", 9001));
            var worker = db.CreateWorker("VendorOrdersStatusUpdate", 0, false);

            worker.Process();

            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            // The order tied to a purchase order gains its vendor number and status from the
            // service; the one without a purchase order is looked up by its number.
            Assert.Equal("DH-880002 Processing", VendorOrder("PO-3002"));
            Assert.Equal("Shipped", db.Scalar("SELECT Status FROM VendorOrder WHERE VendorOrderNo = 'DH-777'"));
        }

        [Fact]
        public void VendorOrderTrackingUpdateSavesThePackagesAndShipsThePurchaseOrder()
        {
            int purchaseOrderId = AddPurchaseOrder(4, "PO-3002", "Submitted to Vendor");
            // DH-UNKNOWN is a vendor order the tracking lookup cannot resolve, which produces the
            // task error while the known order is still processed.
            db.Scalar("INSERT INTO VendorOrder (OrderId, VendorId, VendorPurchaseOrderId, VendorOrderNo, Status) SELECT OrderId, VendorId, VendorPurchaseOrderId, 'DH-880002', 'Processing' FROM VendorPurchaseOrder WHERE VendorPurchaseOrderId = @id; " +
                      "INSERT INTO VendorOrder (OrderId, VendorId, VendorOrderNo, Status) VALUES (9002, 4, 'DH-UNKNOWN', 'Submitted')",
                new MySqlParameter("@id", purchaseOrderId));
            var worker = db.CreateWorker("VendorOrderTrackingUpdate", 0, false);

            worker.Process();

            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            // Only the tracked order's package and item are expected, with one unit of C1009; the
            // constructor cleared earlier packages, so the scalar reads this run's row.
            Assert.Equal("1Z999AA10000003002 UPSG C1009 1", db.Scalar(
                "SELECT CONCAT_WS(' ', k.TrackingNo, k.CarrierCode, i.MfgPartNo, i.QtyShipped) FROM VendorOrderPackage k JOIN VendorOrderPackageItem i ON i.VendorOrderPackageId = k.VendorOrderPackageId"));
            Assert.Equal("Shipped", PurchaseOrderStatus("PO-3002"));
        }

        [Fact]
        public void ProductCarrierShipWeightUpdateSavesTheCarriersWeightAndTheDimensionalWeight()
        {
            // The product's carrier values are set to NULL so only this run can fill them, and a
            // shipped package from two days ago gives the job a tracking number and part to look
            // up.
            db.Scalar("INSERT IGNORE INTO Product (MfgName, MfgPartNo, CreateDate, CreateUser) VALUES ('Hasbro', 'C1009', NOW(), 1); " +
                      "UPDATE Product SET CarrierShipWeight = NULL, CarrierLength = NULL, CarrierWidth = NULL, CarrierHeight = NULL, CarrierDimensionalWeight = NULL WHERE MfgPartNo = 'C1009'; " +
                      "INSERT INTO VendorOrder (OrderId, VendorId, Status) VALUES (9003, 4, 'Shipped'); " +
                      "INSERT INTO VendorOrderPackage (VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (LAST_INSERT_ID(), '1Z999AA10000003002', 'UPSG', NOW() - INTERVAL 2 DAY); " +
                      "INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (LAST_INSERT_ID(), 'C1009', 1)");
            var worker = db.CreateWorker("ProductCarrierShipWeightUpdate", 0, false);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            // Weight 2.40, dimensions 12 × 10 × 8 and dimensional weight 7.00. CONCAT_WS would
            // drop a column left NULL, so a value the job did not save makes the string shorter
            // and the match fail.
            Assert.Equal("2.40 12.00 10.00 8.00 7.00", db.Scalar(
                "SELECT CONCAT_WS(' ', CarrierShipWeight, CarrierLength, CarrierWidth, CarrierHeight, CarrierDimensionalWeight) FROM Product WHERE MfgPartNo = 'C1009'"));
        }
    }
}
