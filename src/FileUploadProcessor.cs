using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using VaultDbModel;
using VaultDataLayer.Repositories;
using Calvino.EnterpriseLibrary;
using System.Data.SqlClient;
using SyteFen.BLL;

namespace SyteFen
{
    /// <summary>
    /// Worker derived from BLL.BaseWorker. The inherited members it uses (LastRunDate, TaskErrors,
    /// TaskStatus, TaskName, ReportStatus, AddError) carry the run-level status and task errors.
    /// The two fields below hold per-run state that exists only between the start and end of
    /// DoWork.
    /// </summary>
    class FileUploadProcessor : BLL.BaseWorker
    {
        /// <summary>
        /// Errors collected during one DoWork run for all uploads, each tagged with its
        /// FileUploadId. It is null before the first run and after each run, so AddFileUploadError,
        /// the handlers' error totals, SendEmail and UpdateStatusAndErrorCount can work only while
        /// DoWork is executing.
        /// </summary>
        List<FileUploadError> UploadErrors;
        /// <summary>
        /// Uploads queued for this run, filled by GetFileUploadsToProcess and cleared at the end of
        /// DoWork. DoWork iterates it only when that call returned Completed, which guarantees a
        /// non-null, non-empty list.
        /// </summary>
        List<spGetFileUploadsToProcess_Result> FileUploadToProcess;

