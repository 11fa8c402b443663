using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A feed sent to Walmart (DocumentId: Walmart's feed id) and its status as Walmart last gave it.
    /// </summary>
    [Table("WalmartFeed")]
    public class WalmartFeed
    {
        [Key]
        public int WalmartFeedId { get; set; }
        public string FeedType { get; set; }
        public string DocumentId { get; set; }
        public string Status { get; set; }
        public DateTime SubmissionDate { get; set; }
        public int? ItemsReceived { get; set; }
        public int? ItemsProcessing { get; set; }
        public int? ItemsFailed { get; set; }
        public int? ItemsSucceeded { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }
    }

    /// <summary>
    /// An item of a Walmart feed that Walmart did not take.
    /// </summary>
    [Table("WalmartFeedError")]
    public class WalmartFeedError
    {
        [Key]
        public int WalmartFeedErrorId { get; set; }
        public int WalmartFeedId { get; set; }
        public string Sku { get; set; }
        public string ErrorType { get; set; }
        public string Code { get; set; }
        public string Field { get; set; }
        public string Description { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// A product listing as a sales channel lists it: its price and quantity there.
    /// </summary>
    [Table("ProductListingSalesChannel")]
    public class ProductListingSalesChannel
    {
        [Key]
        public int ProductListingSalesChannelId { get; set; }
        public int ProductListingId { get; set; }
        public int SalesChannelId { get; set; }
        public decimal ListPrice { get; set; }
        public decimal? Map { get; set; }
        public decimal? Msrp { get; set; }
        public int Quantity { get; set; }
    }
}
