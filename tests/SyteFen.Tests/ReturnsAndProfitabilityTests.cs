/*
 * Tests for two background tasks, each run the same way: a test rewrites the rows it needs with
 * SQL, runs the task through a worker, and then reads the result back as one flattened string. The
 * first group adds marketplace orders and return tickets, runs AutomatedReturnsProcessor, and
 * checks the order adjustments, shipments and error mail it produces. The second group adds orders
 * with a chosen cost, runs EcommOrderProfitabilityTests, and checks how test results are opened,
 * closed and reopened. Every test shares the database and the static processor identity set in the
 * constructor.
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
    /// Tests in the same xUnit collection never run in parallel, which these need: each helper
    /// deletes and rewrites shared tables such as Ticket and OrderAdjustment.
    /// </summary>
    [Collection("Vault")]
    public class ReturnsAndProfitabilityTests
    {
        private const string AMAZON_ORDER = "113-7000001-0000001";
        private const string NEWEGG_ORDER = "399887766";
        /// <summary>
        /// A return notice for AMAZON_ORDER with quantity 2, a customer comment, a carrier, a
        /// tracking number and a link carrying the RMA token that the expected adjustment uses as
        /// its reference id.
        /// </summary>
        private const string AMAZON_TICKET =
            "Dear RenroTix,\n\nWe have authorized a return request for the following item(s):\n\nOrder ID: " + AMAZON_ORDER + "\n" +
            "Item: Logitech M185 Wireless Mouse\nQuantity: 2\nReturn reason: Item defective or doesn't work\nCustomer comments: Stopped working after a day\n" +
            "Request received: January 5, 2026\n\nReturn Shipping Carrier: UPS\nTracking ID: 1Z999AA10123456799\n\n" +
            "https://sellercentral.amazon.com/gp/returns/list?searchType=rma&keywordSearch=DqR7xY2bRRMA&preSelectedRange=exactDates\n";
        private readonly VaultDatabase db;

        public ReturnsAndProfitabilityTests(VaultDatabase db)
        {
            // The processor name and user id are static, so they affect every worker these tests
            // create; the close note in the profitability test ends with "SyteFen 3" because of
            // them.
            this.db = db;
            // as Main_Load sets them for the processor SyteFen
            General.ProcessorName = "SyteFen";
            General.ProcessorUserId = 3;
        }

        /// <summary>
        /// Creates the named task's worker and runs it synchronously, so the database can be
        /// checked as soon as this returns; callers read TaskErrors and TaskStatus from the
        /// returned worker.
        /// </summary>
        private BaseWorker Run(string taskName)
        {
            var worker = db.CreateWorker(taskName, 0, false);
            worker.Process();
            return worker;
        }

        #region AutomatedReturnsProcessor

        /// <summary>
        /// Clears the tickets and adjustments; adds the internal order of the marketplace order with a line of product
        /// parent 6301, which the sales channel lists under the SKU; returns the order id.
        /// </summary>
        private int AddOrder(string marketplaceOrderId, int salesChannelId, string sku)
        {
            // Clearing every ticket and adjustment first means COUNT(*) checks see only this
            // test's rows; INSERT IGNORE and REPLACE keep the channel and listing rows idempotent
            // across tests.
            db.Scalar("DELETE FROM Ticket; DELETE FROM OrderAdjustmentItem; DELETE FROM OrderAdjustmentAmount; DELETE FROM OrderAdjustmentShipment; DELETE FROM OrderAdjustment; " +
                      "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (2, 'Amazon RenroTix', 1), (201, 'Newegg RenroTix', 201); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductParentId, ModifyDate) VALUES (6301, 6301, NOW()); " +
                      "DELETE FROM ProductListingSalesChannel WHERE ProductListingId = 6301 AND SalesChannelId = @salesChannelId; " +
                      "INSERT INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES (6301, @salesChannelId, @sku, 19.99, 5)",
                new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@sku", sku));
            // LAST_INSERT_ID in the same batch returns the new OrderId, which Scalar hands back as
            // the first column of the last result.
            int orderId = Convert.ToInt32(db.Scalar("INSERT INTO `Order` (MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (@id, NOW(), NOW(), 1); SELECT LAST_INSERT_ID()",
                new MySqlParameter("@id", marketplaceOrderId)));
            // The line's quantity 2 at 19.99 matches the ticket's quantity, so the expected item
            // amount is 2 × 19.99 = 39.98.
            db.Scalar("INSERT INTO OrderLine (OrderId, ProductParentId, Quantity, UnitPrice) VALUES (@orderId, 6301, 2, 19.99)", new MySqlParameter("@orderId", orderId));
            return orderId;
        }

        /// <summary>
        /// The Amazon order of the internal order with its item, the mouse listed as CALVINO6301 (2 at 19.99 each).
        /// </summary>
        private int AddAmazonOrder()
        {
            int orderId = AddOrder(AMAZON_ORDER, 2, "CALVINO6301");
            // Lines are deleted through a join before their order because they refer to it only by
            // AmazonOrderNewId; LAST_INSERT_ID in the line insert then picks up the order row just
            // inserted.
            db.Scalar("DELETE l FROM AmazonOrderLineNew l JOIN AmazonOrderNew o ON o.AmazonOrderNewId = l.AmazonOrderNewId WHERE o.AmazonOrderId = @id; DELETE FROM AmazonOrderNew WHERE AmazonOrderId = @id; " +
                      "INSERT INTO AmazonOrderNew (AmazonOrderId, PurchaseDate, LastUpdateDate, OrderStatus, InternalOrderId, ModifyDate, ModifyUser) VALUES (@id, NOW(), NOW(), 'Shipped', @orderId, NOW(), 1); " +
                      "INSERT INTO AmazonOrderLineNew (AmazonOrderNewId, OrderItemId, SellerSku, Title, QuantityOrdered, QuantityShipped, UnitPrice, UnitTax, ShippingPrice, ShippingTax) " +
                      "VALUES (LAST_INSERT_ID(), '22222222222222', 'CALVINO6301', 'Logitech M185 Wireless Mouse', 2, 2, 19.99, 1.20, 4.99, 0.30)",
                new MySqlParameter("@id", AMAZON_ORDER), new MySqlParameter("@orderId", orderId));
            return orderId;
        }

        /// <summary>
        /// Gives every ticket the same fixed create date; the Newegg test expects it, converted
        /// from UTC to the server's zone, as the request date when the ticket has none of its own.
        /// </summary>
        private long AddTicket(int salesChannelId, string marketplaceOrderId, int orderId, string subject, string description)
        {
            return Convert.ToInt64(db.Scalar("INSERT INTO Ticket (Subject, Description, SalesChannelId, MarketplaceOrderId, InternalOrderId, ZendeskCreateDate) " +
                                             "VALUES (@subject, @description, @salesChannelId, @marketplaceOrderId, @orderId, '2026-01-06 15:00:00'); SELECT LAST_INSERT_ID()",
                new MySqlParameter("@subject", subject), new MySqlParameter("@description", description), new MySqlParameter("@salesChannelId", salesChannelId),
                new MySqlParameter("@marketplaceOrderId", marketplaceOrderId), new MySqlParameter("@orderId", orderId)));
        }

        /// <summary>
        /// Flattens each adjustment of the order into "header shipments | items". CONCAT_WS skips
        /// NULLs, so a missing shipment or reason id disappears from the string instead of leaving
        /// a gap. The two comparisons print 1 when the item points at the order line and carries a
        /// marketplace line id.
        /// </summary>
        private object Adjustments(int orderId)
        {
            return db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', a.MarketplaceId, a.MarketplaceOrderId, a.MarketplaceReferenceId, a.Source, a.Status, a.RequestedDate, " +
                "(SELECT GROUP_CONCAT(CONCAT_WS(' ', s.ShippingCarrier, s.TrackingNo)) FROM OrderAdjustmentShipment s WHERE s.OrderAdjustmentId = a.OrderAdjustmentId), '|', " +
                "(SELECT GROUP_CONCAT(CONCAT_WS(' ', i.OrderLineId = l.OrderLineId, i.MarketplaceLineId IS NOT NULL, i.ReturnQty, i.OrderAdjustmentReasonId, i.MarketplaceReason, " +
                "m.ItemAmount, m.ItemTaxAmount, m.ShippingAmount, m.ShippingTaxAmount)) FROM OrderAdjustmentItem i JOIN OrderAdjustmentAmount m ON m.OrderAdjustmentAmountId = i.MarketplaceAdjustmentAmountId " +
                "JOIN OrderLine l ON l.OrderId = a.OrderId WHERE i.OrderAdjustmentId = a.OrderAdjustmentId))) FROM OrderAdjustment a WHERE a.OrderId = @orderId",
                new MySqlParameter("@orderId", orderId));
        }

        [Fact]
        public void AutomatedReturnsProcessorMakesAReturnWithItsShipmentFromAnAmazonTicketOnce()
        {
            int orderId = AddAmazonOrder();
            AddTicket(2, AMAZON_ORDER, orderId, "Return authorization notification (Order: " + AMAZON_ORDER + ")", AMAZON_TICKET);

            // The amounts in the expected string are the stored per-unit values times the return
            // quantity 2: 1.20 tax becomes 2.4, 4.99 shipping becomes 9.98, and 0.30 shipping tax
            // becomes 0.6.
            var worker = Run("AutomatedReturnsProcessor");

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            // The request date comes from the ticket's "Request received" line, and UPS with its
            // tracking id forms the single shipment.
            Assert.Equal("1 " + AMAZON_ORDER + " DqR7xY2bRRMA Marketplace Open 2026-01-05 00:00:00 UPS 1Z999AA10123456799 | 1 1 2 1 Stopped working after a day 39.98 2.4 9.98 0.6",
                Adjustments(orderId));

            // the ticket's return is made: the next run does not take the ticket again
            worker = Run("AutomatedReturnsProcessor");
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            // A second run that finds nothing new must still leave exactly one adjustment, which
            // shows the ticket is not taken again.
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM OrderAdjustment WHERE OrderId = @orderId", new MySqlParameter("@orderId", orderId)));
        }

        [Fact]
        public void ACustomerCommentKeepsTheColonsItHolds()
        {
            int orderId = AddAmazonOrder();
            AddTicket(2, AMAZON_ORDER, orderId, "Return authorization notification (Order: " + AMAZON_ORDER + ")",
                AMAZON_TICKET.Replace("Stopped working after a day", "Stopped working: no power"));

            Run("AutomatedReturnsProcessor");

            // The comment's own colon must survive, so the expected reason is the whole text after
            // the "Customer comments:" label.
            Assert.Contains("| 1 1 2 1 Stopped working: no power 39.98", (string)Adjustments(orderId));
        }

        [Fact]
        public void ANeweggTicketGivesAnItemForEachRowOfItsItemTable()
        {
            int orderId = AddOrder(NEWEGG_ORDER, 201, "CALVINO6301");
            // The Newegg order line with the same seller part number is what lets the item row's
            // SKU resolve to a line, giving the 1 1 flags.
            db.Scalar("DELETE FROM NeweggOrderLine WHERE NeweggOrderId = @id; INSERT INTO NeweggOrderLine (NeweggOrderId, SellerPartNo) VALUES (@id, 'CALVINO6301')",
                new MySqlParameter("@id", NEWEGG_ORDER));
            // The item table lists five headings and then one row of the same five values; the RMA
            // number becomes the reference id.
            AddTicket(201, NEWEGG_ORDER, orderId, "Newegg Return Request " + NEWEGG_ORDER,
                "Dear Seller,\n\nRMA Number: 48213377\nOrder Number: " + NEWEGG_ORDER + "\nCustomer Comment: Box arrived crushed\n\nReturn Item List\n" +
                "Seller SKU #\nItem Title\nProduct Refund per Qty\nShipping Refund\nReturn Qty\n" +
                "CALVINO6301\nLogitech M185 Wireless Mouse\n$19.99\n2.50\n2\n\nYou can login to Seller Portal to see the return.\n");

            var worker = Run("AutomatedReturnsProcessor");

            // No reason id appears after the quantity 2 because CONCAT_WS drops the NULL reason.
            // Item tax and shipping tax are 0. The item amount is 19.99 × 2 = 39.98, while the
            // 2.50 shipping refund is taken as is and not multiplied.
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            // no carrier: no shipment; the Zendesk date (UTC) in local time is the request date; the shipping refund is the row's total
            Assert.Equal("201 " + NEWEGG_ORDER + " 48213377 Marketplace Open " +
                         db.Scalar("SELECT CAST(CONVERT_TZ('2026-01-06 15:00:00', '+00:00', 'SYSTEM') AS CHAR)") + " | 1 1 2 Box arrived crushed 39.98 0 2.5 0",
                Adjustments(orderId));
        }

        [Fact]
        public void ASecondTicketOfTheSameRmaMakesNoSecondReturn()
        {
            int orderId = AddAmazonOrder();
            AddTicket(2, AMAZON_ORDER, orderId, "Return authorization notification", AMAZON_TICKET);
            // Both tickets carry the same body, so they name the same RMA reference; only the
            // second ticket's id should appear in the error.
            long second = AddTicket(2, AMAZON_ORDER, orderId, "Return authorization notification", AMAZON_TICKET);

            var worker = Run("AutomatedReturnsProcessor");

            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM OrderAdjustment WHERE OrderId = @orderId", new MySqlParameter("@orderId", orderId)));
            // Assert.Single also proves that the duplicate is reported exactly once and causes no
            // other error.
            Assert.StartsWith("An error occured while saving Order Adjustment for TicketId " + second + ": Order Adjustment alrady exists", Assert.Single(worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
        }

        [Fact]
        public void ATicketWhoseOrderLineIsNotFoundMakesNoReturnAndIsMailed()
        {
            // the Amazon order is not stored: its item is not found
            int orderId = AddOrder("113-7000002-0000002", 2, "CALVINO6301");
            // No AmazonOrderNew row is stored for this order id, so the ticket's item cannot be
            // tied to an order line even though the internal order exists.
            long ticket = AddTicket(2, "113-7000002-0000002", orderId, "Return authorization notification", AMAZON_TICKET.Replace(AMAZON_ORDER, "113-7000002-0000002"));

            var worker = Run("AutomatedReturnsProcessor");

            // The count covers the whole table, which is meaningful because AddOrder cleared every
            // adjustment before this test.
            Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM OrderAdjustment"));
            Assert.Contains("Parsing Errors for TicketId " + ticket + ": No Return Items parsed", Assert.Single(worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            // The error mail is read from the mail/new folder under the SVC directory, or under
            // the default path when SVC is unset; any file there that has the recipient, subject
            // and ticket id passes the check.
            string mailbox = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "mail", "new");
            Assert.Contains(Directory.GetFiles(mailbox).Select(File.ReadAllText), m => m.Contains("To: returns.alerts@company.example") &&
                m.Contains("Subject: Returns Processor Errors") && m.Contains("TicketId " + ticket + ":"));
        }

        #endregion

        #region EcommOrderProfitabilityTests

        /// <summary>
        /// An order of the day's date less the days, whose line sells at 100.00 what costs the cost; returns its id.
        /// </summary>
        private int AddOrder(int daysAgo, decimal cost)
        {
            // Each order gets a single line, so revenue is always 100.00 and margin = (100 − cost)
            // / 100; for example, a cost of 120 gives −20%.
            int orderId = Convert.ToInt32(db.Scalar("INSERT INTO `Order` (MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES ('PROFIT-TEST', NOW() - INTERVAL @days DAY, NOW(), 1); SELECT LAST_INSERT_ID()",
                new MySqlParameter("@days", daysAgo)));
            // Every such order shares MarketplaceOrderId 'PROFIT-TEST', so the tests tell them
            // apart only by the returned OrderId.
            db.Scalar("INSERT INTO OrderLine (OrderId, ProductParentId, Quantity, UnitPrice, UnitCost) VALUES (@orderId, 6301, 1, 100.00, @cost)",
                new MySqlParameter("@orderId", orderId), new MySqlParameter("@cost", cost));
            return orderId;
        }

        /// <summary>
        /// A result of an earlier run: the order failed the test with the note, and the result has the status.
        /// </summary>
        private void AddResult(int orderId, int orderTestId, string note, int resultStatusId)
        {
            // The result hangs off a new ReportRun dated a day back, linked through
            // LAST_INSERT_ID, so it counts as a result from an earlier run.
            db.Scalar("INSERT INTO ReportRun (ReportId, RunDate) VALUES (1, NOW() - INTERVAL 1 DAY); " +
                      "INSERT INTO OrderTestRunResult (ReportRunId, OrderTestId, ResultStatusId, OrderId, ResultDescription, CreateDate) VALUES (LAST_INSERT_ID(), @test, @status, @orderId, @note, NOW())",
                new MySqlParameter("@orderId", orderId), new MySqlParameter("@test", orderTestId), new MySqlParameter("@note", note), new MySqlParameter("@status", resultStatusId));
        }

        private string Results(int orderId)
        {
            // One line per result in insertion order, shown as test id, status name and
            // description taken from vOrderTestResult.
            return (string)db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' | ', OrderTestId, StatusName, ResultDescription) ORDER BY OrderTestRunResultId SEPARATOR '\n') FROM vOrderTestResult WHERE OrderId = @orderId",
                new MySqlParameter("@orderId", orderId));
        }

        [Fact]
        public void EcommOrderProfitabilityTestsOpensTheTestsAnOrderAtALossFails()
        {
            // A cost of 120 on revenue of 100 fails both tests: cost exceeds revenue (test 1), and
            // a −20.0% margin is below 10% (test 2).
            int orderId = AddOrder(2, 120.00m);

            var worker = Run("EcommOrderProfitabilityTests");

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal("1 | Open | Order cost exceeds revenue: revenue 100.00, cost 120.00, margin -20.0%\n" +
                         "2 | Open | Order margin below 10%: revenue 100.00, cost 120.00, margin -20.0%", Results(orderId));
        }

        [Fact]
        public void AnOpenResultOfAPastOrderThatIsNowProfitableIsClosed()
        {
            // The order is dated 40 days back and now costs 50, so its margin is 50%; the open
            // "cost exceeds revenue" result from the earlier run no longer holds.
            int orderId = AddOrder(40, 50.00m);
            AddResult(orderId, 1, "Order cost exceeds revenue: revenue 100.00, cost 120.00, margin -20.0%", 1);

            Run("EcommOrderProfitabilityTests");

            Assert.Equal("1 | Closed - Resolved | Order cost exceeds revenue: revenue 100.00, cost 120.00, margin -20.0%", Results(orderId));
            // The close note ends with the ModifyUser value, which is the ProcessorUserId set in
            // the constructor.
            Assert.Equal("Status was Open. Test run proved issue no longer exists. Closed by SyteFen 3", db.Scalar(
                "SELECT CONCAT_WS(' ', Notes, ModifyUser) FROM OrderTestRunResult WHERE OrderId = @orderId", new MySqlParameter("@orderId", orderId)));
        }

        [Fact]
        public void AResolvedResultWhoseIssueRemainsIsReopened()
        {
            // A cost of 95 gives a margin of (100 − 95) / 100 = 5.0%, still below 10%, so the
            // earlier status-3 result of test 2 is reopened rather than closed.
            int orderId = AddOrder(2, 95.00m);
            AddResult(orderId, 2, "Order margin below 10%: revenue 100.00, cost 95.00, margin 5.0%", 3);

            Run("EcommOrderProfitabilityTests");

            Assert.Equal("2 | Reopened | Order margin below 10%: revenue 100.00, cost 95.00, margin 5.0%", Results(orderId));
            Assert.Contains("but issue still remains at time of Test Run. Reopened by SyteFen", (string)db.Scalar(
                "SELECT Notes FROM OrderTestRunResult WHERE OrderId = @orderId", new MySqlParameter("@orderId", orderId)));
        }

        #endregion
    }
}
