namespace Calvino.IntegrationLibrary.Flxpoint
{
    /// <summary>
    /// A row of a Flxpoint order file: one product of a dealer's order, with the order's ship-to, as the file gives them.
    /// </summary>
    public class FlxpointGetOrderRecord
    {
        public string DealerName { get; set; }
        public string DealerContact { get; set; }
        public string DealerEmail { get; set; }
        public string DealerPhone { get; set; }
        public string OrderId { get; set; }
        public string OrderDate { get; set; }
        public string ShippingService { get; set; }
        public string ShipToName { get; set; }
        public string ShipToCompany { get; set; }
        public string ShipToPhone { get; set; }
        public string ShipToEmail { get; set; }
        public string ShipToAddress1 { get; set; }
        public string ShipToAddress2 { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToState { get; set; }
        public string ShipToZip { get; set; }
        public string ShipToCountry { get; set; }
        public string ProductSku { get; set; }
        public string ProductTitle { get; set; }
        public string ProductCost { get; set; }
        public string QtyPurchased { get; set; }
        public string TotalCost { get; set; }
    }
}
