/*
 * Runs scheduled vendor feed tasks built on BaseFeed, plus a helper for vendor order status
 * changes. The NewWave feed turns the downloaded CSV into a pipe-delimited bulk file, bulk-inserts
 * it, then runs category updates, product updates and new-product creation, and folds each step's
 * status into one task status. The two NotionsMarketing feeds pass each pending file to
 * FtpOrderUpdates with a classifier that picks the file type from its name. All feeds record
 * problems through AddError into TaskErrors, and their finally blocks read that list to send an
 * HTML error email and settle TaskStatus. DoWork stamps CurrentTaskRunDate before ProcessFeedFile
 * runs, and the NewWave repository steps receive that timestamp. ManulOrderPlacement works on
 * stored orders instead: it sets line statuses, writes automation-failure notes and moves orders
 * that stayed in one status too long.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Text;
using SyteFen.BLL;
using CalvinoCommon;
using Calvino.EnterpriseLibrary.FileSystem;
using System.IO;
using VaultDbModel;
using System.Data;
using Calvino.EnterpriseLibrary;
using ProductDataModel = Calvino.EnterpriseLibrary.ProductDataModel;
using Calvino.ProductLibrary;
using Newtonsoft.Json.Linq;
using Calvino.EnterpriseLibrary.ProductData.Services;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    /// <summary>
    /// Vendor order maintenance for one vendor, whose name is held in _vendorName. Each method
    /// opens and disposes its own OrderRepository, so calls share no database context.
    /// </summary>
    internal class ManulOrderPlacement
    {
        /// <summary>
        /// Compared as-is against upper-cased vendor names in SwitchStatusOnStragglers, so it must
        /// already be upper case for any order to match.
        /// </summary>
        private string _vendorName;
        public ManulOrderPlacement(string vendorName)
        {
            _vendorName = vendorName;
        }

        /// <summary>
        /// Returns true only when the purchase order was found and had at least one line. An
        /// unknown id, an order with no lines, or any exception returns false with no error
        /// recorded.
        /// </summary>
        public bool UpdateVendorOrderLineStatus(int vendorPurchaseOrderId, int statusId)
        {
            bool success = false;
            bool orderHasUpdates = false;
            VendorPurchaseOrder vendorOrder = null;
            try
            {
                using (var uow = new VaultDataLayer.Models.OrderRepository())
                {
                    // The loaded graph includes VendorOrders and their VendorOrderLines, which the
                    // loops below walk without further queries.
                    vendorOrder = uow.GetVendorPurchaseOrderForVendorOrderChanges(vendorPurchaseOrderId);
                    if (vendorOrder != null)
                    {
                        foreach (VendorOrder venOrder in vendorOrder.VendorOrders)
                        {
                            foreach (VendorOrderLine venOrderLine in venOrder.VendorOrderLines)
                            {
                                // Every line of every vendor order gets the same status. No line
                                // is skipped or checked against its current value.
                                venOrderLine.InternalStatusId = statusId;
                                venOrderLine.ObjectState = ObjectState.Modified;
                                venOrderLine.ModifyDate = DateTime.Now;
                                venOrderLine.ModifyUser = SyteFen.BLL.General.ProcessorUserId;
                                uow.InsertOrUpdateVendorOrderLine(venOrderLine);
                                orderHasUpdates = true;
                            }
                        }
                        // Status-change processing runs only when a line was actually written. It
                        // is still inside the using block, so it runs before the repository is
                        // disposed.
                        if (orderHasUpdates)
                        {
                            Calvino.IntegrationLibrary.General.ProcessVendorOrderStatusChanges(vendorPurchaseOrderId);
                            success = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return success;
        }


        /// <summary>
        /// Records an "AutomationFailedReason" note against the marketplace order behind an
        /// internal order id. If the search finds no order, or anything throws, no note is written
        /// and the caller is not told.
        /// </summary>
        public void CreateNoteOnErrorFromOrderId(string noteText, int orderId)
        {
            try
            {
                var note = new MarketplaceOrderNote();
                note.ObjectState = ObjectState.Added;
                note.CreateDate = DateTime.Now;
                note.CreateUser = SyteFen.BLL.General.ProcessorUserId;
                note.ModifyDate = DateTime.Now;
                note.ModifyUser = SyteFen.BLL.General.ProcessorUserId;
                note.NoteType = "AutomationFailedReason";
                note.NoteText = noteText;

                using (var uow = new VaultDataLayer.Models.OrderRepository())
                {
                    VaultDbModel.spGetOrderSearchResults_Result order = null;
                    // Only the first search result is used. The marketplace ids on the note come
                    // from it, because the caller passes only the internal order id.
                    order = uow.GetOrderSearchResults(orderId, null, null).FirstOrDefault();
                    if (order != null)
                    {
                        // A missing MarketplaceId is stored as 0 rather than left unset.
                        note.MarketplaceId = order.MarketplaceId.HasValue ? order.MarketplaceId.Value : 0;
                        note.MarketplaceOrderId = order.MarketplaceOrderId;
                        uow.InsertOrUpdateMarketplaceOrderNote(note);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Matches case-insensitively by upper-casing both sides, and only among statuses that have
        /// a PriorityRanking. Returns null when none match. SingleOrDefault throws if two ranked
        /// statuses differ only in letter case, and a null statusDescription throws as well.
        /// </summary>
        public OrderStatus GetInternalStatusFromVendorStatus(string statusDescription)
        {
            List<OrderStatus> orderStatuses = null;
            using (var uow = new VaultDataLayer.Models.OrderRepository())
            {
                // ToList runs the query while the repository is still open. The filtering on the
                // next line then works on the in-memory list.
                orderStatuses = uow.GetOrderStatuses().Where(s => s.PriorityRanking != null).ToList();
            }
            return orderStatuses.Where(s => s.Description.ToUpper() == statusDescription.ToUpper()).SingleOrDefault();

        }

        /// <summary>
        /// Moves this vendor's purchase orders out of currentStatus once their request has waited
        /// longer than the limit. Each order moved also gets an automation-failure note. Returns
        /// false only if loading the orders or the loop itself throws.
        /// </summary>
        public bool SwitchStatusOnStragglers(string currentStatus, int newStatusId, int elapsedMinutesUntilError)
        {
            bool success = true;
            try
            {

                List<VendorPurchaseOrder> priceUpdatedInQueueOrders = null;
                using (var uow = new VaultDataLayer.Models.OrderRepository())
                {
                    // Vendor names are upper-cased before comparison, so _vendorName must be upper
                    // case. For example, "ACME" matches a stored "Acme", but "Acme" matches
                    // nothing.
                    priceUpdatedInQueueOrders = uow.GetVendorPurchaseOrderByStatus(currentStatus).Where(p => p.Vendor.Name.ToUpper() == _vendorName).ToList();
                }
                foreach (VendorPurchaseOrder vo in priceUpdatedInQueueOrders)
                {
                    // Orders that never had a request sent, or that have no send time, are left
                    // alone because no elapsed time can be measured.
                    if (vo.RequestXml == null) continue;
                    if (!vo.RequestXmlDate.HasValue) continue;
                    // Example: request sent at 10:00 with a 30-minute limit gives a deadline of
                    // 10:30. At 10:29 the order is skipped; at 10:31 it is moved.
                    if (vo.RequestXmlDate.Value.AddMinutes(elapsedMinutesUntilError) >= DateTime.Now) continue;

                    // The status change and the note use separate repositories. If the status
                    // update fails and returns false, the note is still written.
                    UpdateVendorOrderLineStatus(vo.VendorPurchaseOrderId, newStatusId);
                    CreateNoteOnErrorFromOrderId("Automated processing in status " + currentStatus + " for more than " + elapsedMinutesUntilError + " minutes.", vo.OrderId); 
                }
            }
            catch (Exception ex)
            {
                success = false;
            }

            return success;
        }

    }

    /// <summary>
    /// Price and availability import for NewWave: the vendor CSV becomes a pipe-delimited bulk
    /// file, which the repository bulk-loads before running its update procedures.
    /// </summary>
    public class NewWavePriceAvailabilityFeed : BaseFeed
    {
        #region BaseFeed Overrides

        /// <summary>
        /// CurrentTaskRunDate is set before the readiness check, so every later step and the
        /// last-run date share one timestamp.
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;

            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        /// <summary>
        /// Step order matters. The bulk file must exist before the insert, and the category,
        /// product and new-product steps all read the imported rows, so they run only after a
        /// Completed import.
        /// </summary>
        public override void ProcessFeedFile()
        {
            TaskStatusEnum statusBulkFileCreation = TaskStatusEnum.Unkown;
            // Starts as Completed so that a skipped import, when the bulk file was not created,
            // does not count as Failed in OverallTaskStatus.
            TaskStatusEnum statusImportRecords = TaskStatusEnum.Completed; 
            TaskStatusEnum statusProcessProductUpdates = TaskStatusEnum.Unkown;
            TaskStatusEnum statusProcessCategoryUpdates = TaskStatusEnum.Unkown;
            TaskStatusEnum statusProcessNewProducts = TaskStatusEnum.Unkown;
            string localFilePath = null;
            string bulkFileName = null;

            try
            {
                statusBulkFileCreation = CreateBulkFile(out localFilePath, out bulkFileName);
                if (statusBulkFileCreation == TaskStatusEnum.Completed || statusBulkFileCreation == TaskStatusEnum.CompletedWithErrors)
                {
                    statusImportRecords = BulkInsertRecords(localFilePath);
                    if (statusImportRecords == TaskStatusEnum.Completed)
                    {
                        // Category updates run before product updates and new-product creation.
                        // The status of each later step does not depend on the earlier ones.
                        statusProcessCategoryUpdates = ProcessProductCategoryUpdates();
                        statusProcessProductUpdates = ProcessProductUpdates();
                        // General.UseNewProcess chooses between the generic per-task new-product
                        // query and the NewWave-specific one. Both report through the same status
                        // variable.
                        if (General.UseNewProcess)
                        {
                            statusProcessNewProducts = NewProcessNewProducts();
                        }
                        else
                        {
                            statusProcessNewProducts = ProcessNewProducts();
                        }
                    }
                }

                // Archiving the source file and deleting the bulk file happen even when the import
                // or a later step failed, as long as nothing threw.
                ArchiveFile();
                DeleteFile(bulkFileName);

            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Errors gathered by any step, including per-product errors, are sent as one HTML
                // list by email.
                if (TaskErrors.Any())
                {
                    StringBuilder errors = new StringBuilder();
                    errors.Append("Errors while performing " + TaskName + "<br />");
                    errors.Append("<ul>");
                    foreach (string e in TaskErrors)
                    {
                        errors.Append("<li>" + e + "</li>");
                    }
                    errors.Append("</ul>");
                    Email.SendErrorEmail(BLL.General.ProcessorName, TaskName, errors.ToString());
                    // TaskStatus is replaced only while it is still Unkown. A Cancelled value set
                    // inside a new-products loop, or CompletedWithErrors set by the catch, is
                    // kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = OverallTaskStatus(statusBulkFileCreation, statusImportRecords, statusProcessProductUpdates, statusProcessNewProducts, statusProcessCategoryUpdates);
                }

                // A Failed run leaves the last-run markers unchanged. Any other outcome moves them
                // forward to this run.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunFileDate = LastFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
                // Runs in finally so the local bulk file is removed even when an exception
                // interrupted the steps.
                DeleteFile(localFilePath);
            }
        }

        #endregion

        #region Import Steps Region

        /// <summary>
        /// Runs the repository's NewWave category update, keyed on the run timestamp, and reports
        /// the returned row count. The result is Completed, or Failed with an error recorded.
        /// </summary>
        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning New Wave Product Category Updates");
            try
            {
                int recordsUpdated = 0;
                using (var uow = new VaultDataLayer.Repositories.VendorFeedRepository())
                {
                    recordsUpdated = uow.PerformNewWaveProductCategoryUpdates(CurrentTaskRunDate);
                }

                ReportStatus(0, recordsUpdated.ToString() + " total records inserted");

                result = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing New Wave Category Updates: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            return result;
        }

        /// <summary>
        /// Creates products for NewWave rows that have no product yet, one at a time. Per-product
        /// failures become errors and CompletedWithErrors without stopping the loop. Only a failure
        /// outside the loop makes the result Failed.
        /// </summary>
        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            List<spGetNewNewWaveProducts_Result> newProds = new List<spGetNewNewWaveProducts_Result>();

            ReportStatus(0, "Processing New NewWave Products.");

            try
            {
                using (var uow = new VaultDataLayer.Repositories.VendorFeedRepository())
                {
                    newProds = uow.GetNewNewWaveProducts;
                }

                ReportStatus(0, newProds.Count().ToString() + " New products");

                CalvinoProductService ps = new CalvinoProductService(General.ProcessorUserId);
                int counter = 0;
                // The progress interval scales with the list size: 1500 rows report every 100, 500
                // rows every 50, and 150 rows every 25.
                int echoLocation = newProds.Count > 1000 ? 100 : newProds.Count > 200 ? 50 : 25;
                foreach (spGetNewNewWaveProducts_Result rec in newProds)
                {
                    counter++;
                    // Cancellation is checked before each product. The counter has already been
                    // advanced for the product not processed, so the message shows counter - 1.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (counter - 1).ToString() + " new Product updates were processed out of " + newProds.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    if ((counter % echoLocation) == 0)
                    {
                        ReportStatus(0, counter.ToString() + " Product updates processed");
                    }
                    List<String> errors = new List<string>();
                    try
                    {
                        // CreateNewProduct reports problems into the errors list; a thrown
                        // exception is added to the same list. Either way the product is reported
                        // with its VendorSku and the loop goes on.
                        ps.CreateNewProduct(rec, ref errors);
                    }
                    catch (Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }
                    if (errors.Any())
                    {
                        StringBuilder strErrors = new StringBuilder();
                        foreach (string err in errors)
                        {
                            strErrors.Append(err + "<br />");
                        }

                        AddError("Error creating Product for VendorSku " + rec.VendorSku + ": " + strErrors);
                        result = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                // Unkown at this point means no product produced an error. A cancelled run also
                // ends here as Completed, while TaskStatus itself holds Cancelled.
                if (result == TaskStatusEnum.Unkown)
                    result = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            finally
            {
                newProds = null;
            }

            return result;
        }

        /// <summary>
        /// Same flow as ProcessNewProducts, but the rows come from the generic new-vendor-products
        /// query for this TaskId. Progress is reported every 10 products rather than on a scaled
        /// interval.
        /// </summary>
        private TaskStatusEnum NewProcessNewProducts()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            List<spGetNewVendorProducts_Result> newProds = new List<spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + EntityName + " Products.");

            try
            {
                using (var uow = new VaultDataLayer.Repositories.VendorFeedRepository())
                {
                    // The query is keyed on TaskId, not on the vendor, so the task configuration
                    // decides which vendor's rows come back.
                    newProds = uow.GetNewVendorProducts(TaskId);
                }

                ReportStatus(0, newProds.Count().ToString() + " New products");

                CalvinoProductService ps = new CalvinoProductService(General.ProcessorUserId);
                int counter = 0;
                foreach (spGetNewVendorProducts_Result rec in newProds)
                {
                    counter++;
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (counter - 1).ToString() + " new Product updates were processed out of " + newProds.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    if ((counter % 10) == 0)
                    {
                        ReportStatus(0, counter.ToString()  + " Product updates processed");
                    }
                    List<String> errors = new List<string>();
                    try
                    {
                        ps.CreateNewProduct(rec, ref errors);
                    }
                    catch (Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }
                    if (errors.Any())
                    {
                        StringBuilder strErrors = new StringBuilder();
                        foreach (string err in errors)
                        {
                            strErrors.Append(err + "<br />");
                        }

                        AddError("Error creating Product for VendorSku " + rec.VendorSku + ": " + strErrors);
                        result = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                if (result == TaskStatusEnum.Unkown)
                    result = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            finally
            {
                newProds = null;
            }

            return result;
        }

        /// <summary>
        /// Runs the repository's NewWave product update for rows stamped with this run's timestamp.
        /// The result is Completed, or Failed with an error recorded.
        /// </summary>
        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing NewWave Product updates.");

            try
            {
                using (var uow = new VaultDataLayer.Repositories.VendorFeedRepository())
                {
                    uow.PerformNewWaveProductUpdates(CurrentTaskRunDate);
                }

                result = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductUpdates: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            return result;
        }

        /// <summary>
        /// Ranks step results as Failed over Cancelled over CompletedWithErrors over Completed. For
        /// example, one CompletedWithErrors plus one Cancelled gives Cancelled. Unkown values from
        /// skipped steps count as Completed. The import status is checked only for Failed and
        /// Cancelled; BulkInsertRecords returns only Completed or Failed.
        /// </summary>
        private TaskStatusEnum OverallTaskStatus(TaskStatusEnum statusBulkFileCreation, TaskStatusEnum statusImportRecords, TaskStatusEnum statusProcessProductUpdates, TaskStatusEnum statusProcessNewProducts,  TaskStatusEnum statusProcessPriceUpdates)
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;

            // The last parameter receives the category-update status, because ProcessFeedFile
            // passes it fifth.
            if (statusBulkFileCreation == TaskStatusEnum.Failed || statusProcessProductUpdates == TaskStatusEnum.Failed || statusImportRecords == TaskStatusEnum.Failed || statusProcessNewProducts == TaskStatusEnum.Failed || statusProcessPriceUpdates == TaskStatusEnum.Failed)
            {
                result = TaskStatusEnum.Failed;
            }
            else if (statusBulkFileCreation == TaskStatusEnum.Cancelled || statusProcessProductUpdates == TaskStatusEnum.Cancelled || statusImportRecords == TaskStatusEnum.Cancelled || statusProcessNewProducts == TaskStatusEnum.Cancelled || statusProcessPriceUpdates == TaskStatusEnum.Cancelled)
            {
                result = TaskStatusEnum.Cancelled;
            }
            else if (statusProcessProductUpdates == TaskStatusEnum.CompletedWithErrors || statusBulkFileCreation == TaskStatusEnum.CompletedWithErrors || statusProcessNewProducts == TaskStatusEnum.CompletedWithErrors || statusProcessPriceUpdates == TaskStatusEnum.CompletedWithErrors)
            {
                result = TaskStatusEnum.CompletedWithErrors;
            }
            else
            {
                result = TaskStatusEnum.Completed;
            }

            return result;
        }

        /// <summary>
        /// The whole pipe-delimited file is loaded in one repository call, and the inserted count
        /// is reported. Any exception makes the step Failed, which stops the later steps.
        /// </summary>
        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning NewWave Price Availability record import");
            try
            {
                int recordsImported = 0;
                using (var uow = new VaultDataLayer.Repositories.VendorFeedRepository())
                {
                    recordsImported = uow.BulkInsertNewWavePriceAvailability(localFilePath);
                }

                ReportStatus(0, recordsImported.ToString() + " total records inserted");

                result = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing NewWave Price Availability record import: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            return result;
        }

        /// <summary>
        /// Writes the 16-column header that the bulk file starts with. Data rows from
        /// CreateBulkFile must keep this column order. Returns false, with an error recorded, if
        /// the file cannot be created.
        /// </summary>
        private bool CreateExportFile(FileExport fileExport)
        {
            // The pipe delimiter has to match what the bulk insert expects, even though the file
            // gets a .csv extension.
            string delimiter = "|";
            try
            {
                StringBuilder sbHeader = new StringBuilder();
                sbHeader.Append("Item" + delimiter);
                sbHeader.Append("VendorSku" + delimiter);
                sbHeader.Append("Description1" + delimiter);
                sbHeader.Append("Description2" + delimiter);
                sbHeader.Append("VendorName" + delimiter);
                sbHeader.Append("Category" + delimiter);
                sbHeader.Append("Quantity" + delimiter);
                sbHeader.Append("BackOrderQuantity" + delimiter);
                sbHeader.Append("ListPrice" + delimiter);
                sbHeader.Append("SellPrice" + delimiter);
                sbHeader.Append("UnitOfMeasure" + delimiter);
                sbHeader.Append("Weight" + delimiter);
                sbHeader.Append("Rebates" + delimiter);
                sbHeader.Append("Length" + delimiter);
                sbHeader.Append("Width" + delimiter);
                sbHeader.Append("Height");
                fileExport.CreateFile(sbHeader.ToString());
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites the vendor CSV as the pipe-delimited bulk file under LocalFileImportPath. Both
        /// out values are set before any row is read, so the caller can delete the file afterwards.
        /// Errors are recorded through AddError, and the returned status is Completed in every
        /// path.
        /// </summary>
        private TaskStatusEnum CreateBulkFile(out string localFilePath, out string bulkFileName)
        {
            ReportStatus(0, "Beginning New Wave Price Availability Bulk File Creation");

            localFilePath = null;
            bulkFileName = null;
            try
            {

                FileExport fe = new FileExport(TaskName, CurrentTaskRunDate, LocalFileImportPath, "Bulk_NewWave_Pricing", ".csv");
                localFilePath = fe.ExportFilePathAndName;
                // Only the file name is passed back. ProcessFeedFile hands it to DeleteFile
                // separately from the full local path.
                bulkFileName = Path.GetFileName(fe.ExportFilePathAndName);
                if (CreateExportFile(fe))
                {
                    string delimiter = "|";
                    StringBuilder sbData = new StringBuilder();
                    
                    using (var reader = new Calvino.EnterpriseLibrary.ReadWriteCsv.CsvFileReader(FileImportPathAndName))
                    {
                        int counter = 0;
                        CsvRow row = new CsvRow();
                        while (reader.ReadRow(row))
                        {
                            counter++;
                            
                            // Row 1 of the vendor file is its own header. It is skipped because
                            // CreateExportFile already wrote the bulk header.
                            if (counter != 1)
                            {
                                int fieldCounter = 0;
                                foreach (string field in row)
                                {
                                    // The field at index 15, the 16th and Height column, gets no
                                    // trailing pipe. A 16-field row therefore yields exactly 16
                                    // columns, and any fields beyond it get a trailing pipe.
                                    if (fieldCounter != 15)
                                    { 
                                        sbData.Append(field + delimiter);
                                    }
                                    else
                                    {
                                        sbData.Append(field);
                                    }
                                    fieldCounter++;
                                }
                                // The source row number goes along with each row. The first data
                                // row is passed as "2".
                                fe.WriteRowToFile(sbData.ToString(), counter.ToString());
                                // The builder is reused across rows, so it must be cleared after
                                // each write, or rows would pile up.
                                sbData.Clear();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("Error creating New Wave Bulk File: " + ex.Message);
            }
            return TaskStatusEnum.Completed;
        }

        #endregion
    }

    /// <summary>
    /// Processes NotionsMarketing files (ship notices, statements and acknowledgements) by handing
    /// each pending file to FtpOrderUpdates.
    /// </summary>
    class NotionsMarketingInvoiceFeed : BaseFeed
    {
        #region Constants
        private const string VENDOR_NAME = "NotionsMarketing";

        #endregion

        #region BaseFeed Overrides

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;

            if (FileIsReadyToBeProcessed())
            {
                // FeedFileDate is set to the time of processing, not taken from any file, and
                // becomes TaskLastRunFileDate afterwards.
                FeedFileDate = DateTime.Now;
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            try
            {
                // Each file goes through the FtpOrderUpdates pipeline, which calls IdentifyFile to
                // decide how to read it. It is queued for removal only when working from the
                // remote source, then archived.
                foreach (var fileName in filesToProcess)
                {
                    var ftpUploader = new FtpOrderUpdates(this, VENDOR_NAME, LocalFileImportPath + fileName, IdentifyFile);
                    ftpUploader.Process();

                    if (!UseLocalFiles)
                        filesToRemove.Add(fileName);

                    ArchiveFile(fileName);
                }

                // Removal of processed files happens once after the loop. If any file throws, the
                // loop stops and no file queued so far is cleaned up.
                CleanUpProcessedFiles();
            }
            catch (Exception ex)
            {
                AddError(MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + " Error:\n" + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    Email.SendErrorEmail(BLL.General.ProcessorName, TaskName, ErrorsAsHtml());
                    // As in the NewWave feed, TaskStatus is replaced only while still Unkown, so a
                    // status set during processing survives.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }


        /// <summary>
        /// Classifies by case-insensitive substring, checked in order: a name holding both "VPSHIP"
        /// and "ACK" is an ASN. A name matching none of the three is Unknown, and the handling of
        /// that is left to FtpOrderUpdates.
        /// </summary>
        private FtpOrderUpdates.FileType IdentifyFile(string fileName)
        {
            var fileType = FtpOrderUpdates.FileType.Unknown;

            if (fileName.ToUpper().Contains("VPSHIP"))
                fileType = FtpOrderUpdates.FileType.ASN;
            else if (fileName.ToUpper().Contains("STMT"))
                fileType = FtpOrderUpdates.FileType.Invoice;
            else if (fileName.ToUpper().Contains("ACK"))
                fileType = FtpOrderUpdates.FileType.POAck;

            return fileType;
        }

        #endregion

    }

    /// <summary>
    /// Same file-by-file processing as NotionsMarketingInvoiceFeed, with the same name rules, run
    /// as a separate scheduled task.
    /// </summary>
    class NotionsMarketingOrderStatus : BaseFeed
    {
        #region Constants
        private const string VENDOR_NAME = "NotionsMarketing";

        #endregion

        #region BaseFeed Overrides

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;

            if (FileIsReadyToBeProcessed())
            {
                FeedFileDate = DateTime.Now;
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {

            try
            {
                // Each file is processed, queued for removal unless UseLocalFiles is set, and
                // archived. An exception on one file skips the rest and the cleanup.
                foreach (var fileName in filesToProcess)
                {
                    var ftpUploader = new FtpOrderUpdates(this, VENDOR_NAME, LocalFileImportPath + fileName, IdentifyFile);
                    ftpUploader.Process();

                    if (!UseLocalFiles)
                        filesToRemove.Add(fileName);

                    ArchiveFile(fileName);
                }

                CleanUpProcessedFiles();
            }
            catch (Exception ex)
            {
                AddError(MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + " Error:\n" + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    Email.SendErrorEmail(BLL.General.ProcessorName, TaskName, ErrorsAsHtml());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        /// <summary>
        /// The check order gives "VPSHIP" priority over "STMT" and "ACK"; for example,
        /// "vpship_ack.txt" is an ASN. Names without any of the three substrings are Unknown.
        /// </summary>
        private FtpOrderUpdates.FileType IdentifyFile(string fileName)
        {
            var fileType = FtpOrderUpdates.FileType.Unknown;

            if (fileName.ToUpper().Contains("VPSHIP"))
                fileType = FtpOrderUpdates.FileType.ASN;
            else if (fileName.ToUpper().Contains("STMT"))
                fileType = FtpOrderUpdates.FileType.Invoice;
            else if (fileName.ToUpper().Contains("ACK"))
                fileType = FtpOrderUpdates.FileType.POAck;

            return fileType;
        }

        #endregion
    }
}
