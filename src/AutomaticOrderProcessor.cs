/*
 * Runs one scheduled pass of order handling. First it retries vendor purchase orders still
 * awaiting submission. Then it loads the orders ready for automated processing, groups them by
 * marketplace and sales channel, assigns each order to a user, and hands it to
 * CalvinoOrderService. Users are rotated round-robin per marketplace among today's active
 * scheduled resources, and dicLastAssigned remembers the last successful assignee between orders
 * and across runs of the same instance. Errors collected through AddError are reported in one
 * email by DoWork's finally block, which also settles the task status and run dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary;
using SyteFen.BLL;
using VaultDataLayer;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.OrderLibrary;
using General = SyteFen.BLL.General;
using Email = Calvino.EnterpriseLibrary.Email;
using OrderRepository = VaultDataLayer.Repositories.OrderRepository;

namespace SyteFen
{
    class AutomaticOrderProcessor : BaseWorker
    {
        /// <summary>
        /// Key looked up in TaskParams by PopulateProcessOrdersProperties.
        /// </summary>
        private const string PARAM_ORDER_PROCESSOR_USER_ID = "OrderProcessorUserId";
        /// <summary>
        /// Acting user id passed to every AssignUserToMarketplaceOrder call and to each
        /// CalvinoOrderService; it is set at the start of every DoWork.
        /// </summary>
        private int orderProcesserUserId { get; set; }
        /// <summary>
        /// Maps MarketplaceId to the user id last assigned successfully. It is keyed by
        /// marketplace, not sales channel, so channels of one marketplace share a single rotation;
        /// as an instance field it survives between DoWork calls on the same object.
        /// </summary>
        private Dictionary<int, int> dicLastAssigned = new Dictionary<int, int>();
        /// <summary>
        /// Start time of the run, captured before any work and written to TaskLastRunDate and
        /// TaskLastRunFileDate in the finally block.
        /// </summary>
        DateTime CurrentTaskRunDate;
        public AutomaticOrderProcessor()
        {
            // Sets the shared application name that the error email in DoWork's catch passes along
            // as its source.
            Calvino.IntegrationLibrary.General.SourceApplicationName = "SyteFen";
        }
        public override void DoWork()
        {

            // Must run first, because orderProcesserUserId is read by every assignment and by each
            // CalvinoOrderService built below. It sits outside the try, so an exception here
            // leaves DoWork without the summary email or status handling.
            PopulateProcessOrdersProperties();
            CurrentTaskRunDate = DateTime.Now;

            // Vendor retries run before the order pass and catch their own exceptions into
            // AddError, so they cannot stop order processing; their errors land in the same
            // summary email.
            ProcessOrdersAwaitingVendorSubmission();

            try
            {
                List<spGetOrdersForAutomatedProcessing_Result> orderList = new List<spGetOrdersForAutomatedProcessing_Result>();
                using (OrderRepository oR = new OrderRepository())
                {
                    orderList = oR.GetOrdersForAutomatedProcessing();
                }
                ReportStatus(0, "Processing " + orderList.Count().ToString() + " total orders.");

                // One group per distinct marketplace/sales channel combination. The .Value calls
                // mean a row with a null MarketplaceId or SalesChannelId throws here, and the
                // outer catch then ends the run before any order is handled.
                var salesChannelGroups = orderList
                    .GroupBy(o => new { o.MarketplaceId, o.MarketplaceName, o.SalesChannelId, o.SalesChannelName })
                    .Select(g => new { MarketplaceId = g.Key.MarketplaceId.Value, MarketplaceName = g.Key.MarketplaceName, SalesChannelId = g.Key.SalesChannelId.Value, SalesChannelName = g.Key.SalesChannelName, Orders = g.ToList() })
                    .ToList();

                foreach (var salesChannel in salesChannelGroups)
                {
                    List<spGetMarketplaceResourceScheduleByDate_Result> availableUsers = new List<spGetMarketplaceResourceScheduleByDate_Result>();
                    // The schedule is fetched again for every group and filtered to this
                    // marketplace's active resources; the row order it returns sets the rotation
                    // order. A failed fetch is only reported and leaves the list empty, so the
                    // group's orders are still processed, just without a fresh rotation user.
                    try
                    {
                        using (MarketplaceRepository mR = new MarketplaceRepository())
                        {
                            availableUsers = mR.GetMarketplaceResourceScheduleByDate(DateTime.Now).Where(m => m.MarketplaceId == salesChannel.MarketplaceId && m.ResourceActive.Value == 1).ToList();
                        }
                    }
                    catch (Exception ex)
                    {
                        ReportStatus(0, "Issue getting list of Available Users for SalesChannel " + salesChannel.SalesChannelName + ": " + ex.Message + ". Base Exception: " + ex.GetBaseException().ToString());
                    }
                    int userCount = availableUsers.Count();
                    int lastUserId = 0;
                    int lastUserIndex = 0;
                    int newUserIndex = 0;
                    // newUserIndex and newUser live per group, so they carry over from one order
                    // to the next; while the marketplace has no entry in dicLastAssigned, the
                    // index keeps its previous value (0 for the first order).
                    int? newUser = null;

                    CalvinoOrderService orderService = new CalvinoOrderService(salesChannel.MarketplaceId, salesChannel.MarketplaceName, salesChannel.SalesChannelId, orderProcesserUserId);
                    foreach (var order in salesChannel.Orders)
                    {
                        //Get new user
                        if (dicLastAssigned.ContainsKey(salesChannel.MarketplaceId))
                        {
                            lastUserId = dicLastAssigned[salesChannel.MarketplaceId];
                            try
                            {
                                // FindIndex gives -1 when the last user is not on today's list,
                                // and -1 + 1 restarts the rotation at index 0. Example with three
                                // users: last at index 2 equals userCount - 1, so it wraps to 0;
                                // last at index 0 moves to 1. With no users, userCount - 1 is -1,
                                // and a missing user also yields index 0.
                                lastUserIndex = availableUsers.FindIndex(a => a.AssignedUserId == lastUserId);
                                if (lastUserIndex == userCount - 1)
                                {
                                    newUserIndex = 0;
                                }
                                else
                                {
                                    newUserIndex = lastUserIndex + 1;
                                }
                            }
                            catch (ArgumentNullException)
                            {
                                lastUserIndex = 0;
                            }
                        }
                        try
                        {
                            // With an empty list this indexing throws and is caught, so newUser
                            // keeps its earlier value: null for the first order, otherwise
                            // whatever the previous order left.
                            newUser = availableUsers[newUserIndex].AssignedUserId;
                        }
                        catch (Exception ex)
                        {
                        }

                        //Walmart assigns new users to order
                        int assignUserResult = 0;
                        using (MarketplaceRepository mp = new MarketplaceRepository())
                        {
                            // The upper-cased marketplace name picks one of three assignment
                            // paths. Walmart orders are identified by source and marketplace order
                            // id joined with a pipe; the other paths pass the marketplace order id
                            // alone.
                            if (salesChannel.MarketplaceName.ToUpper() == "WALMART")
                            {
                                //Walmart has no prior control
                                assignUserResult = mp.AssignUserToMarketplaceOrder((int)order.MarketplaceId, order.MarketplaceOrderSource + "|" + order.MarketplaceOrderId, newUser, orderProcesserUserId);
                            }
                            else if (salesChannel.MarketplaceName.ToUpper() == "BUYVPC")
                            {
                                //BuyCALVINO tries to assign orders by customer specific user assignments
                                bool processingComplete = false;
                                try
                                {
                                    //Get BuyCALVINO Order
                                    Cart3DOrder buyCalvinoOrder = null;
                                    using (Cart3DOrderRepository cor = new Cart3DOrderRepository())
                                    {
                                        // MarketplaceOrderId must parse as an integer here; a
                                        // non-numeric id throws into the catch below, which emails
                                        // the error and leaves assignUserResult at 0.
                                        buyCalvinoOrder = cor.FindById(Convert.ToInt32(order.MarketplaceOrderId));
                                    }
                                    if (buyCalvinoOrder != null)
                                    {
                                        //Get BuyCALVINO Customer
                                        Cart3DCustomer buyCalvinoCustomer = null;
                                        buyCalvinoCustomer = mp.GetCart3DCustomer((int)buyCalvinoOrder.CustomerId);
                                        if (buyCalvinoCustomer != null)
                                        {
                                            //Orders will be assigned to the customer's assigned user, or if none exists, to a new user
                                            if (buyCalvinoCustomer.AssignedUserId != null)
                                            {
                                                // Customer-owned assignment. Clearing newUser keeps
                                                // a success from moving the rotation pointer, and
                                                // processingComplete skips the rotation assignment
                                                // below.
                                                assignUserResult = mp.AssignUserToMarketplaceOrder((int)order.MarketplaceId, order.MarketplaceOrderId, (int)buyCalvinoCustomer.AssignedUserId, orderProcesserUserId);
                                                newUser = null;
                                                processingComplete = true;
                                            }
                                        }
                                    }

                                    //If we didn't process this order, process it normally
                                    if (!processingComplete)
                                    {
                                        // Reached when the cart order or its customer is not
                                        // found, or when the customer has no assigned user; the
                                        // order falls back to the rotation user.
                                        assignUserResult = mp.AssignUserToMarketplaceOrder((int)order.MarketplaceId, order.MarketplaceOrderId, newUser, orderProcesserUserId);
                                    }
                                }
                                catch(Exception ex)
                                {
                                    // Errors on this path are emailed, not added to TaskErrors, so
                                    // they do not mark the task CompletedWithErrors; the order
                                    // still goes on to ProcessOrder below.
                                    Email.SendEmail("processor.admin@company.example", null, General.ProcessorEmailAddress, "BuyCALVINO Automatic Order Assignment Error", "An error occurred while processing the BuyCALVINO Order Assignment for order " + order.MarketplaceOrderId + ": " + ex.Message + "<br /><br />BaseException:" + ex.GetBaseException().ToString());
                                }
                            }
                            else
                            {
                                //Everything else may or may not have prior control
                                assignUserResult = mp.AssignUserToMarketplaceOrder((int)order.MarketplaceId, order.MarketplaceOrderId, newUser, orderProcesserUserId);
                            }
                        }
                        // A result of 1 means success, and only then does the rotation pointer
                        // move, and only when a rotation user was used. Any other value, including
                        // 0 after a BUYVPC exception, is just reported with the attempted user,
                        // which prints empty when null.
                        if (assignUserResult == 1)
                        {
                            if (newUser.HasValue)
                            {
                                dicLastAssigned[salesChannel.MarketplaceId] = newUser.Value;
                            }
                        }
                        else
                        {
                            ReportStatus(0, "Error assigning purchaser " + newUser + " to: " + salesChannel.SalesChannelName + " order " + order.MarketplaceOrderId);
                        }


                        ReportStatus(0, "Processing " + salesChannel.SalesChannelName + " order " + order.MarketplaceOrderId);
                        // ProcessOrder runs whatever the assignment result was, using the service
                        // built for this group.
                        orderService.ProcessOrder(order.MarketplaceOrderId, order.MarketplaceOrderSource);
                    }
                    availableUsers.Clear();
                }
            }
            catch (Exception ex)
            {
                // Any exception escaping the loops stops the remaining groups. It is emailed at
                // once and also added to TaskErrors so it appears in the summary below.
                Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, TaskDescription + " - DoWork", "An error occurred while processing the ProcessOrders task.");
                AddError("Error: " + ex.Message);
            }
            finally
            {
                // Every collected error becomes a list item in one HTML email, and a Completed
                // status turns into CompletedWithErrors; other statuses are left as they are.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string s in TaskErrors)
                    {
                        sb.Append("<li>" + s + "</li>");
                    }
                    sb.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());
                    if (TaskStatus == TaskStatusEnum.Completed) { TaskStatus = TaskStatusEnum.CompletedWithErrors; }
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Completed) { TaskStatus = TaskStatusEnum.Completed; }
                }

                // TaskLastRunFileDate advances only when the task did not fail, while
                // TaskLastRunDate always records the run start.
                if (TaskStatus != TaskStatusEnum.Failed) { TaskLastRunFileDate = CurrentTaskRunDate; }
                TaskLastRunDate = CurrentTaskRunDate;
            }


        }

        /// <summary>
        /// Retries purchase orders still awaiting vendor submission, grouped by vendor so that each
        /// vendor's availability is checked once per run. A send that reports any error gets the PO
        /// cancelled and a note left on its order; a clean send hands the PO to status-change
        /// processing. All exceptions are caught into AddError, so nothing is thrown back into
        /// DoWork.
        /// </summary>
        private void ProcessOrdersAwaitingVendorSubmission()
        {
            ReportStatus(0, "Checking for orders awaiting vendor submission.");

            List<spGetVendorPurchaseOrdersAwaitingSubmission_Result> pOs = null;
            WebServiceClient wSC = null;
            try
            {
                using (VendorPurchaseOrderRepository vporeg = new VendorPurchaseOrderRepository())
                {
                    pOs = vporeg.GetVendorPurchaseOrdersAwaitingSubmission();
                }
                // With a null or empty list nothing more is done and no error is recorded.
                if (pOs != null && pOs.Any())
                {
                    ReportStatus(0, "Processing " + pOs.Count().ToString() + " total orders.");

                    // One client is shared by all sends in this run.
                    wSC = new WebServiceClient();

                    var vendorGroups = pOs
                    .GroupBy(o => new { o.VendorId, o.VendorName, o.VendorDisplayName })
                    .Select(g => new { VendorId = g.Key.VendorId, VendorName = g.Key.VendorName, VendorDisplayName = g.Key.VendorDisplayName, PoList = g.ToList() })
                    .ToList();

                    foreach (var vendor in vendorGroups)
                    {
                        bool isActive = false;
                        string isActiveErrorResponse = "";
                        using (VendorRepository vendRepo = new VendorRepository())
                        {
                            // When the vendor is unavailable, all of its POs are skipped for this
                            // run and the reason is only reported, not added as an error.
                            isActive = vendRepo.VendorIsAvailable(vendor.VendorId, DateTime.Now, out isActiveErrorResponse);
                        }

                        if (isActive == false)
                        {
                            ReportStatus(0, vendor.VendorDisplayName + " system is not available: " + isActiveErrorResponse);
                        }
                        else
                        {
                            foreach (var po in vendor.PoList)
                            {
                                VendorPurchaseOrder pO = null;
                                using (VendorPurchaseOrderRepository vPOR = new VendorPurchaseOrderRepository())
                                {
                                    // Each PO is reloaded with its status included, so the check
                                    // below sees the current status rather than the one from the
                                    // list query.
                                    pO = vPOR.FindByIdIncluding(po.VendorPurchaseOrderId, p => p.OrderStatus);
                                }


                                // Only this exact description is resent; any other status is just
                                // reported and the PO is left alone.
                                if (pO.OrderStatus.Description == "Awaiting Vendor Submission")
                                {
                                    Calvino.IntegrationLibrary.Model.SendVendorOrderResponse retryResponse = wSC.SendPurchaseOrderToVendor(po.VendorPurchaseOrderId, General.ProcessorUserId, vendor.VendorName);
                                    StringBuilder sb = new StringBuilder();
                                    // Each entry is added with AppendLine, so even one empty error
                                    // string makes the builder non-empty and counts as a failed
                                    // send.
                                    foreach (string s in retryResponse.ResponseErrors)
                                    {

                                        sb.AppendLine(s);
                                    }
                                    if (!(string.IsNullOrEmpty(sb.ToString())))
                                    {
                                        ReportStatus(0, "The following errors occured when trying to send PO #" + po.PurchaseOrderNo + " to " + vendor.VendorDisplayName + ":<br />" + sb.ToString());
                                        Email.SendEmail(
                                                        "processor.admin@company.example",
                                                        null,
                                                        "processor@company.example",
                                                        "Retry Error sending PO " + po.PurchaseOrderNo + " to Vendor " + vendor.VendorDisplayName,
                                                        "VendorPurchaseOrderId: " + po.VendorPurchaseOrderId.ToString() + "<br />" + sb.ToString()
                                        );
                                        try
                                        {
                                            ReportStatus(0, "Trying to cancel PO and log note");
                                            // Cancels the PO, then adds a note asking for a manual
                                            // check on the supplier's site before any resend;
                                            // exceptions here are caught so the remaining POs and
                                            // vendors still run.
                                            Calvino.IntegrationLibrary.General.CancelVendorPurchaseOrder(pO.VendorPurchaseOrderId, General.ProcessorUserId);
                                            using (OrderNoteRepository onr = new OrderNoteRepository())
                                            {
                                                onr.InsertOrderNote(pO.OrderId, "Vendor Order Processing", "Order was in 'Awating Vendor Submission' but failed to resend. Please confirm order does NOT exist on supplier's site before attempting to resend.", General.ProcessorUserId);
                                            }
                                        }
                                        catch (Exception cancelex)
                                        {
                                        }
                                    }
                                    else
                                    {
                                        // No errors were reported, so the PO goes on to
                                        // status-change processing.
                                        Calvino.IntegrationLibrary.General.ProcessVendorOrderStatusChanges(po.VendorPurchaseOrderId);
                                    }
                                }
                                else
                                {
                                    ReportStatus(0, "PO " + po.PurchaseOrderNo + " was not in Awaiting Vendor Submission");
                                }
                                
                            }
                        }
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                // An exception elsewhere in the loop ends the remaining POs and vendors for this
                // run; the message and inner exception go into TaskErrors for the summary email.
                AddError("An error occurred trying to ProcessOrdersAwaitingVendorSubmission: " + ex.Message + " InnerException: " + (ex.InnerException != null ? ex.InnerException.ToString() : ""));
                return;
            }
            finally
            {
                pOs = null;
                wSC = null;
            }
        }
        private void PopulateProcessOrdersProperties()
        {
            // Converts the task parameter named by PARAM_ORDER_PROCESSOR_USER_ID to an int; a
            // non-numeric value throws.
            orderProcesserUserId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_ORDER_PROCESSOR_USER_ID)).Value);
        }
    }
}
