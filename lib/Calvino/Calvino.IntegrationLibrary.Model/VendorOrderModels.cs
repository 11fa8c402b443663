/*
 * Request and response shapes for asking vendors about their orders, plus a product's carrier
 * dimensional weight. Each response type starts with an empty ResponseErrors list, so callers can
 * add or read errors without a null check. The request types fix the vendor's id and name at
 * construction and leave the order numbers to be set afterward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace Calvino.IntegrationLibrary.Model
{
    public class SendVendorOrderResponse
    {
        public List<string> ResponseErrors { get; set; } = new List<string>();
    }

    public class GetVendorOrderTrackingResponse
    {
        public List<string> ResponseErrors { get; set; } = new List<string>();
    }

    public class GetVendorOrderDetailResponse
    {
        public List<string> ResponseErrors { get; set; } = new List<string>();
    }

    /// <summary>
    /// A vendor order that has no purchase order, to ask its vendor about.
    /// </summary>
    public abstract class VendorOrderRequest
    {
        protected VendorOrderRequest(int vendorId, string vendorName)
        {
            VendorId = vendorId;
            VendorName = vendorName;
        }

        public int VendorId { get; }
        public string VendorName { get; }
        public int UserId { get; set; }
        public string VendorOrderNo { get; set; }
        public string PurchaseOrderNo { get; set; }
        public int InternalOrderId { get; set; }
    }

    public class GetVendorOrderTrackingRequest : VendorOrderRequest
    {
        public GetVendorOrderTrackingRequest(int vendorId, string vendorName)
            : base(vendorId, vendorName)
        {
        }

        public int VendorOrderId { get; set; }
    }

    public class GetVendorOrderDetailRequest : VendorOrderRequest
    {
        public GetVendorOrderDetailRequest(int vendorId, string vendorName, int userId)
            : base(vendorId, vendorName)
        {
            // Detail requests take the user at construction, while tracking requests leave UserId
            // to be set.
            UserId = userId;
        }
    }

    /// <summary>
    /// The carrier's weight of a product's package, or (made from a product with the package's dimensions) its
    /// dimensional weight: length x width x height / 139, rounded up to the pound, saved to the product.
    /// </summary>
    public class ProductCarrierShipWeightResponse
    {
        private const decimal DIMENSIONAL_WEIGHT_DIVISOR = 139m;

        public ProductCarrierShipWeightResponse()
        {
        }

        /// <summary>
        /// Construction has a side effect: with usable dimensions it saves the weight to the
        /// database through ProductRepository, and otherwise it only records an error.
        /// </summary>
        public ProductCarrierShipWeightResponse(int userId, spGetProductsNeedingCarrierDimensionalWeight_Result product)
        {
            // Worked example: 12 x 10 x 8 = 960, 960 / 139 is about 6.91, and the ceiling is 7.
            decimal dimensionalWeight = Math.Ceiling(product.CarrierLength * product.CarrierWidth * product.CarrierHeight / DIMENSIONAL_WEIGHT_DIVISOR);
            // Any dimension of zero gives 0, so a product missing a dimension is reported, not
            // saved.
            if (dimensionalWeight <= 0)
            {
                ResponseErrors.Add("Product " + product.ProductId + " has no package dimensions.");
                return;
            }
            using (var repository = new ProductRepository())
            {
                repository.UpdateProductCarrierDimensionalWeight(product.ProductId, dimensionalWeight, userId);
            }
        }

        public List<string> ResponseErrors { get; set; } = new List<string>();
    }
}
