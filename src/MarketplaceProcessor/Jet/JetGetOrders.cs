/*
 * Pulls Jet orders into the internal order store and keeps stored orders in step with Jet on each
 * scheduled run. DoWork builds the order service, configuration and web client. It then fetches
 * orders at ready_for_pickup and acknowledges those the service stores. It re-checks stored orders
 * that are not complete only when the 15-minute gate on _LastStatusCheck passes, and then runs
 * SyncInternalOrdersWithJet. The fetch methods catch failures per order and record them with
 * AddError rather than throwing. The finally block of DoWork turns any collected errors into one
 * HTML error email and sets the task status and last-run dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.IntegrationLibrary.Jet;
using Calvino.OrderLibrary;

namespace SyteFen.MarketplaceProcessor.Jet
{
    public partial class JetGetOrders : SyteFen.BLL.BaseWorker
    {
        //Starting point for when we last checked the status of Internal Orders
        //If it is null we'll retrieve them all.  If it's less than 15 minutes
        //since last time we checked we won't check
        private DateTime? _LastStatusCheck { get; set; }

        //The object to handle processing of Orders
        JetOrderService orderService;

        /// <summary>
        /// Makes sure TaskErrors exists before any run, because the finally block of DoWork calls
        /// TaskErrors.Any() without a null check.
        /// </summary>
        public JetGetOrders() {
            if (TaskErrors == null)
                TaskErrors = new List<string>();
        }

        /// <summary>
        /// Name of the configuration file given to JetConfigHelper at the start of each DoWork to
        /// build the Jet API settings.
        /// </summary>
        const string ConfigFileName = "3P.Config";

        /// <summary>
        /// Config, webService and orderService are assigned only in DoWork, and the public fetch
        /// methods use them without creating them, so those methods depend on DoWork having run on
        /// this instance first.
        /// </summary>
        ApiConfig Config;
        JetWebServiceClient webService;
        int errorCount;

        public override void DoWork()
        {
            // Rebuilt on every run from the processor user id; both fetch methods hand each
            // fetched Jet order to this instance.
            orderService = new JetOrderService(BLL.General.ProcessorUserId);
            Config = new JetConfigHelper(ConfigFileName, false, "").GetJetConfig();
            webService = new JetWebServiceClient(Config);

            //datetime for now to check since last time
            //if it isn't the first time processor has run
            var now = TaskLastRunDate.HasValue ? TaskLastRunDate.Value : DateTime.Now.AddHours(-1);

            // Captured before any fetching starts, so after a normal run the next run's window
            // begins at this run's start. By contrast `now` holds the previous last-run date, or
            // one hour ago on a first run: a last run at 10:00 gives now = 10:00 even if this run
            // starts at 10:07.
            DateTime newTaskLastRunDate = DateTime.Now;

            try
            {

                LogHelper.LogEnter();

                //get ready orders not previously accepted or all acknowledgment errors
                FetchOrdersByStatus(JetApiOrderStatusEnum.ready_for_pickup);

                // The gate measures against the previous last-run date, not the wall clock. With
                // now = 10:00 and _LastStatusCheck = 9:40 the gap is 20 minutes, so internal
                // orders are re-read and _LastStatusCheck becomes 10:00. With 9:50 the gap is 10
                // and the step is skipped. A fresh instance has no _LastStatusCheck, so its first
                // run always takes this branch.
                if (!_LastStatusCheck.HasValue || (now - _LastStatusCheck.Value).TotalMinutes > 15)
                {
                    FetchInternalOrders();
                    _LastStatusCheck = now;
                }
                // Runs on every pass, whether or not the internal fetch above was skipped.
                SyncInternalOrdersWithJet();

                LogHelper.LogExit();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                AddError("An error occurred while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                // Any message added during the run triggers the email, including the '0 Purchase
                // Orders Found' entry for an empty fetch. Messages are joined as HTML list items.
                // Only an Unkown status is overwritten, so a status set elsewhere during the run
                // is kept.
                if (TaskErrors.Any())
                {
                    var email = new StringBuilder();
                    email.Append("Errors while perofrming jet GetOrders<br />");
                    email.Append("<ul>");
                    foreach (string error in TaskErrors)
                        email.Append("<li>" + error + "</li>");
                    email.Append("</ul>");
                    Email.SendErrorEmail(BLL.General.ProcessorName, "jetGetOrders", email.ToString());
                    if (TaskStatus == BLL.TaskStatusEnum.Unkown)
                        TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                }
                else if(TaskStatus == BLL.TaskStatusEnum.Unkown)
                    TaskStatus = BLL.TaskStatusEnum.Completed;

                // On Failed or Cancelled the last-run dates stay at `now`, the previous window
                // start, so the next run covers the same period again; any other status moves them
                // to the time captured before this run's work began.
                if (TaskStatus == BLL.TaskStatusEnum.Failed || TaskStatus == BLL.TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = now;
                    TaskLastRunDate = now;
                }
                else
                {
                    TaskLastRunFileDate = newTaskLastRunDate;
                    TaskLastRunDate = newTaskLastRunDate;
                }
            }

        }


        /// <summary>
        /// Asks Jet for the URLs of orders in the given status, fetches each order and passes it to
        /// the order service. Outcomes are reported only through AddError, ReportStatus and the
        /// log.
        /// </summary>
        public BLL.TaskStatusEnum FetchOrdersByStatus(JetApiOrderStatusEnum status)
        {
            LogHelper.LogEnter();
            BLL.TaskStatusEnum taskStatus = BLL.TaskStatusEnum.Unkown;
            try
            {
                ReportStatus(0, "Fetching " + status + " Orders");
                LogHelper.LogInfo("Fetching " + status + " Orders");

                string jetResponse = null;


                JetApiOrderUrls orderUrls = webService.GetOrderUrls(status);
                JetApiOrder order = new JetApiOrder();

                if (!string.IsNullOrEmpty(jetResponse))
                {
                    AddError("An error occured getting " + status + " orders: " + jetResponse);
                }

                // A null response or a null URL list is treated as no orders and is recorded as an
                // error entry, which makes DoWork send its error email.
                if (orderUrls == null || orderUrls.order_urls == null)
                {
                    LogHelper.LogInfo("No orders found for jet");
                    AddError("0 Purchase Orders Found");
                }
                else
                {
                    var msg = "Processing " + orderUrls.order_urls.Count().ToString() + " " + status + " Orders";
                    LogHelper.LogInfo(msg);
                    ReportStatus(0, msg);
                    int orderCount = 0;
                    // Each URL has its own try block, so a failing order is logged with its URL
                    // and the loop moves on to the next one.
                    foreach (string orderUrl in orderUrls.order_urls)
                        {
                            try
                            {
                                // Progress goes out on every fifth order: with 12 orders, messages
                                // follow the 5th and the 10th, and none follows the last two.
                                orderCount++;
                                //report status every 5 orders
                                if (orderCount % 5 == 0)
                                {
                                    var orderMsg = orderCount.ToString() + " Orders processed";
                                    LogHelper.LogInfo(orderMsg);
                                    ReportStatus(0, orderMsg);
                                }
                                jetResponse = null;
                                List<string> propErrors = new List<string>();


                                order = webService.GetOrderByOrderUrl(orderUrl);

                                // A null id means the service did not store the order; the reasons
                                // are collected in propErrors.
                                int? orderId = orderService.ProcessJetOrderChanges(order, propErrors);

                                if (order.status == JetApiOrderStatusEnum.ready_for_pickup.ToString() && orderId.HasValue)
                                {
                                    // Accepted Orders are Order Acknowledgement avaiable
                                    // Jet Needs. We need to get that Order Info and let Jet know
                                    // that the order is being fufilled by us
                                    // ready to be processed
                                    orderService.ProcessOrderAck(orderId.Value, ref propErrors);
                                    // After the acknowledgement the same order object goes through
                                    // ProcessJetOrderChanges again, and this second result
                                    // replaces orderId. A failure here is therefore reported by
                                    // the null check below, even if the first call succeeded.
                                    orderId = orderService.ProcessJetOrderChanges(order, propErrors);
                                }
                                if (!orderId.HasValue)
                                {
                                    var err = "An error occured while processing Jet Merchant Order: " + order.merchant_order_id;

                                    propErrors.Add(err);
                                    LogHelper.LogInfo(err);
                                }

                                // All messages for one order go out as a single AddError entry,
                                // one message per line.
                                if (propErrors.Any())
                                {
                                    StringBuilder sb = new StringBuilder();
                                    foreach (string err in propErrors)
                                        sb.AppendLine(err);
                                    AddError(sb.ToString());
                                }

                            }
                            catch (Exception ex)
                            {
                                LogHelper.LogError(ex);
                                AddError("An error occurred process Merchant Order: " + orderUrl + ": " + ex.Message);
                            }
                        }
                }


                LogHelper.LogExit();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                AddError( "An error occured while attemping to FetchInternalOrders. Error: " + ex.Message);

            }

            return taskStatus;
        }

        /// <summary>
        /// Re-checks each stored Jet order whose status is not complete. It first matches the
        /// order's lines to internal data, then fetches the current order from Jet by merchant
        /// order id, and applies the changes when the returned id matches.
        /// </summary>
        public BLL.TaskStatusEnum FetchInternalOrders()
        {
            List<JetOrder> orderIds = null;


            BLL.TaskStatusEnum taskStatus = BLL.TaskStatusEnum.Unkown;
            try
            {
                LogHelper.LogEnter();
                ReportStatus(0, "Fetching Internal Jet Orders for validation");
                // ToList runs inside the using block, so the repository is disposed before any Jet
                // call. ToLower makes the exclusion case-insensitive, so 'Complete' and 'COMPLETE'
                // are both skipped.
                using (var jetOrderRepo = new JetOrderRepository())
                {
                    orderIds = jetOrderRepo.All.Where(o => o.status.ToLower() != "complete").ToList();
                }

                var msg = "Syncing " + orderIds.Count().ToString() + " orders";
                ReportStatus(0, msg);
                LogHelper.LogInfo(msg);

                int orderCount = 0;
                foreach (var orderId in orderIds)
                {
                    JetApiOrder order;

                    try
                    {

                        orderCount++;
                        //report status every 5 orders
                        if (orderCount % 5 == 0)
                        {
                            var orderMsg = orderCount.ToString() + " Orders processed";
                            ReportStatus(0, orderMsg);
                            LogHelper.LogInfo(orderMsg);
                        }

                        string jetResponse = null;

                        // propErrors is created anew for each order and gathers messages from the
                        // line matching and from ProcessJetOrderChanges.
                        List<string> propErrors = new List<string>();

                        //Match the Jet Order Line ID to our Order Line Id
                        orderService.SyncJetOrderLinesWithInternalData(orderId.JetOrderId, ref propErrors);



                        //get jet order status's
                        order = webService.GetOrderWithOutShipmentDetailsByOrderId(orderId.merchant_order_id);
                        if (!string.IsNullOrEmpty(jetResponse))
                        {
                            propErrors.Add(("An error occured getting Merchant Order: " + orderId.merchant_order_id + ": " + jetResponse));
                        }

                        // A returned order with a different merchant_order_id is skipped with no
                        // message; only a null order or a null id is reported as not found.
                        if (order != null && order.merchant_order_id != null)
                        {
                            if (order.merchant_order_id == orderId.merchant_order_id)
                            {
                                if (orderService.ProcessJetOrderChanges(order, propErrors) == null)
                                {
                                    var err = "An error occured while processing Jet Order No " + order.merchant_order_id;
                                    LogHelper.LogInfo(err);
                                    propErrors.Add(err);
                                }

                                // The collected messages are sent only from inside the matching
                                // branch, so line-sync messages for an order that came back
                                // missing or with another id are not passed to AddError.
                                if (propErrors.Any())
                                {
                                    StringBuilder sb = new StringBuilder();
                                    foreach (string err in propErrors)
                                        sb.AppendLine(err);

                                    AddError(sb.ToString());
                                }
                            }
                        }
                        else
                        {
                            var msg2 = "Unable to find Merchant Order: " + orderId.merchant_order_id;
                            LogHelper.LogInfo(msg2);
                            AddError(msg2);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception goes to LogError, while the error entry carries only the
                        // JetOrderId and not the exception message.
                        LogHelper.LogError(ex);
                        var err = "An error occured attempting to Get Jet Order Status info for OrderId " + orderId.JetOrderId.ToString();
                        LogHelper.LogInfo(err);
                        AddError(err);
                    }


                }
                LogHelper.LogExit();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                var err = "An error occured while attemping to FetchInternalOrders. Error: "  + ex.Message;
                LogHelper.LogInfo(err);
                AddError(err);

            }
            return taskStatus;


        }


    }
}
