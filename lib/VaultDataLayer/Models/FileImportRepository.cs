/*
 * Finds the UPS or FedEx invoice lines of one uploaded file whose reconciliation row is tied to no
 * order, reading the raw SQL results straight into result types. Both queries share the same
 * filter and differ in table, columns and sort key.
 */
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace VaultDataLayer.Models
{
    /// <summary>
    /// The carrier invoice lines of the uploads.
    /// </summary>
    public class FileImportRepository : RepositoryBase
    {
        /// <summary>
        /// The upload's UPS invoice lines whose shipment is linked to no order.
        /// </summary>
        public IEnumerable<spGetUnlinkedUpsInvoices_Result> GetUnlinkedUpsInvoices(int fileUploadId)
        {
            // The inner join drops lines with no CarrierInvoiceReconciliation row, and a line
            // counts as unlinked only when both order columns on that row are NULL; results are
            // sorted by invoice line id.
            return Context.Database.SqlQuery<spGetUnlinkedUpsInvoices_Result>(
                "SELECT m.UPSInvoiceMasterId, m.CarrierInvoiceReconciliationId, m.TrackingNo, m.ShipmentDate, m.RecipientCity, m.RecipientState " +
                "FROM UPSInvoiceMaster m JOIN CarrierInvoiceReconciliation r ON r.CarrierInvoiceReconciliationId = m.CarrierInvoiceReconciliationId " +
                "WHERE m.FileUploadId = @id AND r.InternalOrderId IS NULL AND r.CnetPurchaseOrderId IS NULL ORDER BY m.UPSInvoiceMasterId",
                new MySqlParameter("@id", fileUploadId)).ToList();
        }

        /// <summary>
        /// The upload's FedEx invoice lines whose shipment is linked to no order.
        /// </summary>
        public IEnumerable<spGetUnlinkedFedExInvoices_Result> GetUnlinkedFedExInvoices(int fileUploadId)
        {
            // The same rule as the UPS query, and it also returns FedEx's company and reference
            // columns.
            return Context.Database.SqlQuery<spGetUnlinkedFedExInvoices_Result>(
                "SELECT f.FedExInvoiceId, f.CarrierInvoiceReconciliationId, f.TrackingNo, f.ShipmentDate, f.RecipientCompany, f.RecipientCity, f.RecipientState, " +
                "f.ShipperCompany, f.OrigReference2, f.OrigReference3, f.CustReference " +
                "FROM FedExInvoice f JOIN CarrierInvoiceReconciliation r ON r.CarrierInvoiceReconciliationId = f.CarrierInvoiceReconciliationId " +
                "WHERE f.FileUploadId = @id AND r.InternalOrderId IS NULL AND r.CnetPurchaseOrderId IS NULL ORDER BY f.FedExInvoiceId",
                new MySqlParameter("@id", fileUploadId)).ToList();
        }
    }
}
