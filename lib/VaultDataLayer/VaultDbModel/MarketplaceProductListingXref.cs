using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    [Table("Marketplace")]
    public class Marketplace
    {
        [Key]
        public int MarketplaceId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A listing's match on a marketplace: its SKU there (Amazon: the ASIN), its listing id, and how sure the match is.
    /// </summary>
    [Table("MarketplaceProductListingXref")]
    public class MarketplaceProductListingXref
    {
        [Key]
        public int MarketplaceProductListingXrefId { get; set; }
        public string MarketplaceListingId { get; set; }
    }

    [Table("MarketplaceProductListingStatus")]
    public class MarketplaceProductListingStatus
    {
        [Key]
        public int MarketplaceProductListingStatusId { get; set; }
        public string StatusName { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// An issue that keeps a marketplace match from being verified.
    /// </summary>
    [Table("OverrideReason")]
    public class OverrideReason
    {
        [Key]
        public int OverrideReasonId { get; set; }
        public string OverrideIssue { get; set; }
    }

    [Table("vMarketplaceProductListingXref")]
    public class vMarketplaceProductListingXref
    {
        [Key]
        public int MarketplaceProductListingXrefId { get; set; }
        public int? ProductParentId { get; set; }
        public int MarketplaceId { get; set; }
        public string MarketplaceSku { get; set; }
        public string MarketplaceListingId { get; set; }
        public string StatusName { get; set; }
        public string SourceDescription { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// A listing on a sales channel with its marketplace match, if any.
    /// </summary>
    [Table("vProductListing")]
    public class vProductListing
    {
        [Key]
        public int ProductListingSalesChannelId { get; set; }
        public int? ProductParentId { get; set; }
        public int? SalesChannelId { get; set; }
        public string SellerSku { get; set; }
        public string MfgPartNo { get; set; }
        public int? SourceProductId { get; set; }
        public int? MarketplaceProductListingXrefId { get; set; }
        public string MarketplaceSku { get; set; }
        public string MarketplaceProductListingSource { get; set; }
        public string MarketplaceProductListingStatus { get; set; }
    }

    /// <summary>
    /// A listing of Amazon's all-listings report with its match as it is now (IntegrationRepository.GetAmazonListingUpdates).
    /// </summary>
    public class spGetAmazonListingUpdates_Result
    {
        public int? MarketplaceProductListingXrefId { get; set; }
        public int? ProductListingSalesChannelId { get; set; }
        public string CurrentStatus { get; set; }
        public int? CurrentStatusId { get; set; }
        public string CurrentOverrideIssue { get; set; }
        public int? CurrentOverrideReasonId { get; set; }
        public string CurrentExcludeReason { get; set; }
        public string CurrentItemCondition { get; set; }
        public string NewMarketplaceSku { get; set; }
        public string NewMarketplaceListingId { get; set; }
        public string SourceDescription { get; set; }
    }

    /// <summary>
    /// An Amazon SKU matched by several listings (MarketplaceProductListingRepository.GetAmazonDuplicateListings).
    /// </summary>
    public class spGetAmazonDuplicateListings_Result
    {
        public string MarketplaceSku { get; set; }
        public int? Count { get; set; }
        public int? Quantity { get; set; }
        public DateTime? OpenDate { get; set; }
        public int? ProductParentId { get; set; }
    }

    /// <summary>
    /// An Amazon order that has no internal order yet, and its items (SalesChannelRespository.GetNewAmazonRenewedOrders).
    /// </summary>
    public class spGetNewAmazonRenewedOrders_Result
    {
        public string AmazonOrderId { get; set; }
        public DateTime PurchaseDate { get; set; }
    }

    public class spGetNewAmazonRenewedOrderLines_Result
    {
        public string OrderItemId { get; set; }
        public string SellerSku { get; set; }
        public int QuantityOrdered { get; set; }
    }
}

namespace VaultDbModel
{
    /// <summary>
    /// A listing to look up on its marketplace by its UPC (MarketplaceRepository.GetMarketplaceListingsForSkuSearch).
    /// </summary>
    public class spGetMarketplaceListingsForSearch_Result
    {
        public int MarketplaceId { get; set; }
        public string MarketplaceName { get; set; }
        public string StatusName { get; set; }
        public int MarketplaceProductListingXrefId { get; set; }
        public int? ProductParentId { get; set; }
        public string ProductUpc { get; set; }
        public string ProductIdentifierValue { get; set; }
        public string MfgPartNo { get; set; }
        public string MfgPartNoStripped { get; set; }
        public string ProductMfgName { get; set; }
        public string SourceProductVendor { get; set; }
        public string UnitOfMeasure { get; set; }
    }

    /// <summary>
    /// A marketplace listing lacking an attribute (MarketplaceRepository.GetMarketplaceListingsNeedingAttributes).
    /// </summary>
    public class spGetMarketplaceListingsNeedingAttributes_Result
    {
        public int MarketplaceId { get; set; }
        public string MarketplaceName { get; set; }
        public string AttributeName { get; set; }
        public string MarketplaceSku { get; set; }
    }

    /// <summary>
    /// A manufacturer name a marketplace brand stands for (MarketplaceRepository.GetMarketplaceMfgNameReferences).
    /// </summary>
    [Table("MarketplaceMfgNameReference")]
    public class fnGetMarketplaceMfgNameReferences_Result
    {
        [Key, Column(Order = 0)]
        public int MarketplaceId { get; set; }
        [Key, Column(Order = 1)]
        public string Brand { get; set; }
        [Key, Column(Order = 2)]
        public string MfgName { get; set; }
    }
}
