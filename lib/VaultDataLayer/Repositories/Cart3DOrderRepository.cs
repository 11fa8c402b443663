using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class Cart3DOrderRepository : RepositoryBase
    {
        public Cart3DOrder FindById(int cart3DOrderId)
        {
            return Context.Cart3DOrders.FirstOrDefault(o => o.Cart3DOrderId == cart3DOrderId);
        }
    }
}
