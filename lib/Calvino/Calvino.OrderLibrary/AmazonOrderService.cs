using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using MarketplaceWebServiceOrders.Model;
using VaultDbModel;
using Order = MarketplaceWebServiceOrders.Model.Order;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Keeps the Amazon orders of the database (AmazonOrderNew, AmazonOrderLineNew) as the MWS Orders API gives them.
    /// </summary>
    public class AmazonOrderService
    {
        private readonly int userId;

        public AmazonOrderService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Adds the order with its internal order, or updates it when Amazon changed it since; returns the Amazon order
        /// id when it was added or changed (its items are to be fetched then), else null.
        /// </summary>
        public string ProcessAmazonOrderChanges(Order order, ref List<string> errors)
        {
            if (string.IsNullOrEmpty(order.AmazonOrderId))
            {
                errors.Add("The order has no AmazonOrderId.");
                return null;
            }

            using (var context = new VaultDbContext())
            {
                AmazonOrderNew amazonOrder = context.AmazonOrders.FirstOrDefault(o => o.AmazonOrderId == order.AmazonOrderId);
                if (amazonOrder != null && amazonOrder.LastUpdateDate >= order.LastUpdateDate && amazonOrder.OrderStatus == order.OrderStatus)
                    return null;

                if (amazonOrder == null)
                {
                    amazonOrder = new AmazonOrderNew { AmazonOrderId = order.AmazonOrderId, InternalOrderId = InternalOrders.Add(context, order.AmazonOrderId, order.PurchaseDate, userId) };
                    context.AmazonOrders.Add(amazonOrder);
                }
                amazonOrder.PurchaseDate = order.PurchaseDate;
                amazonOrder.LastUpdateDate = order.LastUpdateDate;
                amazonOrder.OrderStatus = order.OrderStatus;
                amazonOrder.FulfillmentChannel = order.FulfillmentChannel;
                amazonOrder.ShipServiceLevel = order.ShipServiceLevel;
                amazonOrder.OrderTotal = Amount(order.OrderTotal);
                amazonOrder.BuyerName = order.BuyerName;
                amazonOrder.MarketplaceId = order.MarketplaceId;
                amazonOrder.ModifyDate = DateTime.Now;
                amazonOrder.ModifyUser = userId;
                context.SaveChanges();
                return order.AmazonOrderId;
            }
        }

        /// <summary>
        /// Adds or updates the item of the stored order; returns its AmazonOrderLineId, or null with an error when the
        /// order is not stored.
        /// </summary>
        public int? ProcessAmazonOrderItemChanges(string amazonOrderId, OrderItem item, ref List<string> errors)
        {
            using (var context = new VaultDbContext())
            {
                AmazonOrderNew amazonOrder = context.AmazonOrders.Include(o => o.AmazonOrderLines).FirstOrDefault(o => o.AmazonOrderId == amazonOrderId);
                if (amazonOrder == null)
                {
                    errors.Add("Amazon order " + amazonOrderId + " is not stored, so its item " + item.OrderItemId + " is not.");
                    return null;
                }

                AmazonOrderLineNew line = amazonOrder.AmazonOrderLines.FirstOrDefault(l => l.OrderItemId == item.OrderItemId);
                if (line == null)
                {
                    line = new AmazonOrderLineNew { OrderItemId = item.OrderItemId };
                    amazonOrder.AmazonOrderLines.Add(line);
                }
                line.SellerSku = item.SellerSKU;
                line.Asin = item.ASIN;
                line.Title = item.Title;
                line.QuantityOrdered = (int)item.QuantityOrdered;
                line.QuantityShipped = (int)item.QuantityShipped;
                line.ItemPrice = Amount(item.ItemPrice);
                // Amazon gives the line's amounts; returns are priced per unit
                decimal quantity = item.QuantityOrdered > 0 ? item.QuantityOrdered : 1;
                line.UnitPrice = Amount(item.ItemPrice) / quantity;
                line.UnitTax = Amount(item.ItemTax) / quantity;
                line.ShippingPrice = Amount(item.ShippingPrice) / quantity;
                line.ShippingTax = Amount(item.ShippingTax) / quantity;
                context.SaveChanges();
                return line.AmazonOrderLineId;
            }
        }

        /// <summary>
        /// Gives the stored Amazon order that has none its internal order (its lines stay with the Amazon order).
        /// </summary>
        public void CreateNewAmazonOrder(spGetNewAmazonRenewedOrders_Result order, List<spGetNewAmazonRenewedOrderLines_Result> orderLines, out List<string> errors)
        {
            errors = new List<string>();
            if (orderLines == null || orderLines.Count == 0)
            {
                errors.Add("Amazon order " + order.AmazonOrderId + " has no items.");
                return;
            }
            using (var context = new VaultDbContext())
            {
                AmazonOrderNew amazonOrder = context.AmazonOrders.FirstOrDefault(o => o.AmazonOrderId == order.AmazonOrderId && o.InternalOrderId == null);
                if (amazonOrder == null)
                {
                    errors.Add("Amazon order " + order.AmazonOrderId + " is not stored without an internal order.");
                    return;
                }
                amazonOrder.InternalOrderId = InternalOrders.Add(context, order.AmazonOrderId, order.PurchaseDate, userId);
                context.SaveChanges();
            }
        }

        private static decimal? Amount(Money money)
        {
            decimal amount;
            return money != null && decimal.TryParse(money.Amount, NumberStyles.Number, CultureInfo.InvariantCulture, out amount) ? amount : (decimal?)null;
        }
    }
}
