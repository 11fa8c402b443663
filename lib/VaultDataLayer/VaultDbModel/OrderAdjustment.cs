using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A change to an order after its sale, such as a return: the marketplace's reference (RMA number), its return
    /// shipments and its items.
    /// </summary>
    [Table("OrderAdjustment")]
    public class OrderAdjustment
    {
        public OrderAdjustment()
        {
            OrderAdjustmentShipments = new List<OrderAdjustmentShipment>();
            OrderAdjustmentItems = new List<OrderAdjustmentItem>();
        }

        [Key]
        public int OrderAdjustmentId { get; set; }
        public int MarketplaceId { get; set; }
        public string MarketplaceOrderId { get; set; }
        public string MarketplaceReferenceId { get; set; }
        public int OrderId { get; set; }
        public int OrderAdjustmentTypeId { get; set; }
        public string Source { get; set; }
        public DateTime RequestedDate { get; set; }
        public string Status { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        public virtual ICollection<OrderAdjustmentShipment> OrderAdjustmentShipments { get; set; }
        public virtual ICollection<OrderAdjustmentItem> OrderAdjustmentItems { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// A shipment back to the company for an order adjustment (a return's carrier and tracking number).
    /// </summary>
    [Table("OrderAdjustmentShipment")]
    public class OrderAdjustmentShipment
    {
        [Key]
        public int OrderAdjustmentShipmentId { get; set; }
        public int OrderAdjustmentId { get; set; }
        public string ShippingCarrier { get; set; }
        public string TrackingNo { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        public virtual OrderAdjustment OrderAdjustment { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// An order line an adjustment concerns: the quantity returned, the reason, and the amount the marketplace adjusts.
    /// </summary>
    [Table("OrderAdjustmentItem")]
    public class OrderAdjustmentItem
    {
        [Key]
        public int OrderAdjustmentItemId { get; set; }
        public int OrderAdjustmentId { get; set; }
        public int OrderAdjustmentTypeId { get; set; }
        public string MarketplaceLineId { get; set; }
        public int? OrderLineId { get; set; }
        public int? ReturnQty { get; set; }
        public string MarketplaceReason { get; set; }
        public int? OrderAdjustmentReasonId { get; set; }
        public int? MarketplaceAdjustmentAmountId { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        [ForeignKey("MarketplaceAdjustmentAmountId")]
        public virtual OrderAdjustmentAmount MarketplaceAdjustmentAmount { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// The amounts of an adjustment item: item, shipping and their taxes.
    /// </summary>
    [Table("OrderAdjustmentAmount")]
    public class OrderAdjustmentAmount
    {
        [Key]
        public int OrderAdjustmentAmountId { get; set; }
        public double ItemAmount { get; set; }
        public double ShippingAmount { get; set; }
        public double ItemTaxAmount { get; set; }
        public double ShippingTaxAmount { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// A marketplace's reason for an adjustment of a type, as the marketplace words it.
    /// </summary>
    [Table("OrderAdjustmentReason")]
    public class OrderAdjustmentReason
    {
        [Key]
        public int OrderAdjustmentReasonId { get; set; }
        public int MarketplaceId { get; set; }
        public int OrderAdjustmentTypeId { get; set; }
        public string MarketplaceReason { get; set; }
    }

    [Table("OrderAdjustmentType")]
    public class OrderAdjustmentType
    {
        [Key]
        public int OrderAdjustmentTypeId { get; set; }
        public string Description { get; set; }
    }
}
