/*
 * Holds the order client together with the classes for the GetOrderList criteria and its result.
 * GetOrderList passes accountID and an OrderCriteria to Invoke. Each returned item is an
 * OrderResponseItem, or an OrderResponseDetailComplete when the reply's xsi:type names that
 * subclass. The credential and status types repeat FulfillmentService's names but are distinct
 * types in this namespace.
 */
using System;
using System.Xml.Serialization;

namespace Calvino.IntegrationLibrary.ChannelAdvisorApi.OrderService
{
    /// <summary>
    /// ChannelAdvisor's order service (OrderService.asmx): the orders of an account.
    /// </summary>
    public class OrderService : ChannelAdvisorSoapClient
    {
        public OrderService()
            : base("OrderService.asmx")
        {
        }

        /// <summary>
        /// Must be set before GetOrderList, because Invoke serializes it into the header.
        /// </summary>
        public APICredentials APICredentialsValue { get; set; }

        /// <summary>
        /// A null orderCriteria is left out of the request.
        /// </summary>
        public APIResultOfArrayOfOrderResponseItem GetOrderList(string accountID, OrderCriteria orderCriteria)
        {
            return Invoke<APIResultOfArrayOfOrderResponseItem>("GetOrderList", APICredentialsValue, "accountID", accountID, "orderCriteria", orderCriteria);
        }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class APICredentials
    {
        public string DeveloperKey { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Only these two texts deserialize; any other status text, such as "Error", throws
    /// InvalidOperationException.
    /// </summary>
    public enum ResultStatus
    {
        Success,
        Failure
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class OrderCriteria
    {
        /// <summary>
        /// XmlSerializer writes a null nullable value as an element marked xsi:nil rather than
        /// leaving the element out.
        /// </summary>
        public DateTime? StatusUpdateFilterBeginTimeGMT { get; set; }
        public DateTime? StatusUpdateFilterEndTimeGMT { get; set; }
        /// <summary>
        /// IDs go out as "int" children of OrderIDList.
        /// </summary>
        [XmlArrayItem("int")]
        public int[] OrderIDList { get; set; }
        public string DetailLevel { get; set; }
        public int? PageNumberFilter { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class APIResultOfArrayOfOrderResponseItem
    {
        public ResultStatus Status { get; set; }
        public string Message { get; set; }
        [XmlArrayItem("OrderResponseItem")]
        public OrderResponseItem[] ResultData { get; set; }
    }

    /// <summary>
    /// XmlInclude lets an element carrying xsi:type="OrderResponseDetailComplete" deserialize into
    /// the subclass, so callers type-test each ResultData item to reach its status, shipping and
    /// cart.
    /// </summary>
    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    [XmlInclude(typeof(OrderResponseDetailComplete))]
    public class OrderResponseItem
    {
        public int OrderID { get; set; }
        public string ClientOrderIdentifier { get; set; }
        /// <summary>
        /// Nullable, so a nil element reads as null instead of failing.
        /// </summary>
        public DateTime? OrderTimeGMT { get; set; }
        /// <summary>
        /// Read as xs:decimal, which is independent of the thread's culture.
        /// </summary>
        public decimal TotalOrderAmount { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class OrderResponseDetailComplete : OrderResponseItem
    {
        /// <summary>
        /// Filled in only on the subclass.
        /// </summary>
        public OrderStatus OrderStatus { get; set; }
        public ShippingInfo ShippingInfo { get; set; }
        public ShoppingCart ShoppingCart { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class OrderStatus
    {
        public string PaymentStatus { get; set; }
        public string ShippingStatus { get; set; }
        public string OrderRefundStatus { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class ShippingInfo
    {
        public string ShippingClass { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class ShoppingCart
    {
        /// <summary>
        /// Each line is an OrderLineItemItem child of LineItemSKUList.
        /// </summary>
        [XmlArrayItem("OrderLineItemItem")]
        public OrderLineItemItem[] LineItemSKUList { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class OrderLineItemItem
    {
        public int LineItemID { get; set; }
        public string SKU { get; set; }
        public string Title { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public string ItemSaleSource { get; set; }
    }
}
