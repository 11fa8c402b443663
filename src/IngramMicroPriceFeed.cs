/*
 * Imports a vendor price file into staging through the repository's bulk insert. When that
 * succeeds, it applies product updates, creates new products and applies price updates, then
 * archives the file and deletes the local zip. DoWork stamps CurrentTaskRunDate once, and every
 * repository update call receives that same value, which is also saved as TaskLastRunDate. Each
 * step returns its own status, but ProcessFeedFile acts only on the bulk insert result. The later
 * steps affect the outcome only through errors collected with AddError, which the finally block
 * turns into an error email and a CompletedWithErrors status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VaultDataLayer;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Calvino.ProductLibrary;
using SyteFen.BLL;

namespace SyteFen
{
    public class IngramMicroPriceFeed : BaseFeed
    {
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            // The run date is taken before the readiness check, so every later step of this run
            // shares one timestamp.
            CurrentTaskRunDate = DateTime.Now;

            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            try
            {
                // Only a Completed bulk insert lets the remaining steps run. The statuses those
                // steps return are not read here, so a failing step shows up only through the
                // error it adds.
                if (BulkInsertRecords() == TaskStatusEnum.Completed)
                {
                    ProcessProductUpdates();

                    // The flag picks either the generic per-task query for new products or the
                    // query specific to this vendor; both create products the same way.
                    if (General.UseNewProcess)
                    {
                        NewProcessNewProducts();
                    }
                    else
                    {
                        ProcessNewProducts();
                    }

                    ProcessProductPriceUpdates();

                    // The file is archived before the local zip is deleted, so an exception from
                    // ArchiveFile skips the delete and lands in the catch below.
                    ArchiveFile();
                    DeleteFile(LocalFileImportPath + LocalFileNameZip);
                }
                else
                {
                    // A failed import is set to Failed directly. Since the finally block replaces
                    // only Unkown, the file date does not advance, while TaskLastRunDate still
                    // moves.
                    TaskStatus = TaskStatusEnum.Failed;
                }

            }
            catch (Exception ex)
            {
                // An unexpected exception is treated as CompletedWithErrors rather than Failed, so
                // the feed file date is still recorded below.
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    // Errors are sent as one email whose body is an HTML list, with one item per
                    // AddError call.
                    var errors = new StringBuilder();
                    errors.Append("Errors while performing " + TaskName + "<br />");
                    errors.Append("<ul>");
                    foreach (var error in TaskErrors)
                    {
                        errors.Append("<li>" + error + "</li>");
                    }
                    errors.Append("</ul>");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, errors.ToString());
                    // Only Unkown is replaced, so a Failed or Cancelled status set earlier
                    // survives; Cancelled comes from the new-product loops when a stop is
                    // requested.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // The file date advances only on Completed or CompletedWithErrors, so a Failed or
                // Cancelled run leaves it unchanged.
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                    TaskLastRunFileDate = FeedFileDate;

                TaskLastRunDate = CurrentTaskRunDate;
            }

        }

        /// <summary>
        /// Fetches the products the repository reports as new for this TaskId and creates each one
        /// through the product service, collecting per-product errors instead of stopping. The
        /// returned status is local: Completed if no product reported errors, CompletedWithErrors
        /// if any did, and Failed if the fetch or the service setup threw. Cancellation is written
        /// to the task-level TaskStatus instead and does not change the returned value.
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
                    // The counter is bumped before the cancel check, so the message subtracts one:
                    // if a stop is seen on the 8th of 25 products, it reports 7 processed out of
                    // 25.
                    recordsProcessed++;

                    //If stop is pressed cancel...
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (recordsProcessed - 1).ToString()
                                            + " new Product updates were processed out of " + newProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported on every tenth product, for example after 10, 20 and
                    // 30.
                    if (recordsProcessed % 10 == 0)
                    {
                        ReportStatus(0, recordsProcessed.ToString() + " Product updates processed");
                    }

                    List<string> errors = new List<string>();

                    // An exception from one product is caught and turned into an error, so the
                    // loop carries on with the next product.
                    try
                    {
                        productService.CreateNewProduct(newProduct, ref errors);
                    }
                    catch (Exception prdcEx)
                    {
                        errors.Add("Error creating product " + prdcEx.Message);
                    }

                    // Errors can arrive through the ref list or from the catch above. All of them
                    // go into a single AddError entry for that VendorSku, each followed by an HTML
                    // line break.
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

                // Unkown here means the loop finished, or was cancelled, without any product
                // errors.
                if (taskStatus == TaskStatusEnum.Unkown)
                    taskStatus = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                // Reached only when fetching the list or constructing the service throws, since
                // per-product failures are caught inside the loop.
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
        /// Same flow as NewProcessNewProducts, but the new products come from a repository property
        /// specific to this vendor rather than a query keyed by TaskId.
        /// </summary>
        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            List<spGetNewIngramMicroProducts_Result> newProducts = new List<spGetNewIngramMicroProducts_Result>();

            ReportStatus(0, "Processing New IngramMicro Products.");

            try
            {
                using (VendorFeedRepository xRepo = new VendorFeedRepository())
                {
                    newProducts = xRepo.GetNewIngramMicroProducts;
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
        /// Runs the repository's price update with the shared run date inside a short-lived
        /// repository; any exception becomes a recorded error and Failed.
        /// </summary>
        private TaskStatusEnum ProcessProductPriceUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing IngramMicro Price updates.");

            try
            {
                using (VendorFeedRepository xRepo = new VendorFeedRepository())
                {
                    xRepo.PerformIngramMicroPriceUpdates(CurrentTaskRunDate);
                }

                taskStatus = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessPriceUpdates: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;

        }

        /// <summary>
        /// Runs the repository's product update with the shared run date. ProcessFeedFile calls it
        /// before any new products are created.
        /// </summary>
        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing IngramMicro Product updates.");

            try
            {
                using (VendorFeedRepository xRepo = new VendorFeedRepository())
                {
                    xRepo.PerformIngramMicroProductUpdates(CurrentTaskRunDate);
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
        /// Bulk-loads the file at FileImportPathAndName and judges the result by the returned
        /// count. A negative count gives Failed, while zero, a positive count or null gives
        /// Completed, because a lifted comparison with null is false. For example, -1 gives Failed,
        /// and 0 still counts as Completed. Exceptions are recorded and give Failed.
        /// </summary>
        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning IngramMicro Price record import");

            try
            {
                taskStatus = TaskStatusEnum.Completed;
                int? insertTotal = null;
                using (VendorFeedRepository xRepo = new VendorFeedRepository())
                {
                    insertTotal = xRepo.BulkInsertIngramMicroPrice(FileImportPathAndName);
                }

                if (insertTotal < 0)
                {
                    ReportStatus(0, insertTotal.ToString() + " total records inserted");
                    taskStatus = TaskStatusEnum.Failed;
                }
                else
                {
                    ReportStatus(0, insertTotal.ToString() + " total records inserted");
                    taskStatus = TaskStatusEnum.Completed;
                }

            }
            catch (Exception ex)
            {
                AddError("Error performing IngramMicro Price record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;

        }

    }
}
