/*
 * Pulls return records from the Jet marketplace API into the database, then sends returns marked
 * complete back to Jet and re-reads them. DoWork builds the API client from the config file,
 * fetches returns in the inprogress and created states, then sends the complete returns that a
 * stored procedure lists for the window since the last run. The three Persist methods upsert a
 * return header and its request and response item rows into a VaultDbContext the caller passes in,
 * and the caller calls SaveChanges afterwards. Per-return failures are collected in TaskErrors and
 * emailed at the end, and the stored run dates depend on the final task status.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SyteFen.BLL;
using Calvino.IntegrationLibrary.Jet;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Calvino.EnterpriseLibrary.Integration;
using Calvino.EnterpriseLibrary.Configuration;
using System.Configuration;

namespace SyteFen.MarketplaceProcessor.Jet
{
    public class JetGetReturns : BaseWorker
    {
        /// <summary>
        /// Name of the configuration file that JetConfigHelper reads at the start of every DoWork
        /// call.
        /// </summary>
        private string ConfigFileName = @"3P.Config";
        /// <summary>
        /// Config and JetWrapper are assigned only in DoWork, so the public fetch and send methods
        /// must run after DoWork has created the client.
        /// </summary>
        ApiConfig Config;
        JetWebServiceClient JetWrapper;

        public JetGetReturns()
        {
            // Makes sure TaskErrors is a list before any method adds to it and before the finally
            // block in DoWork calls Any() on it.
            if (this.TaskErrors == null)
                this.TaskErrors = new List<string>();
        }
        public override void DoWork()
        {
            Config = new JetConfigHelper(ConfigFileName, false).GetJetConfig();
            JetWrapper = new JetWebServiceClient(Config);

            DateTime LastRunDate;
            // With no previous run on record, the window starts one hour before now. For example,
            // a first run at 10:00 passes 09:00 as LastRunDate to the stored procedure.
            if (TaskLastRunDate == null)
                LastRunDate = DateTime.Now.AddHours(-1);
            else
                LastRunDate = TaskLastRunDate.Value;

            // Taken before any work starts. After a successful run it becomes the stored last-run
            // date, and the next run uses it as its LastRunDate.
            DateTime currentDateTime = DateTime.Now;

            try
            {
                LogHelper.LogEnter();

                //Get returns from jet by status
                List<JetApiReturnStatusEnum> returnStatusList = new List<JetApiReturnStatusEnum>{JetApiReturnStatusEnum.inprogress, JetApiReturnStatusEnum.created};
                // Jet is read first, and completed returns are sent afterwards. Both steps run in
                // the same try block, so an exception that escapes the first step also skips the
                // second.
                GetAndPersistJetReturnsByStatus(returnStatusList);
                // "complete" is the status value the stored procedure filters on. LastRunDate
                // limits the rows to those in the window since the last run.
                SendCompletedReturnsToJetAndPersistResults("complete", LastRunDate);

                LogHelper.LogExit();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);

                // Only exceptions that escape the per-return catch blocks reach this handler, for
                // example a failed GetReturnUrls call or a failed SaveChanges.
                this.AddError("An error occurred while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                //Create log of tasks errors
                if (TaskErrors.Any())
                {
                    // Builds an HTML bullet list with one item per collected error and sends it as
                    // the body of the error email.
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while executing JetGetReturns<br />");
                    sb.Append("<ul>");
                    foreach (string taskerror in TaskErrors)
                    {
                        sb.Append("<li>" + taskerror + "</li>");
                    }
                    sb.Append("</ul>");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, "JetGetReturns", sb.ToString());

                    // Only an Unkown status is replaced. A status that other code has already set,
                    // such as Failed, is kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // A failed or cancelled run keeps the old window start, so the next run covers the
                // same period again. Any other outcome moves both dates to the time this run
                // started.
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = LastRunDate;
                    TaskLastRunDate = LastRunDate;
                }
                else
                {
                    TaskLastRunFileDate = currentDateTime;
                    TaskLastRunDate = currentDateTime;
                }
            }
        }

        /// <summary>
        /// Finds an existing row by the pair of merchant_order_id and
        /// merchant_return_authorization_id, or creates a new row with both timestamps set. It then
        /// copies every API field onto the row and queues it in the context without saving.
        /// </summary>
        public JetReturn PersistJetReturn(VaultDbContext db, JetApiReturn JetReturn, string jet_return_id)
        {
            LogHelper.LogEnter();
            VaultDbModel.JetReturn dbJetReturn = db.JetReturns.FirstOrDefault(w => w.merchant_order_id == JetReturn.merchant_order_id && w.merchant_return_authorization_id == JetReturn.merchant_return_authorization_id);
            if (dbJetReturn == null)
            {
                dbJetReturn = new VaultDbModel.JetReturn();
                dbJetReturn.ModifiedDate = DateTime.Now;
                dbJetReturn.CreatedDate = DateTime.Now;
            }

            dbJetReturn.agree_to_return_charge = JetReturn.agree_to_return_charge;
            dbJetReturn.alt_order_id = JetReturn.alt_order_id;
            dbJetReturn.alt_return_authorization_id = JetReturn.alt_return_authorization_id;
            dbJetReturn.completed_date = JetReturn.complete_date;
            dbJetReturn.merchant_order_id = JetReturn.merchant_order_id;
            dbJetReturn.merchant_return_authorization_id = JetReturn.merchant_return_authorization_id;
            dbJetReturn.merchant_return_charge = JetReturn.merchant_return_charge;
            dbJetReturn.reference_order_id = JetReturn.reference_order_id;
            dbJetReturn.reference_return_authorization_id = JetReturn.reference_return_authorization_id;
            // The API flag is stored as its ToString() text, not as a boolean column.
            dbJetReturn.refund_without_return = JetReturn.refund_without_return.ToString();
            dbJetReturn.return_charge_feedback = JetReturn.return_charge_feedback;
            // A return_date that contains a dot has 8 characters removed starting at index 19. For
            // "yyyy-MM-ddTHH:mm:ss" followed by a dot and seven fraction digits, this drops the
            // dot and the digits and keeps any suffix after them. A string with a dot but fewer
            // than 27 characters makes Remove throw, and the calling catch block records that
            // return as failed.
            string ReturnDate = JetReturn.return_date;
            if (JetReturn.return_date.Contains('.'))
                ReturnDate = JetReturn.return_date.Remove(19, 8);
            dbJetReturn.return_date = ReturnDate;
            dbJetReturn.return_status = JetReturn.return_status;
            dbJetReturn.shipping_carrier = JetReturn.shipping_carrier;
            dbJetReturn.tracking_number = JetReturn.tracking_number;
            dbJetReturn.jet_return_id = jet_return_id;

            // A new entity is not yet attached and so is not Modified. Only a loaded row that has
            // changed gets a new ModifiedDate here.
            if (db.Entry(dbJetReturn).State == System.Data.Entity.EntityState.Modified)
                dbJetReturn.ModifiedDate = DateTime.Now;

            // AddOrUpdate from EF Migrations inserts or updates by key inside the context. Nothing
            // is written until the caller calls SaveChanges.
            db.JetReturns.AddOrUpdate(dbJetReturn);

            LogHelper.LogExit();
            return dbJetReturn;
        }
        /// <summary>
        /// Upserts one row per merchant SKU line that Jet reports as requested for return. The
        /// natural key is the header id, merchant_sku and order_item_id.
        /// </summary>
        public void PersistJetReturnRequestItem(VaultDbContext db, List<JetApiReturnMerchantSkus> JetReturnSkus, JetReturn dbJetReturn)
        {
            LogHelper.LogEnter();
            foreach (JetApiReturnMerchantSkus ReturnRequestItem in JetReturnSkus)
            {
                JetReturnItemRequest dbJetReturnItemRequest = db.JetReturnItemRequests.FirstOrDefault(w => w.JetReturnId == dbJetReturn.JetReturnId && w.merchant_sku == ReturnRequestItem.merchant_sku && w.order_item_id == ReturnRequestItem.order_item_id);
                if (dbJetReturnItemRequest == null)
                {
                    dbJetReturnItemRequest = new JetReturnItemRequest();
                    dbJetReturnItemRequest.CreatedDate = DateTime.Now;
                    dbJetReturnItemRequest.ModifiedDate = DateTime.Now;
                }

                // The row is linked through the navigation property rather than the id, so the
                // foreign key is filled in on save even when the header is new in this context.
                dbJetReturnItemRequest.JetReturn = dbJetReturn;
                dbJetReturnItemRequest.merchant_sku = ReturnRequestItem.merchant_sku;
                dbJetReturnItemRequest.merchant_sku_title = ReturnRequestItem.merchant_sku_title;
                dbJetReturnItemRequest.alt_order_item_id = ReturnRequestItem.alt_order_item_id;
                dbJetReturnItemRequest.order_item_id = ReturnRequestItem.order_item_id;
                // The requested refund amount is split into four columns: principal, shipping
                // cost, shipping tax and tax.
                dbJetReturnItemRequest.principal = ReturnRequestItem.requested_refund_amount.principal;
                dbJetReturnItemRequest.reason = ReturnRequestItem.reason;
                dbJetReturnItemRequest.return_quantity = ReturnRequestItem.return_quantity;
                dbJetReturnItemRequest.shipping_cost = ReturnRequestItem.requested_refund_amount.shipping_cost;
                dbJetReturnItemRequest.shipping_tax = ReturnRequestItem.requested_refund_amount.shipping_tax;
                dbJetReturnItemRequest.tax = ReturnRequestItem.requested_refund_amount.tax;
                if (db.Entry(dbJetReturnItemRequest).State == System.Data.Entity.EntityState.Modified)
                    dbJetReturnItemRequest.ModifiedDate = DateTime.Now;

                db.JetReturnItemRequests.AddOrUpdate(dbJetReturnItemRequest);
            }

            LogHelper.LogExit();
        }
        /// <summary>
        /// Upserts the merchant's refund response lines for a return. They are matched only by the
        /// header id and alt_order_item_id, so two API items with the same alt_order_item_id map to
        /// the same row.
        /// </summary>
        public void PersistJetReturnResponseItem(VaultDbContext db, List<JetApiReturnItems> CalvinoReturnResponseItems, JetReturn dbJetReturn)
        {
            LogHelper.LogEnter();
            foreach (JetApiReturnItems ReturnResponseItem in CalvinoReturnResponseItems)
            {
                JetReturnItemResponse dbJetReturnItemResponse = db.JetReturnItemResponses.FirstOrDefault(w => w.JetReturnId == dbJetReturn.JetReturnId && w.alt_order_item_id == ReturnResponseItem.alt_order_item_id);
                if (dbJetReturnItemResponse == null)
                {
                    dbJetReturnItemResponse = new JetReturnItemResponse();
                    dbJetReturnItemResponse.CreatedDate = DateTime.Now;
                    dbJetReturnItemResponse.ModifiedDate = DateTime.Now;
                }

                dbJetReturnItemResponse.JetReturn = dbJetReturn;
                dbJetReturnItemResponse.alt_order_item_id = ReturnResponseItem.alt_order_item_id;
                dbJetReturnItemResponse.notes = ReturnResponseItem.notes;
                dbJetReturnItemResponse.order_return_refund_qty = ReturnResponseItem.order_return_refund_qty;
                dbJetReturnItemResponse.return_refund_feedback = ReturnResponseItem.return_refund_feedback;
                dbJetReturnItemResponse.total_quantity_returned = ReturnResponseItem.total_quantity_returned;
                // Copies Jet's refund_amount breakdown into the same four money columns that the
                // request rows use.
                dbJetReturnItemResponse.principal = ReturnResponseItem.refund_amount.principal;
                dbJetReturnItemResponse.shipping_cost = ReturnResponseItem.refund_amount.shipping_cost;
                dbJetReturnItemResponse.shipping_tax = ReturnResponseItem.refund_amount.shipping_tax;
                dbJetReturnItemResponse.tax = ReturnResponseItem.refund_amount.tax;
                if (db.Entry(dbJetReturnItemResponse).State == System.Data.Entity.EntityState.Modified)
                    dbJetReturnItemResponse.ModifiedDate = DateTime.Now;

                db.JetReturnItemResponses.AddOrUpdate(dbJetReturnItemResponse);
            }

            LogHelper.LogExit();
        }


        /// <summary>
        /// Makes one GetReturnUrls call and opens one context per status, and calls SaveChanges
        /// once after all of that status's URLs are done. A return that throws is logged and
        /// skipped, but any entities queued for it before the exception stay in the context and are
        /// saved with the rest.
        /// </summary>
        public void GetAndPersistJetReturnsByStatus(List<JetApiReturnStatusEnum> returnStatusList)
        {
            LogHelper.LogEnter();
            // Declared outside the loops so the catch block can put the current id in its error
            // message.
            string jet_return_id = String.Empty;

            foreach (JetApiReturnStatusEnum returnStatus in returnStatusList)
            {
                //get returns from jet by status
                JetApiReturnUrls returnUrls;
                returnUrls = JetWrapper.GetReturnUrls(returnStatus);

                //persist jetreturns to db
                using (var db = new VaultDbModel.VaultDbContext())
                {
                    db.Configuration.AutoDetectChangesEnabled = true;
                    int merchCount = 0;
                    foreach (string returnUrl in returnUrls.return_urls)
                    {
                        try
                        {
                            // The database id is the URL with its path prefix stripped, so
                            // "/returns/state/abc" is stored as "abc".
                            jet_return_id = returnUrl.Replace("/returns/state/", "");
                            JetApiReturn Return;
                            Return = JetWrapper.GetReturnByReturnUrl(returnUrl);
                            JetReturn dbReturn = PersistJetReturn(db, Return, jet_return_id);
                            PersistJetReturnRequestItem(db, Return.return_merchant_SKUs.ToList(), dbReturn);
                            // Response items are saved only for the inprogress or
                            // completed_by_merchant status. DoWork asks for inprogress and
                            // created, so created returns get only the header and request rows.
                            if (returnStatus.Value == JetApiReturnStatusEnum.inprogress.Value || returnStatus.Value == JetApiReturnStatusEnum.completed_by_merchant.Value)
                                PersistJetReturnResponseItem(db, Return.items.ToList(), dbReturn);
                        }
                        catch (Exception ex)
                        {
                            TaskErrors.Add("Error getting and saving return " + jet_return_id + " from jet.");
                            LogHelper.LogError(ex);
                        }
                        merchCount++;
                    }
                    // This is outside the per-return try, so a save failure ends the whole status
                    // loop and reaches the catch block in DoWork.
                    db.SaveChanges();
                }
            }
            LogHelper.LogExit();
        }
        /// <summary>
        /// Fetches a fixed list of returns by id and persists each one with its own context and
        /// SaveChanges. Here the status is checked as lowercase text instead of the enum values.
        /// Exceptions outside the inner catch, such as from SaveChanges, are dropped by the empty
        /// outer catch.
        /// </summary>
        private void GetReturnStatusFromJetForSpecificReturnIds()
        {
            List<string> jetReturnIds = new List<string>();
            jetReturnIds.Add("12193fe67132425e8e3762dabdcd6680");
            jetReturnIds.Add("06d9077b7c8c45819d8b9c42466b0cc2");
            jetReturnIds.Add("4806dc41556d48f0bfadf978b79412ee");
            jetReturnIds.Add("2703f383c2c44cf3b68fee497363b652");
            jetReturnIds.Add("fdb5881d73c0494483e631b9ec29a744");
            try
            {
                int merchCount = 0;
                foreach (string jet_return_id in jetReturnIds)
                {
                    using (var db = new VaultDbModel.VaultDbContext())
                    {
                        db.Configuration.AutoDetectChangesEnabled = true;

                        try
                        {
                            JetApiReturn Return = JetWrapper.GetReturnById(jet_return_id);
                            JetReturn dbReturn = PersistJetReturn(db, Return, jet_return_id);
                            PersistJetReturnRequestItem(db, Return.return_merchant_SKUs.ToList(), dbReturn);
                            if (Return.return_status.ToLower() == "inprogress" || Return.return_status.ToLower() == "completed by merchant")
                                PersistJetReturnResponseItem(db, Return.items.ToList(), dbReturn);
                        }
                        catch (Exception ex)
                        {
                            TaskErrors.Add("Error getting and saving return " + jet_return_id + " from jet.");
                            LogHelper.LogError(ex);
                        }

                        merchCount++;
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Loads the returns that the stored procedure lists for the status and window, and maps
        /// them to one request per merchant order. For each request it sends the completion,
        /// re-reads the return from Jet and upserts the header, response items and request items.
        /// Everything is saved in a single SaveChanges at the end.
        /// </summary>
        public void SendCompletedReturnsToJetAndPersistResults(string status, DateTime LastRunDate)
        {
            LogHelper.LogEnter();
            using (var db = new VaultDbContext())
            {
                List<spGetJetReturnsByStatus_Result> JetReturnsForProcessing = db.spGetJetReturnsByStatus(LastRunDate, status).ToList();
                // When no rows come back, no API calls are made and nothing is saved.
                if (JetReturnsForProcessing != null && JetReturnsForProcessing.Count > 0)
                {
                    //Send Jet Returns
                    List<JetApiReturnRequest> returnList;
                    returnList = MapDbReturnSpResultToJetApiReturnRequest(JetReturnsForProcessing);
                    foreach (JetApiReturnRequest jReturn in returnList)
                    {
                        try
                        {
                            LogHelper.LogInfo("Put - Completed return for: " + jReturn.jet_return_id + " to jet.");
                            JetWrapper.PutCompleteReturn(jReturn);
                        }
                        catch (Exception ex)
                        {
                            // A failed PUT is reported through AddError with the exception text.
                            // The re-read below still runs, so the database picks up whatever
                            // state Jet reports.
                            this.AddError("Error pushing return " + jReturn.jet_return_id.ToString() + ": " +  ex.Message);
                        }

                        //- check updated status and save results.
                        try
                        {
                            LogHelper.LogInfo("Get - Completed return details for: " + jReturn.jet_return_id + " to jet.");
                            // Re-reading by id stores Jet's view of the return after the PUT, not
                            // the values that were sent.
                            JetApiReturn updatedJetReturn = JetWrapper.GetReturnById(jReturn.jet_return_id);
                            LogHelper.LogInfo("Update DB - Completed return for: " + jReturn.jet_return_id + " to jet.");
                            JetReturn dbJetReturn = PersistJetReturn(db, updatedJetReturn, jReturn.jet_return_id);
                            LogHelper.LogInfo("Update DB - Completed return response items for: " + jReturn.jet_return_id + " to jet.");
                            PersistJetReturnResponseItem(db, updatedJetReturn.items.ToList(), dbJetReturn);
                            LogHelper.LogInfo("Update DB - Completed return request items for: " + jReturn.jet_return_id + " to jet.");
                            PersistJetReturnRequestItem(db, updatedJetReturn.return_merchant_SKUs.ToList(), dbJetReturn);
                            
                        }
                        catch (Exception ex)
                        {
                            // Failures while reading or persisting go into TaskErrors with a fixed
                            // message, and the exception detail goes only to the log.
                            this.TaskErrors.Add("Error sending and persisting completed return " + jReturn.jet_return_id + " to jet.");
                            LogHelper.LogError(ex);
                        }
                    }

                    // The single save covers all returns, so one failing row here throws into the
                    // DoWork catch, and none of this batch's updates are stored.
                    db.SaveChanges();

                    

                }
            }
            LogHelper.LogExit();
        }

        /// <summary>
        /// Builds one request per merchant_order_id from the first row of that order. If several
        /// returns share an order, only the first row's jet_return_id and charge fields are sent.
        /// </summary>
        public List<JetApiReturnRequest> MapDbReturnSpResultToJetApiReturnRequest(List<spGetJetReturnsByStatus_Result> db_JetReturnList)
        {
            List<JetApiReturnRequest> JetReturnList = new List<JetApiReturnRequest>();

            //get the unique combinations of orders and items from the stored proc.
            foreach (spGetJetReturnsByStatus_Result DistinctReturn in db_JetReturnList.GroupBy(p => p.merchant_order_id).Select(s => s.FirstOrDefault()).ToList())
            {
                JetApiReturnRequest Return = new JetApiReturnRequest();
                Return.merchant_order_id = DistinctReturn.merchant_order_id;
                Return.alt_order_id = DistinctReturn.alt_order_id.ToString();
                Return.agree_to_return_charge = DistinctReturn.agree_to_return_charge;
                Return.return_charge_feedback = DistinctReturn.return_charge_feedback;
                Return.jet_return_id = DistinctReturn.jet_return_id;

                // Rows are de-duplicated by order_item_id across the whole list and then filtered
                // to this order. For example, rows (A,1), (A,1), (A,2) and (B,3) give order A the
                // items 1 and 2 and order B the item 3. If two orders share an order_item_id, the
                // item goes only with the order of its first row.
                List<spGetJetReturnsByStatus_Result> MerchantOrderReturnItemList = db_JetReturnList.GroupBy(p => p.order_item_id).Select(s => s.FirstOrDefault()).Where(w => w.merchant_order_id == DistinctReturn.merchant_order_id).ToList<spGetJetReturnsByStatus_Result>();
                List<JetApiReturnItems> merchantOrderitems = new List<JetApiReturnItems>();
                foreach (spGetJetReturnsByStatus_Result MerchantOrderItem in MerchantOrderReturnItemList)
                {
                    JetApiReturnItems returnItem = new JetApiReturnItems();

                    returnItem.order_item_id = MerchantOrderItem.order_item_id;
                    returnItem.alt_order_item_id = MerchantOrderItem.alt_order_item_id.ToString();
                    returnItem.total_quantity_returned = MerchantOrderItem.total_quantity_returned;
                    returnItem.order_return_refund_qty = MerchantOrderItem.order_return_refund_qty;
                    returnItem.return_refund_feedback = MerchantOrderItem.return_refund_feedback;
                    returnItem.notes = MerchantOrderItem.notes;
                    // The stored amounts are cast to float to fill the API model's refund_amount
                    // fields.
                    returnItem.refund_amount.principal   = (float)MerchantOrderItem.principal;
                    returnItem.refund_amount.tax = (float)MerchantOrderItem.tax;
                    returnItem.refund_amount.shipping_cost = (float)MerchantOrderItem.shipping_cost;
                    returnItem.refund_amount.shipping_tax = (float)MerchantOrderItem.shipping_tax;

                    merchantOrderitems.Add(returnItem);
                }
                // Each request carries the items as an array, built from the list above.
                Return.items = merchantOrderitems.ToArray();

                JetReturnList.Add(Return);
            }



            return JetReturnList;
        }


    }
}
