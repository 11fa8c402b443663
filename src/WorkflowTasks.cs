/*
 * Advances workflow requests in three steps run in a fixed order. First, initial requests get
 * their actions and activities created. Then open activities are worked, and finally actions that
 * are ready are marked complete. Each step catches its own exceptions and records them with
 * AddError, so a failure in one step does not stop the next. DoWork then emails all collected
 * errors as an HTML list, sets the final status, and stamps the run dates from one time taken at
 * the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.Workflow.Entities;
using Calvino.Workflow.DataModel.Repositories;
using Calvino.WorkflowLibrary;
using Calvino.EnterpriseLibrary;
using SyteFen.BLL;

namespace SyteFen
{
    public class WorkflowTasks : BaseWorker
    {
        /// <summary>
        /// Captured once at the start of DoWork so both last-run dates carry the same value,
        /// however long the work takes.
        /// </summary>
        private DateTime CurrentTaskRunDate;

        public WorkflowTasks()
        { }

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            CurrentTaskRunDate = DateTime.Now;
            // The three steps run in this order on every run; this catch only sees exceptions that
            // escape them.
            try
            {
                ProcessInitialRequests();

                ProcessSyteFenActivities();

                CompleteRequestActions();
            }
            catch (Exception exc)
            {
                AddError("An error occured while DoWork. Error: " + exc.Message);
            }
            finally
            {
                //send email on TaskError
                if (TaskErrors.Any())
                {
                    // Builds the HTML email body. With task name X and two errors A and B, it
                    // gives "Errors while performing X<br /><ul><li>A</li><li>B</li></ul>".
                    StringBuilder sbErrorMessages = new StringBuilder();
                    
                    sbErrorMessages.Append("Errors while performing " + TaskName + "<br />");
                    sbErrorMessages.Append("<ul>");
                    foreach (string error in TaskErrors)
                        sbErrorMessages.Append("<li>" + error + "</li>");
                    sbErrorMessages.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, sbErrorMessages.ToString());

                    // Only an Unkown status is replaced, so a status set elsewhere during the run
                    // is kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if(TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // A Failed run keeps its previous TaskLastRunFileDate, while TaskLastRunDate
                // always moves to this run.
                if (TaskStatus != TaskStatusEnum.Failed)
                    TaskLastRunFileDate = CurrentTaskRunDate;

                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        private void CompleteRequestActions()
        {
            ReportStatus(0, "Processing Request Actions to Complete");
            string sErrorMsg = null;
            List<vRequestAction> actions = new List<vRequestAction>();
            try
            {
                using (RequestActionRepository actRepo = new RequestActionRepository())
                    actions = actRepo.AllRequestActionsToComplete().ToList();
                ReportStatus(0, "Processing " + actions.Count.ToString() + " Actions");
                foreach (vRequestAction action in actions)
                {
                    // sErrorMsg is shared across the loop and reset after each reported error, so
                    // one action's message is not repeated for the next action.
                    CalvinoWorkflowService.UpdateRequestActionStatus((int)action.RequestActionId, StatusEnum.Complete, General.ProcessorUserId, ref sErrorMsg);
                    if (!string.IsNullOrEmpty(sErrorMsg))
                    {
                        AddError("An error occured updating Action status" + action.RequestActionId.ToString() + ": " + sErrorMsg);
                        sErrorMsg = null;
                    }
                }
            }
            catch (Exception exc)
            {
                AddError("An error occured while processing Request Actions to complete: " + exc.Message );
            }
            finally { actions = null; }
        }

        private void ProcessSyteFenActivities()
        {
            ReportStatus(0, "Processing SyteFen Activities");

            List<vRequestActivity> activities = new List<vRequestActivity>();
            try
            {
                // Only activities in the Open state for SyteFen are loaded, in ascending
                // CreateDate order.
                using (RequestActivityRepository reqActRepo = new RequestActivityRepository())
                    activities = reqActRepo.AllvRequestActivitiesForSyteFen("Open").OrderBy(a => a.CreateDate).ToList();
                ReportStatus(0, "Processing " + activities.Count.ToString() + " Activities");
                foreach (vRequestActivity activity in activities)
                {
                    string sErrorMsg = null;
                    // The activity is marked InProgress before it is worked. Any update error is
                    // recorded and the message cleared, so it does not count against the
                    // processing below.
                    CalvinoWorkflowService.UpdateRequestActivityStatus(activity.RequestActivityId, StatusEnum.InProgress, General.ProcessorUserId, ref sErrorMsg);
                    if (!string.IsNullOrEmpty(sErrorMsg))
                    {
                        AddError("An error occured updating Activity status" + activity.RequestActivityId.ToString() + ": " + sErrorMsg);
                        sErrorMsg = null;
                    }
                    List<vRequestDataItem> reqDataItms = new List<vRequestDataItem>();
                    using (RequestRepository reqRepo = new RequestRepository())
                        reqDataItms = reqRepo.AllvRequestDataItemsById((int)activity.RequestId).ToList();

                    // Stays false unless an activity type case sets it, so every type other than
                    // IT simply goes back to Open below.
                    bool activityComplete = false;
                    //call workflowservice ui to process any activities
                    switch (activity.ActivityTypeId)
                    {
                        case ActivityTypeEnum.IT:

                            string comments = "IT Product Review (" + activity.RequestId.ToString() + ")";
                            int? parentId = null;

                            try
                            {
                                // The parent id comes from the single ProductParentId data item.
                                // More than one such item makes SingleOrDefault throw, and so does
                                // a value that Convert.ToInt32 cannot parse. Either way the
                                // message is kept in sErrorMsg and reported below rather than
                                // escaping.
                                if (reqDataItms.Any(i => i.DataItemTypeName == "ProductParentId"))
                                    parentId = Convert.ToInt32(reqDataItms.Where(i => i.DataItemTypeName == "ProductParentId").SingleOrDefault().Value);
                            }
                            catch (Exception parseExc)
                            {
                                sErrorMsg = parseExc.Message;
                            }

                            // Without a parent id no overrides are created, activityComplete stays
                            // false and the activity goes back to Open.
                            if(parentId != null)
                                activityComplete = CalvinoWorkflowService.CreateAllMarketplaceOverrides(activity.RequestId, (int)parentId, comments, General.ProcessorUserId, ref sErrorMsg);

                            break;
                    }

                    // Reports a parse or override error for this activity before its final status
                    // is set.
                    if (!string.IsNullOrEmpty(sErrorMsg))
                    {
                        AddError("An error occured processing Activity " + activity.RequestActivityId.ToString() + ": " + sErrorMsg);
                        sErrorMsg = null;
                    }

                    // A completed activity is marked Complete. Otherwise it returns to Open, so a
                    // later run picks it up again.
                    if (activityComplete)
                    {
                        CalvinoWorkflowService.UpdateRequestActivityStatus(activity.RequestActivityId, StatusEnum.Complete, General.ProcessorUserId, ref sErrorMsg);
                        if (!string.IsNullOrEmpty(sErrorMsg))
                        {
                            AddError("An error occured updating Activity status" + activity.RequestActivityId.ToString() + ": " + sErrorMsg);
                            sErrorMsg = null;
                        }
                    }
                    else
                    {
                        CalvinoWorkflowService.UpdateRequestActivityStatus(activity.
                            RequestActivityId, StatusEnum.Open, General.ProcessorUserId, ref sErrorMsg);
                        if (!string.IsNullOrEmpty(sErrorMsg))
                        {
                            AddError("An error occured updating Activity status" + activity.RequestActivityId.ToString() + ": " + sErrorMsg);
                            sErrorMsg = null;
                        }
                    }

                    reqDataItms = null;
                }
            }
            catch (Exception exc)
            {
                // An exception from a repository or service call inside the loop ends up here, so
                // the remaining activities are left for a later run.
                AddError("An error occured while processing SyteFen Activities: " + exc.Message);
            }
            finally { activities = null; }
        }

        private void ProcessInitialRequests()
        {
            ReportStatus(0, "Processing Initial Requests");
            List<vRequestAndState> initialReqs = null;
            try
            {
                initialReqs = new List<vRequestAndState>();

                // Keeps only requests whose state type is Initial, in ascending CreateDate order,
                // and creates actions and activities for each from its current state id.
                using (RequestRepository reqRepo = new RequestRepository())
                    initialReqs = reqRepo.AllRequestsAndStates().Where(r=> r.StateTypeId == StateTypeEnum.Initial).OrderBy(r=> r.CreateDate).ToList();
                ReportStatus(0, "Processing " + initialReqs.Count.ToString() + " Initial Requests.");
                foreach (vRequestAndState r in initialReqs)
                {
                    string errorMessages = null;
                    // A false return records the request id with the returned messages, and the
                    // loop continues with the next request.
                    if (!CalvinoWorkflowService.CreateRequestActionsAndActivities(r.RequestId, (int)r.CurrentStateId, General.ProcessorUserId, ref errorMessages))
                        AddError("Errors ocurred while processing Request " + r.RequestId.ToString() + ": " + errorMessages);
                }
            }
            catch (Exception exc)
            {
                AddError("An error occured while Processing Intial Request: " + exc.Message);
            }
            finally { initialReqs = null; }
        }
    }
}
