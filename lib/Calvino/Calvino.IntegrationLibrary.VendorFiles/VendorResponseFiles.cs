// The XML documents that FtpOrderUpdates makes of the vendors' CSV and tab-delimited response files: shipment notices
// (ASN), purchase order acknowledgements (POAck) and invoices, read by the ProcessVendorOrder*ResponseDelayed classes.
namespace Calvino.IntegrationLibrary.AcdDistribution.ASN
{
    using System.Xml.Serialization;

    /// <summary>
    /// With no XmlRoot, the root element is named Batch after the class. The AcdDistribution, SSI
    /// and NotionsMarketing namespaces each reuse the names Batch and BatchASN, so the using
    /// directives or full type names decide which shape is read.
    /// </summary>
    public class Batch
    {
        /// <summary>
        /// Each entry is a repeated Items element directly under the root, with no wrapper element
        /// around the list.
        /// </summary>
        [XmlElement("Items")]
        public BatchASN[] Items { get; set; }
    }

    public class BatchASN
    {
        /// <summary>
        /// On writing, properties come out in declaration order, so the ShipDetail elements precede
        /// the order fields inside each Items element.
        /// </summary>
        [XmlElement("ShipDetail")]
        public BatchASNShipDetail[] ShipDetail { get; set; }
        /// <summary>
        /// All header and line fields are strings, so dates, quantities and costs keep the file's
        /// text, and any conversion falls to the code that reads them.
        /// </summary>
        public string PurchaseOrderNumber { get; set; }
        public string OrderNumber { get; set; }
        public string ShipDate { get; set; }
        public string TrackingNumber { get; set; }
        public string Carrier { get; set; }
    }

    public class BatchASNShipDetail
    {
        public string CustomerPartNo { get; set; }
        public string LineNumber { get; set; }
        public string QuantityShipped { get; set; }
        public string UnitCost { get; set; }
        public string VendorPartNo { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.AcdDistribution.POAck
{
    using System.Xml.Serialization;

    /// <summary>
    /// Acknowledgements use the same Batch and Items layout as the shipment notices, with
    /// OrderDetail lines inside each Items element.
    /// </summary>
    public class Batch
    {
        [XmlElement("Items")]
        public BatchOrderAck[] Items { get; set; }
    }

    public class BatchOrderAck
    {
        [XmlElement("OrderDetail")]
        public BatchOrderAckOrderDetail[] OrderDetail { get; set; }
        public string PONumber { get; set; }
        public string OrderNumber { get; set; }
    }

    /// <summary>
    /// ItemRejected is plain text like the other fields; nothing here checks or converts it.
    /// </summary>
    public class BatchOrderAckOrderDetail
    {
        public string VendorPartNo { get; set; }
        public string LineNumber { get; set; }
        public string QuantityOrdered { get; set; }
        public string ItemRejected { get; set; }
        public string UnitCost { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.SSI.ASN
{
    using System.Xml.Serialization;

    public class Batch
    {
        [XmlElement("Items")]
        public BatchASN[] Items { get; set; }
    }

    /// <summary>
    /// Has the same element names as the AcdDistribution shape but without OrderNumber; because
    /// writing follows declaration order, ShipDate comes first here.
    /// </summary>
    public class BatchASN
    {
        [XmlElement("ShipDetail")]
        public BatchASNShipDetail[] ShipDetail { get; set; }
        public string ShipDate { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public string Carrier { get; set; }
        public string TrackingNumber { get; set; }
    }

    public class BatchASNShipDetail
    {
        public string CustomerPartNo { get; set; }
        public string LineNumber { get; set; }
        public string QuantityShipped { get; set; }
        public string UnitCost { get; set; }
        public string VendorPartNo { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.SSI.Invoices
{
    using System.Xml.Serialization;

    /// <summary>
    /// The invoices root is Invoices, and each invoice is a repeated Invoice element beneath it.
    /// </summary>
    public class Invoices
    {
        [XmlElement("Invoice")]
        public InvoicesInvoice[] Invoice { get; set; }
    }

    public class InvoicesInvoice
    {
        public string InvoiceNumber { get; set; }
        public string OrderNumber { get; set; }
        public string SSIOrderNumber { get; set; }
        public string ProductID { get; set; }
        public string DisplayName { get; set; }
        public string CustNo { get; set; }
        /// <summary>
        /// Amounts are decimal and Qty is int, so text that is not a number makes deserialization
        /// throw, and a missing element leaves the value 0.
        /// </summary>
        public decimal GrossAmount { get; set; }
        public decimal ShippingAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal UnitCost { get; set; }
        public decimal ExtAmount { get; set; }
        public int Qty { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.NotionsMarketing.ASN
{
    using System.Xml.Serialization;

    public class Batch
    {
        [XmlElement("Items")]
        public BatchASN[] Items { get; set; }
    }

    /// <summary>
    /// Extends the ASN shape used by the other vendors with ship-to name, box, freight and order
    /// fee, all kept as text.
    /// </summary>
    public class BatchASN
    {
        [XmlElement("ShipDetail")]
        public BatchASNShipDetail[] ShipDetail { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public string OrderNumber { get; set; }
        public string ShipToName { get; set; }
        public string ShipDate { get; set; }
        public string Carrier { get; set; }
        public string TrackingNumber { get; set; }
        public string Box { get; set; }
        public string Freight { get; set; }
        public string OrderFee { get; set; }
    }

    public class BatchASNShipDetail
    {
        public string CustomerPartNo { get; set; }
        public string LineNumber { get; set; }
        public string QuantityShipped { get; set; }
        public string UnitCost { get; set; }
        public string VendorPartNo { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.NotionsMarketing.POAck
{
    using System.Xml.Serialization;

    public class Batch
    {
        [XmlElement("Items")]
        public BatchOrderAck[] Items { get; set; }
    }

    /// <summary>
    /// Adds the order fee and the shipping cost to the acknowledgement header, as text like every
    /// other field here.
    /// </summary>
    public class BatchOrderAck
    {
        [XmlElement("OrderDetail")]
        public BatchOrderAckOrderDetail[] OrderDetail { get; set; }
        public string PONumber { get; set; }
        public string OrderNumber { get; set; }
        public string OrderFee { get; set; }
        public string ShippingCost { get; set; }
    }

    public class BatchOrderAckOrderDetail
    {
        public string VendorPartNo { get; set; }
        public string LineNumber { get; set; }
        public string QuantityOrdered { get; set; }
        public string ItemRejected { get; set; }
        public string UnitCost { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.NotionsMarketing.Invoices
{
    using System.Xml.Serialization;

    public class Invoices
    {
        [XmlElement("Invoice")]
        public InvoicesInvoice[] Invoice { get; set; }
    }

    /// <summary>
    /// The money fields are decimal and must hold numeric text, while ShipDate and CarrierCode stay
    /// as text.
    /// </summary>
    public class InvoicesInvoice
    {
        public string InvoiceNumber { get; set; }
        public string ShipDate { get; set; }
        public string OrderNumber { get; set; }
        public string NotionsOrderNumber { get; set; }
        public string CarrierCode { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal GrossAmount { get; set; }
        public decimal OrderFeeAmount { get; set; }
        public decimal ShippingAmount { get; set; }
    }
}
