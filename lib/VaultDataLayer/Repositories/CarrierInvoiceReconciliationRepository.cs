using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The carrier invoices' shipments and the orders they were for.
    /// </summary>
    public class CarrierInvoiceReconciliationRepository : RepositoryBase
    {
        /// <summary>
        /// Links the shipment to an Ecomm order (and its vendor order).
        /// </summary>
        public void UpdateInternalOrderSourceInfo(int carrierInvoiceReconciliationId, int internalOrderId, int? vendorOrderId, int userId, string comments, bool manualMatch)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE CarrierInvoiceReconciliation SET SourceType = 'Ecomm', InternalOrderId = @orderId, VendorOrderId = @vendorOrderId, CnetPurchaseOrderId = NULL, " +
                "CnetDocumentId = NULL, Comments = @comments, ManualMatch = @manual, ModifyDate = NOW(), ModifyUser = @userId WHERE CarrierInvoiceReconciliationId = @id",
                new MySqlParameter("@id", carrierInvoiceReconciliationId), new MySqlParameter("@orderId", internalOrderId),
                new MySqlParameter("@vendorOrderId", (object)vendorOrderId ?? DBNull.Value), new MySqlParameter("@comments", (object)comments ?? DBNull.Value),
                new MySqlParameter("@manual", manualMatch), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// Links the shipment to a CNET purchase order (and its document).
        /// </summary>
        public void UpdateCnetOrderSourceInfo(int carrierInvoiceReconciliationId, int cnetPurchaseOrderId, int? cnetDocumentId, int userId, string comments)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE CarrierInvoiceReconciliation SET SourceType = 'CNET', InternalOrderId = NULL, VendorOrderId = NULL, CnetPurchaseOrderId = @poId, " +
                "CnetDocumentId = @docId, Comments = @comments, ModifyDate = NOW(), ModifyUser = @userId WHERE CarrierInvoiceReconciliationId = @id",
                new MySqlParameter("@id", carrierInvoiceReconciliationId), new MySqlParameter("@poId", cnetPurchaseOrderId),
                new MySqlParameter("@docId", (object)cnetDocumentId ?? DBNull.Value), new MySqlParameter("@comments", (object)comments ?? DBNull.Value),
                new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// The Ecomm vendor orders and CNET purchase orders that shipped with the tracking number (or, when it is null, the
        /// reconciliation's). The procedure's other search criteria are not known; none is given by the code, none is applied.
        /// </summary>
        public List<spGetCarrierInvoiceOrderMatches_Result> GetCarrierInvoiceOrderMatches(int? carrierInvoiceReconciliationId, string trackingNo, params object[] otherCriteria)
        {
            const string TRACKING_NO = "COALESCE(@trackingNo, (SELECT TrackingNo FROM CarrierInvoiceReconciliation WHERE CarrierInvoiceReconciliationId = @id))";
            return Context.Database.SqlQuery<spGetCarrierInvoiceOrderMatches_Result>(
                "SELECT 'Ecomm' AS Source, v.VendorOrderId AS SourceVendorOrderOrDocId, v.OrderId AS SourceOrderId FROM VendorOrderPackage p " +
                "JOIN VendorOrder v ON v.VendorOrderId = p.VendorOrderId WHERE p.TrackingNo = " + TRACKING_NO + " " +
                "UNION ALL SELECT 'CNET', CnetDocumentId, CnetPurchaseOrderId FROM CnetPurchaseOrder WHERE TrackingNo = " + TRACKING_NO,
                new MySqlParameter("@id", (object)carrierInvoiceReconciliationId ?? DBNull.Value),
                new MySqlParameter("@trackingNo", (object)trackingNo ?? DBNull.Value)).ToList();
        }
    }
}
