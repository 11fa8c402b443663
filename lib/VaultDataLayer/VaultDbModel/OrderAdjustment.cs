using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A return or other adjustment of an order.
    /// </summary>
    [Table("OrderAdjustment")]
    public class OrderAdjustment
    {
        [Key]
        public int OrderAdjustmentId { get; set; }
        public int OrderId { get; set; }
    }

    /// <summary>
    /// A shipment an adjustment came back with.
    /// </summary>
    [Table("OrderAdjustmentShipment")]
    public class OrderAdjustmentShipment
    {
        [Key]
        public int OrderAdjustmentShipmentId { get; set; }
        public int OrderAdjustmentId { get; set; }
        public string TrackingNo { get; set; }

        public virtual OrderAdjustment OrderAdjustment { get; set; }
    }
}
