/*
 * Runs scheduled exports that are waiting for this processor, and every so often resets a local
 * CSV file of headers. DoWork first calls ProcessAppEagleFiles at most once per ten minutes, then
 * loads the exports with status SCHEDULED. For each one it builds a worker from the matching
 * integration task, runs it, writes the result back and emails the user who scheduled it.
 * LogTaskRun then saves the worker's run history and task fields. Errors from all of these steps
 * go through AddError and reach one HTML email in DoWork's finally block, which also sets this
 * task's own status and run dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using SyteFen.BLL;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using SyteFen.MarketplaceProcessor.AppEagle;

namespace SyteFen
{
    /// <summary>
    /// A worker that runs other workers: each scheduled export becomes a separate BaseWorker, and
    /// its status, details and dates are copied back to the database.
    /// </summary>
    class ScheduledExport:BaseWorker
    {
        public ScheduledExport()
        { }

        /// <summary>
        /// Taken once at the start of DoWork so that TaskLastRunFileDate and TaskLastRunDate get
        /// the same timestamp, even when processing takes a long time.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Null until the first DoWork on this instance, so the first run always processes the
        /// AppEagle file. After that it holds the time of the last attempt.
        /// </summary>
        private DateTime? _delayedLastProcessingDate;


        /// <summary>
        /// Exports are handled one after another. A failure in one export is caught inside the
        /// loop, so the next export still runs. Only errors while loading the list reach the outer
        /// catch.
        /// </summary>
        public override void DoWork()
        {
            CurrentTaskRunDate = DateTime.Now;

            BaseWorker worker = null;
            List<VaultDbModel.ScheduledExport> scheduledExports = null;
            // Example: a last attempt at 9:00 skips calls at 9:05 and 9:10, because 10 minutes is
            // not more than 10. A call at 9:11 runs it again. The timestamp is set even when the
            // file step records errors, because ProcessAppEagleFiles catches its own exceptions.
            if (!_delayedLastProcessingDate.HasValue || (DateTime.Now.Subtract(_delayedLastProcessingDate.Value).TotalMinutes > 10))
            {
                ProcessAppEagleFiles();
                _delayedLastProcessingDate = DateTime.Now;
            }

            try
            {
                ReportStatus(0, "Processing " + TaskName);

                using (var scheduledRep = new VaultDataLayer.Repositories.ScheduledExportsRepository())
                {
                    // The processor name is upper-cased before the lookup. The list is copied with
                    // ToList before the repository is disposed, so the loop does not use a closed
                    // repository.
                    scheduledExports = scheduledRep.FindByProcessorNameAndStatus(SyteFen.BLL.General.ProcessorName.ToUpper(), "SCHEDULED").ToList();
                }

                if (scheduledExports.Any())
                {
                    ReportStatus(0, "Processing " + scheduledExports.Count().ToString() + " total Scheduled Exports");
                    foreach (var scheduledExport in scheduledExports)
                    {
                        ReportStatus(0, "Processing " + scheduledExport.Task.Name + " (" + scheduledExport.ScheduledExportId.ToString() + ") Scheduled Export");
                        // Reset for each export so the finally block below logs only a worker
                        // created for this export. If the task lookup fails, nothing is logged.
                        worker = null;
                        try
                        {
                            try
                            {
                                using (var schedRep = new VaultDataLayer.Repositories.ScheduledExportsRepository())
                                {
                                    // The status is set to In Process before any other work. If
                                    // the worker fails later, the catch below sets it to Failed.
                                    schedRep.UpdateStatus(scheduledExport.ScheduledExportId, "In Process", SyteFen.BLL.General.ProcessorUserId);
                                }

                                VaultDbModel.vIntegrationTask task = null;

                                using (var adminRep = new VaultDataLayer.Models.AdminRepository())
                                {
                                    // SingleOrDefault returns null when no task has this id, which
                                    // leads to the Unable to load task branch. It throws if more
                                    // than one row matches, and that exception is handled as a
                                    // failed export.
                                    task =
                                        (from t in adminRep.GetIntegrationTasksFromView() where t.TaskId == scheduledExport.ExportTaskId select t).SingleOrDefault();
                                }

                                if (task != null)
                                {
                                    // The worker type is chosen by the name of the scheduled
                                    // export's task. Its settings come from the integration task
                                    // view row loaded above.
                                    worker = WorkerFactory.GetWorker(scheduledExport.Task.Name);
                                    worker.TaskId = task.TaskId;
                                    worker.TaskName = task.Name;
                                    worker.TaskActive = task.TaskActive;
                                    worker.TaskDescription = task.Description;
                                    // Enum.Parse throws when the stored frequency text names no
                                    // FrequencyTypeEnum member. The export then fails through the
                                    // catch below.
                                    worker.TaskFrequency = (FrequencyTypeEnum)Enum.Parse(typeof(FrequencyTypeEnum), task.Frequency);
                                    worker.TaskMinutes = Convert.ToInt32(task.Minutes);
                                    worker.TaskLastRunDate = task.LastRunFileDate;
                                    worker.TaskLastRunFileDate = task.LastFileDate;
                                    worker.TaskStartDate = task.StartDate;
                                    // A missing LogTaskRun flag is treated as false, so LogTaskRun
                                    // skips the TaskRun insert for this worker.
                                    worker.LogTaskRunDetails = task.LogTaskRun.HasValue ? task.LogTaskRun.Value : false;
                                    worker.TaskServerLocation = task.ServerLocation;
                                    worker.EntityName = task.EntityName;
                                    worker.TaskIsFtp = task.IsFtp;
                                    worker.TaskVendorId = task.VendorId.HasValue ? task.VendorId.Value : 0;
                                    worker.TaskErrors = new List<string>();
                                    // Marks the worker as running for a scheduled export rather
                                    // than for its normal timed run.
                                    worker.ScheduledExport = true;

                                    List<VaultDbModel.vIntegrationParameter> parameters = new List<VaultDbModel.vIntegrationParameter>();

                                    using (var repAdmin = new VaultDataLayer.Models.AdminRepository())
                                    {
                                        parameters =
                                            (from par in repAdmin.GetIntegrationParameters()
                                             where par.TaskId == task.TaskId
                                             select par).ToList();
                                    }

                                    foreach (var par in parameters)
                                    {
                                        // Parameters 13 and 15 are dropped only for the task named
                                        // SynnexPriceAvailFeed2. Every other task receives all of
                                        // its parameters. For example, parameter 13 on any other
                                        // task is still added.
                                        if (task.Name != "SynnexPriceAvailFeed2" || (par.ParameterId != 13 && par.ParameterId != 15))
                                        {
                                            worker.TaskParams.Add(par.ParamName, par.ParamValue);
                                        }

                                    }

                                    // ZeroQtyExport is always added with the value True or False.
                                    // A null ZeroQty on the scheduled export gives False, the same
                                    // as an explicit false.
                                    if (scheduledExport.ZeroQty.HasValue)
                                    {
                                        if (scheduledExport.ZeroQty.Value)
                                        {
                                            worker.TaskParams.Add("ZeroQtyExport", "True");
                                        }
                                        else
                                        {
                                            worker.TaskParams.Add("ZeroQtyExport", "False");
                                        }
                                    }
                                    else
                                    {
                                        worker.TaskParams.Add("ZeroQtyExport", "False");
                                    }

                                    // Initialize runs only after all task fields and parameters
                                    // are set, and before DoWork.
                                    worker.Initialize();

                                    worker.DoWork();

                                    try
                                    {
                                        using (var schedRep = new VaultDataLayer.Repositories.ScheduledExportsRepository())
                                        {
                                            // The export row gets the worker's own status text,
                                            // for example Failed or Completed. This replaces In
                                            // Process.
                                            schedRep.UpdateStatus(scheduledExport.ScheduledExportId, worker.TaskStatus.ToString(), SyteFen.BLL.General.ProcessorUserId);
                                        }
                                    }
                                    catch (Exception rex)
                                    {
                                        // A failed status update is recorded as an error but does
                                        // not stop the export. The user is still notified and the
                                        // run is still logged.
                                        AddError(scheduledExport.Task.Name + " (" + scheduledExport.ScheduledExportId.ToString() + ") Unable to update ScheduledExport status due to: " + rex.Message);

                                        string baseErrorMessage = null;
                                        try
                                        {
                                            baseErrorMessage = rex.GetBaseException().ToString();
                                        }
                                        catch (Exception)
                                        { }

                                        AddError(scheduledExport.Task.Name + " (" + scheduledExport.ScheduledExportId.ToString() + ") An error occurred processing Export.  " + rex.Message + "  BaseException: " + baseErrorMessage);
                                    }

                                    ReportStatus(0, scheduledExport.Task.Name + " (" + scheduledExport.ScheduledExportId.ToString() + ") Result: " + worker.TaskStatus.ToString());

                                    // Only a Failed status sends the failure email. Any other
                                    // status, including CompletedWithErrors, sends the success
                                    // email.
                                    if (worker.TaskStatus == TaskStatusEnum.Failed)
                                    {
                                        NotifyUserScheduledExportFailed(scheduledExport.ScheduledExportId, scheduledExport.Task.Name, scheduledExport.CreateUser);
                                    }
                                    else
                                    {
                                        NotifyUserScheduledExportSucceeded(scheduledExport.ScheduledExportId, scheduledExport.Task.Name, scheduledExport.CreateUser);
                                    }

                                    ReportStatus(0, scheduledExport.Task.Name + " (" + scheduledExport.ScheduledExportId.ToString() + ") Details: " + worker.runDetails.ToString());
                                }
                                else
                                {
                                    // If the task row is missing, no worker is created, so the
                                    // finally block logs nothing. The export status stays In
                                    // Process, and the user gets the failure email.
                                    AddError(scheduledExport.Task.Name + " (" + scheduledExport.ScheduledExportId.ToString() + ") Unable to load task");
                                    NotifyUserScheduledExportFailed(scheduledExport.ScheduledExportId, scheduledExport.Task.Name, scheduledExport.CreateUser);
                                }
                            }
                            catch (Exception gex)
                            {
                                string baseErrorMessage = null;
                                try
                                {
                                    baseErrorMessage = gex.GetBaseException().ToString();
                                }
                                catch (Exception)
                                { }

                                AddError(scheduledExport.Task.Name + " (" + scheduledExport.ScheduledExportId.ToString() + ") An error occurred processing Export.  " + gex.Message + "  BaseException: " + baseErrorMessage);

                                try
                                {
                                    // The status update has its own try block, so a database error
                                    // here still lets the failure email go out.
                                    using (var schedRep = new VaultDataLayer.Repositories.ScheduledExportsRepository())
                                    {
                                        schedRep.UpdateStatus(scheduledExport.ScheduledExportId, "Failed", SyteFen.BLL.General.ProcessorUserId);
                                    }
                                }
                                catch (Exception rex)
                                {
                                    AddError(scheduledExport.Task.Name + " (" + scheduledExport.ScheduledExportId.ToString() + ") Unable to update ScheduledExport status due to: " + rex.Message);
                                }

                                NotifyUserScheduledExportFailed(scheduledExport.ScheduledExportId, scheduledExport.Task.Name, scheduledExport.CreateUser);

                            }
                        }
                        finally
                        {
                            // LogTaskRun runs whether the worker succeeded or threw, as long as
                            // the worker was created.
                            if (worker != null)
                            {
                                LogTaskRun(worker);
                            }
                        }

                        // This runs after every export, whether it succeeded or failed, because
                        // the inner catch handles its exceptions.
                        ReportStatus(0, scheduledExport.Task.Name + " (" + scheduledExport.ScheduledExportId.ToString() + ") Completed");
                    }
                }
                else
                {
                    ReportStatus(0, "0 total Scheduled Exports");
                }

            }
            catch (Exception ex)
            {
                string baseErrorMessage = null;
                try
                {
                    baseErrorMessage = ex.GetBaseException().ToString();
                }
                catch (Exception)
                { }

                AddError("An error occured while DoWork.<br />Error:  " + ex.Message + "  BaseException: " + baseErrorMessage);
            }
            finally
            {
                // All errors recorded during this run are sent together in one HTML list email.
                // This includes errors from the AppEagle file step and from each export.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string err in TaskErrors)
                    {
                        sb.Append("<li>" + err + "</li>");
                    }

                    sb.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());

                    // The status is changed only if it is still Unkown, so a Failed or other
                    // status set earlier is kept.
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

                // The file date moves forward only when this task did not fail. A failed run keeps
                // the previous file date.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }

                worker = null;
                scheduledExports = null;
            }

            // The last-run date is set after the finally block, on every run that does not throw
            // out of it, whatever the result.
            TaskLastRunDate = CurrentTaskRunDate;

        }

        /// <summary>
        /// Looks up the user who scheduled the export and emails a completion notice. If no user is
        /// found, nothing is sent and no error is recorded. The scheduledTaskId argument is not
        /// used in the message.
        /// </summary>
        private void NotifyUserScheduledExportSucceeded(int scheduledTaskId, string exportTaskName, int scheduledByUserId)
        {
            VaultDbModel.User user = null;

            try
            {
                using (var userRep = new VaultDataLayer.Repositories.UserRepository())
                {
                    user = userRep.FindById(scheduledByUserId);
                }

                if (user != null)
                {
                    try
                    {
                        using (var emailRep = new VaultDataLayer.Repositories.EmailRepository())
                        {
                            // The email is first sent through the email repository. If that
                            // throws, the catch below sends the same subject and body directly
                            // through the library mailer.
                            emailRep.SendEmail("ScheduledExportAlert", "processor@mail.example", user.EmailAddress, "", "Scheduled Export Completed for " + exportTaskName, "The export you scheduled for " + exportTaskName + " has completed.", General.ProcessorUserId);
                        }
                    }
                    catch
                    {
                        Email.SendEmail(
                            user.EmailAddress,
                            "",
                            General.ProcessorEmailAddress,
                            "Scheduled Export Completed for " + exportTaskName,
                            "The export you scheduled for " + exportTaskName + " has completed.",
                            false,
                            null);
                    }
                }
            }
            catch (Exception ex)
            {
                string baseErrorMessage = null;
                try
                {
                    baseErrorMessage = ex.GetBaseException().ToString();
                }
                catch (Exception)
                { }

                AddError("An error occured while attempting to notify user of successful scheduled task.  " + ex.Message + "  BaseException: " + baseErrorMessage);
            }
            finally
            {
                user = null;
            }
        }


        /// <summary>
        /// Sends the same kind of notice as the success path, but it also copies an administrator
        /// and puts the ScheduledExportId in the body so the failed row can be found.
        /// </summary>
        private void NotifyUserScheduledExportFailed(int scheduledTaskId, string exportTaskName, int scheduledByUserId)
        {
            VaultDbModel.User user = null;

            try
            {
                using (var userRep = new VaultDataLayer.Repositories.UserRepository())
                {
                    user = userRep.FindById(scheduledByUserId);
                }

                if (user != null)
                {
                    try
                    {
                        using (var emailRep = new VaultDataLayer.Repositories.EmailRepository())
                        {
                            // The administrator copy is used both in the repository send and in
                            // the fallback send below.
                            emailRep.SendEmail("ScheduledExportAlert", "processor@mail.example", user.EmailAddress, "admin@mail.example", "Scheduled Export Failed for " + exportTaskName, "The export you scheduled for " + exportTaskName + " failed.  Please contact your system administrator and provide the following info:<br />ScheduledTaskId: " + scheduledTaskId.ToString(), General.ProcessorUserId);
                        }
                    }
                    catch
                    {
                        Email.SendEmail(
                            user.EmailAddress,
                            "admin@mail.example",
                            General.ProcessorEmailAddress,
                            "Scheduled Export Failed for " + exportTaskName,
                            "The export you scheduled for " + exportTaskName + " failed.  Please contact your system administrator and provide the following info:<br />ScheduledTaskId: " + scheduledTaskId.ToString(),
                            false,
                            null);
                    }
                }
            }
            catch (Exception ex)
            {
                string baseErrorMessage = null;
                try
                {
                    baseErrorMessage = ex.GetBaseException().ToString();
                }
                catch (Exception)
                { }

                AddError("An error occured while attempting to notify user of failed scheduled task.  " + ex.Message + "  BaseException: " + baseErrorMessage);
            }
            finally
            {
                user = null;
            }
        }


        /// <summary>
        /// Does two independent steps. It inserts an optional TaskRun history row, then updates the
        /// task's last-run fields. Each step has its own catch, so a failure in the first step does
        /// not block the second, and neither throws.
        /// </summary>
        private void LogTaskRun(BaseWorker worker)
        {
            // The history row is written only when the task's LogTaskRun flag was true when the
            // worker was built.
            if (worker.LogTaskRunDetails)
            {
                try
                {
                    VaultDbModel.TaskRun taskRun = new VaultDbModel.TaskRun();
                    taskRun.ObjectState = VaultDbModel.ObjectState.Added;
                    taskRun.CreateDate = DateTime.Now;
                    taskRun.TaskId = worker.TaskId;
                    // TaskStartDate.Value throws if the task has no start date. The catch below
                    // then skips the history row without recording anything.
                    taskRun.StartDate = worker.TaskStartDate.Value;
                    taskRun.EndDate = DateTime.Now;
                    taskRun.FileDate = worker.TaskLastRunFileDate;
                    taskRun.Result = worker.TaskStatus.ToString();
                    taskRun.LogDetails = worker.runDetails.ToString();

                    using (var trRep = new VaultDataLayer.Repositories.TaskRunRepository())
                    {
                        trRep.InsertOrUpdate(taskRun);
                    }
                }
                catch (Exception)
                {
                    // do nothing - running multiple instances of this app causes a primary key constraint exception, even though we check if the record exists before we add it. 
                }
            }

            try
            {
                // The task is loaded fresh from the database instead of the view row used in
                // DoWork, so the update is made on the stored entity.
                VaultDbModel.Task task = null;
                using (var repAdmin = new VaultDataLayer.Models.AdminRepository())
                {
                    task = repAdmin.GetIntegrationTask(worker.TaskId);
                }

                if (task != null)
                {
                    // Each field is compared first, so the row is marked Modified and written only
                    // when at least one value differs. For example, a run with the same status,
                    // details, dates and file name as last time causes no database write.
                    bool shouldUpdate = false;

                    if (task.LastRunDate != worker.TaskLastRunDate)
                    {
                        task.LastRunDate = worker.TaskLastRunDate;
                        shouldUpdate = true;
                    }

                    if (task.LastRunResult != worker.TaskStatus.ToString())
                    {
                        task.LastRunResult = worker.TaskStatus.ToString();
                        shouldUpdate = true;
                    }

                    if (task.LastRunDetails != worker.runDetails.ToString())
                    {
                        task.LastRunDetails = worker.runDetails.ToString();
                        shouldUpdate = true;
                    }

                    if (task.LastFileDate != worker.TaskLastRunFileDate)
                    {
                        task.LastFileDate = worker.TaskLastRunFileDate;
                        shouldUpdate = true;
                    }

                    if (task.LastFileName != worker.LastFileName)
                    {
                        task.LastFileName = worker.LastFileName;
                        shouldUpdate = true;
                    }

                    if (shouldUpdate)
                    {
                        task.ObjectState = VaultDbModel.ObjectState.Modified;
                        task.ModifyDate = DateTime.Now;
                        task.ModifyUser = SyteFen.BLL.General.ProcessorUserId;

                        // A new repository is used for the write because the one used for the read
                        // has already been disposed.
                        using (var repAdmin = new VaultDataLayer.Models.AdminRepository())
                        {
                            repAdmin.InsertOrUpdateIntegrationTask(task);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the AppEagle.csv file in the folder from the AppEagleFilePath parameter with a
        /// header-only copy once it is at least 75 minutes old. A newer file, or a folder without
        /// that file, is left alone.
        /// </summary>
        private void ProcessAppEagleFiles()
        {
            string localFilePath = StringUtil.GetDictionaryValueByKey(TaskParams, "AppEagleFilePath");

            string fileName = "AppEagle.csv";

            bool createNew = false;

            try
            {
                // If the folder does not exist, EnumerateFiles throws DirectoryNotFoundException.
                // That is caught by the outer catch and reported as an AppEagle processing error.
                DirectoryInfo localDir = new DirectoryInfo(localFilePath);

                if (localDir != null)
                {
                    // Files are ordered by creation time. Only the file whose name exactly matches
                    // AppEagle.csv is acted on, and the match is case-sensitive.
                    FileInfo[] files = localDir.EnumerateFiles().OrderBy(file => file.CreationTime).ToArray();

                    //loop through file names
                    foreach (FileInfo file in files)
                    {
                        //if file matches file pattern
                        if (file.Name == fileName)
                        {
                            TimeSpan fileSpan = DateTime.Now.Subtract(file.LastWriteTime);
                            // The age comes from the last write time. Example: a file last written
                            // 80 minutes ago is deleted and rebuilt, while one written 30 minutes
                            // ago is left in place.
                            if (fileSpan.TotalMinutes >= 75)
                            {
                                ReportStatus(0, "AppEagle file found. Removing and creating blank file.");

                                // The delete path is built by joining strings, so the configured
                                // folder path needs a trailing separator. Otherwise the delete
                                // targets a different path.
                                File.Delete(localFilePath + fileName);
                                createNew = true;
                            }
                        }
                    }
                }
                else
                {
                    AddError("AppEagle Processing file error: Local Directory not found");
                }

                // A new file is created only after an old one was deleted. A folder with no
                // AppEagle.csv gets no new file here.
                if (createNew == true)
                {
                    FileExport export = new FileExport("AppEagle", DateTime.Now, localFilePath, "AppEagle", ".csv");

                    string delimiter = ",";

                    try
                    {
                        StringBuilder sb = null;

                        sb = new StringBuilder();

                        // Builds a single header row of ten comma-separated column names. The last
                        // column has no trailing delimiter, and no data rows are written.
                        sb.Append(AppEagleFileDefinition.SkuHeader + delimiter);
                        sb.Append(AppEagleFileDefinition.InventoryHeader + delimiter);
                        sb.Append(AppEagleFileDefinition.AppEagleMarketplaceIdHeader + delimiter);
                        sb.Append(AppEagleFileDefinition.CurrencyHeader + delimiter);
                        sb.Append(AppEagleFileDefinition.MinPriceHeader + delimiter);
                        sb.Append(AppEagleFileDefinition.MaxPriceHeader + delimiter);
                        sb.Append(AppEagleFileDefinition.ManualPriceHeader + delimiter);
                        sb.Append(AppEagleFileDefinition.MapPriceHeader + delimiter);
                        sb.Append(AppEagleFileDefinition.ManagedHeader + delimiter);
                        sb.Append(AppEagleFileDefinition.AppEagleStrategyIdHeader);

                        // FileExport creates the file under its own generated name. RenameFile
                        // then gives it the fixed name that the age check above looks for on later
                        // runs.
                        export.CreateFile(sb.ToString());
                        export.RenameFile("AppEagle.csv");

                    }
                    catch (Exception ex)
                    {
                        // A failure to write the new file is recorded as an error. The deleted
                        // file is not restored.
                        AddError("An error occured while trying to create Export File: " + ex.Message);
                    }
                    finally
                    {
                        export = null;
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("Error processing AppEagle File: " + ex.Message);
            }
        }
    }
}
