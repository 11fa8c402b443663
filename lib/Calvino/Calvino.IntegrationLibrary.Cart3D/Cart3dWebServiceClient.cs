using System;
using System.Configuration;
using System.IO;
using System.Net;
using Calvino.IntegrationLibrary.Cart3D.Product;
using Newtonsoft.Json.Linq;

namespace Calvino.IntegrationLibrary.Cart3D
{
    /// <summary>
    /// The web store's REST API (JSON) at the appSetting Cart3dApiUrl.
    /// </summary>
    public class Cart3dWebServiceClient
    {
        private readonly string apiUrl = ConfigurationManager.AppSettings["Cart3dApiUrl"].TrimEnd('/');

        /// <summary>
        /// The SKU of the store's product of the catalog id (GET /Products/{catalogId}); null with the error, the HTTP
        /// status description ("Too Many Requests" when the store throttles), when it fails.
        /// </summary>
        public SKUInfo GetSkuInfoByCatalogId(int catalogId, ref string error)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(apiUrl + "/Products/" + catalogId);
                request.Accept = "application/json";
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    JToken product = JToken.Parse(reader.ReadToEnd());
                    return (product is JArray ? product[0] : product)["SKUInfo"].ToObject<SKUInfo>();
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                error = response != null ? response.StatusDescription : ex.Message;
            }
            catch (Exception ex)
            {
                error = "No SKU for catalog id " + catalogId + ": " + ex.Message;
            }
            return null;
        }
    }
}

namespace Calvino.IntegrationLibrary.Cart3D.Product
{
    public class SKUInfo
    {
        public int CatalogID { get; set; }
        public string SKU { get; set; }
    }
}
