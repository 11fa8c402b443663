/*
 * Stores Jet orders and their items, acknowledges them to Jet and turns their items into internal
 * order lines. The intended order of calls is ProcessJetOrderChanges, which upserts the JetOrder
 * and gives an accepted order its internal order, then ProcessOrderAck, then
 * SyncJetOrderLinesWithInternalData, which needs that internal order and otherwise does nothing.
 * Each method opens its own VaultDbContext and reloads the order with its items. Errors are
 * appended to the caller's list; only the first method also signals failure with a null result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using Calvino.IntegrationLibrary.Jet;
using VaultDbModel;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Keeps the Jet orders of the database (JetOrder, JetOrderItem) as Jet's API gives them, with the company's orders.
    /// </summary>
    public class JetOrderService
    {
        /// <summary>
        /// Read by JetConfigHelper on every acknowledgement to build the Jet client.
        /// </summary>
        private const string ConfigFileName = "3P.Config";
        // the statuses of the orders the company has accepted
        private static readonly string[] AcceptedStatuses = { "acknowledged", "inprogress", "complete" };
        private readonly int userId;

        public JetOrderService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Adds the order with its items, or brings its status up to date; an accepted order gets its internal order.
        /// Returns the JetOrderId, or null with the error.
        /// </summary>
        public int? ProcessJetOrderChanges(JetApiOrder order, List<string> errors)
        {
            if (order == null || string.IsNullOrEmpty(order.merchant_order_id))
            {
                errors.Add("Jet gave no order.");
                return null;
            }
            try
            {
                using (var context = new VaultDbContext())
                {
                    DateTime now = DateTime.Now;
                    // Orders are matched by merchant_order_id, and their items are loaded so that
                    // they can be matched by order_item_id below.
                    JetOrder jetOrder = context.JetOrders.Include(o => o.JetOrderItems).FirstOrDefault(o => o.merchant_order_id == order.merchant_order_id);
                    if (jetOrder == null)
                    {
                        jetOrder = new JetOrder { merchant_order_id = order.merchant_order_id, CreatedDate = now };
                        context.JetOrders.Add(jetOrder);
                    }
                    jetOrder.reference_order_id = order.reference_order_id;
                    jetOrder.status = order.status;
                    // The offset in the text is honoured and the time is converted to server-local
                    // time; an empty date keeps the stored value, and an unparseable one throws
                    // and saves nothing.
                    if (!string.IsNullOrEmpty(order.order_placed_date))
                        jetOrder.order_placed_date = DateTimeOffset.Parse(order.order_placed_date, CultureInfo.InvariantCulture).LocalDateTime;
                    jetOrder.ModifiedDate = now;
                    // Items are upserted by order_item_id; stored items missing from the response
                    // are left as they are.
                    foreach (JetApiOrderItem item in order.order_items ?? new JetApiOrderItem[0])
                    {
                        JetOrderItem jetOrderItem = jetOrder.JetOrderItems.FirstOrDefault(i => i.order_item_id == item.order_item_id);
                        if (jetOrderItem == null)
                        {
                            jetOrderItem = new JetOrderItem { order_item_id = item.order_item_id };
                            jetOrder.JetOrderItems.Add(jetOrderItem);
                        }
                        jetOrderItem.merchant_sku = item.merchant_sku;
                        jetOrderItem.request_order_quantity = item.request_order_quantity;
                        jetOrderItem.base_price = item.item_price == null ? 0 : item.item_price.base_price;
                    }
                    // The internal order is made once, the first time the status is in the list;
                    // the comparison is case-sensitive, so e.g. "Complete" does not match.
                    if (jetOrder.InternalOrderId == null && AcceptedStatuses.Contains(jetOrder.status))
                        jetOrder.InternalOrderId = InternalOrders.Add(context, jetOrder.merchant_order_id, jetOrder.order_placed_date ?? now, userId);
                    context.SaveChanges();
                    // Read after SaveChanges so that a new order carries its generated key.
                    return jetOrder.JetOrderId;
                }
            }
            catch (Exception ex)
            {
                errors.Add("Jet order " + order.merchant_order_id + " not saved: " + ex.GetBaseException().Message);
                return null;
            }
        }

        /// <summary>
        /// Tells Jet that the company accepts the order and can fulfill each of its items.
        /// </summary>
        public void ProcessOrderAck(int jetOrderId, ref List<string> errors)
        {
            using (var context = new VaultDbContext())
            {
                // First throws for an unknown id, and this happens outside the try, so the
                // exception reaches the caller.
                JetOrder jetOrder = context.JetOrders.Include(o => o.JetOrderItems).First(o => o.JetOrderId == jetOrderId);
                try
                {
                    // Every stored item of the order is acknowledged, including items from earlier
                    // runs.
                    new JetWebServiceClient(new JetConfigHelper(ConfigFileName).GetJetConfig())
                        .AcknowledgeOrder(jetOrder.merchant_order_id, jetOrder.JetOrderItems.Select(i => i.order_item_id));
                }
                catch (Exception ex)
                {
                    // Appended without rethrowing, so the caller continues with the next step.
                    errors.Add("Jet order " + jetOrder.merchant_order_id + " not acknowledged: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Gives each item of the order a line of its internal order (the product of the listing its SKU names), and
        /// notes the line on the item.
        /// </summary>
        public void SyncJetOrderLinesWithInternalData(int jetOrderId, ref List<string> errors)
        {
            using (var context = new VaultDbContext())
            {
                JetOrder jetOrder = context.JetOrders.Include(o => o.JetOrderItems).First(o => o.JetOrderId == jetOrderId);
                // Without an internal order there is nothing to attach lines to, so the items are
                // left unlinked.
                if (jetOrder.InternalOrderId == null)
                    return;
                // Only unlinked items are taken, so a rerun adds no duplicate lines.
                foreach (JetOrderItem item in jetOrder.JetOrderItems.Where(i => i.OrderLineId == null))
                {
                    int productListingId;
                    // The SKU is read as a ProductListingId, so a non-numeric SKU is reported the
                    // same way as an unknown listing.
                    ProductListing listing = int.TryParse(item.merchant_sku, out productListingId) ? context.ProductListings.Find(productListingId) : null;
                    if (listing == null)
                    {
                        errors.Add("Jet order " + jetOrder.merchant_order_id + ": SKU " + item.merchant_sku + " is no product listing.");
                        continue;
                    }
                    var line = new OrderLine { OrderId = jetOrder.InternalOrderId.Value, ProductParentId = listing.ProductParentId, Quantity = item.request_order_quantity, UnitPrice = item.base_price };
                    context.OrderLines.Add(line);
                    // Saved per line so that OrderLineId is generated before it is noted on the
                    // item; each save also writes the previous item's link.
                    context.SaveChanges();
                    item.OrderLineId = line.OrderLineId;
                }
                // Writes the link of the last item processed.
                context.SaveChanges();
            }
        }
    }
}
