/*
 * Finds unshipped marketplace orders that already have tracking data in the local database and
 * passes that tracking on to ChannelAdvisor. It does this either through direct fulfillment
 * updates over the FulfillmentService SOAP client, or as rows in a tab-delimited file that is
 * uploaded over FTP. DoWork drives the run: it reads the task parameters, fetches the orders,
 * creates the FileExport and its header row, and processes every order. It then uploads and
 * archives the file, or deletes it if no data row was written. Orders with one package are updated
 * through the API immediately, while orders with several packages become file rows. Every problem
 * is collected through AddError and emailed as one HTML list when the run ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using SyteFen.BLL;
using VaultDataLayer.Repositories;
using VaultDbModel;
using System.Linq;
using Calvino.EnterpriseLibrary;
using System.Text;
using System.IO;
using Calvino.IntegrationLibrary.ChannelAdvisorApi.FulfillmentService;
using ResultStatus = Calvino.IntegrationLibrary.ChannelAdvisorApi.FulfillmentService.ResultStatus;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.IntegrationLibrary.ChannelAdvisor;

namespace SyteFen
{
    /// <summary>
    /// Worker whose only public entry point is DoWork; progress and results flow out through the
    /// inherited ReportStatus, AddError, TaskErrors, TaskStatus and last-run members.
    /// </summary>
    public class ChannelAdvisorTrackingUpdates : BaseWorker
    {
        /// <summary>
        /// Captured once at the start of DoWork and reused for the export file name,
        /// TaskLastRunFileDate and TaskLastRunDate, so all three carry the same instant.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// These credentials and the account id are filled by PopulateProperties and sent with
        /// every FulfillmentService call, so PopulateProperties must run before any order is
        /// processed.
        /// </summary>
        private string developerKey;
        private string developerPassword;
        private string accountId;
        /// <summary>
        /// Set to true only after a data row is written successfully; DoWork uses it to choose
        /// between uploading the file and deleting it.
        /// </summary>
        private bool ExportFileHasData = false;

        /// <summary>
        /// Created only when there are orders to process, and set back to null at the end of every
        /// run; the finally block checks it for null before reading the file name.
        /// </summary>
        private FileExport fileExport;
        /// <summary>
        /// Local directory for the export file, taken from the "ExportFilePath" task parameter.
        /// </summary>
        private string exportFilePath ;

        public ChannelAdvisorTrackingUpdates()
        {
        }

        public ChannelAdvisorTrackingUpdates(int exportTaskId, string exportDescription, bool zeroQty)
        {

        }

        /// <summary>
        /// Runs one pass. Fetch orders, build the file and header, process the orders, then upload
        /// and archive or delete the file. The finally block always emails the collected errors and
        /// settles the task status and run dates.
        /// </summary>
        public override void DoWork()
        {
            List<VaultDbModel.ChannelAdvisorOrder> unshippedWithTrackingInfo = new List<VaultDbModel.ChannelAdvisorOrder>();
            List<string> updatedOrderMessages = new List<string>();

            try
            {
                // Must come first, because the credentials and export path it sets are read by
                // every later step.
                PopulateProperties();
                
                // Reset here so that a true value left by an earlier DoWork call on the same
                // instance cannot cause an upload of a file with no rows.
                this.ExportFileHasData = false;

                this.CurrentTaskRunDate = DateTime.Now;

                this.ReportStatus(0,"Processing " + this.TaskName);
                // Returns null when the repository call throws, and in that case the task is
                // already marked Failed, hence the null check below.
                unshippedWithTrackingInfo = FetchUnshippedOrdersWithTrackingInfo();

                // Both a null list and an empty list lead to the "No tracking updates" status, and
                // no file is created.
                if (unshippedWithTrackingInfo != null && unshippedWithTrackingInfo.Any())
                {
                    // The file name is built from the task name, the run date and the fixed base
                    // name and extension. FTP host and login come from app settings, and the
                    // remote folder is "/Orders/".
                    this.fileExport = new FileExport(this.TaskName, this.CurrentTaskRunDate, this.exportFilePath, "TrackingNumbers_ChannelAdvisorTracking" , ".txt");
                    this.fileExport.FtpUrl = System.Configuration.ConfigurationManager.AppSettings["ChannelAdvisorFtpUrl"];
                    this.fileExport.FtpUserId = System.Configuration.ConfigurationManager.AppSettings["ChannelAdvisorFtpUserId"];
                    this.fileExport.FtpPassword = System.Configuration.ConfigurationManager.AppSettings["ChannelAdvisorFtpPassword"];
                    this.fileExport.FtpFilePath = "/Orders/";

                    // Writes the header row. A failure is recorded only through AddError, and
                    // processing still continues.
                    CreateExportFile();

                    // Single-package orders are sent straight to the API here, and multi-package
                    // orders append rows to the open export file.
                    CreateChannelAdvisorTrackingRecords(unshippedWithTrackingInfo);

                    // A file holding only the header is never uploaded; it is deleted locally
                    // instead.
                    if (this.ExportFileHasData)
                    {
                        ReportStatus(0,"Writing file to FTP Server");
                        // The file is archived only after the FTP write succeeds, so a failed
                        // upload leaves it in place.
                        if (this.fileExport.WriteFileToFtpServer())
                        {
                            ReportStatus(0, "Archiving file");
                            if (!this.fileExport.ArchiveFile())
                            {
                                this.AddError("Failed to archive file " + this.fileExport.ExportFileNameAndExtension);
                            }
                        }
                        else
                        {
                            this.AddError("Failed to Write File to Server: " + this.fileExport.WriteFileToFtpServerError);
                        }
                    }
                    else
                    {
                        this.fileExport.DeleteFile();
                    }
                }
                else
                {
                    this.ReportStatus(0, "No tracking updates to process");
                }

               
            }
            catch (Exception e)
            {
                // The message holds an HTML break because all errors are later joined into an HTML
                // email body.
                this.AddError("An error occured while DoWork.<br />Error: " + e.Message);
            }
            finally
            {
                // Runs even after an exception, so the error email and the status updates happen
                // on every run.
                if (this.TaskErrors.Any())
                {
                    StringBuilder taskErrors = new StringBuilder();
                    taskErrors.Append("Errors while performing " + this.TaskName + "<br />");
                    taskErrors.Append("<ul>");
                    foreach (string err in this.TaskErrors)
                    {
                        taskErrors.Append("<li>" + err + "</li>");
                    }
                    taskErrors.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, taskErrors.ToString());

                    // Status is only raised from Unkown, so a Failed status set during the fetch
                    // stays Failed.
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                        this.TaskStatus = TaskStatusEnum.Completed;
                }

                // On a Failed run the file date and file name keep their earlier values, while
                // TaskLastRunDate below still moves forward.
                if (this.TaskStatus != TaskStatusEnum.Failed)
                {
                    this.TaskLastRunFileDate = this.CurrentTaskRunDate;
                    if (fileExport != null)
                        this.LastFileName = fileExport.ExportFileNameAndExtension;
                }


                this.TaskLastRunDate = this.CurrentTaskRunDate;

                this.fileExport = null;
                unshippedWithTrackingInfo = null;
            }
        }

        private void GetOrderFulfillments()
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                FulfillmentService fulfillmentService = new FulfillmentService();
                fulfillmentService.APICredentialsValue = new APICredentials();
                fulfillmentService.APICredentialsValue.DeveloperKey = this.developerKey;
                fulfillmentService.APICredentialsValue.Password = this.developerPassword;

                Int32[] o = { 111198, 104694 };

                APIResultOfArrayOfOrderFulfillmentResponse result = fulfillmentService.GetOrderFulfillmentDetailList(accountId, o, null);

                if (result != null)
                {
                    if (result.Status == ResultStatus.Error)
                    {
                        throw new Exception(result.Message);
                    }

                    foreach (OrderFulfillmentResponse r in result.ResultData)
                    {
                        try
                        {
                            Int32 orderId = r.OrderID;
                            string xml = SerializationUtil.XmlSerialize<FulfillmentDetailResponse[]>(r.FulfillmentList);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the credentials, the account id and the export path out of TaskParams. Any
        /// exception is discarded, so fields that were not reached keep their earlier values.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                this.developerKey = StringUtil.GetDictionaryValueByKey(this.TaskParams, "DeveloperKey");
                this.developerPassword = StringUtil.GetDictionaryValueByKey(this.TaskParams, "Password");
                this.accountId = StringUtil.GetDictionaryValueByKey(this.TaskParams, "AccountId");
                // A missing "ExportFilePath" key gives null through FirstOrDefault rather than
                // throwing.
                this.exportFilePath = (from p in this.TaskParams where p.Key.Equals("ExportFilePath") select p.Value).FirstOrDefault();
            }
            catch (Exception)
            {
            }
        }

        private void UpdateTracking(ChannelAdvisorOrder order, ref List<string> errors)
        {
            List<string> fulfillmentErrors = new List<string>();

            try
            {
                List<VendorOrderPackage> packages = (from vo in order.Order.VendorOrders from p in vo.VendorOrderPackages select p).ToList();

                foreach (VendorOrderPackage p in packages)
                {
                    var totalShippedByMfgPartNo = from pi in p.VendorOrderPackageItems
                     group pi by new { pi.MfgPartNo } into g
                     select new { MfgPartNo = g.Key.MfgPartNo, TotalShipped = g.Sum(pi => pi.QtyShipped) };

                    foreach (var a in totalShippedByMfgPartNo.ToList())
                    {
                        
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles each order in turn, and each order has its own try/catch so one bad order does
        /// not stop the rest. It returns false only if something outside those handlers throws.
        /// Single-package orders get API fulfillment updates, and multi-package orders get export
        /// file rows.
        /// </summary>
        private bool CreateChannelAdvisorTrackingRecords(List<ChannelAdvisorOrder> channelAdvisorOrders)
        {
            int intOrderCntr = 0;

            // The first argument to ReportStatus is always the counter's starting value of 0 here.
            this.ReportStatus(intOrderCntr, "Creating ChannelAdvisor Tracking Records for " + channelAdvisorOrders.Count().ToString() + " orders");

            // ServicePointManager.SecurityProtocol is process-wide, so this TLS 1.0–1.2 setting
            // applies to every later HTTPS connection in the process, not just these calls.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            List<string> fulfillmentErrors = new List<string>();

            // One client with the task's developer credentials is reused for every order in the
            // batch.
            FulfillmentService fulfillmentService = new FulfillmentService();
            fulfillmentService.APICredentialsValue = new APICredentials();
            fulfillmentService.APICredentialsValue.DeveloperKey = this.developerKey;
            fulfillmentService.APICredentialsValue.Password = this.developerPassword;

            try
            {
                Int32 orderCntr = 0;

                // Sorting by ChannelAdvisorOrderId gives a repeatable processing order across
                // runs.
                foreach (ChannelAdvisorOrder channelAdvisorOrder in channelAdvisorOrders.OrderBy(o => o.ChannelAdvisorOrderId))
                {
                    orderCntr+=1;
                    // Reports progress after the 5th, 10th, 15th order and so on.
                    if (orderCntr % 5 == 0) ReportStatus(intOrderCntr, orderCntr.ToString() + " Orders processed");

                    // Only these exact, case-sensitive shipping class strings are handled. Any
                    // other class, including null, is reported as a status message, not as an
                    // error.
                    if (channelAdvisorOrder.ShippingClass ==  "Ground" 
                        || channelAdvisorOrder.ShippingClass == "Standard" 
                        || channelAdvisorOrder.ShippingClass == "Standard Service"
                        || channelAdvisorOrder.ShippingClass == "Value"
                        || channelAdvisorOrder.ShippingClass == "USPSGround")
                    {
                        try
                        {
                            // Flattens the packages of every vendor order on the linked order into
                            // one list. The list is reused below for the single-package versus
                            // multi-package decision.
                            List<VendorOrderPackage> packages = (from vo in channelAdvisorOrder.Order.VendorOrders from p in vo.VendorOrderPackages select p).ToList();

                            List<VendorOrderPackageItem> packageItems = new List<VendorOrderPackageItem>();
                            // Keeps only package items whose MfgPartNo matches an order line once
                            // both sides are stripped of non-alphanumerics and uppercased; for
                            // example "ab-12" matches "AB12". Items with an empty MfgPartNo are
                            // never kept.
                            foreach (var p in packages.ToList().SelectMany(x => x.VendorOrderPackageItems))
                            {
                                if (channelAdvisorOrder.ChannelAdvisorOrderLines.Where(x => !string.IsNullOrEmpty(p.MfgPartNo) && x.MfgPartNo.StripNonAlphaNumericCharacters().ToUpper() == p.MfgPartNo.StripNonAlphaNumericCharacters().ToUpper()).Any())
                                {
                                    packageItems.Add(p);
                                }
                            }

                            // Quantity.Value and QtyShipped.Value throw on null, and that
                            // exception is caught by the per-order handler below and recorded as
                            // an error.
                            int orderQty = channelAdvisorOrder.ChannelAdvisorOrderLines.Sum(l => l.Quantity.Value);
                            int shippedQty = packageItems.Sum(i => i.QtyShipped.Value);

                            // Nothing shipped yet (for example 3 ordered, 0 shipped) is only a
                            // status message, while a partial shipment (3 ordered, 2 shipped) is
                            // an error. In both cases the order is skipped.
                            if (orderQty != shippedQty)
                            {
                                if (shippedQty == 0)
                                {
                                    this.ReportStatus(0, "ChannelAdvisorOrderId " + channelAdvisorOrder.ChannelAdvisorOrderId.ToString() + ": Qty Ordered Items (" + orderQty.ToString() + ") <> Qty Shipped Items (" + shippedQty.ToString() + ")");
                                 }
                                else
                                {
                                    this.AddError("ChannelAdvisorOrderId " + channelAdvisorOrder.ChannelAdvisorOrderId.ToString() + ": Qty Ordered Items (" + orderQty.ToString() + ") <> Qty Shipped Items (" + shippedQty.ToString() + ")");
                                }
                                continue;
                            }


                            // Create Fulfillment
                            int[] orderId = new int[] { Convert.ToInt32(channelAdvisorOrder.ChannelAdvisorOrderId) };
                            // Reads the order's current fulfillments. An Error status is rethrown
                            // and lands in the per-order catch, which records it.
                            APIResultOfArrayOfOrderFulfillmentResponse fulfillmentResult = fulfillmentService.GetOrderFulfillmentDetailList(accountId, orderId, null);

                            if (fulfillmentResult != null)
                            {
                                if (fulfillmentResult.Status == ResultStatus.Error)
                                {
                                    throw new Exception(fulfillmentResult.Message);
                                }
                                else
                                {
                                    foreach (OrderFulfillmentResponse ofr in fulfillmentResult.ResultData)
                                    {
                                        try
                                        {
                                            int x = ofr.OrderID;
                                            string xml = SerializationUtil.XmlSerialize<FulfillmentDetailResponse[]>(ofr.FulfillmentList);

                                            // If any fulfillment already carries a tracking
                                            // number, nothing is sent for this order; the break
                                            // leaves the remaining responses unprocessed.
                                            if (ofr.FulfillmentList.Where(l => l.TrackingNumber != null && !String.IsNullOrEmpty(l.TrackingNumber)).Count() > 0)
                                            {
                                                this.AddError("ChannleAdvisorOrderId " + x.ToString() + " has tracking in system for some items.  Please verify and update any addition items manually.");
                                                break;
                                            }

                                            // With exactly one package, every fulfillment on the
                                            // order gets that package's tracking number through a
                                            // direct API update, and no file row is written.
                                            if (packages.Count() == 1)
                                            {
                                                VendorOrderPackage package = packages.SingleOrDefault();

                                                foreach (FulfillmentDetailResponse fdr in ofr.FulfillmentList)
                                                {
                                                    FulfillmentUpdateSubmit fulfillmentUpdate = new FulfillmentUpdateSubmit();

                                                    fulfillmentUpdate.FulfillmentID = fdr.FulfillmentID;
                                                    fulfillmentUpdate.FulfillmentType = "Ship";
                                                    fulfillmentUpdate.FulfillmentStatus = "Complete";

                                                    // Maps the package's carrier description to an API
                                                    // carrier code. This mapping differs from
                                                    // GetCarrierCode: here the ONTRAC and CEVA matches
                                                    // get their own codes. A null CarrierDescription
                                                    // throws, and the per-response catch records it.
                                                    if (package.CarrierDescription.ToUpper().Contains("FEDEX") || package.CarrierDescription.ToUpper().Contains("FEDX") || package.CarrierDescription.Contains("FX GRD") || package.CarrierDescription.ToUpper().Contains("FDX"))
                                                    {
                                                        fulfillmentUpdate.CarrierCode = "FedEx";
                                                    }
                                                    else if (package.CarrierDescription.ToUpper().Contains("UPS") || (package.CarrierCode ?? "").ToUpper() == "UPSG" || (package.CarrierCode ?? "").ToUpper() == "UPSN" || package.CarrierDescription.ToUpper().Contains("UNITED PARCEL SERVICE") || package.CarrierDescription.ToUpper().Contains("USA EXPRESS"))
                                                    {
                                                        fulfillmentUpdate.CarrierCode = "UPS";
                                                    }
                                                    else if (package.CarrierDescription.ToUpper().Contains("USPS") || package.CarrierDescription.ToUpper().Contains("US POSTAL") || package.CarrierDescription.ToUpper().Contains("GM-SPE"))
                                                    {
                                                        // Orders with SalesChannelId 13 get "USPSGround" as
                                                        // both carrier and class code, so the default class
                                                        // code below is not applied.
                                                        if (channelAdvisorOrder.SalesChannelId == 13) 
                                                        {
                                                            fulfillmentUpdate.CarrierCode = "USPSGround";
                                                            fulfillmentUpdate.ClassCode = "USPSGround";
                                                        }
                                                        else
                                                        {
                                                            fulfillmentUpdate.CarrierCode = "US Postal Service";
                                                        }
                                                    }
                                                    else if (package.CarrierDescription.ToUpper().Contains("DHL"))
                                                    {
                                                        fulfillmentUpdate.CarrierCode = "DHL";
                                                    }
                                                    else if (package.CarrierDescription.ToUpper().Contains("ONTRAC"))
                                                    {
                                                        if (channelAdvisorOrder.SalesChannelId == 13)
                                                        {
                                                            fulfillmentUpdate.CarrierCode = "USPSGround";
                                                            fulfillmentUpdate.ClassCode = "USPSGround";
                                                        }
                                                        else
                                                        {
                                                            fulfillmentUpdate.CarrierCode = "OT";
                                                            fulfillmentUpdate.ClassCode = "STD";
                                                        }
                                                    }
                                                    else if (package.CarrierDescription.ToUpper().Contains("CEVA"))
                                                    {
                                                        fulfillmentUpdate.CarrierCode = "FREIGHT";
                                                    }
                                                    else
                                                    {
                                                        // An unmatched carrier stops the updates for the
                                                        // remaining fulfillments of this response.
                                                        this.AddError("ChannelAdvisorOrderId " + x.ToString() + " has an undefined carrier");
                                                        break;
                                                    }

                                                    // Fills the class code only when the carrier branch
                                                    // left it empty: "Standard" for "US Postal Service"
                                                    // and "Ground" for every other carrier code.
                                                    if (String.IsNullOrEmpty(fulfillmentUpdate.ClassCode))
                                                    {
                                                        fulfillmentUpdate.ClassCode = (fulfillmentUpdate.CarrierCode == "US Postal Service") ? "Standard" : "Ground";
                                                    }
                                                    
                                                    fulfillmentUpdate.TrackingNumber = package.TrackingNo;
                                                    // ShipDate.Value throws if the ship date is null;
                                                    // the local time is converted to UTC for the GMT
                                                    // field.
                                                    fulfillmentUpdate.ShippedDateGMT = package.ShipDate.Value.ToUniversalTime();

                                                    try
                                                    {
                                                        // Sends one update call per fulfillment, each with a
                                                        // one-element array.
                                                        var fulfillmentUpdateResult = fulfillmentService.UpdateOrderFulfillments(accountId, x, null, new FulfillmentUpdateSubmit[] { fulfillmentUpdate });
                                                        // Either an Error status or a non-empty message on
                                                        // the first result counts as a failure and stops the
                                                        // remaining fulfillments. A thrown exception is
                                                        // recorded instead, and the loop goes on to the next
                                                        // fulfillment.
                                                        if (fulfillmentUpdateResult.Status == ResultStatus.Error)
                                                        {
                                                            this.AddError("ChannelAdvisorOrderId " + x.ToString() + ": Update to Fulfillment failed.  Message: " + fulfillmentUpdateResult.Message);
                                                            break;
                                                        }
                                                        else if (fulfillmentUpdateResult.ResultData != null && !String.IsNullOrEmpty(fulfillmentUpdateResult.ResultData.FirstOrDefault().Message))
                                                        {
                                                            
                                                            this.AddError("ChannelAdvisorOrderId " + x.ToString() + ": Update to Fulfillment failed.  Message: " + fulfillmentUpdateResult.ResultData.FirstOrDefault().Message);
                                                            
                                                            break;
                                                        }
                                                    }
                                                    catch (Exception e1)
                                                    {
                                                        this.AddError("ChannelAdvisorOrderId " + x.ToString() + ": An error occured while trying to send OrderFulfillmentUpdate. Error: " + e1.Message );
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Multi-package orders are written to the file only
                                                // when the total shipped quantity, leaving out
                                                // "VPCTHANKYOU" items, equals the total item
                                                // quantity across the API fulfillments. For example,
                                                // packages shipping 2 and 1 against fulfillment
                                                // items totalling 3 go ahead, while a total of 4
                                                // gives the error below.
                                                if (packages.Sum(p => p.VendorOrderPackageItems.Where(pi => pi.MfgPartNo.ToUpper() != "VPCTHANKYOU").Sum(pi => pi.QtyShipped)) == ofr.FulfillmentList.SelectMany(f => f.ItemList).Sum(il => il.Quantity)) // Make sure count matches packages and api fulfillment
                                                {
                                                    foreach (VendorOrderPackage package in packages)
                                                    {
                                                        try
                                                        {
                                                            // GetCarrierCode returns null for an unknown
                                                            // carrier, which leads to the "Carrier code not
                                                            // defined" error and ends work on the remaining
                                                            // packages.
                                                            string carrierCode = GetCarrierCode(package.CarrierDescription, package.CarrierCode);
                                                            string classCode = (carrierCode == "US Postal Service") ? "Standard" : "Ground";

                                                            if (!String.IsNullOrEmpty(carrierCode))
                                                            {

                                                                // Writes one file row per shipped item, skipping
                                                                // "VPCTHANKYOU" items, so a package with two part
                                                                // numbers gives two rows with the same tracking
                                                                // number.
                                                                foreach (VendorOrderPackageItem packageItem in package.VendorOrderPackageItems.Where(pi => pi.MfgPartNo.ToUpper() != "VPCTHANKYOU"))
                                                                {
                                                                    string sku = null;
                                                                    // Uses the same stripped, uppercased part-number
                                                                    // comparison as the filter above. The result is null
                                                                    // when no order line matches or its Sku is null.
                                                                    sku = channelAdvisorOrder.ChannelAdvisorOrderLines
                                                                        .Where(l => l.MfgPartNo.StripNonAlphaNumericCharacters().ToUpper() == packageItem.MfgPartNo.StripNonAlphaNumericCharacters().ToUpper())
                                                                        .FirstOrDefault()?.Sku?.ToString();

                                                                    if (!String.IsNullOrEmpty(sku))
                                                                    {

                                                                        // The ship date is written as a short date string
                                                                        // formatted in the current culture.
                                                                        if (!this.WriteTrackingRecordToFile(channelAdvisorOrder.ChannelAdvisorOrderId.ToString(), sku, package.TrackingNo, package.ShipDate.Value.ToShortDateString(), carrierCode, classCode, packageItem.QtyShipped.Value))
                                                                        {
                                                                            this.AddError("An error occured writing ChannelAdvisor Tracking Export record for ChannelAdvisorOrderId " + x.ToString() + " & TrackingNo " + package.TrackingNo + " & MfgPartNo " + packageItem.MfgPartNo + " to write tracking file record.  Please update manually");
                                                                            // This break ends only this package's items, and the
                                                                            // next package is still processed. The breaks in the
                                                                            // catch and carrier-code branches end the whole
                                                                            // package loop.
                                                                            break;
                                                                        }
                                                                        // Set only after a row has been written
                                                                        // successfully, so a file with only failed writes is
                                                                        // deleted rather than uploaded.
                                                                        this.ExportFileHasData = true;
                                                                    }
                                                                    else
                                                                    {
                                                                        this.AddError("Could not find ProductListingId for ChannelAdvisorOrderId " + x.ToString() + " & MfgPartNo " + packageItem.MfgPartNo + " to write ChannelAdvisor Tracking Export record.  Please update manually");
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                this.AddError("Carrier code not defined for ChannelAdvisorOrderId " + x.ToString());
                                                                break;
                                                            }
                                                        }
                                                        catch (Exception e1)
                                                        {
                                                            this.AddError("An error occured trying to create a ChannelAdvisor Tracking export record for ChannelAdvisorOrderId " + x.ToString() + ". Error: " + e1.Message);
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    this.AddError("ChannelAdvisorOrderId " + channelAdvisorOrder.ChannelAdvisorOrderId.ToString() + " has multiple tracking numbers.  Please enter manually.");
                                                    break;
                                                }
                                            }

                                        }
                                        catch (Exception e1)
                                        {
                                            this.AddError("ChannelAdvisorOrderId " + channelAdvisorOrder.ChannelAdvisorOrderId.ToString() + ": An error occured while attempting to create ChannelAdvisor Fulfillment.  Error: " + e1.Message);
                                            
                                        }

                                    }

                                }
                            }


                        }
                        catch (Exception e)
                        {
                            this.AddError("An error occured while trying to create ChannelAdvisor Tracking Records for Order Id " + channelAdvisorOrder.ChannelAdvisorOrderId.ToString() + ".<br />Error: " + e.Message);
                            continue;
                        }
                    }
                    else
                    {
                        this.ReportStatus(0, "ChannelAdvisorOrderId " + channelAdvisorOrder.ChannelAdvisorOrderId.ToString() + " has a shipping class not configured for tracking: " + channelAdvisorOrder.ShippingClass);
                    }
                    
                }
            }
            catch (Exception e)
            {
                this.AddError("An error occured while Creating ChannelAdvisor Tracking Records.<br />Error: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one tab-separated row of 11 columns in the same order as the header from
        /// CreateExportFile: order id, SKU, tracking, date, carrier, class and quantity, then four
        /// empty columns. It returns false after recording an error if the write fails or throws,
        /// and the caller then adds its own error as well.
        /// </summary>
        private bool WriteTrackingRecordToFile(string channelAdvisorOrderId, string productListingId, string trackingNo, string dateShipped, string carrierCode, string classCode, int quantity)
        {
            string tab = "\t";

            try
            {
                StringBuilder rowValuesCsv = new StringBuilder();

                rowValuesCsv.Append(channelAdvisorOrderId.ToStringForCsvFile() + tab);
                rowValuesCsv.Append(productListingId.ToStringForCsvFile() + tab);
                rowValuesCsv.Append(trackingNo.ToStringForCsvFile() + tab);
                rowValuesCsv.Append(dateShipped.ToStringForCsvFile() + tab);
                rowValuesCsv.Append(carrierCode.ToStringForCsvFile() + tab);
                rowValuesCsv.Append(classCode.ToStringForCsvFile() + tab);
                rowValuesCsv.Append(quantity.ToString().ToStringForCsvFile() + tab);
                // These four empty values line up with the shipment cost, tax cost, insurance cost
                // and seller fulfillment id header columns.
                rowValuesCsv.Append("".ToStringForCsvFile() + tab);
                rowValuesCsv.Append("".ToStringForCsvFile() + tab);
                rowValuesCsv.Append("".ToStringForCsvFile() + tab);
                rowValuesCsv.Append("".ToStringForCsvFile());

                if (!this.fileExport.WriteRowToFile(rowValuesCsv.ToString(), channelAdvisorOrderId))
                {
                    this.AddError("An error occured while writing ChannelAdvisor Tracking record to file for ChannelAdvisorOrderId " + channelAdvisorOrderId + " and Tracking No " + trackingNo);
                    return false;
                }
            }
            catch (Exception)
            {
                this.AddError("An error occured while writing ChannelAdvisor Tracking record to file for ChannelAdvisorOrderId " + channelAdvisorOrderId + " and Tracking No " + trackingNo);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps free-text carrier details to a carrier code with case-insensitive substring tests,
        /// and the first match in this order wins. For example "USPS PRIORITY" gives "US Postal
        /// Service". An empty or null description gives null even when carrierCode is set.
        /// </summary>
        private string GetCarrierCode(string carrierDescription, string carrierCode)
        {
            if (!String.IsNullOrEmpty(carrierDescription))
            {
                if (carrierDescription.ToUpper().Contains("FEDEX") || carrierDescription.ToUpper().Contains("FEDX") || carrierDescription.ToUpper().Contains("FEDE") || carrierDescription.ToUpper().Contains("FED EX"))
                {
                    return "FedEx";
                }
                else if (carrierDescription.ToUpper().Contains("UPS") || (carrierCode ?? "").ToUpper().Contains("UPSG") || (carrierCode ?? "").ToUpper().Contains("UPSN") || carrierDescription.ToUpper().Contains("UNITED PARCEL SERVICE") || carrierDescription.ToUpper().Contains("USA EXPRESS"))
                {
                    return "UPS";
                }
                else if (carrierDescription.ToUpper().Contains("USPS") || carrierDescription.ToUpper().Contains("US POSTAL") || carrierDescription.ToUpper().Contains("GM-SPE"))
                {
                    return "US Postal Service";
                }
                else if (carrierDescription.ToUpper().Contains("DHL"))
                {
                    return "DHL";
                }
                else if (carrierDescription.ToUpper().Contains("ONTRAC") || carrierDescription.ToUpper().Contains("CEVA") || carrierDescription.ToUpper().Contains("WESTEX") || carrierDescription.ToUpper().Contains("SAIA"))
                {
                    return "FREIGHT";
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            
        }
        /// <summary>
        /// Writes the tab-separated header row that starts the export file, and its column order
        /// must match WriteTrackingRecordToFile. It requires fileExport to be created first; any
        /// exception is recorded and reported as false.
        /// </summary>
        private bool CreateExportFile()
        {
            string tab = "\t";

            try
            {
                StringBuilder rowValuesCsv = null;

                rowValuesCsv = new StringBuilder();
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.OrderIdHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.SkuHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.TrackingNumberHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.DateShippedHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.ShippingCarrierCodeHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.ShippingClassCodeHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.QuantityHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.ShipmentCostHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.ShipmentTaxCostHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.ShipmentInsuranceCostHeader + tab);
                rowValuesCsv.Append(ChannelAdvisorTrackingExportFileHeader.SellerFulfillmentIdHeader);

                fileExport.CreateFile(rowValuesCsv.ToString());
            }
            catch (Exception e)
            {
                this.AddError("An error occured while trying to create Export File: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads unshipped orders with tracking from the repository, which is disposed as soon as
        /// the list is built. On failure it records the error, marks the task Failed and returns
        /// null, which DoWork treats as nothing to process.
        /// </summary>
        private List<ChannelAdvisorOrder> FetchUnshippedOrdersWithTrackingInfo()
        {

            this.ReportStatus(0, "Getting Unshipped Channel Advisor Orders with Tracking");

            List<ChannelAdvisorOrder> unshippedOrdersWithTrackingInfo = null;

            try
            {
                using (ChannelAdvisorOrderRepository orderRepo = new ChannelAdvisorOrderRepository())
                {
                    // ToList runs the query while the repository is still open, so the returned
                    // orders do not depend on the disposed repository for this query.
                    unshippedOrdersWithTrackingInfo = orderRepo.AllUnshippedWithTracking().ToList();
                }
            }
            catch (Exception e)
            {
                this.AddError("An error occured while retrieving All Unshipped With Tracking Orders.<br />Error: " + e.Message);
                this.TaskStatus = TaskStatusEnum.Failed;
            }

            return unshippedOrdersWithTrackingInfo;
        }
    }
    
}
