/*
 * Runs the category import as a BaseFeed task. When a feed file is ready, its CSV rows are
 * rewritten into a pipe-delimited bulk file, loaded through VendorFeedRepository, and then applied
 * as product category updates. Each step sends its errors to AddError. The finally block in
 * ProcessFeedFile turns the collected TaskErrors into one email, resolves TaskStatus, and stores
 * LastFileDate and the run date for the next run. The bulk file is written into the feed file's
 * own folder and deleted by name once processing ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Calvino.WorkflowLibrary;
using VaultDataLayer.Repositories;
using SyteFen.BLL;

namespace SyteFen
{
    class SynnexCategoryFeed : BaseFeed
    {
        #region Public Methods
        public override void DoWork()
        {
            //  Report Status
            ReportStatus(0, "Processing " + this.TaskName);

            //  Get the Current Run Date / Time
            CurrentTaskRunDate = DateTime.Now;

            // A fixed starting date is stored when none exists yet; unlike the price feed, no
            // PopulateProperties step runs beforehand.
            if (TaskLastRunFileDate == null)
            {
                TaskLastRunFileDate = new DateTime(2015, 10, 1);
            }

            //  Check File
            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            string localBulkFile = null;
            string bulkFileName = null;

            try
            {
                //  Step 1
                //  Pre-process the Category File
                //  Create a new bulk insert file. 
                statusResult = CreateBulkFile(out localBulkFile, out bulkFileName);

                //  Must complete or be completed only with errors
                if (statusResult == TaskStatusEnum.Completed || statusResult == TaskStatusEnum.CompletedWithErrors)
                {
                    // Category updates run only when the insert returns Completed;
                    // BulkInsertRecords returns only Completed or Failed, so Failed is the only
                    // other case, and it skips archiving.
                    if (BulkInsertRecords(localBulkFile) == TaskStatusEnum.Completed)
                    {
                        // Its result is not checked; a failure reaches the email and the final
                        // status only through AddError.
                        ProcessProductCategoryUpdates();
                    }
                    else
                    {
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }

                //  Archive local file
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    ArchiveFile();
                }

                //  Delete the bulk upload file if it was created.
                DeleteFile(bulkFileName);
            }
            catch (Exception exMain)
            {
                AddError("An error occured while ProcessFile. Error: " + exMain.Message);
                // An unexpected exception replaces any earlier status with CompletedWithErrors,
                // which still lets the file date advance below.
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                //  Ensure that we update the Archive / Cleanup Status AND the Overall Task Status

                // Report error if needed and set Task Status
                if (TaskErrors.Any())
                {
                    StringBuilder sbEmailBody = new StringBuilder();
                    string errorMessage;

                    sbEmailBody.Append("Errors while performing " + TaskName + "<br />");
                    sbEmailBody.Append("<ul>");

                    foreach (var error in this.TaskErrors)
                    {
                        sbEmailBody.Append("<li>" + error + "</li>");
                    }
                    sbEmailBody.Append("</ul>");

                    errorMessage = sbEmailBody.ToString();

                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, errorMessage.ToString());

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

                //  Set the Last Task Run file date
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                {
                    // Uses LastFileDate, where the price feed uses FeedFileDate; stored only when
                    // the run completed, with or without errors.
                    TaskLastRunFileDate = LastFileDate;
                }

                // Set Task Last Run Date
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// One repository call keyed on CurrentTaskRunDate does the whole update; an exception
        /// becomes an AddError entry and a Failed result that ProcessFeedFile does not read.
        /// </summary>
        private TaskStatusEnum ProcessProductCategoryUpdates()
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Synnex Product Category Updates");

            try
            {
                int recordCount;

                using (VendorFeedRepository vfr = new VendorFeedRepository())
                {
                    recordCount = vfr.PerformSynnexProductCategoryUpdates(CurrentTaskRunDate);
                }

                ReportStatus(0, recordCount.ToString() + " total records inserted");

                statusResult = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Synnex Category Updates: " + ex.Message);
                statusResult = TaskStatusEnum.Failed;
            }

            return statusResult;
        }

        /// <summary>
        /// Loads the pipe-delimited bulk file at the given full path; a null count from the
        /// repository prints as an empty string in the status message.
        /// </summary>
        private TaskStatusEnum BulkInsertRecords(string localFilePath)
        {
            TaskStatusEnum statusResult = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning Synnex Product record import");

            try
            {
                int? recordCount;

                using (VendorFeedRepository vfr = new VendorFeedRepository())
                {
                    recordCount = vfr.BulkInsertSynnexProductCategory(localFilePath);
                }

                ReportStatus(0, recordCount.ToString() + " total records inserted");

                statusResult = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing Bulk Synnex Product record import: " + ex.Message);
                statusResult = TaskStatusEnum.Failed;
            }

            return statusResult;
        }

        /// <summary>
        /// The five header names use the same pipe separator as the data rows CreateBulkFile
        /// writes, in the order the source columns are copied; returns false only when writing the
        /// header throws.
        /// </summary>
        private Boolean CreateExportFile(FileExport fileExport)
        {
            string HD = "|";

            try
            {
                StringBuilder sbHeader = new StringBuilder();

                //  Pipe Delimited
                sbHeader.Append("CatCode" + HD);
                sbHeader.Append("Level1Description" + HD);
                sbHeader.Append("Leve21Description" + HD);
                sbHeader.Append("Leve31Description" + HD);
                sbHeader.Append("UNSPCS" + HD);

                fileExport.CreateFile(sbHeader.ToString());
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to create Export File: " + ex.Message);
                return false;
            }

            return true;
        }

        private TaskStatusEnum CreateBulkFile(out string localFilePath, out string bulkFileName)
        {
            ReportStatus(0, "Beginning synnex Product Category Bulk File Creation");

            localFilePath = null;
            bulkFileName = null;

            try
            {
                // Unlike the price feed, the bulk file goes into LocalFileImportPath, the folder
                // of the feed file itself.
                FileExport feExport = new FileExport(TaskName, CurrentTaskRunDate, LocalFileImportPath, "Bulk_Synnex_Category", ".txt");
                localFilePath = feExport.ExportFilePathAndName;
                bulkFileName = Path.GetFileName(feExport.ExportFilePathAndName);

                if (CreateExportFile(feExport))
                {
                    //  Pipe Delimited
                    string PD = "|";
                    StringBuilder sbLine = new StringBuilder();

                    // FileImportPathAndName is the full path of the feed file, so no concatenation
                    // is needed here.
                    using (CsvFileReader csvReader = new CsvFileReader(FileImportPathAndName))
                    {
                        int lineCnt = 0;

                        CsvRow row = new CsvRow();

                        while (csvReader.ReadRow(row))
                        {
                            lineCnt++;

                            // The first row is the vendor's header and is skipped; the output
                            // header comes from CreateExportFile.
                            if (lineCnt != 1)
                            {
                                // Fields are copied in source order with a pipe after each one
                                // except the field at index 4, so a five-field row "A,B,C,D,E"
                                // becomes "A|B|C|D|E"; with a sixth field, F would follow E with
                                // no separator between them.
                                int HeaderCnt = 0;
                                foreach (string header in row)
                                {
                                    if (HeaderCnt != 4)
                                    {
                                        sbLine.Append(header + PD);
                                    }
                                    else
                                    {
                                        sbLine.Append(header);
                                    }
                                    HeaderCnt++;
                                }

                                feExport.WriteRowToFile(sbLine.ToString(), lineCnt.ToString());
                                sbLine.Clear();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is recorded but not returned, so ProcessFeedFile still attempts the
                // bulk insert with the path set above, or with null if FileExport itself threw.
                AddError("Error creating Synnex Bulk File: " + ex.Message);
            }

            //  Need to return complete to process file, otherwise it just gets archived
            return TaskStatusEnum.Completed;
        }
        #endregion
    }
}
