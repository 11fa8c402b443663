/*
 * Pulls order status changes from the ChannelAdvisor order service for the window from the last
 * run until two minutes ago. Each changed order is passed, together with a table of earnings
 * multipliers, to ChannelAdvisorOrderService for processing. DoWork loads the credentials and
 * multipliers, calls the fetch after a time-of-day check, then emails the collected errors and
 * sets both last-run dates. Those dates become the next run's start time, so on success the
 * windows follow on from one another, and after a failure or cancellation the same window is
 * repeated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using SyteFen.BLL;
using Calvino.IntegrationLibrary.ChannelAdvisor;
using Calvino.IntegrationLibrary.ChannelAdvisorApi.AuthAndRepService;
using Calvino.IntegrationLibrary.ChannelAdvisorApi.OrderService;
using ResultStatus = Calvino.IntegrationLibrary.ChannelAdvisorApi.OrderService.ResultStatus;
using Calvino.EnterpriseLibrary;
using VaultDataLayer;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.OrderLibrary;

namespace SyteFen
{
    class ChannelAdvisorGetOrders : BaseWorker
    {
        private string developerKey;
        private string developerPassword;
        private string accountId;
        /// <summary>
        /// Maps upper-case channel keys to the multipliers that are passed along with every order;
        /// rebuilt on each PopulateProperties call.
        /// </summary>
        private Dictionary<string, double> earningsMultipliers;
        private double ebayPayPalMarkup;

        public ChannelAdvisorGetOrders()
        {
        }

        public override void DoWork()
        {
            DateTime StartTime;
            // With no previous run recorded, the window starts at a fixed time; otherwise it picks
            // up where the last run's window ended.
            if (TaskLastRunDate == null)
                StartTime = new DateTime(2015, 1, 20, 13, 0, 0);            
            else
                StartTime = TaskLastRunDate.Value;

            // The window closes two minutes before now; e.g. a run at 10:00 covers changes up to
            // 09:58, and the next successful run starts from 09:58.
            DateTime EndTime = DateTime.Now.Add(new TimeSpan(0, -2, 0));
                        
            try
            {
                PopulateProperties();

                // The developer key and password must both be present; without them nothing is
                // fetched and the run is recorded with an error.
                if (!(string.IsNullOrEmpty(developerKey)) && !(string.IsNullOrEmpty(developerPassword)))
                {
                    // IsTimeToRun returns true in every case, so this check only adds a possible
                    // pause before fetching.
                    if (IsTimeToRun())
                    {
                        FetchOrders(StartTime, EndTime);
                    }
                }
                else
                {
                    AddError("Missing properties required to Fetch Orders");
                }
            }
            catch (Exception exp)
            {
                AddError("An error occurred while DoWork.<br />Error: " + exp.Message);
            }
            finally
            {

                if (TaskErrors.Any())
                {
                    StringBuilder errors = new StringBuilder();
                    errors.Append("Errors while perofrming ChannelAdvisor GetOrders between " + StartTime.ToString() + " and " + EndTime.ToString() + "<br />");
                    errors.Append("<ul>");
                    foreach (var error in TaskErrors)
                        errors.Append("<li>" + error + "</li>");
                    errors.Append("</ul>");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, "ChannelAdvisorGetOrders", errors.ToString());

                    // Only a Completed status is downgraded when errors exist; Failed and
                    // Cancelled are kept as they are.
                    if (TaskStatus == TaskStatusEnum.Completed)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Completed)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // After a failure or cancellation, both dates are reset to StartTime so the next
                // run covers the same window again; otherwise they move to EndTime.
                if ((TaskStatus == TaskStatusEnum.Failed) || (TaskStatus == TaskStatusEnum.Cancelled))
                {
                    TaskLastRunFileDate = StartTime;
                    TaskLastRunDate = StartTime;
                }
                else
                {
                    TaskLastRunFileDate = EndTime;
                    TaskLastRunDate = EndTime;
                }
            }
        }

        /// <summary>
        /// Pauses through SleepThread when the time of day falls strictly between RestartBegin and
        /// RestartEnd, then lets the run go ahead. Any exception from the pause is ignored, and
        /// RetVal is never changed from true.
        /// </summary>
        private bool IsTimeToRun()
        {
            bool RetVal = true;
            DateTime Now = DateTime.Now;
            TimeSpan RestartBegin = new TimeSpan(8, 24, 0);
            TimeSpan RestartEnd = new TimeSpan(08, 42, 0);

            try
            {
                if (Now.TimeOfDay > RestartBegin)
                {
                    if (Now.TimeOfDay < RestartEnd)
                    {
                        SleepThread(15);
                    }
                }
            }
            catch (Exception ex)
            { }
            return RetVal;
        }

        /// <summary>
        /// Reads the credentials and multipliers from TaskParams. A conversion failure marks the
        /// task Failed and is rethrown, so DoWork's catch records it and the fetch is skipped.
        /// </summary>
        private void PopulateProperties()
        {
            try
            {
                developerKey = StringUtil.GetDictionaryValueByKey(TaskParams, "DeveloperKey");
                developerPassword = StringUtil.GetDictionaryValueByKey(TaskParams, "Password");
                accountId = StringUtil.GetDictionaryValueByKey(TaskParams, "AccountId");

                // A new dictionary on each call keeps Add from throwing on duplicate keys when the
                // worker runs again.
                earningsMultipliers = new Dictionary<string, double>();

                double value = 0.85;
                string envalue = StringUtil.GetDictionaryValueByKey(TaskParams, "WalmartEstimatedEarningsMultiplier");
                // A missing or empty parameter keeps the 0.85 default; otherwise the text is
                // parsed with the current culture, e.g. "0.9" gives 0.9, and non-numeric text
                // throws FormatException.
                if (!string.IsNullOrEmpty(envalue))
                    value = Convert.ToDouble(envalue);
                earningsMultipliers.Add("WALMART", value);

                //EbayEstimatedEarningsMultiplier
                value = 0.85;
                envalue = StringUtil.GetDictionaryValueByKey(TaskParams, "EbayEstimatedEarningsMultiplier");
                if (!string.IsNullOrEmpty(envalue))
                    value = Convert.ToDouble(envalue);
                earningsMultipliers.Add("EBAY", value);

                //EbayPayPalMarkup                
                ebayPayPalMarkup = Convert.ToDouble(StringUtil.GetDictionaryValueByKey(TaskParams, "EbayPayPalMarkup"));
                // The markup has no default and is stored in the same dictionary as the
                // multipliers, so the processing call receives it along with them.
                earningsMultipliers.Add("PAYPAL", ebayPayPalMarkup);

                //Target EstimatedEarningsMultiplier
                earningsMultipliers.Add("TARGET", 0.85);
            }
            catch (Exception exp)
            {
                TaskStatus = TaskStatusEnum.Failed;
                throw;
            }
        }

        /// <summary>
        /// Runs the same paged fetch-and-process loop as FetchOrders, but selects orders by a fixed
        /// ID list instead of a time window. Here a processing exception is not caught per order,
        /// so it ends the whole fetch through the outer catch, and the task status is not set to
        /// Failed.
        /// </summary>
        private void FetchSpecificOrder()
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                ChannelAdvisorConfig ChannelAdvisorConfig = new ChannelAdvisorConfig();
                OrderService orderService = new OrderService();
                orderService.APICredentialsValue = new APICredentials
                {
                    DeveloperKey = developerKey,
                    Password = developerPassword
                };

                OrderCriteria orderCriteria = new OrderCriteria();
                orderCriteria.OrderIDList = new int[] { 1105389 };
                orderCriteria.DetailLevel = "Complete";
                orderCriteria.PageNumberFilter = 1;

                var _orderService = new ChannelAdvisorOrderService(SyteFen.BLL.General.ProcessorUserId);
                while (true)
                {
                    var result = orderService.GetOrderList(accountId, orderCriteria);
                    if (result.Status == ResultStatus.Failure)
                        throw new Exception(result.Message);

                    ReportStatus(0, "Processing " + result.ResultData.Count().ToString() + " Order Updates on page " + orderCriteria.PageNumberFilter.ToString());
                    if (result.ResultData.Length == 0)
                        break; //end of records

                    int processedRecCnt = 0;
                    foreach (var ordera in result.ResultData)
                    {
                        List<string> itemDetails = new List<string>();
                        SerializationUtil.XmlSerialize(ordera);

                        StringWriter x = new StringWriter();
                        XmlSerializer torder = new XmlSerializer(typeof(OrderResponseItem));
                        torder.Serialize(x, ordera);
                        x.ToString();

                        processedRecCnt++;
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + processedRecCnt.ToString() + " records were processed out of " + result.ResultData.Count().ToString() + " Order Updates on page " + orderCriteria.PageNumberFilter.ToString());
                            TaskStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        if ((processedRecCnt % 5) == 0)
                            ReportStatus(0, processedRecCnt.ToString() + " Orders processed");

                        var order = (OrderResponseDetailComplete)ordera;
                        if (string.IsNullOrEmpty(_orderService.ProcessChannelAdvisorOrderChanges(order, earningsMultipliers, itemDetails)))
                            AddError("An error occured while processing ChannelAdvisor Order No " + order.OrderID);

                        if (itemDetails.Any())
                        {
                            StringBuilder ErrorDetails = new StringBuilder();
                            foreach (string details in itemDetails)
                                ErrorDetails.AppendLine(details);
                            AddError(ErrorDetails.ToString());
                        }
                    }

                    orderCriteria.PageNumberFilter = orderCriteria.PageNumberFilter + 1;
                }
            }
            catch (Exception exp)
            {
                AddError("An error occurred while Feching Orders.<br />Error: " + exp.Message);
            }
        }

        /// <summary>
        /// Requests, page by page, the orders whose status changed between startTime and endTime,
        /// processes each one and records problems per order. A service failure, or any exception
        /// outside the per-order handler, marks the task Failed, which makes DoWork reset the
        /// last-run dates so the window is retried.
        /// </summary>
        private void FetchOrders(DateTime startTime, DateTime endTime)
        {
            try
            {
                ReportStatus(0, "Fetching ChannelAdvisor Orders between " + startTime.ToString() + " - " + endTime.ToString());
                // Enables TLS 1.0, 1.1 and 1.2 for outgoing ServicePointManager connections before
                // the service call; the setting applies to the whole process.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                ChannelAdvisorConfig ChannelAdvisorConfig = new ChannelAdvisorConfig();
                OrderService orderService = new OrderService();
                orderService.APICredentialsValue = new APICredentials
                {
                    DeveloperKey = developerKey,
                    Password = developerPassword
                };

                OrderCriteria orderCriteria = new OrderCriteria();
                // The filter times are sent in UTC, so the local window bounds are converted
                // first.
                orderCriteria.StatusUpdateFilterBeginTimeGMT = startTime.ToUniversalTime();
                orderCriteria.StatusUpdateFilterEndTimeGMT = endTime.ToUniversalTime();
                // Complete detail is requested because each result is cast to
                // OrderResponseDetailComplete below; a result of any other type would throw
                // InvalidCastException and end the fetch as Failed.
                orderCriteria.DetailLevel = "Complete";
                orderCriteria.PageNumberFilter = 1;

                var _orderService = new ChannelAdvisorOrderService(SyteFen.BLL.General.ProcessorUserId);
                // Pages start at 1 and advance by one after each non-empty page until the service
                // returns an empty page; e.g. two pages with orders lead to a third request that
                // returns none and ends the loop.
                while (true)
                {
                    var result = orderService.GetOrderList(accountId, orderCriteria);
                    // A Failure status is turned into an exception so that the outer catch records
                    // the service message and fails the task.
                    if (result.Status == ResultStatus.Failure)
                        throw new Exception(result.Message);

                    ReportStatus(0, "Processing " + result.ResultData.Count().ToString() + " Order Updates on page " + orderCriteria.PageNumberFilter.ToString());
                    if (result.ResultData.Length == 0)
                        break; //end of records

                    int processedRecCnt = 0;
                    foreach (var ordera in result.ResultData)
                    {
                        List<string> itemDetails = new List<string>();
                        SerializationUtil.XmlSerialize(ordera);

                        processedRecCnt++;
                        // Cancellation is checked before each order is processed; it ends this
                        // page's loop and, through the status check after it, the paging loop as
                        // well.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + processedRecCnt.ToString() + " records were processed out of " + result.ResultData.Count().ToString() + " Order Updates on page " + orderCriteria.PageNumberFilter.ToString());
                            TaskStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        if ((processedRecCnt % 5) == 0)
                            ReportStatus(0, processedRecCnt.ToString() + " Orders processed");

                        var order = (OrderResponseDetailComplete)ordera;

                        StringWriter x = new StringWriter();
                        XmlSerializer torder = new XmlSerializer(typeof(OrderResponseDetailComplete));
                        torder.Serialize(x, order);
                        x.ToString();

                        string _retVal = null;
                        // A thrown exception is recorded with its message, and because _retVal
                        // then stays null, the generic error below is added too.
                        try
                        {
                            _retVal = _orderService.ProcessChannelAdvisorOrderChanges(order, earningsMultipliers, itemDetails);
                        }
                        catch (Exception ex)
                        {
                            AddError("ERROR processing channel advisor order " + order.OrderID + ": " + ex.Message);
                        }

                        // A null or empty result from the processing call counts as a failure for
                        // this order.
                        if (string.IsNullOrEmpty(_retVal))
                            AddError("An error occured while processing ChannelAdvisor Order No " + order.OrderID);

                        // Item-level messages collected by the processing call are joined with
                        // line breaks into one error entry.
                        if (itemDetails.Any())
                        {
                            StringBuilder ErrorDetails = new StringBuilder();
                            foreach (string details in itemDetails)
                                ErrorDetails.AppendLine(details);
                            AddError(ErrorDetails.ToString());
                        }
                    }

                    if (TaskStatus == TaskStatusEnum.Cancelled)
                        break;

                    orderCriteria.PageNumberFilter = orderCriteria.PageNumberFilter + 1;
                }
            }
            catch (Exception exp)
            {
                // Setting Failed here makes DoWork reset both last-run dates to the window start.
                AddError("An error occurred while Feching Orders.<br />Error: " + exp.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
        }
    }
}
