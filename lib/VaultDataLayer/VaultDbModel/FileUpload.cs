/*
 * Entity Framework row types for file uploads: a FileUpload header with its counts, the errors
 * found in it, and one staging row class per file type. Each error and staging class is tied back
 * to its header by a FileUploadId column, so one upload can own many such rows while the header's
 * own FileUploadId is its key. spGetFileUploadsToProcess_Result has no [Table] or [Key] attribute,
 * unlike the rest. It pairs an upload's id with a TypeCode string rather than with the header's
 * numeric FileUploadTypeId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A file a user uploaded: its rows are staged in the FileUploadXxx table of its type.
    /// </summary>
    [Table("FileUpload")]
    public class FileUpload
    {
        /// <summary>
        /// Every error and staging class here carries this value in its own FileUploadId column to
        /// point back to the upload.
        /// </summary>
        [Key]
        public int FileUploadId { get; set; }
        public int FileUploadTypeId { get; set; }
        public string FileName { get; set; }
        public DateTime UploadDate { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// The four totals are nullable, so null is a state apart from zero; code that adds to them
        /// or shows them must handle both.
        /// </summary>
        public int? TotalRecords { get; set; }
        public int? TotalErrors { get; set; }
        public int? TotalUpdates { get; set; }
        public int? TotalInserts { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        /// <summary>
        /// [NotMapped] keeps ObjectState out of the columns: it is never saved, and a row loaded
        /// from the database does not get it from there.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// An error found processing an upload (ReferenceNo: the row it was found in, or "N/A").
    /// </summary>
    [Table("FileUploadError")]
    public class FileUploadError
    {
        [Key]
        public int FileUploadErrorId { get; set; }
        /// <summary>
        /// Not nullable, so each error row names an upload; the error text and its row reference
        /// are free strings.
        /// </summary>
        public int FileUploadId { get; set; }
        public string ReferenceNo { get; set; }
        public string Error { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// A pending upload (FileUploadRepository.GetFileUploadsToProcess).
    /// </summary>
    public class spGetFileUploadsToProcess_Result
    {
        public int FileUploadId { get; set; }
        public string TypeCode { get; set; }
        public DateTime UploadDate { get; set; }
    }

    /// <summary>
    /// A row of a DLL credit approval file.
    /// </summary>
    [Table("FileUploadCreditApprovalDll")]
    public class FileUploadCreditApprovalDll
    {
        /// <summary>
        /// Each staging row has its own key, while FileUploadId groups the rows of one file, so one
        /// upload can own many rows here.
        /// </summary>
        [Key]
        public int FileUploadCreditApprovalDllId { get; set; }
        public int FileUploadId { get; set; }
        public string VendorName { get; set; }
        public string Po { get; set; }
        /// <summary>
        /// The amounts and the expiration date are nullable, so code that sums or compares them
        /// must handle rows where they are null.
        /// </summary>
        public decimal? AmountRequested { get; set; }
        public decimal? AmountAvailable { get; set; }
        public string Status { get; set; }
        public string ApprovalNumber { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string Source { get; set; }
    }

    /// <summary>
    /// A row of a GE credit approval file.
    /// </summary>
    [Table("FileUploadCreditApprovalGe")]
    public class FileUploadCreditApprovalGe
    {
        [Key]
        public int FileUploadCreditApprovalGeId { get; set; }
        public int FileUploadId { get; set; }
        public string VendorName { get; set; }
        public string Po { get; set; }
        public string ReferenceId { get; set; }
        public decimal? OriginalAmount { get; set; }
        public decimal? OpenAmount { get; set; }
        public string Status { get; set; }
        public string PreauthorizeRequest { get; set; }
        /// <summary>
        /// Unlike the DLL row, a GE row gives expiry as a day count, ExpiryDays, rather than as a
        /// date, and it adds an ApprovalDate.
        /// </summary>
        public int? ExpiryDays { get; set; }
        public string ApprovalNumber { get; set; }
        public DateTime? ApprovalDate { get; set; }
        public string RequestedBy { get; set; }
    }

    /// <summary>
    /// A row of a vendor invoice file.
    /// </summary>
    [Table("FileUploadVendorInvoice")]
    public class FileUploadVendorInvoice
    {
        [Key]
        public int FileUploadVendorInvoiceId { get; set; }
        public int FileUploadId { get; set; }
        public string VendorName { get; set; }
        public string InvoiceNo { get; set; }
        /// <summary>
        /// ReferencePoNo is a string, so matching it to a purchase order number compares text; the
        /// dates and the amount are nullable.
        /// </summary>
        public string ReferencePoNo { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public DateTime? DueDate { get; set; }
        public decimal? InvoiceAmount { get; set; }
        public string InvoiceType { get; set; }
    }

    /// <summary>
    /// A row of an Amazon settlement report: one amount of a transaction.
    /// </summary>
    [Table("FileUploadAmazonSettlement")]
    public class FileUploadAmazonSettlement
    {
        [Key]
        public int FileUploadAmazonSettlementId { get; set; }
        public int FileUploadId { get; set; }
        public string SettlementId { get; set; }
        public string OrderId { get; set; }
        public string TransactionType { get; set; }
        public string Sku { get; set; }
        /// <summary>
        /// QuantityPurchased, PostedDate and Amount are all nullable, so a row can carry an amount
        /// with no quantity or date, or neither.
        /// </summary>
        public int? QuantityPurchased { get; set; }
        public DateTime? PostedDate { get; set; }
        public string AmountType { get; set; }
        public string AmountDescription { get; set; }
        public decimal? Amount { get; set; }
    }
}
