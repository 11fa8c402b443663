/*
 * Builds a comma-separated pricing export of Amazon listing data for this task and then either
 * uploads it to the task's FTP server or emails that it is ready. DoWork fetches the rows and
 * archives files already in the export path. It then writes the header and the rows straight to
 * the export file through the shared fileExport field, so CreateExportFile must run before
 * CreateFeedvisorExportRecords. Upload or archive failures are logged as errors without marking
 * the run Failed. The finally block emails the collected errors, settles the status and advances
 * the run-date stamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Renci.SshNet;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using SyteFen.BLL;
using SyteFen.MarketplaceProcessor.Feedvisor;

namespace SyteFen
{
    public class FeedvisorExport : BaseWorker
    {
        #region Constructors and Initializers

        /// <summary>
        /// Captured at the start of DoWork and used for the file name and both last-run stamps.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Set in DoWork before the header and row writers use it, and cleared in finally.
        /// </summary>
        private FileExport fileExport;

        public FeedvisorExport() : base() { }
        
        #endregion

        #region Public Methods

        public override void DoWork()
        {
            List<spGetAmazonFeedvisorExportData_Result> records = new List<spGetAmazonFeedvisorExportData_Result>();
            List<int> recordIds = new List<int>();

            try
            {
                // The status is not reset here, so it keeps whatever value the base worker has
                // until a step or the finally block changes it.
                this.CurrentTaskRunDate = DateTime.Now;
                this.ReportStatus(0, "Processing " + this.TaskName);
                // On failure this returns an empty list with the status set to Failed, so the file
                // block below is skipped.
                records = this.FetchFeedvisorExportData();

                if (records.Any())
                {
                    //Create Export File
                    fileExport = new FileExport(TaskName, CurrentTaskRunDate, false, TaskParams, ".csv");

                    // The uploaded file always carries this fixed name, whatever local name
                    // FileExport builds from the task name and date.
                    fileExport.FtpFileNameOverride = "PricingFBM.csv";

                    string exportPathUAE = StringUtil.GetDictionaryValueByKey(TaskParams, "ExportFilePath");
                    string archivePathUAE = exportPathUAE + "Archive/";
                    // Runs before the new file is created, so the files archived here are the
                    // earlier ones in the export path.
                    ArchiveExistingFiles(exportPathUAE, archivePathUAE);

                    // Create the file headers
                    if (this.CreateExportFile()) {

                        // Write records to file
                        if (this.CreateFeedvisorExportRecords(records)) {

                            // For FTP tasks the file is uploaded and then archived. Other tasks
                            // only report the file and send the completion email.
                            if (TaskIsFtp)
                            {
                            
                                // Write file to FTP server if FTP is enabled for this task
                                ReportStatus(0, "Writing to FTP Server...");
                                // An upload failure adds the error text that FileExport reports.
                                // The status is left undecided, so the run ends as
                                // CompletedWithErrors and the file date still advances.
                                if (fileExport.WriteFileToFtpServer())
                                {
                                    ReportStatus(0, "Archiving file");
                                    // Archiving is attempted only after a successful upload, and
                                    // its failure is also logged as an ordinary error.
                                    if (!fileExport.ArchiveFile())
                                    {
                                        AddError("Failed to archive file " + fileExport.ExportFileNameAndExtension);
                                    }
                                }
                                else
                                {
                                    AddError("Failed to Write File to Server: " + fileExport.WriteFileToFtpServerError);
                                }
                            }
                            else
                            {
                                //Send email for non-FTP task
                                ReportStatus(0, "The following file has been created and is ready to upload: " + fileExport.ExportFileNameAndExtension);
                                SendExportCompletedEmail(fileExport.ExportFileNameAndExtension);

                            }

                        }
                        else
                        {
                            // As in the header step, only a failure of the whole loop reaches this
                            // branch. A bad single record is logged and skipped inside
                            // CreateFeedvisorExportRecords.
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
            catch (Exception ex)
            {
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                // The file and record references are released before the error email is built.
                // Nothing below uses them.
                fileExport = null;
                records = null;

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

                    // Only an undecided status is promoted, so a Failed status from fetching or
                    // file creation is kept.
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

                // If we were successful, update all the time/date stamp info
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    // The file date moves forward unless the run Failed, and the run date always
                    // does.
                    TaskLastRunFileDate = this.CurrentTaskRunDate;
                }
                TaskLastRunDate = this.CurrentTaskRunDate;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes each record as one comma-separated line straight to the export file and reports
        /// progress every 1000 rows. A failure on one record is logged with its Sku and the loop
        /// continues. It returns false only if the loop itself throws.
        /// </summary>
        private bool CreateFeedvisorExportRecords(List<spGetAmazonFeedvisorExportData_Result> records)
        {
            this.ReportStatus(0, "Creating Feedvisor Export for " + records.Count().ToString() + " records");
            // This delimiter must stay the same as the one in CreateExportFile so the header and
            // data columns line up, 13 of each.
            String delimiter = ",";
            try
            {
                int count = 0;
                foreach (spGetAmazonFeedvisorExportData_Result record in records)
                {
                    try
                    {
                        count++;
                        // Reports at 1000, 2000 and so on. Fewer than 1000 records gives no
                        // progress line.
                        if (count % 1000 == 0)
                        {
                            this.ReportStatus(0, count.ToString() + " records processed");
                        }
                        StringBuilder commaDelimitedData = null;

                        commaDelimitedData = new StringBuilder();
                        commaDelimitedData.Append(StringUtil.ToStringForCsvFile(record.Sku) + delimiter);
                        commaDelimitedData.Append(StringUtil.ToStringForCsvFile(record.AmazonSellerSku) + delimiter);
                        // Asin is written as it is, without passing through ToStringForCsvFile
                        // like the Sku fields.
                        commaDelimitedData.Append(record.Asin + delimiter);
                        // A missing Cost is passed through ToStringForCsvFile as an empty string
                        // instead of throwing.
                        commaDelimitedData.Append((record.Cost.HasValue ? record.Cost.Value.ToString() : StringUtil.ToStringForCsvFile("")) + delimiter);
                        // AmazonFee, ShippingCost and ListedPriceOnAmazon are read through .Value,
                        // so a null in any of them throws and only this record is skipped.
                        commaDelimitedData.Append(record.AmazonFee.Value.ToString() + delimiter);

                        commaDelimitedData.Append(record.ShippingCost.Value.ToString() + delimiter);
                        
                        // These use plain ToString with no format, so decimals appear with the
                        // current culture's separator and full stored precision. This differs from
                        // the fixed N2 format used in the Cmax export.
                        commaDelimitedData.Append(record.FloorPrice.ToString() + delimiter);
                        commaDelimitedData.Append(record.CeilingPrice.ToString() + delimiter);
                        commaDelimitedData.Append(record.Reprice.ToString() + delimiter);
                        commaDelimitedData.Append(StringUtil.ToStringForCsvFile(record.BuyBoxShare) + delimiter);
                        commaDelimitedData.Append(record.AvailableQuantity.ToString() + delimiter);
                        commaDelimitedData.Append(record.ListedPriceOnAmazon.Value.ToString() + delimiter);
                        // The last column has no trailing delimiter. A missing shipping price goes
                        // through ToStringForCsvFile as an empty string, as Cost does.
                        commaDelimitedData.Append((record.ShippingPriceOnAmazon.HasValue ? StringUtil.ToStringForCsvFile(record.ShippingPriceOnAmazon.Value.ToString()) : StringUtil.ToStringForCsvFile("")));


                        // The row is written to the export file itself, since this export uses no
                        // temporary file.
                        fileExport.WriteRowToFile(commaDelimitedData.ToString(), count.ToString());
                    }
                    catch (Exception ex)
                    {
                        this.AddError("An error occured while trying to create Feedvisor Record for Sku " + record.Sku + ".<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while Creating Feedvisor Export Records.<br />Error: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the 13-column header in the same order that CreateFeedvisorExportRecords writes
        /// its fields and creates the export file with it. It returns false after logging if that
        /// throws.
        /// </summary>
        private bool CreateExportFile()
        {
            String delimiter = ",";
            try
            {
                //Append Headers
                StringBuilder commaDelimitedHeaders = null;

                commaDelimitedHeaders = new StringBuilder();
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.SkuHeader + delimiter);
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.AmazonSellerSkuHeader + delimiter);
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.AsinHeader + delimiter);
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.CostHeader + delimiter);
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.AmazonFeeHeader + delimiter);
                
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.ShippingCostHeader + delimiter);

                commaDelimitedHeaders.Append(FeedvisorFileDefinition.FloorPriceHeader + delimiter);                          
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.CeilingPriceHeader + delimiter);
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.RepriceHeader + delimiter);
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.BuyBoxShareHeader + delimiter);
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.AvailableQuantityHeader + delimiter);
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.ListedPriceOnAmazonHeader + delimiter);
                commaDelimitedHeaders.Append(FeedvisorFileDefinition.ShippingPriceOnAmazonHeader);

                // The file is created directly under its export name, and the rows are appended to
                // it afterwards.
                fileExport.CreateFile(commaDelimitedHeaders.ToString());
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads this task's rows through a repository that is disposed straight after ToList. It
        /// never returns null: on failure it logs, sets Failed and returns an empty list.
        /// </summary>
        private List<spGetAmazonFeedvisorExportData_Result> FetchFeedvisorExportData()
        {
            this.ReportStatus(0, "Getting Feedvisor Export Data");
            List<spGetAmazonFeedvisorExportData_Result> records = new List<spGetAmazonFeedvisorExportData_Result>();
            try
            {
                using (MarketplaceRepository repo = new MarketplaceRepository())
                {
                    records = repo.GetAmazonFeedvisorExportData(this.TaskId, 10).ToList();
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured while retrieving Feedvisor Export Data.<br />Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }

            return records;
        }

    


        #endregion
    }
}
