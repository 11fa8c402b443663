using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// An Amazon order with its lines, internal order and sales channel, as a method of AmazonTrackingUpdates that
    /// nothing calls reads it; not mapped to a table (the Amazon orders are AmazonOrderNew).
    /// </summary>
    public class AmazonOrder
    {
        public string AmazonOrderId { get; set; }
        public List<AmazonOrderLine> AmazonOrderLines { get; set; }
        public Order Order { get; set; }
        public SalesChannel SalesChannel { get; set; }
    }

    public class AmazonOrderLine
    {
        public string OrderItemId { get; set; }
        public string SellerSku { get; set; }
        public int? QuantityOrdered { get; set; }
    }

    /// <summary>
    /// The marketplace's carrier code, name and ship method for a vendor's carrier code.
    /// </summary>
    [Table("MarketplaceCarrierXref")]
    public class MarketplaceCarrierXref
    {
        [Key, Column(Order = 0)]
        public int MarketplaceId { get; set; }
        [Key, Column(Order = 1)]
        public string VendorCarrierCode { get; set; }
        public string MarketplaceCarrierCode { get; set; }
        public string MarketplaceCarrierName { get; set; }
        public string MarketplaceShipMethod { get; set; }
    }

    /// <summary>
    /// A shipped Amazon order item with its package's tracking, in the marketplace's carrier terms
    /// (AmazonOrderRepository.GetAmazonOrderTrackingExportData).
    /// </summary>
    public class spGetAmazonOrderTrackingExportData_Result
    {
        public string AmazonOrderId { get; set; }
        public string OrderItemId { get; set; }
        public int? QtyShipped { get; set; }
        public DateTime? ShipDate { get; set; }
        public string MarketplaceCarrierCode { get; set; }
        public string MarketplaceCarrierName { get; set; }
        public string TrackingNo { get; set; }
    }
}