        /// <summary>
        /// Processes the whole queue in one pass. It fetches the queue, then for each upload marks
        /// it In Process, runs its handler, records the final status text and sends a notification.
        /// At the end it persists all collected errors and settles the run-level TaskStatus.
        /// </summary>
        public override void DoWork()
        {
            // Resets run state before anything can add errors. UploadErrors must be a fresh list
            // here because AddFileUploadError appends to it without a null check.
            LastRunDate = DateTime.Now;
            TaskErrors.Clear();
            UploadErrors = new List<FileUploadError>();
            // Called before the try, so a repository exception here leaves DoWork before either
            // the catch or the finally block runs, and no error rows are written. A Failed result
            // only means the queue was null or empty, not that the call failed.
            TaskStatusEnum tStatus = GetFileUploadsToProcess();
            DateTime taskRunDate = DateTime.Now;
            ReportStatus(0, "Retrieving File Uploads that are scheduled for processing at " + taskRunDate);
            try
            {
                ReportStatus(0, "Sucessfully Retrieved Files. Beginning to process at " + System.DateTime.Now);
                // Failed from GetFileUploadsToProcess is treated as nothing to do, so the else
                // branch only reports that there are no files.
                if (tStatus == TaskStatusEnum.Completed)
                {
                    foreach (var fileUpload in FileUploadToProcess)
                    {
                        #region Process File Upload
                        ReportStatus(0, DateTime.Now.ToString() + ": Performing File Upload: " + fileUpload.FileUploadId + " for file type " + fileUpload.TypeCode);
                        // Marks the upload In Process before its handler runs. The status write
                        // swallows its own exceptions and its return value is ignored, so a failed
                        // status write does not stop processing.
                        UpdateStatusAndErrorCount(fileUpload.FileUploadId, "In Process");
                        // Stays Unkown only in the default branch, so the email for an
                        // unrecognised type code reports that value.
                        TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
                        switch (fileUpload.TypeCode)
                        {
                            // The two carrier invoice branches turn their handler result into a
                            // Completed or Failed status text themselves, and also set the
                            // run-level TaskStatus.
                            case "UPSInvoice":
                                {
                                    TaskStatusEnum result = TaskStatusEnum.Unkown;
                                    result = DoUps(fileUpload.FileUploadId);
                                    if (result == TaskStatusEnum.Completed || result == TaskStatusEnum.CompletedWithErrors)
                                    {
                                        TaskStatus = TaskStatusEnum.Completed;
                                        UpdateStatusAndErrorCount(fileUpload.FileUploadId, "Completed");
                                    }
                                    else
                                    {
                                        // A failed handler marks this upload Failed, while the
                                        // run-level status is set to CompletedWithErrors rather
                                        // than Failed.
                                        UpdateStatusAndErrorCount(fileUpload.FileUploadId, "Failed");
                                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                                    }
                                    // taskStatus keeps the handler's own result for the email,
                                    // separately from the status text written above.
                                    taskStatus = result;
                                    break;
                                }
                            // Same mapping as the branch above, applied to DoFedEx.
                            case "FedExInvoice":
                                {
                                    TaskStatusEnum result = TaskStatusEnum.Unkown;
                                    result = DoFedEx(fileUpload.FileUploadId);
                                    if (result == TaskStatusEnum.Completed || result == TaskStatusEnum.CompletedWithErrors)
                                    {
                                        TaskStatus = TaskStatusEnum.Completed;
                                        UpdateStatusAndErrorCount(fileUpload.FileUploadId, "Completed");
                                    }
                                    else
                                    {
                                        UpdateStatusAndErrorCount(fileUpload.FileUploadId, "Failed");
                                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                                    }
                                    taskStatus = result;
                                    break;
                                }
                            // The remaining handlers return an enum value whose name is written as
                            // the status text; for example, Failed is stored as the string Failed.
                            // Without useLocalErrorCount the call passes an error count of zero.
                            case "WalmartPaymentReport":
                                {
                                    taskStatus = DoWalmartPayment(fileUpload.FileUploadId);
                                    UpdateStatusAndErrorCount(fileUpload.FileUploadId, taskStatus.ToString());
                                    break;
                                }
                            // Two type codes share one settlement handler.
                            case "SettlementAz":
                            case "SettlementAzStandard":
                                {
                                    taskStatus = DoAmazonSettlement(fileUpload.FileUploadId);
                                    UpdateStatusAndErrorCount(fileUpload.FileUploadId, taskStatus.ToString());
                                    break;
                                }
                            case "CreditApprovalDLL":
                                {
                                    // Credit-line handlers receive the upload date, which they use
                                    // as create, modify and audit event dates instead of the
                                    // current time. Their status write passes the count of
                                    // in-memory errors for this upload.
                                    taskStatus = DoCreditLineApprovalForDLL(fileUpload.FileUploadId, fileUpload.UploadDate);
                                    UpdateStatusAndErrorCount(fileUpload.FileUploadId, taskStatus.ToString(), useLocalErrorCount: true);
                                    break;
                                }
                            case "CreditApprovalGE":
                                {
                                    taskStatus = DoCreditLineApprovalForGE(fileUpload.FileUploadId, fileUpload.UploadDate);
                                    UpdateStatusAndErrorCount(fileUpload.FileUploadId, taskStatus.ToString(), useLocalErrorCount: true);
                                    break;
                                }
                            case "VendorInvoice":
                                {
                                    taskStatus = DoVendorInvoice(fileUpload.FileUploadId, fileUpload.UploadDate);
                                    // The vendor-invoice branch uses UpdateStatus, which writes
                                    // only the status text and no error count.
                                    UpdateStatus(fileUpload.FileUploadId, taskStatus.ToString());
                                    break;
                                }
                            default:
                                {
                                    // An unrecognised type code gets one error row, one task error
                                    // and a Failed status; no handler runs.
                                    AddFileUploadError("File Upload Processor: No definition for the File Upload Type Id: " + fileUpload.FileUploadId, fileUpload.FileUploadId);
                                    AddError("File Upload Processor: No definition for the File Upload Type Id: " + fileUpload.FileUploadId);
                                    UpdateStatusAndErrorCount(fileUpload.FileUploadId, "Failed");
                                    break;
                                }
                        }
                        // Sent for every upload, whatever its outcome; the result is ignored, and
                        // SendEmail catches its own failures. It runs after the handler and the
                        // status write, so the counters it reads from the upload record reflect
                        // this run.
                        SendEmail(fileUpload.FileUploadId, fileUpload.TypeCode, taskStatus);
                        #endregion
                    }
                }
                else
                {
                    ReportStatus(0, "File Upload Processor: No Files to process");
                }
                ReportStatus(0, "Processing of bulk file completed at " + System.DateTime.Now + ".");
            }
            catch (Exception ex)
            {
                // Reached when an exception escapes the per-upload loop, for example from code a
                // handler runs outside its own try blocks, such as the vendor list load in
                // DoVendorInvoice or the totals write in a handler's finally block. The loop stops
                // there, so uploads not yet reached stay unprocessed in this run, and the run is
                // marked Failed.
                TaskStatus = TaskStatusEnum.Failed;
                AddError("Could not retrive the File Uploads to process");
                ReportStatus(0, "File Upload Processor: Unable to retreive data. Exception: " + ex.ToString());
            }
            finally
            {
                // Runs even after a failure, so errors gathered before the exception are still
                // saved. All errors are written in one bulk insert here rather than per upload,
                // which is why SendEmail reads the in-memory list to show this run's errors.
                if (UploadErrors.Any())
                {
                    #region Bulk Insert Upload Errors
                    using (FileUploadRepository dal = new FileUploadRepository())
                    {
                        dal.BulkInsertFileUploadErrors(UploadErrors);
                    }
                    #endregion

                    // Only an unset run status is changed: any collected errors make it
                    // CompletedWithErrors, and none make it Completed. A status already set by a
                    // branch or by the catch is kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                    TaskStatus = TaskStatusEnum.Completed;
            }
            // Drops the per-run lists so rows from this run cannot carry into the next one. After
            // this, AddFileUploadError and the error counts fail on the null UploadErrors until
            // DoWork runs again.
            FileUploadToProcess = null;
            UploadErrors = null;

        }

        /// <summary>
        /// Reconciles the staged approval rows of one upload against stored credit line approval
        /// records for the DLL line, in this order: flag duplicate groups, flag rows without a PO,
        /// insert or update each remaining row, then populate order ids, warn about approvals
        /// without an order and update dropped dates. Returns Failed only if an exception escapes
        /// these passes; otherwise it returns Completed, even when rows were flagged.
        /// </summary>
        TaskStatusEnum DoCreditLineApprovalForDLL(int fileUploadId, DateTime fileUploadDate)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            // Counters written onto the upload record in the finally block. errorCount counts
            // every flagged row, failed row and unmatched-order warning, and it is added to the
            // record's existing TotalErrors rather than replacing it.
            int updatedCount = 0;
            int insertedCount = 0;
            int errorCount = 0;
            string message = null;

            ReportStatus(0, "Processing Credit Line Approval for DLL File Upload: " + fileUploadId.ToString());
            try
            {
                List<FileUploadCreditApprovalDll> dllRecords = new List<FileUploadCreditApprovalDll>();
                
                #region Get File Upload Items to be processed

                using (FileUploadRepository dalFileUpload = new FileUploadRepository())
                {
                    // Rows are processed in the order the repository returns them, and the row
                    // counter used in error text follows that order.
                    dllRecords = dalFileUpload.GetFileUploadCreditApprovalsForDll(fileUploadId).ToList();
                }

                ReportStatus(0, "Processing " + dllRecords.Count().ToString() + " Dll Credit Approval Records");
                #endregion

                #region Remove or Update Dupes
                // Ids of rows that the duplicate and null-PO passes have already handled; the
                // processing pass skips every row in this list. An id can be added twice when a
                // row is both a duplicate and missing its PO, which does not matter for the
                // Contains check.
                List<int> recordsAlreadyOutput = new List<int>();
                // Counts every row visited in the processing pass, skipped or not. It drives the
                // progress message every 500 rows and the row number in per-row error text.
                var cnt = 0;
                CreditLineApproval exists = null;
                ReportStatus(0, "Checking for Dupes");
                // Groups rows by vendor, PO and requested amount, and keeps only groups with two
                // or more rows, so a single row is never treated as a duplicate. Grouping compares
                // raw values, so vendor names that differ only in case fall into different groups.
                foreach (var c in dllRecords.GroupBy(s => new { s.VendorName, s.Po, s.AmountRequested })
                       .Select(g => new { g.Key.VendorName, g.Key.Po, g.Key.AmountRequested, ItemCount = g.ToList().Count, Items = g.ToList() })
                       .Where(g => g.ItemCount > 1)
                       .ToList())
                {
                    // Reset for each group so that text from the previous group cannot appear in
                    // this group's errors.
                    message = null;
                    // Each count tallies one status code case-insensitively: approvedCount tallies
                    // d, pendingCount p, declinedCount a and cancelledCount c. The branch rules
                    // below are stated in these codes. A null Status throws and ends the method
                    // through its outer catch.
                    var approvedCount = c.Items.Where(i => i.Status.ToLower() == "d").Count();
                    var pendingCount = c.Items.Where(i => i.Status.ToLower() == "p").Count();
                    var declinedCount = c.Items.Where(i => i.Status.ToLower() == "a").Count();
                    var cancelledCount = c.Items.Where(i => i.Status.ToLower() == "c").Count();

                    exists = null;
                    using (FinanceRepository dalFinance = new FinanceRepository())
                    {
                        // Looks up a stored record for the group (credit line, vendor, PO, no
                        // reference id, amount as decimal) only to word the error message. It does
                        // not decide whether rows are skipped.
                        exists = dalFinance
                            .GetCreditLineApprovalRecord("DLL"
                                , c.VendorName
                                , c.Po
                                , null
                                , c.AmountRequested.HasValue ? Convert.ToDecimal(c.AmountRequested) : (Nullable<decimal>)null);
                    }

                    // Takes this branch when all rows share one raw status string. Because
                    // Distinct compares case but the counts above ignore it, statuses D and d take
                    // the mixed branch: there approvedCount is 2, so 2 - 2 - 0 = 0, and both rows
                    // get errors.
                    if (c.Items.Select(i => i.Status).Distinct().Count() == 1)
                    {
                        message = "Error: Duplicate Record - ";
                        if (exists != null)
                        {
                            message = message + "This PO already exists in Vault with a status of " + exists.ApprovalStatus + ".  NO UPDATES were processed due to the duplicate PO records on this file.";
                        }
                        else
                        {
                            message = message + "PO was NOT added to Vault due to the duplicate PO records on this file. ";
                        }

                        message = message
                            + "Please review and reject record as needed on credit line. Dupe for Vendor: " + c.VendorName
                            + ", PO: " + c.Po
                            + ", Requested Amount: " + c.AmountRequested
                            + ", Status: " + c.Items[0].Status;


                        foreach (var item in c.Items)
                        {
                            // With one shared status, this test is false only when that status is
                            // d. Then approvedCount equals the group size and the other counts are
                            // zero. So three rows all d are set aside silently, while two rows all
                            // p each get an error. Every row of the group is marked handled either
                            // way, so none is inserted or updated.
                            if (approvedCount == 0 || pendingCount > 0 || declinedCount > 0)
                            {
                                errorCount++;
                                AddFileUploadError(message, fileUploadId, item.FileUploadCreditApprovalDllId);
                            }
                            recordsAlreadyOutput.Add(item.FileUploadCreditApprovalDllId);
                        }
                    }
                    else
                    {
                        // Mixed statuses: when exactly one row is neither d nor c, the d and c
                        // rows are set aside, and that single row goes on to the processing pass.
                        // Example: statuses a, d and c give 3 - 1 - 1 = 1, so only the a row is
                        // processed.
                        if (c.ItemCount - approvedCount - cancelledCount == 1)
                        {
                            foreach (var item in c.Items.Where(i => i.Status.ToLower() == "d" || i.Status.ToLower() == "c"))
                            {

                                recordsAlreadyOutput.Add(item.FileUploadCreditApprovalDllId);
                            }
                        }
                        else
                        {
                            // Otherwise, every r or c row is set aside silently, and every other
                            // row, including d rows, gets its own error and is set aside too, so
                            // nothing from the group is processed. Example: statuses a and p give
                            // 2 - 0 - 0 = 2, so both rows get errors.
                            foreach (var item in c.Items)
                            {
                                if (item.Status.ToLower() == "r" || item.Status.ToLower() == "c")
                                {
                                    recordsAlreadyOutput.Add(item.FileUploadCreditApprovalDllId);
                                }
                                else
                                {
                                    message = "Error: Duplicate record - ";
                                    if (exists != null)
                                    {
                                        message = message + " This PO already exists in Vault with a status of " + exists.ApprovalStatus + ".  NO UPDATES were processed due to the duplicate non-rejected or cancelled PO records on this file.";
                                    }
                                    else
                                    {
                                        message = message + " PO was NOT added to Vault due to the duplicate non-rejected or cancelled PO records on this file.";
                                    }

                                    message = message
                                        + " Please review and reject record as needed on credit line. Dupe for Vendor: " + c.VendorName
                                        + ", PO: " + c.Po
                                        + ", Requested Amount: " + c.AmountRequested
                                        + ", Status: " + item.Status;

                                    errorCount++;
                                    AddFileUploadError(message, fileUploadId, item.FileUploadCreditApprovalDllId);
                                    recordsAlreadyOutput.Add(item.FileUploadCreditApprovalDllId);
                                }
                                
                            }
                        }
                        
                    }
                    exists = null;
                }
                #endregion

                #region Remove or Update NULLs
                ReportStatus(0, "Checking for NULL POs");
                // Every row with a null or empty PO is flagged and set aside, independently of the
                // duplicate pass. A duplicate row that is also missing its PO therefore receives
                // two errors and counts twice in errorCount.
                foreach (var a in dllRecords.Where(a => string.IsNullOrEmpty(a.Po)))
                {
                    errorCount++;
                    message = "Error: PO number is not populated.  Not added/updated in Vault. Please review and reject as needed. Vendor: " + a.VendorName
                        + ", Requested Amount: " + a.AmountRequested;
                    AddFileUploadError(message, fileUploadId, a.FileUploadCreditApprovalDllId);
                    recordsAlreadyOutput.Add(a.FileUploadCreditApprovalDllId);
                }
                #endregion



                #region Process Credit Approval Records
                ReportStatus(0, "Processing Approvals");
                foreach (var a in dllRecords)
                {
                    cnt++;

                    if (cnt % 500 == 0)
                    {
                        ReportStatus(0, cnt.ToString() + " Credit Approvals processed");
                    }


                    // Skips rows already flagged, so only rows that passed both checks above reach
                    // the database.
                    if (!recordsAlreadyOutput.Contains(a.FileUploadCreditApprovalDllId))
                    {
                        // Per-row try: an exception on one row records an error tagged with the
                        // running row number and the staged row id, and the loop continues with
                        // the next row.
                        try
                        {

                            #region Get the Credit Line Approval record if it exists
                            string approvalStatus = null;
                            // Maps the status code to the stored status text. Any other code
                            // leaves approvalStatus null, which is still written on insert and
                            // compared on update.
                            switch (a.Status.ToLower())
                            {
                                case "a":
                                    approvalStatus = "Approved";
                                    break;
                                case "p":
                                    approvalStatus = "Pending";
                                    break;
                                case "d":
                                    approvalStatus = "Rejected";
                                    break;
                                case "c":
                                    approvalStatus = "Cancelled";
                                    break;
                                default:
                                    break;
                            }

                            CreditLineApproval creditLineApproval = null;
                            using (FinanceRepository dalFinance = new FinanceRepository())
                            {
                                // Looks up the stored approval by credit line, vendor, PO and
                                // amount, passing null as the reference id for this line. The
                                // result decides between the insert and update paths below.
                                creditLineApproval = dalFinance
                                    .GetCreditLineApprovalRecord("DLL"
                                        , a.VendorName
                                        , a.Po
                                        , null
                                        , a.AmountRequested.HasValue ? Convert.ToDecimal(a.AmountRequested) : (Nullable<decimal>)null);
                            }
                            #endregion

                            // No stored approval for this key, so the row becomes an insert.
                            // Otherwise the loaded record is changed in place and saved only if
                            // something differs.
                            if (creditLineApproval == null)
                            {
                                #region If Credit Line Approval record does not exist, create one
                                // A new record gets one Create audit entry for its initial status,
                                // with the upload date as the event date and the upload id as the
                                // event source.
                                CreditLineApprovalAudit auditLog = new CreditLineApprovalAudit()
                                {
                                    AuditAction = "Create",
                                    FieldName = "Approval Status",
                                    OldValue = null,
                                    NewValue = approvalStatus,
                                    EventDate = fileUploadDate,
                                    EventFileUploadId = fileUploadId
                                };

                                // Create and modify stamps both use the upload date rather than
                                // the current time, and the processor user is recorded as both
                                // creator and modifier.
                                CreditLineApproval record = new CreditLineApproval()
                                {
                                    ObjectState = ObjectState.InsertNew,
                                    CreditLine = "DLL",
                                    PoNumber = a.Po,
                                    VendorName = a.VendorName,
                                    ApprovalStatus = approvalStatus,
                                    ApprovalNumber = StringUtil.ToStringForDatabase(a.ApprovalNumber),
                                    ExpirationDate = a.ExpirationDate,
                                    AmountRequested = a.AmountRequested.HasValue ? Convert.ToDecimal(a.AmountRequested) : (Nullable<decimal>)null,
                                    AmountOpen = a.AmountAvailable.HasValue ? Convert.ToDecimal(a.AmountAvailable) : (Nullable<decimal>)null,
                                    RequestSource = a.Source,
                                    CreateDate = fileUploadDate,
                                    ModifyDate = fileUploadDate,
                                    CreateUser = General.ProcessorUserId,
                                    ModifyUser = General.ProcessorUserId,
                                    CreditLineApprovalAudits = new List<CreditLineApprovalAudit>() { auditLog }
                                };
                                creditLineApproval = record;

                                // Each insert uses its own repository instance and is saved at
                                // once, so rows saved before a later failure stay saved.
                                using (FinanceRepository dalFinance = new FinanceRepository())
                                {
                                    dalFinance.InsertUpdateCreditLineApproval(creditLineApproval);
                                }

                                ++insertedCount;
                                #endregion
                            }
                            else
                            {
                                #region Else update the credit line approval record to reflect the file status
                                var rec = creditLineApproval;
                                bool recordWasUpdated = false;
                                // Audit entries are created only for status and dropped-date
                                // changes. Changes to approval number, expiration date and open
                                // amount are saved without an audit entry.
                                List<CreditLineApprovalAudit> auditLogs = new List<CreditLineApprovalAudit>();

                                // An ordinal string comparison, so any difference in case or
                                // spacing counts as a change and produces an Update audit entry.
                                if (rec.ApprovalStatus != approvalStatus)
                                {
                                    CreditLineApprovalAudit auditLog = new CreditLineApprovalAudit()
                                    {
                                        AuditAction = "Update",
                                        FieldName = "Approval Status",
                                        OldValue = rec.ApprovalStatus,
                                        NewValue = approvalStatus,
                                        EventDate = fileUploadDate,
                                        EventFileUploadId = fileUploadId
                                    };
                                    auditLogs.Add(auditLog);

                                    rec.ApprovalStatus = approvalStatus;
                                    recordWasUpdated = true;
                                }

                                // A different approval number also sets ApprovalDate to the upload
                                // date; this is the only field here that is not copied from the
                                // file.
                                if (rec.ApprovalNumber != a.ApprovalNumber)
                                {
                                    rec.ApprovalNumber = a.ApprovalNumber;
                                    rec.ApprovalDate = fileUploadDate;
                                    recordWasUpdated = true;
                                }

                                // Copied from the file as is, so a null expiration date on the
                                // file clears a stored one.
                                if (rec.ExpirationDate != a.ExpirationDate)
                                {
                                    rec.ExpirationDate = a.ExpirationDate;
                                    recordWasUpdated = true;
                                }

                                // Compared against the file's available amount converted to
                                // decimal, with null kept as null, so a missing amount on the file
                                // clears a stored open amount.
                                if (rec.AmountOpen != (a.AmountAvailable.HasValue ? Convert.ToDecimal(a.AmountAvailable) : (Nullable<decimal>)null))
                                {
                                    rec.AmountOpen = a.AmountAvailable.HasValue ? Convert.ToDecimal(a.AmountAvailable) : (Nullable<decimal>)null;
                                    recordWasUpdated = true;
                                }

                                // A row present in this file clears any dropped date on the stored
                                // record and audits the old value. This happens whatever the other
                                // fields are, so such a record is always saved.
                                if (rec.DroppedDate != null)
                                {
                                    CreditLineApprovalAudit auditLog = new CreditLineApprovalAudit()
                                    {
                                        AuditAction = "Update",
                                        FieldName = "Dropped Date",
                                        OldValue = rec.DroppedDate.ToString(),
                                        NewValue = null,
                                        EventDate = fileUploadDate,
                                        EventFileUploadId = fileUploadId
                                    };
                                    auditLogs.Add(auditLog);

                                    rec.DroppedDate = null;
                                    recordWasUpdated = true;
                                }

                                // Assigns the list only when it has entries; the record's audit
                                // collection is then replaced by just the new entries for this
                                // save.
                                if (auditLogs.Any())
                                {
                                    rec.CreditLineApprovalAudits = auditLogs;
                                }

                                // Saves only when some field changed, so a row identical to the
                                // stored record counts as neither an insert nor an update.
                                if (recordWasUpdated)
                                {
                                    // Only changed records get the Modified state and new modify
                                    // stamps.
                                    rec.ObjectState = ObjectState.Modified;
                                    rec.ModifyDate = fileUploadDate;
                                    rec.ModifyUser = General.ProcessorUserId;

                                    using (FinanceRepository dalFinance = new FinanceRepository())
                                    {
                                        dalFinance.InsertUpdateCreditLineApproval(rec);
                                    }

                                    ++updatedCount;
                                }
                                #endregion
                            }
                        
                        }
                        catch (Exception ex)
                        {
                            errorCount++;
                            AddFileUploadError("Credit Line Approval for DLL File Upload: Error has occured for row " 
                                + cnt.ToString() 
                                + ". Exception: " + ex.ToString(), fileUploadId, a.FileUploadCreditApprovalDllId);
                        }

                    }
                }
                #endregion
                #region Update Order Ids for the Credit Approval records in the File Upload
                ReportStatus(0, "Updating Order Ids");
                using (FinanceRepository dalFinance = new FinanceRepository())
                {
                    // Runs after all rows are saved, so approvals inserted or updated above are
                    // present when order ids are populated. It receives only the credit line code,
                    // not the upload id.
                    dalFinance.PopulateCreditLineApprovalOrderIds("DLL");
                }
                #endregion

                #region Find Credit Line Approval Records without a matching order
                ReportStatus(0, "Process Missing Order Ids");
                List<CreditLineApproval> creditLineApprovalsWithoutOrdersMatched = new List<CreditLineApproval>();
                using (FinanceRepository dalFinance = new FinanceRepository())
                {
                    // Each approval returned becomes a warning row with ReferenceNo N/A, because
                    // no staged row id is passed. The warnings still add to errorCount, so they
                    // count in the upload's TotalErrors.
                    creditLineApprovalsWithoutOrdersMatched = dalFinance.GetCreditLineApprovalsWithoutOrdersMatched("DLL", fileUploadDate).ToList();
                }

                if (creditLineApprovalsWithoutOrdersMatched.Any())
                {
                    foreach (var c in creditLineApprovalsWithoutOrdersMatched)
                    {
                        errorCount++;
                        // The amount uses the N2 format of the current culture; for example,
                        // 1234.5 renders as 1,234.50 under an en-US culture.
                        message = "Warning: No Ecomm or CNET Purchase Order match found for Vendor: " + c.VendorName
                                + ", PO: " + c.PoNumber
                                + ", Requested Amount: " + c.AmountRequested.Value.ToString("N2");
                        AddFileUploadError(message, fileUploadId);
                    }
                }
                #endregion

                #region Update Dropped Dates
                ReportStatus(0, "Updating Dropped Dates");
                using (FinanceRepository dalFinance = new FinanceRepository())
                {
                    // Called last with the upload id, after every row has been processed; the
                    // update path above has already cleared dropped dates for the rows present in
                    // this file.
                    dalFinance.UpdateCreditLineApprovalDroppedDate(fileUploadId);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An exception outside the per-row handling ends the remaining passes. It adds one
                // error row and one task error, and the method returns Failed. Counts reached so
                // far are still written in the finally block.
                errorCount++;
                ReportStatus(0, "Credit Line Approval for DLL File Upload has encountered an error: " + ex.ToString());
                AddFileUploadError("Credit Line Approval for DLL File Upload: Error has occured. Exception: " + ex.ToString(), fileUploadId);
                AddError("Credit Line Approval for DLL File Upload: File Upload Error has occured. File Upload id " + fileUploadId.ToString() + ";  Exception: " + ex.ToString());
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                #region Update File Upload record with totals
                // Reloads the upload record with one repository and saves it with another,
                // overwriting TotalUpdates and TotalInserts with this run's counts. If the record
                // is not found, nothing is written.
                FileUpload fileUpload = null;
                using (FileUploadRepository dal = new FileUploadRepository())
                {
                    fileUpload = dal.FindById(fileUploadId);
                }
                if (fileUpload != null)
                {
                    fileUpload.TotalUpdates = updatedCount;
                    fileUpload.TotalInserts = insertedCount;

                    int err = 0;                    
                    err = errorCount;
                    // Adds this run's errorCount to the stored total, so processing the same
                    // upload again accumulates errors: a stored 4 plus 3 new gives 7.
                    fileUpload.TotalErrors = fileUpload.TotalErrors + err;

                    fileUpload.ObjectState = ObjectState.Modified;

                    using (FileUploadRepository dal = new FileUploadRepository())
                    {
                        dal.InsertOrUpdate(fileUpload);
                    }
                }
                #endregion

                // Normal completion leaves the status unset, so it becomes Completed here; the
                // method therefore returns only Completed or Failed.
                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    taskStatus = TaskStatusEnum.Completed;
                }
            }

            return taskStatus;
        }

