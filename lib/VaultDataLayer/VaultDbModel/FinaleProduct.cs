using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    [Table("ProductParentAttribute")]
    public class ProductParentAttribute
    {
        [Key]
        public int ProductParentAttributeId { get; set; }
        public int ProductParentId { get; set; }
        public int ProductAttributeId { get; set; }
        public string DisplayValue { get; set; }
        public bool Active { get; set; }

        public virtual ProductAttribute ProductAttribute { get; set; }
    }

    [Table("ProductAttribute")]
    public class ProductAttribute
    {
        [Key]
        public int ProductAttributeId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A source of marketplace matches, as each marketplace knows it.
    /// </summary>
    public class MarketplaceProductListingSource
    {
        public int MarketplaceProductListingSourceId { get; set; }
        public int MarketplaceId { get; set; }
        public string SourceDescription { get; set; }
    }

    /// <summary>
    /// A product of the warehouse's feed that is not in the catalog yet, with the parent of its part number in stock condition.
    /// </summary>
    public class spGetNewCalvinoProducts_Result
    {
        public string VendorSku { get; set; }
        public int? VendorId { get; set; }
        public string Description { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string MfgPartNoStripped { get; set; }
        public string Upc { get; set; }
        public string Condition { get; set; }
        public string AmazonAsin { get; set; }
        public string AzSellerSku { get; set; }
        public decimal? Cost { get; set; }
        public int QtyAvailable { get; set; }
        public DateTime? CreateDate { get; set; }
        public int? ProductParentId { get; set; }
        public int? ProductUnitOfMeasureId { get; set; }
        public int? ProductIdentifierTypeId { get; set; }
        public int? LocaleId { get; set; }
    }

    /// <summary>
    /// A warehouse product whose product parent has no listing yet, for the sales channel it is listed on.
    /// </summary>
    public class spGetWarehouseProductsNeedingListings_Result
    {
        public string VendorSku { get; set; }
        public int ProductParentId { get; set; }
        public int ProductId { get; set; }
        public string MfgPartNo { get; set; }
        public int QtyAvailable { get; set; }
        public decimal? ListPriceCost { get; set; }
        public int? SalesChannelId { get; set; }
        public string SalesChannel { get; set; }
    }
}
