/*
 * Reads Walmart's feed detail XML: an itemDetails wrapper of itemIngestionStatus entries, each
 * giving a SKU, a status from ItemStatus and its errors. feedRecordResponse holds the list of
 * feeds with their item counts. FeedNamespaces.FEEDS places all of these, and the outgoing feeds,
 * in one XML namespace.
 */
using System.Xml.Serialization;

// A feed's items and how Walmart took each (GET /v3/feeds/{feedId}?includeDetails=true), as XML.
namespace Calvino.IntegrationLibrary.Walmart.PartnerFeedResponse
{
    [XmlRoot(Namespace = FeedNamespaces.FEEDS)]
    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class PartnerFeedResponse
    {
        /// <summary>
        /// XmlArrayItem without XmlArray produces a wrapper element named itemDetails that holds
        /// the itemIngestionStatus elements.
        /// </summary>
        [XmlArrayItem("itemIngestionStatus")]
        public itemIngestionStatus[] itemDetails { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class itemIngestionStatus
    {
        public string sku { get; set; }
        /// <summary>
        /// Parsed by enum name, so status text outside the five listed values makes deserialization
        /// throw.
        /// </summary>
        public ItemStatus ingestionStatus { get; set; }

        [XmlArrayItem("ingestionError")]
        public ingestionError[] ingestionErrors { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class ingestionError
    {
        public string type { get; set; }
        public string code { get; set; }
        public string field { get; set; }
        public string description { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public enum ItemStatus
    {
        SUCCESS,
        DATA_ERROR,
        INGESTION_ERROR,
        TIMEOUT,
        SYSTEM_ERROR
    }
}

namespace Calvino.IntegrationLibrary.Walmart
{
    internal static class FeedNamespaces
    {
        /// <summary>
        /// Elements must carry exactly this namespace to match. Child elements in another namespace
        /// are skipped as unknown, and a root in another namespace makes deserialization throw.
        /// </summary>
        public const string FEEDS = "http://walmart.com/";
    }

    /// <summary>
    /// The feeds Walmart lists for GET /v3/feeds?feedId=..., each with its status and item counts.
    /// </summary>
    [XmlRoot("list", Namespace = FeedNamespaces.FEEDS)]
    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class feedRecordResponse
    {
        [XmlArrayItem("feed")]
        public feedRecord[] results { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class feedRecord
    {
        public string feedId { get; set; }
        public string feedStatus { get; set; }
        public int itemsReceived { get; set; }
        public int itemsSucceeded { get; set; }
        public int itemsFailed { get; set; }
        public int itemsProcessing { get; set; }
    }
}
