/*
 * Reads downloaded ChannelAdvisor report files and applies each record through the order or
 * product service, with the handler chosen by the task name. DoWork drives the run through the
 * base class's ImportFilesReadyToProcess and ProcessFiles. ProcessFile is the per-file override
 * that switches on TaskName. Every problem is recorded with AddError instead of being thrown, and
 * DoWork's finally block turns the collected TaskErrors into an HTML error email and the final
 * task status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SyteFen.BLL;
using Calvino.IntegrationLibrary.ChannelAdvisor;
using Calvino.OrderLibrary;
using Calvino.ProductLibrary;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using System.IO;

namespace SyteFen
{
    public class ChannelAdvisorReportDownload : BaseFileTransferWorker
    {
        #region Constructor

        public ChannelAdvisorReportDownload()
            : base()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The finally block runs on success and after a caught exception alike, so the error
        /// email, status and run dates are always settled here.
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            // Captured once per run, this timestamp is passed to every transaction update and
            // saved as TaskLastRunDate at the end.
            CurrentTaskRunDate = DateTime.Now;

            try
            {
                if (ImportFilesReadyToProcess())
                {
                    ProcessFiles();
                }
            }

            catch (System.Exception ex)
            {
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }

            finally
            {
                // TaskErrors holds messages from both the per-file handlers and the catch above,
                // so one email covers the whole run.
                if (TaskErrors.Any())
                {
                    StringBuilder errorContent = new StringBuilder();
                    errorContent.Append("Errors while performing " + TaskName + "<br />");
                    errorContent.Append("<ul>");

                    foreach (string error in TaskErrors)
                        errorContent.Append("<li>" + error + "</li>");

                    errorContent.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, errorContent.ToString());

                    // Only an Unkown status is overwritten, so a Cancelled status set inside a
                    // handler is kept.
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

                // Update the LastFileDate
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    // Because only Failed is excluded, completed, errored and cancelled runs all
                    // advance the stored file date.
                    TaskLastRunFileDate = LastFileDate;
                }

                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        /// <summary>
        /// A TaskName matching neither case does no work and returns None.
        /// </summary>
        public override FileTranferResultEnum ProcessFile()
        {
            FileTranferResultEnum result = FileTranferResultEnum.None;
            ReportStatus(0, "Processing " + CurrentFileToProcess);

            switch (this.TaskName)
            {
                case "WalmartTransactionUpdates":
                    result = this.ProcessWalmartTransactionFile();

                    break;
                case "WalmartProductTypeUpdates":
                    result = this.ProcessWalmartProductTypeUpdateFile();

                    break;
            }

            return result;
        }

        /// <summary>
        /// Parses the CSV and applies each data row as a Walmart transaction change. It returns
        /// Error if any row or the file as a whole produced an error, and Success otherwise,
        /// including after a cancellation with no errors.
        /// </summary>
        private FileTranferResultEnum ProcessWalmartTransactionFile()
        {
            ChannelAdvisorOrderService orderSvc = new ChannelAdvisorOrderService(General.ProcessorUserId);
            FileTranferResultEnum processFileResult = FileTranferResultEnum.None;

            bool isError = false;
            try
            {
                // Create a file reader
                using (CsvFileReader reader = new CsvFileReader(CurrentFileToProcess))
                {
                    // Read first row (header info) 
                    CsvRow row = new CsvRow();

                    // i counts every row read, including the header. A file with one header and
                    // 250 data rows therefore reports 251 total records.
                    int i = 0;

                    while (reader.ReadRow(row))
                    {
                        i++;
                        // Cancellation is checked before any work on the row, so the count in the
                        // message already includes the current row, which is not processed.
                        if (Worker.CancellationPending)
                        {
                            this.ReportStatus(0, "Task cancelled.  Only " + i.ToString() + "updates were processed");
                            this.TaskStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        // Progress is reported every 100 rows, with the header included in the
                        // count.
                        if (i % 100 == 0)
                        {
                            this.ReportStatus(0, i.ToString() + " records processed");
                        }
                        // The first row is the header: it is counted but never processed.
                        if (i == 1)
                        {
                            continue;
                        }

                        ChannelAdvisorWalmartTransaction cawt = new ChannelAdvisorWalmartTransaction(row);
                        if (cawt.Initialized)
                        {
                            List<string> errors = new List<string>();
                            // The service returns its problems through the errors list. Each one
                            // marks the file as errored, but processing continues with the next
                            // row.
                            orderSvc.ProcessWalmartTransactionChanges(cawt, this.CurrentTaskRunDate, ref errors);
                            foreach (string error in errors)
                            {
                                AddError(error);
                                isError = true;
                            }
                        }
                        else
                        {
                            // Columns 0 and 1 are expected to hold the Walmart order number and
                            // order line number used in the message.
                            this.AddError("WalmartTransaction failed to Initialize for WalmartOrderNo " + row[0] + " and WalmartOrderLineNo " + row[1]);
                            isError = true;
                        }
                    }
                    this.ReportStatus(0, i.ToString() + " total records processed");
                }
            }
            catch (System.Exception ex)
            {
                // An exception here stops the remaining rows of this file. Updates already applied
                // stay in place.
                AddError("An error occured while trying to process file " + CurrentFileToProcess + ". Error: " + ex.Message);
                isError = true;
            }
            finally
            {
                orderSvc = null;
                // Set in finally, so the result reflects errors raised both by rows and by the
                // exception path.
                processFileResult = isError ? FileTranferResultEnum.Error : FileTranferResultEnum.Success;
            }

            return processFileResult;

        }

        /// <summary>
        /// Applies Walmart product type updates from a tab-separated file, using fields 1, 3, 4, 6
        /// and 7 of each line. It needs the SalesChannelId and MarketplaceId task parameters, and
        /// without them the file is not read.
        /// </summary>
        private FileTranferResultEnum ProcessWalmartProductTypeUpdateFile()
        {
            FileTranferResultEnum processFileResult = FileTranferResultEnum.None;

            int? salesChannelId = null;
            int? marketplaceId = null;
            try
            {
                // If either conversion throws, the id still holds null, which makes the check
                // below skip the file and leaves the result as Error.
                salesChannelId = Convert.ToInt32(StringUtil.GetDictionaryValueByKey(TaskParams, "SalesChannelId"));
                marketplaceId = Convert.ToInt32(StringUtil.GetDictionaryValueByKey(TaskParams, "MarketplaceId"));
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to find the SalesChannelId and MarketplaceId Task parameters.  Error: " + ex.Message);
                processFileResult = FileTranferResultEnum.Error;
            }

            if (salesChannelId != null && marketplaceId != null)
            {
                // The marketplace and sales channel ids are fixed for the whole file, so every
                // line is applied to the same channel.
                ChannelAdvisorProductService productSvc = new ChannelAdvisorProductService(General.ProcessorUserId, (int)marketplaceId, (int)salesChannelId);
                bool isError = false;

                try
                {
                    // ReadAllLines loads the whole file at once, while the projection runs lazily
                    // during the loop. A line with fewer than eight tab fields throws there, which
                    // ends processing of the file through the catch below.
                    var allUpdates = File.ReadAllLines(CurrentFileToProcess)
                                             .Select(line => new { record = line, fields = line.Split('\t') })
                                             .Select(a => new ChannelAdvisorWalmartProductTypeUpdate()
                                             {
                                                 ProductListingIdString = a.fields[1],
                                                 ItemTitle = a.fields[3],
                                                 SuggestedProductType = a.fields[4],
                                                 PreferredProductType = a.fields[6],
                                                 PreferredProductTypeId = a.fields[7]
                                             });
                    int i = 0;
                    foreach (ChannelAdvisorWalmartProductTypeUpdate updateData in allUpdates)
                    {
                        i++;
                        if (Worker.CancellationPending)
                        {
                            this.ReportStatus(0, "Task cancelled.  Only " + i.ToString() + "updates were processed");
                            this.TaskStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        // Progress is reported every 5 lines, with the header line included in the
                        // count.
                        if (i % 5 == 0)
                        {
                            this.ReportStatus(0, i.ToString() + " records processed");
                        }
                        // The first line is treated as a header and skipped after being counted.
                        if (i == 1)
                        {
                            continue;
                        }

                        List<string> errors = new List<string>();
                        // Errors returned by the service flag the file as errored without stopping
                        // the remaining lines.
                        productSvc.ProcessWalmartProductTypeUpdates(updateData, ref errors);
                        foreach (string error in errors)
                        {
                            AddError(error);
                            isError = true;
                        }
                    }
                    this.ReportStatus(0, i.ToString() + " total records processed");
                }
                catch (System.Exception ex)
                {
                    AddError("An error occured while trying to process file " + CurrentFileToProcess + ". Error: " + ex.Message);
                    isError = true;
                }
                finally
                {
                    productSvc = null;
                    // The result is set in finally, so it covers both errors returned by the
                    // service and errors from thrown exceptions.
                    processFileResult = isError ? FileTranferResultEnum.Error : FileTranferResultEnum.Success;
                }
            }
            // This returns Error when the parameters could not be read. Otherwise it returns the
            // Error or Success value set in the finally block.
            return processFileResult;
        }
        #endregion
    }
}
