using System;
using VaultDbModel;

namespace Calvino.OrderLibrary
{
    internal static class InternalOrders
    {
        /// <summary>
        /// Adds and saves the company's own order for the marketplace order; returns its OrderId.
        /// </summary>
        public static int Add(VaultDbContext context, string marketplaceOrderId, DateTime orderDate, int userId)
        {
            var internalOrder = new VaultDbModel.Order { MarketplaceOrderId = marketplaceOrderId, OrderDate = orderDate, CreateDate = DateTime.Now, CreateUser = userId };
            context.Orders.Add(internalOrder);
            context.SaveChanges();
            return internalOrder.OrderId;
        }
    }
}
