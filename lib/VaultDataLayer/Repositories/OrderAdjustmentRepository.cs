using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The returns and other adjustments of the orders.
    /// </summary>
    public class OrderAdjustmentRepository : RepositoryBase
    {
        /// <summary>
        /// The adjustment shipments of the tracking number, each with its adjustment.
        /// </summary>
        public IEnumerable<OrderAdjustmentShipment> FindOrderAdjustmentShipmentsByTrackingNoIncludeOrderAdjustment(string trackingNo)
        {
            return Context.OrderAdjustmentShipments.Include(s => s.OrderAdjustment).Where(s => s.TrackingNo == trackingNo).ToList();
        }
    }
}
