/*
 * Calls the Newegg Marketplace API through WebClient. Order calls send and parse XML at the
 * caller's serviceUrl with the caller's httpMethod. Datafeed, report and item calls send JSON
 * under the configured API root, with the seller id as a query parameter. Every request passes
 * through Send, which adds the authorization id and secret key as headers, so a client keeps
 * nothing between calls beyond its readonly constructor values. Item updates catch a WebException
 * and report its message through a ref status, while the other calls let it propagate.
 */
using System;
using System.Configuration;
using System.Net;
using System.Text;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentResponse;
using Newtonsoft.Json;

namespace Calvino.IntegrationLibrary.NeweggMarketplace
{
    /// <summary>
    /// The Newegg Marketplace API: orders in XML at the service URL the caller gives (the order number is added to its
    /// path where one is named), datafeeds, reports and per-item price and stock in JSON under the appSetting
    /// NeweggApiUrl. Each request carries the seller's authorization id and secret key.
    /// </summary>
    public class NeweggMarketplaceWebServiceClient
    {
        /// <summary>
        /// Read once per instance. The trailing slash is trimmed because every path passed to
        /// ApiUrl starts with one. A missing setting leaves an empty root, so ApiUrl then builds a
        /// URL with no host.
        /// </summary>
        private readonly string apiUrl = (ConfigurationManager.AppSettings["NeweggApiUrl"] ?? "").TrimEnd('/');
        private readonly string apiAuthorizationId;
        private readonly string secretKey;
        private readonly string sellerId;
        private readonly string serviceUrl;
        private readonly string httpMethod;

        /// <summary>
        /// Takes the authorization id and secret key from the appSettings NeweggApiAuthorizationId
        /// and NeweggSecretKey. Like the three-argument form, it leaves serviceUrl and httpMethod
        /// null, so the order calls need the five-argument constructor.
        /// </summary>
        public NeweggMarketplaceWebServiceClient(string sellerId)
            : this(ConfigurationManager.AppSettings["NeweggApiAuthorizationId"], ConfigurationManager.AppSettings["NeweggSecretKey"], sellerId)
        {
        }

        public NeweggMarketplaceWebServiceClient(string apiAuthorizationId, string secretKey, string sellerId)
            : this(apiAuthorizationId, secretKey, sellerId, null, null)
        {
        }

        /// <summary>
        /// serviceUrl and httpMethod are read only by the order calls.
        /// </summary>
        public NeweggMarketplaceWebServiceClient(string apiAuthorizationId, string secretKey, string sellerId, string serviceUrl, string httpMethod)
        {
            this.apiAuthorizationId = apiAuthorizationId;
            this.secretKey = secretKey;
            this.sellerId = sellerId;
            this.serviceUrl = serviceUrl;
            this.httpMethod = httpMethod;
        }

        #region Orders

        public GetOrderInfoResponse.NeweggAPIResponse GetOrderInfo(GetOrderInfoRequest.NeweggAPIRequest request)
        {
            return SendXml<GetOrderInfoResponse.NeweggAPIResponse>(serviceUrl, SerializationUtil.XmlSerialize(request));
        }

        public OrderConfirmResponse.NeweggAPIResponse ConfirmOrderDownloaded(OrderConfirmRequest.NeweggAPIRequest request)
        {
            return SendXml<OrderConfirmResponse.NeweggAPIResponse>(serviceUrl, SerializationUtil.XmlSerialize(request));
        }

        /// <summary>
        /// Sends no body. With an httpMethod of GET, Send turns this into a DownloadString; with
        /// any other method, an empty body is uploaded.
        /// </summary>
        public GetOrderStatusResponse.QueryOrderStatusInfo GetOrderStatus(string orderNumber)
        {
            return SendXml<GetOrderStatusResponse.QueryOrderStatusInfo>(OrderUrl(orderNumber), null);
        }

        /// <summary>
        /// Ships the order's packages: an UpdateOrderStatus of action 2 (ship order) whose value is the shipment.
        /// </summary>
        public UpdateOrderStatusInfo SendTracking(string orderNumber, ShipmentRequest.Shipment shipment)
        {
            // The shipment is serialized first and stored as the string Value, so in the outer
            // document it appears as escaped XML text rather than as child elements.
            var request = new UpdateOrderStatusRequest.UpdateOrderStatus { Action = "2", Value = SerializationUtil.XmlSerialize(shipment) };
            return SendXml<UpdateOrderStatusInfo>(OrderUrl(orderNumber), SerializationUtil.XmlSerialize(request));
        }

        // the service URL with the order number at the end of its path
        private string OrderUrl(string orderNumber)
        {
            // Keeps any query after the order number. A serviceUrl of base?sellerid=S with order
            // 123 gives base/123?sellerid=S, and a URL without a '?' gives base/123.
            int query = serviceUrl.IndexOf('?');
            return query < 0 ? serviceUrl + "/" + orderNumber : serviceUrl.Substring(0, query) + "/" + orderNumber + serviceUrl.Substring(query);
        }

        private T SendXml<T>(string url, string body)
        {
            // Both directions go through SerializationUtil, and both the Accept and Content-Type
            // headers are application/xml.
            return SerializationUtil.XmlDeserialize<T>(Send(httpMethod, url, body, "application/xml"));
        }

        #endregion

        #region Datafeeds and reports

