/*
 * Reads vendor accounts: the whole queryable set, one account by its key, and a vendor's account
 * that is both active and XML.
 */
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class VendorAccountRepository : RepositoryBase
    {
        public IQueryable<VendorAccount> All
        {
            get { return Context.VendorAccounts; }
        }

        public VendorAccount FindById(int vendorAccountId)
        {
            return Context.VendorAccounts.Find(vendorAccountId);
        }

        /// <summary>
        /// The vendor's active account that orders by file.
        /// </summary>
        public VendorAccount FindActiveXmlAccountByVendorId(int vendorId)
        {
            // No order is given, so with several matching accounts which one comes back is not
            // fixed; with none the result is null.
            return Context.VendorAccounts.FirstOrDefault(a => a.VendorId == vendorId && a.Active && a.IsXml);
        }
    }
}
