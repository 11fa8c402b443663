/*
 * Data shapes for Jet's merchant API, read and written as JSON by JetWebServiceClient. They cover
 * settings, orders and shipments, returns and refunds, bulk file uploads and SKU status reports.
 * Property names in snake_case are the JSON field names as they stand, since the client serializes
 * them with Json.NET without renaming. The client leaves null values out of request bodies, so
 * unset nullable members (int?, bool?, float?, double?) are omitted, while plain numbers are
 * always sent, as 0 when unset. Enum members and the string-valued status classes supply path
 * segments that the client appends to its URLs.
 */
using System.Collections.Generic;

namespace Calvino.IntegrationLibrary.Jet
{
    #region Settings

    /// <summary>
    /// The Jet merchant API's address and the merchant's API user and secret.
    /// </summary>
    public class ApiConfig
    {
        /// <summary>
        /// JetConfigHelper trims any trailing '/' from this value, so the client's paths, which
        /// start with '/', join it with a single slash.
        /// </summary>
        public string ApiUrl { get; set; }
        public string User { get; set; }
        public string Secret { get; set; }
    }

    /// <summary>
    /// JetConfigHelper returns this type, while JetWebServiceClient accepts any ApiConfig.
    /// </summary>
    public class JetConfig : ApiConfig
    {
    }

    #endregion

    #region Orders

    /// <summary>
    /// Member names go into the URL as they stand: ready_for_pickup makes GetOrderUrls ask for
    /// "/orders/ready_for_pickup", so renaming a member changes the request.
    /// </summary>
    public enum JetApiOrderStatusEnum
    {
        created,
        ready_for_pickup,
        acknowledged,
        inprogress,
        complete
    }

    public class JetApiOrderUrls
    {
        /// <summary>
        /// Each entry is passed unchanged to GetOrderByOrderUrl. The client appends it to ApiUrl
        /// unless it already starts with "http".
        /// </summary>
        public string[] order_urls { get; set; }
    }

    public class JetApiOrder
    {
        public string merchant_order_id { get; set; }
        public string reference_order_id { get; set; }
        public string status { get; set; }
        public string order_placed_date { get; set; }
        public string order_acknowledge_date { get; set; }
        public JetApiOrderItem[] order_items { get; set; }
    }

    public class JetApiOrderItem
    {
        public string order_item_id { get; set; }
        public string merchant_sku { get; set; }
        /// <summary>
        /// Not nullable, so an item whose JSON lacks this field reads as 0.
        /// </summary>
        public int request_order_quantity { get; set; }
        public JetApiItemPrice item_price { get; set; }
    }

    public class JetApiItemPrice
    {
        public decimal base_price { get; set; }
    }

    /// <summary>
    /// Body of PutShipOrder. The order id in the request path comes from that method's own
    /// argument, separately from merchant_order_id here.
    /// </summary>
    public class Shipment
    {
        public string alt_order_id { get; set; }
        public string merchant_order_id { get; set; }
        public Shipments[] shipments { get; set; }
    }

    public class Shipments
    {
        public string alt_shipment_id { get; set; }
        public string shipment_tracking_number { get; set; }
        public string response_shipment_date { get; set; }
        public string response_shipment_method { get; set; }
        public string expected_delivery_date { get; set; }
        public string ship_from_zip_code { get; set; }
        public string carrier_pick_up_date { get; set; }
        public string carrier { get; set; }
        public Shipment_Items[] shipment_items { get; set; }
    }

    public class Shipment_Items
    {
        public string alt_shipment_item_id { get; set; }
        public string merchant_sku { get; set; }
        /// <summary>
        /// When left null, these quantities are dropped from the JSON the client sends rather than
        /// sent as 0.
        /// </summary>
        public int? response_shipment_sku_quantity { get; set; }
        public int? response_shipment_cancel_qty { get; set; }
        public string RMA_number { get; set; }
        public int? days_to_return { get; set; }
        public ShipmentReturnLocation return_location { get; set; }
    }

    public class ShipmentReturnLocation
    {
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip_code { get; set; }
    }

    #endregion

    #region Returns and refunds

    /// <summary>
    /// A status of Jet's returns, as its URLs name it.
    /// </summary>
    public class JetApiReturnStatusEnum
    {
        public static readonly JetApiReturnStatusEnum created = new JetApiReturnStatusEnum("created");
        public static readonly JetApiReturnStatusEnum inprogress = new JetApiReturnStatusEnum("inprogress");
        /// <summary>
        /// This value has spaces, so it cannot be an enum member name. GetReturnUrls escapes it to
        /// "completed%20by%20merchant" in the path.
        /// </summary>
        public static readonly JetApiReturnStatusEnum completed_by_merchant = new JetApiReturnStatusEnum("completed by merchant");

