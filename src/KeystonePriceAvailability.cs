/*
 * Imports a Keystone price and availability file, updates product categories and products from it,
 * and creates products for new vendor items. DoWork supplies a default TaskLastRunFileDate when
 * none is stored, captures the run date and processes the file only when it is ready.
 * ProcessFeedFile runs the bulk insert first and the three follow-up steps only after it
 * completes. It archives the file unless the insert failed. Step results are kept separately and
 * combined in the finally block, which emails errors and updates the run dates only when the task
 * did not fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.Integration.Connector.Ftp;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using System.IO;
using Ionic.Zip;
using SyteFen.BLL;
using System.Data.SqlClient;
using VaultDbModel;
using System.ComponentModel;
using Calvino.ProductLibrary;
using VaultDataLayer.Repositories;

namespace SyteFen
{
    class KeystonePriceAvailability : BaseFeed 
    {
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            // The fixed default is set before FileIsReadyToBeProcessed runs, so a first run still
            // has a last file date to compare against.
            if (!TaskLastRunFileDate.HasValue)
            {
                TaskLastRunFileDate = new DateTime(2015, 10, 1);
            }

            CurrentTaskRunDate = DateTime.Now;

            //Determine if the file to be processed is ready or not
            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }
        
        public override void ProcessFeedFile()
        {
            TaskStatusEnum bulkInsertResult = TaskStatusEnum.Unkown;
            // These are the values the four results keep when the bulk insert fails and the later
            // steps never run. In that case OverallTaskStatus would see Cancelled for the price
            // step.
            TaskStatusEnum priceUpdateResult = TaskStatusEnum.Cancelled;
            TaskStatusEnum newProductResult = TaskStatusEnum.Unkown;
            TaskStatusEnum categoryUpdateResult = TaskStatusEnum.Unkown;

            try
            {
                //Import all records to bulk inventory file
                bulkInsertResult = BulkInsertRecords(FileImportPathAndName);

                // The three steps run in this order regardless of each other's results, and each
                // one reports its own failures through AddError.
                if (bulkInsertResult == TaskStatusEnum.Completed)
                {
                    //Process Product Category updates                
                    categoryUpdateResult = ProcessProductCategoryUpdates();
                    priceUpdateResult = ProcessProductUpdates();
                    newProductResult = ProcessNewProducts();
                }

                //Archive File
                if (bulkInsertResult != TaskStatusEnum.Failed)
                    ArchiveFile();
            }
            catch (Exception ex)
            {
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    //Email send task results
                    Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());

                    // With errors recorded, an Unkown status becomes Failed only when the bulk
                    // insert failed. Any other case becomes CompletedWithErrors.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = bulkInsertResult == TaskStatusEnum.Failed ? TaskStatusEnum.Failed : TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    // A status already set during processing, such as Cancelled from
                    // ProcessNewProducts, is kept, because this combination applies only while
                    // TaskStatus is still Unkown.
                    TaskStatus = OverallTaskStatus(new TaskStatusEnum[] { bulkInsertResult, priceUpdateResult, newProductResult, categoryUpdateResult });
                } 

                //Only update the Last Run File Date if the task completed 
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    //Update LastRunFileDate
                    TaskLastRunFileDate = FeedFileDate;

                    //Update Task LastRunDate
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }


        private TaskStatusEnum BulkInsertRecords(String localFilePath)
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Keystone Price Availability record import");

            try
            {
                using (var db = new VendorFeedRepository())
                {
                    var count = db.BulkInsertKeystonePriceAvailability(localFilePath);
                    ReportStatus(0, count.ToString() + " total records inserted");
                }
                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                // The base exception text is appended as well, so the emailed error also shows the
                // innermost cause of the failure.
                AddError("Error performing Keystone Price Availability record import: " + ex.Message + ". BaseException: " + ex.GetBaseException().ToString());
                result = TaskStatusEnum.Failed;
            }

            return result;

        }


        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning " + EntityName + " Product Category Updates");
            try
            {
                using (var db = new VendorFeedRepository())
                {
                    // This applies the freshly loaded rows using the run date captured in DoWork.
                    // The same date is passed to the product update step that follows.
                    var count = db.PerformKeystoneAutoProductCategoryUpdates(CurrentTaskRunDate);
                    ReportStatus(0, count.ToString() + " total records inserted");
                }
                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing " + EntityName + " Category Updates: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }

            return result;

        }

        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning " + EntityName + " Product Updates");
            try
            {
                using (var db = new VendorFeedRepository())
                {
                    var count = db.PerformKeystoneAutoProductUpdates(CurrentTaskRunDate);
                    ReportStatus(0, count.ToString() + " total records processed");
                }
                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing " + EntityName + " Updates: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }

            return result;

        }


        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            List<spGetNewVendorProducts_Result> newVendorProducts = new List<spGetNewVendorProducts_Result>();
            ReportStatus(0, "Processing New " + EntityName + " Products.");

            try
            {
                using (var db = new VendorFeedRepository())
                {
                    // New products are looked up by TaskId after the category and product updates
                    // have run, and the repository is disposed before any products are created.
                    newVendorProducts = db.GetNewVendorProducts(TaskId);
                }
                
                ReportStatus(0, newVendorProducts.Count().ToString() + " New products");

                CalvinoProductService prodSrv = new CalvinoProductService(SyteFen.BLL.General.ProcessorUserId);


                Int32 i = 0;
                foreach (var p in newVendorProducts)
                {
                    // The counter is incremented before the cancellation check. For example, a
                    // cancel seen on the fifth product gives i equal to 5, so the message reports
                    // 4 processed.
                    i++;

                    // Cancelling sets TaskStatus directly but leaves result unchanged, so a
                    // cancelled run with no errors still returns Completed. It also ends as
                    // Cancelled, which still advances both run dates.
                    if (Worker.CancellationPending == true)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " new Product updates were processed out of " + newVendorProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported only on every hundredth product, for example at 100 and
                    // 200, to keep status messages sparse.
                    if (i % 100 == 0)
                    {
                        ReportStatus(0, i.ToString() + " Product updates processed");
                    }

                    List<String> errors = new List<String>();

                    // An exception is turned into an entry in the same error list, so one bad
                    // product does not stop the loop. It is reported like an error returned
                    // through the ref list.
                    try
                    {
                        prodSrv.CreateNewProduct(p, ref errors);
                    }
                    catch (Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }

                    // All errors for one product are joined into a single AddError entry naming
                    // its VendorSku. Any such entry makes the step CompletedWithErrors rather than
                    // Failed.
                    if (errors.Any())
                    {
                        StringBuilder sb = new StringBuilder();

                        foreach (var e in errors)
                        {
                            sb.Append(e + "<br />");
                        }

                        AddError("Error creating Product for VendorSku " + p.VendorSku + ": " + sb.ToString());
                        result = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                // This stays Unkown only if no product produced errors, including the case of an
                // empty list.
                if (result == TaskStatusEnum.Unkown)
                    result = TaskStatusEnum.Completed;

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            finally
            {
                newVendorProducts = null;
            }

            return result;

        }


    }
}
