/*
 * Entity Framework row types for Jet orders, returns and refunds, for listing rejects, and for the
 * row shapes several stored procedure results are read into. An order owns its items through the
 * JetOrderItems collection and each item's JetOrderId, and a refund owns its items the same way.
 * Return requests and responses instead point up to their JetReturn, which holds no collection of
 * them. The [Table] classes map to tables keyed by their [Key] id, while the result classes carry
 * neither attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A Jet order as Jet's API gives it, with its items and the company's order (InternalOrderId).
    /// </summary>
    [Table("JetOrder")]
    public class JetOrder
    {
        /// <summary>
        /// Starting with an empty list lets code Add items to a new order before saving it, with no
        /// null check; each added item is linked through its JetOrderId.
        /// </summary>
        public JetOrder()
        {
            JetOrderItems = new List<JetOrderItem>();
        }

        [Key]
        public int JetOrderId { get; set; }
        public string merchant_order_id { get; set; }
        public string reference_order_id { get; set; }
        public string status { get; set; }
        public DateTime? order_placed_date { get; set; }
        /// <summary>
        /// Nullable, so an order row can be stored before it is tied to an internal order, and
        /// readers must handle null.
        /// </summary>
        public int? InternalOrderId { get; set; }
        /// <summary>
        /// CreatedDate and ModifiedDate are not nullable, so they hold DateTime.MinValue unless
        /// code sets them before saving.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Entity Framework pairs this collection with JetOrderItem.JetOrderId, whose name matches
        /// this class's key.
        /// </summary>
        public virtual ICollection<JetOrderItem> JetOrderItems { get; set; }
    }

    [Table("JetOrderItem")]
    public class JetOrderItem
    {
        [Key]
        public int JetOrderItemId { get; set; }
        public int JetOrderId { get; set; }
        public string order_item_id { get; set; }
        public string merchant_sku { get; set; }
        public int request_order_quantity { get; set; }
        public decimal base_price { get; set; }
        /// <summary>
        /// Nullable like InternalOrderId on the order, so an item can be stored before it is tied
        /// to an order line.
        /// </summary>
        public int? OrderLineId { get; set; }
    }

    [Table("JetReturn")]
    public class JetReturn
    {
        [Key]
        public int JetReturnId { get; set; }
        /// <summary>
        /// jet_return_id is Jet's string id, while JetReturnId is the table's own int key; lookups
        /// by Jet's id must use this string.
        /// </summary>
        public string jet_return_id { get; set; }
        public string merchant_return_authorization_id { get; set; }
        public string reference_return_authorization_id { get; set; }
        public string alt_return_authorization_id { get; set; }
        public string merchant_order_id { get; set; }
        public string reference_order_id { get; set; }
        public string alt_order_id { get; set; }
        public string return_status { get; set; }
        /// <summary>
        /// return_date and completed_date are kept as text, not DateTime, so code must parse them
        /// before comparing them as dates.
        /// </summary>
        public string return_date { get; set; }
        public string completed_date { get; set; }
        /// <summary>
        /// A nullable bool, so "not given" is a third state besides true and false.
        /// </summary>
        public bool? agree_to_return_charge { get; set; }
        public double? merchant_return_charge { get; set; }
        public string return_charge_feedback { get; set; }
        public string refund_without_return { get; set; }
        public string shipping_carrier { get; set; }
        public string tracking_number { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
    }

    /// <summary>
    /// An item the customer asked to return.
    /// </summary>
    [Table("JetReturnItemRequest")]
    public class JetReturnItemRequest
    {
        [Key]
        public int JetReturnItemRequestId { get; set; }
        /// <summary>
        /// This id links the requested item to its return, and the JetReturn navigation loads that
        /// row; because JetReturn has no collection back, a return's items are found by querying on
        /// this id.
        /// </summary>
        public int JetReturnId { get; set; }
        public string order_item_id { get; set; }
        public string alt_order_item_id { get; set; }
        public string merchant_sku { get; set; }
        public string merchant_sku_title { get; set; }
        public int? return_quantity { get; set; }
        public string reason { get; set; }
        /// <summary>
        /// These amounts are double, unlike the decimal base_price on order items, so comparing or
        /// moving values between them needs an explicit conversion.
        /// </summary>
        public double? principal { get; set; }
        public double? tax { get; set; }
        public double? shipping_cost { get; set; }
        public double? shipping_tax { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        public virtual JetReturn JetReturn { get; set; }
    }

    /// <summary>
    /// The merchant's answer to a returned item: what came back and what is refunded.
    /// </summary>
    [Table("JetReturnItemResponse")]
    public class JetReturnItemResponse
    {
        [Key]
        public int JetReturnItemResponseId { get; set; }
        public int JetReturnId { get; set; }
        public string alt_order_item_id { get; set; }
        /// <summary>
        /// The quantity returned and the quantity refunded are separate nullable counts, so the
        /// refunded quantity can differ from what came back.
        /// </summary>
        public int? total_quantity_returned { get; set; }
        public int? order_return_refund_qty { get; set; }
        public string return_refund_feedback { get; set; }
        public string notes { get; set; }
        public double? principal { get; set; }
        public double? tax { get; set; }
        public double? shipping_cost { get; set; }
        public double? shipping_tax { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Same link as on the request: the response points to its return, but the return does not
        /// list its responses.
        /// </summary>
        public virtual JetReturn JetReturn { get; set; }
    }

    [Table("JetRefund")]
    public class JetRefund
    {
        /// <summary>
        /// As with JetOrder, the empty list lets refund items be added to a new refund without a
        /// null check.
        /// </summary>
        public JetRefund()
        {
            JetRefundItems = new List<JetRefundItem>();
        }

        [Key]
        public int JetRefundId { get; set; }
        public string refund_authorization_id { get; set; }
        public string reference_merchant_order_id { get; set; }
        public string merchant_order_id { get; set; }
        public string reference_order_id { get; set; }
        public string alt_order_id { get; set; }
        public string alt_refund_id { get; set; }
        public string refund_status { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Paired with JetRefundItem.JetRefundId, and JetRefundItem has a JetRefund navigation
        /// back, so refund items can be reached from either side, unlike return items.
        /// </summary>
        public virtual ICollection<JetRefundItem> JetRefundItems { get; set; }
    }

    [Table("JetRefundItem")]
    public class JetRefundItem
    {
        [Key]
        public int JetRefundItemId { get; set; }
        public int JetRefundId { get; set; }
        public string order_item_id { get; set; }
        public string alt_order_item_id { get; set; }
        public int? total_quantity_returned { get; set; }
        public int? order_return_refund_qty { get; set; }
        public string refund_reason { get; set; }
        public string refund_feedback { get; set; }
        public string notes { get; set; }
        public double? principal { get; set; }
        public double? tax { get; set; }
        public double? shipping_cost { get; set; }
        public double? shipping_tax { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        public virtual JetRefund JetRefund { get; set; }
    }

    /// <summary>
    /// Why a sales channel refused a listing, as it said it.
    /// </summary>
    [Table("ProductListingSalesChannelReject")]
    public class ProductListingSalesChannelReject
    {
        [Key]
        public int ProductListingSalesChannelRejectId { get; set; }
        /// <summary>
        /// Links the reason to one listing on one sales channel; the row keeps user ids but no
        /// dates.
        /// </summary>
        public int ProductListingSalesChannelId { get; set; }
        public string ReasonDescription { get; set; }
        public int CreateUser { get; set; }
        public int ModifyUser { get; set; }
    }

    /// <summary>
    /// A Jet listing to send (VaultDbContext.spGetNewJetProductListings); its SKU is the product listing's id.
    /// </summary>
    public class spGetNewJetProductListings_Result
    {
        public int ProductListingSalesChannelId { get; set; }
        /// <summary>
        /// An int here, while merchant_sku on order items is a string, so matching an ordered SKU
        /// back to a listing needs a conversion.
        /// </summary>
        public int user_defined_merchant_sku { get; set; }
        public string ProductListingStatus { get; set; }
        public string product_title { get; set; }
        public string BrandName { get; set; }
        public string ASIN { get; set; }
        public string UPC { get; set; }
        public string GTIN { get; set; }
        public int? multipack_quantity { get; set; }
        public string main_image_url { get; set; }
        public decimal? map_price { get; set; }
        public string map_implementation { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? ListPrice { get; set; }
        /// <summary>
        /// Quantity is the one count that is not nullable, so the query must give a value for every
        /// row.
        /// </summary>
        public int Quantity { get; set; }
        public string type_of_unit_for_price_per_unit { get; set; }
        public double? number_units_for_price_per_unit { get; set; }
        public string MarketplaceClassification { get; set; }
        /// <summary>
        /// Three separate nullable modify dates, one for the product, one for quantity and one for
        /// price, so each kind of change can be told apart.
        /// </summary>
        public DateTime? ProductModifyDate { get; set; }
        public DateTime? QuantityModifyDate { get; set; }
        public DateTime? ListPriceModifyDate { get; set; }
    }

    /// <summary>
    /// An item of a vendor's package of a Jet order (VaultDbContext.spGetJetShipmentDetails).
    /// </summary>
    public class spGetJetShipmentDetails_Result
    {
        public string merchant_order_id { get; set; }
        /// <summary>
        /// An int here, while alt_order_id on JetReturn and on the returns result is a string, so
        /// joining them compares different types.
        /// </summary>
        public int alt_order_id { get; set; }
        public int alt_shipment_id { get; set; }
        public string shipment_tracking_number { get; set; }
        public string carrier { get; set; }
        public string response_shipment_method { get; set; }
        public DateTime? response_shipment_date { get; set; }
        public DateTime? expected_delivery_date { get; set; }
        public DateTime? carrier_pick_up_date { get; set; }
        public string ship_from_zip_code { get; set; }
        /// <summary>
        /// Each row is one item, so the order, tracking and ship-to fields repeat on every item row
        /// of a package.
        /// </summary>
        public int alt_shipment_item_id { get; set; }
        public string merchant_sku { get; set; }
        /// <summary>
        /// The shipped and cancelled quantities are both nullable, so either can be missing on an
        /// item row.
        /// </summary>
        public int? response_shipment_sku_quantity { get; set; }
        public int? response_shipment_cancel_qty { get; set; }
        public string RMA_number { get; set; }
        public int? days_to_return { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip_code { get; set; }
    }

    /// <summary>
    /// An item of a Jet return in the status (VaultDbContext.spGetJetReturnsByStatus).
    /// </summary>
    public class spGetJetReturnsByStatus_Result
    {
        public string jet_return_id { get; set; }
        public string merchant_order_id { get; set; }
        public string alt_order_id { get; set; }
        public bool? agree_to_return_charge { get; set; }
        public string return_charge_feedback { get; set; }
        public string order_item_id { get; set; }
        public string alt_order_item_id { get; set; }
        public int? total_quantity_returned { get; set; }
        public int? order_return_refund_qty { get; set; }
        public string return_refund_feedback { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// Non-nullable doubles, unlike the nullable ones on JetReturnItemResponse, so the query
        /// must give a value for each; a null cannot be stored in them.
        /// </summary>
        public double principal { get; set; }
        public double tax { get; set; }
        public double shipping_cost { get; set; }
        public double shipping_tax { get; set; }
    }

    /// <summary>
    /// An item of a Jet refund in the status (VaultDbContext.spGetJetRefundsByStatus).
    /// </summary>
    public class spGetJetRefundsByStatus_Result
    {
        /// <summary>
        /// Named order_id here rather than merchant_order_id as on JetRefund, so mapping between
        /// the two needs the names matched by hand.
        /// </summary>
        public string order_id { get; set; }
        public string alt_refund_id { get; set; }
        public string order_item_id { get; set; }
        public string alt_order_item_id { get; set; }
        public int? total_quantity_returned { get; set; }
        public int? order_return_refund_qty { get; set; }
        public string refund_reason { get; set; }
        public string refund_feedback { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// As on the returns result, these amounts are non-nullable doubles, so every row from the
        /// query must carry all four values.
        /// </summary>
        public double principal { get; set; }
        public double tax { get; set; }
        public double shipping_cost { get; set; }
        public double shipping_tax { get; set; }
    }
}
