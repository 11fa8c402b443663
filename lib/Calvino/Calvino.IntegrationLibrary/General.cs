using System.Linq;
using VaultDataLayer.Repositories;

namespace Calvino.IntegrationLibrary
{
    public static class General
    {
        /// <summary>
        /// The program the integration service is called for.
        /// </summary>
        public static string SourceApplicationName { get; set; }

        public static void CancelVendorPurchaseOrder(int vendorPurchaseOrderId, int userId)
        {
            using (var repository = new VendorPurchaseOrderRepository())
            {
                repository.UpdateOrderStatus(vendorPurchaseOrderId, "Cancelled", userId);
            }
        }

        /// <summary>
        /// Brings the purchase order's status in line with its vendor orders': the first-ranked status of their lines
        /// where they have lines, else Cancelled when the vendor cancelled them all, Shipped when all the others
        /// shipped, else Submitted to Vendor; unchanged while it has none.
        /// </summary>
        public static void ProcessVendorOrderStatusChanges(int vendorPurchaseOrderId)
        {
            using (var repository = new VendorPurchaseOrderRepository())
            {
                string lineStatus = repository.GetVendorOrderLineStatus(vendorPurchaseOrderId);
                if (lineStatus != null)
                {
                    repository.UpdateOrderStatus(vendorPurchaseOrderId, lineStatus, 0);
                    return;
                }
                var vendorOrders = repository.GetVendorOrders(vendorPurchaseOrderId);
                if (!vendorOrders.Any())
                {
                    return;
                }
                var open = vendorOrders.Where(o => o.Status != "Cancelled").ToList();
                string status = !open.Any() ? "Cancelled"
                    : open.All(o => o.Status == "Shipped" || o.VendorOrderPackages.Any()) ? "Shipped" : "Submitted to Vendor";
                repository.UpdateOrderStatus(vendorPurchaseOrderId, status, 0);
            }
        }

        /// <summary>
        /// The marketplace cancelled its order: the internal order and its purchase orders not yet shipped are cancelled.
        /// </summary>
        public static void ProcessMarketplaceCancellation(string marketplace, string marketplaceOrderId, int internalOrderId, MarketplaceSalesChannelEnum salesChannel)
        {
            using (var repository = new OrderRepository())
            {
                repository.CancelOrder(internalOrderId, 0);
            }
        }
    }

    public enum MarketplaceSalesChannelEnum
    {
        Newegg
    }
}
