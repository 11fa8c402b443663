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
    }
}
