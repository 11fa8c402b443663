/*
 * Fetches one eBay order through the Trading API GetOrders call and stores its payments and
 * refunds as EbayTransaction rows of a ChannelAdvisor order. The order's ClientOrderIdentifier is
 * sent as the eBay order id, the first MonetaryDetails element of the answer is searched for
 * Payment and Refund elements, and those whose ReferenceID is already stored for the order are
 * skipped. Payments are kept positive with their fee negated, and refunds are negated with their
 * fee kept as given. All new rows are saved in a single SaveChanges at the end.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Calvino.EnterpriseLibrary;
using VaultDbModel;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Records the payments and refunds (EbayTransaction) of the eBay orders sold through ChannelAdvisor as eBay's
    /// Trading API (GetOrders, at the setting EbayApiUrl, with the token EbayAuthToken) gives their monetary details.
    /// </summary>
    public class EbayOrderService
    {
        /// <summary>
        /// Every element is read and written in this namespace; unqualified names would match
        /// nothing in the answer.
        /// </summary>
        private static readonly XNamespace Ebay = "urn:ebay:apis:eBLBaseComponents";
        private readonly int userId;

        public EbayOrderService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Asks eBay for the order (its client order identifier) and adds its payments and refunds not recorded yet.
        /// </summary>
        public void ProcessEbayOrderTransactionsByChannelAdvisorOrderId(int channelAdvisorOrderId, ref List<string> errors)
        {
            // The caller's variable is pointed at a new list, so entries it held before the call
            // are not in the list it gets back.
            errors = new List<string>();
            using (var context = new VaultDbContext())
            {
                ChannelAdvisorOrder order = context.ChannelAdvisorOrders.Find(channelAdvisorOrderId);
                XElement details;
                try
                {
                    // The try covers the web call and XML parsing, so network errors, HTTP errors
                    // and eBay Failure answers become one error entry.
                    details = GetOrder(order.ClientOrderIdentifier).Descendants(Ebay + "MonetaryDetails").FirstOrDefault();
                }
                catch (Exception ex)
                {
                    errors.Add("eBay order " + order.ClientOrderIdentifier + ": " + ex.Message);
                    return;
                }
                if (details == null)
                {
                    errors.Add("eBay gave no payments of order " + order.ClientOrderIdentifier + ".");
                    return;
                }

                // ReferenceIDs already stored for this order; they make repeated runs add only new
                // transactions.
                var known = new HashSet<string>(context.EbayTransactions.Where(t => t.ChannelAdvisorOrderId == channelAdvisorOrderId).Select(t => t.TransactionId));
                // Descendants searches at any depth, so Payment and Refund elements are found
                // wherever they are nested.
                foreach (XElement transaction in details.Descendants().Where(e => e.Name == Ebay + "Payment" || e.Name == Ebay + "Refund"))
                {
                    bool payment = transaction.Name == Ebay + "Payment";
                    string id = (string)transaction.Element(Ebay + "ReferenceID");
                    if (string.IsNullOrEmpty(id) || known.Contains(id))
                        continue;
                    // A missing amount element counts as 0 rather than skipping the transaction.
                    decimal amount = Amount(transaction.Element(Ebay + (payment ? "PaymentAmount" : "RefundAmount")));
                    XElement fee = transaction.Element(Ebay + (payment ? "FeeOrCreditAmount" : "FeeOrCreditRefundAmount"));
                    context.EbayTransactions.Add(new EbayTransaction
                    {
                        ChannelAdvisorOrderId = channelAdvisorOrderId,
                        TransactionId = id,
                        TransactionType = payment ? "Payment" : "Refund",
                        Amount = payment ? amount : -amount,
                        FeeAmount = fee == null ? (decimal?)null : payment ? -Amount(fee) : Amount(fee),
                        TransactionDate = (DateTime?)transaction.Element(Ebay + (payment ? "PaymentTime" : "RefundTime")),
                        CreateDate = DateTime.Now,
                        CreateUser = userId
                    });
                }
                context.SaveChanges();
            }
        }

        private static decimal Amount(XElement amount)
        {
            // Uses the invariant culture, so "12.50" parses the same on any server; malformed text
            // throws outside the caller's try, and nothing is saved.
            return amount == null ? 0 : decimal.Parse(amount.Value, CultureInfo.InvariantCulture);
        }

        private static XDocument GetOrder(string orderId)
        {
            var body = new XDocument(new XElement(Ebay + "GetOrdersRequest",
                new XElement(Ebay + "RequesterCredentials", new XElement(Ebay + "eBayAuthToken", ConfigurationManager.AppSettings["EbayAuthToken"])),
                new XElement(Ebay + "OrderIDArray", new XElement(Ebay + "OrderID", orderId)),
                new XElement(Ebay + "DetailLevel", "ReturnAll")));
            // Both the endpoint and the token come from app settings, and a missing key yields
            // null.
            var request = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["EbayApiUrl"]);
            request.Method = "POST";
            request.Headers.Add("X-EBAY-API-CALL-NAME", "GetOrders");
            request.Headers.Add("X-EBAY-API-SITEID", "0");
            request.Headers.Add("X-EBAY-API-COMPATIBILITY-LEVEL", "967");
            WebRequestUtil.WriteBody(request, "text/xml", body.ToString());
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                XDocument answer = XDocument.Load(response.GetResponseStream());
                string ack = (string)answer.Root.Element(Ebay + "Ack");
                // Only "Failure" throws, with all LongMessage texts joined; other Ack values
                // return the answer unchanged.
                if (ack == "Failure")
                    throw new Exception(string.Join(" ", answer.Descendants(Ebay + "LongMessage").Select(m => m.Value)));
                return answer;
            }
        }
    }
}
