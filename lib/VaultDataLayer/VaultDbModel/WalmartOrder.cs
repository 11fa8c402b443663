/*
 * Walmart orders and their lines as entities. A WalmartOrder holds its WalmartOrderLines through
 * WalmartOrderId, and InternalOrderId links it to an internal order or is null when there is none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    [Table("WalmartOrder")]
    public class WalmartOrder
    {
        public WalmartOrder()
        {
            // Starts with an empty list, so lines can be added to a new order without a null
            // check.
            WalmartOrderLines = new List<WalmartOrderLine>();
        }

        [Key]
        public int WalmartOrderId { get; set; }
        public string PurchaseOrderId { get; set; }
        public string CustomerOrderId { get; set; }
        public DateTime OrderDate { get; set; }
        public string Status { get; set; }
        public string ShipMethod { get; set; }
        public int? InternalOrderId { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        public virtual ICollection<WalmartOrderLine> WalmartOrderLines { get; set; }
    }

    [Table("WalmartOrderLine")]
    public class WalmartOrderLine
    {
        [Key]
        public int WalmartOrderLineId { get; set; }
        public int WalmartOrderId { get; set; }
        public int LineNumber { get; set; }
        public string MfgPartNo { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// QtyAmount is only meaningful together with QtyUnitOfMeasure.
        /// </summary>
        public int QtyAmount { get; set; }
        public string QtyUnitOfMeasure { get; set; }
        public decimal ProductAmount { get; set; }
        public decimal EstimatedEarnings { get; set; }
    }
}
