namespace VaultDbModel
{
    /// <summary>
    /// A UPS invoice line of an upload whose shipment is not linked to an order yet (FileImportRepository.GetUnlinkedUpsInvoices).
    /// </summary>
    public class spGetUnlinkedUpsInvoices_Result
    {
        public int UPSInvoiceMasterId { get; set; }
        public int? CarrierInvoiceReconciliationId { get; set; }
        public string TrackingNo { get; set; }
        public string ShipmentDate { get; set; }
        public string RecipientCity { get; set; }
        public string RecipientState { get; set; }
    }

    /// <summary>
    /// A FedEx invoice line of an upload whose shipment is not linked to an order yet (FileImportRepository.GetUnlinkedFedExInvoices).
    /// </summary>
    public class spGetUnlinkedFedExInvoices_Result
    {
        public int FedExInvoiceId { get; set; }
        public int? CarrierInvoiceReconciliationId { get; set; }
        public string TrackingNo { get; set; }
        public string ShipmentDate { get; set; }
        public string RecipientCompany { get; set; }
        public string RecipientCity { get; set; }
        public string RecipientState { get; set; }
        public string ShipperCompany { get; set; }
        public string OrigReference2 { get; set; }
        public string OrigReference3 { get; set; }
        public string CustReference { get; set; }
    }

    /// <summary>
    /// An order a shipment may be for (CarrierInvoiceReconciliationRepository.GetCarrierInvoiceOrderMatches): Source "Ecomm"
    /// (SourceOrderId: the order, SourceVendorOrderOrDocId: its vendor order) or "CNET" (the purchase order and its document).
    /// </summary>
    public class spGetCarrierInvoiceOrderMatches_Result
    {
        public string Source { get; set; }
        public int? SourceVendorOrderOrDocId { get; set; }
        public int? SourceOrderId { get; set; }
    }
}
