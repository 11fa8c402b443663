using System;
using System.Collections.Generic;
using System.Linq;
using VaultDbModel;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Records PayPal's settlement rows as the payments and refunds (EbayTransaction) of the eBay orders sold through
    /// ChannelAdvisor: PayPal's invoice id is the order's client order identifier.
    /// </summary>
    public class PayPalOrderService
    {
        private readonly int userId;

        public PayPalOrderService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Adds the settlement row's transaction to its order: a payment when PayPal credited it (CR), else a refund,
        /// with its gross amount and fee signed as PayPal booked them. A row of no known order is an error.
        /// </summary>
        public void ProcessPayPalTransactionUpdates(spGetPayPalTransactionUpdates_Result transaction, DateTime runDate, int userId, out List<string> errors)
        {
            errors = new List<string>();
            using (var context = new VaultDbContext())
            {
                ChannelAdvisorOrder order = context.ChannelAdvisorOrders.FirstOrDefault(o => o.ClientOrderIdentifier == transaction.InvoiceId);
                if (order == null)
                {
                    errors.Add("No ChannelAdvisor order has the invoice id " + transaction.InvoiceId + ".");
                    return;
                }
                context.EbayTransactions.Add(new EbayTransaction
                {
                    ChannelAdvisorOrderId = order.ChannelAdvisorOrderId,
                    TransactionId = transaction.TransactionId,
                    TransactionType = transaction.TransactionCreditDebit == "CR" ? "Payment" : "Refund",
                    Amount = Signed(transaction.GrossTransactionAmount ?? 0, transaction.TransactionCreditDebit),
                    FeeAmount = transaction.FormattedFeeAmount.HasValue ? Signed(transaction.FormattedFeeAmount.Value, transaction.FeeCreditDebit) : (decimal?)null,
                    TransactionDate = transaction.TransactionCompletionDate,
                    CreateDate = runDate,
                    CreateUser = userId
                });
                order.ModifyDate = runDate;
                order.ModifyUser = userId;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Gives the eBay transaction its PayPal transaction id.
        /// </summary>
        public void ProcessPayPalTransaction(int ebayTransactionId, string transactionId, out List<string> errors)
        {
            errors = new List<string>();
            using (var context = new VaultDbContext())
            {
                EbayTransaction ebayTransaction = context.EbayTransactions.Find(ebayTransactionId);
                if (ebayTransaction == null)
                {
                    errors.Add("There is no eBay transaction " + ebayTransactionId + ".");
                    return;
                }
                ebayTransaction.TransactionId = transactionId;
                context.SaveChanges();
            }
        }

        private static decimal Signed(decimal amount, string creditDebit)
        {
            return creditDebit == "DR" ? -amount : amount;
        }
    }
}
