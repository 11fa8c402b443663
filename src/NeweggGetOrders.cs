/*
 * Downloads new marketplace orders through a web service client, stores each one with its order
 * lines through the order repository, and then tells the service which orders were stored so they
 * are marked as downloaded. DoWork is the entry point: it works out a time window, calls
 * SetupTaskAndWebService to read task parameters and build the client, then calls FetchOrders,
 * which requests orders not yet downloaded and passes the response to ProcessNewEggOrders. That
 * method saves new orders, collects their numbers, and always hands the list to
 * ConfirmNeweggOrderAsDownloaded; the service's reply is applied by
 * ProcessNeweggOrderConfirmations. Failures are mostly emailed and recorded in TaskStatus, which
 * DoWork reads at the end to decide how far to move the last-run dates. Service calls go through
 * InvokeRetriable, which waits and repeats the call on throttling responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using VaultDbModel;
using Email = Calvino.EnterpriseLibrary.Email;
using VaultDataLayer.Models;
using System.Xml.XPath;
using Calvino.IntegrationLibrary.NeweggMarketplace;
using System.Net.Security;
using System.Net;
using System.Xml.Serialization;
using VaultDataLayer.Repositories;
using OrderRepository = VaultDataLayer.Models.OrderRepository;

namespace SyteFen
{
    /// <summary>
    /// Worker built on BaseWorker; TaskParams, TaskStatus, TaskErrors, ReportStatus, AddError and
    /// the last-run dates are inherited, while the parameters, client and lock flag below are
    /// per-instance state shared by the private methods.
    /// </summary>
    class NeweggGetOrders : BLL.BaseWorker
    {
        /// <summary>
        /// Set once SetupTaskAndWebService has read the parameters and built the client, so later
        /// calls on the same instance skip that work and reuse the first client.
        /// </summary>
        private bool _webServiceSetup = false;
        /// <summary>
        /// Client for the order query, built with the formatted service URL and the PUT method; the
        /// confirmation step builds its own client instead.
        /// </summary>
        private NeweggMarketplaceWebServiceClient _mwsService;

        /// <summary>
        /// Task parameter values, filled by SetupTaskAndWebService from the TaskParams entries
        /// whose keys are the PARAM_ constants beside them.
        /// </summary>
        private string apiAuthorizationId { get; set; }
        private const string PARAM_API_AUTHORIZATION_ID = "ApiAuthorizationId";
        private string secretKey { get; set; }
        private const string PARAM_SECRET_KEY = "SecretKey";
        private string sellerId { get; set; }
        private const string PARAM_SELLER_ID = "SellerId";
        private string serviceUrl { get; set; }
        private const string PARAM_SERVICE_URL = "ServiceUrl";
        private string confirmationServiceUrl { get; set; }
        private const string PARAM_CONFIRMATION_SERVICE_URL = "ConfirmationServiceUrl";
        /// <summary>
        /// Stored on every new order, passed to the commission lookup, matched against the sales
        /// channels to decide locking, and compared with 5 to pick the fallback earnings rate.
        /// </summary>
        private int salesChannelId { get; set; }
        private const string PARAM_SALESCHANNEL_ID = "SalesChannelId";
        /// <summary>
        /// Reset to false at the start of each ProcessNewEggOrders call and set true only when a
        /// sales channel with salesChannelId exists; copied onto each newly created order.
        /// </summary>
        private bool lockForAutomatedOrderProcessing { get; set; }
        /// <summary>
        /// Fallback multiplier applied to a line's price plus shipping when no commission rate is
        /// found and the channel is not 5; e.g. 0.85 on 67.00 gives 56.95.
        /// </summary>
        private decimal estimatedEarningsMultiplier { get; set; }
        private const string PARAM_ESTIMATED_EARNINGS_MULTIPLIER = "EstimatedEarningsMultiplier";

        public NeweggGetOrders() : base()
        {
        }

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            DateTime fileDate;

            // With no recorded last run the window starts twelve hours back; otherwise it starts
            // where the previous successful window ended, or at the same start again after a
            // failed run.
            if (!TaskLastRunFileDate.HasValue)
                fileDate = DateTime.Now.Add(new TimeSpan(-12, 0, 0)); //get orders placed last 12 hours
            else
                fileDate = TaskLastRunFileDate.Value; //get orders placed since last processed order

            // Despite its name, this holds local time from DateTime.Now. It is captured once so
            // the same value bounds this window and becomes the next start date in the finally
            // block.
            DateTime utcEndTime = DateTime.Now.Add(new TimeSpan(0, -5, 0)); //don't include any orders placed in last 5 minutes. There could be some old orders stuck in system that are showing up as new???? 

            try
            {
                // Setup failures are rethrown, so they land in the catch below and mark the task
                // Failed before any fetch is attempted.
                SetupTaskAndWebService();

                //get orders updated after file date and before 5 minutes ago (haven't figured out why but Newegg can still have old orders flagged as new???)
                //convert to (PST) time zone so we're filtering orders by Newegg's time zone
                var timeZone = TimeZoneInfo.FindSystemTimeZoneById(System.Configuration.ConfigurationManager.AppSettings["PacificTimeZoneId"]);
                // The zone id comes from the PacificTimeZoneId app setting, and an unknown id
                // makes FindSystemTimeZoneById throw, which also fails the task. ConvertTime
                // treats Local and Unspecified inputs as local time and Utc inputs as UTC, so the
                // Kind carried by fileDate decides the shift.
                var pstStartTime = TimeZoneInfo.ConvertTime(fileDate, timeZone);
                var pstEndTime = TimeZoneInfo.ConvertTime(utcEndTime, timeZone);

                // FetchOrders catches its own errors and sets Failed itself, so only setup and
                // time zone errors reach the catch below.
                FetchOrders(pstStartTime, pstEndTime);
            }
            catch (Exception ex)
            {
                // Failed overrides any status set earlier, and it also stops the last-run dates
                // from advancing in the finally block.
                TaskStatus = BLL.TaskStatusEnum.Failed;
            }
            finally
            {
                // In this file AddError is called only on setup and fetch failures, so per-order
                // problems, which are emailed one by one, do not appear in this summary.
                if (TaskErrors.Any())
                {
                    // Builds a single HTML body with one list item per error; the same body goes
                    // to the error-email helper and to the processor address.
                    var sbErrors = new StringBuilder();
                    sbErrors.Append("Errors while performing " + TaskName + "<br />");
                    sbErrors.Append("<ul>");
                    foreach (var err in TaskErrors)
                    {
                        sbErrors.Append("<li>" + err + "</li>");
                    }
                    sbErrors.Append("</ul>");

                    //Send Error Email
                    Email.SendErrorEmail(BLL.General.ProcessorName, "NeweggGetOrders", sbErrors.ToString());
                    Email.SendEmail("processor-alerts@mail.example", null, BLL.General.ProcessorEmailAddress, TaskName + " Error", sbErrors.ToString()); // Send Email to BLL.General.ProcessorEmailAddress

                    // Only an untouched Unkown status is replaced, so a Failed or
                    // CompletedWithErrors status set during the run is kept.
                    if (TaskStatus == BLL.TaskStatusEnum.Unkown)
                        TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == BLL.TaskStatusEnum.Unkown)
                    TaskStatus = BLL.TaskStatusEnum.Completed;

                //Don't update last run date on error
                if (TaskStatus == BLL.TaskStatusEnum.Failed || TaskStatus == BLL.TaskStatusEnum.Cancelled)
                {
                    // After a failure the window start is kept, so the next run asks for the same
                    // period again.
                    TaskLastRunFileDate = fileDate;
                    TaskLastRunDate = fileDate;
                }
                else
                {
                    // On success or partial success the next run starts where this window ended,
                    // five minutes before this run began.
                    TaskLastRunFileDate = utcEndTime;
                    TaskLastRunDate = utcEndTime;
                }
            }
        }

        /// <summary>
        /// Builds one order with one line from fixed values, computes its estimated earnings with
        /// the same three-way rule used in ProcessNewEggOrders, and saves it through the order
        /// repository.
        /// </summary>
        private void ManualOrderCreation()
        {
            VaultDbModel.NeweggOrder objNewegg = new VaultDbModel.NeweggOrder();
            objNewegg.ObjectState = ObjectState.Added;
            objNewegg.CreateDate = System.DateTime.Now;
            objNewegg.ModifyDate = System.DateTime.Now;

            // ObjectState was set to Added just above, so the lock flag is always copied, taking
            // whatever value the field currently holds.
            if (objNewegg.ObjectState == VaultDbModel.ObjectState.Added)
            {
                objNewegg.LockedForAutomatedProcessing = lockForAutomatedOrderProcessing;
            }

            //NEWEGG ORDER INFO
            objNewegg.NeweggOrderId = "1203915687";
            objNewegg.SellerId = "SELLER_ID";
            objNewegg.NeweggInvoiceNo = 0;
            objNewegg.OrderDownloaded = "true";
            objNewegg.OrderDate = Convert.ToDateTime("01/25/2021 18:38:52");
            objNewegg.OrderStatus = 0;
            objNewegg.OrderStatusDescription = "Unshipped";
            //order customer info
            objNewegg.CustomerName = "Sample Buyer";
            objNewegg.CustomerPhoneNumber = "555-010-0000";
            objNewegg.CustomerEmailAddress = "buyer@marketplace.example";
            //shipping address
            objNewegg.ShipToAddressLine1 = "100 Example Rd";
            objNewegg.ShipToAddressLine2 = null;
            objNewegg.ShipToCity = "Sampleville";
            objNewegg.ShipToState = "CA";
            objNewegg.ShipToZipCode = "00000-0000";
            objNewegg.ShipToCountry = "US";
            objNewegg.ShipService = "Standard Shipping (5-7 business days)";
            objNewegg.ShipToFirstName = "Sample";
            objNewegg.ShipToLastName = "Buyer";
            objNewegg.ShipToCompany = null;
            //order totals
            objNewegg.OrderItemAmount = 67.00M;
            objNewegg.ShippingAmount = 0.0M;
            objNewegg.DiscountAmount = 0.0M;
            objNewegg.OrderQty = 4;
            objNewegg.RefundAmount = 0.0M;
            objNewegg.OrderTotalAmount = 67.00M;
            objNewegg.IsAutoVoid = "false";
            objNewegg.SalesChannel = 0;
            objNewegg.FulfillmentOption = 0;
            objNewegg.SalesChannelId = 7;

            //Calculate estimated earnings
            decimal? commissionRate = null;
            // A failing lookup is swallowed and leaves commissionRate null, which sends the
            // calculation below to one of the fallback rates.
            try
            {
                using (var mpRepo = new MarketplaceProductClassificationRepository())
                {
                    double? percentCommission = mpRepo.FindMarketplaceCommissionCategoryReferralFee("980-000012", 7);

                    // The lookup returns a percentage, so dividing by 100 gives the rate; e.g. 15
                    // becomes 0.15. A null result leaves the rate null.
                    if (percentCommission != null)
                        commissionRate = Convert.ToDecimal(percentCommission / 100);
                }
            }
            catch (Exception ex)
            {
                var test = ex.Message;
            }

            //NEWEGG ORDER LINE
            VaultDbModel.NeweggOrderLine objNeweggLine = new VaultDbModel.NeweggOrderLine();
            objNeweggLine.ObjectState = ObjectState.Added;
            objNeweggLine.CreateDate = System.DateTime.Now;
            objNeweggLine.ModifyDate = System.DateTime.Now;
            objNeweggLine.SellerPartNo = "980-000012";
            objNeweggLine.NeweggItemNo = "9SIV01U1VY1116";
            objNeweggLine.MfgPartNo = "980-000012";
            objNeweggLine.UpcCode = "843368015367";
            objNeweggLine.Description = "Logitech Logitech S120 2.0 Stereo Speakers S120 2.0 Speaker System";
            objNeweggLine.OrderedQty = 4;
            objNeweggLine.ShippedQty = 0;
            objNeweggLine.UnitPrice = 16.75M;
            objNeweggLine.ExtendUnitPrice = 67.00M;
            objNeweggLine.UnitShippingCharge = 0.0M;
            objNeweggLine.ExtendShippingCharge = 0.0M;
            objNeweggLine.Status = 1;
            objNeweggLine.StatusDescription = "Unshipped";

            decimal? estimatedEarnings = null;
            if (commissionRate != null)
            {
                // Earnings are price plus shipping minus the commission on that sum: 67.00 with
                // rate 0.15 gives 67.00 - 10.05 = 56.95.
                estimatedEarnings = (objNeweggLine.ExtendUnitPrice + objNeweggLine.ExtendShippingCharge) - Convert.ToDecimal((objNeweggLine.ExtendUnitPrice + objNeweggLine.ExtendShippingCharge) * commissionRate.Value);
                var msg = "ExtendUnitPrice = " + objNeweggLine.ExtendUnitPrice + "<br />ExtendShippingCharge = " + objNeweggLine.ExtendShippingCharge 
                        + "<br />Commission Rate has value of " + commissionRate.Value;
            }
            else if (salesChannelId == 5) //Use .94 for eBay
            {
                // e.g. 67.00 * 0.94 gives 62.98.
                estimatedEarnings = Convert.ToDecimal((objNeweggLine.ExtendUnitPrice + objNeweggLine.ExtendShippingCharge) * .94M);
                var msg = "ExtendUnitPrice = " + objNeweggLine.ExtendUnitPrice + "<br />ExtendShippingCharge = " + objNeweggLine.ExtendShippingCharge
                        + "<br />Commission Rate does NOT have value. SalesChannelId = 5 so using value of .94";
            }
            else
            {
                estimatedEarnings = Convert.ToDecimal((objNeweggLine.ExtendUnitPrice + objNeweggLine.ExtendShippingCharge) * estimatedEarningsMultiplier);
                var msg = "ExtendUnitPrice = " + objNeweggLine.ExtendUnitPrice + "<br />ExtendShippingCharge = " + objNeweggLine.ExtendShippingCharge
                        + "<br />Commission Rate does NOT have value. Using value of " + estimatedEarningsMultiplier;
            }

            // Each branch above assigns a value, so .Value does not meet a null here.
            objNeweggLine.EstimatedEarnings = estimatedEarnings.Value;

            objNeweggLine.CreateDate = DateTime.Now;
            objNeweggLine.ModifyDate = DateTime.Now;

            objNewegg.NeweggOrderLines.Add(objNeweggLine);

            //Save Order to BLL
            try
            {
                using (var dataRepo = new OrderRepository())
                {
                    dataRepo.InsertOrUpdateNeweggOrder(objNewegg);
                }
            }
            catch (Exception ex)
            {
                // A save failure only downgrades the task to CompletedWithErrors; the method
                // returns normally.
                TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
            }
        }

        /// <summary>
        /// Reads every task parameter and builds the query client, once per instance. Any error is
        /// added to TaskErrors and rethrown, so DoWork marks the task Failed and the summary email
        /// lists it.
        /// </summary>
        private void SetupTaskAndWebService()
        {
            try
            {
                if (!_webServiceSetup)
                {
                    apiAuthorizationId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_API_AUTHORIZATION_ID)).Value;
                    secretKey = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SECRET_KEY)).Value;
                    sellerId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SELLER_ID)).Value;
                    serviceUrl = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SERVICE_URL)).Value;
                    confirmationServiceUrl = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_CONFIRMATION_SERVICE_URL)).Value;
                    // Convert.ToInt32 and Convert.ToDecimal use the current culture and throw on
                    // text that is not a number, while a null value converts to 0.
                    salesChannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALESCHANNEL_ID)).Value);
                    estimatedEarningsMultiplier = Convert.ToDecimal(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_ESTIMATED_EARNINGS_MULTIPLIER)).Value);
                    // Both URLs are format strings, so any {0} placeholder in them is replaced by
                    // the seller id; this must run after sellerId is read.
                    serviceUrl = string.Format(serviceUrl, sellerId);
                    confirmationServiceUrl = string.Format(confirmationServiceUrl, sellerId);

                    // _webServiceSetup is set only after the client is built, so a failure in any
                    // earlier step leaves it false and the next call reads everything again.
                    _mwsService = new NeweggMarketplaceWebServiceClient(apiAuthorizationId, secretKey, sellerId, serviceUrl, "PUT");
                    _webServiceSetup = true;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while setting up the web service." +
                    "<br />Error: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Parameterless unit of work passed to InvokeRetriable; callers capture their request and
        /// response in closures.
        /// </summary>
        public delegate void RetriableMethodCall();
        /// <summary>
        /// Runs method until it completes without a throttling error. A WebException whose HTTP
        /// response is 503 or 429 causes a sleep of throttledWaitTime milliseconds and a full rerun
        /// of method; any other exception, including a WebException with no HTTP response,
        /// propagates to the caller. The loop keeps repeating for as long as those two statuses
        /// come back.
        /// </summary>
        public static void InvokeRetriable(int throttledWaitTime, RetriableMethodCall method)
        {
            bool didWait = false;
            do
            {
                // Cleared on each pass so that only a throttled attempt leads to another pass.
                didWait = false;
                try
                {
                    method();
                }
                catch (WebException webEx)
                {
                    var httpResponse = webEx.Response as HttpWebResponse;
                    if (httpResponse == null || (httpResponse.StatusCode != HttpStatusCode.ServiceUnavailable && (int)httpResponse.StatusCode != 429))
                        throw;

                    // Because method is rerun from the start, any work it did before the
                    // throttling error is done again.
                    System.Threading.Thread.Sleep(throttledWaitTime);
                    didWait = true;
                }
                catch (Exception ex)
                {
                    throw;
                }
            } while (didWait);
        }

        /// <summary>
        /// Default wait between throttled attempts: 60000 milliseconds, one minute.
        /// </summary>
        public const int DEFAULT_THROTTLED_WAIT_TIMEOUT = 60000;

        /// <summary>
        /// Call Newegg Order Web Service And Get Order Details
        /// </summary>
        private void FetchOrders(DateTime pstStartTime, DateTime pstEndTime)
        {
            // ServicePointManager.SecurityProtocol is process-wide, so this setting applies to
            // every later connection in the process, not only to this client.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            // Declared outside the retried delegate so the catch below can include the last
            // response, or Null Response, in its error email.
            GetOrderInfoResponse.NeweggAPIResponse response = null;

            try
            {
            
                ReportStatus(0, "Fetching new Newegg Orders");

                GetOrderInfoRequest.NeweggAPIRequest request = new GetOrderInfoRequest.NeweggAPIRequest();
                request.OperationType = GetOrderInfoRequest.NeweggAPIRequestOperationType.OrderInfo;
                request.RequestBody = new GetOrderInfoRequest.NeweggAPIRequestRequestBody();
                request.RequestBody.RequestCriteria = new GetOrderInfoRequest.NeweggAPIRequestRequestBodyRequestCriteria();
                // The criteria name a fixed earliest order date, and OrderDownloadedSpecified is
                // set so the XML serializer emits the OrderDownloaded value.
                request.RequestBody.RequestCriteria.OrderDateFrom = "11/1/2018";
                request.RequestBody.RequestCriteria.OrderDownloadedSpecified = true;
                request.RequestBody.RequestCriteria.OrderDownloaded = 1; //Filter to only pull ordernumbers that have not been downloaded

                // Fetching and processing share one retried delegate; ProcessNewEggOrders catches
                // its own errors, so a throttling response from GetOrderInfo is what leads to a
                // retry.
                InvokeRetriable(DEFAULT_THROTTLED_WAIT_TIMEOUT, delegate
                {
                    response = _mwsService.GetOrderInfo(request);

                    //Process Orders  
                    ProcessNewEggOrders(response.ResponseBody);
                });
            }
            catch (Exception ex)
            {
                // Records the message for DoWork's summary email and marks the task Failed, which
                // keeps the last-run dates from advancing.
                AddError(ex.Message);
                Email.SendErrorEmail(ex, BLL.General.ProcessorName, this.TaskDescription + " - FetchOrders", "An error occurred while fetching new Orders.<br /><br />Response: " + (response == null ? "Null Response" : response.ToString()));
                TaskStatus = BLL.TaskStatusEnum.Failed;
            }
        }

        /// <summary>
        /// Saves each order in the response that is not yet stored, building one order line per
        /// item with an estimated earnings figure, and collects the numbers of the orders it saved.
        /// Orders already stored are skipped and not collected, so they are not confirmed here. The
        /// finally block passes the collected numbers on for confirmation even when processing
        /// stops early.
        /// </summary>
        private void ProcessNewEggOrders(GetOrderInfoResponse.NeweggAPIResponseResponseBody responseBody)
        {
            //Orders that have been processed and should be confirmed with Newegg API
            List<string> processedOrders = new List<string>();

            try
            {
                // PageInfo is read before OrderInfoList is checked, so a missing PageInfo goes to
                // the outer catch and ends processing with CompletedWithErrors.
                ReportStatus(0, "Processing " + responseBody.PageInfo.TotalCount.ToString() + " total Newegg orders.");

                int processedCount = 0;
                // Reset on every call so a lock decision from an earlier call does not carry over.
                lockForAutomatedOrderProcessing = false;

                if (responseBody.PageInfo.TotalCount > 0)
                {
                    //Lock order if the sales channel exists
                    try
                    {
                        using (var repo = new AdminRepository())
                        {
                            var paramSalesChannelId = Convert.ToInt32(salesChannelId);
                            // SingleOrDefault throws if more than one channel has this id; that
                            // error, like any other lookup failure, is emailed and leaves the lock
                            // flag false.
                            var salesChannel = repo.GetSalesChannels().Where(s => s.SalesChannelId == paramSalesChannelId).SingleOrDefault();

                            if (salesChannel != null)
                            {
                                lockForAutomatedOrderProcessing = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Email.SendErrorEmail(ex, BLL.General.ProcessorName, "NeweggMarketplaceGetOrders.ProcessNewEggOrders", "An error occured while trying to retrieve automate order proces flag");
                    }
                }

                if (responseBody.OrderInfoList != null)
                {
                    foreach (var order in responseBody.OrderInfoList)
                    {
                        processedCount++;
                        // Progress is reported on every fifth order, e.g. after orders 5, 10 and
                        // 15.
                        if (processedCount % 5 == 0)
                        {
                            ReportStatus(0, processedCount.ToString() + " Newegg Orders processed");
                        }

                        //Add to BLL DB if it doesn't already exist
                        try
                        {
                            NeweggOrder objOrder = null;
                            using (var orderRepo = new OrderRepository())
                            {
                                // Each lookup and each save uses its own short-lived repository.
                                objOrder = orderRepo.GetNewEggOrder(order.OrderNumber);
                            }

                            // An order that is already stored is left untouched and is not added
                            // to processedOrders.
                            if (objOrder != null)
                            {
                                ReportStatus(0, processedCount.ToString() + " Newegg Order already exists in our system. Newegg Order Id: " + order.OrderNumber);
                            }
                            else
                            {
                                objOrder = new NeweggOrder();
                                objOrder.ObjectState = ObjectState.Added;
                                objOrder.CreateDate = System.DateTime.Now;
                                objOrder.ModifyDate = System.DateTime.Now;

                                if (objOrder.ObjectState == VaultDbModel.ObjectState.Added)
                                {
                                    objOrder.LockedForAutomatedProcessing = lockForAutomatedOrderProcessing;
                                }

                                //NEWEGG ORDER INFO
                                objOrder.NeweggOrderId = order.OrderNumber;
                                objOrder.SellerId = order.SellerID;
                                // An empty invoice number is stored as null; any other value must
                                // parse as an integer, or the whole order is skipped by the catch
                                // below with CompletedWithErrors.
                                objOrder.NeweggInvoiceNo = string.IsNullOrEmpty(order.InvoiceNumber) ? (int?)null : Convert.ToInt32(order.InvoiceNumber);
                                objOrder.OrderDownloaded = order.OrderDownloaded.ToString();
                                objOrder.OrderDate = Convert.ToDateTime(order.OrderDate);
                                objOrder.OrderStatus = order.OrderStatus;
                                objOrder.OrderStatusDescription = order.OrderStatusDescription.ToString();
                                //order customer info
                                objOrder.CustomerName = order.CustomerName;
                                objOrder.CustomerPhoneNumber = order.CustomerPhoneNumber;
                                objOrder.CustomerEmailAddress = order.CustomerEmailAddress;
                                //shipping address
                                objOrder.ShipToAddressLine1 = order.ShipToAddress1;
                                objOrder.ShipToAddressLine2 = StringUtil.ToStringForDatabase(order.ShipToAddress2);
                                objOrder.ShipToCity = order.ShipToCityName;
                                objOrder.ShipToState = order.ShipToStateCode;
                                objOrder.ShipToZipCode = order.ShipToZipCode;

                                //Added code to handle scenario where Newegg sends ShipToCountry: United States... Fedex APi fails
                                if(order.ShipToCountryCode.ToUpper() == "UNITED STATES")
                                {
                                    objOrder.ShipToCountry = "US";
                                }
                                else
                                {
                                    objOrder.ShipToCountry = order.ShipToCountryCode;
                                }
                                
                                objOrder.ShipService = order.ShipService;
                                objOrder.ShipToFirstName = order.ShipToFirstName;
                                objOrder.ShipToLastName = order.ShipToLastName;
                                objOrder.ShipToCompany = order.ShipToCompany;
                                //order totals
                                objOrder.OrderItemAmount = order.OrderItemAmount;
                                objOrder.ShippingAmount = order.ShippingAmount;
                                objOrder.DiscountAmount = order.DiscountAmount;
                                objOrder.OrderQty = Convert.ToInt32(order.OrderQty);
                                objOrder.RefundAmount = order.RefundAmount;
                                objOrder.OrderTotalAmount = order.OrderTotalAmount;
                                objOrder.IsAutoVoid = order.IsAutoVoid.ToString();
                                objOrder.SalesChannel = order.SalesChannel;
                                objOrder.FulfillmentOption = order.FulfillmentOption;
                                objOrder.SalesChannelId = salesChannelId;

                                // Each item gets its own commission lookup, keyed by manufacturer
                                // part number and sales channel.
                                foreach (var orderItem in order.ItemInfoList)
                                {
                                    //Calculate estimated earnings
                                    decimal? commissionRate = null;
                                    // A failing lookup is swallowed, leaving the rate null so one
                                    // of the fallback rates applies.
                                    try
                                    {
                                        using (var mpRepo = new MarketplaceProductClassificationRepository())
                                        {
                                            double? percentCommission = mpRepo.FindMarketplaceCommissionCategoryReferralFee(orderItem.MfrPartNumber, salesChannelId);

                                            if (percentCommission != null)
                                                commissionRate = Convert.ToDecimal(percentCommission / 100);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        var test = ex.Message;
                                    }

                                    //Create new order line
                                    NeweggOrderLine objOrderLine = new NeweggOrderLine();
                                    objOrderLine.ObjectState = ObjectState.Added;
                                    objOrderLine.CreateDate = System.DateTime.Now;
                                    objOrderLine.ModifyDate = System.DateTime.Now;
                                    objOrderLine.SellerPartNo = orderItem.SellerPartNumber;
                                    objOrderLine.NeweggItemNo = orderItem.NeweggItemNumber;
                                    objOrderLine.MfgPartNo = orderItem.MfrPartNumber;
                                    objOrderLine.UpcCode = StringUtil.ToStringForDatabase(orderItem.UPCCode);
                                    objOrderLine.Description = StringUtil.ToStringForDatabase(orderItem.Description);
                                    objOrderLine.OrderedQty = Convert.ToInt32(orderItem.OrderedQty);
                                    objOrderLine.ShippedQty = Convert.ToInt32(orderItem.ShippedQty);
                                    objOrderLine.UnitPrice = orderItem.UnitPrice;
                                    objOrderLine.ExtendUnitPrice = orderItem.ExtendUnitPrice;
                                    objOrderLine.UnitShippingCharge = orderItem.UnitShippingCharge;
                                    objOrderLine.ExtendShippingCharge = orderItem.ExtendShippingCharge;
                                    objOrderLine.Status = orderItem.Status;
                                    objOrderLine.StatusDescription = orderItem.StatusDescription;

                                    decimal? estimatedEarnings = null;
                                    if (commissionRate != null)
                                    {
                                        // e.g. price 20.00 and shipping 5.00 at rate 0.12: 25.00 -
                                        // 3.00 = 22.00.
                                        estimatedEarnings = (orderItem.ExtendUnitPrice + orderItem.ExtendShippingCharge) - Convert.ToDecimal((orderItem.ExtendUnitPrice + orderItem.ExtendShippingCharge) * commissionRate.Value);
                                        var msg = "ExtendUnitPrice = " + orderItem.ExtendUnitPrice + "<br />ExtendShippingCharge = " + orderItem.ExtendShippingCharge 
                                                + "<br />Commission Rate has value of " + commissionRate.Value;
                                    }
                                    else if (salesChannelId == 5) //Use .94 for eBay
                                    {
                                        estimatedEarnings = Convert.ToDecimal((orderItem.ExtendUnitPrice + orderItem.ExtendShippingCharge) * .94M);
                                        var msg = "ExtendUnitPrice = " + orderItem.ExtendUnitPrice + "<br />ExtendShippingCharge = " + orderItem.ExtendShippingCharge
                                                + "<br />Commission Rate does NOT have value. SalesChannelId = 5 so using value of .94";
                                    }
                                    else
                                    {
                                        // With no rate found and a channel other than 5, the
                                        // configured multiplier applies; e.g. 25.00 * 0.85 =
                                        // 21.25.
                                        estimatedEarnings = Convert.ToDecimal((orderItem.ExtendUnitPrice + orderItem.ExtendShippingCharge) * estimatedEarningsMultiplier);
                                        var msg = "ExtendUnitPrice = " + orderItem.ExtendUnitPrice + "<br />ExtendShippingCharge = " + orderItem.ExtendShippingCharge
                                                + "<br />Commission Rate does NOT have value. Using value of " + estimatedEarningsMultiplier;
                                    }

                                    objOrderLine.EstimatedEarnings = estimatedEarnings.Value;

                                    objOrderLine.CreateDate = DateTime.Now;
                                    objOrderLine.ModifyDate = DateTime.Now;

                                    // Lines are attached to the order object and saved with it in
                                    // one InsertOrUpdateNeweggOrder call.
                                    objOrder.NeweggOrderLines.Add(objOrderLine);
                                }
                                //Save Order to BLL
                                try
                                {
                                    using (var dataRepo = new OrderRepository())
                                    {
                                        dataRepo.InsertOrUpdateNeweggOrder(objOrder);
                                        // The number is collected only after the save returns, so
                                        // an order whose save throws is not sent for confirmation.
                                        processedOrders.Add(order.OrderNumber);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Email.SendErrorEmail(ex, BLL.General.ProcessorName, "NeweggMarketplaceGetOrders.ProcessNewEggOrders", "An error occured while trying to save Newegg Order " + order.OrderNumber);
                                    TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure anywhere within one order, such as a failed number
                            // conversion, skips only that order, and the loop moves on to the
                            // next.
                            ReportStatus(0, "An error occurred while trying to process Newegg Order " + order.OrderNumber);
                            Email.SendErrorEmail(ex, BLL.General.ProcessorName, "NeweggMarketplaceGetOrders.ProcessNewEggOrders", "An error occured while trying to process Newegg Order " + order.OrderNumber);
                            TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, "An error occurred while trying to ProcessNeweggOrders");
                Email.SendErrorEmail(ex, BLL.General.ProcessorName, "NeweggMarketplaceGetOrders.ProcessNewEggOrders", "An error occured while trying to process Newegg Orders.");
                TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
            }
            finally
            {
                // Runs even after the outer catch, so orders saved before an error are still
                // confirmed.
                ReportStatus(0, "Done processing Newegg orders.");

                ConfirmNeweggOrderAsDownloaded(processedOrders);
            }
        }

        /// <summary>
        /// Notifies Newegg of order download
        /// </summary>
        private void ConfirmNeweggOrderAsDownloaded(List<string> neweggOrdersToConfirm)
        {
            // Nothing is sent when no orders were saved. The confirmation uses a second client
            // built with the confirmation URL and POST, with the credentials read during setup.
            if (neweggOrdersToConfirm.Any())
            {
                ReportStatus(0, "Confirming download of  " + neweggOrdersToConfirm.Count().ToString() + " Newegg orders.");

                try
                {
                    NeweggMarketplaceWebServiceClient mwsConfirmService = new NeweggMarketplaceWebServiceClient(apiAuthorizationId, secretKey, sellerId, confirmationServiceUrl, "POST");

                    OrderConfirmRequest.NeweggAPIRequest request = new OrderConfirmRequest.NeweggAPIRequest();
                    request.OperationType = OrderConfirmRequest.NeweggAPIRequestOperationType.OrderConfirmation;
                    request.RequestBody = new OrderConfirmRequest.NeweggAPIRequestRequestBody();
                    request.RequestBody.DownloadedOrderList = new OrderConfirmRequest.NeweggAPIRequestRequestBodyDownloadedOrderList();

                    // All saved order numbers go out together in one request.
                    request.RequestBody.DownloadedOrderList.OrderNumber = neweggOrdersToConfirm.ToArray();
                    OrderConfirmResponse.NeweggAPIResponse response = null;
                    // A throttling response leads to a wait and a resend of the full list.
                    InvokeRetriable(DEFAULT_THROTTLED_WAIT_TIMEOUT, delegate
                    {
                        response = mwsConfirmService.ConfirmOrderDownloaded(request);

                        //Process Acknowledgements
                        ProcessNeweggOrderConfirmations(response.ResponseBody);
                    });
                }
                catch (Exception ex)
                {
                    Email.SendErrorEmail(ex, BLL.General.ProcessorName, this.TaskDescription + " - ConfirmNeweggOrdesAsDownloaded", "An error occurred while confirming Newegg Orders.");
                    // A confirmation failure marks the task Failed, so DoWork keeps the old window
                    // start; orders already saved are then found as existing and skipped on a
                    // later run.
                    TaskStatus = BLL.TaskStatusEnum.Failed;
                }
                finally
                {
                    ReportStatus(0, "Done processing Newegg confirmations.");
                }
            }
        }

        /// <summary>
        /// Marks each order number listed in the confirmation response as downloaded in the local
        /// store. Each order is loaded and saved through separate repositories, and a failure on
        /// one order affects only that order and sets CompletedWithErrors.
        /// </summary>
        private void ProcessNeweggOrderConfirmations(OrderConfirmResponse.NeweggAPIResponseResponseBody responseBody)
        {
            try
            {
                // Only the numbers the service sends back are updated; a number that was sent but
                // not returned keeps its stored downloaded value.
                var orders = responseBody.DownloadedOrderList.OrderNumber.ToList();
                ReportStatus(0, "Processing " + orders.Count().ToString() + " total Newegg order confirmations.");

                foreach (var neweggOrder in orders)
                {
                    try
                    {
                        NeweggOrder objOrder = null;
                        using (var repo = new OrderRepository())
                        {
                            objOrder = repo.GetNewEggOrder(neweggOrder);
                        }
                        
                        // A returned number with no stored order is reported by email and is not
                        // created.
                        if (objOrder == null)
                        {
                            Email.SendErrorEmail(BLL.General.ProcessorName, "NeweggMarketplaceGetOrders.ProcessNeweggOrderConfirmations", "Can't find Newegg Order " + neweggOrder);
                            TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                        }
                        else
                        {
                            //Mark order as downloaded
                            objOrder.OrderDownloaded = "true";

                            // The entity loaded by one repository is saved through another, with
                            // its state switched from the loaded value to Modified and a fresh
                            // ModifyDate.
                            objOrder.ObjectState = ObjectState.Modified;
                            objOrder.ModifyDate = DateTime.Now;

                            //Save Order to BLL
                            try
                            {
                                using (var repo = new OrderRepository())
                                {
                                    repo.InsertOrUpdateNeweggOrder(objOrder);
                                }
                            }
                            catch (Exception ex)
                            {
                                ReportStatus(0, "An error occurred while trying to save confirmation for Newegg Order " + neweggOrder);
                                Email.SendErrorEmail(ex, BLL.General.ProcessorName, "NeweggMarketplaceGetOrders.ProcessNeweggOrderConfirmations", "An error occured while trying to save confirmation for Newegg Order " + neweggOrder);
                                TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ReportStatus(0, "An error occurred while trying to process confirmation for Newegg Order " + neweggOrder);
                        Email.SendErrorEmail(ex, BLL.General.ProcessorName, "NeweggMarketplaceGetOrders.ProcessNeweggOrderConfirmations", "An error occured while trying to process confirmation for Newegg Order " + neweggOrder);
                        TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, "An error occurred while trying to process confirmation for Newegg Orders ");
                Email.SendErrorEmail(ex, BLL.General.ProcessorName, "NeweggMarketplaceGetOrders.ProcessNeweggOrderConfirmations", "An error occured while trying to process confirmation for Newegg Orders ");
                TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
            }
        }
    }
}
