/*
 * Selects recent orders for sales channel 10 from the repository and asks EbayOrderService to
 * process each one's transactions. The selection window is measured from the previous run's date,
 * which must be set: without it the .Value read throws and the run ends in the outer catch. Each
 * order's errors are gathered into a single entry. The finally block emails all entries, settles
 * the status and advances the run-date stamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.OrderLibrary;
using SyteFen.BLL;
using SyteFen.MarketplaceProcessor.Amazon;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace SyteFen
{
    public class EbayTransactionUpdates: BaseWorker
    {
        /// <summary>
        /// Start time of this run, later stored as the next run's TaskLastRunDate.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        //accepted order sales channel id (10 is Ebay)
        public EbayTransactionUpdates() : base()
        { }

        #region Public Methods

        public override void DoWork()
        {
            CurrentTaskRunDate = DateTime.Now;
            List<string> responseData = new List<string>();

            ReportStatus(0, "Processing " + TaskName);

            try
            {
                List<ChannelAdvisorOrder> CAorders = null;
                // The window overlaps the previous run by one day. If the last run was at 08:00 on
                // day D, startDate is 08:00 on day D-1, and refundStartDate is one calendar month
                // before the last run.
                DateTime startDate = TaskLastRunDate.Value.AddDays(-1);
                DateTime refundStartDate = TaskLastRunDate.Value.AddMonths(-1);
                using(var repCA = new ChannelAdvisorOrderRepository())
                {
                    // Keeps non-PENDING orders, compared case-insensitively, that were either
                    // modified since startDate, or have a refund status other than "NoRefunds", no
                    // transaction whose type contains "Refund", and a modification within the last
                    // month. ToList runs the query before the repository is disposed.
                    CAorders = repCA.All.Where(o => o.SalesChannelId == 10 && o.OrderStatus.ToUpper() != "PENDING" && (o.ModifyDate >= startDate || (o.OrderRefundStatus != "NoRefunds" && !o.EbayTransactions.Where(t => t.TransactionType.Contains("Refund")).Any() && o.ModifyDate >= refundStartDate))).ToList();
                }

                if (CAorders.Any())
                {
                    this.ProcessOrderTransactions(CAorders);
                }

            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {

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
                    // Any outcome except Failed advances the file date, and the run date always
                    // advances.
                    TaskLastRunFileDate = this.CurrentTaskRunDate;
                }
                TaskLastRunDate = this.CurrentTaskRunDate;

            }
        }
        #endregion

        #region Private Methods



        /// <summary>
        /// Reuses one EbayOrderService for all orders and reports progress every 50 orders. The
        /// service fills an error list by reference for each order, and any errors are joined with
        /// newlines into one task error that names the order.
        /// </summary>
        private void ProcessOrderTransactions(List<ChannelAdvisorOrder> orders)
        {
            ReportStatus(0, "Processing " + orders.Count.ToString() + " orders");

            EbayOrderService eos = new EbayOrderService(General.ProcessorUserId);
            int count = 0;

            foreach (ChannelAdvisorOrder order in orders)
            {
                count++;
                if (count % 50 == 0)
                {
                    ReportStatus(0, count.ToString() + " Orders processed");
                }

                List<string> errors = null;
                // errors starts as null, and the Any check below relies on the service assigning a
                // list through the ref parameter.
                eos.ProcessEbayOrderTransactionsByChannelAdvisorOrderId(order.ChannelAdvisorOrderId, ref errors);
                if (errors.Any())
                {
                    AddError("ChannelAdvisorOrderId " + order.ChannelAdvisorOrderId + " Errors:" + Environment.NewLine + String.Join(Environment.NewLine, errors.ToArray()));
                }
            }

            eos = null;
        }

        #endregion

    }
}
