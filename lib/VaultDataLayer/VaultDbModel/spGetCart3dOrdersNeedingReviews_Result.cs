using System;

namespace VaultDbModel
{
    /// <summary>
    /// A web store order item delivered and not yet asked for a review.
    /// </summary>
    public class spGetCart3dOrdersNeedingReviews_Result
    {
        public int Cart3DOrderId { get; set; }
        public int InvoiceNo { get; set; }
        public DateTime OrderDate { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerEmail { get; set; }
        public int ProductCatalogId { get; set; }
        public string ProductName { get; set; }
        public DateTime? EstimatedDeliveryDate { get; set; }
    }
}
