/*
 * Loads a product dimensions file by handing the feed file path straight to the vendor feed
 * repository for a bulk insert. When the insert fails the task is Failed and the file is not
 * archived; otherwise the file is archived. Collected errors are emailed, and with no errors the
 * final status comes from OverallTaskStatus.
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
    class TransamericanDimensionsFeed : BaseFeed
    {
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            // Stamped before the readiness check; the same value later becomes both last-run
            // dates.
            CurrentTaskRunDate = DateTime.Now;

            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            // Only bulkInsertStatus is ever changed here; the other three stay Unknown when passed
            // to OverallTaskStatus.
            TaskStatusEnum bulkInsertStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum processInventoryStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum processPriceStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum processAvailabilityStatus = TaskStatusEnum.Unkown;

            try
            {
                bulkInsertStatus = BulkInsertRecords(FileImportPathAndName);

                if (bulkInsertStatus == TaskStatusEnum.Failed)
                {
                    TaskStatus = TaskStatusEnum.Failed;
                }
                else
                {
                    //Archive feed
                    ArchiveFile();
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                // An exception here, for example from ArchiveFile, gives CompletedWithErrors, so
                // the last-run dates still advance.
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
                        TaskStatus = OverallTaskStatus(bulkInsertStatus, processInventoryStatus, processPriceStatus, processAvailabilityStatus);
                    }
                }

                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    // Both dates take the run time rather than the file's own date.
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Transamerican Product Dimensions record import");

            try
            {
                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                    // The file is inserted as it is, with no row rewriting first.
                    int? totalRecords = _repo.BulkInsertTransamericanDimensions(localFilePath);
                    ReportStatus(0, totalRecords.ToString() + " total records inserted");
                }
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Transamerican Product Dimensions record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }
    }
}
