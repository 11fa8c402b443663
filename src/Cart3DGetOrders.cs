/*
 * Synchronises orders from the 3dCart web service with the local order store on a scheduled run
 * and reports any problems by email. DoWork drives each run: on the first run of a new calendar
 * day it reprocesses orders updated since the last run, on every run it pages through orders in
 * the store's "New" status, and at most about every fifteen minutes it re-checks locally held
 * orders that are not shipped or cancelled. Each fetch method catches its own exceptions and
 * records failures through AddError. The finally block in DoWork turns the collected TaskErrors
 * into the run's status, an error email and the next last-run dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using SyteFen.BLL;
using Calvino.IntegrationLibrary.Cart3D;
using Calvino.OrderLibrary;
using VaultDataLayer.Repositories;

using VaultDbModel;

namespace SyteFen
{
    /// <summary>
    /// A BaseWorker task whose behaviour depends on inherited state: TaskLastRunDate, TaskStatus
    /// and TaskErrors, filled through AddError.
    /// </summary>
    class Cart3DGetOrders : BaseWorker
    {
        List<int> newOrderList;
        /// <summary>
        /// Kept on the instance, so it persists between DoWork calls on the same worker object and
        /// throttles FetchInternalOrders across runs.
        /// </summary>
        DateTime? lastStatusCheck = null;
        public Cart3DGetOrders()
        {
        }

        public override void DoWork()
        {
            newOrderList = new List<int>();

            // The fallback date applies only when the task has never recorded a run; it is parsed
            // with the invariant culture, so month and day order does not depend on the server's
            // culture.
            DateTime taskStart = TaskLastRunDate ?? Convert.ToDateTime("4/16/2015 1:00:00 PM ", System.Globalization.CultureInfo.InvariantCulture);

            DateTime endDate = DateTime.Now;
            try
            {
                // Update sync runs only when the last run began on an earlier calendar date, for
                // example last run 23:50 and now 00:05; runs at 09:00 and 09:10 on the same day
                // skip it.
                if (taskStart.Date != endDate.Date)
                {
                    FetchOrdersUpdatedSince(taskStart);
                }
                // Runs on every pass, after any update sync, so the day's catch-up is processed
                // before new orders are moved to In Process.
                FetchNewOrders();                

                // The gap is measured between run start times. If the last check started at 09:00,
                // a run starting at 09:10 (10 minutes) skips the check and one starting at 09:20
                // (20 minutes) performs it.
                if (!lastStatusCheck.HasValue || (taskStart - lastStatusCheck.Value).TotalMinutes > 15)
                {
                    FetchInternalOrders();
                    // Recorded only after FetchInternalOrders returns; that method catches its own
                    // exceptions, so a check with errors still resets the fifteen-minute window.
                    lastStatusCheck = taskStart;
                }

            }
            catch (Exception ex)
            {
                // An exception here only adds an error; TaskStatus is left as it is, so the
                // finally block can still mark the run CompletedWithErrors.
                AddError("An error occurred while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                // look for errors to figure out the status
                newOrderList = null;

                // TaskErrors holds every message added by AddError during the run, from all of the
                // fetch methods.
                if (TaskErrors.Any())
                {
                    var sb = new StringBuilder();
                    // The message is HTML: a heading line followed by a bulleted list with one
                    // item per recorded error.
                    sb.Append("Errors while perofrming Cart3D GetOrders between " + taskStart.ToString() + " and " + endDate.ToString() + "<br />");

                    sb.Append("<ul>");
                    foreach(var err in TaskErrors)
                    {
                        sb.Append("<li>" + err + "</li>");
                    }
                    sb.Append("</ul>");

                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, "Cart3DGetOrders", sb.ToString());
                    Calvino.EnterpriseLibrary.Email.SendEmail("order-alerts@processor-team.example", null, General.ProcessorEmailAddress, "Cart3DGetOrders Error", sb.ToString());

                    // The status is replaced only when no step has set one already, so a Failed
                    // status set by FetchNewOrders or FetchSpecificOrder is kept.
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

                // set the Last Run Dates
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                    // Failed or cancelled runs store the run's start time, so the next run's
                    // update window begins at the same point again. For example, a failed run from
                    // 10:00 to 10:05 leaves 10:00 as the last run.
                    TaskLastRunFileDate = taskStart;
                    TaskLastRunDate = taskStart;
                }
                else
                {
                    // Successful runs, including those completed with errors, advance the window
                    // to the time captured at the start of DoWork.
                    TaskLastRunFileDate = endDate;
                    TaskLastRunDate = endDate;
                }
            }
        }
        /// <summary>
        /// Re-reads each local 3dCart order that is not Shipped or Canceled from the web service
        /// and passes it through ProcessCart3DOrderChanges, so local statuses follow remote
        /// changes.
        /// </summary>
        private void FetchInternalOrders()
        {
            var svc = new Cart3dWebServiceClient();
            var cart3dOrderService = new Cart3DOrderService(General.ProcessorUserId);
            List<Cart3DOrder> internalOrderStatusList = null;
            try
            {
                // Get all Internal Orders that have should be checked
                ReportStatus(0, "Fetching Internal 3dCart Orders for validation");
                using (var cart3dOrderRepo = new Cart3DOrderRepository())
                {
                    // ToList runs inside the using block, so the list can still be used after the
                    // repository is disposed.
                    internalOrderStatusList = cart3dOrderRepo.All.Where(o => o.OrderStatus != "Shipped" && o.OrderStatus != "Canceled").ToList();
                }

                ReportStatus(0, "Confirming " + internalOrderStatusList.Count().ToString() + " orders");

                // Get the current order status for all orders that are not shipped and check to see if the statuses are the same
                foreach (var internalOrder in internalOrderStatusList)
                {
                    try
                    {
                        string errorMessage = null;
                        var processErrors = new List<string>();
                        // The call can return both an order and an error message; each is handled
                        // on its own, so an order that comes back with a warning is still
                        // processed.
                        var r = svc.GetOrder(internalOrder.Cart3DOrderId, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            AddError("InternalOrderId " + internalOrder.InternalOrderId.ToString() + ": " + errorMessage);
                        }

                        if (r != null)
                        {
                            // A null change id counts as a failed update. Detail messages in
                            // processErrors are joined one per line into a single error entry.
                            var changeId = cart3dOrderService.ProcessCart3DOrderChanges(r, processErrors);
                            if (!changeId.HasValue)
                            {
                                AddError("An error occured while processing 3dCart Order No " + r.OrderID.ToString());
                            }

                            if (processErrors.Any())
                            {
                                var errorSB = new StringBuilder();
                                foreach (var error in processErrors)
                                {
                                    errorSB.AppendLine(error);
                                }
                                AddError(errorSB.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The per-order catch lets the loop continue with the remaining orders;
                        // the message identifies the order by its 3dCart id.
                        AddError("An error occured attempting to Get 3dCart Order Status info for OrderId " + internalOrder.Cart3DOrderId.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while attemping to FetchInternalOrders. Error: " + ex.Message);
            }
            finally
            {
                internalOrderStatusList = null;
                svc = null;
                cart3dOrderService = null;
            }
        }
        /// <summary>
        /// Reprocesses every order the service reports as updated since startDate, collecting
        /// per-order failures as task errors.
        /// </summary>
        private void FetchOrdersUpdatedSince(DateTime startDate)
        {
            var svc = new Cart3dWebServiceClient();
            var cart3dOrderService = new Cart3DOrderService(General.ProcessorUserId);

            ReportStatus(0, "Fetching Orders Updates since " + startDate.ToShortDateString());

            try
            {
                string errorMessage = null;
                var results = new List<Calvino.IntegrationLibrary.Cart3D.Order.Order>();
                // The empty list created on the line above is replaced by the service result. A
                // null result would throw at Count below and end in this method's catch.
                results = svc.GetOrdersUpdatedSince(startDate, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    AddError(errorMessage);
                    errorMessage = null;
                }

                ReportStatus(0, "Processing " + results.Count().ToString() + " orders");

                foreach (var order in results)
                {
                    List<string> processErrors = null;
                    processErrors = new List<string>();

                    var changeId = cart3dOrderService.ProcessCart3DOrderChanges(order, processErrors);
                    if (!changeId.HasValue)
                    {
                        AddError("An error occured while processing 3dCart Order No " + order.OrderID.ToString());
                    }

                    if (processErrors.Any())
                    {
                        var errorSB = new StringBuilder();
                        foreach (var error in processErrors)
                        {
                            errorSB.AppendLine(error);
                        }
                        AddError(errorSB.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                 // Unlike FetchNewOrders, this catch does not change TaskStatus, so the run can
                 // still finish as CompletedWithErrors.
                 AddError("An error occured while attempting to FetchOrdersUpdatesSince " + startDate.ToShortDateString() + ". Error: " + ex.Message);
            }
            finally
            {
                svc = null;
                cart3dOrderService = null;
            }
        }
        /// <summary>
        /// Reads new orders through the SOAP call and reports progress after every fifth item. A
        /// null response is recorded as an error, and an exception marks the task Failed.
        /// </summary>
        private void FetchNewOrdersSoapApi()
        {
            var errors = new List<string>();
            try
            {
                string errorMessage = null;
                var cart3dOrderService = new Cart3DOrderService(General.ProcessorUserId);

                var svc = new Cart3dWebServiceClient();
            
                 ReportStatus(0, "Fetching New 3dCart Order Updates - SOAP API");
                 var r = svc.GetNewOrdersUsingSoapApi(out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    AddError(errorMessage);
                    errorMessage = null;
                }

                if (r != null)
                {
                    int cnt = 0;
                    int ndx = 0;
                    int ttl = r.Items.Count();
                    ReportStatus(ndx, ttl.ToString() + " New Orders to Process - SOAP API");

                    foreach (var order in r.Items)
                    {
                        cnt++;
                        if (cnt % 5 == 0)
                        {
                            ReportStatus(0, cnt.ToString() + " Orders processed - SOAP API");
                        }

                        var processErrors = new List<string>();
                        int? changeId = null;

                        if (!changeId.HasValue)
                        {
                            AddError("An error occured while processing 3dCart Order No " + order.OrderID.ToString());
                        }

                        if (processErrors.Any())
                        {
                            AddError(string.Join(System.Environment.NewLine, processErrors));
                        }
                    }
                }
                else
                {
                    AddError("Response is null");
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while attemping to FetchNewOrdersSoapApi. Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Pages through orders with the "New" status, processes each one, and moves it to "In
        /// Process". Moved orders also get a Signifyd case and are re-fetched. Orders with a CBA
        /// transaction move only when one transaction has the ready-to-ship method.
        /// </summary>
        private void FetchNewOrders()
        {
            var errors = new List<string>();
            List<Calvino.IntegrationLibrary.Cart3D.Order.Order> results = null;
            Cart3dWebServiceClient svc = null;
            Cart3DOrderService cart3dOrderService = null;
            try
            {
                string errorMessage = null;
                cart3dOrderService = new Cart3DOrderService(General.ProcessorUserId);
                svc = new Cart3dWebServiceClient();
            
                ReportStatus(0, "Fetching New 3dCart Order Updates");

                // get the status id for new orders
                var newStatusId = cart3dOrderService.Cart3DOrderStatuses.Where(s => s.Value.ToUpper() == "NEW").SingleOrDefault().Key;
                // The status id comes from the service's status map by a case-insensitive match on
                // "NEW". It is used both for the count and for every page request.
                var cart3DOrderCnt = svc.GetOrderCountByStatusId(newStatusId, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    AddError(errorMessage);
                    errorMessage = null;
                }


                // A null count means nothing was returned, and only a status message is reported.
                // A count of zero enters this branch, but the while loop then does not run.
                if (cart3DOrderCnt.HasValue)
                {
                    ReportStatus(0, cart3DOrderCnt.Value.ToString() + " New Orders to Process");

                    var ndx = 1;
                    int pageSize = 10;
                    int cnt = 0;
                    int moved = 0;
                    // cnt counts orders handled and moved counts orders moved to In Process. The
                    // loop stops when cnt reaches the initial count or when a page comes back
                    // empty.
                    while(cnt < cart3DOrderCnt)
                    {
                        // Moved orders no longer have the New status, so the next start index goes
                        // back by that number. After 10 orders with 7 moved, ndx is 10 - 7 + 1 =
                        // 4, because the 3 unmoved orders still hold positions 1 to 3.
                        ndx = cnt - moved + 1;
                        results = svc.GetOrdersByStatusId(newStatusId, ndx, pageSize, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            AddError(errorMessage);
                            errorMessage = null;
                        }

                        // A null or empty page ends paging early, even if cnt is still below the
                        // reported count. This prevents looping with the same index.
                        if (results != null && results.Any())
                        {
                            foreach (var order in results)
                            {
                                cnt++;
                                if (cnt % 5 == 0)
                                {
                                    ReportStatus(0, cnt.ToString() + " Orders processed");
                                }
                                var processErrors = new List<string>();
                                var changeId = cart3dOrderService.ProcessCart3DOrderChanges(order, processErrors);
                                if (!changeId.HasValue)
                                {
                                    AddError("An error occured while processing 3dCart Order No " + order.OrderID.ToString());
                                }
                                else
                                {
                                    string txnErrorMessage = null;
                                    var txtSuccess = false;
                                    // Orders with a CBA transaction are handled only if one of
                                    // those transactions has the ready-to-ship method. Other CBA
                                    // orders keep txtSuccess false, are not moved, and keep their
                                    // place in the New list.
                                    if (order.TransactionList != null
                                        && order.TransactionList.Where(l => l.TransactionType == "CBA").Any())
                                    {
                                        if (order.TransactionList.Where(l => l.TransactionMethod == "Amazon CBA - Ready to Ship").Any())
                                        {
                                            // Ready-to-ship CBA orders are set to "New" first, and
                                            // only if that update succeeds do they go on to "In
                                            // Process" below.
                                            if (svc.UpdateOrderStatus(order.InvoiceNumber.ToString(), "New", out txnErrorMessage))
                                            {
                                                txtSuccess = true;
                                            }
                                            else
                                            {
                                                AddError("OrderId " + order.OrderID.ToString() + ": Update 3dCart Order Status to  failed");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Orders without a CBA transaction go straight to the In
                                        // Process update.
                                        txtSuccess = true;
                                    }

                                    if (txtSuccess)
                                    {
                                        if (svc.UpdateOrderStatus(order.InvoiceNumber.ToString(), "In Process", out txnErrorMessage))
                                        {
                                            // Counted only after a successful status update,
                                            // because only those orders leave the New list and
                                            // change the paging offset.
                                            moved++;
                                            try
                                            {
                                                string signifydErrorMessage = null;
                                                // Signifyd problems, whether returned as a message
                                                // or thrown, go into processErrors and do not stop
                                                // the order from being re-fetched below.
                                                cart3dOrderService.CreateCart3DOrderSignifydCase(order.OrderID, General.ProcessorUserId, out signifydErrorMessage);

                                                if (!string.IsNullOrEmpty(signifydErrorMessage))
                                                {
                                                    processErrors.Add("OrderId " + order.OrderID.ToString() + ": " + signifydErrorMessage);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                processErrors.Add("Error creating signifyd case or sending email for OrderId " + order.OrderID.ToString());
                                            }

                                            // fetch specific will re-update statuses
                                            FetchSpecificOrder(order.OrderID);
                                        }
                                        else
                                        {
                                            AddError("OrderId " + order.OrderID.ToString() + ": Update 3dCart Order Status to " + "In Process" + " failed");
                                        }

                                        // txnErrorMessage holds whatever the most recent
                                        // UpdateOrderStatus call returned, so it is recorded
                                        // whether that update succeeded or failed.
                                        if (!string.IsNullOrEmpty(txnErrorMessage))
                                        {
                                            processErrors.Add(txnErrorMessage);
                                        }
                                    }
                                }

                                if (processErrors.Any())
                                {
                                    AddError(string.Join(System.Environment.NewLine, processErrors));
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    } 
                }
                else
                {
                    ReportStatus(0, "No new orders to process");
                }
               
            }
            catch (Exception ex)
            {
                AddError("An error occured while attemping to FetchOrders. Error: " + ex.Message);
                // Setting Failed makes DoWork keep the last-run dates at this run's start.
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                results = null;
                svc = null;
                cart3dOrderService = null;
            }
        }

        /// <summary>
        /// Fetches one order by its 3dCart id and applies its changes locally. FetchNewOrders calls
        /// it after moving an order to In Process.
        /// </summary>
        private void FetchSpecificOrder(int cart3dOrderId)
        {
            string errorMessage = null;
            Calvino.IntegrationLibrary.Cart3D.Order.Order result = null;
            Cart3DOrderService cart3dOrderService = null;
            
            try
            {
                cart3dOrderService = new Cart3DOrderService(General.ProcessorUserId);
                var svc = new Cart3dWebServiceClient();

                ReportStatus(0, "Fetching & Processing Specific 3dCart Order Update for OrderId " + cart3dOrderId.ToString());
                // Any service error message is recorded, but processing goes ahead whenever an
                // order object was returned.
                result = svc.GetOrder(cart3dOrderId, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    AddError(errorMessage);
                    errorMessage = null;
                }

                if (result != null)
                {
                    List<string> processErrors = null;
                    processErrors = new List<string>();

                    var changeId = cart3dOrderService.ProcessCart3DOrderChanges(result, processErrors);
                    if (!changeId.HasValue)
                    {
                        AddError("An error occured while processing 3dCart Order No " + result.OrderID.ToString());
                    }

                    if (processErrors.Any())
                    {
                        var errorSB = new StringBuilder();
                        foreach(var error in processErrors)
                        {
                            errorSB.AppendLine(error);
                        }
                        AddError(errorSB.ToString());
                    }
                }
                else
                {
                    // A null result is reported with the requested id, because there is no order
                    // object to read an id from.
                    AddError("OrderId " + cart3dOrderId.ToString() + " Not found in 3dCart");
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while attemping to FetchOrders. Error: " + ex.Message);
                // An exception here marks the whole task Failed, even though FetchNewOrders goes
                // on to the next order.
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                result = null;
                errorMessage = null;
                cart3dOrderService = null;
            }
        }
    }
}
