/*
 * Exposes the CNET documents as a query for callers to filter and run.
 */
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class CnetDocumentRepository : RepositoryBase
    {
        public IQueryable<CnetDocument> All
        {
            get { return Context.CnetDocuments; }
        }
    }
}
