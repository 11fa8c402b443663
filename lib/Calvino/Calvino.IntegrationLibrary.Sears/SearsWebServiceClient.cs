/*
 * Calls the Sears seller portal over HTTP and turns its XML answers into objects. Every public
 * method builds a path and query ending in ? or & and passes it, through GetPurchaseOrders,
 * SendFeed or directly, to Send. Send appends the escaped credentials, issues the request and
 * returns the body, or null and an error text on a WebException. Callers parse the body only when
 * that error text is null. Reads use GET, and feeds use PUT with the XML as the body.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary.Sears.PurchaseOrder;

namespace Calvino.IntegrationLibrary.Sears
{
    /// <summary>
    /// The Sears seller portal API (XML): the seller's e-mail and password in each request's query, at SearsApiUrl; the
    /// three read from the appSettings of 3P.Config beside the program. A refused request gives its answer as the error.
    /// </summary>
    public class SearsWebServiceClient
    {
        private const string ConfigFileName = "3P.Config";
        private readonly string apiUrl;
        /// <summary>
        /// Built once in the constructor as email=...&amp;password=..., with both values escaped,
        /// and appended to every request URL.
        /// </summary>
        private readonly string credentials;

        public SearsWebServiceClient()
        {
            var settings = ConfigUtil.GetConfigFileSection(ConfigFileName, "appSettings").Settings;
            // Trimming the trailing slash keeps the joined URL from doubling it, because every
            // path passed to Send starts with a slash.
            apiUrl = settings["SearsApiUrl"].Value.TrimEnd('/');
            credentials = "email=" + Uri.EscapeDataString(settings["SearsEmail"].Value) + "&password=" + Uri.EscapeDataString(settings["SearsPassword"].Value);
        }

        #region Orders

        public purchaseorders GetPurchaseOrdersByStatus(string status, ref string error)
        {
            // Escaping the status keeps characters such as / or & from changing the path or the
            // query.
            return GetPurchaseOrders("/oms/purchaseorder/v11/status/" + Uri.EscapeDataString(status) + "?", ref error);
        }

        public purchaseorders GetPurchaseOrder(string poNumber, ref string error)
        {
            return GetPurchaseOrders("/oms/purchaseorder/v11/po/" + Uri.EscapeDataString(poNumber) + "?", ref error);
        }

        public purchaseorders GetPurchaseOrdersByDateRange(DateTime fromDate, DateTime toDate, ref string error)
        {
            // Both dates go out as yyyy-MM-dd with any time of day dropped; the trailing & lets
            // Send append the credentials as further parameters.
            return GetPurchaseOrders("/oms/purchaseorder/v11?fromdate=" + fromDate.ToString("yyyy-MM-dd") + "&todate=" + toDate.ToString("yyyy-MM-dd") + "&", ref error);
        }

        /// <summary>
        /// Sends the ASN feed; Sears' document id, or null with the error.
        /// </summary>
        public string SendAsnFeed(string xml, out string error, out string warning)
        {
            warning = null;
            return SendFeed("/oms/asn/v5?", xml, out error);
        }

        #endregion

        #region Listing feeds

        /// <summary>
        /// Sends the feed; Sears' document id, or null with Sears' answer in feedStatus.
        /// </summary>
        public string SendPricingFeed(string xml, ref string feedStatus, ref string contentMatchResult)
        {
            return SendFeed("/pricing/fbm/v5?", xml, out feedStatus);
        }

        public string SendInventoryFeed(string xml, ref string feedStatus, ref string contentMatchResult)
        {
            return SendFeed("/catalog/store-inventory/v7?", xml, out feedStatus);
        }

        public string SendContentMatchingFeed(string xml, ref string feedStatus, ref string contentMatchResult)
        {
            return SendFeed("/catalog/fbm/v1?", xml, out feedStatus);
        }

        #endregion

        #region Reports

        /// <summary>
        /// Sears' processing report of the feed; null, with Sears' answer in response, when Sears has none.
        /// </summary>
        public ProcessingReport.processingreport GetProcessingReport(string documentId, out string response)
        {
            string report = Send("GET", "/reports/processing/v1/" + Uri.EscapeDataString(documentId) + "?", null, out response);
            // Here the out parameter doubles as the error. Null means the request worked, and only
            // then is the body parsed as a processing report.
            return response == null ? SerializationUtil.XmlDeserialize<ProcessingReport.processingreport>(report) : null;
        }

        public ContentMatchingReport.contentmatchingreport GetContentMatchingReport(DateTime fromDate, DateTime toDate, out string error)
        {
            string report = Send("GET", "/reports/contentMatch/v1?fromDate=" + fromDate.ToString("yyyy-MM-dd") + "&toDate=" + toDate.ToString("yyyy-MM-dd") + "&", null, out error);
            return error == null ? SerializationUtil.XmlDeserialize<ContentMatchingReport.contentmatchingreport>(report) : null;
        }

        #endregion

        private purchaseorders GetPurchaseOrders(string pathAndQuery, ref string error)
        {
            string response = Send("GET", pathAndQuery, null, out error);
            return error == null ? SerializationUtil.XmlDeserialize<purchaseorders>(response) : null;
        }

        private string SendFeed(string pathAndQuery, string xml, out string error)
        {
            string response = Send("PUT", pathAndQuery, xml, out error);
            // The answer is parsed as XML, and all text inside its root element, trimmed, is taken
            // as the document id; an answer that is not XML makes XDocument.Parse throw.
            return error == null ? XDocument.Parse(response).Root.Value.Trim() : null;
        }

        private string Send(string method, string pathAndQuery, string body, out string error)
        {
            // Reset first so that a successful call leaves error null, which every caller tests.
            error = null;
            // Example: the path /oms/asn/v5? becomes apiUrl/oms/asn/v5?email=...&password=..., so
            // the credentials form either the whole query or, after an &, its last part.
            var request = (HttpWebRequest)WebRequest.Create(apiUrl + pathAndQuery + credentials);
            request.Method = method;
            WebRequestUtil.WriteBody(request, "application/xml", body);
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                // An HTTP error status or a failed connection surfaces here. The message becomes
                // the error text, with the answer body appended when a response exists, so Sears'
                // own explanation reaches the caller.
                error = ex.Message;
                if (ex.Response != null)
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                        error += ": " + reader.ReadToEnd();
                return null;
            }
        }
    }
}
