namespace Calvino.IntegrationLibrary.ChannelAdvisor
{
    /// <summary>
    /// ChannelAdvisor's settings (the web services' address is the setting ChannelAdvisorApiUrl).
    /// </summary>
    public class ChannelAdvisorConfig
    {
    }

    /// <summary>
    /// The column names of ChannelAdvisor's tracking file (its order FTP folder).
    /// </summary>
    public static class ChannelAdvisorTrackingExportFileHeader
    {
        public static string OrderIdHeader = "Order ID";
        public static string SkuHeader = "SKU";
        public static string TrackingNumberHeader = "Tracking Number";
        public static string DateShippedHeader = "Date Shipped";
        public static string ShippingCarrierCodeHeader = "Shipping Carrier";
        public static string ShippingClassCodeHeader = "Shipping Class";
        public static string QuantityHeader = "Quantity";
        public static string ShipmentCostHeader = "Shipment Cost";
        public static string ShipmentTaxCostHeader = "Shipment Tax Cost";
        public static string ShipmentInsuranceCostHeader = "Shipment Insurance Cost";
        public static string SellerFulfillmentIdHeader = "Seller Fulfillment ID";
    }
}
