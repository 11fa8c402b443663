using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace VaultDataLayer.Models
{
    /// <summary>
    /// The order repository of the files that import VaultDataLayer.Models: the one of VaultDataLayer.Repositories, with
    /// the members the code calls under this name.
    /// </summary>
    public class OrderRepository : VaultDataLayer.Repositories.OrderRepository
    {
        /// <summary>
        /// The items of the packages the vendors shipped for the order, with their package and vendor order.
        /// </summary>
        public IEnumerable<VendorOrderPackageItem> GetVendorOrderPackageItemsByOrderId(int orderId)
        {
            return Context.VendorOrderPackageItems.Include(i => i.VendorOrderPackage.VendorOrder)
                .Where(i => i.VendorOrderPackage.VendorOrder.OrderId == orderId).ToList();
        }

        /// <summary>
        /// The settlement transactions of the Amazon order.
        /// </summary>
        public IEnumerable<AmazonSettlementTransactionNew> GetAmazonSettlementTransactions(string amazonOrderId)
        {
            return Context.AmazonSettlementTransactions.Where(t => t.AmazonOrderId == amazonOrderId).ToList();
        }

        public void InsertOrUpdateAmazonSettlementTransaction(AmazonSettlementTransactionNew transaction)
        {
            Save(transaction, transaction.ObjectState);
        }

        #region Newegg

        /// <summary>
        /// The Newegg order of the number, without its lines; null when there is none.
        /// </summary>
        public NeweggOrder GetNewEggOrder(string neweggOrderNumber)
        {
            return Context.NeweggOrders.FirstOrDefault(o => o.NeweggOrderId == neweggOrderNumber);
        }

        /// <summary>
        /// Saves the order as its ObjectState says: a new order with its lines.
        /// </summary>
        public void InsertOrUpdateNeweggOrder(NeweggOrder order)
        {
            Save(order, order.ObjectState);
        }

        /// <summary>
        /// The sales channel's Newegg orders not yet shipped in full (nor invoiced or voided).
        /// </summary>
        public IEnumerable<NeweggOrder> GetNeweggOrdersForStatusProcessing(int salesChannelId)
        {
            return Context.NeweggOrders.Where(o => o.SalesChannelId == salesChannelId && o.OrderStatus < 2).ToList();
        }

        /// <summary>
        /// The items the vendors shipped for the sales channel's Newegg orders not yet shipped in full, each with its
        /// package and the package's carrier as Newegg names it.
        /// </summary>
        public List<spGetNeweggOrderTrackingExportData_Result> GetNeweggOrderTrackingData(int taskId, int? salesChannelId)
        {
            return Context.Database.SqlQuery<spGetNeweggOrderTrackingExportData_Result>(
                "SELECT o.NeweggOrderId, p.TrackingNo, COALESCE(x.MarketplaceCarrierName, p.CarrierCode) AS ShipCarrier, x.VendorCarrierDescription AS ShipService, p.ShipDate, " +
                "l.NeweggItemNo, l.SellerPartNo, i.QtyShipped FROM NeweggOrder o JOIN NeweggOrderLine l ON l.NeweggOrderId = o.NeweggOrderId " +
                "JOIN VendorOrder v ON v.OrderId = o.InternalOrderId JOIN VendorOrderPackage p ON p.VendorOrderId = v.VendorOrderId " +
                "JOIN VendorOrderPackageItem i ON i.VendorOrderPackageId = p.VendorOrderPackageId AND i.MfgPartNo = l.MfgPartNo " +
                "LEFT JOIN MarketplaceVendorCarrierXref x ON x.MarketplaceName = 'Newegg' AND x.VendorId = v.VendorId AND x.VendorCarrierCode = p.CarrierCode " +
                "WHERE o.SalesChannelId = @salesChannelId AND o.OrderStatus < 2 AND p.TrackingNo IS NOT NULL ORDER BY o.NeweggOrderId, p.TrackingNo",
                new MySqlParameter("@salesChannelId", salesChannelId)).ToList();
        }

        #endregion

        #region Vendor purchase orders

        /// <summary>
        /// The purchase orders in the status (its description), with their vendor.
        /// </summary>
        public IEnumerable<VendorPurchaseOrder> GetVendorPurchaseOrderByStatus(string statusDescription)
        {
            return Context.VendorPurchaseOrders.Include(p => p.Vendor).Where(p => p.OrderStatus.Description == statusDescription).ToList();
        }

        public VendorPurchaseOrder GetVendorPurchaseOrderForVendorOrderChanges(int vendorPurchaseOrderId)
        {
            return Context.VendorPurchaseOrders.Include(p => p.VendorOrders.Select(o => o.VendorOrderLines))
                .FirstOrDefault(p => p.VendorPurchaseOrderId == vendorPurchaseOrderId);
        }

        public void InsertOrUpdateVendorOrderLine(VendorOrderLine line)
        {
            Save(line, line.ObjectState);
        }

        public IEnumerable<OrderStatus> GetOrderStatuses()
        {
            return Context.OrderStatuses.ToList();
        }

        /// <summary>
        /// The order with its marketplace (through its sales channel).
        /// </summary>
        public IEnumerable<spGetOrderSearchResults_Result> GetOrderSearchResults(int orderId, string marketplaceOrderId, int? marketplaceId)
        {
            return Context.Database.SqlQuery<spGetOrderSearchResults_Result>(
                "SELECT o.OrderId, c.MarketplaceId, o.MarketplaceOrderId FROM `Order` o LEFT JOIN SalesChannel c ON c.SalesChannelId = o.SalesChannelId " +
                "WHERE o.OrderId = @orderId AND (@marketplaceOrderId IS NULL OR o.MarketplaceOrderId = @marketplaceOrderId) AND (@marketplaceId IS NULL OR c.MarketplaceId = @marketplaceId)",
                new MySqlParameter("@orderId", orderId), new MySqlParameter("@marketplaceOrderId", (object)marketplaceOrderId ?? DBNull.Value),
                new MySqlParameter("@marketplaceId", (object)marketplaceId ?? DBNull.Value)).ToList();
        }

        /// <summary>
        /// Saves the note on the orders of the marketplace's order id.
        /// </summary>
        public void InsertOrUpdateMarketplaceOrderNote(MarketplaceOrderNote note)
        {
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO OrderNote (OrderId, NoteType, NoteText, CreateDate, CreateUser) SELECT o.OrderId, @noteType, @noteText, @createDate, @createUser " +
                "FROM `Order` o LEFT JOIN SalesChannel c ON c.SalesChannelId = o.SalesChannelId WHERE o.MarketplaceOrderId = @marketplaceOrderId AND IFNULL(c.MarketplaceId, 0) = @marketplaceId",
                new MySqlParameter("@noteType", note.NoteType), new MySqlParameter("@noteText", note.NoteText), new MySqlParameter("@createDate", note.CreateDate),
                new MySqlParameter("@createUser", note.CreateUser), new MySqlParameter("@marketplaceOrderId", note.MarketplaceOrderId),
                new MySqlParameter("@marketplaceId", note.MarketplaceId));
        }

        /// <summary>
        /// The vendor's order of the purchase order number, with its lines and the company's order.
        /// </summary>
        public VendorOrder GetVendorOrderByPo(int vendorId, string purchaseOrderNo)
        {
            return Context.VendorOrders.Include(o => o.VendorOrderLines).Include(o => o.Order)
                .FirstOrDefault(o => o.VendorId == vendorId && o.VendorPurchaseOrder.PurchaseOrderNo == purchaseOrderNo);
        }

        /// <summary>
        /// The vendor's order of the vendor's order number, with its purchase order.
        /// </summary>
        public VendorOrder GetVendorOrder(int vendorId, string vendorOrderNo)
        {
            return Context.VendorOrders.Include(o => o.VendorPurchaseOrder)
                .FirstOrDefault(o => o.VendorId == vendorId && o.VendorOrderNo == vendorOrderNo);
        }

        public void InsertOrUpdateVendorInvoice(VendorInvoice invoice)
        {
            Save(invoice, invoice.ObjectState);
        }

        #endregion
    }
}
