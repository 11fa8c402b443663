using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Calvino.IntegrationLibrary.Flxpoint;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Makes the company's orders of the dealers' orders that Flxpoint passes on.
    /// </summary>
    public class FlxpointOrderService
    {
        private readonly int userId;

        public FlxpointOrderService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Adds the internal order of a Flxpoint order (its rows), from the dealer (MarketplaceOrderSource), with a line of
        /// the catalog product of each SKU the sales channel lists, at the row's cost. An order already added is left as it
        /// is. A row whose date, quantity, cost or SKU is unknown is an error, and then nothing is saved; in test mode the
        /// rows are only checked.
        /// </summary>
        public void CreateFlxpointOrder(List<FlxpointGetOrderRecord> lines, int salesChannelId, bool testMode, out List<string> errors)
        {
            errors = new List<string>();
            FlxpointGetOrderRecord order = lines.First();
            DateTime orderDate;
            if (!DateTime.TryParse(order.OrderDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out orderDate))
                errors.Add("Order " + order.OrderId + " has no valid order date: " + order.OrderDate);

            using (var context = new VaultDbContext())
            {
                var orderParameters = new object[] { new MySqlParameter("@orderId", order.OrderId), new MySqlParameter("@salesChannelId", salesChannelId) };
                if (context.Database.SqlQuery<long>("SELECT COUNT(*) FROM `Order` WHERE MarketplaceOrderId = @orderId AND SalesChannelId = @salesChannelId", orderParameters).Single() > 0)
                    return;

                var orderLines = new List<object[]>();
                foreach (FlxpointGetOrderRecord line in lines)
                {
                    int quantity;
                    decimal cost;
                    int? productParentId = context.Database.SqlQuery<int?>(
                        "SELECT l.ProductParentId FROM ProductListingSalesChannel c JOIN ProductListing l ON l.ProductListingId = c.ProductListingId WHERE c.SalesChannelId = @salesChannelId AND c.SellerSku = @sku",
                        new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@sku", line.ProductSku)).FirstOrDefault();
                    if (productParentId == null)
                        errors.Add("Order " + order.OrderId + ": SKU " + line.ProductSku + " is not listed on Flxpoint.");
                    else if (!int.TryParse(line.QtyPurchased, out quantity) || !decimal.TryParse(line.ProductCost, NumberStyles.Number, CultureInfo.InvariantCulture, out cost))
                        errors.Add("Order " + order.OrderId + ": SKU " + line.ProductSku + " has no valid quantity or cost.");
                    else
                        orderLines.Add(new object[] { productParentId, quantity, cost });
                }
                if (errors.Any() || testMode)
                    return;

                using (var transaction = context.Database.BeginTransaction())
                {
                    int internalOrderId = context.Database.SqlQuery<int>(
                        "INSERT INTO `Order` (MarketplaceOrderId, MarketplaceOrderSource, SalesChannelId, OrderDate, CreateDate, CreateUser) VALUES (@orderId, @dealer, @salesChannelId, @orderDate, NOW(), @userId); " +
                        "SELECT LAST_INSERT_ID()", new MySqlParameter("@orderId", order.OrderId), new MySqlParameter("@dealer", order.DealerName),
                        new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@orderDate", orderDate), new MySqlParameter("@userId", userId)).Single();
                    foreach (object[] line in orderLines)
                    {
                        context.Database.ExecuteSqlCommand("INSERT INTO OrderLine (OrderId, ProductParentId, Quantity, UnitPrice) VALUES (@orderId, @productParentId, @quantity, @cost)",
                            new MySqlParameter("@orderId", internalOrderId), new MySqlParameter("@productParentId", line[0]), new MySqlParameter("@quantity", line[1]), new MySqlParameter("@cost", line[2]));
                    }
                    transaction.Commit();
                }
            }
        }
    }
}
