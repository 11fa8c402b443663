/*
 * Polls a marketplace web service for recurring seller reports, moves finished reports into a
 * configured folder, and at most every ten minutes refreshes the status of submitted product
 * feeds. DoWork is the entry point: it configures the client once from the task parameters, loads
 * the report-request rows for one internal marketplace, moves each active row forward through
 * ProcessReports, and writes it back. ProcessReports either decides that a new report request is
 * due or polls a pending one; when the report is done, it downloads it through GetReport and
 * SaveReportData. Failures are recorded with AddError rather than thrown, and DoWork's finally
 * block e-mails them and sets the task status. An in-memory counter per report type limits how
 * many failed saves are retried before a pending request is dropped.
 */
namespace SyteFen
{
    #region Using Directives
    //Third-Party Directives
    using MarketplaceWebService;
    using MarketplaceWebService.Model;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using VaultDataLayer.Repositories;
    using SyteFen.BLL;

    //Local Directives
    using VaultDbModel;
    using MwsConfig = MarketplaceWebService.MarketplaceWebServiceConfig;
    #endregion

    /// <summary>
    /// Requests, then downloads reports.
    /// </summary>
    internal class AmazonReportPickup : BaseWorker
    {
        #region Constructor & Enumerators
        // overriding from config
        private string accessKeyId = "YOUR_ACCESS_KEY_ID";
        /// <summary>
        /// These credentials and the endpoint below are overwritten from task parameters the first
        /// time SetupTaskAndWebService runs.
        /// </summary>
        private string secretAccessKey = "YOUR_SECRET_ACCESS_KEY";
        private string merchantId = "YOUR_MERCHANT_ID";
        private string marketplaceId = "ATVPDKIKX0DER";
        /// <summary>
        /// Application name and version are used only to build the user-agent header of the service
        /// client.
        /// </summary>
        private string applicationName = "SyteFen";
        private string applicationVersion = "1.0";
        private string amazonServicesUrl = "https://mws.amazonservices.com";

        /// <summary>
        /// Overwritten by the ReportFilePath parameter and created if missing. SaveReportData
        /// builds destination paths by plain concatenation, so the value must end with a separator.
        /// </summary>
        private string reportFilePath = @"C:/ImportFiles/Amazon/Reports/";
        /// <summary>
        /// DoWork loads only the report-request rows whose MarketplaceId equals this value.
        /// </summary>
        private int internalMarketplaceId = 1;

        #endregion

        /// <summary>
        /// These keys are looked up in TaskParams with exact, case-sensitive string equality.
        /// </summary>
        private const string PARAM_REPORT_FILE_PATH = "ReportFilePath";
        private const string PARAM_AWS_ACCESS_KEY_ID = "AccessKeyId";
        private const string PARAM_AWS_MARKETPLACE_ID = "MarketplaceId";
        private const string PARAM_AWS_MERCHANT_ID = "MerchantId";
        private const string PARAM_AWS_SECRET_ACCESS_KEY = "SecretAccessKey";
        private const string PARAM_AWS_SERVICE_URL = "ServiceUrl";
        /// <summary>
        /// The check is "greater than", so a pending request survives five failed saves and is
        /// dropped on the sixth consecutive failure.
        /// </summary>
        private const int MAX_SAVE_RETRY_COUNT = 5;

        /// <summary>
        /// Guards the one-time setup. It stays false if setup throws, so the next DoWork repeats
        /// the whole setup.
        /// </summary>
        private bool _webServiceSetup = false;
        private MwsConfig config;
        private MarketplaceWebService service;
        /// <summary>
        /// Holds the time feeds were last polled. It is null until the first poll, so the first
        /// pass after start always polls. It is kept in memory only.
        /// </summary>
        private DateTime? _delayedLastProcessingDate = null;

        /// <summary>
        /// Keyed by report type, not by request id, so rows sharing a report type share one
        /// counter. The counts are lost when the instance goes away.
        /// </summary>
        private Dictionary<string, int> saveRetry = new Dictionary<string, int>();

