/*
 * Maps the shipment-feed XML to objects. Each shipment pairs one header, which names the ASN and
 * the purchase order it answers, with repeated detail elements. Each detail carries a tracking
 * number, ship date, carrier, method and repeated package-detail lines that point back to order
 * lines by line number and item id.
 */
using System;
using System.Xml.Serialization;

namespace Calvino.IntegrationLibrary.Sears.SearsAsn
{
    /// <summary>
    /// The advance ship notices of Sears orders (oms v5); the caller adds the namespace to the root.
    /// </summary>
    [XmlRoot("shipment-feed")]
    public class shipmentfeed
    {
        [XmlElement("shipment")]
        public shipmenttype[] shipment { get; set; }
    }

    public class shipmenttype
    {
        /// <summary>
        /// With no XmlElement attribute, the element takes the property name, header.
        /// </summary>
        public headertype header { get; set; }

        [XmlElement("detail")]
        public detailtype[] detail { get; set; }
    }

    public class headertype
    {
        [XmlElement("asn-number")]
        public string asnnumber { get; set; }

        [XmlElement("po-number")]
        public string ponumber { get; set; }

        [XmlElement("po-date", DataType = "date")]
        public DateTime podate { get; set; }

        [XmlElement("po-time")]
        public string potime { get; set; }
    }

    public class detailtype
    {
        [XmlElement("tracking-number")]
        public string trackingnumber { get; set; }

        [XmlElement("ship-date", DataType = "date")]
        public DateTime shipdate { get; set; }

        /// <summary>
        /// Enum members are written and read by their names, so the carrier text is exactly FedEx,
        /// UPS, USPS or Other; any other text makes deserialization throw.
        /// </summary>
        [XmlElement("shipping-carrier")]
        public carriertype shippingcarrier { get; set; }

        [XmlElement("shipping-method")]
        public methodtype shippingmethod { get; set; }

        [XmlElement("package-detail")]
        public packagetype[] packagedetail { get; set; }
    }

    public enum carriertype
    {
        FedEx,
        UPS,
        USPS,
        Other
    }

    public enum methodtype
    {
        Standard,
        Expedition,
        Express
    }

    public class packagetype
    {
        [XmlElement("line-number")]
        public int linenumber { get; set; }

        [XmlElement("item-id")]
        public string itemid { get; set; }

        [XmlElement("quantity")]
        public string quantity { get; set; }
    }
}
