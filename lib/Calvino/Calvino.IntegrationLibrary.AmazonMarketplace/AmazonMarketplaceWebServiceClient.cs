/*
 * Looks up Amazon products by UPC or by ASIN through the MWS Products client, sending each list as
 * one request with the account read from appSettings when the client is built. Both lookups go
 * through GetMatchingProducts, which turns a service exception into an error string and a null
 * result. The ASIN lookup then turns the response into CalvinoAmazonProduct objects, and each of
 * these reads its ASIN and its ItemAttributes from the product's XML attribute set.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using MarketplaceWebServiceProducts;
using MarketplaceWebServiceProducts.Model;

namespace Calvino.IntegrationLibrary.AmazonMarketplace
{
    /// <summary>
    /// Looks products up on Amazon (MWS Products) with the account of the application's config: the appSettings
    /// AmazonMwsServiceUrl, AmazonMwsAccessKeyId, AmazonMwsSecretAccessKey, AmazonMwsSellerId and AmazonMwsMarketplaceId.
    /// </summary>
    public class AmazonMarketplaceWebServiceClient
    {
        private readonly MarketplaceWebServiceProductsClient client;
        /// <summary>
        /// Read once, as the instance is built; a missing key leaves null, and that null goes into
        /// every request unchanged.
        /// </summary>
        private readonly string sellerId = ConfigurationManager.AppSettings["AmazonMwsSellerId"];
        private readonly string marketplaceId = ConfigurationManager.AppSettings["AmazonMwsMarketplaceId"];

        public AmazonMarketplaceWebServiceClient()
        {
            var config = new MarketplaceWebServiceProductsConfig { ServiceURL = ConfigurationManager.AppSettings["AmazonMwsServiceUrl"] };
            client = new MarketplaceWebServiceProductsClient(ConfigurationManager.AppSettings["AmazonMwsAccessKeyId"], ConfigurationManager.AppSettings["AmazonMwsSecretAccessKey"], config);
        }

        /// <summary>
        /// Amazon's products for each UPC; null, with the error, when the call fails.
        /// </summary>
        public GetMatchingProductForIdResponse GetMatchingProductsForUpcCodes(List<string> upcCodes, out string error)
        {
            return GetMatchingProducts("UPC", upcCodes, out error);
        }

        /// <summary>
        /// Amazon's products of the ASINs; null, with the error, when the call fails.
        /// </summary>
        public List<CalvinoAmazonProduct> GetCalvinoAmazonProductsForAsins(List<string> asins, out string error)
        {
            GetMatchingProductForIdResponse response = GetMatchingProducts("ASIN", asins, out error);
            // Results whose Products is null are dropped, and each product of the other results
            // becomes one entry, so the list can be shorter or longer than asins.
            return response == null ? null : response.GetMatchingProductForIdResult.Where(r => r.Products != null)
                .SelectMany(r => r.Products.Product.Select(p => new CalvinoAmazonProduct(r.Id, r.IdType, p))).ToList();
        }

        /// <summary>
        /// error is set to null first, so it is defined on success. Only
        /// MarketplaceWebServiceProductsException is caught; any other exception reaches the
        /// caller.
        /// </summary>
        private GetMatchingProductForIdResponse GetMatchingProducts(string idType, List<string> ids, out string error)
        {
            error = null;
            try
            {
                var request = new GetMatchingProductForIdRequest { SellerId = sellerId, MarketplaceId = marketplaceId, IdType = idType, IdList = new IdListType() };
                // All ids go into the one request, in the given order, under the one id type.
                request.IdList.Id.AddRange(ids);
                return client.GetMatchingProductForId(request);
            }
            catch (MarketplaceWebServiceProductsException ex)
            {
                error = ex.ErrorCode + ": " + ex.Message;
                return null;
            }
        }
    }

    /// <summary>
    /// An Amazon product as the company compares it: its ASIN and the item attributes it matches listings by.
    /// </summary>
    public class CalvinoAmazonProduct
    {
        public CalvinoAmazonProduct(string id, string idType, Product product)
        {
            ASIN = product.Identifiers == null || product.Identifiers.MarketplaceASIN == null ? null : product.Identifiers.MarketplaceASIN.ASIN;
            // ItemAttributes is found by local name, so its namespace prefix does not matter; with
            // no attribute sets, every attribute below is null.
            XmlElement attributes = product.AttributeSets == null || product.AttributeSets.Any == null ? null : product.AttributeSets.Any.FirstOrDefault(a => a.LocalName == "ItemAttributes");
            // The inner text of the first child element with that local name, or null when there
            // is none.
            Func<string, string> attribute = name => attributes == null ? null : attributes.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == name).Select(e => e.InnerText).FirstOrDefault();
            Brand = attribute("Brand");
            Manufacturer = attribute("Manufacturer");
            PartNumber = attribute("PartNumber");
            NumberOfItems = Number(attribute("NumberOfItems"));
            PackageQuantity = Number(attribute("PackageQuantity"));
            // True only when Binding equals "Bundle" in any case; a missing Binding gives false.
            IsProductBundle = string.Equals(attribute("Binding"), "Bundle", StringComparison.OrdinalIgnoreCase);
        }

        public string ASIN { get; private set; }
        public string Brand { get; private set; }
        public string Manufacturer { get; private set; }
        public string PartNumber { get; private set; }
        public int? NumberOfItems { get; private set; }
        public int? PackageQuantity { get; private set; }
        public bool IsProductBundle { get; private set; }

        /// <summary>
        /// Null for a missing value or one that is not a whole number: "12" gives 12, and "1.5"
        /// gives null.
        /// </summary>
        private static int? Number(string value)
        {
            int number;
            return int.TryParse(value, out number) ? number : (int?)null;
        }
    }
}
