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

        /// <summary>
        /// Saves the order as its ObjectState says; returns its id.
        /// </summary>
        public int? InsertOrUpdate(Cart3DOrder cart3DOrder)
        {
            Save(cart3DOrder, cart3DOrder.ObjectState);
            return cart3DOrder.Cart3DOrderId;
        }
    }
}
