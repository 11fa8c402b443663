/*
 * Entities for Walmart feed submissions and their rejected items, and for product listings per
 * sales channel with the marketplace category codes they use. The file also holds a read shape
 * that joins a channel listing with its product details. WalmartFeedError rows point to their feed
 * only by WalmartFeedId. ProductListing holds its ProductListingSalesChannel rows through
 * ProductListingId, and each channel row links to its SalesChannel, ProductListing and status
 * reason. ObjectState on the listing classes stays in memory only.
 */
using System;
using System.Collections.Generic;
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
        public string LocalFileName { get; set; }
        public string Status { get; set; }
        public DateTime SubmissionDate { get; set; }
        /// <summary>
        /// The item counts are nullable, so a feed row can be saved before any counts are known. A
        /// null ItemsReceived is not the same as 0.
        /// </summary>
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
        /// <summary>
        /// Linked to its feed by value only, since no navigation property is declared.
        /// </summary>
        public int WalmartFeedId { get; set; }
        public string Sku { get; set; }
        public string ErrorType { get; set; }
        public string Code { get; set; }
        public string Field { get; set; }
        public string Description { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// A product listing as a sales channel lists it: its price, stock and state there, and when each last changed.
    /// </summary>
    [Table("ProductListingSalesChannel")]
    public class ProductListingSalesChannel
    {
        [Key]
        public int ProductListingSalesChannelId { get; set; }
        public int ProductListingId { get; set; }
        public int SalesChannelId { get; set; }
        /// <summary>
        /// SourceProductId here is a column of its own, while ProductListing.SourceProductId is
        /// stored in a column named ProductId.
        /// </summary>
        public int? SourceProductId { get; set; }
        public string SellerSku { get; set; }
        public string MarketplaceClassificationCode { get; set; }
        public decimal ListPrice { get; set; }
        /// <summary>
        /// ListPrice is required, while Map and Msrp may be null.
        /// </summary>
        public decimal? Map { get; set; }
        public decimal? Msrp { get; set; }
        public int Quantity { get; set; }
        public decimal? UnitCost { get; set; }
        public DateTime? ListPriceModifyDate { get; set; }
        public DateTime? QuantityModifyDate { get; set; }
        public DateTime? ProductModifyDate { get; set; }
        public bool Active { get; set; }
        public bool ManualListing { get; set; }
        public bool AllowBackOrders { get; set; }
        /// <summary>
        /// ProductListingStatusId has no navigation property, so reading the ProductListingStatus
        /// description needs a lookup by value.
        /// </summary>
        public int? ProductListingStatusId { get; set; }
        public DateTime? StatusModifyDate { get; set; }
        public DateTime? CreateDate { get; set; }
        public int? CreateUser { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }
        public int? ProductListingStatusReasonId { get; set; }
        public string MarketplaceSku { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }

        /// <summary>
        /// No ForeignKey attribute names these keys, so the pairing with SalesChannelId and
        /// ProductListingId rests on matching names.
        /// </summary>
        public virtual SalesChannel SalesChannel { get; set; }
        public virtual ProductListing ProductListing { get; set; }
        /// <summary>
        /// Points at MarketplaceProductClassification by value only, since no navigation property
        /// is declared.
        /// </summary>
        public int? MarketplaceProductClassificationId { get; set; }
        /// <summary>
        /// ForeignKey names the key because the property's name alone is not matched to it here.
        /// </summary>
        [ForeignKey("ProductListingStatusReasonId")]
        public virtual ProductListingStatusReason ProductListingStatusReason { get; set; }
    }

    /// <summary>
    /// A product the company lists on its sales channels, at its price.
    /// </summary>
    [Table("ProductListing")]
    public class ProductListing
    {
        [Key]
        public int ProductListingId { get; set; }
        public int? ProductParentId { get; set; }
        /// <summary>
        /// The code name is SourceProductId, but the column read and written is ProductId, so raw
        /// SQL must use ProductId.
        /// </summary>
        [Column("ProductId")]
        public int? SourceProductId { get; set; }
        public int? EtilizeProductId { get; set; }
        /// <summary>
        /// Matches MarketplaceProductClassification.EtilizeCategoryId when looking up a
        /// marketplace's category code.
        /// </summary>
        public int? EtilizeCategoryId { get; set; }
        public int? ProductListingStatusId { get; set; }
        public string MfgPartNo { get; set; }
        public DateTime? StatusModifyDate { get; set; }
        public DateTime? CreateDate { get; set; }
        public int? CreateUser { get; set; }
        /// <summary>
        /// ModifyDate is required while CreateDate is nullable, so an unset ModifyDate saves as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }

        /// <summary>
        /// Not filled by a constructor, so it is null on a new instance until assigned or loaded.
        /// </summary>
        public virtual ICollection<ProductListingSalesChannel> ProductListingSalesChannels { get; set; }
    }

    [Table("ProductListingStatus")]
    public class ProductListingStatus
    {
        [Key]
        public int ProductListingStatusId { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// A marketplace's category, for the Etilize category of a product.
    /// </summary>
    [Table("MarketplaceProductClassification")]
    public class MarketplaceProductClassification
    {
        [Key]
        public int MarketplaceProductClassificationId { get; set; }
        public int MarketplaceId { get; set; }
        /// <summary>
        /// A code is found by MarketplaceId plus EtilizeCategoryId. Nothing here makes that pair
        /// unique, so a query may return several codes.
        /// </summary>
        public int EtilizeCategoryId { get; set; }
        public string ClassificationCode { get; set; }
    }

    /// <summary>
    /// A listing of the Walmart task's sales channel (SalesChannelRespository.GetWalmartProductListings).
    /// </summary>
    public class spGetWalmartProductListings_Result
    {
        /// <summary>
        /// Where fields overlap with ProductListingSalesChannel they share its names and types.
        /// Product name, brand, part number, UPC and ClassificationCode come in beside them.
        /// </summary>
        public int ProductListingId { get; set; }
        public int ProductListingSalesChannelId { get; set; }
        public string MarketplaceSku { get; set; }
        public decimal ListPrice { get; set; }
        public decimal? Map { get; set; }
        public decimal? Msrp { get; set; }
        public int Quantity { get; set; }
        public DateTime? ListPriceModifyDate { get; set; }
        public DateTime? QuantityModifyDate { get; set; }
        public DateTime? ProductModifyDate { get; set; }
        public bool Active { get; set; }
        public int? ProductListingStatusReasonId { get; set; }
        public string ProductName { get; set; }
        public string Brand { get; set; }
        public string MfgPartNo { get; set; }
        public string Upc { get; set; }
        public string ClassificationCode { get; set; }
    }
}
