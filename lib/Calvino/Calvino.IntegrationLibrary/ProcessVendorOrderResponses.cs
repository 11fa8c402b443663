/*
 * Applies a vendor's response XML to its vendor orders and invoice statements. For each document,
 * the base class looks up the vendor order by purchase order number and lets the subclass's apply
 * function update lines and build packages. It then saves the order and recomputes the purchase
 * order's status through General.ProcessVendorOrderStatusChanges. Each subclass does its work in
 * its constructor, so building one processes the file, while unknown orders or lines are gathered
 * in ResponseErrors instead of stopping the run. Status ids are looked up by description, ignoring
 * case, so "Cancelled", "Shipped" and "Submitted to Vendor" must exist. The invoice subclass skips
 * Apply and writes statements directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using VaultDataLayer.Repositories;
using VaultDbModel;
using OrderRepository = VaultDataLayer.Models.OrderRepository;

namespace Calvino.IntegrationLibrary
{
    /// <summary>
    /// A vendor's response file (XML) applied to the vendor's orders. Each document in it is an element holding a
    /// purchase order number (PurchaseOrderNumber or PONumber), whose lines are the elements holding a LineNumber
    /// (the vendor order line's number); the names are read without their XML namespace.
    /// </summary>
    public abstract class VendorOrderResponseDelayed
    {
        /// <summary>
        /// Either name marks a document, and Value reads whichever of the two appears first among
        /// its children.
        /// </summary>
        private static readonly string[] PO_NUMBER = { "PurchaseOrderNumber", "PONumber" };

        /// <summary>
        /// Errors are appended across all documents and never cleared.
        /// </summary>
        public List<string> ResponseErrors { get; set; } = new List<string>();

        /// <summary>
        /// Set at the start of Apply; SetStatus stamps it on each line it changes.
        /// </summary>
        protected int UserId { get; private set; }

        /// <summary>
        /// Applies each purchase order's document to its vendor order (saved with the packages apply gives), then brings
        /// the purchase order's status in line.
        /// </summary>
        protected void Apply(string vendorName, int userId, string xml, Func<XElement, VendorOrder, Dictionary<string, int>, IEnumerable<VendorOrderPackage>> apply)
        {
            UserId = userId;
            // Single throws when no vendor, or more than one, has this name.
            int vendorId = VendorId(vendorName);
            // Each element, the root included, with a direct purchase-order-number child counts as
            // a document, so nested matches are each processed.
            foreach (XElement document in Documents(xml, PO_NUMBER))
            {
                string purchaseOrderNo = Value(document, PO_NUMBER);
                int? vendorPurchaseOrderId;
                using (var repository = new OrderRepository())
                {
                    // A new repository per document, so the order is read, changed and saved in
                    // one context.
                    VendorOrder vendorOrder = repository.GetVendorOrderByPo(vendorId, purchaseOrderNo);
                    if (vendorOrder == null)
                    {
                        ResponseErrors.Add(vendorName + ": no vendor order of purchase order " + purchaseOrderNo + ".");
                        continue;
                    }
                    // Statuses are reloaded for each document, keyed by description ignoring case.
                    var statuses = repository.GetOrderStatuses().ToDictionary(s => s.Description, s => s.OrderStatusId, StringComparer.OrdinalIgnoreCase);
                    // ToList runs apply's result once, so UpdateVendorOrder receives a finished
                    // list alongside the changed order.
                    repository.UpdateVendorOrder(vendorOrder, apply(document, vendorOrder, statuses).ToList());
                    vendorPurchaseOrderId = vendorOrder.VendorPurchaseOrderId;
                }
                if (vendorPurchaseOrderId.HasValue)
                {
                    // Runs after the save and after the repository is disposed.
                    General.ProcessVendorOrderStatusChanges(vendorPurchaseOrderId.Value);
                }
            }
        }

        /// <summary>
        /// The document's lines with the vendor order's line of each.
        /// </summary>
        protected List<Tuple<XElement, VendorOrderLine>> Lines(XElement document, VendorOrder vendorOrder)
        {
            var lines = new List<Tuple<XElement, VendorOrderLine>>();
            // Any element with a LineNumber child counts as a line. Numbers match by exact text
            // after trimming, so "1" does not match "01".
            foreach (XElement detail in Documents(document, "LineNumber"))
            {
                // When several lines share a number, the first one wins.
                VendorOrderLine line = vendorOrder.VendorOrderLines.FirstOrDefault(l => l.VendorOrderLineNo == Value(detail, "LineNumber"));
                if (line == null)
                    ResponseErrors.Add("Vendor order " + vendorOrder.VendorOrderId + " has no line " + Value(detail, "LineNumber") + ".");
                else
                    lines.Add(Tuple.Create(detail, line));
            }
            return lines;
        }

        protected void SetStatus(VendorOrderLine line, int statusId)
        {
            line.InternalStatusId = statusId;
            line.ModifyDate = DateTime.Now;
            line.ModifyUser = UserId;
        }

        /// <summary>
        /// The vendor order is cancelled when all its lines are, shipped when all the others shipped, else submitted.
        /// </summary>
        protected static void SetStatus(VendorOrder vendorOrder, Dictionary<string, int> statuses)
        {
            // Examples: Cancelled, Shipped, Shipped gives Shipped; Shipped plus a Submitted line
            // gives Submitted; all Cancelled, or no lines at all, gives Cancelled.
            var open = vendorOrder.VendorOrderLines.Where(l => l.InternalStatusId != statuses["Cancelled"]).ToList();
            vendorOrder.Status = !open.Any() ? "Cancelled" : open.All(l => l.InternalStatusId == statuses["Shipped"]) ? "Shipped" : "Submitted";
        }

        protected static int VendorId(string vendorName)
        {
            using (var repository = new VendorRepository())
            {
                return repository.All.Single(v => v.Name == vendorName).VendorId;
            }
        }

        protected static IEnumerable<XElement> Documents(string xml, params string[] names)
        {
            return Documents(XDocument.Parse(xml).Root, names);
        }

        private static IEnumerable<XElement> Documents(XElement root, params string[] names)
        {
            // Snapshotted in document order, so the caller's loop does not depend on the tree
            // afterwards.
            return root.DescendantsAndSelf().Where(e => e.Elements().Any(c => names.Contains(c.Name.LocalName))).ToList();
        }

        protected static string Value(XElement element, params string[] names)
        {
            XElement child = element.Elements().FirstOrDefault(c => names.Contains(c.Name.LocalName));
            // A missing child, or one holding only whitespace, reads as null.
            return child == null || child.Value.Trim().Length == 0 ? null : child.Value.Trim();
        }

        protected static DateTime? Date(string value)
        {
            DateTime date;
            // Tries an eight-digit year-month-day value first, then any invariant-culture format.
            // Null or unreadable text gives null.
            if (DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            return null;
        }
    }

    /// <summary>
    /// A purchase order acknowledgement: each line the vendor rejected (ItemRejected Y) is cancelled, the others are
    /// submitted to the vendor, unless they shipped already; the vendor's order number (OrderNumber) is kept.
    /// </summary>
    public class ProcessVendorOrderResponseDelayed : VendorOrderResponseDelayed
    {
        public ProcessVendorOrderResponseDelayed()
        {
        }

        public ProcessVendorOrderResponseDelayed(string vendorName, int userId, string xml)
        {
            Apply(vendorName, userId, xml, (document, vendorOrder, statuses) =>
            {
                // Lines already shipped are skipped, so an acknowledgement never moves them back.
                foreach (var line in Lines(document, vendorOrder).Where(l => l.Item2.InternalStatusId != statuses["Shipped"]))
                {
                    // Only the exact text "Y" rejects a line; "y", "N" or a missing value all mean
                    // submitted.
                    SetStatus(line.Item2, statuses[Value(line.Item1, "ItemRejected") == "Y" ? "Cancelled" : "Submitted to Vendor"]);
                }
                // Without an OrderNumber the order keeps its existing vendor order number.
                vendorOrder.VendorOrderNo = Value(document, "OrderNumber") ?? vendorOrder.VendorOrderNo;
                SetStatus(vendorOrder, statuses);
                return new VendorOrderPackage[0];
            });
        }
    }

    /// <summary>
    /// A shipment notice: a package of the tracking number with the lines it holds, which are shipped.
    /// </summary>
    public class ProcessVendorOrderTrackingResponseDelayed : VendorOrderResponseDelayed
    {
        public ProcessVendorOrderTrackingResponseDelayed()
        {
        }

        public ProcessVendorOrderTrackingResponseDelayed(string vendorName, int userId, string xml, string fileName)
        {
            Apply(vendorName, userId, xml, (document, vendorOrder, statuses) =>
            {
                // Tracking number, carrier and ship date are read from the document itself, not
                // from its lines.
                var package = new VendorOrderPackage
                {
                    TrackingNo = Value(document, "TrackingNumber"),
                    CarrierCode = Value(document, "Carrier"),
                    ShipDate = Date(Value(document, "ShipDate")),
                    VendorOrderPackageItems = new List<VendorOrderPackageItem>()
                };
                foreach (var line in Lines(document, vendorOrder))
                {
                    int quantity;
                    // Every matched line becomes Shipped, whatever quantity is reported.
                    SetStatus(line.Item2, statuses["Shipped"]);
                    package.VendorOrderPackageItems.Add(new VendorOrderPackageItem
                    {
                        MfgPartNo = Value(line.Item1, "VendorPartNo") ?? line.Item2.MfgPartNo,
                        QtyShipped = int.TryParse(Value(line.Item1, "QuantityShipped"), out quantity) ? quantity : (int?)null
                    });
                }
                SetStatus(vendorOrder, statuses);
                // With no tracking number the package is dropped, but its lines stay marked
                // Shipped.
                return package.TrackingNo == null ? new VendorOrderPackage[0] : new[] { package };
            });
        }
    }

    /// <summary>
    /// The vendor's invoices (InvoiceNumber, the purchase order's OrderNumber, TotalAmount, ShipDate), each saved once
    /// as a pending vendor invoice statement of the purchase order.
    /// </summary>
    public class ProcessVendorOrderInvoiceResponseDelayed : VendorOrderResponseDelayed
    {
        private const string INVOICE = "INVOICE";

        public ProcessVendorOrderInvoiceResponseDelayed()
        {
        }

        public ProcessVendorOrderInvoiceResponseDelayed(string vendorName, int userId, string xml, string fileName)
        {
            int vendorId = VendorId(vendorName);
            foreach (XElement invoice in Documents(xml, "InvoiceNumber"))
            {
                string invoiceNo = Value(invoice, "InvoiceNumber");
                string purchaseOrderNo = Value(invoice, "OrderNumber");
                using (var repository = new VendorInvoiceStatementRepository())
                {
                    // Skips an invoice already saved for the same vendor, invoice number, purchase
                    // order and type, so rerunning a file inserts nothing new.
                    if (repository.FindByVendorInvoiceNoPoNo(vendorId, invoiceNo, purchaseOrderNo, INVOICE).Any())
                        continue;
                    VendorOrder vendorOrder;
                    using (var orders = new OrderRepository())
                    {
                        // The statement is still saved when no vendor order matches, just without
                        // VendorPurchaseOrderId.
                        vendorOrder = orders.GetVendorOrderByPo(vendorId, purchaseOrderNo);
                    }
                    // A missing or unreadable ShipDate falls back to today; the due date always
                    // equals the invoice date.
                    DateTime invoiceDate = Date(Value(invoice, "ShipDate")) ?? DateTime.Today;
                    // TotalAmount must be present in invariant format, such as "123.45". Otherwise
                    // decimal.Parse throws and the remaining invoices are not processed.
                    repository.InsertOrUpdate(new VendorInvoiceStatement
                    {
                        ObjectState = ObjectState.InsertNew,
                        VendorId = vendorId,
                        InvoiceNo = invoiceNo,
                        InvoiceType = INVOICE,
                        InvoiceDate = invoiceDate,
                        DueDate = invoiceDate,
                        AmountDue = decimal.Parse(Value(invoice, "TotalAmount"), CultureInfo.InvariantCulture),
                        ReferencePoNo = purchaseOrderNo,
                        VendorPurchaseOrderId = vendorOrder == null ? null : vendorOrder.VendorPurchaseOrderId,
                        Status = "Pending",
                        CreateDate = DateTime.Now,
                        CreateUser = userId,
                        ModifyDate = DateTime.Now,
                        ModifyUser = userId
                    });
                }
            }
        }
    }
}
