/*
 * Maps one row of the spGetRakutenProductListings result into a read-only listing and records
 * whether it has the details a new-product file needs.
 */
using System;
using VaultDbModel;

namespace Calvino.IntegrationLibrary.Rakuten
{
    /// <summary>
    /// A listing as Rakuten's new-product file gives it. It is not Initialized when a detail Rakuten requires is
    /// missing: the UPC, the title, the manufacturer, the Rakuten category or a price.
    /// </summary>
    public class RakutenListing
    {
        public bool Initialized { get; private set; }
        public int ProductListingId { get; private set; }
        public string UpcCode { get; private set; }
        public string Manufacturer { get; private set; }
        public string ManufacturerPartNumber { get; private set; }
        public string SellerSku { get; private set; }
        public string ProductTitle { get; private set; }
        public string Description { get; private set; }
        public string MainImageUrl { get; private set; }
        public decimal? ShippingWeight { get; private set; }
        public decimal ListPrice { get; private set; }
        public decimal? Msrp { get; private set; }
        public string RakutenCategoryCode { get; private set; }

        public RakutenListing(spGetRakutenProductListings_Result listing, int userId, DateTime runDate)
        {
            ProductListingId = listing.ProductListingId;
            UpcCode = listing.Upc;
            Manufacturer = listing.Brand;
            ManufacturerPartNumber = listing.MfgPartNo;
            SellerSku = listing.SellerSku;
            ProductTitle = listing.ProductName;
            // Description repeats the product name.
            Description = listing.ProductName;
            ShippingWeight = listing.ShipWeight;
            ListPrice = listing.ListPrice;
            Msrp = listing.Msrp;
            RakutenCategoryCode = listing.ClassificationCode;
            // Each required text must be non-null and non-empty, though a single space still
            // counts, and the price must be strictly positive. A row with a list price of 0 or no
            // Brand leaves Initialized false, but the properties are still filled, so the caller
            // can see what was missing.
            Initialized = !string.IsNullOrEmpty(UpcCode) && !string.IsNullOrEmpty(ProductTitle) && !string.IsNullOrEmpty(Manufacturer)
                          && !string.IsNullOrEmpty(RakutenCategoryCode) && ListPrice > 0;
        }
    }
}
