/*
 * Maps ChannelOnline quotes and sales orders to the CnetDocument table, and shapes the rows of a
 * QuickBooks customer credit query.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A ChannelOnline (CNET) quote or sales order.
    /// </summary>
    [Table("CnetDocument")]
    public class CnetDocument
    {
        /// <summary>
        /// The key is not generated by the database, so the id must be set before the row is
        /// inserted.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CnetDocumentId { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentType { get; set; }
        public bool? Invoiced { get; set; }
        public bool Deleted { get; set; }
        public DateTime? DocumentModifyDate { get; set; }
    }

    /// <summary>
    /// One buyer's credit limit and total balance, both nullable, keyed by the marketplace buyer
    /// number.
    /// </summary>
    public class spGetQuickBooksCustomerCreditUpdates_Result
    {
        public string MarketplaceBuyerNo { get; set; }
        public decimal? CreditLimit { get; set; }
        public decimal? TotalBalance { get; set; }
    }
}
