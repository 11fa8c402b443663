/*
 * Imports a TechData availability feed by bulk inserting the feed file directly through
 * VendorFeedRepository, with no intermediate file. It then applies inventory updates keyed to the
 * run timestamp and passes that step's status to ClearPreviousVendorInventory. Cancellation is
 * checked once, before any work. Errors are collected with AddError, emailed together at the end,
 * and folded with the two step results into TaskStatus. The feed file is archived and the last-run
 * dates advanced only when the run neither failed nor was cancelled.
 */
using System;
using System.Linq;
using System.Text;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using SyteFen;
using SyteFen.BLL;
using Calvino.ProductLibrary;

namespace SyteFen
{
    public class TechDataAvailabilityFeed : BaseFeed
    {
        //***********************************************************************************
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }

        }

        //***********************************************************************************
        public override void ProcessFeedFile()
        {
            // Stamped here rather than in DoWork, and passed to the inventory update so that all
            // its changes share one run time.
            CurrentTaskRunDate = DateTime.Now;
            TaskStatusEnum statusImportAvailability = TaskStatusEnum.Unkown;
            TaskStatusEnum statusProcessProductInventoryUpdates = TaskStatusEnum.Unkown;
            try
            {

                // Checked only once; after the import starts, the run does not look for
                // cancellation again.
                if (Worker.CancellationPending)
                {
                    ReportStatus(0, "Task cancelled.  No records were processed.");
                    TaskStatus = TaskStatusEnum.Cancelled;
                }
                else
                {
                    statusImportAvailability = BulkInsertRecords();
                    // An import failure marks the run Failed directly, so the inventory step is
                    // skipped and the file is not archived.
                    if (statusImportAvailability == TaskStatusEnum.Completed)
                    {
                        statusProcessProductInventoryUpdates = ProcessProductInventory();
                        ReportStatus(0, "Product Inventory Update Result: " + statusProcessProductInventoryUpdates.ToString());

                        // Receives the inventory status whatever it was, so it is called after
                        // both a Completed and a CompletedWithErrors inventory step.
                        ClearPreviousVendorInventory(statusProcessProductInventoryUpdates);
                    }
                    else
                    {
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }

                if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                {
                    ArchiveFile();
                }

            }
            catch (Exception Ex)
            {
                // The status is not set here. The finally block turns an unset status into
                // CompletedWithErrors, because this error is now in TaskErrors.
                AddError("An error occured while DoWork. Error: " + Ex.Message);
            }

            finally
            {
                if (TaskErrors.Any())
                {
                    StringBuilder Body = new StringBuilder();
                    Body.Append("Errors while performing " + TaskName + "<br />");
                    Body.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        Body.Append("<li>" + error + "</li>");
                    }
                    Body.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, Body.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        // With no errors recorded this derives the status from the two steps; a
                        // successful import and inventory update give Completed.
                        TaskStatus = OverallTaskStatus(statusImportAvailability, statusProcessProductInventoryUpdates);
                    }
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.Completed;
                    }
                }

                // Unlike a CompletedWithErrors run, a failed or cancelled run keeps the previous
                // file date and run date.
                if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        //***********************************************************************************
        private TaskStatusEnum OverallTaskStatus(TaskStatusEnum statusImportAvailability, TaskStatusEnum statusProcessProductInventoryUpdates)
        {
            // Need to figure out overall task status
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            // Precedence is Failed, then Cancelled, then CompletedWithErrors, and
            // CompletedWithErrors also applies whenever any error has been recorded.
            if (statusImportAvailability == TaskStatusEnum.Failed || statusProcessProductInventoryUpdates == TaskStatusEnum.Failed)
            {
                result = TaskStatusEnum.Failed;
            }
            else if (statusImportAvailability == TaskStatusEnum.Cancelled || statusProcessProductInventoryUpdates == TaskStatusEnum.Cancelled)
            {
                result = TaskStatusEnum.Cancelled;
            }
            else if (statusImportAvailability == TaskStatusEnum.CompletedWithErrors || statusProcessProductInventoryUpdates == TaskStatusEnum.CompletedWithErrors ||
                     TaskErrors.Any())
            {
                result = TaskStatusEnum.CompletedWithErrors;
            }
            else
            {
                result = TaskStatusEnum.Completed;
            }
            return result;

        }

        //***********************************************************************************
        private TaskStatusEnum ProcessProductInventory()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing TechData Product Inventory updates.");
            try
            {
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    repository.PerformTechDataProductInventoryUpdates(CurrentTaskRunDate);
                }
                result = TaskStatusEnum.Completed;
            }
            catch (Exception Ex)
            {
                AddError("Error performing ProcessProductInventory: " + Ex.Message);
                // An exception here gives CompletedWithErrors rather than Failed, so the run still
                // archives the feed file and advances its last-run dates.
                result = TaskStatusEnum.CompletedWithErrors;

            }
            return result;
        }

        //***********************************************************************************
        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning TechData Availability record import");
            try
            {
                int? records;
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    // The original feed path goes straight to the repository, which returns the
                    // inserted record count.
                    records = repository.BulkInsertTechDataProductAvailability(FileImportPathAndName);
                }
                ReportStatus(0, records.ToString() + " total records inserted");
                result = TaskStatusEnum.Completed;
            }
            catch (Exception Ex)
            {
                AddError("Error performing Bulk TechData Product Availability record import: " + Ex.Message);
                result = TaskStatusEnum.Failed;

            }
            return result;
        }

    }
}
