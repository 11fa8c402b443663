/*
 * Reads and updates SearchSpringProduct rows through the shared Context. Products are found by
 * product listing id, or by listing sales channel id for the hide and catalog updates. Those
 * updates change the tracked entity and save at once. InsertOrUpdate passes the entity's own
 * ObjectState to the base Save. All and AllIncluding return deferred queries.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class SearchSpringProductRepository : RepositoryBase
    {
        public IQueryable<SearchSpringProduct> All
        {
            get { return Context.SearchSpringProducts; }
        }

        public SearchSpringProduct FindByProductListingId(int productListingId)
        {
            // Returns null when no row matches. With several matches and no ordering, which one is
            // returned is not fixed.
            return Context.SearchSpringProducts.FirstOrDefault(p => p.ProductListingId == productListingId);
        }

        public void InsertOrUpdate(SearchSpringProduct searchSpringProduct)
        {
            Save(searchSpringProduct, searchSpringProduct.ObjectState);
        }

        /// <summary>
        /// Hides the listing's product from the site search, or shows it again.
        /// </summary>
        public void HideFromSearchSpring(int productListingSalesChannelId, bool hide, DateTime runDate, int userId)
        {
            var product = Context.SearchSpringProducts.FirstOrDefault(p => p.ProductListingSalesChannelId == productListingSalesChannelId);
            // A listing without a SearchSpring product is skipped quietly: nothing is saved and no
            // error is raised.
            if (product == null)
                return;
            product.HideProduct = hide;
            // Uses the caller's run date, while UpdateCatalogId stamps the local clock.
            product.ModifyDate = runDate;
            product.ModifyUser = userId;
            // SaveChanges commits every pending change in the shared Context, not just this
            // product.
            Context.SaveChanges();
        }

        public IQueryable<SearchSpringProduct> AllIncluding(params Expression<Func<SearchSpringProduct, object>>[] includeProperties)
        {
            IQueryable<SearchSpringProduct> query = Context.SearchSpringProducts;
            // Each include path is applied in turn. With no arguments the result equals All.
            foreach (var includeProperty in includeProperties)
                query = query.Include(includeProperty);
            return query;
        }

        /// <summary>
        /// Stores the web store's catalog id of the listing; false when the listing has no SearchSpring product.
        /// </summary>
        public bool UpdateCatalogId(int productListingSalesChannelId, int catalogId, int userId)
        {
            var product = Context.SearchSpringProducts.FirstOrDefault(p => p.ProductListingSalesChannelId == productListingSalesChannelId);
            if (product == null)
                return false;
            product.CatalogId = catalogId;
            product.ModifyDate = DateTime.Now;
            product.ModifyUser = userId;
            Context.SaveChanges();
            return true;
        }
    }
}
