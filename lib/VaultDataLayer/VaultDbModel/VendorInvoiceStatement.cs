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
}
