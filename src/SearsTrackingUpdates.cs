/*
 * Collects unshipped marketplace orders that already carry tracking data, turns each qualifying
 * order into an ASN shipment record, and submits all of them as one shipment feed through the
 * Sears web service client. DoWork drives a run: it fetches orders through
 * FetchUnshippedOrdersWithTrackingInfo, passes them to CreateSearsTrackingRecords, then emails any
 * accumulated TaskErrors and settles the task status and run dates. CreateSearsTrackingRecords
 * checks quantities, maps the vendor carrier to a marketplace carrier and service, sends the feed,
 * logs the returned document id and saves a local XML copy through CreateXmlSavedFile. The
 * marketplace id resolved in PopulateProperties and CurrentTaskRunDate set at the start of DoWork
 * are shared by the later steps, so DoWork must set the date before the other methods read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultDbModel;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.IntegrationLibrary.Sears;
using Calvino.IntegrationLibrary.Sears.SearsAsn;

namespace SyteFen
{
    /// <summary>
    /// Worker built on BaseWorker, whose inherited TaskErrors, TaskStatus, TaskParams, AddError and
    /// ReportStatus carry all error and progress state for a run; errors are collected rather than
    /// thrown so one run can report many problems at once.
    /// </summary>
    public class SearsTrackingUpdates : BaseWorker
    {
        #region private members
        /// <summary>
        /// One timestamp per run, reused for the last-run dates, the feed log entry and the saved
        /// file name so they all agree.
        /// </summary>
        DateTime CurrentTaskRunDate;
        private bool ExportFileHasData;
        private FileExport fileExport = null;
        private string exportFilePath = null;
        /// <summary>
        /// Filled by PopulateProperties from the marketplace row named SEARS; stays 0 if that
        /// lookup throws, and the carrier lookup then runs with 0.
        /// </summary>
        int _marketplaceId = 0;
        #endregion

        #region constructors
        /// <summary>
        /// Resolves the export path and marketplace id once, at construction, before any DoWork
        /// call.
        /// </summary>
        public SearsTrackingUpdates()
        {
            PopulateProperties();
        }

        public SearsTrackingUpdates(int exportTaskId, string exportDescription, bool zeroQty)
        {
            PopulateProperties();
        }

        #endregion

        #region methods
        public override void DoWork()
        {
            List<SearsOrder> UnshippedSearsOrdersWithTracking = new List<SearsOrder>();
            List<string> addresses = new List<string>();
            try
            {
                // Per-run fields are reset here because the same instance can run DoWork more than
                // once.
                ExportFileHasData = false;
                CurrentTaskRunDate = DateTime.Now;
                ReportStatus(0, "Processing " + TaskName);
                
                UnshippedSearsOrdersWithTracking = this.FetchUnshippedOrdersWithTrackingInfo();
                
                // The list is null when fetching failed, in which case the error and Failed status
                // are already recorded, and empty when nothing qualifies; both skip record
                // creation.
                if (UnshippedSearsOrdersWithTracking != null && UnshippedSearsOrdersWithTracking.Any())
                {
                    CreateSearsTrackingRecords(UnshippedSearsOrdersWithTracking);
                }

            }
            catch (Exception ex)
            {
                // Recorded instead of rethrown so the finally block still reports errors and
                // updates the run dates.
                this.AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                // Every error collected during the run, from any method, is sent as one HTML list
                // in a single email.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("Errors while performing " + this.TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string err in TaskErrors)
                    {
                        sb.Append("<li>" + err + "</li>");
                    }
                    sb.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, sb.ToString());
                    // Status is only raised from Unkown, so a Failed or CompletedWithErrors status
                    // set earlier in the run is kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }
                // A Failed run leaves TaskLastRunFileDate where it was, while TaskLastRunDate
                // below advances on every run.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }
                TaskLastRunDate = CurrentTaskRunDate;
                fileExport = null;
                UnshippedSearsOrdersWithTracking = null;
            }
        }

        /// <summary>
        /// Builds one shipment per order that passes every check, then sends all shipments in one
        /// feed; an order that fails a check is reported and left out, without stopping the
        /// remaining orders.
        /// </summary>
        private void CreateSearsTrackingRecords(List<SearsOrder> searsOrders)
        {
            this.ReportStatus(0, "Creating Sears Tracking Records for " + searsOrders.Count().ToString() + " orders");

            List<shipmenttype> shipments = new List<shipmenttype>();
            List<string> addresses = new List<string>();
            try
            {
                int i = 0;
                foreach (SearsOrder so in searsOrders)
                {
                    
                    i++;
                    // Progress is reported every fifth order; with 12 orders, messages appear
                    // after orders 5 and 10.
                    if (i % 5 == 0)
                    {
                        this.ReportStatus(0, i.ToString() + " Orders processed");
                    }

                    // Per-order try, so an exception from one order (for example a null QtyShipped
                    // or ShipDate) is recorded against that SearsOrderId and the loop continues.
                    try
                    {
                        // Flattens packages from every vendor order of the order, so several
                        // vendor orders or packages all end up in this one list.
                        List<VendorOrderPackage> sowithTracking = so.Order.VendorOrders.SelectMany(vo => vo.VendorOrderPackages).ToList();


                        // Sears Qty Check
                        List<VendorOrderPackageItem> trackedItems = new List<VendorOrderPackageItem>();
                        // Only package items whose part number matches some order line, compared
                        // case-insensitively, count toward the shipped quantity.
                        foreach (VendorOrderPackageItem item in sowithTracking.SelectMany(p=>p.VendorOrderPackageItems).ToList())
                        {
                            if (so.SearsOrderLines.Where(l => l.MfgPartNo.ToUpper() == item.MfgPartNo.ToUpper()).Any())
                            {
                                trackedItems.Add(item);
                            }
                        }

                        int orderQty = so.SearsOrderLines.Sum(l=>l.OrderQty);
                        // Example: order lines with quantities 2 and 1 give orderQty 3; a single
                        // matched item with QtyShipped 2 gives shipQty 2, so the order is reported
                        // as a mismatch.
                        int shipQty = trackedItems.Sum(pkgItem=>pkgItem.QtyShipped.Value);

                        if (orderQty != shipQty)
                        {
                            // A zero shipped quantity is only a status message, so it does not add
                            // to TaskErrors; any other mismatch is an error.
                            if (shipQty == 0)
                            {
                                ReportStatus(0, "SearsOrderId " + so.SearsOrderId.ToString() + ": Qty Ordered Items (" + orderQty.ToString() + ") <> Qty Shipped Items (" + shipQty.ToString() + ")");
                            }
                            else
                            {
                                AddError("SearsOrderId " + so.SearsOrderId.ToString() + ": Qty Ordered Items (" + orderQty.ToString() + ") <> Qty Shipped Items (" + shipQty.ToString() + ")");
                            }
                        }
                        else if (sowithTracking.Count() == 1)
                        {

                            // Reached only when quantities match and there is exactly one package,
                            // which SingleOrDefault returns.
                            VaultDbModel.VendorOrderPackage vendorOrderPackage = sowithTracking.SingleOrDefault();
                            if (!string.IsNullOrEmpty(vendorOrderPackage.TrackingNo))
                            {

                                List<spGetMarketplaceCarrierByVendorCode_Result> MarketplaceCarriers = null;

                                using (MarketplaceRepository mpRepo = new MarketplaceRepository())
                                {
                                    // Translates the vendor's carrier code into the marketplace's
                                    // carrier code and service for this marketplace id.
                                    MarketplaceCarriers = mpRepo.FindMarketplaceCarriersByVendorCarrier(_marketplaceId, vendorOrderPackage.VendorOrder.VendorId, vendorOrderPackage.CarrierCode);
                                }

                                if (MarketplaceCarriers != null && MarketplaceCarriers.Any())
                                {
                                    // Exactly one mapping is required; none or several is reported
                                    // as an error and the order is skipped.
                                    if (MarketplaceCarriers.Count() == 1)
                                    {
                                        shipmenttype shipment = new shipmenttype();

                                        
                                        shipment.header = new headertype();
                                        // The ASN number is taken from the internal order id, and
                                        // the PO fields are copied from the marketplace order.
                                        shipment.header.asnnumber = so.InternalOrderId.ToString();
                                        shipment.header.ponumber = so.PoNo;
                                        shipment.header.podate = so.PoOrderDate;
                                        shipment.header.potime = so.PoOrderTime;

                                        detailtype shipmentDetail = new detailtype();
                                        shipmentDetail.trackingnumber = vendorOrderPackage.TrackingNo;
                                        // A null ShipDate throws here and is caught by the
                                        // per-order handler.
                                        shipmentDetail.shipdate = vendorOrderPackage.ShipDate.Value;

                                        // Carrier codes other than FDE, UPS and USPS all map to
                                        // Other.
                                        switch (MarketplaceCarriers.FirstOrDefault().MarketplaceCarrierCode)
                                        {
                                            case "FDE":
                                                shipmentDetail.shippingcarrier = carriertype.FedEx;
                                                break;
                                            case "UPS":
                                                shipmentDetail.shippingcarrier = carriertype.UPS;
                                                break;
                                            case "USPS":
                                                shipmentDetail.shippingcarrier = carriertype.USPS;
                                                break;
                                            default:
                                                shipmentDetail.shippingcarrier = carriertype.Other;
                                                break;
                                        }

                                        // The service is upper-cased before matching, so "Next Day
                                        // Saver" becomes NEXT DAY SAVER and maps to Express; any
                                        // unlisted service maps to Standard.
                                        switch (MarketplaceCarriers.FirstOrDefault().MarketplaceCarrierService.ToUpper())
                                        {
                                            case "EXPEDITED":
                                                shipmentDetail.shippingmethod = methodtype.Expedition;
                                                break;
                                            case "NEXT DAY":
                                            case "NEXT DAY SAVER":
                                            case "SECOND DAY":
                                                shipmentDetail.shippingmethod = methodtype.Express;
                                                break;
                                            default:
                                                shipmentDetail.shippingmethod = methodtype.Standard;
                                                break;
                                        }

                                        List<packagetype> spackage = new List<packagetype>();

                                        foreach (VendorOrderPackageItem vendorItem in vendorOrderPackage.VendorOrderPackageItems)
                                        {
                                            // SingleOrDefault throws if two order lines share a
                                            // part number, which the per-order handler records;
                                            // items with no matching line are left out.
                                            SearsOrderLine sol = so.SearsOrderLines.Where(l => l.MfgPartNo.ToUpper() == vendorItem.MfgPartNo.ToUpper()).SingleOrDefault();

                                            if (sol != null)
                                            {
                                                packagetype package = new packagetype();

                                                package.itemid = sol.ItemId;
                                                package.linenumber = sol.LineNo;
                                                package.quantity = vendorItem.QtyShipped.ToString();

                                                spackage.Add(package);
                                            }
                                        }

                                        // A shipment is added only when at least one package item
                                        // matched an order line; otherwise the order is dropped
                                        // without an error.
                                        if (spackage.Any())
                                        {
                                            shipmentDetail.packagedetail = spackage.ToArray();

                                            shipment.detail = new detailtype[] { shipmentDetail};

                                            // add to collection
                                            shipments.Add(shipment);
                                        }
                                    }
                                    else
                                    {
                                        AddError("More than one Marketplace Carrier found for VendorId " +
                                            vendorOrderPackage.VendorOrder.VendorId.ToString() + " and CarrierCode " +
                                            vendorOrderPackage.CarrierCode);
                                    }
                                    
                                }
                                else
                                {
                                    AddError("Unable to find a Marketplace Carrier for VendorId " + 
                                        vendorOrderPackage.VendorOrder.VendorId.ToString() + " and CarrierCode " + 
                                        vendorOrderPackage.CarrierCode);
                                }
                            }
                            else
                            {
                                AddError("Tracking Number is null for package " +
                                    vendorOrderPackage.VendorOrderPackageId.ToString() + " for InternalOrderId " +
                                    so.InternalOrderId.Value.ToString());
                            }
                        }
                        else
                        {
                            // Orders split across several packages are not sent automatically and
                            // are reported instead.
                            AddError("More than 1 VendorOrderPackage - please run manually");
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to create " +
                            "Sears Tracking Records for Order Id " + so.SearsOrderId.ToString() + 
                            ".<br />Error: " + ex.Message);
                    }
                
                    
                }

                // All collected shipments go into one feed and one web service call.
                if (shipments.Any())
                {
                    try
                    {
                        SearsWebServiceClient swsc = new SearsWebServiceClient();
                        shipmentfeed sf = new shipmentfeed();
                        sf.shipment = shipments.ToArray();

                        this.ReportStatus(0, "Sending Shipment Feed for " + shipments.Count().ToString() + " shipments");

                        string feedString = Calvino.EnterpriseLibrary.SerializationUtil.XmlSerialize<shipmentfeed>(sf);
                        // The namespace is added by replacing the root tag text, which only takes
                        // effect when the serializer writes the root element as a bare
                        // <shipment-feed>.
                        feedString = feedString.Replace("<shipment-feed>", "<shipment-feed xmlns=\"http://seller.marketplace.sears.com/oms/v5\">");

                        string error = null;
                        string warning = null;

                        // The call returns the document id and passes back any error and warning
                        // text through the out parameters.
                        string docid = swsc.SendAsnFeed(feedString, out error, out warning);

                        if (!string.IsNullOrEmpty(warning))
                        {
                            ReportStatus(0, "Content: " + warning);
                        }
                        if (! string.IsNullOrEmpty(error))
                        {
                            this.AddError("An error occured sending ASN Feed: " + error);
                        }
                        // A document id means the feed was accepted for processing; it is logged
                        // as a submitted Asn feed under this run's date.
                        if (!String.IsNullOrEmpty(docid))
                        {
                            this.ReportStatus(0, "AsnFeed DocumentId: " + docid);

                            try
                            {
                                using (SearsFeedRepository feedRepo = new SearsFeedRepository())
                                {
                                    feedRepo.LogSearsFeed("Asn", docid, "Submitted", CurrentTaskRunDate, General.ProcessorUserId);
                                }
                            }
                            catch (Exception ex)
                            {
                                this.AddError("An error occured logging Sears Feed: " + ex.Message +
                                    " --- BASE EXCEPTION: " + ex.Message);
                            }
                        }
                        else
                        {
                            // Without a document id the run is marked Failed, which keeps
                            // TaskLastRunFileDate from advancing in DoWork.
                            this.AddError("DocumentId Is Null");
                            TaskStatus = TaskStatusEnum.Failed;
                        }

                        // The feed is saved locally whether or not a document id came back, as
                        // long as the send call did not throw.
                        CreateXmlSavedFile(feedString, "AsnFeed");

                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured attempting to send Tracking Feed: " +
                            ex.Message + "  --- BaseException: " + ex.GetBaseException().ToString());
                        // Any exception while serializing or sending marks the whole run Failed.
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }
                else
                {
                    ReportStatus(0, "No shipments to send");
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while Creating Sears Tracking Records.<br />Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the XML under the ExportFilePath task parameter as feedName_yyyyMMdd_HHmmss.xml
        /// using the run date, for example AsnFeed_ followed by the run's date and time; on failure
        /// it records an error, sets TaskStatus to CompletedWithErrors and returns false.
        /// </summary>
        public bool CreateXmlSavedFile(string xmlString, string feedName)
        {

            bool Success = false;

            string exportFileName = string.Format("{0}_{1:yyyyMMdd_HHmmss}", feedName, this.CurrentTaskRunDate);
            // A local FileExport, separate from the field of the same name, is created for each
            // save.
            FileExport fileExport = new FileExport(this.TaskName, this.CurrentTaskRunDate,
                TaskParams.GetDictionaryValueByKey("ExportFilePath"),
                exportFileName,
                ".xml");
            try
            {
                Success = fileExport.CreateFile(xmlString);
                if (!(Success))
                {
                    this.AddError("An error occured attempting to save local XML file " + fileExport.ExportFilePathAndName);
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
            }
            catch (Exception)
            {
                this.AddError("An error occured attempting to save local XML file " + fileExport.ExportFilePathAndName);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return Success;
        }


        /// <summary>
        /// Returns the repository's unshipped orders with tracking as a list, or null after
        /// recording an error and setting Failed when the query throws.
        /// </summary>
        private List<SearsOrder> FetchUnshippedOrdersWithTrackingInfo()
        {
            this.ReportStatus(0, "Getting Unshipped Sears Orders with Tracking");
            List<SearsOrder> retVal = null;
            try
            {
                using (SearsOrderRepository orderRepo = new SearsOrderRepository())
                {
                    retVal = orderRepo.AllUnshippedWithTracking().ToList();
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while retrieving All Unshipped With Tracking Orders.<br />Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
            return retVal;
        }

        /// <summary>
        /// Reads the export path from TaskParams and looks up the marketplace whose name
        /// upper-cases to SEARS. Exceptions are swallowed, so a missing row or parameter leaves the
        /// defaults in place.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                // Set before the marketplace lookup, so the path is kept even when that lookup
                // throws.
                exportFilePath = TaskParams.FirstOrDefault(p => p.Key.Equals("ExportFilePath")).Value;
                using (MarketplaceRepository mpRepo = new MarketplaceRepository())
                {
                    // SingleOrDefault throws when more than one row matches, and a missing row
                    // makes MarketplaceId throw; either way _marketplaceId stays 0.
                    _marketplaceId = mpRepo.All.Where(m => m.Name.ToUpper() == "SEARS").SingleOrDefault().MarketplaceId;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
