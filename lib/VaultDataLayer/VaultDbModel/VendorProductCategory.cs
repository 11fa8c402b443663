/*
 * Maps a vendor's product category: its code, up to three levels of description and an Export
 * flag. spGetBlueStarProductCategoryUpdates matches staged category codes to Code for one
 * VendorId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    [Table("VendorProductCategory")]
    public class VendorProductCategory
    {
        [Key]
        public int VendorProductCategoryId { get; set; }
        public int VendorId { get; set; }
        public string Code { get; set; }
        public string LevelOneDescription { get; set; }
        public string LevelTwoDescription { get; set; }
        public string LevelThreeDescription { get; set; }
        public bool Export { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }

        /// <summary>
        /// Unmapped, so ObjectState is never saved or loaded with the category.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }
}