        /// <summary>
        /// Stored on each row as the enum name string and parsed back in ProcessReports.
        /// </summary>
        private enum RequestStatus
        {
            /// <summary>
            /// Zero is the default value, which is also what a failed Enum.TryParse leaves. An
            /// empty or unknown stored status therefore reads as nothing pending.
            /// </summary>
            NoRequestPending = default(int),
            RequestInProcess,
        }

        #region Methods

        /// <summary>
        /// Runs one pass over all report requests, then the throttled feed poll, and always
        /// finishes by reporting collected errors and stamping run dates.
        /// </summary>
        public override void DoWork()
        {
            try
            {
                // Setup errors are caught inside and recorded, so the pass continues. If the
                // client was never created, later service calls fail and are reported through
                // their own handlers.
                SetupTaskAndWebService();
                List<MarketplaceReportRequest> ReportRequests = new List<MarketplaceReportRequest>();
                using (MarketplaceReportRequestRepository MarketplaceReportRequestRepository = new MarketplaceReportRequestRepository())
                {
                    // The rows are read with one repository and each is saved with its own new
                    // repository. A save that throws leaves the loop through the outer catch and
                    // skips the remaining rows.
                    ReportRequests = MarketplaceReportRequestRepository.All.Where(x => x.MarketplaceId == internalMarketplaceId).ToList();
                }

                foreach (MarketplaceReportRequest request in ReportRequests)
                {
                    // Inactive rows are neither processed nor saved.
                    if (request.Active)
                    {
                        ProcessReports(request);

                        using (MarketplaceReportRequestRepository MarketplaceReportRequestRepository = new MarketplaceReportRequestRepository())
                        {
                            // Persists whatever ProcessReports left on the row: a new or cleared
                            // request id, status fields and timing statistics.
                            MarketplaceReportRequestRepository.InsertOrUpdate(request);
                        }
                    }
                }

                // Throttles feed polling. With a last poll at 10:00, a pass at 10:08 skips it and
                // a pass at 10:11 polls. The timestamp is updated even when the poll recorded
                // errors.
                if (!_delayedLastProcessingDate.HasValue || DateTime.Now.Subtract(_delayedLastProcessingDate.Value).TotalMinutes > 10)
                {
                    ProcessAmazonFeedRequests();
                    _delayedLastProcessingDate = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                // Only exceptions that escape the loop land here. Most failures in the called
                // methods have already been recorded through AddError.
                AddError("An error occured while processing amazon reports. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Errors recorded by any step end up in a single HTML-formatted e-mail for the
                // whole pass.
                if (TaskErrors.Any())
                {
                    StringBuilder sbErrors = new StringBuilder();
                    sbErrors.Append("Errors while performing " + TaskName + "<br />");
                    sbErrors.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        sbErrors.Append("<li>" + error + "</li>");
                    }
                    sbErrors.Append("</ul>");

                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, sbErrors.ToString());

                    // A status already set, for example by the catch above, is kept. The status is
                    // only filled in when it is still undefined.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // The file-date stamp moves only for completed statuses, while the last-run date
                // below is stamped on every pass.
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                {
                    TaskLastRunFileDate = DateTime.Now;
                }

                TaskLastRunDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Sends one batched status query for every unfinished feed that has a feed id and writes
        /// each returned status back to the database.
        /// </summary>
        private void ProcessAmazonFeedRequests()
        {
            try
            {
                List<AmazonFeed> amazonFeedsNotCompleted = null;

                using (AmazonReportRequestRepository AmazonReportRequestRepository = new AmazonReportRequestRepository())
                {
                    amazonFeedsNotCompleted = AmazonReportRequestRepository.GetAmazonFeedsNotCompleted().ToList();
                }

                // When nothing is unfinished, no service call is made at all.
                if (amazonFeedsNotCompleted != null && amazonFeedsNotCompleted.Any())
                {
                    ReportStatus(0, "Processing " + amazonFeedsNotCompleted.Count.ToString() + " Amazon Feeds");

                    GetFeedSubmissionListRequest request = new GetFeedSubmissionListRequest();
                    request.Merchant = merchantId;
                    request.FeedSubmissionIdList = new IdList();
                    // Feeds without an id cannot be queried and are left out. If none has an id,
                    // the request is sent with an empty id list.
                    foreach (AmazonFeed feed in amazonFeedsNotCompleted.Where(f => !string.IsNullOrEmpty(f.FeedId)))
                    {
                        request.FeedSubmissionIdList.Id.Add(feed.FeedId);
                    }

                    GetFeedSubmissionListResponse response = service.GetFeedSubmissionList(request);

                    if (response.IsSetGetFeedSubmissionListResult())
                    {
                        string xml = response.ToXML();
                        if (response.GetFeedSubmissionListResult.FeedSubmissionInfo != null)
                        {
                            foreach (FeedSubmissionInfo feed in response.GetFeedSubmissionListResult.FeedSubmissionInfo)
                            {
                                ReportStatus(0, "Processing " + feed.FeedType + " ID " + feed.FeedSubmissionId);

                                // Each feed has its own try, so one failing database update or
                                // e-mail does not stop the remaining feeds.
                                try
                                {
                                    string returnErrorMsg = null;
                                    DateTime? submittedDate = feed.StartedProcessingDate;
                                    // A completion date before the cutoff year is passed as null,
                                    // so the feed is not given a processed date.
                                    DateTime? processedDate = feed.CompletedProcessingDate.Year < 2019 ? (DateTime?)null : feed.CompletedProcessingDate;

                                    using (var AmazonReportRequestRepository = new AmazonReportRequestRepository())
                                    {
                                        // The repository reports failure through the ref message
                                        // rather than by throwing, hence the check that follows.
                                        AmazonReportRequestRepository.UpdateAmazonFeed(feed.FeedType, feed.FeedSubmissionId, feed.FeedProcessingStatus, submittedDate, processedDate, General.ProcessorUserId, ref returnErrorMsg);
                                    }

                                    if (!string.IsNullOrEmpty(returnErrorMsg))
                                    {
                                        AddError("Error saving Az FeedUpdate " + feed.FeedSubmissionId + ": " + returnErrorMsg);
                                    }

                                    // A cancelled feed also triggers a notification e-mail naming
                                    // its submission id. Its status was already saved above.
                                    if (feed.FeedProcessingStatus == "_CANCELLED_")
                                    {
                                        using (EmailRepository EmailRepository = new EmailRepository())
                                        {
                                            EmailRepository.SendEmail("AmazonFeedCancellation", General.ProcessorEmailAddress, "feedalerts@company.example", null, "Az Feed Cancelled: " + feed.FeedSubmissionId, "Az Feed Cancelled: " + feed.FeedSubmissionId, General.ProcessorUserId);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AddError("Error processing feed " + feed.FeedSubmissionId + ": " + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (MarketplaceWebServiceException ex)
            {
                // A service error here abandons the whole batch, unlike the per-feed errors caught
                // inside the loop.
                AddError("Caught Exception Retrieving Feed: " + ex.Message + " Response Status Code: " + ex.StatusCode + " Error Code: " + ex.ErrorCode + "Error Type: " + ex.ErrorType + " Request ID: " + ex.RequestId + "\nXML: " + ex.XML + "\nResponseHeaderMetadata: " + ex.ResponseHeaderMetadata);
            }
            catch (Exception ex)
            {
                AddError("Caught Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Downloads the processing result of one feed submission into a file named after its id.
        /// Errors are recorded, not thrown.
        /// </summary>
        public void GetFeedSubmissionResultFile(string feedSubmissionID)
        {
            try
            {
                GetFeedSubmissionResultRequest request = new GetFeedSubmissionResultRequest();
                request.FeedSubmissionId = feedSubmissionID;
                request.Merchant = merchantId;
                // The client library writes the result into this stream during the call, and the
                // using block closes it afterwards.
                using (FileStream target = new FileStream("E:/MarketplaceFiles/Amazon/Inbound/SubmissionResult-" + feedSubmissionID + ".txt", FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    request.FeedSubmissionResult = target;
                    service.GetFeedSubmissionResult(request);
                }
            }
            catch (MarketplaceWebServiceException ex)
            {
                AddError("Caught Exception Retrieving Feed: " + ex.Message + " Response Status Code: " + ex.StatusCode + " Error Code: " + ex.ErrorCode + "Error Type: " + ex.ErrorType + " Request ID: " + ex.RequestId + "\nXML: " + ex.XML + "\nResponseHeaderMetadata: " + ex.ResponseHeaderMetadata);
            }
            catch (Exception ex)
            {
                AddError("Caught Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Treats the row as a small state machine. If a marketplace request is pending, it polls
        /// it and reacts to the status; otherwise it checks whether the schedule calls for a new
        /// request. It only changes req, and the caller saves it.
        /// </summary>
        private void ProcessReports(MarketplaceReportRequest req)
        {
            try
            {
                RequestStatus status = RequestStatus.NoRequestPending;
                string reportId = string.Empty;
                DateTime rightNow = DateTime.Now;

                // The return value is ignored. A status string that does not parse leaves
                // NoRequestPending, so the row goes to the scheduling branch.
                Enum.TryParse(req.RequestStatus, out status);

                // Only RequestInProcess counts as pending; every other value goes to scheduling.
                if (status != RequestStatus.NoRequestPending && status == RequestStatus.RequestInProcess)
                {
                    ReportStatus(10, "Checking status on request #" + req.RequestId.ToString());
                    // If the status call fails, GetReportStatus returns its default "_SUBMITTED_",
                    // so the row simply waits for the next pass.
                    string stat = GetReportStatus(req.RequestId, out reportId);
                    req.LastMarketplaceStatus = stat;
                    req.LastMarketplaceStatusCheckDate = rightNow;
                    req.ObjectState = ObjectState.Modified;
                    // The status is upper-cased before matching, so the case labels must stay
                    // upper case.
                    switch (stat.ToUpper())
                    {
                        ////'_SUBMITTED_' means the request was received (this state might not appear because requests are processed quickly).
                        ////'_IN_PROGRESS_' means the request is being processed.
                        ////'_CANCELLED_' means the request was terminated prematurely, usually because it remained unprocessed for longer than 30 minutes. This can happen when Amazon MWS is experiencing an unusually heavy load.
                        ////'_DONE_' means the order is complete. If the report contained data, it is ready. (Note that '_DONE_' is not returned for requests that are canceled.)
                        ////'_DONE_NO_DATA_' means the request is complete, but the report was empty because the merchant had no activity within the lifespan of the requested report.

                        case "_SUBMITTED_":   // we will leave these in the normal process
                        // Only the last-status fields change, so the same request is polled again
                        // on the next pass.
                        case "_IN_PROGRESS_":
                            ReportStatus(10, "No change on request #" + req.RequestId.ToString());
                            break;

                        // The cancelled request is abandoned. Clearing the id and status sends the
                        // row back to scheduling, which issues a new request once the schedule
                        // allows it.
                        case "_CANCELLED_":
                            if (!string.IsNullOrWhiteSpace(req.RequestId))
                            {
                                ReportStatus(10, string.Format("Request #{0} completed with status {1}", req.RequestId, stat));
                            }
                            req.RequestStatus = RequestStatus.NoRequestPending.ToString();
                            req.RequestId = string.Empty;
                            break;

                        case "_DONE_":
                        case "_DONE_NO_DATA_":
                            // An empty report has no generated id, so the newest report of this
                            // type listed from the last two days is saved instead. If none is
                            // found, reportId stays empty and the retry branch below runs.
                            if (stat.ToUpper() == "_DONE_NO_DATA_")
                            {
                                GetMostRecentCompletedReportId(req.ReportType, out reportId);
                                ReportStatus(10, string.Format("Request #{0} was terminated. Attempt to save off the most recent report with ID #{1}", req.RequestId, reportId));
                            }
                            else
                            {
                                ReportStatus(10, string.Format("Request #{0} is complete attempt to save off the report #{1}", req.RequestId, reportId));
                            }

                            // Short-circuit evaluation: an empty id skips the download entirely
                            // and counts as a failed save.
                            if (!string.IsNullOrWhiteSpace(reportId) && SaveReportData(reportId, req.BaseFileName))
                            {
                                req.ReportId = reportId;
                                req.ReceiveDate = rightNow;
                                req.RequestStatus = RequestStatus.NoRequestPending.ToString();
                                req.RequestId = string.Empty;

                                if (req.RequestDate.HasValue)
                                {
                                    // Measured from request creation to this pass and rounded to
                                    // whole minutes. For example, 10:00:00 to 10:37:40 is 37.67
                                    // minutes, which becomes 38.
                                    TimeSpan ts = (rightNow - req.RequestDate.Value);
                                    int elapsedMinutes = Convert.ToInt32(Math.Round(ts.TotalMinutes));
                                    // The total minutes and RequestCount grow together, so the
                                    // average duration is ElapsedProcessMinutes divided by
                                    // RequestCount.
                                    req.ElapsedProcessMinutes += elapsedMinutes;
                                    req.RequestCount++;

                                    // Keeps the longest and shortest durations seen across
                                    // completed requests of this row.
                                    if (elapsedMinutes > req.MaxProcessMinutes)
                                    {
                                        req.MaxProcessMinutes = elapsedMinutes;
                                    }

                                    if (elapsedMinutes < req.MinProcessMinutes)
                                    {
                                        req.MinProcessMinutes = elapsedMinutes;
                                    }
                                }
                            }
                            else
                            {
                                // The request stays pending, so the next pass polls it again and
                                // retries the download.
                                SaveRetryIncrement(req.ReportType);
                                // Trace with MAX_SAVE_RETRY_COUNT 5: counts 1 to 5 keep the
                                // request; count 6 clears it. The count is reset only when a new
                                // request is created.
                                if (SaveRetryCountExceeded(req.ReportType))
                                {
                                    ReportStatus(10, string.Format("Request #{0} completed with status {1} but failed to be saved.", req.RequestId, stat));
                                    req.RequestStatus = RequestStatus.NoRequestPending.ToString();
                                    req.RequestId = string.Empty;
                                }
                            }
                            break;

                        // Any other status, including unexpected ones, ends the request the same
                        // way as a cancellation.
                        default:
                            if (!string.IsNullOrWhiteSpace(req.RequestId))
                            {
                                ReportStatus(10, string.Format("Request #{0} completed with status {1}", req.RequestId, stat));
                            }
                            req.RequestStatus = RequestStatus.NoRequestPending.ToString();
                            req.RequestId = string.Empty;
                            break;
                    }

                }
                else
                {
                    // No request is pending here; the row's Frequency decides whether a new one is
                    // due now.
                    bool fetchReport = false;
                    // A Frequency other than DAILY or INTERVAL never requests anything. A null
                    // Frequency throws and is caught below.
                    switch (req.Frequency.ToUpper())
                    {
                        case "DAILY":
                            // A row never requested counts as requested yesterday, so it qualifies
                            // today. A row already requested today is skipped until tomorrow.
                            DateTime daily = req.RequestDate.HasValue ? req.RequestDate.Value.Date : rightNow.AddDays(-1);
                            if (daily.Date != rightNow.Date)
                            {
                                DateTime base_time = DateTime.Now.Date;
                                // The window is counted in minutes from midnight today.
                                // DailyRunMinutes 120 and DailyRunWindow 30 give 02:00 to 02:30,
                                // both ends inclusive. A pass that misses the window skips that
                                // day.
                                DateTime start_time = base_time.AddMinutes(req.DailyRunMinutes);
                                DateTime end_time = start_time.AddMinutes(req.DailyRunWindow);

                                if (start_time <= rightNow && rightNow <= end_time)
                                {
                                    fetchReport = true;
                                }
                            }
                            break;
                        case "INTERVAL":
                            // The request is due once IntervalMinutes have passed: last request at
                            // 08:00 with 60 means due from 09:00. Without a prior request date,
                            // the first pass only stamps the date, so the first request comes one
                            // interval later. A non-positive interval re-stamps on every pass and
                            // never requests.
                            if (req.RequestDate.HasValue && req.IntervalMinutes > 0)
                            {
                                if (req.RequestDate.Value.AddMinutes(req.IntervalMinutes) <= rightNow)
                                {
                                    fetchReport = true;
                                }
                            }
                            else
                            {
                                req.RequestDate = rightNow;
                                req.ObjectState = ObjectState.Modified;
                            }
                            break;
                    }

                    if (fetchReport)
                    {
                        ReportStatus(10, "Requesting " + req.ReportType + " report...");
                        string requestId = string.Empty;
                        // requestId stays empty if the call fails or returns no id. The row is
                        // then left unchanged and tried again on the next pass.
                        RequestReport(req.ReportType, out requestId);
                        if (!string.IsNullOrWhiteSpace(requestId))
                        {
                            // A new request starts its report type's save-retry counter from zero.
                            SaveRetryReset(req.ReportType);
                            ReportStatus(10, string.Format("Request #{0} created", requestId));
                            req.RequestId = requestId;
                            // This time is both the start for elapsed-minute statistics and the
                            // base for the next DAILY or INTERVAL check.
                            req.RequestDate = DateTime.Now;
                            req.RequestStatus = RequestStatus.RequestInProcess.ToString();
                            req.ObjectState = ObjectState.Modified;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                AddError("An error occured while checking status on a report.<br />Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Downloads the report to a temporary file through GetReport, then moves it to
        /// reportFilePath plus the base name. Returns true only when the move completes.
        /// </summary>
        private bool SaveReportData(string reportId, string targetFileBaseName)
        {
            bool rc = false;
            string sourceFile = string.Empty;
            try
            {
                ReportStatus(10, "Acquiring report #" + reportId.ToString() + " from website...");
                if (GetReport(reportId, out sourceFile))
                {
                    ReportStatus(10, "Saving report #" + reportId.ToString() + " from website...");
                    //Create, move, and rename report 
                    string destFile = reportFilePath + targetFileBaseName;

                    // File.Move throws if the destination exists, so the old copy is deleted
                    // first. The previous report is therefore gone before the new one is in place.
                    if (File.Exists(destFile))
                    {
                        File.Delete(destFile);
                    }

                    // If the move throws, the temporary file is left where GetReport created it.
                    File.Move(sourceFile, destFile);
                    rc = true;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while saving report data .<br />Error: " + ex.Message);
            }


            return rc;
        }
        /// <summary>
        /// Basic setup:
        ///    Setup Task Params
        ///    Make Webservice connection
        ///    Check for Import Path.  Create it if you don't find it.
        /// </summary>
        private void SetupTaskAndWebService()
        {
            try
            {
                // Runs once per instance. After success, later calls do nothing, so changed task
                // parameters are not read again.
                if (!_webServiceSetup)
                {
                    secretAccessKey = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_SECRET_ACCESS_KEY)).Value;
                    accessKeyId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_ACCESS_KEY_ID)).Value;
                    amazonServicesUrl = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_SERVICE_URL)).Value;
                    marketplaceId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_MARKETPLACE_ID)).Value;
                    merchantId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_MERCHANT_ID)).Value;
                    reportFilePath = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_REPORT_FILE_PATH)).Value;

                    // Creating the folder here ensures SaveReportData's move has a target
                    // directory.
                    if (!Directory.Exists(reportFilePath))
                    {
                        Directory.CreateDirectory(reportFilePath);
                    }

                    config = new MwsConfig();
                    config.ServiceURL = amazonServicesUrl;
                    // note the optional setUserAgentHeader call, since the user-agent header
                    // should be a part of the existing user-agent string rather than an override
                    config.SetUserAgentHeader(applicationName, applicationVersion, "C#", "<Parameter 1>", "<Parameter 2>");

                    // The flag is set only after the client exists, so a failure anywhere above
                    // makes the next pass repeat setup.
                    service = new MarketplaceWebServiceClient(accessKeyId, secretAccessKey, config);
                    _webServiceSetup = true;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while setting up the web service.<br />Error: " + ex.Message);
            }
        }

        /// <summary>
        /// This is a private utility routine to submit a request to retrieve a report.
        /// Amazon does not provide the report itself... just the request that you receive back from it.
        /// </summary>
        /// <param name="reportType"></param>
        /// <param name="requestId"></param>
        public void RequestReport(string reportType, out string requestId)
        {
            // Starting empty means callers see an empty id on every failure path, including a
            // response without an id.
            requestId = string.Empty;
            try
            {
                // Create a request. 
                RequestReportRequest request = new RequestReportRequest();
                request.Merchant = merchantId;
                request.ReportType = reportType;

                RequestReportResponse response = service.RequestReport(request);

                if (response.IsSetRequestReportResult())
                {
                    ReportRequestInfo info = response.RequestReportResult.ReportRequestInfo;
                    if (info.IsSetReportRequestId())
                    {
                        requestId = info.ReportRequestId;
                    }
                }
            }
            catch (MarketplaceWebServiceException ex)
            {
                // Only service exceptions are caught here; any other exception propagates to
                // ProcessReports' handler.
                AddError("Caught Exception: " + ex.Message + " Response Status Code: " + ex.StatusCode + " Error Code: " + ex.ErrorCode + "Error Type: " + ex.ErrorType + " Request ID: " + ex.RequestId + "\nXML: " + ex.XML + "\nResponseHeaderMetadata: " + ex.ResponseHeaderMetadata);
            }
        }

        /// <summary>
        /// Check status on request report.
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public string GetReportStatus(string requestId, out string reportId)
        {
            // The default makes a failed call or a missing status look still pending, so the
            // request is not ended by a transient error.
            string rc = "_SUBMITTED_";
            reportId = string.Empty;

            try
            {
                // Create a request. 
                GetReportRequestListRequest request = new GetReportRequestListRequest();
                request.Merchant = merchantId;
                IdList myIdList = new IdList();
                myIdList.Id.Add(requestId);
                request.ReportRequestIdList = myIdList;

                GetReportRequestListResponse response = service.GetReportRequestList(request);

                if (response.IsSetGetReportRequestListResult())
                {
                    // Only one id is asked for, but if several entries return, the last one that
                    // has a status wins.
                    foreach (ReportRequestInfo info in response.GetReportRequestListResult.ReportRequestInfo)
                    {
                        if (info.IsSetReportProcessingStatus())
                        {
                            rc = info.ReportProcessingStatus;

                            if (info.IsSetGeneratedReportId())
                            {
                                reportId = info.GeneratedReportId.ToString();
                            }

                        }
                    }
                }
            }
            catch (MarketplaceWebServiceException ex)
            {
                AddError("Caught Exception: " + ex.Message + " Response Status Code: " + ex.StatusCode + " Error Code: " + ex.ErrorCode + "Error Type: " + ex.ErrorType + " Request ID: " + ex.RequestId + "\nXML: " + ex.XML + "\nResponseHeaderMetadata: " + ex.ResponseHeaderMetadata);
            }

            return rc;
        }

        /// <summary>
        /// Get the actual report data.
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="reportFileName"></param>
        /// <returns></returns>
        public bool GetReport(string reportId, out string reportFileName)
        {
            // The report goes into a new temporary file. reportFileName is set only after the
            // service call returns without throwing.
            bool ret = false;
            reportFileName = string.Empty;
            string filename = null;

            try
            {
                // Create GetReport request with a FileStream. 
                GetReportRequest request = new GetReportRequest();
                request.Merchant = merchantId;
                filename = Path.GetTempFileName();
                request.ReportId = reportId;

                using (FileStream target = File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    request.Report = target;
                    service.GetReport(request);
                    // The explicit Close flushes the file before its path is handed back. The
                    // Dispose at the end of the using block then has nothing left to do.
                    target.Close();
                    ret = true;
                    reportFileName = filename;
                }
            }
            catch (MarketplaceWebServiceException ex)
            {
                // On a service error, the temporary file is deleted and false is returned. Other
                // exceptions propagate to SaveReportData's catch.
                if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                {
                    File.Delete(filename);
                }
                AddError("Caught Exception: " + ex.Message + " Response Status Code: " + ex.StatusCode + " Error Code: " + ex.ErrorCode + "Error Type: " + ex.ErrorType + " Request ID: " + ex.RequestId + "\nXML: " + ex.XML + "\nResponseHeaderMetadata: " + ex.ResponseHeaderMetadata);
            }

            return ret;
        }

        /// <summary>
        /// Gets the most recent completed report id by passing in the report type and returning the report id
        /// </summary>
        /// <param name="reportType"></param>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public bool GetMostRecentCompletedReportId(string reportType, out string reportId)
        {
            // Asks for reports of one type available since midnight two days back. It returns the
            // id of the first listed entry that has one, and false when none does.
            bool rc = false;
            reportId = string.Empty;

            try
            {
                GetReportListRequest request = new GetReportListRequest();
                request.Merchant = merchantId;
 
                TypeList reportTypes = new TypeList();
                reportTypes.Type.Add(reportType);

                request.ReportTypeList = reportTypes;

                // get reports 2 days back since amazon feeds don't always show up right away
                request.AvailableFromDate = DateTime.Now.Date.AddDays(-2);

                // Because the start is midnight, a call at any time of day covers between 48 and
                // 72 hours of reports.
                GetReportListResponse response = service.GetReportList(request);
                List<ReportInfo> infoList = response.GetReportListResult.ReportInfo;

                if (response.IsSetGetReportListResult())
                {
                    // The loop stops at the first entry that has an id. Later entries are not
                    // examined.
                    foreach (ReportInfo info in infoList)
                    {
                        if (info.IsSetReportId())
                        {
                            reportId = info.ReportId;
                            rc = true;
                            // just grab the most recent and exit
                            break;
                        }
                    }
                }
            }
            catch (MarketplaceWebServiceException ex)
            {
                AddError("Caught Exception: " + ex.Message + " Response Status Code: " + ex.StatusCode + " Error Code: " + ex.ErrorCode + "Error Type: " + ex.ErrorType + " Request ID: " + ex.RequestId + "\nXML: " + ex.XML + "\nResponseHeaderMetadata: " + ex.ResponseHeaderMetadata);
            }

            return rc;
        }


        /// <summary>
        /// Resets the attempt to save counter
        /// </summary>
        /// <param name="reportType"></param>
        private void SaveRetryReset(string reportType)
        {
            try
            {
                // A type seen for the first time gets an entry at zero, so later increments start
                // from a known value.
                if (saveRetry.ContainsKey(reportType))
                {
                    saveRetry[reportType] = 0;
                }
                else
                {
                    saveRetry.Add(reportType, 0);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Increments the attempt to save count
        /// </summary>
        /// <param name="reportType"></param>
        private void SaveRetryIncrement(string reportType)
        {
            try
            {
                // The first failure for a type creates its entry at one.
                if (saveRetry.ContainsKey(reportType))
                {
                    saveRetry[reportType] += 1;
                }
                else
                {
                    saveRetry.Add(reportType, 1);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// returns true if we have exceeded the max retry count
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        private bool SaveRetryCountExceeded(string reportType)
        {
            // A type with no recorded failures has not exceeded the limit.
            if (saveRetry.ContainsKey(reportType))
            {
                return saveRetry[reportType] > MAX_SAVE_RETRY_COUNT;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
