using VaultDataLayer.Repositories;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Processes the company's orders of a sales channel.
    /// </summary>
    public class CalvinoOrderService
    {
        private readonly int salesChannelId;
        private readonly int userId;

        public CalvinoOrderService(int marketplaceId, string marketplaceName, int salesChannelId, int userId)
        {
            this.salesChannelId = salesChannelId;
            this.userId = userId;
        }

        /// <summary>
        /// Takes the sales channel's new order into processing, for its purchaser; false when it isn't new.
        /// </summary>
        public bool ProcessOrder(string marketplaceOrderId, string marketplaceOrderSource)
        {
            using (var repository = new OrderRepository())
            {
                return repository.UpdateOrderStatus(salesChannelId, marketplaceOrderId, "Processing", userId);
            }
        }
    }
}
