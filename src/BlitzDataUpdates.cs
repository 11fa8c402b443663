/*
 * Pushes finance records from the local database to the Blitz integration web service in one
 * scheduled pass, and reports the outcome by email. DoWork first checks the new orders returned by
 * GetBlitzOrderInserts and keeps only those with a customer id, a sales rep id and an active rep.
 * It then calls the Process*Updates methods in a fixed order: sales reps, customers, orders, order
 * lines, purchase orders, purchase order lines, invoices (only in an evening window), supplier
 * bills, supplier credits and carrier bills. Each of these fetches changed rows by type name
 * through FinanceRepository and hands each row's id to a Process*Update method, which loads the
 * payload, submits it through the shared client and logs the response. Errors gather in the base
 * class through AddError, and DoWork's finally block sends the configuration, notification and
 * error emails and advances the task dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultDbModel;
using VaultDataLayer;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.IntegrationLibrary.Blitz;

namespace SyteFen
{
    /// <summary>
    /// Worker whose only entry point here is DoWork. The instance fields hold per-run state that
    /// DoWork sets up before any Process method runs and clears in its finally block. The private
    /// methods therefore depend on being called from inside a DoWork run, after the client and the
    /// new-order list have been assigned.
    /// </summary>
    class BlitzDataUpdates : BaseWorker
    {
        #region Class Variables and Properties
        /// <summary>
        /// Base address for the web service, read once from the BlitzApiUrl app setting in the
        /// constructor. It is passed to every client DoWork builds, so a change to the setting only
        /// takes effect for a new instance of the worker.
        /// </summary>
        string _blitzBaseUrl;
        /// <summary>
        /// Recipient of the configuration and action-notification emails. PopulateProperties resets
        /// it at the start of every run from the task parameters and falls back to a fixed address
        /// when the parameter is missing or empty.
        /// </summary>
        string _financeEmailAddress;
        /// <summary>
        /// Single client shared by every Process*Update method for all entity types. DoWork creates
        /// it only when the field is null, and the finally block sets it back to null, so in
        /// practice each run builds a fresh client from _blitzBaseUrl.
        /// </summary>
        BlitzIntegrationWebServiceClient _blitzWebServiceClient;
        /// <summary>
        /// New orders that passed all three validation checks in DoWork. ProcessSalesRepUpdates and
        /// ProcessCustomerUpdates derive from it the reps and customers still to create, and
        /// ProcessOrderUpdates submits each order in it, so it must be assigned before those calls.
        /// It is null between runs.
        /// </summary>
        List<spGetBlitzOrderInserts_Result> _newOrdersToProcess;
        /// <summary>
        /// Emails to send once the work is done, keyed by subject with the HTML body as value.
        /// ProcessOrderUpdate and ProcessPurchaseOrderUpdate add to it when a record is cancelled
        /// or deleted. Entries go in through Dictionary.Add, so a second entry with the same
        /// subject in one run throws instead of replacing the first.
        /// </summary>
        Dictionary<string, string> _financeStatusNotifications;
        /// <summary>
        /// Timestamp captured once at the start of DoWork. It decides whether the configuration
        /// email goes out and becomes the new TaskLastRunDate, so every time test in the finally
        /// block sees the moment the run started, not the moment the work finished.
        /// </summary>
        DateTime CurrentTaskRunDate;
        #endregion

        /// <summary>
        /// Reads only the service URL; the email address, the client and the per-run lists are all
        /// set up inside DoWork.
        /// </summary>
        public BlitzDataUpdates()
        {
            _blitzBaseUrl = System.Configuration.ConfigurationManager.AppSettings["BlitzApiUrl"];
        }

        /// <summary>
        /// Runs one full pass: validates new orders, pushes every entity type in dependency order,
        /// then sends the emails and updates the task dates in finally. Each Process method catches
        /// and records its own failures, so one failing type never stops the later ones. Only an
        /// exception outside them, such as from the initial-invoice-date step or the validation
        /// block, jumps to the catch and skips the remaining types.
        /// </summary>
        public override void DoWork()
        {
            // Taken before any work so that the 7:00 to 7:15 email window is judged on the start
            // time. A run that starts at 7:14 and ends at 7:30 still sends the configuration
            // email.
            CurrentTaskRunDate = DateTime.Now;
            // Must run before the finally block, which reads _financeEmailAddress for both kinds
            // of finance email.
            PopulateProperties();

            // Since the finally block always sets the field back to null, this condition holds on
            // every run and a new client is built each time.
            if (_blitzWebServiceClient == null)
            {
                _blitzWebServiceClient = new BlitzIntegrationWebServiceClient(_blitzBaseUrl);
            }

            // Reset to an empty list before the try. ProcessSalesRepUpdates,
            // ProcessCustomerUpdates and ProcessOrderUpdates then see an empty list, not null,
            // when there are no new orders or when the fetch below fails.
            _newOrdersToProcess = new List<spGetBlitzOrderInserts_Result>();
            // Created before the try because the finally block calls Any() on it even when the
            // work throws before any Process method has run.
            _financeStatusNotifications = new Dictionary<string, string>();

            // Collects the HTML lines describing orders that cannot be sent yet. The validation
            // block writes it to the status output, and the finally block emails it only inside
            // the morning window.
            var outputMessage = new StringBuilder();

            try
            {
                // Runs before anything else and has no inner try. If it throws, the outer catch
                // records the error and no entity type is processed in this run.
                using (var repo = new FinanceRepository())
                {
                    // Populate the Initial Invoice Date for Quickbooks Customers
                    repo.PopulateQuickBooksCustomerInitialInvoiceDate(BLL.General.ProcessorUserId);
                }

                ReportStatus(0, "Fetching data to send to Blitz");

                List<spGetBlitzOrderInserts_Result> newOrders = null;

                // A failed fetch is only written through ReportStatus, not AddError, and replaced
                // with an empty list. It therefore does not count as a task error, and all later
                // entity types still run, with no new orders.
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        newOrders = repo.GetBlitzOrderInserts();
                    }
                }
                catch (Exception e)
                {
                    ReportStatus(0, "Error occurred getting Blitz Order Inserts: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    newOrders = new List<spGetBlitzOrderInserts_Result>();
                }

                ReportStatus(0, newOrders.Count().ToString() + " new orders");

                // The three checks and the filter run only when new orders exist; otherwise
                // _newOrdersToProcess keeps the empty list assigned above.
                if (newOrders.Any())
                {
                    // process the new orders
                    // validate mappings - customer, sales rep
                    ReportStatus(0, "Checking for QB Customers needing configuration");

                    // First check: orders whose customer has no QuickBooksCustomerId. Each one is
                    // listed by DocumentCompanyName and document number.
                    if (newOrders.Where(i => !i.QuickBooksCustomerId.HasValue).Any())
                    {
                        // The message pieces use HTML line breaks because this text later becomes
                        // the body of the configuration email.
                        outputMessage.Append("The following Customers need to be configured in QuickBooks and uploaded into Vault before orders can be pushed into Blitz:<br />");

                        foreach (var customerWithoutQuickBooksId in newOrders.Where(i => !i.QuickBooksCustomerId.HasValue))
                        {
                            outputMessage.Append("- " + customerWithoutQuickBooksId.DocumentCompanyName + " (Order #" + customerWithoutQuickBooksId.DocumentNumber + ")<br />");
                        }
                        outputMessage.Append("<br /><br />");
                    }

                    ReportStatus(0, "Checking for QB Sales Reps needing configuration");

                    // Second check: customer id present but no QuickBooksSalesRepId. Requiring the
                    // customer id keeps these orders out of the first group, so no order appears
                    // in both lists.
                    if (newOrders.Where(i => i.QuickBooksCustomerId.HasValue && (!i.QuickBooksSalesRepId.HasValue)).Any())
                    {
                        outputMessage.Append("The following QB Customer does not have a Sales Rep assigned. Customer must be in QuickBooks and added to Vault before the following orders can be pushed into Blitz:<br />");
                        foreach (var customerWithoutSalesRep in newOrders.Where(i => i.QuickBooksCustomerId.HasValue && (!i.QuickBooksSalesRepId.HasValue)))
                        {
                            outputMessage.Append("- " + customerWithoutSalesRep.QuickBooksCustomerName + " (Order #" + customerWithoutSalesRep.DocumentNumber + ")<br />");
                        }
                        outputMessage.Append("<br /><br />");
                    }

                    ReportStatus(0, "Checking for QB Sales Reps that are inactive");

                    // Third check: both ids present but SalesRepUserActive is null or false. A
                    // null flag counts as inactive, so it holds the order back exactly as false
                    // does. The first two conditions again keep the three groups disjoint.
                    if (newOrders.Where(i => i.QuickBooksCustomerId.HasValue && i.QuickBooksSalesRepId.HasValue && (!i.SalesRepUserActive.HasValue || !i.SalesRepUserActive.Value)).Any())
                    {
                        outputMessage.Append("The following QuickBooks Customers are assigned to Sales Reps are marked inactive in Vault. QB Customer needs to be updated before orders can be pushed into Blitz:<br />");
                        foreach (var customerSalesRepInactive in newOrders.Where(i => i.QuickBooksCustomerId.HasValue && i.QuickBooksSalesRepId.HasValue && (!i.SalesRepUserActive.HasValue || !i.SalesRepUserActive.Value)))
                        {
                            outputMessage.Append("- " + customerSalesRepInactive.QuickBooksCustomerName + " Rep: " + customerSalesRepInactive.QuickBooksSalesRepFullName + " (Order #" + customerSalesRepInactive.DocumentNumber + ") " + Environment.NewLine);
                        }
                        outputMessage.Append(Environment.NewLine);
                    }

                    // Written to status only when at least one check found something; the same
                    // text feeds the email in the finally block.
                    if (outputMessage.Length > 0)
                    {
                        // The text is reported in full here on every run, while the email is
                        // limited to the morning window.
                        ReportStatus(0, outputMessage.ToString());
                    }

                    // Keeps exactly the orders that failed none of the three checks. Example: four
                    // new orders, one without a customer id, one without a rep id, one with
                    // SalesRepUserActive null and one with everything set, leave a single order to
                    // process. The other three are not sent in this run.
                    _newOrdersToProcess = newOrders.Where(i => i.QuickBooksCustomerId.HasValue && i.QuickBooksSalesRepId.HasValue && (i.SalesRepUserActive.HasValue && i.SalesRepUserActive.Value)).ToList();
                }

                // these need to happen first to have correct integration Id for following loop (for ordered objects)
                ProcessSalesRepUpdates();
                // Customers follow sales reps because the request built in ProcessCustomerUpdate
                // carries the customer's BlitzSalesRepId and SalesRepInitials. Orders follow both,
                // and each line type follows its header.
                ProcessCustomerUpdates();
                // ProcessOrderUpdates reads _newOrdersToProcess, so the validation above must
                // already have set it.
                ProcessOrderUpdates();
                ProcessOrderLineUpdates();
                // Purchase orders run after the sales order lines and before their own lines;
                // supplier bills, supplier credits and carrier bills come at the end of the
                // sequence.
                ProcessPurchaseOrderUpdates();
                ProcessPurchaseOrderLineUpdates();
                // Window bounds as times of day. Both comparisons below are strict, so exactly
                // 19:00:00.000 and 23:00:00.000 fall outside the window.
                var startTime = new TimeSpan(19, 0, 0);  // 7pm
                var endTime = new TimeSpan(23, 0, 0);    // 11pm

                // Reads the clock again instead of using CurrentTaskRunDate, so the test reflects
                // the time after the earlier types have finished, not the start of the run.
                var currentTime = DateTime.Now;
                // Example: a run reaching this point at 21:30 has a TimeOfDay between 19:00 and
                // 23:00, so invoices are sent. At 7:05 or at 23:10 the call is skipped and invoice
                // changes wait for a run inside the window.
                if (currentTime.TimeOfDay > startTime && currentTime.TimeOfDay < endTime)
                {
                    // this is to process CNET Invoices that are processed after 7pm.  During this time, all data should have already been sent to Blitz and Statement 
                    // creation should be complete.
                    ProcessInvoiceUpdates();
                }
                // Supplier bills, supplier credits and carrier bills run on every pass, whatever
                // the time of day.
                ProcessSupplierBillUpdates();
                ProcessSupplierCreditUpdates();
                ProcessCarrierBillUpdates();

                // Last step. It catches its own errors, so a failure here is recorded without
                // changing the path through the finally block.
                ProcessDataConfigurationReport();
            }
            catch (Exception ex)
            {
                // Records the error so the finally block sends the error email and, if the status
                // is still Unkown, marks the task CompletedWithErrors.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                // send email with output for configuration if any - only if 7:00 - 7:15 am (which is when this worker runs normally)
                StringBuilder sbFinanceEmail = new StringBuilder();

                // The configuration email needs both something to report and a run that started
                // between 7:00 and 7:15. At any other time the same messages reach only
                // ReportStatus.
                if (outputMessage.Length > 0)
                {
                    // Minute <= 15 includes the whole of minute 15, so a start at 7:15:59
                    // qualifies and a start at 7:16:00 does not. Hour == 7 uses the 24-hour clock,
                    // so 19:05 does not qualify.
                    if (this.CurrentTaskRunDate.Hour == 7 && this.CurrentTaskRunDate.Minute <= 15)
                    {
                        ReportStatus(0, "Sending Finance Validation Email");
                        sbFinanceEmail = new StringBuilder();
                        // The heading names the task and the run's start time, followed by the
                        // collected HTML messages.
                        sbFinanceEmail.Append("Required Configuration while performing " + this.TaskName + " on " + this.CurrentTaskRunDate.ToShortDateString() + " " + this.CurrentTaskRunDate.ToShortTimeString() + "<br /><br />");
                        sbFinanceEmail.Append(outputMessage.ToString());

                        using (var repo = new EmailRepository())
                        {
                            // Sent to _financeEmailAddress with null in the fourth argument. The
                            // notification emails below put a fixed address in that position.
                            repo.SendEmail("BlitzDataNotification", "processor@company.example", _financeEmailAddress, null, "Blitz Data Configuration Needed", sbFinanceEmail.ToString(), BLL.General.ProcessorUserId);
                        }
                    }
                }

                // Sends one email per dictionary entry, with the key as subject and the value as
                // body, and opens a new EmailRepository for each send. These go out even when the
                // work above threw, for whatever entries were added before the failure.
                if (_financeStatusNotifications.Any())
                {
                    ReportStatus(0, "Sending Finance Blitz Action Notifications");

                    foreach (var notification in _financeStatusNotifications)
                    {
                        using (var repo = new EmailRepository())
                        {
                            // Same sender and recipient as the configuration email, plus a fixed
                            // address in the fourth argument. The subject and body come straight
                            // from the notification entry.
                            repo.SendEmail("BlitzActionNotification", "processor@company.example", _financeEmailAddress, "finance.admin@company.example", notification.Key, notification.Value, BLL.General.ProcessorUserId);
                        }
                    }
                }

                // send error email if needed
                if (TaskErrors.Any())
                {
                    // A new StringBuilder replaces the configuration text, so the error email
                    // holds only the error list. The body is an HTML list with one item for each
                    // recorded error.
                    sbFinanceEmail = new StringBuilder();
                    sbFinanceEmail.Append("Errors while performing " + this.TaskName + "<br />");
                    sbFinanceEmail.Append("<ul>");
                    foreach (var error in TaskErrors)
                    {
                        sbFinanceEmail.Append("<li>" + error + "</li>");
                    }
                    sbFinanceEmail.Append("</ul>");
                    // TaskLastRunDate still holds the previous run's date here, because it is only
                    // moved to CurrentTaskRunDate after this block. Reading .Value requires the
                    // base class to have set it.
                    sbFinanceEmail.Append("Task Last Run Date: " + this.TaskLastRunDate.Value.ToShortDateString() + " " + this.TaskLastRunDate.Value.ToShortTimeString());

                    // The error report goes out twice: once through SendErrorEmail with the
                    // processor and task names, and once directly to a fixed address with the task
                    // name in the subject.
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(BLL.General.ProcessorName, this.TaskName, sbFinanceEmail.ToString());

                    Email.SendEmail("finance.admin@company.example", null, BLL.General.ProcessorName, this.TaskName + " Errors", sbFinanceEmail.ToString(), false, null);

                    // Only an Unkown status is upgraded to CompletedWithErrors. A status already
                    // set elsewhere, such as Failed, is kept. With no errors at all, the else
                    // branch forces Completed.
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    this.TaskStatus = TaskStatusEnum.Completed;
                }

                // TaskLastRunFileDate advances unless the status is Failed, while TaskLastRunDate
                // below always advances. The next run passes TaskLastRunDate to every
                // GetBlitzDataUpdates call, so it reads changes since this run's start time.
                if (this.TaskStatus != TaskStatusEnum.Failed)
                {
                    this.TaskLastRunFileDate = this.CurrentTaskRunDate;
                }
                this.TaskLastRunDate = this.CurrentTaskRunDate;

                // Clears the per-run state. Calling a Process method outside DoWork would then
                // find null fields instead of the previous run's lists and client.
                _newOrdersToProcess = null;
                _financeStatusNotifications = null;
                _blitzWebServiceClient = null;
            }
        }

        #region Task Specific Methods
        /// <summary>
        /// Runs the repository's configuration report and turns any exception into a recorded
        /// error, so the exception never reaches DoWork's catch.
        /// </summary>
        private void ProcessDataConfigurationReport()
        {
            try
            {
                using (var repo = new FinanceRepository())
                {
                    repo.RunCnetConfigurationReport();
                }
            }
            catch (Exception ex)
            {
                AddError("Error Running CNET Configuration Report: " + ex.Message);
            }
        }

        /// <summary>
        /// Fetches the SupplierCredit rows changed since TaskLastRunDate and sends each through
        /// ProcessSupplierCreditUpdate. Rows without BlitzIntegrationId (creates) go first, then
        /// rows with one (updates). Both groups use the same per-item method; the split only orders
        /// the calls and the status text. Returns Failed if the fetch or any item failed, otherwise
        /// Completed, and a failing item never stops the loop.
        /// </summary>
        private TaskStatusEnum ProcessSupplierCreditUpdates()
        {
            ReportStatus(0, "Processing Supplier Credit Updates");

            // Always overwritten in the finally block, so Unkown is never returned.
            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;

            // Starts as an empty list so a failed fetch leaves nothing to process instead of a
            // null list.
            List<spGetBlitzDataUpdates_Result> creditsToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // get the list of Credits to create and update
                try
                {
                    // A fetch failure is recorded and not rethrown. The list stays empty, so the
                    // method prints "No Supplier Credits to process" and still returns Failed.
                    using (var repo = new FinanceRepository())
                    {
                        // Passes the type name and the previous run's date. Each returned row
                        // carries DataId, the id handed to the per-item method, and
                        // BlitzIntegrationId, which decides whether the row counts as a create or
                        // an update.
                        creditsToProcess = repo.GetBlitzDataUpdates("SupplierCredit", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for SupplierCredits: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                // Treats a null result the same as an empty one.
                if (creditsToProcess != null && creditsToProcess.Any())
                {
                    // Creates first, meaning rows with no BlitzIntegrationId. Example: five rows,
                    // two of them with an id, give "Processing 3 New Supplier Credits" followed by
                    // two updates.
                    if (creditsToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + creditsToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Count().ToString() + " New Supplier Credits");

                        foreach (var update in creditsToProcess.Where(p => !p.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new supplier credits
                            if (!ProcessSupplierCreditUpdate(update.DataId))
                            {
                                // The inner test only ever sets the flag to true. One failure
                                // marks the method Failed, but the loop goes on with the next
                                // credit.
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No NEW Supplier Credits to process");
                    }

                    // Updates second, over the same fetched list with the opposite filter. The two
                    // filters are complements, so each row is submitted exactly once.
                    if (creditsToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + creditsToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " Supplier Credit UPDATES");

                        foreach (var update in creditsToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new supplier credits
                            if (!ProcessSupplierCreditUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No UPDATES to Supplier Credits to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No Supplier Credits to process");
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the per-item calls, such as during the filtering
                // and counting. The per-item methods catch their own exceptions and return false.
                AddError("Error occurred attempting to process Supplier Credits: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                // Deriving the status in finally means both the normal path and the catch path
                // return Failed or Completed, never Unkown.
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                creditsToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Same create-then-update pattern as ProcessSupplierCreditUpdates, applied to SupplierBill
        /// rows. Each row's DataId goes to ProcessSupplierBillUpdate as a vendor invoice statement
        /// id.
        /// </summary>
        private TaskStatusEnum ProcessSupplierBillUpdates()
        {
            ReportStatus(0, "Processing Supplier Bill Updates");

            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;

            List<spGetBlitzDataUpdates_Result> billsToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // get the list of Bills to create and update
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        // Same type-name lookup as the other methods, here "SupplierBill", bounded
                        // by the previous run's date.
                        billsToProcess = repo.GetBlitzDataUpdates("SupplierBill", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for SupplierBills: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                // An empty or null result only produces a status line and leaves the method's
                // outcome Completed, unless the fetch itself failed.
                if (billsToProcess != null && billsToProcess.Any())
                {
                    if (billsToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + billsToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Count().ToString() + " NEW Supplier Bills");

                        // New bills first; any bill that fails is recorded by the per-item method,
                        // and the loop continues with the next one.
                        foreach (var update in billsToProcess.Where(p => !p.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new supplier bills
                            if (!ProcessSupplierBillUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No NEW Supplier Bills to process");
                    }

                    if (billsToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + billsToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " Supplier Bill UPDATES");

                        // Updates reuse ProcessSupplierBillUpdate. The per-item method sends the
                        // data it loads for the id and does not distinguish create from update
                        // itself.
                        foreach (var update in billsToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new supplier bills
                            if (!ProcessSupplierBillUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No UPDATES to Suplier Bills to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No Supplier Bills to process");
                }
            }
            catch (Exception ex)
            {
                // Only reached for exceptions outside the per-item calls; those are recorded here
                // and the method returns Failed.
                AddError("Error occurred attempting to process Supplier Bills: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                billsToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Same create-then-update pattern for CarrierBill rows. Here DataId is passed to
        /// ProcessCarrierBillUpdate as a carrier invoice reconciliation id, not a vendor invoice
        /// statement id.
        /// </summary>
        private TaskStatusEnum ProcessCarrierBillUpdates()
        {
            ReportStatus(0, "Processing Carrier Bill Updates");

            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;

            List<spGetBlitzDataUpdates_Result> carrierBillsToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // get the list of Carrier Bills to create and update
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        // The type name "CarrierBill" selects carrier records; a failure here is
                        // recorded and leaves the list empty.
                        carrierBillsToProcess = repo.GetBlitzDataUpdates("CarrierBill", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for CarrierBills: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                if (carrierBillsToProcess != null && carrierBillsToProcess.Any())
                {
                    // Rows without BlitzIntegrationId are submitted first; the counts in the
                    // status text come from the same filter that drives the loop.
                    if (carrierBillsToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + carrierBillsToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Count().ToString() + " NEW Carrier Bills");

                        foreach (var update in carrierBillsToProcess.Where(p => !p.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new Carrier bills
                            if (!ProcessCarrierBillUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No NEW Carrier Bills to process");
                    }

                    // Rows that already have an integration id are re-submitted after all creates
                    // have finished.
                    if (carrierBillsToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + carrierBillsToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " Carrier Bill UPDATES");

                        foreach (var update in carrierBillsToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new Carrier bills
                            if (!ProcessCarrierBillUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No UPDATES to Carrier Bills to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No Carrier Bills to process");
                }
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Carrier Bills: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                carrierBillsToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Same create-then-update pattern for Invoice rows, with DataId passed to
        /// ProcessInvoiceUpdate as a CNET document id. DoWork calls this only inside its evening
        /// window. The TaskLastRunDate it passes belongs to the previous run of the whole task,
        /// which may be a daytime run that skipped invoices.
        /// </summary>
        private TaskStatusEnum ProcessInvoiceUpdates()
        {
            ReportStatus(0, "Processing Invoice Updates");

            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;

            List<spGetBlitzDataUpdates_Result> invoicesToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // get the list of Invoices to create and update
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        // Reads Invoice rows changed since the previous run, whether or not that
                        // run was in the invoice window.
                        invoicesToProcess = repo.GetBlitzDataUpdates("Invoice", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for Invoices: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                if (invoicesToProcess != null && invoicesToProcess.Any())
                {
                    // New invoices first, then updates; each one goes through the same per-item
                    // method.
                    if (invoicesToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + invoicesToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Count().ToString() + " NEW Invoices");

                        foreach (var update in invoicesToProcess.Where(p => !p.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new Invoice bills
                            if (!ProcessInvoiceUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No NEW Invoices to process");
                    }

                    if (invoicesToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + invoicesToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " Invoice UPDATES");

                        foreach (var update in invoicesToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new Invoice bills
                            if (!ProcessInvoiceUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No UPDATES to Invoices to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No Invoices to process");
                }
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Invoice Updates: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                invoicesToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Same create-then-update pattern for PurchaseOrderLine rows. DataId goes to
        /// ProcessPurchaseOrderLineUpdate as a CNET purchase order product id. DoWork calls this
        /// after ProcessPurchaseOrderUpdates, so headers created in this run are sent before their
        /// lines.
        /// </summary>
        private TaskStatusEnum ProcessPurchaseOrderLineUpdates()
        {
            ReportStatus(0, "Processing Purchase Order Line Updates");

            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;

            List<spGetBlitzDataUpdates_Result> purchaseOrderLinesToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // get the list of POs to create and update
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        // Fetch keyed by "PurchaseOrderLine"; a failure leaves the list empty, so
                        // no lines are sent and the method returns Failed.
                        purchaseOrderLinesToProcess = repo.GetBlitzDataUpdates("PurchaseOrderLine", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for PurchaseOrderLine: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                if (purchaseOrderLinesToProcess != null && purchaseOrderLinesToProcess.Any())
                {
                    // Lines without BlitzIntegrationId are creates; the rest, handled further
                    // down, are updates.
                    if (purchaseOrderLinesToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + purchaseOrderLinesToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Count().ToString() + " NEW Purchase Order Lines");

                        foreach (var update in purchaseOrderLinesToProcess.Where(p => !p.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new PO Lines
                            if (!ProcessPurchaseOrderLineUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }

                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No NEW Purchase Order Lines to process");
                    }

                    // Second pass over the same list for lines that already have an integration
                    // id.
                    if (purchaseOrderLinesToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + purchaseOrderLinesToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " Purchase Order Line UPDATES");
                        foreach (var update in purchaseOrderLinesToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new PO Lines
                            if (!ProcessPurchaseOrderLineUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No UPDATES to Purchase Order Lines to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No Purchase Order Lines to process");
                }

            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Purchase Order Line Updates: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                purchaseOrderLinesToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Same create-then-update pattern for PurchaseOrder rows, with DataId passed to
        /// ProcessPurchaseOrderUpdate as a CNET purchase order id. Besides submitting, each
        /// per-item call may add a cancelled or deleted notification to
        /// _financeStatusNotifications, which DoWork emails at the end.
        /// </summary>
        private TaskStatusEnum ProcessPurchaseOrderUpdates()
        {
            ReportStatus(0, "Processing Purchase Order Updates");

            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;

            List<spGetBlitzDataUpdates_Result> purchaseOrdersToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // get the list of POs to create and update
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        // Purchase order rows changed since the previous run; they run after the
                        // sales orders and order lines in DoWork.
                        purchaseOrdersToProcess = repo.GetBlitzDataUpdates("PurchaseOrder", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for PurchaseOrders: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                if (purchaseOrdersToProcess != null && purchaseOrdersToProcess.Any())
                {
                    // New purchase orders first; a failure in one marks the method Failed and the
                    // loop continues.
                    if (purchaseOrdersToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + purchaseOrdersToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Count().ToString() + " NEW Purchase Orders");

                        foreach (var update in purchaseOrdersToProcess.Where(p => !p.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new POs
                            if (!ProcessPurchaseOrderUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No NEW Purchase Orders to process");
                    }

                    // Purchase orders already known to the service are re-sent with their current
                    // data.
                    if (purchaseOrdersToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + purchaseOrdersToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " Purchase Order UPDATES");
                        foreach (var update in purchaseOrdersToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new Pos
                            if (!ProcessPurchaseOrderUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No UPDATES to Purchase Orders to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No Purchase Orders to process");
                }
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Purchase Order Updates: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                purchaseOrdersToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Same create-then-update pattern for OrderLine rows, with DataId passed to
        /// ProcessOrderLineUpdate as a CNET document product id. It runs right after
        /// ProcessOrderUpdates, so order headers from this run are submitted before their lines.
        /// </summary>
        private TaskStatusEnum ProcessOrderLineUpdates()
        {
            ReportStatus(0, "Processing Order Line Updates");

            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;

            List<spGetBlitzDataUpdates_Result> orderLinesToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // get the list of OrderLines to create and update
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        // Lines are fetched by change date only. Unlike order headers, they are
                        // not filtered through the new-order validation in DoWork.
                        orderLinesToProcess = repo.GetBlitzDataUpdates("OrderLine", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for OrderLines: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                if (orderLinesToProcess != null && orderLinesToProcess.Any())
                {
                    // Order lines without an integration id are submitted as creates here, even
                    // when their order was held back by DoWork's validation.
                    if (orderLinesToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + orderLinesToProcess.Where(u => !u.BlitzIntegrationId.HasValue).Count().ToString() + " NEW Order Lines");

                        foreach (var update in orderLinesToProcess.Where(p => !p.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit new order lines
                            if (!ProcessOrderLineUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }

                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No NEW Order Lines to process");
                    }

                    // Lines that already have an integration id are sent after all the creates.
                    if (orderLinesToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + orderLinesToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " Order Lines UPDATES");
                        foreach (var update in orderLinesToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit order line updates
                            if (!ProcessOrderLineUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }

                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No UPDATES to Order Lines to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No Order Lines to process");
                }
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Order Line Updates: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                orderLinesToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Draws on two sources. New orders come only from _newOrdersToProcess and are submitted by
        /// CnetDocumentId. Updates come from the Order rows of GetBlitzDataUpdates, but only rows
        /// that already have a BlitzIntegrationId. Order rows without one are ignored here, so a
        /// new order is sent only after passing DoWork's validation.
        /// </summary>
        private TaskStatusEnum ProcessOrderUpdates()
        {
            ReportStatus(0, "Processing Order Updates");

            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;

            List<spGetBlitzDataUpdates_Result> ordersToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // PROCESS NEW ORDERS
                if (_newOrdersToProcess.Any())
                {
                    // The count shown covers validated orders only; orders held back by the checks
                    // in DoWork are not included.
                    ReportStatus(0, "Processing " + _newOrdersToProcess.Count().ToString() + " New Orders");

                    foreach (var newOrder in _newOrdersToProcess)
                    {
                        // hit the api to submit new order headers
                        if (!ProcessOrderUpdate(newOrder.CnetDocumentId))
                        {
                            // A failed order marks the method Failed but does not stop the
                            // remaining new orders or the update pass.
                            if (!errorOccurred)
                            {
                                errorOccurred = true;
                            }
                        }
                    }
                }
                else
                {
                    ReportStatus(0, "No NEW Orders to process");
                }

                // get the list of orders to create and update
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        // Fetched after the new orders are sent, so it runs even if some of those
                        // submissions failed.
                        ordersToProcess = repo.GetBlitzDataUpdates("Order", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for Orders: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                if (ordersToProcess != null && ordersToProcess.Any())
                {
                    // Only rows with BlitzIntegrationId are sent. There is no create branch from
                    // this list, unlike the bill and credit methods.
                    if (ordersToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + ordersToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " Order UPDATES");
                        foreach (var update in ordersToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit order header updates
                            if (!ProcessOrderUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }

                            }
                        }
                    }
                    else
                    {
                        // Reached when every fetched row lacks an integration id; those rows are
                        // skipped without an error.
                        ReportStatus(0, "No UPDATES to Orders to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No UPDATES to Orders to process");
                }
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Order Updates: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                ordersToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Same two-source pattern as ProcessOrderUpdates. New customers come from the validated
        /// new orders, and updates come from Customer rows that already have a BlitzIntegrationId.
        /// Both paths call ProcessCustomerUpdate with an id, new customers passing the
        /// QuickBooksCustomerId from the order and updates passing the row's DataId.
        /// </summary>
        private TaskStatusEnum ProcessCustomerUpdates()
        {
            ReportStatus(0, "Processing Customer Updates");

            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;
            List<spGetBlitzDataUpdates_Result> customersToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // PROCESS NEW CUSTOMERS From NEW Orders
                var newOrderQBCustomerIds = _newOrdersToProcess.Where(o => !o.BlitzCustomerIntegrationId.HasValue && o.QuickBooksCustomerId.HasValue).SelectMany(o => new[] { o.QuickBooksCustomerId.Value }).Distinct().ToArray();
                // The ids come from validated new orders whose customer has no
                // BlitzCustomerIntegrationId. Distinct submits each customer once, however many
                // orders it has. Example: orders for customers 5, 5 and 8, where 8 already has an
                // integration id, give [5].
                if (newOrderQBCustomerIds.Any())
                {
                    ReportStatus(0, "Processing " + newOrderQBCustomerIds.Count().ToString() + " NEW Customers");

                    // Runs after ProcessSalesRepUpdates, so a rep created in this run has been
                    // submitted before the customer request that refers to it.
                    foreach (var newOrderCustomerId in newOrderQBCustomerIds)
                    {
                        // hit the api to submit new customers 
                        if (!ProcessCustomerUpdate(newOrderCustomerId))
                        {
                            // One failed customer marks the method Failed; the remaining customers
                            // are still sent.
                            if (!errorOccurred)
                            {
                                errorOccurred = true;
                            }

                        }
                    }
                }
                else
                {
                    ReportStatus(0, "No NEW Customers to process");
                }

                // get the list of customers to create and update
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        // Customer rows changed since the previous run. Customers that are new to
                        // the service are not created from this list.
                        customersToProcess = repo.GetBlitzDataUpdates("Customer", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for Customers: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                if (customersToProcess != null && customersToProcess.Any())
                {
                    // Only rows with an integration id are updated here; rows without one are
                    // skipped without an error.
                    if (customersToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + customersToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " Customer UPDATES");
                        foreach (var update in customersToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit customer updates
                            if (!ProcessCustomerUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }

                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No UPDATES to Customers to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No UPDATES to Customer to process");
                }
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Customer Updates: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                customersToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Same two-source pattern, run first in DoWork. New reps are the distinct
        /// QuickBooksSalesRepId values of validated new orders whose rep has no
        /// BlitzSalesRepIntegrationId. Updates are SalesRep rows that already have a
        /// BlitzIntegrationId. Unlike the other methods, the new-rep branch writes no count to the
        /// status output.
        /// </summary>
        private TaskStatusEnum ProcessSalesRepUpdates()
        {
            ReportStatus(0, "Processing Sales Rep Updates");

            var vTaskStatus = TaskStatusEnum.Unkown;
            var errorOccurred = false;
            List<spGetBlitzDataUpdates_Result> salesRepsToProcess = new List<spGetBlitzDataUpdates_Result>();

            try
            {
                // PROCESS NEW SalesReps From NEW Orders
                var newOrderQBSalesRepIds = _newOrdersToProcess.Where(o => !o.BlitzSalesRepIntegrationId.HasValue && o.QuickBooksSalesRepId.HasValue).SelectMany(o => new[] { o.QuickBooksSalesRepId.Value }).Distinct().ToArray();
                // Example: new orders with reps 3, 3 and 7, where rep 7 already has an integration
                // id, give [3], so rep 3 is submitted once.
                if (newOrderQBSalesRepIds.Any())
                {
                    // hit the api to submit new Sales Rep 
                    foreach (var newOrderSalesRepId in newOrderQBSalesRepIds)
                    {
                        // New rep ids go through the same ProcessSalesRepUpdate used for updates
                        // below; the data it loads decides what is sent.
                        if (!ProcessSalesRepUpdate(newOrderSalesRepId))
                        {
                            if (!errorOccurred)
                            {
                                errorOccurred = true;
                            }

                        }
                    }
                }
                else
                {
                    ReportStatus(0, "No NEW Sales Reps to process");
                }

                // get the list of SalesReps to create and update
                try
                {
                    using (var repo = new FinanceRepository())
                    {
                        // Rep rows changed since the previous run; rows without an integration id
                        // are ignored in the pass below.
                        salesRepsToProcess = repo.GetBlitzDataUpdates("SalesRep", TaskLastRunDate);
                    }
                }
                catch (Exception e)
                {
                    AddError("Error occurred getting BlitzDataUpdates for SalesRep: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
                    errorOccurred = true;
                }

                if (salesRepsToProcess != null && salesRepsToProcess.Any())
                {
                    // Only reps already known to the service are updated from this list.
                    if (salesRepsToProcess.Where(u => u.BlitzIntegrationId.HasValue).Any())
                    {
                        ReportStatus(0, "Processing " + salesRepsToProcess.Where(u => u.BlitzIntegrationId.HasValue).Count().ToString() + " SalesRep UPDATES");
                        foreach (var update in salesRepsToProcess.Where(u => u.BlitzIntegrationId.HasValue))
                        {
                            // hit the api to submit Sales Rep updates
                            if (!ProcessSalesRepUpdate(update.DataId))
                            {
                                if (!errorOccurred)
                                {
                                    errorOccurred = true;
                                }

                            }
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No UPDATES to SalesReps to process");
                    }
                }
                else
                {
                    ReportStatus(0, "No UPDATES to SalesReps to process");
                }
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Sales Rep Updates: " + ex.Message);
                errorOccurred = true;
            }
            finally
            {
                vTaskStatus = errorOccurred ? TaskStatusEnum.Failed : TaskStatusEnum.Completed;
                salesRepsToProcess = null;
            }

            return vTaskStatus;
        }

        /// <summary>
        /// Loads the credit payload for one vendor invoice statement id, submits it through the
        /// shared client and logs the result. Returns false when no payload exists, when the client
        /// fills responseDesc or when an exception is thrown. A response whose Success is false is
        /// logged and recorded with AddError but does not by itself make the result false.
        /// </summary>
        private bool ProcessSupplierCreditUpdate(int vendorInvoiceStatementId)
        {
            // Both strings are passed by ref to the client, which can set the new Blitz id and an
            // error description. They start as null so an untouched value means "nothing
            // returned".
            var responseDesc = (string)null;
            var newBlitzSupplierCreditId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "Vendor Invoice Statement Id " + vendorInvoiceStatementId.ToString());

                #region Get Data
                spGetBlitzSupplierCreditData_Result supplierCreditData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // The repository is opened only for this read and disposed before the network
                    // call.
                    supplierCreditData = repo.GetBlitzSupplierCreditData(vendorInvoiceStatementId);
                }


                if (supplierCreditData != null)
                {
                    // Needs _blitzWebServiceClient, which DoWork creates before any Process method
                    // runs.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitSupplierCreditRequest(supplierCreditData, ref newBlitzSupplierCreditId, ref responseDesc);

                    // A non-empty responseDesc counts as a submission failure, whether or not a
                    // response object came back.
                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Supplier Credit Request for " + vendorInvoiceStatementId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    // A null response skips both logging and the Success check, so such an attempt
                    // leaves no row in the integration log.
                    if (blitzResponse != null)
                    {
                        // The log call records the local credit id, the type name, the Blitz id
                        // known before the call, the id the client returned, and the response's
                        // success flag, error code and description.
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(supplierCreditData.CalvinoSupplierCreditId.ToString(), "SupplierCredit", supplierCreditData.BlitzSupplierCreditId, newBlitzSupplierCreditId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        // Failed responses still become task errors, so they show up in the error
                        // email even though the method's return value is unaffected.
                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Supplier Credit Response for " + vendorInvoiceStatementId.ToString() + ": " + blitzResponse.Description);
                        }
                    }

                }
                else
                {
                    // A missing payload is a failure for this id; nothing is sent or logged.
                    AddError("No Blitz Supplier Credit Data record found for Vendor Invoice Statement Id " + vendorInvoiceStatementId.ToString());
                    errorOccurred = true;
                }


                #endregion
            }
            catch (Exception ex)
            {
                // Any exception from the repository, the client or the logging ends up here and
                // makes the method return false.
                AddError("Error occurred attempting to process Supplier Credit for  Vendor Invoice Statement Id " + vendorInvoiceStatementId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }

            // Inverts the flag, so true means this method recorded no failure of its own.
            return !errorOccurred;
        }

        /// <summary>
        /// Same load-submit-log sequence as ProcessSupplierCreditUpdate, for a supplier bill
        /// identified by a vendor invoice statement id. The result is false only for a missing
        /// payload, a non-empty responseDesc or an exception.
        /// </summary>
        private bool ProcessSupplierBillUpdate(int vendorInvoiceStatementId)
        {
            var responseDesc = (string)null;
            var newBlitzSupplierBillId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "Vendor Invoice Statement Id " + vendorInvoiceStatementId.ToString());

                #region Get Data
                spGetBlitzSupplierBillData_Result supplierBillData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // Loads the supplier bill payload; a null result is handled in the else branch
                    // below.
                    supplierBillData = repo.GetBlitzSupplierBillData(vendorInvoiceStatementId);
                }


                if (supplierBillData != null)
                {
                    // The client may set newBlitzSupplierBillId and responseDesc through the ref
                    // arguments.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitSupplierBillRequest(supplierBillData, ref newBlitzSupplierBillId, ref responseDesc);

                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Supplier Bill Request for " + vendorInvoiceStatementId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    // Logging happens only when the client returned a response object.
                    if (blitzResponse != null)
                    {
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(supplierBillData.CalvinoSupplierBillId.ToString(), "SupplierBill", supplierBillData.BlitzSupplierBillId, newBlitzSupplierBillId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        // A response with Success false is recorded as a task error but leaves
                        // errorOccurred unchanged.
                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Supplier Bill Response for " + vendorInvoiceStatementId.ToString() + ": " + blitzResponse.Description);
                        }
                    }

                }
                else
                {
                    AddError("No Blitz Supplier Bill Data record found for Vendor Invoice Statement Id " + vendorInvoiceStatementId.ToString());
                    errorOccurred = true;
                }


                #endregion
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Supplier Bill for  Vendor Invoice Statement Id " + vendorInvoiceStatementId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }

            return !errorOccurred;
        }

        /// <summary>
        /// Load-submit-log sequence for a carrier bill identified by a carrier invoice
        /// reconciliation id. The result follows the same rules as the other per-item methods.
        /// </summary>
        private bool ProcessCarrierBillUpdate(int carrierInvoiceReconciliationId)
        {
            var responseDesc = (string)null;
            var newBlitzCarrierBillId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "Carrier Invoice Reconciliation Id " + carrierInvoiceReconciliationId.ToString());

                #region Get Data
                spGetBlitzCarrierBillData_Result carrierBillData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // Loads the carrier bill payload for the reconciliation id passed in from
                    // ProcessCarrierBillUpdates.
                    carrierBillData = repo.GetBlitzCarrierBillData(carrierInvoiceReconciliationId);
                }


                if (carrierBillData != null)
                {
                    // The carrier bill payload is sent through the client's
                    // SubmitSupplierBillRequest and logged below under the CarrierBill type name.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitSupplierBillRequest(carrierBillData, ref newBlitzCarrierBillId, ref responseDesc);

                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Carrier Bill Request for " + carrierInvoiceReconciliationId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    // The log entry keeps the local carrier bill id and the Blitz id known before
                    // and after the call.
                    if (blitzResponse != null)
                    {
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(carrierBillData.CalvinoCarrierBillId.ToString(), "CarrierBill", carrierBillData.BlitzCarrierBillId, newBlitzCarrierBillId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Carrier Bill Response for " + carrierInvoiceReconciliationId.ToString() + ": " + blitzResponse.Description);
                        }
                    }

                }
                else
                {
                    AddError("No Blitz Carrier Bill Data record found for Carrier Invoice Reconciliation Id " + carrierInvoiceReconciliationId.ToString());
                    errorOccurred = true;
                }


                #endregion
            }
            catch (Exception ex)
            {
                // The reconciliation id is included in the message so the failing record can be
                // found.
                AddError("Error occurred attempting to process Carrier Bill for  Vendor Invoice Statement Id " + carrierInvoiceReconciliationId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }

            return !errorOccurred;
        }

        /// <summary>
        /// Load-submit-log sequence for one invoice identified by a CNET document id. It is reached
        /// only through ProcessInvoiceUpdates, and therefore only inside DoWork's evening window.
        /// </summary>
        private bool ProcessInvoiceUpdate(int cnetDocumentId)
        {
            var responseDesc = (string)null;
            var newBlitzInvoiceId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "CNET Document Id " + cnetDocumentId.ToString());

                #region Get Data
                spGetBlitzInvoiceData_Result invoiceData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // Loads the invoice payload for the document id; a null result is a recorded
                    // failure.
                    invoiceData = repo.GetBlitzInvoiceData(cnetDocumentId);
                }


                if (invoiceData != null)
                {
                    // The new Blitz invoice id and any error text come back through the ref
                    // arguments.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitInvoiceRequest(invoiceData, ref newBlitzInvoiceId, ref responseDesc);

                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Invoice Request for " + cnetDocumentId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    // Only a non-null response is logged and checked for Success.
                    if (blitzResponse != null)
                    {
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(invoiceData.CalvinoInvoiceId.ToString(), "Invoice", invoiceData.BlitzInvoiceId, newBlitzInvoiceId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Invoice Response for " + cnetDocumentId.ToString() + ": " + blitzResponse.Description);
                        }
                    }

                }
                else
                {
                    AddError("No Blitz Invoice Data record found for CNET DocumentId Order Id " + cnetDocumentId.ToString());
                    errorOccurred = true;
                }


                #endregion
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Invoice for CNET Document Id " + cnetDocumentId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }

            return !errorOccurred;
        }

        /// <summary>
        /// Load-submit-log sequence for one purchase order line identified by a CNET purchase order
        /// product id. It returns true unless the payload is missing, responseDesc is set or an
        /// exception is thrown.
        /// </summary>
        private bool ProcessPurchaseOrderLineUpdate(int cnetPurchaseOrderProductId)
        {
            var responseDesc = (string)null;
            var newBlitzPurchaseOrderLineId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "CNET Purchase Order Product Id " + cnetPurchaseOrderProductId.ToString());

                #region Get Data
                spGetBlitzPurchaseOrderLineData_Result orderLineData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // Loads the line payload; the local variable name is shared with the sales
                    // order line method, but the result type here is the purchase order line
                    // payload.
                    orderLineData = repo.GetBlitzPurchaseOrderLineData(cnetPurchaseOrderProductId);
                }


                if (orderLineData != null)
                {
                    // Sends the line and receives its Blitz id through the ref argument.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitPurchaseOrderLineRequest(orderLineData, ref newBlitzPurchaseOrderLineId, ref responseDesc);

                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Purchase Order Line Request for " + cnetPurchaseOrderProductId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    // The log entry uses the "PurchaseOrderLine" type name.
                    if (blitzResponse != null)
                    {
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(orderLineData.CalvinoPurchaseOrderLineId.ToString(), "PurchaseOrderLine", orderLineData.BlitzPurchaseOrderLineId, newBlitzPurchaseOrderLineId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Purchase Order Line Response for " + cnetPurchaseOrderProductId.ToString() + ": " + blitzResponse.Description);
                        }
                    }
                }
                else
                {
                    AddError("No Blitz Purchase Order Line Data record found for CNET Purchase Order Product Id " + cnetPurchaseOrderProductId.ToString());
                    errorOccurred = true;
                }

                #endregion
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Purchase Order Line for CNET Purchase Order Product Id " + cnetPurchaseOrderProductId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }

            return !errorOccurred;
        }

        /// <summary>
        /// Load-submit-log sequence for one purchase order, plus a status check. After submitting,
        /// a cancelled or deleted purchase order queues a notification email, because those
        /// statuses are not sent to the service.
        /// </summary>
        private bool ProcessPurchaseOrderUpdate(int cnetPurchaseOrderId)
        {
            var responseDesc = (string)null;
            var newBlitzPurchaseOrderId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "CNET Purchase Order Id " + cnetPurchaseOrderId.ToString());

                #region Get Data
                spGetBlitzPurchaseOrderData_Result poData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // Loads the purchase order payload, including Status, Deleted and
                    // PurchaseOrderNumber used in the check below.
                    poData = repo.GetBlitzPurchaseOrderData(cnetPurchaseOrderId);
                }


                if (poData != null)
                {
                    // Submission happens before the status check, so a cancelled or deleted order
                    // is still sent with its current data.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitPurchaseOrderRequest(poData, ref newBlitzPurchaseOrderId, ref responseDesc);

                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Purchase Order Request for " + cnetPurchaseOrderId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    // Logging and the Success check apply only when a response object came back.
                    if (blitzResponse != null)
                    {
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(poData.CalvinoPurchaseOrderId.ToString(), "PurchaseOrder", poData.BlitzPurchaseOrderId, newBlitzPurchaseOrderId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Purchase Order Response for " + cnetPurchaseOrderId.ToString() + ": " + blitzResponse.Description);
                        }
                    }

                    // Accepts both spellings, compared in lower case, so "Canceled" and
                    // "CANCELLED" both match. The cancelled test runs first, so a record that is
                    // both cancelled and deleted gets only the cancelled notification. This check
                    // runs even when the submission above failed.
                    if (poData.Status.ToLower() == "canceled" || poData.Status.ToLower() == "cancelled")
                    {
                        // The subject includes the purchase order number. If the same subject is
                        // added twice in one run, Dictionary.Add throws, the catch below records
                        // it and the method returns false.
                        _financeStatusNotifications.Add("CNET Purchase Order " + poData.PurchaseOrderNumber + " Cancelled - Blitz Action Needed", "Updates were sent to Blitz for this Purchase Order but the Purchase Order has been cancelled in CNET. We DO NOT send cancelled statuses to Blitz. Please update Blitz as needed.<br />Purchase Order Number: " + poData.PurchaseOrderNumber);
                    }
                    else if (poData.Deleted)
                    {
                        // Only reached when the status is not cancelled; the body gives the
                        // purchase order number for the manual follow-up.
                        _financeStatusNotifications.Add("CNET Purchase Order " + poData.PurchaseOrderNumber + " Deleted - Blitz Action Needed", "Updates were sent to Blitz for this Purchase Order but the Purchase Order has been Deleted in CNET. We DO NOT send deleted statuses to Blitz. Please update Blitz as needed.<br />Purchase Order Number: " + poData.PurchaseOrderNumber);
                    }
                }
                else
                {
                    AddError("No Blitz Purchase Order Data record found for CNET Purchase Order Id " + cnetPurchaseOrderId.ToString());
                    errorOccurred = true;
                }

                #endregion
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Purchase Order for CNET Purchase Order Id " + cnetPurchaseOrderId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }

            return !errorOccurred;
        }

        /// <summary>
        /// Load-submit-log sequence for one sales rep, identified by QuickBooksSalesRepId for new
        /// reps and by the row's DataId for updates. Unlike most other types, the payload fields
        /// are passed to the client one by one instead of as the whole data object.
        /// </summary>
        private bool ProcessSalesRepUpdate(int quickBooksSalesRepId)
        {
            var responseDesc = (string)null;
            var newBlitzSalesRepId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "QB Sales Rep Id " + quickBooksSalesRepId.ToString());

                #region Get Data
                spGetBlitzSalesRepData_Result salesRepData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // Loads the rep's names, email, initials, class and any existing Blitz id.
                    salesRepData = repo.GetBlitzSalesRepData(quickBooksSalesRepId);
                }


                if (salesRepData != null)
                {
                    // Passing the existing BlitzSalesRepId along with the fields lets one request
                    // shape cover both a new rep and an update; the client returns the new id by
                    // ref.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitSalesRepRequest(salesRepData.BlitzSalesRepId, salesRepData.FirstName, salesRepData.LastName, salesRepData.EmailAddress, salesRepData.Initials, salesRepData.Class, ref newBlitzSalesRepId, ref responseDesc);

                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Sales Rep Request for " + quickBooksSalesRepId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    // The log entry pairs the local rep id with the Blitz ids before and after the
                    // call.
                    if (blitzResponse != null)
                    {
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(salesRepData.CalvinoSalesRepId.ToString(), "SalesRep", salesRepData.BlitzSalesRepId, newBlitzSalesRepId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Sales Rep Response for " + quickBooksSalesRepId.ToString() + ": " + blitzResponse.Description);
                        }
                    }

                }
                else
                {
                    AddError("No Blitz Sales Rep Data record found for QB Sales Rep Id " + quickBooksSalesRepId.ToString());
                    errorOccurred = true;
                }


                #endregion
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Sales Rep Updates for QB Sales Rep Id " + quickBooksSalesRepId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }

            return !errorOccurred;
        }

        /// <summary>
        /// Load-submit-log sequence for one order header identified by a CNET document id, plus a
        /// status check. After submitting, a cancelled or deleted order queues a notification
        /// email, because those statuses are not sent to the service.
        /// </summary>
        private bool ProcessOrderUpdate(int cnetDocumentId)
        {
            var responseDesc = (string)null;
            var newBlitzOrderId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "CNET Document Id " + cnetDocumentId.ToString());

                #region Get Data
                spGetBlitzOrderData_Result orderData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // Loads the order payload, including Status, Deleted and OrderNumber used
                    // below.
                    orderData = repo.GetBlitzOrderData(cnetDocumentId);
                }


                if (orderData != null)
                {
                    // The whole order data object is passed to the client, which returns the new
                    // Blitz order id by ref.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitOrderRequest(orderData, ref newBlitzOrderId, ref responseDesc);

                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Order Request for " + cnetDocumentId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    // The log entry uses the "Order" type name with the local and Blitz order ids.
                    if (blitzResponse != null)
                    {
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(orderData.CalvinoOrderId.ToString(), "Order", orderData.BlitzOrderId, newBlitzOrderId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Sales Rep Response for " + cnetDocumentId.ToString() + ": " + blitzResponse.Description);
                        }
                    }

                    // Case-insensitive match on both spellings of cancelled. It runs even if the
                    // submission failed, and takes precedence over the Deleted flag.
                    if (orderData.Status.ToLower() == "canceled" || orderData.Status.ToLower() == "cancelled")
                    {
                        // The subject carries the order number. A second identical subject in the
                        // same run makes Dictionary.Add throw, which the catch below records, and
                        // the method then returns false.
                        _financeStatusNotifications.Add("CNET Order " + orderData.OrderNumber + " Cancelled - Blitz Action Needed", "Updates were sent to Blitz for this Order but the Order has been cancelled in CNET. We DO NOT send cancelled statuses to Blitz. Please update Order Status in Blitz as needed.<br />Order Number: " + orderData.OrderNumber + ")");
                    }
                    else if (orderData.Deleted)
                    {
                        // Reached only for orders that are deleted but not cancelled.
                        _financeStatusNotifications.Add("CNET Order " + orderData.OrderNumber + " Deleted - Blitz Action Needed", "Updates were sent to Blitz for this Order but Order has been deleted in CNET. We DO NOT send deleted statuses to Blitz. Please update Order Status in Blitz as needed.<br />Order Number: " + orderData.OrderNumber + ")");
                    }
                }
                else
                {
                    AddError("No Blitz Order Data record found for CNET Document Id " + cnetDocumentId.ToString());
                    errorOccurred = true;
                }

                #endregion
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Order Updates for CNET Document Id " + cnetDocumentId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }

            return !errorOccurred;
        }

        /// <summary>
        /// Load-submit-log sequence for one customer, identified by QuickBooksCustomerId for new
        /// customers and by DataId for updates. The request needs the rep's Blitz id, which is why
        /// ProcessSalesRepUpdates runs before ProcessCustomerUpdates in DoWork.
        /// </summary>
        private bool ProcessCustomerUpdate(int quickBooksCustomerId)
        {
            var responseDesc = (string)null;
            var newBlitzCustomerId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "QB Customer Id " + quickBooksCustomerId.ToString());

                #region Get Data
                spGetBlitzCustomerData_Result customerData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // Loads the customer's name, initial invoice date, sales rep link and any
                    // existing Blitz id.
                    customerData = repo.GetBlitzCustomerData(quickBooksCustomerId);
                }


                if (customerData != null)
                {
                    // Sends the customer fields together with the rep's BlitzSalesRepId and
                    // initials. The initial invoice date comes from the data DoWork populates at
                    // the start of the run.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitCustomerRequest(customerData.BlitzCustomerId, customerData.CustomerName, customerData.InitialInvoiceDate, customerData.BlitzSalesRepId, customerData.SalesRepInitials, ref newBlitzCustomerId, ref responseDesc);

                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Customer Request for " + quickBooksCustomerId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    // Only a non-null response is logged under the "Customer" type name.
                    if (blitzResponse != null)
                    {
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(customerData.CalvinoCustomerId.ToString(), "Customer", customerData.BlitzCustomerId, newBlitzCustomerId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Customer Response for " + quickBooksCustomerId.ToString() + ": " + blitzResponse.Description);
                        }
                    }

                }
                else
                {
                    AddError("No Blitz Customer Data record found for QB Customer Id " + quickBooksCustomerId.ToString());
                    errorOccurred = true;
                }


                #endregion
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process Customer Updates for QB Customer Id " + quickBooksCustomerId.ToString() + ": " + ex.Message);
                errorOccurred = true;
            }

            return !errorOccurred;
        }

        /// <summary>
        /// Load-submit-log sequence for one sales order line identified by a CNET document product
        /// id. A cancelled line only produces a status message; unlike orders and purchase orders,
        /// no email notification is queued.
        /// </summary>
        private bool ProcessOrderLineUpdate(int cnetDocumentProductId)
        {
            var responseDesc = (string)null;
            var newBlitzOrderLineId = (string)null;
            var errorOccurred = false;

            try
            {
                ReportStatus(0, "CNET Document Product Id " + cnetDocumentProductId.ToString());

                #region Get Data
                spGetBlitzOrderLineData_Result orderLineData = null;

                // Get the Blitz data
                using (var repo = new FinanceRepository())
                {
                    // Loads the line payload, including Status, OrderNumber and LineNumber used
                    // below.
                    orderLineData = repo.GetBlitzOrderLineData(cnetDocumentProductId);
                }


                if (orderLineData != null)
                {
                    // The whole line object is sent, and the new Blitz line id comes back by ref.
                    BlitzRequestResponse blitzResponse = _blitzWebServiceClient.SubmitOrderLineRequest(orderLineData, ref newBlitzOrderLineId, ref responseDesc);

                    if (!String.IsNullOrEmpty(responseDesc))
                    {
                        AddError("Error submitting Order Line Request for " + cnetDocumentProductId.ToString() + ": " + responseDesc);
                        errorOccurred = true;
                    }

                    if (blitzResponse != null)
                    {
                        using (var repo = new FinanceRepository())
                        {
                            // log it
                            repo.LogBlitzIntegrationTransaction(orderLineData.CalvinoOrderLineId.ToString(), "OrderLine", orderLineData.BlitzOrderLineId, newBlitzOrderLineId, blitzResponse.Success, blitzResponse.ErrorCode.ToString(), blitzResponse.Description, General.ProcessorUserId);
                        }

                        if (!blitzResponse.Success)
                        {
                            AddError("Error in Order Line Response for " + cnetDocumentProductId.ToString() + ": " + blitzResponse.Description);
                        }
                    }

                    // Both spellings of cancelled match after ToLower. The message goes only to
                    // ReportStatus, so it is not part of any email.
                    if (orderLineData.Status.ToLower() == "canceled" || orderLineData.Status.ToLower() == "cancelled")
                    {
                        ReportStatus(0, "CNET Order " + orderLineData.OrderNumber + " Line No " + orderLineData.LineNumber + " - Updates were sent to Blitz for this Order Line but the Order Line has been cancelled in CNET. We DO NOT send cancelled statuses to Blitz. Please update Blitz as needed.<br />Order Number: " + orderLineData.OrderNumber + "<br />Order Line Number: " + orderLineData.LineNumber);
                    }
                }
                else
                {
                    AddError("No Blitz Order Line Data record found for CNET Document Product Id " + cnetDocumentProductId.ToString());
                    errorOccurred = true;
                }

                #endregion
            }
            catch (Exception ex)
            {
                AddError("Error occurred attempting to process New Order Line for CNET Document Product Id " + cnetDocumentProductId.ToString() + ": " + ex.Message);
                errorOccurred = true;

            }

            return !errorOccurred;
        }

        /// <summary>
        /// Sets _financeEmailAddress from the FinanceNotificationEmail task parameter at the start
        /// of every run.
        /// </summary>
        private void PopulateProperties()
        {
            _financeEmailAddress = Calvino.EnterpriseLibrary.StringUtil.GetDictionaryValueByKey(TaskParams, "FinanceNotificationEmail");

            // Null or empty both fall back to a fixed address, so the finance emails always have a
            // recipient.
            if (String.IsNullOrEmpty(_financeEmailAddress))
            {
                _financeEmailAddress = "blitz@helpdesk.example";
            }
        }
        #endregion

        #region Test Methods
        /// <summary>
        /// Builds one sample request of each kind, serializes each to JSON with Newtonsoft.Json,
        /// and deserializes two sample response strings into BlitzRequestResponse. Every result
        /// stays in a local variable, and any exception is caught and kept only as its message, so
        /// calling it changes no state.
        /// </summary>
        private void TestJsonObjects()
        {

            try
            {
                var salesrep = new BlitzSalesRepRequest("1234", "John", "Doe", "jdoe@test.example", "JD", "TraditionalSales:JD");
                var salesrepJson = Newtonsoft.Json.JsonConvert.SerializeObject(salesrep);

                // Checks only whether serialization produced a non-empty string; the value is not
                // used afterwards.
                var salesrepJsonEmpty = String.IsNullOrEmpty(salesrepJson);

                var customer = new BlitzCustomerRequest("9999", "Test Customer", Convert.ToDateTime("4/1/2018"), "1234", "JD");
                var customerJson = Newtonsoft.Json.JsonConvert.SerializeObject(customer);

                string orderNumber = "01234";

                // Positional constructor call. The argument order must match BlitzOrderRequest's
                // parameter list exactly, so any change to that list needs this call updated as
                // well.
                var order = new BlitzOrderRequest
                          (
                              "orderid1"
                            , "9999"
                            , "ORDER1"
                            , Convert.ToDateTime("4/4/2018")
                            , "Test Customer"
                            , "Abby Smith"
                            , "Test Customer"
                            , "Abby Smith"
                            , "123 Main St"
                            , null
                            , "Anycity"
                            , "ST"
                            , "12345"
                            , "Test Customer"
                            , "Abby Smith"
                            , "123 Main St"
                            , "Dock 3"
                            , "Anycity"
                            , "ST"
                            , orderNumber
                            , "Credit Card"
                            , "PO987654"
                            , 125
                            , 215
                            , 22
                            , 50
                            , 288
                            , "Open"
                            , 4
                            , ""
                          );
                var orderJson = Newtonsoft.Json.JsonConvert.SerializeObject(order);

                var orderLine = new BlitzOrderLineRequest("orderid1", "lineid1", "ORDERNumber", "1", "abdc-1234", "description of product", 52.00, 5);
                var orderLineJson = Newtonsoft.Json.JsonConvert.SerializeObject(orderLine);

                var po = new BlitzPurchaseOrderRequest("POID", "ORDERID", "Supplier1", "PO Number", Convert.ToDateTime("4/3/2018"), 100.00, 12.00, 2.00, 114.00, "Order123");
                var poJson = Newtonsoft.Json.JsonConvert.SerializeObject(po);

                var poLine = new BlitzPurchaseOrderLineRequest("POLineId", "POID", "PO Number", "linenumer", "MPN", "SKU", "test description", 25.5, 7);
                var poLineJson = Newtonsoft.Json.JsonConvert.SerializeObject(poLine);

                var supplierBill = new BlitzSupplierBillRequest("Billid", "orderid", "purchaseorderid", "ordernumber", "ponumber", "suppliername", "billnumer", Convert.ToDateTime("4/5/2018"), 237.98);
                var supplierBillJson = Newtonsoft.Json.JsonConvert.SerializeObject(supplierBill);

                var supplierCredit = new BlitzSupplierCreditRequest("creditId", "orderid", "poid", "creditnumber", Convert.ToDateTime("4/5/2018"), 12.50);
                var supplierCreditJson = Newtonsoft.Json.JsonConvert.SerializeObject(supplierCredit);

                var invoice = new BlitzInvoiceRequest("vpcinvoiceid", "orderid", "invoicenbr");
                var invoieJson = Newtonsoft.Json.JsonConvert.SerializeObject(invoice);

                // The two response samples differ in the type of Id, a string in one and a number
                // in the other, so this shows both can be read into BlitzRequestResponse.
                var goodResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<BlitzRequestResponse>("{\"Id\" : \"SalesRep-10\",\"Success\" : true,\"ErrorCode\" : 0,\"Description\" : \"\"}");
                var badResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<BlitzRequestResponse>("{\"Id\" : 1,\"Success\" : false,\"ErrorCode\" : 1003,\"Description\" : \"The request body was empty probably because of an encoding error.\"}");
            }
            catch (Exception e)
            {

                // The message is stored in a local only, so a failure in any of the samples above
                // has no effect outside the method.
                var foo = e.Message;
            }
            

        }
        #endregion
    }
}
