/*
 * Imports a product rating CSV and links each rating to a product. DoWork checks that the feed
 * file is ready and reads the SalesChannelId parameter. ProcessFeedFile then copies every CSV row
 * into a nine-field export file, bulk-inserts that file through the vendor feed repository and
 * runs the rating update steps. One of those steps asks the Cart3D web service for each unlinked
 * rating's SKU and stores it as a product id. Errors gathered through AddError are emailed as an
 * HTML list, and the shared TaskStatus decides whether the file is archived and the last-run dates
 * advance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data.SqlClient;
using System.Text;
using System.Threading.Tasks;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.IntegrationLibrary.Cart3D;
using Calvino.IntegrationLibrary.Cart3D.Product;
using SyteFen.BLL;
using Calvino.ProductLibrary.ProductFeed;

namespace SyteFen
{

    public class TestFreaksRatingFeed : BaseFeed
    {
        /// <summary>
        /// Set once by PopulateProperties and read for every parent-id update; it stays 0 when
        /// parsing fails, but TaskStatus is then Failed and PopulateProductParentId returns before
        /// any update.
        /// </summary>
        private int salesChannelId;
        /// <summary>
        /// Base name handed to FileExport for the intermediate CSV that is bulk inserted and then
        /// passed to DeleteFile.
        /// </summary>
        private string bulkTestFreaksFileName = "BulkTestFreaksRating";

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            // A bad SalesChannelId only marks the task Failed; ProcessFeedFile still runs, and the
            // Failed state is what stops the parent-id step and the date updates later.
            if (FileIsReadyToBeProcessed())
            {
                PopulateProperties();
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            // One timestamp for the whole run, passed to FileExport and to both stored update
            // calls and saved as TaskLastRunDate.
            CurrentTaskRunDate = DateTime.Now;            
            // Stays null when the task is cancelled here, because BulkInsertRecords never runs to
            // set it.
            string bulkFileName = null;

            try
            {
                if (Worker.CancellationPending)
                {
                    ReportStatus(0, "Task cancelled.  No records were processed.");
                    TaskStatus = TaskStatusEnum.Cancelled;
                }
                else
                {
                    // The status returned by ProcessRatingUpdates is not kept; its failures reach
                    // the task only through TaskErrors, which the finally block turns into
                    // CompletedWithErrors.
                    if (BulkInsertRecords(out bulkFileName) == TaskStatusEnum.Completed)
                    {   //Process Updates and Inserts from Temp Table                       
                        ProcessRatingUpdates();
                    }
                }

                // BulkInsertRecords sets TaskStatus to Failed on any exception, so a failed import
                // leaves the feed file unarchived, while the intermediate file name still goes to
                // DeleteFile.
                if (TaskStatus != TaskStatusEnum.Failed)
                    ArchiveFile();
                DeleteFile(bulkFileName);
            }
            catch (Exception ex)
            {
                // Catches exceptions from ArchiveFile or DeleteFile without changing TaskStatus,
                // so the finally block still decides the final status.
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {
                // A status still Unknown becomes CompletedWithErrors when any error was collected
                // and Completed otherwise; Cancelled and Failed are kept as they are.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        sb.Append("<li>" + error + "</li>");
                    }
                    sb.Append("</ul>");

                    //Send Alert by Email
                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());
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

                // Cancelled runs also advance the dates; the file date prefers LastFileDate and
                // uses FeedFileDate only when LastFileDate is null.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = LastFileDate ?? FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        /// <summary>
        /// Runs three steps in a fixed order: the rating update, the parent-id lookup and the star
        /// rating update for product listings. Each has its own try so that a failure in one does
        /// not stop the next. The result is Completed only when all three report Completed.
        /// </summary>
        private TaskStatusEnum ProcessRatingUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing TestFreaks updates.");


            TaskStatusEnum spResult = TaskStatusEnum.Unkown;
            TaskStatusEnum spResultProductUpdate = TaskStatusEnum.Unkown;
            TaskStatusEnum PopulateProductParentIdResult = TaskStatusEnum.Unkown;


            ReportStatus(0, "Process Inserts & Updates");
            //Perform the Main Updates
            try
            {
                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                    _repo.PerformTestFreaksRatingsUpdate(CurrentTaskRunDate, General.ProcessorUserId);
                }
                spResult = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing PerformTestFreaksRatingsUpdate: " + ex.Message);
                spResult = TaskStatusEnum.CompletedWithErrors;
            }

            // Runs even when the first stored call threw, because that exception was caught and
            // only recorded.
            PopulateProductParentIdResult = PopulateProductParentId();
                     
            ReportStatus(0, "Perform Product Listings updates");
            try
            {
                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                     _repo.PerformProductListingStarRatingUpdates(CurrentTaskRunDate, General.ProcessorUserId);
                }
                spResultProductUpdate = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing PerformProductListingStarRatingUpdates: " + ex.Message);
                spResultProductUpdate = TaskStatusEnum.CompletedWithErrors;
            }

            // Any step still Unknown or CompletedWithErrors makes the whole result
            // CompletedWithErrors.
            if (PopulateProductParentIdResult == TaskStatusEnum.Unkown || spResultProductUpdate == TaskStatusEnum.Unkown || spResult == TaskStatusEnum.Unkown || 
                PopulateProductParentIdResult == TaskStatusEnum.CompletedWithErrors || spResultProductUpdate == TaskStatusEnum.CompletedWithErrors || spResult == TaskStatusEnum.CompletedWithErrors)
            {
                taskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            else
            {
                taskStatus = TaskStatusEnum.Completed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Fills the product parent id for each rating that lacks one. It looks up the rating's
        /// catalog id through the Cart3D service, parses the returned SKU as an integer product id
        /// and saves it for salesChannelId. Per-record failures are recorded and the loop moves on
        /// to the next rating. An exception outside those checks ends the loop.
        /// </summary>
        private TaskStatusEnum PopulateProductParentId()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            if (TaskStatus == TaskStatusEnum.Failed)
            {
                // TaskStatus is Failed here when PopulateProperties could not parse
                // SalesChannelId, so no update is written with an unset channel id.
                return TaskStatusEnum.CompletedWithErrors;
            }

            ReportStatus(0, "Populating Product Listing Ids");
            List<ProductTestFreaksRating> productTestFreaksRatingCollection = new List<ProductTestFreaksRating>();
            // One client serves every lookup in the loop.
            Cart3dWebServiceClient _cart3dWebServiceClient = new Cart3dWebServiceClient();

            try
            {
                using (ProductTestFreaksRatingRepository _repo = new ProductTestFreaksRatingRepository())
                {
                    productTestFreaksRatingCollection = _repo.AllProductTestFreaksRatingWithoutProductParentId.ToList();
                }

                // Base property that the cancel message below reports as the total.
                TotalRecords = productTestFreaksRatingCollection.Count;

                ReportStatus(0, "Processing " + productTestFreaksRatingCollection.Count.ToString() + " Ratings");

                int CurrentRecordIndex = 0;
                foreach (ProductTestFreaksRating productTestFreaksRating in productTestFreaksRatingCollection)
                {
                    CurrentRecordIndex++;

                    //allow the user to cancel
                    if (Worker.CancellationPending)
                    {
                        // The current record was counted but not processed, hence minus one;
                        // cancelling on the 4th record reports "Only 3".
                        ReportStatus(0, "Task cancelled.  Only " + (CurrentRecordIndex - 1).ToString() + " TestFreaks Ratings were processed out of " + TotalRecords);
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported on every 10th record: 10, 20, 30 and so on.
                    if (CurrentRecordIndex % 10 == 0)
                    {
                        ReportStatus(0, CurrentRecordIndex.ToString() + " TestFreaks Ratings processed");
                    }

                    string error = null;
                    SKUInfo skuInfo = _cart3dWebServiceClient.GetSkuInfoByCatalogId(productTestFreaksRating.CatalogId, ref error);
                    if (!string.IsNullOrEmpty(error))
                    {
                        // A rate-limit reply records no error, and after the pause the loop
                        // continues with the next rating, so this one is not retried in this pass.
                        if (error.Contains("Too Many Requests"))
                        {
                            //wait 5 mins
                            ReportStatus(0, "Pausing 5 mins refresh request count");
                            // Blocks this worker; the status text describes the pause as five
                            // minutes.
                            SleepThread(5);
                        }
                        else
                        {
                            AddError(error);
                            taskStatus = TaskStatusEnum.CompletedWithErrors;
                        }
                    }
                    else
                    {
                        int productId;
                        // The SKU must parse as an integer: "1042" gives product id 1042, while
                        // "1042-B" or an empty value records an error and skips the record.
                        if (!int.TryParse(skuInfo.SKU, out productId))
                        {
                            AddError("Invalid SKU for ProductTestFreaksRatingId " + productTestFreaksRating.ProductTestFreaksRatingId.ToString() + ".  SKU: " + skuInfo.SKU);
                            taskStatus = TaskStatusEnum.CompletedWithErrors;
                            continue;
                        }

                        bool productListingUpdateResult = true;
                        error = null;

                        // A repository is opened and disposed for each record; a false result
                        // comes back with its message in error.
                        using (ProductTestFreaksRatingRepository _repo = new ProductTestFreaksRatingRepository())
                        {
                            productListingUpdateResult = _repo.UpdateProductParentIdFromProductListingId(productTestFreaksRating.ProductTestFreaksRatingId, productId, salesChannelId, General.ProcessorUserId, ref error);
                        }

                        if (!productListingUpdateResult)
                        {
                            AddError("Update Failed for ProductTestFreaksRatingId " + productTestFreaksRating.ProductTestFreaksRatingId.ToString() + ".  Error: " + error);
                            taskStatus = TaskStatusEnum.CompletedWithErrors;
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Whatever records remain after the exception are left unprocessed in this run.
                AddError("Error performing PopulateProductParentId: " + ex.Message);
                taskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                productTestFreaksRatingCollection = null;
            }

            return taskStatus;
        }

        /// <summary>
        /// Rewrites the feed CSV into an export file and bulk-inserts it. bulkFileName is set
        /// before the try so the caller can pass it to DeleteFile even when the import fails.
        /// </summary>
        TaskStatusEnum BulkInsertRecords(out string bulkFileName)
        {
            FileExport fileExport = new FileExport(TaskName, CurrentTaskRunDate, LocalFileImportPath, bulkTestFreaksFileName, ".csv");
            // Only the file name without its directory is returned to the caller.
            bulkFileName = Path.GetFileName(fileExport.ExportFilePathAndName);

            ReportStatus(0, "Beginning TestFreeds Rating record import");
            try
            {
                RenameLocalFile("testfreaks_solvodor.csv");

                //Retrieve the csv file and split into separate columns
                using (CsvFileReader reader = new CsvFileReader(FileImportPathAndName))
                {
                    CsvRow row = new CsvRow();
                    string columnDelimiter = ",";
                    int i = 0;

                    // Every row is copied, including any header row; i numbers rows from 1 for
                    // WriteRowToFile.
                    while (reader.ReadRow(row))
                    {
                        //Append value matching IntegrationManager r table column names
                        i++;
                        StringBuilder sb = new StringBuilder();
                        // The first eight columns are each written followed by a comma.
                        sb.Append(row[0] + columnDelimiter);
                        sb.Append(row[1] + columnDelimiter);
                        sb.Append(row[2] + columnDelimiter);
                        sb.Append(row[3] + columnDelimiter);
                        sb.Append(row[4] + columnDelimiter);
                        sb.Append(row[5] + columnDelimiter);
                        sb.Append(row[6] + columnDelimiter);
                        sb.Append(row[7] + columnDelimiter);
                        // The ninth value is kept only when the row has exactly nine values. Eight
                        // values a..h become "a,b,c,d,e,f,g,h," and nine become "a,...,h,i". A
                        // ten-value row gets an empty ninth field.
                        sb.Append(row.Count() == 9 ? row[8] : ""); //trailing delimiter not appended

                        fileExport.WriteRowToFile(sb.ToString(), i.ToString());
                    }
                }

                using (VendorFeedRepository _repo = new VendorFeedRepository())
                {
                    // A null count prints as an empty string in the status message, since a
                    // nullable int without a value gives "" from ToString.
                    int? totalRecords = _repo.BulkInsertTestFreaksRatings(fileExport.ExportFilePathAndName);
                    ReportStatus(0, totalRecords.ToString() + " total records inserted");
                }
            }
            catch (Exception ex)
            {
                AddError("Error performing Bulk TestFreaks record import: " + ex.Message);
                // Sets the shared status as well, so ProcessFeedFile skips the archive and the
                // last-run dates.
                TaskStatus = TaskStatusEnum.Failed;
                return TaskStatusEnum.Failed;
            }

            return TaskStatusEnum.Completed;
        }

        private void PopulateProperties()
        {
            try
            {
                // Any value that int.Parse rejects lands in the catch and fails the task.
                salesChannelId = int.Parse(StringUtil.GetDictionaryValueByKey(TaskParams, "SalesChannelId"));
            }
            catch (Exception ex)
            {
                //could not convert
                AddError("Invalid SalesChannelId task parameter: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
        }
    }
}