        /// <summary>
        /// Same ordered passes as DoCreditLineApprovalForDLL, run for the GE line. It differs in
        /// its grouping key, status words, skipped link rows, derived expiration and cleanup of the
        /// approval number.
        /// </summary>
        TaskStatusEnum DoCreditLineApprovalForGE(int fileUploadId, DateTime fileUploadDate)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            // recordsAlreadyOutput and the counters play the same roles as in the DLL handler;
            // here cnt drives a progress message every 250 rows.
            List<int> recordsAlreadyOutput = new List<int>();
            int updatedCount = 0;
            int insertedCount = 0;
            var cnt = 0;
            int errorCount = 0;
            string message = null;

            ReportStatus(0, "Processing Credit Line Approval for GE File Upload: " + fileUploadId.ToString());
            try
            {
                List<FileUploadCreditApprovalGe> geRecords = new List<FileUploadCreditApprovalGe>();
                #region Get File Upload Items to be processed
                using (FileUploadRepository dalFileUpload = new FileUploadRepository())
                {
                    // Staged rows are sorted by their id, so the row counter in error text follows
                    // staging order.
                    geRecords = dalFileUpload.GetFileUploadCreditApprovalsForGe(fileUploadId).OrderBy(l => l.FileUploadCreditApprovalGeId).ToList();
                }

                ReportStatus(0, "Processing " + geRecords.Count().ToString() + " GE Credit Approval Records");
                #endregion

                #region Remove or Update Dupes
                CreditLineApproval exists = null;
                ReportStatus(0, "Checking for Dupes");
                // Duplicate groups are keyed on vendor, PO, reference id and original amount; as
                // before, only groups of two or more rows are examined.
                foreach (var c in geRecords.GroupBy(s => new { s.VendorName, s.Po, s.ReferenceId, s.OriginalAmount })
                       .Select(g => new { g.Key.VendorName, g.Key.Po, g.Key.ReferenceId, g.Key.OriginalAmount, ItemCount = g.ToList().Count, Items = g.ToList() })
                       .Where(g => g.ItemCount > 1)
                       .ToList())
                {
                    message = null;
                    exists = null;

                    using (FinanceRepository dalFinance = new FinanceRepository())
                    {
                        exists = dalFinance
                            .GetCreditLineApprovalRecord("GE"
                                , c.VendorName
                                , c.Po
                                , c.ReferenceId
                                , c.OriginalAmount.HasValue ? Convert.ToDecimal(c.OriginalAmount) : (Nullable<decimal>)null);
                    }


                    // Groups whose PO is link, in any case, are left out of the duplicate checks
                    // entirely; the processing pass skips link rows too. The null check comes
                    // first so ToLower never runs on a null PO.
                    if (string.IsNullOrEmpty(c.Po) || c.Po.ToLower() != "link")
                    {
                        // Status words are matched case-insensitively against rejected, held and
                        // approved.
                        var rejectedCount = c.Items.Where(i => i.Status.ToLower() == "rejected").Count();
                        var heldCount = c.Items.Where(i => i.Status.ToLower() == "held").Count();
                        var approvedCount = c.Items.Where(i => i.Status.ToLower() == "approved").Count();

                        // As in the DLL handler, Distinct compares raw status strings, so rows
                        // differing only in case take the mixed branch.
                        if (c.Items.Select(i => i.Status).Distinct().Count() == 1)
                        {
                            message = "Error: Duplicate Record - ";
                            if (exists != null)
                            {
                                message = message + "This PO already exists in Vault with a status of " + exists.ApprovalStatus + ".  NO UPDATES were processed due to the duplicate PO records on this file.";
                            }
                            else
                            {
                                message = message + "PO was NOT added to Vault due to the duplicate PO records on this file. ";
                            }

                            message = message
                                    + "Please review and reject record as needed on credit line. Dupe for Vendor: " + c.VendorName
                                    + ", PO: " + c.Po
                                    + ", Reference ID: " + c.ReferenceId.ToStringForTxtFile()
                                    + ", Requested Amount: " + c.OriginalAmount
                                    + ", Status: " + c.Items[0].Status;


                            foreach (var item in c.Items)
                            {
                                // With one shared status, rows are set aside silently only when
                                // that status is rejected. Any other shared status, including a
                                // word outside the three, leaves rejectedCount at zero and gives
                                // every row an error.
                                if (rejectedCount == 0 || heldCount > 0 || approvedCount > 0)
                                {
                                    errorCount++;
                                    AddFileUploadError(message, fileUploadId, item.FileUploadCreditApprovalGeId);
                                }
                                recordsAlreadyOutput.Add(item.FileUploadCreditApprovalGeId);
                            }
                        }
                        else
                        {
                            // Mixed statuses: when exactly one row is not rejected, the rejected
                            // rows are set aside and that row is processed. For example, rejected,
                            // rejected, approved gives 3 - 2 = 1. With rejected, held, approved
                            // the result is 2, so the held and approved rows get errors.
                            if (c.ItemCount - rejectedCount == 1)
                            {
                                foreach (var item in c.Items.Where(i => i.Status.ToLower() == "rejected"))
                                {
                                    recordsAlreadyOutput.Add(item.FileUploadCreditApprovalGeId);
                                }
                            }
                            else
                            {
                                // Otherwise rejected rows are set aside silently, and every other
                                // row gets its own error and is set aside, so nothing from the
                                // group is processed.
                                foreach (var item in c.Items)
                                {
                                    if (item.Status.ToLower() == "rejected")
                                    {
                                        recordsAlreadyOutput.Add(item.FileUploadCreditApprovalGeId);
                                    }
                                    else
                                    {
                                        message = "Error: Duplicate record - ";
                                        if (exists != null)
                                        {
                                            message = message + " This PO already exists in Vault with a status of " + exists.ApprovalStatus + ".  NO UPDATES were processed due to the duplicate non-rejected or cancelled PO records on this file.";
                                        }
                                        else
                                        {
                                            message = message + " PO was NOT added to Vault due to the duplicate non-rejected or cancelled PO records on this file.";
                                        }

                                        message = message
                                            + " Please review and reject record as needed on credit line. Dupe for Vendor: " + c.VendorName
                                            + ", PO: " + c.Po
                                            + ", Reference ID: " + c.ReferenceId.ToStringForTxtFile()
                                            + ", Requested Amount: " + c.OriginalAmount
                                            + ", Status: " + item.Status;

                                        errorCount++;
                                        AddFileUploadError(message, fileUploadId, item.FileUploadCreditApprovalGeId);
                                        recordsAlreadyOutput.Add(item.FileUploadCreditApprovalGeId);
                                    }

                                }

                            }
                        }
                    }
                    exists = null;
                }
                #endregion

                #region Remove or Update NULLs
                ReportStatus(0, "Checking for NULL POs");
                // Flags rows missing a PO. These rows must enter recordsAlreadyOutput before the
                // processing pass, because that pass calls ToLower on the PO only after its
                // Contains check fails.
                foreach (var a in geRecords.Where(a => string.IsNullOrEmpty(a.Po)))
                {
                    errorCount++;
                    message = "Error: PO number is not populated.  Not added/updated in Vault. Please review and reject as needed. Vendor: " + a.VendorName
                        + ", Reference ID: " + a.ReferenceId.ToStringForTxtFile()
                        + ", Original Amount: " + a.OriginalAmount;
                    AddFileUploadError(message, fileUploadId, a.FileUploadCreditApprovalGeId);
                    recordsAlreadyOutput.Add(a.FileUploadCreditApprovalGeId);
                }
                #endregion

                #region Process Credit Approval Records
                ReportStatus(0, "Processing Approvals");
                foreach (FileUploadCreditApprovalGe a in geRecords)
                {
                    cnt++;
                    if (cnt % 250 == 0)
                    {
                        ReportStatus(0, cnt.ToString() + " Credit Approvals processed");
                    }

                    // Skips flagged rows and rows whose PO is link. A null PO never reaches
                    // ToLower, because such rows are already in recordsAlreadyOutput and the &&
                    // stops evaluation early.
                    if (!recordsAlreadyOutput.Contains(a.FileUploadCreditApprovalGeId) && a.Po.ToLower() != "link")
                    {
                        // Declared outside the try, so each row starts with a null status and no
                        // expiration date.
                        string approvalStatus = null;
                        DateTime? expirationDate = null;
                        try
                        {

                            #region Get the Credit Line Approval record if it exists
                            // held becomes Pre-Approved when PreauthorizeRequest is authorized in
                            // any case, and Pending otherwise. Statuses outside the three words
                            // leave approvalStatus null.
                            switch (a.Status.ToLower())
                            {
                                case "approved":
                                    approvalStatus = "Approved";
                                    break;
                                case "held":
                                    if (!string.IsNullOrEmpty(a.PreauthorizeRequest) && a.PreauthorizeRequest.ToLower() == "authorized")
                                    {
                                        approvalStatus = "Pre-Approved";
                                    }
                                    else
                                    {
                                        approvalStatus = "Pending";
                                    }
                                    break;
                                case "rejected":
                                    approvalStatus = "Rejected";
                                    break;
                                default:
                                    break;
                            }

                            // An expiration date is derived only for 1 to 998 days; null, zero,
                            // negative, or 999 and above leave it null. The ToShortDateString
                            // round trip drops the time of day, so an upload at 14:30 with 30 days
                            // expires at midnight thirty days later. Both the format and the parse
                            // use the current culture.
                            if (a.ExpiryDays != null)
                            {
                                if (a.ExpiryDays.Value > 0 && a.ExpiryDays.Value < 999)
                                {
                                    expirationDate = Convert.ToDateTime(fileUploadDate.AddDays(a.ExpiryDays.Value).ToShortDateString());
                                }
                            }

                            CreditLineApproval creditLineApproval = null;
                            using (FinanceRepository dalFinance = new FinanceRepository())
                            {
                                // Unlike the DLL lookup, the reference id is part of the lookup
                                // key here.
                                creditLineApproval = dalFinance
                                    .GetCreditLineApprovalRecord("GE"
                                        , a.VendorName
                                        , a.Po
                                        , a.ReferenceId
                                        , a.OriginalAmount.HasValue ? Convert.ToDecimal(a.OriginalAmount) : (Nullable<decimal>)null);
                            }
                            #endregion

                            if (creditLineApproval == null)
                            {
                                #region If Credit Line Approval record does not exist, create one
                                CreditLineApprovalAudit auditLog = new CreditLineApprovalAudit()
                                {
                                    AuditAction = "Create",
                                    FieldName = "Approval Status",
                                    OldValue = null,
                                    NewValue = approvalStatus,
                                    EventDate = fileUploadDate,
                                    EventFileUploadId = fileUploadId
                                };

                                // A null ApprovalNumber throws on Replace, and the per-row catch
                                // records the row. Replace removes every run of six zeros anywhere
                                // in the number, not only leading ones: 000000123 becomes 123, and
                                // 0000001000000 becomes 1.
                                CreditLineApproval record = new CreditLineApproval()
                                {
                                    ObjectState = ObjectState.InsertNew,
                                    CreditLine = "GE",
                                    PoNumber = a.Po,
                                    ReferenceId = a.ReferenceId,
                                    VendorName = a.VendorName,
                                    ApprovalStatus = approvalStatus,
                                    ApprovalNumber = StringUtil.ToStringForDatabase(a.ApprovalNumber.Replace("000000", "")),
                                    ApprovalDate = a.ApprovalDate,
                                    ExpirationDate = expirationDate,
                                    AmountRequested = a.OriginalAmount.HasValue ? Convert.ToDecimal(a.OriginalAmount) : (Nullable<decimal>)null,
                                    AmountOpen = a.OpenAmount.HasValue ? Convert.ToDecimal(a.OpenAmount) : (Nullable<decimal>)null,
                                    RequestSource = a.RequestedBy,
                                    PreauthorizeRequest = a.PreauthorizeRequest,
                                    CreateDate = fileUploadDate,
                                    ModifyDate = fileUploadDate,
                                    CreateUser = General.ProcessorUserId,
                                    ModifyUser = General.ProcessorUserId,
                                    CreditLineApprovalAudits = new List<CreditLineApprovalAudit>() { auditLog }
                                };
                                creditLineApproval = record;

                                using (FinanceRepository dalFinance = new FinanceRepository())
                                {
                                    dalFinance.InsertUpdateCreditLineApproval(creditLineApproval);
                                }

                                ++insertedCount;
                                #endregion
                            }
                            else
                            {
                                #region Else update the credit line approval record to reflect the file status
                                // Follows the same update rules as the DLL handler, plus the
                                // preauthorization text. Here ApprovalDate is copied from the file
                                // rather than stamped with the upload date. The expiration
                                // compared is the derived one, so a row whose days fall outside 1
                                // to 998 clears a stored expiration.
                                var rec = creditLineApproval;
                                bool recordWasUpdated = false;
                                List<CreditLineApprovalAudit> auditLogs = new List<CreditLineApprovalAudit>();

                                if (rec.ApprovalStatus != approvalStatus)
                                {
                                    CreditLineApprovalAudit auditLog = new CreditLineApprovalAudit()
                                    {
                                        AuditAction = "Update",
                                        FieldName = "Approval Status",
                                        OldValue = rec.ApprovalStatus,
                                        NewValue = approvalStatus,
                                        EventDate = fileUploadDate,
                                        EventFileUploadId = fileUploadId
                                    };
                                    auditLogs.Add(auditLog);

                                    rec.ApprovalStatus = approvalStatus;
                                    recordWasUpdated = true;
                                }

                                // Copied from the file, so a null approval date on the file clears
                                // the stored one.
                                if (rec.ApprovalDate != a.ApprovalDate)
                                {
                                    rec.ApprovalDate = a.ApprovalDate;
                                    recordWasUpdated = true;
                                }

                                // The stored number is compared with the same cleaned value that
                                // would be written, so a file value that differs only by the
                                // removed zero runs is not a change.
                                if (rec.ApprovalNumber != StringUtil.ToStringForDatabase(a.ApprovalNumber.Replace("000000", "")))
                                {
                                    rec.ApprovalNumber = StringUtil.ToStringForDatabase(a.ApprovalNumber.Replace("000000", ""));
                                    recordWasUpdated = true;
                                }

                                if (rec.ExpirationDate != expirationDate)
                                {
                                    rec.ExpirationDate = expirationDate;
                                    recordWasUpdated = true;
                                }

                                if (rec.AmountOpen != (a.OpenAmount.HasValue ? Convert.ToDecimal(a.OpenAmount) : (Nullable<decimal>)null))
                                {
                                    rec.AmountOpen = a.OpenAmount.HasValue ? Convert.ToDecimal(a.OpenAmount) : (Nullable<decimal>)null;
                                    recordWasUpdated = true;
                                }

                                // A changed preauthorization text is saved even when the derived
                                // status stays the same. For example, authorized and AUTHORIZED
                                // both give Pre-Approved, but they differ as strings.
                                if (rec.PreauthorizeRequest != a.PreauthorizeRequest)
                                {
                                    rec.PreauthorizeRequest = a.PreauthorizeRequest;
                                    recordWasUpdated = true;
                                }

                                // Dropped-date clearing and its audit entry work exactly as in the
                                // DLL handler.
                                if (rec.DroppedDate != null)
                                {
                                    CreditLineApprovalAudit auditLog = new CreditLineApprovalAudit()
                                    {
                                        AuditAction = "Update",
                                        FieldName = "Dropped Date",
                                        OldValue = rec.DroppedDate.ToString(),
                                        NewValue = null,
                                        EventDate = fileUploadDate,
                                        EventFileUploadId = fileUploadId
                                    };
                                    auditLogs.Add(auditLog);

                                    rec.DroppedDate = null;
                                    recordWasUpdated = true;
                                }

                                if (auditLogs.Any())
                                {
                                    rec.CreditLineApprovalAudits = auditLogs;
                                }

                                if (recordWasUpdated)
                                {
                                    rec.ObjectState = ObjectState.Modified;
                                    rec.ModifyDate = fileUploadDate;
                                    rec.ModifyUser = General.ProcessorUserId;

                                    using (FinanceRepository dalFinance = new FinanceRepository())
                                    {
                                        dalFinance.InsertUpdateCreditLineApproval(rec);
                                    }

                                    ++updatedCount;
                                }
                                #endregion
                            }
                        }
                        catch (Exception ex)
                        {
                            errorCount++;
                            AddFileUploadError("Credit Line Approval for GE File Upload: Error has occured for row " + cnt.ToString() + ". Exception: " + ex.ToString(), fileUploadId, a.FileUploadCreditApprovalGeId);
                        }
                    }
                }
                #endregion
                #region Update Order Ids for the Credit Approval records in the File Upload
                ReportStatus(0, "Updating Order Ids");
                using (FinanceRepository dalFinance = new FinanceRepository())
                {
                    // The same follow-up steps as the DLL handler, run with the GE credit line
                    // code: populate order ids, warn about approvals still without an order, then
                    // update dropped dates for this upload.
                    dalFinance.PopulateCreditLineApprovalOrderIds("GE");
                }
                #endregion

                #region Find Credit Line Approval Records without a matching order
                ReportStatus(0, "Process Missing Order Ids");
                List<CreditLineApproval> creditLineApprovalsWithoutOrdersMatched = new List<CreditLineApproval>();
                using (FinanceRepository dalFinance = new FinanceRepository())
                {
                    creditLineApprovalsWithoutOrdersMatched = dalFinance.GetCreditLineApprovalsWithoutOrdersMatched("GE", fileUploadDate).ToList();
                }

                if (creditLineApprovalsWithoutOrdersMatched.Any())
                {
                    foreach (var c in creditLineApprovalsWithoutOrdersMatched)
                    {
                        errorCount++;
                        message = "Warning: No Ecomm or CNET Purchase Order match found for Vendor: " + c.VendorName
                                + ", PO: " + c.PoNumber
                                + ", Reference ID: " + c.ReferenceId.ToStringForTxtFile()
                                + ", Original Amount: " + c.AmountRequested.Value.ToString("N2");
                        AddFileUploadError(message, fileUploadId);
                    }
                }
                #endregion

                #region Update Dropped Dates
                ReportStatus(0, "Updating Dropped Dates");
                using (FinanceRepository dalFinance = new FinanceRepository())
                {
                    dalFinance.UpdateCreditLineApprovalDroppedDate(fileUploadId);
                }
                #endregion
            }
            catch (Exception ex)
            {
                errorCount++;
                ReportStatus(0, "Credit Line Approval for GE File Upload has encountered an error: " + ex.ToString());
                AddFileUploadError("Credit Line Approval for GE File Upload: Error has occured. Exception: " + ex.ToString(), fileUploadId);
                AddError("Credit Line Approval for GE File Upload: File Upload Error has occured. File Upload id " + fileUploadId.ToString() + ";  Exception: " + ex.ToString());
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                #region Update File Upload record with totals
                FileUpload fileUpload = null;
                using (FileUploadRepository dal = new FileUploadRepository())
                {
                    fileUpload = dal.FindById(fileUploadId);
                }
                if (fileUpload != null)
                {
                    fileUpload.TotalUpdates = updatedCount;
                    fileUpload.TotalInserts = insertedCount;

                    int err = 0;                    
                    err = errorCount;
                    // As in the DLL handler, this adds to the stored error total rather than
                    // replacing it.
                    fileUpload.TotalErrors = fileUpload.TotalErrors + err;

                    fileUpload.ObjectState = ObjectState.Modified;

                    using (FileUploadRepository dal = new FileUploadRepository())
                    {
                        dal.InsertOrUpdate(fileUpload);
                    }
                }
                #endregion
                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    taskStatus = TaskStatusEnum.Completed;
                }
            }

