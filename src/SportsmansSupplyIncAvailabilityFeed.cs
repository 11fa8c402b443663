/*
 * Loads a vendor inventory file through the repository's bulk insert. If that succeeds, it applies
 * inventory updates to products with the run timestamp and archives the file. A failed load marks
 * the task Failed and leaves the file unarchived. Otherwise, with no recorded errors,
 * OverallTaskStatus derives the final status from the step statuses.
 */
using System;
using System.Linq;
using VaultDataLayer.Repositories;
using SyteFen;
using SyteFen.BLL;

namespace SyteFen
{
    class SportsmansSupplyIncAvailabilityFeed : BaseFeed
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
            TaskStatusEnum bulkInserTask = TaskStatusEnum.Unkown;
            // Only the insert and update statuses are assigned here; the new-product and category
            // statuses stay Unkown when passed to OverallTaskStatus.
            TaskStatusEnum productUpdateTask = TaskStatusEnum.Cancelled;
            TaskStatusEnum newProductTask = TaskStatusEnum.Unkown;
            TaskStatusEnum categoriesTask = TaskStatusEnum.Unkown;

            try
            {
                bulkInserTask = BulkInsertRecords(FileImportPathAndName);

                if (bulkInserTask == TaskStatusEnum.Completed)
                {
                    productUpdateTask = ProcessProductUpdates();

                    // Archiving follows the update step regardless of the status that step
                    // returns.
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
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = OverallTaskStatus(bulkInserTask, productUpdateTask, newProductTask, categoriesTask);
                }

                // Any status other than Failed sets both last-run dates to the run timestamp.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }

        }

        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning SSI Availability record import");

            try
            {
                int? insertTotal;
                using (VendorFeedRepository xRepo = new VendorFeedRepository())
                {
                    // The returned count is only reported. Any result without an exception counts
                    // as Completed, even zero or null.
                    insertTotal = xRepo.BulkInsertSSIInventory(localFilePath);
                }
                ReportStatus(0, insertTotal.ToString() + " total records inserted");

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing SSI Availability record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing SSI Product Inventory updates.");

            try
            {
                using (VendorFeedRepository xRepo = new VendorFeedRepository())
                {
                    xRepo.PerformSSIProductInventoryUpdates(CurrentTaskRunDate);
                }

                taskStatus = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                // GetBaseException().ToString() adds the innermost exception's type, message and
                // stack trace to the error text.
                AddError("Error performing ProcessProductUpdates: " + ex.Message + "<br />" + ex.GetBaseException().ToString());
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

    }
}
