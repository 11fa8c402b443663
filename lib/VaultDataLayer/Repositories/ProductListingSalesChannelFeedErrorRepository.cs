using System;
using System.Linq;
using MySql.Data.MySqlClient;

namespace VaultDataLayer.Repositories
{
    public class ProductListingSalesChannelFeedErrorRepository : RepositoryBase
    {
        /// <summary>
        /// Queues a mail with the number of listing errors the sales channel reported since the run began, when there are any.
        /// </summary>
        public void SendEmailWithErrorCount(string taskName, int salesChannelId, DateTime runDate, int userId, string fromAddress, string toAddresses)
        {
            long errors = Context.Database.SqlQuery<long>(
                "SELECT COUNT(*) FROM ProductListingSalesChannelFeedError WHERE SalesChannelId = @salesChannelId AND CreateDate >= @runDate",
                new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@runDate", runDate)).Single();
            if (errors > 0)
                using (var emails = new EmailRepository())
                    emails.SendEmail("ListingFeedErrors", fromAddress, toAddresses, null, taskName + " listing errors: " + errors,
                        errors + " listings of sales channel " + salesChannelId + " have errors since " + runDate + ".", userId);
        }
    }
}
