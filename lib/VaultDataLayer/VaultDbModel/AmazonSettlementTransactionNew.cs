/*
 * Maps Amazon settlement transactions to the AmazonSettlementTransactionNew table, one row per
 * order, transaction type and SKU with each kind of amount in its own column, plus create and
 * modify audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// Amazon's settlement of an order's transaction of a type, SKU and quantity: its amounts summed by kind.
    /// </summary>
    [Table("AmazonSettlementTransactionNew")]
    public class AmazonSettlementTransactionNew
    {
        [Key]
        public int AmazonSettlementTransactionId { get; set; }
        public string AmazonOrderId { get; set; }
        public string SettlementId { get; set; }
        public DateTime TransactionDate { get; set; }
        public string Type { get; set; }
        public string Sku { get; set; }
        public string Description { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// The amounts are non-nullable decimals, so an amount never set is stored as 0 rather than
        /// NULL.
        /// </summary>
        public decimal ProductSales { get; set; }
        public decimal ShippingCredits { get; set; }
        public decimal GiftWrapCredits { get; set; }
        public decimal PromotionalRebates { get; set; }
        public decimal SalesTaxCollected { get; set; }
        public decimal SellingFees { get; set; }
        public decimal FbaFees { get; set; }
        public decimal OtherTransactionFees { get; set; }
        public decimal Other { get; set; }
        /// <summary>
        /// Total is stored as given and is not computed here from the other amounts.
        /// </summary>
        public decimal Total { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        /// <summary>
        /// Not mapped to a column; it lives only in memory and tells a save whether the row is
        /// being added or updated.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }
}
