using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace VaultDataLayer.Models
{
    public class OrderRepository : RepositoryBase
    {
        /// <summary>
        /// The items of the packages the vendors shipped for the order, with their package and vendor order.
        /// </summary>
        public IEnumerable<VendorOrderPackageItem> GetVendorOrderPackageItemsByOrderId(int orderId)
        {
            return Context.VendorOrderPackageItems.Include(i => i.VendorOrderPackage.VendorOrder)
                .Where(i => i.VendorOrderPackage.VendorOrder.OrderId == orderId).ToList();
        }
    }
}
