using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class MarketplaceReportRequestRepository : RepositoryBase
    {
        public IQueryable<MarketplaceReportRequest> All
        {
            get { return Context.MarketplaceReportRequests; }
        }

        /// <summary>
        /// Saves the request as its ObjectState says; an unchanged one is not written.
        /// </summary>
        public void InsertOrUpdate(MarketplaceReportRequest request)
        {
            if (request.ObjectState != ObjectState.Unchanged)
                Save(request, request.ObjectState);
        }
    }
}
