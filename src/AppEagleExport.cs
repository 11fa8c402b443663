/*
 * Builds a comma-separated file of pricing and inventory rows for one task and leaves it ready for
 * upload. DoWork drives the run: it reads the rows through a repository call keyed by TaskId,
 * archives files already in the export folder, and writes a header through CreateExportFile. It
 * then appends one line per row through CreateAppEagleExportRecords and copies the result to a
 * fixed file name. Both writers use the fileExport field, so DoWork must build it before calling
 * either. Failures are collected through AddError and, at the end, mailed as one HTML list and
 * folded into TaskStatus and the last-run dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VaultDbModel;
using VaultDataLayer.Repositories;
using System.Text;
using SyteFen.BLL;
using FTPProcessor;
using System.IO;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using SyteFen.MarketplaceProcessor.AppEagle;

namespace SyteFen
{
    public class AppEagleExport : BaseWorker
    {
        #region Private Variables

        /// <summary>
        /// Captured once per run, so the export file, TaskLastRunFileDate and TaskLastRunDate all
        /// carry the same timestamp.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Holds the export being written. It is set in DoWork just before archiving and writing,
        /// and cleared in the finally block, so it is only valid during one run.
        /// </summary>
        private FileExport fileExport;
        /// <summary>
        /// Filled from the SalesChannelId task parameter by PopulateProperties; it stays 0 if that
        /// value cannot be converted.
        /// </summary>
        private int SalesChannelId { get; set; }

        #endregion

        #region Public Methods

        public AppEagleExport()
        {
        }

        /// <summary>
        /// An empty result from FetchAppEagleExportData skips every file step, so nothing is
        /// archived or written. When the fetch itself failed, it has already set TaskStatus to
        /// Failed; the finally block keeps that status and leaves TaskLastRunFileDate unchanged.
        /// </summary>
        public override void DoWork()
        {
            PopulateProperties();

            List<spGetAppEagleExportData_Result> records = new List<spGetAppEagleExportData_Result>();
            var skuList = new List<string>();

            try
            {
                TaskStatus = TaskStatusEnum.Unkown;
                CurrentTaskRunDate = DateTime.Now;
                ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Processing " + TaskName + (ScheduledExport ? " - Scheduled Export " : ""));
                records = FetchAppEagleExportData();
                if (records.Any())
                {
                    // Cancellation is honoured only for runs that are not scheduled exports, and
                    // only before any file is touched.
                    if (!ScheduledExport && Worker.CancellationPending)
                    {
                        ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Task cancelled.  No records were processed.");
                        TaskStatus = TaskStatusEnum.Cancelled;
                        return;
                    }

                    fileExport = new FileExport(TaskName, CurrentTaskRunDate, false, TaskParams, ".csv");

                    // The archive folder is formed by plain concatenation, so ExportFilePath must
                    // end with a separator: a value of "exports/" gives "exports/Archive/".
                    var exportFilePath = StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");
                    var archivePath = exportFilePath + "Archive/";

                    // Archiving runs before CreateExportFile, so only files from earlier runs are
                    // present when it happens.
                    ArchiveExistingFiles(exportFilePath, archivePath);

                    if (CreateExportFile())
                    {
                        // CreateAppEagleExportRecords returns true even when individual rows fail.
                        // A run with bad rows therefore still makes the copy and ends as
                        // CompletedWithErrors through the finally block.
                        if (CreateAppEagleExportRecords(records))
                        {

                            // A copy is made under a fixed name, while LastFileName still records
                            // the dated export file name.
                            fileExport.CreateCopyOfFileWithNewName("AppEagle.csv");
                            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "The following file has been created and is ready to upload: " + fileExport.ExportFileNameAndExtension);
                            LastFileName = fileExport.ExportFileNameAndExtension;
                        }
                        else
                        {
                            SendExportFailedEmail("An error occured while trying to add listings to export file.  Please contact your system administrator.");
                            TaskStatus = TaskStatusEnum.Failed;
                        }
                    }
                    else
                    {
                        SendExportFailedEmail("An error occured while trying to create export file.  Please contact your system administrator.");
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork." + "<br />" + "Error: " + ex.Message);
            }
            finally
            {
                // Status resolution: an explicit Failed or Cancelled is kept. Otherwise any
                // recorded error gives CompletedWithErrors, and no errors gives Completed.
                if (TaskErrors.Any())
                {
                    var str = new StringBuilder();
                    str.Append("Errors while performing " + TaskName + "<br />");
                    str.Append("<ul>");
                    foreach (var error in TaskErrors)
                    {
                        str.Append("<li>" + error + "</li>");
                    }
                    str.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, str.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                    TaskStatus = TaskStatusEnum.Completed;

                // TaskLastRunFileDate advances only on runs that did not fail, while
                // TaskLastRunDate below always advances.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }

                TaskLastRunDate = CurrentTaskRunDate;

                fileExport = null;

                records = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes one CSV line per row, in the same column order as the header from
        /// CreateExportFile. Each row has its own try, so a bad row is reported by Sku and skipped
        /// while the loop continues. The outer catch that returns false covers only failures
        /// outside that per-row handler.
        /// </summary>
        private bool CreateAppEagleExportRecords(List<spGetAppEagleExportData_Result> records)
        {
            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Creating AppEagle Export for " + records.Count().ToString() + " records");

           //append items
            string delimiter = ",";

            try
            {
                int recordRowCount = 0;
                foreach (var record in records)
                {
                    try
                    {
                        recordRowCount++;
                        // Progress is reported every 1000 rows, e.g. after rows 1000 and 2000; the
                        // counter also counts rows that later fail.
                        if (recordRowCount % 1000 == 0)
                        {
                            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, recordRowCount.ToString() + " records processed");
                        }
                     
                        // establish a string builder object for use
                        StringBuilder newLine = null;

                        newLine = new StringBuilder();
                        // Only Sku goes through the CSV helper. Inventory, marketplace id,
                        // MinPrice and MaxPrice are read with .Value, so a null in any of them
                        // throws and drops that row. A null ManualPrice or MapPrice becomes an
                        // empty field, giving two adjacent commas.
                        newLine.Append(StringUtil.ToStringForCsvFile(record.Sku) + delimiter);
                        newLine.Append(record.Inventory.Value.ToString() + delimiter);
                        newLine.Append(record.AppEagleMarketplaceId.Value.ToString() + delimiter);
                        newLine.Append(record.Currency + delimiter);
                        newLine.Append(record.MinPrice.Value.ToString() + delimiter);
                        newLine.Append(record.MaxPrice.Value.ToString() + delimiter);
                        newLine.Append((record.ManualPrice.HasValue ? record.ManualPrice.Value.ToString() : "") + delimiter); 
                        newLine.Append((record.MapPrice.HasValue ? record.MapPrice.Value.ToString() : "") + delimiter);
                        newLine.Append(record.Managed.ToString() + delimiter);
                        newLine.Append(record.StrategyId.ToString()); 

                        // The counter has already been incremented, so the first data row is
                        // passed as "1".
                        fileExport.WriteRowToFile(newLine.ToString(), recordRowCount.ToString());

                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to create AppEagle Record for Sku " + record.Sku + ".<br />Error: " + ex.Message);

                    }

                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while Creating AppEagle Export Records.<br />Error: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the file through fileExport with a header line of ten comma-separated column
        /// names. Any exception is recorded and returned as false, which DoWork turns into a
        /// failure email and Failed status.
        /// </summary>
        private bool CreateExportFile()
        {
            string delimiter = ",";

            try
            {
                StringBuilder newLine = null;
                newLine = new StringBuilder();
                newLine.Append(AppEagleFileDefinition.SkuHeader + delimiter);
                newLine.Append(AppEagleFileDefinition.InventoryHeader + delimiter);
                newLine.Append(AppEagleFileDefinition.AppEagleMarketplaceIdHeader + delimiter);
                newLine.Append(AppEagleFileDefinition.CurrencyHeader + delimiter);
                newLine.Append(AppEagleFileDefinition.MinPriceHeader + delimiter);
                newLine.Append(AppEagleFileDefinition.MaxPriceHeader + delimiter);
                newLine.Append(AppEagleFileDefinition.ManualPriceHeader + delimiter);
                newLine.Append(AppEagleFileDefinition.MapPriceHeader + delimiter);
                newLine.Append(AppEagleFileDefinition.ManagedHeader + delimiter);
                newLine.Append(AppEagleFileDefinition.AppEagleStrategyIdHeader);

                fileExport.CreateFile(newLine.ToString());
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns an empty list rather than throwing when the repository call fails, after
        /// recording the error, sending the failure email and setting TaskStatus to Failed. ToList
        /// runs inside the using block, so the rows are read before the repository is disposed.
        /// </summary>
        private List<spGetAppEagleExportData_Result> FetchAppEagleExportData()
        {
            ReportStatus(BLL.General.ALWAYS_REPORT_STATUS, "Getting AppEagle Export Data for " + TaskName);
            List<spGetAppEagleExportData_Result> records = new List<spGetAppEagleExportData_Result>();
            try
            {
                using (var rep = new IntegrationRepository())
                {
                    records = rep.GetAppEagleExportData(TaskId).ToList();
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while retrieving AppEagle Export Data." + "<br />" + "Error: " + ex.Message);
                SendExportFailedEmail("An error occured while retrieving AppEagle Export Data." + "<br />" + "Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;                
            }


            return records;
        }

        /// <summary>
        /// Any exception while reading or converting the parameter is swallowed, leaving
        /// SalesChannelId at 0.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                SalesChannelId = Convert.ToInt32(StringUtil.GetDictionaryValueByKey(TaskParams, "SalesChannelId"));
            }
            catch (Exception ex)
            {

            }

        }

        #endregion

    }
}
