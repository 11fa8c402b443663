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

        public IQueryable<vProductListing> AllvProductListingsForSalesChannelId(int salesChannelId)
        {
            return Context.vProductListings.Where(l => l.SalesChannelId == salesChannelId);
        }
    }
}
