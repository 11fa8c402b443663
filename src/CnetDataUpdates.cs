/*
 * Runs one scheduled sync pass over the window from the last run up to two minutes ago. It pulls
 * salespersons, documents, purchase orders and customers from the marketplace web service and
 * hands each record to the order service. It then pushes credit limits and balances from the
 * finance repository back to the web service. DoWork creates one web-service client and one order
 * service, passes them to the steps in a fixed order, and adds two full refreshes when the window
 * crosses from PM into AM. Each step catches its own failures, records messages through AddError
 * and may set TaskStatus; DoWork's finally block mails the errors, settles a still-Unkown status
 * and advances the last-run date to endTime, or holds it at startTime when the status is Failed or
 * Cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary.ChannelOnlineMarketplace;
using Calvino.OrderLibrary;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using VaultDbModel;
using Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportPosResponse;
using Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ListSalespersonsResponse;

namespace SyteFen
{
    /// <summary>
    /// Worker built on the BaseWorker task state: TaskLastRunDate, TaskStatus, TaskErrors and
    /// ReportStatus are shared by every step, and the last step to set TaskStatus decides the final
    /// status unless it is still Unkown when DoWork finishes.
    /// </summary>
    class CnetDataUpdates : BaseWorker
    {
        /// <summary>
        /// Sales channel whose Name matches the fixed channel name, loaded once per instance in the
        /// constructor; it stays null when no channel matches or loading throws, and is handed to
        /// the order service as it is.
        /// </summary>
        private SalesChannel salesChannel = null;
        /// <summary>
        /// Load failure message from the constructor; DoWork copies it into the task errors at the
        /// start of every run, and processing continues after that.
        /// </summary>
        private string salesChannelError = null;

        public CnetDataUpdates()
            : base()
        {

            // get the Cnet Sales Channel object so we can pass it to the Order Service later
            try
            {
                using (AdminRepository repAdmin = new AdminRepository())
                {
                    // SingleOrDefault yields null when no channel has this name and throws when
                    // more than one does; that throw lands in the catch below and becomes
                    // salesChannelError, so construction itself does not fail.
                    this.salesChannel = repAdmin.GetSalesChannels().Where(sc => sc.Name == "CALVINO B2B").SingleOrDefault();
                }
            }
            catch (Exception ex)
            {
                // The message carries an HTML line break because task errors are later joined into
                // an HTML email body in DoWork.
                salesChannelError = "An error occurred while loading the Sales Channel.<br />Error: " + ex.Message;
            }
        }

        public override void DoWork()
        {
            DateTime startTime;
            // With no previous run recorded, a fixed early start date is used so the first window
            // covers everything since then; otherwise the window resumes exactly where the last
            // completed run ended.
            if (!this.TaskLastRunDate.HasValue)
                startTime = new DateTime(2014, 10, 15);
            else
                startTime = this.TaskLastRunDate.Value;
            // The window ends two minutes before now; for example, a run at 10:15 covers up to
            // 10:13, and 10:13 becomes the next run's start unless this run ends Failed or
            // Cancelled.
            DateTime endTime = System.DateTime.Now.Add(new TimeSpan(0, -2, 0));

            // report on status
            ReportStatus(0, "Processing CnetDataUpdates between " + startTime.ToString() + " and " + endTime.ToString());

            ChannelOnlineWebServiceClient webService = null;
            ChannelOnlineOrderService orderService = null;

            try
            {
                // salesChannel may be null here; the error is only recorded, and the order service
                // is still built and every step still runs.
                if (salesChannelError != null)
                    AddError(salesChannelError);

                // create a new ChannelOnlineWebServiceClient
                webService = new ChannelOnlineWebServiceClient(General.ProcessorName);
                // The same client and order service instances are shared by all steps below, so
                // every step talks to the same session and sales channel.
                orderService = new ChannelOnlineOrderService(salesChannel, General.ProcessorUserId);

                // sync salespersons first
                GetSalespersons(webService, orderService);
                
                // before anything else get all the documents created in the last couple of days to make sure that all Quotes and Orders are inserted for later use.
                GetDocumentUpdates(webService, orderService, startTime, endTime, false);

                // get the purchase order updates first so that we can properly link to orders
                GetPurchaseOrderUpdates(webService, orderService, startTime, endTime);
              
                // get customer updates (includes inventory updates and shipto addresses added through transactions)
                GetCustomerUpdates(webService, orderService, startTime, endTime);

                // Do QuickBooks Customer Credit Updates
                ProcessCustomerCreditUpdates(webService, startTime);

                // ToString("tt") gives the current culture's AM/PM designator, so this holds only
                // when the window starts in the PM and ends in the AM, e.g. 11:50 PM to 12:05 AM;
                // with short windows that is the first run after midnight. With a culture whose
                // designators are not AM and PM it never holds.
                if (startTime.ToString("tt") == "PM" && endTime.ToString("tt") == "AM")
                {
                    endTime.AddDays(-1);

                    // Get document updates - UN INVOICED documents
                    GetUnInvoicedSalesOrderUpdates(webService, orderService);

                    // Both refresh steps here walk rows already stored locally and refetch each
                    // document by number, so their cost grows with the number of stored rows
                    // rather than with the window length.
                    GetRecentQuoteOrderUpdates(webService, orderService);
                }

            }
            catch (Exception ex)
            {
                // Reached only for failures outside the steps, such as creating the web-service
                // client or order service, because each step catches its own exceptions; the
                // status is left as it is, so the finally block decides it from the recorded
                // errors.
                AddError("An error occurred while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                webService = null;
                orderService = null;

                // send email with all the errors that were stored
                if (TaskErrors.Any())
                {
                    // Builds one HTML body listing every recorded error as a list item; the window
                    // shown uses the computed endTime even when the last-run date is later held at
                    // startTime.
                    StringBuilder sbErrors = new StringBuilder();
                    sbErrors.Append("Errors while performing CnetDataUpdates between " + startTime.ToString() + " and " + endTime.ToString() + "<br />");
                    sbErrors.Append("<ul>");

                    // Each entry is inserted as-is, so any HTML in an error message, such as the
                    // line breaks added by the steps, is rendered inside its list item.
                    foreach (string err in TaskErrors)
                        sbErrors.Append("<li>" + err + "</li>");

                    sbErrors.Append("</ul>");

                    // send email
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, "CnetDataUpdates", sbErrors.ToString());

                    // flag the task with status CompleteWithErrors if it is still running
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    // A status set by a step (Failed, Cancelled, CompletedWithErrors) is kept;
                    // only a still-Unkown status becomes Completed here when no errors were
                    // recorded.
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // Failed or Cancelled leaves both last-run dates at startTime so the next run
                // repeats the same window; Completed and CompletedWithErrors advance them to
                // endTime, so records that failed in a completed run are not revisited by the
                // windowed steps.
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = startTime;
                    TaskLastRunDate = startTime;
                }
                else
                {
                    TaskLastRunFileDate = endTime;
                    TaskLastRunDate = endTime;
                }
            }
        }

        /// <summary>
        /// Pushes each customer's credit limit and outstanding balance, read from the finance
        /// repository for changes since startTime, to the web service. Failures are kept twice:
        /// AddError feeds the task email, and a local list, with base-exception detail for thrown
        /// errors, is sent as a separate alert email.
        /// </summary>
        private void ProcessCustomerCreditUpdates(ChannelOnlineWebServiceClient webService, DateTime startTime)
        {
            ReportStatus(0, "Fetching QuickBooks Customer Credit Updates since " + startTime.ToShortDateString() + " " + startTime.ToShortTimeString());
            // Collected across all customers and sent in the finally block, so it is mailed even
            // when the outer catch fires partway through the loop.
            List<string> errors = new List<string>();

            try
            {
                List<spGetQuickBooksCustomerCreditUpdates_Result> creditUpdates = null;
                using (FinanceRepository db = new FinanceRepository())
                {
                    // The result is read inside the using block, so the repository is already
                    // disposed before any web call is made.
                    creditUpdates = db.GetQuickBooksCustomerCreditUpdates(startTime);
                }

                if (creditUpdates != null && creditUpdates.Any())
                {
                    ReportStatus(0, "Updating " + creditUpdates.Count.ToString() + " total customers");

                    int i = 0;
                    foreach (spGetQuickBooksCustomerCreditUpdates_Result credit in creditUpdates)
                    {
                        // The per-customer try keeps one bad row from stopping the loop; the next
                        // customer is still processed.
                        try
                        {
                            i++;
                            if (i % 10 == 0)
                                ReportStatus(0, i.ToString() + " Customers processed");

                            string errMessage = null;

                            // TotalBalance is nullable; a null value makes .Value throw
                            // InvalidOperationException, which the per-customer catch records for
                            // that customer only.
                            decimal customerOutstandingBalance = credit.TotalBalance.Value;

                            // The web service reports its own failures through errMessage rather
                            // than by throwing; a null or empty message counts as success.
                            webService.UpdateCustomerCreditLimit(credit.MarketplaceBuyerNo, credit.CreditLimit, customerOutstandingBalance, out errMessage);

                            if (!string.IsNullOrEmpty(errMessage))
                            {
                                AddError("An error occurred while updating Customer Credit Limit for Customer No " + credit.MarketplaceBuyerNo + ": " + errMessage);
                                errors.Add("An error occurred while updating Customer Credit Limit for Customer No " + credit.MarketplaceBuyerNo + ": " + errMessage);
                            }
                        }
                        catch (Exception credEx)
                        {
                            AddError("An error occurred while updating Customer Credit Limit for Customer No " + credit.MarketplaceBuyerNo + ": " + credEx.Message);
                            errors.Add("An error occurred while updating Customer Credit Limit for Customer No " + credit.MarketplaceBuyerNo + ": " + credEx.Message + "<br />BaseException: " + credEx.GetBaseException().ToString());
                        }
                    }
                }
                else
                {
                    ReportStatus(0, "No Credit Updates to process");
                }

            }
            catch (Exception ex)
            {
                AddError("An error occurred while GetUnInvoicedSalesOrderUpdates.<br />Error: " + ex.Message);
                // Only a failure outside the per-customer loop, such as reading the credit
                // updates, marks the whole task Failed; per-customer errors leave the status
                // unchanged.
                this.TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                // Sends one alert whose body is every collected message joined by HTML line
                // breaks, through the email repository and separately from the task error email
                // built in DoWork.
                if (errors != null && errors.Any()) 
					{
						using (EmailRepository repEmail = new EmailRepository())
						{
							repEmail.SendEmail("CnetCreditError", General.ProcessorEmailAddress, "credit.alerts@company.example", null, "CNET Customer Credit Updates Error", string.Join("<br />", errors.ToArray()), General.ProcessorUserId);
						}
					errors = null;
				}
			}
        }

        /// <summary>
        /// Refetches, by document number, every stored document modified within the last three days
        /// and reapplies each returned document through the order service. The cutoff comes from
        /// now rather than from the run window, so the same documents are revisited on each call
        /// that falls within those days.
        /// </summary>
        private void GetRecentQuoteOrderUpdates(ChannelOnlineWebServiceClient webService, ChannelOnlineOrderService orderService)
        {
            ReportStatus(0, "Fetching Updates for ALL Quotes & Orders created in the last 2 days");

            try
            {
                List<CnetDocument> cnetDocs = null;
                // Three days back from now; a call at 00:05 includes documents modified from 00:05
                // three days earlier onward.
                DateTime startDate = DateTime.Now.AddDays(-3);

                using (CnetDocumentRepository repDoc = new CnetDocumentRepository())
                {
                    // ToList runs the query while the repository is still open, so the list stays
                    // usable after the using block disposes it.
                    cnetDocs = repDoc.All.Where(d => d.DocumentModifyDate >= startDate).ToList();
                }

                if (cnetDocs != null)
                {
                    ReportStatus(0, "Processing " + cnetDocs.Count().ToString() + " Cnet Sales Orders");

                    int i = 0;
                    foreach (CnetDocument doc in cnetDocs)
                    {
                        List<string> errors = new List<string>();

                        i++;
                        if (i % 10 == 0)
                            ReportStatus(0, i.ToString() + " Orders processed");

                        string errMessage = null;
                        // One web call per stored document; the response can hold several
                        // documents, and errMessage is reported below even when a response came
                        // back.
                        var webDoc = webService.GetDocumentV6_3(doc.DocumentNumber, out errMessage);

                        if (webDoc != null)
                        {
                            foreach (Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportDocumentResponseV6_3.CODocument inputDoc in webDoc.documents)
                            {
                                // A result with no value means the document was not processed. The
                                // out list replaces the one created above and can hold messages
                                // even when a value is returned, so both checks run.
                                if (!orderService.ProcessChannelOnlineDocumentChanges(inputDoc, out errors).HasValue)
                                {
                                    AddError("An error occured while processing Document No " + inputDoc.documentNumber);
                                }

                                if (errors.Any())
                                {
                                    AddError(string.Join("<br />", errors.ToArray()));
                                }
                            }
                        }
                        else
                        {
                            AddError("GetDocument response was NULL for CnetDocId: " + doc.CnetDocumentId + " | DocumentNumber: " + doc.DocumentNumber);
                        }

                        if (!string.IsNullOrEmpty(errMessage))
                            AddError(errMessage);
                    }
                }
                else
                {
                    AddError("CnetDocs is NULL");
                    this.TaskStatus = TaskStatusEnum.Failed;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred while GetUnInvoicedSalesOrderUpdates.<br />Error: " + ex.Message);
                // There is no per-document try, so any exception from a single fetch ends the
                // whole loop, skips the remaining documents and marks the task Failed, which holds
                // the last-run date at startTime.
                this.TaskStatus = TaskStatusEnum.Failed;
            }
        }
        /// <summary>
        /// Refetches every stored sales order that is neither deleted nor invoiced and reapplies it
        /// through the order service, with the same per-document flow as
        /// GetRecentQuoteOrderUpdates.
        /// </summary>
        private void GetUnInvoicedSalesOrderUpdates(ChannelOnlineWebServiceClient webService, ChannelOnlineOrderService orderService)
        {
            ReportStatus(0, "Fetching Updates for ALL uninvoiced Sales Orders");

            try
            {
                List<CnetDocument> cnetDocs = null;

                using (CnetDocumentRepository repDoc = new CnetDocumentRepository())
                {
                    // DocumentType is compared upper-cased, so any casing of SALESORDER matches; a
                    // null Invoiced counts as not invoiced, so rows with Invoiced null or false
                    // are included and rows with true are not.
                    cnetDocs = repDoc.All.Where(d => d.DocumentType.ToUpper() == "SALESORDER" && d.Deleted == false &&
                                                    (!d.Invoiced.HasValue || d.Invoiced.Value == false)
                                                ).ToList();
                }

                if (cnetDocs != null)
                {
                    ReportStatus(0, "Processing " + cnetDocs.Count().ToString() + " Cnet Sales Orders");

                    int i = 0;
                    foreach (CnetDocument doc in cnetDocs)
                    {
                        List<string> errors = new List<string>();

                        i++;
                        if (i % 10 == 0)
                            ReportStatus(0, i.ToString() + " Orders processed");

                        string errMessage = null;
                        // Each order needs a separate web call, so the number of calls equals the
                        // number of stored uninvoiced orders.
                        var webDoc = webService.GetDocumentV6_3(doc.DocumentNumber, out errMessage);

                        if (webDoc != null)
                        {
                            foreach (Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportDocumentResponseV6_3.CODocument inputDoc in webDoc.documents)
                            {
                                if (!orderService.ProcessChannelOnlineDocumentChanges(inputDoc, out errors).HasValue)
                                {
                                    AddError("An error occured while processing Document No " + inputDoc.documentNumber);
                                }

                                if (errors.Any())
                                {
                                    AddError(string.Join("<br />", errors.ToArray()));
                                }
                            }
                        }
                        else
                        {
                            AddError("GetDocument response was NULL for CnetDocId: " + doc.CnetDocumentId + " | DocumentNumber: " + doc.DocumentNumber);
                        }

                        if (!string.IsNullOrEmpty(errMessage))
                            AddError(errMessage);
                    }
                }
                else
                {
                    AddError("CnetDocs is NULL");
                    this.TaskStatus = TaskStatusEnum.Failed;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred while GetUnInvoicedSalesOrderUpdates.<br />Error: " + ex.Message);
                // An exception stops the loop at the current order and marks the task Failed, just
                // as in the recent-document refresh.
                this.TaskStatus = TaskStatusEnum.Failed;
            }
        }

        /// <summary>
        /// Fetches the full salesperson list, with no time window, so every salesperson is passed
        /// to the order service on each run.
        /// </summary>
        private void GetSalespersons(ChannelOnlineWebServiceClient webService, ChannelOnlineOrderService orderService)
        {
            ReportStatus(0, "Fetching Salespersons");
            list_salespersons_response salespersons = null;

            try
            {
                salespersons = webService.GetSalespersons();

                if (salespersons != null && salespersons.salesPersons != null)
                {
                    ReportStatus(0, "Processing " + salespersons.salesPersons.Count().ToString() + " Salespersons");

                    int i = 0;
                    foreach (COSalesPerson salesperson in salespersons.salesPersons)
                    {
                        List<string> errors = new List<string>();

                        i++;
                        if (i % 5 == 0)
                            ReportStatus(0, i.ToString() + " Salespersons processed");

                        // Unlike the other steps, a false result here marks the whole task Failed;
                        // the loop still continues with the next salesperson, and the final Failed
                        // status holds the last-run date at startTime.
                        if (!orderService.ProcessChannelOnlineSalesperson(salesperson, out errors))
                        {
                            AddError("An error occured while processing Salesperson " + salesperson.description);
                            this.TaskStatus = TaskStatusEnum.Failed;
                        }

                        if (errors.Any())
                        {
                            // The messages are joined with AppendLine into one task error, so each
                            // salesperson adds at most one entry from this list.
                            StringBuilder sbErrors = new StringBuilder();
                            foreach (string err in errors)
                            {
                                sbErrors.AppendLine(err);
                            }
                            AddError(sbErrors.ToString());
                        }
                    }
                }
                else
                {
                    AddError("GetSalespersons Response or SalesPersons list was NULL");
                    this.TaskStatus = TaskStatusEnum.Failed;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred while GetSalespersons.<br />Error: " + ex.Message);
                this.TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                salespersons = null;
            }
        }

        /// <summary>
        /// Fetches customers changed within the window and passes each to the order service; a
        /// result with no value is recorded and the loop moves on.
        /// </summary>
        private void GetCustomerUpdates(ChannelOnlineWebServiceClient webService, ChannelOnlineOrderService orderService, DateTime startTime, DateTime endTime)
        {
            ReportStatus(0, "Fetching Customer Updates");
            Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportCustomersResponse.export_customers_response customers = null;

            try
            {
                customers = webService.GetCustomerUpdates(startTime, endTime);

                if (customers != null)
                {
                    // customers.customers is not checked for null; a null list throws here, and
                    // the catch marks the task Failed.
                    ReportStatus(0, "Processing " + customers.customers.Count().ToString() + " Customer Updates");

                    int i = 0;
                    foreach (Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportCustomersResponse.COCustomerDetail customer in customers.customers)
                    {
                        List<string> errors = new List<string>();

                        i++;
                        if (i % 5 == 0)
                            ReportStatus(0, i.ToString() + " Customers processed");

                        if (!orderService.ProcessChannelOnlineCustomerChanges(customer, out errors).HasValue)
                        {
                            AddError("An error occured while processing Customer No " + customer.customerNumber);
                        }

                        if (errors.Any())
                        {
                            StringBuilder sbErrors = new StringBuilder();
                            foreach (string err in errors)
                            {
                                sbErrors.AppendLine(err);
                            }
                            AddError(sbErrors.ToString());
                        }
                    }
                }
                else
                {
                    AddError("GetCustomerUpdates Response was NULL");
                    // A null response sets CompletedWithErrors rather than Failed, so the last-run
                    // date still advances to endTime unless a later step sets Failed or Cancelled.
                    this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred while GetCustomerUpdates.<br />Error: " + ex.Message);
                this.TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                customers = null;
            }
        }

        /// <summary>
        /// Fetches purchase orders changed within the window and applies each through the order
        /// service; it is the only step that checks for cancellation.
        /// </summary>
        private void GetPurchaseOrderUpdates(ChannelOnlineWebServiceClient webService, ChannelOnlineOrderService orderService, DateTime startTime, DateTime endTime)
        {
            ReportStatus(0, "Fetching Purchase Order Updates");
            export_pos_response puos = null;

            try
            {
                puos = webService.GetPurchaseOrderUpdates(startTime, endTime);

                if (puos != null)
                {
                    ReportStatus(0, "Processing " + puos.purchaseOrders.Count().ToString() + " Purchase Order Updates");

                    int i = 0;
                    foreach (COPurchaseOrder puo in puos.purchaseOrders)
                    {
                        List<string> errors = new List<string>();

                        i++;

                        // Checked before each purchase order. On cancellation the loop stops, but
                        // DoWork still runs the later steps, and the Cancelled status, unless a
                        // later step overwrites it, holds the last-run date at startTime.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + i.ToString() + " records were processed out of " + puos.purchaseOrders.Count().ToString());
                            this.TaskStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        if (i % 5 == 0)
                            ReportStatus(0, i.ToString() + " Purchase Orders processed");

                        // This call returns a plain bool; false is recorded without changing the
                        // task status.
                        if (!orderService.ProcessChannelOnlinePurchaseOrderChanges(puo, out errors))
                        {
                            AddError("An error occured while processing Purchase Order No " + puo.purchaseOrderNumber);
                        }

                        if (errors.Any())
                        {
                            StringBuilder sbErrors = new StringBuilder();
                            foreach (string err in errors)
                            {
                                sbErrors.AppendLine(err);
                            }
                            AddError(sbErrors.ToString());
                        }

                    }
                }
                else
                {
                    AddError("GetPurchaseOrderUpdates Response was NULL");
                    this.TaskStatus = TaskStatusEnum.Failed;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred while GetPurchaseOrderUpdates.<br />Error: " + ex.Message);
                this.TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                puos = null;
            }
        }

        /// <summary>
        /// Fetches documents changed within the window, limited to unexported ones when
        /// onlyUnexported is true (DoWork passes false), and applies each through the order
        /// service.
        /// </summary>
        private void GetDocumentUpdates(ChannelOnlineWebServiceClient webService, ChannelOnlineOrderService orderService, DateTime startTime, DateTime endTime, bool onlyUnexported)
        {
            ReportStatus(0, "Fetching Document Updates");
            Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportDocumentResponseV6_3.export_documents_response docs = null;

            try
            {
                string errMessage = null;
                // errMessage is reported after the loop whether or not documents came back.
                docs = webService.GetDocumentUpdatesV6_3(startTime, endTime, onlyUnexported, out errMessage);

                if (docs != null)
                {
                    ReportStatus(0, "Processing " + docs.documents.Count().ToString() + " Document Updates");

                    int i = 0;
                    foreach (Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportDocumentResponseV6_3.CODocument doc in docs.documents)
                    {
                        List<string> errors = new List<string>();

                        i++;
                        if (i % 5 == 0)
                            ReportStatus(0, i.ToString() + " Documents processed");

                        if (!orderService.ProcessChannelOnlineDocumentChanges(doc, out errors).HasValue)
                        {
                            AddError("An error occured while processing Document No " + doc.documentNumber);
                        }

                        if (errors.Any())
                        {
                            StringBuilder sbErrors = new StringBuilder();
                            foreach (string err in errors)
                            {
                                sbErrors.AppendLine(err);
                            }
                            AddError(sbErrors.ToString());
                        }
                    }
                }
                else
                {
                    AddError("GetDocumentUpdates Response was NULL");
                    // As with customers, a null response gives CompletedWithErrors, so the window
                    // still advances.
                    this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }

                if (!string.IsNullOrEmpty(errMessage))
                    AddError(errMessage);


            }
            catch (Exception ex)
            {
                AddError("An error occurred while GetDocumentUpdates.<br />Error: " + ex.Message);
                this.TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                docs = null;
            }
        }

        /// <summary>
        /// Refetches a fixed list of document numbers one at a time and applies the returned
        /// documents through the order service. Each number has its own try block, so a failure is
        /// recorded, marks the task Failed, and the loop moves on to the next number.
        /// </summary>
        private void GetSpecificCnetDocument(ChannelOnlineWebServiceClient webService, ChannelOnlineOrderService orderService)
        {
            ReportStatus(0, "Fetching Document Updates");

            Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportDocumentResponseV6_3.export_documents_response docs = null;

            // these are cnet quote numbers that need to be processed due to some problem i had with a customer
            List<string> importantDocNumbers = new List<string>();
            // Each number in the list gets its own GetDocumentV6_3 call in the loop below.
            importantDocNumbers.Add("114012");

            foreach (string docNumber in importantDocNumbers)
            {
                try
                {
                    string errMessage = null;
                    docs = webService.GetDocumentV6_3(docNumber, out errMessage);

                    if (docs != null)
                    {

                        ReportStatus(0, "Processing " + docs.documents.Count().ToString() + " Document Updates");

                        int i = 0;
                        foreach (Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportDocumentResponseV6_3.CODocument doc in docs.documents)
                        {
                            List<string> errors = new List<string>();

                            i++;
                            if (i % 5 == 0)
                                ReportStatus(0, i.ToString() + " Documents processed");

                            if (!orderService.ProcessChannelOnlineDocumentChanges(doc, out errors).HasValue)
                            {
                                AddError("An error occured while processing Document No " + doc.documentNumber);
                            }

                            if (errors.Any())
                            {
                                StringBuilder sbErrors = new StringBuilder();
                                foreach (string err in errors)
                                {
                                    sbErrors.AppendLine(err);
                                }
                                AddError(sbErrors.ToString());
                            }
                        }
                    }
                    else
                    {
                        AddError("GetDocumentUpdates Response was NULL");
                        // Unlike GetDocumentUpdates, a null response here marks the task Failed.
                        this.TaskStatus = TaskStatusEnum.Failed;
                    }


                }
                catch (Exception ex)
                {
                    AddError("An error occurred while GetDocumentUpdates.<br />Error: " + ex.Message);
                    this.TaskStatus = TaskStatusEnum.Failed;
                }
                finally
                {
                    docs = null;
                }
            }
        }

    }
}
