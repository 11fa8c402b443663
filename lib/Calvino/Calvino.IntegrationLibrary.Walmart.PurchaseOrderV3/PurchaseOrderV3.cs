/*
 * Reads Walmart's order list XML. ordersListType pairs the paging data in meta with an elements
 * wrapper of order entries. Each Order carries its ids, date, shipping address and method, and a
 * wrapper of order lines. Each line holds the item, its charges with amounts, the ordered quantity
 * and its statuses with quantities. Every type sits in the orders namespace, which
 * ShipConfirmRequestV3 also uses.
 */
using System;
using System.Xml.Serialization;

// The purchase orders of the Walmart Orders API v3, as its XML gives them (the members the program reads).
namespace Calvino.IntegrationLibrary.Walmart.PurchaseOrderV3
{
    internal static class Namespaces
    {
        public const string ORDERS = "http://walmart.com/mp/v3/orders";
    }

    [XmlRoot("list", Namespace = Namespaces.ORDERS)]
    [XmlType(Namespace = Namespaces.ORDERS)]
    public class ordersListType
    {
        public metaType meta { get; set; }

        [XmlArrayItem("order")]
        public Order[] elements { get; set; }
    }

    [XmlType(Namespace = Namespaces.ORDERS)]
    public class metaType
    {
        /// <summary>
        /// An int, so a missing totalCount reads as 0.
        /// </summary>
        public int totalCount { get; set; }
        public string nextCursor { get; set; }
    }

    [XmlRoot("order", Namespace = Namespaces.ORDERS)]
    [XmlType(Namespace = Namespaces.ORDERS)]
    public class Order
    {
        public string purchaseOrderId { get; set; }
        public string customerOrderId { get; set; }
        /// <summary>
        /// A missing orderDate leaves DateTime.MinValue rather than failing.
        /// </summary>
        public DateTime orderDate { get; set; }
        public shippingInfoType shippingInfo { get; set; }

        /// <summary>
        /// Wrapped: orderLines holds repeated orderLine elements, and charges and orderLineStatuses
        /// follow the same pattern.
        /// </summary>
        [XmlArrayItem("orderLine")]
        public orderLineType[] orderLines { get; set; }
    }

    [XmlType(Namespace = Namespaces.ORDERS)]
    public class shippingInfoType
    {
        public string methodCode { get; set; }
        public postalAddressType postalAddress { get; set; }
    }

    [XmlType(Namespace = Namespaces.ORDERS)]
    public class postalAddressType
    {
        public string name { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
    }

    [XmlType(Namespace = Namespaces.ORDERS)]
    public class orderLineType
    {
        public string lineNumber { get; set; }
        public itemType item { get; set; }

        [XmlArrayItem("charge")]
        public chargeType[] charges { get; set; }

        public quantityType orderLineQuantity { get; set; }

        [XmlArrayItem("orderLineStatus")]
        public orderLineStatusType[] orderLineStatuses { get; set; }
    }

    [XmlType(Namespace = Namespaces.ORDERS)]
    public class itemType
    {
        public string productName { get; set; }
        public string sku { get; set; }
    }

    [XmlType(Namespace = Namespaces.ORDERS)]
    public class chargeType
    {
        /// <summary>
        /// In C# the property cannot share the name chargeType with its class, so XmlElement keeps
        /// that element name while the member is called chargeTypeName.
        /// </summary>
        [XmlElement("chargeType")]
        public string chargeTypeName { get; set; }
        public moneyType chargeAmount { get; set; }
    }

    [XmlType(Namespace = Namespaces.ORDERS)]
    public class moneyType
    {
        public string currency { get; set; }
        /// <summary>
        /// This amount is decimal, unlike the quantity amounts, which stay strings; non-numeric
        /// text makes deserialization throw.
        /// </summary>
        public decimal amount { get; set; }
    }

    [XmlType(Namespace = Namespaces.ORDERS)]
    public class quantityType
    {
        public string unitOfMeasurement { get; set; }
        /// <summary>
        /// Kept as text, so reading the count means parsing this string.
        /// </summary>
        public string amount { get; set; }
    }

    [XmlType(Namespace = Namespaces.ORDERS)]
    public class orderLineStatusType
    {
        public string status { get; set; }
        public quantityType statusQuantity { get; set; }
    }
}
