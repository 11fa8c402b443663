/*
 * Downloads a vendor price and availability feed, rewrites it as a "^|"-delimited bulk file, loads
 * that file into the database in one bulk insert, and then runs database-side category,
 * product-update and new-product steps. DoWork fills Source, Destination and FileName from the
 * task parameters, optionally downloads the feed, and hands off to ProcessFeedFile.
 * ProcessFeedFile chains CreateBulkFile, BulkInsertRecords and the product steps, each of which
 * reports a TaskStatusEnum. Errors gathered through AddError are turned in the finally block into
 * an HTML error email and a final TaskStatus. CurrentTaskRunDate, set once per run, is passed to
 * the database steps and stored as the last-run date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.ComponentModel;

using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.ProductLibrary;
using Calvino.EnterpriseLibrary.ReadWriteCsv;

using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary.Extensions;
using SyteFen.BLL;
using RestSharp.Extensions;
using RestSharp.Extensions.MonoHttp;

// The SunRise price / Availbility feed.
// Process: After grabbing the CSV file, bulk insert it into the db.

namespace SyteFen
{
    /// <summary>
    /// Runs as one scheduled feed task; PopulateProperties must run before any file step, because
    /// Destination is the file that is downloaded into and then read back.
    /// </summary>
    public class SunRisePriceAvailabilityFeed : BaseFeed
    {
        /// <summary>
        /// URL of the remote feed, taken from the HttpFileUrl task parameter.
        /// </summary>
        public string Source = "";
        /// <summary>
        /// Full local path of the feed file: the LocalFileImportPath parameter followed directly by
        /// FileName.
        /// </summary>
        public string Destination = "";
        public string FileName = "";
        
        // Overridden base methods

        public override void DoWork()
        {
            // Records a single run timestamp so that the staging, update and last-run dates of
            // this pass all agree.
            ReportStatus(0, "Processing " + this.TaskName);
            CurrentTaskRunDate = DateTime.Now;

            PopulateProperties();

            // With local files the download is skipped and whatever already sits at Destination is
            // processed.
            if(UseLocalFiles)
            {
                ProcessFeedFile();
            }
            else
            {
                // A failed download records an error and sets CompletedWithErrors, and
                // ProcessFeedFile is not called, so its finally block does not run and
                // TaskLastRunDate is not updated on that path.
                if (GetUpdatedCVSFromURL())
                {
                    ProcessFeedFile();
                }
            }
        }

        
        public override void ProcessFeedFile()
        {
            // Steps that never run keep Unkown, which is passed as-is to OverallTaskStatus.
            TaskStatusEnum statusProductNew = TaskStatusEnum.Unkown;
            TaskStatusEnum statusProductUpd = TaskStatusEnum.Unkown;
            // Starts as Completed so that a bulk-file failure is detected only through
            // statusBulkFileCreation, not through a leftover bulk-insert value.
            TaskStatusEnum statusBulkInsert = TaskStatusEnum.Completed;
            TaskStatusEnum statusProductCategory = TaskStatusEnum.Unkown;
            TaskStatusEnum statusBulkFileCreation = TaskStatusEnum.Unkown;
            string localFilePath = null;
            string sourceFileName = null;

            try
            {
                statusBulkFileCreation = CreateBulkFile(out localFilePath, out sourceFileName);

                // CreateBulkFile as written returns only Completed or Failed; CompletedWithErrors
                // is accepted here as well.
                if (statusBulkFileCreation == TaskStatusEnum.Completed || statusBulkFileCreation == TaskStatusEnum.CompletedWithErrors)
                {
                    // We're doing a bulk file insert rather than a record by record
                    statusBulkInsert = BulkInsertRecords(localFilePath);

                    // Category, update and new-product steps run only after a successful bulk
                    // insert; each one catches its own exceptions, so a failure in one does not
                    // stop the next.
                    if (statusBulkInsert == TaskStatusEnum.Completed)
                    {
                        // Updated product category table
                        statusProductCategory = ProcessProductCategoryUpdates();

                        // Next we want to stage the necessary product updates
                        statusProductUpd = ProcessProductUpdates();

                        // And now we need to process new products 
                        if (General.UseNewProcess)
                        {
                            statusProductNew = NewProcessNewProducts();
                        }
                        else
                        {
                            statusProductNew = ProcessNewProducts();
                        }
                    }
                }

                // A Failed status set here is never overwritten in the finally block, and it also
                // keeps TaskLastRunFileDate unchanged.
                if (statusBulkFileCreation == TaskStatusEnum.Failed || statusBulkInsert == TaskStatusEnum.Failed)
                {
                    TaskStatus = TaskStatusEnum.Failed;
                }
                else
                {
                    // move the file to Archive            
                    ArchiveFile();
                }

                // Delete the local file in the CVS directory.
                DeleteFile(sourceFileName);
            }
            catch (Exception ex)
            {
                // Any error recorded here guarantees that TaskErrors is non-empty, so the finally
                // block sends the error email and keeps this CompletedWithErrors status.
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Every message added through AddError during the run, including those from the
                // download and product steps, is sent in one HTML list.
                if (TaskErrors.Any())
                {
                    StringBuilder errorMessage = new StringBuilder();
                    errorMessage.Append("Errors while performing " + TaskName + "<br />");
                    errorMessage.Append("<ul>");
                    TaskErrors.ForEach(err => errorMessage.Append("<li>" + err + "</li>"));
                    errorMessage.Append("</ul>");
                    Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, errorMessage.ToString());

                    // Only an unset status is raised to CompletedWithErrors; Failed, Cancelled or
                    // an earlier CompletedWithErrors remain as they are.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    // Reached only when no errors were recorded and no step set TaskStatus
                    // directly. For example, a cancelled new-product loop leaves Cancelled in
                    // place and skips this.
                    TaskStatus = OverallTaskStatus(statusBulkFileCreation, statusBulkInsert, statusProductUpd, statusProductNew, statusProductCategory);
                }

                // The file date advances for every outcome except Failed, so cancelled or partly
                // failed runs still count as having consumed the file.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }

                // The run date is always recorded once ProcessFeedFile is entered, whatever the
                // outcome.
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        public bool GetUpdatedCVSFromURL()
        {
            try
            {
                // DownloadFile writes the response to Destination, replacing any earlier copy of
                // the feed.
                WebClient webClient = new WebClient();

                webClient.DownloadFile(Source, Destination);

                return true;
            }
            catch (Exception ex)
            {
                // The same message prefix as in ProcessFeedFile is used here, so download failures
                // read like processing failures in the error email.
                AddError("An error occured while ProcessFile. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }

            return false;
        }


        // NOT A CSV but a pipe delimited file with estraneous ^ tossed everywhere
        // Create the file
        private bool CreateExportFile(SyteFen.BLL.FileExport fileExport)
        {
            // Same two-character separator as CreateBulkFile uses for data rows, so the header and
            // the rows split the same way.
            string delimiter = "^|";

            try
            {
                // Writes 28 column names, the first 27 followed by "^|" and the last with none,
                // which sets the layout that CreateBulkFile must match.
                StringBuilder sbColumnNames = new StringBuilder();
                sbColumnNames.Append("ItemNo" + delimiter);
                sbColumnNames.Append("Brand" + delimiter);
                sbColumnNames.Append("Model" + delimiter);
                sbColumnNames.Append("ShortDesc" + delimiter);
                sbColumnNames.Append("LongDesc" + delimiter);
                sbColumnNames.Append("MainCat" + delimiter);
                sbColumnNames.Append("SubCat1" + delimiter);
                sbColumnNames.Append("SubCat2" + delimiter);
                sbColumnNames.Append("Retail" + delimiter);
                sbColumnNames.Append("WholeSale" + delimiter);
                sbColumnNames.Append("GoldMem" + delimiter);
                sbColumnNames.Append("PKG" + delimiter);
                sbColumnNames.Append("Shipping" + delimiter);
                sbColumnNames.Append("GoldMemShip" + delimiter);
                sbColumnNames.Append("Stocked" + delimiter);
                sbColumnNames.Append("Quantity" + delimiter);
                sbColumnNames.Append("ETA" + delimiter);
                sbColumnNames.Append("Discontinued" + delimiter);
                sbColumnNames.Append("Image" + delimiter);
                sbColumnNames.Append("Thumbnail" + delimiter);
                sbColumnNames.Append("MAPPrice" + delimiter);
                sbColumnNames.Append("UPC" + delimiter);
                sbColumnNames.Append("Weight" + delimiter);
                sbColumnNames.Append("RegSale" + delimiter);
                sbColumnNames.Append("GoldSale" + delimiter);
                sbColumnNames.Append("Added" + delimiter);
                sbColumnNames.Append("DOTColor" + delimiter);
                sbColumnNames.Append("HiResImg");

                // A false return is turned into an exception so that the single catch below
                // records the error and returns false.
                if (!fileExport.CreateFile(sbColumnNames.ToString()))
                {
                    throw new Exception("Unable to create " + fileExport.ExportFilePathAndName);
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }

            return true;
        }


        // Rewrites the feed using ^| as the delimiter, decoding HTML entities in every column.
        private TaskStatusEnum CreateBulkFile(out string localFilePath, out string bulkFileName)
        {
            // Both out values are assigned before the try block so that callers always receive
            // them, even when the method fails early.
            this.ReportStatus(0, "Beginning Sun Rise Price Availability Bulk File Creation");
            localFilePath = null;
            bulkFileName = null;
            
            try
            {
                // this creates an export file.
                SyteFen.BLL.FileExport fileExport = new BLL.FileExport(this.TaskName, this.CurrentTaskRunDate, StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFileImportPath"), "Bulk_SunRise_Pricing_", ".txt");
                localFilePath = fileExport.ExportFilePathAndName;
                // Only the bare file name is returned; ProcessFeedFile passes it to DeleteFile.
                bulkFileName = Path.GetFileName(fileExport.ExportFilePathAndName);

                if (CreateExportFile(fileExport))
                {
                    // Must match the delimiter used in the header written by CreateExportFile.
                    string delimiter = "^|";


                    // One builder is reused for every row and cleared after each write, so row
                    // text does not carry over.
                    StringBuilder fileRow = new StringBuilder();
                    using (CsvFileReader reader = new CsvFileReader(Destination))
                    {
                        int rowCount = 0;
                        CsvRow row = new CsvRow();
                        while (reader.ReadRow(row))
                        {
                            rowCount++;
                            // The first row read from the source feed is skipped, since the export
                            // file already holds its own header.
                            if (rowCount != 1)
                            {
                                int columnCount = 0;
                                foreach (string column in row)
                                {
                                    // Replace encoded quotes, commas and ampersands with their plain characters.

                                    Dictionary<string, string> skunks = new Dictionary<string, string>() 
                                    { 
                                        { "&#039;", "\'" },
                                        { "&#44;", ","},
                                        { "&#39;", "\'" }, 
                                        { "&amp;rsquo;", "\'" } , 
                                        { "&amp;", "&" }, 
                                        { "&#34;", "\"" }, 
                                        { "&#034;", "\"" }, 
                                        { "&quot;", "\"" }
                                    };

                                    // HtmlDecode runs first, and then embedded line breaks are
                                    // removed so that a multi-line field cannot split one record
                                    // across lines in the bulk file.
                                    string columnValue = HttpUtility.HtmlDecode(column).Replace(Environment.NewLine, "");

                                    // Each listed entity still present after decoding is replaced
                                    // by its plain character; for example, a value still holding
                                    // "&quot;" ends up holding a plain double quote.
                                    foreach (string key in skunks.Keys)
                                    {
                                        if (columnValue.Contains(key))
                                        {
                                            string value;
                                            skunks.TryGetValue(key, out value);
                                            columnValue = columnValue.Replace(key, value);
                                        }
                                    }

                                    if (columnValue.Contains("&#39;"))
                                    {
                                        columnValue = columnValue.Replace("&#39;", "\'");
                                    }

                                    // Columns at index 0 to 26 are followed by "^|". Index 27 (the
                                    // 28th column) and any columns after it get no delimiter, so a
                                    // 28-column row ends cleanly, while a shorter row ends with a
                                    // trailing "^|".
                                    if (columnCount < 27)
                                    {
                                        fileRow.Append(columnValue + delimiter);
                                    }
                                    else
                                    {
                                        fileRow.Append(columnValue);
                                    }

                                    columnCount++;
                                }
                                // The source row number, counting the skipped header as 1, is
                                // passed with each row, so the first data row is tagged "2".
                                fileExport.WriteRowToFile(fileRow.ToString(), rowCount.ToString());
                                fileRow.Clear();
                            }
                        }
                    }
                }
                else
                {
                    // A header that could not be written stops the run before the source feed is
                    // read.
                    return TaskStatusEnum.Failed;
                }
            }
            catch (Exception ex)
            {
                this.AddError("Error creating Sun Rise Bulk File: " + ex.Message);
                // Any read or write error fails the whole file, and ProcessFeedFile then marks the
                // task Failed.
                return TaskStatusEnum.Failed;
            }

            return TaskStatusEnum.Completed;
        }


        /// <summary>
        /// Attempts to insert the records from Sun Rise.
        /// </summary>
        /// <returns></returns>
        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;

            this.ReportStatus(0, "Beginning Sun Rise Price Availability record import");

            try
            {
                int? recordsInserted = 0;
                using (VendorFeedRepository vRepo = new VendorFeedRepository())
                {
                    // Backslashes are changed to forward slashes before the path goes to the
                    // repository, so "dir\file.txt" is passed as "dir/file.txt".
                    string replaced = localFilePath.Replace(@"\", "/");
                    recordsInserted = vRepo.BulkInsertSunrisePriceAvailability(replaced);
                }

                // The count is nullable; a null result prints an empty number in this status line.
                ReportStatus(0, recordsInserted.ToString() + " total records inserted");

                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Sun Rise Price Availability record import: " + ex.Message);

                result = TaskStatusEnum.Failed;
            }

            return result;
        }


        // Works quite a bit differently . We stage the data inside the DB for easy access. 
        private TaskStatusEnum ProcessProductUpdates()
        {

            TaskStatusEnum result = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing Sun Rise Product updates.");

            try
            {
                using (VendorFeedRepository vRepo = new VendorFeedRepository())
                {
                    // The run date identifies this pass to the database-side update step.
                    vRepo.PerformSunriseProductUpdates(CurrentTaskRunDate);
                }

                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing ProcessProductUpdates: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }

            return result;
        }
        /// <summary>
        /// Called before ProcessProductUpdates in ProcessFeedFile, so category rows are inserted
        /// before product updates and new products are processed.
        /// </summary>
        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Sun Rise Product Category Updates");

            try
            {
                int? recordsInserted = 0;
                using (VendorFeedRepository vRepo = new VendorFeedRepository())
                {
                    // Inserts anything that's not alredy there
                    recordsInserted = vRepo.PerformSunriseProductCategoryInserts(CurrentTaskRunDate);
                }

                // The count returned by the category insert is reported in the same words as the
                // bulk-insert count.
                ReportStatus(0, recordsInserted.ToString() + " total records inserted");

                result = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Sun Rise Category Updates: " + ex.Message);

                result = TaskStatusEnum.Failed;
            }

            return result;
        }


        /// <summary>
        /// New products are looked up by TaskId, whereas ProcessNewProducts uses a Sunrise-specific
        /// list; General.UseNewProcess chooses between them.
        /// </summary>
        private TaskStatusEnum NewProcessNewProducts()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            List<spGetNewVendorProducts_Result> newProducts = new List<spGetNewVendorProducts_Result>();

            ReportStatus(0, "Processing New " + EntityName + " Products.");

            try
            {
                using (VendorFeedRepository vRepo = new VendorFeedRepository())
                {
                    newProducts = vRepo.GetNewVendorProducts(TaskId);
                }

                ReportStatus(0, newProducts.Count().ToString() + " New products");

                CalvinoProductService pService = new CalvinoProductService(General.ProcessorUserId);
                int prodCount = 0;
                foreach (spGetNewVendorProducts_Result newProduct in newProducts)
                {
                    prodCount++;

                    // Cancellation sets TaskStatus directly and ends the loop. The method can
                    // still return Completed, and ProcessFeedFile then keeps Cancelled as the task
                    // status.
                    if (Worker.CancellationPending)
                    {
                        // The current item is not processed, so one is subtracted. If cancellation
                        // is seen on the 5th product, 4 are reported as done.
                        ReportStatus(0, "Task cancelled.  Only " + (prodCount - 1).ToString() + " new Product updates were processed out of " + newProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // Progress is reported on every 10th product, whatever the list size.
                    if ((prodCount % 10) == 0)
                    {
                        ReportStatus(0, prodCount.ToString() + " Product updates processed");
                    }

                    List<string> errors = new List<string>();

                    // Exceptions are caught for each product, so one bad product is logged with
                    // its VendorSku and the loop moves on to the next.
                    try
                    {
                        pService.CreateNewProduct(newProduct, out errors);
                    }
                    catch (Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }
                    if (errors.Any())
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (string err in errors)
                        {
                            sb.Append(err+ "<br />");
                        }
                        AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sb.ToString());
                        // Once any product fails, the result stays CompletedWithErrors for the
                        // rest of the loop.
                        result = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                // An empty list, or a loop with no product errors, ends as Completed.
                if (result == TaskStatusEnum.Unkown)
                {
                    result = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                // Reached only for failures outside the per-product handling, such as the
                // repository lookup or the construction of the product service.
                AddError("Error performing ProcessNewProducts: " + ex.Message);

                result = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }

            return result;
        }

        private TaskStatusEnum ProcessNewProducts()
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            List<spGetNewSunriseProducts_Result> newProducts = new List<spGetNewSunriseProducts_Result>();

            ReportStatus(0, "Processing New Sun Rise Products.");

            try
            {
                using (VendorFeedRepository vRepo = new VendorFeedRepository())
                {
                    // Read as a property of the repository rather than through a call with the
                    // task id; the list is taken before the repository is disposed.
                    newProducts = vRepo.GetNewSunriseProducts;
                }

                ReportStatus(0, newProducts.Count().ToString() + " New products");

                CalvinoProductService pService = new CalvinoProductService(General.ProcessorUserId);
                int prodCount = 0;
                // The progress interval grows with the list size: 1500 products report every
                // 100th, 500 every 50th, and 200 or fewer every 25th.
                int reportCount = newProducts.Count > 1000 ? 100 : (newProducts.Count > 200 ? 50 : 25);
                foreach (spGetNewSunriseProducts_Result newProduct in newProducts)
                {
                    prodCount++;

                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (prodCount - 1).ToString() + " new Product updates were processed out of " + newProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }

                    // reportCount is at least 25, so this modulo never divides by zero.
                    if ((prodCount % reportCount) == 0)
                    {
                        ReportStatus(0, prodCount.ToString() + " Product updates processed");
                    }

                    List<string> errors = new List<string>();
                    try
                    {
                        pService.CreateNewProduct(newProduct, out errors);
                    }
                    catch (Exception ex)
                    {
                        errors.Add("Error creating product " + ex.Message);
                    }
                    // Each product's errors are joined with HTML line breaks so they show up as
                    // one entry in the error email.
                    if (errors.Any())
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (string err in errors)
                        {
                            sb.Append(err + "<br />");
                        }
                        AddError("Error creating Product for VendorSku " + newProduct.VendorSku + ": " + sb.ToString());
                        result = TaskStatusEnum.CompletedWithErrors;
                    }
                }

                // As in NewProcessNewProducts, an empty or error-free run becomes Completed, even
                // after a cancellation.
                if (result == TaskStatusEnum.Unkown)
                {
                    result = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                AddError("Error performing Process New Products: " + ex.Message);

                result = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }

            return result;
        }

        /// <summary>
        /// Any exception while reading parameters is swallowed, so the fields keep their previous
        /// values, which start as empty strings, and later steps fail on those instead.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                // Name of the file as it'll be saved on out end
                FileName = StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFileName");

                // Actual target 
                Source = StringUtil.GetDictionaryValueByKey(TaskParams, "HttpFileUrl");

                // The path + filename of the csv we're overwriting
                Destination = StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFileImportPath") + FileName;
            }
            catch (Exception ex) { }
        }
    }
}
