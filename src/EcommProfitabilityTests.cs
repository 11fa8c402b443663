/*
 * Runs the ecommerce order profitability tests as a background task. DoWork logs a report run
 * through ReportRepository and passes its id to PerformTests, which fetches the orders due for
 * testing and then the past orders, and hands each list to ProcessTests. For each order,
 * ProcessTests runs the tests, compares the new results with that order's stored results by
 * OrderTestId and note, and reopens, closes or inserts result records to match. Errors are
 * collected per order with AddError, so one failing order does not stop the batch. DoWork's
 * finally block then emails the collected errors and sets the task status and last-run dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvino.EnterpriseLibrary;
using SyteFen.BLL;
using VaultDataLayer.Repositories;
using VaultDbModel;
using System.Text;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    public class EcommProfitabilityTests : BaseWorker
    {
        List<VaultDbModel.ResultStatus> _resultStatuses;
        /// <summary>
        /// Captured once when DoWork starts and written to TaskLastRunDate and, unless the task
        /// failed, to TaskLastRunFileDate, so both hold the start time of this run rather than its
        /// end.
        /// </summary>
        DateTime CurrentTaskRunDate;
        //Constants corresponding to status names
        int _orderStatusReopenedId = 5;
        /// <summary>
        /// Every new result record is inserted with this status id.
        /// </summary>
        int _orderStatusOpenId = 1;
        /// <summary>
        /// Used both when a different issue replaces an older record and when an open issue no
        /// longer shows up.
        /// </summary>
        int _orderStatusClosedResolvedId = 3;

        /// <summary>
        /// The finally block runs whether or not an exception escapes, so the error email and the
        /// status update also happen when logging the run fails.
        /// </summary>
        public override void DoWork()
        {
            CurrentTaskRunDate = DateTime.Now;
            DateTime reportRunDate = DateTime.Now;
            int reportId = 1; // corresponds to Ecomm Order Profitabilty Tests
            int reportRunId = 20; //LogReportRun returns the id of the execution log record of the test run

            try
            {
                ReportStatus(0, "Logging Report Run");
                //Log this Report Run first so we can save results with the associated report run
                using (ReportRepository _reportRepository = new ReportRepository())
                    reportRunId = _reportRepository.LogReportRun(reportRunDate, reportId);

                if (reportRunId != null)
                    PerformTests(reportRunDate, reportRunId);
            }
            catch (Exception ex)
            {
                // Only exceptions that escape PerformTests arrive here; per-order failures are
                // caught inside ProcessTests and recorded one by one, so they do not end the run.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                StringBuilder body = new StringBuilder();

                // TaskErrors holds every message added through AddError during this run, both the
                // one above and the per-order ones.
                if (TaskErrors.Any())
                {
                    body = new StringBuilder();
                    body.Append("Errors while performing " + TaskName + "<br />");
                    body.Append("<ul>");
                    foreach (var error in TaskErrors)
                        body.Append("<li>" + error + "</li>");
                    body.Append("</ul>");
                    // TaskLastRunDate is read here before the end of the finally block overwrites
                    // it with this run's date, so the email shows the value held before this run.
                    body.Append("Task Last Run Date: " + TaskLastRunDate.Value.ToShortDateString() + " " + TaskLastRunDate.Value.ToShortTimeString());

                    // The same HTML body is sent twice: once through SendErrorEmail and once as a
                    // direct message with the subject TaskName plus " Errors".
                    Email.SendErrorEmail(General.ProcessorName, TaskName, body.ToString());

                    Calvino.EnterpriseLibrary.Email.SendEmail("task.alerts@company.example", null, General.ProcessorName, TaskName + " Errors", body.ToString(), false);

                    // A status that is already set, such as Cancelled from ProcessTests, is kept;
                    // only Unkown becomes CompletedWithErrors.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus != TaskStatusEnum.Cancelled)
                {
                    // Reached only when there are no errors; a cancelled run keeps Cancelled
                    // instead of becoming Completed.
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // The file date advances for every status except Failed, including Cancelled and
                // CompletedWithErrors.
                if (TaskStatus != TaskStatusEnum.Failed)
                    TaskLastRunFileDate = CurrentTaskRunDate;

                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        /// <summary>
        /// Runs the tests for past orders without reconciling them against stored results: the list
        /// returned by PerformEcommOrderProfitabilityTests is not kept, unlike in ProcessTests.
        /// </summary>
        void ReprocessOldTests(DateTime reportRunDate, int reportRunId)
        {
            ReportStatus(0, "Performing tests for Previous Tests");
            List<int?> orders = null;

            using (ReportRepository _reportRepository = new ReportRepository())
                orders = _reportRepository.GetPastOrdersForEcommOrderProfitabilityTests(reportRunDate, reportRunId);

            if (orders != null && orders.Any())
            {
                int counter = 0;
                // Progress is reported every 25 orders, for example after the 25th, 50th and 75th.
                int displayCount = 25;

                ReportStatus(0, "Processing " + orders.Count().ToString() + " Orders....");

                foreach (int orderId in orders)
                {
                    try
                    {
                        counter++;

                        if (Worker.CancellationPending == true)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + counter.ToString() + " Orders were processed");
                            TaskStatus = TaskStatusEnum.Cancelled;
                            return;
                        }

                        if (counter % displayCount == 0)
                            ReportStatus(0, counter.ToString() + " Order Records processed");

                        using (ReportRepository _reportRepository = new ReportRepository())
                            _reportRepository.PerformEcommOrderProfitabilityTests(orderId, reportRunId);
                    }
                    catch (Exception ex)
                    {
                        // The failure is recorded and the loop moves on to the next order.
                        AddError("An error occured evaluation test for OrderId: " + orderId + ". Error: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Reconciles each order's fresh test results with its stored ones. A Closed - Resolved
        /// record with the same note is reopened. A different note closes any Open, Pending or
        /// Reopened record for that test and inserts a new Open one. A test with no prior record
        /// gets a new Open record. Any still-open prior record that was not seen in this pass is
        /// closed as resolved.
        /// </summary>
        void ProcessTests(int reportRunId, DateTime reportRunDate, List<int?> orderIds)
        {
            if (orderIds != null && orderIds.Any())
            {
                int counter = 0;
                // Progress is reported every 500 orders; with 1200 orders, messages go out at 500
                // and 1000, and none is sent for the last 200.
                int displayCount = 500;

                ReportStatus(0, "Processing " + orderIds.Count().ToString() + " Orders....");

                foreach (int orderId in orderIds)
                {
                    try
                    {
                        // Collects the stored result ids seen for this order so that the closing
                        // loop at the end skips them; it is reset for each order.
                        List<int> foundResultIds = new List<int>();
                        counter++;

                        #region Canceled?
                        // Returning leaves the whole method, not just this order, so the remaining
                        // orders are skipped; the Cancelled status is kept by DoWork.
                        if (Worker.CancellationPending == true)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + counter.ToString() + " Orders were processed");
                            TaskStatus = TaskStatusEnum.Cancelled;
                            return;
                        }
                        #endregion

                        #region Status every X
                        if (counter % displayCount == 0)
                            ReportStatus(0, counter.ToString() + " Order Records processed");
                        #endregion

                        List<spPerformEcommOrderProfitabilityTests_Result> newTestResults = null;
                        List<vOrderTestResult> pastTestResults = new List<vOrderTestResult>();

                        #region Run tests for an order
                        // Each repository call uses its own repository instance, which is disposed
                        // right after the call.
                        using (ReportRepository _reportRepository = new ReportRepository())
                            newTestResults = _reportRepository.PerformEcommOrderProfitabilityTests(orderId, reportRunId);
                        #endregion

                        #region Get past test results for an order
                        using (ReportRepository _reportRepository = new ReportRepository())
                            pastTestResults = _reportRepository.GetAllvOrderTestResultsByOrderId(orderId).ToList();
                        #endregion

                        // Receives the out message of each repository write; a non-empty value is
                        // treated as an error text.
                        string updateOrderTestResult = null;
                        string notes = null;

                        #region Check every test result returned
                        if (newTestResults != null && newTestResults.Any())
                        {
                            foreach (var result in newTestResults)
                            {
                                bool isFound = false;

                                #region Past test result already exists?
                                // Matching here uses only OrderTestId; the note comparison inside
                                // decides whether it is the same issue.
                                if (pastTestResults.Any(r => r.OrderTestId == result.OrderTestId))
                                {

                                    #region loop thu each past result looking for the same one
                                    foreach (var pastResult in pastTestResults.Where(r => r.OrderTestId == result.OrderTestId))
                                    {
                                        #region Is same test?
                                        // Every stored record for this test is marked as seen,
                                        // whatever its status, so the final loop never closes it
                                        // even when it is not updated here.
                                        foundResultIds.Add(pastResult.OrderTestRunResultId);
                                        notes = null;

                                        updateOrderTestResult = null;

                                        #region Test ran found prev issue with same note?
                                        // Same test and identical note means the same issue; only
                                        // a Closed - Resolved record is changed (reopened), and
                                        // records with other statuses stay as they are.
                                        if (pastResult.ResultDescription == result.Note)
                                        {
                                            switch (pastResult.StatusName)
                                            {
                                                case "Closed - Resolved":
                                                    notes = "Status was " + pastResult.StatusName + " but issue still remains at time of Test Run. Reopened by " + General.ProcessorName;
                                                    using (var _repository = new ReportRepository())
                                                        _repository.UpdateOrderTestRunResult(pastResult.OrderTestRunResultId, _orderStatusReopenedId, pastResult.AssignedUserId, General.ProcessorUserId, notes, reportRunDate, out updateOrderTestResult);

                                                    if (!string.IsNullOrEmpty(updateOrderTestResult))
                                                        AddError("Error reopening OrderTestResultId: " + pastResult.OrderTestRunResultId.ToString() + ": " + updateOrderTestResult);

                                                    break;
                                            }
                                        }
                                        #endregion
                                        #region Test ran, found another issue, close prev issue
                                        else
                                        {
                                            // A different note closes an Open, Pending or Reopened
                                            // record; records that are already closed keep their
                                            // status.
                                            switch (pastResult.StatusName)
                                            {
                                                case "Open":
                                                case "Pending":
                                                case "Reopened":
                                                    notes = "Status was " + pastResult.StatusName + ". Test run proved a different issue for same test. Closed by " + General.ProcessorName + ", new issue will be created";
                                                    using (var _repository = new ReportRepository())
                                                        _repository.UpdateOrderTestRunResult(pastResult.OrderTestRunResultId, _orderStatusClosedResolvedId, pastResult.AssignedUserId, General.ProcessorUserId, notes, reportRunDate, out updateOrderTestResult);

                                                    if (!string.IsNullOrEmpty(updateOrderTestResult))
                                                        AddError("Error closing OrderTestResultId: " + pastResult.OrderTestRunResultId.ToString() + ": " + updateOrderTestResult);

                                                    break;
                                            }

                                            // create a new run result
                                            if (!isFound && !pastTestResults.Any(r => r.OrderTestId == result.OrderTestId && r.ResultDescription == result.Note))
                                            {
                                                isFound = true;
                                                using (var _repository = new ReportRepository())
                                                    _repository.InsertOrderTestRunResult(reportRunId, result.OrderTestId.Value, _orderStatusOpenId, orderId, result.VendorPurchaseOrderId, result.VendorOrderId, result.Note, result.AssignedUserId, out updateOrderTestResult);

                                                // Unlike the update calls, any non-null out value
                                                // counts as an error here, including an empty
                                                // string.
                                                if (updateOrderTestResult != null)
                                                    AddError("Error creating new result for OrderId " + orderId.ToString() + " and Order TestId " + result.OrderTestId.Value.ToString() + ": " + updateOrderTestResult);
                                            }
                                        }
                                        #endregion
                                        #endregion
                                    }

                                    #endregion

                                }
                                #endregion
                                else
                                {
                                    #region New test result insert new
                                    // No stored record exists for this test, so the result is
                                    // always inserted as Open.
                                    using (var _repository = new ReportRepository())
                                        _repository.InsertOrderTestRunResult(reportRunId, result.OrderTestId.Value, _orderStatusOpenId, orderId, result.VendorPurchaseOrderId, result.VendorOrderId, result.Note, result.AssignedUserId, out updateOrderTestResult);

                                    if (updateOrderTestResult != null)
                                        AddError("Error creating new result for OrderId " + orderId.ToString() + " and Order TestId " + result.OrderTestId.Value.ToString() + ": " + updateOrderTestResult);
                                    #endregion
                                }

                            }
                        }
                        #endregion

                        #region Loop through past failures if still Open, Pending or Reopened and did not show up in failures this run then close it
                        // Closes every Open, Pending or Reopened stored record of this order whose
                        // id was not seen above; when the test run returned no results, all of
                        // them are closed.
                        foreach (var vOrderTestResult in pastTestResults.Where(r => r.StatusName == "Open" || r.StatusName == "Pending" || r.StatusName == "Reopened"))
                        {
                            if (foundResultIds.IndexOf(vOrderTestResult.OrderTestRunResultId) == -1)
                            {
                                notes = "Status was " + vOrderTestResult.StatusName + ". Test run proved issue no longer exists. Closed by " + General.ProcessorName;
                                using (var _repository = new ReportRepository())
                                    _repository.UpdateOrderTestRunResult(vOrderTestResult.OrderTestRunResultId, _orderStatusClosedResolvedId, vOrderTestResult.AssignedUserId, General.ProcessorUserId, notes, reportRunDate, out updateOrderTestResult);

                                if (!string.IsNullOrEmpty(updateOrderTestResult))
                                    AddError("Error closing OrderTestResultId: " + vOrderTestResult.OrderTestRunResultId.ToString() + ": " + updateOrderTestResult);

                                // Adding the id keeps a repeated entry in the stored list from
                                // being closed twice.
                                foundResultIds.Add(vOrderTestResult.OrderTestRunResultId);
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured evaluation test for OrderId: " + orderId + ". Error: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Calls ProcessTests twice with the same run id and date: first on orders selected by the
        /// run date, then on past orders selected by date and run id, so results for past orders
        /// are also reconciled under this run.
        /// </summary>
        void PerformTests(DateTime reportRunDate, int reportRunId)
        {
            ReportStatus(0, "Performing tests for Report Run Id: " + reportRunId.ToString());
            List<int?> orders = null;

            using (ReportRepository _reportRepository = new ReportRepository())
                orders = _reportRepository.GetOrdersForEcommOrderProfitabilityTests(reportRunDate);

            ProcessTests(reportRunId, reportRunDate, orders);

            // reprocess the tests for prior orders
            orders = null;
            ReportStatus(0, "Performing tests on PAST orders for Report Run Id: " + reportRunId.ToString());

            using (ReportRepository _reportRepository = new ReportRepository())
                orders = _reportRepository.GetPastOrdersForEcommOrderProfitabilityTests(reportRunDate, reportRunId);

            ProcessTests(reportRunId, reportRunDate, orders);
            orders = null;
        }
    }
}
