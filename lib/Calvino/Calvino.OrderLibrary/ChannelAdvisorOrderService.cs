/*
 * Mirrors ChannelAdvisor orders into ChannelAdvisorOrder and ChannelAdvisorOrderLine rows and
 * records Walmart order-line transactions, with each public method opening its own VaultDbContext.
 * For an order, the sale source of its lines picks an earnings multiplier key, and that key then
 * picks the sales channel and prices each line's estimated earnings. Problems are appended to the
 * caller's list rather than thrown. The internal order is created through InternalOrders.Add the
 * first time an order lacks one, and since that call saves the context itself, a new order is
 * written twice. Walmart transactions are written with raw SQL, and the order's payment totals are
 * then recomputed from all of its stored transactions.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Calvino.IntegrationLibrary.ChannelAdvisor;
using Calvino.IntegrationLibrary.ChannelAdvisorApi.OrderService;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Keeps ChannelAdvisor's orders of the database (ChannelAdvisorOrder, ChannelAdvisorOrderLine) as its order service gives them.
    /// </summary>
    public class ChannelAdvisorOrderService
    {
        /// <summary>
        /// Stamped as ModifyUser on orders, and as CreateUser or ModifyUser on internal orders and
        /// Walmart rows.
        /// </summary>
        private readonly int userId;

        public ChannelAdvisorOrderService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Adds the order with its internal order, or brings it up to date: its statuses, shipping class and total, the
        /// sales channel of its lines' sale source (the channel whose name starts with the source's earnings multiplier
        /// key: WALMART, EBAY, TARGET), and each line with its catalog part number (its SKU is the product listing id)
        /// and estimated earnings (its amount times that multiplier). A line that can't be matched is told in
        /// itemDetails. Returns the order id, once saved.
        /// </summary>
        public string ProcessChannelAdvisorOrderChanges(OrderResponseDetailComplete order, Dictionary<string, double> earningsMultipliers, List<string> itemDetails)
        {
            // A missing cart or line list becomes an empty array, so the order row is still saved
            // with no lines.
            var lines = order.ShoppingCart == null ? new OrderLineItemItem[0] : order.ShoppingCart.LineItemSKUList ?? new OrderLineItemItem[0];
            // The first line with a non-empty sale source decides it for the whole order; with no
            // such line the source is "" and is reported below.
            string saleSource = lines.Select(l => l.ItemSaleSource).FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? "";
            // Keys are tried in dictionary order and compared as stored against the upper-cased
            // source, e.g. "Walmart.com" becomes "WALMART.COM" and matches "WALMART"; PAYPAL is
            // never picked as a channel.
            string channelKey = earningsMultipliers.Keys.FirstOrDefault(k => k != "PAYPAL" && saleSource.ToUpper().StartsWith(k));
            if (channelKey == null)
                itemDetails.Add("ChannelAdvisor Order No " + order.OrderID + ": no earnings multiplier for the sale source " + saleSource);

            using (var context = new VaultDbContext())
            {
                DateTime now = DateTime.Now;
                // Existing lines are loaded with the order so that the loop below can match them
                // in memory by LineItemId.
                ChannelAdvisorOrder caOrder = context.ChannelAdvisorOrders.Include(o => o.ChannelAdvisorOrderLines).FirstOrDefault(o => o.ChannelAdvisorOrderId == order.OrderID);
                if (caOrder == null)
                {
                    caOrder = new ChannelAdvisorOrder { ChannelAdvisorOrderId = order.OrderID, CreateDate = now, ChannelAdvisorOrderLines = new List<ChannelAdvisorOrderLine>() };
                    context.ChannelAdvisorOrders.Add(caOrder);
                }
                caOrder.ClientOrderIdentifier = order.ClientOrderIdentifier;
                caOrder.ItemSaleSource = saleSource;
                // With several channels whose name starts with the key, the lowest SalesChannelId
                // wins; no match leaves null.
                caOrder.SalesChannelId = channelKey == null ? null : context.Database.SqlQuery<int?>(
                    "SELECT SalesChannelId FROM SalesChannel WHERE Name LIKE CONCAT(@key, '%') ORDER BY SalesChannelId", new MySqlParameter("@key", channelKey)).FirstOrDefault();
                caOrder.OrderStatus = order.OrderStatus == null ? null : order.OrderStatus.PaymentStatus;
                caOrder.ShippingStatus = order.OrderStatus == null ? null : order.OrderStatus.ShippingStatus;
                caOrder.OrderRefundStatus = order.OrderStatus == null ? null : order.OrderStatus.OrderRefundStatus;
                caOrder.ShippingClass = order.ShippingInfo == null ? null : order.ShippingInfo.ShippingClass;
                caOrder.OrderTotal = order.TotalOrderAmount;
                // The GMT time is converted to server-local time, and an order without a time
                // takes the run time instead.
                caOrder.OrderDate = order.OrderTimeGMT.HasValue ? order.OrderTimeGMT.Value.ToLocalTime() : now;
                caOrder.ModifyDate = now;
                caOrder.ModifyUser = userId;

                foreach (OrderLineItemItem item in lines)
                {
                    // Lines are matched by LineItemId and updated in place; stored lines absent
                    // from this response are kept, not removed.
                    ChannelAdvisorOrderLine line = caOrder.ChannelAdvisorOrderLines.FirstOrDefault(l => l.LineItemId == item.LineItemID);
                    if (line == null)
                    {
                        line = new ChannelAdvisorOrderLine { LineItemId = item.LineItemID };
                        caOrder.ChannelAdvisorOrderLines.Add(line);
                    }
                    int productListingId;
                    // A non-numeric SKU gives null without a query; otherwise the product's part
                    // number is preferred over the listing's own. The value is recomputed on each
                    // run, so a line can lose an earlier part number.
                    line.MfgPartNo = int.TryParse(item.SKU, out productListingId) ? context.Database.SqlQuery<string>(
                        "SELECT COALESCE(p.MfgPartNo, l.MfgPartNo) FROM ProductListing l LEFT JOIN Product p ON p.ProductId = l.ProductId WHERE l.ProductListingId = @id",
                        new MySqlParameter("@id", productListingId)).FirstOrDefault() : null;
                    if (line.MfgPartNo == null)
                        itemDetails.Add("ChannelAdvisor Order No " + order.OrderID + ": SKU " + item.SKU + " is no product listing with a part number");
                    line.Sku = item.SKU;
                    line.Title = item.Title;
                    line.Quantity = item.Quantity;
                    line.UnitPrice = item.UnitPrice;
                    // Rounded to cents with the default banker's rounding, e.g. 19.99 × 2 × 0.85 =
                    // 33.983 → 33.98; no key leaves it null.
                    line.EstimatedEarnings = channelKey == null ? (decimal?)null : Math.Round(item.UnitPrice * item.Quantity * (decimal)earningsMultipliers[channelKey], 2);
                }

                // InternalOrders.Add calls SaveChanges, which writes the order and its lines
                // first; OrderDate.Value is safe because it was set above.
                if (caOrder.InternalOrderId == null)
                    caOrder.InternalOrderId = InternalOrders.Add(context, order.OrderID.ToString(), caOrder.OrderDate.Value, userId);
                context.SaveChanges();
            }
            // This is ChannelAdvisor's order id, not the database key of the saved row.
            return order.OrderID.ToString();
        }

        /// <summary>
        /// Records the Walmart order line's transaction (once per type and date) and sums the order's transactions up
        /// as its payment amount and date. A transaction of no known Walmart order line is an error.
        /// </summary>
        public void ProcessWalmartTransactionChanges(ChannelAdvisorWalmartTransaction transaction, DateTime runDate, ref List<string> errors)
        {
            using (var context = new VaultDbContext())
            {
                // INSERT … SELECT finds the line by purchase order and line number, so no matching
                // line inserts nothing; a row that hits an existing unique key only has its Amount
                // replaced.
                int added = context.Database.ExecuteSqlCommand(
                    "INSERT INTO WalmartOrderTransaction (WalmartOrderLineId, TransactionType, TransactionDate, Amount, CreateDate, CreateUser) " +
                    "SELECT l.WalmartOrderLineId, @type, @date, @amount, @runDate, @userId FROM WalmartOrderLine l JOIN WalmartOrder o ON o.WalmartOrderId = l.WalmartOrderId " +
                    "WHERE o.PurchaseOrderId = @po AND l.LineNumber = @line ON DUPLICATE KEY UPDATE Amount = VALUES(Amount)",
                    new MySqlParameter("@type", transaction.TransactionType), new MySqlParameter("@date", transaction.TransactionDate), new MySqlParameter("@amount", transaction.Amount),
                    new MySqlParameter("@runDate", runDate), new MySqlParameter("@userId", userId), new MySqlParameter("@po", transaction.WalmartOrderNo),
                    new MySqlParameter("@line", transaction.WalmartOrderLineNo));
                // A count of 0 means no line matched, and the order totals are then left
                // untouched.
                if (added == 0)
                {
                    errors.Add("Walmart order " + transaction.WalmartOrderNo + " has no line " + transaction.WalmartOrderLineNo + ".");
                    return;
                }
                // Sums every stored transaction of the order and takes the latest date; the
                // subquery groups all orders, but the WHERE restricts the update to this purchase
                // order. E.g. transactions of 50.00 and 25.00 give PaymentAmount 75.00.
                context.Database.ExecuteSqlCommand(
                    "UPDATE WalmartOrder o JOIN (SELECT l.WalmartOrderId, SUM(t.Amount) AS Amount, MAX(t.TransactionDate) AS TransactionDate FROM WalmartOrderTransaction t " +
                    "JOIN WalmartOrderLine l ON l.WalmartOrderLineId = t.WalmartOrderLineId GROUP BY l.WalmartOrderId) t ON t.WalmartOrderId = o.WalmartOrderId " +
                    "SET o.PaymentAmount = t.Amount, o.PaymentDate = t.TransactionDate, o.ModifyDate = @runDate, o.ModifyUser = @userId WHERE o.PurchaseOrderId = @po",
                    new MySqlParameter("@runDate", runDate), new MySqlParameter("@userId", userId), new MySqlParameter("@po", transaction.WalmartOrderNo));
            }
        }
    }
}
