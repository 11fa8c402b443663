using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class AmazonOrderRepository : RepositoryBase
    {
        public IQueryable<AmazonOrderNew> All
        {
            get { return Context.AmazonOrders; }
        }
    }
}
