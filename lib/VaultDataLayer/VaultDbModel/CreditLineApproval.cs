using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A vendor purchase order financed by a credit line ("DLL" or "GE"), as the credit line's files last gave it.
    /// </summary>
    [Table("CreditLineApproval")]
    public class CreditLineApproval
    {
        [Key]
        public int CreditLineApprovalId { get; set; }
        public string CreditLine { get; set; }
        public string PoNumber { get; set; }
        public string ReferenceId { get; set; }
        public string VendorName { get; set; }
        public string ApprovalStatus { get; set; }
        public string ApprovalNumber { get; set; }
        public DateTime? ApprovalDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public decimal? AmountRequested { get; set; }
        public decimal? AmountOpen { get; set; }
        public string RequestSource { get; set; }
        public string PreauthorizeRequest { get; set; }
        public DateTime? DroppedDate { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        // the audit rows to add with the approval (not loaded with it)
        public ICollection<CreditLineApprovalAudit> CreditLineApprovalAudits { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// A change of a credit line approval, and the upload it came with.
    /// </summary>
    [Table("CreditLineApprovalAudit")]
    public class CreditLineApprovalAudit
    {
        [Key]
        public int CreditLineApprovalAuditId { get; set; }
        public int CreditLineApprovalId { get; set; }
        public string AuditAction { get; set; }
        public string FieldName { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public DateTime EventDate { get; set; }
        public int? EventFileUploadId { get; set; }
    }
}
