using System;
using System.Collections.Generic;
using System.Data.Entity;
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

        /// <summary>
        /// The listings on a ChannelAdvisor sales channel changed since the date (the listing, or its row or product on
        /// such a channel), with their sales channel rows and sales channels.
        /// </summary>
        public IEnumerable<ProductListing> AllProductListingUpdatesForChannelAdvisor(DateTime since)
        {
            return Context.ProductListings.Include(l => l.ProductListingSalesChannels.Select(c => c.SalesChannel))
                .Where(l => l.ProductListingSalesChannels.Any(c => c.SalesChannel.ChannelAdvisor && (l.ModifyDate > since || c.ModifyDate > since || c.ProductModifyDate > since))).ToList();
        }

        /// <summary>
        /// The listings on a ChannelAdvisor sales channel whose row there changed since the date.
        /// </summary>
        public IEnumerable<ProductListing> AllPriceProductListingUpdatesForChannelAdvisor(DateTime since)
        {
            return Context.ProductListings.Include(l => l.ProductListingSalesChannels.Select(c => c.SalesChannel))
                .Where(l => l.ProductListingSalesChannels.Any(c => c.SalesChannel.ChannelAdvisor && c.ModifyDate > since)).ToList();
        }
    }
}
