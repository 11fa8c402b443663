using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// The company's purchase order to a vendor for its order.
    /// </summary>
    [Table("VendorPurchaseOrder")]
    public class VendorPurchaseOrder
    {
        [Key]
        public int VendorPurchaseOrderId { get; set; }
        public int OrderId { get; set; }
        public int VendorId { get; set; }
        public string PurchaseOrderNo { get; set; }
        public int OrderStatusId { get; set; }
        public int? VendorAccountId { get; set; }
        public string RequestXml { get; set; }
        public DateTime? RequestXmlDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        public virtual OrderStatus OrderStatus { get; set; }
        public virtual Vendor Vendor { get; set; }
        public virtual ICollection<VendorOrder> VendorOrders { get; set; }
    }

    [Table("OrderStatus")]
    public class OrderStatus
    {
        [Key]
        public int OrderStatusId { get; set; }
        public string Description { get; set; }
        public int? PriorityRanking { get; set; }
    }

    /// <summary>
    /// A line of a vendor order, in an OrderStatus of its own (InternalStatusId).
    /// </summary>
    [Table("VendorOrderLine")]
    public class VendorOrderLine
    {
        [Key]
        public int VendorOrderLineId { get; set; }
        public int VendorOrderId { get; set; }
        public string VendorOrderLineNo { get; set; }
        public string VendorSku { get; set; }
        public string MfgPartNo { get; set; }
        public int? QtyOrdered { get; set; }
        public decimal? UnitPrice { get; set; }
        public int? InternalStatusId { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    [Table("VendorAccount")]
    public class VendorAccount
    {
        [Key]
        public int VendorAccountId { get; set; }
        public int VendorId { get; set; }
        public string AccountNo { get; set; }
        public bool Active { get; set; }
        public bool IsXml { get; set; }
    }

    /// <summary>
    /// A note on an order, found by its marketplace's order id (saved as an OrderNote).
    /// </summary>
    public class MarketplaceOrderNote
    {
        public int MarketplaceId { get; set; }
        public string MarketplaceOrderId { get; set; }
        public string NoteType { get; set; }
        public string NoteText { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }
        public ObjectState ObjectState { get; set; }
    }

    public class spGetOrderSearchResults_Result
    {
        public int OrderId { get; set; }
        public int? MarketplaceId { get; set; }
        public string MarketplaceOrderId { get; set; }
    }

    [Table("Cart3DOrder")]
    public class Cart3DOrder
    {
        [Key]
        public int Cart3DOrderId { get; set; }
        public int CustomerId { get; set; }
        public DateTime? ReviewRequestSubmitDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    [Table("Cart3DCustomer")]
    public class Cart3DCustomer
    {
        [Key]
        public int CustomerId { get; set; }
        public int? AssignedUserId { get; set; }
    }

    public class spGetVendorPurchaseOrdersAwaitingSubmission_Result
    {
        public int VendorPurchaseOrderId { get; set; }
        public string PurchaseOrderNo { get; set; }
        public int VendorId { get; set; }
        public string VendorName { get; set; }
        public string VendorDisplayName { get; set; }
    }

    public class spGetOrdersForAutomatedProcessing_Result
    {
        public int? MarketplaceId { get; set; }
        public string MarketplaceName { get; set; }
        public int? SalesChannelId { get; set; }
        public string SalesChannelName { get; set; }
        public string MarketplaceOrderId { get; set; }
        public string MarketplaceOrderSource { get; set; }
    }

    public class spGetMarketplaceResourceScheduleByDate_Result
    {
        public int MarketplaceId { get; set; }
        public int AssignedUserId { get; set; }
        public int? ResourceActive { get; set; }
    }

    /// <summary>
    /// A vendor order to ask its vendor about (spGetVendorOrdersForStatusUpdate and spGetVendorOrdersForTrackingUpdate).
    /// </summary>
    public class spGetVendorOrdersForStatusUpdate_Result
    {
        public int? VendorOrderId { get; set; }
        public int? VendorPurchaseOrderId { get; set; }
        public string PurchaseOrderNo { get; set; }
        public string VendorOrderNo { get; set; }
        public int VendorId { get; set; }
        public string VendorName { get; set; }
        public int InternalOrderId { get; set; }
    }

    public class spGetVendorOrdersForTrackingUpdate_Result : spGetVendorOrdersForStatusUpdate_Result
    {
    }

    public class spGetProductsNeedingCarrierShipWeight_Result
    {
        public int ProductId { get; set; }
        public string TrackingNo { get; set; }
        public string CarrierCode { get; set; }
    }

    public class spGetProductsNeedingCarrierDimensionalWeight_Result
    {
        public int ProductId { get; set; }
        public decimal CarrierLength { get; set; }
        public decimal CarrierWidth { get; set; }
        public decimal CarrierHeight { get; set; }
    }
}
