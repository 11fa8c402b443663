/*
 * Runs the vendor price and availability import as a BaseFeed task: DoWork checks for a ready feed
 * file, and ProcessFeedFile then drives the steps in order. CreateBulkFile rewrites the vendor CSV
 * into a comma-delimited bulk file, with one CsvSuppliesNetworkPriceAvailabilityFile per data row.
 * BulkInsertRecords loads that file through VendorFeedRepository. Only after a successful load do
 * category updates, product updates and new-product creation run. Each step reports problems
 * through AddError rather than throwing, so the shared TaskErrors list decides, in the finally
 * block, whether an error email is sent and how TaskStatus ends. The last-run dates are also
 * written there for the next run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Calvino.ProductLibrary;
using Calvino.WorkflowLibrary;
using VaultDataLayer.Repositories;
using VaultDbModel;
using SyteFen.BLL;

namespace SyteFen
{
    class SuppliesNetworkPriceAvailabilityFeed : BaseFeed
    {
        #region Public Methods
        public override void DoWork()
        {
            //  Report Status
            ReportStatus(0, "Processing " + this.TaskName);

            //  Get the Current Run Date / Time
            CurrentTaskRunDate = DateTime.Now;

            //  Populate Properties
            PopulateProperties();

            // When no file date has been stored yet, a fixed starting date is put in its place
            // before the readiness check.
            if (TaskLastRunFileDate == null)
            {
                TaskLastRunFileDate = new DateTime(2016, 4, 29);
            }

            //  Check File
            if (FileIsReadyToBeProcessed())
            {
                // When the check finds no file, none of ProcessFeedFile's status handling or date
                // updates run for this call.
                ProcessFeedFile();
            }
        }

        /// <summary>
        /// Relies on DoWork having set CurrentTaskRunDate first, since the bulk file and the
        /// repository update calls both take it.
        /// </summary>
        public override void ProcessFeedFile()
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;
            TaskStatusEnum statusResult2 = TaskStatusEnum.Unkown;

            // localBulkFile receives the full path handed to the bulk insert; bulkFileName
            // receives only the file name, which DeleteFile gets at the end.
            string localBulkFile = null;
            string bulkFileName = null;

            try
            {
                //  Step 1
                //  Pre-process the Inventory and Pricing File
                //  Create a new bulk insert file. 
                statusResult = CreateBulkFile(out localBulkFile, out bulkFileName);

                //  Must complete or be completed only with errors
                if (statusResult == TaskStatusEnum.Completed || statusResult == TaskStatusEnum.CompletedWithErrors)
                {
                    statusResult2 = BulkInsertRecords(localBulkFile);

                    //  Must complete or be completed only with errors
                    if (statusResult2 == TaskStatusEnum.Completed || statusResult2 == TaskStatusEnum.CompletedWithErrors)
                    {
                        // The results of these three steps are not checked; a failure in any of
                        // them is recorded through AddError, which makes the finally block send
                        // the error email and end the task as CompletedWithErrors rather than
                        // Failed.
                        ProcessProductCategoryUpdates();
                        ProcessProductUpdates();

                        //  Process new products
                        if (SyteFen.BLL.General.UseNewProcess)
                        {
                            NewProcessNewProducts();
                        }
                        else
                        {
                            ProcessNewProducts();
                        }
                    }
                    else
                    {
                        // Only a failed bulk insert sets Failed here, which skips ArchiveFile and
                        // later leaves TaskLastRunFileDate unchanged.
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }

                //  Archive local file
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    ArchiveFile();
                }

                //  Delete the bulk upload file if it was created.
                DeleteFile(bulkFileName);
            }
            catch (Exception exMain)
            {
                AddError("An error occured while ProcessFile. Error: " + exMain.Message);
                // An unexpected exception replaces any earlier status with CompletedWithErrors, so
                // the finally block still advances TaskLastRunFileDate.
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                //  Ensure that we update the Archive / Cleanup Status AND the Overall Task Status

                // Report error if needed and set Task Status
                if (TaskErrors.Any())
                {
                    StringBuilder sbEmailBody = new StringBuilder();
                    string errorMessage;

                    sbEmailBody.Append("Errors while performing " + TaskName + "<br />");
                    sbEmailBody.Append("<ul>");

                    foreach (var error in this.TaskErrors)
                    {
                        sbEmailBody.Append("<li>" + error + "</li>");
                    }
                    sbEmailBody.Append("</ul>");

                    errorMessage = sbEmailBody.ToString();

                    //  Report all errors to support
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, errorMessage.ToString());

                    // A status set earlier, such as Failed, Cancelled or CompletedWithErrors, is
                    // kept; only Unkown is resolved here, e.g. a run with no errors and no
                    // explicit status ends as Completed.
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

                //  Set the Last Task Run file date
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                {
                    // FeedFileDate is stored only for Completed or CompletedWithErrors, so a
                    // Failed or Cancelled run keeps the previous file date; TaskLastRunDate below
                    // is updated on every run.
                    TaskLastRunFileDate = FeedFileDate;
                }

                // Set Task Last Run Date
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Delegates the whole update to one repository call keyed on CurrentTaskRunDate and
        /// reports the count it returns; an exception becomes an AddError entry and a Failed result
        /// that ProcessFeedFile does not read.
        /// </summary>
        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Supplies Network Product Category Updates");

            try
            {
                int recordCount;

                using (VendorFeedRepository vfr = new VendorFeedRepository())
                {
                    recordCount = vfr.PerformSuppliesNetworkProductCategoryUpdates(CurrentTaskRunDate);
                }

                ReportStatus(0, recordCount.ToString() + " total records inserted");

                statusResult = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Supplies Network Category Updates: " + ex.Message);
                statusResult = TaskStatusEnum.Failed;
            }

            return statusResult;
        }

        /// <summary>
        /// Same pattern as the category step, with the product update call; its count is reported
        /// as records processed.
        /// </summary>
        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Supplies Network Product Updates");

            try
            {
                int recordCount;

                using (VendorFeedRepository vfr = new VendorFeedRepository())
                {
                    recordCount = vfr.PerformSuppliesNetworkProductUpdates(CurrentTaskRunDate);
                }

                ReportStatus(0, recordCount.ToString() + " total records processed");

                statusResult = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Supplies Network Updates: " + ex.Message);
                statusResult = TaskStatusEnum.Failed;
            }

            return statusResult;
        }

        /// <summary>
        /// Hands the full bulk file path to the repository; recordCount is nullable, and a null
        /// count prints as an empty string, giving just " total records inserted".
        /// </summary>
        private TaskStatusEnum BulkInsertRecords(string bulkFilePath)
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Supplies Network Product record import");

            try
            {
                int? recordCount;

                using (VendorFeedRepository vfr = new VendorFeedRepository())
                {
                    recordCount = vfr.BulkInsertSuppliesNetworkPriceAvailability(bulkFilePath);
                }

                ReportStatus(0, recordCount.ToString() + " total records inserted");

                statusResult = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Bulk Supplies Network Product record import: " + ex.Message);
                statusResult = TaskStatusEnum.Failed;
            }

            return statusResult;
        }

        /// <summary>
        /// Fetches the new products for this TaskId and creates them one at a time, carrying on
        /// past a failed product so the rest are still attempted.
        /// </summary>
        private TaskStatusEnum NewProcessNewProducts()
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            List<spGetNewVendorProducts_Result> vendorProducts = new List<spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + this.EntityName + " Products.");

            try
            {
                using (VendorFeedRepository vfr = new VendorFeedRepository())
                {
                    vendorProducts = vfr.GetNewVendorProducts(TaskId);
                }

                ReportStatus(0, vendorProducts.Count().ToString() + " New products");

                CalvinoProductService CalvinoProduct = new CalvinoProductService(General.ProcessorUserId);

                int count = 0;

                foreach (spGetNewVendorProducts_Result p in vendorProducts)
                {
                    //  Count Sent Records
                    count++;

                    //  Ensure now cancellation is pending
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (count - 1).ToString() + " new Product updates were processed out of " + vendorProducts.Count().ToString());

                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    //  Report Status
                    if ((count % 10) == 0)
                    {
                        ReportStatus(0, count.ToString() + " Product updates processed");
                    }

                    //  Process Supplies Network product insert
                    List<string> ErrorMessages = new List<string>();

                    try
                    {
                        //  NOTE: the errors generated by this insert would NOT bubble up, i.e. the outer catch would NOT
                        //  pick it up when an Error is generated because of the async nature of the insert
                        //  Therefore we we will use callback logging
                        CalvinoProduct.CreateNewProduct(p, ref ErrorMessages);
                    }
                    catch (Exception ex)
                    {
                        ErrorMessages.Add("Error creating product " + ex.Message);
                    }

                    // Report error if needed
                    if (ErrorMessages.Any())
                    {
                        StringBuilder sbEmailBody = new StringBuilder();
                        string errors;

                        foreach (string error in ErrorMessages)
                        {
                            sbEmailBody.Append(error + "<br />");
                        }

                        errors = sbEmailBody.ToString();

                        AddError("Error creating Product for VendorSku " + p.VendorSku + ": " + errors);

                        statusResult = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                // Still Unkown only when no product had errors, which includes an empty list and a
                // cancelled loop, so those cases return Completed.
                if (statusResult == TaskStatusEnum.Unkown)
                {
                    statusResult = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                statusResult = TaskStatusEnum.Failed;
            }
            finally
            {
                vendorProducts = null;
            }

            return statusResult;
        }

        /// <summary>
        /// Same loop as NewProcessNewProducts, but the list comes from a vendor-specific repository
        /// member that takes no TaskId; used when General.UseNewProcess is false.
        /// </summary>
        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            List<spGetNewSuppliesNetworkProducts_Result> suppliesNetworkProducts = new List<spGetNewSuppliesNetworkProducts_Result>();

            ReportStatus(0, "Processing New Supplies Network Products.");

            try
            {
                using (VendorFeedRepository vfr = new VendorFeedRepository())
                {
                    suppliesNetworkProducts = vfr.GetNewSuppliesNetworkProducts;
                }

                ReportStatus(0, suppliesNetworkProducts.Count().ToString() + " New products");

                CalvinoProductService CalvinoProduct = new CalvinoProductService(General.ProcessorUserId);

                int count = 0;

                foreach (spGetNewSuppliesNetworkProducts_Result p in suppliesNetworkProducts)
                {
                    //  Count Sent Records
                    count++;

                    //  Ensure now cancellation is pending
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (count - 1).ToString() + " new Product updates were processed out of " + suppliesNetworkProducts.Count().ToString());

                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    //  Report Status
                    if ((count % 10) == 0)
                    {
                        ReportStatus(0, count.ToString() + " Product updates processed");
                    }

                    //  Process Supplies Network product insert
                    List<string> ErrorMessages = new List<string>();

                    try
                    {
                        //  NOTE: the errors generated by this insert would NOT bubble up, i.e. the outer catch would NOT
                        //  pick it up when an Error is generated because of the async nature of the insert
                        //  Therefore we we will use callback logging
                        CalvinoProduct.CreateNewProduct(p, ref ErrorMessages);
                    }
                    catch (Exception ex)
                    {
                        ErrorMessages.Add("Error creating product " + ex.Message);
                    }

                    // Report error if needed
                    if (ErrorMessages.Any())
                    {
                        StringBuilder sbEmailBody = new StringBuilder();
                        string errors;

                        foreach (string error in ErrorMessages)
                        {
                            sbEmailBody.Append(error + "<br />");
                        }

                        errors = sbEmailBody.ToString();

                        AddError("Error creating Product for VendorSku " + p.VendorSku + ": " + errors);

                        statusResult = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                if (statusResult == TaskStatusEnum.Unkown)
                {
                    statusResult = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                statusResult = TaskStatusEnum.Failed;
            }
            finally
            {
                suppliesNetworkProducts = null;
            }

            return statusResult;
        }

        /// <summary>
        /// The bulk file's folder comes from the LocalFilePath task parameter, not from the import
        /// folder; FileExport also receives TaskName, the run date, a name prefix and the
        /// extension.
        /// </summary>
        private TaskStatusEnum CreateBulkFile(out string localFilePath, out string bulkFileName)
        {
            ReportStatus(0, "Beginning Supplies Network Price Availability Bulk File Creation");

            // Both out values start as null so they are assigned even if FileExport throws, in
            // which case ProcessFeedFile passes the nulls on.
            localFilePath = null;
            bulkFileName = null;

            try
            {
                FileExport feExport = new FileExport(TaskName, CurrentTaskRunDate, Calvino.EnterpriseLibrary.StringUtil.GetDictionaryValueByKey(this.TaskParams, "LocalFilePath") , "Bulk_SuppliesNetwork_Pricing", ".txt");
                localFilePath = feExport.ExportFilePathAndName;
                bulkFileName = Path.GetFileName(feExport.ExportFilePathAndName);

                // Rows are written only when the header was created; otherwise no data rows are
                // written.
                if (CreateExportFile(feExport))
                {
                    StringBuilder sbLine = new StringBuilder();

                    // The source path is built by plain string concatenation, so
                    // LocalFileImportPath has to end with a directory separator.
                    using (CsvFileReader csvReader = new CsvFileReader(LocalFileImportPath + LocalFileName))
                    {
                        int lineCnt = 0;

                        CsvRow row = new CsvRow();

                        // ReadRow refills the same CsvRow each time; the constructor below copies
                        // the values into its own properties before the next read.
                        while (csvReader.ReadRow(row))
                        {
                            lineCnt++;

                            // The first row is the vendor's header and is skipped; the output's
                            // header comes from CreateExportFile instead.
                            if (lineCnt != 1)
                            {
                                CsvSuppliesNetworkPriceAvailabilityFile snpaFile = new CsvSuppliesNetworkPriceAvailabilityFile(row);
                                // A row that failed to parse yields an empty builder, so an empty
                                // string is still written for it; lineCnt is passed along as the
                                // source row number.
                                sbLine = snpaFile.ToCsv();
                                feExport.WriteRowToFile(sbLine.ToString(), lineCnt.ToString());
                                sbLine.Clear();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is recorded, but the return value stays the same, so ProcessFeedFile
                // still goes on to the bulk insert.
                AddError("Error creating SuppliesNetwork Bulk File: " + ex.Message);
            }

            //  Need to return complete to process file, otherwise it just gets archived
            return TaskStatusEnum.Completed;             
        }

        /// <summary>
        /// The header names line up by position with ToCsv's 23 output columns, so adding or moving
        /// a column means changing both in the same order; returns false only when writing the
        /// header throws, after recording the error.
        /// </summary>
        private Boolean CreateExportFile(FileExport fileExport)
        {
            string HD = ",";

            try
            {
                StringBuilder sbHeader = new StringBuilder();

                sbHeader.Append("ReferenceId" + HD);
                sbHeader.Append("OemNumber" + HD);
                sbHeader.Append("Retail" + HD);
                sbHeader.Append("Cost" + HD);
                sbHeader.Append("HardCopyDescription" + HD);
                sbHeader.Append("EShortDescription" + HD);
                sbHeader.Append("ELongDescription" + HD);
                sbHeader.Append("Manufacturer" + HD);
                sbHeader.Append("Mac" + HD);
                sbHeader.Append("Uom" + HD);
                sbHeader.Append("Dimensions" + HD);
                sbHeader.Append("Length" + HD);
                sbHeader.Append("Width" + HD);
                sbHeader.Append("Height" + HD);
                sbHeader.Append("SellWeight" + HD);
                sbHeader.Append("ProductCategory" + HD);
                sbHeader.Append("ProductType" + HD);
                sbHeader.Append("QohStl" + HD);
                sbHeader.Append("QohCar" + HD);
                sbHeader.Append("QohDal" + HD);
                sbHeader.Append("QohFrn" + HD);
                sbHeader.Append("Upc" + HD);
                sbHeader.Append("CountryOfOrigin");

                fileExport.CreateFile(sbHeader.ToString());
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }

            return true;
        }

        private void PopulateProperties()
        {
        }
        #endregion        
    }
}
