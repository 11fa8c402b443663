using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A web store product's TestFreaks rating, by the store's catalog id.
    /// </summary>
    [Table("ProductTestFreaksRating")]
    public class ProductTestFreaksRating
    {
        [Key]
        public int ProductTestFreaksRatingId { get; set; }
        public int CatalogId { get; set; }
        public int? ProductParentId { get; set; }
    }
}
