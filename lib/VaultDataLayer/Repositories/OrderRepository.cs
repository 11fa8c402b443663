using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The company's orders, their lines and vendor orders.
    /// </summary>
    public class OrderRepository : RepositoryBase
    {
        #region Automatic order processing

        /// <summary>
        /// The new orders of the active sales channels, with their marketplace.
        /// </summary>
        public List<spGetOrdersForAutomatedProcessing_Result> GetOrdersForAutomatedProcessing()
        {
            return Context.Database.SqlQuery<spGetOrdersForAutomatedProcessing_Result>(
                "SELECT m.MarketplaceId, m.Name AS MarketplaceName, c.SalesChannelId, c.Name AS SalesChannelName, o.MarketplaceOrderId, o.MarketplaceOrderSource " +
                "FROM `Order` o JOIN SalesChannel c ON c.SalesChannelId = o.SalesChannelId JOIN Marketplace m ON m.MarketplaceId = c.MarketplaceId " +
                "WHERE o.Status = @status AND c.Active = 1 ORDER BY o.OrderDate, o.OrderId", new MySqlParameter("@status", "New")).ToList();
        }

        /// <summary>
        /// Moves the sales channel's new order into processing; false when there is none.
        /// </summary>
        public bool UpdateOrderStatus(int salesChannelId, string marketplaceOrderId, string status, int userId)
        {
            return Context.Database.ExecuteSqlCommand(
                "UPDATE `Order` SET Status = @status, ModifyDate = NOW(), ModifyUser = @userId WHERE SalesChannelId = @salesChannelId AND MarketplaceOrderId = @orderId AND Status = 'New'",
                new MySqlParameter("@status", status), new MySqlParameter("@userId", userId), new MySqlParameter("@salesChannelId", salesChannelId),
                new MySqlParameter("@orderId", marketplaceOrderId)) > 0;
        }

        #endregion

        #region Vendor orders

        private const string VENDOR_ORDERS =
            "SELECT o.VendorOrderId, o.VendorPurchaseOrderId, p.PurchaseOrderNo, o.VendorOrderNo, o.VendorId, v.Name AS VendorName, o.OrderId AS InternalOrderId " +
            "FROM VendorOrder o JOIN Vendor v ON v.VendorId = o.VendorId LEFT JOIN VendorPurchaseOrder p ON p.VendorPurchaseOrderId = o.VendorPurchaseOrderId ";

        /// <summary>
        /// The vendor orders not yet shipped or cancelled.
        /// </summary>
        public List<spGetVendorOrdersForStatusUpdate_Result> GetVendorOrdersForStatusUpdates()
        {
            return Context.Database.SqlQuery<spGetVendorOrdersForStatusUpdate_Result>(VENDOR_ORDERS +
                "WHERE IFNULL(o.Status, '') NOT IN ('Shipped', 'Cancelled') ORDER BY o.VendorOrderId").ToList();
        }

        /// <summary>
        /// The vendor orders, not cancelled, that have no package with a tracking number yet.
        /// </summary>
        public List<spGetVendorOrdersForTrackingUpdate_Result> GetVendorOrdersForTrackingUpdates()
        {
            return Context.Database.SqlQuery<spGetVendorOrdersForTrackingUpdate_Result>(VENDOR_ORDERS +
                "WHERE IFNULL(o.Status, '') <> 'Cancelled' AND NOT EXISTS (SELECT 1 FROM VendorOrderPackage k WHERE k.VendorOrderId = o.VendorOrderId) " +
                "ORDER BY o.VendorOrderId").ToList();
        }

        /// <summary>
        /// The vendor order of the purchase order, or else the one of the vendor, order and vendor order number.
        /// </summary>
        public VendorOrder FindVendorOrder(int? vendorPurchaseOrderId, int vendorId, int internalOrderId, string vendorOrderNo)
        {
            return vendorPurchaseOrderId.HasValue
                ? Context.VendorOrders.FirstOrDefault(o => o.VendorPurchaseOrderId == vendorPurchaseOrderId)
                : Context.VendorOrders.FirstOrDefault(o => o.VendorId == vendorId && o.OrderId == internalOrderId && o.VendorOrderNo == vendorOrderNo);
        }

        /// <summary>
        /// Saves the vendor order's status and number as its vendor gives them, and the packages with tracking numbers it
        /// doesn't have yet; a package of a tracking number it has adds the items that package doesn't hold yet to it.
        /// </summary>
        public void UpdateVendorOrder(VendorOrder vendorOrder, IEnumerable<VendorOrderPackage> packages)
        {
            foreach (var package in packages)
            {
                var held = Context.VendorOrderPackages.Local.FirstOrDefault(k => k.VendorOrderId == vendorOrder.VendorOrderId && k.TrackingNo == package.TrackingNo)
                    ?? Context.VendorOrderPackages.Include(k => k.VendorOrderPackageItems)
                        .FirstOrDefault(k => k.VendorOrderId == vendorOrder.VendorOrderId && k.TrackingNo == package.TrackingNo);
                if (held == null)
                {
                    package.VendorOrderId = vendorOrder.VendorOrderId;
                    Context.VendorOrderPackages.Add(package);
                    continue;
                }
                foreach (var item in package.VendorOrderPackageItems.Where(i => !held.VendorOrderPackageItems.Any(h => h.MfgPartNo == i.MfgPartNo)).ToList())
                {
                    held.VendorOrderPackageItems.Add(item);
                }
            }
            vendorOrder.ModifyDate = DateTime.Now;
            Context.SaveChanges();
        }

        #endregion

        #region Order lines

        /// <summary>
        /// The order's line of the catalog product, if any.
        /// </summary>
        public OrderLine FindOrderLineByProductParentId(int orderId, int productParentId)
        {
            return Context.OrderLines.FirstOrDefault(l => l.OrderId == orderId && l.ProductParentId == productParentId);
        }

        public IEnumerable<OrderLine> AllOrderLinesForOrder(int orderId)
        {
            return Context.OrderLines.Where(l => l.OrderId == orderId).ToList();
        }

        #endregion

        #region Carrier invoices

        public Order FindById(int orderId)
        {
            return Context.Orders.Find(orderId);
        }

        /// <summary>
        /// The address the order ships to, or null.
        /// </summary>
        public OrderAddress FindOrderShipToAddress(int orderId)
        {
            return Context.OrderAddresses.FirstOrDefault(a => a.OrderId == orderId && a.ShipTo);
        }

        #endregion

        /// <summary>
        /// Cancels the order and its purchase orders that have not shipped.
        /// </summary>
        public void CancelOrder(int orderId, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE `Order` SET Status = 'Cancelled', ModifyDate = NOW(), ModifyUser = @userId WHERE OrderId = @orderId; " +
                "UPDATE VendorPurchaseOrder SET OrderStatusId = 4, ModifyDate = NOW(), ModifyUser = @userId WHERE OrderId = @orderId AND OrderStatusId <> 3",
                new MySqlParameter("@orderId", orderId), new MySqlParameter("@userId", userId));
        }

        #region Salesforce leads

        /// <summary>
        /// The orders of the sales channels not scored as leads yet, with their ship-to address type, total and units.
        /// </summary>
        public List<spGetOrdersForLeadScoring_Result> GetOrdersForLeadScoring()
        {
            return Context.Database.SqlQuery<spGetOrdersForLeadScoring_Result>(
                "SELECT o.OrderId AS InternalOrderId, c.MarketplaceId, o.MarketplaceOrderId, IF(o.IsBusinessOrder, 'true', 'false') AS IsBusinessOrder, " +
                "(SELECT a.AddressType FROM OrderAddress a WHERE a.OrderId = o.OrderId AND a.ShipTo = 1 LIMIT 1) AS AddressType, " +
                "SUM(l.Quantity * l.UnitPrice) AS OrderTotal, CAST(SUM(l.Quantity) AS SIGNED) AS UnitsOrdered " +
                "FROM `Order` o JOIN SalesChannel c ON c.SalesChannelId = o.SalesChannelId JOIN OrderLine l ON l.OrderId = o.OrderId " +
                "WHERE NOT EXISTS (SELECT 1 FROM OrderLead d WHERE d.OrderId = o.OrderId) GROUP BY o.OrderId, c.MarketplaceId, o.MarketplaceOrderId, o.IsBusinessOrder").ToList();
        }

        public IEnumerable<vwOrderLineItem> AllvwOrderLineItemsForOrder(int orderId)
        {
            return Context.vwOrderLineItems.Where(i => i.OrderId == orderId).ToList();
        }

        public void InsertOrUpdateOrderLead(OrderLead orderLead)
        {
            Save(orderLead, orderLead.ObjectState);
        }

        /// <summary>
        /// Records the lead's export: to the assigned user's file or the queue, or the error that kept it out.
        /// </summary>
        public void UpdateOrderLead(int orderLeadId, string leadExportType, int? assignedUserId, DateTime exportDate, string errorMessage)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE OrderLead SET LeadExportType = @type, AssignedUserId = @userId, ExportDate = @date, ExportError = @error, ModifyDate = NOW() WHERE OrderLeadId = @id",
                new MySqlParameter("@type", leadExportType), new MySqlParameter("@userId", (object)assignedUserId ?? DBNull.Value), new MySqlParameter("@date", exportDate),
                new MySqlParameter("@error", (object)errorMessage ?? DBNull.Value), new MySqlParameter("@id", orderLeadId));
        }

        public Order FindByIdIncluding(int orderId, params Expression<Func<Order, object>>[] includeProperties)
        {
            IQueryable<Order> query = Context.Orders;
            foreach (var includeProperty in includeProperties)
                query = query.Include(includeProperty);
            return query.FirstOrDefault(o => o.OrderId == orderId);
        }

        #endregion

        #region Vendor order packages

        public IEnumerable<VendorOrderPackage> GetVendorOrderPackages(int vendorOrderId)
        {
            return Context.VendorOrderPackages.Where(p => p.VendorOrderId == vendorOrderId).ToList();
        }

        /// <summary>
        /// Saves the package (and its new items) as its ObjectState says; its id, or null when it could not be saved.
        /// </summary>
        public int? InsertOrUpdateVendorOrderPackage(VendorOrderPackage package)
        {
            Save(package, package.ObjectState);
            return package.VendorOrderPackageId;
        }

        #endregion
    }
}
