/*
 * Runs processor tasks end to end against the shared Vault database and checks the rows, files,
 * mails and HTTP requests they leave behind. Each test first deletes and reinserts the rows it
 * depends on with db.Scalar, then builds a worker through db.CreateWorker, calls Process and
 * asserts on TaskStatus, TaskErrors and the rows it queries. The constructor sets the static
 * General.ProcessorName and ProcessorUserId before every test, so tasks run as processor user 3.
 * Requests the tasks sent over HTTP are read back from the StandInServer fixture, and sent mail is
 * read from the mailbox folder under the SVC directory.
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
    /// The mail, workflow, lead, product category and Zendesk jobs of the processor SyteFen (Zendesk's API: the stand-in's
    /// StandInFiles/*/zendesk).
    /// </summary>
    [Collection("Vault")]
    public class ProcessorTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// Database fixture injected by xUnit; all tests share its rows, so each test resets the
        /// tables it reads before running a task.
        /// </summary>
        private readonly VaultDatabase db;
        /// <summary>
        /// Shared by every test of this class through IClassFixture; only the Zendesk tests read
        /// the requests it recorded.
        /// </summary>
        private readonly StandInServer standIn;

        /// <summary>
        /// Tests of the Vault collection do not run in parallel with each other, which keeps these
        /// static assignments and the shared tables from being changed by two tests at once.
        /// </summary>
        public ProcessorTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;
            // as Main_Load sets them for the processor SyteFen
            General.ProcessorName = "SyteFen";
            General.ProcessorUserId = 3;
        }

        /// <summary>
        /// Creates the named task's worker with no extra parameters and calls Process once; callers
        /// then read TaskStatus, TaskErrors and the database.
        /// </summary>
        private BaseWorker Run(string taskName)
        {
            var worker = db.CreateWorker(taskName, 0, false);
            worker.Process();
            return worker;
        }

        private static string[] Mails()
        {
            // SVC falls back to a fixed temp path when unset, the same default RakutenTests uses
            // for its FTP root.
            string mailbox = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "mail", "new");
            // Returns the full text of every file in the folder; mails of earlier tests stay
            // there, so callers search for content unique to their own rows rather than counting
            // files.
            return Directory.GetFiles(mailbox).Select(File.ReadAllText).ToArray();
        }

        #region CALVINOEmailProcessor

        [Fact]
        public void EmailProcessorSendsTheScheduledMailsThatAreDueAndMarksThemSent()
        {
            // Mail 16001 was due a minute ago and mail 16002 is due a day from now, so only the
            // first is due when the task runs.
            db.Scalar("DELETE FROM Email; INSERT INTO Email (EmailId, EmailFrom, EmailTo, Subject, Body, Status, DeliveryDate, CreateDate, CreateUser) VALUES " +
                      "(16001, 'reports@company.example', 'buyer.16001@company.example', 'Daily sales 16001', '<b>sales</b>', 'SCHEDULED', NOW() - INTERVAL 1 MINUTE, NOW(), 3), " +
                      "(16002, 'reports@company.example', 'buyer.16002@company.example', 'Weekly sales', '<b>sales</b>', 'SCHEDULED', NOW() + INTERVAL 1 DAY, NOW(), 3)");

            var worker = Run("CALVINOEmailProcessor");

            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            // CONCAT_WS turns SentDate IS NOT NULL into 1 or 0, so the expected text says 16001
            // became Sent with a send date while 16002 kept SCHEDULED and has no date.
            Assert.Equal("16001 Sent 1,16002 SCHEDULED 0", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', EmailId, Status, SentDate IS NOT NULL) ORDER BY EmailId) FROM Email"));
            // The recipient, subject and X-Email-Id header tie the delivered message to row 16001.
            Assert.Contains(Mails(), m => m.Contains("To: buyer.16001@company.example") && m.Contains("Subject: Daily sales 16001") && m.Contains("X-Email-Id: 16001"));
        }

        [Fact]
        public void EmailProcessorMarksAMailItCannotSendFailedAndFindsNothingElseToSend()
        {
            // The recipient is not a valid address and the status is written in lower case, yet
            // the first run still picks the row up.
            db.Scalar("DELETE FROM Email; INSERT INTO Email (EmailId, EmailFrom, EmailTo, Subject, Body, Status, DeliveryDate, CreateDate, CreateUser) VALUES " +
                      "(16003, 'reports@company.example', 'not an address', 'Daily sales', 'x', 'scheduled', NOW(), NOW(), 3)");

            // A mail that cannot be sent makes the whole run Failed and moves the row to Failed.
            Assert.Equal(TaskStatusEnum.Failed, Run("CALVINOEmailProcessor").TaskStatus);
            Assert.Equal("Failed", db.Scalar("SELECT Status FROM Email WHERE EmailId = 16003"));
            // With its only row no longer scheduled, a second run has nothing to send and reports
            // FailedNoNewFile rather than Completed.
            Assert.Equal(TaskStatusEnum.FailedNoNewFile, Run("CALVINOEmailProcessor").TaskStatus);
        }

        #endregion

        #region WorkflowTasks

        /// <summary>
        /// A workflow whose initial state 16001 leads to the review state 16002 (an IT and a merchandising activity), and a
        /// request in the initial state naming the product parent 16001.
        /// </summary>
        private void AddWorkflowRequest()
        {
            // Request rows are deleted children first, and the overrides table is emptied so the
            // counts asserted later come from this run only; REPLACE lets the workflow states and
            // activities be written again by every test without duplicate keys.
            db.Scalar("DELETE FROM RequestActivity; DELETE FROM RequestAction; DELETE FROM RequestDataItem; DELETE FROM Request; DELETE FROM ProductParentMarketplaceOverride; " +
                      "REPLACE INTO WorkflowState (StateId, Name, StateTypeId, NextStateId) VALUES (16001, 'Submitted', 1, 16002), (16002, 'Review', 2, 16003), (16003, 'Done', 3, NULL); " +
                      "REPLACE INTO WorkflowStateActivity (StateId, ActivityTypeId) VALUES (16002, 1), (16002, 2); " +
                      "INSERT INTO Request (RequestId, CurrentStateId, CreateDate, CreateUser) VALUES (16001, 16001, NOW(), 3); " +
                      "INSERT INTO RequestDataItem (RequestId, DataItemTypeName, Value) VALUES (16001, 'ProductParentId', '16001')");
        }

        [Fact]
        public void WorkflowTasksStartsTheRequestAndDoesItsITActivity()
        {
            AddWorkflowRequest();

            var worker = Run("WorkflowTasks");

            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            // One run moves the request from state 16001 to the next state 16002.
            Assert.Equal(16002, Convert.ToInt32(db.Scalar("SELECT CurrentStateId FROM Request WHERE RequestId = 16001")));
            // Expected 'type status' pairs: activity 1 reaches status 3 because the task carried
            // it out, while activity 2 is left at status 1.
            Assert.Equal("1 3,2 1", db.Scalar("SELECT GROUP_CONCAT(CONCAT(ActivityTypeId, ' ', StatusId) ORDER BY ActivityTypeId) FROM RequestActivity WHERE RequestId = 16001"));
            // Carrying out the IT activity writes one override per marketplace for product parent
            // 16001, each with a comment naming the request id.
            Assert.Equal(db.Scalar("SELECT COUNT(*) FROM Marketplace"), db.Scalar("SELECT COUNT(*) FROM ProductParentMarketplaceOverride WHERE ProductParentId = 16001 AND Comments = 'IT Product Review (16001)'"));
            // The action stays at status 1 while any of its activities is still open.
            Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT StatusId FROM RequestAction WHERE RequestId = 16001")));

            // the other activity done, the next run completes the action
            db.Scalar("UPDATE RequestActivity SET StatusId = 3");
            Run("WorkflowTasks");
            // Only once every activity is at status 3 does the next run give the action status 3.
            Assert.Equal(3, Convert.ToInt32(db.Scalar("SELECT StatusId FROM RequestAction WHERE RequestId = 16001")));
        }

        [Fact]
        public void WorkflowTasksLeavesAnITActivityWithoutProductParentOpen()
        {
            AddWorkflowRequest();
            // Removing the ProductParentId data item leaves the IT activity with no product parent
            // to act on.
            db.Scalar("DELETE FROM RequestDataItem");

            Run("WorkflowTasks");

            // The IT activity stays at status 1 instead of being completed.
            Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT StatusId FROM RequestActivity WHERE RequestId = 16001 AND ActivityTypeId = 1")));
            // COUNT(*) comes back boxed as a long, so the expected value is 0L; a boxed int 0
            // would not compare equal.
            Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM ProductParentMarketplaceOverride"));
        }

        #endregion

        #region CalvinoLeadScore and SalesforceLeadExports

        [Fact]
        public void LeadScoreAddsTheOrdersPointsAndTheCategoryScoresOfItsLinesThatCount()
        {
            // Order 16001 is a business order with a commercial ship-to address; both lines use
            // product parent 16001, whose listing maps to category 16001 with lead score 2, and
            // they belong to purchase orders 16001 (status 3) and 16002 (status 4).
            db.Scalar("DELETE FROM OrderLead; DELETE FROM OrderLine WHERE OrderId = 16001; DELETE FROM OrderAddress WHERE OrderId = 16001; DELETE FROM VendorPurchaseOrder WHERE OrderId = 16001; " +
                      "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (16001, 'Amazon Leads', 1); " +
                      "REPLACE INTO `Order` (OrderId, MarketplaceOrderId, SalesChannelId, IsBusinessOrder, OrderDate, CreateDate, CreateUser) VALUES (16001, '114-1600000-0000001', 16001, 1, NOW(), NOW(), 1); " +
                      "INSERT INTO OrderAddress (OrderId, ShipTo, AddressType) VALUES (16001, 1, 'Commercial'); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, EtilizeCategoryId, MfgPartNo, ModifyDate) VALUES (16001, 16001, 16001, 16001, 'LEAD-MPN-1', NOW()); " +
                      "REPLACE INTO EtilizeCategoryLeadScore (EtilizeCategoryId, LeadScore) VALUES (16001, 2); " +
                      // shipped by D&H, and a line of a cancelled purchase order, which does not count
                      "INSERT INTO VendorPurchaseOrder (VendorPurchaseOrderId, OrderId, VendorId, PurchaseOrderNo, OrderStatusId, CreateDate) VALUES (16001, 16001, 4, 'PO-16001', 3, NOW()), (16002, 16001, 4, 'PO-16002', 4, NOW()); " +
                      "INSERT INTO OrderLine (OrderId, ProductParentId, Quantity, UnitPrice, VendorPurchaseOrderId) VALUES (16001, 16001, 20, 40.00, 16001), (16001, 16001, 5, 10.00, 16002)");

            Run("CalvinoLeadScore");

            // OrderTotal and UnitsOrdered sum both lines, including the one on the cancelled
            // purchase order: 20 × 40.00 + 5 × 10.00 = 850.00 and 20 + 5 = 25; the expected
            // category score is 2 and the lead score 6.
            Assert.Equal("1 Commercial 850.00 25 2 6", db.Scalar("SELECT CONCAT_WS(' ', IsBusinessOrder, AddressType, OrderTotal, UnitsOrdered, ProductCategoryScore, LeadScore) FROM OrderLead WHERE OrderId = 16001"));
        }

        [Fact]
        public void LeadScoreReportsAnOrderWithoutLinesThatCountAndScoresItAll()
        {
            // Order 16002 is not flagged as a business order, ships to a residential address and
            // has one line without a product parent, so none of its lines can be scored by
            // category.
            db.Scalar("DELETE FROM OrderLead; DELETE FROM OrderLine WHERE OrderId = 16002; DELETE FROM OrderAddress WHERE OrderId = 16002; " +
                      "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (16001, 'Amazon Leads', 1); " +
                      "REPLACE INTO `Order` (OrderId, MarketplaceOrderId, SalesChannelId, OrderDate, CreateDate, CreateUser) VALUES (16002, '114-1600000-0000002', 16001, NOW(), NOW(), 1); " +
                      "INSERT INTO OrderAddress (OrderId, ShipTo, AddressType) VALUES (16002, 1, 'Residential'); " +
                      "INSERT INTO OrderLine (OrderId, ProductParentId, Quantity, UnitPrice) VALUES (16002, NULL, 1, 900.00)");

            var worker = Run("CalvinoLeadScore");

            // The order without scorable lines is reported in TaskErrors by its id rather than
            // stopping the task.
            Assert.Contains("No valid line items returned for Order # 16002", worker.TaskErrors);
            // A lead row is still written for the order, with a score of 1.
            Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT LeadScore FROM OrderLead WHERE OrderId = 16002")));
        }

        /// <summary>
        /// Export folder under the test binaries, ending in a separator; it is given to the task as
        /// ExportFilePath and searched by LeadFile.
        /// </summary>
        private static readonly string LeadFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SalesforceLeads") + "/";

        /// <summary>
        /// Clears the leads and makes the two sales reps; the lead export's folder empty.
        /// </summary>
        private void ClearLeads()
        {
            // Every user's SalesRep flag is cleared first so users 16001 and 16002 are the only
            // reps leads can go to; listing 16001 is sold on channel 16001 under seller SKU
            // CALVINO16001, the SKU the leads' order lines use, so the export can show its
            // MfgPartNo.
            db.Scalar("DELETE FROM OrderLead; DELETE FROM Email; UPDATE `User` SET SalesRep = 0; " +
                      "REPLACE INTO `User` (UserId, UserName, SalesRep) VALUES (16001, 'rep.one@company.example', 1), (16002, 'rep.two@company.example', 1); " +
                      "INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (16001, 'Amazon Leads', 1); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, MfgPartNo, ModifyDate) VALUES (16001, 16001, 16001, 'LEAD-MPN-1', NOW()); " +
                      "DELETE FROM ProductListingSalesChannel WHERE ProductListingId = 16001; " +
                      "INSERT INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice) VALUES (16001, 16001, 'CALVINO16001', 42.50)");
            // The folder is recreated empty so LeadFile finds exactly one file of each type,
            // written by this run.
            if (Directory.Exists(LeadFolder))
                Directory.Delete(LeadFolder, true);
            Directory.CreateDirectory(LeadFolder);
        }

        /// <summary>
        /// An Amazon order of the contact shipped by D&amp;H with a tracking number, scored as a lead.
        /// </summary>
        private void AddLead(int orderId, string contact, int leadScore)
        {
            // The seven-digit padding gives order 16011 the marketplace id 114-1600000-0016011.
            string amazonOrderId = "114-1600000-" + orderId.ToString("0000000");
            // Earlier rows of this order are deleted children first; the inserts stay in this
            // order because each LAST_INSERT_ID refers to the row inserted just before it, giving
            // the package the new VendorOrderId and the order line the new AmazonOrderNewId.
            // OrderLeadId equals the order id, and the tracking number is '1Z16' followed by it,
            // e.g. 1Z1616011.
            db.Scalar("DELETE FROM OrderAddress WHERE OrderId = @orderId; DELETE p FROM VendorOrderPackage p JOIN VendorOrder v ON v.VendorOrderId = p.VendorOrderId WHERE v.OrderId = @orderId; " +
                      "DELETE FROM VendorOrder WHERE OrderId = @orderId; DELETE l FROM AmazonOrderLineNew l JOIN AmazonOrderNew a ON a.AmazonOrderNewId = l.AmazonOrderNewId WHERE a.AmazonOrderId = @amazonOrderId; " +
                      "DELETE FROM AmazonOrderNew WHERE AmazonOrderId = @amazonOrderId; " +
                      "REPLACE INTO `Order` (OrderId, MarketplaceOrderId, SalesChannelId, OrderContactName, OrderContactPhone, OrderDate, CreateDate, CreateUser) VALUES (@orderId, @amazonOrderId, 16001, @contact, '512-555-0100', NOW(), NOW(), 1); " +
                      "INSERT INTO OrderAddress (OrderId, ShipTo, Address1, City, State, PostalCode) VALUES (@orderId, 1, '1 Main St', 'Austin', 'TX', '78701'); " +
                      "INSERT INTO VendorOrder (OrderId, VendorId, VendorOrderNo, Status) VALUES (@orderId, 4, @amazonOrderId, 'Shipped'); " +
                      "INSERT INTO VendorOrderPackage (VendorOrderId, TrackingNo, CarrierDescription, ShipDate) VALUES (LAST_INSERT_ID(), CONCAT('1Z16', @orderId), 'UPS Ground', NOW()); " +
                      "INSERT INTO AmazonOrderNew (AmazonOrderId, PurchaseDate, LastUpdateDate, OrderStatus, ModifyDate, ModifyUser) VALUES (@amazonOrderId, NOW(), NOW(), 'Shipped', NOW(), 1); " +
                      "INSERT INTO AmazonOrderLineNew (AmazonOrderNewId, OrderItemId, SellerSku, Title, QuantityOrdered, QuantityShipped) VALUES (LAST_INSERT_ID(), '1', 'CALVINO16001', 'Wireless Mouse', 30, 30); " +
                      "INSERT INTO OrderLead (OrderLeadId, MarketplaceId, MarketplaceOrderId, OrderId, IsBusinessOrder, OrderTotal, UnitsOrdered, ProductCategoryScore, LeadScore, CreateDate, ModifyDate) " +
                      "VALUES (@orderId, 1, @amazonOrderId, @orderId, 1, 1275.00, 30, 2, @score, NOW(), NOW())",
                new MySqlParameter("@orderId", orderId), new MySqlParameter("@amazonOrderId", amazonOrderId), new MySqlParameter("@contact", contact), new MySqlParameter("@score", leadScore));
        }

        private static string[] LeadFile(string type)
        {
            // Assert.Single fails unless exactly one file of the type was written; lines come back
            // with the header at index 0, so callers read index 1 for the first lead.
            return File.ReadAllLines(Assert.Single(Directory.GetFiles(LeadFolder, "SalesforceLeads_" + type + "_*.csv")));
        }

        private BaseWorker ExportLeads()
        {
            // Unlike Run, this passes ExportFilePath as a name/value pair so the export writes
            // into LeadFolder.
            var worker = db.CreateWorker("SalesforceLeadExports", 0, false, "ExportFilePath", LeadFolder);
            worker.Process();
            return worker;
        }

        [Fact]
        public void LeadExportWritesAHotLeadForASalesRepAndAColdOneForTheQueue()
        {
            ClearLeads();
            // A score of 8 is expected to go to a sales rep as Hot, and the score of 3 below to
            // the queue.
            AddLead(16011, "Ann Buyer", 8);
            AddLead(16012, "Bob Other", 3);

            var worker = ExportLeads();

            // The joined errors become the failure message, so a failing run shows what the task
            // reported.
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            string assigned = LeadFile("Assigned")[1];
            // The contact name is split at the space into first and last name columns, and the
            // order id 16011 and score 8 follow the address.
            Assert.StartsWith("New,rep.one@company.example,Hot,Ecommerce Order,Ann,Buyer,--,512-555-0100,1 Main St,Austin,TX,78701,16011,8,Assigned User,", assigned);
            Assert.Contains("Tracking #: 1Z1616011", assigned);
            Assert.Contains("Qty: 30  MfgPartNo: LEAD-MPN-1", assigned);
            Assert.Contains(",Bob,Other,", LeadFile("Queue")[1]);
            // Only exported leads have ExportDate set; the queued lead has no AssignedUserId,
            // which CONCAT_WS leaves out of its text.
            Assert.Equal("16011 Assigned User 16001,16012 Queue", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', OrderLeadId, LeadExportType, AssignedUserId) ORDER BY OrderLeadId) FROM OrderLead WHERE ExportDate IS NOT NULL"));
            // One result mail is expected, counting the single lead assigned to a rep.
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM Email WHERE EmailType = 'Salesforce Lead Result' AND Body LIKE '%1 leads were assigned to Assigned users file%'"));
        }

        [Fact]
        public void LeadExportAssignsTheSalesRepsInTurnAndKeepsADuplicateLeadOut()
        {
            ClearLeads();
            AddLead(16011, "Ann Buyer", 7);
            AddLead(16012, "Bob Other", 9);
            // Leads 16011 and 16013 have the same contact, so the later one is the duplicate.
            AddLead(16013, "Ann Buyer", 9);

            ExportLeads();

            // Length - 1 drops the header: only two leads are assigned, as the duplicate is held
            // back.
            Assert.Equal(2, LeadFile("Assigned").Length - 1);
            // The held-back lead 16013 with score 9 goes to the ExportErrors file instead.
            Assert.Contains(",16013,9,", LeadFile("ExportErrors")[1]);
            // Reps are handed out in turn, lead 16011 to user 16001 and 16012 to user 16002, and
            // the duplicate's ExportError names the lead it repeats.
            Assert.Equal("16011 16001,16012 16002,16013 Duplicate Lead. Related to Lead Id 16011", db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', OrderLeadId, IF(ExportError IS NULL, AssignedUserId, ExportError)) ORDER BY OrderLeadId) FROM OrderLead"));
        }

        [Fact]
        public void LeadExportKeepsALastNameThatHoldsTheFirstName()
        {
            ClearLeads();
            // The last name begins with the first name, and the queued row must still show both
            // names unchanged.
            AddLead(16011, "Ann Annabel", 3);

            ExportLeads();

            Assert.Contains(",Ann,Annabel,", LeadFile("Queue")[1]);
        }

        #endregion

        #region ProductCategoryMapping

        /// <summary>
        /// The product parent's listing of the Etilize product (its id) of the Etilize category, with the usages.
        /// </summary>
        private void AddEtilizeProduct(int productParentId, int etilizeCategoryId, params string[] usages)
        {
            // Category 16003 sits under 16002, which sits under 16001; the listing, product parent
            // and Etilize product share the one id, and the product's earlier category links and
            // attributes are deleted so each test starts from none.
            db.Scalar("REPLACE INTO Category (CategoryId, Name, ParentCategoryId) VALUES (16001, 'Electronics', NULL), (16002, 'Cell Phones', 16001), (16003, 'Bags, Cases & Covers', 16002); " +
                      "DELETE FROM ProductParentCategoryXref WHERE ProductParentId = @id; DELETE FROM EtilizeProductAttribute WHERE productid = @id; " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductParentId, EtilizeProductId, EtilizeCategoryId, ModifyDate) VALUES (@id, @id, @id, @categoryId, NOW())",
                new MySqlParameter("@id", productParentId), new MySqlParameter("@categoryId", etilizeCategoryId));
            // Each usage becomes its own Application/Usage attribute row of the product.
            foreach (string usage in usages)
                db.Scalar("INSERT INTO EtilizeProductAttribute (productid, categoryid, headerid, headername, headerdisplayorder, attributename, attributedisplayorder, displayvalue) " +
                          "VALUES (@id, @categoryId, 1, 'General Information', 1, 'Application/Usage', 1, @usage)",
                    new MySqlParameter("@id", productParentId), new MySqlParameter("@categoryId", etilizeCategoryId), new MySqlParameter("@usage", usage));
        }

        [Fact]
        public void ProductCategoryMappingPutsACarryingCaseInTheCategoryOfItsUsage()
        {
            AddEtilizeProduct(16021, 4830, "Smartphone", "iPhone");

            Run("ProductCategoryMapping");

            // Expected 'category primary' text: the product is linked to the leaf category 16003
            // as its primary category.
            Assert.Equal("16003 1", db.Scalar("SELECT CONCAT_WS(' ', CategoryId, IsPrimary) FROM ProductParentCategoryXref WHERE ProductParentId = 16021"));
        }

        [Fact]
        public void ProductCategoryMappingLogsAProductWhoseUsageHasNoCategoryPath()
        {
            AddEtilizeProduct(16022, 140, "Toaster");

            var worker = Run("ProductCategoryMapping");

            // The missing path is reported per product parent, and the run ends
            // CompletedWithErrors rather than Failed.
            Assert.Contains("ProductParentId: 16022 - No Category Path defined for usage", worker.TaskErrors);
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            // No category link is written for the product, and the same message is kept in
            // ProductCategoryProcessingLog.
            Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM ProductParentCategoryXref WHERE ProductParentId = 16022"));
            Assert.Equal("No Category Path defined for usage", db.Scalar("SELECT MAX(Message) FROM ProductCategoryProcessingLog WHERE ProductParentId = 16022"));
        }

        #endregion

        #region ProcessZendeskTickets

        /// <summary>
        /// Zendesk's fields and agent; order 16031, whose purchaser is the agent's user, and purchase order PO-16032 of
        /// vendor order 16032 (two mice); no tickets of the stand-in's yet.
        /// </summary>
        private BaseWorker ZendeskWorker()
        {
            // Tickets 16031 to 16033 are those the StandInServer returns; their earlier rows and
            // all staged updates and logs are deleted. Ticket fields 16001 and 16002 carry the
            // internal order id and assigned user sent back to Zendesk, agent 16001001 belongs to
            // user 16001, who is assigned to order 16031, and vendor order 16032 of PO-16032 has
            // one line of two M185 and no packages yet.
            db.Scalar("DELETE FROM TicketFieldUpdate; DELETE FROM TicketCommentUpdate; DELETE FROM TicketCommentLog; DELETE FROM Ticket WHERE ZendeskTicketId BETWEEN 16031 AND 16033; " +
                      "REPLACE INTO TicketField (ZendeskTicketFieldId, Title) VALUES (16001, 'vault internal order id'), (16002, 'vault internal assigned user'), (16003, 'assignee'); " +
                      "REPLACE INTO `User` (UserId, UserName) VALUES (16001, 'rep.one@company.example'); REPLACE INTO TicketAgent (ZendeskUserId, UserId, Name) VALUES (16001001, 16001, 'Rep One'); " +
                      "REPLACE INTO `Order` (OrderId, MarketplaceOrderId, AssignedUserId, OrderDate, CreateDate, CreateUser) VALUES (16031, '114-1600000-0016031', 16001, NOW(), NOW(), 1), " +
                      "(16032, 'DEMO-16032', NULL, NOW(), NOW(), 1); " +
                      "DELETE i FROM VendorOrderPackageItem i JOIN VendorOrderPackage p ON p.VendorOrderPackageId = i.VendorOrderPackageId WHERE p.VendorOrderId = 16032; " +
                      "DELETE FROM VendorOrderPackage WHERE VendorOrderId = 16032; DELETE FROM VendorOrderLine WHERE VendorOrderId = 16032; " +
                      "REPLACE INTO VendorPurchaseOrder (VendorPurchaseOrderId, OrderId, VendorId, PurchaseOrderNo, OrderStatusId, CreateDate) VALUES (16032, 16032, 4, 'PO-16032', 2, NOW()); " +
                      "REPLACE INTO VendorOrder (VendorOrderId, OrderId, VendorId, VendorPurchaseOrderId, VendorOrderNo, Status) VALUES (16032, 16032, 4, 16032, 'TD-16032', 'Submitted'); " +
                      "INSERT INTO VendorOrderLine (VendorOrderId, MfgPartNo, QtyOrdered) VALUES (16032, 'M185', 2)");
            // The authorization key reaches the worker as a task parameter.
            var worker = db.CreateWorker("ProcessZendeskTickets", 0, false, "ZendeskAuthorizationKey", "YWdlbnRAY29tcGFueS5leGFtcGxlL3Rva2VuOnNlY3JldA==");
            // A last file date an hour back gives the run a starting point, as RakutenTests also
            // sets one.
            worker.TaskLastRunFileDate = DateTime.Now.AddHours(-1);
            return worker;
        }

        [Fact]
        public void ZendeskTicketsAreStagedLinkedToTheirOrdersAndTheirFieldsSentBack()
        {
            var worker = ZendeskWorker();

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            // All three tickets are staged, and ticket 16031 is linked to order 16031.
            Assert.Equal(3L, db.Scalar("SELECT COUNT(*) FROM Ticket WHERE ZendeskTicketId BETWEEN 16031 AND 16033"));
            Assert.Equal(16031, Convert.ToInt32(db.Scalar("SELECT InternalOrderId FROM Ticket WHERE ZendeskTicketId = 16031")));
            // Last takes the most recent bulk update the server received, since other tests of the
            // class send one too.
            string update = standIn.Received("PUT /zendesk/api/v2/tickets/update_many.json").Last();
            // Ticket 16031 is assigned to the agent of its order's assigned user and gets both
            // custom fields: field 16001 the order id and field 16002 the user's name.
            Assert.Contains("{ \"tickets\": [ { \"id\": 16031, \"assignee_id\": 16001001,\"custom_fields\": [{\"id\": 16001, \"value\": \"16031\"}, " +
                            "{\"id\": 16002, \"value\": \"rep.one@company.example\"}]}] }", update);
            // Three field updates are staged as Submitted with the job id returned for the bulk
            // update.
            Assert.Equal("3 Submitted 8b726e606741012ffc2d782bcb7848fe", db.Scalar("SELECT CONCAT_WS(' ', COUNT(*), MIN(Status), MAX(ZendeskJobId)) FROM TicketFieldUpdate"));
            // the vendor's shipment notice of PO-16032 becomes its package
            Assert.Equal("1Z16032TRACK UPS Ground Email M185 2", db.Scalar("SELECT CONCAT_WS(' ', p.TrackingNo, p.CarrierCode, p.EntryMethod, i.MfgPartNo, i.QtyShipped) " +
                                                                          "FROM VendorOrderPackage p JOIN VendorOrderPackageItem i ON i.VendorOrderPackageId = p.VendorOrderPackageId WHERE p.VendorOrderId = 16032"));
            // a customer's ticket updated on a Saturday gets the out of office comment
            Assert.Equal("OutOfOffice Pending", db.Scalar("SELECT CONCAT_WS(' ', u.CommentType, u.Status) FROM TicketCommentUpdate u JOIN Ticket t ON t.TicketId = u.TicketId WHERE t.ZendeskTicketId = 16032"));
        }

        [Fact]
        public void ZendeskOutOfOfficeCommentIsQueuedOnceAndNotWhereAnAgentAnsweredLast()
        {
            var worker = ZendeskWorker();
            worker.Process();
            // Clearing the comment log and TaskLastRunDate makes the second run look at the
            // tickets again and leaves only its own log entries.
            db.Scalar("DELETE FROM TicketCommentLog");
            worker.TaskLastRunDate = null;

            worker.Process();

            // The second run queues no further out of office comment, and the shipment notice does
            // not add a second package.
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM TicketCommentUpdate"));
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM VendorOrderPackage WHERE VendorOrderId = 16032"));
            // Ticket 16032 is skipped because the comment queued by the first run is still
            // pending, and ticket 16033 because its last comment came from an agent.
            Assert.StartsWith("Ticket already has a pending ticket comment update.", (string)db.Scalar("SELECT Message FROM TicketCommentLog l JOIN Ticket t ON t.TicketId = l.TicketId WHERE t.ZendeskTicketId = 16032"));
            Assert.StartsWith("Ticket last comment was from an agent. TicketCommentId: 7003", (string)db.Scalar("SELECT Message FROM TicketCommentLog l JOIN Ticket t ON t.TicketId = l.TicketId WHERE t.ZendeskTicketId = 16033"));
        }

        #endregion

        #region CalvinoProductProcessor

        /// <summary>
        /// Only the products added here stand under the parent CALVINO-UNASSIGNED (1); parent 16001 holds D&amp;H's box of
        /// ten M-185-W16 (UPC 097855016001).
        /// </summary>
        private void ClearUnassignedProducts()
        {
            // Products of parents 1 and 2 are moved to parent 0 so only the products added by the
            // test stand under parent 1; parents above 2 and products 16000 to 16999 are deleted,
            // and parent 16001 stores its part number without hyphens as MfgPartNoStripped.
            db.Scalar("UPDATE Product SET ProductParentId = 0 WHERE ProductParentId IN (1, 2); DELETE FROM ProductNote; DELETE FROM ProductParent WHERE ProductParentId > 2; " +
                      "DELETE FROM Product WHERE ProductId BETWEEN 16000 AND 16999; DELETE FROM ProductDescription WHERE ProductId BETWEEN 16000 AND 16999; " +
                      "INSERT INTO ProductParent (ProductParentId, MfgPartNo, MfgPartNoStripped, ProductUnitOfMeasureId, ProductIdentifierTypeId, ProductIdentifierValue, LocaleId, " +
                      "ProductStatusId, CreateVendorId, CreateDate, CreateUser) VALUES (16001, 'M-185-W16', 'M185W16', 2, 1, '097855016001', 1, 1, 4, NOW(), 3)");
        }

        private void AddUnassignedProduct(int productId, int vendorId, string mfgPartNo, string upc, string unitOfMeasure)
        {
            // A product without a UPC gets NULL for both identifier type and value, and with one
            // it gets type 1; the unit of measure code goes to ProductDescription.
            db.Scalar("INSERT INTO Product (ProductId, MfgName, MfgPartNo, VendorId, ProductIdentifierTypeId, ProductIdentifierValue, ProductUnitOfMeasureId, LocaleId, Valid, CreateDate, CreateUser) " +
                      "VALUES (@id, 'Logitech', @mpn, @vendorId, IF(@upc IS NULL, NULL, 1), @upc, 2, 1, 1, NOW(), 1); INSERT INTO ProductDescription (ProductId, UnitOfMeasure) VALUES (@id, @uom)",
                new MySqlParameter("@id", productId), new MySqlParameter("@mpn", mfgPartNo), new MySqlParameter("@vendorId", vendorId),
                new MySqlParameter("@upc", (object)upc ?? DBNull.Value), new MySqlParameter("@uom", unitOfMeasure));
        }

        private static bool ProductProcessorPauses()
        {
            // Between 08:15 and 11:00 local time, both bounds excluded, the tests expect the
            // processor to leave products where they are and check only that.
            return DateTime.Now.TimeOfDay > new TimeSpan(8, 15, 0) && DateTime.Now.TimeOfDay < new TimeSpan(11, 0, 0);
        }

        [Fact]
        public void ProductProcessorAssignsAProductToTheParentOfItsKeyDataOrToANewParent()
        {
            ClearUnassignedProducts();
            // Part number M185-W16 strips to M185W16 and its UPC matches parent 16001.
            AddUnassignedProduct(16001, 7, "M185-W16", "097855016001", "BX");
            // No UPC and a part number no parent has, so no existing parent matches.
            AddUnassignedProduct(16002, 7, "NEW-PART-16002", null, "EA");

            var worker = Run("CalvinoProductProcessor");

            // Inside the pause window the product is expected to stay under parent 1, and nothing
            // else is checked.
            if (ProductProcessorPauses())
            {
                Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT ProductParentId FROM Product WHERE ProductId = 16001")));
                return;
            }
            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(16001, Convert.ToInt32(db.Scalar("SELECT ProductParentId FROM Product WHERE ProductId = 16001")));
            // The new parent keeps the part number, stores it without hyphens, records vendor 7 as
            // its creator and is Active.
            Assert.Equal("NEW-PART-16002 NEWPART16002 7 Active", db.Scalar("SELECT CONCAT_WS(' ', pp.MfgPartNo, pp.MfgPartNoStripped, pp.CreateVendorId, s.Description) FROM Product p " +
                                                                       "JOIN ProductParent pp ON pp.ProductParentId = p.ProductParentId JOIN ProductStatus s ON s.ProductStatusId = pp.ProductStatusId WHERE p.ProductId = 16002"));
        }

        [Fact]
        public void ProductProcessorSendsAnAmbiguousProductToManualReviewAndReportsAMissingUnitOfMeasureRule()
        {
            ClearUnassignedProducts();
            // Parent 16002 has the same stripped part number and UPC as 16001, so product 16003
            // matches both.
            db.Scalar("INSERT INTO ProductParent (ProductParentId, MfgPartNo, MfgPartNoStripped, ProductUnitOfMeasureId, ProductIdentifierTypeId, ProductIdentifierValue, LocaleId, " +
                      "CreateVendorId, CreateDate, CreateUser) VALUES (16002, 'M185W16', 'M185W16', 2, 1, '097855016001', 1, 8, NOW(), 3)");
            AddUnassignedProduct(16003, 7, "M185-W16", "097855016001", "BX");
            // Vendor 7 has no unit of measure rule for PK, while its BX products are assigned in
            // the other test.
            AddUnassignedProduct(16004, 7, "K-400-W16", "097855016004", "PK");

            var worker = Run("CalvinoProductProcessor");

            if (ProductProcessorPauses())
                return;
            // The ambiguous product is moved to parent 2 with a note listing both matching
            // parents.
            Assert.Equal("2 More than 1 ProductParent was found with matching key data. ProductParentIds: 16001, 16002", db.Scalar(
                "SELECT CONCAT_WS(' ', p.ProductParentId, n.NoteText) FROM Product p JOIN ProductNote n ON n.ProductId = p.ProductId WHERE p.ProductId = 16003"));
            // The missing rule is reported with the product id, vendor and unit, and the product
            // stays under parent 1.
            Assert.Contains("ProductId 16004: Vendor Unit of Measure rule does not exist for VendorId 7 and UOM PK", worker.TaskErrors);
            Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT ProductParentId FROM Product WHERE ProductId = 16004")));
        }

        #endregion
    }
}
