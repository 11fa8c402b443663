/*
 * Declares the XmlSerializer types for Sears listing feeds and reports. Callers build and
 * serialize the three feed trees, and the two report trees are filled by deserializing Sears'
 * answers. Attributes map each lowercase property to its hyphenated element or attribute name, so
 * Sears sees the XML names, not the C# names. The content-matching catalog reuses the pricing
 * feed's sale shape through a subclass and repeats the MAP indicator enum with identical XML
 * names.
 */
using System;
using System.Xml.Serialization;

// The listing feeds sent to Sears: store inventory (catalog v7), pricing (v5) and the content-matching catalog (v1);
// the callers add each feed's namespace to its root.
namespace Calvino.IntegrationLibrary.Sears.StoreInventory
{
    /// <summary>
    /// Items repeat directly under store-inventory. Each item's locations sit inside a locations
    /// wrapper as location elements, and item-id and location-id are attributes.
    /// </summary>
    [XmlRoot("store-inventory")]
    public class storeinventory
    {
        [XmlElement("item")]
        public itemtype[] item { get; set; }
    }

    public class itemtype
    {
        [XmlAttribute("item-id")]
        public string itemid { get; set; }

        [XmlArray("locations"), XmlArrayItem("location")]
        public locationtype[] locations { get; set; }
    }

    public class locationtype
    {
        [XmlAttribute("location-id")]
        public string locationid { get; set; }

        /// <summary>
        /// Written as true or false. quantity is a string, so any text the caller puts there is
        /// sent as is.
        /// </summary>
        [XmlElement("pick-up-now-eligible")]
        public bool pickupnoweligible { get; set; }

