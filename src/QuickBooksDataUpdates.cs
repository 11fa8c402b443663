/*
 * Runs a QuickBooks data update pass over a time window and records how it ended. The window runs
 * from the stored last-run file date, or a fixed default the first time, to two minutes before
 * now. Errors gathered in TaskErrors are emailed as an HTML list, and the status is settled in the
 * finally block. On any status other than Failed, the window end is saved as the next start, while
 * a Failed run keeps the old start so the same window is covered again.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Repositories;
using Calvino.WorkflowLibrary;
using SyteFen.BLL;
using Calvino.OrderLibrary;
using Calvino.IntegrationLibrary;
using General = SyteFen.BLL.General;

namespace SyteFen
{
    public class QuickBooksDataUpdates : BaseWorker
    {

        public QuickBooksDataUpdates() : base()
        { }

        public override void DoWork()
        {
            DateTime fromDate;
            // With no stored date, the window starts at a fixed default date.
            if (TaskLastRunFileDate == null)
            {
                fromDate = new DateTime(2014, 10, 4);//default start date.
            }
            else
            {
                fromDate = TaskLastRunFileDate.Value;
            }

            //lag in data to fix timeout.
            var toDate = System.DateTime.Now.Add(new TimeSpan(0, -2, 0));

            // The window end trails the current time by two minutes, so a run at 10:00 covers up
            // to 09:58.
            ReportStatus(0, "Processing QuickBooksDataUpdates between " + fromDate + " and " + toDate);
            try
            {
            }
            catch (Exception ex)
            {
                AddError("An error occurred while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {

                // must be outside the exception loop to ensure errors are recorded.
                if (TaskErrors.Any())
                {
                    // Builds an HTML bullet list with one item for each collected error.
                    var b = new StringBuilder();
                    b.Append("Errors while performing QuickBooks Data Updates<br />");
                    b.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        b.Append("<li>" + error + "</li>");
                    }
                    b.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, "QuckBooksDataUpdates", b.ToString());

                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // A Failed run keeps fromDate so the next run retries the same window. Any other
                // status moves the start to toDate, which would be 09:58 in the example above.
                if (TaskStatus == TaskStatusEnum.Failed)
                {

                
                    TaskLastRunFileDate = fromDate;
                    // ensures scheduled task will run again until the status is success.
                }
                else
                {
                    //must make sure that the fromDate is set to the toDate that was actually checked.
                    TaskLastRunFileDate = toDate;
                }
            }
        }
    }
}
