/*
 * Maps a Newegg order and its lines to the NeweggOrder and NeweggOrderLine tables, with each line
 * joined to its order through the string NeweggOrderId. It also defines a plain row shape for
 * tracking shipped order items. The order's key is the marketplace's own order number, which the
 * caller supplies, while line keys are ints. Both entities carry an unmapped ObjectState that
 * holds an in-memory change kind and is never saved to a column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A Newegg order (NeweggOrderId: Newegg's order number) as the order API gives it.
    /// </summary>
    [Table("NeweggOrder")]
    public class NeweggOrder
    {
        /// <summary>
        /// Starting with an empty list lets a new order gain lines through Add without a null
        /// check.
        /// </summary>
        public NeweggOrder()
        {
            NeweggOrderLines = new List<NeweggOrderLine>();
        }

        /// <summary>
        /// DatabaseGeneratedOption.None means the database assigns no value, so NeweggOrderId must
        /// be set before insert, and inserting the same id twice collides on the key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string NeweggOrderId { get; set; }
        public string SellerId { get; set; }
        public int? NeweggInvoiceNo { get; set; }
        public string OrderDownloaded { get; set; }
        public DateTime OrderDate { get; set; }
        public int OrderStatus { get; set; }
        public string OrderStatusDescription { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public string CustomerEmailAddress { get; set; }
        public string ShipToAddressLine1 { get; set; }
        public string ShipToAddressLine2 { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToState { get; set; }
        public string ShipToZipCode { get; set; }
        public string ShipToCountry { get; set; }
        public string ShipService { get; set; }
        public string ShipToFirstName { get; set; }
        public string ShipToLastName { get; set; }
        public string ShipToCompany { get; set; }
        /// <summary>
        /// These amounts are stored as given; nothing here derives OrderTotalAmount from the item,
        /// shipping, discount and refund amounts.
        /// </summary>
        public decimal OrderItemAmount { get; set; }
        public decimal ShippingAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal RefundAmount { get; set; }
        public decimal OrderTotalAmount { get; set; }
        public int OrderQty { get; set; }
        public string IsAutoVoid { get; set; }
        /// <summary>
        /// SalesChannel and SalesChannelId are two separate int columns, and setting one does not
        /// set the other.
        /// </summary>
        public int SalesChannel { get; set; }
        public int FulfillmentOption { get; set; }
        public int SalesChannelId { get; set; }
        /// <summary>
        /// InternalOrderId is nullable, so an order can be stored before it has an internal order
        /// id.
        /// </summary>
        public int? InternalOrderId { get; set; }
        public bool LockedForAutomatedProcessing { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public ICollection<NeweggOrderLine> NeweggOrderLines { get; set; }

        /// <summary>
        /// NotMapped keeps ObjectState out of the table, so its value lasts only as long as this
        /// object.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// An item of a Newegg order (NeweggOrderId: Newegg's order number).
    /// </summary>
    [Table("NeweggOrderLine")]
    public class NeweggOrderLine
    {
        [Key]
        public int NeweggOrderLineId { get; set; }
        /// <summary>
        /// This string matches the parent's caller-set key, and that match is what links the line
        /// to its order.
        /// </summary>
        public string NeweggOrderId { get; set; }
        public string SellerPartNo { get; set; }
        public string NeweggItemNo { get; set; }
        public string MfgPartNo { get; set; }
        public string UpcCode { get; set; }
        public string Description { get; set; }
        public int OrderedQty { get; set; }
        public int ShippedQty { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal ExtendUnitPrice { get; set; }
        public decimal UnitShippingCharge { get; set; }
        public decimal ExtendShippingCharge { get; set; }
        public int Status { get; set; }
        public string StatusDescription { get; set; }
        public decimal EstimatedEarnings { get; set; }
        /// <summary>
        /// Unlike the order's dates, the line's dates are nullable, so a line may be saved without
        /// them.
        /// </summary>
        public DateTime? CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// The packages shipped for a Newegg order, an item a row, whose tracking Newegg has not been sent.
    /// </summary>
    public class spGetNeweggOrderTrackingExportData_Result
    {
        public string NeweggOrderId { get; set; }
        public string TrackingNo { get; set; }
        public string ShipCarrier { get; set; }
        public string ShipService { get; set; }
        public DateTime? ShipDate { get; set; }
        public string NeweggItemNo { get; set; }
        public string SellerPartNo { get; set; }
        /// <summary>
        /// QtyShipped is nullable, so a tracking row may lack a count; treat null apart from zero.
        /// </summary>
        public int? QtyShipped { get; set; }
    }
}
