/*
 * Defines the XML messages of the Newegg order calls. Each request and response is grouped in its
 * own static class, so same-named types such as NeweggAPIRequest can coexist. The client
 * serializes a request type, sends it, and deserializes the answer into the matching response
 * type, so element names come from class and property names unless an attribute renames them. A
 * shipment is serialized on its own and carried as text inside UpdateOrderStatus.
 */
using System.Xml.Serialization;

namespace Calvino.IntegrationLibrary.NeweggMarketplace
{
    /// <summary>
    /// The order list request (OperationType OrderInfo).
    /// </summary>
    public static class GetOrderInfoRequest
    {
        /// <summary>
        /// The root element takes the class name NeweggAPIRequest, and OperationType is written as
        /// the enum member's name, OrderInfo.
        /// </summary>
        public class NeweggAPIRequest
        {
            public NeweggAPIRequestOperationType OperationType { get; set; }
            public NeweggAPIRequestRequestBody RequestBody { get; set; }
        }

        public enum NeweggAPIRequestOperationType
        {
            OrderInfo
        }

        public class NeweggAPIRequestRequestBody
        {
            public NeweggAPIRequestRequestBodyRequestCriteria RequestCriteria { get; set; }
        }

        public class NeweggAPIRequestRequestBodyRequestCriteria
        {
            /// <summary>
            /// Kept as text, so the date is sent in whatever format the caller puts in it.
            /// </summary>
            public string OrderDateFrom { get; set; }
            public int OrderDownloaded { get; set; }
            /// <summary>
            /// XmlSerializer writes OrderDownloaded only when this flag is true. Left false, the
            /// criteria carry no download filter, and the default 0 is not sent.
            /// </summary>
            [XmlIgnore]
            public bool OrderDownloadedSpecified { get; set; }
        }
    }

    public static class GetOrderInfoResponse
    {
        public class NeweggAPIResponse
        {
            public NeweggAPIResponseResponseBody ResponseBody { get; set; }
        }

        public class NeweggAPIResponseResponseBody
        {
            public PageInfo PageInfo { get; set; }
            /// <summary>
            /// Each order is an OrderInfo element inside an OrderInfoList wrapper.
            /// </summary>
            [XmlArrayItem("OrderInfo")]
            public OrderInfo[] OrderInfoList { get; set; }
        }

        public class PageInfo
        {
            public int TotalCount { get; set; }
        }

        public class OrderInfo
        {
            public string SellerID { get; set; }
            public string OrderNumber { get; set; }
            public string InvoiceNumber { get; set; }
            /// <summary>
            /// XML booleans accept true, false, 1 or 0.
            /// </summary>
            public bool OrderDownloaded { get; set; }
            /// <summary>
            /// A string, so the date is passed on unparsed. The decimal and int fields, by
            /// contrast, must hold valid XML numbers, or deserialization fails.
            /// </summary>
            public string OrderDate { get; set; }
            public int OrderStatus { get; set; }
            public string OrderStatusDescription { get; set; }
            public string CustomerName { get; set; }
            public string CustomerPhoneNumber { get; set; }
            public string CustomerEmailAddress { get; set; }
            public string ShipToAddress1 { get; set; }
            public string ShipToAddress2 { get; set; }
            public string ShipToCityName { get; set; }
            public string ShipToStateCode { get; set; }
            public string ShipToZipCode { get; set; }
            public string ShipToCountryCode { get; set; }
            public string ShipService { get; set; }
            public string ShipToFirstName { get; set; }
            public string ShipToLastName { get; set; }
            public string ShipToCompany { get; set; }
            public decimal OrderItemAmount { get; set; }
            public decimal ShippingAmount { get; set; }
            public decimal DiscountAmount { get; set; }
            public decimal RefundAmount { get; set; }
            public decimal OrderTotalAmount { get; set; }
            public int OrderQty { get; set; }
            public bool IsAutoVoid { get; set; }
            public int SalesChannel { get; set; }
            public int FulfillmentOption { get; set; }
            /// <summary>
            /// Items sit in an ItemInfoList wrapper, one ItemInfo element each.
            /// </summary>
            [XmlArrayItem("ItemInfo")]
            public ItemInfo[] ItemInfoList { get; set; }
        }

        public class ItemInfo
        {
            public string SellerPartNumber { get; set; }
            public string NeweggItemNumber { get; set; }
            public string MfrPartNumber { get; set; }
            public string UPCCode { get; set; }
            public string Description { get; set; }
            public int OrderedQty { get; set; }
            public int ShippedQty { get; set; }
            public decimal UnitPrice { get; set; }
            public decimal ExtendUnitPrice { get; set; }
            public decimal UnitShippingCharge { get; set; }
            public decimal ExtendShippingCharge { get; set; }
            public int Status { get; set; }
            public string StatusDescription { get; set; }
        }
    }

