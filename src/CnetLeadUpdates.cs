/*
 * Sends each pending sales lead to the ChannelOnlineWebServiceClient and records the customer
 * number it returns by creating a linked account through the repository. The leads are loaded once
 * with a short-lived repository. Each lead is then handled in its own try block, so one bad lead
 * does not stop the others. Every problem, including any raw response text the client hands back,
 * goes into the task's error list. The finally block emails that list to two destinations and sets
 * the status and the run-date stamps.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.EnterpriseLibrary.Logging;
using SyteFen.BLL;
using VaultDbModel;
using VaultDataLayer.Repositories;
using Calvino.IntegrationLibrary.ChannelOnlineMarketplace;

namespace SyteFen
{
    class CnetLeadUpdates: BaseWorker
    {
        // ----- Private Members ----- //

        DateTime CurrentTaskRunDate;
        /// <summary>
        /// Set to true in the finally block whenever the run has gathered errors.
        /// </summary>
        bool errorOccured;

        // ----- Constructor ----- //

        public CnetLeadUpdates() : base() { }

        // ----- Public Methods ----- //

        public override void DoWork()
        {
            // Taken before any work, so both last-run stamps record when the run started, not when
            // it ended.
            CurrentTaskRunDate = DateTime.Now;

            // A single client instance serves every lead in the run and is dropped in the finally
            // block.
            ChannelOnlineWebServiceClient co = new ChannelOnlineWebServiceClient(General.ProcessorName);

            try
            {
                List<spGetSalesLeadsForSSIS_Result> leads = new List<spGetSalesLeadsForSSIS_Result>();
                // The lead list is fully loaded and this repository disposed before any web call
                // is made. Each account creation opens its own repository.
                using (MarketplaceRepository repo = new MarketplaceRepository())
                {
                    leads = repo.GetCnetLeadsToProcess();
                }

                ReportStatus(0, "Processing " + leads.Count().ToString() + " leads");
                foreach (var lead in leads)
                {
                    ReportStatus(0, "Processing Lead Id " + lead.MarketplaceOrderLeadsId + " for " + lead.FirstName + " " + lead.LastName);

                    Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ImportCustomersResponse.import_customers_response res = null;
                    string rawResponse = null;

                    try
                    {
                        // rawResponse is passed by reference, so the client can fill it in for any
                        // lead, whether the call succeeds or not.
                        res = co.ImportCustomerV7_5(lead, ref rawResponse);

                        if (res != null)
                        {
                            if (res.customers != null)
                            {
                                // An account is created only when the response holds exactly one
                                // customer. Any other count is logged as an error and the lead is
                                // skipped.
                                if (res.customers.Count() == 1)
                                {
                                    string accountid = res.customers.FirstOrDefault().customerNumber;
                                    try
                                    {

                                        string test = "MarketplaceOrderLeadsId: " + lead.MarketplaceOrderLeadsId + " | CustomerNo: " + accountid + " | AccountId: " + lead.AccountId +
                                            " | AddressId: " + lead.AddressId.ToString() + " | ContactId: " + lead.ContactId.ToString();
                                        ReportStatus(0, test);

                                        using (var repo = new MarketplaceRepository())
                                        {
                                            // Ties the returned customer number to the lead's
                                            // existing account, address and contact ids and
                                            // records the processor user as the actor. A failure
                                            // here is logged for this lead only.
                                            repo.CreateCnetAccountByLead(Convert.ToInt32(lead.MarketplaceOrderLeadsId), accountid, lead.FirstName, lead.LastName, lead.AccountId, lead.AddressId, lead.ContactId, General.ProcessorUserId);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        AddError("Error creating CNET Account by lead for lead id: " + lead.MarketplaceOrderLeadsId + "<br />Error: " + ex.Message.ToString());
                                    }
                                }
                                else
                                {
                                    AddError("More than one customer returned in response while processing lead id: " + lead.MarketplaceOrderLeadsId);
                                }
                            }
                            else
                            {
                                AddError("No Customers returned from CNET Response for lead id: " + lead.MarketplaceOrderLeadsId);
                            }
                        }
                        else
                        {
                            AddError("ImportCustomer Response was NULL for lead id: " + lead.MarketplaceOrderLeadsId);
                            // A null response sets CompletedWithErrors right away instead of
                            // waiting for the generic promotion in the finally block.
                            TaskStatus = TaskStatusEnum.CompletedWithErrors;
                        }

                        // Whenever the client hands back raw text it becomes an error entry. That
                        // means the run is emailed as having errors even when the lead itself
                        // succeeded.
                        if (!string.IsNullOrEmpty(rawResponse))
                        {
                            AddError(rawResponse);
                        }

                    }
                    catch (Exception ex)
                    {
                        AddError("An error occurred while processing lead id: " + lead.MarketplaceOrderLeadsId + "<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {

                co = null;
                // The error list is built as HTML list items for the emails below.
                if (this.TaskErrors.Any())
                {
                    errorOccured = true;
                    StringBuilder errorMessage = new StringBuilder();
                    errorMessage.Append("Errors while performing CnetLeadUpdates on  " + this.CurrentTaskRunDate.ToString() + "<br />");
                    errorMessage.Append("<ul>");
                    foreach (string item in TaskErrors)
                    {
                        errorMessage.Append("<li>" + item + "</li>");

                    }
                    errorMessage.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, "CnetLeadUpdates", errorMessage.ToString());
                    // The same HTML body also goes by plain email to a fixed list of lead-alert
                    // recipients, in addition to the standard error email.
                    Email.SendEmail("lead-alerts@mail.example", null, "processor@mail.example", "CNET Lead Update Errors", errorMessage.ToString());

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

                // If we were successful, update all the time/date stamp info
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                    // For Failed or Cancelled runs only the run date moves forward, so the file
                    // date keeps marking the last useful run.
                    TaskLastRunDate = CurrentTaskRunDate;
                }
                else
                {
                    // Every other outcome, including CompletedWithErrors, advances both stamps to
                    // this run's start time.
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }
    }
}
