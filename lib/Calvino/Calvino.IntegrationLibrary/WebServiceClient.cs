/*
 * Talks to the integration service about vendor purchase orders and carrier packages, and writes
 * what comes back into the database through the repositories. Each public operation builds its
 * query string and request elements and passes them to Send. Send wraps them under a root named
 * after the operation, posts them, and appends any ResponseError texts to the caller's error list.
 * Callers check that list, and write to the database only when it is empty. Both kinds of
 * vendor-order query share UpdateVendorOrder. Only a call that carries a purchase order id goes on
 * to General.ProcessVendorOrderStatusChanges.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Calvino.IntegrationLibrary.Model;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace Calvino.IntegrationLibrary
{
    /// <summary>
    /// The company's integration service (XML over HTTP at the appSetting IntegrationServiceUrl), which passes purchase
    /// orders and order, tracking and package queries on to the vendors' and carriers' systems. Each operation is a POST
    /// to {url}/{operation}?vendor=..&amp;purchaseOrderNo=.. (carrier=..&amp;trackingNo=.. for a package) with the request
    /// as XML; the answer's ResponseError elements are the errors. What the vendor or carrier answers is saved here.
    /// </summary>
    public class WebServiceClient
    {
        private readonly string serviceUrl = ConfigurationManager.AppSettings["IntegrationServiceUrl"].TrimEnd('/');
        private readonly string sourceApplication;

        public WebServiceClient()
            : this(General.SourceApplicationName)
        {
        }

        public WebServiceClient(string sourceApplication)
        {
            // Goes into the SourceApplication element that Send puts first in every request body.
            this.sourceApplication = sourceApplication;
        }

        #region Vendor orders

        /// <summary>
        /// Sends the purchase order to its vendor; the vendor's order number comes back and is saved as its vendor order.
        /// </summary>
        public SendVendorOrderResponse SendPurchaseOrderToVendor(int vendorPurchaseOrderId, int userId, string vendorName)
        {
            var response = new SendVendorOrderResponse();
            using (var repository = new VendorPurchaseOrderRepository())
            {
                // The loaded purchase order supplies both the PurchaseOrderNo used in the query
                // and the OrderId sent in the body.
                var purchaseOrder = repository.FindByIdIncluding(vendorPurchaseOrderId);
                var answer = Send("SendPurchaseOrderToVendor", "vendor=" + Uri.EscapeDataString(vendorName) + "&purchaseOrderNo=" + Uri.EscapeDataString(purchaseOrder.PurchaseOrderNo),
                    response.ResponseErrors, new XElement("VendorPurchaseOrderId", vendorPurchaseOrderId), new XElement("PurchaseOrderNo", purchaseOrder.PurchaseOrderNo),
                    new XElement("OrderId", purchaseOrder.OrderId), new XElement("UserId", userId));
                // A vendor order is recorded only when the service reported no errors. If the
                // answer lacks VendorOrderNo, the string conversion yields null and null is
                // stored.
                if (!response.ResponseErrors.Any())
                {
                    repository.InsertVendorOrder(purchaseOrder, (string)answer.Element("VendorOrderNo"));
                }
            }
            return response;
        }

        public GetVendorOrderDetailResponse GetVendorOrderDetails(int vendorPurchaseOrderId, string purchaseOrderNo, int userId, string vendorName)
        {
            var response = new GetVendorOrderDetailResponse();
            // The id-based overloads pass 0 for vendorId and internalOrderId and leave the lookup
            // to the purchase order id. The request-based overloads pass a null purchase order id,
            // which skips the status step at the end of UpdateVendorOrder.
            UpdateVendorOrder("GetVendorOrderDetails", vendorPurchaseOrderId, 0, vendorName, purchaseOrderNo, null, 0, userId, response.ResponseErrors);
            return response;
        }

        public GetVendorOrderDetailResponse GetVendorOrderDetails(GetVendorOrderDetailRequest request)
        {
            var response = new GetVendorOrderDetailResponse();
            UpdateVendorOrder("GetVendorOrderDetails", null, request.VendorId, request.VendorName, request.PurchaseOrderNo, request.VendorOrderNo,
                request.InternalOrderId, request.UserId, response.ResponseErrors);
            return response;
        }

        public GetVendorOrderTrackingResponse GetVendorOrderTracking(int vendorPurchaseOrderId, string purchaseOrderNo, int userId, string vendorOrderNo, string vendorName)
        {
            var response = new GetVendorOrderTrackingResponse();
            UpdateVendorOrder("GetVendorOrderTracking", vendorPurchaseOrderId, 0, vendorName, purchaseOrderNo, vendorOrderNo, 0, userId, response.ResponseErrors);
            return response;
        }

        public GetVendorOrderTrackingResponse GetVendorOrderTracking(GetVendorOrderTrackingRequest request)
        {
            var response = new GetVendorOrderTrackingResponse();
            UpdateVendorOrder("GetVendorOrderTracking", null, request.VendorId, request.VendorName, request.PurchaseOrderNo, request.VendorOrderNo,
                request.InternalOrderId, request.UserId, response.ResponseErrors);
            return response;
        }

        /// <summary>
        /// Asks the vendor about its order, and saves the order's status and number and the packages (tracking numbers and
        /// items) it answers with; then the purchase order's status follows.
        /// </summary>
        private void UpdateVendorOrder(string operation, int? vendorPurchaseOrderId, int vendorId, string vendorName, string purchaseOrderNo, string vendorOrderNo,
            int internalOrderId, int userId, List<string> errors)
        {
            // The query key falls back from purchaseOrderNo to vendorOrderNo and then to "",
            // because Uri.EscapeDataString throws on null. A null vendorPurchaseOrderId produces
            // an empty VendorPurchaseOrderId element, since XElement ignores null content.
            var answer = Send(operation, "vendor=" + Uri.EscapeDataString(vendorName) + "&purchaseOrderNo=" + Uri.EscapeDataString(purchaseOrderNo ?? vendorOrderNo ?? ""), errors,
                new XElement("VendorPurchaseOrderId", vendorPurchaseOrderId), new XElement("PurchaseOrderNo", purchaseOrderNo),
                new XElement("VendorOrderNo", vendorOrderNo), new XElement("UserId", userId));
            // On any service error nothing is looked up or saved. The caller sees only the errors
            // Send added.
            if (errors.Any())
            {
                return;
            }
            using (var repository = new OrderRepository())
            {
                // The vendor order is found by whichever of these keys the caller filled. The
                // service answer is applied only to an order that already exists here.
                var vendorOrder = repository.FindVendorOrder(vendorPurchaseOrderId, vendorId, internalOrderId, vendorOrderNo);
                if (vendorOrder == null)
                {
                    errors.Add("No vendor order was found for " + vendorName + " order " + (purchaseOrderNo ?? vendorOrderNo) + ".");
                    return;
                }
                // A missing element converts to null, so the stored number and status are kept
                // rather than blanked when the service omits them.
                vendorOrder.VendorOrderNo = (string)answer.Element("VendorOrderNo") ?? vendorOrder.VendorOrderNo;
                vendorOrder.Status = (string)answer.Element("Status") ?? vendorOrder.Status;
                // The packages come from every Package child, each with its Item children. A
                // malformed ShipDate or QtyShipped makes the explicit XElement conversion throw
                // instead of yielding null.
                repository.UpdateVendorOrder(vendorOrder, answer.Elements("Package").Select(p => new VendorOrderPackage
                {
                    TrackingNo = (string)p.Element("TrackingNo"),
                    CarrierCode = (string)p.Element("CarrierCode"),
                    ShipDate = (DateTime?)p.Element("ShipDate"),
                    VendorOrderPackageItems = p.Elements("Item").Select(i => new VendorOrderPackageItem { MfgPartNo = (string)i.Element("MfgPartNo"), QtyShipped = (int?)i.Element("QtyShipped") }).ToList()
                }).ToList());
            }
            // This step runs only for calls made with a purchase order id, and only after the
            // vendor order and packages have been saved.
            if (vendorPurchaseOrderId.HasValue)
            {
                General.ProcessVendorOrderStatusChanges(vendorPurchaseOrderId.Value);
            }
        }

        #endregion

        #region Carriers

        /// <summary>
        /// Asks the carrier for the package's weight and dimensions and saves them as the product's.
        /// </summary>
        public ProductCarrierShipWeightResponse UpdateProductCarrierShipWeight(spGetProductsNeedingCarrierShipWeight_Result product, int userId)
        {
            var response = new ProductCarrierShipWeightResponse();
            var package = GetCarrierPackage(product.CarrierCode, product.TrackingNo, response.ResponseErrors);
            // An absent PackageWeight yields null here; when Send reported errors, that null is
            // never dereferenced.
            decimal? weight = (decimal?)package.Element("PackageWeight");
            // A carrier answer with no errors but no weight is turned into an error, so
            // weight.Value below is reached only with a value.
            if (!response.ResponseErrors.Any() && weight == null)
            {
                response.ResponseErrors.Add("No PackageWeight returned for tracking no " + product.TrackingNo);
            }
            if (!response.ResponseErrors.Any())
            {
                using (var repository = new ProductRepository())
                {
                    // Length, Width and Height may each be null when the carrier leaves them out;
                    // only the weight is required.
                    repository.UpdateProductCarrierShipWeight(product.ProductId, weight.Value, (decimal?)package.Element("Length"), (decimal?)package.Element("Width"),
                        (decimal?)package.Element("Height"), userId);
                }
            }
            return response;
        }

        /// <summary>
        /// The carrier's answer about the package: PackageWeight (pounds), Length, Width, Height (inches).
        /// </summary>
        public XElement GetCarrierPackage(string carrierCode, string trackingNo, List<string> errors)
        {
            // A null carrierCode is sent as an empty carrier parameter rather than reaching
            // Uri.EscapeDataString.
            return Send("GetCarrierPackage", "carrier=" + Uri.EscapeDataString(carrierCode ?? "") + "&trackingNo=" + Uri.EscapeDataString(trackingNo), errors,
                new XElement("TrackingNo", trackingNo));
        }

        #endregion

        /// <summary>
        /// HTTP failures from UploadString and unparseable answers from XElement.Parse surface as
        /// exceptions. Only ResponseError elements in a well-formed answer end up in the errors
        /// list.
        /// </summary>
        private XElement Send(string operation, string query, List<string> errors, params XElement[] request)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                // For "GetVendorOrderTracking" the body is a GetVendorOrderTrackingRequest element
                // holding SourceApplication followed by the caller's elements in order.
                var body = new XElement(operation + "Request", new XElement("SourceApplication", sourceApplication), request);
                var answer = XElement.Parse(client.UploadString(serviceUrl + "/" + operation + "?" + query, body.ToString()));
                // Errors are appended, not replaced, so a list that already holds errors keeps
                // them. The answer is still returned for the caller to read.
                errors.AddRange(answer.Elements("ResponseError").Select(e => e.Value));
                return answer;
            }
        }
    }
}