        /// <summary>
        /// Submits a feed of the type (SubmitInventoryFeed, SubmitPriceFeed, ...), or asks for the status of the feeds
        /// of a GetFeedStatusRequest; Newegg's JSON answer.
        /// </summary>
        public string GetFeedSubmitRequestResponse(string requestType, string jsonBody)
        {
            // Only the exact, case-sensitive name GetFeedStatusRequest is a status query, sent as
            // a PUT to feeds/status. Any other name is submitted as a feed, so SubmitPriceFeed
            // gives .../submitfeed?sellerid=S&requesttype=SubmitPriceFeed.
            if (requestType == "GetFeedStatusRequest")
                return Send("PUT", ApiUrl("/datafeedmgmt/feeds/status", null), jsonBody, "application/json");
            return Send("POST", ApiUrl("/datafeedmgmt/feeds/submitfeed", "&requesttype=" + Uri.EscapeDataString(requestType)), jsonBody, "application/json");
        }

        public string GetFeedResultRequestResponse(string requestId)
        {
            // This is a GET, so Send sets no Content-Type and asks for JSON. The request id is
            // escaped as a path segment.
            return Send("GET", ApiUrl("/datafeedmgmt/feeds/result/" + Uri.EscapeDataString(requestId), null), null, null);
        }

        public string GetReportSubmitRequestResponse(string json)
        {
            return Send("POST", ApiUrl("/reportmgmt/report/submitrequest", null), json, "application/json");
        }

        public string GetReportStatusRequestResponse(string json)
        {
            // Status and result queries are PUTs that carry a JSON body, not GETs.
            return Send("PUT", ApiUrl("/reportmgmt/report/status", null), json, "application/json");
        }

        public string GetReportResultRequestResponse(string json)
        {
            return Send("PUT", ApiUrl("/reportmgmt/report/result", null), json, "application/json");
        }

        #endregion

        #region Items

        public void UpdateProductInventoryAndPrice(string sellerPartNumber, int qty, decimal price, decimal? msrp, decimal? map, bool checkoutMap, ref string status)
        {
            // Prices go out as strings with two decimals (19.5 becomes 19.50), the quantity as
            // plain integer text, and CheckoutMAP as 1 or 0. JsonConvert writes the anonymous
            // properties under exactly these names.
            UpdateItem("inventoryandprice", new { Type = "1", Value = sellerPartNumber, Inventory = qty.ToString(), SellingPrice = price.ToString("0.00"),
                MSRP = Amount(msrp), MAP = Amount(map), CheckoutMAP = checkoutMap ? "1" : "0" }, ref status);
        }

        public void UpdateProductInventory(string sellerPartNumber, int qty, ref string status)
        {
            UpdateItem("inventory", new { Type = "1", Value = sellerPartNumber, Inventory = qty.ToString() }, ref status);
        }

        public void UpdateProductPrice(string sellerPartNumber, decimal price, decimal? msrp, decimal? map, bool checkoutMap, ref string status)
        {
            UpdateItem("price", new { Type = "1", Value = sellerPartNumber, SellingPrice = price.ToString("0.00"), MSRP = Amount(msrp), MAP = Amount(map),
                CheckoutMAP = checkoutMap ? "1" : "0" }, ref status);
        }

        /// <summary>
        /// A missing amount becomes an empty string rather than being left out, so the MSRP and MAP
        /// properties are always present in the JSON.
        /// </summary>
        private static string Amount(decimal? amount)
        {
            return amount.HasValue ? amount.Value.ToString("0.00") : "";
        }

        // status is Newegg's answer when it refuses the update
        private void UpdateItem(string what, object item, ref string status)
        {
            // Only a WebException is caught. A non-success HTTP status, which WebClient raises as
            // one, or a connection failure sets status to its message. Success leaves status as
            // the caller passed it, and any other exception propagates.
            try
            {
                Send("PUT", ApiUrl("/contentmgmt/item/" + what, null), JsonConvert.SerializeObject(item), "application/json");
            }
            catch (WebException ex)
            {
                status = ex.Message;
            }
        }

        private string ApiUrl(string path, string query)
        {
            // The query argument is appended after sellerid, so it must begin with '&', and a null
            // seller id is sent as an empty value. For example, path /contentmgmt/item/price and
            // seller A B give the root followed by /contentmgmt/item/price?sellerid=A%20B.
            return apiUrl + path + "?sellerid=" + Uri.EscapeDataString(sellerId ?? "") + query;
        }

        #endregion

        private string Send(string method, string url, string body, string contentType)
        {
            // A new WebClient is created for each call and disposed afterward. UTF-8 is used both
            // to encode the body and to decode the response text.
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers["Authorization"] = apiAuthorizationId;
                client.Headers["SecretKey"] = secretKey;
                // Accept mirrors the body's type; a GET passes none and so asks for JSON.
                client.Headers[HttpRequestHeader.Accept] = contentType ?? "application/json";
                if (method == "GET")
                    return client.DownloadString(url);
                // Content-Type is set only for uploads, and a null body is sent as an empty
                // string.
                client.Headers[HttpRequestHeader.ContentType] = contentType;
                return client.UploadString(url, method, body ?? "");
            }
        }
    }

    /// <summary>
    /// The settings of the Newegg account (the client reads them from the configuration).
    /// </summary>
    public class NeweggMarketplaceConfig
    {
    }
}
