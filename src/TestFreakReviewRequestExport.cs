/*
 * Exports orders that still need a review request to a CSV file, then either uploads it by FTP or
 * emails that it is ready, and stamps each exported order with the run time. DoWork sets the
 * shared fileExport and CurrentTaskRunDate, loads the orders, and passes them to
 * CreateReviewRequestExport, which writes a header through CreateExportFile and one row per order
 * through WriteRecordToExportFile. Only after a complete file and a successful delivery does
 * UpdateOrderRequestSubmittedDate mark the orders. Every failure goes through AddError, and the
 * finally block emails the collected errors and sets the task status and run dates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using VaultDataLayer.Repositories;
using VaultDbModel;
using SyteFen.BLL;
using SyteFen.VendorProcessor.TestFreaks;

namespace SyteFen
{
    public class TestFreakReviewRequestExport : BaseWorker
    {
        /// <summary>
        /// Shared by every file helper below; it is created at the start of DoWork and set to null
        /// in its finally block, so the helpers only work while DoWork is running.
        /// </summary>
        private FileExport fileExport;
        /// <summary>
        /// One timestamp per run, used for the export file, the order stamps and both last-run
        /// dates, so all of them carry the same value.
        /// </summary>
        private DateTime CurrentTaskRunDate;
               
        //main logic here
        public override void DoWork()
        {
            //initialize
            CurrentTaskRunDate = DateTime.Now;
            fileExport = new FileExport(TaskName, CurrentTaskRunDate, false, TaskParams, ".csv");
            List<spGetCart3dOrdersNeedingReviews_Result> orders = null;

            try
            {
                #region Load Vars
                 //load spec vars for use later
                string exportFilePath = StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");
                // Plain concatenation, so ExportFilePath must end with a separator: "C:/out/"
                // gives "C:/out/Archive/".
                string archiveFilePath = exportFilePath + "Archive/";

                //1. Archive existing files
                ArchiveExistingFiles(exportFilePath, archiveFilePath);

                //2. get some data
                using (MarketplaceRepository marketRepo = new MarketplaceRepository())
                {
                    // ToList reads every row while the repository is still open, before the using
                    // block disposes it.
                    orders = marketRepo.All3dCartOrdersNeedingReview().ToList();
                }

                #endregion
                //4.create new file
                if (orders != null && orders.Any())
                {
                    // A false result means the header or at least one row failed, so the file is
                    // neither delivered nor are the orders stamped.
                    if (CreateReviewRequestExport(orders))
                    {
                        // TaskIsFtp only chooses the delivery path; both successful paths go on to
                        // stamp the orders.
                        if (TaskIsFtp)
                        {
                            ReportStatus(0, "Writing file to FTP Server");
                            if (fileExport.WriteFileToFtpServer())
                            {
                                ReportStatus(0, "Archiving file");
                                // The file is archived only after a successful upload; an archive
                                // failure is recorded but the orders are still stamped.
                                if (!fileExport.ArchiveFile())
                                {
                                    AddError("Failed to archive file " + fileExport.ExportFileNameAndExtension);
                                }
                            }
                            else
                            {
                                AddError("Failed to Write File to Server: " + fileExport.WriteFileToFtpServerError);
                                SendWriteToFtpFailedEmail(fileExport.ExportFileNameAndExtension, fileExport.WriteFileToFtpServerError);
                                // Returning here skips stamping, so orders whose file never
                                // reached the server keep their old submit date; the finally block
                                // still runs.
                                return;
                            }
                        }
                        else
                        {

                            // Without FTP the file stays where FileExport wrote it, and an email
                            // reports that it is complete.
                            SendExportCompletedEmail(fileExport.ExportFileNameAndExtension);
                        }

                        //5.Update last date as needed
                        UpdateOrderRequestSubmittedDate(orders);
                    }
                }
                else
                {
                    // With no orders no file is created, yet the finally block still moves both
                    // last-run dates forward.
                    ReportStatus(0, "No orders to submit");   
                }
            }
            catch (Exception ex)
            {
                //this doesn't need to do much more because we're doing the level we need here
                //Send error email
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                #region Standard Finally for all product exports
                // send errors if there are some
                if (this.TaskErrors.Any())
                {
                    // The errors are sent as one HTML list, one item per recorded error.
                    StringBuilder errorReport = new StringBuilder();
                    errorReport.Append("Errors while performing " + this.TaskName + "<br />");
                    errorReport.Append("<ul>");

                    foreach (string error in TaskErrors)
                        errorReport.Append("<li>" + error + "</li>");

                    errorReport.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, errorReport.ToString());

                    // The status is only raised from Unkown, so a status already set, such as
                    // Failed, is kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }

                else if (TaskStatus == TaskStatusEnum.Unkown)
                    TaskStatus = TaskStatusEnum.Completed;

                // TaskLastRunFileDate stays put after a failure, while TaskLastRunDate below is
                // updated on every run, including failed ones.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }
                TaskLastRunDate = CurrentTaskRunDate;

                fileExport = null;
                orders = null;
                #endregion
            }
        }

        #region Private methods
        /// <summary>
        /// Returns false only when something outside the per-order handling throws; failures on
        /// single orders are recorded and the loop goes on to the next order.
        /// </summary>
        private bool UpdateOrderRequestSubmittedDate(List<spGetCart3dOrdersNeedingReviews_Result> orders)
        {
            try
            {
                foreach (spGetCart3dOrdersNeedingReviews_Result order in orders)
                {
                    // Each order gets its own repository instance, which is disposed before the
                    // next order is handled.
                    using (Cart3DOrderRepository orderRepo = new Cart3DOrderRepository())
                    {
                        // saved stays null both when the order is not found and when loading or
                        // saving throws; in the second case two errors are recorded for the same
                        // order.
                        int? saved = null;
                        try
                        {
                            saved = null;
                            Cart3DOrder savedCartOrder = orderRepo.FindById(order.Cart3DOrderId);
                            if (savedCartOrder != null)
                            {
                                savedCartOrder.ReviewRequestSubmitDate = CurrentTaskRunDate;
                                savedCartOrder.ModifyDate = CurrentTaskRunDate;
                                // Marking the entity Modified makes InsertOrUpdate save it as a
                                // change to an existing order.
                                savedCartOrder.ObjectState = ObjectState.Modified;
                                saved = orderRepo.InsertOrUpdate(savedCartOrder);
                            }
                        }
                        catch (Exception ex)
                        {
                            AddError("An error occured updating request submitted data for order " + order.Cart3DOrderId.ToString() + ". " + ex.Message);
                        }
                        if (saved == null)
                        {
                            AddError("An error occured updating request submitted data for order " + order.Cart3DOrderId.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to update order request submitted date: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Master export process for TestFreak Reviews
        /// </summary>
        /// <param name="orders"></param>
        /// <returns></returns>
        private bool CreateReviewRequestExport(List<spGetCart3dOrdersNeedingReviews_Result> orders)
        {            
            //1. Archive existing files
            ArchiveExistingFiles(fileExport.ExportFilePath, fileExport.ArchiveFilePath);

            // ArchiveExistingFiles runs again here, this time with the paths held by fileExport
            // rather than the ExportFilePath task parameter.
            try
            {
                //2. Write orders to the export file
                if (orders != null && orders.Any())
                {
                    if (CreateExportFile())
                    {
                        // The loop does not stop at the first bad row, so every failing invoice is
                        // logged before the method returns false.
                        bool allWritten = true;
                        foreach (spGetCart3dOrdersNeedingReviews_Result order in orders)
                        {
                            if (!WriteRecordToExportFile(order))
                            {
                                allWritten = false;
                            }
                        }
                        if (!allWritten)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    ReportStatus(0, "No orders to submit");
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Review Request Export: " + ex.Message);
            
                return false;
            }
            return true;
        }

        #region File creation methods

        /// <summary>
        /// Columns follow the header order in CreateExportFile, separated by commas; only the
        /// customer and product names go through ToStringForCsvFile, and the other values are
        /// written as they are.
        /// </summary>
        private bool WriteRecordToExportFile(spGetCart3dOrdersNeedingReviews_Result order)
        {
            try
            {
                //4. Row Records
                string separator = ",";
                StringBuilder rowBuilder = null;

                rowBuilder = new StringBuilder();
                rowBuilder.Append(order.InvoiceNo + separator);
                rowBuilder.Append(order.OrderDate.ToShortDateString() + separator);
                rowBuilder.Append(order.CustomerId.ToString() + separator);
                rowBuilder.Append(StringUtil.ToStringForCsvFile(order.CustomerName) + separator);
                rowBuilder.Append(order.CustomerEmail + separator);
                rowBuilder.Append(order.ProductCatalogId.ToString() + separator);
                rowBuilder.Append(StringUtil.ToStringForCsvFile(order.ProductName) + separator);
                // EstimatedDeliveryDate is nullable; when it is null, .Value throws, and the catch
                // below records a row error for that invoice.
                rowBuilder.Append(order.EstimatedDeliveryDate.Value.ToShortDateString());
                
                if (!fileExport.WriteRowToFile(rowBuilder.ToString(),order.InvoiceNo.ToString()))
                {
                    AddError("An error occured while writing record to file for InvoiceNo " + order.InvoiceNo.ToString());
                    return false;
                }
            }
            catch(Exception ex)
            {
                AddError("An error occured while writing TestFreaks order record to file for InvoiceNo " + order.InvoiceNo.ToString() + ".<br />Error: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is the third archive call of the run; the header written here must match the column
        /// order used in WriteRecordToExportFile.
        /// </summary>
        private bool CreateExportFile()
        {
            //1. Archive existing files
            ArchiveExistingFiles(fileExport.ExportFilePath, fileExport.ArchiveFilePath);

            //2. Common formatting variables
            string separator = ",";
            try
            {
                //3. Header Row
                StringBuilder rowBuilder = null;

                rowBuilder = new StringBuilder();
                rowBuilder.Append(TestFreaksReviewFileHeader.OrderNumberHeader + separator);
                rowBuilder.Append(TestFreaksReviewFileHeader.OrderDateHeader + separator);
                rowBuilder.Append(TestFreaksReviewFileHeader.CustomerIdHeader + separator);
                rowBuilder.Append(TestFreaksReviewFileHeader.CustomerNameHeader + separator);
                rowBuilder.Append(TestFreaksReviewFileHeader.CustomerEmailHeader + separator);
                rowBuilder.Append(TestFreaksReviewFileHeader.ProductCatalogIdHeader + separator);
                rowBuilder.Append(TestFreaksReviewFileHeader.ProductNameHeader + separator);
                rowBuilder.Append(TestFreaksReviewFileHeader.EstimatedDeliveryDateHeader);

                // A false result from CreateFile is turned into an exception, so the catch below
                // records one message and returns false.
                if (!fileExport.CreateFile(rowBuilder.ToString()))
                    throw new Exception("Unable to create " + fileExport.ExportFilePathAndName);
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }
            return true;
        }
           
        #endregion
        #endregion
    }
}
