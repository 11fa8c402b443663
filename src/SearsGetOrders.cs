/*
 * Pulls purchase orders from a remote web service and passes each one to
 * SearsOrderService.ProcessSearsOrderChanges, running as a scheduled BaseWorker task. DoWork runs
 * up to three passes in order: orders updated across a date range (only when the run spans a date
 * change), every order in the "New" status, and, at most once every 15 minutes, a re-check of each
 * locally stored order that is still open. Each pass creates its own web service client and order
 * service and collects problems through AddError instead of throwing. DoWork's finally block
 * emails any collected errors, settles TaskStatus and moves the last-run dates forward.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Calvino.EnterpriseLibrary;
using SyteFen;
using SyteFen.BLL;
using Calvino.OrderLibrary;
using VaultDataLayer.Repositories;
using Calvino.IntegrationLibrary.Sears;
using VaultDbModel;
using Calvino.OrderLibrary.Entities.Sears;
using Calvino.Workflow.DataModel;
using System.Collections.Generic;
using Calvino.Workflow.Entities;
using Calvino.Workflow.Entities.Config;
using RestSharp;
using RestSharp.Authenticators;
using Calvino.IntegrationLibrary.Sears.PurchaseOrder;

namespace SyteFen
{
    /// <summary>
    /// Any state carried from one DoWork call to the next is held in the instance fields below, so
    /// it lasts only as long as this worker object does.
    /// </summary>
    class SearsGetOrders : SyteFen.BLL.BaseWorker
    {
        /// <summary>
        /// Time of the last internal-order check, used to throttle FetchInternalOrders; null until
        /// the first check, which makes that first DoWork call always run it.
        /// </summary>
        DateTime? _LastStatusCheck = null;
        /// <summary>
        /// Created lazily in DoWork; the fetch methods do not use it, since each builds its own
        /// client.
        /// </summary>
        Calvino.IntegrationLibrary.Sears.SearsWebServiceClient _SearsWebServiceClient = null;

        public SearsGetOrders()
        {

        }

        public override void DoWork()
        {
            // The window starts where the previous run ended; when no last-run date exists, a
            // fixed start date is used instead.
            DateTime startDateTime = TaskLastRunDate == null ? new DateTime(2016, 3, 25, 13, 0, 0) : TaskLastRunDate.Value;
            DateTime endDateTime = DateTime.Now;

            if (_SearsWebServiceClient == null)
            {
                _SearsWebServiceClient = new Calvino.IntegrationLibrary.Sears.SearsWebServiceClient();
            }

            try
            {
                // The date-range pass runs only when the window crosses a calendar date, e.g.
                // previous end 23:50 and now 00:05 on the next day; runs within one day skip it
                // and rely on the "New" status fetch.
                if (startDateTime.Date != endDateTime.Date)
                {
                    //get orders for yesterday of updated since date to date
                    FetchOrdersUpdatedSince(startDateTime, endDateTime);

                }

                //Get all New orders
                FetchOrdersByStatus("New");

                //once for each new load so that we don't consume all of Sears bandwidth
                if (!_LastStatusCheck.HasValue || ((startDateTime - _LastStatusCheck.Value).TotalMinutes > 15))
                {

                    // Throttle check: with a last check at 10:00, a run starting 10:10 (10
                    // minutes) skips this and one starting 10:20 (20 minutes, more than 15) runs
                    // it; the gap is measured from startDateTime, not from the current time.
                    FetchInternalOrders();

                    // Recorded only after FetchInternalOrders returns, which it always does
                    // because it catches its own exceptions.
                    _LastStatusCheck = startDateTime;

                }

            }
            catch (Exception ex)
            {
                // Only failures that escape the pass methods land here; once logged, the finally
                // block below still runs and reports them with everything else.
                AddError(string.Format("An error occurred while DoWork.<br />Error: {0}", ex.Message));
            }
            finally
            {
                // Errors from all passes are gathered into one HTML list and sent in a single
                // email, with each error's text inserted unchanged as a list item.
                if (TaskErrors.Any())
                {
                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Append("Errors while perofrming sears GetOrders<br />");
                    strBuilder.Append("<ul>");

                    foreach (string error in TaskErrors)
                    {
                        strBuilder.Append("<li>" + error + "</li>");
                    }

                    strBuilder.Append("</ul>");

                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, "SearsGetOrders", strBuilder.ToString());
                    // A status already set elsewhere is kept; only the initial Unkown value is
                    // replaced.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // A failed or cancelled run keeps the last-run dates at the window start so the
                // next run fetches the same window again; any other outcome, including
                // CompletedWithErrors, advances them to endDateTime.
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = startDateTime;
                    TaskLastRunDate = startDateTime;
                }
                else
                {
                    TaskLastRunFileDate = endDateTime;
                    TaskLastRunDate = endDateTime;
                }
            }
        }

        #region "private methods"

        /// <summary>
        /// Fetches every purchase order the service reports with the given status and processes
        /// each one; the status string goes to the client unchanged.
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum FetchOrdersByStatus(string status)
        {

            Calvino.IntegrationLibrary.Sears.SearsWebServiceClient searsWebServiceClient = new Calvino.IntegrationLibrary.Sears.SearsWebServiceClient();
            SearsOrderService searsOrderService = new SearsOrderService(SyteFen.BLL.General.ProcessorUserId);
            SyteFen.BLL.TaskStatusEnum retStatus = SyteFen.BLL.TaskStatusEnum.Unkown;
            try
            {
                ReportStatus(0, string.Format("Fetching {0} Orders", status));

                string error = null;

                // The client reports a failure through the ref error string rather than an
                // exception.
                var result = searsWebServiceClient.GetPurchaseOrdersByStatus(status, ref error);

                // A reported error does not stop processing: if a result still came back, its
                // orders are handled below.
                if (!string.IsNullOrEmpty(error))
                {
                    AddError(string.Format("An error occured getting {0} orders: {1}", status, error));
                }

                if (result != null && result.purchaseorder != null)
                {
                    // A null result or a null purchaseorder collection is treated as zero orders
                    // and reported as such in the else branch.
                    ReportStatus(0, String.Format("Processing {0} {1} Orders", result.purchaseorder.Count(), status));
                    int i = 0;
                    foreach (Calvino.IntegrationLibrary.Sears.PurchaseOrder.potype item in result.purchaseorder)
                    {
                        // Per-order try/catch, so an exception on one purchase order is logged
                        // with its number and the loop moves on to the next.
                        try
                        {
                            i++;

                            // Progress is reported every fifth order; i is counted before
                            // processing, so "5 Orders processed" appears as the fifth order
                            // starts.
                            if (i % 5 == 0)
                            {
                                ReportStatus(0, String.Format("{0} Orders processed", i));
                            }

                            error = null;
                            List < string > errors = new List<string>();

                            // A null return from ProcessSearsOrderChanges counts as failure; the
                            // method can also add its own messages to the errors list it is given.
                            if (!searsOrderService.ProcessSearsOrderChanges(item, errors).HasValue)
                            {
                                errors.Add(string.Format("An error occured while processing Sears Order No {0}", item.ponumberwithdate));
                            }

                            // All messages for one order are joined with line breaks into a single
                            // AddError entry, so each order yields at most one entry.
                            if(errors.Any())
                            {
                                StringBuilder strBuilder = new StringBuilder();

                                foreach(string err in errors)
                                {
                                    strBuilder.AppendLine(err);
                                }

                                AddError(strBuilder.ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            AddError(string.Format("An error occurred process PO {0}: {1}", item.ponumberwithdate, ex.Message));
                        }

                    }


                }
                else
                {
                    ReportStatus(0, "0 Purchase Orders Found");
                }

            }
            catch (Exception ex)
            {
                AddError(string.Format("An error occured while attemping to FetchInternalOrders. Error: {0}", ex.Message));
            }
            finally
            {
                searsOrderService = null;
                searsWebServiceClient = null;
                searsOrderService = null;
            }

            return retStatus;
        }

        /// <summary>
        /// Re-checks every locally stored order that is neither Closed nor Cancelled by requesting
        /// it by PO number and reprocessing the matching remote copy, so status changes made
        /// outside the by-status and by-date queries are still picked up.
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum FetchInternalOrders()
        {
            Calvino.IntegrationLibrary.Sears.SearsWebServiceClient searsWebServiceClient = new Calvino.IntegrationLibrary.Sears.SearsWebServiceClient();
            SearsOrderService searsOrderService = new SearsOrderService(SyteFen.BLL.General.ProcessorUserId);
            List<VaultDbModel.SearsOrder> searsOrders = null;
            SyteFen.BLL.TaskStatusEnum retStatus = SyteFen.BLL.TaskStatusEnum.Unkown;

            try
            {
                ReportStatus(0, "Fetching Internal Sears Orders for validation");

                using (SearsOrderRepository repo = new SearsOrderRepository())
                {
                    // ToList forces the query to run inside the using block, before the repository
                    // is disposed; the status strings must match stored values exactly.
                    searsOrders = repo.All.Where(o => o.PoStatus != "Closed" && o.PoStatus != "Cancelled").ToList();
                }

                ReportStatus(0, "Confirming " + searsOrders.Count() + " orders");

                int i = 0;

                foreach (var order in searsOrders)
                {
                    try
                    {
                        i++;

                        if (i % 5 == 0)
                        {
                            ReportStatus(0, String.Format("{0} Orders processed", i));
                        }

                        string error = null;

                        List<string> errors = new List<string>();

                        // One remote call per open order, which is why DoWork limits this pass to
                        // every 15 minutes.
                        var result = searsWebServiceClient.GetPurchaseOrder(order.PoNo, ref error);
                        if (!string.IsNullOrEmpty(error))
                        {
                            errors.Add(string.Format("An error occured getting PO {0}: {1}", order.PoNo, error)); 
                        }

                        if (result != null && result.purchaseorder != null)
                        {
                            foreach (Calvino.IntegrationLibrary.Sears.PurchaseOrder.potype item in result.purchaseorder)
                            {
                                // The response is filtered to items whose ponumberwithdate equals
                                // the stored PoNoWithDate; items with the same PO number but a
                                // different dated number are ignored.
                                if (item.ponumberwithdate == order.PoNoWithDate)
                                {
                                    if (!searsOrderService.ProcessSearsOrderChanges(item, errors).HasValue)
                                    {
                                        errors.Add(string.Format("An error occured while processing Sears Order No {0}", item.ponumberwithdate));
                                    }

                                    if (errors.Any())
                                    {
                                        StringBuilder strBuilder = new StringBuilder();

                                        foreach (string err in errors)
                                        {
                                            strBuilder.AppendLine(err);
                                        }

                                        AddError(strBuilder.ToString());
                                    }

                                }
                             }
                        }
                        else 
                        {
                            // No result, or a null purchaseorder collection, is logged as a
                            // missing PO using the stored dated number.
                            AddError(String.Format("Unable to find PO {0}", order.PoNoWithDate ));
                        }

                    }
                    catch (Exception)
                    {
                        // The per-order catch records only the SearsOrderId, not the exception
                        // text, then continues with the next order.
                        AddError("An error occured attempting to Get Sears Order Status info for OrderId " + order.SearsOrderId);
                    }

                }

            }
            catch (Exception ex)
            {
                AddError(string.Format("An error occured while attemping to FetchInternalOrders. Error: {0}", ex.Message));
            }
            finally
            {
                searsOrders = null;
                searsWebServiceClient = null;
                searsOrderService = null;
            }

            return retStatus;
        }

        /// <summary>
        /// Fetches orders the service reports for the fromDate..toDate range and processes them the
        /// same way as FetchOrdersByStatus; DoWork passes the previous run's end and the current
        /// time.
        /// </summary>
        private SyteFen.BLL.TaskStatusEnum FetchOrdersUpdatedSince(DateTime fromDate, DateTime toDate)
        {
            Calvino.IntegrationLibrary.Sears.SearsWebServiceClient searsWebServiceClient = new Calvino.IntegrationLibrary.Sears.SearsWebServiceClient();
            SearsOrderService searsOrderService = new SearsOrderService(SyteFen.BLL.General.ProcessorUserId);
            SyteFen.BLL.TaskStatusEnum retStatus = SyteFen.BLL.TaskStatusEnum.Unkown;
            try
            {
                ReportStatus(0, string.Format("Fetching Orders from {0} to {1}", fromDate.ToShortDateString(), toDate.ToShortDateString()));

                string error = null;

                // Status messages show only the short date, but the full DateTime values,
                // including time of day, are passed to the client.
                var result = searsWebServiceClient.GetPurchaseOrdersByDateRange(fromDate, toDate, ref error);

                if (!string.IsNullOrEmpty(error))
                {
                    AddError(string.Format("An error occured getting orders between {0} to {1}", fromDate.ToShortDateString(), toDate.ToShortDateString()));
                }

                if (result != null && result.purchaseorder != null)
                {
                    // Processing follows the same per-order pattern as the by-status fetch:
                    // progress every five orders, a null result from ProcessSearsOrderChanges
                    // treated as failure, and one joined error entry per order.
                    ReportStatus(0, "Processing " + result.purchaseorder.Count() + " Orders");

                    int i = 0;

                    foreach (Calvino.IntegrationLibrary.Sears.PurchaseOrder.potype item in result.purchaseorder)
                    {
                        try
                        {
                            i++;

                            if (i % 5 == 0)
                            {
                                ReportStatus(0, String.Format("{0} Orders processed", i));
                            }

                            error = null;
                            List<string> errors = new List<string>();

                            if (!searsOrderService.ProcessSearsOrderChanges(item, errors).HasValue)
                            {
                                errors.Add(string.Format("An error occured while processing Sears Order No {0}", item.ponumberwithdate));
                            }

                            if (errors.Any())
                            {
                                StringBuilder strBuilder = new StringBuilder();

                                foreach (string err in errors)
                                {
                                    strBuilder.AppendLine(err);
                                }

                                AddError(strBuilder.ToString());
                            }


                        }
                        catch (Exception ex)
                        {
                            // Exceptions are caught per order, so one failing purchase order does
                            // not stop the rest of the range.
                            AddError(string.Format("An error occurred process PO {0}: {1}", item.ponumberwithdate, ex.Message));
                        }
                    }


                }
                else
                {
                    ReportStatus(0, "0 Purchase Orders Found");
                }

            }
            catch (Exception ex)
            {
                AddError(string.Format("An error occured while attemping to Fetch Order Updates Since. Error: {0}", ex.Message));
            }
            finally
            {
                searsOrderService = null;
                searsWebServiceClient = null;
                searsOrderService = null;
            }

            return retStatus;
        }

        private void GetOrder()
        {

            var client = new RestClient("https://seller.marketplace.sears.com/SellerPortal/api/oms/purchaseorder/");

            var request = new RestRequest("v11?email={emailaddress}&password={password}&ponumber={ponumber}", Method.GET);
            request.AddUrlSegment("emailaddress", "seller@company.example");
            request.AddUrlSegment("password", "<PASSWORD>");
            request.AddUrlSegment("ponumber", "2201564");

            IRestResponse response = client.Execute(request);

            if(response != null)
            {
                string content = response.Content;
            }


            string error = null;

            var result = _SearsWebServiceClient.GetPurchaseOrder("2201564", ref error);



        }
        #endregion
    }
}
