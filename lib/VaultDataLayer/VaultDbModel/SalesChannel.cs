using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A storefront of a marketplace that the company sells through.
    /// </summary>
    [Table("SalesChannel")]
    public class SalesChannel
    {
        [Key]
        public int SalesChannelId { get; set; }
        public string Name { get; set; }
        public int? MarketplaceId { get; set; }
        public bool Active { get; set; }
        public bool ChannelAdvisor { get; set; }
    }

    /// <summary>
    /// Why a product listing is not listed.
    /// </summary>
    [Table("ProductListingStatusReason")]
    public class ProductListingStatusReason
    {
        [Key]
        public int ProductListingStatusReasonId { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A price or stock change that Walmart's item report shows Walmart lacks (MarketplaceRepository.GetWalmartItemReportUpdates).
    /// </summary>
    public class spGetWalmartItemReportUpdates_Result
    {
        public string UpdateType { get; set; }
        public int ProductListingId { get; set; }
        public decimal ListPrice { get; set; }
        public decimal? Map { get; set; }
        public decimal? Msrp { get; set; }
        public int Quantity { get; set; }
        public string PublishStatus { get; set; }
        public string StatusChangeReason { get; set; }
    }

    /// <summary>
    /// A listing of an Amazon sales channel as its inventory file gives it (SalesChannelRespository.GetAmazonInventoryExportData).
    /// </summary>
    public class spGetAmazonInventoryExportData_Result
    {
        public string Sku { get; set; }
        public decimal ListPrice { get; set; }
        public int Quantity { get; set; }
    }
}
