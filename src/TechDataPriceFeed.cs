using System;
using System.Text;
using System.Linq;

using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using Calvino.IntegrationLibrary.MessageFactories;
using Calvino.IntegrationLibrary.Messages;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using Calvino.ProductLibrary;
using VaultDbModel;

namespace SyteFen
{
    /// <summary>
    /// This feed imports the TechData price file and applies the price updates.
    /// </summary>
    public class TechDataPriceFeed : BaseFeed
    {
        #region Public Overridable Methods

        /// <summary>
        /// Function intended to be common as entry into ProcessFeedFile 
        /// and New Files section into the base DoWork
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);

            if (this.FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        /// <summary>
        /// Main core functionality to process the files time and case to case
        /// </summary>
        public override void ProcessFeedFile()
        {
            //work tasks that are
            //1. bulk copy 
            //2. process product price updates

            CurrentTaskRunDate = DateTime.Now;
            TaskStatusEnum BulkInsertTaskStatus= TaskStatusEnum.Unkown;
            TaskStatusEnum ProcessProductPriceUpdateTaskStatus = TaskStatusEnum.Unkown;

            try
            {
                #region Do work

                #region Check for Cancel

                if (this.Worker.CancellationPending)
                {
                    this.ReportStatus(0, "Task cancelled.  No records were processed.");
                    this.TaskStatus = TaskStatusEnum.Cancelled;
                }

                #endregion

                #region Bulk Copy File

                else
                {
                    BulkInsertTaskStatus = BulkInsertRecords();

                    if (BulkInsertTaskStatus == TaskStatusEnum.Completed)
                    {
                        ProcessProductPriceUpdateTaskStatus = ProcessProductPrices();
                    }
                    else
                        TaskStatus = TaskStatusEnum.Failed;

                }
                #endregion
                #endregion // do work

                if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                    ArchiveFile();
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {
                #region Final Error Send and Task Status Determinator

                // send errors if there are some
                if (this.TaskErrors.Any())
                {
                    StringBuilder errorReport = new StringBuilder();
                    errorReport.Append("Errors while performing " + this.TaskName + "<br />");
                    errorReport.Append("<ul>");

                    foreach (string error in TaskErrors)
                        errorReport.Append("<li>" + error + "</li>");

                    errorReport.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, errorReport.ToString());

                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = OverallTaskStatus(BulkInsertTaskStatus, ProcessProductPriceUpdateTaskStatus);

                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                #endregion

                #region update task run times if the task actually did something
                if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = this.FeedFileDate;
                    TaskLastRunDate = this.CurrentTaskRunDate;
                }
                #endregion
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Determines the Overall Task Status based on this tasks specific results
        /// </summary>
        /// <param name="statusImportPrices">The TaskStatus of the price import.</param>
        /// <param name="statusProcessProductPriceUpdates">The TaskStatus of the price updates.</param>
        /// <returns>the overall TaskStatus as an enum</returns>
        private TaskStatusEnum OverallTaskStatus(TaskStatusEnum statusImportPrices, TaskStatusEnum statusProcessProductPriceUpdates)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            if (statusImportPrices == TaskStatusEnum.Failed || statusProcessProductPriceUpdates == TaskStatusEnum.Failed)
                taskStatus = TaskStatusEnum.Failed;

            else if (statusImportPrices == TaskStatusEnum.Cancelled || statusProcessProductPriceUpdates == TaskStatusEnum.Cancelled)
                taskStatus = TaskStatusEnum.Cancelled;

            else if (statusImportPrices == TaskStatusEnum.CompletedWithErrors || statusProcessProductPriceUpdates == TaskStatusEnum.CompletedWithErrors
                 || this.TaskErrors.Any())
                taskStatus = TaskStatusEnum.CompletedWithErrors;

            else
                taskStatus = TaskStatusEnum.Completed;

            return taskStatus;
        }



        /// <summary>
        /// Method to iterate the recorded TechData Price updates for pricing changes.  When changes are detected, a sales orm price 
        /// update is triggered and if needed the storefront app price is updated.
        /// </summary>
        /// <returns></returns>
        private TaskStatusEnum ProcessProductPrices()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing TechData Product Price updates.");
            try
            {
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {
                    feedRepo.PerformTechDataProductPriceUpdates(CurrentTaskRunDate);
                }
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception e)
            {
                AddError("Error performing ProcessProductPrices: " + e.Message);
                taskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return taskStatus;
        }

        /// <summary>
        /// Core Process used to do a Bulk Insert of Product Pricing.
        /// </summary>
        /// <returns></returns>
        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning TechData Price record import");
            try
            {
                int? importedRecords;
                using (VendorFeedRepository feedRepo = new VendorFeedRepository())
                {
                    importedRecords = feedRepo.BulkInsertTechDataProductPrices(FileImportPathAndName);
                }

                ReportStatus(0, importedRecords.ToString() + " total records inserted");
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception e)
            {
                AddError("Error performing Bulk TechData Product  Price record import: " + e.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        #endregion
    }
}
