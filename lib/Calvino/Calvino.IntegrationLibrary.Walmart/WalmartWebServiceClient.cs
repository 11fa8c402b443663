using System;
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
        private readonly string privateKey;
        private readonly string consumerChannelType;

        public WalmartWebServiceClient(string apiHost, string consumerId, string privateKey, string consumerChannelType)
        {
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
            return error == null ? SerializationUtil.XmlDeserialize<ordersListType>(response) : null;
        }

        public Order GetPurchaseOrder(string purchaseOrderId, out string error)
        {
            return SendOrder("GET", "/v3/orders/" + Uri.EscapeDataString(purchaseOrderId), out error);
        }

        public Order AcknowledgePurchaseOrder(string purchaseOrderId, out string error)
        {
            return SendOrder("POST", "/v3/orders/" + Uri.EscapeDataString(purchaseOrderId) + "/acknowledge", out error);
        }

        /// <summary>
        /// Sends the ship confirmation (orderShipment XML) of the purchase order's lines; error is set when Walmart refuses it.
        /// </summary>
        public void SubmitShipping(string purchaseOrderId, string orderShipmentXml, ref string error)
        {
            HttpStatusCode statusCode;
            Send("POST", "/v3/orders/" + Uri.EscapeDataString(purchaseOrderId) + "/shipping", orderShipmentXml, out error, out statusCode);
        }

        #endregion

        #region Private Methods

        private Order SendOrder(string method, string path, out string error)
        {
            HttpStatusCode statusCode;
            string response = Send(method, path, null, out error, out statusCode);
            return error == null ? SerializationUtil.XmlDeserialize<Order>(response) : null;
        }

        /// <summary>
        /// Sends the signed request; the answer's body, or null with the error: the descriptions of Walmart's error
        /// answer, else the HTTP status.
        /// </summary>
        private string Send(string method, string path, string xmlBody, out string error, out HttpStatusCode statusCode)
        {
            string url = apiHost + path;
            string timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Accept = "application/xml";
            request.Headers.Add("WM_SVC.NAME", "Walmart Marketplace");
            request.Headers.Add("WM_QOS.CORRELATION_ID", Guid.NewGuid().ToString());
            request.Headers.Add("WM_SEC.TIMESTAMP", timestamp);
            request.Headers.Add("WM_SEC.AUTH_SIGNATURE", Sign(consumerId + "\n" + url + "\n" + method + "\n" + timestamp + "\n"));
            request.Headers.Add("WM_CONSUMER.ID", consumerId);
            request.Headers.Add("WM_CONSUMER.CHANNEL.TYPE", consumerChannelType);
            if (xmlBody == null && method != "GET")
                request.ContentLength = 0;
            if (xmlBody != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(xmlBody);
                request.ContentType = "application/xml";
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }

            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                statusCode = response.StatusCode;
                string content = reader.ReadToEnd();
                error = (int)statusCode < 300 ? null : ErrorDescription(content) ?? ((int)statusCode + " " + response.StatusDescription);
                return error == null ? content : null;
            }
        }

        private static string ErrorDescription(string content)
        {
            try
            {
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
            var signer = SignerUtilities.GetSigner("SHA256withRSA");
            signer.Init(true, PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey)));
            byte[] data = Encoding.UTF8.GetBytes(text);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        #endregion
    }
}
