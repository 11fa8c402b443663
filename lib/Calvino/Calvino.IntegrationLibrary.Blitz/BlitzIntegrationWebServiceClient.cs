/*
 * Sends sales reps, customers, orders, order lines, purchase orders and their lines, invoices,
 * supplier bills and supplier credits to Blitz, one record per call. Each Submit method maps a
 * database row into a request object and hands it to Submit with the record path; Submit posts it
 * as JSON and reads Blitz's answer. Results come back through the return value and the two ref
 * strings. newBlitzId changes only when Blitz reports success with an id, and responseDesc only
 * when the call ends in a web error, so each ref keeps the caller's value otherwise.
 */
using System;
using System.IO;
using System.Net;
using Calvino.EnterpriseLibrary;
using Newtonsoft.Json;
using VaultDbModel;

namespace Calvino.IntegrationLibrary.Blitz
{
    /// <summary>
    /// Blitz, the finance system (JSON over HTTP): each record is POSTed to {baseUrl}/api/{records} with its Blitz id
    /// (none when new); Blitz answers with its id, success and error.
    /// </summary>
    public class BlitzIntegrationWebServiceClient
    {
        private readonly string baseUrl;

        public BlitzIntegrationWebServiceClient(string baseUrl)
        {
            // Trailing slashes are dropped so the path joins with just one: a base of "x/" becomes
            // "x", and a request goes to "x/api/orders".
            this.baseUrl = baseUrl.TrimEnd('/');
        }

        public BlitzRequestResponse SubmitSalesRepRequest(string blitzSalesRepId, string firstName, string lastName, string emailAddress, string initials, string className,
            ref string newBlitzId, ref string responseDesc)
        {
            return Submit("salesreps", new BlitzSalesRepRequest(blitzSalesRepId, firstName, lastName, emailAddress, initials, className), ref newBlitzId, ref responseDesc);
        }

        public BlitzRequestResponse SubmitCustomerRequest(string blitzCustomerId, string customerName, DateTime? initialInvoiceDate, string blitzSalesRepId, string salesRepInitials,
            ref string newBlitzId, ref string responseDesc)
        {
            return Submit("customers", new BlitzCustomerRequest(blitzCustomerId, customerName, initialInvoiceDate, blitzSalesRepId, salesRepInitials), ref newBlitzId, ref responseDesc);
        }

        public BlitzRequestResponse SubmitOrderRequest(spGetBlitzOrderData_Result o, ref string newBlitzId, ref string responseDesc)
        {
            // The bill-to and ship-to names take the customer and contact names, and the addresses
            // are null. Subtotal and total are both the order's Total, and shipping, tax and
            // discount are 0.
            return Submit("orders", new BlitzOrderRequest(o.BlitzOrderId, o.BlitzCustomerId, o.OrderNumber, o.OrderDate, o.CustomerName, o.ContactName, o.CustomerName, o.ContactName,
                null, null, null, null, null, o.CustomerName, o.ContactName, null, null, null, null, null, null, null, o.Total, 0, 0, 0, o.Total, o.Status, (int)o.LineCount, null),
                ref newBlitzId, ref responseDesc);
        }

        public BlitzRequestResponse SubmitOrderLineRequest(spGetBlitzOrderLineData_Result l, ref string newBlitzId, ref string responseDesc)
        {
            // BlitzOrderLineRequest takes the order's Blitz id before the line's own, which is the
            // reverse of the purchase-order line; UnitPrice is converted to double.
            return Submit("orderlines", new BlitzOrderLineRequest(l.BlitzOrderId, l.BlitzOrderLineId, l.OrderNumber, l.LineNumber, l.MfgPartNo, l.Description, (double)l.UnitPrice, l.Quantity),
                ref newBlitzId, ref responseDesc);
        }

