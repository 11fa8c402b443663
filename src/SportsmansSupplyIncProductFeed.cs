/*
 * Loads the vendor's product feed and applies it in a fixed order: bulk import of the file,
 * category updates, product updates, creation of new products, manufacturer MAP price updates, and
 * then the archive. Each step catches its own exceptions, logs them through AddError and returns a
 * TaskStatusEnum, so later steps run even when an earlier one fails. ProcessFeedFile turns those
 * results and the collected errors into the task status and records the run dates unless the task
 * Failed. New products are created one at a time through the product service, with progress
 * reports and a cancellation check inside the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using SyteFen.BLL;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using VaultDbModel;
using VaultDbModel.Models;
using Calvino.ProductLibrary;
using Calvino.EnterpriseLibrary;
using Calvino.OrderLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

 namespace SyteFen
{
    class SportsmansSupplyIncProductFeed : BaseFeed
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
            TaskStatusEnum fileImportStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum productPriceUpdatesStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum newProductStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum productCategoryUpdatesStatus = TaskStatusEnum.Unkown;

            try
            {
                // Every later step depends on the import; if it fails, the task is Failed and
                // nothing else runs, including the archive.
                fileImportStatus = BulkInsertRecords(this.FileImportPathAndName);
                if (fileImportStatus == TaskStatusEnum.Completed)
                {
                    productCategoryUpdatesStatus = ProcessProductCategoryUpdates();
                    productPriceUpdatesStatus = ProcessProductUpdates();
                    newProductStatus = ProcessNewProducts();
                    // Its returned status is not among the values passed to OverallTaskStatus, so
                    // it affects the outcome only through the errors it logs.
                    ProcessMfgMapPriceUpdates();

                    ArchiveFile();
                }
                else
                {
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
                if (TaskErrors.Any())
                {
                    Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());

                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        // With no errors logged, each step here has returned Completed.
                        TaskStatus = OverallTaskStatus(new TaskStatusEnum[] { fileImportStatus, productPriceUpdatesStatus, newProductStatus, productCategoryUpdatesStatus });
                    }
                }

                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum returnValue = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning SSI Product record import");

            try
            {
                int? insertCount;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    insertCount = repo.BulkInsertSSIProduct(localFilePath);
                }

                ReportStatus(0, insertCount.ToString() + " total records inserted");

                returnValue = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing SSI Product record import: " + ex.Message);
                returnValue = TaskStatusEnum.Failed;
            }

            return returnValue;
        }

        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum returnValue = TaskStatusEnum.Unkown;
            // Replaced by the repository result; if that call throws, the catch logs the error and
            // the step returns Failed.
            List<spGetNewVendorProducts_Result> newVendorProducts = new List<spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + EntityName + " Products.");

            try
            {
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    newVendorProducts = repo.GetNewVendorProducts(TaskId);
                }

                ReportStatus(0, newVendorProducts.Count().ToString() + " New products");

                // A single service instance, created with the processor user id, creates every new
                // product in the loop.
                CalvinoProductService emailService = new CalvinoProductService(General.ProcessorUserId);
                int i = 0;

                foreach (spGetNewVendorProducts_Result prod in newVendorProducts)
                {
                    i++;

                    // Checked before each product; cancelling at i = 5 reports that 4 were
                    // processed and sets the task to Cancelled, and because Cancelled is not
                    // Failed, the last-run dates are still recorded.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " new Product updates were processed out of " + newVendorProducts.Count.ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported when the 1000th, 2000th and later products are reached.
                    if (i % 1000 == 0)
                    {
                        ReportStatus(0, i.ToString() + " Product updates processed");
                    }

                    //Start create Product
                    List<string> x = new List<string>();
                    try
                    {
                        // The service returns its problems in x, and a thrown exception is added
                        // to the same list, so both are reported the same way and the loop moves
                        // on to the next product.
                        emailService.CreateNewProduct(prod, out x);
                    }
                    catch (Exception ex)
                    {
                        x.Add("Error creating product " + ex.Message);
                    }
                    //End create Product

                    if (x.Any())
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (string s in x)
                        {
                            sb.Append(s + "<br />");
                        }

                        // Messages are joined with "<br />" because the errors are sent as HTML;
                        // one failing product marks the step CompletedWithErrors but does not stop
                        // the loop.
                        AddError("Error creating Product for VendorSku " + prod.VendorSku + ": " + sb.ToString());
                        returnValue = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                // A value of Unkown here means no product failed, including when a cancelled run
                // left the loop early.
                if (returnValue == TaskStatusEnum.Unkown)
                {
                    returnValue = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                returnValue = TaskStatusEnum.Failed;
            }
            return returnValue;
        }

        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum returnValue = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning " + EntityName + " Product Category Updates");

            try
            {
                int? insertCount;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    insertCount = repo.PerformSSIProductCategoryUpdates(CurrentTaskRunDate);
                }

                // The count comes from the category update and prints as an empty string when it
                // is null.
                ReportStatus(0, insertCount.ToString() + " total records inserted");

                returnValue = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing " + EntityName + " Category Updates: " + ex.Message);
                returnValue = TaskStatusEnum.Failed;
            }

            return returnValue;
        }

        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum returnValue = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing SSI Product updates.");

            try
            {
                // Like the other steps, failures are logged and returned as Failed instead of
                // thrown, so the remaining steps still run.
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    repo.PerformSSIProductUpdates(CurrentTaskRunDate);
                }

                returnValue = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductUpdates: " + ex.Message);
                returnValue = TaskStatusEnum.Failed;
            }

            return returnValue;
        }

        private TaskStatusEnum ProcessMfgMapPriceUpdates()
        {
            TaskStatusEnum returnValue = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing SSI Manufacturer Map Price updates.");

            try
            {
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    // Unlike the other database updates, this one also passes the processor user
                    // id.
                    repo.PerformSSIMfgMapPriceUpdates(CurrentTaskRunDate, General.ProcessorUserId);
                }

                returnValue = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessMfgMapPriceUpdates: " + ex.Message);
                returnValue = TaskStatusEnum.Failed;
            }

            return returnValue;
        }
    }
}
