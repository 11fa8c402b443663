/*
 * Maps Sears purchase order XML to objects: the root holds repeated purchase-order elements, each
 * potype holds the order's header fields and its repeated po-line elements, and each line is read
 * into a polinetype.
 */
using System;
using System.Xml.Serialization;

namespace Calvino.IntegrationLibrary.Sears.PurchaseOrder
{
    /// <summary>
    /// Sears' purchase orders (the seller portal's order API).
    /// </summary>
    [XmlRoot("purchase-orders")]
    public class purchaseorders
    {
        /// <summary>
        /// Each purchase-order element sits directly under the root, with no wrapper element around
        /// the array.
        /// </summary>
        [XmlElement("purchase-order")]
        public potype[] purchaseorder { get; set; }
    }

    public class potype
    {
        [XmlElement("po-number")]
        public string ponumber { get; set; }

        [XmlElement("po-number-with-date")]
        public string ponumberwithdate { get; set; }

        /// <summary>
        /// DataType date reads and writes only the date part, as yyyy-MM-dd; the time of day
        /// arrives separately as text in po-time.
        /// </summary>
        [XmlElement("po-date", DataType = "date")]
        public DateTime podate { get; set; }

        [XmlElement("po-time")]
        public string potime { get; set; }

        [XmlElement("status")]
        public string status { get; set; }

        [XmlElement("po-line")]
        public polinetype[] poline { get; set; }
    }

    public class polinetype
    {
        [XmlElement("line-number")]
        public int linenumber { get; set; }

        [XmlElement("item-id")]
        public string itemid { get; set; }

        [XmlElement("order-quantity")]
        public int orderquantity { get; set; }

        [XmlElement("selling-price-each")]
        public decimal sellingpriceeach { get; set; }
    }
}
