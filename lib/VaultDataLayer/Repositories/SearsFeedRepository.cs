/*
 * Records marketplace feed submissions and what came back for them. LogSearsFeed adds the feed
 * row. That row's SearsFeedId then keys the status and summary updates, which load the row with
 * Find and save at once. InsertFeedError adds one report row per error or warning with raw SQL, so
 * it needs no SaveChanges.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class SearsFeedRepository : RepositoryBase
    {
        public IQueryable<SearsFeed> All
        {
            get { return Context.SearsFeeds; }
        }

        public void LogSearsFeed(string feedType, string documentId, string status, DateTime runDate, int userId)
        {
            // Submission and modify dates both take runDate, so a fresh row shows no change since
            // it was submitted.
            Context.SearsFeeds.Add(new SearsFeed { FeedType = feedType, DocumentId = documentId, Status = status, SubmissionDate = runDate, ModifyDate = runDate, ModifyUser = userId });
            Context.SaveChanges();
        }

        public SearsFeed FindByDocumentId(string documentId)
        {
            // Returns null when no feed has the document id.
            return Context.SearsFeeds.FirstOrDefault(f => f.DocumentId == documentId);
        }

        /// <summary>
        /// The feed's status and the counts of its processing report.
        /// </summary>
        public void UpdateFeedSummary(int searsFeedId, string status, int recordCount, int warningCount, int errorCount, int acceptedCount, int userId)
        {
            // Find checks the context's tracked entities before querying. An unknown id yields
            // null, and the next line then throws NullReferenceException.
            SearsFeed feed = Context.SearsFeeds.Find(searsFeedId);
            feed.Status = status;
            feed.RecordCount = recordCount;
            feed.RecordWarningCount = warningCount;
            feed.RecordErrorCount = errorCount;
            feed.RecordAcceptedCount = acceptedCount;
            feed.ModifyDate = DateTime.Now;
            feed.ModifyUser = userId;
            Context.SaveChanges();
        }

        public void UpdateStatus(int searsFeedId, string status, int userId)
        {
            SearsFeed feed = Context.SearsFeeds.Find(searsFeedId);
            feed.Status = status;
            feed.ModifyDate = DateTime.Now;
            feed.ModifyUser = userId;
            Context.SaveChanges();
        }

        /// <summary>
        /// An error or warning of the feed's processing report, with the product listing it names, if any.
        /// </summary>
        public void InsertFeedError(int searsFeedId, string recordId, int? productListingId, string errorType, string message, int userId)
        {
            // The object cast lets ?? mix int? and DBNull, so a missing listing id is stored as
            // SQL NULL. CreateDate comes from the database clock.
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO SearsFeedError (SearsFeedId, RecordId, ProductListingId, ErrorType, Message, CreateDate, CreateUser) VALUES (@feedId, @recordId, @productListingId, @type, @message, NOW(), @userId)",
                new MySqlParameter("@feedId", searsFeedId), new MySqlParameter("@recordId", recordId), new MySqlParameter("@productListingId", (object)productListingId ?? DBNull.Value),
                new MySqlParameter("@type", errorType), new MySqlParameter("@message", message), new MySqlParameter("@userId", userId));
        }
    }
}
