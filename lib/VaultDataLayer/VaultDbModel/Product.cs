/*
 * Maps catalog products to the Product table. Each product is tied to a ProductParent by
 * ProductParentId and, optionally, to a Vendor, and has a one-to-one ProductDescription that
 * shares the product's key. ProductStatus rows take ids set by the caller.
 * vVendorUnitOfMeasureRule is a plain shape that ties a vendor's unit text to a unit-of-measure
 * id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A product of the catalog, under its product parent.
    /// </summary>
    [Table("Product")]
    public class Product
    {
        [Key]
        public int ProductId { get; set; }
        public int ProductParentId { get; set; }
        public int? VendorId { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        /// <summary>
        /// Computed marks this column as filled by the database, so values set here are not
        /// written, and the stored value is read back after a save.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string MfgPartNoStripped { get; set; }
        public int? ProductIdentifierTypeId { get; set; }
        public string ProductIdentifierValue { get; set; }
        public int? ProductUnitOfMeasureId { get; set; }
        public int? LocaleId { get; set; }
        public bool? Valid { get; set; }
        public decimal? CarrierLength { get; set; }
        public decimal? CarrierWidth { get; set; }
        public decimal? CarrierHeight { get; set; }
        public DateTime CreateDate { get; set; }

        public virtual ProductDescription ProductDescription { get; set; }
        /// <summary>
        /// VendorId is nullable, so the Vendor navigation is optional and may be null.
        /// </summary>
        [ForeignKey("VendorId")]
        public virtual Vendor Vendor { get; set; }
        [ForeignKey("ProductParentId")]
        public virtual ProductParent ProductParent { get; set; }
    }

    [Table("ProductDescription")]
    public class ProductDescription
    {
        /// <summary>
        /// ProductId is both key and foreign key, so a description can exist only for an existing
        /// product, and each product has at most one.
        /// </summary>
        [Key, ForeignKey("Product")]
        public int ProductId { get; set; }
        public string UnitOfMeasure { get; set; }

        public virtual Product Product { get; set; }
    }

    [Table("ProductParent")]
    public class ProductParent
    {
        [Key]
        public int ProductParentId { get; set; }
        public string MfgPartNo { get; set; }
        /// <summary>
        /// Unlike Product.MfgPartNoStripped, this column is not marked computed, so it is written
        /// like any other value.
        /// </summary>
        public string MfgPartNoStripped { get; set; }
        public int? ProductUnitOfMeasureId { get; set; }
        public int? ProductIdentifierTypeId { get; set; }
        public string ProductIdentifierValue { get; set; }
        public int? LocaleId { get; set; }
        public int? ProductStatusId { get; set; }
        public int? CreateVendorId { get; set; }

        public virtual ICollection<Product> Products { get; set; }
    }

    [Table("ProductStatus")]
    public class ProductStatus
    {
        /// <summary>
        /// These ids are not generated, so each status must be inserted with its id already set.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ProductStatusId { get; set; }
        public string Description { get; set; }
    }

    public class vVendorUnitOfMeasureRule
    {
        public int VendorId { get; set; }
        public string VendorUnitOfMeasure { get; set; }
        public int ProductUnitOfMeasureId { get; set; }
        /// <summary>
        /// ManualReview is nullable, so a rule can leave that choice unset.
        /// </summary>
        public bool? ManualReview { get; set; }
    }
}
