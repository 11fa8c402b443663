/*
 * Looks up a marketplace's carrier cross-reference for a vendor carrier code, returning the first
 * match or null when none exists.
 */
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class MarketplaceCarrierXrefRepository : RepositoryBase
    {
        public MarketplaceCarrierXref FindByMarketplaceIdAndVendorCarrierCode(int marketplaceId, string vendorCarrierCode)
        {
            return Context.MarketplaceCarrierXrefs.FirstOrDefault(x => x.MarketplaceId == marketplaceId && x.VendorCarrierCode == vendorCarrierCode);
        }
    }
}
