/*
 * Entity and result classes for vendor purchasing, web store orders with their fraud review cases,
 * site-search and shopping-feed listings, and web store customers. Classes carrying a Table
 * attribute map to the table of that name. In them, Key marks the primary key, and ForeignKey
 * pairs a navigation property with the id property that holds the link. Classes without a Table
 * attribute declare no key and no navigation properties. Properties marked NotMapped, such as
 * ObjectState, live only on the object in memory. Nullable value types mark values a row may leave
 * empty, so code reading them must handle null.
 */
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
        /// <summary>
        /// Primary key. OrderId, VendorId, OrderStatusId and VendorAccountId are plain int links,
        /// and only Vendor and OrderStatus get navigation properties below.
        /// </summary>
        [Key]
        public int VendorPurchaseOrderId { get; set; }
        public int OrderId { get; set; }
        public int VendorId { get; set; }
        public string PurchaseOrderNo { get; set; }
        public int OrderStatusId { get; set; }
        /// <summary>
        /// Nullable, so a purchase order can be saved with no VendorAccount chosen.
        /// </summary>
        public int? VendorAccountId { get; set; }
        public string RequestXml { get; set; }
        /// <summary>
        /// RequestXmlDate is a stamp of its own, separate from ModifyDate, so it can be null while
        /// ModifyDate is set, or the other way round.
        /// </summary>
        public DateTime? RequestXmlDate { get; set; }
        /// <summary>
        /// CreateDate is not nullable, so a new instance that never sets it carries
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        /// <summary>
        /// No ForeignKey attribute names the keys of these two navigations, so their pairing with
        /// OrderStatusId and VendorId rests on matching names.
        /// </summary>
        public virtual OrderStatus OrderStatus { get; set; }
        public virtual Vendor Vendor { get; set; }
        /// <summary>
        /// The purchase order's VendorOrder rows. No constructor here fills this collection, unlike
        /// Cart3DOrder, so on a new instance it is null until it is assigned or loaded.
        /// </summary>
        public virtual ICollection<VendorOrder> VendorOrders { get; set; }
    }

    /// <summary>
    /// Lookup of order states, referenced by VendorPurchaseOrder.OrderStatusId.
    /// </summary>
    [Table("OrderStatus")]
    public class OrderStatus
    {
        [Key]
        public int OrderStatusId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so a status can have no rank, and any ordering by it must decide where nulls
        /// go.
        /// </summary>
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
        /// <summary>
        /// Links the line to its VendorOrder by value only, because this class has no navigation
        /// property back to it.
        /// </summary>
        public int VendorOrderId { get; set; }
        /// <summary>
        /// A string, so line numbers compare as text: "10" sorts before "9".
        /// </summary>
        public string VendorOrderLineNo { get; set; }
        public string VendorSku { get; set; }
        public string MfgPartNo { get; set; }
        /// <summary>
        /// QtyOrdered and UnitPrice are both nullable, so a product of them follows C# lifted
        /// arithmetic: 3 × 12.50 gives 37.50, but 3 × null gives null.
        /// </summary>
        public int? QtyOrdered { get; set; }
        public decimal? UnitPrice { get; set; }
        public int? InternalStatusId { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        /// <summary>
        /// ObjectState is never read from or written to a column.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// An account number under a vendor (VendorId). VendorPurchaseOrder.VendorAccountId points at
    /// this key.
    /// </summary>
    [Table("VendorAccount")]
    public class VendorAccount
    {
        [Key]
        public int VendorAccountId { get; set; }
        public int VendorId { get; set; }
        public string AccountNo { get; set; }
        /// <summary>
        /// Plain flags, so a new instance starts with both Active and IsXml false.
        /// </summary>
        public bool Active { get; set; }
        public bool IsXml { get; set; }
    }

    /// <summary>
    /// A note on an order, found by its marketplace's order id (saved as an OrderNote).
    /// </summary>
    public class MarketplaceOrderNote
    {
        /// <summary>
        /// Ties the note to an order through the MarketplaceId and MarketplaceOrderId pair, not
        /// through an internal order id. The class has no Key or Table attribute.
        /// </summary>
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

    /// <summary>
    /// Pairs an internal OrderId with its marketplace identity. MarketplaceId is nullable, so a hit
    /// can come back without one.
    /// </summary>
    public class spGetOrderSearchResults_Result
    {
        public int OrderId { get; set; }
        public int? MarketplaceId { get; set; }
        public string MarketplaceOrderId { get; set; }
    }

    /// <summary>
    /// A web store order with its payment, billing and shipping details held on the row. It links
    /// to an internal Order and an assigned User.
    /// </summary>
    [Table("Cart3DOrder")]
    public class Cart3DOrder
    {
        public Cart3DOrder()
        {
            // Starts with an empty list, so Cart3DOrderLine items can be added to a new order
            // without a null check.
            Cart3DOrderLines = new List<Cart3DOrderLine>();
        }

        /// <summary>
        /// DatabaseGeneratedOption.None means the database does not generate this key. The caller
        /// must set Cart3DOrderId before insert, and a second order with the same value collides on
        /// the key.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Cart3DOrderId { get; set; }
        public int CustomerId { get; set; }
        /// <summary>
        /// An int here, while spGetCart3DOrderSignifydCaseData_Result carries InvoiceNo as a
        /// string, so moving a value between them needs a conversion.
        /// </summary>
        public int InvoiceNo { get; set; }
        public DateTime? OrderDate { get; set; }
        /// <summary>
        /// This string property shares its name with the OrderStatus class and is not linked to it.
        /// Inside this class the name OrderStatus refers to the property.
        /// </summary>
        public string OrderStatus { get; set; }
        public decimal OrderAmount { get; set; }
        public string IpAddress { get; set; }
        public string OrderChannel { get; set; }
        public string PaymentMethod { get; set; }
        public string PaymentGateway { get; set; }
        public string TransactionId { get; set; }
        public string AvsResponseCode { get; set; }
        public string Cvv2ResponseCode { get; set; }
        public string CardName { get; set; }
        public string CardNumber { get; set; }
        public int? CardExpirationMonth { get; set; }
        public int? CardExpirationYear { get; set; }
        public string BillingAddress1 { get; set; }
        public string BillingAddress2 { get; set; }
        public string BillingCity { get; set; }
        public string BillingState { get; set; }
        public string BillingZipCode { get; set; }
        public string BillingPhoneNumber { get; set; }
        public string BillingEmail { get; set; }
        public string ShipToFullName { get; set; }
        public string ShipmentAddress1 { get; set; }
        public string ShipmentAddress2 { get; set; }
        public string ShipmentCity { get; set; }
        public string ShipmentState { get; set; }
        public string ShipmentZipCode { get; set; }
        /// <summary>
        /// Key behind the Order navigation below. Null means the store order has no linked internal
        /// Order.
        /// </summary>
        public int? InternalOrderId { get; set; }
        /// <summary>
        /// Key behind AssignedUserDetail. Null means no user is assigned.
        /// </summary>
        public int? AssignedUserId { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }
        /// <summary>
        /// Nullable, and null means no submit time is stored.
        /// </summary>
        public DateTime? ReviewRequestSubmitDate { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }

        /// <summary>
        /// ForeignKey is needed on Order and AssignedUserDetail because their names do not match
        /// InternalOrderId and AssignedUserId.
        /// </summary>
        [ForeignKey("InternalOrderId")]
        public virtual Order Order { get; set; }
        [ForeignKey("AssignedUserId")]
        public virtual User AssignedUserDetail { get; set; }
        /// <summary>
        /// Lines belong to the order through Cart3DOrderLine.Cart3DOrderId.
        /// </summary>
        public virtual ICollection<Cart3DOrderLine> Cart3DOrderLines { get; set; }
    }

    [Table("Cart3DOrderLine")]
    public class Cart3DOrderLine
    {
        [Key]
        public int Cart3DOrderLineId { get; set; }
        public int Cart3DOrderId { get; set; }
        public string ItemId { get; set; }
        public string MfgPartNo { get; set; }
        public string ItemDescription { get; set; }
        public int ItemQuantity { get; set; }
        public decimal ItemUnitPrice { get; set; }
        /// <summary>
        /// Nullable, so a line may carry no catalog product.
        /// </summary>
        public int? CatalogId { get; set; }
    }

    /// <summary>
    /// A 3dCart order's fraud review case at Signifyd: InternalStatus "Awaiting Submission", "Submitted" or "Error".
    /// </summary>
    [Table("Cart3DOrderSignifydCase")]
    public class Cart3DOrderSignifydCase
    {
        [Key]
        public int Cart3DOrderSignifydCaseId { get; set; }
        /// <summary>
        /// Tied to an order by Cart3DOrderId only. No attribute here makes it unique, so the type
        /// allows several cases for one order.
        /// </summary>
        public int Cart3DOrderId { get; set; }
        public string InternalStatus { get; set; }
        public string InternalStatusLog { get; set; }
        /// <summary>
        /// CaseId and Uuid may be empty, so a row can be saved before the case identifiers are
        /// known.
        /// </summary>
        public int? CaseId { get; set; }
        public string Uuid { get; set; }
        public string Headline { get; set; }
        public string GuaranteeDisposition { get; set; }
        public string ReviewDisposition { get; set; }
        public string Status { get; set; }
        public double? Score { get; set; }
        public double? AdjustedScore { get; set; }
        public DateTime? UpdatedAt { get; set; }
        /// <summary>
        /// Unlike VendorPurchaseOrder, ModifyDate and ModifyUser are not nullable here, so every
        /// save must supply them or store their defaults.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }
    }

    /// <summary>
    /// A listing of the web store as its site search (SearchSpring) shows it; CatalogId is the store's product id.
    /// </summary>
    [Table("SearchSpringProduct")]
    public class SearchSpringProduct
    {
        /// <summary>
        /// The key is also the foreign key to ProductListingSalesChannel (see the ForeignKey
        /// below), and the database does not generate it. Each channel listing therefore has at
        /// most one row here, and the caller sets the id.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ProductListingSalesChannelId { get; set; }
        public int ProductListingId { get; set; }
        public int? CatalogId { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string ProductUrl { get; set; }
        public string ImageUrl { get; set; }
        public string ThumbnailImageUrl { get; set; }
        public string ProductName { get; set; }
        public string ShortDescription { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string Upc { get; set; }
        public string ProductType { get; set; }
        public string Categories { get; set; }
        public string DepartmentHierarchy { get; set; }
        public DateTime? ProductCreateDate { get; set; }
        public decimal ListPrice { get; set; }
        /// <summary>
        /// SalePrice is nullable, and OnSale is a separate flag that no code here keeps consistent
        /// with it.
        /// </summary>
        public decimal? SalePrice { get; set; }
        public bool OnSale { get; set; }
        public decimal? Msrp { get; set; }
        public int QtyInStock { get; set; }
        public int? RedeemPoints { get; set; }
        /// <summary>
        /// HideProduct and FreeShipping are bool while NotForSale is bool?. Filling them from
        /// spGet3dCartProds_Result, whose flags are int?, needs a rule for each value, null
        /// included.
        /// </summary>
        public bool HideProduct { get; set; }
        public bool? NotForSale { get; set; }
        public bool FreeShipping { get; set; }
        public string PriceDisplayText { get; set; }
        public decimal? ShippingWeight { get; set; }
        public string BrandName { get; set; }
        public decimal? ReviewRating { get; set; }
        public int? ReviewCount { get; set; }
        public string Color { get; set; }
        public string PrintColor { get; set; }
        public string OperatingSystem { get; set; }
        public string MemorySize { get; set; }
        public string HardDriveSize { get; set; }
        /// <summary>
        /// ScreenSize and CableLength are numbers (double?), while the other specification fields
        /// are strings.
        /// </summary>
        public double? ScreenSize { get; set; }
        public string CableType { get; set; }
        public double? CableLength { get; set; }
        public string ProcessorMfg { get; set; }
        public string ProcessorCore { get; set; }
        public string ProcessorType { get; set; }
        public string ProcessorSupported { get; set; }
        public string ProductModel { get; set; }
        public DateTime? CreateDate { get; set; }
        public int? CreateUser { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }

        /// <summary>
        /// Points the navigation at the key property, which makes the relation one-to-one on
        /// ProductListingSalesChannelId.
        /// </summary>
        [ForeignKey("ProductListingSalesChannelId")]
        public virtual ProductListingSalesChannel ProductListingSalesChannel { get; set; }
    }

    /// <summary>
    /// A listing of the web store in the feed Google Shopping reads.
    /// </summary>
    [Table("GoogleFeedProduct")]
    public class GoogleFeedProduct
    {
        /// <summary>
        /// Same key scheme as SearchSpringProduct: the caller sets it, and there is one row per
        /// channel listing. Here no navigation property is declared.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ProductListingSalesChannelId { get; set; }
        public int ProductListingId { get; set; }
        public int? GoogleCategoryId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string BuyCalvinoCategory { get; set; }
        public string ProductUrl { get; set; }
        public string PrimaryImageUrl { get; set; }
        public string Condition { get; set; }
        public string Availability { get; set; }
        /// <summary>
        /// Price is required and SalePrice is optional.
        /// </summary>
        public decimal Price { get; set; }
        public decimal? SalePrice { get; set; }
        public string Upc { get; set; }
        public string MfgPartNo { get; set; }
        public string Brand { get; set; }
        public string Color { get; set; }
        public string Gender { get; set; }
        public string AgeGroup { get; set; }
        public decimal? ShippingWeight { get; set; }
        public bool Active { get; set; }
        public DateTime? ProductModifyDate { get; set; }
        /// <summary>
        /// CreateDate and CreateUser are not nullable here, so every insert must supply them.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// A product of the web store as its site search holds it (AdminRepository.Get3dCartProducts).
    /// </summary>
    public class spGet3dCartProds_Result
    {
        public int ProductListingId { get; set; }
        public int? CatalogId { get; set; }
        public string MfgId { get; set; }
        public DateTime? DateCreated { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string ThumbnailUrl { get; set; }
        public string ShortDescription { get; set; }
        public string MfgName { get; set; }
        public decimal Price { get; set; }
        public string Price2 { get; set; }
        public string DisplayText { get; set; }
        /// <summary>
        /// OnSale, Hide, FreeShipping and RewardRedeem arrive as int? rather than bool, so a
        /// consumer decides how null and each number map to a flag.
        /// </summary>
        public int? OnSale { get; set; }
        public int? Hide { get; set; }
        public int? FreeShipping { get; set; }
        public string ProductType { get; set; }
        public int? RewardRedeem { get; set; }
        public string CategoryNav { get; set; }
        public string SearchSpringFilters { get; set; }
    }

    /// <summary>
    /// Most fields carry the same names as Cart3DOrder's fields, with some type differences.
    /// InvoiceNo is a string, OrderDate is required, and OrderAmount and CustomerId are nullable.
    /// CustomerOrderCount and CustomerOrderTotal add the customer's order history.
    /// </summary>
    public class spGetCart3DOrderSignifydCaseData_Result
    {
        public string IpAddress { get; set; }
        public string InvoiceNo { get; set; }
        public DateTime OrderDate { get; set; }
        public string PaymentGateway { get; set; }
        public string PaymentMethod { get; set; }
        public string AvsResponseCode { get; set; }
        public string Cvv2ResponseCode { get; set; }
        public string TransactionId { get; set; }
        public string OrderChannel { get; set; }
        public decimal? OrderAmount { get; set; }
        public string ShipToFullName { get; set; }
        public string BillingEmail { get; set; }
        public string BillingPhoneNumber { get; set; }
        public string ShipmentAddress1 { get; set; }
        public string ShipmentAddress2 { get; set; }
        public string ShipmentCity { get; set; }
        public string ShipmentState { get; set; }
        public string ShipmentZipCode { get; set; }
        public string CardName { get; set; }
        public string CardNumber { get; set; }
        public int? CardExpirationMonth { get; set; }
        public int? CardExpirationYear { get; set; }
        public string BillingAddress1 { get; set; }
        public string BillingAddress2 { get; set; }
        public string BillingCity { get; set; }
        public string BillingState { get; set; }
        public string BillingZipCode { get; set; }
        public int? CustomerId { get; set; }
        /// <summary>
        /// A long, so a count read from the source must fit Int64.
        /// </summary>
        public long? CustomerOrderCount { get; set; }
        public decimal? CustomerOrderTotal { get; set; }
    }

    /// <summary>
    /// ItemQuantity is int? here but int on Cart3DOrderLine, so copying it across needs a null
    /// rule.
    /// </summary>
    public class spGetCart3DOrderSignifydCaseProducts_Result
    {
        public string ItemId { get; set; }
        public string ItemDescription { get; set; }
        /// <summary>
        /// Three states: true, false, or null when unknown.
        /// </summary>
        public bool? IsDigital { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string ProductUrl { get; set; }
        public string ImageUrl { get; set; }
        public int? ItemQuantity { get; set; }
        public decimal ItemUnitPrice { get; set; }
    }

    /// <summary>
    /// SalesPerson is stored as text beside AssignedUserId. Nothing here ties the two together.
    /// </summary>
    [Table("Cart3DCustomer")]
    public class Cart3DCustomer
    {
        [Key]
        public int Cart3DCustomerId { get; set; }
        public int? CustomerId { get; set; }
        public int? AssignedUserId { get; set; }
        public string SalesPerson { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        /// <summary>
        /// ForeignKey names AssignedUserId because the navigation is called User, not AssignedUser.
        /// </summary>
        [ForeignKey("AssignedUserId")]
        public virtual User User { get; set; }
    }

    /// <summary>
    /// Every id is nullable, so each may be missing from a row.
    /// </summary>
    public class spGet3dCartCustomersForUpdates_Result
    {
        public int? ContactId { get; set; }
        public int? InternalAccountId { get; set; }
        public int? BuyCalvinoRegistrationCodeId { get; set; }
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

    /// <summary>
    /// ResourceActive is int? rather than bool, so it can be null as well as any number.
    /// </summary>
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
        /// <summary>
        /// VendorOrderId and VendorPurchaseOrderId may be null, while VendorId and InternalOrderId
        /// are always present.
        /// </summary>
        public int? VendorOrderId { get; set; }
        public int? VendorPurchaseOrderId { get; set; }
        public string PurchaseOrderNo { get; set; }
        public string VendorOrderNo { get; set; }
        public int VendorId { get; set; }
        public string VendorName { get; set; }
        public int InternalOrderId { get; set; }
    }

    /// <summary>
    /// Adds no members, so it has the same fields as its base. Being a subclass, it can be passed
    /// wherever a spGetVendorOrdersForStatusUpdate_Result is accepted.
    /// </summary>
    public class spGetVendorOrdersForTrackingUpdate_Result : spGetVendorOrdersForStatusUpdate_Result
    {
    }

    public class spGetProductsNeedingCarrierShipWeight_Result
    {
        public int ProductId { get; set; }
        public string TrackingNo { get; set; }
        public string CarrierCode { get; set; }
    }

    /// <summary>
    /// Non-nullable decimals, so each row carries all three dimensions.
    /// </summary>
    public class spGetProductsNeedingCarrierDimensionalWeight_Result
    {
        public int ProductId { get; set; }
        public decimal CarrierLength { get; set; }
        public decimal CarrierWidth { get; set; }
        public decimal CarrierHeight { get; set; }
    }
}
