/*
 * Saves marketplace report requests according to their ObjectState and keeps a log of Newegg
 * feeds. A feed is logged with Newegg's request id and first status.
 * GetNeweggFeedsForStatusUpdates then returns the feeds still pending, and the two update methods
 * write the new status, and later the processed counts, by NeweggFeedId. A separate method records
 * marketplace brand names against catalog manufacturer names. Every write goes through the Context
 * shared from RepositoryBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class MarketplaceReportRequestRepository : RepositoryBase
    {
        public IQueryable<MarketplaceReportRequest> All
        {
            // Returns the query unrun, so callers can compose filters on it.
            get { return Context.MarketplaceReportRequests; }
        }

        /// <summary>
        /// Saves the request as its ObjectState says; an unchanged one is not written.
        /// </summary>
        public void InsertOrUpdate(MarketplaceReportRequest request)
        {
            // The state passes straight to RepositoryBase.Save, so Added, Modified and so on are
            // handled there, and an unchanged request costs no database call.
            if (request.ObjectState != ObjectState.Unchanged)
                Save(request, request.ObjectState);
        }

        #region Newegg feeds

        public void LogNeweggFeed(int salesChannelId, string feedType, string localFileName, DateTime submitDate, string requestId, string requestStatus, int recordCount, int userId)
        {
            // Newegg's request id goes into the FeedId column and requestStatus into
            // FeedProcessingStatus. RequestDate and the processed counts are left for the update
            // methods.
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO NeweggFeed (SalesChannelId, FeedId, FeedType, LocalFileName, SubmitDate, FeedProcessingStatus, RecordCount, CreateUser) " +
                "VALUES (@salesChannelId, @requestId, @feedType, @localFileName, @submitDate, @status, @recordCount, @userId)",
                new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@requestId", requestId), new MySqlParameter("@feedType", feedType),
                new MySqlParameter("@localFileName", localFileName), new MySqlParameter("@submitDate", submitDate), new MySqlParameter("@status", requestStatus),
                new MySqlParameter("@recordCount", recordCount), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// The sales channel's feeds that Newegg has not finished (nor failed).
        /// </summary>
        public List<NeweggFeed> GetNeweggFeedsForStatusUpdates(int salesChannelId)
        {
            // The match is on exact strings, so only "FINISHED" and "FAILED" drop a feed. Results
            // are ordered by id, oldest logged first.
            return Context.NeweggFeeds.Where(f => f.SalesChannelId == salesChannelId && f.FeedProcessingStatus != "FINISHED" && f.FeedProcessingStatus != "FAILED")
                .OrderBy(f => f.NeweggFeedId).ToList();
        }

        public void UpdateNeweggFeedStatus(int neweggFeedId, string status, DateTime requestDate, int userId)
        {
            // RequestDate is set only here, on each status update, not when the feed is logged.
            Context.Database.ExecuteSqlCommand(
                "UPDATE NeweggFeed SET FeedProcessingStatus = @status, RequestDate = @requestDate, ModifyDate = NOW(), ModifyUser = @userId WHERE NeweggFeedId = @id",
                new MySqlParameter("@status", status), new MySqlParameter("@requestDate", requestDate), new MySqlParameter("@userId", userId), new MySqlParameter("@id", neweggFeedId));
        }

        public void UpdateNeweggFeedProcessingResult(int neweggFeedId, int processedCount, int successCount, int withErrorCount, int userId)
        {
            // The three counts are written as given; nothing checks that success plus with-error
            // adds up to processed.
            Context.Database.ExecuteSqlCommand(
                "UPDATE NeweggFeed SET ProcessedCount = @processed, SuccessCount = @success, WithErrorCount = @withError, ModifyDate = NOW(), ModifyUser = @userId WHERE NeweggFeedId = @id",
                new MySqlParameter("@processed", processedCount), new MySqlParameter("@success", successCount), new MySqlParameter("@withError", withErrorCount),
                new MySqlParameter("@userId", userId), new MySqlParameter("@id", neweggFeedId));
        }

        /// <summary>
        /// Records the marketplace's name for the manufacturer of the listing of the seller SKU.
        /// </summary>
        public void UpdateMarketplaceListingMfgName(int marketplaceId, string sellerSku, string mfgName, int userId)
        {
            // The mfgName argument is stored as Brand and the catalog's MfgName as MfgName, one
            // row per distinct catalog name among listings with this seller SKU on the
            // marketplace's channels. INSERT IGNORE skips rows whose key already exists. Nothing
            // is inserted when no listing matches or its manufacturer is null.
            Context.Database.ExecuteSqlCommand(
                "INSERT IGNORE INTO MarketplaceMfgNameReference (MarketplaceId, Brand, MfgName) SELECT DISTINCT @marketplaceId, @mfgName, p.MfgName FROM ProductListingSalesChannel c " +
                "JOIN SalesChannel sc ON sc.SalesChannelId = c.SalesChannelId AND sc.MarketplaceId = @marketplaceId JOIN ProductListing pl ON pl.ProductListingId = c.ProductListingId " +
                "JOIN Product p ON p.ProductId = pl.ProductId WHERE c.SellerSku = @sku AND p.MfgName IS NOT NULL",
                new MySqlParameter("@marketplaceId", marketplaceId), new MySqlParameter("@mfgName", mfgName), new MySqlParameter("@sku", sellerSku));
        }

        #endregion
    }
}
