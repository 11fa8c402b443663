// Small working replacement of the Amazon MWS Orders (2013-09-01) client library, which can't be had: the calls and
// the members the program uses, sent to the ServiceURL it is given and read from the XML answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AmazonMws;
using MarketplaceWebServiceOrders.Model;

namespace MarketplaceWebServiceOrders
{
    public interface MarketplaceWebServiceOrders
    {
        GetOrderResponse GetOrder(GetOrderRequest request);
        ListOrdersResponse ListOrders(ListOrdersRequest request);
        ListOrdersByNextTokenResponse ListOrdersByNextToken(ListOrdersByNextTokenRequest request);
        ListOrderItemsResponse ListOrderItems(ListOrderItemsRequest request);
        ListOrderItemsByNextTokenResponse ListOrderItemsByNextToken(ListOrderItemsByNextTokenRequest request);
    }

    public class MarketplaceWebServiceOrdersConfig
    {
        public string ServiceURL { get; set; }
    }

    /// <summary>
    /// Carries only the message and ErrorCode and does not implement IMwsException, so
    /// MwsConnection fills in no status, type, request id or XML; the library's exception also
    /// gives StatusCode, ErrorType, RequestId and XML.
    /// </summary>
    public class MarketplaceWebServiceOrdersException : Exception
    {
        public MarketplaceWebServiceOrdersException(string message, string errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; private set; }
    }

    public class MarketplaceWebServiceOrdersClient : MarketplaceWebServiceOrders
    {
        private const string PATH = "/Orders/2013-09-01";
        private readonly MwsConnection connection;
        private readonly MarketplaceWebServiceOrdersConfig config;

        public MarketplaceWebServiceOrdersClient(string accessKeyId, string secretAccessKey, string applicationName, string applicationVersion, MarketplaceWebServiceOrdersConfig config)
        {
            // The user agent is just name/version; the library adds further details, such as the
            // language, in parentheses.
            connection = new MwsConnection(accessKeyId, secretAccessKey, applicationName + "/" + applicationVersion);
            this.config = config;
        }

        public GetOrderResponse GetOrder(GetOrderRequest request)
        {
            var fields = new Dictionary<string, string> { { "SellerId", request.SellerId } };
            for (int i = 0; i < request.AmazonOrderId.Count; i++)
                fields.Add("AmazonOrderId.Id." + (i + 1), request.AmazonOrderId[i]);
            return Call<GetOrderResponse>("GetOrder", fields);
        }

        public ListOrdersResponse ListOrders(ListOrdersRequest request)
        {
            // LastUpdatedAfter and LastUpdatedBefore are always sent, even when the caller never
            // set them; the library sends only the dates that were set.
            var fields = new Dictionary<string, string>
            {
                { "SellerId", request.SellerId },
                { "LastUpdatedAfter", MwsConnection.Date(request.LastUpdatedAfter) },
                { "LastUpdatedBefore", MwsConnection.Date(request.LastUpdatedBefore) }
            };
            for (int i = 0; i < request.MarketplaceId.Count; i++)
                fields.Add("MarketplaceId.Id." + (i + 1), request.MarketplaceId[i]);
            return Call<ListOrdersResponse>("ListOrders", fields);
        }

        public ListOrdersByNextTokenResponse ListOrdersByNextToken(ListOrdersByNextTokenRequest request)
        {
            return Call<ListOrdersByNextTokenResponse>("ListOrdersByNextToken", new Dictionary<string, string> { { "SellerId", request.SellerId }, { "NextToken", request.NextToken } });
        }

        public ListOrderItemsResponse ListOrderItems(ListOrderItemsRequest request)
        {
            return Call<ListOrderItemsResponse>("ListOrderItems", new Dictionary<string, string> { { "SellerId", request.SellerId }, { "AmazonOrderId", request.AmazonOrderId } });
        }

        public ListOrderItemsByNextTokenResponse ListOrderItemsByNextToken(ListOrderItemsByNextTokenRequest request)
        {
            return Call<ListOrderItemsByNextTokenResponse>("ListOrderItemsByNextToken", new Dictionary<string, string> { { "SellerId", request.SellerId }, { "NextToken", request.NextToken } });
        }

