/*
 * Row types for the new vendor product queries. The base class carries a vendor's product id, SKU,
 * manufacturer name and part number, description and UPC. Each per-vendor subclass declares
 * nothing of its own, so they differ only by type name and all can be read through the base type.
 */
namespace VaultDbModel
{
    /// <summary>
    /// A vendor's product that is not in the catalog yet (VendorFeedRepository.GetNewVendorProducts).
    /// </summary>
    public class spGetNewVendorProducts_Result
    {
        public int VendorProductId { get; set; }
        public string VendorSku { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Upc is a string, so leading zeros and non-numeric codes are kept as given.
        /// </summary>
        public string Upc { get; set; }
    }

    // the same rows, one vendor's (VendorFeedRepository.GetNewXxxProducts)
    public class spGetNewAcdToysProducts_Result : spGetNewVendorProducts_Result { }
    /// <summary>
    /// Like the others in this group, this class has an empty body, so code written against
    /// spGetNewVendorProducts_Result handles it unchanged.
    /// </summary>
    public class spGetNewArbitechProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewAsiProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewBlueStarProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewDAndHProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewDouglasStewartProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewEssendantProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewIngramMicroProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewScanSourceProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewSPRichardsProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewSunriseProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewSuppliesNetworkProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewSynnexProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewTechDataProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewWynitProducts_Result : spGetNewVendorProducts_Result { }
    public class spGetNewNewWaveProducts_Result : spGetNewVendorProducts_Result { }
}