        [XmlElement("quantity")]
        public string quantity { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.Sears.ProductPricing
{
    [XmlRoot("pricing-feed")]
    public class pricingfeed
    {
        /// <summary>
        /// Items are wrapped in an fbm-pricing element. standard-price is a decimal with no
        /// Specified flag, so it is always written, as 0 when unset.
        /// </summary>
        [XmlArray("fbm-pricing"), XmlArrayItem("item")]
        public pricingitemtype[] fbmpricing { get; set; }
    }

    public class pricingitemtype
    {
        [XmlAttribute("item-id")]
        public string itemid { get; set; }

        [XmlElement("standard-price")]
        public decimal standardprice { get; set; }

        /// <summary>
        /// When sale is null, no sale element is written.
        /// </summary>
        [XmlElement("sale")]
        public saletype sale { get; set; }

        [XmlElement("map-price-indicator")]
        public mappriceindicatortype mappriceindicator { get; set; }

        /// <summary>
        /// The MAP indicator is written only when this flag is true. Otherwise the element is left
        /// out, even though the enum's default member is AtorAboveMAP.
        /// </summary>
        [XmlIgnore]
        public bool mappriceindicatorSpecified { get; set; }
    }

    public class saletype
    {
        [XmlElement("sale-price")]
        public decimal saleprice { get; set; }

        /// <summary>
        /// DataType date writes only the calendar day, in year-month-day form, and drops any time
        /// of day.
        /// </summary>
        [XmlElement("sale-start-date", DataType = "date")]
        public DateTime salestartdate { get; set; }

        [XmlElement("sale-end-date", DataType = "date")]
        public DateTime saleenddate { get; set; }
    }

    public enum mappriceindicatortype
    {
        /// <summary>
        /// The XML names differ from the member names: AtorAboveMAP is sent as strict and
        /// BelowMAPdisplayMSRP as non-strict.
        /// </summary>
        [XmlEnum("strict")] AtorAboveMAP,
        [XmlEnum("non-strict")] BelowMAPdisplayMSRP
    }
}

namespace Calvino.IntegrationLibrary.Sears.ContentMatchingFbm
{
    [XmlRoot("catalog-feed")]
    public class catalogfeed
    {
        [XmlElement("fbm-catalog")]
        public fbmcatalogtype fbmcatalog { get; set; }
    }

    public class fbmcatalogtype
    {
        [XmlArray("items"), XmlArrayItem("item")]
        public itemtype[] items { get; set; }
    }

    public class itemtype
    {
        [XmlAttribute("item-id")]
        public string itemid { get; set; }

        [XmlElement("key-identifier")]
        public keyidentifiertype keyidentifier { get; set; }

        /// <summary>
        /// A null pack quantity writes no item-pack-qty element; a value is written as an integer.
        /// </summary>
        [XmlElement("item-pack-qty")]
        public int? itempackqty { get; set; }

        [XmlElement("condition")]
        public conditiontype condition { get; set; }

        /// <summary>
        /// condition is written only when this flag is true; New is its only value.
        /// </summary>
        [XmlIgnore]
        public bool conditionSpecified { get; set; }

        [XmlElement("condition-image-url")]
        public imagetype conditionimageurl { get; set; }

        [XmlElement("condition-note")]
        public string conditionnote { get; set; }

        [XmlElement("order-prep-time")]
        public string orderpreptime { get; set; }

        [XmlElement("shipping-restrictions")]
        public string shippingrestrictions { get; set; }

        [XmlElement("item-qty")]
        public string itemqty { get; set; }

        [XmlElement("item-action")]
        public itemactiontype itemaction { get; set; }

        [XmlElement("standard-price")]
        public decimal standardprice { get; set; }

        [XmlElement("sale")]
        public saletype sale { get; set; }

        [XmlElement("map-price-indicator")]
        public mappriceindicatortype mappriceindicator { get; set; }

        [XmlIgnore]
        public bool mappriceindicatorSpecified { get; set; }
    }

    public class keyidentifiertype
    {
        [XmlElement("ssin")]
        public string ssin { get; set; }

        [XmlElement("brand-mmn-upc")]
        public brandmmnupctype brandmmnupctype { get; set; }
    }

    public class brandmmnupctype
    {
        [XmlElement("brand")]
        public string brand { get; set; }

        [XmlElement("manufacturer-model-number")]
        public string manufacturermodelnumber { get; set; }

        [XmlElement("upc")]
        public string upc { get; set; }
    }

    public enum conditiontype
    {
        New
    }

    public class imagetype
    {
        [XmlElement("url")]
        public string url { get; set; }
    }

    public class itemactiontype
    {
        /// <summary>
        /// The only type declared for Item is upsertordeletetype, written as an upsert element
        /// whose text is the enum member's name, upsert.
        /// </summary>
        [XmlElement("upsert", typeof(upsertordeletetype))]
        public object Item { get; set; }
    }

    public enum upsertordeletetype
    {
        upsert
    }

    /// <summary>
    /// The new XML type name keeps this subclass apart from ProductPricing.saletype, whose XML type
    /// name would otherwise be the same. It adds no members, so it writes the same sale-price and
    /// date elements.
    /// </summary>
    [XmlType("fbm-sale")]
    public class saletype : ProductPricing.saletype
    {
    }

    /// <summary>
    /// Same XML names as the pricing enum, so both feeds send strict or non-strict.
    /// </summary>
    public enum mappriceindicatortype
    {
        [XmlEnum("strict")] AtorAboveMAP,
        [XmlEnum("non-strict")] BelowMAPdisplayMSRP
    }
}

// Sears' reports: the processing report of a feed, and the content-matching report of the items sent for matching.
namespace Calvino.IntegrationLibrary.Sears.ProcessingReport
{
    [XmlRoot("processing-report")]
    public class processingreport
    {
        /// <summary>
        /// The report element is read into Item as a reporttype, which a caller must cast to reach
        /// the summary and detail.
        /// </summary>
        [XmlElement("report", typeof(reporttype))]
        public object Item { get; set; }
    }

    public class reporttype
    {
        public summarytype summary { get; set; }

        public detailtype detail { get; set; }
    }

    public class summarytype
    {
        /// <summary>
        /// The counts are ints, so each of these elements must hold an integer for the report to
        /// parse.
        /// </summary>
        [XmlElement("record-count")]
        public int recordcount { get; set; }

        [XmlElement("records-with-warnings")]
        public int recordswithwarnings { get; set; }

        [XmlElement("records-with-errors")]
        public int recordswitherrors { get; set; }

        [XmlElement("records-accepted")]
        public int recordsaccepted { get; set; }
    }

    public class detailtype
    {
        /// <summary>
        /// Errors and warnings repeat directly under detail. Each has its record id and any number
        /// of info lines as repeated elements.
        /// </summary>
        [XmlElement("error")]
        public errortype[] errors { get; set; }

        [XmlElement("warning")]
        public warningtype[] warnings { get; set; }
    }

    public class errortype
    {
        [XmlElement("record-id")]
        public string recordid { get; set; }

        [XmlElement("error-info")]
        public string[] errorinfo { get; set; }
    }

    public class warningtype
    {
        [XmlElement("record-id")]
        public string recordid { get; set; }

        [XmlElement("warning-info")]
        public string[] warninginfo { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.Sears.ContentMatchingReport
{
    [XmlRoot("content-matching-report")]
    public class contentmatchingreport
    {
        /// <summary>
        /// Each reported item is one content-detail element, and match-status is left as text for
        /// the caller to interpret.
        /// </summary>
        [XmlElement("content-detail")]
        public contentdetailtype[] contentdetail { get; set; }
    }

    public class contentdetailtype
    {
        [XmlElement("transaction-id")]
        public string transactionid { get; set; }

        [XmlElement("item-id")]
        public string itemid { get; set; }

        [XmlElement("manufacturer-model-number")]
        public string manufacturermodelnumber { get; set; }

        [XmlElement("match-status")]
        public string matchstatus { get; set; }

        [XmlElement("ssin")]
        public string ssin { get; set; }

        [XmlElement("content-item-class-id")]
        public string contentitemclassid { get; set; }
    }
}
