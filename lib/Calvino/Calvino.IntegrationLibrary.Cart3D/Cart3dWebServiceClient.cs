using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary.Cart3D.Product;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calvino.IntegrationLibrary.Cart3D
{
    /// <summary>
    /// The company's 3dCart web store (its REST API, JSON, at the appSetting Cart3DApiUrl) and Signifyd's case API
    /// (at the appSetting SignifydApiUrl).
    /// </summary>
    public class Cart3dWebServiceClient
    {
        /// <summary>
        /// The store's order statuses by their id.
        /// </summary>
        public static readonly Dictionary<int, string> OrderStatuses = new Dictionary<int, string>
        {
            { 1, "New" }, { 2, "In Process" }, { 3, "Partial" }, { 4, "Shipped" }, { 5, "Canceled" }, { 6, "Not Completed" },
            { 7, "Unpaid" }, { 8, "Backordered" }, { 9, "Pending Review" }, { 10, "Partially Shipped" }
        };

        private readonly string apiUrl = ConfigurationManager.AppSettings["Cart3DApiUrl"].TrimEnd('/');
        private readonly string signifydUrl = ConfigurationManager.AppSettings["SignifydApiUrl"].TrimEnd('/');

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

        #region Orders

        public Order.Order GetOrder(int orderId, out string errorMessage)
        {
            return Get<List<Order.Order>>(apiUrl + "/Orders/" + orderId, out errorMessage)?.FirstOrDefault();
        }

        public List<Order.Order> GetOrdersUpdatedSince(DateTime since, out string errorMessage)
        {
            return Get<List<Order.Order>>(apiUrl + "/Orders?lastupdatestart=" + Uri.EscapeDataString(since.ToString("MM/dd/yyyy HH:mm:ss")), out errorMessage) ?? new List<Order.Order>();
        }

        public int? GetOrderCountByStatusId(int statusId, out string errorMessage)
        {
            var count = Get<JObject>(apiUrl + "/Orders?orderstatus=" + statusId + "&countonly=1", out errorMessage);
            return count == null ? (int?)null : (int)count["TotalCount"];
        }

        /// <summary>
        /// The orders in the status from the offset'th (1-based) on, at most limit of them.
        /// </summary>
        public List<Order.Order> GetOrdersByStatusId(int statusId, int offset, int limit, out string errorMessage)
        {
            return Get<List<Order.Order>>(apiUrl + "/Orders?orderstatus=" + statusId + "&offset=" + offset + "&limit=" + limit, out errorMessage);
        }

        /// <summary>
        /// The new orders (the store's other API's call, answered here by the same orders).
        /// </summary>
        public NewOrdersResult GetNewOrdersUsingSoapApi(out string errorMessage)
        {
            var orders = GetOrdersByStatusId(1, 1, 100, out errorMessage);
            return orders == null ? null : new NewOrdersResult { Items = orders };
        }

        public bool UpdateOrderStatus(string invoiceNumber, string statusName, out string errorMessage)
        {
            int statusId = OrderStatuses.Single(s => s.Value == statusName).Key;
            Send("PUT", apiUrl + "/Orders/Status?invoicenumber=" + Uri.EscapeDataString(invoiceNumber), JsonConvert.SerializeObject(new { OrderStatusID = statusId }), out errorMessage);
            return errorMessage == null;
        }

        /// <summary>
        /// Marks the order shipped with the tracking number; message tells why when the store refuses it.
        /// </summary>
        public bool UpdateOrderShipment(string invoiceNo, string shipmentId, DateTime shipDate, string trackingNo, ref string message)
        {
            string error;
            Send("PUT", apiUrl + "/Orders/Shipments?invoicenumber=" + Uri.EscapeDataString(invoiceNo) + (shipmentId == null ? "" : "&shipmentid=" + shipmentId),
                JsonConvert.SerializeObject(new { ShipmentShippedDate = shipDate.ToString("MM/dd/yyyy"), ShipmentTrackingCode = trackingNo, ShipmentOrderStatus = 4 }), out error);
            message = error;
            return error == null;
        }

        #endregion

        #region Products and manufacturers

        /// <summary>
        /// The store's catalog id of the product whose SKU is the product listing id; null when the store has none.
        /// </summary>
        public int? GetCatalogIdByProductListingId(int productListingId, out string error)
        {
            var products = Get<List<Product.Product>>(apiUrl + "/Products?sku=" + productListingId, out error);
            var product = products == null ? null : products.FirstOrDefault(p => p.SKUInfo != null && p.SKUInfo.SKU == productListingId.ToString());
            return product == null ? (int?)null : product.SKUInfo.CatalogID;
        }

        public bool ProductListingExistsIn3DCart(int productListingId)
        {
            string error;
            return GetCatalogIdByProductListingId(productListingId, out error).HasValue;
        }

        public Product.Product GetProduct(int catalogId, out string error)
        {
            return Get<List<Product.Product>>(apiUrl + "/Products/" + catalogId, out error)?.FirstOrDefault();
        }

        public bool UpdateProduct(Product.Product product, out string error)
        {
            Send("PUT", apiUrl + "/Products/" + product.SKUInfo.CatalogID, JsonConvert.SerializeObject(product), out error);
            return error == null;
        }

        /// <summary>
        /// Adds the product; catalogId is the store's id of it (the answer's Value).
        /// </summary>
        public bool InsertProduct(Product.Product product, out int? catalogId, out string error)
        {
            catalogId = NewId(Send("POST", apiUrl + "/Products", JsonConvert.SerializeObject(product), out error));
            return error == null;
        }

        /// <summary>
        /// The id of the category of the name under the parent category (0: the top); null when the store has none.
        /// </summary>
        public int? GetCategoryIdByName(string name, int parentId, out string error)
        {
            var categories = Get<JArray>(apiUrl + "/Categories?categoryname=" + Uri.EscapeDataString(name) + "&parentcategoryid=" + parentId, out error);
            var category = categories == null ? null : categories.FirstOrDefault(c => (string)c["CategoryName"] == name && (int)c["CategoryParent"] == parentId);
            return category == null ? (int?)null : (int)category["CategoryID"];
        }

        public int? GetMfgIdByName(string name, out string error)
        {
            var manufacturers = Get<List<Manufacturer.Manufacturer>>(apiUrl + "/Manufacturers", out error);
            var manufacturer = manufacturers == null ? null : manufacturers.FirstOrDefault(m => string.Equals(m.ManufacturerName, name, StringComparison.OrdinalIgnoreCase));
            return manufacturer == null ? (int?)null : manufacturer.ManufacturerID;
        }

        public bool InsertManufacturer(Manufacturer.Manufacturer manufacturer, out int? mfgId, out string error)
        {
            mfgId = NewId(Send("POST", apiUrl + "/Manufacturers", JsonConvert.SerializeObject(manufacturer), out error));
            return error == null;
        }

        /// <summary>
        /// The products that give no reward points when redeemed; returnValue says how many.
        /// </summary>
        public List<Product.Product> GetProductsWithNoRedeemRewards(out string returnValue)
        {
            string error;
            var products = (Get<List<Product.Product>>(apiUrl + "/Products", out error) ?? new List<Product.Product>())
                .Where(p => (p.RedeemPoints ?? 0) == 0).ToList();
            returnValue = error ?? products.Count + " products with no redeem rewards";
            return products;
        }

        /// <summary>
        /// Clears each product's own RMA period so that the store's default applies; the summary of what was done.
        /// </summary>
        public string UpdateProductsToUseDefaultRMA(out string errorMessage)
        {
            var products = Get<List<Product.Product>>(apiUrl + "/Products", out errorMessage) ?? new List<Product.Product>();
            int count = 0;
            foreach (var product in products.Where(p => !string.IsNullOrEmpty(p.RMAMaxPeriod)))
            {
                string error;
                Send("PUT", apiUrl + "/Products/" + product.SKUInfo.CatalogID, JsonConvert.SerializeObject(new { RMAMaxPeriod = "" }), out error);
                if (error == null) count++; else errorMessage += "CatalogId " + product.SKUInfo.CatalogID + ": " + error + " ";
            }
            return count + " products set to the default RMA period";
        }

        /// <summary>
        /// Gives each manufacturer without a website the store's search page of its name; the summary of what was done.
        /// </summary>
        public string UpdateManufacturersWithoutWebsites(out string errorMessage)
        {
            var manufacturers = Get<List<Manufacturer.Manufacturer>>(apiUrl + "/Manufacturers", out errorMessage) ?? new List<Manufacturer.Manufacturer>();
            int count = 0;
            foreach (var manufacturer in manufacturers.Where(m => string.IsNullOrEmpty(m.Website)))
            {
                string error;
                Send("PUT", apiUrl + "/Manufacturers/" + manufacturer.ManufacturerID,
                    JsonConvert.SerializeObject(new { Website = "search.asp?keyword=" + Uri.EscapeDataString(manufacturer.ManufacturerName) }), out error);
                if (error == null) count++; else errorMessage += manufacturer.ManufacturerName + ": " + error + " ";
            }
            return count + " of " + manufacturers.Count + " manufacturers given a website";
        }

        #endregion

        #region Customers

        /// <summary>
        /// Sets the customer's sales rep in the store.
        /// </summary>
        public void AssignRepToCustomer(int customerId, string repName, out string errorMessage)
        {
            Send("PUT", apiUrl + "/Customers/" + customerId, JsonConvert.SerializeObject(new { SalesPerson = repName }), out errorMessage);
        }

        #endregion

        #region Signifyd

        /// <summary>
        /// Opens the case; Signifyd's case id (its investigationId).
        /// </summary>
        public int? SubmitNewCaseToSignifyd(string json, out string error)
        {
            string response = Send("POST", signifydUrl + "/v2/cases", json, out error);
            return response == null ? (int?)null : (int?)JObject.Parse(response)["investigationId"];
        }

        public SignifydCase.SignifydCase GetSignifydCase(string caseId, out string error)
        {
            return Get<SignifydCase.SignifydCase>(signifydUrl + "/v2/cases/" + Uri.EscapeDataString(caseId), out error);
        }

        #endregion

        // the store's answer to an insert: [{"Key":"...","Value":"<new id>","Status":"201",...}]
        private static int? NewId(string response)
        {
            return response == null ? (int?)null : (int?)JArray.Parse(response)[0]["Value"];
        }

        private T Get<T>(string url, out string error) where T : class
        {
            string response = Send("GET", url, null, out error);
            return response == null ? null : JsonConvert.DeserializeObject<T>(response);
        }

        /// <summary>
        /// The answer's body, or null with the error (the answer's text, else the HTTP status); null alone when a GET finds nothing.
        /// </summary>
        private static string Send(string method, string url, string json, out string error)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Accept = "application/json";
            WebRequestUtil.WriteBody(request, "application/json", json);

            using (HttpWebResponse response = WebRequestUtil.GetResponse(request))
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string content = reader.ReadToEnd();
                // the store's answer when nothing matches a query
                bool noRecords = method == "GET" && response.StatusCode == HttpStatusCode.NotFound;
                error = (int)response.StatusCode < 300 || noRecords ? null : (content.Length > 0 ? content : response.StatusDescription);
                return error == null && !noRecords ? content : null;
            }
        }
    }

    public class NewOrdersResult
    {
        public List<Order.Order> Items { get; set; }
    }
}
