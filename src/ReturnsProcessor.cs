/*
 * Turns unprocessed marketplace return tickets into order adjustment records. DoWork loads the
 * pending returns and splits them by sales channel name into an Amazon batch and a Newegg batch.
 * Each batch processor splits every ticket description into lines, pulls fields out with
 * ParseReturnValue, builds adjustment items with a marketplace-specific item parser, and saves one
 * adjustment per ticket through CreateOrderAdjustment. Failures are recorded with AddError instead
 * of being thrown, so one bad ticket does not stop the rest. At the end the collected errors are
 * emailed as an HTML list and the task status and run dates are set. The return adjustment type id
 * loaded at construction is shared by the item builders, the header builder and the reason lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.IntegrationLibrary.GlobalFunctions;
using SyteFen.BLL;

namespace SyteFen
{
    /// <summary>
    /// Background task run through BaseWorker, which supplies ReportStatus, AddError, TaskErrors,
    /// TaskStatus, Worker and the last-run date properties used below.
    /// </summary>
    class ReturnsProcessor : BaseWorker
    {
        /// <summary>
        /// Captured once at the start of DoWork, so both last-run dates written in the finally
        /// block carry the same start time, not the finish time.
        /// </summary>
        DateTime CurrentTaskRunDate;
        /// <summary>
        /// Id of the "Return" order adjustment type, set by PopulateProperties in the constructor.
        /// Every item, header and reason lookup casts it with (int), so it must be filled before
        /// any parsing runs.
        /// </summary>
        int? _OrderAdjustmentTypeIdForReturn = null;

        /// <summary>
        /// The constructor queries the database for the return adjustment type. It has no catch, so
        /// a lookup failure escapes from construction rather than from DoWork.
        /// </summary>
        public ReturnsProcessor()
        {
            PopulateProperties();
        }

        /// <summary>
        /// Entry point for one run. It fetches all pending returns, routes them by channel, and
        /// always finishes in the finally block, which settles the status, sends the error email
        /// and stamps the run dates.
        /// </summary>
        public override void DoWork()
        {

            // Recorded before any work so the run dates reflect when this pass began.
            CurrentTaskRunDate = DateTime.Now;

            List<spGetMarketplaceUnprocessedAutomatedReturns_Result> unprocessedReturns = new List<spGetMarketplaceUnprocessedAutomatedReturns_Result>();

            try
            {
                using (MarketplaceRepository marketplaceRepository = new MarketplaceRepository())
                {
                    // The repository is disposed right after the fetch. Every later lookup opens
                    // its own short-lived repository.
                    unprocessedReturns = marketplaceRepository.GetMarketplaceUnprocessedAutomatedReturns();
                }
                
                //Report progress back to the UI using the worker
                ReportStatus(0,  "Processing " + unprocessedReturns.Count() + " Total Returns");

                // With zero pending returns, nothing is processed and the finally block marks the
                // task Completed, provided no errors were recorded.
                if(unprocessedReturns.Count > 0)
                {
                    // Cancellation is checked here before either batch starts, and again per
                    // ticket inside each batch loop.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  No returns were processed");
                        TaskStatus = TaskStatusEnum.Cancelled;
                    }
                    else
                    {
                        // Channel names are compared in upper case against fixed values, so any
                        // return whose channel matches neither this filter nor the Newegg one is
                        // never processed by this run.
                        ProcessAmazonAutomatedReturns(unprocessedReturns.Where(l => l.SalesChannelName.ToUpper() == "AMAZON RENROTIX").ToList());

                        // The Newegg batch runs after the Amazon batch even if that batch broke
                        // out on cancellation. In that case its own per-ticket check stops it on
                        // its first ticket.
                        ProcessNeweggAutomatedReturns(unprocessedReturns.Where(l => l.SalesChannelName.ToUpper() == "NEWEGG RENROTIX" || l.SalesChannelName.ToUpper() == "NEWEGG BUSINESS").ToList());
                    }
                }

            }
            catch (Exception ex)
            {
                // Only failures outside the per-ticket handlers reach this point, such as the
                // fetch or the channel filter throwing. The message becomes one entry in the
                // emailed list.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message + "<br />Base Exception: " + ex.GetBaseException().ToString());
            }
            finally
            {
                // Errors gathered by AddError during the whole run are joined into one HTML
                // message and sent to both error recipients.
                if (TaskErrors.Any())
                {
                    StringBuilder msg = new StringBuilder();
                    msg.Append("Errors while performing " + TaskName + "<br />");

                    msg.Append("<ul>");
                    foreach (string err in TaskErrors)
                    {
                        msg.Append("<li>" + err + "</li>");
                    }
                    msg.Append("</ul>");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, msg.ToString());
                    Calvino.EnterpriseLibrary.Email.SendEmail("returns.alerts@company.example", null, General.ProcessorName, "Returns Processor Errors", msg.ToString(), false);
                    // A status already set during the run, such as Cancelled, is kept. Only the
                    // untouched Unkown value is replaced here.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // The file date advances for every outcome except Failed, while the plain last-run
                // date always advances.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }
                TaskLastRunDate = CurrentTaskRunDate;

            }

        }

        void ProcessCanceledReturns()
        {
            ReportStatus(0, "Checking for unprocessed returns older than 45 days");
            try
            {


                List <OrderAdjustment> oldUnprocessed = new List<OrderAdjustment>();
                using (OrderAdjustmentRepository rep = new OrderAdjustmentRepository())
                {
                    oldUnprocessed = rep.AllNonJetOlderThan90Days().ToList();
                }
                
                if(oldUnprocessed.Any())
                {
                    ReportStatus(0, "Processing " + oldUnprocessed.Count().ToString() + " returns older than 45 days");

                    foreach (OrderAdjustment ret in oldUnprocessed)
                    {
                        using (OrderAdjustmentRepository oar = new OrderAdjustmentRepository())
                        {
                            oar.UpdateStatus(ret.OrderAdjustmentId, "Cancelled", General.ProcessorUserId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("Error processing cancelled returns: " + ex.Message);
            }
        }


        /// <summary>
        /// Processes Amazon tickets one by one. Each ticket gets its own parse error list, and any
        /// parse error skips the save for that ticket only.
        /// </summary>
        void ProcessAmazonAutomatedReturns(List<spGetMarketplaceUnprocessedAutomatedReturns_Result> returnList)
        {
            try
            {
                ReportStatus(0, "Processing " + returnList.Count() + " Total Amazon Returns");

                int returnCount = 0;
                int progressReportMod = 5;

                foreach (spGetMarketplaceUnprocessedAutomatedReturns_Result ret in returnList)
                {
                    // A fresh list per ticket, so errors from one ticket never block another
                    // ticket's save.
                    List<string> parseErrors = new List<string>();

                    try
                    {
                        returnCount++;

                        // Breaking here leaves TaskStatus as Cancelled, which the finally block in
                        // DoWork keeps. The reported count includes the ticket at which
                        // cancellation was seen.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + returnCount.ToString() + " Returns were processed");
                            TaskStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        // Progress is reported on every fifth ticket, for example after tickets 5,
                        // 10 and 15.
                        if (returnCount % progressReportMod == 0)
                        {
                            ReportStatus(0, returnCount + " Az Returns processed");
                        }

                        string marketplaceOrderId = ret.MarketplaceOrderId;
                        string rmaNumber = null;
                        DateTime? returnRequestDate;
                        string shippingCarrier = null;
                        string trackingNo = null;

                        string customerComments = null;

                        List<OrderAdjustmentItem> adjustmentItems = null;


                        // Empty entries are dropped, so blank lines in the description never
                        // occupy an index. All the position-based lookups below rely on this.
                        string[] sourceString = ret.TicketDescription.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

                        // Each ParseReturnValue call returns null when its marker line is absent
                        // and adds to parseErrors only when an exception occurs. A missing field
                        // is therefore not an error by itself.
                        rmaNumber = ParseReturnValue("Amazon", sourceString, RmaAttributeEnum.RmaNumber, ref parseErrors);
                        
                        string returnRequestStr = ParseReturnValue("Amazon", sourceString, RmaAttributeEnum.ReturnRequestReceived, ref parseErrors);
                        // The parser returns the date already turned back into a string, so
                        // converting it again here yields the parsed date. With no "request
                        // received" line the value stays null.
                        returnRequestDate = string.IsNullOrEmpty(returnRequestStr) ? (DateTime?)null : Convert.ToDateTime(returnRequestStr);

                        shippingCarrier = ParseReturnValue("Amazon", sourceString, RmaAttributeEnum.ReturnShippingCarrier, ref parseErrors);
                        trackingNo = ParseReturnValue("Amazon", sourceString, RmaAttributeEnum.TrackingNumber, ref parseErrors);

                        customerComments = ParseReturnValue("Amazon", sourceString, RmaAttributeEnum.CustomerComments, ref parseErrors);

                        // .Value on the nullable ids throws when the return row lacks them. The
                        // per-ticket catch below turns that into an error for this ticket.
                        adjustmentItems = this.ParseAmazonReturnItems(ret.MarketplaceOrderId, ret.MarketplaceId.Value, ret.SalesChannelId.Value, Convert.ToInt32(ret.VaultInternalOrderId.Value), customerComments, sourceString, ref parseErrors);

                        // All messages for the ticket are joined into one error entry, and nothing
                        // is saved for a ticket with any parse problem.
                        if (parseErrors.Any())
                        {
                            AddError("Parsing Errors for TicketId " + ret.TicketId + ": " + string.Join(Environment.NewLine, parseErrors));
                        }
                        else
                        {
                            string returnCreateResult = null;
                            try
                            {
                                // returnRequestDate.Value throws when no request date was parsed.
                                // That exception is caught just below and reported as a save error
                                // for this ticket.
                                CreateOrderAdjustment(ret.MarketplaceId.Value, Convert.ToInt32(ret.VaultInternalOrderId.Value), marketplaceOrderId, rmaNumber, returnRequestDate.Value, shippingCarrier, trackingNo, adjustmentItems, out returnCreateResult);
                            }
                            catch (Exception ex)
                            {
                                // Exceptions and the method's own out message both end up in
                                // returnCreateResult, so a single check reports either kind.
                                returnCreateResult = ex.Message;
                            }
                            if (!string.IsNullOrEmpty(returnCreateResult))
                            {
                                AddError("An error occured while saving Order Adjustment for TicketId " + ret.TicketId.ToString() + ": " + returnCreateResult);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        // Catches anything not handled above for one ticket, so the loop moves on
                        // to the next ticket.
                        AddError("An error occured while Processing Amazon Automated Returns for TicketId " + ret.TicketId.ToString() + ".<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the loop reach here, for example returnList being null.
                AddError("An error occured while Processing Amazon Automated Returns.<br />Error: " + ex.Message);
            }

        }

        /// <summary>
        /// Same flow as the Amazon batch, but the request date comes from the return row and no
        /// carrier or tracking number is parsed. Those two stay null, so CreateOrderAdjustment adds
        /// no shipment for Newegg returns.
        /// </summary>
        void ProcessNeweggAutomatedReturns(List<spGetMarketplaceUnprocessedAutomatedReturns_Result> returnList)
        {
            try
            {
                ReportStatus(0, "Processing " + returnList.Count() + " Total Newegg Returns");

                int returnCount = 0;
                int progressReportMod = 5;

                foreach (spGetMarketplaceUnprocessedAutomatedReturns_Result ret in returnList)
                {
                    List<string> parseErrors = new List<string>();

                    try
                    {
                        returnCount++;

                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + returnCount.ToString() + " Returns were processed");
                            TaskStatus = TaskStatusEnum.Cancelled;
                            break;
                        }

                        if (returnCount % progressReportMod == 0)
                        {
                            ReportStatus(0, returnCount + " Newegg Returns processed");
                        }

                        string marketplaceOrderId = ret.MarketplaceOrderId;
                        string rmaNumber = null;
                        DateTime? returnRequestDate;
                        string shippingCarrier = null;
                        string trackingNo = null;

                        string customerComments = null;

                        List<OrderAdjustmentItem> adjustmentItems = null;

                        // Empty lines are removed, which ParseNeweggReturnItems depends on: it
                        // reads the item table one non-empty line per cell.
                        string[] sourceString = ret.TicketDescription.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

                        rmaNumber = this.ParseReturnValue("Newegg", sourceString, RmaAttributeEnum.RmaNumber, ref parseErrors);

                        // Taken from the return row instead of the ticket text. A null here makes
                        // the .Value in the save call throw, and that is reported as a save error.
                        returnRequestDate = ret.ZendeskCreateDateLocalTime;

                        customerComments = this.ParseReturnValue("Newegg", sourceString, RmaAttributeEnum.CustomerComments, ref parseErrors);

                        // Item parsing may add several messages, for example both "No Return Items
                        // parsed" and "No Order Adjustment Items created" for the same ticket.
                        adjustmentItems = this.ParseNeweggReturnItems(ret.MarketplaceOrderId, ret.SalesChannelId.Value, Convert.ToInt32(ret.VaultInternalOrderId.Value), customerComments, sourceString, ref parseErrors);

                        if (parseErrors.Any())
                        {
                            AddError("Parsing Errors for TicketId " + ret.TicketId + ": " + string.Join(Environment.NewLine, parseErrors));
                        }
                        else
                        {
                            string returnCreateResult = null;
                            try
                            {
                                // shippingCarrier and trackingNo are still null on this path.
                                CreateOrderAdjustment(ret.MarketplaceId.Value, Convert.ToInt32(ret.VaultInternalOrderId.Value), marketplaceOrderId, rmaNumber, returnRequestDate.Value, shippingCarrier, trackingNo, adjustmentItems, out returnCreateResult);
                            }
                            catch (Exception ex)
                            {
                                returnCreateResult = ex.Message;
                            }
                            if (!string.IsNullOrEmpty(returnCreateResult))
                            {
                                AddError("An error occured while saving Order Adjustment for TicketId " + ret.TicketId.ToString() + ": " + returnCreateResult);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        AddError("An error occured while Processing Newegg Automated Returns for TicketId " + ret.TicketId.ToString() + ".<br />Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while Processing Newegg Automated Returns.<br />Error: " + ex.Message);
            }

        }

        /// <summary>
        /// Builds at most one adjustment item from an Amazon ticket. The item name is matched to an
        /// Amazon order line, that line is mapped to an internal order line, and the refund amounts
        /// come from the Amazon line's per-unit prices times the returned quantity. Problems go
        /// into parseErrors, and the list is returned even when empty.
        /// </summary>
        List<OrderAdjustmentItem> ParseAmazonReturnItems(string marketplaceOrderId, int marketplaceId, int salesChannelId, int internalOrderId, string customerComments,  string[] sourceString, ref List<string> parseErrors)
        {
            List<OrderAdjustmentItem> items = new List<OrderAdjustmentItem>();

            try
            {
                // Collects the indexes of every line containing "Item:". More than one such line
                // is treated as a multi-item email, which this parser refuses.
                List<int> itemIndexes = sourceString.Select((value, index) => new { value, index }).Where(x => x.value.Contains("Item:")).Select(x => x.index).ToList();

                // With zero "Item:" lines the else branch still runs, and the item name lookup
                // then falls back to the first line containing "Item".
                if (itemIndexes.Count() > 1)
                {
                    parseErrors.Add("Item index found more than once - perhaps more than one item in the email for return. Need to learn how to parse this scenario.");
                }
                else
                {
                    //first get the marketplaceLineId
                    string itemName = ParseReturnValue("Amazon", sourceString, RmaAttributeEnum.ItemName, ref parseErrors);

                    // The item name is HTML-decoded before matching, so entity-encoded characters
                    // in the email, such as &amp;, compare equal to the stored line titles.
                    string marketplaceLineId = ParseReturnValue("Amazon", new string[] { marketplaceOrderId, System.Net.WebUtility.HtmlDecode(itemName) }, RmaAttributeEnum.MarketplaceOrderLineId, ref parseErrors);

                    // Passes the sales channel, the Amazon line id just found, and the internal
                    // order id in the positions the OrderLineId case reads as indexes 0, 1 and 2.
                    // An empty Amazon line id makes Convert.ToInt32 throw there, which is recorded
                    // as a parse error.
                    string orderLine = ParseReturnValue("Amazon", new string[] { salesChannelId.ToString(), marketplaceLineId, internalOrderId.ToString() }, RmaAttributeEnum.OrderLineId, ref parseErrors);
                    int? orderLineId = string.IsNullOrEmpty(orderLine) ? (int?)null : Convert.ToInt32(orderLine);

                    string returnQtyStr = ParseReturnValue("Amazon", sourceString, RmaAttributeEnum.ReturnQty, ref parseErrors);
                    // A quantity text that is not a whole number makes Convert.ToInt32 throw, and
                    // the outer catch records it as a parse error.
                    int? returnQty = string.IsNullOrEmpty(returnQtyStr) ? (int?)null : Convert.ToInt32(returnQtyStr);

                    string adjustmentReason = ParseReturnValue("Amazon", sourceString, RmaAttributeEnum.ReturnReason, ref parseErrors);

                    // The reason id lookup takes the marketplace id and the raw reason text. A
                    // reason with no match leaves the id null without adding an error.
                    string orderAdjustmentReasonStr = ParseReturnValue("Amazon", new string[] { marketplaceId.ToString(), adjustmentReason }, RmaAttributeEnum.OrderAdjustmentReturnReasonId, ref parseErrors);
                    int? orderAdjustmentReasonId = string.IsNullOrEmpty(orderAdjustmentReasonStr) ? (int?)null : Convert.ToInt32(orderAdjustmentReasonStr);


                    //determine adjustment amounts based on order line item
                    decimal? itemAmt = null;
                    decimal? itemTaxAmt = null;
                    decimal? shippingAmt = null;
                    decimal? shippingTaxAmt = null;

                    // The amounts are filled only when the Amazon line is found. Otherwise they
                    // stay null, and the .Value calls further down throw into the catch below.
                    if (!string.IsNullOrEmpty(marketplaceLineId))
                    {
                        AmazonOrderLineNew orderLineItem = null;

                        using (AmazonOrderRepository aoRepository = new AmazonOrderRepository())
                        {
                            orderLineItem = aoRepository.FindAmazonOrderLineByIdNew(Convert.ToInt32(marketplaceLineId));
                        }

                        if (orderLineItem != null)
                        {
                            // Each amount is the per-unit value times the returned quantity. For
                            // example, a unit price of 19.99 with quantity 2 gives 39.98, and
                            // shipping is scaled the same way. A null quantity makes .Value throw.
                            itemAmt = orderLineItem.UnitPrice * returnQty.Value;
                            itemTaxAmt = orderLineItem.UnitTax * returnQty.Value;
                            shippingAmt = orderLineItem.ShippingPrice * returnQty.Value;
                            shippingTaxAmt = orderLineItem.ShippingTax * returnQty.Value;
                        }
                    }

                    // An item is created only when both the Amazon line and the internal order
                    // line were resolved. Otherwise the ticket gets "No Return Items parsed".
                    if (!string.IsNullOrEmpty(marketplaceLineId) && orderLineId.HasValue)
                    {

                        OrderAdjustmentItem adjustmentItem = new OrderAdjustmentItem();
                        adjustmentItem.ObjectState = ObjectState.Added;
                        adjustmentItem.CreateDate = DateTime.Now;
                        adjustmentItem.CreateUser = General.ProcessorUserId;
                        adjustmentItem.ModifyDate = DateTime.Now;
                        adjustmentItem.ModifyUser = General.ProcessorUserId;
                        // The (int) cast on the nullable type id throws if PopulateProperties
                        // found no id.
                        adjustmentItem.OrderAdjustmentTypeId = (int)_OrderAdjustmentTypeIdForReturn;
                        adjustmentItem.MarketplaceLineId = marketplaceLineId;
                        adjustmentItem.OrderLineId = orderLineId;
                        adjustmentItem.ReturnQty = returnQty;
                        adjustmentItem.MarketplaceReason = customerComments;
                        adjustmentItem.OrderAdjustmentReasonId = orderAdjustmentReasonId;

                        OrderAdjustmentAmount adjustmentAmt = new OrderAdjustmentAmount();
                        adjustmentAmt.ObjectState = ObjectState.Added;
                        adjustmentAmt.CreateDate = DateTime.Now;
                        adjustmentAmt.CreateUser = General.ProcessorUserId;
                        adjustmentAmt.ModifyDate = DateTime.Now;
                        adjustmentAmt.ModifyUser = General.ProcessorUserId;
                        // The decimal amounts are stored as doubles. A null amount, left over when
                        // the Amazon line was not found, throws here.
                        adjustmentAmt.ItemAmount = Convert.ToDouble(itemAmt.Value);
                        adjustmentAmt.ShippingAmount = Convert.ToDouble(shippingAmt.Value);
                        adjustmentAmt.ItemTaxAmount = Convert.ToDouble(itemTaxAmt.Value);
                        adjustmentAmt.ShippingTaxAmount = Convert.ToDouble(shippingTaxAmt.Value);

                        adjustmentItem.MarketplaceAdjustmentAmount = adjustmentAmt;

                        items.Add(adjustmentItem);
                    }
                    else
                    {
                        // Recorded alongside any earlier lookup errors. The finally block then
                        // adds its own "No Order Adjustment Items created" message as well.
                        parseErrors.Add("No Return Items parsed");
                    }

                }

                return items;

            }
            catch (Exception ex)
            {
                // Any exception during item parsing becomes a parse error, and the partial list is
                // returned, so the caller still sees errors and skips the save.
                parseErrors.Add("Error attempting to parse return items: " + ex.Message);
                return items;
            }
            finally
            {
                // Runs after either return. items is the same list object the caller receives, so
                // this check adds a message whenever nothing was built, on top of any earlier one.
                if (items == null || !items.Any())
                    parseErrors.Add("No Order Adjustment Items created");

            }


        }

        /// <summary>
        /// Reads the Newegg return item table, in which each header and each cell sits on its own
        /// non-empty line. The five header lines are checked against fixed positions, then each
        /// following group of five cells becomes one pipe-joined item. Every item is mapped to a
        /// Newegg line and an internal order line, and its refund amounts are read from the price
        /// and shipping cells.
        /// </summary>
        List<OrderAdjustmentItem> ParseNeweggReturnItems(string marketplaceOrderId, int salesChannelId, int internalOrderId, string customerComments, string[] sourceString, ref List<string> parseErrors)
        {
            List<string> returnItems = new List<string>();

            List<OrderAdjustmentItem> adjustmentItems = new List<OrderAdjustmentItem>();

            try
            {
                // Cells start on the line after "Return Item List". If that marker is missing,
                // FindIndex gives -1, so scanning starts at index 0.
                int startingIndex = Array.FindIndex(sourceString, (d => d.Contains("Return Item List")))+1;

                //There are two possible ending points, but do not use the extra line as the end of the list
                int endingIndex = Array.FindIndex(sourceString, d => d.Contains("You can login to Seller Portal"));

                // Shared start index for whichever header layout is detected below. A missing "You
                // can login to Seller Portal" line makes endingIndex -1, so neither loop runs and
                // no items are parsed.
                int itemIndex = startingIndex;

                StringBuilder itemString = new StringBuilder();

                // The presence of the "Item Number" and "Item Title" lines picks the layout. With
                // no "Item Title" line, neither branch runs and the ticket ends with "No Return
                // Items parsed".
                int testIndex1 = Array.FindIndex(sourceString, d => d.Contains("Item Number"));
                int testIndex2 = Array.FindIndex(sourceString, d => d.Contains("Item Title"));

                // Zero-based positions of the columns within a pipe-joined item. shipInd stays -1
                // in the layout that has no shipping column, which later leaves shipping at 0.
                int skuInd = -1;
                int priceInd = -1;
                int qtyInd = -1;
                int shipInd = -1;

                //ex
                //Seller SKU #	Item Number	Item Title	Price	Return Qty
                //EL_120050L_AK_1_14_15	N82E16813120050 Gigabyte Black 10 Gbps USB Type-C Powered USB 3.0 Hub (GA-USBTYPEC-GEN2_G3)

                //columns are expected in fixed positions, any deviation from that is a parse error

                if (testIndex2 != -1 && testIndex1 == -1)  //no item number, but title exists
                {
                    //possible senario:  Seller SKU #	Item Title	Product Refund per Qty	Shipping Refund	Return Qty
                    //EL_90031P_NE_8_2_19	BlitzWolf Platinum 1080P Wireless IP Camera (HD665 Pan/Tilt and IR Night Vision) (BW-IPC111)	119.99	2.50	          1


                    int colNum = 0;
                    bool exitLoop = false;

                    // Each pass consumes one line as one cell, and colNum counts cells from 1. The
                    // loop stops at the end marker or when exitLoop is set by a misplaced header.
                    for (; (itemIndex < endingIndex && exitLoop == false); itemIndex++)
                    {
                        // colNum keeps counting through the data rows, so cells 6 to 10 form the
                        // first item and cells 11 to 15 the second.
                        colNum++;

                        string val = sourceString[itemIndex].Trim();

                        // Headers are matched in lower case after trimming, so differences in case
                        // or surrounding whitespace in the email do not matter.
                        switch (val.ToLower())
                        {
                            case "seller sku #":
                                // With the SKU header in position 1, skuInd becomes 0, the first
                                // piece of each item.
                                skuInd = colNum - 1;
                                if (colNum != 1)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Seller Sku #'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            case "item title":
                                if (colNum != 2)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Item Title'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            case "product refund per qty":
                                priceInd = colNum - 1;
                                if (colNum != 3)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Product Refund per Qty'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            case "shipping refund":
                                shipInd = colNum - 1; ;
                                if (colNum != 4)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Shipping Refund'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            case "return qty":
                                qtyInd = colNum - 1;
                                if (colNum != 5)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Return Qty'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            default:
                                // Only cells after the five headers are data. An unknown value in
                                // positions 1 to 5 means the header row did not match, which stops
                                // the scan with an error.
                                if (colNum > 5)
                                {
                                    //put together the items
                                    if (itemString.Length == 0)
                                        itemString.Append(val);
                                    else
                                    {
                                        itemString.Append("|" + val);

                                        // An item closes on the cell whose count is a multiple of
                                        // 5, its fifth cell. For example, cells 6 to 10 give
                                        // "sku|title|price|ship|qty". A trailing group of fewer
                                        // than five cells is never added.
                                        if ((colNum % 5 == 0))
                                        {
                                            returnItems.Add(itemString.ToString());
                                            itemString = new StringBuilder();
                                        }
                                    }
                                }
                                else
                                {
                                    parseErrors.Add("Postion " + colNum.ToString() + " and hit default, shouldn't have.  Value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                        }

                    }
                }
                else if (testIndex2 != -1 && testIndex1 != -1)  //item number exists and title exists
                {
                    //Seller SKU #	Item Number	Item Title	Price	Return Qty
                    //EL_120050L_AK_1_14_15	N82E16813120050 Gigabyte Black 10 Gbps USB Type-C Powered USB 3.0 Hub (GA-USBTYPEC-GEN2_G3)	Gigabyte Black 10 Gbps USB Type-C Powered USB 3.0 Hub (GA-USBTYPEC-GEN2_G3)	49.99	1

                    int colNum = 0;
                    bool exitLoop = false;

                    // Same scan as the branch above, for the layout with an Item Number column.
                    // Here the price is at index 3, the quantity at index 4, and there is no
                    // shipping column.
                    for (; (itemIndex < endingIndex && exitLoop == false); itemIndex++)
                    {
                        colNum++;

                        string val = sourceString[itemIndex].Trim();

                        // In this layout the headers must appear in the order Seller SKU #, Item
                        // Number, Item Title, Price, Return Qty.
                        switch (val.ToLower())
                        {
                            case "seller sku #":
                                skuInd = colNum - 1;
                                if (colNum != 1)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Seller Sku #'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            case "item number":
                                if (colNum != 2)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Item Number'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            case "item title":
                                if (colNum != 3)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Item Title'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            case "price":
                                priceInd = colNum - 1;
                                if (colNum != 4)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Price'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            case "return qty":
                                qtyInd = colNum - 1;
                                if (colNum != 5)
                                {
                                    parseErrors.Add("Expected postion " + colNum.ToString() + " value: 'Return Qty'  Actual value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                            default:
                                if (colNum > 5)
                                {
                                    //put together the items
                                    if (itemString.Length == 0)
                                        itemString.Append(val);
                                    else
                                    {
                                        itemString.Append("|" + val);

                                        if ((colNum % 5 == 0))
                                        {
                                            returnItems.Add(itemString.ToString());
                                            itemString = new StringBuilder();
                                        }
                                    }
                                }
                                else
                                {
                                    parseErrors.Add("Postion " + colNum.ToString() + " and hit default, shouldn't have.  Value: '" + val + "'");
                                    exitLoop = true;
                                }
                                break;
                        }

                    }
                }

                // Each pipe-joined item becomes one adjustment item. Lookup errors are added to
                // parseErrors without stopping the loop, so the caller still refuses to save.
                if (returnItems != null && returnItems.Any())
                {
                    foreach (string item in returnItems)
                    {
                        // Splitting on '|' assumes no cell itself contains a pipe. Otherwise the
                        // positions shift, and the index lookups read the wrong pieces.
                        string[] i = item.Split('|');

                        string marketplaceLineId = null;
                        int? orderLineId = null;

                        int qty;
                        double itemAmt = 0.0;
                        double shippingAmt = 0.0;

                        // The SKU cell, together with the Newegg order id, finds the Newegg line
                        // whose seller part number matches it, ignoring case.
                        marketplaceLineId = ParseReturnValue("Newegg", new string[] { marketplaceOrderId, i[skuInd] }, RmaAttributeEnum.MarketplaceOrderLineId, ref parseErrors);

                        // The SKU cell is also resolved through the product listing for this sales
                        // channel to the internal order line of the same order. A null result
                        // leaves OrderLineId empty on the item without adding an error.
                        string orderLine = ParseReturnValue("Newegg", new string[] { salesChannelId.ToString(), i[skuInd], internalOrderId.ToString() }, RmaAttributeEnum.OrderLineId, ref parseErrors);
                        int? orderLineInt = string.IsNullOrEmpty(orderLine) ? (int?)null : Convert.ToInt32(orderLine);
                        orderLineId = orderLineInt;

                        // A non-numeric quantity cell throws here, which is caught below as a
                        // parse error for the ticket.
                        qty = Convert.ToInt32(i[qtyInd]);

                        // Dollar signs and thousands separators are removed before converting, and
                        // only the price is multiplied by the quantity. For example, "$1,049.99"
                        // with quantity 2 gives 2099.98.
                        itemAmt = Convert.ToDouble(i[priceInd].Replace("$", "").Replace(",", "")) * qty;

                        // The shipping refund is taken as written, not multiplied by the quantity,
                        // and stays 0 in the layout without a shipping column.
                        if (shipInd >-1)
                            shippingAmt = Convert.ToDouble(i[shipInd].Replace("$", "").Replace(",", ""));

                        OrderAdjustmentItem adjustmentItem = new OrderAdjustmentItem();
                        adjustmentItem.ObjectState = ObjectState.Added;
                        adjustmentItem.CreateDate = DateTime.Now;
                        adjustmentItem.CreateUser = General.ProcessorUserId;
                        adjustmentItem.ModifyDate = DateTime.Now;
                        adjustmentItem.ModifyUser = General.ProcessorUserId;
                        adjustmentItem.OrderAdjustmentTypeId = (int)_OrderAdjustmentTypeIdForReturn;
                        adjustmentItem.MarketplaceLineId = marketplaceLineId;
                        adjustmentItem.OrderLineId = orderLineId;
                        adjustmentItem.ReturnQty = qty;
                        adjustmentItem.MarketplaceReason = customerComments;

                        OrderAdjustmentAmount adjustmentAmt = new OrderAdjustmentAmount();
                        adjustmentAmt.ObjectState = ObjectState.Added;
                        adjustmentAmt.CreateDate = DateTime.Now;
                        adjustmentAmt.CreateUser = General.ProcessorUserId;
                        adjustmentAmt.ModifyDate = DateTime.Now;
                        adjustmentAmt.ModifyUser = General.ProcessorUserId;
                        adjustmentAmt.ItemAmount = itemAmt;
                        adjustmentAmt.ShippingAmount = shippingAmt;
                        // No tax amounts are read from the Newegg table, so both tax fields are
                        // set to zero.
                        adjustmentAmt.ItemTaxAmount = 0.0;
                        adjustmentAmt.ShippingTaxAmount = 0.0;
                        

                        adjustmentItem.MarketplaceAdjustmentAmount = adjustmentAmt;

                        adjustmentItems.Add(adjustmentItem);
                    }
                    
                }
                else
                {
                    parseErrors.Add("No Return Items parsed");
                }

                // Items are returned even if some of their line lookups produced errors. The
                // caller skips the save whenever parseErrors is not empty.
                return adjustmentItems;

            }
            catch (Exception ex)
            {
                parseErrors.Add("Error attempting to parse return items: " + ex.Message);
                return adjustmentItems;
            }
            finally
            {
                // Runs after either return and adds this message whenever the returned list is
                // empty, alongside "No Return Items parsed" when that was also added.
                if (adjustmentItems == null || !adjustmentItems.Any())
                    parseErrors.Add("No Order Adjustment Items created");

            }


        }


        /// <summary>
        /// Saves one return adjustment with its items and optional shipment, unless one already
        /// exists for the same marketplace, internal order and RMA number. Errors are passed back
        /// through saveError instead of being thrown. The returned id is null when nothing was
        /// saved.
        /// </summary>
        int? CreateOrderAdjustment(int marketplaceId, int internalOrderId, string marketplaceOrderId, string rmaNumber, DateTime returnRequestDate, string shippingCarrier, string trackingNo,
    List<OrderAdjustmentItem> orderAdjustmentItems, out string saveError)
        {
            saveError = null;

            int? adjustmentId = null;

            OrderAdjustment returnAdjustment = null;

            try
            {
                using (OrderAdjustmentRepository oar = new OrderAdjustmentRepository())
                {
                    // This duplicate check is what stops the same ticket from creating a second
                    // adjustment when it is processed again.
                    returnAdjustment = oar.FindByInternalOrderIdAndMarketplaceRmaNumber(marketplaceId, internalOrderId, rmaNumber);
                }

                // A duplicate is reported through saveError, so the caller records it as an error
                // for the ticket, and the method returns null.
                if (returnAdjustment != null)
                {
                    saveError = "Order Adjustment alrady exists for this marketplace, internal order id and RMA number. OrderAdjustmentId: " + returnAdjustment.OrderAdjustmentId.ToString();
                }
                else
                {
                    returnAdjustment = new OrderAdjustment();

                    returnAdjustment.ObjectState = ObjectState.Added;
                    returnAdjustment.CreateDate = DateTime.Now;
                    returnAdjustment.CreateUser = General.ProcessorUserId;
                    returnAdjustment.ModifyDate = DateTime.Now;
                    returnAdjustment.ModifyUser = General.ProcessorUserId;

                    returnAdjustment.MarketplaceId = marketplaceId;
                    returnAdjustment.MarketplaceOrderId = marketplaceOrderId;
                    returnAdjustment.MarketplaceReferenceId = rmaNumber;
                    returnAdjustment.OrderId = internalOrderId;
                    // The header, every item and the reason lookup all use the same return type
                    // id.
                    returnAdjustment.OrderAdjustmentTypeId = (int)_OrderAdjustmentTypeIdForReturn;
                    returnAdjustment.Source = "Marketplace";

                    returnAdjustment.RequestedDate = returnRequestDate;

                    returnAdjustment.Status = "Open";

                    //shipment
                    if (!string.IsNullOrEmpty(shippingCarrier) && !string.IsNullOrEmpty(trackingNo))
                    {
                        // A shipment is attached only when both carrier and tracking number are
                        // non-empty. One without the other is dropped.
                        OrderAdjustmentShipment adjKipment = new OrderAdjustmentShipment();
                        adjKipment.ObjectState = ObjectState.Added;
                        adjKipment.CreateDate = DateTime.Now;
                        adjKipment.CreateUser = General.ProcessorUserId;
                        adjKipment.ModifyDate = DateTime.Now;
                        adjKipment.ModifyUser = General.ProcessorUserId;

                        adjKipment.ShippingCarrier = shippingCarrier;
                        adjKipment.TrackingNo = trackingNo;

                        returnAdjustment.OrderAdjustmentShipments.Add(adjKipment);

                    }

                    //add allthe items
                    returnAdjustment.OrderAdjustmentItems = orderAdjustmentItems;

                    // The new header, shipment and items are saved together in one InsertOrUpdate
                    // call, using a separate repository instance from the duplicate check.
                    using (OrderAdjustmentRepository oar = new OrderAdjustmentRepository())
                    {
                        //ready for save
                        adjustmentId = oar.InsertOrUpdate(returnAdjustment);

                    }
                }

                // The callers in this class ignore this id and check only saveError.
                return adjustmentId;

            }
            catch (Exception ex)
            {
                // A failed save leaves adjustmentId null and puts the exception message into
                // saveError.
                saveError = "An error occured attempting to save Order Adjustment: " + ex.Message;
                return adjustmentId;
            }
            finally
            {
                // Clears the local reference only, and has no effect on what was saved or
                // returned.
                returnAdjustment = null;
            }
        }

        /// <summary>
        /// Extracts one attribute for the named marketplace, matched in upper case. For text fields
        /// it finds the first line containing a marker, and for id fields it looks records up in
        /// repositories. A missing line, an unknown marketplace or an unhandled attribute gives
        /// null with no error. Only exceptions add an entry to parseErrors. For the lookup
        /// attributes, sourceString is not ticket text but a small array of keys whose positions
        /// each case defines.
        /// </summary>
        string ParseReturnValue(string marketplaceName, string[] sourceString, RmaAttributeEnum rmaAttribue, ref List<string> parseErrors)
        {
            string parsedValue = null;
            int index = 0;
            string[] splitString = null;

            try
            {
                // "Amazon" and "Newegg" are the only names handled. Any other name returns null.
                switch (marketplaceName.ToUpper())
                {
                    case "NEWEGG":
                        switch (rmaAttribue)
                        {
                            case RmaAttributeEnum.RmaNumber:
                                // The marker is matched in lower case, so "RMA Number" and "rma
                                // number" both match. The first matching line is used.
                                if (Array.Exists(sourceString, (d => d.ToLower().Contains("rma number"))))
                                {
                                    index = Array.FindIndex(sourceString, (d => d.ToLower().Contains("rma number")));
                                    // Splitting on every colon keeps only the text between the
                                    // first and second colon. A link after the number therefore
                                    // leaves a "(https" fragment, which the next line removes.
                                    splitString = sourceString[index].Split(new Char[] { ':' });
                                    parsedValue = splitString[1].Trim().Replace("(https", "");
                                }
                                break;

                            case RmaAttributeEnum.CustomerComments:
                                if (Array.Exists(sourceString, (d => d.ToLower().Contains("customer comment"))))
                                {
                                    index = Array.FindIndex(sourceString, (d => d.ToLower().Contains("customer comment")));
                                    // Splitting with a limit of 2 keeps any later colons inside
                                    // the comment text.
                                    splitString = sourceString[index].Split(new Char[] { ':' }, 2);
                                    parsedValue = splitString[1].Trim();
                                }
                                break;

                            case RmaAttributeEnum.MarketplaceOrderLineId:
                                //get all lines for the newegg order and match on seller part number
                                List<NeweggOrderLine> neweggLines = null;
                                using (NeweggOrderRepository noRepository = new NeweggOrderRepository())
                                {
                                    // Here sourceString holds the Newegg order id at index 0 and
                                    // the seller SKU at index 1.
                                    neweggLines = noRepository.AllLinesForOrder(sourceString[0]).ToList();
                                }

                                // SingleOrDefault throws when two lines share the same part
                                // number, and that ends up as a parse error for this attribute.
                                if (neweggLines != null && neweggLines.Where(l => l.SellerPartNo.ToUpper() == sourceString[1].ToUpper()).Any())
                                {
                                    parsedValue = neweggLines.Where(l => l.SellerPartNo.ToUpper() == sourceString[1].ToUpper()).SingleOrDefault().NeweggOrderLineId.ToString();
                                }
                                break;

                            case RmaAttributeEnum.OrderLineId:
                                //get the order line from the product listing of the seller sku passed in as second attrib
                                OrderLine neweggOrderLine = null;
                                vProductListing listing = null;
                                using (ProductListingSalesChannelRepository plRepository = new ProductListingSalesChannelRepository())
                                {
                                    // Here sourceString holds the sales channel id, the seller SKU
                                    // and the internal order id. The internal order line is found
                                    // through the listing's product parent.
                                    listing = plRepository.FindvProductListingBySalesChannelAndSellerSku(Convert.ToInt32(sourceString[0]), sourceString[1]);
                                }

                                if (listing != null)
                                {
                                    using (OrderRepository oRepository = new OrderRepository())
                                    {
                                        // ProductParentId.Value throws if the listing has none,
                                        // which is recorded as a parse error.
                                        neweggOrderLine = oRepository.FindOrderLineByProductParentId(Convert.ToInt32(sourceString[2]), listing.ProductParentId.Value);
                                    }

                                    if (neweggOrderLine != null)
                                    {
                                        parsedValue = neweggOrderLine.OrderLineId.ToString();
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                        break;

                    case "AMAZON":
                        switch (rmaAttribue)
                        {
                            case RmaAttributeEnum.RmaNumber:
                                //expect:  https://sellercentral.amazon.com/gp/returns/list?searchType=rma&keywordSearch=US-20587492

                                if (Array.Exists(sourceString, (d => d.Contains("https://sellercentral.amazon.com/gp/returns/list?searchType=rma"))))
                                {
                                    index = Array.FindIndex(sourceString, (d => d.Contains("https://sellercentral.amazon.com/gp/returns/list?searchType=rma")));
                                    splitString = sourceString[index].Split(new char[] { '&' });
                                    // Takes the '&'-separated piece containing "keywordSearch" and
                                    // removes the prefix. If no piece has it, SingleOrDefault
                                    // returns null, ToString throws, and the catch records a parse
                                    // error.
                                    parsedValue = splitString.Where(a => a.Contains("keywordSearch")).SingleOrDefault().ToString().Replace("keywordSearch=", "");
                                }

                                break;

                            case RmaAttributeEnum.ReturnRequestReceived:
                                if (Array.Exists(sourceString, (d => d.ToLower().Contains("request received"))))
                                {
                                    index = Array.FindIndex(sourceString, (d => d.ToLower().Contains("request received")));
                                    splitString = sourceString[index].Split(new Char[] { ':' });
                                    try
                                    {
                                        // Tries the long month form first, for example "March 5,
                                        // 2021", using the invariant culture. Any other text falls
                                        // back to Convert.ToDateTime in the current culture.
                                        // Either way the date is returned as a string that the
                                        // caller converts again.
                                        parsedValue = DateTime.ParseExact(splitString[1].Trim(), "MMMM d, yyyy", CultureInfo.InvariantCulture).ToString();
                                    }
                                    catch (Exception)
                                    {
                                        // If this fallback also fails, the exception reaches the
                                        // outer catch and becomes an "Error parsing
                                        // ReturnRequestReceived" entry.
                                        parsedValue = Convert.ToDateTime(splitString[1].Trim()).ToString();
                                    }

                                }
                                break;
                            case RmaAttributeEnum.ReturnShippingCarrier:
                                if (Array.Exists(sourceString, (d => d.Contains("Return Shipping Carrier"))))
                                {
                                    index = Array.FindIndex(sourceString, (d => d.Contains("Return Shipping Carrier")));
                                    // Splitting on every colon means a value that itself contains
                                    // a colon is cut at its first colon.
                                    splitString = sourceString[index].Split(new Char[] { ':' });
                                    parsedValue = splitString[1].Trim();
                                }
                                break;
                            case RmaAttributeEnum.TrackingNumber:
                                if (Array.Exists(sourceString, (d => d.Contains("Tracking ID"))))
                                {
                                    index = Array.FindIndex(sourceString, (d => d.Contains("Tracking ID")));
                                    splitString = sourceString[index].Split(new Char[] { ':' });
                                    parsedValue = splitString[1].Trim();
                                }
                                break;

                            case RmaAttributeEnum.ItemName:
                                if (Array.Exists(sourceString, (d => d.Contains("Item"))))
                                {
                                    // Matches the first line containing "Item" anywhere,
                                    // case-sensitive, and takes the text after its first colon.
                                    index = Array.FindIndex(sourceString, (d => d.Contains("Item")));
                                    splitString = sourceString[index].Split(new Char[] { ':' });
                                    parsedValue = splitString[1].Trim();
                                }
                                break;

                            case RmaAttributeEnum.ReturnQty:
                                if (Array.Exists(sourceString, (d => d.Contains("Quantity"))))
                                {
                                    index = Array.FindIndex(sourceString, (d => d.Contains("Quantity")));
                                    splitString = sourceString[index].Split(new Char[] { ':' });
                                    parsedValue = splitString[1].Trim();
                                }
                                break;
                            case RmaAttributeEnum.ReturnReason:
                                if (Array.Exists(sourceString, (d => d.Contains("Return reason"))))
                                {
                                    index = Array.FindIndex(sourceString, (d => d.Contains("Return reason")));
                                    splitString = sourceString[index].Split(new Char[] { ':' });
                                    parsedValue = splitString[1].Trim();
                                }
                                break;

                            case RmaAttributeEnum.CustomerComments:
                                if (Array.Exists(sourceString, (d => d.Contains("Customer comments"))))
                                {
                                    index = Array.FindIndex(sourceString, (d => d.Contains("Customer comments")));
                                    splitString = sourceString[index].Split(new Char[] { ':' }, 2);
                                    parsedValue = splitString[1].Trim();
                                }
                                break;

                            case RmaAttributeEnum.OrderAdjustmentReturnReasonId:
                                // Here sourceString holds the marketplace id at index 0 and the
                                // reason text at index 1.
                                string returnReasonText = sourceString[1];

                                OrderAdjustmentReason oar = null;
                                using (OrderAdjustmentRepository oadjr = new OrderAdjustmentRepository())
                                {
                                    // The reason is looked up for this marketplace and the return
                                    // adjustment type, so the same text under another type does
                                    // not match.
                                    oar = oadjr.GetOrderAdjustmentReason(Convert.ToInt32(sourceString[0]), (int)_OrderAdjustmentTypeIdForReturn, returnReasonText);
                                }

                                if (oar != null)
                                {
                                    parsedValue = oar.OrderAdjustmentReasonId.ToString();
                                }

                                break;

                            case RmaAttributeEnum.MarketplaceOrderLineId:
                                //get all for amazon order
                                List<AmazonOrderLineNew> lines = null;
                                using (AmazonOrderRepository aoRepository = new AmazonOrderRepository())
                                {
                                    // Here sourceString holds the Amazon order id and the decoded
                                    // item name. Lines with no ordered quantity, or zero, are
                                    // dropped before matching.
                                    lines = aoRepository.AllLinesForOrder(sourceString[0]).Where(l => l.QuantityOrdered.HasValue && l.QuantityOrdered.Value > 0).ToList();
                                }

                                if (lines == null)
                                {
                                    //no items from webservice do nothing we tried to get tehm, they likely arent mapped yet
                                }
                                else
                                {
                                    // Matching goes from strict to loose: an exact title, ignoring
                                    // case, then a title that contains the name when exactly one
                                    // does, then the only line of a single-line order. If none of
                                    // these apply, the result is null. Duplicate exact titles make
                                    // SingleOrDefault throw, which is recorded as a parse error.
                                    if (lines.Any(l => l.Title.ToUpper() == sourceString[1].ToUpper()))
                                    {
                                        parsedValue = lines.Where(l => l.Title.ToUpper() == sourceString[1].ToUpper()).SingleOrDefault().AmazonOrderLineId.ToString();
                                    }
                                    else if (lines.Any(l => l.Title.ToUpper().Contains(sourceString[1].ToUpper())) && lines.Where(l => l.Title.ToUpper().Contains(sourceString[1].ToUpper())).Count() == 1)
                                    {
                                        // The preceding condition guarantees exactly one title
                                        // contains the name, so SingleOrDefault cannot find two
                                        // here.
                                        parsedValue = lines.Where(l => l.Title.ToUpper().Contains(sourceString[1].ToUpper())).SingleOrDefault().AmazonOrderLineId.ToString();
                                    }
                                    else //if only one just take it
                                    {
                                        // For example, an order with one remaining line is matched
                                        // even when its title shares nothing with the email's item
                                        // name.
                                        if (lines.Count() == 1)
                                        {
                                            parsedValue = lines.SingleOrDefault().AmazonOrderLineId.ToString();
                                        }
                                        else
                                        {
                                            parsedValue = null;
                                        }
                                    }
                                }

                                break;

                            case RmaAttributeEnum.OrderLineId:
                                //this must be mapped so, get the order line from Amazon Prod id passed in as second attrib
                                AmazonOrderLineNew amOrderLine = null;
                                OrderLine orderLine = null;
                                using (AmazonOrderRepository aoRepository = new AmazonOrderRepository())
                                {
                                    // Here sourceString holds the sales channel id, the Amazon
                                    // line id and the internal order id. A null or non-numeric
                                    // line id throws, which is recorded as a parse error.
                                    amOrderLine = aoRepository.FindAmazonOrderLineByIdNew(Convert.ToInt32(sourceString[1]));
                                }

                                //first check by product listing if exists (more reliable)
                                if (amOrderLine != null)
                                {
                                    vProductListing prodListing = null;
                                    using (ProductListingSalesChannelRepository plRepository = new ProductListingSalesChannelRepository())
                                    {
                                        // The Amazon line's seller SKU, not the email text, keys
                                        // the product listing lookup.
                                        prodListing = plRepository.FindvProductListingBySalesChannelAndSellerSku(Convert.ToInt32(sourceString[0]), amOrderLine.SellerSku);
                                    }

                                    if (prodListing != null)
                                    {
                                        using (OrderRepository oRepository = new OrderRepository())
                                        {
                                            // ProductParentId.Value throws if the listing has
                                            // none, which is recorded as a parse error.
                                            orderLine = oRepository.FindOrderLineByProductParentId(Convert.ToInt32(sourceString[2]), prodListing.ProductParentId.Value);
                                        }
                                    }
                                    else
                                    {
                                        //if this is the SC FBA Inventory Fee scenario, the item will either be -n or -u,  In this case there should be a single item in the order.  So
                                        //take that rather than family sku (which wouldn't exist anyway because this amazon only sku is not mapped to a family)
                                        if (amOrderLine.SellerSku.Contains("-n") || amOrderLine.SellerSku.Contains("-u"))
                                        {
                                            // The SKU test is case-sensitive and matches "-n" or
                                            // "-u" anywhere in the SKU. The fallback applies only
                                            // when the internal order has exactly one line.
                                            using (OrderRepository oRepository = new OrderRepository())
                                            {
                                                var allLines = oRepository.AllOrderLinesForOrder(Convert.ToInt32(sourceString[2]));

                                                if (allLines.Any() && allLines.Count() == 1)
                                                {
                                                    orderLine = allLines.SingleOrDefault();
                                                }
                                            }
                                        }
                                    }

                                    if (orderLine != null)
                                    {
                                        parsedValue = orderLine.OrderLineId.ToString();
                                    }
                                }

                                break;
                            default:
                                break;
                        }
                        break;


                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The message names the attribute, so a caller collecting several of these can
                // tell which field failed. parsedValue keeps whatever it held before the
                // exception, which is null in the cases above.
                parseErrors.Add("Error parsing " + rmaAttribue.ToString() + ": " + ex.Message);
            }


            // Null means not found, and the callers treat that differently for each field.
            return parsedValue;
        }

        /// <summary>
        /// Loads the id of the adjustment type described as "Return" once, for use by every later
        /// parse and save in this instance.
        /// </summary>
        void PopulateProperties()
        {
            //just need the System order adjustment type for Returns
            using (OrderAdjustmentRepository oaRepository = new OrderAdjustmentRepository())
            {
                // If no type has that description, the lookup result is null and reading
                // OrderAdjustmentTypeId throws out of the constructor.
                _OrderAdjustmentTypeIdForReturn = oaRepository.GetOrderAdjustmentTypeByDescription("Return").OrderAdjustmentTypeId;
            }
        }
    }
}
