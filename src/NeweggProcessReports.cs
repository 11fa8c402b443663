/*
 * Pushes Newegg inventory and price changes for the listings named in an import file through the
 * Newegg marketplace client, one web call per listing. DoWork seeds a default last-run file date
 * and, when the base class reports the file ready, hands off to ProcessFeedFile. ProcessFeedFile
 * picks the handler by TaskName, then calls ArchiveFile unless the run was cancelled. Per-SKU and
 * general errors collect through AddError and are emailed as one HTML list. The final TaskStatus
 * decides whether the last-run dates move forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Calvino.EnterpriseLibrary;
using System.Data.SqlClient;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Email = Calvino.EnterpriseLibrary.Email;
using SyteFen.BLL;
using Calvino.IntegrationLibrary.Amazon.Reports;
using Calvino.IntegrationLibrary.NeweggMarketplace;

namespace SyteFen
{
    public class NeweggProcessReports : BaseFeed
    {
        #region Constructors

        public NeweggProcessReports()
        {

        }

        #endregion

        #region Processing Methods

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            // With no stored file date, the previous day is used as the last run before the
            // readiness check.
            if (!TaskLastRunFileDate.HasValue)
                TaskLastRunFileDate = System.DateTime.Now.AddDays(-1);

            if (FileIsReadyToBeProcessed())
                ProcessFeedFile();
        }       

        public override void ProcessFeedFile()
        {
            // Captured before any work, so TaskLastRunDate records when this run started, not when
            // it finished.
            CurrentTaskRunDate = System.DateTime.Now;

            try
            {
                // Cancellation is checked once before dispatch; a cancelled run processes nothing
                // and also skips ArchiveFile below.
                if (Worker.CancellationPending)
                {
                    ReportStatus(0, "Task cancelled.  No records were processed.");
                    TaskStatus = TaskStatusEnum.Cancelled;
                }
                else
                {
                    // Only these two task names do any work; any other name leaves TaskStatus as
                    // it was and still reaches ArchiveFile.
                    switch (TaskName)
                    {
                        case "NeweggConsumerProcessInventoryReport":
                        case "NeweggBusinessProcessInventoryReport":
                            TaskStatus = ProcessNeweggInventoryReport();
                            break;
                    }
                }

                if (TaskStatus != TaskStatusEnum.Cancelled)
                    ArchiveFile();
            }
            catch (Exception ex)
            {
                // Recording the error leaves TaskStatus untouched, so the finally block turns an
                // Unkown status into CompletedWithErrors.
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {
                // For example, two errors "a" and "b" produce "Errors while performing X<br
                // /><ul><li>a</li><li>b</li></ul>".
                if (TaskErrors.Any())
                {
                    var taskError = new StringBuilder();

                    taskError.Append("Errors while performing " + TaskName + "<br />");
                    taskError.Append("<ul>");

                    foreach (string error in TaskErrors)
                    {
                        taskError.Append("<li>" + error + "</li>");
                    }

                    taskError.Append("</ul>");

                    Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, taskError.ToString());

                    // Only an undecided status is overwritten, so Failed or Cancelled from the
                    // handler survive.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // Completed and CompletedWithErrors advance both dates; Failed and Cancelled leave
                // the previous ones for the next run.
                if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        /// <summary>
        /// Loads the pending updates for this task and file, then sends each one. Returns Unkown
        /// after a full pass over rows, so the caller decides between Completed and
        /// CompletedWithErrors from the error list.
        /// </summary>
        private TaskStatusEnum ProcessNeweggInventoryReport()
        {
            ReportStatus(0, "Processing Newegg Inventory Report");
            string sellerId = TaskParams.FirstOrDefault(p => p.Key.Equals("SellerId")).Value;
            int inventoryTaskId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals("InventoryTaskId")).Value);
            string status = null;
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            List<spGetNeweggInventoryReportUpdates_Result> activeListings = null;

            NeweggMarketplaceWebServiceClient mwsService = new NeweggMarketplaceWebServiceClient(sellerId);

            try
            {
                using (var inventoryRep = new IntegrationRepository())
                {
                    // The repository is disposed before any web call, so no database connection is
                    // held during the update loop.
                    activeListings = inventoryRep.GetNeweggInventoryReportUpdates(inventoryTaskId, FileImportPathAndName);
                }

                if (activeListings != null && activeListings.Any())
                {
                    ReportStatus(0, activeListings.Count().ToString() + " updates to process.");

                    int itemCount = 0;

                    foreach (spGetNeweggInventoryReportUpdates_Result activeListing in activeListings)
                    {
                        // Counted before the cancellation check, so itemCount - 1 is the number
                        // finished; cancelling on the 7th row reports 6.
                        itemCount++;

                        try
                        {
                            if (Worker.CancellationPending)
                            {
                                ReportStatus(0, "Task cancelled.  Only " + (itemCount - 1).ToString() + " updates were processed out of " + activeListings.Count().ToString());
                                taskStatus = TaskStatusEnum.Cancelled;
                                break;
                            }

                            // Progress is reported on rows 10, 20, 30 and so on.
                            if (itemCount % 10 == 0)
                                ReportStatus(0, itemCount.ToString() + " updates processed");

                            // Reset so a message from the previous SKU is not reported again for
                            // this one.
                            status = null;

                            // Both flags set means one combined call; a row with neither flag
                            // makes no call. Reading .Value on a null flag throws, which the
                            // per-row catch records.
                            if (activeListing.UpdateInventory.Value && activeListing.UpdatePrice.Value)
                            {
                                //update price and inventory
                                mwsService.UpdateProductInventoryAndPrice(activeListing.SellerPartNumber, activeListing.ExportQty.Value, activeListing.ExportPrice.Value, activeListing.ExportMsrp, activeListing.ExportMap, activeListing.ExportCheckoutMap.ToBoolean(false), ref status);
                            }
                            else if (activeListing.UpdateInventory.Value)
                            {
                                //update inventory
                                mwsService.UpdateProductInventory(activeListing.SellerPartNumber, activeListing.ExportQty.Value, ref status);
                            }
                            else if (activeListing.UpdatePrice.Value)
                            {
                                //update price
                                mwsService.UpdateProductPrice(activeListing.SellerPartNumber, activeListing.ExportPrice.Value, activeListing.ExportMsrp, activeListing.ExportMap, activeListing.ExportCheckoutMap.ToBoolean(false), ref status);
                            }

                            // A non-empty status is the service's error text; it is recorded and
                            // the loop moves on.
                            if (!string.IsNullOrEmpty(status))
                                AddError("An error occurred attempting to update SKU " + activeListing.SellerPartNumber + ": " + status);
                        }
                        catch (Exception unknownErr)
                        {
                            // Catching per row keeps one failing SKU from stopping the remaining
                            // updates.
                            AddError("Error occured attempting to update SKU " + activeListing.SellerPartNumber + ": " + unknownErr.Message);
                        }
                    }
                }
                else
                {
                    ReportStatus(0, "No updates to process.");
                    taskStatus = TaskStatusEnum.Completed;
                }
            }
            catch (Exception err)
            {
                string b = null;

                // Kept in its own try so a failure while building the detail cannot hide the
                // original error.
                try { b = err.GetBaseException().ToString(); }
                catch (Exception) { }

                AddError("Error performing ProcessAmazonActiveListingUpdates: " + err.Message + ".  BaseException: " + b);
                // Failed keeps ProcessFeedFile from moving the last-run dates.
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                activeListings = null;                
                mwsService = null;
            }

            return taskStatus;
        }       

        #endregion
    }
}
