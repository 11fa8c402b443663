/*
 * Imports a DouglasStewart price-and-availability feed file and then runs four steps in a fixed
 * order: category inserts, product updates, creation of new products, and archiving of the file.
 * All four run only if the bulk load succeeds. DoWork records one run timestamp, which the
 * category and update procedures both receive, and supplies a default last-file date before
 * checking FileIsReadyToBeProcessed. General.UseNewProcess chooses whether new products come from
 * the generic TaskId query or the DouglasStewart-specific one. Each step logs failures with
 * AddError instead of throwing. ProcessFeedFile's finally block emails the collected TaskErrors as
 * HTML and decides TaskStatus and the saved dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultDataLayer.Repositories;
using Calvino.ProductLibrary;
using SyteFen.BLL;

namespace SyteFen
{
    public class DouglasStewartPriceAvailabilityFeed : BaseFeed
    {
        public DouglasStewartPriceAvailabilityFeed()
        {
        }

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            // Shared by the category insert and product update procedures, and stored as
            // TaskLastRunDate at the end.
            CurrentTaskRunDate = System.DateTime.Now;

            if (!TaskLastRunFileDate.HasValue)
                TaskLastRunFileDate = new DateTime(2015, 10, 1); // Set the last run date to the date this feed layout was created

            if (FileIsReadyToBeProcessed())
                ProcessFeedFile();
        }

        public override void ProcessFeedFile()
        {
            try
            {
                // Nothing after the bulk load runs unless it completes. A failed load marks the
                // task Failed and leaves the file unarchived.
                if (BulkInsertRecords() == TaskStatusEnum.Completed)
                {
                    // Categories are inserted before product updates and new-product creation run.
                    // Neither this step's nor the update step's status is checked; their failures
                    // appear only in TaskErrors.
                    ProcessProductCategoryUpdates();

                    ProcessProductUpdates();

                    // The flag only changes where the new-product list comes from. Creation is the
                    // same in both branches.
                    if (General.UseNewProcess)
                        NewProcessNewProducts();
                    else
                        ProcessNewProducts();

                    ArchiveFile();
                }
                else
                    TaskStatus = TaskStatusEnum.Failed;
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                // Exceptions not caught by a step end as CompletedWithErrors, which still counts
                // as a completed run when the dates are saved.
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // All gathered errors are wrapped in an HTML list with one item each and sent in a
                // single email.
                if (TaskErrors.Any())
                {
                    var builder = new StringBuilder();
                    builder.Append("Errors while performing " + TaskName + "<br />");
                    builder.Append("<ul>");
                    foreach (string error in TaskErrors)
                        builder.Append("<li>" + error + "</li>");
                    builder.Append("</ul>");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, builder.ToString());
                    // Unkown becomes CompletedWithErrors if errors were logged, or Completed if
                    // none were.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }
                // Completed and CompletedWithErrors both move the processed file date forward.
                // Failed keeps the old one.
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    // The stored value after this block is LastFileDate.
                    TaskLastRunFileDate = LastFileDate;
                }
                // Saved on every run, whatever the status.
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning DouglasStewart Product Category Updates");

            try
            {
                using (var db = new VendorFeedRepository())
                {
                    // Passes the run timestamp to the insert procedure. A null count shows as an
                    // empty string in the message.
                    int? numberOfRecords = db.PerformDouglasStewartProductCategoryInserts(CurrentTaskRunDate);
                    ReportStatus(0, numberOfRecords.ToString() + " total records inserted");
                }

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing DouglasStewart Category Updates: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning DouglasStewart Product Updates");

            try
            {
                using (var db = new VendorFeedRepository())
                {
                    // Applies the loaded rows to existing products using the same run timestamp as
                    // the category step.
                    int? numberOfRecords = db.PerformDouglasStewartProductUpdates(CurrentTaskRunDate);
                    ReportStatus(0, numberOfRecords.ToString() + " total records processed");
                }

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing DouglasStewart Updates: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning DouglasStewart Product record import");

            try
            {
                using (var db = new VendorFeedRepository())
                {
                    // Loads the whole file at FileImportPathAndName in one call. Any exception
                    // becomes an error entry and a Failed result.
                    int? numberOfRecords = db.BulkInsertDouglasStewartPriceAvailability(FileImportPathAndName);
                    ReportStatus(0, numberOfRecords.ToString() + " total records inserted");
                }

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Bulk DouglasStewart Product record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;

        }

        /// <summary>
        /// Creates each product that the TaskId query reports as new. It returns
        /// CompletedWithErrors if any product logged errors, Failed if fetching or service setup
        /// threw, and Completed otherwise.
        /// </summary>
        private TaskStatusEnum NewProcessNewProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            var vendorNewProducts = new List<VaultDbModel.spGetNewVendorProducts_Result>();
            var vendorNewProductCount = 0;
            ReportStatus(0, "Processing New " + EntityName + " Products.");

            try
            {
                using (var db = new VendorFeedRepository())
                {
                    vendorNewProducts = db.GetNewVendorProducts(TaskId);
                    // Counted once so the cancellation message can cite the total without
                    // recounting.
                    vendorNewProductCount = vendorNewProducts.Count();
                }

                ReportStatus(0, vendorNewProductCount.ToString() + " New products");

                var calvinoProdSrv = new CalvinoProductService(SyteFen.BLL.General.ProcessorUserId);

                int itemNumber = 0;
                foreach (var vendorNewProduct in vendorNewProducts)
                {
                    itemNumber++;
                    // Checked before each product. Cancelling while on item 5 reports 4 done out
                    // of the total and leaves the loop.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (itemNumber - 1).ToString() + " new Product updates were processed out of " + vendorNewProductCount);
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    else
                    {
                        // Progress appears every tenth product: 10, 20, 30 and so on.
                        if (itemNumber % 10 == 0)
                            ReportStatus(0, itemNumber.ToString() + " Product updates processed");
                    }

                    var vendorErrors = new List<string>();

                    // Create New CALVINO Products
                    try
                    {
                        // The service may add messages to the ref list or throw. Both paths are
                        // handled per product, so the loop continues to the next one.
                        calvinoProdSrv.CreateNewProduct(vendorNewProduct, ref vendorErrors);
                    }
                    catch (Exception ex)
                    {
                        vendorErrors.Add("Error creating product " + ex.Message);
                    }

                    // All messages for one product are joined with line breaks into a single
                    // TaskErrors entry keyed by VendorSku.
                    if (vendorErrors.Any())
                    {
                        var builder = new StringBuilder();
                        foreach (string error in vendorErrors)
                            builder.Append(error + "<br />");

                        AddError("Error creating Product for VendorSku " + vendorNewProduct.VendorSku + ": " + builder.ToString());
                        taskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                // Unkown at this point means every attempted product went through without errors.
                if (taskStatus == TaskStatusEnum.Unkown)
                    taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                // Covers failures before or outside the per-product handling, such as fetching the
                // list or constructing the service.
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                vendorNewProducts = null; // Cleanup memory
            }

            return taskStatus;
        }

        /// <summary>
        /// Same per-product creation as NewProcessNewProducts, but the list comes from the
        /// DouglasStewart-specific query.
        /// </summary>
        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            var vendorNewProducts = new List<VaultDbModel.spGetNewDouglasStewartProducts_Result>();
            ReportStatus(0, "Processing New DouglasStewart Products.");

            try
            {
                using (var db = new VendorFeedRepository())
                {
                    // Read as a property with no task id. The list is materialised before the
                    // repository is disposed.
                    vendorNewProducts = db.GetNewDouglasStewartProducts;
                }

                ReportStatus(0, vendorNewProducts.Count().ToString() + " New products");

                var calvinoProdSrv = new CalvinoProductService(SyteFen.BLL.General.ProcessorUserId);

                int itemNumber = 0;
                foreach (var vendorNewProduct in vendorNewProducts)
                {
                    itemNumber++;
                    if (Worker.CancellationPending)
                    {
                        // Reports the products finished before the current one, against a fresh
                        // count of the list.
                        ReportStatus(0, "Task cancelled.  Only " + (itemNumber - 1).ToString() + " new Product updates were processed out of " + vendorNewProducts.Count());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    else
                    {
                        if (itemNumber % 10 == 0)
                            ReportStatus(0, itemNumber.ToString() + " Product updates processed");
                    }

                    var vendorErrors = new List<string>();

                    // Create New CALVINO Products
                    try
                    {
                        calvinoProdSrv.CreateNewProduct(vendorNewProduct, ref vendorErrors);
                    }
                    catch (Exception ex)
                    {
                        vendorErrors.Add("Error creating product " + ex.Message);
                    }

                    if (vendorErrors.Any())
                    {
                        var builder = new StringBuilder();
                        foreach (string error in vendorErrors)
                            builder.Append(error + "<br />");

                        AddError("Error creating Product for VendorSku " + vendorNewProduct.VendorSku + ": " + builder.ToString());
                        taskStatus = TaskStatusEnum.CompletedWithErrors;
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
                vendorNewProducts = null; // Cleanup memory
            }

            return taskStatus;
        }
    }
}
