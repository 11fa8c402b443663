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
    }
}
