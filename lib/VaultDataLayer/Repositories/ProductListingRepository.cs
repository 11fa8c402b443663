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

        public IQueryable<ProductListingStatus> AllActiveProductListingStatuses
        {
            get { return Context.ProductListingStatuses.Where(s => s.Active); }
        }

        public ProductListing FindByProductParentId(int productParentId)
        {
            return Context.ProductListings.AsNoTracking().FirstOrDefault(l => l.ProductParentId == productParentId);
        }

        /// <summary>
        /// Saves the listing as its ObjectState says; returns its id.
        /// </summary>
        public int? InsertOrUpdate(ProductListing productListing)
        {
            Save(productListing, productListing.ObjectState);
            return productListing.ProductListingId;
        }

        public IQueryable<vProductListing> AllvProductListingsForProductParentId(int productParentId)
        {
            return Context.vProductListings.Where(l => l.ProductParentId == productParentId);
        }

        public IQueryable<vProductListing> AllvProductListingsForSalesChannelId(int salesChannelId)
        {
            return Context.vProductListings.Where(l => l.SalesChannelId == salesChannelId);
        }
    }
}
