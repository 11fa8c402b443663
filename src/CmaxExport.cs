/*
 * Produces a delimited export file of repricing data from rows that the stored procedure returns
 * for this task. DoWork fetches the rows, then writes a header line to a temporary file, appends
 * one line per record, and renames the temporary file only after both steps succeed. The
 * fileExport field carries the file between DoWork, CreateExportFile and CreateCmaxExportRecords,
 * so it must be built before either of those is called. Failures are collected through AddError.
 * The finally block turns them into one HTML error email, settles the task status and advances the
 * run-date stamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.EnterpriseLibrary.Logging;
using SyteFen.BLL;
using SyteFen.MarketplaceProcessor.CMAX;

namespace SyteFen
{
    public class CmaxExport : BaseWorker
    {
        /// <summary>
        /// Captured once per run, so the file name and both last-run stamps share the same instant.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Assigned in DoWork before CreateExportFile and CreateCmaxExportRecords use it, and
        /// cleared in finally so a later run cannot reuse it.
        /// </summary>
        private FileExport fileExport;
        /// <summary>
        /// Filled by PopulateProperties and left at 0 when reading or converting the SalesChannelId
        /// parameter throws.
        /// </summary>
        private int SalesChannelId;

        public CmaxExport(): base()
        {
        }

        public override void DoWork()
        {
            // Runs outside the try, but it swallows its own exceptions, so a bad or missing
            // parameter cannot stop the run.
            PopulateProperties();
            List<spGetCmaxExportData_Result> records = new List<spGetCmaxExportData_Result>();
            List<int> recordIds = new List<int>();
            try
            {
                // Starting from Unkown lets the finally block tell whether a step already chose a
                // definite outcome. Only Unkown is later promoted to Completed or
                // CompletedWithErrors.
                this.TaskStatus = TaskStatusEnum.Unkown;
                this.CurrentTaskRunDate = DateTime.Now;
                this.ReportStatus(0, "Processing " + this.TaskName + (this.ScheduledExport == true ? " - Scheduled Export " : ""));
                // On a query failure this returns an empty list and sets the status to Failed, so
                // no file is created and the status survives the finally block.
                records = this.FetchCmaxExportData();
                if(records.Any())
                {
                    // Cancellation is honoured only for manual runs, and it is checked once,
                    // before any file work starts. After that point the run always goes to the
                    // end.
                    if (this.ScheduledExport == false && Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  No records were processed.");
                        TaskStatus = TaskStatusEnum.Cancelled;
                    }
                    else
                    {
                        //Create Export File
                        fileExport = new FileExport(TaskName, CurrentTaskRunDate, false, TaskParams, ".txt");
                        string archivePath =
                            StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath") + "Archive/";

                        // The header goes into the temporary file first and the rows are appended
                        // next. The rename happens only when both steps report success, so the
                        // final file name appears only for a finished file.
                        if (this.CreateExportFile())
                        {
                            // This returns false only when the loop itself throws. A record that
                            // fails on its own is logged and skipped, so the file is still renamed
                            // without that row, and the run ends as CompletedWithErrors.
                            if (this.CreateCmaxExportRecords(records))
                            {
                                //Rename temp to final
                                fileExport.RenameTempFile();

                                ReportStatus(0, "The following file has been created and is ready to upload: " + fileExport.ExportFileNameAndExtension);
                            }
                            else
                            {
                                this.SendExportFailedEmail("An error occured while trying to add listings to export file.  Please contact your system administrator.");
                                TaskStatus = TaskStatusEnum.Failed;
                            }
                        }
                        else
                        {
                            this.SendExportFailedEmail("An error occured while trying to create export file.  Please contact your system administrator.");
                            TaskStatus = TaskStatusEnum.Failed;
                        }
                    }                    
                }                
            }
            catch (Exception ex)
            {
                // An unexpected exception leaves the status at Unkown. Because the error list is
                // now non-empty, finally turns it into CompletedWithErrors.
                this.AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {                
                // All errors gathered during the run are sent as one HTML list in a single email
                // rather than one email per error.
                if (this.TaskErrors.Any())
                {
                    StringBuilder errorMessage = new StringBuilder();
                    errorMessage.Append("Errors while performing " + this.TaskName + "<br />");
                    errorMessage.Append("<ul>");
                    foreach (string item in TaskErrors)
                    {
                        errorMessage.Append("<li>" + item + "</li>");

                    }
                    errorMessage.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, this.TaskName, errorMessage.ToString());

                    // A Failed or Cancelled status set earlier is kept as it is. Only an undecided
                    // run is marked as completed with errors.
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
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

                // The file date moves forward for every outcome except Failed, which includes
                // Cancelled and CompletedWithErrors. The run date always moves forward.
                if (TaskStatus != TaskStatusEnum.Failed) 
                {
                    TaskLastRunFileDate = this.CurrentTaskRunDate;
                }
                TaskLastRunDate = this.CurrentTaskRunDate;

                fileExport = null;
                records = null;
            }
        }

        #region Private Methods

        /// <summary>
        /// Writes one line per record in the same column order as CreateExportFile's header.
        /// Progress is reported every 5000 rows. Any exception for a single record is logged with
        /// its Sku, and the loop moves on to the next record.
        /// </summary>
        private bool CreateCmaxExportRecords(List<spGetCmaxExportData_Result> records)
        {
            this.ReportStatus(0, "Creating Cmax Export for " + records.Count().ToString() + " records");
            try
            {
                int count = 0;
                foreach (spGetCmaxExportData_Result record in records)
                {
                    try
                    {
                        count++;
                        // Reports at 5000, 10000, 15000 and so on. A run of 4999 records reports
                        // no progress at all.
                        if (count % 5000 == 0)
                        {
                            this.ReportStatus(0, count.ToString() + " records processed");
                        }
                        StringBuilder commaDelimitedData = null;

                        commaDelimitedData = new StringBuilder();
                        commaDelimitedData.Append(StringUtil.ToStringForCsvFile(record.Sku) + CmaxFileDefinition.FileDelimiter);
                        commaDelimitedData.Append("AmazonUS" + CmaxFileDefinition.FileDelimiter);                        
                        commaDelimitedData.Append(StringUtil.ToStringForCsvFile(record.Upc) + CmaxFileDefinition.FileDelimiter);
                        commaDelimitedData.Append(StringUtil.ToStringForCsvFile(record.Asin) + CmaxFileDefinition.FileDelimiter);                        
                        // Cost and MaxPrice are read through .Value, so a null in either throws.
                        // Only that record is skipped and logged. N2 formats with the current
                        // culture, so 1234.5 becomes "1,234.50" under en-US.
                        commaDelimitedData.Append(record.Cost.Value.ToString("N2") + CmaxFileDefinition.FileDelimiter);
                        commaDelimitedData.Append(record.MaxPrice.Value.ToString("N2") + CmaxFileDefinition.FileDelimiter);
                        // Three cases: a null MAP gives an empty field, -1 is written as the bare
                        // "-1" rather than "-1.00", and any other value is formatted with N2, so
                        // 19.9 becomes "19.90".
                        commaDelimitedData.Append((record.MAP.HasValue ? (record.MAP.Value == -1 ? "-1" : record.MAP.Value.ToString("N2")) : "") + CmaxFileDefinition.FileDelimiter);
                        commaDelimitedData.Append(record.RepricingModelId.ToString() + CmaxFileDefinition.FileDelimiter);
                        // The last column has no trailing delimiter, which matches the header
                        // line.
                        commaDelimitedData.Append(record.Quantity.ToString());

                        // The running count is passed along with the row text as its row number.
                        fileExport.WriteRowToTempFile(commaDelimitedData.ToString(), count.ToString());
                    }
                    catch (Exception ex)
                    {
                        this.AddError("An error occured while trying to create Cmax Record for Sku " + record.Sku + ".<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while Creating Cmax Export Records.<br />Error: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the header line and starts the temporary file with it. The nine headers must stay
        /// in the same order as the nine fields in CreateCmaxExportRecords. It returns false after
        /// logging if creating the file throws.
        /// </summary>
        private bool CreateExportFile()
        {
            try
            {
                //Append Headers
                StringBuilder commaDelimitedHeaders = null;

                commaDelimitedHeaders = new StringBuilder();
                commaDelimitedHeaders.Append(CmaxFileDefinition.SkuHeader + CmaxFileDefinition.FileDelimiter);
                commaDelimitedHeaders.Append(CmaxFileDefinition.SellingVenueHeader + CmaxFileDefinition.FileDelimiter);                
                commaDelimitedHeaders.Append(CmaxFileDefinition.UpcHeader + CmaxFileDefinition.FileDelimiter);
                commaDelimitedHeaders.Append(CmaxFileDefinition.AsinHeader + CmaxFileDefinition.FileDelimiter);                
                commaDelimitedHeaders.Append(CmaxFileDefinition.CostHeader + CmaxFileDefinition.FileDelimiter);
                commaDelimitedHeaders.Append(CmaxFileDefinition.MaxPriceHeader + CmaxFileDefinition.FileDelimiter);
                commaDelimitedHeaders.Append(CmaxFileDefinition.MapHeader + CmaxFileDefinition.FileDelimiter);
                commaDelimitedHeaders.Append(CmaxFileDefinition.RepricingModelIdHeader + CmaxFileDefinition.FileDelimiter);
                commaDelimitedHeaders.Append(CmaxFileDefinition.QuantityHeader);

                fileExport.CreateTempFile(commaDelimitedHeaders.ToString());
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens a repository for the call and disposes it straight away. ToList runs inside the
        /// using block, so the list is complete before disposal. It never returns null: on failure
        /// it returns the empty list it started with.
        /// </summary>
        private List<spGetCmaxExportData_Result> FetchCmaxExportData()
        {
            this.ReportStatus(0, "Getting Cmax Export Data for " + this.TaskName);
            List<spGetCmaxExportData_Result> records = new List<spGetCmaxExportData_Result>();
            try
            {
                using (IntegrationRepository repo = new IntegrationRepository())
                {
                    records = repo.GetCmaxExportData(this.TaskId).ToList();
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while retrieving Cmax Export Data.<br />Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }

            return records;
        }

        /// <summary>
        /// Reads SalesChannelId from the task parameters and silently keeps the previous value, 0
        /// on a new instance, if the key is missing or the value is not an integer.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                this.SalesChannelId = Convert.ToInt32(StringUtil.GetDictionaryValueByKey(this.TaskParams, "SalesChannelId"));
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
