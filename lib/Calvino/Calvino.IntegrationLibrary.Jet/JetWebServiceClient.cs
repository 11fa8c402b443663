/*
 * Reads Jet API settings from a config file and calls Jet's merchant API over HTTP with JSON
 * bodies. Every public call goes through Send. On first use Send gets a bearer token by posting
 * the configured user and secret to /token, keeps it in the token field for the client's lifetime,
 * and reuses it on later calls. A path starting with "http" is used as a full URL, and any other
 * path is appended to ApiUrl. Read turns a refused request into a WebException carrying Jet's
 * answer, which callers get in place of the bare HTTP error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using Calvino.EnterpriseLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calvino.IntegrationLibrary.Jet
{
    /// <summary>
    /// Reads the Jet settings (appSettings JetApiUrl, JetUser, JetSecret) of a config file beside the program.
    /// </summary>
    public class JetConfigHelper
    {
        private readonly string configFileName;
        private readonly string keyPrefix;

        // isTest: kept for the callers, who pass false
        public JetConfigHelper(string configFileName, bool isTest = false, string keyPrefix = "")
        {
            this.configFileName = configFileName;
            this.keyPrefix = keyPrefix;
        }

        public JetConfig GetJetConfig()
        {
            // The prefix goes before each key name: prefix "Test" reads "TestJetApiUrl",
            // "TestJetUser" and "TestJetSecret".
            var settings = ConfigUtil.GetConfigFileSection(configFileName, "appSettings").Settings;
            return new JetConfig
            {
                ApiUrl = settings[keyPrefix + "JetApiUrl"].Value.TrimEnd('/'),
                User = settings[keyPrefix + "JetUser"].Value,
                Secret = settings[keyPrefix + "JetSecret"].Value
            };
        }
    }

    /// <summary>
    /// The Jet merchant API (JSON over HTTPS): a token for the API user, then orders, returns, refunds, bulk files and
    /// reports. A request Jet refuses throws a WebException with Jet's answer.
    /// </summary>
    public class JetWebServiceClient
    {
        private readonly ApiConfig config;
        /// <summary>
        /// Null until the first request. Send sets it once and never clears it, so one instance
        /// uses one token throughout.
        /// </summary>
        private string token;

        public JetWebServiceClient(ApiConfig config)
        {
            this.config = config;
        }

        #region Orders

        public JetApiOrderUrls GetOrderUrls(JetApiOrderStatusEnum status)
        {
            // The enum member's name is the path segment, e.g. "/orders/created".
            return Send<JetApiOrderUrls>("GET", "/orders/" + status, null);
        }

        public JetApiOrder GetOrderByOrderUrl(string orderUrl)
        {
            return Send<JetApiOrder>("GET", orderUrl, null);
        }

        public JetApiOrder GetOrderWithOutShipmentDetailsByOrderId(string merchantOrderId)
        {
            return Send<JetApiOrder>("GET", "/orders/withoutShipmentDetail/" + Uri.EscapeDataString(merchantOrderId), null);
        }

        /// <summary>
        /// Accepts the order: each of its items can be fulfilled.
        /// </summary>
        public void AcknowledgeOrder(string merchantOrderId, IEnumerable<string> orderItemIds)
        {
            var items = new JArray();
            foreach (string orderItemId in orderItemIds)
                items.Add(new JObject { { "order_item_acknowledgement_status", "fulfillable" }, { "order_item_id", orderItemId } });
            Send<JObject>("PUT", "/orders/" + Uri.EscapeDataString(merchantOrderId) + "/acknowledge",
                new JObject { { "acknowledgement_status", "accepted" }, { "order_items", items } });
        }

        public void PutShipOrder(Shipment shipment, string merchantOrderId)
        {
            Send<JObject>("PUT", "/orders/" + Uri.EscapeDataString(merchantOrderId) + "/shipped", shipment);
        }

        #endregion

        #region Returns and refunds

        public JetApiReturnUrls GetReturnUrls(JetApiReturnStatusEnum status)
        {
            return Send<JetApiReturnUrls>("GET", "/returns/" + Uri.EscapeDataString(status.Value), null);
        }

        public JetApiReturn GetReturnByReturnUrl(string returnUrl)
        {
            return Send<JetApiReturn>("GET", returnUrl, null);
        }

        public JetApiReturn GetReturnById(string jetReturnId)
        {
            return Send<JetApiReturn>("GET", "/returns/state/" + Uri.EscapeDataString(jetReturnId), null);
        }

        public void PutCompleteReturn(JetApiReturnRequest request)
        {
            Send<JObject>("PUT", "/returns/" + Uri.EscapeDataString(request.jet_return_id) + "/complete", request);
        }

        public JetApiRefundUrls GetRefundUrls(JetApiRefundStatusEnum status)
        {
            return Send<JetApiRefundUrls>("GET", "/refunds/" + status, null);
        }

        public JetApiRefundResponse GetRefundByRefundUrl(string refundUrl)
        {
            return Send<JetApiRefundResponse>("GET", refundUrl, null);
        }

        /// <summary>
        /// Asks Jet to refund the items of the order; Jet's answer holds the refund's authorization id.
        /// </summary>
        public JetApiRefundResponse PostCalvinoRefund(JetApiRefundRequest refund, string orderId, string altRefundId)
        {
            // Only the items go in the body. The order id and alt refund id are escaped into the
            // path, so a character such as '/' in them cannot split it.
            return Send<JetApiRefundResponse>("POST", "/refunds/" + Uri.EscapeDataString(orderId) + "/" + Uri.EscapeDataString(altRefundId), new { items = refund.items });
        }

        public JetApiRefundResponse GeJetRefundByJetReturnAuthId(string refundAuthorizationId)
        {
            return Send<JetApiRefundResponse>("GET", "/refunds/state/" + Uri.EscapeDataString(refundAuthorizationId), null);
        }

        #endregion

        #region Bulk files and reports

        public UploadToken GetUploadToken()
        {
            return Send<UploadToken>("GET", "/files/uploadToken", null);
        }

        /// <summary>
        /// Puts the file, gzipped, at the upload URL and tells Jet its type: SkuUpdates, QtyUpdates or PriceUpdates
        /// (Jet's MerchantSKUs, Inventory and Price files).
        /// </summary>
        public void UploadAndProcessBulkFile(string uploadUrl, string localFilePath, string fileType)
        {
            var jetFileTypes = new Dictionary<string, string> { { "SkuUpdates", "MerchantSKUs" }, { "QtyUpdates", "Inventory" }, { "PriceUpdates", "Price" } };
            // A relative upload URL is joined to ApiUrl for the PUT, but the later /files/uploaded
            // call reports uploadUrl as received.
            string url = uploadUrl.StartsWith("http") ? uploadUrl : config.ApiUrl + uploadUrl;
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "PUT";
            // Azure Blob Storage header marking the upload as a block blob. This PUT goes straight
            // to the upload URL, without the bearer token that Send adds.
            request.Headers.Add("x-ms-blob-type", "BlockBlob");
            // The GZipStream must be disposed before Read so the compressed data is flushed and
            // the request stream closed. Reading the response first would send an incomplete body.
            using (var gzip = new GZipStream(request.GetRequestStream(), CompressionMode.Compress))
            {
                byte[] content = File.ReadAllBytes(localFilePath);
                gzip.Write(content, 0, content.Length);
            }
            // Reads and discards the storage answer. A refused PUT throws here, before Jet is told
            // about the file.
            Read(request);
            // An unknown fileType throws KeyNotFoundException here, after the file is already
            // uploaded. The name Jet sees gets ".gz" added, so "skus.json" becomes "skus.json.gz".
            Send<JObject>("POST", "/files/uploaded", new { url = uploadUrl, file_type = jetFileTypes[fileType], file_name = Path.GetFileName(localFilePath) + ".gz" });
        }

        public FileUploadStatus GetUploadedFileStatus(string jetFileId)
        {
            return Send<FileUploadStatus>("GET", "/files/" + Uri.EscapeDataString(jetFileId), null);
        }

        /// <summary>
        /// Asks for the report and waits (waitTime milliseconds between looks) until Jet has it; its URL.
        /// </summary>
        public string CreateJetStatusReport(ReportType type, int waitTime)
        {
            string reportId = (string)Send<JObject>("POST", "/reports/" + type, null)["report_id"];
            // The first look follows the POST with no pause. A waitTime of 5000 then puts five
            // seconds between each later look, with no limit on their number.
            while (true)
            {
                JObject state = Send<JObject>("GET", "/reports/state/" + Uri.EscapeDataString(reportId), null);
                if ((string)state["report_status"] == "ready")
                    return (string)state["report_url"];
                Thread.Sleep(waitTime);
            }
        }

        public List<SkuReportItem> GetSkuStatusesReportByUrl(string url)
        {
            return Send<List<SkuReportItem>>("GET", url, null);
        }

        #endregion

        private T Send<T>(string method, string path, object body)
        {
            // The token request itself goes through Send with path "/token", which this check
            // skips. The recursion therefore stops after one level, and that request carries no
            // Authorization header.
            if (token == null && path != "/token")
                token = (string)Send<JObject>("POST", "/token", new { user = config.User, pass = config.Secret })["id_token"];
            var request = (HttpWebRequest)WebRequest.Create(path.StartsWith("http") ? path : config.ApiUrl + path);
            request.Method = method;
            request.Accept = "application/json";
            if (token != null)
                request.Headers.Add("Authorization", "Bearer " + token);
            WebRequestUtil.WriteBody(request, "application/json",
                body == null ? null : JsonConvert.SerializeObject(body, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            string response = Read(request);
            // An empty or whitespace answer yields default(T), which is null for every type used
            // here. That is why the void methods can ignore Jet's body.
            return string.IsNullOrWhiteSpace(response) ? default(T) : JsonConvert.DeserializeObject<T>(response);
        }

        private static string Read(HttpWebRequest request)
        {
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    throw new WebException(request.Method + " " + request.RequestUri.AbsolutePath + ": " + reader.ReadToEnd(), ex);
            }
        }
    }
}
