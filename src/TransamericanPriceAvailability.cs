/*
 * Imports a price and availability file. A bulk insert of the feed file is followed by one stored
 * inventory update, and then the file is archived. An insert that does not complete marks the task
 * Failed, so the update, the archive and the last-run dates are all skipped. Errors are emailed.
 * When none were recorded, OverallTaskStatus combines the step results.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using VaultDataLayer.Repositories;
using VaultDbModel;
using SyteFen.BLL;

namespace SyteFen
{
    class TransamericanPriceAvailability : BaseFeed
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
            // Starts as Cancelled rather than Unknown and is replaced only when the insert
            // completes; the price and availability statuses are never changed.
            TaskStatusEnum processInventoryStatus = TaskStatusEnum.Cancelled;
            TaskStatusEnum processPriceStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum processAvailabilityStatus = TaskStatusEnum.Unkown;

            try
            {
                bulkInsertStatus = BulkInsertRecords(FileImportPathAndName);

                // Any result other than Completed fails the task.
                if (bulkInsertStatus == TaskStatusEnum.Completed)
                {
                    //Process Updates and Inserts from Temp Table
                    processInventoryStatus = ProcessProductUpdates();

                    //Archive feed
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
                // Reached by exceptions from ArchiveFile; CompletedWithErrors still lets the dates
                // advance.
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
                        // Reached only when nothing called AddError, which both BulkInsertRecords
                        // and ProcessProductUpdates do on failure.
                        TaskStatus = OverallTaskStatus(bulkInsertStatus, processInventoryStatus, processPriceStatus, processAvailabilityStatus);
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

            ReportStatus(0, "Beginning Transamerican Price Availability record import");

            try
            {
                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                    int? totalRecords = _repo.BulkInsertTransamericanPriceAvailability(localFilePath);
                    ReportStatus(0, totalRecords.ToString() + " total records inserted");
                }
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Transamerican Price Availability record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing Transamerican Product Inventory updates.");

            try
            {
                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                    // Receives the run date stamped in DoWork.
                    _repo.PerformTransamericanProductInventoryUpdates(CurrentTaskRunDate);
                }
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductUpdates: " + ex.Message);
                // Failed is only returned and TaskStatus is not set here, so the task ends as
                // CompletedWithErrors through the recorded error.
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }
    }
}
