/*
 * Imports a vendor price file only on days 1 to 14 of each month, then runs product updates,
 * new-product creation and category inserts against the staged records. Only the first entry of
 * filesToProcess is handled per run. Its lines are counted first and the count is passed to the
 * bulk insert, after a .CSV copy, if present, is moved onto the expected path. Each step's status
 * is kept, and when no errors were recorded, OverallTaskStatus combines the four statuses into the
 * task's result. Both last-run dates are set to the run timestamp unless the task failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VaultDataLayer;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Calvino.ProductLibrary;
using SyteFen;
using SyteFen.BLL;

namespace SyteFen
{
    class SpRichardsProductPriceFeed : BaseFeed
    {
        /// <summary>
        /// Inclusive bounds on the day of the month that DoWork checks.
        /// </summary>
        private const int RUN_DAY_START = 1;
        private const int RUN_DAY_END = 14;

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            CurrentTaskRunDate = DateTime.Now;
            // The day check comes first and && short-circuits, so on the 15th or later
            // FileIsReadyToBeProcessed is never called and nothing runs.
            if (DateTime.Now.Day >= RUN_DAY_START
                &&
                (DateTime.Now.Day <= RUN_DAY_END && FileIsReadyToBeProcessed()))
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            // Steps that never run keep Unkown and are still passed to OverallTaskStatus.
            TaskStatusEnum insertPriceTask = TaskStatusEnum.Unkown;
            TaskStatusEnum productCategoryInsertTask = TaskStatusEnum.Unkown;
            TaskStatusEnum productUpdatesTask = TaskStatusEnum.Unkown;
            TaskStatusEnum newProductsTask = TaskStatusEnum.Unkown;

            try
            {
                if (filesToProcess.Any())
                {
                    // Only the first listed file is imported on this run.
                    string localFilePath = filesToProcess.First();

                    insertPriceTask = BulkInsertPriceRecords(LocalFileImportPath + localFilePath);

                    // Later steps run only after a Completed import. A CompletedWithErrors import,
                    // such as a file with too few lines, skips them.
                    if (insertPriceTask == TaskStatusEnum.Completed)
                    {
                        productUpdatesTask = ProcessProductUpdates();

                        if (General.UseNewProcess)
                        {
                            newProductsTask = NewProcessNewProducts();
                        }
                        else
                        {
                            newProductsTask = ProcessNewProducts();
                        }

                        productCategoryInsertTask = InsertProductCategories();
                    }

                    // Only a Failed import, which comes from an exception, keeps the file from
                    // being archived; a CompletedWithErrors import is still archived.
                    if (insertPriceTask == TaskStatusEnum.Failed)
                        TaskStatus = TaskStatusEnum.Failed;
                    else
                        ArchiveFile(localFilePath);
                }

                // Runs even when no file was listed.
                CleanUpProcessedFiles();
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    // With no recorded errors, the final status is derived from the four step
                    // statuses, including any left at Unkown.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = OverallTaskStatus(insertPriceTask, productUpdatesTask, newProductsTask, productCategoryInsertTask);
                }

                // Any status other than Failed, Cancelled included, advances both dates, and the
                // file date takes the run timestamp.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        /// <summary>When FTP pickup fails the file will still be .txt</summary>
        private int CountLinesAndRename(string localFilePath)
        {
            // Builds a second path by uppercasing the given one and replacing .TXT with .CSV. If
            // that file exists, it is moved onto the given path so the count and the import read
            // it. For price.txt it looks for PRICE.CSV, which matches on a case-insensitive file
            // system. If the move or the read throws, the error is recorded and 0 is returned,
            // which BulkInsertPriceRecords then treats as an empty file.
            int fileLineCount = 0;
            try
            {
                var csvFileName = localFilePath.ToUpper().Replace(".TXT", ".CSV");
                if (File.Exists(csvFileName))
                {
                    File.Move(csvFileName, localFilePath);
                }
                // Counts every line of the file, header and footer included.
                fileLineCount = File.ReadLines(localFilePath).Count();
            }
            catch (Exception ex)
            {
                AddError("Error preparing SpRichards Price file " + localFilePath + ": " + ex.Message);
            }
            return fileLineCount;
        }

        private TaskStatusEnum BulkInsertPriceRecords(string localFilePath)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            int fileLineCount = CountLinesAndRename(localFilePath);

            ReportStatus(0, "Beginning SpRichards Price record import");

            int? insertTotal;
            try
            {
                // For example, a 102-line file passes 101 to the repository, while a file of 0 or
                // 1 lines skips the import.
                if (fileLineCount > 1) // We expect records.. we expect header and footer rows
                {
                    using (VendorFeedRepository xRepo = new VendorFeedRepository())
                    {
                        insertTotal = xRepo.BulkInsertSpRichardsPrice(localFilePath, fileLineCount - 1);
                    }
                    ReportStatus(0, insertTotal.ToString() + " total records inserted");
                    // A null total counts as Completed. Zero or a negative total is recorded as an
                    // error but gives CompletedWithErrors rather than Failed, so the file is still
                    // archived.
                    if (insertTotal.HasValue && (insertTotal.Value <= 0))
                    {
                        AddError("Received record count is invalid: " + insertTotal.ToString());
                        taskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                    else
                    {
                        taskStatus = TaskStatusEnum.Completed;
                    }
                }
                else
                {
                    // Also reached when CountLinesAndRename failed and returned 0.
                    AddError("File contains no records (we expect header and footer rows): " + fileLineCount.ToString());
                    taskStatus = TaskStatusEnum.CompletedWithErrors;
                }
            }
            catch (Exception ex)
            {
                AddError("Error performing SpRichards Price record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Runs the repository's category insert with the shared run date; ProcessFeedFile calls it
        /// last, after new products have been created.
        /// </summary>
        private TaskStatusEnum InsertProductCategories()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing SpRichards Product Category inserts.");

            try
            {
                using (VendorFeedRepository xRepo = new VendorFeedRepository())
                {
                    xRepo.SpRichardsProductCategoryInserts(CurrentTaskRunDate);
                }

                taskStatus = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing InsertProductCategories: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Applies the repository's product updates for the run date; any exception becomes a
        /// recorded error and Failed.
        /// </summary>
        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing SpRichards Product updates.");

            try
            {
                using (VendorFeedRepository xRepo = new VendorFeedRepository())
                {
                    xRepo.PerformSpRichardsProductUpdates(CurrentTaskRunDate);
                }

                taskStatus = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductUpdates: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Fetches new products by TaskId and creates them one by one, catching each product's
        /// exception so one failure does not stop the rest. Cancellation sets the task-level
        /// TaskStatus, while the returned status reflects only product errors or a failed fetch.
        /// </summary>
        private TaskStatusEnum NewProcessNewProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            List<spGetNewVendorProducts_Result> newProducts = new List<spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + EntityName + " Products.");

            try
            {
                using (VendorFeedRepository xRepo = new VendorFeedRepository())
                {
                    newProducts = xRepo.GetNewVendorProducts(this.TaskId);
                }

                ReportStatus(0, newProducts.Count().ToString() + " New products");

                CalvinoProductService productService = new CalvinoProductService(General.ProcessorUserId);
                int recordsProcessed = 0;

                foreach (var newProduct in newProducts)
                {
                    recordsProcessed++;

                    //If stop is pressed cancel...
                    if (Worker.CancellationPending)
                    {
                        // recordsProcessed already counts the product that saw the stop, hence the
                        // minus one.
                        ReportStatus(0, "Task cancelled.  Only " + (recordsProcessed - 1).ToString()
                                            + " new Product updates were processed out of " + newProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    if (recordsProcessed % 10 == 0)
                    {
                        ReportStatus(0, recordsProcessed.ToString() + " Product updates processed");
                    }

                    List<string> errors = new List<string>();

                    try
                    {
                        productService.CreateNewProduct(newProduct, ref errors);
                    }
                    catch (Exception prdcEx)
                    {
                        errors.Add("Error creating product " + prdcEx.Message);
                    }

                    if (errors.Any())
                    {
                        var errorText = new StringBuilder();

                        foreach (var error in errors)
                        {
                            errorText.Append(error + "<br />");
                        }
                        AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + errorText.ToString());
                        taskStatus = TaskStatusEnum.CompletedWithErrors;
                        continue;
                    }
                }

                if (taskStatus == TaskStatusEnum.Unkown)
                    taskStatus = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }

            return taskStatus;

        }

        /// <summary>
        /// Repeats fetch-and-create passes until the repository returns an empty batch or a stop is
        /// requested. Unlike NewProcessNewProducts, CreateNewProduct is not wrapped here, so an
        /// exception from it ends every remaining pass and the method returns Failed.
        /// </summary>
        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            List<spGetNewSPRichardsProducts_Result> newProducts = null;

            ReportStatus(0, "Processing New SpRichards Products.");

            try
            {
                while (true)
                {
                    newProducts = new List<spGetNewSPRichardsProducts_Result>();
                    // A fresh repository is opened for each pass, so each batch comes from a
                    // separate query.
                    using (VendorFeedRepository xRepo = new VendorFeedRepository())
                    {
                        newProducts = xRepo.GetNewSPRichardsProducts;
                    }

                    // An empty batch is the normal way out of the loop.
                    if (newProducts.Count() == 0)
                        break;

                    ReportStatus(0, newProducts.Count().ToString() + " New products");

                    CalvinoProductService productService = new CalvinoProductService(General.ProcessorUserId);
                    int recordsProcessed = 0;
                    // The progress interval scales with batch size: every 100th product for more
                    // than 1000, every 50th for 201 to 1000, otherwise every 25th. A batch of 500
                    // reports at 50, 100 and so on.
                    int reportAfterCount = newProducts.Count > 1000 ? 100 : (newProducts.Count > 200 ? 50 : 25);

                    foreach (var newProduct in newProducts)
                    {
                        recordsProcessed++;

                        //If stop is pressed cancel...
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (recordsProcessed - 1).ToString()
                                                + " new Product updates were processed out of " + newProducts.Count().ToString());
                            TaskStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        if (recordsProcessed % reportAfterCount == 0)
                        {
                            ReportStatus(0, recordsProcessed.ToString() + " Product updates processed");
                        }

                        List<string> errors = new List<string>();

                        productService.CreateNewProduct(newProduct, ref errors);

                        if (errors.Any())
                        {
                            // All messages for one product form a single error entry, joined with
                            // HTML line breaks.
                            AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + string.Join("<br />", errors));
                            taskStatus = TaskStatusEnum.CompletedWithErrors;
                        }
                    }

                    // The break above leaves only the foreach, so this check is needed to leave
                    // the outer loop as well.
                    if (Worker.CancellationPending)
                        break;
                }

                // Unkown means every pass ended without product errors.
                if (taskStatus == TaskStatusEnum.Unkown)
                    taskStatus = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }

            return taskStatus;

        }

    }
}
