/*
 * Imports a Synnex price and availability feed in stages. The tilde-delimited source file is
 * rewritten row by row into a tab-delimited bulk file with a heading row, and that file is bulk
 * inserted through VendorFeedRepository. Repository calls then apply product updates, create new
 * products and apply price updates. DoWork stamps CurrentTaskRunDate before ProcessFeedFile runs,
 * and the bulk file and the update calls all use that one timestamp. Each step returns a
 * TaskStatusEnum and records its problems through AddError rather than throwing. ProcessFeedFile
 * gates later steps on earlier ones, emails the collected errors, folds the step results into
 * TaskStatus and advances the last-run dates unless the run failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using SyteFen;
using SyteFen.BLL;
using Calvino.ProductLibrary;
using Calvino.EnterpriseLibrary.ReadWriteCsv;

namespace SyteFen
{
    public class SynnexPriceAvailabilityFeed : BaseFeed
    {
        //***********************************************************************************
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            // Set before the readiness check so that the same run timestamp reaches FileExport and
            // the product and price update calls.
            CurrentTaskRunDate = DateTime.Now;      // Need to know when we started the task run

            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }

        }

        //***********************************************************************************
        public override void ProcessFeedFile()
        {
            // Steps that never run keep Unkown, which OverallTaskStatus treats like success
            // because it only looks for Failed, Cancelled and CompletedWithErrors. The import
            // status starts as Completed instead, so when bulk file creation fails only
            // statusBulkFileCreation decides the Failed check below.
            TaskStatusEnum statusBulkFileCreation = TaskStatusEnum.Unkown;
            TaskStatusEnum statusImportRecords = TaskStatusEnum.Completed;
            TaskStatusEnum statusProcessProductUpdates = TaskStatusEnum.Unkown;
            TaskStatusEnum statusProcessNewProducts = TaskStatusEnum.Unkown;
            TaskStatusEnum statusProcessPriceUpdates = TaskStatusEnum.Unkown;
            string localFilePath = null;
            string bulkFileName = null;
            try
            {

                // The out values are assigned before any rows are written, so the finally block
                // and the archive call still receive the bulk file's path and name when a later
                // step fails.
                statusBulkFileCreation = CreateBulkFile(out localFilePath, out bulkFileName);
                // CompletedWithErrors here means some source rows could not be written; the import
                // still goes ahead with the rows that were.
                if (statusBulkFileCreation == TaskStatusEnum.Completed || statusBulkFileCreation == TaskStatusEnum.CompletedWithErrors)
                {
                    statusImportRecords = BulkInsertRecords(localFilePath);
                    // The three database steps run only after a clean import, in this order:
                    // product updates, new products, then price updates. A failure in one does not
                    // stop the next; their statuses are combined later.
                    if (statusImportRecords == TaskStatusEnum.Completed)
                    {
                        statusProcessProductUpdates = ProcessProductUpdates();

                        // General.UseNewProcess picks the product source. NewProcessNewProducts
                        // reads vendor products by TaskId and isolates each product's exceptions.
                        // ProcessNewProducts reads the Synnex-specific list and lets a product
                        // exception end the whole step.
                        if (General.UseNewProcess)
                        {
                            statusProcessNewProducts = NewProcessNewProducts();
                        }
                        else
                        {
                            statusProcessNewProducts = ProcessNewProducts();
                        }
                        statusProcessPriceUpdates = ProcessProductPriceUpdates();
                    }
                }

                // A failed bulk file or failed import marks the run Failed and leaves the source
                // feed file unarchived; in every other case the source file is archived. The bulk
                // file itself is archived by name either way.
                if (statusBulkFileCreation == TaskStatusEnum.Failed || statusImportRecords == TaskStatusEnum.Failed)
                    TaskStatus = TaskStatusEnum.Failed;
                else
                    ArchiveFile();
                ArchiveFile(bulkFileName);

            }
            catch (Exception Ex)
            {
                // An exception that escapes the steps sets CompletedWithErrors directly, so the
                // finally block does not recompute the status from the step results.
                AddError("An error occured while ProcessFile. Error: " + Ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Every recorded error, from any step, goes into one HTML email that lists each
                // message as a list item.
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
                    // A status that is already set is kept, such as Cancelled from a new-product
                    // loop or Failed from the check above; only an unset status becomes
                    // CompletedWithErrors.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    // With no errors recorded, the status comes from the step results. For
                    // example, if a new-product loop was cancelled, TaskStatus is already
                    // Cancelled and this is skipped.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = OverallTaskStatus(statusBulkFileCreation, statusImportRecords, statusProcessProductUpdates, statusProcessNewProducts, statusProcessPriceUpdates);
                }

                // A Failed run leaves the previous last-run file date and run date unchanged.
                // Every other outcome, including Cancelled and CompletedWithErrors, advances them.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunFileDate = LastFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
                // Runs whatever happened above, removing the local tab-delimited bulk file built
                // by CreateBulkFile.
                DeleteFile(localFilePath);
            }
        }

        //***********************************************************************************
        // Synnex feed only has Price & available quantity
        private TaskStatusEnum ProcessProductPriceUpdates()
        {
            // Prices are applied by a single repository call keyed to CurrentTaskRunDate. Any
            // exception makes the step Failed, which OverallTaskStatus turns into an overall
            // Failed.
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing Synnex Product Price updates.");
            try
            {
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    repository.PerformSynnexProductPriceUpdates(CurrentTaskRunDate);
                }
                result = TaskStatusEnum.Completed;
            }
            catch (Exception Ex)
            {
                AddError("Error performing ProcessProductPrices: " + Ex.Message);
                result = TaskStatusEnum.Failed;

            }
            return result;
        }

        //**********************************************************************************
        private TaskStatusEnum NewProcessNewProducts()
        {
            // Creates a product for each new vendor product the repository returns for this
            // TaskId. Errors are collected per product so one bad product does not stop the rest.
            // The result becomes CompletedWithErrors once any product fails, and Completed if none
            // did.
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            List<spGetNewVendorProducts_Result> newProducts = new List<spGetNewVendorProducts_Result>();
            ReportStatus(0, "Processing New " + EntityName + " Products.");
            try
            {
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    newProducts = repository.GetNewVendorProducts(TaskId);
                }
                ReportStatus(0, newProducts.Count().ToString() + " New products");
                CalvinoProductService service = new CalvinoProductService(General.ProcessorUserId);
                int counter = 0;
                foreach (spGetNewVendorProducts_Result product in newProducts)
                {
                    counter += 1;
                    // Cancellation is checked before each product, so counter - 1 products were
                    // handled when it stops; stopping on the 7th iteration reports 6. The loop
                    // then exits and result is still settled below, but TaskStatus is already
                    // Cancelled, which ProcessFeedFile keeps.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (counter - 1).ToString() + " new Product updates were processed out of " + newProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    // Reports progress every tenth product, for example at 10, 20 and 30 for a
                    // list of 35.
                    if (counter % 10 == 0)
                    {
                        ReportStatus(0, counter.ToString() + " Product updates processed");
                    }
                    List<string> validationErrors = new List<string>();
                    // A thrown exception is turned into a validation error for this product, so
                    // the loop moves on to the next one.
                    try
                    {
                        service.CreateNewProduct(product, ref validationErrors);
                    }
                    catch (Exception ex)
                    {
                        validationErrors.Add("Error creating product " + ex.Message);
                    }

                    if (validationErrors.Any())
                    {
                        // The messages are joined with <br /> because they end up in the HTML
                        // error email.
                        StringBuilder sbValErrors = new StringBuilder();
                        foreach (string error in validationErrors)
                        {
                            sbValErrors.Append(error + "<br />");
                        }
                        AddError("Error creating Product for VendorSku " + product.VendorSku + ": " + sbValErrors.ToString());

                        result = TaskStatusEnum.CompletedWithErrors;
                    }
                }  // end of product loop
                // Reaching here with Unkown means no product reported an error, which includes an
                // empty list.
                if (result == TaskStatusEnum.Unkown) result = TaskStatusEnum.Completed;

            }
            catch (Exception Ex)
            {
                AddError("Error performing ProcessNewProducts: " + Ex.Message);
                // Only failures outside the per-product handling make the whole step Failed, such
                // as the repository read or building the product service.
                result = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }
            return result;
        }

        //***********************************************************************************
        private TaskStatusEnum ProcessNewProducts()
        {
            // Follows the same flow as NewProcessNewProducts, but over the Synnex-specific
            // new-product list and with a progress interval scaled to the list size.
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            List<spGetNewSynnexProducts_Result> newProducts = new List<spGetNewSynnexProducts_Result>();
            ReportStatus(0, "Processing New Synnex Products.");
            try
            {
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    newProducts = repository.GetNewSynnexProducts;
                }
                ReportStatus(0, newProducts.Count().ToString() + " New products");
                CalvinoProductService service = new CalvinoProductService(General.ProcessorUserId);
                int counter = 0;
                // The progress interval is 100 for more than 1000 products, 50 for more than 200,
                // and otherwise 25. For example, 500 products report at 50, 100 and so on up to
                // 500, while exactly 200 products report every 25.
                int notifyBase = newProducts.Count() > 1000 ? 100 : newProducts.Count() > 200 ? 50 : 25;
                foreach (spGetNewSynnexProducts_Result product in newProducts)
                {
                    counter += 1;

                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + (counter - 1).ToString() + " new Product updates were processed out of " + newProducts.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    if (counter % notifyBase == 0)
                    {
                        ReportStatus(0, counter.ToString() + " Product updates processed");
                    }
                    List<string> validationErrors = new List<string>();
                    // Unlike NewProcessNewProducts there is no per-product catch here. An
                    // exception from CreateNewProduct ends the loop, goes to the outer catch and
                    // makes the step Failed, while products already created remain.
                    service.CreateNewProduct(product, ref validationErrors);
                    if (validationErrors.Any())
                    {
                        StringBuilder sbValErrors = new StringBuilder();
                        foreach (string error in validationErrors)
                        {
                            sbValErrors.Append(error + "<br />");
                        }
                        AddError("Error creating Product for VendorSku " + product.VendorSku + ": " + sbValErrors.ToString());

                        result = TaskStatusEnum.CompletedWithErrors;
                    }
                }  // end of product loop
                // An empty list also ends up Completed here.
                if (result == TaskStatusEnum.Unkown) result = TaskStatusEnum.Completed;

            }
            catch (Exception Ex)
            {
                AddError("Error performing ProcessNewProducts: " + Ex.Message);
                result = TaskStatusEnum.Failed;
            }
            finally
            {
                newProducts = null;
            }
            return result;
        }
        // ***********************************************************************************
        private TaskStatusEnum ProcessProductUpdates()
        {
            // Product details are applied by one repository call keyed to CurrentTaskRunDate; an
            // exception yields Failed.
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Processing Synnex Product updates.");
            try
            {
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    repository.PerformSynnexProductUpdates(CurrentTaskRunDate);
                }
                result = TaskStatusEnum.Completed;
            }
            catch (Exception Ex)
            {
                AddError("Error performing ProcessProductUpdates: " + Ex.Message);
                result = TaskStatusEnum.Failed;

            }
            return result;
        }

        //***********************************************************************************
        private TaskStatusEnum OverallTaskStatus(TaskStatusEnum statusBulkFileCreation, TaskStatusEnum statusImportRecords,
                                                TaskStatusEnum statusProcessProductUpdates, TaskStatusEnum statusProcessNewProducts,
                                                TaskStatusEnum statusProcessPriceUpdates)
        {
            // Need to figure out overall task status
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            // Precedence is Failed, then Cancelled, then CompletedWithErrors, then Completed. For
            // example, product updates CompletedWithErrors plus new products Cancelled gives
            // Cancelled. Steps left Unkown match none of these and so count as Completed.
            if (statusBulkFileCreation == TaskStatusEnum.Failed || statusProcessProductUpdates == TaskStatusEnum.Failed ||
                statusImportRecords == TaskStatusEnum.Failed || statusProcessNewProducts == TaskStatusEnum.Failed ||
                statusProcessPriceUpdates == TaskStatusEnum.Failed)
            {
                result = TaskStatusEnum.Failed;
            }
            else if (statusBulkFileCreation == TaskStatusEnum.Cancelled || statusProcessProductUpdates == TaskStatusEnum.Cancelled ||
                statusImportRecords == TaskStatusEnum.Cancelled || statusProcessNewProducts == TaskStatusEnum.Cancelled ||
                statusProcessPriceUpdates == TaskStatusEnum.Cancelled)
            {
                result = TaskStatusEnum.Cancelled;
            }
            else if (statusProcessProductUpdates == TaskStatusEnum.CompletedWithErrors || statusBulkFileCreation == TaskStatusEnum.CompletedWithErrors ||
                    statusProcessNewProducts == TaskStatusEnum.CompletedWithErrors || statusProcessPriceUpdates == TaskStatusEnum.CompletedWithErrors)
            {
                result = TaskStatusEnum.CompletedWithErrors;
            }
            else
            {
                result = TaskStatusEnum.Completed;
            }
            return result;
        }

        // ***********************************************************************************
        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            // Hands the converted bulk file path to the repository's V2 bulk insert and reports
            // the record count it returns. Any exception gives Failed, which stops every later
            // database step in ProcessFeedFile.
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            ReportStatus(0, "Beginning Synnex Price Availability record import");
            try
            {
                int? records;
                using (VendorFeedRepository repository = new VendorFeedRepository())
                {
                    records = repository.BulkInsertSynnexPriceAvailabilityV2(localFilePath);
                }
                ReportStatus(0, records.ToString() + " total records inserted");
                result = TaskStatusEnum.Completed;
            }
            catch (Exception Ex)
            {
                AddError("Error performing Synnex Price Availability record import: " + Ex.Message);
                result = TaskStatusEnum.Failed;

            }
            return result;
        }

        //********************************************************************************************
        private bool CreateExportFile(FileExport fileExport)
        {
            // Writes only the heading row: 70 tab-separated names, indexed 0 to 69 by the trailing
            // comments. The order must match the data columns CreateBulkFile writes for each row,
            // since both rely on the same positions.
            string delimiter = "\t";
            try
            {
            //**************************************************************
                StringBuilder sbHeading = new StringBuilder();
                sbHeading.Append("Trading Partner Code" + delimiter); //0
                sbHeading.Append("DetailRecordId" + delimiter); //1
                sbHeading.Append("MfgPartNo" + delimiter); //2
                sbHeading.Append("VendorPartNo" + delimiter); //3
                sbHeading.Append("VendorSku" + delimiter); //4
                sbHeading.Append("Status" + delimiter); //5
                sbHeading.Append("Description" + delimiter); //6
                sbHeading.Append("MfgName" + delimiter); //7
                sbHeading.Append("VendorInternal1" + delimiter); //8

                sbHeading.Append("QtyAvail" + delimiter); //9
                sbHeading.Append("VendorInternal2" + delimiter); //10
                sbHeading.Append("VendorInternal3" + delimiter); //11
                sbHeading.Append("UnitCost" + delimiter); //12
                sbHeading.Append("MSRP" + delimiter); //13
                sbHeading.Append("WarehouseQtyAvail1" + delimiter); //14
                sbHeading.Append("WarehouseQtyAvail2" + delimiter); //15
                sbHeading.Append("Returnable" + delimiter); //16


                sbHeading.Append("WarehouseQtyAvail3" + delimiter); //17
                sbHeading.Append("Shippable" + delimiter); //18
                sbHeading.Append("WarehouseQtyAvail4" + delimiter); //19
                sbHeading.Append("UnitCostNoRebate" + delimiter); //20
                sbHeading.Append("WarehouseQtyAvail5" + delimiter); //21
                sbHeading.Append("MediaType" + delimiter); //22

                sbHeading.Append("WarehouseQtyAvail6" + delimiter); //23
                sbHeading.Append("CategoryCode" + delimiter); //24
                sbHeading.Append("WarehouseQtyAvail7" + delimiter); //25
                sbHeading.Append("VendorInternal4" + delimiter); //26
                sbHeading.Append("ShipWeight" + delimiter); //27
                sbHeading.Append("Serialized" + delimiter); //28

                sbHeading.Append("WarehouseQtyAvail8" + delimiter); //29
                sbHeading.Append("WarehouseQtyAvail9" + delimiter); //30
                sbHeading.Append("VendorReserved1" + delimiter); //31
                sbHeading.Append("UnitCostHealthCare" + delimiter); //32
                sbHeading.Append("UpcCode" + delimiter); //33

                sbHeading.Append("UspcCode" + delimiter); //34
                sbHeading.Append("VendorInternal5" + delimiter); //35
                sbHeading.Append("VendorCreateDate" + delimiter); //36
                sbHeading.Append("SkuAttributes" + delimiter); //37
                sbHeading.Append("EtaDate" + delimiter); //38
                sbHeading.Append("AbcCode" + delimiter); //39
                sbHeading.Append("KitStandAloneFlag" + delimiter); //40
                sbHeading.Append("UnitCostStateGov" + delimiter); //41
                sbHeading.Append("UnitCostFedGov" + delimiter); //42
                sbHeading.Append("UnitCostEdu" + delimiter); //43
                sbHeading.Append("TradeAgreement" + delimiter); //44
                sbHeading.Append("UnitCostGsa" + delimiter); //45
                sbHeading.Append("Promo" + delimiter); //46
                sbHeading.Append("PromoComment" + delimiter); //47
                sbHeading.Append("PromoExpirDate" + delimiter); //48
                sbHeading.Append("LongDesc1" + delimiter); //49
                sbHeading.Append("LongDesc2" + delimiter); //50
                sbHeading.Append("LongDesc3" + delimiter); //51
                sbHeading.Append("Length" + delimiter); //52
                sbHeading.Append("Width" + delimiter); //53
                sbHeading.Append("Height" + delimiter); //54
                sbHeading.Append("WarehouseQtyAvail10" + delimiter); //55
                sbHeading.Append("MaxGsaUnitCost" + delimiter); //56
                sbHeading.Append("PlatformType" + delimiter); //57
                sbHeading.Append("DescFrench" + delimiter); //58
                sbHeading.Append("VendorReserved2" + delimiter); //59
                sbHeading.Append("WarehouseQtyAvail11" + delimiter); //60
                sbHeading.Append("WarehouseQtyAvail12" + delimiter); //61
                sbHeading.Append("WarehouseQtyAvail13" + delimiter); //62
                sbHeading.Append("WarehouseQtyAvail14" + delimiter); //63
                sbHeading.Append("VendorReplacementSku" + delimiter); //64
                sbHeading.Append("MinOrderQty" + delimiter); //65
                sbHeading.Append("PurchasingReq" + delimiter); //66
                sbHeading.Append("GovClassCode" + delimiter); //67
                sbHeading.Append("WarehouseQtyAvail15" + delimiter); //68
                // The last name has no trailing delimiter, matching the last data column.
                sbHeading.Append("MfgQtyDropShipWarehouse");

                fileExport.CreateFile(sbHeading.ToString());
            //**************************************************************

            }
            catch (Exception ex)
            {
               // Returning false makes CreateBulkFile skip all data rows and report Failed.
               AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }
            return true;
        }

       
        //********************************************************************************************
        private TaskStatusEnum CreateBulkFile(out string localFilePath, out string bulkFileName)
        {
            ReportStatus(0, "Beginning Synne Price Availability Bulk File Creation");
            // Starts as Completed. It drops to CompletedWithErrors when any single row cannot be
            // written, or to Failed when the export file cannot be created or the source cannot be
            // read.
            TaskStatusEnum result = TaskStatusEnum.Completed;
            // The out parameters must be assigned on every path, including an exception from the
            // FileExport constructor, so they start null.
            localFilePath = null;
            bulkFileName = null;
            try
            {
                FileExport fileExport = new FileExport(TaskName, CurrentTaskRunDate, LocalFileImportPath, "BulkSynnexPriceAvail", ".txt");
                localFilePath = fileExport.ExportFilePathAndName;
                bulkFileName = Path.GetFileName(fileExport.ExportFilePathAndName);
                if (CreateExportFile(fileExport))
                {
                    // The whole source feed is read into memory at once. Its first line is a
                    // header and is skipped, so rowctr counts physical lines and the first data
                    // row is number 2.
                    string[] lines = File.ReadAllLines(this.FileImportPathAndName);
                    int rowctr = 0;
                    foreach (string row in lines)
                    {
                        rowctr += 1;
                        if (rowctr == 1)    // Skip the header row
                            continue;

                        // Vendor feed uses ~ as it's delimiter
                        string[] columns = row.Split('~');

                        CsvRow csvRow = new CsvRow();
                        string delimiter = "\t";
                        // Each row is rewritten on its own. A row with fewer than 70 '~'-separated
                        // fields throws on a missing index, and any fields past index 69 are
                        // dropped. For example, a line with 65 fields fails at columns[65], is
                        // recorded by its line number, and the loop carries on.
                        try
                        {
                            StringBuilder sbDataRow = new StringBuilder();
                            sbDataRow.Append(columns[0] + delimiter); //0
                            sbDataRow.Append(columns[1] + delimiter); //1
                            sbDataRow.Append(columns[2] + delimiter); //2
                            sbDataRow.Append(columns[3] + delimiter); //3
                            sbDataRow.Append(columns[4] + delimiter); //4
                            sbDataRow.Append(columns[5] + delimiter); //5
                            sbDataRow.Append(columns[6] + delimiter); //6
                            sbDataRow.Append(columns[7] + delimiter); //7
                            sbDataRow.Append(columns[8] + delimiter); //8

                            // QtyAvail must be a whole number. An empty value becomes 0, while a
                            // value such as 3.5 or text throws and the row is skipped.
                            sbDataRow.Append(Convert.ToInt32((String.IsNullOrEmpty(columns[9])) ? "0" : columns[9]) + delimiter); //9
                            sbDataRow.Append(columns[10] + delimiter); //10
                            sbDataRow.Append(columns[11] + delimiter); //11
                            // UnitCost is parsed as a decimal in the current culture and written
                            // back in it. An empty cost becomes 0, and an unparsable one skips the
                            // row.
                            sbDataRow.Append(Convert.ToDecimal(String.IsNullOrEmpty(columns[12]) ? "0" : columns[12]) + delimiter); //12
                            sbDataRow.Append(columns[13] + delimiter); //13
                            sbDataRow.Append(columns[14] + delimiter); //14
                            sbDataRow.Append(columns[15] + delimiter); //15
                            sbDataRow.Append(columns[16] + delimiter); //16
                            sbDataRow.Append(columns[17] + delimiter); //17

                            sbDataRow.Append(columns[18] + delimiter); //18
                            sbDataRow.Append(columns[19] + delimiter); //19
                            sbDataRow.Append(columns[20] + delimiter); //20
                            sbDataRow.Append(columns[21] + delimiter); //21
                            sbDataRow.Append(columns[22] + delimiter); //22
                            sbDataRow.Append(columns[23] + delimiter); //23
                            sbDataRow.Append(columns[24] + delimiter); //24
                            sbDataRow.Append(columns[25] + delimiter); //25
                            sbDataRow.Append(columns[26] + delimiter); //26
                            sbDataRow.Append(columns[27] + delimiter); //27
                            sbDataRow.Append(columns[28] + delimiter); //28
                            sbDataRow.Append(columns[29] + delimiter); //29
                            sbDataRow.Append(columns[30] + delimiter); //30
                            sbDataRow.Append(columns[31] + delimiter); //31
                            sbDataRow.Append(columns[32] + delimiter); //32
                            sbDataRow.Append(columns[33] + delimiter); //33
                            sbDataRow.Append(columns[34] + delimiter); //34
                            sbDataRow.Append(columns[35] + delimiter); //35
                            sbDataRow.Append(columns[36] + delimiter); //36
                            sbDataRow.Append(columns[37] + delimiter); //37
                            sbDataRow.Append(columns[38] + delimiter); //38
                            sbDataRow.Append(columns[39] + delimiter); //39
                            sbDataRow.Append(columns[40] + delimiter); //40
                            sbDataRow.Append(columns[41] + delimiter); //41
                            sbDataRow.Append(columns[42] + delimiter); //42
                            sbDataRow.Append(columns[43] + delimiter); //43
                            sbDataRow.Append(columns[44] + delimiter); //44
                            sbDataRow.Append(columns[45] + delimiter); //45
                            sbDataRow.Append(columns[46] + delimiter); //46
                            sbDataRow.Append(columns[47] + delimiter); //47
                            sbDataRow.Append(columns[48] + delimiter); //48
                            sbDataRow.Append(columns[49] + delimiter); //49
                            sbDataRow.Append(columns[50] + delimiter); //50
                            sbDataRow.Append(columns[51] + delimiter); //51
                            sbDataRow.Append(columns[52] + delimiter); //52
                            sbDataRow.Append(columns[53] + delimiter); //53
                            sbDataRow.Append(columns[54] + delimiter); //54
                            sbDataRow.Append(columns[55] + delimiter); //55
                            sbDataRow.Append(columns[56] + delimiter); //56
                            sbDataRow.Append(columns[57] + delimiter); //57
                            sbDataRow.Append(columns[58] + delimiter); //58
                            sbDataRow.Append(columns[59] + delimiter); //59
                            sbDataRow.Append(columns[60] + delimiter); //60
                            sbDataRow.Append(columns[61] + delimiter); //61
                            sbDataRow.Append(columns[62] + delimiter); //62
                            sbDataRow.Append(columns[63] + delimiter); //63
                            sbDataRow.Append(columns[64] + delimiter); //64
                            sbDataRow.Append(columns[65] + delimiter); //65
                            sbDataRow.Append(columns[66] + delimiter); //66
                            sbDataRow.Append(columns[67] + delimiter); //67
                            sbDataRow.Append(columns[68] + delimiter); //68
                            sbDataRow.Append(columns[69]); //69

                            fileExport.WriteRowToFile(sbDataRow.ToString(), rowctr.ToString());
                        }
                        catch (Exception ex)
                        {
                            // The failing row is left out of the bulk file and so out of the
                            // import.
                            AddError("An error occurred writing row " + rowctr.ToString() + " to bulk file.  Error: " + ex.Message);
                            result = TaskStatusEnum.CompletedWithErrors;
                        }
                    }
                }
                else
                {
                    result = TaskStatusEnum.Failed;
                }
            }
            catch (Exception ex)
            {
                // Reached when the source feed cannot be read or the FileExport cannot be built.
                AddError("Error creating Synnex Bulk File: " + ex.Message);
                result = TaskStatusEnum.Failed;
            }
            return result;
        }
    }
}
