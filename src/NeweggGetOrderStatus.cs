/*
 * Polls the Newegg marketplace for the status of stored Newegg orders and writes any changes back
 * to the order database. DoWork first runs SetupTaskAndWebService, which fills the credential and
 * channel fields from the task parameters. GetOrderStatuses then loads the pending orders for that
 * sales channel and fetches each status through InvokeRetriable. ProcessNewEggOrder updates the
 * stored record and starts a marketplace cancellation for voided orders. Failures are emailed and
 * lower the shared TaskStatus, and DoWork's finally block settles the final status and the
 * last-run date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Calvino.OrderLibrary.Efficeo;
using Calvino.EnterpriseLibrary;
using Calvino.EnterpriseLibrary.Directory;
using Calvino.IntegrationLibrary.JetMarketplace;
using VaultDbModel;
using Email = Calvino.EnterpriseLibrary.Email;
using General = SyteFen.BLL.General;
using VaultDataLayer.Models;
using SyteFen.BLL;
using Calvino.IntegrationLibrary;

namespace SyteFen
{
    /// <summary>
    /// A failure to set up or to load orders ends as Failed, while a failure on a single order only
    /// lowers TaskStatus to CompletedWithErrors and the loop goes on.
    /// </summary>
    class NeweggGetOrderStatus : BaseWorker
    {

        #region "Task Item Params"

        /// <summary>
        /// Keys looked up in TaskParams by exact string equality during setup.
        /// </summary>
        private const string PARAM_API_AUTHORIZATION_ID = "ApiAuthorizationId";
        private const string PARAM_SECRET_KEY = "SecretKey";
        private const string PARAM_SELLER_ID = "SellerId";
        private const string PARAM_SERVICE_URL = "ServiceUrl";
        private const string PARAM_SALESCHANNEL_ID = "SalesChannelId";
        /// <summary>
        /// Keeps setup to one pass per instance, so the parameters are read and the client built
        /// only once.
        /// </summary>
        private bool _webServiceSetup = false;
        private string apiAuthorizationId { get; set; }
        private string secretKey { get; set; }
        private string sellerId { get; set; }
        private string serviceUrl { get; set; }
        private int salesChannelId { get; set; }
        /// <summary>
        /// Client built during setup with the "PUT" method, separate from the per-order "GET"
        /// clients.
        /// </summary>
        Calvino.IntegrationLibrary.NeweggMarketplace.NeweggMarketplaceWebServiceClient _mwsService;

        /// <summary>
        /// This value indicates the wait timeout when the web service is declaring itself as being throttled.
        /// </summary>
        public const int DEFAULT_THROTTLED_WAIT_TIMEOUT = 60000;

        #endregion

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + this.TaskName);

            // Start of the window to fall back to if this run fails; the first run uses 12 hours
            // before now.
            DateTime filesLastRunDate;
            if (!TaskLastRunFileDate.HasValue)
            {
                filesLastRunDate = DateTime.Now.Add(new TimeSpan(0, -12, 0, 0));
            }
            else
            {
                filesLastRunDate = TaskLastRunFileDate.Value;
            }

            // Captured before any work and set back five minutes, so a run starting at 10:00
            // records 09:55 and the next window overlaps slightly.
            DateTime currentStartTime = DateTime.Now.Add(new TimeSpan(0, -5, 0));

            try
            {
                SetupTaskAndWebService();
                GetOrderStatuses();
            }
            catch (Exception ex)
            {
                // Setup errors are rethrown by SetupTaskAndWebService and end here;
                // GetOrderStatuses handles its own exceptions.
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                #region Send Email

                // TaskErrors holds messages added through AddError, such as the setup failure
                // message.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("Errors while performing " + this.TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string item in TaskErrors)
                    {
                        sb.Append("<li>" + item + "</li>");
                    }
                    sb.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, "NeweggGetOrderStatuses", sb.ToString());
                    Email.SendEmail("processor-alerts@mail.example", null, General.ProcessorEmailAddress, TaskName + " Error", sb.ToString());

                    // Only an unset status is changed here, so Failed or CompletedWithErrors set
                    // earlier is kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                    TaskStatus = TaskStatusEnum.Completed;

                #endregion

                // A failed or cancelled run keeps the old window start, so the next run covers the
                // same period again; otherwise the window moves to this run's start time.
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = filesLastRunDate;
                    TaskLastRunDate = filesLastRunDate;
                }
                else
                {
                    TaskLastRunFileDate = currentStartTime;
                    TaskLastRunDate = currentStartTime;
                }


            }
        }

        private void GetOrderStatuses()
        {
            try
            {

                #region Setup certificates, Etc

                // Enables TLS 1.0 to 1.2 for the whole process before any web service call is
                // made.
                ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);

                #endregion

                List<NeweggOrder> ordersWhereStatusHasNotBeenProcessedYes = new List<NeweggOrder>();
                // The repository is disposed before the loop, and ProcessNewEggOrder opens its own
                // repository for each order.
                using (var data = new OrderRepository())
                {
                    ordersWhereStatusHasNotBeenProcessedYes = data.GetNeweggOrdersForStatusProcessing(salesChannelId).ToList();
                }

                ReportStatus(0, "Processing " + ordersWhereStatusHasNotBeenProcessedYes.Count().ToString() + " total Newegg Orders.");
                int orderCount = 0;
                foreach (var order in ordersWhereStatusHasNotBeenProcessedYes)
                {
                    orderCount += 1;

                    // Progress is reported on every fifth order (5, 10, 15, ...), not on each one.
                    if (orderCount % 5 == 0)
                    {
                        ReportStatus(0, orderCount.ToString() + " Newegg Orders processed");
                    }

                    try
                    {
                        // A fresh GET client is built for each order from the fields filled in
                        // during setup.
                        var mwsService = new Calvino.IntegrationLibrary.NeweggMarketplace.NeweggMarketplaceWebServiceClient(apiAuthorizationId, secretKey, sellerId, serviceUrl, "GET");

                        Calvino.IntegrationLibrary.NeweggMarketplace.GetOrderStatusResponse.QueryOrderStatusInfo response = null;

                        // The fetch and the processing share one retriable delegate, so a
                        // throttled call waits DEFAULT_THROTTLED_WAIT_TIMEOUT (60000 ms, one
                        // minute) and then repeats.
                        InvokeRetriable(DEFAULT_THROTTLED_WAIT_TIMEOUT, delegate
                        {
                            response = mwsService.GetOrderStatus(order.NeweggOrderId);
                            ProcessNewEggOrder(response);
                        });
                    }
                    catch (Exception ex)
                    {
                        ReportStatus(0, "An error occurred while trying to process Newegg Order " + order.NeweggOrderId);
                        Email.SendErrorEmail(ex, General.ProcessorName, "NeweggMarketplaceGetOrderStatuses.GetOrderStatuses", "An error occured while trying to process Newegg Order status for order " + order.NeweggOrderId);
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }


                }
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, General.ProcessorName, this.TaskDescription + " - GetOrderStatuses", "An error occurred while getting order statuses.");
                this.TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                ReportStatus(0, "Done processing Newegg order status updates.");
            }
        }

        private void ProcessNewEggOrder(Calvino.IntegrationLibrary.NeweggMarketplace.GetOrderStatusResponse.QueryOrderStatusInfo response)
        {
            try
            {
                NeweggOrder newEggOrder = null;

                using (var repo = new OrderRepository())
                {
                    // The record is found again by the order number in the response, not by the
                    // loop's order object.
                    newEggOrder = repo.GetNewEggOrder(response.OrderNumber);
                }

                // A response with no matching stored order is emailed and counted as an error, and
                // nothing is saved.
                if (newEggOrder == null)
                {
                    Email.SendErrorEmail(General.ProcessorName, "NeweggMarketplaceGetOrderStatuses.ProcessNewEggOrders", "Newegg Order doesn't exist in our system: " + response.OrderNumber);
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    bool orderNeedsUpdated = false;

                    // Each of the three fields is compared on its own, and any difference sets the
                    // flag, so the record is saved at most once.
                    if (newEggOrder.OrderStatus != response.OrderStatusCode)
                    {
                        newEggOrder.OrderStatus = response.OrderStatusCode;
                        orderNeedsUpdated = true;
                    }
                    // The status name and downloaded flag are stored as strings, so the comparison
                    // is done on their ToString forms.
                    if (newEggOrder.OrderStatusDescription != response.OrderStatusName.ToString())
                    {
                        newEggOrder.OrderStatusDescription = response.OrderStatusName.ToString();
                        orderNeedsUpdated = true;
                    }
                    if (newEggOrder.OrderDownloaded != response.OrderDownloaded.ToString())
                    {
                        newEggOrder.OrderDownloaded = response.OrderDownloaded.ToString();
                        orderNeedsUpdated = true;
                    }

                    if (orderNeedsUpdated)
                    {
                        // Marks the record as modified and stamps the change time before it is
                        // passed to InsertOrUpdateNeweggOrder.
                        newEggOrder.ObjectState = ObjectState.Modified;
                        newEggOrder.ModifyDate = DateTime.Now;

                        // A save failure is caught here so that the void check below still runs.
                        try
                        {
                            using (var repo = new OrderRepository())
                            {
                                repo.InsertOrUpdateNeweggOrder(newEggOrder);
                            }
                        }
                        catch (Exception ex)
                        {
                            Email.SendErrorEmail(ex, General.ProcessorName, "NeweggMarketplaceGetOrderStatuses.ProcessNewEggOrders", "An error occured while trying to save Newegg Order status update for order number " + response.OrderNumber);
                            TaskStatus = TaskStatusEnum.CompletedWithErrors;
                        }

                    }

                    // Runs whether or not any field changed, and matches any casing such as
                    // "Void". InternalOrderId.Value throws if it is null, and the outer catch
                    // handles that.
                    if (response.OrderStatusName.ToString().ToUpper() == "VOID")
                    {
                        Calvino.IntegrationLibrary.General.ProcessMarketplaceCancellation("Newegg", newEggOrder.NeweggOrderId, newEggOrder.InternalOrderId.Value, MarketplaceSalesChannelEnum.Newegg);
                    }

                }

            }
            catch (Exception ex)
            {
                ReportStatus(0, "An error occurred while trying to ProcessNeweggOrders");
                Email.SendErrorEmail(ex, General.ProcessorName, "NeweggMarketplaceGetOrderStatuses.ProcessNewEggOrders", "An error occured while trying to process Newegg Orders.");
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
        }



        /// <summary>
        /// Parameterless action that InvokeRetriable may run more than once.
        /// </summary>
        public delegate void RetriableMethodCall();

        /// <summary>
        /// Runs the method until it completes without throttling, sleeping throttledWaitTime
        /// milliseconds before each retry. There is no cap on retries while the service keeps
        /// returning 503 or 429.
        /// </summary>
        public static void InvokeRetriable(int throttledWaitTime, RetriableMethodCall method)
        {
            bool tryAgain = false;
            do
            {
                tryAgain = false;
                try
                {
                    method.Invoke();
                }
                catch (System.Net.WebException e)
                {
                    var httpResponse = e.Response as System.Net.HttpWebResponse;
                    // Rethrows unless there is an HTTP response with status 503 Service
                    // Unavailable or 429 Too Many Requests, so network errors with no response are
                    // not retried.
                    if (httpResponse == null || (httpResponse.StatusCode != System.Net.HttpStatusCode.ServiceUnavailable && (int)httpResponse.StatusCode != 429))
                        throw;

                    System.Threading.Thread.Sleep(throttledWaitTime);
                    tryAgain = true;
                }
                catch (Exception)
                {
                    // Any other exception propagates unchanged to the caller's per-order catch.
                    throw;
                }
            } while (tryAgain);
        }

        private void SetupTaskAndWebService()
        {
            try
            {
                // Runs only if setup has not been done yet, leaving the fields unchanged on later
                // calls.
                if (!_webServiceSetup)
                {

                    apiAuthorizationId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_API_AUTHORIZATION_ID)).Value;
                    secretKey = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SECRET_KEY)).Value;
                    sellerId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SELLER_ID)).Value;
                    serviceUrl = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SERVICE_URL)).Value;
                    // A null value converts to 0 here rather than throwing.
                    salesChannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALESCHANNEL_ID)).Value);
                    // ServiceUrl is a format template, so {0} is replaced by the seller id before
                    // the client is built.
                    serviceUrl = string.Format(serviceUrl, sellerId);

                    _mwsService = new Calvino.IntegrationLibrary.NeweggMarketplace.NeweggMarketplaceWebServiceClient(apiAuthorizationId,
                                                      secretKey,
                                                      sellerId,
                                                      serviceUrl,
                                                      "PUT");

                    _webServiceSetup = true;
                }
            }
            catch (Exception ex)
            {
                // The message goes into TaskErrors for DoWork's error email, and the rethrow makes
                // DoWork mark the task Failed.
                AddError("An error occured while setting up the web service." +
                                 "<br />" + "Error: " + ex.Message);
                throw;
            }
        }
    }
}
