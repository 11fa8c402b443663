using System.Collections.Generic;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class MarketplaceRepository : RepositoryBase
    {
        public List<vMarketplaceVendorCarrierXref> FindvMarketplaceVendorCarrierXrefs(string marketplaceName, int vendorId, string vendorCarrierCode)
        {
            return Context.vMarketplaceVendorCarrierXrefs.Where(x => x.MarketplaceName == marketplaceName && x.VendorId == vendorId && x.VendorCarrierCode == vendorCarrierCode).ToList();
        }
    }
}
