/*
 * Loads an availability feed file into the database and then applies the loaded rows as product
 * availability updates. DoWork stamps CurrentTaskRunDate and calls ProcessFeedFile only when
 * FileIsReadyToBeProcessed agrees. ProcessFeedFile runs the bulk insert, then the update step,
 * then archives the file. Each step records failures through AddError instead of throwing. The
 * finally block then emails any recorded errors, settles TaskStatus and moves the run dates
 * forward for the next run.
 */
using System;
using System.Linq;
using System.Text;
using Calvino.Integration.Connector.Ftp;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using System.IO;
using Ionic.Zip;
using SyteFen.BLL;
using VaultDbModel;
using VaultDataLayer.Repositories;
using System.Data.SqlClient;

namespace SyteFen
{
    public class IngramMicroAvailabilityFeed : BaseFeed 
    {
        

        public IngramMicroAvailabilityFeed()
            : base()
        { }

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            // Taken before the readiness check so that the update step and TaskLastRunDate share
            // one timestamp for this run.
            CurrentTaskRunDate = DateTime.Now;

            //Determine if the file to be processed is ready or not
            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            try
            {
                //Import all records to bulk inventory file
                if (BulkInsertRecords() == TaskStatusEnum.Completed)
                {
                     // The status returned here is not checked. A failure in this step shows up
                     // only through the error it records, which the finally block then treats as
                     // CompletedWithErrors if nothing else has set TaskStatus.
                     ProcessAvailabilityUpdates();  

                    //Archive File
                    ArchiveFile();
                }
                else
                    TaskStatus = TaskStatusEnum.Failed;
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Example: if the bulk insert fails, TaskStatus is already Failed. The errors are
                // emailed but the status stays Failed, so TaskLastRunFileDate keeps its old value
                // while TaskLastRunDate still advances.
                if (TaskErrors.Any())
                {
                    //Email send task results
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");

                    sb.Append("<ul>");

                    foreach (var r in TaskErrors)
                    {
                        sb.Append("<li>" + r + "</li>");
                    }

                    sb.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());
                    
                    // Only an Unkown status is overwritten here, so a Failed status set in the try
                    // block survives the error report.
                    if(TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                } 
                 
                //Only update the Last Run File Date if the task completed with Wwithout Errors or CompletedWithErrors
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                {
                    //Update LastRunFileDate
                    TaskLastRunFileDate = FeedFileDate;
                }

                //Update Task LastRunDate
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }
         

        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning IngramMicro Product Availability import");

            try
            {
                result = TaskStatusEnum.Completed;

                using (var db = new VendorFeedRepository())
                {
                    // Loads every row of the file at FileImportPathAndName; the count is only
                    // reported. Any exception makes the method return Failed, which makes
                    // ProcessFeedFile skip both the updates and archiving.
                    var count = db.BulkInsertIngramMicroAvailability(FileImportPathAndName);
                    ReportStatus(0, count.ToString() + " Product Availability records updated or inserted records inserted");
                }

                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing IngramMicro Product Availability record import: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }

            return result;

        }


        private TaskStatusEnum ProcessAvailabilityUpdates()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning IngramMicro Product Availability Updates");
            try
            {
                using (var db = new VendorFeedRepository())
                {
                    // This must run after BulkInsertRecords, as ProcessFeedFile orders it, and it
                    // receives the run date that DoWork captured.
                    var count = db.PerformIngramMicroAvailabilityUpdates(CurrentTaskRunDate);
                    ReportStatus(0, count.ToString() + " total records updated");
                }

                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing IngramMicro Product Availability Updates: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }

            return result;

        }



    }
}
