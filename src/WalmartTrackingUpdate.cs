/*
 * Sends shipment tracking for Walmart marketplace orders to the Walmart API as a scheduled worker
 * task. DoWork loads settings and fetches orders that are unshipped but have tracking. It creates
 * the web service client, order service and XML validator on demand and passes each order to
 * ProcessWalmartTracking. That method matches acknowledged order lines to shipped vendor package
 * items by a normalized part number, builds ship-confirm lines, validates the serialized XML and
 * submits it. Failures are collected through AddError rather than thrown, and DoWork's finally
 * block emails them and sets the task status and run dates.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.IntegrationLibrary.Walmart;
using Calvino.IntegrationLibrary.Walmart.ShipConfirmRequestV3;
using Calvino.OrderLibrary;
using Calvino.ProductLibrary;
using VaultDataLayer.Models;
using VaultDbModel;
using orderShipment = Calvino.IntegrationLibrary.Walmart.ShipConfirmRequestV3.orderShipment;
using PurchaseOrder = VaultDbModel.PurchaseOrder;
#endregion

namespace SyteFen
{
    public class WalmartTrackingUpdate : BLL.BaseWorker
    {
        #region Private Properties

        /// <summary>
        /// Captured once near the start of DoWork, so both last-run dates record when the run began
        /// rather than when it ended.
        /// </summary>
        private DateTime CurrentTaskRunDate;

        /// <summary>
        /// The client and order service are created only when there are orders and are cleared in
        /// DoWork's finally. The validator is created the same way but is not cleared, so it is
        /// kept across runs.
        /// </summary>
        private WalmartWebServiceClient _WalmartWebServiceClient;
        private WalmartOrderService _WalmartOrderService;
        private WalmartXMLValidator _WalmartXmlValidator;

        /// <summary>
        /// Filled by PopulateProperties at the start of each DoWork; they must be set before the
        /// web service client is constructed from them.
        /// </summary>
        private String WalmartApiHost;
        private String WalmartPrivateKey;
        private String WalmartConsumerId;
        private String WalmartConsumerChannelType;

        /// <summary>
        /// When true, ProcessWalmartTracking validates the shipment XML but returns before
        /// submitting it.
        /// </summary>
        private bool _IsTestMode;
        private double _DefaultEarningsMultiplier = 0.88;

        #endregion

        #region Constructor(s)

        public WalmartTrackingUpdate() { }

        #endregion

        #region Implementations

        /// <summary>
        /// Any exception inside the try is caught and logged, so the finally block always runs: it
        /// reports errors, settles TaskStatus and records the run dates.
        /// </summary>
        public override void DoWork()
        {
            var walmartOrders = new List<WalmartOrder>();
            var ErrorsList = new List<string>();

            try
            {
                // Settings must be loaded first, because the client constructor below takes them
                // as arguments.
                PopulateProperties();

                CurrentTaskRunDate = DateTime.Now;

                ReportStatus(0, "Processing " + TaskName);

                ProcessSpecificTracking();

                // A null result means the fetch failed, which has already logged an error and set
                // TaskStatus to Failed, hence the null check.
                walmartOrders = FetchUnshippedOrdersWithTrackingInfo();
                if (walmartOrders != null && walmartOrders.Any())
                {
                    // Building the client only here means no client is created on runs with
                    // nothing to send.
                    if (_WalmartWebServiceClient == null) _WalmartWebServiceClient = new WalmartWebServiceClient(WalmartApiHost, WalmartConsumerId, WalmartPrivateKey, WalmartConsumerChannelType);
                    if (_WalmartOrderService == null) _WalmartOrderService = new WalmartOrderService(BLL.General.ProcessorUserId);
                    if (_WalmartXmlValidator == null) _WalmartXmlValidator = new WalmartXMLValidator();

                    ReportStatus(0, walmartOrders.Count().ToString() + " Walmart Orders have tracking updates to process");

                    foreach (var walmartOrder in walmartOrders)
                    {
                        // ProcessWalmartTracking catches and records its own errors, so one bad
                        // order does not stop the loop.
                        ProcessWalmartTracking(walmartOrder);
                    }
                }
                else
                {
                    ReportStatus(0, "No tracking updates to process");
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is kept here, while the per-order handlers log full
                // exception text.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                // TaskErrors holds everything recorded through AddError during the run, from the
                // fetch and from every order.
                if (TaskErrors.Any())
                {
                    // The body is an HTML list with one item per recorded error.
                    var emailMessage = new StringBuilder();
                    emailMessage.Append("Errors while performing " + TaskName + "<br />");
                    emailMessage.Append("<ul>");
                    foreach (var err in TaskErrors)
                    {
                        emailMessage.Append("<li>" + err + "</li>");
                    }
                    emailMessage.Append("</ul>");
                    // The same body goes to the processor's error channel and, in the next call,
                    // to a separate tracking alert recipient.
                    Email.SendErrorEmail(BLL.General.ProcessorName, TaskName, emailMessage.ToString());
                    Email.SendEmail("tracking.alerts@mail.example", null, BLL.General.ProcessorEmailAddress, "Walmart Tracking Errors", emailMessage.ToString(), false, null);
                    // A status already set, such as Failed from the fetch, is kept; only Unkown is
                    // changed to CompletedWithErrors or Completed.
                    if (TaskStatus == BLL.TaskStatusEnum.Unkown) TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == BLL.TaskStatusEnum.Unkown) TaskStatus = BLL.TaskStatusEnum.Completed;

                // Only reset the date when successful so we can keep checking every time the processor runs
                if (TaskStatus != BLL.TaskStatusEnum.Failed) TaskLastRunFileDate = CurrentTaskRunDate;
                // Unlike TaskLastRunFileDate, this advances on every run, including failed ones.
                TaskLastRunDate = CurrentTaskRunDate;

                // Clearing these makes the next run rebuild them from freshly read settings.
                _WalmartWebServiceClient = null;
                _WalmartOrderService = null;
                walmartOrders = null;
            }
        }

        #endregion

        #region Private Methods

        private void ProcessSpecificTracking()
        {
        }

        /// <summary>
        /// Builds and sends at most one ship-confirm request per order. A part is confirmed only
        /// when the summed ordered quantity equals the summed shipped quantity; otherwise nothing
        /// is sent for that part. Per-line and per-package failures are logged without stopping the
        /// rest of the order.
        /// </summary>
        private void ProcessWalmartTracking(WalmartOrder walmartOrder)
        {
            orderShipment orderShipmentRequest = new orderShipment();
            var shippingLines = new List<shippingLineType>();
            var vendorOrderPackageItems = new List<VendorOrderPackageItem>();

            try
            {
                using (var OrderRepo = new OrderRepository())
                {
                    // Package items with no part number are dropped, because they have nothing to
                    // match against order lines.
                    vendorOrderPackageItems = OrderRepo.GetVendorOrderPackageItemsByOrderId((int)walmartOrder.InternalOrderId).Where(i => !String.IsNullOrEmpty(i.MfgPartNo)).ToList();
                }

                // Only acknowledged lines count. Part numbers are upper-cased and stripped of
                // spaces, hyphens, dots and slashes, so "ab-12.3" and "AB 123" both become
                // "AB123". Details is sorted by line number so the Skip/Take below hands out lines
                // in a stable order.
                var walmartOrderItems = walmartOrder.WalmartOrderLines
                   .Where(li => li.Status.ToLower() == "acknowledged")
                   .GroupBy(li => new { li.MfgPartNo })
                   .Select(g => new
                   {
                       MfgPartNo = g.Key.MfgPartNo.ToUpper(),
                       MfgPartNoStripped = g.Key.MfgPartNo.ToUpper().Replace(" ", "").Replace("-", "").Replace(".", "").Replace("/", ""),
                       QtyOrdered = g.Sum(li => li.QtyAmount),
                       Details = g.ToList().OrderBy(li => li.LineNumber)
                   }).ToList();

                // Package items are grouped the same way, and their QtyShipped values are summed
                // per part.
                var vendorOrderPackageItemGroups = vendorOrderPackageItems
                   .GroupBy(i => new { i.MfgPartNo })
                   .Select(g => new
                   {
                       MfgPartNo = g.Key.MfgPartNo.ToUpper(),
                       MfgPartNoStripped = g.Key.MfgPartNo.ToUpper().Replace(" ", "").Replace("-", "").Replace(".", "").Replace("/", ""),
                       QtyShipped = g.Sum(i => i.QtyShipped),
                       VendorOrderPackageItems = g.ToList()
                   }).ToList();

                foreach (var walmartOrderItem in walmartOrderItems)
                {
                    // Matching uses the stripped form. If two package groups share one stripped
                    // part number, SingleOrDefault throws and the outer catch logs the whole
                    // order. Example: three order lines of quantity 1 give QtyOrdered 3; packages
                    // with 2 and 1 items give QtyShipped 3, so the quantities match.
                    int QtyShipped = vendorOrderPackageItemGroups.Any(i => i.MfgPartNoStripped == walmartOrderItem.MfgPartNoStripped) ? vendorOrderPackageItemGroups.Where(i => i.MfgPartNoStripped == walmartOrderItem.MfgPartNoStripped).SingleOrDefault().QtyShipped.Value : 0;
                    if (walmartOrderItem.QtyOrdered == QtyShipped)
                    {
                        int itemCounter = 0;
                        foreach (var vendorOrderPackageItem in vendorOrderPackageItemGroups.Where(i => i.MfgPartNoStripped == walmartOrderItem.MfgPartNoStripped).SingleOrDefault().VendorOrderPackageItems)
                        {
                            try
                            {
                                // A blank tracking number skips this package and logs an error.
                                // itemCounter does not advance, so the next package takes the
                                // lines this one would have used.
                                if (String.IsNullOrEmpty(vendorOrderPackageItem.VendorOrderPackage.TrackingNo)) throw new Exception("Tracking number is blank");

                                List<vMarketplaceVendorCarrierXref> vMarketplaceVendorCarrierXrefList = null;
                                using (var marketplaceRepository = new VaultDataLayer.Repositories.MarketplaceRepository())
                                {
                                    // Maps this vendor's carrier code to a marketplace carrier
                                    // name; exactly one mapping row must come back.
                                    vMarketplaceVendorCarrierXrefList = marketplaceRepository.FindvMarketplaceVendorCarrierXrefs("Walmart", vendorOrderPackageItem.VendorOrderPackage.VendorOrder.VendorId, vendorOrderPackageItem.VendorOrderPackage.CarrierCode);
                                }
                                if (vMarketplaceVendorCarrierXrefList == null || vMarketplaceVendorCarrierXrefList.Count() != 1) throw new Exception("Unable to find single Marketplace Carrier");
                                var vMarketplaceCarrierName = vMarketplaceVendorCarrierXrefList.SingleOrDefault().MarketplaceCarrierName;
                                var vVendorCarrierDescription = vMarketplaceVendorCarrierXrefList.SingleOrDefault().VendorCarrierDescription;

                                // If fewer lines remain than QtyShipped, Take returns only those
                                // that are left.
                                var walmartOrderItemDetails = walmartOrderItem.Details.ToList().Skip(itemCounter).Take((int)vendorOrderPackageItem.QtyShipped).ToList();
                                foreach (var walmartOrderLine in walmartOrderItemDetails)
                                {
                                    // Incremented before the try, so a line that fails to build
                                    // still counts as consumed.
                                    itemCounter++;
                                    try
                                    {
                                        shippingLineType newShippingLine = new shippingLineType();
                                        newShippingLine.lineNumber = walmartOrderLine.LineNumber.ToString();

                                        // <orderLineStatuses>/<orderLineStatus> ShipConfirmRequestV3
                                        shipLineStatusType shipLineStatus = new shipLineStatusType();
                                        shipLineStatus.status = orderLineStatusValueType.Shipped;
                                        shipLineStatus.statusQuantity = new quantityType();
                                        // The status quantity is the order line's own amount, not
                                        // the package's shipped quantity.
                                        shipLineStatus.statusQuantity.amount = walmartOrderLine.QtyAmount.ToString();
                                        shipLineStatus.statusQuantity.unitOfMeasurement = walmartOrderLine.QtyUnitOfMeasure;

                                        // <orderLineStatuses>/<orderLineStatus>/<trackingInfo> ShipConfirmRequestV3
                                        shipLineStatus.trackingInfo = new trackingInfoType();
                                        // ShipDate is cast to DateTime and sent in UTC. If it
                                        // holds null, the cast throws and only this line is
                                        // logged.
                                        shipLineStatus.trackingInfo.shipDateTime = ((DateTime)vendorOrderPackageItem.VendorOrderPackage.ShipDate).ToUniversalTime();
                                        shipLineStatus.trackingInfo.trackingNumber = vendorOrderPackageItem.VendorOrderPackage.TrackingNo;

                                        // The order's ship method is matched case-insensitively:
                                        // "express" becomes Expedited and "oneday" becomes
                                        // NextDay. An unlisted method makes every line of the
                                        // order fail.
                                        switch (walmartOrder.ShipMethod.ToLower())
                                        {
                                            case "value":
                                                shipLineStatus.trackingInfo.methodCode = shippingMethodCodeType.VALUE;
                                                break;
                                            case "standard":
                                                shipLineStatus.trackingInfo.methodCode = shippingMethodCodeType.Standard;
                                                break;
                                            case "express":
                                                shipLineStatus.trackingInfo.methodCode = shippingMethodCodeType.Expedited;
                                                break;
                                            case "freight":
                                                shipLineStatus.trackingInfo.methodCode = shippingMethodCodeType.FREIGHT;
                                                break;
                                            case "oneday":
                                                shipLineStatus.trackingInfo.methodCode = shippingMethodCodeType.NextDay;
                                                break;
                                            case "whiteglove":
                                                shipLineStatus.trackingInfo.methodCode = shippingMethodCodeType.WhiteGlove;
                                                break;
                                            default:
                                                throw new Exception("Unable to find single Tracking Info Method Code");
                                        }

                                        shipLineStatus.trackingInfo.carrierName = new carrierNameType();
                                        // Known carrier names map to enum values, while "other"
                                        // puts the vendor's carrier description into the same Item
                                        // slot as free text.
                                        switch (vMarketplaceCarrierName.ToLower())
                                        {
                                            case "airborne":
                                                shipLineStatus.trackingInfo.carrierName.Item = carrierType.AirBorne;
                                                break;
                                            case "fedex":
                                                shipLineStatus.trackingInfo.carrierName.Item = carrierType.FEDEX;
                                                break;
                                            case "ontrac":
                                                shipLineStatus.trackingInfo.carrierName.Item = carrierType.OnTrac;
                                                break;
                                            case "ups":
                                                shipLineStatus.trackingInfo.carrierName.Item = carrierType.UPS;
                                                break;
                                            case "usps":
                                                shipLineStatus.trackingInfo.carrierName.Item = carrierType.USPS;
                                                break;
                                            case "other":
                                                shipLineStatus.trackingInfo.carrierName.Item = vVendorCarrierDescription;
                                                break;
                                            default:
                                                throw new Exception("Unable to find marktplace carrier");
                                        }

                                        // Each shipping line carries exactly one status entry.
                                        newShippingLine.orderLineStatuses = new shipLineStatusType[] { shipLineStatus };

                                        shippingLines.Add(newShippingLine);
                                    }
                                    catch (Exception exc)
                                    {
                                        // Only this line is skipped, so the request may confirm
                                        // fewer lines than were matched.
                                        AddError("An error occured attempting to create shipping for Walmart Order Id " + walmartOrder.InternalOrderId.ToString() + " and Line No " + walmartOrderLine.LineNumber.ToString() + ": " + exc.ToString() + Environment.NewLine);
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                AddError("An error occurred attempting to create shipping for Walmart Order Id " + walmartOrder.InternalOrderId.ToString() + " and VendorOrderPackageId " + vendorOrderPackageItem.VendorOrderPackageId.ToString() + ": " + exc.ToString() + Environment.NewLine);
                            }
                        }
                    }
                    else
                    {
                        // A quantity mismatch is only reported as status and not recorded as an
                        // error, so it triggers no email.
                        int MpOrderTotal = 0;
                        ReportStatus(MpOrderTotal, "Internal Order Id " + walmartOrder.InternalOrderId.ToString() + " MPN " + walmartOrderItem.MfgPartNo + " Qty Ordered " + walmartOrderItem.QtyOrdered.ToString() + " <> Qty Shipped " + QtyShipped.ToString());
                    }
                }

                // All lines built for the order go in one request; if none were built, nothing is
                // validated or sent.
                if (shippingLines.Any())
                {
                    string newErrorMessage = null;
                    var ValidationErrors = new List<string>();
                    orderShipmentRequest.orderLines = shippingLines.ToArray();
                    var shippingMessage = SerializationUtil.XmlSerialize<orderShipment>(orderShipmentRequest);

                    string ValidationErrorMessage = null;
                    // The XML is checked against the schema named by the request type before any
                    // network call. On failure, the validator's message is recorded and nothing is
                    // sent.
                    if (_WalmartXmlValidator.ValidateXML(shippingMessage, orderShipmentRequest.GetType().Name, ref ValidationErrorMessage, null))
                    {
                        if (_IsTestMode)
                        {
                            ReportStatus(0, "TEST MODE - passed validation but will not submit shipment details");
                            // Returning inside the try still runs the finally block below.
                            return;
                        }
                        else
                        {
                            // The service reports problems through newErrorMessage rather than by
                            // throwing.
                            _WalmartWebServiceClient.SubmitShipping(walmartOrder.PurchaseOrderId, shippingMessage, ref newErrorMessage);
                            if (!String.IsNullOrEmpty(newErrorMessage)) AddError("An error occurred submitting shipment for WalmartOrderId " + walmartOrder.WalmartOrderId.ToString() + ": " + newErrorMessage + Environment.NewLine);
                        }
                    }
                    else
                    {
                        AddError("A shipment validation error occured for WalmartOrderId " + walmartOrder.WalmartOrderId.ToString() + ": " + ValidationErrorMessage + Environment.NewLine);
                    }
                }
            }
            catch (Exception exc)
            {
                // GetBaseException reports the innermost cause of the failure.
                AddError("An error occurred while processing tracking for WalmartOrderId " + walmartOrder.WalmartOrderId.ToString() + ": " + exc.GetBaseException().ToString() + Environment.NewLine);
            }
            finally
            {
                orderShipmentRequest = null;
                shippingLines = null;
            }
        }

        /// <summary>
        /// Returns null on failure and marks the task Failed, which in DoWork stops
        /// TaskLastRunFileDate from advancing.
        /// </summary>
        private List<WalmartOrder> FetchUnshippedOrdersWithTrackingInfo()
        {
            ReportStatus(0, "Getting Unshipped Walmart Orders with Tracking");

            List<WalmartOrder> retVal = null;

            try
            {
                using (var WalmartOrderRepo = new VaultDataLayer.Repositories.WalmartOrderRepository())
                {
                    // ToList runs the query before the repository is disposed.
                    retVal = WalmartOrderRepo.AllUnshippedWithTracking().ToList();
                }
            }
            catch (Exception exc)
            {
                AddError("An error occured while retrieving All Unshipped Orders With Tracking.<br />Error: " + exc.Message);
                TaskStatus = BLL.TaskStatusEnum.Failed;
            }

            return retVal;
        }

        /// <summary>
        /// Settings are read on every run, so a changed configuration takes effect the next time
        /// DoWork runs.
        /// </summary>
        private void PopulateProperties()
        {
            WalmartPrivateKey = Properties.Settings.Default.WalmartPrivateKey;
            WalmartApiHost = Properties.Settings.Default.WalmartApiUrl;
            WalmartConsumerChannelType = Properties.Settings.Default.WalmartConsumerChannelType;
            WalmartConsumerId = Properties.Settings.Default.WalmartConsumerId;
        }

        #endregion
    }
}
