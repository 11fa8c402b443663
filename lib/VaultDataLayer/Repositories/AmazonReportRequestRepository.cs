using System;
using System.Collections.Generic;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class AmazonReportRequestRepository : RepositoryBase
    {
        /// <summary>
        /// The feeds Amazon has not finished (done or cancelled) yet.
        /// </summary>
        public IEnumerable<AmazonFeed> GetAmazonFeedsNotCompleted()
        {
            return Context.AmazonFeeds.Where(f => f.FeedProcessingStatus != "_DONE_" && f.FeedProcessingStatus != "_CANCELLED_").ToList();
        }

        /// <summary>
        /// Records a feed submitted to Amazon, for AmazonReportPickup to follow.
        /// </summary>
        public void LogAmazonFeed(string feedType, string localFileName, DateTime submittedDate, string feedSubmissionId, string feedProcessingStatus, int userId)
        {
            Save(new AmazonFeed { FeedType = feedType, LocalFileName = localFileName, SubmittedDate = submittedDate, FeedId = feedSubmissionId, FeedProcessingStatus = feedProcessingStatus, CreateDate = DateTime.Now, ModifyUser = userId },
                ObjectState.Added);
        }

        /// <summary>
        /// Records Amazon's status of the feed; errorMessage says so when no feed has the submission id.
        /// </summary>
        public void UpdateAmazonFeed(string feedType, string feedSubmissionId, string feedProcessingStatus, DateTime? submittedDate, DateTime? processedDate, int userId, ref string errorMessage)
        {
            AmazonFeed feed = Context.AmazonFeeds.FirstOrDefault(f => f.FeedId == feedSubmissionId);
            if (feed == null)
            {
                errorMessage = "No " + feedType + " feed has the submission id " + feedSubmissionId + ".";
                return;
            }
            feed.FeedProcessingStatus = feedProcessingStatus;
            feed.SubmittedDate = submittedDate;
            feed.ProcessedDate = processedDate;
            feed.ModifyDate = DateTime.Now;
            feed.ModifyUser = userId;
            Context.SaveChanges();
        }
    }
}
