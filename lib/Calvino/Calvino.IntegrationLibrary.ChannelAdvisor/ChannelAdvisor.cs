using System;
using System.Globalization;
using Calvino.EnterpriseLibrary.ReadWriteCsv;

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

    /// <summary>
    /// A row of ChannelAdvisor's Walmart transaction report: Walmart's purchase order and line number, the
    /// transaction's type, date and amount. Initialized when the line number, date and amount can be read.
    /// </summary>
    public class ChannelAdvisorWalmartTransaction
    {
        public bool Initialized { get; private set; }
        public string WalmartOrderNo { get; private set; }
        public int WalmartOrderLineNo { get; private set; }
        public string TransactionType { get; private set; }
        public DateTime TransactionDate { get; private set; }
        public decimal Amount { get; private set; }

        public ChannelAdvisorWalmartTransaction(CsvRow row)
        {
            int lineNo;
            DateTime date;
            decimal amount;
            if (row.Count < 5 || !int.TryParse(row[1], out lineNo) || !DateTime.TryParse(row[3], CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ||
                !decimal.TryParse(row[4], NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                return;
            WalmartOrderNo = row[0];
            WalmartOrderLineNo = lineNo;
            TransactionType = row[2];
            TransactionDate = date;
            Amount = amount;
            Initialized = true;
        }
    }

    /// <summary>
    /// A row of ChannelAdvisor's Walmart product type report: the listing and the product type Walmart suggests and the one preferred.
    /// </summary>
    public class ChannelAdvisorWalmartProductTypeUpdate
    {
        public string ProductListingIdString { get; set; }
        public string ItemTitle { get; set; }
        public string SuggestedProductType { get; set; }
        public string PreferredProductType { get; set; }
        public string PreferredProductTypeId { get; set; }
    }
}
