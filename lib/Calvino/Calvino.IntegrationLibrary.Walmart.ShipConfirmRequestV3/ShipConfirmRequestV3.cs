/*
 * Builds the XML of a ship confirmation: orderShipment wraps order lines, each with a line number
 * and statuses that give the shipped quantity and the tracking data. Status, carrier and method
 * are enums whose XmlEnum names set the text written, and carrierNameType writes either a known
 * carrier or free text.
 */
using System;
using System.Xml.Serialization;

// The ship confirmation of the Walmart Orders API v3 (POST /v3/orders/{purchaseOrderId}/shipping), as XML.
namespace Calvino.IntegrationLibrary.Walmart.ShipConfirmRequestV3
{
    [XmlRoot(Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    [XmlType(Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    public class orderShipment
    {
        [XmlArrayItem("orderLine")]
        public shippingLineType[] orderLines { get; set; }
    }

    [XmlType(Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    public class shippingLineType
    {
        public string lineNumber { get; set; }

        [XmlArrayItem("orderLineStatus")]
        public shipLineStatusType[] orderLineStatuses { get; set; }
    }

    [XmlType(Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    public class shipLineStatusType
    {
        public orderLineStatusValueType status { get; set; }
        public quantityType statusQuantity { get; set; }
        public trackingInfoType trackingInfo { get; set; }
    }

    [XmlType(Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    public enum orderLineStatusValueType
    {
        Shipped
    }

    /// <summary>
    /// Named shipQuantityType so the schema type differs from the order list's quantityType in the
    /// same namespace.
    /// </summary>
    [XmlType("shipQuantityType", Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    public class quantityType
    {
        public string unitOfMeasurement { get; set; }
        public string amount { get; set; }
    }

    [XmlType(Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    public class trackingInfoType
    {
        /// <summary>
        /// A DateTime value, so it is always written; if never set, it goes out as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime shipDateTime { get; set; }
        public carrierNameType carrierName { get; set; }
        public shippingMethodCodeType methodCode { get; set; }
        public string trackingNumber { get; set; }
    }

    /// <summary>
    /// The serializer picks the element from the runtime type of Item: a carrierType value writes
    /// carrier, a string writes otherCarrier, and any other type makes serialization throw.
    /// </summary>
    [XmlType(Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    public class carrierNameType
    {
        // a carrier Walmart knows, or the name of another
        [XmlElement("carrier", typeof(carrierType))]
        [XmlElement("otherCarrier", typeof(string))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    public enum carrierType
    {
        /// <summary>
        /// XmlEnum sets the written text, so AirBorne goes out as Airborne and FEDEX as FedEx, and
        /// the method codes below work the same way; members without XmlEnum go out under their own
        /// names.
        /// </summary>
        [XmlEnum("Airborne")] AirBorne,
        [XmlEnum("FedEx")] FEDEX,
        OnTrac,
        UPS,
        USPS
    }

    [XmlType(Namespace = PurchaseOrderV3.Namespaces.ORDERS)]
    public enum shippingMethodCodeType
    {
        [XmlEnum("Value")] VALUE,
        Standard,
        [XmlEnum("Express")] Expedited,
        [XmlEnum("Freight")] FREIGHT,
        [XmlEnum("OneDay")] NextDay,
        WhiteGlove
    }
}
