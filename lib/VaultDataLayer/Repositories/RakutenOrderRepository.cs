using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class RakutenOrderRepository : RepositoryBase
    {
        /// <summary>
        /// Loads the payments report (tab-delimited: receipt id, receipt item id, payment date, amount; a header row
        /// first) into RakutenPaymentReport; returns the number of rows loaded.
        /// </summary>
        public int BulkInsertRakutenPaymentReport(string filePath)
        {
            return BulkInsert("RakutenPaymentReport", filePath, '\t');
        }

        /// <summary>
        /// Gives each Rakuten order of the loaded report the sum of its payments and their latest date.
        /// </summary>
        public void PerformRakutenPaymentProcessing(DateTime runDate, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE RakutenOrder o JOIN (SELECT ReceiptId, SUM(Amount) AS Amount, MAX(PaymentDate) AS PaymentDate FROM RakutenPaymentReport GROUP BY ReceiptId) p " +
                "ON p.ReceiptId = o.ReceiptId SET o.PaymentAmount = p.Amount, o.PaymentDate = p.PaymentDate, o.ModifyDate = @runDate, o.ModifyUser = @userId",
                new MySqlParameter("@runDate", runDate), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// The lines of the sales channel's Rakuten orders not yet shipped or cancelled in full whose internal order's
        /// vendors shipped their SKU, with the quantity shipped, the number of packages and the (last) package's tracking.
        /// </summary>
        public List<spGetRakutenOrderTrackingExportData_Result> GetRakutenOrderTrackingExportData(int salesChannelId)
        {
            return Context.Database.SqlQuery<spGetRakutenOrderTrackingExportData_Result>(
                "SELECT o.ReceiptId, l.ReceiptItemId, l.Quantity, CAST(SUM(i.QtyShipped) AS SIGNED) AS QtyShipped, COUNT(DISTINCT p.VendorOrderPackageId) AS PackageCount, " +
                "MAX(p.ShipDate) AS ShipDate, MAX(x.MarketplaceCarrierCode) AS MarketplaceCarrierCode, MAX(p.TrackingNo) AS TrackingNo FROM RakutenOrder o " +
                "JOIN RakutenOrderLine l ON l.RakutenOrderId = o.RakutenOrderId AND l.QtyShipped + l.QtyCancelled < l.Quantity " +
                "JOIN VendorOrder v ON v.OrderId = o.InternalOrderId JOIN VendorOrderPackage p ON p.VendorOrderId = v.VendorOrderId AND p.TrackingNo <> '' " +
                "JOIN VendorOrderPackageItem i ON i.VendorOrderPackageId = p.VendorOrderPackageId AND UPPER(i.MfgPartNo) = UPPER(l.Sku) " +
                "LEFT JOIN MarketplaceCarrierXref x ON x.VendorCarrierCode = p.CarrierCode AND x.MarketplaceId = (SELECT MarketplaceId FROM SalesChannel WHERE SalesChannelId = @salesChannelId) " +
                "WHERE o.SalesChannelId = @salesChannelId GROUP BY o.ReceiptId, l.ReceiptItemId, l.Quantity ORDER BY o.ReceiptId, l.ReceiptItemId",
                new MySqlParameter("@salesChannelId", salesChannelId)).ToList();
        }
    }
}