        public BlitzRequestResponse SubmitPurchaseOrderRequest(spGetBlitzPurchaseOrderData_Result p, ref string newBlitzId, ref string responseDesc)
        {
            // The total is summed from subtotal, shipping and tax before it is converted to
            // double: 100 + 10 + 8.25 gives 118.25.
            return Submit("purchaseorders", new BlitzPurchaseOrderRequest(p.BlitzPurchaseOrderId, p.BlitzOrderId, p.SupplierName, p.PurchaseOrderNumber, p.PurchaseOrderDate,
                (double)p.Subtotal, (double)p.Shipping, (double)p.Tax, (double)(p.Subtotal + p.Shipping + p.Tax), p.OrderNumber), ref newBlitzId, ref responseDesc);
        }

        public BlitzRequestResponse SubmitPurchaseOrderLineRequest(spGetBlitzPurchaseOrderLineData_Result l, ref string newBlitzId, ref string responseDesc)
        {
            return Submit("purchaseorderlines", new BlitzPurchaseOrderLineRequest(l.BlitzPurchaseOrderLineId, l.BlitzPurchaseOrderId, l.PurchaseOrderNumber, l.LineNumber, l.MfgPartNo,
                l.Sku, l.Description, (double)l.UnitCost, l.Quantity), ref newBlitzId, ref responseDesc);
        }

        public BlitzRequestResponse SubmitInvoiceRequest(spGetBlitzInvoiceData_Result i, ref string newBlitzId, ref string responseDesc)
        {
            return Submit("invoices", new BlitzInvoiceRequest(i.BlitzInvoiceId, i.BlitzOrderId, i.InvoiceNumber), ref newBlitzId, ref responseDesc);
        }

        // a vendor's invoice, or a carrier's charge (spGetBlitzCarrierBillData_Result)
        public BlitzRequestResponse SubmitSupplierBillRequest(spGetBlitzSupplierBillData_Result b, ref string newBlitzId, ref string responseDesc)
        {
            return Submit("supplierbills", new BlitzSupplierBillRequest(b.BlitzSupplierBillId, b.BlitzOrderId, b.BlitzPurchaseOrderId, b.OrderNumber, b.PurchaseOrderNumber,
                b.SupplierName, b.BillNumber, b.BillDate, (double)b.Amount), ref newBlitzId, ref responseDesc);
        }

        public BlitzRequestResponse SubmitSupplierCreditRequest(spGetBlitzSupplierCreditData_Result c, ref string newBlitzId, ref string responseDesc)
        {
            return Submit("suppliercredits", new BlitzSupplierCreditRequest(c.BlitzSupplierCreditId, c.BlitzOrderId, c.BlitzPurchaseOrderId, c.CreditNumber, c.CreditDate, (double)c.Amount),
                ref newBlitzId, ref responseDesc);
        }

        /// <summary>
        /// Blitz's answer (newBlitzId its id when it succeeded), or null with responseDesc the failure.
        /// </summary>
        private BlitzRequestResponse Submit(string records, object request, ref string newBlitzId, ref string responseDesc)
        {
            // The path is the record kind, such as "orders", added to the trimmed base URL.
            var webRequest = (HttpWebRequest)WebRequest.Create(baseUrl + "/api/" + records);
            webRequest.Method = "POST";
            // Only WebException is caught; an answer that is not valid JSON throws from
            // DeserializeObject up to the caller.
            try
            {
                WebRequestUtil.WriteBody(webRequest, "application/json", JsonConvert.SerializeObject(request));
                // GetResponse throws WebException both for an HTTP error status and for a failed
                // connection, so both cases end in the catch below.
                using (var response = webRequest.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var answer = JsonConvert.DeserializeObject<BlitzRequestResponse>(reader.ReadToEnd());
                    // ToString turns an id that came as a JSON number or as a string into the
                    // stored id. An answer without success is still returned, and newBlitzId stays
                    // as it was.
                    if (answer.Success && answer.Id != null)
                        newBlitzId = answer.Id.ToString();
                    return answer;
                }
            }
            catch (WebException ex)
            {
                // ErrorText gives the HTTP status description followed by the answer's body, such
                // as "Bad Request: ...", or the exception's message when no answer came.
                responseDesc = WebRequestUtil.ErrorText(ex);
                return null;
            }
        }
    }

    public class BlitzRequestResponse
    {
        /// <summary>
        /// Left as object so the JSON may give the id as either a number or a string.
        /// </summary>
        public object Id { get; set; }
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string Description { get; set; }
    }
}
