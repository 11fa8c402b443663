using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A status of an order test result (table ResultStatus).
    /// </summary>
    public class ResultStatus
    {
    }

    /// <summary>
    /// A result of an order test with its status name (the view vOrderTestResult).
    /// </summary>
    [Table("vOrderTestResult")]
    public class vOrderTestResult
    {
        [Key]
        public int OrderTestRunResultId { get; set; }
        public int OrderId { get; set; }
        public int? OrderTestId { get; set; }
        public string ResultDescription { get; set; }
        public string StatusName { get; set; }
        public int? AssignedUserId { get; set; }
    }

    /// <summary>
    /// An order test the order fails, with what was found (ReportRepository.PerformEcommOrderProfitabilityTests).
    /// </summary>
    public class spPerformEcommOrderProfitabilityTests_Result
    {
        public int? OrderTestId { get; set; }
        public string Note { get; set; }
        public int? VendorPurchaseOrderId { get; set; }
        public int? VendorOrderId { get; set; }
        public int? AssignedUserId { get; set; }
    }
}
