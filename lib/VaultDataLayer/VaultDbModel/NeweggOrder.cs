using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// An item of a Newegg order (NeweggOrderId: Newegg's order number).
    /// </summary>
    [Table("NeweggOrderLine")]
    public class NeweggOrderLine
    {
        [Key]
        public int NeweggOrderLineId { get; set; }
        public string NeweggOrderId { get; set; }
        public string SellerPartNo { get; set; }
        public string Description { get; set; }
        public int OrderedQty { get; set; }
    }
}
