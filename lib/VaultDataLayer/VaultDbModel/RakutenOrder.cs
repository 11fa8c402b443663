/*
 * Maps Rakuten orders and their lines to the RakutenOrder and RakutenOrderLine tables, each keyed
 * by an int, with the marketplace receipt id kept as a separate string. The other two classes are
 * plain row shapes. One pairs a listing with its product data; the other gives a shipped line with
 * its package's tracking. Links and payment fields are nullable, so an order can be stored before
 * its internal order or payment is known.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A Rakuten order (receipt) of the order files, with its internal order and the payment the payments report gave.
    /// </summary>
    [Table("RakutenOrder")]
    public class RakutenOrder
    {
        /// <summary>
        /// An empty list lets lines be added to a new order without a null check.
        /// </summary>
        public RakutenOrder()
        {
            RakutenOrderLines = new List<RakutenOrderLine>();
        }

        [Key]
        public int RakutenOrderId { get; set; }
        /// <summary>
        /// ReceiptId is not the key, so finding an order by receipt means querying this column, and
        /// nothing in this class keeps it unique.
        /// </summary>
        public string ReceiptId { get; set; }
        public string MerchantShopperNumber { get; set; }
        public DateTime OrderDate { get; set; }
        public string BuyerEmail { get; set; }
        public string ShipToName { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToState { get; set; }
        public string ShipToZip { get; set; }
        public string ShippingMethodId { get; set; }
        public int? SalesChannelId { get; set; }
        public int? InternalOrderId { get; set; }
        public decimal? PaymentAmount { get; set; }
        public DateTime? PaymentDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        /// <summary>
        /// RakutenOrderLine.RakutenOrderId matches this entity's key name, which links each line to
        /// its order; virtual lets the framework load the lines on access.
        /// </summary>
        public virtual ICollection<RakutenOrderLine> RakutenOrderLines { get; set; }
    }

    [Table("RakutenOrderLine")]
    public class RakutenOrderLine
    {
        [Key]
        public int RakutenOrderLineId { get; set; }
        public int RakutenOrderId { get; set; }
        public string ReceiptItemId { get; set; }
        public string Sku { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Quantity, QtyShipped and QtyCancelled are separate counts, and no rule here keeps
        /// shipped plus cancelled within Quantity.
        /// </summary>
        public int Quantity { get; set; }
        public int QtyShipped { get; set; }
        public int QtyCancelled { get; set; }
        public decimal Price { get; set; }
        public decimal EstimatedEarnings { get; set; }
    }

    /// <summary>
    /// A listing of the Rakuten sales channel with its product, as the inventory and new-product files need it.
    /// </summary>
    public class spGetRakutenProductListings_Result
    {
        public int ProductListingId { get; set; }
        public int ProductListingSalesChannelId { get; set; }
        public string SellerSku { get; set; }
        public string MarketplaceSku { get; set; }
        public int? MarketplaceProductClassificationId { get; set; }
        public string ClassificationCode { get; set; }
        public DateTime? ModifyDate { get; set; }
        public DateTime? ListPriceModifyDate { get; set; }
        public DateTime? QuantityModifyDate { get; set; }
        /// <summary>
        /// ListPrice and Quantity are required, while Map, MapType and Msrp may be null.
        /// </summary>
        public decimal ListPrice { get; set; }
        public decimal? Map { get; set; }
        public int? MapType { get; set; }
        public decimal? Msrp { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// The Offer fields are ints, not bools, so each holds a number rather than a yes or no.
        /// </summary>
        public int OfferExpeditedShipping { get; set; }
        public int OfferTwoDayShipping { get; set; }
        public int OfferOneDayShipping { get; set; }
        public int OfferLocalDeliveryShippingRates { get; set; }
        public bool Active { get; set; }
        public int? ProductListingStatusReasonId { get; set; }
        public string ProductName { get; set; }
        public string Brand { get; set; }
        public string MfgPartNo { get; set; }
        public string Upc { get; set; }
        public decimal? ShipWeight { get; set; }
    }

    /// <summary>
    /// A shipped line of an unshipped Rakuten order, with its package's tracking in Rakuten's carrier terms.
    /// </summary>
    public class spGetRakutenOrderTrackingExportData_Result
    {
        public string ReceiptId { get; set; }
        public string ReceiptItemId { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// QtyShipped and PackageCount are long while Quantity is int, so a comparison widens
        /// Quantity, and assigning them to an int needs an explicit cast.
        /// </summary>
        public long QtyShipped { get; set; }
        public long PackageCount { get; set; }
        public DateTime? ShipDate { get; set; }
        public string MarketplaceCarrierCode { get; set; }
        public string TrackingNo { get; set; }
    }
}
