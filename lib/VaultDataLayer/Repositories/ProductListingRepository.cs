using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ProductListingRepository : RepositoryBase
    {
        public IQueryable<ProductListingStatusReason> AllProductListingStatusReasons
        {
            get { return Context.ProductListingStatusReasons; }
        }
    }
}
