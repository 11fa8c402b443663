/*
 * Loads a WYNIT price and availability file into the database and turns it into product changes.
 * ProcessFeedFile bulk-inserts the file first. Only if that completes does it apply product
 * updates, create new products by one of two paths chosen by General.UseNewProcess, insert
 * categories and archive the file; otherwise the task is Failed. Each step catches its own
 * exceptions, logs them and returns a TaskStatusEnum, so later steps still run after an earlier
 * one fails. When no errors were logged and no step set TaskStatus, OverallTaskStatus combines the
 * four step results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Linq;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using VaultDbModel;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.ProductLibrary;
namespace SyteFen
{
    class WynitPriceAvailability : BaseFeed
    {
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);

            CurrentTaskRunDate = DateTime.Now;
            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            TaskStatusEnum rcBulkInsert = TaskStatusEnum.Unkown;
            TaskStatusEnum rcProductUpdates = TaskStatusEnum.Cancelled;
            TaskStatusEnum rcNewProducts = TaskStatusEnum.Unkown;
            TaskStatusEnum rcCategoryInserts = TaskStatusEnum.Unkown;


            try
            {

                // Every later step depends on the rows loaded here, so nothing else runs unless
                // this returns Completed.
                rcBulkInsert = BulkInsertRecords(this.FileImportPathAndName);
                if (rcBulkInsert == TaskStatusEnum.Completed)
                {
                    // Updates to existing products run before new products are created. Both this
                    // step and the category step receive CurrentTaskRunDate.
                    rcProductUpdates = ProcessProductUpdates();
                    if (General.UseNewProcess)
                    {
                        rcNewProducts = NewProcessNewProducts();
                    }
                    else
                    {
                        rcNewProducts = ProcessNewProducts();
                    }
                    rcCategoryInserts = InsertProductCategories();

                    // Archiving happens even when a later step reported errors, because those
                    // steps never throw out of this block.
                    ArchiveFile();
                }
                else
                    TaskStatus = TaskStatusEnum.Failed;

            }

            catch (Exception exc)
            {
                AddError("An error occured while ProcessFile. Error: " + exc.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (this.TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, this.ErrorsAsHtml());
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (this.TaskStatus == TaskStatusEnum.Unkown)
                {
                    // Reached only when no errors were logged and TaskStatus is still Unkown, so
                    // the step results decide the final status.
                    this.TaskStatus = OverallTaskStatus(new[] { rcBulkInsert, rcProductUpdates, rcNewProducts, rcCategoryInserts });
                }

                if (this.TaskStatus != TaskStatusEnum.Failed)
                {
                    // Both dates take the run start time rather than the file's own date.
                    this.TaskLastRunFileDate = CurrentTaskRunDate;
                    this.TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum rc = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Wynit Price Availability record import");
            try
            {
                int? RowsInserted;
                using (VendorFeedRepository vbr = new VendorFeedRepository())
                {
                    RowsInserted = vbr.BulkInsertWynitPriceAvailability(localFilePath);
                }
                // RowsInserted is nullable; a null value prints as an empty string in this
                // message.
                this.ReportStatus(0, RowsInserted.ToString() + " total records inserted");
                rc = TaskStatusEnum.Completed;
            }
            catch (Exception exc)
            {
                AddError("Error performing Wynit Price Availability record import: " + exc.Message);
                rc = TaskStatusEnum.Failed;
            }
            return rc;
        }


        /// <summary>
        /// Creates a product for each new vendor row returned for this TaskId. A product counts as
        /// failed when its error list is non-empty, whether the errors came from the service or
        /// from a caught exception.
        /// </summary>
        private TaskStatusEnum NewProcessNewProducts()
        {
            TaskStatusEnum rc = TaskStatusEnum.Unkown;
            List<VaultDbModel.spGetNewVendorProducts_Result> prodInserts = new List<VaultDbModel.spGetNewVendorProducts_Result>();
            this.ReportStatus(0, "Processing New " + this.EntityName + " Products.");
            try
            {
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {
                    prodInserts = feedRepo.GetNewVendorProducts(this.TaskId);
                }

                ReportStatus(0, prodInserts.Count().ToString() + " New products");
                CalvinoProductService vps = new CalvinoProductService(General.ProcessorUserId);
                int CurrentCt = 0;
                foreach (VaultDbModel.spGetNewVendorProducts_Result newProd in prodInserts)
                {
                    CurrentCt++;
                    // Cancellation stops the loop and marks the task Cancelled. Cancelling before
                    // the fifth item, for example, reports that only 4 were processed. rc can
                    // still become Completed, but the finally block in ProcessFeedFile keeps
                    // Cancelled because it is not Unkown.
                    if (this.Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (CurrentCt - 1).ToString() + " new Product updates were processed out of " + prodInserts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    else
                    {
                        // Progress is reported on the first item and then on every tenth: 1, 10,
                        // 20 and so on.
                        if ((CurrentCt == 1 || ((CurrentCt % 10) == 0)))
                        {
                            ReportStatus(0, CurrentCt.ToString() + " Product updates processed");
                        }
                        List<string> calvinoErrors = new List<string>();
                        try
                        {
                            vps.CreateNewProduct(newProd, ref calvinoErrors);
                        }
                        catch (Exception exc)
                        {
                            calvinoErrors.Add("Error creating product " + exc.Message);
                        }
                        if (calvinoErrors.Any())
                        {
                            StringBuilder sbErrors = new StringBuilder();

                            foreach (string errString in calvinoErrors)
                            {
                                // Errors are joined with HTML line breaks because the collected
                                // errors are emailed as HTML.
                                sbErrors.Append(errString + "<br />");

                            }
                            AddError("Error creating Product for VendorSku " + newProd.VendorSku + ": " + sbErrors.ToString());
                            rc = TaskStatusEnum.CompletedWithErrors;
                        }
                    }

                }
                // rc is still Unkown only if no product failed. A single failure leaves it
                // CompletedWithErrors.
                if (rc == TaskStatusEnum.Unkown)
                    rc = TaskStatusEnum.Completed;
            }
            catch (Exception exc)
            {
                AddError("Error performing ProcessNewProducts: " + exc.Message);
                rc = TaskStatusEnum.Failed;
            }
            finally
            {
                prodInserts = null;
            }

            return rc;
        }

        /// <summary>
        /// This is the older path used when General.UseNewProcess is false. Failure is decided by
        /// the status code CreateNewProduct returns, not by the error list.
        /// </summary>
        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum rc = TaskStatusEnum.Unkown;
            List<VaultDbModel.spGetNewWynitProducts_Result> newProducts = new List<VaultDbModel.spGetNewWynitProducts_Result>();
            this.ReportStatus(0, "Processing New Wynit Products.");
            try
            {
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {


                    newProducts = feedRepo.GetNewWynitProducts;


                }
                ReportStatus(0, newProducts.Count().ToString() + " New products");
                CalvinoProductService vps = new CalvinoProductService(SyteFen.BLL.General.ProcessorUserId);

                int CurrentCt = 0;
                // dynamically set the product logging threshhold

                var Pthreshold = GetImportLoggingThreshold(newProducts.Count);

                // Progress is logged whenever the count is a multiple of the threshold derived
                // from the number of new products.
                foreach (var newProd in newProducts)
                {
                    CurrentCt++;
                    if (this.Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (CurrentCt - 1).ToString() + " new Product updates were processed out of " + newProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    else
                    {
                        if ((CurrentCt % Pthreshold == 0))
                        {
                            ReportStatus(0, CurrentCt.ToString() + " Product updates processed");
                        }
                        List<string> calvinoErrors = new List<string>();
                        // Starts as Error so that an exception thrown by CreateNewProduct counts
                        // as a failure. Entries in the error list alongside a non-Error status are
                        // not reported.
                        int createStatus = (int)CalvinoProductService.Status.Error;
                        try
                        {
                            createStatus = vps.CreateNewProduct(newProd, ref calvinoErrors);
                        }
                        catch (Exception exc)
                        {
                            calvinoErrors.Add("Error creating product " + exc.Message);
                        }
                        if (createStatus == (int)CalvinoProductService.Status.Error)
                        {
                            AddError("Error creating Product for VendorSku " + newProd.VendorSku + ": " + string.Join("<br />", calvinoErrors));
                            rc = TaskStatusEnum.CompletedWithErrors;
                        }
                    }
                }
                // As in the newer path, rc is still Unkown only when every product was created
                // without an Error status.
                if (rc == TaskStatusEnum.Unkown)
                    rc = TaskStatusEnum.Completed;
            }
            catch (Exception exc)
            {
                AddError("Error performing ProcessNewProducts: " + exc.Message);
                rc = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }

            return rc;
        }

        /// <summary>
        /// A single repository call keyed on the run start time. It returns Completed, or Failed
        /// after logging the exception.
        /// </summary>
        private TaskStatusEnum InsertProductCategories()
        {
            TaskStatusEnum rc = TaskStatusEnum.Unkown;
            this.ReportStatus(0, "Processing Wynit Product Category inserts.");
            try
            {

                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {

                    feedRepo.WynitProductCategoryInserts(CurrentTaskRunDate);
                }
                rc = TaskStatusEnum.Completed;
            }
            catch (Exception exc)
            {
                AddError("Error performing InsertProductCategories: " + exc.Message);
                rc = TaskStatusEnum.Failed;
            }
            return rc;
        }

        /// <summary>
        /// A single repository call that updates existing products using the run start time. It
        /// returns Completed, or Failed after logging the exception.
        /// </summary>
        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum rc = TaskStatusEnum.Unkown;
            this.ReportStatus(0, "Processing Wynit Product updates.");
            try
            {
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {
                    feedRepo.PerformWynitProductUpdates(CurrentTaskRunDate);
                }


                rc = TaskStatusEnum.Completed;
            }
            catch (Exception exc)
            {
                AddError("Error performing ProcessProductUpdates: " + exc.Message);
                rc = TaskStatusEnum.Failed;
            }
            return rc;
        }

    }
}
