/*
 * Finds TestFreaks ratings that still have no product parent and fills one in from a sales
 * channel's product listing with a single UPDATE. When nothing is updated, the failure is reported
 * through a ref error string.
 */
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ProductTestFreaksRatingRepository : RepositoryBase
    {
        public IQueryable<ProductTestFreaksRating> AllProductTestFreaksRatingWithoutProductParentId
        {
            // Deferred query; the null comparison becomes IS NULL in SQL.
            get { return Context.ProductTestFreaksRatings.Where(r => r.ProductParentId == null); }
        }

        /// <summary>
        /// Gives the rating the product parent of the product listing (the web store's SKU) on the sales channel;
        /// false, with the error, when the sales channel has no such listing.
        /// </summary>
        public bool UpdateProductParentIdFromProductListingId(int productTestFreaksRatingId, int productListingId, int salesChannelId, int userId, ref string error)
        {
            // The joins and WHERE let a row change only when the rating id exists, the listing is
            // on that channel and the listing has a product parent. In any other case updated is
            // 0.
            int updated = Context.Database.ExecuteSqlCommand(
                "UPDATE ProductTestFreaksRating r JOIN ProductListingSalesChannel c ON c.ProductListingId = @listingId AND c.SalesChannelId = @salesChannelId " +
                "JOIN ProductListing l ON l.ProductListingId = c.ProductListingId SET r.ProductParentId = l.ProductParentId, r.ModifyDate = NOW(), r.ModifyUser = @userId " +
                "WHERE r.ProductTestFreaksRatingId = @ratingId AND l.ProductParentId IS NOT NULL",
                new MySqlParameter("@listingId", productListingId), new MySqlParameter("@salesChannelId", salesChannelId),
                new MySqlParameter("@userId", userId), new MySqlParameter("@ratingId", productTestFreaksRatingId));
            // On success error is left as the caller passed it in.
            if (updated == 0)
            {
                error = "No product listing " + productListingId + " with a product parent on sales channel " + salesChannelId;
            }
            return updated > 0;
        }
    }
}