    /// <summary>
    /// The confirmation that the orders were downloaded (OperationType OrderConfirmation).
    /// </summary>
    public static class OrderConfirmRequest
    {
        public class NeweggAPIRequest
        {
            public NeweggAPIRequestOperationType OperationType { get; set; }
            public NeweggAPIRequestRequestBody RequestBody { get; set; }
        }

        public enum NeweggAPIRequestOperationType
        {
            OrderConfirmation
        }

        public class NeweggAPIRequestRequestBody
        {
            public NeweggAPIRequestRequestBodyDownloadedOrderList DownloadedOrderList { get; set; }
        }

        public class NeweggAPIRequestRequestBodyDownloadedOrderList
        {
            /// <summary>
            /// XmlElement on the array writes one OrderNumber element per order directly under
            /// DownloadedOrderList, with no wrapper; an array of three numbers gives three sibling
            /// elements.
            /// </summary>
            [XmlElement("OrderNumber")]
            public string[] OrderNumber { get; set; }
        }
    }

    public static class OrderConfirmResponse
    {
        public class NeweggAPIResponse
        {
            public NeweggAPIResponseResponseBody ResponseBody { get; set; }
        }

        public class NeweggAPIResponseResponseBody
        {
            public DownloadedOrderList DownloadedOrderList { get; set; }
        }

        public class DownloadedOrderList
        {
            /// <summary>
            /// Read the same way, from the response's repeated OrderNumber elements.
            /// </summary>
            [XmlElement("OrderNumber")]
            public string[] OrderNumber { get; set; }
        }
    }

    public static class GetOrderStatusResponse
    {
        /// <summary>
        /// The whole answer to GetOrderStatus; its root element must be QueryOrderStatusInfo for
        /// deserialization to succeed.
        /// </summary>
        public class QueryOrderStatusInfo
        {
            public string OrderNumber { get; set; }
            public int OrderStatusCode { get; set; }
            public string OrderStatusName { get; set; }
            public bool OrderDownloaded { get; set; }
        }
    }

    public static class UpdateOrderStatusRequest
    {
        /// <summary>
        /// An order status change: Action 2 ships the order, Value holds the shipment.
        /// </summary>
        public class UpdateOrderStatus
        {
            /// <summary>
            /// Both properties are strings, so the action code and the shipment go out as element
            /// text, and the shipment's XML is escaped inside Value.
            /// </summary>
            public string Action { get; set; }
            public string Value { get; set; }
        }
    }

    public static class ShipmentRequest
    {
        /// <summary>
        /// The root Shipment holds a Header and a PackageList. SONumber is an int, so the order
        /// number must already be numeric when it is placed here.
        /// </summary>
        public class Shipment
        {
            public ShipmentHeader Header { get; set; }
            public ShipmentPackageList PackageList { get; set; }
        }

        public class ShipmentHeader
        {
            public string SellerID { get; set; }
            public int SONumber { get; set; }
        }

        public class ShipmentPackageList
        {
            /// <summary>
            /// Packages repeat directly inside PackageList, while each package's items sit in an
            /// ItemList wrapper as Item elements.
            /// </summary>
            [XmlElement("Package")]
            public ShipmentPackageListPackage[] Package { get; set; }
        }

        public class ShipmentPackageListPackage
        {
            public string TrackingNumber { get; set; }
            public string ShipCarrier { get; set; }
            public string ShipService { get; set; }
            [XmlArrayItem("Item")]
            public ShipmentPackageListPackageItem[] ItemList { get; set; }
        }

        public class ShipmentPackageListPackageItem
        {
            public string SellerPartNumber { get; set; }
            public string NeweggItemNumber { get; set; }
            public int ShippedQty { get; set; }
        }
    }
}

namespace Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentResponse
{
    /// <summary>
    /// The answer to SendTracking, kept in its own namespace; its root element is
    /// UpdateOrderStatusInfo.
    /// </summary>
    public class UpdateOrderStatusInfo
    {
        public UpdateOrderStatusInfoResult Result { get; set; }
        public UpdateOrderStatusInfoPackageProcessingSummary PackageProcessingSummary { get; set; }
    }

    public class UpdateOrderStatusInfoResult
    {
        public string OrderNumber { get; set; }
        public string OrderStatus { get; set; }
        public UpdateOrderStatusInfoResultShipment Shipment { get; set; }
    }

    public class UpdateOrderStatusInfoResultShipment
    {
        /// <summary>
        /// Per-package results, each carrying the package's TrackingNumber and a ProcessResult
        /// text.
        /// </summary>
        [XmlArrayItem("Package")]
        public UpdateOrderStatusInfoResultShipmentPackage[] PackageList { get; set; }
    }

    public class UpdateOrderStatusInfoResultShipmentPackage
    {
        public string TrackingNumber { get; set; }
        public string ProcessResult { get; set; }
    }

    public class UpdateOrderStatusInfoPackageProcessingSummary
    {
        /// <summary>
        /// Kept as a string and not converted here, so a caller must compare or parse it.
        /// </summary>
        public string FailCount { get; set; }
    }
}
