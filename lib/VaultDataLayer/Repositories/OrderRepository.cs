using System.Collections.Generic;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The company's orders, their lines and vendor orders.
    /// </summary>
    public class OrderRepository : RepositoryBase
    {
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
    }
}
