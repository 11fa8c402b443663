/*
 * Reads and writes marketplace listing matches through the Context shared from RepositoryBase.
 * Status, override-reason and source lookups, and the duplicate report, run on the call because
 * ToList loads them at once. The view query is returned unrun, so callers can add filters. Writes
 * use parameterized SQL. The update and insert methods catch every exception and report the result
 * as a bool, with the message in the out parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class MarketplaceProductListingRepository : RepositoryBase
    {
        public IEnumerable<MarketplaceProductListingStatus> GetMarketplaceProductListingStatuses()
        {
            // Loads every status row at once, with no filter.
            return Context.MarketplaceProductListingStatuses.ToList();
        }

        public IEnumerable<OverrideReason> GetMarketplaceProductListingXrefIssues()
        {
            // Returns every OverrideReasons row, unfiltered, whatever the method name says.
            return Context.OverrideReasons.ToList();
        }

        public MarketplaceProductListingXref GetMarketplaceProductListingXref(int marketplaceProductListingXrefId)
        {
            // Null when no match has this id.
            return Context.MarketplaceProductListingXrefs.FirstOrDefault(x => x.MarketplaceProductListingXrefId == marketplaceProductListingXrefId);
        }

        public IQueryable<vMarketplaceProductListingXref> GetAllvMarketplaceProductListingXrefs()
        {
            // The query has not run yet; filters a caller adds are translated into the same
            // database query.
            return Context.vMarketplaceProductListingXrefs;
        }

        /// <summary>
        /// Gives the match its SKU, listing id, status, override reason and exclude reason (and source, when one is
        /// given); false, with the error, when it fails.
        /// </summary>
        public bool UpdateMarketplaceProductListingXref(int marketplaceProductListingXrefId, int? sourceId, string marketplaceSku, string marketplaceListingId,
            int statusId, int? overrideReasonId, string excludeReason, int userId, out string error)
        {
            try
            {
                // IFNULL keeps the stored SourceId when sourceId is null, but the other nullable
                // arguments write NULL. For example, with sourceId null and overrideReasonId null,
                // SourceId stays as it is and OverrideReasonId is cleared.
                int updated = Context.Database.ExecuteSqlCommand(
                    "UPDATE MarketplaceProductListingXref SET SourceId = IFNULL(@sourceId, SourceId), MarketplaceSku = @sku, MarketplaceListingId = @listingId, " +
                    "MarketplaceProductListingStatusId = @statusId, OverrideReasonId = @overrideReasonId, ExcludeReason = @excludeReason, ModifyDate = NOW(), ModifyUser = @userId " +
                    "WHERE MarketplaceProductListingXrefId = @id",
                    new MySqlParameter("@sourceId", (object)sourceId ?? DBNull.Value), new MySqlParameter("@sku", (object)marketplaceSku ?? DBNull.Value),
                    new MySqlParameter("@listingId", (object)marketplaceListingId ?? DBNull.Value), new MySqlParameter("@statusId", statusId),
                    new MySqlParameter("@overrideReasonId", (object)overrideReasonId ?? DBNull.Value), new MySqlParameter("@excludeReason", (object)excludeReason ?? DBNull.Value),
                    new MySqlParameter("@userId", userId), new MySqlParameter("@id", marketplaceProductListingXrefId));
                // Only an affected-row count of exactly 1 counts as success; any other count gives
                // the "No marketplace product listing xref" message with the id.
                error = updated == 1 ? null : "No marketplace product listing xref " + marketplaceProductListingXrefId + ".";
            }
            catch (Exception ex)
            {
                // GetBaseException reaches the innermost exception, so the caller sees the
                // database's own message rather than a wrapper's.
                error = ex.GetBaseException().Message;
            }
            // Every path assigns error before this line, so the result is true exactly when no
            // error text was set.
            return error == null;
        }

        /// <summary>
        /// Adds the listing's match on the marketplace; false, with the error, when it fails.
        /// </summary>
        public bool InsertMarketplaceProductListingXref(int marketplaceId, string marketplaceSku, string marketplaceListingId, int sourceId, int productListingSalesChannelId,
            int statusId, int userId, out string error)
        {
            try
            {
                // The affected-row count is not checked, so the insert succeeds unless the command
                // throws; a null listing id is stored as NULL.
                Context.Database.ExecuteSqlCommand(
                    "INSERT INTO MarketplaceProductListingXref (MarketplaceId, ProductListingSalesChannelId, MarketplaceSku, MarketplaceListingId, MarketplaceProductListingStatusId, SourceId, CreateDate, ModifyUser) " +
                    "VALUES (@marketplaceId, @plscId, @sku, @listingId, @statusId, @sourceId, NOW(), @userId)",
                    new MySqlParameter("@marketplaceId", marketplaceId), new MySqlParameter("@plscId", productListingSalesChannelId), new MySqlParameter("@sku", marketplaceSku),
                    new MySqlParameter("@listingId", (object)marketplaceListingId ?? DBNull.Value), new MySqlParameter("@statusId", statusId),
                    new MySqlParameter("@sourceId", sourceId), new MySqlParameter("@userId", userId));
                error = null;
            }
            catch (Exception ex)
            {
                error = ex.GetBaseException().Message;
            }
            return error == null;
        }

        /// <summary>
        /// The Amazon SKUs that several listings are matched to, with each listing's stock and product.
        /// </summary>
        public List<spGetAmazonDuplicateListings_Result> GetAmazonDuplicateListings()
        {
            // The derived table counts rows per non-null SKU on marketplace 1 and keeps counts
            // above 1. Joining it back gives one row per listing of such a SKU: a SKU matched by
            // three listings yields three rows, each with Count 3.
            return Context.Database.SqlQuery<spGetAmazonDuplicateListings_Result>(
                "SELECT x.MarketplaceSku, d.Count, c.Quantity, x.CreateDate AS OpenDate, l.ProductParentId FROM MarketplaceProductListingXref x " +
                "JOIN (SELECT MarketplaceSku, CAST(COUNT(*) AS SIGNED) AS Count FROM MarketplaceProductListingXref WHERE MarketplaceId = 1 AND MarketplaceSku IS NOT NULL " +
                "GROUP BY MarketplaceSku HAVING COUNT(*) > 1) d ON d.MarketplaceSku = x.MarketplaceSku " +
                "JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId JOIN ProductListing l ON l.ProductListingId = c.ProductListingId " +
                "WHERE x.MarketplaceId = 1").ToList();
        }

        /// <summary>
        /// The sources of marketplace matches, each for every marketplace.
        /// </summary>
        public IEnumerable<MarketplaceProductListingSource> GetMarketplaceProductListingSources()
        {
            // The alias lets SqlQuery map SourceId onto MarketplaceProductListingSourceId by
            // column name. With S sources and M marketplaces, the cross join returns S×M rows.
            return Context.Database.SqlQuery<MarketplaceProductListingSource>(
                "SELECT s.SourceId AS MarketplaceProductListingSourceId, m.MarketplaceId, s.SourceDescription FROM MarketplaceProductListingSource s CROSS JOIN Marketplace m").ToList();
        }
    }
}
