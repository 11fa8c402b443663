/*
 * Turns one grouped Rakuten receipt into a RakutenOrder row and its lines, inserting it the first
 * time and overwriting its fields on each later call. The date is checked before any database
 * work. The order is then looked up by ReceiptId with its lines loaded, and each line is matched
 * by ReceiptItemId, parsed and written. Only if no error was collected is an internal order
 * requested and everything saved in one SaveChanges. The caller's error list is passed by
 * reference and only appended to.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using Calvino.IntegrationLibrary.Rakuten;
using VaultDbModel;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Keeps the Rakuten orders of the database (RakutenOrder, RakutenOrderLine) as the order files give them.
    /// </summary>
    public class RakutenOrderService
    {
        private readonly int userId;

        public RakutenOrderService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Adds the receipt, or brings it up to date: each item's quantities ordered, shipped and cancelled, its price
        /// and estimated earnings (the price times the multiplier, less the per-item fee, for each unit). With the lock
        /// for automated order processing (the sales channel is known) a new receipt gets its internal order. A row that
        /// cannot be read is an error, and then nothing is saved.
        /// </summary>
        public void ProcessRakutenOrderChanges(RakutenGroupedOrder order, decimal earningsMultiplier, decimal perItemFee, SalesChannel salesChannel,
            bool lockForAutomatedOrderProcessing, ref List<string> errors)
        {
            DateTime orderDate;
            // The date is parsed with the invariant culture before a context is opened, so a bad
            // date returns with nothing read or written.
            if (!DateTime.TryParse(order.DateEntered, CultureInfo.InvariantCulture, DateTimeStyles.None, out orderDate))
            {
                errors.Add("Receipt " + order.ReceiptId + " has no valid date entered: " + order.DateEntered);
                return;
            }

            using (var context = new VaultDbContext())
            {
                // One timestamp serves as both CreateDate and ModifyDate, so a newly added order
                // has the two equal.
                DateTime now = DateTime.Now;
                // The lines are loaded with the order so the per-line lookup below finds lines
                // saved earlier and updates them instead of adding copies.
                RakutenOrder rakutenOrder = context.RakutenOrders.Include(o => o.RakutenOrderLines).FirstOrDefault(o => o.ReceiptId == order.ReceiptId);
                if (rakutenOrder == null)
                {
                    // CreateDate is set only here, so later updates keep the first one.
                    rakutenOrder = new RakutenOrder { ReceiptId = order.ReceiptId, CreateDate = now };
                    context.RakutenOrders.Add(rakutenOrder);
                }
                rakutenOrder.MerchantShopperNumber = order.MerchantShopperNumber;
                rakutenOrder.OrderDate = orderDate;
                rakutenOrder.BuyerEmail = order.BuyerEmail;
                rakutenOrder.ShipToName = order.ShipToName;
                rakutenOrder.ShipToCity = order.ShipToCity;
                rakutenOrder.ShipToState = order.ShipToState;
                rakutenOrder.ShipToZip = order.ShipToZip;
                rakutenOrder.ShippingMethodId = order.ShippingMethodId;
                // Without a sales channel, an existing order's SalesChannelId is cleared to null
                // rather than kept.
                rakutenOrder.SalesChannelId = salesChannel == null ? (int?)null : salesChannel.SalesChannelId;
                rakutenOrder.ModifyDate = now;
                rakutenOrder.ModifyUser = userId;

                foreach (RakutenGetOrderRecord line in order.OrderLines)
                {
                    int quantity, qtyShipped, qtyCancelled;
                    decimal price;
                    // All three quantities and the price must parse. The price uses
                    // NumberStyles.Number with the invariant culture, so "1,234.50" reads as
                    // 1234.50.
                    if (!int.TryParse(line.Quantity, out quantity) || !int.TryParse(line.QtyShipped, out qtyShipped) || !int.TryParse(line.QtyCancelled, out qtyCancelled)
                        || !decimal.TryParse(line.Price, NumberStyles.Number, CultureInfo.InvariantCulture, out price))
                    {
                        errors.Add("Receipt item " + line.ReceiptItemId + " has no valid quantity or price.");
                        // The loop goes on so that one pass reports every unreadable line.
                        continue;
                    }

                    // Lines are matched by ReceiptItemId; saved lines missing from the file are
                    // left unchanged.
                    RakutenOrderLine rakutenOrderLine = rakutenOrder.RakutenOrderLines.FirstOrDefault(l => l.ReceiptItemId == line.ReceiptItemId);
                    if (rakutenOrderLine == null)
                    {
                        rakutenOrderLine = new RakutenOrderLine { ReceiptItemId = line.ReceiptItemId };
                        rakutenOrder.RakutenOrderLines.Add(rakutenOrderLine);
                    }
                    rakutenOrderLine.Sku = line.Sku;
                    rakutenOrderLine.Title = line.Title;
                    rakutenOrderLine.Quantity = quantity;
                    rakutenOrderLine.QtyShipped = qtyShipped;
                    rakutenOrderLine.QtyCancelled = qtyCancelled;
                    rakutenOrderLine.Price = price;
                    // For price 20, multiplier 0.85, fee 1.50 and quantity 3: (17 - 1.50) * 3 =
                    // 46.50. Math.Round uses banker's rounding, so 0.125 becomes 0.12.
                    rakutenOrderLine.EstimatedEarnings = Math.Round((price * earningsMultiplier - perItemFee) * quantity, 2);
                }
                // Returning before SaveChanges drops every tracked change when the context is
                // disposed, so neither the order nor its good lines are stored.
                if (errors.Any())
                    return;

                // Checking for an existing InternalOrderId keeps a re-run from asking for a second
                // internal order.
                if (lockForAutomatedOrderProcessing && rakutenOrder.InternalOrderId == null)
                {
                    rakutenOrder.InternalOrderId = InternalOrders.Add(context, order.ReceiptId, orderDate, userId);
                }
                // One SaveChanges writes the order, its lines and the internal order link
                // together.
                context.SaveChanges();
            }
        }
    }
}
