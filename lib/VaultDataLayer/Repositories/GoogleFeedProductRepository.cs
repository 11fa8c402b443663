/*
 * Finds the tracked Google feed product of a listing's sales channel by that id, and saves one
 * through RepositoryBase.Save in the state its ObjectState names.
 */
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class GoogleFeedProductRepository : RepositoryBase
    {
        public GoogleFeedProduct FindById(int productListingSalesChannelId)
        {
            return Context.GoogleFeedProducts.FirstOrDefault(g => g.ProductListingSalesChannelId == productListingSalesChannelId);
        }

        public void InsertOrUpdate(GoogleFeedProduct googleFeedProduct)
        {
            Save(googleFeedProduct, googleFeedProduct.ObjectState);
        }
    }
}
