using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The uploaded files, their staged rows (one FileUploadXxx table per type) and the errors found in them.
    /// </summary>
    public class FileUploadRepository : RepositoryBase
    {
        #region File Uploads

        public IQueryable<FileUpload> All
        {
            get { return Context.FileUploads; }
        }

        public FileUpload FindById(int fileUploadId)
        {
            return Context.FileUploads.Find(fileUploadId);
        }

        /// <summary>
        /// Saves the upload as its ObjectState says; returns its id.
        /// </summary>
        public int? InsertOrUpdate(FileUpload fileUpload)
        {
            Save(fileUpload, fileUpload.ObjectState);
            return fileUpload.FileUploadId;
        }

        /// <summary>
        /// The uploads waiting to be processed (Status 'Pending'), oldest first, with the code of their type.
        /// </summary>
        public List<spGetFileUploadsToProcess_Result> GetFileUploadsToProcess()
        {
            return Context.Database.SqlQuery<spGetFileUploadsToProcess_Result>(
                "SELECT f.FileUploadId, t.TypeCode, f.UploadDate FROM FileUpload f JOIN FileUploadType t ON t.FileUploadTypeId = f.FileUploadTypeId " +
                "WHERE f.Status = 'Pending' ORDER BY f.UploadDate, f.FileUploadId").ToList();
        }

        /// <summary>
        /// Sets the upload's status, and its error count: its error rows plus the errors not written yet (errorCount).
        /// </summary>
        public void UpdateFileUploadStatusAndErrorCount(int fileUploadId, string status, int userId, int? errorCount)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE FileUpload SET Status = @status, TotalErrors = (SELECT COUNT(*) FROM FileUploadError WHERE FileUploadId = @id) + IFNULL(@errorCount, 0), " +
                "ModifyDate = NOW(), ModifyUser = @userId WHERE FileUploadId = @id",
                new MySqlParameter("@id", fileUploadId), new MySqlParameter("@status", status), new MySqlParameter("@userId", userId),
                new MySqlParameter("@errorCount", (object)errorCount ?? DBNull.Value));
        }

        public void UpdateFileUploadStatus(int fileUploadId, string status, int userId)
        {
            Context.Database.ExecuteSqlCommand("UPDATE FileUpload SET Status = @status, ModifyDate = NOW(), ModifyUser = @userId WHERE FileUploadId = @id",
                new MySqlParameter("@id", fileUploadId), new MySqlParameter("@status", status), new MySqlParameter("@userId", userId));
        }

        public void BulkInsertFileUploadErrors(List<FileUploadError> errors)
        {
            Context.FileUploadErrors.AddRange(errors);
            Context.SaveChanges();
        }

        public List<FileUploadError> GetFileUploadErrors(int fileUploadId)
        {
            return Context.FileUploadErrors.Where(e => e.FileUploadId == fileUploadId).OrderBy(e => e.FileUploadErrorId).ToList();
        }

        #endregion

        #region Staged Rows

        public IEnumerable<FileUploadCreditApprovalDll> GetFileUploadCreditApprovalsForDll(int fileUploadId)
        {
            return Context.FileUploadCreditApprovalDlls.Where(r => r.FileUploadId == fileUploadId).ToList();
        }

        public IEnumerable<FileUploadCreditApprovalGe> GetFileUploadCreditApprovalsForGe(int fileUploadId)
        {
            return Context.FileUploadCreditApprovalGes.Where(r => r.FileUploadId == fileUploadId).ToList();
        }

        public IEnumerable<FileUploadVendorInvoice> GetFileUploadVendorInvoices(int fileUploadId)
        {
            return Context.FileUploadVendorInvoices.Where(r => r.FileUploadId == fileUploadId).OrderBy(r => r.FileUploadVendorInvoiceId).ToList();
        }

        public IEnumerable<FileUploadAmazonSettlement> GetFileUploadAmazonSettlements(int fileUploadId)
        {
            return Context.FileUploadAmazonSettlements.Where(r => r.FileUploadId == fileUploadId).ToList();
        }

        #endregion

        #region Processing

        /// <summary>
        /// Links the upload's vendor invoice statements to the company's purchase order to their vendor of that number.
        /// </summary>
        public void ProcessVendorInvoiceFileUpload(int fileUploadId, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE VendorInvoiceStatement s JOIN VendorPurchaseOrder p ON p.VendorId = s.VendorId AND p.PurchaseOrderNo = s.ReferencePoNo " +
                "SET s.VendorPurchaseOrderId = p.VendorPurchaseOrderId, s.ModifyDate = NOW(), s.ModifyUser = @userId " +
                "WHERE s.SourceFileUploadId = @id AND s.VendorPurchaseOrderId IS NULL",
                new MySqlParameter("@id", fileUploadId), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// Writes the payments of the Walmart payment report to their Walmart orders (amounts summed per order); the
        /// upload's TotalUpdates is the number of orders paid, and each payment of an unknown order is an error row.
        /// </summary>
        public void PerformFileUploadWalmartPaymentUpdates(int fileUploadId, int userId)
        {
            int updated = Context.Database.ExecuteSqlCommand(
                "UPDATE WalmartOrder w JOIN (SELECT PurchaseOrderId, SUM(Amount) AS Amount, MAX(PaymentDate) AS PaymentDate FROM FileUploadWalmartPayment " +
                "WHERE FileUploadId = @id GROUP BY PurchaseOrderId) p ON p.PurchaseOrderId = w.PurchaseOrderId " +
                "SET w.PaymentAmount = p.Amount, w.PaymentDate = p.PaymentDate, w.ModifyDate = NOW(), w.ModifyUser = @userId",
                new MySqlParameter("@id", fileUploadId), new MySqlParameter("@userId", userId));
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO FileUploadError (FileUploadId, ReferenceNo, Error, CreateDate, CreateUser) " +
                "SELECT @id, p.FileUploadWalmartPaymentId, CONCAT('Walmart order not found: ', p.PurchaseOrderId), NOW(), @userId FROM FileUploadWalmartPayment p " +
                "WHERE p.FileUploadId = @id AND NOT EXISTS (SELECT 1 FROM WalmartOrder w WHERE w.PurchaseOrderId = p.PurchaseOrderId); " +
                "UPDATE FileUpload SET TotalUpdates = @updated WHERE FileUploadId = @id",
                new MySqlParameter("@id", fileUploadId), new MySqlParameter("@userId", userId), new MySqlParameter("@updated", updated));
        }

        /// <summary>
        /// Merges the upload's UPS invoice lines into UPSInvoiceMaster (one row per invoice and tracking number, the
        /// charges summed), each with its carrier invoice reconciliation row.
        /// </summary>
        public void spMergeUPSInvoices(int fileUploadId, int userId)
        {
            MergeCarrierInvoices("UPS", "FileUploadUPSInvoice", "UPSInvoiceMaster", "NetAmount",
                new[] { "ShipmentDate", "RecipientCity", "RecipientState" }, fileUploadId, userId);
        }

        /// <summary>
        /// Merges the upload's FedEx invoice lines into FedExInvoice as spMergeUPSInvoices does for UPS; -1 when done.
        /// </summary>
        public int? PerformFedExInvoiceUpdates(int fileUploadId, int userId)
        {
            MergeCarrierInvoices("FedEx", "FileUploadFedExInvoice", "FedExInvoice", "NetCharge",
                new[] { "ShipmentDate", "RecipientCompany", "RecipientCity", "RecipientState", "ShipperCompany", "OrigReference2", "OrigReference3", "CustReference" },
                fileUploadId, userId);
            return -1;
        }

        private void MergeCarrierInvoices(string carrier, string staging, string master, string amount, string[] columns, int fileUploadId, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO " + master + " (FileUploadId, InvoiceNo, TrackingNo, " + string.Join(", ", columns) + ", " + amount + ") " +
                "SELECT @id, InvoiceNo, TrackingNo, " + string.Join(", ", columns.Select(c => "MAX(" + c + ")")) + ", SUM(" + amount + ") FROM " + staging +
                " WHERE FileUploadId = @id GROUP BY InvoiceNo, TrackingNo " +
                "ON DUPLICATE KEY UPDATE FileUploadId = VALUES(FileUploadId), " + amount + " = VALUES(" + amount + "); " +
                "INSERT INTO CarrierInvoiceReconciliation (Carrier, InvoiceNo, TrackingNo, ShippingCost, FileUploadId, CreateDate, CreateUser, ModifyDate, ModifyUser) " +
                "SELECT @carrier, InvoiceNo, TrackingNo, " + amount + ", FileUploadId, NOW(), @userId, NOW(), @userId FROM " + master + " WHERE FileUploadId = @id " +
                "ON DUPLICATE KEY UPDATE ShippingCost = VALUES(ShippingCost), FileUploadId = VALUES(FileUploadId), ModifyDate = NOW(), ModifyUser = @userId; " +
                "UPDATE " + master + " m JOIN CarrierInvoiceReconciliation r ON r.Carrier = @carrier AND r.InvoiceNo = m.InvoiceNo AND r.TrackingNo = m.TrackingNo " +
                "SET m.CarrierInvoiceReconciliationId = r.CarrierInvoiceReconciliationId WHERE m.FileUploadId = @id",
                new MySqlParameter("@id", fileUploadId), new MySqlParameter("@carrier", carrier), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// Writes the shipping cost the carriers invoiced for each order linked to carrier invoices into the order.
        /// </summary>
        public void PerformFedExShippingCostUpdates(int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE `Order` o JOIN (SELECT InternalOrderId, SUM(ShippingCost) AS Cost FROM CarrierInvoiceReconciliation WHERE InternalOrderId IS NOT NULL " +
                "GROUP BY InternalOrderId) r ON r.InternalOrderId = o.OrderId SET o.ShippingCost = r.Cost, o.ModifyDate = NOW(), o.ModifyUser = @userId " +
                "WHERE NOT o.ShippingCost <=> r.Cost", new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// The totals of a carrier invoice upload: the reconciliation rows it made since the start (TotalInserts) and the
        /// shipments linked to orders (TotalUpdates).
        /// </summary>
        public void SetCarrierInvoiceProcessingTotals(int fileUploadId, int linkedCount, DateTime startDate, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE FileUpload SET TotalInserts = (SELECT COUNT(*) FROM CarrierInvoiceReconciliation WHERE FileUploadId = @id AND CreateDate >= @start), " +
                "TotalUpdates = @linked, ModifyDate = NOW(), ModifyUser = @userId WHERE FileUploadId = @id",
                new MySqlParameter("@id", fileUploadId), new MySqlParameter("@linked", linkedCount), new MySqlParameter("@userId", userId),
                new MySqlParameter("@start", startDate.AddTicks(-(startDate.Ticks % TimeSpan.TicksPerSecond))));
        }

        #endregion
    }
}
