/*
 * Imports the inventory feed file directly, with no intermediate bulk file. BulkInsertRecords
 * hands the feed file's own path to VendorFeedRepository. Only if that succeeds are inventory
 * updates applied for this task's vendor and the file archived. Errors go through AddError, and
 * ProcessFeedFile's finally block emails them, resolves TaskStatus, and records LastFileDate and
 * the run date.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Calvino.WorkflowLibrary;
using VaultDataLayer.Repositories;
using SyteFen.BLL;

namespace SyteFen
{
    public class SynnexInventoryFeed : BaseFeed
    {
        #region Public Methods
        /// <summary>
        /// Unlike the other feeds, no default file date is set before the readiness check.
        /// </summary>
        public override void DoWork()
        {
            //  Report Status
            ReportStatus(0, "Processing " + this.TaskName);

            //  Get the Current Run Date / Time
            CurrentTaskRunDate = DateTime.Now;

            //  Check File
            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            try
            {
                //  Simple! Let's import the flat file...
                //  Insert each record into a table with a Interface CV
                if (BulkInsertRecords() == TaskStatusEnum.Completed)
                {
                    //  Process Product Inventory Updates
                    ProcessProductUpdates();

                    // Archiving does not wait on the update result, so the file is archived even
                    // when the update failed; that failure reaches the email and a
                    // CompletedWithErrors status through AddError.
                    ArchiveFile();
                }
                else
                {
                    TaskStatus = TaskStatusEnum.Failed;
                }
            }
            catch (Exception exMain)
            {
                AddError("An error occured while ProcessFile. Error: " + exMain.Message);
                // An exception here, including one from ArchiveFile, replaces any earlier status
                // with CompletedWithErrors, so the file date still advances in the finally block.
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                //  Ensure that we update the Archive / Cleanup Status AND the Overall Task Status

                // Report error if needed and set Task Status
                if (TaskErrors.Any())
                {
                    StringBuilder sbEmailBody = new StringBuilder();
                    string errorMessage;

                    sbEmailBody.Append("Errors while performing " + TaskName + "<br />");
                    sbEmailBody.Append("<ul>");

                    foreach (var error in this.TaskErrors)
                    {
                        sbEmailBody.Append("<li>" + error + "</li>");
                    }
                    sbEmailBody.Append("</ul>");

                    errorMessage = sbEmailBody.ToString();

                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, errorMessage.ToString());

                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.Completed;
                    }
                }

                //  Set the Last Task Run file date
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                {
                    TaskLastRunFileDate = LastFileDate;
                }

                // Set Task Last Run Date
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The repository call returns no record count, so only the start message is reported for
        /// this step; an exception becomes an AddError entry and a Failed result that
        /// ProcessFeedFile does not read.
        /// </summary>
        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing Synnex Product Inventory updates.");

            try
            {
                using (VendorFeedRepository vfr = new VendorFeedRepository())
                {
                    //  Typically the Vendor Id is passed into the V2 version
                    //  Because this is a specific feed, we will pass it in here
                    vfr.PerformSynnexInventoryUpdatesV2(TaskVendorId, CurrentTaskRunDate);
                }

                statusResult = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductInventoryUpdates: " + ex.Message);
                statusResult = TaskStatusEnum.Failed;
            }

            return statusResult;
        }

        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Synnex Product Inventory record import");

            try
            {
                int? recordCount;

                using (VendorFeedRepository vfr = new VendorFeedRepository())
                {
                    // The feed file itself is bulk inserted, with no header handling in this code;
                    // a null count from the repository prints as an empty string.
                    recordCount = vfr.BulkInsertSynnexInventoryV2(FileImportPathAndName);
                }

                ReportStatus(0, recordCount.ToString() + " total records inserted");

                statusResult = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Bulk Synnex Product Inventory record import: " + ex.Message);
                statusResult = TaskStatusEnum.Failed;
            }

            return statusResult;
        }
        #endregion
    }
}
