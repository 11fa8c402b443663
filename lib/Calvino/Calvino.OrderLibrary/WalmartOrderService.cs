/*
 * Upserts one Walmart purchase order from the Orders API model into WalmartOrder and its lines,
 * matched by PurchaseOrderId and then by numeric line number. Each line's status, quantity, SKU
 * and summed product charges are copied, and its earnings are estimated with the multiplier. When
 * every line parses, OrderStatus derives the order status from all its stored lines and an
 * internal order is requested if the order has none. A single SaveChanges then writes it all;
 * otherwise nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Calvino.IntegrationLibrary.Walmart.PurchaseOrderV3;
using VaultDbModel;
using Order = Calvino.IntegrationLibrary.Walmart.PurchaseOrderV3.Order;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Keeps the Walmart orders of the database (WalmartOrder, WalmartOrderLine) as the Orders API gives them.
    /// </summary>
    public class WalmartOrderService
    {
        private readonly int userId;

        public WalmartOrderService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Adds the order with its internal order, or brings it up to date: each line's status, quantity, product
        /// amount and estimated earnings (the amount times the multiplier), and the order's status from its lines'.
        /// A line that cannot be read is an error, and then nothing is saved.
        /// </summary>
        public void ProcessWalmartOrderChanges(Order order, double defaultEarningsMultiplier, out List<string> errors)
        {
            // The list is created fresh, so only this order's errors come back.
            errors = new List<string>();
            // An order without lines is rejected before any database work.
            if (order.orderLines == null || order.orderLines.Length == 0)
            {
                errors.Add("Purchase order " + order.purchaseOrderId + " has no order lines.");
                return;
            }

            using (var context = new VaultDbContext())
            {
                DateTime now = DateTime.Now;
                // Lines are loaded with the order so that a re-sent line is found and updated
                // instead of added again.
                WalmartOrder walmartOrder = context.WalmartOrders.Include(o => o.WalmartOrderLines).FirstOrDefault(o => o.PurchaseOrderId == order.purchaseOrderId);
                if (walmartOrder == null)
                {
                    walmartOrder = new WalmartOrder { PurchaseOrderId = order.purchaseOrderId, CreateDate = now };
                    context.WalmartOrders.Add(walmartOrder);
                }
                walmartOrder.CustomerOrderId = order.customerOrderId;
                walmartOrder.OrderDate = order.orderDate;
                // Missing shipping info stores a null ship method.
                walmartOrder.ShipMethod = order.shippingInfo == null ? null : order.shippingInfo.methodCode;
                walmartOrder.ModifyDate = now;
                walmartOrder.ModifyUser = userId;

                foreach (orderLineType line in order.orderLines)
                {
                    int lineNumber, quantity;
                    // Both the line number and the quantity arrive as strings and must parse as
                    // integers.
                    if (!int.TryParse(line.lineNumber, out lineNumber) || line.orderLineQuantity == null || !int.TryParse(line.orderLineQuantity.amount, out quantity))
                    {
                        errors.Add("Line " + line.lineNumber + " has no line number or quantity.");
                        continue;
                    }

                    WalmartOrderLine walmartOrderLine = walmartOrder.WalmartOrderLines.FirstOrDefault(l => l.LineNumber == lineNumber);
                    if (walmartOrderLine == null)
                    {
                        walmartOrderLine = new WalmartOrderLine { LineNumber = lineNumber };
                        walmartOrder.WalmartOrderLines.Add(walmartOrderLine);
                    }
                    walmartOrderLine.MfgPartNo = line.item == null ? null : line.item.sku;
                    // Only the first of a line's statuses is used; a line with none counts as
                    // "Created".
                    walmartOrderLine.Status = line.orderLineStatuses == null || line.orderLineStatuses.Length == 0 ? "Created" : line.orderLineStatuses[0].status;
                    walmartOrderLine.QtyAmount = quantity;
                    walmartOrderLine.QtyUnitOfMeasure = line.orderLineQuantity.unitOfMeasurement;
                    // Only PRODUCT charges count: PRODUCT 19.99 plus SHIPPING 5.00 gives 19.99,
                    // and a line without charges gives 0.
                    walmartOrderLine.ProductAmount = (line.charges ?? new chargeType[0]).Where(c => c.chargeTypeName == "PRODUCT" && c.chargeAmount != null).Sum(c => c.chargeAmount.amount);
                    // The double multiplier is cast to decimal first: 19.99 * 0.85 = 16.9915,
                    // which rounds to 16.99.
                    walmartOrderLine.EstimatedEarnings = Math.Round(walmartOrderLine.ProductAmount * (decimal)defaultEarningsMultiplier, 2);
                }
                // Any bad line leaves the whole order unsaved; disposing the context drops the
                // changes already made.
                if (errors.Any())
                    return;

                // Statuses are lowercased so the tests in OrderStatus ignore case. They come from
                // every stored line, including lines absent from this update.
                walmartOrder.Status = OrderStatus(walmartOrder.WalmartOrderLines.Select(l => l.Status.ToLower()).ToList());
                // Every order gets an internal order whatever its status; the null check stops a
                // re-run from asking for another.
                if (walmartOrder.InternalOrderId == null)
                {
                    walmartOrder.InternalOrderId = InternalOrders.Add(context, order.purchaseOrderId, order.orderDate, userId);
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// The order of the tests matters: all-cancelled is checked before shipped-or-cancelled,
        /// which would otherwise report it as Shipped. So [shipped, cancelled] gives Shipped,
        /// [created, shipped] gives Partially Shipped, [created, cancelled] gives Unshipped, and an
        /// empty list gives Created.
        /// </summary>
        private static string OrderStatus(List<string> lineStatuses)
        {
            if (lineStatuses.All(s => s == "created"))
                return "Created";
            if (lineStatuses.All(s => s == "cancelled"))
                return "Cancelled";
            if (lineStatuses.All(s => s == "shipped" || s == "cancelled"))
                return "Shipped";
            return lineStatuses.Contains("shipped") ? "Partially Shipped" : "Unshipped";
        }
    }
}
