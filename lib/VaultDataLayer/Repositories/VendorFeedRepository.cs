using System;
using MySql.Data.MySqlClient;

namespace VaultDataLayer.Repositories
{
    public class VendorFeedRepository : RepositoryBase
    {
        /// <summary>
        /// Zeroes the vendor's stock that this run's feed did not refresh.
        /// </summary>
        public int? ClearPreviosVendorInventory(int vendorId, DateTime runDate)
        {
            return Context.Database.ExecuteSqlCommand(
                "UPDATE VendorProduct SET QtyAvailable = 0 WHERE VendorId = @vendorId AND QtyAvailable <> 0 AND (InventoryDate IS NULL OR InventoryDate < @runDate)",
                new MySqlParameter("@vendorId", vendorId), new MySqlParameter("@runDate", runDate));
        }
    }
}
