/*
 * Downloads marketplace orders changed since the last successful run, passes each order to
 * AmazonOrderService, and for orders that service reports as changed, downloads and records their
 * line items. DoWork builds the time window and calls SetupTaskAndWebService first, because it
 * creates the client and service that every later fetch uses. FetchOrders and
 * PerformUnshippedStatusCheck feed pages of orders into ProcessAmazonOrders, which calls
 * FetchOrderItems per order. Every service call goes through InvokeRetriable, which sleeps and
 * repeats the call when the service reports throttling. Errors collected through AddError are
 * emailed as an HTML list when the run ends, and the saved run date decides where the next window
 * starts.
 */
using MarketplaceWebServiceOrders;
using MarketplaceWebServiceOrders.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Calvino.EnterpriseLibrary;
using Calvino.OrderLibrary;
using SyteFen.BLL;

namespace SyteFen
{
    /// <summary>
    /// Scheduled worker whose per-run state (client, service, credentials) is filled in once by
    /// SetupTaskAndWebService and then shared by all fetch methods.
    /// </summary>
    class AmazonGetOrders : BaseWorker
    {


        #region Constants

        /// <summary>
        /// Parameterless callback for InvokeRetriable; callers use lambdas that assign captured
        /// response variables, so the response is read after the call returns.
        /// </summary>
        public delegate void RetriableMethodCall();

        /// <summary>
        /// Wait used by the one-argument InvokeRetriable overload: 600000 ms is ten minutes.
        /// </summary>
        public const int DEFAULT_THROTTLED_WAIT_TIMEOUT = 600000;

        /// <summary>
        /// Wait after a throttled order-list or single-order call: 12000 ms is twelve seconds.
        /// </summary>
        private const int LIST_ORDERS_DEFAULT_THROTTLE_LIMIT = 12000;
        /// <summary>
        /// Wait after a throttled order-items call: 600000 ms is ten minutes.
        /// </summary>
        private const int LIST_ORDER_ITEMS_DEFAULT_THROTTLE_LIMIT = 600000; // 60 * 1000 * 10;

        /// <summary>
        /// Keys looked up in TaskParams by SetupTaskAndWebService.
        /// </summary>
        private const string PARAM_AWS_ACCESS_KEY_ID = "AccessKeyId";
        private const string PARAM_AWS_MARKETPLACE_ID = "MarketplaceId";
        private const string PARAM_AWS_MERCHANT_ID = "MerchantId";
        private const string PARAM_AWS_SECRET_ACCESS_KEY = "SecretAccessKey";
        private const string PARAM_AWS_SERVICE_URL = "ServiceUrl";
        private const string PARAM_SALESCHANNEL_ID = "SalesChannelId";
        private const string PARAM_SALESCHANNEL_ID_FBA = "SalesChannelIdFBA";

        private const int MAX_SAVE_RETRY_COUNT = 5;

        #endregion

        #region Class Internal

        private bool _webServiceSetup = false;
        /// <summary>
        /// Initial values here are replaced from TaskParams during setup, before any request is
        /// built.
        /// </summary>
        private string accessKeyId = "YOUR_ACCESS_KEY_ID";
        private string secretAccessKey = "YOUR_SECRET_ACCESS_KEY";
        private string merchantId = "YOUR_MERCHANT_ID";
        private string marketplaceId = "ATVPDKIKX0DER";
        private string applicationName = "SyteFen";
        private string applicationVersion = "1.0";
        private string amazonServicesUrl = "https://mws.amazonservices.com";
        /// <summary>
        /// Read from task parameters during setup; Convert.ToInt32 turns a null value into 0.
        /// </summary>
        private int salesChannelIdFba;
        private int salesChannelId;

        private MarketplaceWebServiceOrdersConfig config;
        private MarketplaceWebServiceOrders.MarketplaceWebServiceOrders client;
        private AmazonOrderService _AmazonOrderService;

        #endregion

        public AmazonGetOrders()
        {
        }

