using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// An address of an order (ShipTo: the one it ships to).
    /// </summary>
    [Table("OrderAddress")]
    public class OrderAddress
    {
        [Key]
        public int OrderAddressId { get; set; }
        public int OrderId { get; set; }
        public bool ShipTo { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
    }
}