        private T Call<T>(string action, Dictionary<string, string> fields)
        {
            return MwsConnection.Parse<T>(connection.Call(config.ServiceURL, PATH, "2013-09-01", action, fields, (message, code) => new MarketplaceWebServiceOrdersException(message, code)));
        }
    }
}

namespace MarketplaceWebServiceOrders.Model
{
    internal static class Xmlns
    {
        public const string ORDERS = "https://mws.amazonservices.com/Orders/2013-09-01";
    }

    public class GetOrderRequest
    {
        public string SellerId { get; set; }
        public List<string> AmazonOrderId { get; set; }
    }

    public class ListOrdersRequest
    {
        public string SellerId { get; set; }
        public DateTime LastUpdatedAfter { get; set; }
        public DateTime LastUpdatedBefore { get; set; }
        public List<string> MarketplaceId { get; set; }
    }

    public class ListOrdersByNextTokenRequest
    {
        public string SellerId { get; set; }
        public string NextToken { get; set; }
    }

    public class ListOrderItemsRequest
    {
        public string SellerId { get; set; }
        public string AmazonOrderId { get; set; }
    }

    public class ListOrderItemsByNextTokenRequest
    {
        public string SellerId { get; set; }
        public string NextToken { get; set; }
    }

    [XmlRoot(Namespace = Xmlns.ORDERS)]
    public class GetOrderResponse
    {
        public GetOrderResult GetOrderResult { get; set; }
    }

    [XmlType(Namespace = Xmlns.ORDERS)]
    public class GetOrderResult
    {
        [XmlArrayItem("Order")]
        public List<Order> Orders { get; set; }
    }

    [XmlRoot(Namespace = Xmlns.ORDERS)]
    public class ListOrdersResponse
    {
        public ListOrdersResult ListOrdersResult { get; set; }
    }

    [XmlType(Namespace = Xmlns.ORDERS)]
    public class ListOrdersResult
    {
        public string NextToken { get; set; }

        [XmlArrayItem("Order")]
        public List<Order> Orders { get; set; }
    }

    [XmlRoot(Namespace = Xmlns.ORDERS)]
    public class ListOrdersByNextTokenResponse
    {
        public ListOrdersResult ListOrdersByNextTokenResult { get; set; }
    }

    [XmlRoot(Namespace = Xmlns.ORDERS)]
    public class ListOrderItemsResponse
    {
        public ListOrderItemsResult ListOrderItemsResult { get; set; }
    }

    [XmlType(Namespace = Xmlns.ORDERS)]
    public class ListOrderItemsResult
    {
        public string NextToken { get; set; }

        [XmlArrayItem("OrderItem")]
        public List<OrderItem> OrderItems { get; set; }
    }

    [XmlRoot(Namespace = Xmlns.ORDERS)]
    public class ListOrderItemsByNextTokenResponse
    {
        public ListOrderItemsResult ListOrderItemsByNextTokenResult { get; set; }
    }

    [XmlType(Namespace = Xmlns.ORDERS)]
    public class Order
    {
        public string AmazonOrderId { get; set; }
        public DateTime PurchaseDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
        public string OrderStatus { get; set; }
        public string FulfillmentChannel { get; set; }
        public string ShipServiceLevel { get; set; }
        public Money OrderTotal { get; set; }
        public string BuyerName { get; set; }
        public string MarketplaceId { get; set; }
    }

    [XmlType(Namespace = Xmlns.ORDERS)]
    public class OrderItem
    {
        public string ASIN { get; set; }
        public string SellerSKU { get; set; }
        public string OrderItemId { get; set; }
        public string Title { get; set; }
        public decimal QuantityOrdered { get; set; }
        public decimal QuantityShipped { get; set; }
        public Money ItemPrice { get; set; }
        public Money ItemTax { get; set; }
        public Money ShippingPrice { get; set; }
        public Money ShippingTax { get; set; }
    }

    [XmlType(Namespace = Xmlns.ORDERS)]
    public class Money
    {
        public string CurrencyCode { get; set; }
        public string Amount { get; set; }
    }
}
