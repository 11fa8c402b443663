using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ProductListingShoppingFeedRepository : RepositoryBase
    {
        /// <summary>
        /// The shopping feed's active listings, with the navigation properties given.
        /// </summary>
        public IQueryable<ProductListingShoppingFeed> AllActiveByShoppingFeedIdIncluding(int shoppingFeedId, params Expression<Func<ProductListingShoppingFeed, object>>[] includeProperties)
        {
            IQueryable<ProductListingShoppingFeed> query = Context.ProductListingShoppingFeeds;
            foreach (var includeProperty in includeProperties)
                query = query.Include(includeProperty);
            return query.Where(s => s.ShoppingFeedId == shoppingFeedId && s.Active);
        }

        /// <summary>
        /// The catalog product of the product listing, or null when it has none.
        /// </summary>
        public spGetShoppingFeedProduct_Result GetShoppingFeedProduct(int productListingId)
        {
            return Context.Database.SqlQuery<spGetShoppingFeedProduct_Result>(
                "SELECT p.MfgName, p.MfgPartNo, p.Description, p.Upc, p.CarrierShipWeight FROM ProductListing l JOIN Product p ON p.ProductId = l.ProductId WHERE l.ProductListingId = @id",
                new MySqlParameter("@id", productListingId)).FirstOrDefault();
        }
    }
}
