/*
 * Pushes completed refunds from the vault database to Jet and mirrors Jet's refund records back
 * into the JetRefunds and JetRefundItems tables. DoWork reads completed refunds from a stored
 * procedure, groups the rows by order into API requests, posts each request and saves the refund
 * Jet returns. It then pulls every refund URL for four Jet statuses and upserts each of those
 * refunds. The web client and the time window are set at the start of DoWork, so the other public
 * methods rely on DoWork having set them first. Errors caught per refund are collected in
 * TaskErrors and emailed; only an exception escaping DoWork's try marks the task Failed, which
 * keeps startTime as the next run's starting point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.EnterpriseLibrary.Logging;
using Calvino.IntegrationLibrary.Jet;
using Calvino.OrderLibrary;
using VaultDbModel;
using System.Data.Entity.Migrations;
using RestSharp;
using Newtonsoft.Json;
using SyteFen.BLL;

using System.Data.Entity.Infrastructure;
using System.Collections.Concurrent;





namespace SyteFen.MarketplaceProcessor.Jet
{
    public class JetProcessRefunds : BaseWorker
    {

        JetOrderService orderService;
        ApiConfig Config ;
        /// <summary>
        /// Created in DoWork from Config; ProcessNewReFunds and
        /// SyncJetDbRefundsByJetApiRefundStatus call it, so it is null until DoWork has run.
        /// </summary>
        JetWebServiceClient webService ;

        /// <summary>
        /// startTime is passed to the refunds stored procedure and is written back to the run dates
        /// on failure or cancel; endTime is written instead when the run completes.
        /// </summary>
        DateTime startTime;
        DateTime endTime;


        const string ConfigFileName = "3P.Config";

        /// <summary>
        /// Creates TaskErrors only if it does not exist yet, so every method can append to it
        /// without a null check.
        /// </summary>
        public JetProcessRefunds()
        {
            if (TaskErrors == null)
                TaskErrors = new List<string>();
        }

        public override void DoWork()
        {

            LogHelper.LogEnter();

            orderService = new JetOrderService(General.ProcessorUserId);

            Config = new JetConfigHelper(ConfigFileName).GetJetConfig();
            webService = new JetWebServiceClient(Config);


            // With no previous run, only the last hour is read; otherwise the window starts at the
            // stored run date, e.g. a run at 10:00 after one that stored 09:00 reads from 09:00.
            if (TaskLastRunDate == null)
            {
                startTime = DateTime.Now.AddHours(-1);
            }
            else
            {
                startTime = TaskLastRunDate.Value;
            }

            // Taken before any work starts, so the next run's window begins at this moment rather
            // than at the time processing finished.
            endTime = DateTime.Now;



            try
            {


                using (VaultDbContext vaultContext = new VaultDbContext())
                {

                    // The procedure gets startTime and the status "complete"; its rows can repeat
                    // an order and an item, and the mapper regroups them.
                    List<spGetJetRefundsByStatus_Result> returnResults = vaultContext.spGetJetRefundsByStatus(startTime, "complete").ToList();


                    List<JetApiRefundRequest> api_RefundList = MapJetDbRefundsToJetApiRefundRequst(returnResults);


                    ProcessNewReFunds(api_RefundList);
                }


                // After the new refunds are posted, refunds in these four Jet statuses are pulled
                // back so their local rows follow Jet's status; statuses outside this list are not
                // polled.
                List<JetApiRefundStatusEnum> refundStatusList = new List<JetApiRefundStatusEnum> { JetApiRefundStatusEnum.created, JetApiRefundStatusEnum.submitted , JetApiRefundStatusEnum.acknowledged , JetApiRefundStatusEnum.rejected  };

                SyncJetDbRefundsByJetApiRefundStatus(refundStatusList);



                LogHelper.LogExit();
            }
            catch (Exception err)
            {
                LogHelper.LogError(err);
                // Errors caught inside the helper methods go to TaskErrors and do not reach this
                // catch, so they lead to CompletedWithErrors rather than Failed.
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {

                if (TaskErrors.Any())
                {
                    // Send error email
                    StringBuilder body = new StringBuilder();
                    body.Append("Errors while executing JetGetReturns<br />");
                    body.Append("<ul>");

                    foreach (var error in TaskErrors)
                    {
                        body.Append("<li>" + error + "</li>");
                    }

                    body.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, "JetGetReturns", body.ToString());

                    // Unkown means nothing set a status during the run; a Failed status set in the
                    // catch is kept even when errors were collected.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }


                // For failed and cancelled status reset the run date so we re-process
                // Otherwise make sure we update our run date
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



        /// <summary>
        /// Collects URLs for every status first, then fetches and upserts each refund. An exception
        /// from GetRefundUrls or GetRefundByRefundUrl is not caught here, goes up to DoWork and
        /// fails the task; a failure inside the upsert is only recorded in TaskErrors.
        /// </summary>
        public void SyncJetDbRefundsByJetApiRefundStatus(List<JetApiRefundStatusEnum> api_RefundStatusList)
        {

            LogHelper.LogEnter();

            List<string> refund_url_List = new List<string>();


            foreach (var status in api_RefundStatusList)
            {

                var refundUrls = webService.GetRefundUrls(status);
                foreach (var url in refundUrls.refund_urls)
                {
                    refund_url_List.Add(url);
                }
            }

            foreach (string url in refund_url_List)
            {
                var api_JetRefundResponse = webService.GetRefundByRefundUrl(url);
                SyncJetDbRefundByJetApiRefund(api_JetRefundResponse);

            }



            LogHelper.LogExit();
        }




        /// <summary>
        /// Upserts one Jet refund and its items in a context of its own. Any exception is logged
        /// and added to TaskErrors with the merchant order id, so one bad refund does not stop the
        /// caller's loop.
        /// </summary>
        public void SyncJetDbRefundByJetApiRefund(JetApiRefundResponse api_JetRefundResponse)
        {

            try
            {
                LogHelper.LogEnter();



                using (VaultDbModel.VaultDbContext vaultContext = new VaultDbModel.VaultDbContext())
                {

                    // Matches on Jet's refund authorization id first; if that finds nothing, it
                    // looks for a row for the same merchant order and alt_refund_id whose
                    // refund_authorization_id is still null.
                    VaultDbModel.JetRefund JetRefund = vaultContext.JetRefunds.Where(w => w.refund_authorization_id == api_JetRefundResponse.refund_authorization_id).FirstOrDefault()
                        ?? vaultContext.JetRefunds.Where(w => w.merchant_order_id == api_JetRefundResponse.merchant_order_id && w.refund_authorization_id == null && w.alt_refund_id == api_JetRefundResponse.alt_refund_id).FirstOrDefault();

                    List<VaultDbModel.JetRefundItem> JetRefundItemListResult = new List<JetRefundItem>();

                    if (JetRefund == null)
                    {
                        JetRefund = new VaultDbModel.JetRefund();
                        JetRefund.CreatedDate = DateTime.Now;
                    }


                    JetRefund.reference_merchant_order_id = api_JetRefundResponse.reference_merchant_order_id;
                    JetRefund.merchant_order_id = api_JetRefundResponse.merchant_order_id;
                    JetRefund.reference_order_id = api_JetRefundResponse.reference_order_id;
                    JetRefund.refund_authorization_id = api_JetRefundResponse.refund_authorization_id;
                    JetRefund.refund_status = api_JetRefundResponse.refund_status;
                    JetRefund.alt_order_id = api_JetRefundResponse.alt_order_id;
                    JetRefund.alt_refund_id = api_JetRefundResponse.alt_refund_id;


                    // Entry() detects changes, so a tracked row whose copied values are all the
                    // same stays Unchanged and keeps its old ModifiedDate; new rows (Detached) and
                    // changed rows are stamped.
                    if (vaultContext.Entry(JetRefund).State == System.Data.Entity.EntityState.Modified || vaultContext.Entry(JetRefund).State == System.Data.Entity.EntityState.Detached || vaultContext.Entry(JetRefund).State == System.Data.Entity.EntityState.Added)
                    {
                        JetRefund.ModifiedDate = DateTime.Now;
                    }


                    // For a new refund this is still 0, so the item lookup only matches items
                    // stored under id 0; for an existing refund, items are matched by
                    // order_item_id.
                    int jetRefundId = JetRefund.JetRefundId;
                    foreach (var item in api_JetRefundResponse.items)
                    {
                        VaultDbModel.JetRefundItem JetRefundItem = vaultContext.JetRefundItems.Where(w => w.order_item_id == item.order_item_id && w.JetRefundId == jetRefundId).FirstOrDefault();


                        if (JetRefundItem == null)
                        {
                            JetRefundItem = new JetRefundItem();
                            JetRefundItem.CreatedDate = DateTime.Now;
                        }

                        // Linking through the navigation property lets EF supply the foreign key
                        // when a new refund is inserted in the same SaveChanges.
                        JetRefundItem.JetRefund = JetRefund;
                        JetRefundItem.JetRefundId = JetRefundItem.JetRefundId;
                        JetRefundItem.notes = item.notes;
                        JetRefundItem.order_item_id = item.order_item_id;
                        JetRefundItem.order_return_refund_qty = item.order_return_refund_qty;
                        JetRefundItem.principal = item.refund_amount.principal;
                        JetRefundItem.refund_feedback = item.refund_feedback;
                        JetRefundItem.refund_reason = item.refund_reason;
                        JetRefundItem.shipping_cost = item.refund_amount.shipping_cost;
                        JetRefundItem.shipping_tax = item.refund_amount.shipping_tax;
                        JetRefundItem.tax = item.refund_amount.tax;
                        JetRefundItem.total_quantity_returned = item.total_quantity_returned;
                        JetRefundItem.alt_order_item_id = item.alt_order_item_id;

                        if (vaultContext.Entry(JetRefundItem).State == System.Data.Entity.EntityState.Modified || vaultContext.Entry(JetRefundItem).State == System.Data.Entity.EntityState.Detached || vaultContext.Entry(JetRefundItem).State == System.Data.Entity.EntityState.Added)
                        {
                            JetRefundItem.ModifiedDate = DateTime.Now;
                        }


                        JetRefundItemListResult.Add(JetRefundItem);

                    }

                    // The collection is replaced with only the items in this response. AddOrUpdate
                    // then inserts or updates the refund by its primary key, and one SaveChanges
                    // writes the refund and its items together.
                    JetRefund.JetRefundItems = JetRefundItemListResult;
                    vaultContext.JetRefunds.AddOrUpdate(JetRefund);

                    vaultContext.SaveChanges();


                }


                LogHelper.LogExit();
            }
            catch (Exception err)
            {
                TaskErrors.Add("Error syncing jet refund for jet merchant order: " + api_JetRefundResponse.merchant_order_id);
                LogHelper.LogError(err);


            }





        }




        /// <summary>
        /// Builds one API request per distinct order_id. An order whose rows fail to map is
        /// reported in TaskErrors and left out of the result, while the other orders are still
        /// returned.
        /// </summary>
        public List<JetApiRefundRequest> MapJetDbRefundsToJetApiRefundRequst(List<spGetJetRefundsByStatus_Result> db_NewRefundList)
        {

            LogHelper.LogEnter();

            List<JetApiRefundRequest> api_RefundRequestList = new List<JetApiRefundRequest>();

            // Keeps the first row for each order_id; that row's alt_refund_id is used for the
            // whole request.
            foreach (spGetJetRefundsByStatus_Result DistinctRefund in db_NewRefundList.GroupBy(p => p.order_id).Select(s => s.FirstOrDefault()).ToList())
            {
                try
                {
                    JetApiRefundRequest refund = new JetApiRefundRequest();

                    refund.order_id = DistinctRefund.order_id;
                    refund.alt_refund_id = DistinctRefund.alt_refund_id;




                    // Items are deduplicated by order_item_id across all rows before the filter by
                    // order, e.g. rows (order A, item 1), (order A, item 1), (order A, item 2)
                    // give order A items 1 and 2.
                    var returnItems = db_NewRefundList.GroupBy(p => p.order_item_id).Select(s => s.FirstOrDefault()).Where(w => w.order_id == DistinctRefund.order_id).ToList();

                    List<JetApiRefundItem> item = new List<JetApiRefundItem>();
                    foreach (var shipItem in returnItems)
                    {

                        JetApiRefundItem api_RefundItem = new JetApiRefundItem();

                        api_RefundItem.order_item_id = shipItem.order_item_id;
                        api_RefundItem.alt_order_item_id = shipItem.alt_order_item_id.ToString();
                        api_RefundItem.total_quantity_returned = shipItem.total_quantity_returned;
                        api_RefundItem.order_return_refund_qty = shipItem.order_return_refund_qty;
                        api_RefundItem.refund_reason = shipItem.refund_reason;
                        api_RefundItem.refund_feedback = shipItem.refund_feedback;
                        api_RefundItem.notes = shipItem.notes;
                        // Amounts are sent as single-precision floats; if a column value is null,
                        // Convert yields 0.
                        api_RefundItem.refund_amount.principal = Convert.ToSingle(shipItem.principal);
                        api_RefundItem.refund_amount.shipping_cost = Convert.ToSingle(shipItem.shipping_cost);
                        api_RefundItem.refund_amount.shipping_tax =Convert.ToSingle( shipItem.shipping_tax);
                        api_RefundItem.refund_amount.tax = Convert.ToSingle(shipItem.tax);

                        item.Add(api_RefundItem);

                    }

                    refund.items = item.ToArray();

                    api_RefundRequestList.Add(refund);



                }
                catch (Exception err)
                {
                    TaskErrors.Add("An error has occured mapping a database refund to a jet api refund for merchant order id: " + DistinctRefund.order_id);
                    LogHelper.LogError(err);
                }


            }

            LogHelper.LogExit();
            return api_RefundRequestList;
        }



        /// <summary>
        /// For each request: posts it to Jet, reads the refund back by the authorization id in the
        /// response, and stores it through SyncJetDbRefundByJetApiRefund. A failure in the post or
        /// the read is logged for that order, and the remaining refunds are still sent.
        /// </summary>
        public void ProcessNewReFunds(List<JetApiRefundRequest> api_JetRefundRequestList)
        {

            LogHelper.LogEnter();


            foreach (var refund in api_JetRefundRequestList)
            {
                try
                {
                    var api_refundReponse = webService.PostCalvinoRefund(refund, refund.order_id, refund.alt_refund_id);

                    var api_Refund = webService.GeJetRefundByJetReturnAuthId(api_refundReponse.refund_authorization_id);

                    SyncJetDbRefundByJetApiRefund(api_Refund);
                }
                catch (Exception err)
                {
                    TaskErrors.Add("An error has occured attempting to sync a jet return for merchant order id: " + refund.order_id);
                    LogHelper.LogError(err);
                }
            }
            
            LogHelper.LogExit();
        }


    }

}
