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
            return Context.CreditLineApprovals.AsNoTracking().FirstOrDefault(c => c.CreditLine == creditLine && c.VendorName == vendorName
                && c.PoNumber == po && c.ReferenceId == referenceId && c.AmountRequested == amountRequested);
        }

        /// <summary>
        /// Inserts (InsertNew/Added) or updates (Modified) the approval, with the audit rows it holds.
        /// </summary>
        public void InsertUpdateCreditLineApproval(CreditLineApproval approval)
        {
            if (approval.ObjectState == ObjectState.Modified)
            {
                var audits = approval.CreditLineApprovalAudits;
                approval.CreditLineApprovalAudits = null;
                Context.Entry(approval).State = EntityState.Modified;
                approval.CreditLineApprovalAudits = audits;
            }
            else
            {
                Context.CreditLineApprovals.Add(approval);
            }
            Context.SaveChanges();
        }

        /// <summary>
        /// Links the credit line's approvals not linked yet to their order: the Ecomm order of the company's purchase order
        /// of that number, or the CNET purchase order of that number.
        /// </summary>
        public void PopulateCreditLineApprovalOrderIds(string creditLine)
        {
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
            return Context.Database.SqlQuery<spGetQuickBooksCustomerCreditUpdates_Result>(
                "SELECT MarketplaceBuyerNo, CreditLimit, TotalBalance FROM QuickBooksCustomer WHERE ModifyDate >= @since ORDER BY QuickBooksCustomerId",
                new MySqlParameter("@since", since)).ToList();
        }
    }
}
