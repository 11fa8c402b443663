/*
 * Wraps the marketplace's v3 XML endpoints for orders, feeds, prices, inventory and items. Every
 * public method builds a path and an optional XML body and calls Send, or SendForBytes for binary
 * answers. SendForBytes signs each request with the consumer id, full URL, method and a
 * millisecond timestamp, then reads the answer. Outcomes come back through out or ref strings: a
 * status of 300 or above yields a null body plus an error text. Callers test that text, or the
 * null result, before the body is deserialized with SerializationUtil. The instance holds only its
 * constructor settings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary.Walmart.PurchaseOrderV3;
using Org.BouncyCastle.Security;

namespace Calvino.IntegrationLibrary.Walmart
{
    /// <summary>
    /// The Walmart Marketplace API (v3, XML): each request is signed with the consumer id and private key.
    /// </summary>
    public class WalmartWebServiceClient
    {
        private readonly string apiHost;
        private readonly string consumerId;
        /// <summary>
        /// Base64 PKCS#8 text, decoded again by Sign on every request.
        /// </summary>
        private readonly string privateKey;
        private readonly string consumerChannelType;

        public WalmartWebServiceClient(string apiHost, string consumerId, string privateKey, string consumerChannelType)
        {
            // The trailing slash is trimmed because every path begins with "/". A host ending in
            // "/" would otherwise produce "//v3/...".
            this.apiHost = apiHost.TrimEnd('/');
            this.consumerId = consumerId;
            this.privateKey = privateKey;
            this.consumerChannelType = consumerChannelType;
        }

        #region Orders

        /// <summary>
        /// A page of the purchase orders in the status created since the date, or the page nextCursor names; null
        /// when there are none, or with the error.
        /// </summary>
        public ordersListType GetPurchaseOrdersByStatus(string status, string createdStartDate, string cursor, string nextCursor, out string error)
        {
            // A nextCursor from an earlier page is appended unchanged after /v3/orders, so it must
            // carry its own leading "?"; status and date are then ignored. Otherwise the query is
            // built from the escaped status, date and optional cursor.
            string query = !string.IsNullOrEmpty(nextCursor) ? nextCursor
                : "?status=" + Uri.EscapeDataString(status) + "&createdStartDate=" + Uri.EscapeDataString(createdStartDate) +
                  (string.IsNullOrEmpty(cursor) ? "" : "&cursor=" + Uri.EscapeDataString(cursor));
            HttpStatusCode statusCode;
            string response = Send("GET", "/v3/orders" + query, null, out error, out statusCode);
            if (statusCode == HttpStatusCode.NotFound)
            {
                // Walmart's answer when no order matches
                error = null;
                return null;
            }
            // Any other failing status returns null with Send's error text; the body is only
            // deserialized when error is null.
            return error == null ? SerializationUtil.XmlDeserialize<ordersListType>(response) : null;
        }

        public Order GetPurchaseOrder(string purchaseOrderId, out string error)
        {
            return SendOrder("GET", "/v3/orders/" + Uri.EscapeDataString(purchaseOrderId), out error);
        }

        public Order AcknowledgePurchaseOrder(string purchaseOrderId, out string error)
        {
            // POST with no body; the acknowledged order comes back deserialized like
            // GetPurchaseOrder's.
            return SendOrder("POST", "/v3/orders/" + Uri.EscapeDataString(purchaseOrderId) + "/acknowledge", out error);
        }

        /// <summary>
        /// Sends the ship confirmation (orderShipment XML) of the purchase order's lines; error is set when Walmart refuses it.
        /// </summary>
        public void SubmitShipping(string purchaseOrderId, string orderShipmentXml, ref string error)
        {
            HttpStatusCode statusCode;
            // The answer's body is discarded and only error reports the outcome. Because Send
            // assigns it, any text passed in is replaced, with null on success.
            Send("POST", "/v3/orders/" + Uri.EscapeDataString(purchaseOrderId) + "/shipping", orderShipmentXml, out error, out statusCode);
        }

        #endregion

        #region Feeds

        public feedRecordResponse GetFeedStatus(string feedId, ref string error)
        {
            HttpStatusCode statusCode;
            // As with SubmitShipping, error is always overwritten here despite being a ref
            // parameter.
            string response = Send("GET", "/v3/feeds?feedId=" + Uri.EscapeDataString(feedId), null, out error, out statusCode);
            return error == null ? SerializationUtil.XmlDeserialize<feedRecordResponse>(response) : null;
        }

        public PartnerFeedResponse.PartnerFeedResponse GetFeedStatusWithDetails(string feedId, string limit, string offset, ref string error)
        {
            HttpStatusCode statusCode;
            // limit and offset go into the URL unescaped, so they are expected to be plain
            // numbers.
            string response = Send("GET", "/v3/feeds/" + Uri.EscapeDataString(feedId) + "?includeDetails=true&limit=" + limit + "&offset=" + offset, null, out error, out statusCode);
            return error == null ? SerializationUtil.XmlDeserialize<PartnerFeedResponse.PartnerFeedResponse>(response) : null;
        }

        /// <summary>
        /// Sends the feed (flag: kept for the callers, who pass false); Walmart's feed id, or null with the error.
        /// content is Walmart's answer.
        /// </summary>
        public string SendPricingFeed(string xml, out string error, out string content, bool flag)
        {
            // The four feed senders differ only in the feedType value handed to SendFeed.
            return SendFeed("price", xml, out error, out content);
        }

        public string SendPromoFeed(string xml, out string error, out string content, bool flag)
        {
            return SendFeed("promo", xml, out error, out content);
        }

        public string SendInventoryFeed(string xml, out string error, out string content, bool flag)
        {
            return SendFeed("inventory", xml, out error, out content);
        }

        public string SendMPItemFeed(string xml, out string error, out string content, bool flag)
        {
            return SendFeed("item", xml, out error, out content);
        }

        #endregion

        #region Items

        public string GetSingleItem(string sku, out string error)
        {
            HttpStatusCode statusCode;
            // Returns the raw XML text without deserializing it; null, with the error, on failure.
            return Send("GET", "/v3/items/" + Uri.EscapeDataString(sku), null, out error, out statusCode);
        }

        /// <summary>
        /// Whether the item has a promotional (reduced or clearance) price; Walmart answers 404 when it has none.
        /// </summary>
        public bool HasPromoPrices(string sku, out string responseBody)
        {
            HttpStatusCode statusCode;
            // responseBody receives Send's error text, not the answer, which goes to response. A
            // 404 clears it, so "no promo" is not reported as a failure. The result is true only
            // when some currentPriceType element, in any namespace, holds REDUCED or CLEARANCE.
            string response = Send("GET", "/v3/promo/sku/" + Uri.EscapeDataString(sku), null, out responseBody, out statusCode);
            if (statusCode == HttpStatusCode.NotFound)
                responseBody = null;
            return response != null && XDocument.Parse(response).Descendants().Any(e => e.Name.LocalName == "currentPriceType" && (e.Value == "REDUCED" || e.Value == "CLEARANCE"));
        }

        public void RemoveItemPromoPrice(string sku, out string responseBody)
        {
            // A REDUCED pricing with processMode DELETE, sent with promo=true, carries no amounts;
            // it names only the price type to remove.
            SendPrice(sku, new XElement(WALMART + "pricing", new XElement(WALMART + "currentPriceType", "REDUCED"), new XElement(WALMART + "processMode", "DELETE")), true, out responseBody);
        }

        /// <summary>
        /// Gives the item the promotional (reduced) price, against the higher of its MAP and MSRP.
        /// </summary>
        public void UpdateItemPromoPrice(string sku, decimal listPrice, decimal? map, decimal? msrp, out string responseBody)
        {
            // A missing MAP or MSRP counts as 0. For example, map 90 and msrp 110 give a
            // comparison price of 110.
            decimal comparisonPrice = Math.Max(map ?? 0, msrp ?? 0);
            SendPrice(sku, new XElement(WALMART + "pricing", Amount("currentPrice", listPrice), new XElement(WALMART + "currentPriceType", "REDUCED"),
                Amount("comparisonPrice", comparisonPrice)), true, out responseBody);
        }

        public void UpdateItemPrice(string sku, decimal price, out string responseBody)
        {
            // A BASE price, sent without the promo flag.
            SendPrice(sku, new XElement(WALMART + "pricing", Amount("currentPrice", price), new XElement(WALMART + "currentPriceType", "BASE")), false, out responseBody);
        }

        public void UpdateProductInventory(string sku, int quantity, out string responseBody)
        {
            // The quantity is sent as given; no lower bound is applied here, unlike
            // WalmartListing's inventory entries.
            var inventory = new XElement(WALMART + "inventory", new XElement(WALMART + "sku", sku),
                new XElement(WALMART + "quantity", new XElement(WALMART + "unit", "EACH"), new XElement(WALMART + "amount", quantity)));
            HttpStatusCode statusCode;
            Send("PUT", "/v3/inventory?sku=" + Uri.EscapeDataString(sku), inventory.ToString(), out responseBody, out statusCode);
        }

        /// <summary>
        /// Takes the item off Walmart; false with the message when Walmart refuses.
        /// </summary>
        public bool RetireItem(string sku, ref string message)
        {
            HttpStatusCode statusCode;
            Send("DELETE", "/v3/items/" + Uri.EscapeDataString(sku), null, out message, out statusCode);
            // Success is judged only by message, which Send leaves null for any status under 300.
            return message == null;
        }

        /// <summary>
        /// Downloads the item report, a zip holding one CSV; false with the error in responseBody when Walmart refuses.
        /// </summary>
        public bool GetItemReport(out string responseBody, out byte[] reportZip)
        {
            HttpStatusCode statusCode;
            // Calls SendForBytes directly so the zip bytes are not decoded as UTF-8 text. On
            // failure, responseBody holds the error rather than the answer.
            reportZip = SendForBytes("GET", "/v3/getReport?type=item", null, out responseBody, out statusCode);
            return reportZip != null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every element built here uses this namespace; the attributes written by Amount stay
        /// unqualified.
        /// </summary>
        private static readonly XNamespace WALMART = "http://walmart.com/";

        private string SendFeed(string feedType, string xml, out string error, out string content)
        {
            HttpStatusCode statusCode;
            content = Send("POST", "/v3/feeds?feedType=" + feedType, xml, out error, out statusCode);
            // Takes the first element named feedId at any depth, ignoring namespace, or null when
            // there is none. content keeps the raw answer either way, and is null with error set
            // on failure.
            return content == null ? null : XDocument.Parse(content).Descendants().Where(e => e.Name.LocalName == "feedId").Select(e => e.Value).FirstOrDefault();
        }

        private static XElement Amount(string name, decimal amount)
        {
            // Example: Amount("currentPrice", 19.9m) gives a currentPrice element whose value
            // child has currency "USD" and amount "19.90".
            return new XElement(WALMART + name, new XElement(WALMART + "value", new XAttribute("currency", "USD"),
                new XAttribute("amount", amount.ToString("0.00", CultureInfo.InvariantCulture))));
        }

        private void SendPrice(string sku, XElement pricing, bool promo, out string responseBody)
        {
            var price = new XElement(WALMART + "Price", new XElement(WALMART + "itemIdentifier", new XElement(WALMART + "sku", sku)),
                new XElement(WALMART + "pricingList", pricing));
            HttpStatusCode statusCode;
            // Wraps the single pricing under one SKU identifier. promo true adds ?promo=true to
            // the path.
            Send("PUT", "/v3/price" + (promo ? "?promo=true" : ""), price.ToString(), out responseBody, out statusCode);
        }

        private Order SendOrder(string method, string path, out string error)
        {
            HttpStatusCode statusCode;
            string response = Send(method, path, null, out error, out statusCode);
            return error == null ? SerializationUtil.XmlDeserialize<Order>(response) : null;
        }

        /// <summary>
        /// Sends the signed request; the answer's body, or null with the error: the descriptions of Walmart's error
        /// answer, else the HTTP status description ("Bad Request").
        /// </summary>
        private string Send(string method, string path, string xmlBody, out string error, out HttpStatusCode statusCode)
        {
            byte[] content = SendForBytes(method, path, xmlBody, out error, out statusCode);
            return content == null ? null : Encoding.UTF8.GetString(content);
        }

        private byte[] SendForBytes(string method, string path, string xmlBody, out string error, out HttpStatusCode statusCode)
        {
            string url = apiHost + path;
            // Milliseconds since the Unix epoch in UTC. The same string goes into the header and
            // the signed text, so the two always match.
            string timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Accept = "application/xml";
            request.Headers.Add("WM_SVC.NAME", "Walmart Marketplace");
            request.Headers.Add("WM_QOS.CORRELATION_ID", Guid.NewGuid().ToString());
            request.Headers.Add("WM_SEC.TIMESTAMP", timestamp);
            // The signed text is the consumer id, the full URL with its query, the method and the
            // timestamp, each followed by "\n". It must be the exact URL requested; changing url
            // after this point would break the signature.
            request.Headers.Add("WM_SEC.AUTH_SIGNATURE", Sign(consumerId + "\n" + url + "\n" + method + "\n" + timestamp + "\n"));
            request.Headers.Add("WM_CONSUMER.ID", consumerId);
            request.Headers.Add("WM_CONSUMER.CHANNEL.TYPE", consumerChannelType);
            WebRequestUtil.WriteBody(request, "application/xml", xmlBody);

            using (HttpWebResponse response = WebRequestUtil.GetResponse(request))
            using (var content = new MemoryStream())
            {
                // The whole body is copied before the status is checked, so an error answer's XML
                // can still be parsed for its descriptions.
                response.GetResponseStream().CopyTo(content);
                statusCode = response.StatusCode;
                // Any status below 300 counts as success. Otherwise the error is the joined
                // description elements, falling back to the status description when the body has
                // none or is not XML. A 404 also sets an error here, which
                // GetPurchaseOrdersByStatus and HasPromoPrices then clear.
                error = (int)statusCode < 300 ? null : ErrorDescription(Encoding.UTF8.GetString(content.ToArray())) ?? response.StatusDescription;
                return error == null ? content.ToArray() : null;
            }
        }

        private static string ErrorDescription(string content)
        {
            try
            {
                // Collects every description element at any depth, in document order, joined with
                // spaces. For example, "Bad sku" and "Missing price" become "Bad sku Missing
                // price". Parsing failures return null so Send can fall back.
                var descriptions = XDocument.Parse(content).Descendants().Where(e => e.Name.LocalName == "description").Select(e => e.Value).ToList();
                return descriptions.Any() ? string.Join(" ", descriptions) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The request's signature: SHA-256 with RSA by the private key (base64 PKCS#8), in base64.
        /// </summary>
        private string Sign(string text)
        {
            // A new signer is created and the key decoded on every call; nothing is cached between
            // requests.
            var signer = SignerUtilities.GetSigner("SHA256withRSA");
            signer.Init(true, PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey)));
            byte[] data = Encoding.UTF8.GetBytes(text);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        #endregion
    }
}
