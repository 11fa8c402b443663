/*
 * Turns PayPal settlement report files into database updates and records the outcome of each run.
 * DoWork stamps the run time, asks the base worker for ready files and processes them, then sets
 * the task status and emails any collected errors. For each file, the "SB" detail rows are copied
 * into a bulk-import CSV, that CSV is bulk-inserted through IntegrationRepository, and the pending
 * transaction updates are then read back and applied one at a time through PayPalOrderService. The
 * fields CurrentTaskRunDate and fileExport carry the run timestamp and the current bulk file
 * between these steps, so the private helpers only work when called inside that sequence.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using Calvino.OrderLibrary;
using VaultDbModel;
using VaultDataLayer.Repositories;
using System.Linq;

#endregion

namespace SyteFen
{
    /// <summary>
    /// Imports PayPal settlement report files and applies the transaction updates
    /// </summary>
    public class PayPalTransactionUpdates : BaseFileTransferWorker
    {
        /// <summary>
        /// Captured once at the start of DoWork and reused as the timestamp for every update call,
        /// for the error file name and for TaskLastRunDate, so all of one run's work shares a
        /// single time.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Bulk-import file for the file being processed. ProcessFile creates it and nulls it in
        /// its finally block, so CreateBulkImportFile and BulkInsertRecords must only run inside
        /// ProcessFile.
        /// </summary>
        private FileExport fileExport;

        public PayPalTransactionUpdates() : base()
        {
            // Sets the base worker's IsSftp flag at construction, before DoWork runs.
            IsSftp = true;
        }
       
        #region Methods

        /// <summary>
        /// Perform specific tasks
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            // Taken before any file work, so the recorded run date is the start of the run rather
            // than its end.
            CurrentTaskRunDate = DateTime.Now;

            try
            {
                if (ImportFilesReadyToProcess())
                {
                    ProcessFiles();
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {

                // Errors from every stage are collected through AddError, so one email here covers
                // the whole run, with each message as an HTML list item.
                if (TaskErrors.Any())
                {
                    var body = new StringBuilder();
                    body.Append("Errors while performing " + TaskName + "<br />");
                    body.Append("<ul>");

                    foreach (var error in TaskErrors)
                    {
                        body.Append("<li>" + error + "</li>");

                    }

                    body.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, body.ToString());

                    // Status is only set here if nothing set it earlier, so a Cancelled status
                    // from a processing loop survives the run.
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

                // The last file date moves forward only on Completed or CompletedWithErrors, so a
                // cancelled or failed run leaves it unchanged.
                if ((TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors) && LastFileDate.HasValue)
                {
                    TaskLastRunFileDate = LastFileDate;
                }

                // Written on every exit path, including after an exception, because it sits in the
                // finally block.
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        /// <summary>
        /// Process files to be imported from data files
        /// </summary>
        /// <returns>FileTranferResultEnum: Success, Error, None</returns>
        public override FileTranferResultEnum ProcessFile()
        {
            ReportStatus(0, "Processing " + CurrentFileToProcess);

            FileTranferResultEnum processFileResults = FileTranferResultEnum.None;

            // The bulk file is named after the text before the first dot, so "report.a.csv" gives
            // "BULK_report" and "STL-01.csv" gives "BULK_STL-01".
            var fileDataArray = CurrentFileNameToProcess.Split('.');

            fileExport = new FileExport(TaskName, DateTime.Now, StringUtil.GetDictionaryValueByKey(TaskParams, "LocalFilePath"), "BULK_" + fileDataArray[0], ".csv");

            bool errorFound = false;

            try
            {
                //check for file correctness
                if (CreateBulkImportFile())
                {
                    // Transaction updates are applied only after the whole file has been inserted,
                    // because ProcessPayPalTransactions reads its work back from the repository.
                    if (BulkInsertRecords() == TaskStatusEnum.Completed)
                    {
                        // The status returned by this call is not checked, so per-record failures
                        // show up only through AddError and the file still counts as Success.
                        ProcessPayPalTransactions();
                    }
                    else
                    {
                        errorFound = true;
                    }

                    // The bulk file is deleted only on this branch. If CreateBulkImportFile
                    // returns false, this step is skipped.
                    DeleteFile(fileExport.ExportFileNameAndExtension);
                }
                else
                {
                    errorFound = true;
                }
            }

            catch (Exception ex)
            {
                AddError("An error occured while trying to process file " + CurrentFileToProcess + ". Error: " + ex.Message);

                errorFound = true;
            }
            finally
            {

                // Evaluated in finally, so an exception thrown after errorFound was set still
                // produces Error rather than Success.
                processFileResults = errorFound ? FileTranferResultEnum.Error : FileTranferResultEnum.Success;

                fileExport = null;
            }

            return processFileResults;
        }

        private TaskStatusEnum ProcessPayPalTransactions()
        {
            ReportStatus(0, "Processing PayPal Transactions");

            // Stays Unkown unless the loop is cancelled or the outer catch runs. This method never
            // sets Completed.
            var status = TaskStatusEnum.Unkown;

            var payPalTransactions = new List<spGetPayPalTransactionUpdates_Result>();

            var payPalOrderService = new PayPalOrderService(General.ProcessorUserId);

            var sbRecordsWithError = new StringBuilder();

            string delimiter = ",";

            try
            {
                using (var repository = new IntegrationRepository())
                {
                    payPalTransactions = repository.GetPayPalTransactionUpdates();
                }

                ReportStatus(0, "Processing " + payPalTransactions.Count + " Transactions");

                int recordsProcessed = 0;

                foreach (var payPalTransaction in payPalTransactions)
                {
                    recordsProcessed++;

                    // Checked before each record, so cancelling stops the loop between records and
                    // never partway through one.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + recordsProcessed + " updates were processed");
                        TaskStatus = TaskStatusEnum.Cancelled;

                        status = TaskStatusEnum.Cancelled;

                        break;
                    }

                    // Progress is reported on every fifth record, for example after records 5, 10
                    // and 15.
                    if (recordsProcessed % 5 == 0)
                    {
                        ReportStatus(0, recordsProcessed + " records processed");
                    }

                    // The try sits inside the loop, so an exception on one transaction is logged
                    // and the loop carries on with the next one.
                    try
                    {
                        List<string> errorList = null;

                        payPalOrderService.ProcessPayPalTransactionUpdates(payPalTransaction, CurrentTaskRunDate, General.ProcessorUserId, out errorList);

                        // Each failed transaction adds one CSV row of nine transaction fields. Its
                        // error messages are joined with newlines into the last column, so a
                        // record with several errors spreads that column over several lines.
                        if (errorList.Any())
                        {
                            //log errors to file

                            if (sbRecordsWithError.Length > 0)
                            {
                                sbRecordsWithError.Append(Environment.NewLine);
                            }

                            sbRecordsWithError.Append(payPalTransaction.TransactionId + delimiter);
                            sbRecordsWithError.Append(payPalTransaction.InvoiceId + delimiter);
                            sbRecordsWithError.Append(payPalTransaction.TransactionCompletionDate + delimiter);
                            sbRecordsWithError.Append(payPalTransaction.TransactionEventcode + delimiter);
                            // Description is the only field passed through ToStringForCsvFile. The
                            // other fields are appended as they are.
                            sbRecordsWithError.Append(payPalTransaction.Description.ToStringForCsvFile() + delimiter);
                            sbRecordsWithError.Append(payPalTransaction.TransactionCreditDebit + delimiter);
                            sbRecordsWithError.Append(payPalTransaction.GrossTransactionAmount + delimiter);
                            sbRecordsWithError.Append(payPalTransaction.FeeCreditDebit + delimiter);
                            sbRecordsWithError.Append(payPalTransaction.FormattedFeeAmount + delimiter);
                            sbRecordsWithError.Append(String.Join(Environment.NewLine, errorList.ToArray()));

                            AddError("Errors for TransactionId " + payPalTransaction.TransactionId + ": " + Environment.NewLine + String.Join(Environment.NewLine, errorList.ToArray()));
                        }
                    }
                    catch (Exception ex)
                    {
                        var errorDetail = ex.GetBaseException().ToString();

                        AddError("An error occured while process TransactionId " + payPalTransaction.TransactionId + ": " + ex.Message + ". BaseException: " + errorDetail);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("Error Processing PayPal Transaction record import: " + ex.Message);

                status = TaskStatusEnum.Failed;
            }
            finally
            {
                payPalOrderService = null;
                payPalTransactions = null;

                // The error file is written in finally, so the rows collected before a
                // cancellation or an outer exception are still saved.
                if (sbRecordsWithError.Length > 0)
                {
                    // Named "Errors_" plus the full source file name, in the folder given by the
                    // ErrorFilePath task parameter.
                    var errorFile = new FileExport(TaskName, CurrentTaskRunDate, StringUtil.GetDictionaryValueByKey(TaskParams, "ErrorFilePath"), "Errors_" + CurrentFileNameToProcess, ".csv");

                    var headerLine = new StringBuilder();
                    headerLine.Append("TransactionId,InvoiceId,TransactionCompletionDate,TransactionEventCode,Description,TransactionCreditDebit,GrossTransactionAmount,FeeCreditDebit,FormattedFeeAmount,Errors");

                    errorFile.CreateFile(headerLine.ToString());
                    errorFile.WriteRowToFile(sbRecordsWithError.ToString(), "1");

                    headerLine = null;
                    sbRecordsWithError = null;
                }
            }

            return status;
        }

        private TaskStatusEnum BulkInsertRecords()
        {
            TaskStatusEnum status = TaskStatusEnum.Unkown;

            ReportStatus(0, "Beginning PayPal Transaction record import");

            try
            {
                int recordCount;

                using (var repository = new IntegrationRepository())
                {
                    // The repository loads the CSV from its path, so the file must be complete and
                    // on disk before this call.
                    recordCount = repository.BulkInsertPayPalSettlementTransactions(fileExport.ExportFilePathAndName);
                }

                ReportStatus(0, recordCount + " total records inserted");

                status = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                AddError("Error performing PayPal Transaction record import: " + ex.Message);

                status = TaskStatusEnum.Failed;
            }

            return status;
        }

        private bool CreateBulkImportFile()
        {
            ReportStatus(0, "Creating PayPal Transaction Bulk Import");

            StringBuilder sb = null;

            var errorFound = false;

            string delimiter = ",";

            try
            {
                sb = new StringBuilder();

                //Create Header record
                sb.Append("TransactionId" + delimiter);
                sb.Append("InvoiceId" + delimiter);
                sb.Append("PayPalReferenceId" + delimiter);
                sb.Append("PayPalReferenceIdType" + delimiter);
                sb.Append("TransactionEventCode" + delimiter);
                sb.Append("TransactionInitiationDate" + delimiter);
                sb.Append("TransactionCompletionDate" + delimiter);
                sb.Append("TransactionTransactionCreditDebit" + delimiter);
                sb.Append("GrossTransactionAmount" + delimiter);
                sb.Append("GrossTransactionCurrency" + delimiter);
                sb.Append("FeeCreditDebit" + delimiter);
                sb.Append("FeeAmount" + delimiter);
                sb.Append("FeeCurrency" + delimiter);
                sb.Append("CustomField");

                fileExport.CreateFile(sb.ToString());

                using (var csvFile = new CsvFileReader(CurrentFileToProcess))
                {
                    CsvRow row = new CsvRow();
                    int recordCount = 0;

                    while (csvFile.ReadRow(row) == true)
                    {
                        ++recordCount;

                        // Only rows whose first column is "SB" are copied. Other rows are skipped
                        // but still counted in recordCount, so the reported total includes them.
                        if (row[0] == "SB")
                        {
                            sb = new StringBuilder();

                            sb.Append(row[1] + delimiter);
                            sb.Append(row[2] + delimiter);
                            sb.Append(row[3] + delimiter);
                            sb.Append(row[4] + delimiter);
                            sb.Append(row[5] + delimiter);

                            // Parsing the date and writing it back out with DateTime.ToString()
                            // gives both date columns the current culture's format. A value that
                            // cannot be parsed throws, and the catch below turns that into a false
                            // result.
                            DateTime dt = Convert.ToDateTime(row[6]);

                            //sanitize date
                            sb.Append(dt.ToString() + delimiter);

                            dt = Convert.ToDateTime(row[7]);

                            //sanitize date
                            sb.Append(dt.ToString() + delimiter);

                            sb.Append(row[8] + delimiter);
                            sb.Append(row[9] + delimiter);
                            sb.Append(row[10] + delimiter);
                            sb.Append(row[11] + delimiter);
                            sb.Append(row[12] + delimiter);
                            sb.Append(row[13] + delimiter);
                            sb.Append(row[14]);

                            //write detail records
                            if (!fileExport.WriteRowToFile(sb.ToString(), row[1]))
                            {
                                AddError("An issue occured while writing PayPal Transaction Update Bulk Import record to file for TransactionId " + row[1]);

                                return false;
                            }
                        }

                    }

                    ReportStatus(0, recordCount + " total records processed");
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while attempting to Create Bulk Import File for " + CurrentFileNameToProcess + ": " + ex.Message);

                errorFound = true;
            }

            // True only when no exception was caught. The write-failure path has already returned
            // false before this line.
            return !errorFound;
        }

        private void ProcessPayPalPayments(List<EbayTransaction> ebayTransactions)
        {
            // Takes each transaction by its eBay and PayPal ids and passes them to
            // PayPalOrderService.ProcessPayPalTransaction, logging any errors that come back.
            ReportStatus(0, "Processing " + ebayTransactions.Count + " PayPal Payments");

            var payPalOrderService = new PayPalOrderService(General.ProcessorUserId);

            try
            {
                int recordsProcessed = 0;

                foreach (var ebayTransaction in ebayTransactions)
                {
                    recordsProcessed++;

                    // Cancelling sets TaskStatus directly, which DoWork then keeps because the
                    // status is no longer Unkown.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + recordsProcessed + "updates were processed");
                        TaskStatus = TaskStatusEnum.Cancelled;

                        break;
                    }

                    // This loop reports progress every ten records, unlike the update loop, which
                    // reports every five.
                    if (recordsProcessed % 10 == 0)
                    {
                        ReportStatus(0, recordsProcessed + " records processed");
                    }

                    List<string> errorList = null;

                    payPalOrderService.ProcessPayPalTransaction(ebayTransaction.EbayTransactionId, ebayTransaction.TransactionId, out errorList);

                    if (errorList.Any())
                    {
                        AddError("EbayTransactionId " + ebayTransaction.EbayTransactionId + " Errors:" + Environment.NewLine + String.Join(Environment.NewLine, errorList.ToArray()));
                    }
                }
            }
            catch (Exception)
            {
            }

            payPalOrderService = null;
        }

        #endregion
    }
}
