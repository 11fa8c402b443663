using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The vendors' orders and the packages they shipped.
    /// </summary>
    public class VendorOrderRepository : RepositoryBase
    {
        /// <summary>
        /// The packages shipped with the tracking number, each with its vendor order (and its purchase order).
        /// </summary>
        public IEnumerable<VendorOrderPackage> FindVendorOrderPackageIncludingVendorOrder(string trackingNo)
        {
            return Context.VendorOrderPackages.Include(p => p.VendorOrder.VendorPurchaseOrder).Where(p => p.TrackingNo == trackingNo).ToList();
        }

        /// <summary>
        /// The vendor orders of the vendor's order number, each with its purchase order.
        /// </summary>
        public IEnumerable<VendorOrder> FindByVendorOrderNo(string vendorOrderNo)
        {
            return Context.VendorOrders.Include(v => v.VendorPurchaseOrder).Where(v => v.VendorOrderNo == vendorOrderNo).ToList();
        }

        /// <summary>
        /// The vendor orders of the company's purchase order number, each with its purchase order.
        /// </summary>
        public IEnumerable<VendorOrder> FindByPurchaseOrderNo(string purchaseOrderNo)
        {
            return Context.VendorOrders.Include(v => v.VendorPurchaseOrder).Where(v => v.VendorPurchaseOrder.PurchaseOrderNo == purchaseOrderNo).ToList();
        }

        public IEnumerable<VendorOrderPackage> FindVendorOrderPackagesByOrderId(int orderId)
        {
            return Context.VendorOrderPackages.Where(p => p.VendorOrder.OrderId == orderId).ToList();
        }

        public IEnumerable<VendorOrderLine> GetVendorOrderLines(int vendorOrderId)
        {
            return Context.VendorOrderLines.Where(l => l.VendorOrderId == vendorOrderId).ToList();
        }
    }
}
