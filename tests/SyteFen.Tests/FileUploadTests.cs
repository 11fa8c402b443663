/*
 * Runs the FileUploadProcessing task against the Vault MySQL database, one upload type per test.
 * Each test deletes and reseeds the rows its case needs, queues a Pending upload with staged rows,
 * processes it, and then reads back several results: the upload's status and counts, the target
 * rows, the FileUploadError rows and, in some tests, the notification Email. The constructor
 * upserts the uploading user before every test. Sql and Upload reduce each check to one text
 * value.
 */
using System;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// Joining the Vault collection makes xUnit inject the collection's VaultDatabase and keeps
    /// these tests from running in parallel with the other classes in it, which change rows in the
    /// same database.
    /// </summary>
    [Collection("Vault")]
    public class FileUploadTests
    {
        /// <summary>
        /// Every upload here is created by this user id, and the processing mail is expected to go
        /// to its UserName and greet it by FirstName.
        /// </summary>
        private const int UPLOADER = 301;
        private readonly VaultDatabase db;

        public FileUploadTests(VaultDatabase db)
        {
            this.db = db;
            // ON DUPLICATE KEY UPDATE lets this run before every test without a key error, and it
            // resets the first name that the mail greeting is checked against.
            db.Scalar("INSERT INTO `User` (UserId, UserName, FirstName) VALUES (@id, 'uploader@company.example', 'Una') ON DUPLICATE KEY UPDATE FirstName = 'Una'",
                new MySqlParameter("@id", UPLOADER));
        }

        // a pending upload of the type, by the uploader
        private int AddUpload(string typeCode)
        {
            // The type id is looked up by TypeCode, and the file name is the code plus .csv, which
            // the mail subjects are checked against. The scalar comes from the trailing SELECT
            // LAST_INSERT_ID(), so it is the new FileUploadId.
            return Convert.ToInt32(db.Scalar(
                "INSERT INTO FileUpload (FileUploadTypeId, FileName, UploadDate, Status, TotalRecords, CreateDate, CreateUser, ModifyDate, ModifyUser) " +
                "SELECT FileUploadTypeId, CONCAT(@type, '.csv'), NOW(), 'Pending', 0, NOW(), @user, NOW(), @user FROM FileUploadType WHERE TypeCode = @type; SELECT LAST_INSERT_ID()",
                new MySqlParameter("@type", typeCode), new MySqlParameter("@user", UPLOADER)));
        }

        private string Sql(string sql, int id)
        {
            // Convert.ToString turns a DBNull or missing result into an empty string, so a query
            // that finds nothing compares as an empty string instead of throwing.
            return Convert.ToString(db.Scalar(sql, new MySqlParameter("@id", id)));
        }

        // status, inserts, updates and errors of the upload
        private string Upload(int id)
        {
            // CONCAT_WS joins with spaces and IFNULL prints '-' for a count never set, so
            // 'Completed - 1 1' reads as: status Completed, no insert count, one update, one
            // error.
            return Sql("SELECT CONCAT_WS(' ', Status, IFNULL(TotalInserts, '-'), IFNULL(TotalUpdates, '-'), IFNULL(TotalErrors, '-')) FROM FileUpload WHERE FileUploadId = @id", id);
        }

        private BaseWorker Process()
        {
            var worker = db.CreateWorker("FileUploadProcessing", 0, false);
            worker.Process();
            return worker;
        }

        [Fact]
        public void VendorInvoiceUploadAddsNewStatementsLinkedToTheirVendorOrderSkipsKnownOnesAndMailsTheErrors()
        {
            // Seeds purchase order FU-PO-7 of vendor 2 and an existing statement FU-INV-2 on it,
            // after removing what earlier runs left.
            db.Scalar("DELETE FROM VendorInvoiceStatement WHERE InvoiceNo LIKE 'FU-INV-%'; DELETE FROM VendorPurchaseOrder WHERE PurchaseOrderNo = 'FU-PO-7'; " +
                      "INSERT INTO VendorPurchaseOrder (OrderId, VendorId, PurchaseOrderNo, OrderStatusId, CreateDate) VALUES (9107, 2, 'FU-PO-7', 2, NOW()); " +
                      "INSERT INTO VendorInvoiceStatement (VendorId, InvoiceNo, InvoiceType, InvoiceDate, DueDate, AmountDue, ReferencePoNo, Status, CreateDate, CreateUser, ModifyDate, ModifyUser) " +
                      "VALUES (2, 'FU-INV-2', 'INVOICE', '2026-01-02', '2026-02-01', 40.00, 'FU-PO-7', 'Pending', NOW(), 1, NOW(), 1)");
            int id = AddUpload("VendorInvoice");
            // Three rows: a new negative invoice with the vendor name in lower case and no type or
            // due date, a repeat of the known FU-INV-2, and a row with an unknown vendor and no
            // invoice number.
            db.Scalar("INSERT INTO FileUploadVendorInvoice (FileUploadId, VendorName, InvoiceNo, ReferencePoNo, InvoiceDate, DueDate, InvoiceAmount, InvoiceType) VALUES " +
                      "(@id, 'arbitech', 'FU-INV-1', 'FU-PO-7', '2026-01-05', NULL, -12.50, NULL), (@id, 'Arbitech', 'FU-INV-2', 'FU-PO-7', '2026-01-02', NULL, 40.00, 'invoice'), " +
                      "(@id, 'Nobody Inc', NULL, 'FU-PO-7', '2026-01-05', NULL, 5.00, NULL)", new MySqlParameter("@id", id));

            var worker = Process();

            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            // One insert (FU-INV-1), no update for the known FU-INV-2, and two errors, both from
            // the third row.
            Assert.Equal("Completed 1 0 2", Upload(id));
            // The negative amount makes the type CREDIT, and the missing due date becomes 30 days
            // after the invoice date. The final 1 shows that the statement is linked to the
            // FU-PO-7 vendor order.
            Assert.Equal("CREDIT 2026-02-04 -12.50 Pending 1", Sql("SELECT CONCAT_WS(' ', s.InvoiceType, DATE(s.DueDate), s.AmountDue, s.Status, s.VendorPurchaseOrderId = p.VendorPurchaseOrderId) " +
                "FROM VendorInvoiceStatement s JOIN VendorPurchaseOrder p ON p.PurchaseOrderNo = 'FU-PO-7' WHERE s.InvoiceNo = 'FU-INV-1' AND s.SourceFileUploadId = @id", id));
            Assert.Equal("1", Sql("SELECT COUNT(*) FROM VendorInvoiceStatement WHERE InvoiceNo = 'FU-INV-2'", id));
            // Both errors carry ReferenceNo 3, the third staged row, in the order they were
            // written: the vendor check first, then the invoice number.
            Assert.Equal("3: Record Not Created: Invalid Vendor Name. Cannot find Vendor with name of : Nobody Inc.|3: Record Not Created: Vendor Invoice Number is required.",
                Sql("SELECT GROUP_CONCAT(CONCAT(ReferenceNo, ': ', Error) ORDER BY FileUploadErrorId SEPARATOR '|') FROM FileUploadError WHERE FileUploadId = @id", id));
            // Picks the newest mail whose subject ends with this upload's file name and whose body
            // names this id; the space after the id keeps id 12 from matching a body about 123.
            string mail = Sql("SELECT CONCAT_WS('|', EmailType, EmailFrom, EmailTo, EmailCc, Subject, Body) FROM Email WHERE Subject LIKE CONCAT('%', (SELECT FileName FROM FileUpload WHERE FileUploadId = @id)) " +
                              "AND Body LIKE CONCAT('%File UploadID: ', @id, ' %') ORDER BY EmailId DESC LIMIT 1", id);
            Assert.StartsWith("FileUpload|processor@mailer.example|uploader@company.example|uploads@mailer.example|File Processed. Type: VendorInvoice ; FileName: VendorInvoice.csv|Hello Una,", mail);
            Assert.Contains("Total Inserts: 1 <br />", mail);
            Assert.Contains("<li>3 : Record Not Created: Vendor Invoice Number is required.</li>", mail);
        }

        [Fact]
        public void AmazonSettlementUploadSumsEachTransactionsAmountsByKindAndUpdatesThemWhenTheyChange()
        {
            // Recreates order FU-114-1 with one line for FU-SKU, whose Title the transaction's
            // Description is expected to take.
            db.Scalar("DELETE FROM AmazonSettlementTransactionNew WHERE AmazonOrderId = 'FU-114-1'; DELETE l FROM AmazonOrderLineNew l JOIN AmazonOrderNew o ON o.AmazonOrderNewId = l.AmazonOrderNewId WHERE o.AmazonOrderId = 'FU-114-1'; " +
                      "DELETE FROM AmazonOrderNew WHERE AmazonOrderId = 'FU-114-1'; " +
                      "INSERT INTO AmazonOrderNew (AmazonOrderId, PurchaseDate, LastUpdateDate, OrderStatus, ModifyDate, ModifyUser) VALUES ('FU-114-1', NOW(), NOW(), 'Shipped', NOW(), 1); " +
                      "INSERT INTO AmazonOrderLineNew (AmazonOrderNewId, OrderItemId, SellerSku, Title, QuantityOrdered, QuantityShipped) VALUES (LAST_INSERT_ID(), '1', 'FU-SKU', 'Wireless Mouse', 1, 1)");
            int id = AddUpload("SettlementAz");
            // Six amount rows of one Order transaction in settlement S-1, one per
            // AmountDescription; Mystery is not a known kind.
            db.Scalar("INSERT INTO FileUploadAmazonSettlement (FileUploadId, SettlementId, OrderId, TransactionType, Sku, QuantityPurchased, PostedDate, AmountType, AmountDescription, Amount) " +
                      "SELECT @id, 'S-1', 'FU-114-1', 'Order', 'FU-SKU', 1, '2026-01-03', 'ItemPrice', d, a FROM (SELECT 'Principal' d, 20.00 a UNION ALL SELECT 'Shipping', 5.00 " +
                      "UNION ALL SELECT 'Tax', 1.50 UNION ALL SELECT 'Commission', -3.00 UNION ALL SELECT 'FBAPerUnitFulfillmentFee', -2.00 UNION ALL SELECT 'Mystery', 9.99) x",
                      new MySqlParameter("@id", id));
            const string TRANSACTION = "SELECT CONCAT_WS(' ', Type, Description, Quantity, ProductSales, ShippingCredits, SalesTaxCollected, SellingFees, FbaFees, Total) " +
                                       "FROM AmazonSettlementTransactionNew WHERE AmazonOrderId = 'FU-114-1' AND SettlementId = 'S-1'";

            Process();

            // Principal goes to ProductSales, Shipping to ShippingCredits, Tax to
            // SalesTaxCollected, Commission to SellingFees and the per-unit fulfillment fee to
            // FbaFees. Total is 20 + 5 + 1.50 - 3 - 2 = 21.50, leaving out the unknown 9.99.
            Assert.Equal("Order Wireless Mouse 1 20.00 5.00 1.50 -3.00 -2.00 21.50", Sql(TRANSACTION, id));
            Assert.StartsWith("Completed 1 0", Upload(id));
            // The unknown description is reported as an error while the rest of the transaction is
            // still stored.
            Assert.Contains("has unknown Amount Description of Mystery", Sql("SELECT GROUP_CONCAT(Error) FROM FileUploadError WHERE FileUploadId = @id", id));

            // Raises Principal to 25 and sets the upload back to Pending, so the next run
            // processes the same rows again.
            db.Scalar("UPDATE FileUploadAmazonSettlement SET Amount = 25.00 WHERE FileUploadId = @id AND AmountDescription = 'Principal'; UPDATE FileUpload SET Status = 'Pending' WHERE FileUploadId = @id",
                new MySqlParameter("@id", id));
            Process();

            // The existing transaction is updated rather than duplicated: ProductSales 25 and
            // Total 26.50, counted as 0 inserts and 1 update.
            Assert.Equal("Order Wireless Mouse 1 25.00 5.00 1.50 -3.00 -2.00 26.50", Sql(TRANSACTION, id));
            Assert.StartsWith("Completed 0 1", Upload(id));
        }

        [Fact]
        public void DllCreditApprovalUploadInsertsAndUpdatesApprovalsWithAuditRowsAndReportsDupesMissingPosAndUnmatchedOrders()
        {
            // Seeds FU-P1 (Pending, with a dropped date), FU-P9 (Approved, not in the file) and a
            // vendor purchase order for FU-P2. Earlier FU-P approvals and their audit rows are
            // removed first.
            db.Scalar("DELETE a FROM CreditLineApprovalAudit a JOIN CreditLineApproval c ON c.CreditLineApprovalId = a.CreditLineApprovalId WHERE c.PoNumber LIKE 'FU-P%'; " +
                      "DELETE FROM CreditLineApproval WHERE PoNumber LIKE 'FU-P%'; DELETE FROM VendorPurchaseOrder WHERE PurchaseOrderNo = 'FU-P2'; " +
                      "INSERT INTO VendorPurchaseOrder (OrderId, VendorId, PurchaseOrderNo, OrderStatusId, CreateDate) VALUES (9102, 1, 'FU-P2', 2, NOW()); " +
                      "INSERT INTO CreditLineApproval (CreditLine, PoNumber, VendorName, ApprovalStatus, AmountRequested, DroppedDate, CreateDate, CreateUser, ModifyDate, ModifyUser) VALUES " +
                      "('DLL', 'FU-P1', 'Acme', 'Pending', 100.00, '2025-12-01', '2025-11-01', 1, '2025-11-01', 1), ('DLL', 'FU-P9', 'Acme', 'Approved', 50.00, NULL, '2025-11-01', 1, '2025-11-01', 1)");
            int id = AddUpload("CreditApprovalDLL");
            // Staged rows: FU-P1, now approved, with an approval number and an available amount; a
            // new FU-P2 with a lower-case status; FU-P3 twice; and a row without a PO.
            db.Scalar("INSERT INTO FileUploadCreditApprovalDll (FileUploadId, VendorName, Po, AmountRequested, AmountAvailable, Status, ApprovalNumber) VALUES " +
                      "(@id, 'Acme', 'FU-P1', 100.00, 80.00, 'A', 'AP-1'), (@id, 'Acme', 'FU-P2', 200.00, NULL, 'p', NULL), " +
                      "(@id, 'Acme', 'FU-P3', 300.00, NULL, 'p', NULL), (@id, 'Acme', 'FU-P3', 300.00, NULL, 'p', NULL), (@id, 'Acme', NULL, 10.00, NULL, 'a', NULL)",
                      new MySqlParameter("@id", id));

            Process();

            // One insert (FU-P2), one update (FU-P1) and four errors: both FU-P3 rows, the row
            // without a PO, and a warning for FU-P1.
            Assert.Equal("Completed 1 1 4", Upload(id));
            // For each approval, ordered by PO: status, approval number, open amount, OrderId and
            // whether DroppedDate is set, followed by this upload's audit rows as
            // Action:Field:Old>New. For Dropped Date, only whether each value is set is shown.
            const string APPROVALS = "SELECT GROUP_CONCAT(CONCAT_WS(' ', c.PoNumber, c.ApprovalStatus, IFNULL(c.ApprovalNumber, '-'), IFNULL(c.AmountOpen, '-'), IFNULL(c.OrderId, '-'), " +
                                     "c.DroppedDate IS NOT NULL, (SELECT GROUP_CONCAT(CONCAT(a.AuditAction, ':', a.FieldName, ':', IF(a.FieldName = 'Dropped Date', " +
                                     "CONCAT(a.OldValue IS NOT NULL, '>', a.NewValue IS NOT NULL), CONCAT(IFNULL(a.OldValue, ''), '>', IFNULL(a.NewValue, '')))) " +
                                     "ORDER BY a.CreditLineApprovalAuditId) FROM CreditLineApprovalAudit a WHERE a.CreditLineApprovalId = c.CreditLineApprovalId AND a.EventFileUploadId = @id)) " +
                                     "ORDER BY c.PoNumber SEPARATOR '|') FROM CreditLineApproval c WHERE c.PoNumber LIKE 'FU-P%'";
            // FU-P1 becomes Approved with AmountOpen from the file and loses its dropped date.
            // FU-P2 is created Pending with OrderId 9102 from the vendor purchase order. FU-P9,
            // absent from the file, gets a dropped date, and FU-P3 is not added at all.
            Assert.Equal("FU-P1 Approved AP-1 80.00 - 0 Update:Approval Status:Pending>Approved,Update:Dropped Date:1>0|" +
                         "FU-P2 Pending - - 9102 0 Create:Approval Status:>Pending|FU-P9 Approved - - - 1 Update:Dropped Date:0>1", Sql(APPROVALS, id));
            // Counts: both FU-P3 rows are reported as duplicates, one row has no PO, and FU-P1
            // gets a warning with ReferenceNo N/A because no order matches it.
            Assert.Equal("2 1 1", Sql("SELECT CONCAT_WS(' ', SUM(Error LIKE 'Error: Duplicate Record - PO was NOT added%'), SUM(Error LIKE 'Error: PO number is not populated%'), " +
                "SUM(ReferenceNo = 'N/A' AND Error LIKE 'Warning: No Ecomm or CNET Purchase Order match found for Vendor: Acme, PO: FU-P1,%')) FROM FileUploadError WHERE FileUploadId = @id", id));
        }

        [Fact]
        public void GeCreditApprovalUploadMakesAuthorizedHeldRequestsPreApprovedWithTheirExpiryAndSkipsLinkRows()
        {
            // Removes FU-G1 and link approvals and their audit rows left by earlier runs, so the
            // insert and the zero count below concern this run only.
            db.Scalar("DELETE a FROM CreditLineApprovalAudit a JOIN CreditLineApproval c ON c.CreditLineApprovalId = a.CreditLineApprovalId WHERE c.PoNumber IN ('FU-G1', 'link'); " +
                      "DELETE FROM CreditLineApproval WHERE PoNumber IN ('FU-G1', 'link')");
            int id = AddUpload("CreditApprovalGE");
            // A Held row with an Authorized preauthorize request and 30 expiry days, and a row
            // whose PO is the text 'link'.
            db.Scalar("INSERT INTO FileUploadCreditApprovalGe (FileUploadId, VendorName, Po, ReferenceId, OriginalAmount, OpenAmount, Status, PreauthorizeRequest, ExpiryDays, ApprovalNumber, RequestedBy) VALUES " +
                      "(@id, 'Acme', 'FU-G1', 'R-1', 500.00, 450.00, 'Held', 'Authorized', 30, '000000123', 'jane'), (@id, 'Acme', 'link', 'R-2', 1.00, NULL, 'approved', NULL, NULL, '', NULL)",
                      new MySqlParameter("@id", id));

            Process();

            Assert.Equal("Completed 1 0 1", Upload(id));
            // Expected: Pre-Approved, the approval number without leading zeros (000000123 gives
            // 123), expiry 30 days after the upload date, and the reference and requester copied
            // over.
            Assert.Equal("Pre-Approved 123 1 R-1 jane", Sql("SELECT CONCAT_WS(' ', c.ApprovalStatus, c.ApprovalNumber, DATE(c.ExpirationDate) = DATE(f.UploadDate) + INTERVAL 30 DAY, c.ReferenceId, c.RequestSource) " +
                "FROM CreditLineApproval c JOIN FileUpload f ON f.FileUploadId = @id WHERE c.CreditLine = 'GE' AND c.PoNumber = 'FU-G1'", id));
            Assert.Equal("0", Sql("SELECT COUNT(*) FROM CreditLineApproval WHERE PoNumber = 'link'", id));
        }

        [Fact]
        public void UpsInvoiceUploadLinksShipmentsToTheEcommOrderOrTheCnetPurchaseOrderAndWritesTheirCost()
        {
            // Order 9101 has two addresses and a vendor order whose package has tracking 1ZFU0001;
            // CNET purchase order 7101 of document 8101 carries 1ZFU0002.
            db.Scalar("DELETE FROM CarrierInvoiceReconciliation WHERE TrackingNo LIKE '1ZFU%'; DELETE FROM UPSInvoiceMaster WHERE TrackingNo LIKE '1ZFU%'; " +
                      "DELETE FROM VendorOrderPackage WHERE TrackingNo LIKE '1ZFU%'; DELETE FROM VendorOrder WHERE VendorOrderId = 9101; " +
                      "DELETE FROM OrderAddress WHERE OrderId = 9101; DELETE FROM `Order` WHERE OrderId = 9101; DELETE FROM CnetPurchaseOrder WHERE CnetPurchaseOrderId = 7101; " +
                      "INSERT INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (9101, 'FU-9101', NOW(), NOW(), 1); " +
                      "INSERT INTO OrderAddress (OrderId, ShipTo, City, State) VALUES (9101, 0, 'Boston', 'MA'), (9101, 1, 'Austin', 'TX'); " +
                      "INSERT INTO VendorOrder (VendorOrderId, OrderId, VendorId) VALUES (9101, 9101, 1); " +
                      "INSERT INTO VendorOrderPackage (VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (9101, '1ZFU0001', 'UPSG', '2026-01-05'); " +
                      "INSERT INTO CnetPurchaseOrder (CnetPurchaseOrderId, CnetDocumentId, PurchaseOrderNo, TrackingNo) VALUES (7101, 8101, 'CN-1', '1ZFU0002')");
            int id = AddUpload("UPSInvoice");
            // Two charges for 1ZFU0001 whose lower-case recipient matches the ShipTo 1 address,
            // and one charge for 1ZFU0002.
            db.Scalar("INSERT INTO FileUploadUPSInvoice (FileUploadId, InvoiceNo, TrackingNo, ShipmentDate, RecipientCity, RecipientState, NetAmount) VALUES " +
                      "(@id, 'INV-FU', '1ZFU0001', '20260105', 'austin', 'tx', 10.00), (@id, 'INV-FU', '1ZFU0001', '20260105', 'austin', 'tx', 2.50), " +
                      "(@id, 'INV-FU', '1ZFU0002', '20260106', 'Reno', 'NV', 7.00)", new MySqlParameter("@id", id));

            Process();

            Assert.StartsWith("Completed 2 2", Upload(id));
            // 1ZFU0001 sums its charges, 10.00 + 2.50 = 12.50, and links order and vendor order
            // 9101. 1ZFU0002 is typed CNET and links purchase order 7101 and document 8101. The
            // summed cost also lands on the order.
            Assert.Equal("1ZFU0001 Ecomm 12.50 9101 9101|1ZFU0002 CNET 7.00 7101 8101", Sql("SELECT GROUP_CONCAT(CONCAT_WS(' ', TrackingNo, SourceType, ShippingCost, " +
                "IFNULL(InternalOrderId, CnetPurchaseOrderId), IFNULL(VendorOrderId, CnetDocumentId)) ORDER BY TrackingNo SEPARATOR '|') FROM CarrierInvoiceReconciliation WHERE FileUploadId = @id", id));
            Assert.Equal("12.50", Sql("SELECT ShippingCost FROM `Order` WHERE OrderId = 9101", id));
        }

        [Fact]
        public void FedExInvoiceUploadFindsTheVendorOrderOfTheCustomerReferenceWhenNoPackageHasTheTrackingNo()
        {
            // No package has tracking 7FU0003, so vendor order 9103 can only be found through its
            // VendorOrderNo FU-VO-3.
            db.Scalar("DELETE FROM CarrierInvoiceReconciliation WHERE TrackingNo = '7FU0003'; DELETE FROM FedExInvoice WHERE TrackingNo = '7FU0003'; " +
                      "DELETE FROM VendorOrder WHERE VendorOrderId = 9103; DELETE FROM OrderAddress WHERE OrderId = 9103; " +
                      "INSERT INTO VendorOrder (VendorOrderId, OrderId, VendorId, VendorOrderNo) VALUES (9103, 9103, 1, 'FU-VO-3'); " +
                      "INSERT INTO OrderAddress (OrderId, ShipTo, City, State) VALUES (9103, 1, 'Denver', 'CO')");
            int id = AddUpload("FedExInvoice");
            // CustReference holds that vendor order number, and the recipient city differs from
            // the ShipTo 1 address only in case.
            db.Scalar("INSERT INTO FileUploadFedExInvoice (FileUploadId, InvoiceNo, TrackingNo, ShipmentDate, RecipientCompany, RecipientCity, RecipientState, ShipperCompany, CustReference, NetCharge) " +
                      "VALUES (@id, 'FX-FU', '7FU0003', '20260107', 'Jane Doe', 'DENVER', 'CO', 'ACME SUPPLY', 'FU-VO-3', 9.99)", new MySqlParameter("@id", id));

            Process();

            Assert.StartsWith("Completed 1 1", Upload(id));
            Assert.Equal("Ecomm 9103 9103 9.99", Sql("SELECT CONCAT_WS(' ', SourceType, InternalOrderId, VendorOrderId, ShippingCost) FROM CarrierInvoiceReconciliation WHERE TrackingNo = '7FU0003'", id));
        }

        [Fact]
        public void WalmartPaymentUploadPaysItsOrdersAndReportsUnknownOnes()
        {
            db.Scalar("DELETE FROM WalmartOrder WHERE PurchaseOrderId = 'FU-WM-1'; " +
                      "INSERT INTO WalmartOrder (PurchaseOrderId, OrderDate, Status, CreateDate, ModifyDate, ModifyUser) VALUES ('FU-WM-1', NOW(), 'Shipped', NOW(), NOW(), 1)");
            int id = AddUpload("WalmartPaymentReport");
            // Two payments for the known order, one of them negative, and one payment for an order
            // that does not exist.
            db.Scalar("INSERT INTO FileUploadWalmartPayment (FileUploadId, PurchaseOrderId, PaymentDate, Amount) VALUES " +
                      "(@id, 'FU-WM-1', '2026-01-08', 20.00), (@id, 'FU-WM-1', '2026-01-09', -2.50), (@id, 'FU-WM-404', '2026-01-09', 5.00)", new MySqlParameter("@id", id));

            Process();

            // No insert count, one update for the known order and one error for the unknown one.
            Assert.Equal("Completed - 1 1", Upload(id));
            // The payments are netted, 20.00 - 2.50 = 17.50, and the payment date is the later of
            // the two.
            Assert.Equal("17.50 2026-01-09", Sql("SELECT CONCAT_WS(' ', PaymentAmount, DATE(PaymentDate)) FROM WalmartOrder WHERE PurchaseOrderId = 'FU-WM-1'", id));
            Assert.Equal("Walmart order not found: FU-WM-404", Sql("SELECT Error FROM FileUploadError WHERE FileUploadId = @id", id));
        }

        [Fact]
        public void UploadOfAnUnknownTypeFailsWithAnErrorRowAndAMail()
        {
            // INSERT IGNORE keeps the type row left by an earlier run; the processing task has no
            // definition for this code.
            db.Scalar("INSERT IGNORE INTO FileUploadType (FileUploadTypeId, TypeCode, Description) VALUES (99, 'FU-Unknown', 'No processor')");
            int id = AddUpload("FU-Unknown");

            var worker = Process();

            // The missing definition becomes one task error, so the run ends CompletedWithErrors
            // instead of throwing, and the upload is marked Failed.
            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            Assert.Single(worker.TaskErrors);
            Assert.Equal("Failed", Sql("SELECT Status FROM FileUpload WHERE FileUploadId = @id", id));
            Assert.Equal("N/A File Upload Processor: No definition for the File Upload Type Id: " + id,
                Sql("SELECT CONCAT(ReferenceNo, ' ', Error) FROM FileUploadError WHERE FileUploadId = @id", id));
            // The uploader is still mailed about the failed upload; the mail is found by
            // recipient, subject and the id in its body.
            Assert.Equal("1", Sql("SELECT COUNT(*) FROM Email WHERE EmailTo = 'uploader@company.example' AND Subject = 'File Processed. Type: FU-Unknown ; FileName: FU-Unknown.csv' " +
                                  "AND Body LIKE '%Status: Unkown%' AND Body LIKE CONCAT('%File UploadID: ', @id, ' %')", id));
        }
    }
}
