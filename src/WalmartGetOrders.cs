/*
 * Pulls marketplace purchase orders into the local order store, acknowledges new ones and keeps
 * open ones in step with the remote status. Each DoWork run reloads settings, builds the
 * web-service client and order service, and first pages through remote orders in "Created" status.
 * It then runs the acknowledgement pass, and at most every 30 minutes re-fetches local Unshipped
 * and Partially Shipped orders one by one. Every per-order refresh goes through
 * FetchSpecificOrder, which fills a per-run skip list of orders that must not be acknowledged.
 * Errors are collected through AddError rather than thrown, and if any exist they are mailed as
 * one HTML list when the run ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvino.IntegrationLibrary.Walmart;
using Calvino.IntegrationLibrary.Walmart.PurchaseOrderV3;
using Calvino.OrderLibrary;
using VaultDbModel;
using VaultDataLayer.Repositories;
using Calvino.EnterpriseLibrary;
using System.Text;
using Order = Calvino.IntegrationLibrary.Walmart.PurchaseOrderV3.Order;

namespace SyteFen
{
    /// <summary>
    /// Background task worker; the base class supplies the task dates, status, error list, progress
    /// reporting and cancellation flag used throughout.
    /// </summary>
    class WalmartGetOrders : BLL.BaseWorker
    {
        /// <summary>
        /// Passed unchanged to ProcessWalmartOrderChanges for every order processed, whether
        /// fetched by page or singly.
        /// </summary>
        double _DefaultEarningsMultiplier = 0.88;
        /// <summary>
        /// Kept on the instance, so it survives between DoWork runs of the same worker and paces
        /// the 30-minute status recheck; null forces a recheck on the first run.
        /// </summary>
        DateTime? _LastStatusCheck = null;
        /// <summary>
        /// Both service objects are created lazily in DoWork and set back to null in its finally
        /// block, so every run builds them from freshly read settings.
        /// </summary>
        WalmartWebServiceClient _WalmartWebServiceClient = null;
        WalmartOrderService _WalmartOrderService = null;

        public WalmartGetOrders() : base()
        {
        }

        private string WalmartApiHost = null;
        private string WalmartPrivateKey = null;
        private string WalmartConsumerId = null;
        private string WalmartConsumerChannelType = null;
        /// <summary>
        /// When true, order changes are not written and nothing is acknowledged; each skipped step
        /// is recorded as an error, so a test run always ends CompletedWithErrors and sends the
        /// alert mail.
        /// </summary>
        private bool _testMode = false;
        /// <summary>
        /// Purchase order ids whose refresh failed before acknowledgement; AcknowledgeOrders skips
        /// them. Recreated empty by PopulateProperties, so it only covers the current run.
        /// </summary>
        private List<string> WalmartOrdersToSkipAcknowledgement;


        public override void DoWork()
        {
            DateTime CurrentRunDate;
            // With no previous run recorded, the run date is twelve hours before now; TimeSpan(0,
            // -12, 0, 0) is days, hours, minutes, seconds.
            if (TaskLastRunDate == null)
                CurrentRunDate = DateTime.Now.Add(new TimeSpan(0, -12, 0, 0));
            else
                CurrentRunDate = TaskLastRunDate.Value;
            // Captured before any work, so the date recorded at the end is the start of this run,
            // not its finish.
            DateTime CurrentDate = DateTime.Now;

            // Must run before the client is built and before any fetch, because it supplies the
            // connection settings and creates the skip list that FetchSpecificOrder and
            // AcknowledgeOrders use.
            PopulateProperties();
            // Set the webservice options from the settings

            // Create a load of objects so the methods can be reused
            if (_WalmartWebServiceClient == null)
            {
                _WalmartWebServiceClient = new WalmartWebServiceClient(WalmartApiHost, WalmartConsumerId, WalmartPrivateKey, WalmartConsumerChannelType);
            }

            if (_WalmartOrderService == null)
            {
                _WalmartOrderService = new WalmartOrderService(BLL.General.ProcessorUserId);
            }
            try
            {

                // Orders fetched here are written locally first, so the acknowledgement pass below
                // can find them through the repository.
                FetchAllOrdersByStatus("Created");
                if (_testMode)
                {
                    AddError("TEST MODE - not performing acknowledge orders");
                }
                else
                {
                    AcknowledgeOrders();
                }

                // Every 30 minutes, double check to see if orders in the Unshipped status need to be updated
                // This is in place to keep our system up to date with the latest order staus changes
                if (!_LastStatusCheck.HasValue || (CurrentRunDate - _LastStatusCheck.Value).TotalMinutes > 30)
                {
                    FetchInternalOrders("Unshipped");
                    FetchInternalOrders("Partially Shipped");
                    _LastStatusCheck = CurrentRunDate;
                }
            }
            catch (Exception e)
            {
                AddError("An error occurred while DoWork." +
                            "<br />" +
                            "Error: " + e.Message +
                            "<br />" +
                            "Base Exception: " + e.GetBaseException().ToString() + Environment.NewLine);
            }
            finally
            {
                // If there are errors during this process, report them
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string err in TaskErrors)
                    {
                        sb.Append("<li>" + err + "</li>");
                    }
                    sb.Append("</ul>");

                    Calvino.EnterpriseLibrary.Email.SendEmail("alerts@orders.example", null, BLL.General.ProcessorEmailAddress, "Walmart Get Orders Error", sb.ToString(), false, null);

                    // Only an Unkown status is replaced, so a Cancelled or Failed status set
                    // during the run is kept.
                    if (TaskStatus == BLL.TaskStatusEnum.Unkown)
                        TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == BLL.TaskStatusEnum.Unkown)
                        TaskStatus = BLL.TaskStatusEnum.Completed;
                }

                // A failed or cancelled run does not advance the recorded run dates; they are
                // written back with the value this run started from.
                if (TaskStatus == BLL.TaskStatusEnum.Failed || TaskStatus == BLL.TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = CurrentRunDate;
                    TaskLastRunDate = CurrentRunDate;
                }
                else
                {
                    TaskLastRunFileDate = CurrentDate;
                    TaskLastRunDate = CurrentDate;
                }

                // Clearing these makes the null checks at the start of DoWork build new instances
                // next time.
                _WalmartWebServiceClient = null;
                _WalmartOrderService = null;
            }
        }

        #region WalmartOrdersAPIMethods
        /// <summary>
        /// Loads local orders in the given status, then refreshes each one from the remote service
        /// through FetchSpecificOrder. Cancellation stops the loop and marks the task Cancelled;
        /// any exception is logged and ends the pass.
        /// </summary>
        private void FetchInternalOrders(string status)
        {
            try
            {
                ReportStatus(0, "Fetching Internal Walmart Orders in " + status + " status for updates");
                List<WalmartOrder> Orders = null;
                using (WalmartOrderRepository WalmartOrderRepository = new WalmartOrderRepository())
                {
                    // ToList materialises the orders while the repository is still open, before
                    // the using block disposes it.
                    Orders = WalmartOrderRepository.GetOrdersByStatus(status).ToList();
                }

                if (Orders != null)
                {
                    int count = 0;
                    ReportStatus(0, "Confirming " + Orders.Count().ToString() + " orders");
                    foreach (WalmartOrder walmartOrder in Orders)
                    {
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + count.ToString() + " records were processed out of " + Orders.Count().ToString() + " Orders");
                            TaskStatus = BLL.TaskStatusEnum.Cancelled;
                            break;
                        }

                        // Progress is reported every fifth order and never before the first; with
                        // count 5 it reports "5 Orders processed" before handling the sixth.
                        if (count % 5 == 0 && count != 0)
                            ReportStatus(0, count.ToString() + " Orders processed");
                        count++;

                        // If the Order is created, we need to ensure that it's not in the parental flow.  If its in parental, we need to pull the newly updated record and act accordingly
                        if (status.ToUpper() == "CREATED")
                        {
                            FetchSpecificOrder(walmartOrder.PurchaseOrderId, true);
                        }
                        else
                        {
                            FetchSpecificOrder(walmartOrder.PurchaseOrderId, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AddError("An error occurred while FetchInternalOrders " +
                            "<br />" +
                            "Error: " + e.Message +
                            "<br />" +
                            "Base Exception: " + e.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Refreshes every locally Created order, reloads those still Created, and sends an
        /// acknowledgement for each one not in the skip list. A service error skips that order; a
        /// non-null response triggers a refetch so the local status catches up.
        /// </summary>
        private void AcknowledgeOrders()
        {
            try
            {
                // re-run the Created flow to make sure we are acknowledging brand new PO
                FetchInternalOrders("Created");

                // Get the list again, as they should have been moved to "Acknowledged" at this point and there's no reason to acknowledge already releases orders.
                List<WalmartOrder> Orders = null;
                using (WalmartOrderRepository WalmartOrderRepository = new WalmartOrderRepository())
                {
                    // Orders that the refresh already moved out of "Created" drop out of this
                    // second query.
                    Orders = WalmartOrderRepository.GetOrdersByStatus("Created").ToList();
                }
                ReportStatus(0, "Acknowledging " + Orders.Count().ToString() + " Orders");

                if (Orders.Any())
                {
                    foreach (WalmartOrder walmartOrder in Orders)
                    {
                        // Let's make sure that this pruchase order number didn't not acknowledge successfully
                        if (WalmartOrdersToSkipAcknowledgement.Where(o => o == walmartOrder.PurchaseOrderId).Any())
                        {
                            AddError("Cannot acknowledge order as we failed the create status verification");
                            continue;
                        }

                        string serviceResponseError = null;

                        List<string> updateErrors = new List<string>();
                        // The acknowledgement is judged by the out error string first; a null
                        // result with no error text just moves on to the next order.
                        Order confirm = _WalmartWebServiceClient.AcknowledgePurchaseOrder(walmartOrder.PurchaseOrderId, out serviceResponseError);

                        if (!String.IsNullOrEmpty(serviceResponseError))
                        {
                            AddError("An error occured while acknowledging Purchase Order Id " + walmartOrder.PurchaseOrderId + ": " + serviceResponseError);
                            continue;
                        }

                        if (confirm != null)
                        {
                            // Refetch the order to ensure that it's moved to the "Acknowledged" status.
                            FetchSpecificOrder(walmartOrder.PurchaseOrderId, false);

                            if (updateErrors.Any())
                            {
                                AddError("Error Processing Purchase Order Id " + confirm.purchaseOrderId + ".  Errors: " + String.Join("<br />", updateErrors.ToArray()));
                                continue;
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                AddError("An error occurred while AcknowledgeOrders " +
                           "<br />" +
                           "Error: " + e.Message +
                           "<br />" +
                           "Base Exception: " + e.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Pages through remote orders in the given status that were created since yesterday, and
        /// passes each one to the order service for a local update. Paging follows the cursor the
        /// service returns until it comes back empty or the task is cancelled.
        /// </summary>
        private void FetchAllOrdersByStatus(string status)
        {
            try
            {
                // To solve an issue on Walmart's side, we need to call the web service a few more times when encountering "System encountered some internal error."
                // We will wait 1 seconds and retry up to 5 times
                int serviceRetryCount = 0;

                string serviceResponseError = null;


                string cursorString = null;
                string createdStartDateString = null;
                string nextCursorString = null;

                DateTime orderStatusStartDate = DateTime.Now;
                orderStatusStartDate = orderStatusStartDate.AddDays(-1);
                // Only the date part is sent, so the window starts at midnight of the previous
                // day, for example "2024-03-09" when run any time on the 10th.
                createdStartDateString = orderStatusStartDate.ToString("yyyy-MM-dd");

                ordersListType responseOrdersList = null;

                ReportStatus(0, "Fetching Walmart Orders in status of " + status + " created since " + createdStartDateString);

                int counter = 0;
                // Set from the first page's total and then left alone, so the "Processing N
                // Orders" message appears once per call.
                int? ordersCount = null;

                // While there are more orders to be requested
                do
                {
                    // Cleared each page, so a failed call can't leave the previous page in place.
                    responseOrdersList = null;

                    // Fetch the next batch of orders from the Walmart API
                    bool tryGetListAgain = true;
                    while (tryGetListAgain)
                    {
                        responseOrdersList = _WalmartWebServiceClient.GetPurchaseOrdersByStatus(status, createdStartDateString, cursorString, nextCursorString, out serviceResponseError);
                        if (responseOrdersList == null && !String.IsNullOrEmpty(serviceResponseError))
                        {
                            // Only this exact message is retried; any other error leaves the retry
                            // loop at once, with the error still set so it is thrown below.
                            if (serviceResponseError == "System encountered some internal error.")
                                serviceRetryCount++;
                            else
                                break;

                            // The count is not reset between pages, so the retry limit covers the
                            // whole call. Within one page, four internal errors bring four retries
                            // and waits, and a fifth gives up.
                            if (serviceRetryCount == 5)
                            {
                                tryGetListAgain = false;
                            }
                            else
                            {
                                ReportStatus(0, serviceResponseError + Environment.NewLine + " Retry." + Environment.NewLine);
                                SleepThread(1);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Every unrecovered service error ends up here; the catch at the bottom logs
                    // it and the remaining pages are not requested.
                    if (!String.IsNullOrEmpty(serviceResponseError))
                    {
                        throw new Exception(serviceResponseError);
                    }

                    // Setup the cursor for the next order to begin at
                    if (responseOrdersList == null)
                    {
                        ReportStatus(0, "0 Orders to Process");
                        break;
                    }

                    if (ordersCount == null)
                    {
                        ReportStatus(0, "Processing " + responseOrdersList.meta.totalCount.ToString() + " Orders");
                        ordersCount = responseOrdersList.meta.totalCount;
                    }

                    // An empty next cursor makes this the last page through the loop condition.
                    nextCursorString = responseOrdersList.meta.nextCursor.ToStringForDatabase();

                    // Process each of the orders
                    List<string> updateErrors = new List<string>();

                    // The counter carries across pages, so the progress messages count orders for
                    // the whole status, not per page.
                    foreach (Order order in responseOrdersList.elements)
                    {
                        ReportStatus(0, "Processing PO " + order.purchaseOrderId);
                        // Breaking here only leaves the current page; the loop condition also
                        // checks the cancellation flag, so no further page is requested.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + counter.ToString() + " records were processed out of " + responseOrdersList.meta.totalCount.ToString() + " Orders");
                            TaskStatus = BLL.TaskStatusEnum.Cancelled;
                            break;
                        }

                        if (counter % 5 == 0 && counter != 0)
                            ReportStatus(0, counter.ToString() + " Orders processed");
                        counter++;

                        // Update in the database
                        if (_testMode)
                        {
                            AddError("TEST MODE - will not process order");
                        }
                        else
                        {
                            // The out parameter replaces the list on every call, so the check
                            // below only sees errors for this order. In test mode the list stays
                            // the empty one created above.
                            _WalmartOrderService.ProcessWalmartOrderChanges(order, _DefaultEarningsMultiplier, out updateErrors);
                        }

                        if (updateErrors.Any())
                        {
                            AddError("Error Processing Purchase Order Id " + order.purchaseOrderId + ".  Errors: " + String.Join("<br />", updateErrors.ToArray()));
                            continue;
                        }
                    }
                }
                while (!String.IsNullOrEmpty(nextCursorString) && !Worker.CancellationPending); // Continue until we reach the end
            }
            catch (Exception e)
            {
                AddError("An error occurred while GetAllOrdersByStatus " + status + "<br />" +
                            "Error: " + e.Message +
                            "<br />" +
                            "Base Exception: " + e.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Fetches one purchase order by id and applies it through the order service. When
        /// preAcknowledgement is true, a service error or processing errors put the id on the skip
        /// list; any exception puts it there whatever the flag.
        /// </summary>
        private void FetchSpecificOrder(string purchaseOrderId, bool preAcknowledgement)
        {
            try
            {
                ReportStatus(0, "Fetching Walmart Order :" + purchaseOrderId);
                string serviceResponseError = null;


                // A non-empty error string means the returned order is not used; the method logs
                // it and returns before any processing.
                Order order = _WalmartWebServiceClient.GetPurchaseOrder(purchaseOrderId, out serviceResponseError);
                if (!String.IsNullOrEmpty(serviceResponseError))
                {
                    AddError("An error occurred while GetSpecificOrder PO + " + purchaseOrderId + ": " + serviceResponseError);
                    if(preAcknowledgement)
                        WalmartOrdersToSkipAcknowledgement.Add(purchaseOrderId);
                    return;
                }

                // Process the order
                List<string> updateErrors = new List<string>();

                // In test mode the order is fetched but not written, and updateErrors stays empty,
                // so nothing is added to the skip list.
                if (_testMode)
                {
                    AddError("TEST MODE - will not process order");
                }
                else
                {
                    _WalmartOrderService.ProcessWalmartOrderChanges(order, _DefaultEarningsMultiplier, out updateErrors);
                }
                if (updateErrors.Any())
                {
                    AddError("Error Processing Purchase Order Id " + purchaseOrderId + ".  Errors: " + String.Join("<br />", updateErrors.ToArray()));
                    if (preAcknowledgement)
                        WalmartOrdersToSkipAcknowledgement.Add(purchaseOrderId);
                    return;
                }
            }
            catch (Exception e)
            {
                AddError("An error occurred while GetSpecificOrder PO + " + purchaseOrderId + ".<br />" +
                            "Error: " + e.Message +
                            "<br />" +
                            "Base Exception: " + e.GetBaseException().ToString());
                // Added regardless of preAcknowledgement, so an order that threw during any
                // refresh in this run is also held back from acknowledgement.
                WalmartOrdersToSkipAcknowledgement.Add(purchaseOrderId);
            }
        }
        #endregion WalmartOrdersAPIMethods


        /// <summary>
        /// Reads the connection settings on every run, so settings changes take effect on the next
        /// DoWork without a restart.
        /// </summary>
        private void PopulateProperties()
        {
            WalmartPrivateKey = Properties.Settings.Default.WalmartPrivateKey;
            WalmartApiHost = Properties.Settings.Default.WalmartApiUrl;
            WalmartConsumerChannelType = Properties.Settings.Default.WalmartConsumerChannelType;
            WalmartConsumerId = Properties.Settings.Default.WalmartConsumerId;
            // Replacing the list, rather than adding to the old one, clears skip entries left from
            // the previous run.
            WalmartOrdersToSkipAcknowledgement = new List<string>();
        }
    }
}
