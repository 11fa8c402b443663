/*
 * Maps a row of Vendor. Its key is not generated by the database, so each new Vendor must be given
 * its VendorId before saving.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A vendor (distributor).
    /// </summary>
    [Table("Vendor")]
    public class Vendor
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int VendorId { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