            return taskStatus;
        }

        /// <summary>
        /// Turns the staged vendor invoice lines of one upload into pending vendor invoice
        /// statements. Each line is validated, matched to a vendor by name, skipped if an equal
        /// statement already exists, and inserted otherwise; after all lines, the repository links
        /// the upload's invoices to orders. The error total on the upload comes from the shared
        /// error list, not from a local counter.
        /// </summary>
        TaskStatusEnum DoVendorInvoice(int fileUploadId, DateTime fileUploadDate)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            int updatedCount = 0;
            int insertedCount = 0;
            int errorCount = 0;

            ReportStatus(0, "Processing Vendor Invoice File Upload: " + fileUploadId.ToString());
            
            List<Vendor> vendors = new List<Vendor>();
            using (VendorRepository dalVendor = new VendorRepository())
            {
                // Loaded once per upload, outside the try. An exception here leaves this method
                // without writing totals and reaches the catch in DoWork. Vendor names are matched
                // against this list with ToUpper applied to both sides.
                vendors = dalVendor.All.OrderBy(x => x.Name).ToList();
            }

            try
            {
                List<FileUploadVendorInvoice> vendorInvoices = new List<FileUploadVendorInvoice>();
                #region Get File Upload Items to be processed
                using (FileUploadRepository dalFileUpload = new FileUploadRepository())
                {
                    vendorInvoices = dalFileUpload.GetFileUploadVendorInvoices(fileUploadId).ToList();
                }

                // Here cnt is the staged line count, used only in the progress message.
                var cnt = vendorInvoices.Count();
                ReportStatus(0, "Processing " + cnt.ToString() + " Vendor Invoice Records");
                #endregion

                // One-based position of the line in the staged list, used as the ReferenceNo of
                // its validation errors so the line can be found in the file. Example: errors for
                // the third staged line carry reference 3.
                var lineCount = 0;
                if (vendorInvoices.Any())
                {
                    
                    foreach (var vendorInvoice in vendorInvoices)
                    {
                        lineCount++;

                        // Reset for each line. Any failed check or validation exception turns it
                        // off, and the line is then not created.
                        bool validateVendorInvoice = true;
                        
                        #region Validate data is valid at this time
                        // All checks run even after one fails, so a line missing both its invoice
                        // number and its date gets two error rows.
                        try
                        {
                            #region Vendor Name
                            if (string.IsNullOrEmpty(vendorInvoice.VendorName))
                            {
                                AddFileUploadError("Record Not Created: Vendor Name is required.", fileUploadId, lineCount);
                                validateVendorInvoice = false;
                            }
                            else
                            {
                                // When the vendor list is empty, the name check is skipped and the
                                // line passes validation. The vendor lookup below then throws, and
                                // the save catch records it for this line.
                                if (vendors.Any())
                                {
                                    if (!vendors.Where(v => v.Name.ToUpper() == vendorInvoice.VendorName.ToUpper()).Any())
                                    {
                                        AddFileUploadError("Record Not Created: Invalid Vendor Name. Cannot find Vendor with name of : " + vendorInvoice.VendorName + ".", fileUploadId, lineCount);
                                        validateVendorInvoice = false;
                                    }
                                }
                            }
                            #endregion

                            #region Invoice No
                            if (string.IsNullOrEmpty(vendorInvoice.InvoiceNo))
                            {
                                AddFileUploadError("Record Not Created: Vendor Invoice Number is required.", fileUploadId, lineCount);
                                validateVendorInvoice = false;
                            }
                            #endregion
                            #region Purchase Order No
                            if (string.IsNullOrEmpty(vendorInvoice.ReferencePoNo))
                            {
                                AddFileUploadError("Record Not Created: Purchase Order Number is required.", fileUploadId, lineCount);
                                validateVendorInvoice = false;
                            }
                            #endregion
                            #region Invoice Date
                            // Date and amount are required here because the save step casts both
                            // to non-nullable values.
                            if (!vendorInvoice.InvoiceDate.HasValue)
                            {
                                AddFileUploadError("Record Not Created: Invoice Date is required.", fileUploadId, lineCount);
                                validateVendorInvoice = false;
                            }
                            #endregion
                            #region Amount Due
                            if (!vendorInvoice.InvoiceAmount.HasValue)
                            {
                                AddFileUploadError("Record Not Created: Amount Due is required.", fileUploadId, lineCount);
                                validateVendorInvoice = false;
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // An exception during validation, such as a vendor with a null name in
                            // the list, marks the line invalid and records an error with
                            // ReferenceNo N/A plus a task error.
                            validateVendorInvoice = false;
                            ReportStatus(0, "Vendor Invoice File Upload has encountered an error validating line # " + lineCount.ToString() + ": " + ex.ToString());
                            AddFileUploadError("Vendor Invoice File Upload: Error has occured validating line # " + lineCount.ToString() + ". Exception: " + ex.ToString(), fileUploadId);
                            AddError("Vendor Invoice File Upload: File Upload Error has occured validating line # " + lineCount.ToString() + ". File Upload id " + fileUploadId.ToString() + ";  Exception: " + ex.ToString());
                        }
                        #endregion

                        if (validateVendorInvoice)
                        {
                            #region Process Vendor Invoice Statement
                            try
                            {
                                List<VendorInvoiceStatement> invoices = null;
                                // SingleOrDefault throws if two vendors share the name ignoring
                                // case. Like a missing vendor, that becomes a saving error for
                                // this line only.
                                var vendorId = vendors.Where(v => v.Name.ToUpper() == vendorInvoice.VendorName.ToUpper()).SingleOrDefault().VendorId;

                                // An explicit invoice type is used upper-cased. Otherwise the sign
                                // of the amount decides: 0 or more gives INVOICE and a negative
                                // amount gives CREDIT, so -12.50 becomes CREDIT.
                                string invoiceType;
                                if (!string.IsNullOrEmpty(vendorInvoice.InvoiceType))
                                {
                                    invoiceType = vendorInvoice.InvoiceType.ToUpper();
                                }
                                else
                                {
                                    invoiceType = vendorInvoice.InvoiceAmount >= 0 ? "INVOICE" : "CREDIT";
                                }

                                // A missing due date defaults to 30 days after the invoice date,
                                // keeping the invoice date's time of day.
                                DateTime dueDate = vendorInvoice.DueDate.HasValue ? vendorInvoice.DueDate.Value : ((DateTime)vendorInvoice.InvoiceDate).AddDays(30);
                                bool createVendorInvoiceStatement = true;

                                using (var vendorInvoiceDal = new VendorInvoiceStatementRepository())
                                {
                                    // Fetches stored statements with the same vendor, invoice
                                    // number, PO and type; a new statement is created only if none
                                    // of them has exactly the same amount due. Example: a stored
                                    // 100.00 blocks a new 100.00 line, but a 120.00 line is added
                                    // as a second statement.
                                    invoices = vendorInvoiceDal.FindByVendorInvoiceNoPoNo(vendorId, vendorInvoice.InvoiceNo, vendorInvoice.ReferencePoNo, invoiceType).ToList();
                                }

                                if (invoices != null)
                                {
                                    if (invoices.Any())
                                    {
                                        foreach (var invoice in invoices)
                                        {
                                            // Exact decimal equality between the stored amount and
                                            // the nullable file amount.
                                            if (invoice.AmountDue == vendorInvoice.InvoiceAmount)
                                            {
                                                createVendorInvoiceStatement = false;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (createVendorInvoiceStatement)
                                {
                                    // New statements start Pending and record the upload id as
                                    // their source; unlike the credit-line handlers, they use the
                                    // current time for create and modify dates. No path here
                                    // updates a stored statement, so TotalUpdates is written as
                                    // zero.
                                    VendorInvoiceStatement vendorInvoiceStatement = new VendorInvoiceStatement
                                    {
                                        ObjectState = ObjectState.InsertNew,
                                        VendorId = vendorId,
                                        InvoiceNo = vendorInvoice.InvoiceNo,
                                        InvoiceType = invoiceType,
                                        InvoiceDate = (DateTime)vendorInvoice.InvoiceDate,
                                        DueDate = dueDate,
                                        AmountDue = (Decimal)vendorInvoice.InvoiceAmount,
                                        ReferencePoNo = vendorInvoice.ReferencePoNo,
                                        SourceFileUploadId = fileUploadId,
                                        Status = "Pending",
                                        CreateDate = DateTime.Now,
                                        CreateUser = General.ProcessorUserId,
                                        ModifyDate = DateTime.Now,
                                        ModifyUser = General.ProcessorUserId
                                    };

                                    using (var vendorInvoiceDal = new VendorInvoiceStatementRepository())
                                    {
                                        vendorInvoiceDal.InsertOrUpdate(vendorInvoiceStatement);
                                    }

                                    ++insertedCount;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A save failure records an error row with ReferenceNo N/A and a
                                // task error; processing then continues with the next line.
                                ReportStatus(0, "Vendor Invoice File Upload has encountered an error saving line # " + lineCount.ToString() + ": " + ex.ToString());
                                AddFileUploadError("Vendor Invoice File Upload: Error has occured saving line # " + lineCount.ToString() + ". Exception: " + ex.ToString(), fileUploadId);
                                AddError("Vendor Invoice File Upload: File Upload Error has occured saving line # " + lineCount.ToString() + ". File Upload id " + fileUploadId.ToString() + ";  Exception: " + ex.ToString());
                            }
                            #endregion
                        } else
                        {
                            errorCount++;
                        }
                    }
                }

                // Linking runs once after all lines, even when every line failed validation, and
                // receives only the upload id and the processor user. A failure here is logged and
                // sets the run-level TaskStatus to CompletedWithErrors; this method's own result
                // stays unchanged.
                if (taskStatus != TaskStatusEnum.Failed)
                {
                    #region Process Link Vendor Invoice Statement to Order
                    try
                    {
                        using (var ProcessDal = new FileUploadRepository())
                        {
                            ProcessDal.ProcessVendorInvoiceFileUpload(fileUploadId, General.ProcessorUserId);
                        }
                    }
                    catch (Exception ex)
                    {
                            ReportStatus(0, "Vendor Invoice File Upload has encountered an error linking invoices to orders " + lineCount.ToString() + ": " + ex.ToString());
                            AddFileUploadError("Vendor Invoice File Upload: Error has occured linking invoices to orders " + lineCount.ToString() + ". Exception: " + ex.ToString(), fileUploadId);
                            AddError("Vendor Invoice File Upload: File Upload Error has occured linking invoices to orders " + lineCount.ToString() + ". File Upload id " + fileUploadId.ToString() + ";  Exception: " + ex.ToString());
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Reached only by exceptions outside the per-line try blocks, such as the
                // staged-row query; the method then returns Failed.
                ReportStatus(0, "Vendor Invoice File Upload has encountered an error: " + ex.ToString());
                AddFileUploadError("Vendor Invoice File Upload: Error has occured. Exception: " + ex.ToString(), fileUploadId);
                AddError("Vendor Invoice File Upload: File Upload Error has occured. File Upload id " + fileUploadId.ToString() + ";  Exception: " + ex.ToString());
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                #region Update File Upload record with totals
                // Totals are written even after a failure, using whatever counts were reached.
                FileUpload fileUpload = null;
                using (FileUploadRepository dal = new FileUploadRepository())
                {
                    fileUpload = dal.FindById(fileUploadId);
                }
                if (fileUpload != null)
                {
                    fileUpload.TotalUpdates = updatedCount;
                    fileUpload.TotalInserts = insertedCount;

                    int err = 0;
                    // Errors are counted from the shared list for this upload id, so validation,
                    // saving and linking errors all count. The count is added to the stored total.
                    if (UploadErrors.Any(u => u.FileUploadId == fileUploadId))
                    {
                        err = UploadErrors.Where(u => u.FileUploadId == fileUploadId).Count();
                    }
                    fileUpload.TotalErrors = fileUpload.TotalErrors + err;

                    fileUpload.ObjectState = ObjectState.Modified;

                    using (FileUploadRepository dal = new FileUploadRepository())
                    {
                        dal.InsertOrUpdate(fileUpload);
                    }
                }
                #endregion
                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    taskStatus = TaskStatusEnum.Completed;
                }
            }

            return taskStatus;
        }

        /// <summary>
        /// Aggregates the staged settlement lines of one upload into one transaction record per
        /// group, then inserts or updates those records. Within each group, the amount lines are
        /// classified by type and description and summed into fee and credit buckets. Unknown types
        /// or descriptions add error rows, but the group is still saved with whatever was
        /// classified.
        /// </summary>
        TaskStatusEnum DoAmazonSettlement(int fileUploadId)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            int updatedCount = 0;
            int insertedCount = 0;

            ReportStatus(0, "Processing Amazon Settlement File Upload: " + fileUploadId.ToString());

            try
            {
                List<FileUploadAmazonSettlement> settlements = new List<FileUploadAmazonSettlement>();

                #region Get File Upload Items to be processed
                using (FileUploadRepository dalFileUpload = new FileUploadRepository())
                {
                    settlements = dalFileUpload.GetFileUploadAmazonSettlements(fileUploadId).ToList();
                }

                ReportStatus(0, "Processing " + settlements.Count().ToString() + " Az Settlement Records");
                #endregion

                // An upload with no staged lines writes zero counts and returns Completed.
                if (settlements.Any())
                {
                    // Groups by settlement, order, transaction type, SKU, quantity and posted
                    // date, ordered by order id and then type. Amounts are not part of the key, so
                    // all amount lines of one transaction land in the same group.
                    var groupedSettlements = settlements.GroupBy(s => new {
                        s.SettlementId,
                        s.OrderId,
                        s.TransactionType,
                        s.Sku,
                        s.QuantityPurchased,
                        s.PostedDate
                    })
                           .Select(g => new
                           {
                               g.Key.SettlementId,
                               AzOrderId = g.Key.OrderId,
                               g.Key.TransactionType,
                               g.Key.Sku,
                               QtyPurchased = g.Key.QuantityPurchased,
                               g.Key.PostedDate,
                               Items = g.ToList()
                           })
                           .OrderBy(g => g.AzOrderId).ThenBy(g => g.TransactionType)
                           .ToList();

                    ReportStatus(0, "Processing " + groupedSettlements.Count().ToString() + " Total Az Settlement Groups");
                    var cnt = 0;
                    
                    foreach (var settlement in groupedSettlements)
                    {
                        // Buckets are reset for each group, so amounts never carry over from the
                        // previous group.
                        string transactionType = null;
                        string sku = null;
                        string description = null;
                        int quantity = 0;
                        decimal productSales = 0;
                        decimal shippingCredits = 0;
                        decimal giftwrapCredits = 0;
                        decimal promotionalRebates = 0;
                        decimal salesTaxCollected = 0;
                        decimal sellingFees = 0;
                        decimal fbaFees = 0;
                        decimal otherTransactionFees = 0;
                        decimal other = 0;
                        decimal total = 0;

                        cnt++;

                        // Progress is reported every 25 groups.
                        if (cnt % 25 == 0)
                        {
                            ReportStatus(0, cnt.ToString() + " Amazon Settlement Groupings processed");
                        }

                        try
                        {
                            // A missing SKU is stored and matched as an empty string.
                            sku = string.IsNullOrEmpty(settlement.Sku) ? "" : settlement.Sku;

                            // A null TransactionType throws here. The first catch records it, and
                            // the save step below still runs with the values set so far.
                            switch (settlement.TransactionType.ToLower())
                            {
                                // Only amount lines whose type is other-transaction are
                                // recognised. Two descriptions set the type, description and
                                // total, and each such line replaces total instead of adding to
                                // it, so the last recognised line wins.
                                case "other-transaction":
                                    {
                                        foreach (var item in settlement.Items)
                                        {
                                            switch (item.AmountType.ToLower())
                                            {
                                                case "other-transaction":
                                                    {
                                                        switch (item.AmountDescription.ToLower())
                                                        {
                                                            case "shipping label purchase for return":
                                                                {
                                                                    transactionType = "Shipping Services";
                                                                    description = "ReturnPostageBilling";

                                                                    total = (decimal)item.Amount;
                                                                    break;
                                                                }
                                                            case "storage fee":
                                                                {
                                                                    transactionType = "Other";
                                                                    description = "Storage Fee";

                                                                    total = (decimal)item.Amount;
                                                                    break;
                                                                }
                                                            default:
                                                                {
                                                                    AddFileUploadError("Az Order Id: " + settlement.AzOrderId
                                                                    + " Sku: " + (string.IsNullOrEmpty(settlement.Sku) ? " " : settlement.Sku)
                                                                    + " Transaction Type: " + settlement.TransactionType
                                                                    + " has unknown Amount Description of " + item.AmountDescription, fileUploadId);

                                                                    break;
                                                                }
                                                        }
                                                        break;
                                                    }
                                                default:
                                                    {
                                                        AddFileUploadError("Az Order Id: " + settlement.AzOrderId
                                                             + " Sku: " + (string.IsNullOrEmpty(settlement.Sku) ? " " : settlement.Sku)
                                                             + " Transaction Type: " + settlement.TransactionType
                                                             + " has unknown Amount Type of " + item.AmountType, fileUploadId);
                                                        break;
                                                    }
                                            }
                                        }
                                        break;
                                    }
                                // Every line sets the same type and description, and total takes
                                // the last line's amount.
                                case "safe-t reimbursement":
                                    {
                                        foreach (var item in settlement.Items)
                                        {
                                            transactionType = "SAFE-T Reimbursement";
                                            description = "SAFE-T reimbursement";

                                            total = (decimal)item.Amount;
                                        }
                                        break;
                                    }
                                // Keeps the file's own spelling of the transaction type. Quantity
                                // must be present: a null QtyPurchased throws, and the first catch
                                // records it.
                                case "refund":
                                case "order":
                                case "chargeback refund":
                                case "a-to-z guarantee refund":
                                    {
                                        transactionType = settlement.TransactionType;
                                        quantity = settlement.QtyPurchased.Value;
                                        foreach (var item in settlement.Items)
                                        {
                                            // Adds each description to one bucket, matching
                                            // descriptions in lower case. Unknown descriptions
                                            // become error rows without stopping the group.
                                            // Marketplace facilitator tax descriptions are summed
                                            // into promotionalRebates.
                                            switch (item.AmountDescription.ToLower())
                                            {
                                                case "commission":
                                                case "refundcommission":
                                                case "shippinghb":
                                                case "variableclosingfee":
                                                case "goodwill":
                                                    sellingFees = sellingFees + (decimal)item.Amount;
                                                    break;
                                                case "fbaperunitfulfillmentfee":
                                                case "shippingchargeback":
                                                case "restockingfee":
                                                case "storage fee":
                                                    fbaFees = fbaFees + (decimal)item.Amount;
                                                    break;
                                                case "principal":
                                                    productSales = productSales + (decimal)item.Amount;
                                                    break;
                                                case "shipping":
                                                case "returnshipping":
                                                    shippingCredits = shippingCredits + (decimal)item.Amount;
                                                    break;
                                                case "shippingtax":
                                                case "tax":
                                                    salesTaxCollected = salesTaxCollected + (decimal)item.Amount;
                                                    break;
                                                case "marketplacefacilitatortax-principal":
                                                case "marketplacefacilitatortax-shipping":
                                                case "marketplacefacilitatortax-other":
                                                case "marketplacefacilitatortax-restockingfee":
                                                    promotionalRebates = promotionalRebates + (decimal)item.Amount;
                                                    break;
                                                default:
                                                    AddFileUploadError("Az Order Id: " + settlement.AzOrderId
                                                      + " Sku: " + (string.IsNullOrEmpty(settlement.Sku) ? " " : settlement.Sku)
                                                      + " Transaction Type: " + settlement.TransactionType
                                                      + " has unknown Amount Description of " + item.AmountDescription, fileUploadId);
                                                    break;
                                            }
                                        }
                                        // Total is the sum of every bucket. Example: principal
                                        // 20.00, shipping 3.99, commission -3.00 and
                                        // fbaperunitfulfillmentfee -2.50 give productSales 20.00,
                                        // shippingCredits 3.99, sellingFees -3.00, fbaFees -2.50
                                        // and a total of 18.49.
                                        total = productSales + shippingCredits + giftwrapCredits + promotionalRebates + salesTaxCollected + sellingFees + fbaFees + otherTransactionFees + other;
                                        break;
                                    }
                                default:
                                    {
                                        // Empty types and the couponredemptionfee and servicefee
                                        // types are passed over without an error row; any other
                                        // unknown type gets one.
                                        if (!string.IsNullOrEmpty(settlement.TransactionType)
                                            && settlement.TransactionType.ToLower() != "couponredemptionfee"
                                            && settlement.TransactionType.ToLower() != "servicefee")

                                        {
                                            AddFileUploadError("Az Order Id: " + settlement.AzOrderId
                                                + " Sku: " + (string.IsNullOrEmpty(settlement.Sku) ? " " : settlement.Sku)
                                                + " has unknown transaction type of: " + settlement.TransactionType, fileUploadId);
                                        }
                                        break;
                                    }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Uses ex.Message only, so the error row has no stack trace;
                            // processing still continues to the save step for this group.
                            AddFileUploadError("Error processing Az Order Id: " + settlement.AzOrderId 
                                + " Sku: " + settlement.Sku 
                                + " Transaction Type: " + settlement.TransactionType
                                + ". Error: "
                                + ex.Message.ToString(), fileUploadId);
                        }

                        // dbRecord is reset for each group. This second step has its own try, so a
                        // classification error above still lets the group be saved.
                        AmazonSettlementTransactionNew dbRecord = null;
                        try
                        {
                            using (var dalModel = new VaultDataLayer.Models.OrderRepository())
                            {
                                // Stored transactions for the order are filtered in memory by type
                                // ignoring case, settlement id, SKU and quantity. SingleOrDefault
                                // throws when two records match, and the surrounding catch records
                                // that for this group.
                                dbRecord = dalModel.GetAmazonSettlementTransactions(settlement.AzOrderId).ToList()
                                    .Where(a => a.Type.ToUpper() == transactionType.ToUpper()
                                        && a.SettlementId == settlement.SettlementId
                                        && a.Sku == sku
                                        && a.Quantity == quantity)
                                        .SingleOrDefault();
                            }

                            // When no stored match exists, an insert is counted and a new record
                            // is built with the same key fields as the lookup; the group's posted
                            // date becomes the transaction date.
                            if (dbRecord == null)
                            {
                                ++insertedCount;

                                // The description falls back to the title of the first order line
                                // with the same seller SKU. Any failure there, including the
                                // absence of such a line, is swallowed and leaves the description
                                // null.
                                if (string.IsNullOrEmpty(description))
                                {
                                    try
                                    {
                                        using (var dalOrder = new AmazonOrderRepository())
                                        {
                                            description = dalOrder.AllLinesForOrder(settlement.AzOrderId).Where(l => l.SellerSku == sku).FirstOrDefault().Title;
                                        }
                                    }
                                    catch (Exception ex) { }
                                }

                                dbRecord = new AmazonSettlementTransactionNew()
                                {
                                    AmazonOrderId = settlement.AzOrderId,
                                    SettlementId = settlement.SettlementId,
                                    TransactionDate = settlement.PostedDate.Value,
                                    Type = transactionType,
                                    Sku = sku,
                                    Description = description,
                                    Quantity = quantity,
                                    ObjectState = ObjectState.InsertNew,
                                    CreateDate = DateTime.Now,
                                    CreateUser = General.ProcessorUserId,
                                    ModifyDate = DateTime.Now,
                                    ModifyUser = General.ProcessorUserId
                                };
                            }

                            // Each bucket is copied only if it differs from the stored value, and
                            // the record is saved only if at least one differed. Processing an
                            // unchanged file again therefore writes nothing for existing records.
                            bool recordWasUpdated = false;
                            if (dbRecord.ProductSales != productSales)
                            {
                                dbRecord.ProductSales = productSales;
                                recordWasUpdated = true;
                            }
                            if (dbRecord.ShippingCredits != shippingCredits)
                            {
                                dbRecord.ShippingCredits = shippingCredits;
                                recordWasUpdated = true;
                            }
                            if (dbRecord.GiftWrapCredits != giftwrapCredits)
                            {
                                dbRecord.GiftWrapCredits = giftwrapCredits;
                                recordWasUpdated = true;
                            }
                            if (dbRecord.PromotionalRebates != promotionalRebates)
                            {
                                dbRecord.PromotionalRebates = promotionalRebates;
                                recordWasUpdated = true;
                            }
                            if (dbRecord.SalesTaxCollected != salesTaxCollected)
                            {
                                dbRecord.SalesTaxCollected = salesTaxCollected;
                                recordWasUpdated = true;
                            }
                            if (dbRecord.SellingFees != sellingFees)
                            {
                                dbRecord.SellingFees = sellingFees;
                                recordWasUpdated = true;
                            }
                            if (dbRecord.FbaFees != fbaFees)
                            {
                                dbRecord.FbaFees = fbaFees;
                                recordWasUpdated = true;
                            }
                            if (dbRecord.OtherTransactionFees != otherTransactionFees)
                            {
                                dbRecord.OtherTransactionFees = otherTransactionFees;
                                recordWasUpdated = true;
                            }
                            if (dbRecord.Other != other)
                            {
                                dbRecord.Other = other;
                                recordWasUpdated = true;
                            }
                            if (dbRecord.Total != total)
                            {
                                dbRecord.Total = total;
                                recordWasUpdated = true;
                            }

                            if (recordWasUpdated)
                            {
                                // New records keep their InsertNew state; only existing ones
                                // switch to Modified, get new modify stamps and count as updates.
                                if (dbRecord.ObjectState != ObjectState.InsertNew)
                                {
                                    ++updatedCount;
                                    dbRecord.ObjectState = ObjectState.Modified;
                                    dbRecord.ModifyDate = DateTime.Now;
                                    dbRecord.ModifyUser = General.ProcessorUserId;
                                }

                                // Each save opens a new repository, so records saved before a
                                // failing group stay saved.
                                using (var dalOrder = new VaultDataLayer.Models.OrderRepository())
                                {
                                    dalOrder.InsertOrUpdateAmazonSettlementTransaction(dbRecord);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failure in the lookup or the save records an error row for this
                            // group, and the loop moves to the next group.
                            AddFileUploadError("An error orccured attempting to process transaction for " 
                                + " Az Order Id: " + settlement.AzOrderId
                                + " Sku: " + (string.IsNullOrEmpty(settlement.Sku) ? " " : settlement.Sku)
                                + " Transaction Type: " + settlement.TransactionType
                                + ".  Error: " +  ex.Message.ToString(), fileUploadId);
                        }
                    }
                }

                // Reached after all groups whatever the per-group errors, so the method returns
                // Completed unless an exception escapes the group loop.
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                // Reached only for exceptions outside the per-group try blocks, such as the
                // staged-line query or the grouping.
                ReportStatus(0, "Amazon Settlement File Upload has encountered an error: " + ex.ToString());
                AddFileUploadError("Amazon Settlement File Upload: Error has occured. Exception: " + ex.ToString(), fileUploadId);
                AddError("Amazon Settlementt File Upload: File Upload Error has occured. File Upload id " + fileUploadId.ToString() + ";  Exception: " + ex.ToString());
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                #region Update File Upload record with totals
                FileUpload fileUpload = null;
                using (FileUploadRepository dal = new FileUploadRepository())
                {
                    fileUpload = dal.FindById(fileUploadId);
                }
                if (fileUpload != null)
                {
                    fileUpload.TotalUpdates = updatedCount;
                    fileUpload.TotalInserts = insertedCount;

                    // Counts this upload's rows in the shared error list and treats a stored null
                    // total as zero, so null plus 3 gives 3.
                    int err = UploadErrors.Any(u => u.FileUploadId == fileUploadId) ? UploadErrors.Where(u => u.FileUploadId == fileUploadId).Count() : 0;
                    fileUpload.TotalErrors = fileUpload.TotalErrors.HasValue ? fileUpload.TotalErrors.Value + err : err;

                    fileUpload.ObjectState = ObjectState.Modified;

                    using (FileUploadRepository dal = new FileUploadRepository())
                    {
                        dal.InsertOrUpdate(fileUpload);
                    }
                }
                #endregion
                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    taskStatus = TaskStatusEnum.Completed;
                }
            }

            return taskStatus;
        }
        /// <summary>
        /// Builds and sends an HTML notification about one processed upload, with the uploading
        /// user as the sender and a fixed recipient. It sends only when the upload record and its
        /// creating user are both found and the record lookup did not throw; otherwise it sends
        /// nothing and returns a failure value, which DoWork ignores.
        /// </summary>
        TaskStatusEnum SendEmail(int FileUploadId, string TypeCode, TaskStatusEnum Status)
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;
            FileUpload FileUpload = null;
            User fileUploadUser = null;
            try
            {
                using (var dalFileUpload = new FileUploadRepository())
                {
                    // Reads the record after the handler and status writes, so the counters in the
                    // body reflect this run.
                    FileUpload = dalFileUpload.All.Where(x => x.FileUploadId == FileUploadId).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // A failed record read sets FailedNoNewFile, which the send condition below
                // rejects.
                result = TaskStatusEnum.FailedNoNewFile;
            }
            try
            {
                using (var dalUser = new UserRepository())
                {
                    // Finds the user whose id equals the upload's CreateUser.
                    fileUploadUser = dalUser.All.Where(x => x.UserId == FileUpload.CreateUser).FirstOrDefault();
                }

                if (FileUpload != null && fileUploadUser != null && result == TaskStatusEnum.Unkown)
                {
                    // The subject carries the type code and the file name; the totals in the body
                    // come from the reloaded upload record.
                    string subject = string.Format("File Processed. Type: {0} ; FileName: {1}", TypeCode, FileUpload.FileName);
                    // The user's UserName is used as the sender address.
                    string fromAddress = fileUploadUser.UserName;
                    string fromName = "processor@mailer.example";
                    StringBuilder body = new StringBuilder();

                    body.AppendFormat("Hello {0}, <br />", fileUploadUser.FirstName);
                    body.AppendFormat("The file {0} has finished processing at {1}. <br /><br />", FileUpload.FileName, DateTime.Now.ToString());
                    // Status is the name of the handler's result, for example Completed, Failed,
                    // or Unkown for an unrecognised type code.
                    body.AppendFormat("Status: {0} <br />", Status.ToString());
                    body.AppendFormat("Total Records: {0} <br />", FileUpload.TotalRecords);
                    body.AppendFormat("Total Inserts: {0} <br />", FileUpload.TotalInserts);
                    body.AppendFormat("Total Updates: {0} <br />", FileUpload.TotalUpdates);
                    body.AppendFormat("Total Errors : {0} <br />", FileUpload.TotalErrors);
                    body.AppendFormat("File UploadID: {0} <br />", FileUpload.FileUploadId);
                    body.AppendFormat("File Type: {0} <br />", TypeCode);
                    body.AppendFormat("File Name: {0} <br />", FileUpload.FileName);
                    // Lists this run's in-memory errors for the upload. Each entry shows its
                    // ReferenceNo (a line position, staged row id or N/A) followed by the message,
                    // appended to the HTML as is.
                    if (UploadErrors.Any(u => u.FileUploadId == FileUploadId))
                    {
                        body.Append("Errors while performing " + TaskName + " <br />");
                        body.Append("<ul>");
                        foreach (var error in UploadErrors.Where(u => u.FileUploadId == FileUploadId))
                        {

                            body.Append("<li>" + error.ReferenceNo + " : " + error.Error + "</li>");
                        }
                        body.Append("</ul>");
                    }

                    // Also lists error rows already stored for the upload. DoWork bulk-inserts
                    // this run's errors only after every upload is done, so this query does not
                    // include them. Any failure reading these rows is swallowed, and the email is
                    // sent without them.
                    try
                    {
                        List<FileUploadError> databaseUploadErrors = null;
                        using (FileUploadRepository dalFileUploadError = new FileUploadRepository())
                        {
                            databaseUploadErrors = dalFileUploadError.GetFileUploadErrors(FileUploadId);
                        }

                        if (databaseUploadErrors != null && databaseUploadErrors.Any())
                        {
                            body.Append("<ul>");
                            foreach (var error in databaseUploadErrors)
                            {

                                body.Append("<li>" + error.ReferenceNo + " : " + error.Error + "</li>");
                            }
                            body.Append("</ul>");
                        }
                    } catch (Exception ex) { }

                    string toaddress = "uploads@mailer.example";
                    using (var dalEmail = new EmailRepository()) {
                        // Sent through the email repository under the FileUpload category with the
                        // processor user id; the recipient is the same for every upload.
                        dalEmail.SendEmail("FileUpload", fromName, fromAddress, toaddress, subject, body.ToString(), General.ProcessorUserId);
                    }
                } else
                {
                    result = TaskStatusEnum.Failed;
                }
            }
            catch(Exception ex)
            {
                result = TaskStatusEnum.Failed;
            }

            // An unchanged result means the email was handed to the repository.
            if (result == TaskStatusEnum.Unkown)
            {
                result = TaskStatusEnum.Completed;
            }
            return result;
        }

        /// <summary>
        /// Stores the repository's queue in FileUploadToProcess and reports Completed only for a
        /// non-empty list. A null or empty list gives Failed, which DoWork reads as nothing to
        /// process.
        /// </summary>
        TaskStatusEnum GetFileUploadsToProcess()
        {
            #region Build file upload selector
            using (FileUploadRepository dalFileUpload = new FileUploadRepository())
            {
                FileUploadToProcess = dalFileUpload.GetFileUploadsToProcess();
            }
            #endregion

            if (FileUploadToProcess != null && FileUploadToProcess.Count > 0)
            {
                return TaskStatusEnum.Completed;
            }
            else
            { return TaskStatusEnum.Failed; }
        }

        /// <summary>
        /// Writes the status text and an error count through the repository. The count is zero
        /// unless useLocalErrorCount is set; then it is the number of in-memory errors for this
        /// upload, for example 5 after five flagged rows. Exceptions are swallowed and show only in
        /// the false return, which callers ignore.
        /// </summary>
        bool UpdateStatusAndErrorCount(int FileUploadId, string message, bool useLocalErrorCount = false)
        {
            try
            {
                int? errorCount = 0;
                if (useLocalErrorCount)
                {
                    errorCount = UploadErrors.Where(u => u.FileUploadId == FileUploadId).Count();
                }

                using (FileUploadRepository dal = new FileUploadRepository())
                {
                    dal.UpdateFileUploadStatusAndErrorCount(FileUploadId, message, General.ProcessorUserId, errorCount);
                }
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }
        /// <summary>
        /// Writes only the status text, with the processor user. Exceptions are swallowed and give
        /// false.
        /// </summary>
        bool UpdateStatus(int FileUploadId, string message)
        {
            try
            {
                using (FileUploadRepository dal = new FileUploadRepository())
                {
                    dal.UpdateFileUploadStatus(FileUploadId, message, General.ProcessorUserId);
                }
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Hands all work to one repository call with the upload id and the processor user. Any
        /// exception becomes one error row, one task error and a Failed result.
        /// </summary>
        TaskStatusEnum DoWalmartPayment(int fileUploadId)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            ReportStatus(0, "Processing Walmart Payment File Upload: " + fileUploadId.ToString());

            try
            {
                using (FileUploadRepository dal = new FileUploadRepository())
                {
                    dal.PerformFileUploadWalmartPaymentUpdates(fileUploadId, General.ProcessorUserId);
                }
                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                ReportStatus(0, "Walmart Payment File Upload has encountered an error: " + ex.ToString());
                AddFileUploadError("Walmart Payment File Upload: Error has occured. Exception: " + ex.ToString(), fileUploadId);
                AddError("Walmart Payment File Upload: File Upload Error has occured. File Upload id " + fileUploadId.ToString() + ";  Exception: " + ex.ToString());
                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    taskStatus = TaskStatusEnum.Completed;
                }
            }

            return taskStatus;
        }

        /// <summary>
        /// Processes one carrier invoice upload in three ordered steps: merge the uploaded invoices
        /// through a repository procedure, link the invoices still unlinked to orders, then update
        /// shipping costs and record totals, including how many invoices were linked. Returns
        /// Completed, or Failed if any step throws.
        /// </summary>
        TaskStatusEnum DoUps(int fileUploadId)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            DateTime startDate = DateTime.Now;
            int linkedCount = 0;

            ReportStatus(0, "Start to process UPS at " + startDate + " File Upload Id: " + fileUploadId.ToString());
            try
            {
                #region Perform UPS Invoice Match and Update
                ReportStatus(0, "Attempting UPS Invoice Updates at " + System.DateTime.Now);
                using (FileUploadRepository dalModel = new FileUploadRepository())
                {
                    // The merge receives the upload id and the processor user. If it throws, the
                    // later steps are skipped and the upload is reported Failed.
                    dalModel.spMergeUPSInvoices(fileUploadId, General.ProcessorUserId);
                }
                // Its return value is ignored. Lookup failures inside it go only to the task
                // errors, not to the upload's error rows, so this handler still returns Completed
                // in that case.
                PerformUpsUnmatchedUpdates(fileUploadId, out linkedCount);
                #endregion

                #region Perform Save Shipping Cost in Order
                ReportStatus(0, "Attempting UPS Invoice Order Updates");
                using (FileUploadRepository dalModel = new FileUploadRepository())
                {
                    // The shipping cost update receives only the processor user, not the upload
                    // id; the totals call receives the linked count and the start time.
                    dalModel.PerformFedExShippingCostUpdates(General.ProcessorUserId);
                    dalModel.SetCarrierInvoiceProcessingTotals(fileUploadId, linkedCount, startDate, General.ProcessorUserId);
                }
                #endregion

                taskStatus = TaskStatusEnum.Completed;
            }
            catch (Exception ex)
            {
                ReportStatus(0, "UPS Invoice Upload has encountered an error: " + ex.ToString());
                AddFileUploadError("UPS Invoice Upload: File Upload Error has occured. Exception: " + ex.ToString(), fileUploadId);
                AddError("UPS Invoice Upload: File Upload Error has occured. File Upload id " + fileUploadId + ";  Exception: " + ex.ToString());
                taskStatus = TaskStatusEnum.Failed;
            }

            // Elapsed time is reported whether or not the steps succeeded.
            ReportStatus(0, "UPS Invoice Uploads have finished processing. It took " + (DateTime.Now - startDate).TotalSeconds + " seconds.");

            return taskStatus;
        }

        /// <summary>
        /// Tries to link each unlinked invoice of the upload to exactly one order. linkedCount
        /// returns the number of invoices linked. The result is Failed when any lookup or the loop
        /// itself threw, and Completed otherwise.
        /// </summary>
        TaskStatusEnum PerformUpsUnmatchedUpdates(int fileUploadId, out int linkedCount)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            bool errorOccured = false;
            linkedCount = 0;
            var cnt = 0;

            try
            {
                List<spGetUnlinkedUpsInvoices_Result> invoices = null;

                using (VaultDataLayer.Models.FileImportRepository dal = new VaultDataLayer.Models.FileImportRepository())
                {
                    invoices = dal.GetUnlinkedUpsInvoices(fileUploadId).ToList();
                }

                // An upload with nothing left unlinked links zero invoices and returns Completed.
                if (invoices != null && invoices.Any())
                {
                    ReportStatus(0, "Processing " + invoices.Count().ToString() + " unlinked UPS Invoices");

                    foreach (var invoice in invoices)
                    {
                        cnt++;
                        // Progress is reported every 10 invoices.
                        if (cnt % 10 == 0)
                        {
                            ReportStatus(0, cnt.ToString() + " Unlinked Invoices processed");
                        }

                        // Reset for every invoice, so a match from the previous invoice is never
                        // reused.
                        int? internalOrderId = null;
                        int? vendorOrderId = null;
                        int? cnetDocumentId = null;
                        int? cnetPurchaseOrderId = null;

                        #region Find internal order id
                        // Both lookups run for every invoice, and each sets its ids only on a
                        // unique match. A lookup exception sets errorOccured but does not stop the
                        // loop.
                        FindInternalOrderId(invoice, ref internalOrderId, ref vendorOrderId, ref errorOccured);
                        #endregion Find int order id

                        #region Find CNET order id
                        FindCnetOrderId(invoice, ref cnetDocumentId, ref cnetPurchaseOrderId, ref errorOccured);
                        #endregion Find CNET order id

                        // An invoice is linked only when exactly one of the two sources matched,
                        // internal only or external only. When both matched or neither did, it
                        // stays unlinked and is not counted.
                        if (internalOrderId != null && cnetPurchaseOrderId == null)
                        {
                            #region Only Internal order was found
                            using (CarrierInvoiceReconciliationRepository dalMatch = new CarrierInvoiceReconciliationRepository())
                            {
                                // CarrierInvoiceReconciliationId.Value throws if that id is null.
                                // Unlike the lookups, this call has no per-invoice guard, so such
                                // an exception ends the loop through the outer catch.
                                dalMatch.UpdateInternalOrderSourceInfo(invoice.CarrierInvoiceReconciliationId.Value, (int)internalOrderId, (int?)vendorOrderId, General.ProcessorUserId, null, false);
                                ++linkedCount;
                            }
                            #endregion
                        }
                        else
                        {
                            if (internalOrderId == null && cnetPurchaseOrderId != null)
                            {
                                #region Only CNET order was found
                                using (CarrierInvoiceReconciliationRepository dalMatch = new CarrierInvoiceReconciliationRepository())
                                {
                                    dalMatch.UpdateCnetOrderSourceInfo(invoice.CarrierInvoiceReconciliationId.Value, (int)cnetPurchaseOrderId, (int?)cnetDocumentId, General.ProcessorUserId, null);
                                    ++linkedCount;
                                }
                                #endregion
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to PerformFedExUnmatchedUpdate: " + ex.Message);
                errorOccured = true;
            }
            finally
            {
                taskStatus = errorOccured ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Same three steps as DoUps, except that the invoice update returns a result code that
        /// decides whether the method continues. Returns Completed, or Failed when the code is not
        /// the success value or any step throws.
        /// </summary>
        TaskStatusEnum DoFedEx(int FileUploadId)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum taskResult = TaskStatusEnum.Unkown;
            Nullable<int> result;
            DateTime startDate = DateTime.Now;
            int linkedCount = 0;

            ReportStatus(0, "Start to process FedEx at " + startDate + " File Upload Id: " + FileUploadId);
            try
            {
                #region Perform Invoice Update
                result = null;
                ReportStatus(0, "Attempting FedEx Invoice Updates at " + System.DateTime.Now);
                using (FileUploadRepository dalModel = new FileUploadRepository())
                {
                    result = dalModel.PerformFedExInvoiceUpdates(FileUploadId, General.ProcessorUserId);
                }
                // Only -1 continues to linking. Every other value, including -2, 1, 0 and null,
                // throws the exception caught below, so the upload is reported Failed; a result of
                // 0, for example, falls to default.
                switch (result)
                {
                    case -1:
                        #region Process Unlinked Records
                        // Linking runs only on the success code, and its linkedCount feeds the
                        // totals call below.
                        PerformFedExUnmatchedUpdates(FileUploadId, out linkedCount);
                        taskResult = TaskStatusEnum.Completed;
                        #endregion
                        break;

                    case -2:
                    case 1:
                    default:
                        throw new Exception("Performing the Carrier Table Update has Failed!");
                }
                #endregion

                if (taskResult == TaskStatusEnum.Completed)
                {
                    #region Perform Save Shipping Cost in Order

                    ReportStatus(0, "Attempting FedEx Invoice Order Updates");
                    using (FileUploadRepository dalModel = new FileUploadRepository())
                    {
                        // Same order as DoUps: shipping costs first, then totals with the linked
                        // count and the start time.
                        dalModel.PerformFedExShippingCostUpdates(General.ProcessorUserId);
                        dalModel.SetCarrierInvoiceProcessingTotals(FileUploadId, linkedCount, startDate, General.ProcessorUserId);
                    }


                    #endregion

                    taskStatus = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, "FedEx Invoice Upload has encountered an error: " + ex.ToString());
                AddFileUploadError("FedEx Invoice Upload: File Upload Error has occured. Exception: " + ex.ToString(), FileUploadId);
                AddError("FedEx Invoice Upload: File Upload Error has occured. File Upload id " + FileUploadId + ";  Exception: " + ex.ToString());
                taskStatus = TaskStatusEnum.Failed;
            }


            ReportStatus(0, "FedEx Invoice Uploads have finished processing. It took " + (DateTime.Now - startDate).TotalSeconds + " seconds.");

            return taskStatus;
        }

        /// <summary>
        /// Same linking rules as PerformUpsUnmatchedUpdates, using the lookup overloads that take
        /// spGetUnlinkedFedExInvoices_Result.
        /// </summary>
        TaskStatusEnum PerformFedExUnmatchedUpdates(int fileUploadId, out int linkedCount)
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            bool errorOccured = false;
            linkedCount = 0;
            var cnt = 0;

            try
            {
                List<spGetUnlinkedFedExInvoices_Result> invoices = null;

                using (VaultDataLayer.Models.FileImportRepository dal = new VaultDataLayer.Models.FileImportRepository())
                {
                    invoices = dal.GetUnlinkedFedExInvoices(fileUploadId).ToList();
                }

                if (invoices != null && invoices.Any())
                {
                    ReportStatus(0, "Processing " + invoices.Count().ToString() + " unlinked FedEx Invoices");

                    foreach (var invoice in invoices)
                    {
                        cnt++;
                        if (cnt % 10 == 0)
                        {
                            ReportStatus(0, cnt.ToString() + " Unlinked Invoices processed");
                        }

                        int? internalOrderId = null;
                        int? vendorOrderId = null;
                        int? cnetDocumentId = null;
                        int? cnetPurchaseOrderId = null;

                        #region Find internal order id
                        FindInternalOrderId(invoice, ref internalOrderId, ref vendorOrderId, ref errorOccured);
                        #endregion Find int order id

                        #region Find CNET order id
                        FindCnetOrderId(invoice, ref cnetDocumentId, ref cnetPurchaseOrderId, ref errorOccured);
                        #endregion Find CNET order id

                        // As in the other loop, an invoice is linked only when exactly one source
                        // matched.
                        if (internalOrderId != null && cnetPurchaseOrderId == null)
                        {
                            #region Only Internal order was found
                            using (CarrierInvoiceReconciliationRepository dalMatch = new CarrierInvoiceReconciliationRepository())
                            {
                                dalMatch.UpdateInternalOrderSourceInfo(invoice.CarrierInvoiceReconciliationId.Value, (int)internalOrderId, (int?)vendorOrderId, General.ProcessorUserId, null, false);
                                ++linkedCount;
                            }
                            #endregion
                        }
                        else
                        {
                            if (internalOrderId == null && cnetPurchaseOrderId != null)
                            {
                                #region Only CNET order was found
                                using (CarrierInvoiceReconciliationRepository dalMatch = new CarrierInvoiceReconciliationRepository())
                                {
                                    dalMatch.UpdateCnetOrderSourceInfo(invoice.CarrierInvoiceReconciliationId.Value, (int)cnetPurchaseOrderId, (int?)cnetDocumentId, General.ProcessorUserId, null);
                                    ++linkedCount;
                                }
                                #endregion
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to PerformFedExUnmatchedUpdate: " + ex.Message);
                errorOccured = true;
            }
            finally
            {
                taskStatus = errorOccured ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Finds an external order by tracking number alone; every other criterion is passed as
        /// null. Ids are set only when exactly one match has Source CNET, compared
        /// case-sensitively; zero or several such matches leave the ref arguments unchanged.
        /// </summary>
        void FindCnetOrderId(spGetUnlinkedUpsInvoices_Result invoice, ref int? cnetDocumentId, ref int? cnetPurchaseOrderId, ref bool errorOccurred)
        {
            List<spGetCarrierInvoiceOrderMatches_Result> cnetOrders = null;

            try
            {
                using (CarrierInvoiceReconciliationRepository dal = new CarrierInvoiceReconciliationRepository())
                {
                    cnetOrders = dal.GetCarrierInvoiceOrderMatches(null, invoice.TrackingNo, null, null, null, null, null, null, null, null, null, null, null, null, null);
                }

                if (cnetOrders != null)
                {
                    if (cnetOrders.Where(m => m.Source == "CNET").Any())
                    {
                        if (cnetOrders.Where(m => m.Source == "CNET").Count() == 1)
                        {
                            var match = cnetOrders.Where(m => m.Source == "CNET").SingleOrDefault();

                            cnetDocumentId = match.SourceVendorOrderOrDocId;
                            cnetPurchaseOrderId = match.SourceOrderId;
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // On failure, only the task error list and the shared errorOccurred flag record
                // it; no upload error row is added.
                AddError("An error occurred attempting to link Unlinked UPS Invoice ID to CNET Order: " + invoice.UPSInvoiceMasterId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                cnetOrders = null;
            }
        }

        /// <summary>
        /// Same rule as the overload above, for the other invoice result type.
        /// </summary>
        void FindCnetOrderId(spGetUnlinkedFedExInvoices_Result invoice, ref int? cnetDocumentId, ref int? cnetPurchaseOrderId, ref bool errorOccurred)
        {
            List<spGetCarrierInvoiceOrderMatches_Result> cnetOrders = null;

            try
            {
                using (CarrierInvoiceReconciliationRepository dal = new CarrierInvoiceReconciliationRepository())
                {
                    cnetOrders = dal.GetCarrierInvoiceOrderMatches(null, invoice.TrackingNo, null, null, null, null, null, null, null, null, null, null, null, null, null);
                }

                if (cnetOrders != null)
                {
                    if (cnetOrders.Where(m => m.Source == "CNET").Any())
                    {
                        if (cnetOrders.Where(m => m.Source == "CNET").Count() == 1)
                        {
                            var match = cnetOrders.Where(m => m.Source == "CNET").SingleOrDefault();

                            cnetDocumentId = match.SourceVendorOrderOrDocId;
                            cnetPurchaseOrderId = match.SourceOrderId;
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to link Unlinked FedEx Invoice ID to CNET Order: " + invoice.FedExInvoiceId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                cnetOrders = null;
            }
        }

        /// <summary>
        /// Finds an internal order for an invoice by tracking number. With exactly one package for
        /// that number, the package's ship date in yyyyMMdd form must equal the text of the
        /// invoice's ShipmentDate, and the order's ship-to city and state must match the
        /// recipient's, ignoring case. With zero or several packages, it falls back to order
        /// adjustment shipments with that tracking number.
        /// </summary>
        void FindInternalOrderId(spGetUnlinkedUpsInvoices_Result invoice, ref int? internalOrderId, ref int? vendorOrderId, ref bool errorOccurred)
        {
            string poNo = null;

            try
            {
                List<VendorOrderPackage> orderPackages = null;
                using (VendorOrderRepository dal = new VendorOrderRepository())
                {
                    orderPackages = dal.FindVendorOrderPackageIncludingVendorOrder(invoice.TrackingNo).ToList();
                }
                // Exactly one package is required. Several packages for one tracking number are
                // handled like none and go to the adjustment fallback.
                if (orderPackages != null && orderPackages.Count() == 1)
                {
                    var package = orderPackages.SingleOrDefault();
                    // A null package ShipDate throws, and the catch records it as a lookup error.
                    if (package.ShipDate.Value.ToString("yyyyMMdd") == invoice.ShipmentDate.ToString())
                    {
                        if (!string.IsNullOrEmpty(poNo))
                        {
                            if (package.VendorOrder.PurchaseOrderNo == poNo)
                            {
                                internalOrderId = package.VendorOrder.InternalOrderId;
                                vendorOrderId = package.VendorOrder.VendorOrderId;
                            }
                        }
                        else
                        {
                            OrderAddress orderAddress = null;
                            using (OrderRepository dalOrderAddr = new OrderRepository())
                            {
                                orderAddress = dalOrderAddr.FindOrderShipToAddress(package.VendorOrder.InternalOrderId);
                            }
                            if (orderAddress != null && invoice.RecipientCity.ToUpper() == orderAddress.City.ToUpper() && invoice.RecipientState.ToUpper() == orderAddress.State.ToUpper())
                            {
                                internalOrderId = package.VendorOrder.InternalOrderId;
                                vendorOrderId = package.VendorOrder.VendorOrderId;
                            }
                        }
                    }
                }
                else
                {
                    List<OrderAdjustmentShipment> shipments = null;
                    using (OrderAdjustmentRepository dal = new OrderAdjustmentRepository())
                    {
                        shipments = dal.FindOrderAdjustmentShipmentsByTrackingNoIncludeOrderAdjustment(invoice.TrackingNo).ToList();
                    }
                    // Only a single adjustment shipment is used; its order id is set, and
                    // vendorOrderId stays null.
                    if (shipments != null && shipments.Any())
                    {
                        if (shipments.Count() == 1)
                        {
                            internalOrderId = shipments.SingleOrDefault().OrderAdjustment.OrderId;
                        }
                    }
                    return;
                }

                return;
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to link Unlinked UPS Invoice ID to Internal Order: " + invoice.UPSInvoiceMasterId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }
        }

        /// <summary>
        /// Finds an internal order for an invoice, trying in turn: a single package with the
        /// tracking number, a single vendor order with the customer reference, a single order
        /// adjustment shipment, and finally two rules for specific recipient companies. When a PO
        /// number is parsed from the references, a PO comparison replaces the address check.
        /// </summary>
        void FindInternalOrderId(spGetUnlinkedFedExInvoices_Result invoice, ref int? internalOrderId, ref int? vendorOrderId, ref bool errorOccurred)
        {
            string poNo = null;

            try
            {
                // For one shipper company, the PO is taken from the second or third original
                // reference by removing PO:. Only the prefix is removed, so any surrounding spaces
                // stay and must match the stored PO exactly.
                switch (invoice.ShipperCompany)
                {
                    case "TECH DATA CORPORATION":
                        if (!string.IsNullOrEmpty(invoice.OrigReference2) && invoice.OrigReference2.Contains("PO:"))
                        {
                            poNo = invoice.OrigReference2.Replace("PO:", "");
                        }
                        else if (!string.IsNullOrEmpty(invoice.OrigReference3) && invoice.OrigReference3.Contains("PO:"))
                        {
                            poNo = invoice.OrigReference3.Replace("PO:", "");
                        }

                        // A PO longer than eight characters after trimming is discarded:
                        // PO:12345678 gives 12345678 and is kept, while PO:123456789 gives nine
                        // characters and is dropped.
                        if (poNo != null && poNo.Trim().Length > 8)
                        {
                            poNo = null;
                        }
                        break;

                    default:
                        break;

                }

                List<VendorOrderPackage> orderPackages = null;
                using (VendorOrderRepository dal = new VendorOrderRepository())
                {
                    orderPackages = dal.FindVendorOrderPackageIncludingVendorOrder(invoice.TrackingNo).ToList();
                }
                // As in the other overload, a package is used directly only when it is the single
                // one.
                if (orderPackages != null && orderPackages.Count() == 1)
                {
                    var package = orderPackages.SingleOrDefault();

                    // Same date rule as the other overload. With a PO, only the vendor order's PO
                    // is compared. Without one, the city, state and vendor order number must all
                    // match; the vendor order number is upper-cased, but CustReference is compared
                    // as given.
                    if (package.ShipDate.Value.ToString("yyyyMMdd") == invoice.ShipmentDate.ToString())
                    {
                        if (!string.IsNullOrEmpty(poNo)) {
                            if (package.VendorOrder.PurchaseOrderNo == poNo)
                            {
                                internalOrderId = package.VendorOrder.InternalOrderId;
                                vendorOrderId = package.VendorOrder.VendorOrderId;
                            }
                        }
                        else
                        {
                            OrderAddress orderAddress = null;
                            using (OrderRepository dalOrderAddr = new OrderRepository())
                            {
                                orderAddress = dalOrderAddr.FindOrderShipToAddress(package.VendorOrder.InternalOrderId);
                            }
                            if (orderAddress != null 
                                && invoice.RecipientCity.ToUpper() == orderAddress.City.ToUpper()
                                && invoice.RecipientState.ToUpper() == orderAddress.State.ToUpper()
                                && package.VendorOrder.VendorOrderNo.ToUpper() == invoice.CustReference)
                            {
                                internalOrderId = package.VendorOrder.InternalOrderId;
                                vendorOrderId = package.VendorOrder.VendorOrderId;
                            }
                        }
                    }
                }
                else 
                { 
                    // With zero or several packages, a customer reference other than N/A is looked
                    // up as a vendor order number. A single hit is then confirmed by PO, or by
                    // ship-to city and state.
                    if (!string.IsNullOrEmpty(invoice.CustReference) && invoice.CustReference != "N/A")
                    {
                        List<VendorOrder> vendorOrders = null;
                        using (VendorOrderRepository dalVendorOrder = new VendorOrderRepository())
                        {
                            vendorOrders = dalVendorOrder.FindByVendorOrderNo(invoice.CustReference).ToList();
                        }

                        // A single vendor order is required; zero or several leave the invoice
                        // unmatched.
                        if (vendorOrders != null && vendorOrders.Count() == 1)
                        {
                            var vendorOrder = vendorOrders.SingleOrDefault();
                            if (!string.IsNullOrEmpty(poNo))
                            {
                                if (vendorOrder.PurchaseOrderNo == poNo)
                                {
                                    internalOrderId = vendorOrder.InternalOrderId;
                                    vendorOrderId = vendorOrder.VendorOrderId;
                                }
                            }
                            else
                            {
                                OrderAddress orderAddress = null;
                                using (OrderRepository dalOrderAddr = new OrderRepository())
                                {
                                    orderAddress = dalOrderAddr.FindOrderShipToAddress(vendorOrder.InternalOrderId);
                                }
                                if (orderAddress != null && invoice.RecipientCity.ToUpper() == orderAddress.City.ToUpper() && invoice.RecipientState.ToUpper() == orderAddress.State.ToUpper())
                                {
                                    internalOrderId = vendorOrder.InternalOrderId;
                                    vendorOrderId = vendorOrder.VendorOrderId;
                                }
                            }
                        }
                    }
                    else
                    {
                        // No usable customer reference: the method falls back to order adjustment
                        // shipments, as in the other overload.
                        List<OrderAdjustmentShipment> shipments = null;
                        using (OrderAdjustmentRepository dal = new OrderAdjustmentRepository())
                        {
                            shipments = dal.FindOrderAdjustmentShipmentsByTrackingNoIncludeOrderAdjustment(invoice.TrackingNo).ToList();
                        }
                        if (shipments != null && shipments.Any())
                        {
                            if (shipments.Count() == 1)
                            {
                                internalOrderId = shipments.SingleOrDefault().OrderAdjustment.OrderId;
                            }
                        }
                        else
                        {
                            // Only when no adjustment shipment exists do two exact recipient
                            // company values get special rules; any other company leaves the
                            // invoice unmatched.
                            switch (invoice.RecipientCompany)
                            {
                                case "VANTAGE POINT CORP - BUYVPC":
                                    {
                                        // The shipper company text with RMA removed and trimmed
                                        // must be numeric, and is then used as an order id.
                                        // Example: RMA 1234 gives 1234, and order 1234 is linked
                                        // if it exists; vendorOrderId stays null.
                                        var possibleRmaNo = invoice.ShipperCompany.Contains("RMA") ? invoice.ShipperCompany.Replace("RMA", "").Trim() : null;
                                        if (!string.IsNullOrEmpty(possibleRmaNo) && possibleRmaNo.IsNumber())
                                        {
                                            using (OrderRepository dalOrd = new OrderRepository())
                                            {
                                                var order = dalOrd.FindById(Convert.ToInt32(possibleRmaNo));
                                                if (order != null)
                                                {
                                                    internalOrderId = order.OrderId;
                                                }
                                            }
                                        }
                                        break;
                                    }
                                case "VANTAGE POINT CORP":
                                    {
                                        // The third reference, with a marker word removed and
                                        // trimmed, is taken as a PO. It is kept only if it is at
                                        // most eight characters and contains a hyphen, and it is
                                        // linked only when exactly one vendor order has that PO.
                                        // Example: a remainder of 1234-56 has seven characters and
                                        // a hyphen, so it is looked up.
                                        if (!string.IsNullOrEmpty(invoice.OrigReference3) && invoice.OrigReference3.Contains("CALVINO"))
                                        {
                                            poNo = invoice.OrigReference3.Replace("CALVINO", "").Trim();
                                        }

                                        if (poNo != null && poNo.Trim().Length > 8)
                                        {
                                            poNo = null;
                                        }

                                        if (!string.IsNullOrEmpty(poNo) && poNo.Contains("-"))
                                        {
                                            List<VendorOrder> vendorOrders = null;
                                            using (VendorOrderRepository dalOrder = new VendorOrderRepository())
                                            {
                                                vendorOrders = dalOrder.FindByPurchaseOrderNo(poNo).ToList();
                                                if (vendorOrders != null && vendorOrders.Count() == 1)
                                                {
                                                    internalOrderId = vendorOrders.SingleOrDefault().InternalOrderId;
                                                    vendorOrderId = vendorOrders.SingleOrDefault().VendorOrderId;
                                                }
                                            }
                                        }

                                        break;
                                    }
                            }
                        }

                    }
                }

                return;
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to link Unlinked FedEx Invoice ID to Internal Order: " + invoice.FedExInvoiceId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }
        }
        /// <summary>
        /// Appends one error row to the shared UploadErrors list; nothing is saved until the bulk
        /// insert in DoWork. ReferenceNo is the given number as text, or N/A when none is given: 42
        /// gives 42, and null gives an empty string from ToString and so N/A. Credit-line handlers
        /// pass staged row ids here, and vendor-invoice validation passes line positions.
        /// </summary>
        private void AddFileUploadError(string message, int FileUploadId = 0, Nullable<int> lineNo = null)
        {
            var e = new FileUploadError();
            e.ObjectState = ObjectState.InsertNew;
            e.FileUploadId = FileUploadId;
            e.ReferenceNo = !string.IsNullOrWhiteSpace(lineNo.ToString()) ? lineNo.ToString() : "N/A";
            e.Error = message;
            e.CreateDate = DateTime.Now;
            e.CreateUser = General.ProcessorUserId;
            UploadErrors.Add(e);
        }

        /// <summary>
        /// Builds the same row but appends it to the caller's list instead of the shared one. The
        /// list is passed by ref but only added to, so the caller's reference is never replaced.
        /// </summary>
        private void AddFileUploadError(ref List<FileUploadError> errorList, string message, int FileUploadId = 0, Nullable<int> lineNo = null)
        {
            var e = new FileUploadError();
            e.ObjectState = ObjectState.InsertNew;
            e.FileUploadId = FileUploadId;
            e.ReferenceNo = !string.IsNullOrWhiteSpace(lineNo.ToString()) ? lineNo.ToString() : "N/A";
            e.Error = message;
            e.CreateDate = DateTime.Now;
            e.CreateUser = General.ProcessorUserId;
            errorList.Add(e);
        }
    }
}
