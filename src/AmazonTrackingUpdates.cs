/*
 * Builds a tab-delimited shipment-confirmation file from unshipped marketplace orders that already
 * have tracking, then either submits it as a feed or e-mails that it is ready. DoWork drives the
 * run: it reads task parameters, prepares the web-service client, fetches rows for the configured
 * sales channel, archives earlier files, writes the header and then one row per order line, and
 * finally decides whether to submit. All helpers report problems through AddError rather than
 * throwing, so DoWork's finally block can see every collected error, e-mail them, and set the
 * final task status. The shared fileExport field must be created before any header or row is
 * written, and it is cleared at the end of each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SyteFen.BLL;
using System.IO;
using RestSharp;
using SyteFen.EnterpriseLibrary;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using General = SyteFen.BLL.General;
using Calvino.EnterpriseLibrary.AppException;
using Calvino.IntegrationLibrary;
using Calvino.IntegrationLibrary.Json;
using Calvino.IntegrationLibrary.Xml;
using Calvino.OrderLibrary;
using VaultDataLayer.Repositories;
using Calvino.EnterpriseLibrary.Logging;
using SyteFen.MarketplaceProcessor.Amazon;
using MarketplaceWebService;
using MarketplaceWebService.Model;
using VaultDbModel;
using AmazonMarketplaceWebService;

namespace SyteFen
{
    #region Amazon Tracking Update
    /// <summary>
    /// Runs as a BaseWorker task; progress goes through ReportStatus and failures are gathered in
    /// TaskErrors, which DoWork turns into one error e-mail and a final status.
    /// </summary>
    public class AmazonTrackingUpdates : BaseWorker
    {
        /// <summary>
        /// Taken once per run so the file name and both last-run stamps written in DoWork's finally
        /// share the same moment.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Stays false until the client is built without error, so a failed setup is tried again on
        /// the next run while a successful one is reused.
        /// </summary>
        private bool _webServiceSetup = false;
        private MarketplaceWebServiceConfig config;
        private MarketplaceWebService.MarketplaceWebService service;
        private FileExport fileExport;
        /// <summary>
        /// Nullable because the value comes from task parameters; it stays null when
        /// PopulateProperties cannot convert it.
        /// </summary>
        private int? SalesChannelId;

        #region Amazon Web Token
        private string accessKeyId = "YOUR_ACCESS_KEY_ID";
        private string secretAccessKey = "YOUR_SECRET_ACCESS_KEY";
        private string merchantId = "YOUR_MERCHANT_ID";
        private string marketplaceId = "ATVPDKIKX0DER";
        private string applicationName = "SyteFen";
        private string applicationVersion = "1.0";
        #endregion
        
        private string amazonServicesUrl = "https://mws.amazonservices.com";
        private string reportFilePath = @"C:/ImportFiles/Amazon/Reports/";
        private int internalMarketplaceId = 1; //Amazon 
        private Dictionary<string, int> saveRetry = new Dictionary<string, int>();


        public AmazonTrackingUpdates() : base() { }

        public AmazonTrackingUpdates(int exportTaskId, string exportDescription, bool zeroQty) { }
        
        
        #region Initial Setup
        /// <summary>
        /// The order matters: parameters and the web-service client come first, then data, then
        /// file creation; the finally block always runs last to settle status and timestamps.
        /// </summary>
        public override void DoWork()
        {
            List<spGetAmazonOrderTrackingExportData_Result> exportData = new List<spGetAmazonOrderTrackingExportData_Result>();

            // Neither call throws, because both catch their own exceptions, so a bad parameter or
            // setup failure only shows up later as a collected error.
            PopulateProperties();
            SetupTaskAndWebService();

            try
            {
                CurrentTaskRunDate = DateTime.Now;

                ReportStatus(0, "Processing " + TaskName);

                #region Get Data
                exportData = FetchUnshippedOrdersWithTrackingInfo();
                #endregion

                if (exportData != null && exportData.Any())
                {
                    // Cancellation is honoured only for interactive runs, and only before any file
                    // is created, so a cancel leaves no partial file behind.
                    if (!ScheduledExport)
                    {
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  No records were processed.");
                            TaskStatus = TaskStatusEnum.Cancelled;
                            return;
                        }
                    }

                    #region Create File
                    // Every write goes through this object, so it must exist before
                    // CreateExportFile or CreateAmazonTrackingRecords runs.
                    fileExport = new FileExport(TaskName, CurrentTaskRunDate, false, TaskParams,".txt");

                    // Using NEW FILE EXPORT CLASS
                    string archivePath = fileExport.ExportFilePath + @"Archive/";
                    // The archive folder is made by plain concatenation, so ExportFilePath is
                    // expected to end with a path separator; earlier files are moved before the
                    // new one is created.
                    ArchiveExistingFiles(fileExport.ExportFilePath, archivePath);
                    
                    // Header first, then rows; if either step returns false, a failure e-mail is
                    // sent and the status is forced to Failed, which also keeps
                    // TaskLastRunFileDate from moving forward.
                    if ( CreateExportFile() )
                    {
                        if ( CreateAmazonTrackingRecords(exportData) )
                        {
                            ReportStatus(0, "The following file has been created and is ready to upload: " + fileExport.ExportFileNameAndExtension);
                            LastFileName = fileExport.ExportFileNameAndExtension;

                            try
                            {
                                #region TrackingSubmitFeed
                                // Only the named store submits a feed. Because of the &&, that
                                // store falls through to the completion e-mail when SubmitFeed
                                // returns false, and every other store always gets the e-mail.
                                if (TaskName == "AmazonTrackingExportRenroTix" && SubmitFeed(fileExport.ExportFilePathAndName))
                                    ReportStatus(0, "The feed was submitted successfully");
                                else
                                    SendExportCompletedEmail(fileExport.ExportFileNameAndExtension, false);
                                #endregion
                            }
                            catch (Exception)
                            {
                                // A throw from submission or from the e-mail is only recorded; the
                                // rows are already written and LastFileName is already set.
                                AddError("Completed Email failed");
                            }
                        }
                        else
                        {
                            SendExportFailedEmail("An error occured while trying to add tracking to export file.  Please contact your system administrator.");
                            TaskStatus = TaskStatusEnum.Failed;
                        }
                    }
                    else
                    {
                        SendExportFailedEmail("An error occured while trying to create export file.  Please contact your system administrator.");
                        TaskStatus = TaskStatusEnum.Failed;
                    }

                    #endregion
                }
            }
            catch (Exception e)
            {
                AddError("An error occured while DoWork.<br />Error: " + e.Message );
            }
            finally
            {
                // Every message gathered by AddError during the run, including those from helpers
                // that swallowed their exceptions, is sent as one HTML list.
                if (TaskErrors.Any())
                {
                    StringBuilder body = new StringBuilder();

                    body.Append("Errors while performing " + TaskName + "<br />");
                    body.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        body.Append("<li>" + error + "</li>");
                    }
                    body.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, body.ToString());
                    // An explicit Failed or Cancelled status is kept; only a still-unset status
                    // becomes CompletedWithErrors, or Completed below when there were no errors.
                    if (TaskStatus == TaskStatusEnum.Unkown) { TaskStatus = TaskStatusEnum.CompletedWithErrors; }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown) { TaskStatus = TaskStatusEnum.Completed; }
                }

                // The file date moves only on a run that did not fail, while TaskLastRunDate below
                // is stamped on every run, including cancelled ones.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }


                TaskLastRunDate = CurrentTaskRunDate;

                // Cleared so that no later run can write into this run's file before a new
                // FileExport is made.
                fileExport = null;
            }
        }
        #endregion

        #region Nested Functions

        /// <summary>
        /// Sends Amazon Api SubmitFeed
        /// </summary>
        /// <param name="filePathAndName"></param>
        /// <returns></returns>
        public bool SubmitFeed(string filePathAndName)
        {
            // Starts optimistic: it stays true when the service answers without a SubmitFeedResult
            // or without a submission id, and it becomes false only when an exception is caught.
            bool Status = true;
            ReportStatus(0, "Submit feed to Amazon");
            string errorMessage = null;

            try
            {
                FileInfo file = new FileInfo(filePathAndName);

                SubmitFeedRequest request = new SubmitFeedRequest();
                SubmitFeedResponse response = new SubmitFeedResponse();
                request.Merchant = merchantId;
                request.MarketplaceIdList = new IdList();
                request.MarketplaceIdList.Id.Add(marketplaceId);

                // The stream stays open only while the request is signed and sent; the feed is
                // logged inside the same block, after the response comes back.
                using (FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.ReadWrite))
                {
                    request.FeedContent = stream;
                    // Computing the checksum reads the stream to its end, so the position must go
                    // back to zero, or the upload would send no content.
                    request.ContentMD5 = MarketplaceWebServiceClient.CalculateContentMD5(request.FeedContent);
                    request.FeedContent.Position = 0;
                    request.FeedType = "_POST_FLAT_FILE_FULFILLMENT_DATA_";
                    response = service.SubmitFeed(request);

                    // The feed is logged locally only when the response carries both a result and
                    // a submission id, so later status checks can find it by that id.
                    if (response.IsSetSubmitFeedResult())
                    {
                        #region FeedUid
                        // Create feed id record
                        FeedSubmissionInfo feedSubmissionInfo = response.SubmitFeedResult.FeedSubmissionInfo;
                        if (feedSubmissionInfo.IsSetFeedSubmissionId())
                        {
                            using (AmazonReportRequestRepository repository = new AmazonReportRequestRepository())
                            {
                                repository.LogAmazonFeed(request.FeedType, filePathAndName, DateTime.Now, feedSubmissionInfo.FeedSubmissionId,
                                                                            feedSubmissionInfo.FeedProcessingStatus, General.ProcessorUserId);
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (MarketplaceWebServiceException mex)
            {
                errorMessage = "Caught Submit Feed Exception: "
                        + mex.Message
                        + " Response Status Code: " + mex.StatusCode
                        + " Error Code: " + mex.ErrorCode
                        + "Error Type: " + mex.ErrorType
                        + " Request ID: " + mex.RequestId
                        + "\nXML: " + mex.XML
                        + "\nResponseHeaderMetadata: " + mex.ResponseHeaderMetadata;
                Status = false;
            }
            catch (Exception ex)
            {
                errorMessage = "Caught Submit Feed Exception: " + ex.Message;
                Status = false;
            }
            finally
            {
                // Both exception paths fill errorMessage, so a failed submission is recorded in
                // TaskErrors and also e-mailed separately from DoWork's summary e-mail.
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    AddError(errorMessage);
                    using (EmailRepository emailRepository = new EmailRepository())
                    {
                        emailRepository.SendEmail("AzFeedSubmitError", General.ProcessorEmailAddress, "feed-alerts@mail.example",
                                                                                        null, "Az Submit Feed Error", errorMessage, General.ProcessorUserId);
                    }
                }
            }
            return Status;
        }

        /// <summary>
        /// Reads the output folder from the task parameters, creates it if needed, and builds the
        /// service client; any failure is recorded and the setup flag stays false.
        /// </summary>
        private void SetupTaskAndWebService()
        {
            try
            {
                if (!_webServiceSetup)
                {
                    // When no ExportFilePath entry exists, FirstOrDefault gives a pair whose Value
                    // is null; CreateDirectory then throws on null, the catch records the error,
                    // and service is left unset.
                    reportFilePath = TaskParams.Where(p => p.Key.Equals("ExportFilePath")).FirstOrDefault().Value;
                    accessKeyId = StringUtil.GetDictionaryValueByKey(TaskParams, "AccessKeyId");
                    secretAccessKey = StringUtil.GetDictionaryValueByKey(TaskParams, "SecretAccessKey");
                    amazonServicesUrl = StringUtil.GetDictionaryValueByKey(TaskParams, "ServiceUrl");
                    marketplaceId = StringUtil.GetDictionaryValueByKey(TaskParams, "MarketplaceId");
                    merchantId = StringUtil.GetDictionaryValueByKey(TaskParams, "MerchantId");

                    if (!Directory.Exists(reportFilePath))
                    {
                        Directory.CreateDirectory(reportFilePath);
                    }

                    #region Amazon WebService Config
                    config = new MarketplaceWebServiceConfig();
                    config.ServiceURL = amazonServicesUrl;
                    config.SetUserAgentHeader(
                        applicationName,
                        applicationVersion,
                        "C#",
                        "<Parameter 1>", "<Parameter 2>"
                            );

                    // The client uses the fixed service URL and user-agent set on config just
                    // above; SubmitFeed depends on this field being assigned.
                    service = new MarketplaceWebServiceClient(accessKeyId, secretAccessKey, config);

                    #endregion

                    _webServiceSetup = true;
                }
            }
            catch (Exception e)
            {
                AddError("An error occured while setting up the web service.<br />Error: " + e.Message);
            }
        }

        /// <summary>
        /// Conversion errors are swallowed, so a missing or non-numeric SalesChannelId leaves the
        /// field as it was, null on a fresh instance, and the fetch step then reports it.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                SalesChannelId = Convert.ToInt32(StringUtil.GetDictionaryValueByKey(TaskParams, "SalesChannelId"));
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Writes one tab-delimited line per stored-procedure row, in the column order of the
        /// header made by CreateExportFile. Any exception stops the loop and returns false, and
        /// lines already written stay in the file.
        /// </summary>
        private bool CreateAmazonTrackingRecords(List<spGetAmazonOrderTrackingExportData_Result> exportData)
        {
            ReportStatus(0, "Creating Amazon Tracking Records for " +  exportData.Count().ToString() + " orders");
            
            string delimChar = "\t";

            string dateFormat = "yyyy-MM-dd";
            bool success = true;

            try
            {
                int counter = 0;

                foreach (spGetAmazonOrderTrackingExportData_Result data in exportData)
                {
                    counter++;
                    // Progress is reported every fifth row: with 12 rows, messages go out at 5 and
                    // 10 and not for the last two.
                    if (counter % 5 == 0)
                    {
                        ReportStatus(0, counter.ToString() + " Orders processed");
                    }

                    StringBuilder sb = null;

                    sb = new StringBuilder();
                    sb.Append(data.AmazonOrderId + delimChar);
                    sb.Append(data.OrderItemId + delimChar);
                    sb.Append(data.QtyShipped + delimChar);
                    // The ship date is rewritten as yyyy-MM-dd, whatever form the stored procedure
                    // returns it in.
                    sb.Append((Convert.ToDateTime(data.ShipDate).ToString(dateFormat)) + delimChar);
                    sb.Append(data.MarketplaceCarrierCode + delimChar);
                    sb.Append(data.MarketplaceCarrierName + delimChar);
                    sb.Append(data.TrackingNo + delimChar);
                    // Seven values each end with a tab, so the line finishes with an empty eighth
                    // column that lines up with the ship-method header.
                    sb.Append(""); 

                    // The running counter is passed as the row label, so a write problem can be
                    // traced to a row position.
                    fileExport.WriteRowToFile(sb.ToString(), counter.ToString());
                }
            }
            catch (Exception e)
            {
                success = false;
                AddError("An error occured while trying to create Az Tracking Records.<br />Error: " + e.Message + "<br />BaseException: " + e.GetBaseException().ToString());
            }

            return success;
        }

        /// <summary>
        /// Builds rows from order entities instead of stored-procedure results. An order-level
        /// check comes first, then either one row for a single package or a per-line split across
        /// several packages. Errors for one order are recorded, and the loop moves on to the next
        /// order.
        /// </summary>
        private bool CreateAmazonTrackingRecords(List<AmazonOrder> amazonOrders)
        {
            ReportStatus(0, "Creating Amazon Tracking Records for " + amazonOrders.Count().ToString() + " orders");

            try
            {
                int counter = 0;

                foreach (AmazonOrder amazonOrder in amazonOrders)
                {
                    counter++;
                    if (counter % 5 == 0)
                    {
                        ReportStatus(0, counter.ToString() + " Orders processed");
                    }

                    try
                    {
                        #region VendorTrackingInfo
                        // Gathers packages from all vendor orders behind this marketplace order;
                        // the count decides between the single-package and split paths below.
                        var vendorOrderPackages = amazonOrder.Order.VendorOrders.SelectMany(vo => vo.VendorOrderPackages).ToList();
                        #endregion

                        #region Are Ordered amounts equal to Shipped amounts
                        // .Value throws when an order line has no ordered quantity; that exception
                        // is caught per order and recorded.
                        int qtyOrderedItems = amazonOrder.AmazonOrderLines.Sum(l => l.QuantityOrdered.Value); // Items/Units Ordered
                        int qtyShippedItems = 0;

                        // An order whose ordered and shipped totals differ is skipped with a
                        // message: a status line when nothing was shipped, and an error otherwise.
                        if (qtyOrderedItems != qtyShippedItems)
                        {
                            if (qtyShippedItems == 0)
                            {
                                ReportStatus(0, "AmazonOrderId " + amazonOrder.AmazonOrderId + ": Qty Ordered Items (" + qtyOrderedItems + ") <> Qty Shipped Items (" + qtyShippedItems + ")");
                            }
                            else
                            {
                                AddError("AmazonOrderId " + amazonOrder.AmazonOrderId + ": Qty Ordered Items (" + qtyOrderedItems + ") <> Qty Shipped Items (" + qtyShippedItems + ")");
                            }
                            continue;
                        }
                        #endregion

                        #region From: Processing UnshippedOrdersShortLatestship
                        string carrierCode = null;
                        string carrierName = null;
                        string shipMethod = null;

                        // With exactly one package, one order-level row is written with empty item
                        // id and quantity, using that package's carrier, ship date and tracking
                        // number.
                        if (vendorOrderPackages.Count == 1)
                        {
                            var vendorOrderPackage = vendorOrderPackages.SingleOrDefault();
                            if (FormatCarrierCodeAndName(amazonOrder.SalesChannel.MarketplaceId.Value, vendorOrderPackage.CarrierCode, out carrierCode, out carrierName, out shipMethod))
                            {
                                if (!string.IsNullOrEmpty(vendorOrderPackage.TrackingNo))
                                { 
                                    WriteTrackingRecordToFile(amazonOrder.AmazonOrderId, null, null, vendorOrderPackage.ShipDate.Value.ToString("yyyy-MM-dd"), carrierCode, carrierName, vendorOrderPackage.TrackingNo, shipMethod);
                                }
                                else
                                {
                                    AddError("Null Tracking No for Order " + amazonOrder.AmazonOrderId);
                                }
                            }
                            else
                            {
                                AddError("MaketplaceCarrierXref record not found for Amazon Marketplace and VendorCarrierCode " + vendorOrderPackage.CarrierCode);
                            }
                        }
                        else
                        {
                            // With several packages, each package is summed per part number into a
                            // ShipmentQtyTracking entry that starts with QtyUsed at zero; order
                            // lines then draw from these entries.
                            var vendorOrderPackageSummaries = new List<ShipmentQtyTracking>();
                            #region Populate ShipmentQtyTracking List Object - vendorOrderPackageSummaries
                            foreach (var vendorOrderPackage in vendorOrderPackages)
                            {
                                // Grouping uses the raw part number and the key is uppercased only
                                // afterwards. For example, items AB1 ×2 and AB1 ×1 in one package
                                // give one entry, AB1 shipped 3.
                                foreach (var vendorOrderPackageItem in vendorOrderPackage.VendorOrderPackageItems.GroupBy(i => i.MfgPartNo).Select(g => new { MfgPartNo = g.Key.ToUpper(), QtyShipped = g.Sum(i => i.QtyShipped.Value) }).ToList())
                                {
                                    vendorOrderPackageSummaries.Add(new ShipmentQtyTracking(vendorOrderPackage.TrackingNo, vendorOrderPackage.CarrierCode, vendorOrderPackage.ShipDate.Value, vendorOrderPackageItem.MfgPartNo, vendorOrderPackageItem.QtyShipped, 0));
                                }
                            }
                            #endregion

                            // Each order line is matched to summaries by SellerSku, compared in
                            // upper case, so matching ignores case on both sides.
                            foreach (var amazonOrderItem in amazonOrder.AmazonOrderLines)
                            {
                                var remainingSellerSkuOrderQty = amazonOrderItem.QuantityOrdered.Value;
                                // Summaries already fully used (QtyUsed equal to QtyShipped) are
                                // skipped, so a later line with the same SKU only sees capacity
                                // still left.
                                foreach (var shipmentQtyTracking in vendorOrderPackageSummaries.Where(i => i.MfgPartNo == amazonOrderItem.SellerSku.ToUpper() &&
                                                                                                            i.QtyShipped != i.QtyUsed))
                                {
                                    carrierCode = null;
                                    carrierName = null;
                                    shipMethod = null;

                                    if (remainingSellerSkuOrderQty <= 0)
                                        break;

                                    int shipmentQtyUsed = 0;
                                    // The quantity used is the smaller of the remaining ordered and
                                    // unused shipped amounts. Ordered 3 against an entry that shipped 5 uses 3;
                                    // ordered 3 against one that shipped 2 uses 2 and leaves 1 to
                                    // take from the next matching entry.
                                    if (remainingSellerSkuOrderQty <= shipmentQtyTracking.QtyShipped - shipmentQtyTracking.QtyUsed)
                                        shipmentQtyUsed = remainingSellerSkuOrderQty;
                                    else
                                        shipmentQtyUsed = shipmentQtyTracking.QtyShipped - shipmentQtyTracking.QtyUsed;

                                    // Capacity is marked as used before the carrier lookup, so a
                                    // failed lookup or a missing tracking number still takes up
                                    // that entry.
                                    remainingSellerSkuOrderQty = remainingSellerSkuOrderQty - shipmentQtyUsed;
                                    shipmentQtyTracking.QtyUsed = shipmentQtyTracking.QtyUsed + shipmentQtyUsed;

                                    // Each matched entry becomes its own row, carrying that
                                    // entry's own carrier, ship date and tracking number.
                                    if (FormatCarrierCodeAndName(amazonOrder.SalesChannel.MarketplaceId.Value, shipmentQtyTracking.CarrierCode, out carrierCode, out carrierName, out shipMethod))
                                    {
                                        if (!string.IsNullOrEmpty(shipmentQtyTracking.TrackingNo))
                                        {
                                            WriteTrackingRecordToFile(amazonOrder.AmazonOrderId, amazonOrderItem.OrderItemId, shipmentQtyUsed, shipmentQtyTracking.ShipDate.ToString("yyyy-MM-dd"), carrierCode, carrierName, shipmentQtyTracking.TrackingNo, shipMethod);
                                        }
                                        else
                                        {
                                            AddError("Null Tracking No for Order " + amazonOrder.AmazonOrderId);
                                        }
                                    }
                                    else
                                    {
                                        AddError("MaketplaceCarrierXref record not found for Amazon Marketplace and VendorCarrierCode " + shipmentQtyTracking.CarrierCode);
                                    }
                                } //End MFG Part no loop
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to create Amazon Tracking Records for Order Id " + amazonOrder.AmazonOrderId + ".<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while Creating Amazon Tracking Records.<br />Error: " + ex.Message);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Looks up the marketplace carrier for a vendor carrier code, opening a new repository on
        /// each call. It returns true only when a cross-reference row exists; otherwise all three
        /// outputs stay null.
        /// </summary>
        private bool FormatCarrierCodeAndName(int marketplaceId, string vendorCarrierCode, out string carrierCode, out string carrierName, out string shipMethod)
        {
            carrierCode = null;
            carrierName = null;
            shipMethod = null;

            MarketplaceCarrierXref marketplaceCarrierXref = null;

            using (MarketplaceCarrierXrefRepository repository = new MarketplaceCarrierXrefRepository())
            {
                marketplaceCarrierXref = repository.FindByMarketplaceIdAndVendorCarrierCode(marketplaceId, vendorCarrierCode);
            
                if (marketplaceCarrierXref != null)
                {
                    carrierCode = marketplaceCarrierXref.MarketplaceCarrierCode;
                    // A carrier name is filled only when the code is OTHER, in any case; for any
                    // other code carrierName stays null.
                    if (carrierCode.ToUpper() == "OTHER")
                    {
                        carrierName = marketplaceCarrierXref.MarketplaceCarrierName;
                    }
                    shipMethod = marketplaceCarrierXref.MarketplaceShipMethod;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Formats one eight-column row with no trailing tab and writes it through fileExport. Any
        /// problem is recorded and gives false, so the caller never has to catch.
        /// </summary>
        private bool WriteTrackingRecordToFile(string amazonOrderId, string amazonOrderItemId, int? quantity, string dateShipped, string carrierCode, string carrierName, string trackingNo, string shipMethod)
        {
            string delimChar = "\t";

            try
            {
                // Must have filled carrierCode, and carrierName when the code is OTHER
                if (string.IsNullOrWhiteSpace(carrierCode) || (carrierCode.Trim().ToUpper() == "OTHER" && string.IsNullOrWhiteSpace(carrierName)))
                {
                    // A missing or blank value ends in the catch below, which records the error
                    // and skips the row.
                    throw new Exception("Carrier Code or Name is Null Or Empty");
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(amazonOrderId + delimChar);
                sb.Append(amazonOrderItemId + delimChar);
                // A null quantity or item id adds nothing, so the single-package order-level row
                // leaves those two columns empty.
                sb.Append(quantity + delimChar);
                sb.Append(dateShipped + delimChar);
                sb.Append(carrierCode + delimChar);
                sb.Append(carrierName + delimChar);
                sb.Append(trackingNo + delimChar);
                sb.Append(shipMethod);

                // The order id is passed as the row label, so write failures name the order.
                bool success = fileExport.WriteRowToFile(sb.ToString(), amazonOrderId);

                if (!success)
                {
                    AddError("An error occured while writing Amazon Tracking record to file for AmazonOrderid " + amazonOrderId + " and Tracking No " + trackingNo);
                    return false;
                }
            }
            catch (Exception e)
            {
                AddError("An error occured while writing Amazon Tracking record to file for AmazonOrderId " + amazonOrderId + " and Tracking No " + trackingNo + "Error: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the eight header names, tab-separated with no trailing tab, to start the file;
        /// every row writer depends on this column order.
        /// </summary>
        private bool CreateExportFile()
        {
            string delimChar = "\t";

            try
            {
                StringBuilder sb = null;
                sb = new StringBuilder();
                sb.Append(AmazonTrackingFileDefinition.OrderIdHeader + delimChar);
                sb.Append(AmazonTrackingFileDefinition.OrderItemIdHeader + delimChar);
                sb.Append(AmazonTrackingFileDefinition.QuantityHeader + delimChar); 
                sb.Append(AmazonTrackingFileDefinition.ShipDateHeader + delimChar); 
                sb.Append(AmazonTrackingFileDefinition.CarrierCodeHeader + delimChar); 
                sb.Append(AmazonTrackingFileDefinition.CarrierNameHeader + delimChar); 
                sb.Append(AmazonTrackingFileDefinition.TrackingNoHeader + delimChar); 
                sb.Append(AmazonTrackingFileDefinition.ShipMethodHeader);

                // Must run after fileExport is built in DoWork; any exception is turned into an
                // error and false, so DoWork sends the failure e-mail.
                fileExport.CreateFile(sb.ToString());
            }
            catch (Exception e)
            {
                AddError("An error occured while trying to create Export File: " + e.Message);
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Fetches the export rows for this task and sales channel through the repository, which is
        /// disposed right after the call.
        /// </summary>
        private List<spGetAmazonOrderTrackingExportData_Result> FetchUnshippedOrdersWithTrackingInfo()
        {
            ReportStatus(0, "Getting Unshipped Amazon Orders with Tracking");

            List<spGetAmazonOrderTrackingExportData_Result> returnRecords = null;

            try
            {
                using (AmazonOrderRepository repository = new AmazonOrderRepository())
                {
                    // SalesChannelId.Value throws when the parameter could not be read; like any
                    // repository error, this is caught below and marks the task Failed.
                    returnRecords = repository.GetAmazonOrderTrackingExportData(TaskId, SalesChannelId.Value);
                }
            }
            catch (Exception e)
            {
                AddError("An error occured while retrieving All Unshipped With Tracking Orders.<br />Error: " + e.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }

            // On failure this returns null rather than an empty list, so callers cannot count on
            // getting a list back.
            return returnRecords;
        }
    }

    #endregion
}
