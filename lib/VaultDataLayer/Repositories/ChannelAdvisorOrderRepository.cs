using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ChannelAdvisorOrderRepository : RepositoryBase
    {
        public IQueryable<ChannelAdvisorOrder> All
        {
            get { return Context.ChannelAdvisorOrders; }
        }

        /// <summary>
        /// The orders not yet shipped in full whose internal order has a vendor package with a tracking number, with
        /// their lines and their internal order's vendor orders, packages and package items.
        /// </summary>
        public IEnumerable<ChannelAdvisorOrder> AllUnshippedWithTracking()
        {
            var trackedOrderIds = Context.VendorOrderPackages.Where(p => p.TrackingNo != null && p.TrackingNo != "").Select(p => (int?)p.VendorOrder.OrderId);
            return Context.ChannelAdvisorOrders.Include(o => o.ChannelAdvisorOrderLines).Include(o => o.Order.VendorOrders.Select(v => v.VendorOrderPackages.Select(p => p.VendorOrderPackageItems)))
                .Where(o => (o.ShippingStatus == "Unshipped" || o.ShippingStatus == "PartiallyShipped") && trackedOrderIds.Contains(o.InternalOrderId)).ToList();
        }
    }
}
