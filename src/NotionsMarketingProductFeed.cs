/*
 * Imports this vendor's product catalog feed. DoWork stamps the run date, turns on SFTP in the
 * base class, and runs ProcessFeedFile only when a file is ready. Only the first file in
 * filesToProcess is handled: it is bulk-loaded into staging, and if that completed, category
 * updates, core product updates, new product creation and manufacturer map price updates run in
 * that order, all against the same CurrentTaskRunDate. Each step returns its own status, so a
 * failed step does not stop the ones after it. The finally block emails collected errors, combines
 * the step statuses and stamps the last-run dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultDataLayer.Repositories;
using System.Data.SqlClient;

namespace SyteFen
{
    class NotionsMarketingProductFeed : SyteFen.BLL.BaseFeed
    {
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);

            CurrentTaskRunDate = DateTime.Now;

            // Use the SFTP method which is already setup in the Base
            IsSftp = true;

            // Based upon supplied settings in external business rules section and the "utili" file
            // we determine if we need to process the feed file
            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        } // End DoWork()

        public override void ProcessFeedFile()
        {

            //Process our side of things.

            // vendor catalog 1 (catalog file)
            SyteFen.BLL.TaskStatusEnum catalogStatus = SyteFen.BLL.TaskStatusEnum.Unkown;
            // Each stays Unkown if the bulk load fails, because the later steps are then skipped.
            SyteFen.BLL.TaskStatusEnum categoryStackStatus = SyteFen.BLL.TaskStatusEnum.Unkown;
            SyteFen.BLL.TaskStatusEnum newProductsStatus = SyteFen.BLL.TaskStatusEnum.Unkown;
            SyteFen.BLL.TaskStatusEnum coreProductUpdatesStatus = SyteFen.BLL.TaskStatusEnum.Unkown;

            try
            {
                // First throws when the list is empty, and the catch below records that as an
                // error. Any files after the first are neither processed nor archived by this
                // method.
                string file = filesToProcess.First();

                catalogStatus = BulkInsertRecords(this.LocalFileImportPath + file);

                if (catalogStatus == SyteFen.BLL.TaskStatusEnum.Completed)
                {
                    // Category updates run before the product updates, and new products are
                    // created last, after existing rows have been updated from the same load.
                    categoryStackStatus = ProcessProductCategoryUpdates();
                    coreProductUpdatesStatus = ProcessProductUpdates();
                    newProductsStatus = ProcessNewProducts();
                    // Its status is discarded, so a failure here shows up only through AddError
                    // and the error email, not through OverallTaskStatus.
                    ProcessMfgMapPriceUpdates();
                }

                //move the downloaded file to the Archive folder
                ArchiveFile(file);

                if (!this.UseLocalFiles)
                {
                    filesToRemove.Add(file);
                }

                this.IsSftp = false;
                CleanUpProcessedFiles();
                filesToRemove.Clear();
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                this.TaskStatus = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (this.TaskErrors.Any())
                {
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, this.TaskName, this.ErrorsAsHtml());

                    if (this.TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (this.TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                {
                    // The map price step is not in this list, so without logged errors the result
                    // depends only on these four steps.
                    this.TaskStatus = OverallTaskStatus(new SyteFen.BLL.TaskStatusEnum[] { catalogStatus, coreProductUpdatesStatus, newProductsStatus, categoryStackStatus });
                }

                if (this.TaskStatus != SyteFen.BLL.TaskStatusEnum.Failed)
                {
                    // Both dates advance unless the run Failed, so a Failed run leaves the feed to
                    // be picked up again.
                    this.TaskLastRunFileDate = CurrentTaskRunDate;
                    this.TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        } // End ProcessFeedFile()

        /// <summary>
        /// Returns Completed or Failed only. A null count prints as an empty string.
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            SyteFen.BLL.TaskStatusEnum status = SyteFen.BLL.TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Notions Marketing Product record import");

            try
            {
                int? recordsAffected;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    recordsAffected = repo.BulkInsertNotionsProduct(localFilePath);
                }

                ReportStatus(0, "" + recordsAffected.ToString() + " total records inserted");

                status = SyteFen.BLL.TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing NotionsMarketing Product record import: " + ex.Message);
                status = SyteFen.BLL.TaskStatusEnum.Failed;
            }

            return status;

        } //End BulkInsertRecords()

        /// <summary>
        /// Loads the new vendor products found for this task and creates each one through the
        /// product service. A product counts as failed when the service returns any message or
        /// throws. Failures are logged and processing continues, so a single bad product yields
        /// CompletedWithErrors rather than Failed. Failed is returned only if the list lookup
        /// itself throws.
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum ProcessNewProducts()
        {
            SyteFen.BLL.TaskStatusEnum status = SyteFen.BLL.TaskStatusEnum.Unkown;

            List<VaultDbModel.spGetNewVendorProducts_Result> newProductList = new List<VaultDbModel.spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + EntityName + " Products.");

            try
            {
                // This routine will create, in STAGING, a new product
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    newProductList = repo.GetNewVendorProducts(this.TaskId);
                }

                ReportStatus(0, "" + newProductList.Count().ToString() + " New products");

                // Created once and shared by every product in the loop.
                Calvino.ProductLibrary.CalvinoProductService productService = new Calvino.ProductLibrary.CalvinoProductService(SyteFen.BLL.General.ProcessorUserId);

                int index = 0;
                foreach (VaultDbModel.spGetNewVendorProducts_Result newProduct in newProductList)
                {
                    index++;

                    // Cancellation sets TaskStatus to Cancelled directly. Because TaskStatus is
                    // then no longer Unkown, the finally block in ProcessFeedFile will not replace
                    // it.
                    if (this.Worker.CancellationPending)
                    {
                        // index has already been incremented for the current item, so cancelling
                        // at the 5th product reports 4 processed.
                        ReportStatus(0, "Task cancelled.  Only " + (index-1).ToString() + " new Product updates were processed out of " + newProductList.Count().ToString());
                        this.TaskStatus = SyteFen.BLL.TaskStatusEnum.Cancelled;
                        break; // break out of our foreach loop
                    }

                    // Progress is reported every 1000 products, for example at 1000 and 2000.
                    if (index % 1000 == 0)
                    {
                        ReportStatus(0, index.ToString() + " Product updates processed");
                    }

                    List<String> results = new List<String>();
                    try
                    {
                        // The service appends messages to results, and any message at all is
                        // treated as a failure for this product.
                        productService.CreateNewProduct(newProduct, ref results);
                    }
                    catch (Exception ex)
                    {
                        // Catching per product keeps one exception from stopping the rest of the
                        // list.
                        results.Add("Error creating product " + ex.Message);
                    }

                    if (results.Any())
                    {
                        StringBuilder sb = new StringBuilder();

                        foreach (string message in results)
                        {
                            sb.Append(message + "<br />");
                        }

                        // send email somewhere.
                        AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sb.ToString());

                        // Once set, this stays in place for the rest of the loop, so the check
                        // after the loop will not turn it into Completed.
                        status = SyteFen.BLL.TaskStatusEnum.CompletedWithErrors;
                    }
                }

                // Still Unkown means no product reported a message, including when the list was
                // empty.
                if (status == SyteFen.BLL.TaskStatusEnum.Unkown)
                {
                    status = SyteFen.BLL.TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                status = SyteFen.BLL.TaskStatusEnum.Failed;
            }
            finally
            {
                newProductList = null;
            }

            return status;
        } // End ProcessNewProducts

        /// <summary>
        /// Returns Completed or Failed only. The reported count comes from the repository call and
        /// prints as empty when it is null.
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum ProcessProductCategoryUpdates()
        {
            SyteFen.BLL.TaskStatusEnum status = SyteFen.BLL.TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning " + EntityName + " Product Category Updates");

            try
            {
                int? recordsAffected;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    recordsAffected = repo.PerformNotionsProductCategoryUpdates(this.CurrentTaskRunDate);
                }

                ReportStatus(0, "" + recordsAffected.ToString() + " total records inserted");

                status = SyteFen.BLL.TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing " + EntityName + " Category Updates: " + ex.Message);
                status = SyteFen.BLL.TaskStatusEnum.Failed;
            }

            return status;

        } //End ProcessProductCategoryUpdates()

        /// <summary>
        /// The log message also includes the inner exception's message when there is one, since the
        /// outer message alone may not show the cause.
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum ProcessProductUpdates()
        {
            SyteFen.BLL.TaskStatusEnum status = SyteFen.BLL.TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing NotionsMarketing Product updates.");

            try
            {
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    repo.PerformNotionsProductUpdates(this.CurrentTaskRunDate);
                }

                status = SyteFen.BLL.TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductUpdates: " + ex.Message + " Inner message: " + (ex.InnerException != null ? ex.InnerException.Message : ""));
                status = SyteFen.BLL.TaskStatusEnum.Failed;
            }

            return status;
        } //End ProcessProductUpdates()

        /// <summary>
        /// Passes the processor user id along with the run date. The status returned is ignored by
        /// ProcessFeedFile.
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum ProcessMfgMapPriceUpdates()
        {
            SyteFen.BLL.TaskStatusEnum status = SyteFen.BLL.TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing NotionsMarketing Manufacturer Map Price updates.");

            try
            {
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    repo.PerformNotionsMfgMapPriceUpdates(CurrentTaskRunDate, SyteFen.BLL.General.ProcessorUserId);
                }

                status = SyteFen.BLL.TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessMfgMapPriceUpdates: " + ex.Message);
                status = SyteFen.BLL.TaskStatusEnum.Failed;
            }

            return status;
        } //End ProcessMfgMapPriceUpdates()

    } // End Class
} // End Namespace
