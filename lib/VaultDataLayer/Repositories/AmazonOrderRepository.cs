using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class AmazonOrderRepository : RepositoryBase
    {
        public IQueryable<AmazonOrderNew> All
        {
            get { return Context.AmazonOrders; }
        }

        /// <summary>
        /// The items of the Amazon order.
        /// </summary>
        public IEnumerable<AmazonOrderLineNew> AllLinesForOrder(string amazonOrderId)
        {
            return Context.AmazonOrders.Where(o => o.AmazonOrderId == amazonOrderId).SelectMany(o => o.AmazonOrderLines).ToList();
        }

        /// <summary>
        /// The Amazon order items Amazon does not show shipped whose internal order has a vendor package with a
        /// tracking number for the item's SKU (the manufacturer part number), each with its quantity shipped (at most the
        /// quantity ordered) and its carrier in the terms of the sales channel's marketplace.
        /// </summary>
        public List<spGetAmazonOrderTrackingExportData_Result> GetAmazonOrderTrackingExportData(int taskId, int? salesChannelId)
        {
            return Context.Database.SqlQuery<spGetAmazonOrderTrackingExportData_Result>(
                "SELECT o.AmazonOrderId, l.OrderItemId, CAST(LEAST(l.QuantityOrdered, SUM(i.QtyShipped)) AS SIGNED) AS QtyShipped, p.ShipDate, " +
                "x.MarketplaceCarrierCode, x.MarketplaceCarrierName, p.TrackingNo FROM AmazonOrderNew o " +
                "JOIN AmazonOrderLineNew l ON l.AmazonOrderNewId = o.AmazonOrderNewId AND l.QuantityShipped < l.QuantityOrdered " +
                "JOIN VendorOrder v ON v.OrderId = o.InternalOrderId JOIN VendorOrderPackage p ON p.VendorOrderId = v.VendorOrderId AND p.TrackingNo <> '' " +
                "JOIN VendorOrderPackageItem i ON i.VendorOrderPackageId = p.VendorOrderPackageId AND UPPER(i.MfgPartNo) = UPPER(l.SellerSku) " +
                "JOIN MarketplaceCarrierXref x ON x.VendorCarrierCode = p.CarrierCode AND x.MarketplaceId = (SELECT MarketplaceId FROM SalesChannel WHERE SalesChannelId = @salesChannelId) " +
                "GROUP BY o.AmazonOrderId, l.OrderItemId, l.QuantityOrdered, p.VendorOrderPackageId, p.ShipDate, x.MarketplaceCarrierCode, x.MarketplaceCarrierName, p.TrackingNo",
                new MySqlParameter("@salesChannelId", (object)salesChannelId ?? DBNull.Value)).ToList();
        }

        public AmazonOrderLineNew FindAmazonOrderLineByIdNew(int amazonOrderLineId)
        {
            return Context.Set<AmazonOrderLineNew>().Find(amazonOrderLineId);
        }
    }
}
