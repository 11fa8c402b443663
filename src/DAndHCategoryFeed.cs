/*
 * Imports a DAndH product-category feed file into the database and then runs a category update
 * stamped with the run time. DoWork sets up the run dates and calls ProcessFeedFile only when
 * FileIsReadyToBeProcessed returns true. ProcessFeedFile does a bulk load, then the category
 * update, then archives the file. Each step catches its own exceptions and records them with
 * AddError. The finally block turns TaskErrors into one error email and settles TaskStatus and the
 * stored dates.
 */
using System;
using System.Linq;
using System.Text;
using VaultDataLayer.Repositories;
using SyteFen.BLL;

namespace SyteFen
{
    internal class DAndHCategoryFeed : BaseFeed
    {
        public DAndHCategoryFeed()
        {
        }

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            // Taken once per run, so the update procedure and the stored TaskLastRunDate share the
            // same timestamp.
            CurrentTaskRunDate = System.DateTime.Now;

            if (!TaskLastRunFileDate.HasValue)
                TaskLastRunFileDate = new DateTime(2015, 10, 1); // Set the last run date to the date this feed layout was created

            if (FileIsReadyToBeProcessed())
                ProcessFeedFile();
        }

        public override void ProcessFeedFile()
        {
            try
            {
                // The update and archive steps run only after a successful bulk load. A failed
                // load leaves the file unarchived and sets Failed, which stops TaskLastRunFileDate
                // from advancing.
                if (BulkInsertRecords() == TaskStatusEnum.Completed)
                {
                    ProcessProductCategoryUpdates();

                    ArchiveFile();
                }
                else
                    TaskStatus = TaskStatusEnum.Failed;
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                // An unexpected exception counts as CompletedWithErrors rather than Failed, so the
                // processed file date still moves forward below.
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // All collected errors go out in one HTML email: a heading line, then one list
                // item per error.
                if (TaskErrors.Any())
                {
                    var builder = new StringBuilder();
                    builder.Append("Errors while performing " + TaskName + "<br />");
                    builder.Append("<ul>");
                    foreach (string error in TaskErrors)
                        builder.Append("<li>" + error + "</li>");
                    builder.Append("</ul>");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, builder.ToString());
                    // Unkown means no step chose a final status. It becomes CompletedWithErrors
                    // when errors exist and Completed otherwise.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }
                // Only completed runs record LastFileDate, but TaskLastRunDate is written on every
                // run.
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                    TaskLastRunFileDate = LastFileDate;
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning DAndH Product Category Updates");

            try
            {
                using (var db = new VendorFeedRepository())
                {
                    // A null count from the procedure prints as an empty string in the status
                    // message.
                    int? numberOfRecords = db.PerformDAndHProductCategoryUpdates(CurrentTaskRunDate);
                    ReportStatus(0, numberOfRecords.ToString() + " total records inserted");
                }

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing DAndH Category Updates: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning DAndH Product record import");

            try
            {
                using (var db = new VendorFeedRepository())
                {
                    // The whole file at FileImportPathAndName is loaded in one call, and any
                    // exception from it becomes a Failed result.
                    int? numberOfRecords = db.BulkInsertDAndHProductCategory(FileImportPathAndName);
                    ReportStatus(0, numberOfRecords.ToString() + " total records inserted");
                }

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Bulk DAndH Product record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }
    }
}
