/*
 * Keeps the vendor credit lines' approvals of purchase orders and feeds Vault records to Blitz,
 * mostly through raw MySQL on the shared context. Approvals are looked up, inserted or updated,
 * then linked to orders by PO number, and they are marked dropped when a credit line's later
 * upload no longer holds them. For Blitz, GetBlitzDataUpdates picks the ids of one type that
 * changed since they were last logged. The per-type Get…Data methods each build one row, with
 * Blitz ids looked up through BlitzIntegration. LogBlitzIntegrationTransaction then upserts the
 * outcome, and its ModifyDate holds the record back until its source row changes again.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The credit lines (DLL, GE) that finance the vendor purchase orders.
    /// </summary>
    public class FinanceRepository : RepositoryBase
    {
        // a credit line's approvals that the upload's file (@id) does not hold any more
        private const string DROPPED =
            " FROM CreditLineApproval c JOIN FileUpload f ON f.FileUploadId = @id JOIN FileUploadType t ON t.FileUploadTypeId = f.FileUploadTypeId " +
            "AND t.TypeCode = CONCAT('CreditApproval', c.CreditLine) WHERE c.DroppedDate IS NULL " +
            "AND NOT EXISTS (SELECT 1 FROM FileUploadCreditApprovalDll d WHERE d.FileUploadId = @id AND d.VendorName <=> c.VendorName " +
            "AND d.Po = c.PoNumber AND d.AmountRequested <=> c.AmountRequested) " +
            "AND NOT EXISTS (SELECT 1 FROM FileUploadCreditApprovalGe g WHERE g.FileUploadId = @id AND g.VendorName <=> c.VendorName " +
            "AND g.Po = c.PoNumber AND g.ReferenceId <=> c.ReferenceId AND g.OriginalAmount <=> c.AmountRequested)";

        /// <summary>
        /// The credit line's approval of the vendor's purchase order (and reference id) for the amount, or null.
        /// </summary>
        public CreditLineApproval GetCreditLineApprovalRecord(string creditLine, string vendorName, string po, string referenceId, decimal? amountRequested)
        {
            // The row comes back untracked, so edits to it are saved only through
            // InsertUpdateCreditLineApproval with ObjectState set to Modified. With no ordering,
            // which match is returned when several rows match is unspecified.
            return Context.CreditLineApprovals.AsNoTracking().FirstOrDefault(c => c.CreditLine == creditLine && c.VendorName == vendorName
                && c.PoNumber == po && c.ReferenceId == referenceId && c.AmountRequested == amountRequested);
        }

        /// <summary>
        /// Inserts (InsertNew/Added) or updates (Modified) the approval, with the audit rows it holds.
        /// </summary>
        public void InsertUpdateCreditLineApproval(CreditLineApproval approval)
        {
            // Any state other than Modified, including Added, InsertNew or Unchanged, falls to the
            // Add branch.
            if (approval.ObjectState == ObjectState.Modified)
            {
                var audits = approval.CreditLineApprovalAudits;
                // Setting the state attaches the whole graph, so with the audits still on it they
                // would come in as unchanged and never be inserted. Clearing the collection first
                // attaches only the approval.
                approval.CreditLineApprovalAudits = null;
                Context.Entry(approval).State = EntityState.Modified;
                // Once restored, the audits are untracked entities on a tracked approval, so
                // DetectChanges in SaveChanges picks them up as Added.
                approval.CreditLineApprovalAudits = audits;
            }
            else
            {
                // Add marks the approval and every audit it holds as Added.
                Context.CreditLineApprovals.Add(approval);
            }
            // The approval and its audits are written by one SaveChanges, which EF runs in one
            // transaction.
            Context.SaveChanges();
        }

        /// <summary>
        /// Links the credit line's approvals not linked yet to their order: the Ecomm order of the company's purchase order
        /// of that number, or the CNET purchase order of that number.
        /// </summary>
        public void PopulateCreditLineApprovalOrderIds(string creditLine)
        {
            // Only rows with both ids still null are touched, so a linked row keeps its ids. Each
            // subquery runs on its own, so a PO number found in both tables sets both ids. MIN
            // picks the lowest id when several orders share the number, e.g. VendorPurchaseOrder
            // ids 7 and 9 for PO "A1" give OrderId 7. A number found in neither table leaves both
            // ids null.
            Context.Database.ExecuteSqlCommand(
                "UPDATE CreditLineApproval c SET c.OrderId = (SELECT MIN(p.OrderId) FROM VendorPurchaseOrder p WHERE p.PurchaseOrderNo = c.PoNumber), " +
                "c.CnetPurchaseOrderId = (SELECT MIN(n.CnetPurchaseOrderId) FROM CnetPurchaseOrder n WHERE n.PurchaseOrderNo = c.PoNumber) " +
                "WHERE c.CreditLine = @creditLine AND c.OrderId IS NULL AND c.CnetPurchaseOrderId IS NULL",
                new MySqlParameter("@creditLine", creditLine));
        }

        /// <summary>
        /// The credit line's approvals saved since the date (by the upload of that date) that match no order.
        /// </summary>
        public IEnumerable<CreditLineApproval> GetCreditLineApprovalsWithoutOrdersMatched(string creditLine, DateTime since)
        {
            // Dropped rows are left out, and so are rows that either id links to an order. The
            // result is detached and ordered by id.
            return Context.CreditLineApprovals.SqlQuery(
                "SELECT * FROM CreditLineApproval WHERE CreditLine = @creditLine AND ModifyDate >= @since AND DroppedDate IS NULL " +
                "AND OrderId IS NULL AND CnetPurchaseOrderId IS NULL ORDER BY CreditLineApprovalId",
                new MySqlParameter("@creditLine", creditLine), new MySqlParameter("@since", since)).AsNoTracking().ToList();
        }

        /// <summary>
        /// Marks the approvals of the upload's credit line that its file no longer holds as dropped on the upload's date,
        /// with an audit row each.
        /// </summary>
        public void UpdateCreditLineApprovalDroppedDate(int fileUploadId)
        {
            // DROPPED ties the upload to its type, whose TypeCode must equal "CreditApproval" plus
            // the approval's credit line, so only that line's live approvals are checked. An
            // approval survives if a staged DLL or GE row of this upload matches it, with <=> so
            // that null equals null. For example, a GE approval for PO 123 with a null reference
            // and 500 matches a staged GE row with PO 123, a null reference and OriginalAmount
            // 500. PO uses plain =, so an approval with a null PO finds no match. The audit insert
            // must run first: the update sets DroppedDate, and after that DROPPED finds nothing.
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO CreditLineApprovalAudit (CreditLineApprovalId, AuditAction, FieldName, OldValue, NewValue, EventDate, EventFileUploadId) " +
                "SELECT c.CreditLineApprovalId, 'Update', 'Dropped Date', NULL, f.UploadDate, f.UploadDate, @id" + DROPPED + "; " +
                "UPDATE CreditLineApproval c JOIN (SELECT c.CreditLineApprovalId, f.UploadDate" + DROPPED + ") d ON d.CreditLineApprovalId = c.CreditLineApprovalId " +
                "SET c.DroppedDate = d.UploadDate",
                new MySqlParameter("@id", fileUploadId));
        }

        /// <summary>
        /// The QuickBooks customers whose credit limit or balance changed since the date.
        /// </summary>
        public List<spGetQuickBooksCustomerCreditUpdates_Result> GetQuickBooksCustomerCreditUpdates(DateTime since)
        {
            // The rows come from a plain SELECT ordered by customer id, not from a stored
            // procedure.
            return Context.Database.SqlQuery<spGetQuickBooksCustomerCreditUpdates_Result>(
                "SELECT MarketplaceBuyerNo, CreditLimit, TotalBalance FROM QuickBooksCustomer WHERE ModifyDate >= @since ORDER BY QuickBooksCustomerId",
                new MySqlParameter("@since", since)).ToList();
        }

        #region Blitz

        // the Vault records of each type that Blitz gets (Id), with their last change
        private static readonly Dictionary<string, string> BLITZ_SOURCES = new Dictionary<string, string>
        {
            { "SalesRep", "SELECT QuickBooksSalesRepId AS Id, ModifyDate FROM QuickBooksSalesRep" },
            { "Customer", "SELECT QuickBooksCustomerId AS Id, ModifyDate FROM QuickBooksCustomer" },
            { "Order", "SELECT CnetDocumentId AS Id, ModifyDate FROM CnetDocument WHERE DocumentType = 'SALESORDER'" },
            { "OrderLine", "SELECT CnetDocumentProductId AS Id, ModifyDate FROM CnetDocumentProduct" },
            { "PurchaseOrder", "SELECT CnetPurchaseOrderId AS Id, ModifyDate FROM CnetPurchaseOrder" },
            { "PurchaseOrderLine", "SELECT CnetPurchaseOrderProductId AS Id, ModifyDate FROM CnetPurchaseOrderProduct" },
            { "Invoice", "SELECT CnetDocumentId AS Id, ModifyDate FROM CnetDocument WHERE Invoiced = 1" },
            { "SupplierBill", "SELECT VendorInvoiceStatementId AS Id, ModifyDate FROM VendorInvoiceStatement WHERE InvoiceType = 'INVOICE' AND ReferencePoNo IN (SELECT PurchaseOrderNo FROM CnetPurchaseOrder)" },
            { "SupplierCredit", "SELECT VendorInvoiceStatementId AS Id, ModifyDate FROM VendorInvoiceStatement WHERE InvoiceType = 'CREDIT' AND ReferencePoNo IN (SELECT PurchaseOrderNo FROM CnetPurchaseOrder)" },
            { "CarrierBill", "SELECT CarrierInvoiceReconciliationId AS Id, ModifyDate FROM CarrierInvoiceReconciliation WHERE CnetPurchaseOrderId IS NOT NULL" }
        };

        // the Blitz id of the Vault record of the type
        private static string Blitz(string type, string id)
        {
            // Builds the text of a scalar subquery and inlines id as a column expression. The
            // result is the stored BlitzId, or null when no row was logged or the row's BlitzId is
            // null. For example, ("Order", "d.CnetDocumentId") compares CalvinoId with
            // CAST(d.CnetDocumentId AS CHAR), because CalvinoId holds text.
            return "(SELECT BlitzId FROM BlitzIntegration WHERE EntityType = '" + type + "' AND CalvinoId = CAST(" + id + " AS CHAR))";
        }

        private T BlitzData<T>(string sql, int id)
        {
            return Context.Database.SqlQuery<T>(sql, new MySqlParameter("@id", id)).FirstOrDefault();
        }

        /// <summary>
        /// Gives the QuickBooks customers without one the date of their first invoiced CNET order.
        /// </summary>
        public void PopulateQuickBooksCustomerInitialInvoiceDate(int userId)
        {
            // An invoiced customer's first invoice is the earliest DocumentModifyDate among their
            // documents with Invoiced = 1. Only customers with no InitialInvoiceDate are set.
            // Stamping ModifyDate with NOW() makes them show up again in
            // GetBlitzDataUpdates("Customer").
            Context.Database.ExecuteSqlCommand(
                "UPDATE QuickBooksCustomer q JOIN (SELECT CustomerNo, MIN(DocumentModifyDate) AS FirstInvoice FROM CnetDocument WHERE Invoiced = 1 GROUP BY CustomerNo) d " +
                "ON d.CustomerNo = q.MarketplaceBuyerNo SET q.InitialInvoiceDate = d.FirstInvoice, q.ModifyDate = NOW() WHERE q.InitialInvoiceDate IS NULL");
        }

        /// <summary>
        /// The CNET sales orders not yet in Blitz, with their QuickBooks customer and its sales rep, when Vault has them.
        /// </summary>
        public List<spGetBlitzOrderInserts_Result> GetBlitzOrderInserts()
        {
            // The LEFT JOINs keep orders that have no CNET account, QuickBooks customer or sales
            // rep, with nulls in those columns. An order drops out only once an Order row holds a
            // non-null BlitzId, so an attempt logged without one leaves it listed.
            return Context.Database.SqlQuery<spGetBlitzOrderInserts_Result>(
                "SELECT d.CnetDocumentId, d.DocumentNumber, a.CompanyName AS DocumentCompanyName, q.QuickBooksCustomerId, q.CustomerName AS QuickBooksCustomerName, " +
                "q.QuickBooksSalesRepId, CONCAT_WS(' ', r.FirstName, r.LastName) AS QuickBooksSalesRepFullName, r.UserActive AS SalesRepUserActive, bc.BlitzIntegrationId AS BlitzCustomerIntegrationId, " +
                "(SELECT BlitzIntegrationId FROM BlitzIntegration WHERE EntityType = 'SalesRep' AND CalvinoId = CAST(q.QuickBooksSalesRepId AS CHAR)) AS BlitzSalesRepIntegrationId " +
                "FROM CnetDocument d LEFT JOIN CnetAccount a ON a.CustomerNo = d.CustomerNo LEFT JOIN QuickBooksCustomer q ON q.MarketplaceBuyerNo = d.CustomerNo " +
                "LEFT JOIN QuickBooksSalesRep r ON r.QuickBooksSalesRepId = q.QuickBooksSalesRepId " +
                "LEFT JOIN BlitzIntegration bc ON bc.EntityType = 'Customer' AND bc.CalvinoId = CAST(q.QuickBooksCustomerId AS CHAR) WHERE d.DocumentType = 'SALESORDER' AND d.Deleted = 0 " +
                "AND NOT EXISTS (SELECT 1 FROM BlitzIntegration b WHERE b.EntityType = 'Order' AND b.CalvinoId = CAST(d.CnetDocumentId AS CHAR) AND b.BlitzId IS NOT NULL) ORDER BY d.CnetDocumentId").ToList();
        }

        /// <summary>
        /// The records of the type (SalesRep, Customer, Order, ...) changed since the date (all when none) and since they
        /// were last sent, with their BlitzIntegration row when they were sent before.
        /// </summary>
        public List<spGetBlitzDataUpdates_Result> GetBlitzDataUpdates(string type, DateTime? since)
        {
            // A type missing from BLITZ_SOURCES throws KeyNotFoundException. A null since is sent
            // as DBNull, which makes @since IS NULL true, so every record is eligible. A record
            // with no BlitzIntegration row is returned, and so is one whose source ModifyDate is
            // later than the logged one: logged at 10:00 and changed at 11:00 is returned, while
            // one unchanged since is not. A logged attempt, successful or not, resets this.
            return Context.Database.SqlQuery<spGetBlitzDataUpdates_Result>(
                "SELECT s.Id AS DataId, b.BlitzIntegrationId FROM (" + BLITZ_SOURCES[type] + ") s LEFT JOIN BlitzIntegration b ON b.EntityType = @type " +
                "AND b.CalvinoId = CAST(s.Id AS CHAR) WHERE (@since IS NULL OR s.ModifyDate >= @since) AND (b.ModifyDate IS NULL OR b.ModifyDate < s.ModifyDate) ORDER BY s.Id",
                new MySqlParameter("@type", type), new MySqlParameter("@since", (object)since ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// BlitzSalesRepId is null until a BlitzId has been logged for this rep.
        /// </summary>
        public spGetBlitzSalesRepData_Result GetBlitzSalesRepData(int quickBooksSalesRepId)
        {
            return BlitzData<spGetBlitzSalesRepData_Result>("SELECT QuickBooksSalesRepId AS CalvinoSalesRepId, " + Blitz("SalesRep", "QuickBooksSalesRepId") +
                " AS BlitzSalesRepId, FirstName, LastName, EmailAddress, Initials, Class FROM QuickBooksSalesRep WHERE QuickBooksSalesRepId = @id", quickBooksSalesRepId);
        }

        /// <summary>
        /// The LEFT JOIN keeps a customer with no sales rep, with a null rep Blitz id and null
        /// initials.
        /// </summary>
        public spGetBlitzCustomerData_Result GetBlitzCustomerData(int quickBooksCustomerId)
        {
            return BlitzData<spGetBlitzCustomerData_Result>("SELECT c.QuickBooksCustomerId AS CalvinoCustomerId, " + Blitz("Customer", "c.QuickBooksCustomerId") +
                " AS BlitzCustomerId, c.CustomerName, c.InitialInvoiceDate, " + Blitz("SalesRep", "c.QuickBooksSalesRepId") + " AS BlitzSalesRepId, r.Initials AS SalesRepInitials " +
                "FROM QuickBooksCustomer c LEFT JOIN QuickBooksSalesRep r ON r.QuickBooksSalesRepId = c.QuickBooksSalesRepId WHERE c.QuickBooksCustomerId = @id", quickBooksCustomerId);
        }

        /// <summary>
        /// OrderDate falls back to ModifyDate and the customer name to the CNET account's company,
        /// and a null status reads 'Open'. LineCount counts the document's product rows, and
        /// Deleted is passed through.
        /// </summary>
        public spGetBlitzOrderData_Result GetBlitzOrderData(int cnetDocumentId)
        {
            return BlitzData<spGetBlitzOrderData_Result>("SELECT d.CnetDocumentId AS CalvinoOrderId, " + Blitz("Order", "d.CnetDocumentId") + " AS BlitzOrderId, " +
                Blitz("Customer", "q.QuickBooksCustomerId") + " AS BlitzCustomerId, d.DocumentNumber AS OrderNumber, IFNULL(d.DocumentModifyDate, d.ModifyDate) AS OrderDate, " +
                "IFNULL(q.CustomerName, a.CompanyName) AS CustomerName, CONCAT_WS(' ', a.FirstName, a.LastName) AS ContactName, d.Total, " +
                "(SELECT COUNT(*) FROM CnetDocumentProduct p WHERE p.CnetDocumentId = d.CnetDocumentId) AS LineCount, IFNULL(d.Status, 'Open') AS Status, d.Deleted " +
                "FROM CnetDocument d LEFT JOIN QuickBooksCustomer q ON q.MarketplaceBuyerNo = d.CustomerNo LEFT JOIN CnetAccount a ON a.CustomerNo = d.CustomerNo WHERE d.CnetDocumentId = @id", cnetDocumentId);
        }

        /// <summary>
        /// The inner join on the document means a line whose document is missing gives null. The
        /// line number is cast to text.
        /// </summary>
        public spGetBlitzOrderLineData_Result GetBlitzOrderLineData(int cnetDocumentProductId)
        {
            return BlitzData<spGetBlitzOrderLineData_Result>("SELECT p.CnetDocumentProductId AS CalvinoOrderLineId, " + Blitz("OrderLine", "p.CnetDocumentProductId") +
                " AS BlitzOrderLineId, " + Blitz("Order", "p.CnetDocumentId") + " AS BlitzOrderId, d.DocumentNumber AS OrderNumber, CAST(p.LineNumber AS CHAR) AS LineNumber, " +
                "p.MfgPartNo, p.Description, p.UnitPrice, p.Quantity, IFNULL(p.Status, 'Open') AS Status FROM CnetDocumentProduct p JOIN CnetDocument d ON d.CnetDocumentId = p.CnetDocumentId " +
                "WHERE p.CnetDocumentProductId = @id", cnetDocumentProductId);
        }

        /// <summary>
        /// The date falls back to ModifyDate and then to NOW(), and null amounts read 0. The LEFT
        /// JOIN keeps a PO with no sales order, whose order fields are then null.
        /// </summary>
        public spGetBlitzPurchaseOrderData_Result GetBlitzPurchaseOrderData(int cnetPurchaseOrderId)
        {
            return BlitzData<spGetBlitzPurchaseOrderData_Result>("SELECT o.CnetPurchaseOrderId AS CalvinoPurchaseOrderId, " + Blitz("PurchaseOrder", "o.CnetPurchaseOrderId") +
                " AS BlitzPurchaseOrderId, " + Blitz("Order", "o.CnetDocumentId") + " AS BlitzOrderId, o.SupplierName, o.PurchaseOrderNo AS PurchaseOrderNumber, " +
                "COALESCE(o.PurchaseOrderDate, o.ModifyDate, NOW()) AS PurchaseOrderDate, IFNULL(o.Subtotal, 0) AS Subtotal, IFNULL(o.Shipping, 0) AS Shipping, IFNULL(o.Tax, 0) AS Tax, " +
                "d.DocumentNumber AS OrderNumber, IFNULL(o.Status, 'Open') AS Status, o.Deleted FROM CnetPurchaseOrder o LEFT JOIN CnetDocument d ON d.CnetDocumentId = o.CnetDocumentId " +
                "WHERE o.CnetPurchaseOrderId = @id", cnetPurchaseOrderId);
        }

        /// <summary>
        /// The inner join on the PO means a line whose PO is missing gives null.
        /// </summary>
        public spGetBlitzPurchaseOrderLineData_Result GetBlitzPurchaseOrderLineData(int cnetPurchaseOrderProductId)
        {
            return BlitzData<spGetBlitzPurchaseOrderLineData_Result>("SELECT p.CnetPurchaseOrderProductId AS CalvinoPurchaseOrderLineId, " +
                Blitz("PurchaseOrderLine", "p.CnetPurchaseOrderProductId") + " AS BlitzPurchaseOrderLineId, " + Blitz("PurchaseOrder", "p.CnetPurchaseOrderId") +
                " AS BlitzPurchaseOrderId, o.PurchaseOrderNo AS PurchaseOrderNumber, CAST(p.LineNumber AS CHAR) AS LineNumber, p.MfgPartNo, p.Sku, p.Description, p.UnitCost, p.Quantity " +
                "FROM CnetPurchaseOrderProduct p JOIN CnetPurchaseOrder o ON o.CnetPurchaseOrderId = p.CnetPurchaseOrderId WHERE p.CnetPurchaseOrderProductId = @id", cnetPurchaseOrderProductId);
        }

        /// <summary>
        /// The same CnetDocumentId is looked up under both 'Invoice' and 'Order', since the two are
        /// logged as separate entities. A null InvoiceNo falls back to the document number.
        /// </summary>
        public spGetBlitzInvoiceData_Result GetBlitzInvoiceData(int cnetDocumentId)
        {
            return BlitzData<spGetBlitzInvoiceData_Result>("SELECT CnetDocumentId AS CalvinoInvoiceId, " + Blitz("Invoice", "CnetDocumentId") + " AS BlitzInvoiceId, " +
                Blitz("Order", "CnetDocumentId") + " AS BlitzOrderId, IFNULL(InvoiceNo, DocumentNumber) AS InvoiceNumber FROM CnetDocument WHERE CnetDocumentId = @id", cnetDocumentId);
        }

        // the vendor's invoice or credit of a CNET purchase order
        private const string VENDOR_STATEMENT = "FROM VendorInvoiceStatement s JOIN Vendor v ON v.VendorId = s.VendorId LEFT JOIN CnetPurchaseOrder o ON o.PurchaseOrderNo = s.ReferencePoNo " +
                                                "WHERE s.VendorInvoiceStatementId = @id";

        /// <summary>
        /// VENDOR_STATEMENT joins Vendor with an inner join, so a statement whose VendorId matches
        /// no vendor gives null. The CNET PO is matched by number, and when none matches, the order
        /// and PO fields are null.
        /// </summary>
        public spGetBlitzSupplierBillData_Result GetBlitzSupplierBillData(int vendorInvoiceStatementId)
        {
            return BlitzData<spGetBlitzSupplierBillData_Result>("SELECT s.VendorInvoiceStatementId AS CalvinoSupplierBillId, " + Blitz("SupplierBill", "s.VendorInvoiceStatementId") +
                " AS BlitzSupplierBillId, " + Blitz("Order", "o.CnetDocumentId") + " AS BlitzOrderId, " + Blitz("PurchaseOrder", "o.CnetPurchaseOrderId") + " AS BlitzPurchaseOrderId, " +
                "(SELECT DocumentNumber FROM CnetDocument WHERE CnetDocumentId = o.CnetDocumentId) AS OrderNumber, s.ReferencePoNo AS PurchaseOrderNumber, v.Name AS SupplierName, " +
                "s.InvoiceNo AS BillNumber, s.InvoiceDate AS BillDate, s.AmountDue AS Amount " + VENDOR_STATEMENT, vendorInvoiceStatementId);
        }

        /// <summary>
        /// Uses the same source as the supplier bill and differs only in the credit's columns and
        /// its 'SupplierCredit' Blitz id.
        /// </summary>
        public spGetBlitzSupplierCreditData_Result GetBlitzSupplierCreditData(int vendorInvoiceStatementId)
        {
            return BlitzData<spGetBlitzSupplierCreditData_Result>("SELECT s.VendorInvoiceStatementId AS CalvinoSupplierCreditId, " + Blitz("SupplierCredit", "s.VendorInvoiceStatementId") +
                " AS BlitzSupplierCreditId, " + Blitz("Order", "o.CnetDocumentId") + " AS BlitzOrderId, " + Blitz("PurchaseOrder", "o.CnetPurchaseOrderId") + " AS BlitzPurchaseOrderId, " +
                "s.InvoiceNo AS CreditNumber, s.InvoiceDate AS CreditDate, s.AmountDue AS Amount " + VENDOR_STATEMENT, vendorInvoiceStatementId);
        }

        /// <summary>
        /// A carrier bill fills the supplier-bill shape, but its own Blitz id is looked up under
        /// 'CarrierBill'. The bill date is CreateDate and the amount is ShippingCost.
        /// </summary>
        public spGetBlitzCarrierBillData_Result GetBlitzCarrierBillData(int carrierInvoiceReconciliationId)
        {
            return BlitzData<spGetBlitzCarrierBillData_Result>("SELECT c.CarrierInvoiceReconciliationId AS CalvinoSupplierBillId, " + Blitz("CarrierBill", "c.CarrierInvoiceReconciliationId") +
                " AS BlitzSupplierBillId, " + Blitz("Order", "o.CnetDocumentId") + " AS BlitzOrderId, " + Blitz("PurchaseOrder", "c.CnetPurchaseOrderId") + " AS BlitzPurchaseOrderId, " +
                "(SELECT DocumentNumber FROM CnetDocument WHERE CnetDocumentId = o.CnetDocumentId) AS OrderNumber, o.PurchaseOrderNo AS PurchaseOrderNumber, c.Carrier AS SupplierName, " +
                "c.InvoiceNo AS BillNumber, c.CreateDate AS BillDate, c.ShippingCost AS Amount FROM CarrierInvoiceReconciliation c " +
                "LEFT JOIN CnetPurchaseOrder o ON o.CnetPurchaseOrderId = c.CnetPurchaseOrderId WHERE c.CarrierInvoiceReconciliationId = @id", carrierInvoiceReconciliationId);
        }

        /// <summary>
        /// Notes what was sent to Blitz of the record and Blitz's answer; the Blitz id Blitz gave it is kept.
        /// </summary>
        public void LogBlitzIntegrationTransaction(string calvinoId, string entityType, string blitzId, string newBlitzId, bool success, string errorCode, string description, int userId)
        {
            // A nonempty newBlitzId wins over blitzId, and a null result is sent as DBNull. When
            // the insert hits an existing unique key, IFNULL keeps the stored BlitzId if none was
            // given. For example, a first send stores "B7", and a later failed update logged with
            // no id leaves "B7" in place. ModifyDate NOW() is the value GetBlitzDataUpdates
            // compares against.
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO BlitzIntegration (EntityType, CalvinoId, BlitzId, Success, ErrorCode, Description, ModifyDate, ModifyUser) " +
                "VALUES (@type, @calvinoId, @blitzId, @success, @errorCode, @description, NOW(), @userId) ON DUPLICATE KEY UPDATE BlitzId = IFNULL(VALUES(BlitzId), BlitzId), " +
                "Success = VALUES(Success), ErrorCode = VALUES(ErrorCode), Description = VALUES(Description), ModifyDate = VALUES(ModifyDate), ModifyUser = VALUES(ModifyUser)",
                new MySqlParameter("@type", entityType), new MySqlParameter("@calvinoId", calvinoId),
                new MySqlParameter("@blitzId", (object)(string.IsNullOrEmpty(newBlitzId) ? blitzId : newBlitzId) ?? DBNull.Value), new MySqlParameter("@success", success),
                new MySqlParameter("@errorCode", errorCode), new MySqlParameter("@description", description), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// Lists the CNET customers that QuickBooks lacks and the QuickBooks customers without a sales rep.
        /// </summary>
        public void RunCnetConfigurationReport()
        {
            // The table is emptied and rebuilt in one command, so it holds only the latest run.
            // UNION drops duplicate rows.
            Context.Database.ExecuteSqlCommand("DELETE FROM CnetConfigurationIssue; " +
                "INSERT INTO CnetConfigurationIssue (CustomerNo, Issue, ReportDate) SELECT DISTINCT d.CustomerNo, 'No QuickBooks customer', NOW() FROM CnetDocument d " +
                "WHERE d.CustomerNo IS NOT NULL AND NOT EXISTS (SELECT 1 FROM QuickBooksCustomer q WHERE q.MarketplaceBuyerNo = d.CustomerNo) " +
                "UNION SELECT MarketplaceBuyerNo, 'No sales rep', NOW() FROM QuickBooksCustomer WHERE QuickBooksSalesRepId IS NULL");
        }

        #endregion
    }
}
