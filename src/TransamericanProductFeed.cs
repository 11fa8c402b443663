/*
 * Imports a product file in four stages. The feed file is bulk inserted, and then the stored
 * category and product updates run. Each new vendor product is then created through
 * CalvinoProductService, and the file is archived. Every stage catches its own exceptions, records
 * them with AddError and returns a status, so later stages run even when an earlier one fails.
 * Errors are emailed, and with none recorded OverallTaskStatus combines the four stage results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using VaultDataLayer.Repositories;
using VaultDbModel;
using SyteFen.BLL;
using Calvino.ProductLibrary;
using Calvino.ProductLibrary.ProductFeed;
using System.Net.Mail;

namespace SyteFen
{
    class TransamericanProductFeed : BaseFeed
    {
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;

            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            TaskStatusEnum bulkInsertStatus = TaskStatusEnum.Unkown;
            // Starts as Cancelled and is replaced only when the bulk insert completes.
            TaskStatusEnum processInventoryStatus = TaskStatusEnum.Cancelled;
            TaskStatusEnum processPriceStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum processCategoryStatus = TaskStatusEnum.Unkown;

            try
            {
                bulkInsertStatus = BulkInsertRecords(FileImportPathAndName);

                if (bulkInsertStatus == TaskStatusEnum.Completed)
                {
                    //Process Updates and Inserts from Temp Table
                    processCategoryStatus = ProcessProductCategoryUpdates();
                    processInventoryStatus = ProcessProductUpdates();
                    processPriceStatus = ProcessNewProducts();

                    //Archive feed
                    ArchiveFile();
                }
                else
                {
                    // No stage runs and the file stays unarchived when the insert did not
                    // complete.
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
                    //Send Alert by Email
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
                        // Reached only when no stage recorded an error.
                        TaskStatus = OverallTaskStatus(bulkInsertStatus, processInventoryStatus, processPriceStatus, processCategoryStatus);
                    }
                }

                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Transamerican Product record import");

            try
            {
                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                    // Same repository call pattern as the other Transamerican feeds, using the
                    // bulk insert named for price.
                    int? totalRecords = _repo.BulkInsertTransamericanPrice(localFilePath);
                    ReportStatus(0, totalRecords.ToString() + " total records inserted");
                }
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Transamerican Product record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Creates a product for each new vendor product read for this TaskId. Each product has its
        /// own try, so one failure does not stop the rest. Its errors are joined into one task
        /// error per VendorSku. Returns Completed when no product failed, even after a cancel
        /// break; the cancel itself reaches the task through TaskStatus.
        /// </summary>
        TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            List<spGetNewVendorProducts_Result> newVendorProducts = new List<spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + EntityName + " Products.");

            try
            {
                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                    newVendorProducts = _repo.GetNewVendorProducts(TaskId);
                }

                ReportStatus(0, newVendorProducts.Count().ToString() + " New products");

                // One service instance creates every product in the loop.
                CalvinoProductService calvinoProductService = new CalvinoProductService(General.ProcessorUserId);
                int CurrentRecordIndex = 0;
                foreach (spGetNewVendorProducts_Result newVendorProduct in newVendorProducts)
                {
                    CurrentRecordIndex++;

                    //allow the user to cancel
                    if (Worker.CancellationPending)
                    {
                        // Minus one because the current product was counted but not created; a
                        // cancel on the 5th reports "Only 4".
                        ReportStatus(0, "Task cancelled.  Only " + (CurrentRecordIndex - 1).ToString() + " new Product updates were processed out of " + newVendorProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported on every 1000th product.
                    if (CurrentRecordIndex % 1000 == 0)
                    {
                        ReportStatus(0, CurrentRecordIndex.ToString() + " Product updates processed");
                    }

                    // A fresh list per product keeps errors from one VendorSku out of the next.
                    List<string> errors = new List<string>();


                    try
                    {
                        calvinoProductService.CreateNewProduct(newVendorProduct, ref errors);
                    }
                    catch(Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }
                    finally
                    {
                        // Covers both errors returned through ref and a thrown exception. Errors
                        // "A" and "B" become one message ending "A<br />B<br />".
                        if (errors.Any())
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (string error in errors)
                            {
                                sb.Append(error + "<br />");
                            }
                            AddError("Error creating Product for VendorSku " + newVendorProduct.VendorSku + ": " + sb.ToString());
                            taskStatus = TaskStatusEnum.CompletedWithErrors;
                        }
                    }
                }

                // Still Unknown here means no product added an error.
                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    taskStatus = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                // Failed arises only when loading the list or something outside the per-product
                // try throws.
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                newVendorProducts = null;
            }

            return taskStatus;
        }

        TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning " + EntityName + " Product Category Updates");

            try
            {
                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                    // The count from the category update call is reported as records inserted.
                    int? totalRecords = _repo.PerformTransamericanProductCategoryUpdates(CurrentTaskRunDate);
                    ReportStatus(0, totalRecords.ToString() + " total records inserted");
                }

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing " + EntityName + " Category Updates: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing Transamerican Product updates.");

            try
            {
                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                    // Receives the run date stamped in DoWork.
                    _repo.PerformTransamericanProductUpdates(CurrentTaskRunDate);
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
    }
}
