/*
 * Runs one scheduled integration task per subclass instance. A host calls Initialize once and then
 * polls TimeToRunAgain, which decides from the Daily or Interval rules, the retry fields and the
 * completion flags whether Process should run now. Process reloads the task's Active flag from the
 * database and resets the per-run state. It then calls the subclass's DoWork, and in its finally
 * block sets the completion and retry flags that the next TimeToRunAgain call reads, then saves
 * the run through LogTaskRun. ReportStatus and AddError feed a timestamped log buffer and the
 * BackgroundWorker's progress events, and shared helpers send notification emails, archive files
 * and combine statuses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using VaultDataLayer.Repositories;
using SyteFen.DAL;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Models;
using VaultDbModel;
using System.Diagnostics;
using System.IO.Compression;
using System.IO;
using Ionic.Zip;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen.BLL
{
    /// <summary>
    /// Carries a message raised by a FileImport or FileExport into this worker;
    /// ReportStatusFromClass uses addAsError to choose between the error list and the plain log.
    /// </summary>
    public class ReportStatusFromClass : EventArgs
    {
        /// <summary>
        /// When true, the message goes through AddError, so it also lands in TaskErrors; when false
        /// it is only logged.
        /// </summary>
        public bool addAsError;
        public String message;
    }

    /// <summary>
    /// the worker thread invokes the DoWork method, which 
    /// periodically reports progress
    /// </summary>
    public abstract class BaseWorker
    {
        /// <summary>
        /// TaskFrequency and TaskMinutes drive TimeToRunAgain. For Daily, TaskMinutes is a minute
        /// of the day counted from midnight (120 means 02:00) and also the minimum gap since
        /// TaskLastRunDate. For Interval, it is the gap between runs in whole minutes.
        /// </summary>
        public int TaskId;
        public FrequencyTypeEnum TaskFrequency;
        public bool TaskIsFtp;
        public DateTime? TaskLastRunFileDate;
        public DateTime? TaskStartDate;
        public DateTime? TaskLastRunDate;
        /// <summary>
        /// A retry runs only while RetryTask is true and RetryAttempts is below 6, and at least 20
        /// minutes after lastEndTime; this class only reads RetryAttempts and resets it to 0.
        /// </summary>
        public bool RetryTask;
        public int RetryAttempts;
        public int TaskMinutes;
        public int TaskVendorId;
        /// <summary>
        /// Process sets this to Unkown before DoWork and reads it afterwards; only Completed or
        /// CompletedWithErrors count as a finished run, so an untouched value counts as not
        /// completed.
        /// </summary>
        public TaskStatusEnum TaskStatus;
        /// <summary>
        /// Checked before the IsBusy test in TimeToRunAgain, so it returns true even while a run is
        /// in progress; Process clears it at the end of the run, so it forces one run only.
        /// </summary>
        public bool ForceRun;
        /// <summary>
        /// Blocks every run, forced or scheduled, as long as it is set; it is checked after the
        /// TaskActive and initialization checks.
        /// </summary>
        public bool ForceDisable;
        public bool UseLocalFiles;
        /// <summary>
        /// Gates only the TaskRun history row; LogTaskRun updates the task record whether this is
        /// set or not.
        /// </summary>
        public bool LogTaskRunDetails;
        public String TaskServerLocation;
        public String EntityName;
        public String LastFileName;
        /// <summary>
        /// Created by Initialize; until then ReportStatus cannot report progress, and
        /// TimeToRunAgain's IsBusy check needs it.
        /// </summary>
        public BackgroundWorker bgWorker;

        /// <summary>
        /// Set once by Initialize; TimeToRunAgain and Process throw while it is false.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Set at construction and at the start of each Process. Interval elapsed minutes are
        /// measured from it, and its date decides when a finished Daily run is reset.
        /// </summary>
        private DateTime lastStartTime;
        /// <summary>
        /// Stays at DateTime.MinValue until the first Process ends, so a retry check before any run
        /// sees a very large elapsed time.
        /// </summary>
        private DateTime lastEndTime;
        private DateTime lastUpdateTime;

        /// <summary>
        /// Completion flags, one per frequency. Process sets them after each run, and
        /// TimeToRunAgain clears them: Daily on a new date, Interval once TaskMinutes have passed
        /// since the last start.
        /// </summary>
        private bool dailyRunComplete = false;
        private bool intervalRunComplete = false;

        public DateTime LastRunDate;

        /// <summary>
        /// The log of one run. Process replaces it, ReportStatus creates it if it is null, and
        /// LogTaskRun saves its text.
        /// </summary>
        public StringBuilder runDetails;

        public string TaskName = String.Empty;
        public string TaskDescription = String.Empty;
        public string TaskType = String.Empty;
        public bool TaskActive = true;
        /// <summary>
        /// Only the "ExportNotification" key is read here, as a semicolon-separated recipient list
        /// for the email helpers.
        /// </summary>
        public Dictionary<string, string> TaskParams = new Dictionary<string, string>();
        private ThreadStatus status = new ThreadStatus();

        /// <summary>
        /// Each subclass puts the task's work here. Process catches any exception it throws, emails
        /// it, and still runs the finally logic.
        /// </summary>
        public abstract void DoWork();

        public bool ScheduledExport = false;
        public bool ZeroQtyExport = false;

        /// <summary>
        /// Created by Process before DoWork, so AddError and ErrorsAsHtml need Process to have
        /// started first.
        /// </summary>
        public List<string> TaskErrors;

        /// <summary>
        /// Records the error for ErrorsAsHtml and also writes it to the run log at 0 percent.
        /// </summary>
        public void AddError(string error)
        {
            TaskErrors.Add(error);
            ReportStatus(0, error);
        }

        /// <summary>
        /// Starting lastStartTime at construction means the first Interval elapsed time counts from
        /// when the worker was created.
        /// </summary>
        public BaseWorker()
        {
            lastStartTime = DateTime.Now;
        }

        #region Properties
        public DateTime RunStartTime
        {
            get { return lastStartTime; }
        }       

        /// <summary>
        /// Internal accessor that TimeToRunAgain uses for the IsBusy check.
        /// </summary>
        internal BackgroundWorker Worker
        {
            get { return this.bgWorker; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Calling it again does nothing, so it is safe to repeat.
        /// </summary>
        public void Initialize()
        {
            if (!this.initialized)
            {
                // Progress reporting must be enabled, since ReportStatus calls ReportProgress on
                // every message.
                bgWorker = new BackgroundWorker
                {
                    WorkerSupportsCancellation = true,
                    WorkerReportsProgress = true
                };

                // Marks today's Daily run as done if the scheduled minute has already passed. For
                // example, with TaskMinutes 120 and a start at 09:15, 555 > 120 sets the flag, and
                // the task waits until the next date instead of running at once.
                if (this.TaskFrequency == FrequencyTypeEnum.Daily)
                {
                    this.dailyRunComplete = (DateTime.Now.Minute + (DateTime.Now.Hour * 60) > this.TaskMinutes);
                    this.ReportStatus(100, "Initializing - Updating dailyRunComplete =  " + this.dailyRunComplete.ToString());
                }

                this.initialized = true;
            }
        }
        /// <summary>
        /// The checks run in a fixed order: inactive, not initialized (throws), ForceDisable,
        /// ForceRun, busy, then the schedule. Because of this order, an inactive worker returns
        /// false even before Initialize.
        /// </summary>
        internal bool TimeToRunAgain()
        {
            //if task not active then do not run again
            if (!this.TaskActive)
            {
                return false;
            }

            if (!this.initialized)
            {
                throw new Exception("Not initialized");
            }

            // Force DISABLE to stop run
            if (ForceDisable)
            {
                return false;
            }

            // Force !run causes the worker to run now
            if (this.ForceRun)
            {
                return true;
            }

            // Don't run if worker is still processing
            if (this.Worker.IsBusy)
            {
                return false;
            }

            bool timeToRun = false;
            // Minute of the day right now, compared with TaskMinutes for Daily tasks.
            int allMinutes = (DateTime.Now.Hour * 60) + DateTime.Now.Minute;

            #region Reset running flags when it is not possible for task to be running (i.e. as if daemon was just restarted).
            TimeSpan elapsedTime = DateTime.Now - lastStartTime;
            // Truncated to whole minutes, so 59 seconds counts as 0; the Interval branch below
            // treats 0 as a special case.
            int elapseMinutes = (int)(elapsedTime.TotalMinutes);

            if (this.TaskFrequency == FrequencyTypeEnum.Daily && this.dailyRunComplete == true)
            {
                // Daily Run is Complete = True
                // Look at start time and compare to current time = LastStartTime Date < DateTime.Now.Date, then reset flag
                if (lastStartTime.Date < DateTime.Now.Date)
                {
                    ReportStatus(0, "Daily Task last start time (" + lastStartTime.Hour.ToString() + ") earlier than now. Reset DailyRunComplete flag");
                    this.dailyRunComplete = false;
                }
            }

            // For example, with TaskMinutes 15 and a last start 16 minutes ago, 16 > 15 clears the
            // flag; at exactly 15 it stays set.
            if (this.TaskFrequency == FrequencyTypeEnum.Interval && this.intervalRunComplete == true && elapseMinutes > this.TaskMinutes)
            {
                // Interval Run is Complete = True
                // Look at elapse minutes compare to task minutes.  If elapse minutes > task minutes, then reset flag.
                ReportStatus(0, "Interval Task. Elapse Minutes (" + elapseMinutes.ToString() + ") greater than TaskMinutes (" + TaskMinutes.ToString() + "). Reset IntervalRunComplete flag");
                this.intervalRunComplete = false;
            }
            #endregion

            if (this.TaskFrequency == FrequencyTypeEnum.Daily && this.dailyRunComplete == false)
            {
                // A pending retry ignores the scheduled minute and depends only on the time since
                // the last run ended.
                if (this.RetryTask && this.RetryAttempts < 6)
                {
                    // determine if enough time has passed with the retry attempt.
                    elapsedTime = DateTime.Now - this.lastEndTime; // Last FINISHED execution endtime and now
                    if (elapsedTime.TotalMinutes >= 20) // 20 minutes for all retries
                    {
                        ReportStatus(0, "Daily Run Complete = FALSE.  Retry Attempt: " + RetryAttempts.ToString());
                        return true;
                    }
                }
                else if (this.RetryTask == false && allMinutes >= this.TaskMinutes)
                {
                    // A null TaskLastRunDate becomes MinValue, so the elapsed-minutes check passes
                    // and the task runs once the scheduled minute is reached.
                    DateTime runDate = (this.TaskLastRunDate.HasValue ? (DateTime)TaskLastRunDate : DateTime.MinValue);
                    elapsedTime = DateTime.Now - (DateTime)runDate;
                    if (elapsedTime.TotalMinutes >= this.TaskMinutes)
                    {
                        ReportStatus(0, "Daily Run Complete = FALSE.  Task Last Run File Date (" + this.TaskLastRunDate.ToString() + ") Total Minutes (" + elapsedTime.TotalMinutes.ToString() + ") >= TaskMinutes (" + this.TaskMinutes.ToString() + "). Run Task.");
                        return true;
                    }
                }
            }

            if (this.TaskFrequency == FrequencyTypeEnum.Interval && this.intervalRunComplete == false)
            {
                if (this.RetryTask && this.RetryAttempts < 6)
                {
                    // determine if enough time has passed with the retry attempt
                    elapsedTime = DateTime.Now - this.lastEndTime;
                    if (elapsedTime.TotalMinutes >= 20) // 20 minutes for all retries
                    {
                        ReportStatus(0, "Interval Run Complete = FALSE.  Retry Attempt: " + RetryAttempts.ToString());
                        return true;
                    }
                }
                else if (this.RetryTask == false)
                {
                    // Task has retry'd the max number of times or last execution was successful
                    if (elapseMinutes == 0)
                    {
                        // either haven't started for the day or maybe run as fast as we could
                        DateTime runDate = (this.TaskLastRunDate.HasValue ? (DateTime)TaskLastRunDate : DateTime.Now);
                        elapsedTime = DateTime.Now - (DateTime)runDate;
                        if (elapsedTime.TotalMinutes >= this.TaskMinutes)
                        {
                            ReportStatus(0, "Interval Run Complete = FALSE.  Elapse Minutes = 0.  Task Last Run File Date (" + this.TaskLastRunDate.ToString() + ") Total Minutes (" + elapsedTime.TotalMinutes.ToString() + ") >= TaskMinutes (" + this.TaskMinutes.ToString() + "). Run Task.");
                            return true;
                        }
                    }
                    else  if (elapseMinutes > TaskMinutes)
                    {
                        ReportStatus(0, "Interval Run Complete = FALSE. Elapsed Minutes (" + elapseMinutes.ToString() + ") > TaskMinutes(" + TaskMinutes.ToString() + "). Run Task.");
                        return true;
                    }
                }
            }
            // Reaching this line means no rule above chose to run, so the result is false.
            return timeToRun;
        }

        /// <summary>
        /// Two independent try blocks, each swallowing its exceptions, so a failure in either one
        /// never stops Process from finishing. The first inserts a TaskRun history row; the second
        /// copies this run's results onto the stored task record.
        /// </summary>
        private void LogTaskRun()
        {
            if (this.LogTaskRunDetails)
            {
                try
                {
                    TaskRun taskRun = new TaskRun
                    {
                        ObjectState = ObjectState.Added,
                        CreateDate = DateTime.Now,
                        TaskId = this.TaskId,
                        StartDate = this.lastStartTime,
                        EndDate = this.lastEndTime,
                        FileDate = this.TaskLastRunFileDate,
                        Result = this.TaskStatus.ToString(),
                        LogDetails = runDetails.ToString()
                    };

                    using (var repository = new TaskRunRepository())
                    {
                        repository.InsertOrUpdate(taskRun);
                    }
                }
                catch (Exception)
                {
                    // Do nothing for now.
                }
            }

            try
            {
                Task task = null;

                // The record is read in one repository scope and saved in a new one below.
                using (var repository = new AdminRepository())
                {
                    task = repository.GetIntegrationTask(this.TaskId);
                }

                if (task != null)
                {
                    bool changes = false;

                    // Each field is compared with the stored value, so a run that changes nothing
                    // causes no write.
                    if (task.LastRunDate != TaskLastRunDate)
                    {
                        task.LastRunDate = TaskLastRunDate;
                        changes = true;
                    }

                    if (task.LastRunResult != this.TaskStatus.ToString())
                    {
                        task.LastRunResult = this.TaskStatus.ToString();
                        changes = true;
                    }

                    if (task.LastRunDetails != runDetails.ToString())
                    {
                        task.LastRunDetails = runDetails.ToString();
                        changes = true;
                    }

                    if (task.LastFileDate != TaskLastRunFileDate)
                    {
                        task.LastFileDate = TaskLastRunFileDate;
                        changes = true;
                    }

                    if (task.LastFileName != LastFileName)
                    {
                        task.LastFileName = LastFileName;
                        changes = true;
                    }

                    if (changes)
                    {
                        // The record is marked Modified, so InsertOrUpdateIntegrationTask updates
                        // it instead of adding it.
                        task.ObjectState = ObjectState.Modified;
                        task.ModifyDate = DateTime.Now;
                        task.ModifyUser = General.ProcessorUserId;

                        using (var repository = new AdminRepository())
                        {
                            repository.InsertOrUpdateIntegrationTask(task);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing for now.
            }
        }

        /// <summary>
        /// Wire up the worker's ReportStatusFromClass handler to
        /// the entity's ReportFileImportStatus event
        /// </summary>
        /// <param name="fileImport"></param>
        public void WireFileImportStatusHandler(FileImport fileImport)
        {
            // Subscribing ReportStatusFromClass routes the import's messages into this worker's
            // log and errors. Each call adds one more subscription, so wiring the same object
            // twice repeats every message.
            ReportStatusFromClassHandler hdlReportStatus = this.ReportStatusFromClass;

            fileImport.ReportFileImportStatus += hdlReportStatus;
        }

        /// <summary>
        /// Wire up the worker's ReportStatusFromClass handler to
        /// the entity's ReportFileImportStatus event
        /// </summary>
        /// <param name="fileExport"></param>
        public void WireFileExportStatusHandler(FileExport fileExport)
        {
            // The export object's event is also named ReportFileImportStatus, and it is wired in
            // the same way as the import.
            ReportStatusFromClassHandler hdlReportStatus = this.ReportStatusFromClass;

            fileExport.ReportFileImportStatus += hdlReportStatus;
        }


        public void ReportStatusFromClass(ReportStatusFromClass r)
        {
            if (r.addAsError) AddError(r.message);
            else
                ReportStatus(0, r.message);
        }
        /// <summary>
        /// Any exception is swallowed, including the one from a null bgWorker before Initialize.
        /// The log line is appended before ReportProgress, so runDetails keeps the message even if
        /// progress reporting fails.
        /// </summary>
        public void ReportStatus(int paramPercentComplete, String paramMessage)
        {
            try
            {
                ThreadStatus myT = new ThreadStatus();
                lastUpdateTime = DateTime.Now;

                if (runDetails == null)
                {
                    runDetails = new StringBuilder();
                }

                runDetails.AppendLine(lastUpdateTime.ToShortDateString() + " " + lastUpdateTime.ToShortTimeString() + " - " + paramMessage);

                myT.WorkerDescription = this.TaskDescription;
                myT.WorkerName = this.TaskName;
                // The managed thread id is added as a prefix, so progress messages from different
                // workers can be told apart.
                myT.Message = String.Format("({0}) {1}", Thread.CurrentThread.ManagedThreadId, paramMessage);
                bgWorker.ReportProgress(paramPercentComplete, myT);
                // This blocks the caller for 25 ms per message, so 400 messages add about 10
                // seconds to a run.
                Thread.Sleep(25);
            }
            catch (Exception ex) { string m = ex.ToString(); }

        }
        /// <summary>
        /// Runs one execution of the task. The initialization check comes after the database
        /// lookup, so a missing task record is logged without Initialize having been called.
        /// </summary>
        public void Process()
        {
            #region Ascertain the status of the task from the database rather than the start screen to see if it is active.
            Task task = null;
            using (var repository = new AdminRepository())
            {
                task = repository.GetIntegrationTask(TaskId);
            }

            // This early exit happens before runDetails and TaskErrors are reset. Its messages
            // therefore add to the previous run's log, and lastStartTime is not changed.
            if (task == null)
            {
                ReportStatus(0, "Task is inactive " + TaskName);
                this.lastEndTime = DateTime.Now;
                ReportStatus(100, "Finished processing " + this.TaskName);
                LogTaskRun();
                return;
            }
            else
            {
                // An inactive record does not stop this run; the refreshed TaskActive only takes
                // effect at the next TimeToRunAgain.
                this.TaskActive = task.Active;
            }
            #endregion
            
            if (!this.initialized)
            {
                throw new Exception("Not initialized");
            }

            // The per-run state must be reset before DoWork, because DoWork's AddError calls need
            // a fresh TaskErrors and runDetails.
            this.lastStartTime = DateTime.Now;
            this.lastUpdateTime = DateTime.Now;
            this.runDetails = new StringBuilder();
            this.TaskStatus = TaskStatusEnum.Unkown;
            this.TaskErrors = new List<string>();

            try
            {
                ReportStatus(0, "Starting to process " + this.TaskName);

                // Run the task here
                this.DoWork();
                // The return still runs the finally block, so completion flags and logging happen
                // on success as well.
                return;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown. TaskStatus keeps whatever DoWork set before the
                // failure, and Unkown counts as not completed in the finally block.
                Email.SendErrorEmail(ex, General.ProcessorName, "Process", this.TaskDescription + " - Process: " + this.TaskDescription);
            }
            finally
            {
                //if forcefully run, we want to keep the task status as is.
                if (!this.ForceRun)
                {
                    if (this.TaskFrequency == FrequencyTypeEnum.Daily)
                    {
                        if (this.TaskStatus == TaskStatusEnum.Completed || this.TaskStatus == TaskStatusEnum.CompletedWithErrors)
                        {
                            this.dailyRunComplete = true;
                            this.RetryTask = false;
                            this.RetryAttempts = 0;
                            ReportStatus(0, "Mark run complete.");
                        }
                        else
                        {
                            if (this.RetryTask && this.RetryAttempts < 6)
                            {
                                ReportStatus(0, "Retry Task.");
                                this.dailyRunComplete = false;
                            }
                            else
                            {
                                //Don't retry - Might not have any new orders to import.
                                this.dailyRunComplete = true;
                                // The retry fields are cleared only when an attempt count exists,
                                // so a plain failure without retries leaves RetryTask and
                                // RetryAttempts unchanged.
                                if (this.RetryAttempts > 0)
                                {
                                    this.RetryTask = false;
                                    this.RetryAttempts = 0;
                                    ReportStatus(0, "Last retry attempt.  Reset task to run as normally scheduled.");
                                }
                            }
                        }
                    }
                    else if (this.TaskFrequency == FrequencyTypeEnum.Interval)
                    {
                        if (this.TaskStatus == TaskStatusEnum.Completed || this.TaskStatus == TaskStatusEnum.CompletedWithErrors)
                        {
                            this.intervalRunComplete = true;
                            this.RetryTask = false;
                            this.RetryAttempts = 0;
                            ReportStatus(0, "Mark run complete.");                            
                        }
                        else
                        {
                            if (this.RetryTask && this.RetryAttempts < 6)
                            {
                                this.intervalRunComplete = false;
                                ReportStatus(0, "Retry task");
                            }   
                            else
                            {
                                //Don't retry - Might not have any new orders to import.
                                this.intervalRunComplete = true;
                                // This mirrors the Daily branch: when retries are used up, the
                                // task goes back to its normal Interval schedule.
                                if (this.RetryAttempts > 0)
                                {
                                    ReportStatus(0, "Last retry attempt.  Reset task to run as normally scheduled.");
                                    this.RetryTask = false;
                                    this.RetryAttempts = 0;
                                }
                            }
                        }
                    }
                }

                // Cleared after the flag logic above, so a forced run never changes the completion
                // or retry state.
                if (ForceRun)
                {
                    this.ForceRun = false;
                }

                // Set before LogTaskRun, so the saved EndDate and the 20-minute retry wait both
                // use this run's end time.
                this.lastEndTime = DateTime.Now;
                ReportStatus(100, "Finished processing " + this.TaskName);
                LogTaskRun();
            }
        }

        /// <summary>
        /// Sends nothing when the ExportNotification parameter is missing or empty.
        /// </summary>
        public void SendExportCompletedEmail(string fileExportPathAndName)
        {
            string exportNotification = StringUtil.GetDictionaryValueByKey(this.TaskParams, "ExportNotification");

            if (!string.IsNullOrEmpty(exportNotification))
            {
                string subject = General.ProcessorName + " - " + this.TaskName + " Complete";
                string from = General.ProcessorEmailAddress;
                // Each piece, untrimmed, goes to To.Add, so the parameter must be a plain
                // semicolon-separated address list.
                string[] recipients = exportNotification.Split(';');

                StringBuilder body = new StringBuilder();

                body.AppendLine("<font face='Tahoma' size='1'>");
                body.AppendLine("The export: " + this.TaskDescription + " has completed<br /><br />");
                body.AppendLine("File Name: " + fileExportPathAndName + "<br /><br />");
                body.AppendLine("Ready to export!");

                System.Net.Mail.MailMessage mailMsg = new System.Net.Mail.MailMessage();
                System.Net.Mail.SmtpClient smtp;

                mailMsg.Subject = subject;
                mailMsg.Body = body.ToString();
                mailMsg.IsBodyHtml = true;

                foreach (String recipient in recipients)
                {
                    mailMsg.To.Add(recipient);
                }

                mailMsg.From = new System.Net.Mail.MailAddress(from);
                smtp = new System.Net.Mail.SmtpClient(General.SmtpHost);

                // Credentials are set only when both the user name and the password are
                // configured; otherwise the client sends without explicit credentials.
                if (!string.IsNullOrEmpty(General.SmtpUserName) && !string.IsNullOrEmpty(General.SmtpPassword))
                {
                    smtp.Credentials = new System.Net.NetworkCredential(General.SmtpUserName, General.SmtpPassword);
                }


                // A send failure reaches the caller, but the finally block still disposes the
                // client and the message.
                try
                {
                    smtp.Send(mailMsg);
                }
                finally
                {
                    smtp.Dispose();
                    mailMsg.Dispose();
                }
                mailMsg = null;
            }
        }

        /// <summary>
        /// Unlike the other overload, this one sends through EmailRepository under a fixed template
        /// key and with a fixed cc list. It passes the recipient string whole instead of splitting
        /// it.
        /// </summary>
        public void SendExportCompletedEmail(string fileExportPathAndName, bool hasPreviousUncompletedFiles)
        {
            string exportNotification = StringUtil.GetDictionaryValueByKey(this.TaskParams, "ExportNotification");

            if (!string.IsNullOrEmpty(exportNotification))
            {
                string subject = General.ProcessorName + " - " + this.TaskName + " Complete";
                string from = General.ProcessorEmailAddress;

                StringBuilder body = new StringBuilder();

                body.AppendLine("<font face='Tahoma' size='1'>");

                // The flag picks the body text: an earlier file still in process, or a plain send
                // failure.
                if (hasPreviousUncompletedFiles)
                {
                    body.AppendLine("The export: " + this.TaskDescription + " has completed but was NOT sent to Marketplace as it appears a previous file is still in process.  Please investigate and if all clear, load file manually or reach out to Marketplace for help.<br /><br />");
                }
                else
                {
                    body.AppendLine("The export: " + this.TaskDescription + " has completed but FAILED to send to Marketplace.  Please load file manually.<br /><br />");
                }

                body.AppendLine("File Name: " + fileExportPathAndName + "<br /><br />");

                using (var repository = new EmailRepository())
                {
                    var cc = "feed.monitor@orders-team.example; MarketplaceProcessor@orders-team.example";
                    repository.SendEmail("MarketplaceFeedSubmitError", General.ProcessorEmailAddress, exportNotification, cc, subject, body.ToString(), General.ProcessorUserId);
                }
            }
        }

        /// <summary>
        /// Sent with high priority. The error text goes into the HTML body as it is, without
        /// escaping.
        /// </summary>
        public void SendExportFailedEmail(string error)
        {
            string exportNotification = StringUtil.GetDictionaryValueByKey(this.TaskParams, "ExportNotification");

            if (!string.IsNullOrEmpty(exportNotification))
            {
                string subject = General.ProcessorName + " - " + this.TaskName + " Failed";
                string from = General.ProcessorEmailAddress;
                string[] recipients = exportNotification.Split(';');

                StringBuilder body = new StringBuilder();

                body.AppendLine("<font face='Tahoma' size='1'>");
                body.AppendLine("The export: " + this.TaskDescription + " failed.  <br /><br />");
                body.AppendLine(error + "<br /><br />");

                System.Net.Mail.MailMessage mailMsg = new System.Net.Mail.MailMessage();
                System.Net.Mail.SmtpClient smtp;

                mailMsg.Subject = subject;
                mailMsg.Body = body.ToString();
                mailMsg.IsBodyHtml = true;
                mailMsg.Priority = System.Net.Mail.MailPriority.High;

                foreach (String recipient in recipients)
                {
                    mailMsg.To.Add(recipient);
                }

                mailMsg.From = new System.Net.Mail.MailAddress(from);
                smtp = new System.Net.Mail.SmtpClient(General.SmtpHost);

                if (!string.IsNullOrEmpty(General.SmtpUserName) && !string.IsNullOrEmpty(General.SmtpPassword))
                {
                    smtp.Credentials = new System.Net.NetworkCredential(General.SmtpUserName, General.SmtpPassword);
                }

                try
                {
                    smtp.Send(mailMsg);
                }
                finally
                {
                    smtp.Dispose();
                    mailMsg.Dispose();
                }
                mailMsg = null;
            }

        }

        /// <summary>
        /// Reports a failed FTP write and includes the local path, so the file can be found on the
        /// server.
        /// </summary>
        public void SendWriteToFtpFailedEmail(string fileExportPathAndName, string writeToFtpError)
        {
            string exportNotification = StringUtil.GetDictionaryValueByKey(this.TaskParams, "ExportNotification");

            if (!string.IsNullOrEmpty(exportNotification))
            {
                string subject = General.ProcessorName + " - " + this.TaskName + " Write to FTP Server Failed";
                string from = General.ProcessorEmailAddress;
                string[] recipients = exportNotification.Split(';');

                StringBuilder body = new StringBuilder();

                body.AppendLine("<font face='Tahoma' size='1'>");
                body.AppendLine("The task: " + this.TaskDescription + " failed to write to FTP server.  <br /><br />");
                body.AppendLine("Error: " + writeToFtpError + "<br /><br />");
                body.AppendLine("Find the file on server: " + fileExportPathAndName + "<br /><br />");

                System.Net.Mail.MailMessage mailMsg = new System.Net.Mail.MailMessage();
                System.Net.Mail.SmtpClient smtp;

                mailMsg.Subject = subject;
                mailMsg.Body = body.ToString();
                mailMsg.IsBodyHtml = true;
                mailMsg.Priority = System.Net.Mail.MailPriority.High;

                foreach (String recipient in recipients)
                {
                    mailMsg.To.Add(recipient);
                }

                mailMsg.From = new System.Net.Mail.MailAddress(from);
                smtp = new System.Net.Mail.SmtpClient(General.SmtpHost);

                if (!string.IsNullOrEmpty(General.SmtpUserName) && !string.IsNullOrEmpty(General.SmtpPassword))
                {
                    smtp.Credentials = new System.Net.NetworkCredential(General.SmtpUserName, General.SmtpPassword);
                }

                try
                {
                    smtp.Send(mailMsg);
                }
                finally
                {
                    smtp.Dispose();
                    mailMsg.Dispose();
                }
                mailMsg = null;
            }
        }

        /// <summary>
        /// Moves every file at the top level of filePath into archiveFilePath and creates that
        /// folder if it is missing; subfolders are not moved.
        /// </summary>
        public void ArchiveExistingFiles(string filePath, string archiveFilePath)
        {
            ReportStatus(0, "Archiving existing file in " + filePath);

            try
            {
                //copy files to archive folder
                if (!Directory.Exists(archiveFilePath))
                {
                    Directory.CreateDirectory(archiveFilePath);
                }

                String[] currentFilesInUploadsDirectory = Directory.GetFiles(filePath);

                foreach (String existingFile in currentFilesInUploadsDirectory)
                {
                    try
                    {
                        // File.Move throws if a file with the same name is already in the archive.
                        // That error is recorded and the loop goes on with the next file.
                        File.Move(existingFile, archiveFilePath + "/" + Path.GetFileName(existingFile));
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while trying to archive existing file " + existingFile + ". Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to archive existing files in " + filePath + ". Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Entries are inserted without HTML escaping. With no errors it still returns the heading
        /// and an empty list.
        /// </summary>
        public string ErrorsAsHtml()
        {
            StringBuilder body = new StringBuilder();

            body.Append("Errors while performing " + TaskName + "<br />");
            body.Append("<ul>");

            foreach (string e in TaskErrors)
            {
                body.Append("<li>" + e + "</li>");
            }

            body.Append("</ul>");

            return body.ToString();
        }

        /// <summary>
        /// Blocks the calling thread for the given number of whole minutes.
        /// </summary>
        public void SleepThread(int minutesToSleep)
        {
            TimeSpan wait = TimeSpan.FromMinutes(minutesToSleep);
            System.Threading.Thread.Sleep(wait);
        }

        #endregion

        /// <summary>
        /// Takes the most severe status in the order Failed, Cancelled, CompletedWithErrors. For
        /// example, (Completed, CompletedWithErrors, Cancelled) gives Cancelled. An empty list, or
        /// one holding only Completed or Unkown values, gives Completed.
        /// </summary>
        public virtual TaskStatusEnum OverallTaskStatus(params TaskStatusEnum[] args)
        {
            TaskStatusEnum result = TaskStatusEnum.Unkown;

            if (args.Where(s => s == TaskStatusEnum.Failed).Any())
                result = TaskStatusEnum.Failed;
            else if (args.Where(s => s == TaskStatusEnum.Cancelled).Any())
                result = TaskStatusEnum.Cancelled;
            else if (args.Where(s => s == TaskStatusEnum.CompletedWithErrors).Any())
                result = TaskStatusEnum.CompletedWithErrors;
            else
                result = TaskStatusEnum.Completed;

            return result;
        }
    }

    /// <summary>
    /// A typed collection of workers that adds nothing to Collection&lt;BaseWorker&gt;.
    /// </summary>
    public class BaseWorkers : System.Collections.ObjectModel.Collection<BaseWorker>
    {

    }
}
