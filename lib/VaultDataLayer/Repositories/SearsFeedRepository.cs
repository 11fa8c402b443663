using System;
using System.Linq;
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
            Context.SearsFeeds.Add(new SearsFeed { FeedType = feedType, DocumentId = documentId, Status = status, SubmissionDate = runDate, ModifyDate = runDate, ModifyUser = userId });
            Context.SaveChanges();
        }
    }
}
