/*
 * Imports a vendor price and availability feed file into the database through a bulk insert, then
 * applies category and product updates, creates new products, runs a cleanup and archives the
 * file. DoWork sets a default last file date when none is stored and starts ProcessFeedFile only
 * when the base class reports a file ready. Each step method catches its own exceptions, records
 * them with AddError and returns a TaskStatusEnum. Only the bulk insert's result decides whether
 * the other steps run. ProcessFeedFile's finally block emails errors and settles the task status
 * and the run and file dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using SyteFen.BLL;
using Calvino.ProductLibrary;
using Calvino.ProductLibrary.Essendant;
using VaultDataLayer.Repositories;

namespace SyteFen
{
    public class EssendantPriceAvailabilityFeed : BaseFeed
    {
        #region Constructor

        public EssendantPriceAvailabilityFeed()
            : base()
        {
        }

        #endregion Constructor

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;

            // A first run has no stored file date, so a fixed default is set before
            // FileIsReadyToBeProcessed is consulted.
            if (!TaskLastRunFileDate.HasValue)
            {
                TaskLastRunFileDate = new DateTime(2015, 10, 1);
            }

            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            try
            {
                // The later steps run in this fixed order and their returned statuses are ignored.
                // A failure in any of them shows only through TaskErrors, which turns an Unkown
                // status into CompletedWithErrors in the finally block.
                if (BulkInsertRecords() == TaskStatusEnum.Completed)
                {
                    ProcessProductCategoryUpdates();
                    ProcessProductUpdates();
                    // Chooses between the task-scoped new-product query, which has per-product
                    // exception handling, and the vendor-specific query, which does not.
                    if (General.UseNewProcess)
                    {
                        NewProcessNewProducts();
                    }
                    else
                    {
                        ProcessNewProducts();
                    }
                    // Cleanup and archiving still run when new-product creation was cancelled or
                    // reported errors.
                    PerformPostImportCleanup();
                    ArchiveFile();
                }
                else
                {
                    // A failed bulk insert skips every other step, archiving included, and the
                    // Failed status also blocks the file date update in finally.
                    TaskStatus = TaskStatusEnum.Failed;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (TaskErrors.Count > 0)
                {
                    StringBuilder errors = new StringBuilder();
                    errors.Append("Errors while performing " + TaskName + "<br />");
                    errors.Append("<ul>");
                    foreach (string err in TaskErrors)
                    {
                        errors.Append("<li>" + err + "</li>");
                    }
                    errors.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, errors.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // Only completed runs advance the file date; Failed and Cancelled runs keep the
                // previous one. The run date below is written for every outcome.
                if ((TaskStatus == TaskStatusEnum.Completed) || (TaskStatus == TaskStatusEnum.CompletedWithErrors))
                {
                    TaskLastRunFileDate = FeedFileDate;
                }

                TaskLastRunDate = CurrentTaskRunDate;

            }

        }

        #region Private Methods

        /// <summary>
        /// Cleanup receives CurrentTaskRunDate, the same value passed to the category and product
        /// updates.
        /// </summary>
        private TaskStatusEnum PerformPostImportCleanup()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Essendant Post Import Cleanup");
            try
            {
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    repository.PerformEssendantPostImportCleanup(CurrentTaskRunDate);
                }

                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Essendant Post Import Cleanup: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            return result;
        }

        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Essendant Product Category Updates");
            try
            {
                int? count;
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    count = repository.PerformEssendantProductCategoryUpdates(CurrentTaskRunDate);
                }
                // count is nullable, so a null count prints no number before the text.
                ReportStatus(0, count.ToString() + " total records inserted");
                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Essendant Category Updates: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            return result;
        }

        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Essendant Product Updates");
            try
            {
                int? count;
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    count = repository.PerformEssendantProductUpdates(CurrentTaskRunDate);
                }
                ReportStatus(0, count.ToString() + " total records processed");
                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Essendant Updates: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            return result;
        }

        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Essendant Product record import");
            try
            {
                int? count;
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    // The repository is given the feed's file path. Any exception marks this step
                    // Failed, which stops the rest of the feed run.
                    count = repository.BulkInsertEssendantPriceAvailability(FileImportPathAndName);
                }
                ReportStatus(0, count.ToString() + " total records inserted");
                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Bulk Essendant Product record import: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            return result;
        }

        /// <summary>
        /// Fetches the new products for this task and creates each one through
        /// CalvinoProductService. It checks for cancellation before each product and reports
        /// progress every tenth product. An exception from one product is logged like a returned
        /// error, so the loop continues. The result is CompletedWithErrors if any product reported
        /// errors, Failed if fetching or setup threw, and Completed otherwise. That includes a
        /// cancellation with no errors, since break leaves result at Unkown.
        /// </summary>
        private TaskStatusEnum NewProcessNewProducts()
        {
            var result = TaskStatusEnum.Unkown;
            var newProducts = new List<VaultDbModel.spGetNewVendorProducts_Result>();
            ReportStatus(0, "Processing New " + EntityName + " Products.");
            try
            {
                using (var repo = new VendorFeedRepository())
                {
                    newProducts = repo.GetNewVendorProducts(TaskId);
                }

                ReportStatus(0, "" + newProducts.Count.ToString() + " New products");
                var productService = new CalvinoProductService(General.ProcessorUserId);
                var processedCount = 0;

                foreach (var newProduct in newProducts)
                {
                    processedCount = processedCount + 1;
                    // processedCount already counts the product not yet handled, hence the minus
                    // one: a cancellation seen at the fourth product reports 3 processed.
                    if (this.Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (processedCount - 1).ToString() + " new Product updates were processed out of " + newProducts.Count.ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported at counts 10, 20, 30 and so on, so a run of 9 products
                    // reports none.
                    if (processedCount % 10 == 0)
                    {
                        ReportStatus(0, "" + processedCount.ToString() + " Product updates processed");
                    }

                    // Starting with an empty list gives the catch below a list to add to when
                    // CreateNewProduct throws before setting errors.
                    var errors = new List<string>();

                    try
                    {
                        productService.CreateNewProduct(newProduct, out errors);
                    }
                    catch (Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }

                    if (errors.Any())
                    {
                        var sb = new StringBuilder();
                        foreach (var error in errors)
                            sb.Append(error + "<br />");

                        // Each product's messages are joined with <br /> so the error email shows
                        // them one per line.
                        AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sb.ToString());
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
                newProducts = null;
            }

            return result;

        }

        /// <summary>
        /// Runs the same loop as NewProcessNewProducts, but over the vendor-specific query and
        /// without a per-product try. One exception from CreateNewProduct therefore ends the loop,
        /// and the method returns Failed with the remaining products left unprocessed.
        /// </summary>
        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            var newProducts = new List<VaultDbModel.spGetNewEssendantProducts_Result>();
            ReportStatus(0, "Processing New Essendant Products.");
            try
            {
                using (var repo = new VendorFeedRepository())
                {
                    // GetNewEssendantProducts is read as a property and is not filtered by the
                    // task id.
                    newProducts = repo.GetNewEssendantProducts;
                }

                ReportStatus(0, "" + newProducts.Count.ToString() + " New products");

                CalvinoProductService productService = new CalvinoProductService(General.ProcessorUserId);
                int processedCount = 0;
                foreach (var newProduct in newProducts)
                {
                    processedCount = processedCount + 1;
                    if (this.Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (processedCount - 1).ToString() + " new Product updates were processed out of " + newProducts.Count.ToString());
                        this.TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    if (processedCount % 10 == 0)
                    {
                        ReportStatus(0, "" + processedCount.ToString() + " Product updates processed");
                    }

                    var errors = new List<string>();
                    productService.CreateNewProduct(newProduct, out errors);

                    if (errors.Any())
                    {
                        var sb = new StringBuilder();
                        foreach (var error in errors)
                            sb.Append(error + "<br />");
                        
                        AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sb.ToString());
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
                newProducts = null;
            }

            return result;
        }
        #endregion Private Methods
    }
}
