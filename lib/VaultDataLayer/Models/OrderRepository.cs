using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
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
    }
}
