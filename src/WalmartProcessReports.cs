/*
 * Downloads the Walmart item report, loads it into the database, and pushes the price and
 * inventory changes that come out of it back to Walmart. DoWork loads the settings and builds the
 * web service client, then calls GetItemReport, which saves the report zip. If the base class's
 * FileIsReadyToBeProcessed check passes, ProcessFeedFile runs the remaining stages in order:
 * CreateBulkFile, then BulkInsertItemReport, then ProcessWalmartItemReport, then
 * PerformItemReportUpdates. Each stage records problems through AddError, and ProcessFeedFile's
 * finally block turns the collected TaskErrors into an emailed summary and sets the final
 * TaskStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VaultDataLayer.Repositories;
using VaultDbModel;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Calvino.IntegrationLibrary.Walmart;
namespace SyteFen
{
    /// <summary>
    /// A BaseFeed task. It depends on inherited members such as TaskName, TaskParams, Worker,
    /// TaskErrors and FileImportPathAndName, which the base class must set up before DoWork is
    /// called.
    /// </summary>
    public class WalmartProcessReports : BaseFeed
    {
        /// <summary>
        /// Both IDs come from the sales channel lookup in PopulateProperties. They stay 0 when no
        /// matching channel is found.
        /// </summary>
        private int MarketplaceId;
        private int SalesChannelId;
        /// <summary>
        /// These are nullable so that a status reason missing from the database leaves them null
        /// instead of a misleading 0.
        /// </summary>
        private int? ProductListingStatusReasonNoMatchId;
        private int? ProductListingStatusReasonUndefinedMarketplaceClassification;
        /// <summary>
        /// Built in DoWork only after PopulateProperties has filled the four Walmart settings, so
        /// every stage after that can use it.
        /// </summary>
        private WalmartWebServiceClient webService;
        private string WalmartApiHost;
        private string WalmartPrivateKey;
        private string WalmartConsumerId;
        private string WalmartConsumerChannelType;
        /// <summary>
        /// FilePath and FileName are joined by plain string concatenation when the zip is written,
        /// so FilePath needs its own trailing separator.
        /// </summary>
        private string FilePath;
        private string FileName;

        public WalmartProcessReports()
        { }

        /// <summary>
        /// The run date is captured once, here, so the export file names and the last-run dates
        /// written at the end all share the same timestamp.
        /// </summary>
        public override void DoWork()
        {
            CurrentTaskRunDate = DateTime.Now;
            ReportStatus(0, "Processing " + TaskName);

            // Only the task name WalmartProcessReports passes this gate. For any other name,
            // DoWork only reports its status and returns.
            if (TimeToProcessReport())
            {

                PopulateProperties();
                // The client has to be created after PopulateProperties, because its constructor
                // takes the host, consumer ID, private key and channel type that were just read
                // from settings.
                webService = new WalmartWebServiceClient(WalmartApiHost, WalmartConsumerId, WalmartPrivateKey, WalmartConsumerChannelType);

                switch (TaskName)
                {
                    case "WalmartProcessReports":
                        // Processing continues only when the report download succeeded. A failed
                        // download has already been recorded through AddError or a Failed status,
                        // and no file is processed.
                        if (GetItemReport() == TaskStatusEnum.Completed)
                        {
                            // The readiness check belongs to the base class and decides whether
                            // the saved report is handed on to the processing stages.
                            if (FileIsReadyToBeProcessed())
                            {
                                ProcessFeedFile();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the connection settings, the file location, the Walmart sales channel IDs and the
        /// two listing status reason IDs, in that order.
        /// </summary>
        private void PopulateProperties()
        {
            WalmartPrivateKey = SyteFen.Properties.Settings.Default.WalmartPrivateKey;
            WalmartApiHost = SyteFen.Properties.Settings.Default.WalmartApiUrl;
            WalmartConsumerChannelType = SyteFen.Properties.Settings.Default.WalmartConsumerChannelType;
            WalmartConsumerId = SyteFen.Properties.Settings.Default.WalmartConsumerId;
            // If the task parameters have no entry with this key, FirstOrDefault returns a default
            // pair, so the path comes back null instead of throwing.
            FilePath = TaskParams.FirstOrDefault(p => p.Key.Equals("LocalFileImportPath")).Value;
            FileName = TaskParams.FirstOrDefault(p => p.Key.Equals("LocalFileNameZip")).Value;

            // The channel is found by its exact name. If it is missing, the IDs are left at their
            // current values.
            using (SalesChannelRespository scr = new SalesChannelRespository())
            {
                SalesChannel sc = scr.FindByName("Walmart RenroTix");
                if (sc != null)
                {
                    // .Value throws if the channel exists but has no MarketplaceId. That exception
                    // is not caught here and goes back up to DoWork.
                    MarketplaceId = sc.MarketplaceId.Value;
                    SalesChannelId = sc.SalesChannelId;
                }
            }

            using (ProductListingRepository plrepo = new ProductListingRepository())
            {
                // The description is compared in upper case, so a match ignores letter case.
                // SingleOrDefault throws if two reasons have the same description once
                // upper-cased.
                ProductListingStatusReason plsr = plrepo.AllProductListingStatusReasons.Where(r => r.Description.ToUpper() == "MARKETPLACE MATCH NOT FOUND").SingleOrDefault();
                if (plsr != null)
                {
                    ProductListingStatusReasonNoMatchId = plsr.ProductListingStatusReasonId;
                }

                plsr = plrepo.AllProductListingStatusReasons.Where(r => r.Description.ToUpper() == "UNDEFINED MARKETPLACE CLASSIFICATION").SingleOrDefault();
                if (plsr != null)
                {
                    ProductListingStatusReasonUndefinedMarketplaceClassification = plsr.ProductListingStatusReasonId;
                }


            }
        }

        /// <summary>
        /// Returns true only for the WalmartProcessReports task name. Every other name falls
        /// through the switch and returns false.
        /// </summary>
        private bool TimeToProcessReport()
        {
            switch (TaskName)
            {
                case "WalmartProcessReports":
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sends each pending price or inventory change to Walmart, retrying on transient
        /// responses. In the finally block it writes CSV files listing the updates that still
        /// failed, so a partial run still exports the failures collected up to the point where it
        /// stopped.
        /// </summary>
        private void PerformItemReportUpdates()
        {
            // These lists are declared outside the try block so the finally block can export them
            // even after an exception.
            List<spGetWalmartItemReportUpdates_Result> failedPrices = new List<spGetWalmartItemReportUpdates_Result>();
            List<spGetWalmartItemReportUpdates_Result> failedInventory = new List<spGetWalmartItemReportUpdates_Result>();

            try
            {
                List<spGetWalmartItemReportUpdates_Result> itemReportUpdates = new List<spGetWalmartItemReportUpdates_Result>();
                using (MarketplaceRepository mkts = new MarketplaceRepository())
                {
                    // Reads the rows produced by the database processing stage. Each row carries
                    // an UpdateType of "price" or "inventory" along with the listing's values.
                    itemReportUpdates = mkts.GetWalmartItemReportUpdates();
                }

                ReportStatus(0, "Performing " + itemReportUpdates.Count().ToString() + " Item Report Updates");

                int ct = 0;
                foreach (spGetWalmartItemReportUpdates_Result irUp in itemReportUpdates)
                {
                    ct++;

                    
                    string responseBody = null;

                    // Cancellation is checked once per item. Setting the status to Cancelled stops
                    // ProcessFeedFile from recording the last-run dates.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + ct.ToString() + " updates were processed out of " + itemReportUpdates.Count().ToString());

                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    // Progress is reported every 100 items, for example after items 100, 200 and
                    // 300.
                    if (ct % 100 == 0 && ct != 0)
                    {
                        ReportStatus(0, ct.ToString() + " updates processed");
                    }

                    try
                    {
                        // A single retry counter is used for each item. In the price case it is
                        // shared by every web call in the loop, so one item gets at most three
                        // retries in total across all of its calls.
                        int x = 0;
                        switch (irUp.UpdateType.ToLower())
                        {
                            // The price flow first checks for an existing promo price. It then
                            // either sets a promo price (when ListPrice is below Map or Msrp), or
                            // removes any existing promo and sets the regular price. Any non-empty
                            // responseBody is treated as an error.
                            case "price":
                                // retry block
                                while (true)
                                {
                                    
                                    responseBody = null;

                                    // if there is currently a promo price for this listing, we need to remove/update promo price
                                    bool hasPromoPrice = webService.HasPromoPrices(irUp.ProductListingId.ToString(), out responseBody);

                                    // A failure while checking for a promo price is recorded here
                                    // and responseBody is cleared. That keeps the item out of
                                    // failedPrices and out of the price-failure message after the
                                    // loop.
                                    if (!string.IsNullOrEmpty(responseBody))
                                    {
                                        // Only "bad request" and "internal server error" are
                                        // retried, with case ignored. The attempt runs again while
                                        // x is 0, 1 or 2, and SleepThread(1) is called before the
                                        // third retry. That gives four attempts at most, and any
                                        // other message fails at once.
                                        if ((responseBody.ToLower() == "bad request" || responseBody.ToLower() == "internal server error") && x < 3)
                                        {
                                            if (x == 2) SleepThread(1);
                                            x++;
                                            continue;
                                        }
                                        else
                                        {
                                            AddError("Error checking if SKU " + irUp.ProductListingId.ToString() + " has promo price: " + responseBody);

                                            responseBody = null;

                                            break;
                                        }
                                    }

                                    // update promo price
                                    if (((irUp.Map.HasValue && irUp.ListPrice < irUp.Map.Value) ||
                                        (irUp.Msrp.HasValue && irUp.ListPrice < irUp.Msrp.Value)))
                                    {
                                        // Example: ListPrice 20 with Map 25 takes this branch and
                                        // sends all three values. ListPrice 30 with Map 25 and a
                                        // null Msrp goes to the else branch instead.
                                        webService.UpdateItemPromoPrice(irUp.ProductListingId.ToString(), irUp.ListPrice, irUp.Map, irUp.Msrp, out responseBody);

                                        if (!string.IsNullOrEmpty(responseBody))
                                        {
                                            if ((responseBody.ToLower() == "bad request" || responseBody.ToLower() == "internal server error") && x < 3)
                                            {
                                                if (x == 2) SleepThread(1);
                                                x++;
                                                continue;
                                            }
                                            else
                                            {
                                                AddError("Error updating promo price for SKU " + irUp.ProductListingId.ToString() + ": " + responseBody);

                                                responseBody = null;

                                                break;
                                            }
                                        }

                                        else
                                        {
                                            // After a successful promo update the loop ends here,
                                            // so UpdateItemPrice is not called for this item.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // When no promo is needed but one exists, it is removed
                                        // before the regular price is set. If there is no promo,
                                        // the code goes straight to UpdateItemPrice.
                                        if (hasPromoPrice)
                                        {
                                            webService.RemoveItemPromoPrice(irUp.ProductListingId.ToString(), out responseBody);

                                            if (!string.IsNullOrEmpty(responseBody))
                                            {
                                                if ((responseBody.ToLower() == "bad request" || responseBody.ToLower() == "internal server error") && x < 3)
                                                {
                                                    if (x == 2) SleepThread(1);
                                                    x++;
                                                    continue;
                                                }
                                                else
                                                {
                                                    AddError("Error removing promo price for SKU " + irUp.ProductListingId.ToString() + ": " + responseBody);

                                                    responseBody = null;

                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // A responseBody that is still non-empty when the loop ends
                                    // comes only from this call, because every earlier failure
                                    // path clears it before breaking.
                                    webService.UpdateItemPrice(irUp.ProductListingId.ToString(), irUp.ListPrice, out responseBody);

                                    if (!string.IsNullOrEmpty(responseBody))
                                    {
                                        if ((responseBody.ToLower() == "bad request" || responseBody.ToLower() == "internal server error") && x < 3)
                                        {
                                            if (x == 2) SleepThread(1);
                                            x++;
                                            continue;
                                        }
                                        else
                                        {
                                            // A non-retryable price response, or one that remains
                                            // after three retries, leaves the loop with
                                            // responseBody still set, so the check below logs it
                                            // and adds the item to failedPrices.
                                            break;
                                        }
                                    }
                                    break;
                                }

                                // Reached only for a failed UpdateItemPrice call. The row is kept
                                // so the finally block can export it.
                                if (!string.IsNullOrEmpty(responseBody))
                                {
                                    AddError("Error updating price for SKU " + irUp.ProductListingId.ToString() + " to " + irUp.ListPrice.ToString() + ": " + responseBody);
                                    failedPrices.Add(irUp);

                                    responseBody = null;
                                }
                                break;
                            // The inventory path has a single call that uses the same retry rule
                            // as the price path: only the two transient messages are retried, up
                            // to three times.
                            case "inventory":
                                // retry block
                                while (true)
                                {
                                    // Sends the quantity from the update row for this listing.
                                    webService.UpdateProductInventory(irUp.ProductListingId.ToString(), irUp.Quantity, out responseBody);

                                    if (!string.IsNullOrEmpty(responseBody))
                                    {
                                        if ((responseBody.ToLower() == "bad request" || responseBody.ToLower() == "internal server error") && x < 3)
                                        {
                                            if (x == 2) SleepThread(1);
                                            x++;
                                            continue;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    break;
                                }

                                // Any message left after the retry loop marks the item as failed,
                                // and it is exported at the end.
                                if (!string.IsNullOrEmpty(responseBody))
                                {
                                    AddError("Error updating inventory for SKU " + irUp.ProductListingId.ToString() + " to " + irUp.Quantity.ToString() + ": " + responseBody);
                                    failedInventory.Add(irUp);

                                    responseBody = null;
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception on one item is recorded and the loop moves on to the next
                        // item. These items are not added to the failure lists.
                        AddError("An error occurred trying to update " + irUp.UpdateType + " for SKU " + irUp.ProductListingId.ToString() + ": " + ex.Message + "  Base exception: " + ex.GetBaseException().ToString());
                    }
                }
            }
            catch (Exception ex1)
            {
                AddError("An error occurred while performing Item Report Updates: " + ex1.Message + ". BaseException: " + ex1.GetBaseException().ToString());
            }
            finally
            {
                // The two exports are built one after the other and share this builder variable,
                // each starting with a fresh StringBuilder.
                StringBuilder sb = null;
                if (failedPrices.Any())
                {
                    sb = new StringBuilder();
                    // A price row has the form SKU,price to two
                    // decimals,PublishStatus,StatusChangeReason. A null reason is written as an
                    // empty field.
                    sb.Append("SKU,Price,PublishStatus,StatusChangeReason" + Environment.NewLine);

                    foreach (spGetWalmartItemReportUpdates_Result fp in failedPrices)
                    {
                        sb.Append(fp.ProductListingId.ToString() + "," +
                                fp.ListPrice.ToString("0.00") + "," +
                                fp.PublishStatus + "," +
                                (string.IsNullOrEmpty(fp.StatusChangeReason) ? "" : fp.StatusChangeReason) + Environment.NewLine);
                    }

                    // The file name is built from the run timestamp, for example Failures_
                    // followed by yyyyMMdd, an underscore and HHmm. It is written to the
                    // ExportFilePath task parameter.
                    FileExport priceExportFile = new FileExport(TaskName, 
                                                                CurrentTaskRunDate,
                                                                StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath"),
                                                                "Failures_" + CurrentTaskRunDate.ToString("yyyyMMdd") + "_" + CurrentTaskRunDate.ToString("HHmm"),
                                                                ".csv");                   
                    priceExportFile.CreateFile(sb.ToString());
                }
                if (failedInventory.Any())
                {
                    sb = new StringBuilder();
                    // FulfillmentLagTime is always written as 1 for every inventory failure row.
                    sb.Append("SKU,NewQuantity,FulfillmentLagTime,PublishStatus,StatusChangeReason" + Environment.NewLine);

                    foreach (spGetWalmartItemReportUpdates_Result fi in failedInventory)
                    {
                        // Fields are joined with commas and nothing is quoted, so a comma inside a
                        // StatusChangeReason value adds an extra column.
                        sb.Append(fi.ProductListingId.ToString() + "," +
                                fi.Quantity.ToString() + ",1," +
                                fi.PublishStatus + "," +
                                (string.IsNullOrEmpty(fi.StatusChangeReason) ? "" : fi.StatusChangeReason) + Environment.NewLine);
                    }

                    FileExport inventoryExportFile = new FileExport(TaskName,
                                                                    CurrentTaskRunDate,
                                                                    StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath"),
                                                                    "InventoryFailures_" + CurrentTaskRunDate.ToString("yyyyMMdd") + "_" + CurrentTaskRunDate.ToString("HHmm"),
                                                                    ".csv");
                    inventoryExportFile.CreateFile(sb.ToString());
                }
            }
        }

        /// <summary>
        /// Runs the stages after the download. Each stage runs only if the one before it succeeded.
        /// The finally block always sends any collected errors by email and settles the final
        /// TaskStatus.
        /// </summary>
        public override void ProcessFeedFile()
        {
            try
            {
                if (Worker.CancellationPending)
                {
                    ReportStatus(0, "Task cancelled.  No records were processed.");

                    TaskStatus = TaskStatusEnum.Cancelled;
                }
                else
                {
                    string localFilePath = null;
                    string bulkFileName = null;

                    // Unkown is the starting value. The finally block uses it to tell that no
                    // stage has set an explicit status.
                    TaskStatusEnum createBulkFileStatus = TaskStatusEnum.Unkown;
                    TaskStatusEnum bulkInsertStatus = TaskStatusEnum.Unkown;

                    // create bulk file from the item report and get its location for the bulk insert
                    createBulkFileStatus = CreateBulkFile(out localFilePath, out bulkFileName);

                    // CreateBulkFile as shown returns only Completed or Failed. On Failed,
                    // bulkInsertStatus stays Unkown and the task is marked Failed below.
                    if (createBulkFileStatus == TaskStatusEnum.Completed || createBulkFileStatus == TaskStatusEnum.CompletedWithErrors)
                    {
                        // Bulk insert item report records
                        bulkInsertStatus = BulkInsertItemReport(localFilePath);
                    }

                    // ProcessWalmartItemReport's result is not checked here. Its errors reach the
                    // task only through AddError, so the updates step still runs after a
                    // processing error.
                    if (bulkInsertStatus == TaskStatusEnum.Completed)
                    {
                        // Process Walmart Item Report an match to ProductListings
                        ProcessWalmartItemReport();

                        // perform item report updates on ProductListings that had changes - prices and inventory
                        // create output file of products meeting updated that did not upate
                        PerformItemReportUpdates();

                        try
                        {
                            // The temporary bulk file is deleted before the report is archived. If
                            // the delete throws, ArchiveFile is skipped for this run.
                            File.Delete(localFilePath);
                            ArchiveFile();
                        }
                        catch (Exception ex)
                        {
                            AddError("Unable to delete bulk file: " + bulkFileName + " - Error: " + ex.Message);
                        }
                    }
                    else
                    {
                        // A Failed status stops the last-run dates from being advanced in the
                        // finally block.
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {
                // Any error added in any stage, including the update loop, triggers the email and
                // changes an otherwise Unkown status to CompletedWithErrors.
                if (TaskErrors.Any())
                {
                    StringBuilder emailErrorBody = new StringBuilder();

                    // The body is HTML: a header naming the task, the four connection settings on
                    // separate lines, and then each error as a list item.
                    emailErrorBody.Append("Errors while performing " + TaskName + "<br />");
                    emailErrorBody.Append("WalmartApiHost = " + (string.IsNullOrEmpty(WalmartApiHost) ? "" : WalmartApiHost) + "<br />");
                    emailErrorBody.Append("WalmartConsumerId = " + (string.IsNullOrEmpty(WalmartConsumerId) ? "" : WalmartApiHost) + "<br />");
                    emailErrorBody.Append("WalmartPrivateKey = " + (string.IsNullOrEmpty(WalmartPrivateKey) ? "" : WalmartApiHost) + "<br />");
                    emailErrorBody.Append("WalmartConsumerChannelType = " + (string.IsNullOrEmpty(WalmartApiHost) ? "" : WalmartConsumerChannelType) + "<br />");   
                    emailErrorBody.Append("<ul>");
                    foreach (string err in TaskErrors)
                    {
                        emailErrorBody.Append("<li>" + err + "</li>");
                    }
                    emailErrorBody.Append("</ul>");

                    // Two messages are sent: a standard error email through the library helper,
                    // and a direct email to a fixed recipient list.
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, emailErrorBody.ToString());
                    Calvino.EnterpriseLibrary.Email.SendEmail("alerts1@mail.example; alerts2@mail.example", null, General.ProcessorEmailAddress, "Walmart Process Reports Errors", emailErrorBody.ToString(), false);

                    // A status already set by a stage, such as Failed or Cancelled, is left
                    // unchanged, so errors never turn a failure into CompletedWithErrors.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.Completed;
                    }
                }

                // The last-run dates advance only for Completed or CompletedWithErrors runs, and
                // both are set to the timestamp captured at the start of DoWork.
                if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }

            }
        }

        #region GetItemReport

        /// <summary>
        /// Calls the web service for the item report. On success it writes the returned zip bytes
        /// to FilePath plus FileName.
        /// </summary>
        private TaskStatusEnum GetItemReport()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            string responseBody = null;
            ReportStatus(0, "Beginning Walmart Item Report Download");


            byte[] reportZip;


            try
            {
                // A false result is marked Failed without adding an error, so only an exception
                // produces an error message from this stage.
                if (webService.GetItemReport(out responseBody, out reportZip))
                {
                    // WriteAllBytes creates the file or overwrites it, so each run replaces the
                    // previous download at the same path.
                    System.IO.File.WriteAllBytes(FilePath + FileName, reportZip);
                    
                    taskStatus = TaskStatusEnum.Completed;
                }
                else
                {
                    taskStatus = TaskStatusEnum.Failed;
                }   
            }
            catch (Exception ex)
            {
                AddError("An error occurred during the GetItemReport Api call. " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        #endregion

        #region BulkInsertItemReport

        /// <summary>
        /// Passes the pipe-delimited bulk file path to the repository's bulk insert and reports how
        /// many rows were inserted.
        /// </summary>
        private TaskStatusEnum BulkInsertItemReport(string localFilePath)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Walmart Item Report record import");

            try
            {
                int? recordsInserted;
                using (MarketplaceRepository mkts = new MarketplaceRepository())
                {
                    // The repository returns a nullable count. A null count makes the status
                    // message read just " total records inserted".
                    recordsInserted = mkts.BulkInsertWalmartItemReport(localFilePath);
                }

                // The stage is marked Completed whenever no exception is thrown, whatever the
                // count is.
                ReportStatus(0, recordsInserted.ToString() + " total records inserted");
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Walmart Item Report record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        #endregion

        #region ProcessWalmartItemReport

        /// <summary>
        /// Runs the database-side matching of the imported item report, passing the processor's
        /// user ID. The update rows read later by PerformItemReportUpdates depend on this step.
        /// </summary>
        private TaskStatusEnum ProcessWalmartItemReport()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Walmart Item Report Processing");

            try
            {
                using (MarketplaceRepository mkts = new MarketplaceRepository())
                { 
                    // The repository is disposed right after the call, and the update step opens
                    // its own repository later.
                    mkts.PerformWalmartItemReportProcessing(General.ProcessorUserId); 
                }

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Walmart Item Report Processing: " + ex.Message);
                // The null-conditional operator means a missing inner exception still produces
                // this line, with an empty message.
                AddError("Inner Exception: " + ex.InnerException?.Message);
                
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        #endregion

        #region CreateBulkFile
        /// <summary>
        /// Turns the comma-separated item report at FileImportPathAndName into a pipe-delimited
        /// file for bulk insert. It returns the file's full path and its file name through the out
        /// parameters.
        /// </summary>
        private TaskStatusEnum CreateBulkFile(out string localFilePath, out string bulkFileName)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            // create new bulk insert file based on csv import file

            ReportStatus(0, "Beginning Walmart item report Bulk File Creation");

            localFilePath = null;
            bulkFileName = null;

            // The out parameters are set to null first, so when the source file is missing the
            // caller gets a null path along with the Failed status.
            if (System.IO.File.Exists(FileImportPathAndName))
            {
                try
                {
                    // The bulk file is placed in LocalFileImportPath under a fixed base name, and
                    // FileExport decides the final file name.
                    FileExport bulkImportFile = new FileExport(TaskName, CurrentTaskRunDate, LocalFileImportPath, "Bulk_Walmart_ItemReport", ".csv");

                    localFilePath = bulkImportFile.ExportFilePathAndName;
                    bulkFileName = Path.GetFileName(bulkImportFile.ExportFilePathAndName);


                    // The pipe-delimited header row must be written before any data rows, because
                    // CreateExportFile creates the file that the WriteRowToFile calls then append
                    // to.
                    if (CreateExportFile(bulkImportFile))
                    {
                        string deliminator = "|";
                        StringBuilder record = new StringBuilder();

                        using (CsvFileReader csvreader = new CsvFileReader(FileImportPathAndName))
                        {
                            int rowNo = 0;
                            CsvRow row = new CsvRow();

                            // The same CsvRow object is reused for every read, and its fields are
                            // copied into the builder before the next read.
                            while (csvreader.ReadRow(row))
                            {
                                rowNo++;
                                // ignore header
                                if (rowNo != 1)
                                {
                                    // Example: a 26-field row a through z becomes a|b|…|y|z. Index
                                    // 25 is the 26th column and gets no trailing pipe, matching
                                    // the 26 header names.
                                    int colCount = 0;

                                    foreach (string attrib in row)
                                    {
                                        if (colCount != 25)
                                        {
                                            record.Append(attrib + deliminator);
                                        }
                                        else
                                        {
                                            record.Append(attrib);
                                        }

                                        colCount++;
                                    }

                                    // The source row number is passed along with each record and
                                    // the builder is cleared, so each output line holds exactly
                                    // one input row.
                                    bulkImportFile.WriteRowToFile(record.ToString(), rowNo.ToString());
                                    record.Clear();

                                }
                            }
                        }
                    }

                    taskStatus = TaskStatusEnum.Completed;
                }
                catch (Exception ex)
                {
                    AddError("Error creating Walmart Bulk File: " + ex.Message);
                    taskStatus = TaskStatusEnum.Failed;
                }
            }
            else
            {
                AddError("Error creating Walmart Bulk File: " + FileImportPathAndName + " Was not found.  Check that zip file is not empty.");
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Creates the bulk file with a pipe-delimited header of 26 column names. It returns false,
        /// after recording an error, if the file cannot be created.
        /// </summary>
        private bool CreateExportFile(FileExport fileExport)
        {
            string deliminator = "|";

            try
            {
                StringBuilder sb = new StringBuilder();

                // The order of these names sets the column order in the bulk file, so it must
                // match the order of the fields in the downloaded report.
                sb.Append("PartnerId" + deliminator);
                sb.Append("Sku" + deliminator);
                sb.Append("ProductName" + deliminator);
                sb.Append("ProductCategory" + deliminator);
                sb.Append("Price" + deliminator);
                sb.Append("Currency" + deliminator);
                sb.Append("PublishStatus" + deliminator);
                sb.Append("StatusChangeReason" + deliminator);
                sb.Append("LifecycleStatus" + deliminator);
                sb.Append("InventoryCount" + deliminator);
                sb.Append("ShipMethods" + deliminator);
                sb.Append("WalmartProductId" + deliminator);
                sb.Append("ItemId" + deliminator);
                sb.Append("Gtin" + deliminator);
                sb.Append("Upc" + deliminator);
                sb.Append("PrimaryImageUrl" + deliminator);
                sb.Append("ShelfName" + deliminator);
                sb.Append("PrimaryCategoryPath" + deliminator);
                sb.Append("OfferStartDate" + deliminator);
                sb.Append("OfferEndDate" + deliminator);
                sb.Append("ItemCreationDate" + deliminator);
                sb.Append("ItemLastUpdated" + deliminator);
                sb.Append("ItemPageUrl" + deliminator);
                sb.Append("ReviewsCount" + deliminator);
                sb.Append("AverageRating" + deliminator);
                sb.Append("Searchable");

                // Only the last name, Searchable, has no trailing pipe, so the header ends
                // cleanly, the same way as the data rows.
                fileExport.CreateFile(sb.ToString());
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }

            return true;
        }
        #endregion
    }
}
