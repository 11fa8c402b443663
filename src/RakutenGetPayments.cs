/*
 * Imports a marketplace payment report in two steps: a repository bulk-inserts the file into a
 * staging table, and a second repository call then processes those staged payments.
 * ProcessFeedFile runs the steps in order and combines their results with OverallTaskStatus. It
 * removes and archives the file only when neither step failed. Errors are emailed from the finally
 * block, and the run dates advance only when the final status is not Failed.
 */
using System;
using System.Linq;
using System.Text;
using SyteFen.BLL;
using VaultDataLayer.Repositories;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Models;

namespace SyteFen
{
    class RakutenGetPayments : BaseFeed
    {
        #region DoWork
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);
            CurrentTaskRunDate = DateTime.Now;

            // The second readiness check below runs only when this first check passes.
            if (FileIsReadyToBeProcessed())
            {
                // always set task is ftp back to false so we can see if we need to processfeed locally
                this.TaskIsFtp = false;


                if (FileIsReadyToBeProcessed())
                {
                    // process file
                    this.ProcessFeedFile();
                }

                // TaskIsFtp is set back to true after the local check, whatever value it held
                // before the run.
                this.TaskIsFtp = true;
            }
        }

        public override void ProcessFeedFile()
        {
            // Start values for the two steps. If the import fails, statusProcessFile stays Unkown
            // because the processing step never runs.
            TaskStatusEnum statusImportRecords = TaskStatusEnum.Completed;
            TaskStatusEnum statusProcessFile = TaskStatusEnum.Unkown;

            try
            {
                //bulk insert payment file contents into staging table
                statusImportRecords = BulkInsertRecords(FileImportPathAndName);

                //process our payment file import table
                if (statusImportRecords == TaskStatusEnum.Completed)
                {
                    // Processing runs only after a completed import, so it never works on a partly
                    // loaded staging table from this run.
                    statusProcessFile = ProcessPaymentFile();
                }

                // keep the file for the next run when a step failed
                if (OverallTaskStatus(statusImportRecords, statusProcessFile) == TaskStatusEnum.Failed)
                    return;

                // The order matters: queue the file for removal, delete the local copy, archive,
                // clean up the queued files, then clear the current name and both lists so the
                // next run starts empty.
                filesToRemove.Add(CurrentFileNameToProcess);
                // A delete failure is only recorded as an error, so archiving and cleanup still go
                // ahead.
                FileCleanup(CurrentFileNameToProcess);
                this.ArchiveFile();

                this.CleanUpProcessedFiles();
                CurrentFileNameToProcess = null;
                this.filesToProcess.Clear();
                this.filesToRemove.Clear();

                return;

            }
            catch (Exception ex)
            {
                this.AddError("An error occured while ProcessFile. Error: " + ex.Message);
                // Setting the status directly here stops the finally block from deciding it from
                // the step results.
                this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (this.TaskErrors.Any())
                {
                    // Email errors and set status to "completed with errors"
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + this.TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string x in TaskErrors)
                    {
                        sb.Append("<li>" + x + "</li>");
                    }
                    sb.Append("</ul>");

                    // The HTML error list is sent through the library's error-email helper, using
                    // the processor name.
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, sb.ToString());

                    // When errors exist and no status has been set, the result is Failed if either
                    // step failed, and CompletedWithErrors otherwise. For example, a delete error
                    // alone gives CompletedWithErrors.
                    if (TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                        TaskStatus = OverallTaskStatus(statusImportRecords, statusProcessFile) == TaskStatusEnum.Failed ? TaskStatusEnum.Failed : TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    // Everything is ok so set status to "completed"
                    if (TaskStatus == SyteFen.BLL.TaskStatusEnum.Unkown)
                        TaskStatus = OverallTaskStatus(statusImportRecords, statusProcessFile);
                }

                // After a Failed run the dates are left alone, so the same file is imported again
                // next time.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    // our last run date is now today's date
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum status = TaskStatusEnum.Unkown;
            this.ReportStatus(0, "Beginning Rakuten Payments record import");

            try
            {
                int importedRecords;

                using (RakutenOrderRepository repo = new RakutenOrderRepository())
                {
                    // The repository loads the file from the given path and returns how many rows
                    // it inserted. That count is reported next.
                    importedRecords = repo.BulkInsertRakutenPaymentReport(localFilePath);
                }

                this.ReportStatus(0, importedRecords.ToString() + " total records inserted");
                status = TaskStatusEnum.Completed;
            }
            catch(Exception ex)
            {
                AddError("Error performing Rakuten Payment record import: " + ex.Message);
                status = TaskStatusEnum.Failed;

            }

            return status;
          
        }

        private TaskStatusEnum ProcessPaymentFile()
        {
            TaskStatusEnum status = TaskStatusEnum.Unkown;
            this.ReportStatus(0, "Processing Rakuten Payments.");
            try
            {
                using (RakutenOrderRepository repo = new RakutenOrderRepository())
                {
                    // The staged rows are processed with this run's start time and the processor
                    // user id.
                    repo.PerformRakutenPaymentProcessing(this.CurrentTaskRunDate, SyteFen.BLL.General.ProcessorUserId);
                }

                status = TaskStatusEnum.Completed;
                this.ReportStatus(0, "Processing Rakuten Payments Complete.");
            }
            catch (Exception ex)
            {
                AddError("Error performing Rakuten Payment Processing: " + ex.Message);
                status = TaskStatusEnum.Failed;

            }

            return status;
          
        }

        /// <summary>
        /// Failed takes priority over Cancelled, and Cancelled over CompletedWithErrors. Only the
        /// processing status can give CompletedWithErrors. For example, (Completed, Failed) gives
        /// Failed, and (Completed, Unkown) gives Completed.
        /// </summary>
        private TaskStatusEnum OverallTaskStatus(TaskStatusEnum statusImportRecords, TaskStatusEnum statusProcessPaymentFile)
        {
            TaskStatusEnum status = TaskStatusEnum.Unkown;

            if (statusProcessPaymentFile == TaskStatusEnum.Failed || statusImportRecords == TaskStatusEnum.Failed)
            {
                status = TaskStatusEnum.Failed;
            }
            else if (statusProcessPaymentFile == TaskStatusEnum.Cancelled || statusImportRecords == TaskStatusEnum.Cancelled)
            {
                status = TaskStatusEnum.Cancelled;
            }
            else if (statusProcessPaymentFile == TaskStatusEnum.CompletedWithErrors)
            {
                status = TaskStatusEnum.CompletedWithErrors;
            }
            else
            {
                 status = TaskStatusEnum.Completed;
            }

            return status;
        }
       
        /// <summary>
        /// A null or empty name is skipped. Delete errors are recorded instead of thrown, so
        /// cleanup never stops the archive step.
        /// </summary>
        private void FileCleanup(string file)
        {
            try
            {
                if (!string.IsNullOrEmpty(file))
                    DeleteFile(file);
            }
            catch (Exception ex)
            {
                this.AddError("Unable to delete local file: " + file + ". - " + ex.Message);
            }
        }
        #endregion
    }
}