        public override void DoWork()
        {

            DateTime startTime;
            // With no saved run date, the first run looks back twelve hours.
            if (TaskLastRunFileDate == null)
            {
                startTime = DateTime.Now.Add(new TimeSpan(0, -12, 0, 0));
            }
            else
            {
                startTime = TaskLastRunFileDate.Value;
            }

            // The window stops five minutes before now; the next run starts from this end time.
            DateTime endTime = DateTime.Now.Add(new TimeSpan(0, -5, 0)); // Must be 2 minutes prior to query time

            try
            {
                SetupTaskAndWebService();
                FetchOrders(startTime, endTime);

                // Runs the daily recheck only when the window crosses midnight, judged by the
                // formatted AM/PM designators. Example: start 11:55 PM, end 12:10 AM gives PM and
                // AM, so the check runs; start 10:00 AM, end 10:15 AM does not.
                if (startTime.ToString("tt") == "PM" && endTime.ToString("tt") == "AM")
                {
                    // Do unsihipped and processing check here once a day
                    PerformUnshippedStatusCheck();
                }
            }
            catch (Exception ex)
            {
                // FetchOrders and PerformUnshippedStatusCheck catch their own exceptions, so this
                // handler only sees failures thrown elsewhere in the try block.
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                // Errors from every step, including those that did not fail the task, are joined
                // into one HTML list and emailed.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (var error in TaskErrors)
                    {
                        sb.Append("<li>" + error + "</li>");
                    }
                    sb.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, "AmazonGetOrders", sb.ToString());
                    Email.SendEmail("order-alerts@mail.example", null, General.ProcessorEmailAddress, "Amazon Get Orders Error", sb.ToString());

                    // A run that finished but logged errors is downgraded so the status shows they
                    // happened.
                    if (TaskStatus == TaskStatusEnum.Completed)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Completed)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // On failure or cancel the saved date stays at startTime, so the next run queries
                // the same window again; otherwise it advances. Example: window 1:00–1:55
                // succeeds, so the next run starts at 1:55.
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = startTime;
                    TaskLastRunDate = startTime;
                }
                else
                {
                    TaskLastRunFileDate = endTime;
                    TaskLastRunDate = endTime;
                }
            }
        }

        private void PerformUnshippedStatusCheck()
        {
            try
            {
                ReportStatus(0, "Performing status checks on all Unshipped and Pending orders");

                List<VaultDbModel.AmazonOrderNew> amazonOrders = new List<VaultDbModel.AmazonOrderNew>();
                using (var aRepo = new VaultDataLayer.Repositories.AmazonOrderRepository())
                {
                    // All matching orders are loaded into a list before the repository is
                    // disposed; the service calls below run afterwards, one per order.
                    amazonOrders = aRepo.All.Where(a => a.OrderStatus == "Unshipped" || a.OrderStatus == "Pending").ToList();
                }

                foreach (var aO in amazonOrders)
                {
                    GetOrderRequest request = new GetOrderRequest();

                    request.AmazonOrderId = new List<string>();
                    request.AmazonOrderId.Add(aO.AmazonOrderId);
                    request.SellerId = merchantId;

                    GetOrderResponse response = null;

                    // One GetOrder call per stored order, retried after twelve seconds whenever it
                    // is throttled.
                    InvokeRetriable(LIST_ORDERS_DEFAULT_THROTTLE_LIMIT, () =>
                    {
                        response = client.GetOrder(request);
                    });

                    // An exception for any order reaches the catch blocks below and ends the loop,
                    // so later orders are not checked this run.
                    ProcessAmazonOrders(response.GetOrderResult.Orders);

                    
                }
            }
            catch (MarketplaceWebServiceOrdersException ex)
            {
                AddError("An AmazonMarketplaceWebServiceException error occurred Fetching Orders for Unshipped Check: " + ex.ErrorCode + " - " + ex.Message);
            }
            catch (Exception ex)
            {
                AddError("An error occurred Fetching Orders for Unshipped Check: " + ex.Message);
            }
        }
        private void FetchOrders(DateTime startTime, DateTime endTime)
        {
            // Fetch Orders
            try
            {
                ReportStatus(0, "Fetching Amazon Orders between " + startTime.ToString() + " - " + endTime.ToString());

                ListOrdersRequest request = new ListOrdersRequest();
                // Orders are selected by last-update time, so any change inside the window brings
                // the order back, not only new orders.
                request.LastUpdatedAfter = startTime;
                request.LastUpdatedBefore = endTime;
                request.SellerId = merchantId;
                request.MarketplaceId = new List<string>();
                request.MarketplaceId.Add(marketplaceId);

                ListOrdersResponse response = null;

                // The whole lambda is retried on throttling, but processing happens only after
                // ListOrders returns, so a throttled call has processed nothing yet.
                InvokeRetriable(LIST_ORDERS_DEFAULT_THROTTLE_LIMIT, () =>
                {
                    response = client.ListOrders(request);
                    XmlSerializer x = new XmlSerializer(response.GetType());
                    using (StringWriter sw = new StringWriter())
                    {
                        x.Serialize(sw, response);
                        string xml = sw.ToString();
                    }

                    if (response.ListOrdersResult.Orders.Any())
                        ProcessAmazonOrders(response.ListOrdersResult.Orders);
                });

                // The first response carries a continuation token; each later page is requested
                // with it until the service returns an empty token.
                string nextToken = response.ListOrdersResult.NextToken;

                while (!String.IsNullOrEmpty(nextToken))
                {
                    ListOrdersByNextTokenRequest nextRequest = new ListOrdersByNextTokenRequest();
                    nextRequest.NextToken = nextToken;
                    nextRequest.SellerId = merchantId;

                    ListOrdersByNextTokenResponse nextResponse = null;

                    InvokeRetriable(LIST_ORDERS_DEFAULT_THROTTLE_LIMIT, () =>
                    {
                        nextResponse = client.ListOrdersByNextToken(nextRequest);
                        ProcessAmazonOrders(nextResponse.ListOrdersByNextTokenResult.Orders);
                    });

                    nextToken = nextResponse.ListOrdersByNextTokenResult.NextToken;
                }
            }
            catch (MarketplaceWebServiceOrdersException ex)
            {
                AddError("An AmazonMarketplaceWebServiceException error occurred Fetching Orders: " + ex.ErrorCode + " - " + ex.Message);
                // Setting Failed makes DoWork keep startTime, so the whole window is fetched again
                // next run.
                TaskStatus = TaskStatusEnum.Failed;
            }
            catch (Exception ex)
            {
                AddError("An Amazon error occurred Fetching Orders: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
        }

        private void FetchSpecificOrders()
        {
            try
            {
                ReportStatus(0, "Fetching individual order status updates");

                // Requests one fixed order id and processes the result the same way as the list
                // fetches.
                GetOrderRequest request = new GetOrderRequest();
                request.SellerId = merchantId;
                request.AmazonOrderId = new System.Collections.Generic.List<string>();
                request.AmazonOrderId.Add("112-4680107-7937808");

                GetOrderResponse response = null;

                response = client.GetOrder(request);

                var x = new XmlSerializer(response.GetType());
                using (var sw = new StringWriter())
                {
                    x.Serialize(sw, response);
                    string xml = sw.ToString();
                }

                ProcessAmazonOrders(response.GetOrderResult.Orders);
            }
            catch (Exception ex)
            {
                AddError("Error fetching specific orders: " + ex.Message);
            }
            
        }

        /// <summary>
        /// Processes one page of orders; each order has its own try block, so one failure is logged
        /// and the rest of the page still runs.
        /// </summary>
        private void ProcessAmazonOrders(List<Order> orderList)
        {
            ReportStatus(0, "Processing " + orderList.Count + " total Amazon orders.");

            int loopCount = 0;

            foreach (var orderP in orderList)
            {
                List<string> errors = new List<string>();

                loopCount++;
                // Progress is reported on every fifth order: 5, 10, 15 and so on.
                if (loopCount % 5 == 0)
                    ReportStatus(0, loopCount.ToString() + " Amazon Orders processed");

                try
                {
                    // Service errors come back through the ref list rather than as exceptions; a
                    // non-empty returned string marks the order as changed and triggers the item
                    // fetch.
                    string tmpFriendlyOrder = _AmazonOrderService.ProcessAmazonOrderChanges(orderP, ref errors);
                    if (errors.Any())
                    {
                        AddError("Error Processing Amazon Order Id " + orderP.AmazonOrderId + ".  Errors: " + String.Join("<br />", errors.ToArray()));
                        errors = null;
                    }

                    if (!String.IsNullOrEmpty(tmpFriendlyOrder))
                    {
                        // Items are fetched only for orders the service marked as changed;
                        // FetchOrderItems always assigns a fresh list to errors.
                        FetchOrderItems(orderP.AmazonOrderId, out errors);
                        if (errors.Any())
                            AddError("Error Processing Items for Amazon Order Id " + orderP.AmazonOrderId + ".  Errors: " + String.Join("<br />", errors.ToArray()));
                    }
                }
                catch (Exception ex)
                {
                    AddError ("An error occured while processing Amazon Order Id " + orderP.AmazonOrderId + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Fetches all item pages for one order and passes each item to the service; service errors
        /// are returned through errors, while exceptions are logged with AddError.
        /// </summary>
        private void FetchOrderItems(string amazonOrderId, out List<string> errors)
        {
            errors = new List<string>();
            List<string> errorsLocal = new List<string>();
            // Holds the value returned for the most recent item; each item overwrites it.
            int? amazonLineId = null;
            try
            {
                ListOrderItemsRequest request = new ListOrderItemsRequest();
                request.SellerId = merchantId;
                request.AmazonOrderId = amazonOrderId;

                ListOrderItemsResponse response = null;

                // A throttled item call waits ten minutes before retrying, which can stall the
                // whole run.
                InvokeRetriable(LIST_ORDER_ITEMS_DEFAULT_THROTTLE_LIMIT, () =>
                {
                    response = client.ListOrderItems(request);
                    var x = new XmlSerializer(response.GetType());
                    using (var sw = new StringWriter())
                    {
                        x.Serialize(sw, response);
                        string xml = sw.ToString();
                    }

                    foreach (var item in response.ListOrderItemsResult.OrderItems)
                    {
                        amazonLineId = _AmazonOrderService.ProcessAmazonOrderItemChanges(amazonOrderId, item, ref errorsLocal);
                    }
                });

                // Item pages follow the same token loop as order pages, stopping when the token is
                // empty.
                string nextToken = response.ListOrderItemsResult.NextToken;

                while (!String.IsNullOrEmpty(nextToken))
                {
                    ListOrderItemsByNextTokenRequest nextRequest = new ListOrderItemsByNextTokenRequest();
                    nextRequest.NextToken = nextToken;
                    nextRequest.SellerId = merchantId;

                    ListOrderItemsByNextTokenResponse nextResponse = null;

                    InvokeRetriable(LIST_ORDER_ITEMS_DEFAULT_THROTTLE_LIMIT, () =>
                    {
                        nextResponse = client.ListOrderItemsByNextToken(nextRequest);
                        foreach (var item in nextResponse.ListOrderItemsByNextTokenResult.OrderItems)
                        {
                            amazonLineId = _AmazonOrderService.ProcessAmazonOrderItemChanges(amazonOrderId, item, ref errorsLocal);
                        }
                    });

                    nextToken = nextResponse.ListOrderItemsByNextTokenResult.NextToken;
                }
            }
            catch (MarketplaceWebServiceOrdersException ex)
            {
                AddError("AmazonMarketplaceWebService Error Fetching Order Items for Amazon Order Id " + amazonOrderId + ": " + ex.Message);
            }
            catch (Exception ex)
            {
                AddError("Error Fetching Order Items for Amazon Order Id " + amazonOrderId + ": " + ex.Message);
            }
            finally
            {
                // The out list is replaced only when service errors were collected; otherwise the
                // caller gets the empty list assigned at entry.
                if (errorsLocal.Any())
                {
                    errors = errorsLocal;
                }
            }
            
        }

        private void SetupTaskAndWebService()
        {
            try
            {
                // The flag makes setup run once per instance; it is set last, so a failure
                // part-way leaves it false and the next call tries again.
                if (!_webServiceSetup)
                {
                    secretAccessKey = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_SECRET_ACCESS_KEY)).Value;
                    accessKeyId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_ACCESS_KEY_ID)).Value;
                    amazonServicesUrl = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_SERVICE_URL)).Value;
                    marketplaceId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_MARKETPLACE_ID)).Value;
                    merchantId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_AWS_MERCHANT_ID)).Value;
                    salesChannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALESCHANNEL_ID)).Value);
                    salesChannelIdFba = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALESCHANNEL_ID_FBA)).Value);

                    config = new MarketplaceWebServiceOrdersConfig();
                    config.ServiceURL = amazonServicesUrl;

                    // The client and the service created here are the shared objects that all
                    // fetch and process methods depend on.
                    client = new MarketplaceWebServiceOrders.MarketplaceWebServiceOrdersClient(accessKeyId, secretAccessKey, applicationName, applicationVersion, config);
                    _AmazonOrderService = new AmazonOrderService(General.ProcessorUserId);

                    _webServiceSetup = true;
                }
            }
            catch (Exception ex)
            {
                // The error is only recorded; DoWork still goes on to FetchOrders.
                AddError("An error occured while setting up the web service.<br />Error: " + ex.Message);
            }
        }

        #region Static Methods

        public static void InvokeRetriable(RetriableMethodCall method)
        {
            InvokeRetriable(DEFAULT_THROTTLED_WAIT_TIMEOUT, method);
        }

        /// <summary>
        /// Calls method, and when the service reports RequestThrottled, sleeps throttledWaitTime
        /// milliseconds and calls it again. There is no retry count; it repeats as long as
        /// throttling is reported.
        /// </summary>
        public static void InvokeRetriable(int throttledWaitTime, RetriableMethodCall method)
        {
            bool retry = false;
            do
            {
                retry = false;
                try
                {
                    method();
                }
                catch (MarketplaceWebServiceOrdersException mwsex)
                {
                    // If throttled, the retry
                    if (mwsex.ErrorCode == "RequestThrottled")
                    {
                        retry = true;
                        Thread.Sleep(throttledWaitTime);
                    }
                    else
                    {
                        // Other service errors are rethrown with their original stack trace to the
                        // caller's catch blocks.
                        throw;
                    }
                }
            } while (retry);
        }
        #endregion
    }
}
