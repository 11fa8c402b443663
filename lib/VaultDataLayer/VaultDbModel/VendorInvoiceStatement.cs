using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A vendor's invoice or credit (InvoiceType "INVOICE" or "CREDIT") for a purchase order.
    /// </summary>
    [Table("VendorInvoiceStatement")]
    public class VendorInvoiceStatement
    {
        [Key]
        public int VendorInvoiceStatementId { get; set; }
        public int VendorId { get; set; }
        public string InvoiceNo { get; set; }
        public string InvoiceType { get; set; }
        public DateTime InvoiceDate { get; set; }
        public DateTime DueDate { get; set; }
        public decimal AmountDue { get; set; }
        public string ReferencePoNo { get; set; }
        public int? VendorPurchaseOrderId { get; set; }
        public int? SourceFileUploadId { get; set; }
        public string Status { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// A vendor's invoice of a vendor order (InvoiceSource "Vendor"), as the invoice import keeps it.
    /// </summary>
    [Table("VendorInvoice")]
    public class VendorInvoice
    {
        [Key]
        public int VendorInvoiceId { get; set; }
        public int VendorId { get; set; }
        public string VendorInvoiceNo { get; set; }
        public string InvoiceType { get; set; }
        public string InvoiceSource { get; set; }
        public string Status { get; set; }
        public int? VendorOrderId { get; set; }
        public string VendorOrderNo { get; set; }
        public string PurchaseOrderNo { get; set; }
        public string ReferenceNo { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public DateTime? DueDate { get; set; }
        public decimal? AmountDue { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// A vendor's invoice statement from its XML files that the invoice import has not taken yet
    /// (VendorFeedRepository.GetNewVendorXmlInvoices); dates and amount as XML text.
    /// </summary>
    public class spGetNewVendorXmlInvoices_Result
    {
        public int VendorId { get; set; }
        public string PurchaseOrderNo { get; set; }
        public string VendorInvoiceType { get; set; }
        public string VendorOrderNo { get; set; }
        public string ReferenceNo { get; set; }
        public string InvoiceDate { get; set; }
        public string DueDate { get; set; }
        public string AmountDue { get; set; }
    }
}
