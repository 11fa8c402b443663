/*
 * Loads the vendor's price feed: it bulk-inserts the ready file into the database through the
 * vendor feed repository, applies the price updates and archives the file. Each step returns its
 * own TaskStatusEnum and logs its own errors, and ProcessFeedFile decides the task outcome from
 * those results and TaskErrors in its finally block. A failed import marks the task Failed, which
 * skips the price updates, the archive and the last-run dates.
 */
using System;
using System.Linq;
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
    class SportsmansSupplyIncPriceFeed : BaseFeed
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
            // The step statuses are combined by OverallTaskStatus only when no errors were logged
            // and no status was set directly.
            TaskStatusEnum fileImportStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum productUpdatesStatus = TaskStatusEnum.Cancelled;
            TaskStatusEnum mfgMapPriceUpdatesStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum productImagesStatus = TaskStatusEnum.Unkown;

            try
            {
                fileImportStatus = BulkInsertRecords(this.FileImportPathAndName);
                if (fileImportStatus == TaskStatusEnum.Completed)
                {
                    productUpdatesStatus = ProcessProductUpdates();

                    // The file is archived whatever the update step returned, because
                    // ProcessProductUpdates catches its own exceptions.
                    ArchiveFile();
                }
                else
                {
                    // BulkInsertRecords has already logged the error, so the finally block also
                    // sends the error email while keeping the status Failed.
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
                        TaskStatus = OverallTaskStatus(new TaskStatusEnum[] { fileImportStatus, productUpdatesStatus, mfgMapPriceUpdatesStatus, productImagesStatus });
                    }
                }

                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    // Both dates use the run start time stamped by DoWork.
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum returnValue = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning SSI Price record import");

            try
            {
                int? insertCount;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    // The repository reads the file at the given path; a null count prints as an
                    // empty string in the status message below.
                    insertCount = repo.BulkInsertSSIPrice(localFilePath);
                }

                ReportStatus(0, insertCount.ToString() + " total records inserted");

                returnValue = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing SSI Price record import: " + ex.Message);
                returnValue = TaskStatusEnum.Failed;
            }

            return returnValue;
        }

        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum returnValue = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing SSI Product Price updates.");

            try
            {
                // Failures are logged with AddError and returned as Failed rather than thrown, so
                // ProcessFeedFile still archives the file.
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    repo.PerformSSIProductPriceUpdates(CurrentTaskRunDate);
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
    }
}
