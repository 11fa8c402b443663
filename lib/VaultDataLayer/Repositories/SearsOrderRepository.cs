using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class SearsOrderRepository : RepositoryBase
    {
        public IQueryable<SearsOrder> All
        {
            get { return Context.SearsOrders; }
        }

        /// <summary>
        /// The open orders whose internal order has a vendor package with a tracking number, with their lines and their
        /// internal order's vendor orders, packages and package items.
        /// </summary>
        public IEnumerable<SearsOrder> AllUnshippedWithTracking()
        {
            var trackedOrderIds = Context.VendorOrderPackages.Where(p => p.TrackingNo != null && p.TrackingNo != "").Select(p => (int?)p.VendorOrder.OrderId);
            return Context.SearsOrders.Include(o => o.SearsOrderLines)
                .Include(o => o.Order.VendorOrders.Select(v => v.VendorOrderPackages.Select(p => p.VendorOrderPackageItems)))
                .Where(o => (o.PoStatus == "New" || o.PoStatus == "Open") && trackedOrderIds.Contains(o.InternalOrderId)).ToList();
        }
    }
}
