using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A Flxpoint sales channel's settings: in Debug, its orders are only checked.
    /// </summary>
    [Table("FlxpointFeedSetting")]
    public class FlxpointFeedSetting
    {
        [Key]
        public int FlxpointFeedSettingId { get; set; }
        public int? SalesChannelId { get; set; }
        public bool Debug { get; set; }
    }

    /// <summary>
    /// A listing's product as the Flxpoint product feed gives it, made from its Etilize content.
    /// </summary>
    [Table("FlxpointProduct")]
    public class FlxpointProduct
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ProductListingId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string MfgPartNo { get; set; }
        public string Upc { get; set; }
        public string Brand { get; set; }
        public string ProductType { get; set; }
        public double? ShipWeight { get; set; }
        public string ParentCategory { get; set; }
        public string ChildCategory { get; set; }
        public string ImageUrl { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
    }

    /// <summary>
    /// A listing of a Flxpoint sales channel without its Flxpoint product yet.
    /// </summary>
    public class spGetFlxpointNewProductListings_Result
    {
        public int? ProductListingId { get; set; }
        public int? EtilizeProductId { get; set; }
        public int? EtilizeCategoryId { get; set; }
        public int? ProductParentId { get; set; }
        public string MfgPartNo { get; set; }
        public string Upc { get; set; }
        public decimal? ShipWeight { get; set; }
        public string CategoryNavigationPath { get; set; }
        public string CategoryName { get; set; }
    }

    /// <summary>
    /// A row of the Flxpoint product and cost feed.
    /// </summary>
    public class spGetFlxpointProductCostFeed_Result
    {
        public string Sku { get; set; }
        public string Brand { get; set; }
        public string MfgPartNo { get; set; }
        public string ParentCategory { get; set; }
        public string ChildCategory { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Upc { get; set; }
        public double? ShipWeight { get; set; }
        public string ImageUrl { get; set; }
        public string ProductType { get; set; }
        public decimal? WholesaleCost { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? Map { get; set; }
        public int Quantity { get; set; }
        public int Archived { get; set; }
    }

    /// <summary>
    /// A catalog product of a product parent, with its shipping weight.
    /// </summary>
    public class vwProduct
    {
        public int ProductId { get; set; }
        public int? ProductParentId { get; set; }
        public decimal? ShipWeight { get; set; }
    }

    /// <summary>
    /// Etilize's content of a product: an attribute under its header, a description of a type ("Basic", "Detailed"),
    /// a feature.
    /// </summary>
    public class vEtilizeProductAttribute
    {
        public int headerid { get; set; }
        public string headername { get; set; }
        public int headerdisplayorder { get; set; }
        public string attributename { get; set; }
        public int attributedisplayorder { get; set; }
        public string displayvalue { get; set; }
    }

    public class vEtilizeProductDescription
    {
        public string typedescription { get; set; }
        public string description { get; set; }
    }

    public class vEtilizeProductFeature
    {
        public string text { get; set; }
    }
}
