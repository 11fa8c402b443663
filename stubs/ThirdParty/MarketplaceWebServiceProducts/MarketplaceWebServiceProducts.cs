// Small working replacement of the Amazon MWS Products (2011-10-01) client library, which can't be had: the call and
// the members the program uses (GetMatchingProductForId), sent to the ServiceURL it is given and read from the XML answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using AmazonMws;
using MarketplaceWebServiceProducts.Model;

namespace MarketplaceWebServiceProducts
{
    public interface MarketplaceWebServiceProducts
    {
        GetMatchingProductForIdResponse GetMatchingProductForId(GetMatchingProductForIdRequest request);
    }

    public class MarketplaceWebServiceProductsConfig
    {
        public string ServiceURL { get; set; }
        internal string UserAgent { get; private set; }

        public void SetUserAgentHeader(string applicationName, string applicationVersion, string programmingLanguage, params string[] additionalNameValuePairs)
        {
            // Only the application, version and language go into the header, and
            // additionalNameValuePairs is ignored; the library adds each name=value pair inside
            // the parentheses.
            UserAgent = applicationName + "/" + applicationVersion + " (Language=" + programmingLanguage + ")";
        }
    }

    public class MarketplaceWebServiceProductsException : Exception, IMwsException
    {
        public MarketplaceWebServiceProductsException(string message, string errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; private set; }
        public string ErrorType { get; set; }
        public string RequestId { get; set; }
        public int StatusCode { get; set; }
        public string XML { get; set; }
        public object ResponseHeaderMetadata { get; set; }
    }

    public class MarketplaceWebServiceProductsClient : MarketplaceWebServiceProducts
    {
        private readonly MwsConnection connection;
        private readonly MarketplaceWebServiceProductsConfig config;

        public MarketplaceWebServiceProductsClient(string accessKeyId, string secretAccessKey, MarketplaceWebServiceProductsConfig config)
        {
            connection = new MwsConnection(accessKeyId, secretAccessKey, config.UserAgent ?? "MarketplaceWebServiceProducts");
            this.config = config;
        }

        public GetMatchingProductForIdResponse GetMatchingProductForId(GetMatchingProductForIdRequest request)
        {
            var fields = new Dictionary<string, string> { { "SellerId", request.SellerId }, { "MarketplaceId", request.MarketplaceId }, { "IdType", request.IdType } };
            for (int i = 0; i < request.IdList.Id.Count; i++)
                fields.Add("IdList.Id." + (i + 1), request.IdList.Id[i]);
            return MwsConnection.Parse<GetMatchingProductForIdResponse>(connection.Call(config.ServiceURL, "/Products/2011-10-01", "2011-10-01", "GetMatchingProductForId", fields,
                (message, code) => new MarketplaceWebServiceProductsException(message, code)));
        }
    }
}

namespace MarketplaceWebServiceProducts.Model
{
    internal static class Xmlns
    {
        public const string PRODUCTS = "http://mws.amazonservices.com/schema/Products/2011-10-01";
    }

    public class IdListType
    {
        public IdListType()
        {
            Id = new List<string>();
        }

        public List<string> Id { get; set; }
    }

    public class GetMatchingProductForIdRequest
    {
        public string SellerId { get; set; }
        public string MarketplaceId { get; set; }
        public string IdType { get; set; }
        public IdListType IdList { get; set; }
    }

    [XmlRoot(Namespace = Xmlns.PRODUCTS)]
    public class GetMatchingProductForIdResponse
    {
        [XmlElement("GetMatchingProductForIdResult")]
        public List<GetMatchingProductForIdResult> GetMatchingProductForIdResult { get; set; }
    }

    [XmlType(Namespace = Xmlns.PRODUCTS)]
    public class GetMatchingProductForIdResult
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string IdType { get; set; }

        [XmlAttribute]
        public string status { get; set; }

        public ProductList Products { get; set; }
        public Error Error { get; set; }

        public string ToXML()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(GetMatchingProductForIdResult)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }

    [XmlType(Namespace = Xmlns.PRODUCTS)]
    public class ProductList
    {
        [XmlElement("Product")]
        public List<Product> Product { get; set; }
    }

    [XmlType(Namespace = Xmlns.PRODUCTS)]
    public class Product
    {
        public IdentifierType Identifiers { get; set; }
        public AttributeSetList AttributeSets { get; set; }
    }

    [XmlType(Namespace = Xmlns.PRODUCTS)]
    public class IdentifierType
    {
        public ASINIdentifier MarketplaceASIN { get; set; }
    }

    [XmlType(Namespace = Xmlns.PRODUCTS)]
    public class ASINIdentifier
    {
        public string MarketplaceId { get; set; }
        public string ASIN { get; set; }
    }

    /// <summary>
    /// The product's attribute sets (ItemAttributes), as the XML gives them.
    /// </summary>
    [XmlType(Namespace = Xmlns.PRODUCTS)]
    public class AttributeSetList
    {
        [XmlAnyElement]
        public List<XmlElement> Any { get; set; }
    }

    [XmlType(Namespace = Xmlns.PRODUCTS)]
    public class Error
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
