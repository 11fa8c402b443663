/*
 * Polls the marketplace for the status of data feeds submitted earlier and records the outcome. It
 * also holds the steps for requesting, polling and downloading marketplace reports. DoWork reads
 * the task parameters and builds the web service client. Then ProcessFeedStatusUpdates checks each
 * pending feed and stores any status change. For each finished feed, ProcessFeedResult fetches and
 * deserializes the processing report and passes its per-item results to one of two result
 * handlers. Helpers collect errors through AddError instead of throwing, and the finally block of
 * DoWork turns those errors into an HTML email and a task status. The report path (ProcessReports,
 * RequestReport, GetReportStatus, GetReport, SaveReportData) keeps its progress on the request
 * record passed in and in a retry counter for each report type.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary.NeweggMarketplace;
using Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedItemCreationResultRequestResponseJSON;
using Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedResultRequestResponseJSON;
using Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedStatusRequestResponseJSON;
using Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestJSON;
using Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON;
using Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestResponseJSON.DAILY_INVENTORY_REPORT;
using Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestJSON;
using Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestResponseJSON;
using Calvino.IntegrationLibrary.NeweggMarketplace.ReportSubmitRequestJSON;
using Calvino.IntegrationLibrary.NeweggMarketplace.ReportSubmitRequestResponseJSON;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Email = Calvino.EnterpriseLibrary.Email;
using SyteFen.BLL;

namespace SyteFen
{
    /// <summary>
    /// Worker that overrides DoWork from BaseWorker. Every marketplace call goes through the single
    /// client in _mwsService, which exists only between SetupTaskAndWebService and the cleanup at
    /// the end of DoWork.
    /// </summary>
    public class NewEggReportPickup : BaseWorker
    {
        /// <summary>
        /// Keys looked up in TaskParams by SetupTaskAndWebService. PARAM_SELLER_ID and
        /// PARAM_REPORT_SELLER_ID hold the same key text, so both reads of the seller id return the
        /// same value.
        /// </summary>
        private const string PARAM_API_AUTHORIZATION_ID = "ApiAuthorizationId";
        private const string PARAM_SECRET_KEY = "SecretKey";
        private const string PARAM_SELLER_ID = "SellerId";
        private const string PARAM_SALESCHANNEL_ID = "SalesChannelId";
        private const string PARAM_REPORT_FILE_PATH = "LocalFileImportPath";
        private const string PARAM_REPORT_FILE_NAME = "LocalFileName";
        private const string PARAM_REPORT_SELLER_ID = "SellerId";
        private const string PARAM_REPORT_MARKETPLACE_ID = "InternalMarketplaceId";
        /// <summary>
        /// A report type gives up only when its failed-save count goes above this value. Because
        /// the test is a strict greater-than, the sixth failed save (count 6 &gt; 5) is the first
        /// to give up, not the fifth.
        /// </summary>
        private const int MAX_SAVE_RETRY_COUNT = 5;

        private bool _webServiceSetup;
        private string fileName;

        /// <summary>
        /// Failed-save counts keyed by report type. The dictionary lives on the worker instance, so
        /// counts carry across calls on the same instance. They are not stored on the
        /// MarketplaceReportRequest record.
        /// </summary>
        private Dictionary<string, int> saveRetry = new Dictionary<string, int>();

        Calvino.IntegrationLibrary.NeweggMarketplace.NeweggMarketplaceConfig config;

        /// <summary>
        /// Stored in MarketplaceReportRequest.RequestStatus by member name through ToString and
        /// read back with Enum.TryParse. Renaming a member therefore breaks the match with records
        /// already saved under the old name.
        /// </summary>
        private enum RequestStatus
        {
            NoRequestPending = 0,
            RequestInProcess = 1
        }

        #region Params

        /// <summary>
        /// These parameter properties are filled from TaskParams by SetupTaskAndWebService and
        /// assigned nowhere else in this class, so they only hold meaningful values after that call
        /// has run.
        /// </summary>
        private string apiAuthorizationId { get; set; }

        private string secretKey { get; set; }

        private string sellerId { get; set; }

        private int marketplaceId { get; set; }

        private int salesChannelId { get; set; }

        private string reportFilePath { get; set; }

        #endregion

        /// <summary>
        /// Client for all marketplace calls. SetupTaskAndWebService creates it and DoWork's finally
        /// block sets it to null, so every other method relies on setup having run earlier in the
        /// same DoWork pass.
        /// </summary>
        private Calvino.IntegrationLibrary.NeweggMarketplace.NeweggMarketplaceWebServiceClient _mwsService;

        #region BLL.Task

        /// <summary>
        /// Runs setup, then the feed status pass. Any exception that escapes either step becomes a
        /// task error and sets CompletedWithErrors. Both steps catch most of their own exceptions,
        /// though, so most failures show up only as entries in TaskErrors.
        /// </summary>
        public override void DoWork()
        {
            try
            {
                SetupTaskAndWebService();

                ProcessFeedStatusUpdates();
            }
            catch (Exception ex)
            {
                //record we have errors
                AddError("An error occured while processing Marketplace reports. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Any collected error triggers one HTML email, whether it came from the catch
                // above or from a helper's AddError call. Each message becomes one list item,
                // inserted as-is without HTML encoding.
                if (TaskErrors.Any())
                {
                    StringBuilder errorMessageBody = new StringBuilder();

                    errorMessageBody.Append("Errors while performing " + TaskName + "<br />");
                    errorMessageBody.Append("<ul>");
                    foreach (var errorMsg in TaskErrors)
                    {
                        errorMessageBody.Append("<li>" + errorMsg + "</li>");
                    }
                    errorMessageBody.Append("</ul>");

                    Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, errorMessageBody.ToString());

                    // Only an Unkown status is overwritten. A status already set, such as
                    // CompletedWithErrors from the catch above, is kept. Otherwise the status
                    // becomes CompletedWithErrors when there are errors and Completed when there
                    // are none.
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

                //update the nextrun information
                if (TaskStatus == TaskStatusEnum.Completed || TaskStatus == TaskStatusEnum.CompletedWithErrors)
                {
                    // TaskLastRunFileDate moves only when the run ended Completed or
                    // CompletedWithErrors. TaskLastRunDate below moves on every run, whatever the
                    // status.
                    TaskLastRunFileDate = DateTime.Now;
                }
                TaskLastRunDate = DateTime.Now;

                //cleanup
                _mwsService = null;
                // With the client and flag dropped, the next DoWork has to rebuild the client from
                // freshly read parameters.
                _webServiceSetup = false;
            }
        }

        /// <summary>
        /// Loads the feeds the repository reports as needing a status update for this sales channel
        /// and asks the marketplace about each one by its FeedId. Any changed status is written
        /// back with the marketplace's request date, and feeds that are now FINISHED go on to
        /// result processing. One try wraps the whole loop, so an exception on a single feed stops
        /// the remaining feeds for this run and is recorded as one error. Examples are a malformed
        /// response or an empty ResponseList.
        /// </summary>
        private void ProcessFeedStatusUpdates()
        {
            List<NeweggFeed> feedsNeedingStatusUpdates = new List<NeweggFeed>();
            string json = null;
            try
            {
                //get feeds needing status updates
                using (var repo = new MarketplaceReportRequestRepository())
                {
                    feedsNeedingStatusUpdates = repo.GetNeweggFeedsForStatusUpdates(salesChannelId);
                }

                if (feedsNeedingStatusUpdates.Any())
                {
                    ReportStatus(0, "Getting status updates for " + feedsNeedingStatusUpdates.Count.ToString() + " feeds.");

                    foreach (var feed in feedsNeedingStatusUpdates)
                    {
                       
                        //get feed status
                        var neggetFeedStatus = new Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedSubmitRequestJSON.NeweggGetFeedStatusRequest.NeweggGetFeedStatus();
                        // Each request carries exactly one request id, so the answer is read from
                        // ResponseList[0]. An empty list throws and ends the loop through the
                        // outer catch.
                        neggetFeedStatus.AddRequestId(feed.FeedId);
                        json = JsonConvert.SerializeObject(neggetFeedStatus);
                        var obj = JsonConvert.DeserializeObject<Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedStatusRequestResponseJSON.Root>(_mwsService.GetFeedSubmitRequestResponse("GetFeedStatusRequest", json));
                        var feedstatus = obj.ResponseBody.ResponseList[0];
                       
                        //if status has changed, record it
                        if (feedstatus.RequestStatus != feed.FeedProcessingStatus)
                        {
                            using (var repo = new MarketplaceReportRequestRepository())
                            {
                                // A new repository is opened for each changed feed. A RequestDate
                                // that Convert.ToDateTime cannot convert throws into the outer
                                // catch and stops the remaining feeds.
                                repo.UpdateNeweggFeedStatus(feed.NeweggFeedId, feedstatus.RequestStatus, Convert.ToDateTime(feedstatus.RequestDate), SyteFen.BLL.General.ProcessorUserId);
                            }
                        }

                        // This check comes after the status write, so a finishing feed has its new
                        // status saved before the result fetch. ProcessFeedResult catches its own
                        // exceptions, so a bad result neither undoes that status nor stops the
                        // loop.
                        if (feedstatus.RequestStatus == "FINISHED")
                        {
                            ProcessFeedResult(feed.FeedId, feed.FeedType, feed.NeweggFeedId);
                        }

                    }
                    
                }
                else
                {
                    ReportStatus(0, "No feeds needed to be processed");
                }
            }
            catch (Exception e)
            {
                AddError("An error occurred attempting to request feed statuses: " + e.Message);
            }
            finally
            {
                json = null;
                feedsNeedingStatusUpdates = null;
            }

        }

        /// <summary>
        /// Fetches the processing report for one finished feed and saves the processed, success and
        /// error counts against neweggFeedId. It then hands the per-item results to the matching
        /// handler. SubmitItemCreationFeed results go to ProcessItemCreationResults, and every
        /// other feed type goes to ProcessFeedResults.
        /// </summary>
        private void ProcessFeedResult(string feedRequestId, string feedType, int neweggFeedId)
        {
            ReportStatus(0, "Processing feed results for FeedRequestId " + feedRequestId);

            string resultObj = null;
            try
            {
                resultObj = _mwsService.GetFeedResultRequestResponse(feedRequestId);
                // A response containing this gateway text is skipped silently: no error is
                // recorded, no summary is saved and no results are processed.
                if (resultObj.Contains("Gateway: No API match this URI") == false)
                {
                    if (feedType == "SubmitItemCreationFeed")
                    {
                        // These settings mark every deserialization error as handled, so members
                        // that do not fit the model are left unset instead of failing. If the
                        // envelope or report itself comes back null, the chained property access
                        // below still throws a null reference into the catch.
                        var jsonSerializationSettings = new JsonSerializerSettings
                        {
                            Error = delegate (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs error)
                            {
                                error.ErrorContext.Handled = true;
                            }
                        };
                        var process = JsonConvert.DeserializeObject<Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedItemCreationResultRequestResponseJSON.Root>(resultObj, jsonSerializationSettings).NeweggEnvelope.Message.ProcessingReport;

                        //save results summary
                        using (var repo = new MarketplaceReportRequestRepository())
                        {
                            // Counts arrive as text and go through Convert.ToInt32. A null count
                            // becomes 0, and non-numeric text throws into the catch before the
                            // item results are processed.
                            repo.UpdateNeweggFeedProcessingResult(neweggFeedId, Convert.ToInt32(process.ProcessingSummary.ProcessedCount),
                                Convert.ToInt32(process.ProcessingSummary.SuccessCount), Convert.ToInt32(process.ProcessingSummary.WithErrorCount), SyteFen.BLL.General.ProcessorUserId);
                        }

                        ProcessItemCreationResults(process.Result);

                    }
                    else
                    {
                        // This branch uses default serializer settings, so JSON that does not fit
                        // the model throws. The error is reported with the feed request id only.
                        var process = JsonConvert.DeserializeObject<Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedResultRequestResponseJSON.Root>(resultObj).NeweggEnvelope.Message.ProcessingReport;

                        //save results summary
                        using (var repo = new MarketplaceReportRequestRepository())
                        {
                            repo.UpdateNeweggFeedProcessingResult(neweggFeedId, Convert.ToInt32(process.ProcessingSummary.ProcessedCount),
                                Convert.ToInt32(process.ProcessingSummary.SuccessCount), Convert.ToInt32(process.ProcessingSummary.WithErrorCount), SyteFen.BLL.General.ProcessorUserId);
                        }

                        ProcessFeedResults(process.Result);
                    }
                }
                
            }
            catch (Exception)
            {
                // Only the feed request id goes into the message; the exception text is not
                // included.
                AddError("Error processing feed result for FeedRequestId " + feedRequestId);
            }
            finally
            {
                resultObj = null;
            }
            
        }

        /// <summary>
        /// Handles results for feeds that are not item creation. Each result's error description is
        /// checked for either of the two listed codes or the price-structure message. On a match,
        /// the listing repository refreshes the list price modify date for that seller part number
        /// in this sales channel. A null or empty list does nothing. There is no try per result, so
        /// a result with a null AdditionalInfo or ErrorList throws and every later result in the
        /// list is skipped.
        /// </summary>
        private void ProcessFeedResults(List<Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedResultRequestResponseJSON.Result> results)
        {
            string neweggSku = null;
            try
            {
                if (results != null && results.Any())
                {
                    foreach (var result in results)
                    {
                        neweggSku = result.AdditionalInfo.SellerPartNumber;
                        // ErrorDescription is a single string in this model, and string.Contains
                        // is case-sensitive, so each code and the message must match in exact
                        // case.
                        if (result.ErrorList.ErrorDescription.Contains("CEI0024") || result.ErrorList.ErrorDescription.Contains("CEI0018") ||
                            result.ErrorList.ErrorDescription.Contains("Incorrect price structure was submitted"))
                        {
                            //we need to update the List Price Modfication date for this item to be sure this error should not happen again
                            using (ProductListingSalesChannelRepository listingSalesChannelRepo = new ProductListingSalesChannelRepository())
                            {
                                // A repository is opened for each matching result. The value of
                                // SellerPartNumber is passed as the seller SKU.
                                listingSalesChannelRepo.UpdateListPriceModifyDateBySellerSku(salesChannelId, neweggSku, SyteFen.BLL.General.ProcessorUserId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while processing Inventory results; " + ex.Message);
            }
        }

        /// <summary>
        /// Handles item-creation results. Every error description of every result is scanned for
        /// the manufacturer-mismatch text, and the manufacturer name parsed from it is copied onto
        /// the marketplace listing for that seller part number. Each result has its own try, so one
        /// malformed description is logged with its SKU while the remaining results still run. The
        /// outer try only catches failures outside that loop.
        /// </summary>
        private void ProcessItemCreationResults(List<Calvino.IntegrationLibrary.NeweggMarketplace.DataFeedItemCreationResultRequestResponseJSON.Result> results)
        {
            string neweggSku = null;
            try
            {
                if (results != null && results.Any())
                {
                    foreach (var result in results)
                    {
                        try
                        {
                            // Assigned before the scan so the catch for this result can name the
                            // SKU in its error message.
                            neweggSku = result.AdditionalInfo.SellerPartNumber;

                            //check for manufacturer name in error message (maybe new listing)
                            foreach (var errorDesc in result.ErrorList.ErrorDescription)
                            {
                                // ToLower makes the match case-insensitive. Every matching
                                // description in a result triggers its own update, so a repeated
                                // message writes the name once per occurrence.
                                if (errorDesc.ToLower().Contains("upc match but with different manufacturer"))
                                {
                                    //get the manufacturer from error string

                                    //Split by colon and grab third element
                                    //[CEI0106:Manufacturer Name][CEI0106:Manufacturer Name]:UPC Match But With Different Manufacturer Name. Enter Manufacturer name as [Rotor - Venom]
                                    string passedManufacturer = errorDesc.Split(':')[2].Replace("[", "").Trim();
                                    // Worked through the sample above: splitting on ':' gives four
                                    // pieces, and piece [2] is "Manufacturer Name]". After '[' is
                                    // removed and the text trimmed, ']' sits at index 17, so
                                    // mfgName becomes "Manufacturer Name". If there are fewer than
                                    // three pieces, or no ']', an exception is thrown and the
                                    // catch for that result records it.
                                    int pos = passedManufacturer.IndexOf(']');
                                    string mfgName = passedManufacturer.Substring(0, pos);

                                    //update the marketplace listing with the manufacturer
                                    using (var repo = new MarketplaceReportRequestRepository())
                                    {
                                        // This update is scoped by marketplaceId, not by
                                        // salesChannelId.
                                        repo.UpdateMarketplaceListingMfgName(marketplaceId, neweggSku, mfgName, SyteFen.BLL.General.ProcessorUserId);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            AddError("Error processing mfg name for SellerSku " + neweggSku);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while processing Item Creation results; " + ex.Message);
            }
        }

        #region Report Request

        /// <summary>
        /// Proccess reports we're supposed to pickup.
        /// </summary>
        private void ProcessReports(MarketplaceReportRequest req)
        {
            // Moves one report request record through a two-state cycle. When the record is
            // RequestInProcess, it polls the marketplace, and on a finished status it saves the
            // report and resets the record. Otherwise it uses Frequency to decide whether to start
            // a new request now. Every change is made on req itself and marked Modified so the
            // caller can persist it. Nothing here writes to a repository.
            try
            {
                RequestStatus status = RequestStatus.NoRequestPending;
                string reportId = string.Empty;
                DateTime runDate = DateTime.Now;

                // When the text is null or not a member name, TryParse leaves status at its
                // default, NoRequestPending. It also accepts numeric text, so "1" counts as
                // RequestInProcess.
                Enum.TryParse(req.RequestStatus, out status);

                // The first test is implied by the second, so this branch runs only for
                // RequestInProcess.
                if (status != RequestStatus.NoRequestPending && status == RequestStatus.RequestInProcess)
                {
                    ReportStatus(10, "Checking status on request #" + req.RequestId);
                    // GetReportStatus returns SUBMITTED when its call fails, so a failed poll
                    // lands in the keep-checking case instead of clearing the request.
                    var marketplaceStatus = GetReportStatus(req.RequestId, out reportId);
                    req.LastMarketplaceStatus = marketplaceStatus;
                    req.LastMarketplaceStatusCheckDate = runDate;
                    req.ObjectState = ObjectState.Modified;

                    // ToUpper lets both the underscored and the plain spellings match in any
                    // letter case. Any status not listed here falls to the default case. That
                    // includes an empty string, and it clears the request without saving.
                    switch (marketplaceStatus.ToUpper())
                    {
                        case "_SUBMITTED_":
                        case "SUBMITTED":
                        case "_IN_PROGRESS_":
                        case "IN_PROGRESS":
                            {
                                // keep checking
                                ReportStatus(10, "No change on request #" + req.RequestId);
                                break;
                            }
                        case "_DONE_NO_DATA_":
                        case "_DONE_":
                        case "FINISHED":
                            {
                               
                                ReportStatus(10, string.Format("Request #{0} is complete attempt to save off the report #{1}", req.RequestId, reportId));
                                // A blank reportId skips the save completely and goes to the retry
                                // branch, the same as a failed save.
                                if (string.IsNullOrWhiteSpace(reportId) == false && SaveReportData(reportId, req.ReportType, req.BaseFileName))
                                {
                                    req.ReportId = reportId;
                                    req.ReceiveDate = runDate;
                                    req.RequestStatus = RequestStatus.NoRequestPending.ToString();
                                    req.RequestId = string.Empty;

                                    if (req.RequestDate != null)
                                    {
                                        // Elapsed time runs from the moment the request was made
                                        // and is rounded to whole minutes, with halves rounding to
                                        // even. Example: requested at 10:00:00 and saved at
                                        // 10:47:40 gives 47.67, so 48 is added to
                                        // ElapsedProcessMinutes and checked against the Max and
                                        // Min values. RequestCount rises only when RequestDate is
                                        // set.
                                        int runMinutes = Convert.ToInt32(Math.Round((runDate - (DateTime)req.RequestDate).TotalMinutes));
                                        req.ElapsedProcessMinutes = req.ElapsedProcessMinutes + runMinutes;
                                        req.RequestCount = req.RequestCount + 1;
                                        if (runMinutes > req.MaxProcessMinutes)
                                        {
                                            req.MaxProcessMinutes = runMinutes;
                                        }

                                        if (runMinutes < req.MinProcessMinutes)
                                        {
                                            req.MinProcessMinutes = runMinutes;
                                        }
                                    }

                                }
                                else
                                {
                                    // check failed save retry count
                                    SaveRetryIncrement(req.ReportType);

                                    //have we exceeded retry count?
                                    if (SaveRetryCountExceeded(req.ReportType))
                                    {
                                        // Counts are kept per report type, not per request. Until
                                        // the count exceeds MAX_SAVE_RETRY_COUNT, the record stays
                                        // RequestInProcess with its RequestId, so the next run
                                        // polls again and retries the save. When it gives up, the
                                        // record is cleared without a ReportId or ReceiveDate, and
                                        // the counter is not reset here.
                                        ReportStatus(10, string.Format("Request #{0} completed with status {1} but failed to be saved.", req.RequestId, marketplaceStatus));
                                        req.RequestStatus = RequestStatus.NoRequestPending.ToString();
                                        req.RequestId = string.Empty;

                                    }
                                }
                                break;
                            }
                        case "_CANCELLED_":
                        case "CANCELLED":
                        default:
                            {
                                // The guard only skips the status message when RequestId is blank.
                                // The record is reset either way.
                                if (string.IsNullOrWhiteSpace(req.RequestId) == false)
                                {
                                    ReportStatus(10, string.Format("Request #{0} completed with status {1}", req.RequestId, marketplaceStatus));
                                }

                                req.RequestStatus = RequestStatus.NoRequestPending.ToString();
                                req.RequestId = string.Empty;
                                break;
                            }
                    }
                }
                else
                {
                    bool callRequest = false;

                    // Frequency is matched case-insensitively. Any other value leaves callRequest
                    // false, so such a record is never requested from here. A null Frequency
                    // throws on ToUpper and is reported by the outer catch.
                    switch (req.Frequency.ToUpper())
                    {
                        case "DAILY":
                            {
                                //Nightly request should kick off at defined run minutes
                                var checkDate = req.RequestDate == null ? runDate.AddDays(-1) : ((DateTime)req.RequestDate).Date;  // use -1 days to force first run

                                // A null RequestDate is replaced by yesterday, so the first run
                                // passes this test. Example: DailyRunMinutes 120 and
                                // DailyRunWindow 30 give a window from 02:00 to 02:30 today. A run
                                // at 02:10 whose last request was yesterday sends a request. A run
                                // at 02:40 does not, and neither does a run at 02:20 after a
                                // request already went out today. A request that returned no id
                                // leaves RequestDate alone, so it is retried within the window.
                                if (checkDate.Date != runDate.Date)
                                {
                                    //last run ran on a different day then today
                                    DateTime currentDate = DateTime.Now;
                                    DateTime startMidnight = currentDate.Date;
                                    DateTime runStartDateTime = startMidnight.AddMinutes(req.DailyRunMinutes);
                                    DateTime runEndDateTime = runStartDateTime.AddMinutes(req.DailyRunWindow);

                                    if (runStartDateTime <= runDate && runDate <= runEndDateTime)
                                    {
                                        // time to run!
                                        callRequest = true;
                                    }
                                }

                                break;
                            }
                        case "INTERVAL":
                            {
                                // Interval request should go everytime minutes run on defined intervals
                                if (req.RequestDate != null && req.IntervalMinutes > 0)
                                {
                                    var requestDate = (DateTime)req.RequestDate;

                                    // The request is due once RequestDate plus IntervalMinutes is
                                    // reached. Example: RequestDate 10:00 with IntervalMinutes 60
                                    // sends a request on the first run at or after 11:00.
                                    // RequestDate is refreshed only when a request id comes back,
                                    // so a failed request is retried on every later run.
                                    if (requestDate.AddMinutes(req.IntervalMinutes) <= runDate)
                                    {
                                        // time to run!
                                        callRequest = true;
                                    }
                                }
                                else
                                {
                                    // no intervals or starting point, record a starting point
                                    req.RequestDate = runDate;
                                    // With no RequestDate, or with an interval of zero or less,
                                    // this run only records the current time as a starting point,
                                    // so the first request comes one interval later. When
                                    // IntervalMinutes is zero or less, this happens on every run
                                    // and no request is ever made.
                                    req.ObjectState = ObjectState.Modified;
                                }

                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                    if (callRequest == true)
                    {
                        ReportStatus(10, "Requesting " + req.ReportType + " report...");
                        var requestId = string.Empty;

                        // Of the report types handled by RequestReport, only
                        // INTERNATIONAL_INVENTORY_REPORT can return a request id. For any other
                        // type requestId stays empty and the record is left as it was.
                        RequestReport(req.ReportType, out requestId);

                        if (string.IsNullOrWhiteSpace(requestId) == false)
                        {
                            ReportStatus(10, string.Format("Request #{0} created", requestId));
                            req.RequestId = requestId;
                            // RequestDate is read from the clock after the call returns. The
                            // elapsed minutes measured when the report completes are counted from
                            // this moment.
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
        /// Saves the report data.
        /// </summary>
        /// <param name="reportId">The report to save.</param>
        /// <param name="reportType">The type of the report.</param>
        /// <param name="targetFileBaseName">The base file name for the report.</param>
        /// <returns>True on Success, else False</returns>
        private bool SaveReportData(string reportId, string reportType, string targetFileBaseName)
        {
            // Fetches the report through GetReport and stores it according to its type. For
            // DAILY_INVENTORY_REPORT, GetReport returns a file URL, which is split into
            // credentials and path and handed to FileImport. FileImport's FileReadyToProcess
            // result then becomes the return value. For other types, GetReport returns the
            // response body itself, which is written to a file under reportFilePath. Any exception
            // is recorded and returns false, which ProcessReports treats as a failed save to
            // retry.
            bool success = false;
            string reportFileName = string.Empty;

            try
            {
                ReportStatus(10, "Acquiring report #" + reportId.ToString() + " from website...");

                if (GetReport(reportId, reportType, out reportFileName) == true)
                {
                    ReportStatus(10, "Saving report #" + reportId.ToString() + " from website...");
                    if (reportType == "DAILY_INVENTORY_REPORT")
                    {
                        // At this point reportFileName holds the report URL, not a file name.
                        // ParseURI expects it in the user:password@path form.
                        Dictionary<string, string> filepath= ParseURI(reportFileName);
                        string filename = fileName;
                        SyteFen.BLL.FileImport fi = new SyteFen.BLL.FileImport(filename, "ftp://" + filepath["FilePath"], filepath["UserId"], filepath["Pwd"], reportFilePath);
                        if (fi.FileReadyToProcess(true))
                        {
                            success = true;
                        }
                        else
                        {
                            success = false;

                        }
                    }
                    else
                    {
                        //save the report to the import folder
                        using (StreamWriter sr = new StreamWriter(reportFilePath + fileName))
                        {
                            // For these types reportFileName carries the raw response text from
                            // GetReport, so the file content is the marketplace response
                            // unchanged.
                            sr.Write(reportFileName);
                        }

                        success = true;
                    }
                   
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while saving report data .<br />Error: " + ex.Message);
            }

            return success;
        }

        #endregion

        #region Web Service

        /// <summary>
        /// Reads each task parameter, makes sure the report folder exists and builds the
        /// marketplace client from the authorization id, secret key and seller id. If anything
        /// throws, such as a non-numeric sales channel or marketplace id, it records an error and
        /// returns false. DoWork does not check the result and goes on to the feed pass.
        /// </summary>
        private bool SetupTaskAndWebService()
        {
            bool success = false;

            try
            {
                apiAuthorizationId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_API_AUTHORIZATION_ID)).Value;
                secretKey = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SECRET_KEY)).Value;
                sellerId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SELLER_ID)).Value;
                // Convert.ToInt32 turns a null value into 0 and throws on non-numeric text.
                salesChannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALESCHANNEL_ID)).Value);
                marketplaceId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_REPORT_MARKETPLACE_ID)).Value);
                sellerId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_REPORT_SELLER_ID)).Value;
                reportFilePath = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_REPORT_FILE_PATH)).Value;
                if (!Directory.Exists(reportFilePath))
                {
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(reportFilePath);
                }

                _mwsService = new Calvino.IntegrationLibrary.NeweggMarketplace.NeweggMarketplaceWebServiceClient(apiAuthorizationId, secretKey, sellerId);

                _webServiceSetup = true;
                success = true;
            }
            catch (Exception ex)
            {
                AddError("An error occured while setting up the web service.<br />Error: " + ex.Message);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Request a marketplace report. 
        /// </summary>
        /// <param name="reportType">The type of report to request.</param>
        /// <param name="requestId">The returned marketplace request id.</param>
        public void RequestReport(string reportType, out string requestId)
        {
            // Sends a report submit request only for INTERNATIONAL_INVENTORY_REPORT. The
            // settlement and RMA cases, and any unknown type, send nothing. Because requestId
            // starts out empty, callers get an empty id when nothing was sent, when the response
            // lacks IsSuccess, or when an exception was recorded.
            requestId = string.Empty;

            try
            {
                string json = "";
                switch (reportType)
                {
                    case "INTERNATIONAL_INVENTORY_REPORT":
                        {
                            var reportSubmit = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportSubmitRequestJSON.InternationalInventoryReportRequest();
                            json = JsonConvert.SerializeObject(reportSubmit);
                            var responseObj = _mwsService.GetReportSubmitRequestResponse(json);
                            // The IsSuccess test only checks that the text appears somewhere in
                            // the response, not what its value is. The id is then read from the
                            // first ResponseList entry.
                            if (responseObj != null && responseObj.Contains("IsSuccess"))
                            {
                               
                                var response = JsonConvert.DeserializeObject<Calvino.IntegrationLibrary.NeweggMarketplace.ReportSubmitRequestResponseJSON.Root>(responseObj);
                                requestId = response.ResponseBody.ResponseList[0].RequestId;
                            }
                            break;
                        }
                    case "SETTLEMENT_SUMMARY_REPORT":
                        {

                            break;
                        }
                    case "SETTLEMENT_TRASACTION_REPORT":
                        {
                           
                            break;
                        }
                    case "RMA_LIST_REPORT":
                        {
                           
                            break;
                        }
                }

      
            }
            catch (Exception e)
            {
                AddError("Caught Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Get report request status.
        /// </summary>
        /// <param name="requestId">The marketplace request ID.</param>
        /// <param name="reportId">The returned report ID.</param>
        /// <returns>The request status.</returns>
        public string GetReportStatus(string requestId, out string reportId)
        {
            // Starts with SUBMITTED and an empty reportId. A failed call, a response without
            // IsSuccess or an empty list therefore all look like a request that is still pending.
            string status = "SUBMITTED";
            reportId = string.Empty;

            try
            {
                var json = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestJSON.RootObject();
                json.OperationType = Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestJSON.OperationType.GetRequestStatus.ToString();
                json.RequestBody = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestJSON.RequestBody();
                json.RequestBody.GetRequestStatus = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestJSON.GetRequestStatus();
                // MaxCount and the id are sent as text, and each call asks about a single
                // RequestID.
                json.RequestBody.GetRequestStatus.MaxCount = "10";
                json.RequestBody.GetRequestStatus.RequestIDList = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestJSON.RequestIDList();
                json.RequestBody.GetRequestStatus.RequestIDList.RequestID = requestId;

                string requestJSON = Newtonsoft.Json.JsonConvert.SerializeObject(json);
                var responseObj = _mwsService.GetReportStatusRequestResponse(requestJSON);
                if (responseObj != null && responseObj.Contains("IsSuccess"))
                {
                    Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestResponseJSON.RootObject response = Newtonsoft.Json.JsonConvert.DeserializeObject<Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestResponseJSON.RootObject>(responseObj);
                    // With several entries the last one sets both status and reportId. The
                    // reportId returned is that entry's RequestId.
                    foreach (Calvino.IntegrationLibrary.NeweggMarketplace.ReportStatusRequestResponseJSON.ResponseList res in response.ResponseBody.ResponseList)
                    {
                        status = res.RequestStatus;
                        reportId = res.RequestId;
                    }
                }
                    
                

            }
            catch (Exception e)
            {
                AddError("Caught Exception: " + e.Message);
            }

            return status;
        }

        /// <summary>
        /// Gets a report from the Marketplace web service.
        /// </summary>
        /// <param name="reportId">The report ID to get the report for.</param>
        /// <param name="reportType">The type of the report.</param>
        /// <param name="reportFileName">The returned report file URL or report content.</param>
        /// <returns>True on Success, else False</returns>
        public bool GetReport(string reportId, string reportType, out string reportFileName)
        {
            // Builds a report result request for the given id and type. It returns true when the
            // response text contains the expected API response wrapper name. For the two inventory
            // types, the file URL is taken from the parsed response. For the settlement and RMA
            // types, the whole response text is returned in reportFileName. Unknown types,
            // responses without the wrapper and exceptions return false with reportFileName empty.
            bool checkNext = false;
            reportFileName = string.Empty;
            string requestJSON = "";
            string responseObj = "";
            try
            {
                var result = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.RootObject();
                switch (reportType)
                {
                    case "INTERNATIONAL_INVENTORY_REPORT":
                    case "DAILY_INVENTORY_REPORT":
                        {
                            string opTpe = null;
                            // The inner switch only picks the operation type. Both inventory
                            // reports share the same request shape and response model.
                            switch (reportType)
                            {
                                case "INTERNATIONAL_INVENTORY_REPORT":
                                    opTpe = Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.OperationType.InternationalInventoryReport.ToString();
                                    break;
                                case "DAILY_INVENTORY_REPORT":
                                    opTpe = Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.OperationType.DailyInventoryReport.ToString();
                                    break;
                            }

                            result.OperationType = opTpe;
                            result.RequestBody = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.RequestBody();
                            result.RequestBody.RequestID = reportId;
                            result.RequestBody.PageInfo = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.PageInfo();
                            // Paging values are sent as strings: page 1 with 10 entries here. The
                            // other report types send page size 100 and index 251.
                            result.RequestBody.PageInfo.PageSize = "10";
                            result.RequestBody.PageInfo.PageIndex = "1";
                            requestJSON = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            responseObj = _mwsService.GetReportResultRequestResponse(requestJSON);
                            if (responseObj != null && responseObj.Contains("NeweggAPIResponse"))
                            {
                                Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestResponseJSON.DAILY_INVENTORY_REPORT.RootObject response = Newtonsoft.Json.JsonConvert.DeserializeObject<Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestResponseJSON.DAILY_INVENTORY_REPORT.RootObject>(responseObj);
                                // Only ReportFileURL is read here. SaveReportData retrieves the
                                // report itself later from that URL.
                                reportFileName = response.NeweggAPIResponse.ResponseBody.ReportFileURL;
                                checkNext = true;
                            }
                            else
                            {
                                checkNext = false;
                            }


                            break;
                        }
                    case "SETTLEMENT_SUMMARY_REPORT":
                        {
                            result.OperationType = Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.OperationType.SettlementSummaryReport.ToString();
                            result.RequestBody = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.RequestBody();
                            result.RequestBody.RequestID = reportId;
                            result.RequestBody.PageInfo = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.PageInfo();
                            result.RequestBody.PageInfo.PageSize = "100";
                            result.RequestBody.PageInfo.PageIndex = "251";
                            requestJSON = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            responseObj = _mwsService.GetReportResultRequestResponse(requestJSON);
                            if (responseObj != null && responseObj.Contains("NeweggAPIResponse"))
                            {
                                // The body is returned as-is, without deserialization.
                                reportFileName = responseObj;
                                checkNext = true;
                            }
                            else
                            {
                                checkNext = false;
                            }

                            break;
                        }
                    case "SETTLEMENT_TRASACTION_REPORT":
                        {
                            result.OperationType = Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.OperationType.SettlementTransactionReport.ToString();
                            result.RequestBody = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.RequestBody();
                            result.RequestBody.RequestID = reportId;
                            result.RequestBody.PageInfo = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.PageInfo();
                            result.RequestBody.PageInfo.PageSize = "100";
                            result.RequestBody.PageInfo.PageIndex = "251";
                            requestJSON = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            responseObj = _mwsService.GetReportResultRequestResponse(requestJSON);
                            if (responseObj != null && responseObj.Contains("NeweggAPIResponse"))
                            {
                                reportFileName = responseObj;
                                checkNext = true;
                            }
                            else
                            {
                                checkNext = false;
                            }

                            break;
                        }
                    case "RMA_LIST_REPORT":
                        {
                            result.OperationType = Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.OperationType.RMAListReport.ToString();
                            result.RequestBody = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.RequestBody();
                            result.RequestBody.RequestID = reportId;
                            result.RequestBody.PageInfo = new Calvino.IntegrationLibrary.NeweggMarketplace.ReportResultRequestJSON.PageInfo();
                            result.RequestBody.PageInfo.PageSize = "100";
                            result.RequestBody.PageInfo.PageIndex = "251";
                            requestJSON = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                            responseObj = _mwsService.GetReportResultRequestResponse(requestJSON);
                            if (responseObj != null && responseObj.Contains("NeweggAPIResponse"))
                            {
                                reportFileName = responseObj;
                                checkNext = true;
                            }
                            else
                            {
                                checkNext = false;
                            }

                            break;
                        }


                }
            }
            catch (Exception e)
            {
                AddError("Caught Exception: " + e.Message);
            }

            return checkNext;
        }

        #endregion

        #region SaveRetry

        /// <summary>
        /// SaveRetry is the count management for the attempt to save personalized report data.
        /// </summary>
        private void SaveRetryReset(string reportType)
        {
            // Sets the count for reportType back to 0, adding the key if it is absent. Dictionary
            // throws on a null key, and the empty catch swallows that, so a null reportType is
            // silently ignored.
            try
            {
                if (saveRetry.ContainsKey(reportType) == true)
                {
                    saveRetry[reportType] = 0;
                }
                else
                {
                    saveRetry.Add(reportType, 0);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Increment saveRetry count by report type in saveRetry dictionary.
        /// </summary>
        /// <param name="reportType">The report type to increment error count for.</param>
        private void SaveRetryIncrement(string reportType)
        {
            // A first failure adds the key with a count of 1, and each later failure adds 1. The
            // count therefore equals the number of failed saves since the last reset, or since the
            // instance was created.
            try
            {
                if (saveRetry.ContainsKey(reportType) == true)
                {
                    saveRetry[reportType] += 1;
                }
                else
                {
                    saveRetry.Add(reportType, 1);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Determine if error count for the report type has exceeded MAX_SAVE_RETRY_COUNT
        /// </summary>
        /// <param name="reportType">The name of the report type to check for.</param>
        /// <returns>True if exceeded, else false.</returns>
        private bool SaveRetryCountExceeded(string reportType)
        {
            // A type that was never counted returns false. Because of the strict greater-than, the
            // count must reach MAX_SAVE_RETRY_COUNT + 1 (6) before this returns true. A null
            // reportType throws here, unlike the two helpers above.
            if (saveRetry.ContainsKey(reportType) == true)
            {
                if (saveRetry[reportType] > MAX_SAVE_RETRY_COUNT)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
        #endregion

        private Dictionary<string, string> ParseURI(string uri)
        {
            Dictionary<string, string> strUri = new Dictionary<string, string>();
            uri = uri.Replace("ftp://", "");
            uri = uri.Replace(":", "|");
            uri = uri.Replace("@", "|");
            char charSeparators = '|';

            // Pieces after the third are not kept, so a ':' or '@' after the host ends FilePath at
            // that point. Fewer than three pieces throws IndexOutOfRangeException, which
            // SaveReportData's catch records.
            String[] strSplitArr = uri.Split(charSeparators);  

            strUri.Add("UserId", strSplitArr[0]);
            strUri.Add("Pwd", strSplitArr[1]);
            strUri.Add("FilePath", strSplitArr[2]);
            return strUri;
        }

    }


}
