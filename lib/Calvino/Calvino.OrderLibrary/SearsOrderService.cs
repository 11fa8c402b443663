/*
 * Upserts one Sears purchase order and its lines from the API's potype, keyed first by the PO
 * number with date and then by line number. Each line's item id is tried as a ProductListing key
 * to find its manufacturer part number. An internal order is requested once, for a PO that is not
 * cancelled, and all changes are written in a single SaveChanges. Any exception becomes an entry
 * on the caller's error list and a null result, so callers test the return value instead of
 * catching.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Calvino.IntegrationLibrary.Sears.PurchaseOrder;
using VaultDbModel;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Keeps the Sears orders of the database (SearsOrder, SearsOrderLine) as Sears' order API gives them.
    /// </summary>
    public class SearsOrderService
    {
        private readonly int userId;

        public SearsOrderService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Adds the purchase order with its lines and internal order, or brings its status up to date. A line's item id
        /// is the product listing whose part number it ships. Returns the SearsOrderId, or null with the error.
        /// </summary>
        public int? ProcessSearsOrderChanges(potype po, List<string> errors)
        {
            // Everything, including database errors from SaveChanges, runs inside the try, so a
            // failure never escapes to the caller.
            try
            {
                using (var context = new VaultDbContext())
                {
                    DateTime now = DateTime.Now;
                    // The key is PoNoWithDate, not PoNo, so the same PO number with two different
                    // dates gives two rows.
                    SearsOrder searsOrder = context.SearsOrders.Include(o => o.SearsOrderLines).FirstOrDefault(o => o.PoNoWithDate == po.ponumberwithdate);
                    if (searsOrder == null)
                    {
                        searsOrder = new SearsOrder { PoNoWithDate = po.ponumberwithdate, CreateDate = now };
                        context.SearsOrders.Add(searsOrder);
                    }
                    searsOrder.PoNo = po.ponumber;
                    searsOrder.PoStatus = po.status;
                    searsOrder.PoOrderDate = po.podate;
                    searsOrder.PoOrderTime = po.potime;
                    searsOrder.ModifyDate = now;
                    searsOrder.ModifyUser = userId;
                    // A PO without lines still has its header and status updated.
                    foreach (polinetype line in po.poline ?? new polinetype[0])
                    {
                        SearsOrderLine searsOrderLine = searsOrder.SearsOrderLines.FirstOrDefault(l => l.LineNo == line.linenumber);
                        if (searsOrderLine == null)
                        {
                            searsOrderLine = new SearsOrderLine { LineNo = line.linenumber };
                            searsOrder.SearsOrderLines.Add(searsOrderLine);
                        }
                        int productListingId;
                        // A numeric item id that is found as a ProductListing gives that listing's
                        // part number. A non-numeric or unknown id is stored as the part number
                        // itself, so "ABC-1" stays "ABC-1".
                        ProductListing listing = int.TryParse(line.itemid, out productListingId) ? context.ProductListings.Find(productListingId) : null;
                        searsOrderLine.ItemId = line.itemid;
                        searsOrderLine.MfgPartNo = listing == null ? line.itemid : listing.MfgPartNo;
                        searsOrderLine.OrderQty = line.orderquantity;
                        searsOrderLine.UnitPrice = line.sellingpriceeach;
                    }
                    // The comparison is case-sensitive. A PO first seen as Cancelled gets no
                    // internal order, while one cancelled after it got one keeps it.
                    if (searsOrder.InternalOrderId == null && po.status != "Cancelled")
                        searsOrder.InternalOrderId = InternalOrders.Add(context, po.ponumber, po.podate, userId);
                    context.SaveChanges();
                    // After SaveChanges, a new order's SearsOrderId holds the key the database
                    // generated.
                    return searsOrder.SearsOrderId;
                }
            }
            catch (Exception ex)
            {
                // GetBaseException reports the innermost exception's message, the root cause
                // beneath any wrapping exceptions.
                errors.Add("Sears PO " + po.ponumberwithdate + " not saved: " + ex.GetBaseException().Message);
                return null;
            }
        }
    }
}
