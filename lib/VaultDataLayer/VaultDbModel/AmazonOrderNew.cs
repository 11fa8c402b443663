/*
 * Maps Amazon orders and their lines to the AmazonOrderNew and AmazonOrderLineNew tables for
 * Entity Framework. An order's lines link back through AmazonOrderNewId and load through the
 * virtual collection; InternalOrderId is nullable, so an order can be stored without an internal
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// An Amazon order as the MWS Orders API last gave it.
    /// </summary>
    [Table("AmazonOrderNew")]
    public class AmazonOrderNew
    {
        public AmazonOrderNew()
        {
            // Starting with an empty list lets lines be added to a new order before it is saved,
            // with no null check.
            AmazonOrderLines = new List<AmazonOrderLineNew>();
        }

        [Key]
        public int AmazonOrderNewId { get; set; }
        /// <summary>
        /// Amazon's own order identifier, kept apart from the table key AmazonOrderNewId.
        /// </summary>
        public string AmazonOrderId { get; set; }
        public DateTime PurchaseDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
        public string OrderStatus { get; set; }
        public string FulfillmentChannel { get; set; }
        public string ShipServiceLevel { get; set; }
        public decimal? OrderTotal { get; set; }
        public string BuyerName { get; set; }
        public string MarketplaceId { get; set; }
        public int? InternalOrderId { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        public virtual ICollection<AmazonOrderLineNew> AmazonOrderLines { get; set; }
    }

    [Table("AmazonOrderLineNew")]
    public class AmazonOrderLineNew
    {
        [Key]
        public int AmazonOrderLineId { get; set; }
        /// <summary>
        /// Named as the order's key, so by convention it is the foreign key to the owning
        /// AmazonOrderNew.
        /// </summary>
        public int AmazonOrderNewId { get; set; }
        public string OrderItemId { get; set; }
        public string SellerSku { get; set; }
        public string Asin { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// QuantityOrdered may be null, while QuantityShipped cannot be and defaults to 0.
        /// </summary>
        public int? QuantityOrdered { get; set; }
        public int QuantityShipped { get; set; }
        public decimal? ItemPrice { get; set; }
        public decimal? UnitPrice { get; set; }
        public decimal? UnitTax { get; set; }
        public decimal? ShippingPrice { get; set; }
        public decimal? ShippingTax { get; set; }
    }
}
