using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A vendor's order for the company's order (OrderId).
    /// </summary>
    [Table("VendorOrder")]
    public class VendorOrder
    {
        [Key]
        public int VendorOrderId { get; set; }
        public int OrderId { get; set; }
        public int VendorId { get; set; }
        public int? VendorPurchaseOrderId { get; set; }
        public string VendorOrderNo { get; set; }
        public string Status { get; set; }
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// The company's order (OrderId).
        /// </summary>
        [NotMapped]
        public int InternalOrderId { get { return OrderId; } set { OrderId = value; } }

        /// <summary>
        /// The number of the company's purchase order (VendorPurchaseOrder, when loaded).
        /// </summary>
        [NotMapped]
        public string PurchaseOrderNo { get { return VendorPurchaseOrder == null ? null : VendorPurchaseOrder.PurchaseOrderNo; } }

        public virtual VendorPurchaseOrder VendorPurchaseOrder { get; set; }

        public virtual ICollection<VendorOrderPackage> VendorOrderPackages { get; set; }
    }

    /// <summary>
    /// A package the vendor shipped for its order.
    /// </summary>
    [Table("VendorOrderPackage")]
    public class VendorOrderPackage
    {
        [Key]
        public int VendorOrderPackageId { get; set; }
        public int VendorOrderId { get; set; }
        public string TrackingNo { get; set; }
        public string CarrierCode { get; set; }
        public string CarrierDescription { get; set; }
        public DateTime? ShipDate { get; set; }

        public virtual VendorOrder VendorOrder { get; set; }
        public virtual ICollection<VendorOrderPackageItem> VendorOrderPackageItems { get; set; }
    }

    [Table("VendorOrderPackageItem")]
    public class VendorOrderPackageItem
    {
        [Key]
        public int VendorOrderPackageItemId { get; set; }
        public int VendorOrderPackageId { get; set; }
        public string MfgPartNo { get; set; }
        public int? QtyShipped { get; set; }

        public virtual VendorOrderPackage VendorOrderPackage { get; set; }
    }

    /// <summary>
    /// The marketplace's carrier for a vendor's carrier code (the view vMarketplaceVendorCarrierXref).
    /// </summary>
    [Table("vMarketplaceVendorCarrierXref")]
    public class vMarketplaceVendorCarrierXref
    {
        [Key, Column(Order = 0)]
        public string MarketplaceName { get; set; }
        [Key, Column(Order = 1)]
        public int VendorId { get; set; }
        [Key, Column(Order = 2)]
        public string VendorCarrierCode { get; set; }
        public string VendorCarrierDescription { get; set; }
        public string MarketplaceCarrierName { get; set; }
    }

    /// <summary>
    /// Named by an alias of WalmartTrackingUpdate only.
    /// </summary>
    public class PurchaseOrder
    {
    }
}
