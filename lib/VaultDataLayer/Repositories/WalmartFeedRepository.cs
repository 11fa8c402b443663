/*
 * Keeps the log of feeds sent to Walmart and the per-item errors reported for them, updates a feed
 * with the status and counts Walmart reports, and mails an error count for a run. Feeds of a run
 * are found by CreateDate at or after runDate, which LogWalmartFeed sets from its own runDate, so
 * the mail relies on the same runDate being passed to both. Errors are tied to a feed by
 * WalmartFeedId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class WalmartFeedRepository : RepositoryBase
    {
        public IQueryable<WalmartFeed> All
        {
            get { return Context.WalmartFeeds; }
        }

        /// <summary>
        /// Gives the feed Walmart's status and item counts; a count that is null stays as it was.
        /// </summary>
        public void UpdateFeedSummary(int walmartFeedId, string status, string itemsReceived, string itemsProcessing, string itemsFailed, string itemsSucceeded, int userId)
        {
            // Single throws when no feed, or more than one, has the id.
            WalmartFeed feed = Context.WalmartFeeds.Single(f => f.WalmartFeedId == walmartFeedId);
            feed.Status = status;
            // Counts arrive as text: "3" sets 3, null keeps the old value, and text that is not a
            // number, such as "", makes int.Parse throw before anything is saved.
            feed.ItemsReceived = itemsReceived == null ? feed.ItemsReceived : int.Parse(itemsReceived);
            feed.ItemsProcessing = itemsProcessing == null ? feed.ItemsProcessing : int.Parse(itemsProcessing);
            feed.ItemsFailed = itemsFailed == null ? feed.ItemsFailed : int.Parse(itemsFailed);
            feed.ItemsSucceeded = itemsSucceeded == null ? feed.ItemsSucceeded : int.Parse(itemsSucceeded);
            feed.ModifyDate = DateTime.Now;
            feed.ModifyUser = userId;
            Context.SaveChanges();
        }

        /// <summary>
        /// Records a feed sent (or failed) in the run; returns its WalmartFeedId.
        /// </summary>
        public int? LogWalmartFeed(string feedType, string documentId, string localFileName, string status, DateTime runDate, int userId)
        {
            var feed = new WalmartFeed { FeedType = feedType, DocumentId = documentId, LocalFileName = localFileName, Status = status, SubmissionDate = runDate, CreateDate = runDate, ModifyUser = userId };
            Save(feed, ObjectState.Added);
            // The id is read back after Save, so it holds the database key only once Save has
            // written the row.
            return feed.WalmartFeedId;
        }

        /// <summary>
        /// Queues a mail with the number of item errors of the feeds of the run, when there are any.
        /// </summary>
        public void SendEmailWithErrorCount(DateTime runDate, int userId, string fromAddress, string toAddresses)
        {
            // Counts the errors of every feed created at or after runDate, so feeds of later runs
            // are included too; no mail is queued when the count is zero.
            int errors = Context.WalmartFeedErrors.Count(e => Context.WalmartFeeds.Any(f => f.WalmartFeedId == e.WalmartFeedId && f.CreateDate >= runDate));
            if (errors > 0)
                using (var emails = new EmailRepository())
                    emails.SendEmail("WalmartFeedErrors", fromAddress, toAddresses, null, "Walmart feed errors: " + errors,
                        errors + " items of the Walmart feeds sent at " + runDate + " have errors.", userId);
        }

        public void InsertFeedError(int walmartFeedId, string sku, string errorType, string code, string field, string description)
        {
            // CreateDate is the application's local time.
            Save(new WalmartFeedError { WalmartFeedId = walmartFeedId, Sku = sku, ErrorType = errorType, Code = code, Field = field, Description = description, CreateDate = DateTime.Now }, ObjectState.Added);
        }

        public IEnumerable<WalmartFeedError> FindWalmartFeedErrorsForFeedId(int walmartFeedId)
        {
            return Context.WalmartFeedErrors.Where(e => e.WalmartFeedId == walmartFeedId).ToList();
        }
    }
}
