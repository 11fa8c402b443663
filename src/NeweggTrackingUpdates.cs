/*
 * Sends shipment tracking for Newegg orders to the Newegg marketplace service and stores the order
 * status that comes back. DoWork fixes a time window, calls SetupTaskAndWebService to read
 * credentials from the task parameters, then calls SendTracking, which must come after setup
 * because it builds each client from those credential properties. SendTracking loads tracking
 * rows, groups them into one Shipment request per order and one package per tracking line, and
 * submits each through InvokeRetriable. InvokeRetriable waits and repeats calls the service
 * throttles. ProcessTracking then saves any changed order status and records failed packages;
 * errors gathered along the way are emailed when DoWork finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.IntegrationLibrary.NeweggMarketplace;
using Ionic.Zip;
using SyteFen.BLL;
using WinSCP;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentResponse;
using VaultDataLayer.Models;
using VaultDbModel;
using Email = Calvino.EnterpriseLibrary.Email;
using VaultDataLayer.Entities;
using VaultDataLayer.Enums;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


namespace SyteFen
{
    public class NeweggTrackingUpdates : BaseWorker
    {
        #region Field Variables

        private DateTime CurrentTaskRunDate;

        /// <summary>
        /// Keys looked up in TaskParams by SetupTaskAndWebService.
        /// </summary>
        private const string PARAM_API_AUTHORIZATION_ID = "ApiAuthorizationId";
        private const string PARAM_SECRET_KEY="SecretKey";
        private const string PARAM_SELLER_ID = "SellerId";
        private const string PARAM_SERVICE_URL = "ServiceUrl";
        private const string PARAM_SALES_CHANNEL_ID = "SalesChannelId";

        /// <summary>
        /// Set after the first successful setup so the parameters are read only once per instance.
        /// </summary>
        private bool _webServiceSetup;
        private NeweggMarketplaceWebServiceClient _mwsService;

        /// <summary>
        /// Milliseconds InvokeRetriable sleeps before repeating a throttled call.
        /// </summary>
        public const int DEFAULT_THROTTLED_WAIT_TIMEOUT = 60000; // 60 seconds

        #endregion

        #region Properties

	    /// <summary>
	    /// These five values are filled by SetupTaskAndWebService and read by SendTracking to build
	    /// each order's client.
	    /// </summary>
	    private string apiAuthorizationId { get; set; }
        private string secretKey { get; set; }
        private string sellerId { get; set; }
        private string serviceUrl { get; set; }
        private int? saleschannelId { get; set; }

        #endregion

        #region Constructors

        public NeweggTrackingUpdates()
        {
        }

        #endregion

        #region Processing Methods

        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            DateTime startTime;

            // With no stored file date the window starts 12 hours back; otherwise it starts where
            // the last good run ended.
            if (!TaskLastRunFileDate.HasValue)
                startTime = DateTime.Now.Add(new TimeSpan(0, -12, 0, 0));
            else
                startTime = TaskLastRunFileDate.Value;

            // Captured before any work and stored as the next start on success, so consecutive
            // windows join end to start.
            DateTime endTime = DateTime.Now;
                                               
            try
            {
                // Throws after recording its error if setup fails, which the catch below turns
                // into Failed.
                SetupTaskAndWebService();

                TimeZoneInfo pacificZone = TimeZoneInfo.FindSystemTimeZoneById(System.Configuration.ConfigurationManager.AppSettings["PacificTimeZoneId"]);
                DateTime startTimePacific = TimeZoneInfo.ConvertTime(startTime, pacificZone);
                DateTime endTimePacific = TimeZoneInfo.ConvertTime(endTime, pacificZone);

                SendTracking();
            }
            catch (Exception)
            {
                // Only sets the status; the failing callee has already added its message to
                // TaskErrors.
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                // The same HTML error list is sent twice: once through SendErrorEmail and once as
                // a plain email to the processor address.
                if (TaskErrors.Any())
                {
                    var taskError = new StringBuilder();

                    taskError.Append("Errors while performing " + TaskName + "<br />");
                    taskError.Append("<ul>");

                    foreach (string error in TaskErrors)
                    {
                        taskError.Append("<li>" + error + "</li>");
                    }

                    taskError.Append("</ul>");

                    Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, "NeweggTrackingOrders", taskError.ToString());
                    Email.SendEmail("processor-alerts@mail.example", null, SyteFen.BLL.General.ProcessorEmailAddress, TaskName + " Error", taskError.ToString(), false);

                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // A failed or cancelled run stores the window start, so the next run covers the
                // same period again; otherwise the window end becomes the next start.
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

        private void SendTracking()
        {
            // Enables TLS 1.0, 1.1 and 1.2 for the process before any HTTPS call is made.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            try
            {
                // Starts as an empty list, so if loading fails the grouping below yields no orders
                // and nothing is sent.
                List<spGetNeweggOrderTrackingExportData_Result> neweggOrders = new List<spGetNeweggOrderTrackingExportData_Result>();

                try
                {
                    using (var orderRp = new OrderRepository())
                    {                        
                        neweggOrders = orderRp.GetNeweggOrderTrackingData(TaskId, saleschannelId);
                    }
                }
                catch (Exception getOrderErr)
                {
                    AddError("An error occured getting tracking data: " + getOrderErr.GetBaseException().ToString());
                }

                // One request per order: three rows for order A and one for order B give two
                // groups, with three and one rows.
                var orders = neweggOrders.GroupBy(i => new { i.NeweggOrderId }).Select(g => new { g.Key.NeweggOrderId, Packages = g.ToList() }).ToList();

                ReportStatus(0, "Processing " + orders.Count().ToString() + " Newegg Order Packages.");
                int itemCount = 0;
                foreach (var item in orders)
                {
                    itemCount++;
                    // Progress is reported on every 5th order.
                    if (itemCount % 5 == 0)
                    {
                        ReportStatus(0, itemCount.ToString() + " Newegg Order Packages processed");
                    }

                    try
                    {              
                        // A new client is built per order from the stored credentials, using PUT.
                        NeweggMarketplaceWebServiceClient mwsService = new NeweggMarketplaceWebServiceClient(apiAuthorizationId, secretKey, sellerId, serviceUrl, "PUT");
                        var req = Calvino.EnterpriseLibrary.SerializationUtil.XmlSerialize(new Calvino.IntegrationLibrary.NeweggMarketplace.UpdateOrderStatusRequest.UpdateOrderStatus());
                        UpdateOrderStatusInfo response = null;

                        var shipRequest = new Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.Shipment();
                        shipRequest.Header = new Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentHeader();
                        shipRequest.Header.SellerID = sellerId;
                        // Convert.ToInt32 throws on a non-numeric order id, which the per-order
                        // catch records.
                        shipRequest.Header.SONumber = Convert.ToInt32(item.NeweggOrderId);

                        List<Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentPackageListPackage> packages = new List<Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentPackageListPackage>();
                        // Rows sharing tracking number, ship date, carrier and service become one
                        // package, and each row in it becomes one item. For example, two rows with
                        // the same tracking details give one package with two items.
                        foreach (var package in item.Packages.GroupBy(p => new { p.TrackingNo, p.ShipDate, p.ShipCarrier, p.ShipService }).Select(g => new { g.Key.TrackingNo, g.Key.ShipDate, g.Key.ShipCarrier, g.Key.ShipService, Items = g.ToList() }).ToList())
                        {
                            Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentPackageListPackage pack = new Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentPackageListPackage();
                            pack.TrackingNumber = package.TrackingNo;
                            pack.ShipCarrier = package.ShipCarrier;
                            pack.ShipService = package.ShipService;

                            packages.Add(pack);

                            List<Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentPackageListPackageItem> items = new List<Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentPackageListPackageItem>();

                            foreach (var neweggItem in package.Items)
                            {
                                Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentPackageListPackageItem pItem = new Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentPackageListPackageItem();
                                pItem.NeweggItemNumber = neweggItem.NeweggItemNo;
                                pItem.SellerPartNumber = neweggItem.SellerPartNo;
                                // A null QtyShipped throws here and fails only this order.
                                pItem.ShippedQty = neweggItem.QtyShipped.Value;

                                items.Add(pItem);
                            }

                            pack.ItemList = items.ToArray();
                        }

                        shipRequest.PackageList = new Calvino.IntegrationLibrary.NeweggMarketplace.ShipmentRequest.ShipmentPackageList();
                        shipRequest.PackageList.Package = packages.ToArray();

                        var shipReq = Calvino.EnterpriseLibrary.SerializationUtil.XmlSerialize(shipRequest);

                        // A throttled send repeats both calls. ProcessTracking catches its own
                        // exceptions, so only errors from SendTracking can cause a retry.
                        InvokeRetriable(NeweggTrackingUpdates.DEFAULT_THROTTLED_WAIT_TIMEOUT, delegate
                        {
                            response = mwsService.SendTracking(item.NeweggOrderId, shipRequest);
                            ProcessTracking(item.NeweggOrderId, response);
                        });
                    }
                    catch (Exception amzOrderErr)
                    {
                        // The error is recorded for this order and the loop continues with the
                        // next one.
                        AddError("An error occurred while trying to process Newegg Order " + item.NeweggOrderId + ": " + amzOrderErr.GetBaseException().ToString());
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
            }
            catch (Exception e)
            {
                AddError("Error occurred while SendTracking: " + e.GetBaseException().ToString());
                // Failed here makes DoWork store the window start instead of the end.
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                ReportStatus(0, "Done processing Newegg order status updates.");
            }
        }

        /// <summary>
        /// Applies one order's service response to the stored order and records package failures.
        /// Every exception is caught here and reported, so it never propagates to the caller.
        /// </summary>
        private void ProcessTracking(string neweggOrderId, UpdateOrderStatusInfo response)
        {
            try
            {
                // FailCount arrives as text; it is reported only when present and not "0".
                if (!string.IsNullOrEmpty(response.PackageProcessingSummary.FailCount) && response.PackageProcessingSummary.FailCount != "0")
                    ReportStatus(0, response.PackageProcessingSummary.FailCount + " Packages failed to process.");

                NeweggOrder order = null;
                bool updateOrder = false;

                using (var orderRp = new OrderRepository())
                {
                    // The order is looked up by the number in the response; neweggOrderId is used
                    // only in messages.
                    order = orderRp.GetNewEggOrder(response.Result.OrderNumber);
                }

                if (order == null)
                {
                    AddError("Unable to find NeweggOrder " + response.Result.OrderNumber + " in Vault");
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    // Saving happens only when the status text differs, so an unchanged status
                    // makes no database write.
                    if (order.OrderStatusDescription != response.Result.OrderStatus.ToString())
                    {
                        order.OrderStatusDescription = response.Result.OrderStatus.ToString();
                        updateOrder = true;
                    }

                    if (updateOrder)
                    {
                        // Marked Modified and stamped before InsertOrUpdateNeweggOrder so the
                        // repository treats it as an update.
                        order.ObjectState = ObjectState.Modified;
                        order.ModifyDate = DateTime.Now;

                        try
                        {
                            using (var orderRp = new OrderRepository())
                            {
                                orderRp.InsertOrUpdateNeweggOrder(order);
                            }
                        }
                        catch (Exception updateOrdErr)
                        {
                            AddError("An error occured while saving tracking for order " + neweggOrderId + ": " + updateOrdErr.GetBaseException().ToString());
                            TaskStatus = TaskStatusEnum.CompletedWithErrors;
                        }
                    }

                    foreach (UpdateOrderStatusInfoResultShipmentPackage packageResponse in response.Result.Shipment.PackageList)
                    {
                        // ToUpper makes the match case-insensitive, so "false" and "False" both
                        // count as failures.
                        if (packageResponse.ProcessResult.ToUpper() == "FALSE")
                        {
                            AddError("Package with tracking no " + packageResponse.TrackingNumber + " failed to save for Newegg Order " + response.Result.OrderNumber + ".  Error Description: " + packageResponse.ProcessResult);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string responseMessage = "";

                // The response is serialized for the error text, in its own try so a serialization
                // failure still leaves the original error recorded.
                try
                {
                    responseMessage = SerializationUtil.XmlSerialize(response);
                }
                catch (Exception ex)
                {
                    AddError("An error occurred serializing XML to string: " + ex.GetBaseException().ToString());
                }

                AddError("An error occurred while trying to ProcessTracking for id " + neweggOrderId + ": " + e.GetBaseException().ToString() + "<br /> ResponseString: " + responseMessage);
                // Unlike other errors, this one also sends a separate email straight away instead
                // of waiting for DoWork's summary.
                Email.SendErrorEmail(e, "VaultProcessor", "NeweggMarketplaceSendTracking.ProcessTracking", "An error occured while trying to process Newegg Tracking Response.");
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
        }

        /// <summary>
        /// Runs method until it completes, sleeping throttledWaitTime after each HTTP 503 or 429
        /// and then trying again, with no cap on attempts. Other WebExceptions are rethrown
        /// unchanged. Any other exception is rethrown as a new Exception carrying the base
        /// exception text.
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
                catch (System.Net.WebException e)
                {
                    var httpResponse = e.Response as System.Net.HttpWebResponse;
                    // A WebException without an HTTP response, or with any other status, is passed
                    // straight up.
                    if (httpResponse == null || (httpResponse.StatusCode != System.Net.HttpStatusCode.ServiceUnavailable && (int)httpResponse.StatusCode != 429))
                        throw;

                    System.Threading.Thread.Sleep(throttledWaitTime);
                    retry = true;
                }
                catch (Exception e)
                {
                    throw new Exception("An error occurred while trying to invote Newegg Tracking Submission: " + e.GetBaseException().ToString());
                }
            } while (retry);
        }        

        #endregion

        #region  Support Methods

        /// <summary>
        /// A serviceUrl template with {0} gets the seller id in its place; for example, "a/{0}/b"
        /// with seller "S1" becomes "a/S1/b".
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
                    saleschannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALES_CHANNEL_ID)).Value);

                    serviceUrl = string.Format(serviceUrl, sellerId);

                    _mwsService = new NeweggMarketplaceWebServiceClient(apiAuthorizationId, secretKey, sellerId, serviceUrl, "PUT");

                    _webServiceSetup = true;
                }
            }
            catch (Exception e)
            {
                AddError("An error occured while setting up the web service.<br />Error: " + e.Message);
                // Rethrown so DoWork's catch marks the task Failed.
                throw;
            }
        }      

        #endregion

        /// <summary>
        /// Parameterless work unit that InvokeRetriable can call repeatedly.
        /// </summary>
        public delegate void RetriableMethodCall();
    }
}
