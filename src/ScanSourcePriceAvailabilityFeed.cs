/*
 * Imports a vendor price and availability file. The delimited source file named by the task
 * parameters is read row by row, and each field is HTML-decoded and stripped of line breaks. The
 * rows are rewritten into a pipe-delimited bulk file, which the repository bulk-inserts. Only when
 * that insert returns Completed do category updates, product updates and new-product creation run,
 * in that order, using the CurrentTaskRunDate that DoWork set first. Errors from every step go
 * through AddError and are mailed as one HTML list at the end, and the final TaskStatus decides
 * whether the last-processed file date moves forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using VaultDbModel;
using VaultDataLayer.Repositories;
using Calvino.ProductLibrary;
using RestSharp.Extensions.MonoHttp;
using Calvino.OrderLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    /// <summary>
    /// Feed task whose entry point is DoWork; ProcessFeedFile runs the whole pipeline only after
    /// FileIsReadyToBeProcessed returns true.
    /// </summary>
    public class ScanSourcePriceAvailabilityFeed : BaseFeed
    {
        /// <summary>
        /// File name taken from the FtpFileName task parameter; it keeps its previous value if
        /// PopulateProperties throws.
        /// </summary>
        private string FileName;
        /// <summary>
        /// Full path of the input file that CreateBulkFile opens, built in PopulateProperties from
        /// LocalFilePath and FileName.
        /// </summary>
        private string Source;

        public ScanSourcePriceAvailabilityFeed() { }

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            PopulateProperties();

            // Captured once so the bulk file name, the repository update calls and TaskLastRunDate
            // all share the same timestamp.
            CurrentTaskRunDate = DateTime.Now;

            // With no recorded file date, a fixed early date is assigned before the readiness
            // check runs.
            if (TaskLastRunFileDate == null)
            {
                TaskLastRunFileDate = new DateTime(1999, 4, 20);
            }

            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        /// <summary>
        /// The three follow-up steps run only when the bulk insert returns Completed. Their own
        /// return values are not read here, so their problems reach the final status only through
        /// the errors they add.
        /// </summary>
        public override void ProcessFeedFile()
        {
            TaskStatusEnum createBulkFile = TaskStatusEnum.Unkown;
            TaskStatusEnum bulkInsertAvailibilityRecords = TaskStatusEnum.Unkown;

            string bulkFilePath = string.Empty;

            try
            {
                createBulkFile = CreateBulkFile(out bulkFilePath);
                // CompletedWithErrors would also let the insert go ahead, though CreateBulkFile as
                // written returns only Completed or Failed.
                if (createBulkFile == TaskStatusEnum.Completed || createBulkFile == TaskStatusEnum.CompletedWithErrors)
                {
                    bulkInsertAvailibilityRecords = BulkInsertRecords(bulkFilePath);
                    if (bulkInsertAvailibilityRecords == TaskStatusEnum.Completed)
                    {
                        ProcessProductCategoryUpdates();
                        ProcessProductUpdates();
                        ProcessNewProducts();
                    }
                }

                // Only a failed bulk file or a failed insert marks the whole task Failed, which
                // keeps TaskLastRunFileDate from advancing in the finally block.
                if (createBulkFile == TaskStatusEnum.Failed || bulkInsertAvailibilityRecords == TaskStatusEnum.Failed)
                {
                    TaskStatus = TaskStatusEnum.Failed;
                }
            }
            catch (System.Exception ex)
            {
                // An unexpected exception becomes CompletedWithErrors rather than Failed, so the
                // file date still advances below.
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Any recorded error, whatever TaskStatus already is, sends one email with every
                // message as an HTML list item.
                if (TaskErrors.Any())
                {

                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");

                    foreach (string err in TaskErrors)
                    {
                        sb.Append("<li>" + err + "</li>");
                    }

                    sb.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());

                    // Unkown means no step set an overall status, so errors alone give
                    // CompletedWithErrors and a clean run gives Completed.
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

                // The file date moves only for Completed or CompletedWithErrors; Failed or
                // Cancelled leave it, while TaskLastRunDate below is updated on every outcome.
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                {
                    TaskLastRunFileDate = LastFileDate;
                }

                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        /// <summary>
        /// Writes the bulk file's header line: eight pipe-separated column names with no trailing
        /// delimiter, matching the eight fields CreateBulkFile writes per data row. It returns
        /// false after recording an error instead of throwing.
        /// </summary>
        private bool CreateExportFile(FileExport fileExport)
        {
            string delimeter = "|";


            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Cust_No" + delimeter);
                sb.Append("MfgName" + delimeter);
                sb.Append("VendorPartNo" + delimeter);
                sb.Append("MfgPartNo" + delimeter);
                sb.Append("MSRP" + delimeter);
                sb.Append("Description" + delimeter);
                sb.Append("Cost" + delimeter); 
                sb.Append("Qty");

                // A false return from CreateFile is turned into an exception so it follows the
                // same catch and error message path.
                if (!fileExport.CreateFile(sb.ToString()))
                    throw new System.Exception("Unable to create " + fileExport.ExportFilePathAndName);
            }
            catch (System.Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Builds the bulk file from Source and returns its path through localFilePath. The path is
        /// set as soon as the FileExport exists, before any reading. Any exception returns Failed;
        /// otherwise the result is Completed.
        /// </summary>
        private TaskStatusEnum CreateBulkFile(out string localFilePath)
        {
            ReportStatus(0, "Beginning Scan Source Price Availability Bulk File Creation");

            localFilePath = null;

            try
            {
                // The export is built from the import path and the run date, so CurrentTaskRunDate
                // must already be set.
                FileExport fileExport = new FileExport(TaskName, CurrentTaskRunDate, LocalFileImportPath, "Bulk_ScanSource_Pricing", ".txt");
                localFilePath = fileExport.ExportFilePathAndName;

                if (CreateExportFile(fileExport))
                {
                    string delimeter = "|";

                    StringBuilder rowBuffer = new StringBuilder();

                    using (CsvFileReader reader = new CsvFileReader(Source))
                    {
                        int rowCounter = 0;

                        CsvRow row = new CsvRow();

                        while (reader.ReadRow(row))
                        {
                            // rowCounter also counts the header, so the first data row is written
                            // with row number 2.
                            rowCounter++;

                            //*** Skip first line (header)
                            if (rowCounter != 1)
                            {

                                int columnCounter = 0;

                                foreach (string column in row)
                                {
                                    // The lookup table is rebuilt for every column. It maps HTML
                                    // entities that are still present after decoding back to their
                                    // characters.
                                    Dictionary<string, string> htmlEncodedResults = new Dictionary<string, string>()
                                    {
                                        {"&#039;", "'" },
                                        {"&#44;", "," },
                                        {"&#39;", "'" },
                                        {"&amp;rsquo;", "'" },
                                        {"&amp;", "&" },
                                        {"&#34;", "\"" },
                                        {"&#034;", "\"" },
                                        {"&quot;", "\"" }
                                    };

                                    // HtmlDecode resolves standard entities first. Each exact
                                    // Environment.NewLine sequence is then removed to keep a
                                    // record on one line; a lone line feed or carriage return that
                                    // differs from it is left in place.
                                    string glyphStrippedOutput = HttpUtility.HtmlDecode(column).Replace(Environment.NewLine, "");

                                    // For example, a field holding &amp;#39; decodes once to
                                    // &#39;, and this table then turns that into an apostrophe.
                                    foreach ( var key in htmlEncodedResults.Keys)
                                    {
                                        if ( glyphStrippedOutput.Contains(key))
                                        {
                                            string encodedResult;
                                            htmlEncodedResults.TryGetValue(key, out encodedResult);
                                            glyphStrippedOutput = glyphStrippedOutput.Replace(key, encodedResult);
                                        }
                                    }

                                    //*** This one by itself for some reason did not work from the dictionary
                                    //*** For some reason apostrophe's are getting the HTML encoded version
                                    //*** of the glyph.  Need to strip out the HTML and turn into an apostrophe
                                    if (glyphStrippedOutput.Contains("&#39;"))
                                    {
                                        glyphStrippedOutput = glyphStrippedOutput.Replace("&#39;", "'");
                                    }


                                    // Fields 0 to 6 get a trailing pipe and field 7 does not,
                                    // giving eight fields to match the header. Extra columns are
                                    // joined onto the last field with no separator, and a row with
                                    // fewer columns ends in a pipe.
                                    if (columnCounter < 7)
                                    {
                                        rowBuffer.Append(glyphStrippedOutput + delimeter);
                                    }
                                    else
                                    {
                                        rowBuffer.Append(glyphStrippedOutput);
                                    }

                                    columnCounter++;
                                }

                                // Each row is written as soon as it is built, and the buffer is
                                // cleared for the next one.
                                fileExport.WriteRowToFile(rowBuffer.ToString(), rowCounter.ToString());
                                rowBuffer.Clear();
                            }
                        }

                    }
                }
                else
                {
                    return TaskStatusEnum.Failed;
                }
            }
            catch (Exception ex)
            {
                AddError("Error creating Scan Source Bulk File: " + ex.Message);
                return TaskStatusEnum.Failed;
            }

            return TaskStatusEnum.Completed;
        }

        /// <summary>
        /// Runs the repository's category update for this run date; the returned count is only
        /// reported. A null count prints as an empty string in the status text, and any exception
        /// gives Failed.
        /// </summary>
        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Scan Source Product Category Updates");

            try
            {
                int? recs;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    recs = repo.PerformScanSourceProductCategoryUpdates(CurrentTaskRunDate);
                }

                ReportStatus(0, recs.ToString() + " total records inserted");

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Scan Source Category Updates: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Same pattern as the category step: the repository's product update for this run date,
        /// with the count reported and exceptions recorded as Failed.
        /// </summary>
        private TaskStatusEnum ProcessProductUpdates()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Scan Source Product Updates");

            try
            {
                int? recs;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    recs = repo.PerformScanSourceProductUpdates(CurrentTaskRunDate);
                }

                ReportStatus(0, recs.ToString() + " total records processed");

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Scan Source Updates: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Hands the bulk file path to the repository's bulk insert. Failed here skips every update
        /// step and marks the whole task Failed in ProcessFeedFile.
        /// </summary>
        private TaskStatusEnum BulkInsertRecords(string bulkFilePath)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Scan Source Product record import");

            try
            {
                int? recs;

                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    recs = repo.BulkInsertScanSourcePriceAvailability(bulkFilePath);
                }

                ReportStatus(0, recs.ToString() + " total records inserted");
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Bulk Scan Source Product record import: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Creates a product for each new item the repository returns, checking for cancellation
        /// before each item and reporting progress on every tenth. Per-item errors, whether thrown
        /// or returned in errors, are recorded with the item's VendorSku and give
        /// CompletedWithErrors while the loop continues. An exception outside that per-item
        /// handling gives Failed.
        /// </summary>
        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            List<spGetNewScanSourceProducts_Result> products = new List<spGetNewScanSourceProducts_Result>();
            ReportStatus(0, "Processing New Scan Source Products.");

            try
            {
                using (VendorFeedRepository repo = new VendorFeedRepository())
                {
                    // The list is read inside the using block, before the repository is disposed.
                    products = repo.GetNewScanSourceProducts;
                }

                ReportStatus(0, products.Count().ToString() + " New products");
                CalvinoProductService productService = new CalvinoProductService(General.ProcessorUserId);

                int i = 0;
                foreach (spGetNewScanSourceProducts_Result newProduct in products)
                {
                    i++;
                    // Cancellation sets the overall TaskStatus, not the local result. It reports i
                    // - 1 because i was already incremented for the unprocessed item; for example,
                    // cancelling on the 5th item reports 4 done.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " new Product updates were processed out of " + products.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Fires when items 10, 20, 30 and so on are reached, before that item is
                    // created.
                    if (i % 10 == 0)
                    {
                        ReportStatus(0, i.ToString() + " Product updates processed");
                    }

                    List<string> errors = new List<string>();

                    try
                    {
                        // errors is passed by ref so the service can add messages without
                        // throwing.
                        productService.CreateNewProduct(newProduct, ref errors);
                    }
                    catch (Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }

                    if (errors.Any())
                    {
                        // Messages are joined with HTML line breaks because the collected errors
                        // end up in the HTML error email.
                        StringBuilder sb = new StringBuilder();
                        foreach (string message in errors)
                        {
                            sb.Append(message + "<br />");
                        }

                        AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sb.ToString());
                        taskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                // Still Unkown means no item reported errors, which includes an empty list and a
                // cancelled loop.
                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    taskStatus = TaskStatusEnum.Completed;
                }

            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessNewProducts: " + ex.Message);
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                products = null;
            }

            return taskStatus;
        }

        /// <summary>
        /// Any exception is swallowed, leaving both fields unchanged. Source joins the folder value
        /// and the file name with no separator added, so the LocalFilePath parameter must end with
        /// a path separator.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                 FileName =  StringUtil.GetDictionaryValueByKey(TaskParams, "FtpFileName");
                 Source = StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFilePath") + FileName;
            }
            catch (Exception) { }
        }
    }
}
