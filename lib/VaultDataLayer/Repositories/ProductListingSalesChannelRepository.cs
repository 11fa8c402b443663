using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ProductListingSalesChannelRepository : RepositoryBase
    {
        public ProductListingSalesChannel FindByProductListingIdAndSalesChannelId(int productListingId, int salesChannelId)
        {
            return Context.ProductListingSalesChannels.FirstOrDefault(p => p.ProductListingId == productListingId && p.SalesChannelId == salesChannelId);
        }
    }
}
