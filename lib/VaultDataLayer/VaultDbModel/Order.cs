/*
 * Maps the company's order and its lines to the Order and OrderLine tables, each keyed by an int,
 * and links vendor orders, lines and addresses to the order as virtual collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// The company's own order, made for each marketplace order.
    /// </summary>
    [Table("Order")]
    public class Order
    {
        [Key]
        public int OrderId { get; set; }
        public string MarketplaceOrderId { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public bool IsBusinessOrder { get; set; }
        public string OrderContactName { get; set; }
        public string OrderContactPhone { get; set; }
        public decimal? CostEstimatedShippingTotal { get; set; }

        /// <summary>
        /// These collections are virtual and no constructor creates them, so they stay null on a
        /// new Order until assigned or loaded.
        /// </summary>
        public virtual ICollection<VendorOrder> VendorOrders { get; set; }
        public virtual ICollection<OrderLine> OrderLines { get; set; }
        public virtual ICollection<OrderAddress> OrderAddresses { get; set; }
    }

    /// <summary>
    /// A line of the company's order: the catalog product (ProductParentId) sold.
    /// </summary>
    [Table("OrderLine")]
    public class OrderLine
    {
        [Key]
        public int OrderLineId { get; set; }
        public int OrderId { get; set; }
        /// <summary>
        /// ProductParentId is nullable, so a line may exist without a catalog product.
        /// </summary>
        public int? ProductParentId { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPrice { get; set; }
    }
}
