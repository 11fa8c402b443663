/*
 * Sends every stored email that is scheduled and due, marks each one Sent or Failed, saves it, and
 * works out the overall task status. DoWork resets the run state and then calls GetReportsToEmail,
 * which fills the shared reportEmails list that DoWork then loops over. Any error caught outside
 * the loop is collected and emailed to administrators. The last-run dates move forward unless the
 * run ended as Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using Calvino.WorkflowLibrary;
using VaultDbModel;
using Calvino.OrderLibrary;

namespace SyteFen
{
    class CALVINOEmailProcessor : BaseWorker
    {
        /// <summary>
        /// GetReportsToEmail fills this list and DoWork reads it, so GetReportsToEmail must run
        /// first in each pass.
        /// </summary>
        private List<VaultDbModel.Email> reportEmails;

        public override void DoWork()
        {
        // This time is taken once per run. Every email sent in this pass gets it as its SentDate,
        // and the task's last-run dates are set to it later, so they all share one timestamp.
        LastRunDate= DateTime.Now;
        
        TaskErrors.Clear();
        // Unkown means no outcome yet. Later steps only change it to Completed or
        // CompletedWithErrors if nothing has set Failed.
        TaskStatus = TaskStatusEnum.Unkown;

            try
            {
         //Get Reports 
        

                if (GetReportsToEmail() == TaskStatusEnum.Completed)
                {

                    foreach (var reportEmail in reportEmails)
                    {
                        // Each email has its own try, so one failure marks only that row and the
                        // loop goes on to the rest.
                        try
                        {
                            ReportStatus(0, DateTime.Now.ToString() + ": Emailing Report: " + reportEmail.Subject + " to " + reportEmail.EmailTo);
                            Calvino.EnterpriseLibrary.Email.SendEmail(reportEmail.EmailTo, reportEmail.EmailCc, reportEmail.EmailFrom, reportEmail.Subject, reportEmail.Body, true, reportEmail.EmailId);
                            // The row changes only after SendEmail returns. If SendEmail throws,
                            // the catch saves the row as Failed instead, and the SCHEDULED filter
                            // then leaves it out of later runs.
                            reportEmail.ObjectState = VaultDbModel.ObjectState.Modified;
                            reportEmail.SentDate = LastRunDate;
                            reportEmail.Status = "Sent";
                            using (var emailRepo = new EmailRepository())
                            {
                                emailRepo.InsertOrUpdate(reportEmail);
                            }
                            ReportStatus(0, DateTime.Now.ToString() + ": Report : " + reportEmail.Subject + " mailed to " + reportEmail.EmailTo);
                        }
                        catch (Exception ex)
                        {
                            ReportStatus(0, DateTime.Now.ToString() + ": Error encountered emailing report: " + reportEmail.Subject + " to  " + reportEmail.EmailTo + " : " + ex.ToString());
                            // One failed email makes the whole run Failed, which stops the
                            // last-run dates from moving forward. With three emails where the
                            // second throws, the first and third are saved as Sent, the second as
                            // Failed, and the run ends as Failed. These errors are not added to
                            // TaskErrors, so they do not trigger the error email.
                            TaskStatus = TaskStatusEnum.Failed;
                                reportEmail.ObjectState = VaultDbModel.ObjectState.Modified;
                                reportEmail.Status = "Failed";
                            using (var emailRepo = new EmailRepository())
                            {
                                emailRepo.InsertOrUpdate(reportEmail);
                            }
                        }
                    }

                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.Completed;
                    }
                }
                else
                {
                    ReportStatus(0, DateTime.Now.ToString() + ": No new reports to email.");
                    // FailedNoNewFile is not Failed, so the finally block still moves the last-run
                    // dates forward when nothing was due.
                    TaskStatus = TaskStatusEnum.FailedNoNewFile;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, DateTime.Now.ToString() + ":  Unexpected error eMailing reports!  please contact an Administrator. Exception: " + ex.ToString());
                TaskStatus = TaskStatusEnum.Failed;
                TaskErrors.Add(ex.Message);
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    //report error to CALVINO siteadmins and task owner

                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, ErrorsAsHtml());

                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
              
                // Only a Failed run leaves both last-run dates unchanged.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = LastRunDate;
                    TaskLastRunDate = LastRunDate;
                }
            }
        }


        public TaskStatusEnum GetReportsToEmail()
        {
            ReportStatus(0, "Retrieving CALVINO Reports that are scheduled for email at " + DateTime.Now);
            TaskStatusEnum retVal = TaskStatusEnum.Unkown;


            using (var emailRepo = new EmailRepository())
            {
                // This selects rows due now or earlier whose Status equals SCHEDULED, ignoring
                // case. Rows already marked Sent or Failed no longer match.
                reportEmails = emailRepo.All.Where(x => (x.DeliveryDate <= DateTime.Now) && (x.Status.ToUpper() == "SCHEDULED")).ToList();

            }

            if ((reportEmails != null) && (reportEmails.Count() > 0))
            {
                // Completed here only means there is at least one email to send. It is not the
                // final task status.
                retVal = TaskStatusEnum.Completed;
            }
            else
            {
                retVal = TaskStatusEnum.FailedNoNewFile;
            }

            return retVal;
        }
    }
}
