/*
 * Loads a vendor availability file. The file at FileImportPathAndName is bulk-inserted through the
 * repository, and only if that import returns Completed are inventory updates run for
 * CurrentTaskRunDate and the file archived. Errors are gathered with AddError and mailed as HTML
 * at the end. Both last-run dates move to the run time only when the import completed and the task
 * did not fail.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;

namespace SyteFen
{
    class SpRichardsAvailabilityFile : BaseFeed
    {
        #region Constructor

        public SpRichardsAvailabilityFile()
        {

        }

        #endregion

        #region Overrides

        /// <summary>
        /// CurrentTaskRunDate must be set before ProcessFeedFile, which passes it to the inventory
        /// update and stores it as both last-run dates.
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            CurrentTaskRunDate = DateTime.Now;
            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        #endregion 

        #region Custom Methods

        public override void ProcessFeedFile()
        {
            TaskStatusEnum importResult = TaskStatusEnum.Unkown;
            TaskStatusEnum processResult = TaskStatusEnum.Unkown;

            try
            {
                importResult = BulkInsertAvailabilityRecords(FileImportPathAndName);

                if (importResult == TaskStatusEnum.Completed)
                {
                    processResult = ProcessProductInventoryUpdates();

                    // The file is archived after the update step whatever that step returned, but
                    // never when the import itself did not complete.
                    ArchiveFile();
                }
            }
            catch (System.Exception ex)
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
                        // With no errors, the status is derived by OverallTaskStatus from both
                        // step results.
                        TaskStatus = OverallTaskStatus(new[] { importResult, processResult });
                    }
                }

                // A task ending CompletedWithErrors still advances both dates, as long as the
                // import itself completed.
                if (TaskStatus != TaskStatusEnum.Failed && importResult == TaskStatusEnum.Completed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }

        }

        /// <summary>
        /// A non-null count of zero or less, for example 0, is recorded as an invalid count and
        /// returns CompletedWithErrors. That stops the update and archive steps. A null count
        /// passes as Completed.
        /// </summary>
        private TaskStatusEnum BulkInsertAvailabilityRecords(string localFilePath)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning SpRichards Availability record import");

            try
            {
                int? recs;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    recs = repo.BulkInsertSpRichardsAvailability(localFilePath);
                }

                ReportStatus(0, recs.ToString() + " total records inserted");

                if (recs != null && recs <= 0)
                {
                    AddError("Received record count is invalid: " + recs.ToString());
                    taskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    taskStatus = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                AddError("Error performing SpRichards Availability record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// The repository call's result is not read; only an exception changes the outcome, to
        /// Failed.
        /// </summary>
        private TaskStatusEnum ProcessProductInventoryUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing SpRichards Availability updates.");


            try
            {
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    repo.PerformSpRichardsProductInventoryUpdates(CurrentTaskRunDate);
                }

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductInventoryUpdates: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }



        #endregion

    }
}
