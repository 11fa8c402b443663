using System;
using System.Xml.Serialization;

// The listing feeds sent to Sears: store inventory (catalog v7), pricing (v5) and the content-matching catalog (v1);
// the callers add each feed's namespace to its root.
namespace Calvino.IntegrationLibrary.Sears.StoreInventory
{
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
        [XmlArray("fbm-pricing"), XmlArrayItem("item")]
        public pricingitemtype[] fbmpricing { get; set; }
    }

    public class pricingitemtype
    {
        [XmlAttribute("item-id")]
        public string itemid { get; set; }

        [XmlElement("standard-price")]
        public decimal standardprice { get; set; }

        [XmlElement("sale")]
        public saletype sale { get; set; }

        [XmlElement("map-price-indicator")]
        public mappriceindicatortype mappriceindicator { get; set; }

        [XmlIgnore]
        public bool mappriceindicatorSpecified { get; set; }
    }

    public class saletype
    {
        [XmlElement("sale-price")]
        public decimal saleprice { get; set; }

        [XmlElement("sale-start-date", DataType = "date")]
        public DateTime salestartdate { get; set; }

        [XmlElement("sale-end-date", DataType = "date")]
        public DateTime saleenddate { get; set; }
    }

    public enum mappriceindicatortype
    {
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

        [XmlElement("item-pack-qty")]
        public int? itempackqty { get; set; }

        [XmlElement("condition")]
        public conditiontype condition { get; set; }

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
        [XmlElement("upsert", typeof(upsertordeletetype))]
        public object Item { get; set; }
    }

    public enum upsertordeletetype
    {
        upsert
    }

    public class saletype
    {
        [XmlElement("sale-price")]
        public decimal saleprice { get; set; }

        [XmlElement("sale-start-date", DataType = "date")]
        public DateTime salestartdate { get; set; }

        [XmlElement("sale-end-date", DataType = "date")]
        public DateTime saleenddate { get; set; }
    }

    public enum mappriceindicatortype
    {
        [XmlEnum("strict")] AtorAboveMAP,
        [XmlEnum("non-strict")] BelowMAPdisplayMSRP
    }
}
