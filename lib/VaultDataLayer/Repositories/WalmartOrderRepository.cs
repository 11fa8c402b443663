using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class WalmartOrderRepository : RepositoryBase
    {
        public IEnumerable<WalmartOrder> GetOrdersByStatus(string status)
        {
            return Context.WalmartOrders.Where(o => o.Status == status).ToList();
        }

        /// <summary>
        /// The orders not yet shipped in full whose internal order has a vendor package with a tracking number, with
        /// their lines.
        /// </summary>
        public IEnumerable<WalmartOrder> AllUnshippedWithTracking()
        {
            var trackedOrderIds = Context.VendorOrderPackages.Where(p => p.TrackingNo != null && p.TrackingNo != "").Select(p => (int?)p.VendorOrder.OrderId);
            return Context.WalmartOrders.Include(o => o.WalmartOrderLines)
                .Where(o => (o.Status == "Unshipped" || o.Status == "Partially Shipped") && trackedOrderIds.Contains(o.InternalOrderId)).ToList();
        }
    }
}
