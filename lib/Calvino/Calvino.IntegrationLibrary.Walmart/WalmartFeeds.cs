/*
 * Defines the XML bodies of three Walmart feeds, each a root with a header and repeated entries:
 * PriceFeed holds Price entries, InventoryFeed holds inventory entries and MPItemFeed holds MPItem
 * entries. Optional value-type members follow the serializer's Specified pattern, so an element is
 * written only when its matching bool is set. A price nests as pricingList, pricing, currentPrice
 * and value, with the amount as an attribute.
 */
using System;
using System.Xml.Serialization;

// The XML feeds sent to Walmart (POST /v3/feeds): prices, promotional prices, inventory and items (the members the
// program and WalmartListing set).
namespace Calvino.IntegrationLibrary.Walmart
{
    [XmlRoot(Namespace = FeedNamespaces.FEEDS)]
    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class PriceFeed
    {
        public feedHeaderType PriceHeader { get; set; }

        [XmlElement("Price")]
        public itemPriceType[] Price { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class feedHeaderType
    {
        public DateTime feedDate { get; set; }

        /// <summary>
        /// XmlSerializer writes feedDate only when this flag is true. It defaults to false, so a
        /// header with a date set but this flag unset goes out as an empty element.
        /// </summary>
        [XmlIgnore]
        public bool feedDateSpecified { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class itemPriceType
    {
        public itemIdentifierType itemIdentifier { get; set; }
        public pricingListType pricingList { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class itemIdentifierType
    {
        /// <summary>
        /// XmlChoiceIdentifier makes ItemElementName choose the element name for Item. sku is both
        /// its only choice and the enum's default, so Item goes out as sku.
        /// </summary>
        [XmlElement("sku")]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS, IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        sku
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class pricingListType
    {
        /// <summary>
        /// A bool attribute with no Specified flag, so replaceAll is written on every pricingList,
        /// as false unless set.
        /// </summary>
        [XmlAttribute]
        public bool replaceAll { get; set; }

        [XmlElement("pricing")]
        public pricingType[] pricing { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class pricingType
    {
        public price currentPrice { get; set; }
        public priceType currentPriceType { get; set; }

        [XmlIgnore]
        public bool currentPriceTypeSpecified { get; set; }

        /// <summary>
        /// A null comparisonPrice writes no element, as with any null reference member.
        /// </summary>
        public price comparisonPrice { get; set; }
        public DateTime effectiveDate { get; set; }

        /// <summary>
        /// Example: an effectiveDate set with effectiveDateSpecified left false writes no
        /// effectiveDate element; the same holds for currentPriceType, expirationDate and
        /// processMode.
        /// </summary>
        [XmlIgnore]
        public bool effectiveDateSpecified { get; set; }

        public DateTime expirationDate { get; set; }

        [XmlIgnore]
        public bool expirationDateSpecified { get; set; }

        public processModeType processMode { get; set; }

        [XmlIgnore]
        public bool processModeSpecified { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class price
    {
        public moneyType value { get; set; }
    }

    /// <summary>
    /// Distinct from the orders API moneyType, this one sits in the feeds namespace and carries the
    /// amount as an attribute.
    /// </summary>
    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class moneyType
    {
        /// <summary>
        /// Written as an attribute of the value element, e.g. amount="12.5", in culture-invariant
        /// form; any text in Value becomes the element's content.
        /// </summary>
        [XmlAttribute]
        public decimal amount { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public enum priceType
    {
        BASE,
        REDUCED,
        CLEARANCE
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public enum processModeType
    {
        CREATE_OR_REPLACE,
        DELETE
    }

    [XmlRoot(Namespace = FeedNamespaces.FEEDS)]
    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class InventoryFeed
    {
        public InventoryHeader InventoryHeader { get; set; }

        [XmlElement("inventory")]
        public inventory[] Items { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class InventoryHeader
    {
        public DateTime feedDate { get; set; }

        [XmlIgnore]
        public bool feedDateSpecified { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class inventory
    {
        public string sku { get; set; }
        public inventoryQuantity quantity { get; set; }
        /// <summary>
        /// No Specified flag, so fulfillmentLagTime is always written, as 0 when not set.
        /// </summary>
        public int fulfillmentLagTime { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class inventoryQuantity
    {
        public string unit { get; set; }
        public int amount { get; set; }
    }

    [XmlRoot(Namespace = FeedNamespaces.FEEDS)]
    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class MPItemFeed
    {
        public MPItemFeedHeader MPItemFeedHeader { get; set; }

        [XmlElement("MPItem")]
        public MPItem[] MPItem { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class MPItemFeedHeader
    {
        public DateTime feedDate { get; set; }

        [XmlIgnore]
        public bool feedDateSpecified { get; set; }
    }

    /// <summary>
    /// An item: its SKU, its product (left out for an offer only) and its offer.
    /// </summary>
    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class MPItem
    {
        public string sku { get; set; }
        public string productIdType { get; set; }
        public string productId { get; set; }
        public MPProduct MPProduct { get; set; }
        public MPOffer MPOffer { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class MPProduct
    {
        public string productName { get; set; }
        public string brand { get; set; }
        public string manufacturerPartNumber { get; set; }
        public string category { get; set; }
    }

    [XmlType(Namespace = FeedNamespaces.FEEDS)]
    public class MPOffer
    {
        /// <summary>
        /// Written in culture-invariant decimal text, so 12.5 goes out as 12.5 whatever the
        /// machine's culture.
        /// </summary>
        public decimal price { get; set; }
    }
}
