/*
 * Holds the fulfillment client together with the classes that XmlSerializer maps to its request
 * and result XML. Each method hands its arguments to Invoke as name and value pairs, using the
 * service's parameter names, with APICredentialsValue in the header. Each result is a Status, a
 * Message and an array of responses. Property names equal element names, and XmlType places every
 * class in the service namespace.
 */
using System;
using System.Xml.Serialization;

namespace Calvino.IntegrationLibrary.ChannelAdvisorApi.FulfillmentService
{
    /// <summary>
    /// ChannelAdvisor's fulfillment service (FulfillmentService.asmx): an order's fulfillments and their shipment.
    /// </summary>
    public class FulfillmentService : ChannelAdvisorSoapClient
    {
        /// <summary>
        /// The page is appended to the configured base URL.
        /// </summary>
        public FulfillmentService()
            : base("FulfillmentService.asmx")
        {
        }

        /// <summary>
        /// Must be set before any call, because every request header serializes it.
        /// </summary>
        public APICredentials APICredentialsValue { get; set; }

        /// <summary>
        /// Either list may be null and is then left out of the request; the string list goes out
        /// with "string" items.
        /// </summary>
        public APIResultOfArrayOfOrderFulfillmentResponse GetOrderFulfillmentDetailList(string accountID, int[] orderIDList, string[] clientOrderIdentifierList)
        {
            return Invoke<APIResultOfArrayOfOrderFulfillmentResponse>("GetOrderFulfillmentDetailList", APICredentialsValue, "accountID", accountID,
                "orderIDList", orderIDList, "clientOrderIdentifierList", clientOrderIdentifierList);
        }

        /// <summary>
        /// orderID is always sent, even when it is 0, because it is a value type, while a null
        /// clientOrderIdentifier or fulfillmentUpdateList is left out.
        /// </summary>
        public APIResultOfArrayOfFulfillmentUpdateResponse UpdateOrderFulfillments(string accountID, int orderID, string clientOrderIdentifier, FulfillmentUpdateSubmit[] fulfillmentUpdateList)
        {
            return Invoke<APIResultOfArrayOfFulfillmentUpdateResponse>("UpdateOrderFulfillments", APICredentialsValue, "accountID", accountID,
                "orderID", orderID, "clientOrderIdentifier", clientOrderIdentifier, "fulfillmentUpdateList", fulfillmentUpdateList);
        }
    }

    /// <summary>
    /// Carries the same elements as OrderService's APICredentials but is a separate type, so each
    /// client needs its own instance.
    /// </summary>
    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class APICredentials
    {
        public string DeveloperKey { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// XmlSerializer matches the status text against these names exactly; any other text makes
    /// deserialization throw InvalidOperationException.
    /// </summary>
    public enum ResultStatus
    {
        Success,
        Failure,
        Error
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class APIResultOfArrayOfOrderFulfillmentResponse
    {
        public ResultStatus Status { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Items are read from OrderFulfillmentResponse children of a ResultData wrapper; if the
        /// wrapper is absent, the property stays null.
        /// </summary>
        [XmlArrayItem("OrderFulfillmentResponse")]
        public OrderFulfillmentResponse[] ResultData { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class OrderFulfillmentResponse
    {
        public int OrderID { get; set; }
        /// <summary>
        /// Each fulfillment is a FulfillmentDetailResponse child of FulfillmentList.
        /// </summary>
        [XmlArrayItem("FulfillmentDetailResponse")]
        public FulfillmentDetailResponse[] FulfillmentList { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class FulfillmentDetailResponse
    {
        public int FulfillmentID { get; set; }
        public string TrackingNumber { get; set; }
        /// <summary>
        /// Each line of the fulfillment is a FulfillmentItemResponse child of ItemList.
        /// </summary>
        [XmlArrayItem("FulfillmentItemResponse")]
        public FulfillmentItemResponse[] ItemList { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class FulfillmentItemResponse
    {
        public string SKU { get; set; }
        /// <summary>
        /// An absent element leaves the default of 0.
        /// </summary>
        public int Quantity { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class APIResultOfArrayOfFulfillmentUpdateResponse
    {
        public ResultStatus Status { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// There is one item per submitted fulfillment, each holding the service's message for it.
        /// </summary>
        [XmlArrayItem("FulfillmentUpdateResponse")]
        public FulfillmentUpdateResponse[] ResultData { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class FulfillmentUpdateResponse
    {
        public int FulfillmentID { get; set; }
        public string Message { get; set; }
    }

    [XmlType(Namespace = ChannelAdvisorSoapClient.Namespace)]
    public class FulfillmentUpdateSubmit
    {
        /// <summary>
        /// FulfillmentID selects which of the order's fulfillments the update applies to.
        /// </summary>
        public int FulfillmentID { get; set; }
        public string FulfillmentType { get; set; }
        public string FulfillmentStatus { get; set; }
        public string CarrierCode { get; set; }
        public string ClassCode { get; set; }
        public string TrackingNumber { get; set; }
        /// <summary>
        /// Being non-nullable, the value is always sent; if it is never set, the request carries
        /// DateTime.MinValue, 0001-01-01T00:00:00.
        /// </summary>
        public DateTime ShippedDateGMT { get; set; }
    }
}