        /// <summary>
        /// The private constructor leaves the three static fields above as the only instances.
        /// </summary>
        private JetApiReturnStatusEnum(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public class JetApiReturnUrls
    {
        public string[] return_urls { get; set; }
    }

    public class JetApiRefundAmount
    {
        /// <summary>
        /// None of the four amounts is nullable, so each is always serialized, as 0 when unset.
        /// </summary>
        public float principal { get; set; }
        public float tax { get; set; }
        public float shipping_cost { get; set; }
        public float shipping_tax { get; set; }
    }

    public class JetApiReturn
    {
        public string merchant_return_authorization_id { get; set; }
        public string reference_return_authorization_id { get; set; }
        public string alt_return_authorization_id { get; set; }
        public string merchant_order_id { get; set; }
        public string reference_order_id { get; set; }
        public string alt_order_id { get; set; }
        public string return_status { get; set; }
        public string return_date { get; set; }
        public string complete_date { get; set; }
        public bool? agree_to_return_charge { get; set; }
        public double? merchant_return_charge { get; set; }
        public string return_charge_feedback { get; set; }
        public bool? refund_without_return { get; set; }
        public string shipping_carrier { get; set; }
        public string tracking_number { get; set; }
        public JetApiReturnMerchantSkus[] return_merchant_SKUs { get; set; }
        public JetApiReturnItems[] items { get; set; }
    }

    public class JetApiReturnMerchantSkus
    {
        public string order_item_id { get; set; }
        public string alt_order_item_id { get; set; }
        public string merchant_sku { get; set; }
        public string merchant_sku_title { get; set; }
        public int? return_quantity { get; set; }
        public string reason { get; set; }
        public JetApiRefundAmount requested_refund_amount { get; set; }
    }

    public class JetApiReturnItems
    {
        /// <summary>
        /// Starting with an empty amount lets callers set refund_amount.principal and the others
        /// without a null check. An item whose amounts are never set sends zeros.
        /// </summary>
        public JetApiReturnItems()
        {
            refund_amount = new JetApiRefundAmount();
        }

        public string order_item_id { get; set; }
        public string alt_order_item_id { get; set; }
        public int? total_quantity_returned { get; set; }
        public int? order_return_refund_qty { get; set; }
        public string return_refund_feedback { get; set; }
        public string notes { get; set; }
        public JetApiRefundAmount refund_amount { get; set; }
    }

    /// <summary>
    /// Body of PutCompleteReturn, which also escapes jet_return_id into the path. A null
    /// jet_return_id makes Uri.EscapeDataString throw before any request is sent.
    /// </summary>
    public class JetApiReturnRequest
    {
        public string merchant_order_id { get; set; }
        public string alt_order_id { get; set; }
        public bool? agree_to_return_charge { get; set; }
        public string return_charge_feedback { get; set; }
        public string jet_return_id { get; set; }
        public JetApiReturnItems[] items { get; set; }
    }

    /// <summary>
    /// As with the order statuses, GetRefundUrls writes the member name into the path, e.g.
    /// "/refunds/acknowledged".
    /// </summary>
    public enum JetApiRefundStatusEnum
    {
        created,
        submitted,
        acknowledged,
        rejected
    }

    public class JetApiRefundUrls
    {
        public string[] refund_urls { get; set; }
    }

    public class JetApiRefundItem
    {
        public JetApiRefundItem()
        {
            refund_amount = new JetApiRefundAmount();
        }

        public string order_item_id { get; set; }
        public string alt_order_item_id { get; set; }
        public int? total_quantity_returned { get; set; }
        public int? order_return_refund_qty { get; set; }
        public string refund_reason { get; set; }
        public string refund_feedback { get; set; }
        public string notes { get; set; }
        public JetApiRefundAmount refund_amount { get; set; }
    }

    /// <summary>
    /// PostCalvinoRefund sends only items as the body. The order id and alt refund id in its path
    /// come from its own arguments, not from order_id and alt_refund_id here.
    /// </summary>
    public class JetApiRefundRequest
    {
        public string order_id { get; set; }
        public string alt_refund_id { get; set; }
        public JetApiRefundItem[] items { get; set; }
    }

    public class JetApiRefundResponse
    {
        public string refund_authorization_id { get; set; }
        public string reference_merchant_order_id { get; set; }
        public string merchant_order_id { get; set; }
        public string reference_order_id { get; set; }
        public string alt_order_id { get; set; }
        public string alt_refund_id { get; set; }
        public string refund_status { get; set; }
        public JetApiRefundItem[] items { get; set; }
    }

    #endregion

    #region Bulk files

    /// <summary>
    /// Returned by GetUploadToken. Its url is where UploadAndProcessBulkFile PUTs the gzipped file,
    /// and the same url is then reported back to Jet.
    /// </summary>
    public class UploadToken
    {
        public string url { get; set; }
        public string jet_file_id { get; set; }
    }

    public class FileUploadStatus
    {
        public string status { get; set; }
        /// <summary>
        /// Not nullable, so an answer without an error count reads as 0.
        /// </summary>
        public int error_count { get; set; }
        public string[] error_excerpt { get; set; }
        public string error_url { get; set; }
    }

    /// <summary>
    /// The states of an uploaded file, as Jet writes them.
    /// </summary>
    public class FuleUploadStatus
    {
        /// <summary>
        /// The private constructor leaves these three fields as the only instances, each carrying
        /// its text in Value.
        /// </summary>
        public static readonly FuleUploadStatus Acknowledged = new FuleUploadStatus("Acknowledged");
        public static readonly FuleUploadStatus Processing = new FuleUploadStatus("Processing");
        public static readonly FuleUploadStatus Processed_successfully = new FuleUploadStatus("Processed successfully");

        private FuleUploadStatus(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public class StandardProductCodeType
    {
        /// <summary>
        /// Standard_Product_Codes holds the code type as a plain string, which these Values fit;
        /// GTIN14.Value is "GTIN-14".
        /// </summary>
        public static readonly StandardProductCodeType UPC = new StandardProductCodeType("UPC");
        public static readonly StandardProductCodeType GTIN14 = new StandardProductCodeType("GTIN-14");

        private StandardProductCodeType(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public class Standard_Product_Codes
    {
        public string standard_product_code { get; set; }
        public string standard_product_code_type { get; set; }
    }

    public class MerchantSkuPut
    {
        public string product_title { get; set; }
        public string ASIN { get; set; }
        public Standard_Product_Codes[] standard_product_codes { get; set; }
        public int? multipack_quantity { get; set; }
        public string brand { get; set; }
        public string main_image_url { get; set; }
        public float? map_price { get; set; }
        public string map_implementation { get; set; }
        public float? msrp { get; set; }
        public string type_of_unit_for_price_per_unit { get; set; }
        public double? number_units_for_price_per_unit { get; set; }
        public int? jet_browse_node_id { get; set; }
    }

    public class Fulfillment_Nodes
    {
        public string fulfillment_node_id { get; set; }
        public int? quantity { get; set; }
        public float? fulfillment_node_price { get; set; }
    }

    public class SkuQuantityUpdates
    {
        public Fulfillment_Nodes[] fulfillment_nodes { get; set; }
    }

    public class SkuPriceUpdates
    {
        /// <summary>
        /// Not nullable, unlike the node prices, so an unset price serializes as 0.
        /// </summary>
        public float price { get; set; }
        public Fulfillment_Nodes[] fulfillment_nodes { get; set; }
    }

    // one SKU of a bulk file: the caller's contract resolver writes MerchantSku under the SKU's name
    public class MerchantSkuForBulkSkuUploads
    {
        public MerchantSkuPut MerchantSku { get; set; }
    }

    /// <summary>
    /// The same pattern as MerchantSkuForBulkSkuUploads, here carrying one SKU's inventory entry.
    /// </summary>
    public class MerchantSkuForBulkQuantityUploads
    {
        public SkuQuantityUpdates MerchantSku { get; set; }
    }

    public class MerchantSkuForBulkPriceUpdates
    {
        public SkuPriceUpdates MerchantSku { get; set; }
    }

    #endregion

    #region Reports

    /// <summary>
    /// CreateJetStatusReport writes the member name into the path, so ByStatus posts to
    /// "/reports/ByStatus".
    /// </summary>
    public enum ReportType
    {
        ByStatus
    }

    public enum SkuStatus
    {
        Available_For_Purchase,
        Excluded,
        Under_Jet_Review,
        Unauthorized,
        Archived
    }

    public class SkuReportItem
    {
        public string productId { get; set; }
        /// <summary>
        /// The report's JSON key must match this name, ignoring case, for Json.NET to fill it.
        /// </summary>
        public SkuStatusAndSubStatus SkuStatuAndSubStatus { get; set; }
    }

    public class SkuStatusAndSubStatus
    {
        /// <summary>
        /// Json.NET reads an enum from a string equal to a member name, ignoring case, or from a
        /// number. Any other text makes the report fail to deserialize.
        /// </summary>
        public SkuStatus status { get; set; }
        public List<string> substatus { get; set; }
    }

    #endregion
}
