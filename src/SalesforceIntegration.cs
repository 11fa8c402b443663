/*
 * Runs one of two jobs chosen by the task name. One scores orders returned by the repository as
 * sales leads and saves each score. The other exports scored leads to CSV files for Salesforce
 * import. DoWork builds the CSV header through SetupTaskAndWebService, dispatches on TaskName,
 * then in its finally block mails any collected errors, settles the task status and records the
 * run dates. The export path calls CreateLeadExportRecord for each lead, routes the row to an
 * assigned-user, queue or duplicate-error file, and writes the outcome back to the lead; the rep
 * rotation state lives in dicLastAssigned and duplicate detection in _dictExportedLeads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VaultDbModel;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using System.Text;
using System.Linq;
using Calvino.EnterpriseLibrary;

namespace SyteFen
{
    /// <summary>
    /// TaskName picks the job; any other name does no work but still runs the error, status and
    /// run-date handling in DoWork's finally block.
    /// </summary>
    public class SalesforceIntegration : BLL.BaseWorker
    {
        /// <summary>
        /// Taken once per run after setup and reused as the create and modify date of every lead
        /// row, the date passed to each FileExport and UpdateOrderLead, and the date in the result
        /// email subject, so all output of a run shares one time.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Maps a lead rating to the UserId of the rep who last received a lead of that rating; the
        /// export reads it to pick the next rep and writes it after each accepted assignment.
        /// </summary>
        private Dictionary<string, int> dicLastAssigned = new Dictionary<string, int>();
        /// <summary>
        /// Makes SetupTaskAndWebService assign the header only on the first run of this instance.
        /// </summary>
        private bool _webServiceSetup;
        /// <summary>
        /// CSV header written as the first line of each export file; its 16 columns must stay in
        /// the same order as the fields appended by CreateLeadExportRecord.
        /// </summary>
        private string _leadsExportFileHeader;
        /// <summary>
        /// Keys are normalized contact-plus-location strings, values the OrderLeadId first exported
        /// under that key; it is recreated at the start of each export, so duplicates are detected
        /// only within one run.
        /// </summary>
        private Dictionary<string, string> _dictExportedLeads;
        
        #region Task Overrides
        /// <summary>
        /// Resets errors and status, performs setup, runs the selected job inside a try, and in
        /// finally handles error mail, final status and run-date bookkeeping.
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);
            // Captured before any work, so the stored run date marks the start of this run, not
            // its end.
            LastRunDate = DateTime.Now;

            TaskErrors.Clear();
            // Starting at Unkown lets the finally block tell whether a job already set a final
            // status; only an Unkown status is turned into CompletedWithErrors.
            TaskStatus = BLL.TaskStatusEnum.Unkown;

            SetupTaskAndWebService();

            CurrentTaskRunDate = DateTime.Now;
            string emailNotificationText = null;

            try
            {
                // Cancellation is checked once here, before dispatch; a job that has started is
                // not interrupted by this check.
                if (Worker.CancellationPending)
                {
                    ReportStatus(0, "Task cancelled.  No records were processed.");
                    TaskStatus = BLL.TaskStatusEnum.Cancelled;
                }
                else
                {
                    switch (TaskName)
                    {
                        case "CalvinoLeadScore":
                            DoCalvinoLeadScore();
                            break;
                        case "SalesforceLeadExports":
                            // Seeds the rotation with a starting UserId per rating, overwriting
                            // values left from an earlier run of this instance; the rep after that
                            // user in the list receives the first lead of that rating.
                            dicLastAssigned["Hot"] = 64;
                            dicLastAssigned["Warm"] = 33;

                            // A fresh dictionary per export keeps duplicate detection limited to
                            // this run.
                            _dictExportedLeads = new Dictionary<string, string>();
                            DoSalesforceLeadExport(ref emailNotificationText);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Setting Failed here keeps the run dates below from being advanced.
                ReportStatus(0, DateTime.Now.ToString() + ":  Unexpected error completing Salesforce integration Exception: " + ex.ToString());
                TaskStatus = BLL.TaskStatusEnum.Failed;
                TaskErrors.Add(ex.Message);
            }
            finally
            {
                // Errors collected through AddError during either job are mailed as one HTML list;
                // a job that caught its own errors and left the status Unkown is then marked
                // CompletedWithErrors, while Failed or Cancelled is kept.
                if (TaskErrors.Any())
                {
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(BLL.General.ProcessorName, TaskName, ErrorsAsHtml());

                    if (TaskStatus == BLL.TaskStatusEnum.Unkown)
                    {
                        TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                    }
                }

                // Run dates are stored for every outcome except Failed, including Cancelled and
                // CompletedWithErrors.
                if (TaskStatus != BLL.TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = LastRunDate;
                    TaskLastRunDate = LastRunDate;
                }

                // Only the export job sets this text, either to a summary or to a failure notice,
                // so the scoring job never sends the result mail.
                if (!string.IsNullOrEmpty(emailNotificationText))
                {
                    using (EmailRepository emailRepository = new EmailRepository())
                    {
                        emailRepository.SendEmail("Salesforce Lead Result", BLL.General.ProcessorEmailAddress,
                        "lead.reports@company.example", null, "Salesforce Lead Result - " + CurrentTaskRunDate.ToShortDateString(), emailNotificationText, BLL.General.ProcessorUserId);
                    }
                }
            }
        }
        #endregion
        #region Salesforce Processes
        /// <summary>
        /// Fetches orders needing scores and, for each one, adds four order-level points to the
        /// summed lead scores of its qualifying products, then saves an OrderLead row. A failure on
        /// one order is logged and the loop moves on; only a failure outside the loop marks the
        /// task Failed.
        /// </summary>
        private void DoCalvinoLeadScore()
        {
            int count = 0;
            int largeBatchNotifiationCount = 100;

            try
            {
                ReportStatus(0, "Fetching orders for lead scoring");

                List<spGetOrdersForLeadScoring_Result> ordersForScoring = null;

                using (var repositoryOrder = new OrderRepository())
                    ordersForScoring = repositoryOrder.GetOrdersForLeadScoring();

                if (ordersForScoring != null && ordersForScoring.Any())
                {
                    ReportStatus(0, string.Format("Performing CALVINO Lead scoring on {0} orders", ordersForScoring.Count.ToString()));

                    foreach (var order in ordersForScoring)
                    {
                        count++;

                        // Progress is reported after every 100th order, e.g. after orders 100, 200
                        // and so on.
                        if (count % largeBatchNotifiationCount == 0)
                            ReportStatus(0, count.ToString() + " orders processed");

                        int leadScore = 0;

                        try
                        {
                            #region Lead Scoring
                            // Each of the four checks adds 1 point. Example: a business order to a
                            // commercial address totalling 900 with 10 units scores 3 before
                            // product scores are added.
                            if (order.IsBusinessOrder.ToBoolean(false))
                                leadScore += 1;

                            if (order.AddressType.ToLower() == "commercial")
                                leadScore += 1;

                            if (order.OrderTotal.Value >= 800)
                                leadScore += 1;

                            if (order.UnitsOrdered.Value >= 25)
                                leadScore += 1;

                            int productCategoryScore = 0;

                            List<vwOrderLineItem> itemsForScoring = null;

                            // Only lines flagged for analytics on both the order line and the
                            // vendor purchase order, not from vendor CALVINO, and with ProductId
                            // above 10000 count toward the product score.
                            using (var repositoryOrder = new OrderRepository())
                                itemsForScoring = repositoryOrder.AllvwOrderLineItemsForOrder(order.InternalOrderId.Value).Where(i => i.OrderLineItemStatusIncludeInAnalytics == true && i.VendorPurchasOrderStatusIncludeInAnalytics == true && i.Vendor != "CALVINO" && i.ProductId > 10000).ToList();

                            if (itemsForScoring != null && itemsForScoring.Any())
                            {
                                foreach (var line in itemsForScoring)
                                {
                                    // Each qualifying line adds its product's LeadScore once
                                    // whatever its quantity, so two lines of the same product
                                    // count twice.
                                    using (var repositoryProduct = new ProductRepository())
                                        productCategoryScore += repositoryProduct.GetProductLeadScore((int)line.ProductId).LeadScore;
                                }
                            }
                            else
                            {
                                // An order with no qualifying lines is still saved below, with
                                // ProductCategoryScore 0, after this error is recorded.
                                AddError(string.Format("No valid line items returned for Order # {0}", order.InternalOrderId.Value.ToString()));
                            }

                            leadScore += productCategoryScore;
                            #endregion
                            #region Insert Lead Score to Db
                            // The row stores each scoring input next to the total, and both of its
                            // dates use the single run timestamp.
                            OrderLead lead = new OrderLead
                            {
                                ObjectState = ObjectState.Added,

                                MarketplaceId = order.MarketplaceId,
                                MarketplaceOrderId = order.MarketplaceOrderId,
                                OrderId = order.InternalOrderId.Value,

                                IsBusinessOrder = order.IsBusinessOrder.ToBoolean(false),
                                AddressType = order.AddressType,
                                OrderTotal = order.OrderTotal.Value,
                                UnitsOrdered = order.UnitsOrdered.Value,
                                ProductCategoryScore = productCategoryScore,

                                LeadScore = leadScore,

                                CreateDate = CurrentTaskRunDate,
                                ModifyDate = CurrentTaskRunDate
                            };

                            using (var orderRepository = new OrderRepository())
                                orderRepository.InsertOrUpdateOrderLead(lead);
                            #endregion
                        }
                        catch (Exception exLoop)
                        {
                            // The exception is dropped after the order id is logged, and scoring
                            // continues with the next order.
                            AddError(string.Format("An error occurred attempting to calculate a Lead Score for Order # {0}", order.InternalOrderId.ToString()));
                        }
                    }
                }
                else
                    ReportStatus(0, "No orders need lead scoring");

            }
            catch (Exception e)
            {
                AddError("Error occurred while trying to perform CalvinoLeadScore: " + e.Message);
                TaskStatus = BLL.TaskStatusEnum.Failed;
            }
        }

        /// <summary>
        /// Leads scoring at least 5 go to the assigned-user file with a rep picked round robin per
        /// rating, others go to the queue file, and a lead whose contact and location repeat one
        /// already exported this run goes to the error file. Each lead's outcome is written back
        /// through UpdateOrderLead, and a summary or failure notice is handed back in
        /// emailNotificationText for DoWork to mail.
        /// </summary>
        private void DoSalesforceLeadExport(ref string emailNotificationText)
        {
            int lastLeadUserId;
            emailNotificationText = null;

            FileExport fileLeadsAssigned = null;
            FileExport fileLeadsQueue = null;
            FileExport fileExportErrors = null;

            List<spGetSalesRepsForLeadAssignment_Result> salesReps = null;

            int salesRepsCount = 0;
            // Declared outside the loop, so a rating with no entry in dicLastAssigned reuses the
            // index chosen for the previous high-scoring lead, or 0 if there was none.
            int exportIndex = 0;
            int lastIndex = 0;

            string leadExportDirectory = TaskParams.GetDictionaryValueByKey("ExportFilePath");
            string leadExportFileNamePrefix = "SalesforceLeads";
            string leadExportArchiveSubdirectory = leadExportDirectory + "Archive/";

            int count = 0;
            int largeBatchNotifiationCount = 25;
            int leadsExportedForAssignedUserCount = 0;
            int leadsExportedForQueueCount = 0;
            int leadsExportedToErrorFileCount = 0;

            string exportRecord = null;
            // Passed to CreateLeadExportRecord, which does not write it into the record.
            string campaignId = "";

            try
            {
                ReportStatus(0, "Fetching leads for assignment...");

                // Get the list of marketplace orders to export as Salesforce leads
                List<spGetMarketplaceOrdersForSalesforceLeads_Result> ordersForLeads = new List<spGetMarketplaceOrdersForSalesforceLeads_Result>();

                using (var repositoryMarketplace = new MarketplaceRepository())
                    ordersForLeads = repositoryMarketplace.GetMarketplaceOrdersForSalesforceLeads();

                using (var userRepository = new UserRepository())
                    salesReps = userRepository.GetSalesRepsForLeadAssignment();

                salesRepsCount = salesReps.Count();

                // The files are created only when there are leads, so a run with nothing to export
                // writes no CSV files.
                if (ordersForLeads.Any())
                {
                    ReportStatus(0, string.Format("{0} leads are being evaluated for assignment", ordersForLeads.Count.ToString()));

                    fileLeadsAssigned = new FileExport(TaskName, CurrentTaskRunDate, leadExportDirectory, leadExportFileNamePrefix + "_Assigned", ".csv");
                    // All three files get the same header, so the assigned, queue and error
                    // outputs share one column layout.
                    fileLeadsAssigned.CreateFile(_leadsExportFileHeader);

                    fileLeadsQueue = new FileExport(TaskName, CurrentTaskRunDate, leadExportDirectory, leadExportFileNamePrefix + "_Queue", ".csv");
                    fileLeadsQueue.CreateFile(_leadsExportFileHeader);

                    fileExportErrors = new FileExport(TaskName, CurrentTaskRunDate, leadExportDirectory, leadExportFileNamePrefix + "_ExportErrors", ".csv");
                    fileExportErrors.CreateFile(_leadsExportFileHeader);

                    foreach (var orderLead in ordersForLeads)
                    {
                        count++;

                        if (count % largeBatchNotifiationCount == 0)
                            ReportStatus(0, count.ToString() + " orders processed");

                        string leadExportType = "Queue";
                        int? assignedUserId = null;
                        string assignedUserName = null;

                        try
                        {
                            #region Write Leads To File and Db

                            // A LeadScore of 5 or more sends the lead to a named rep; lower scores
                            // stay Queue with no user.
                            if (orderLead.LeadScore >= 5)
                            {
                                leadExportType = "Assigned User";

                                if (dicLastAssigned.ContainsKey(orderLead.LeadRating))
                                {
                                    lastLeadUserId = dicLastAssigned[orderLead.LeadRating];

                                    try
                                    {
                                        // With reps whose UserIds are [10, 20, 30]: a last id of
                                        // 20 gives index 1, so the lead goes to 30; a last id of
                                        // 30 is the final index, so it wraps to 10; a last id not
                                        // in the list gives -1, so the next index is 0.
                                        lastIndex = salesReps.FindIndex(a => a.UserId == lastLeadUserId);

                                        if (lastIndex == salesRepsCount - 1)
                                            exportIndex = 0;  //back to the top of list
                                        else
                                            exportIndex = lastIndex + 1;
                                    }
                                    catch (ArgumentNullException)
                                    {
                                        lastIndex = 0;
                                    }
                                }

                                assignedUserId = salesReps[exportIndex].UserId;
                                assignedUserName = salesReps[exportIndex].UserName;
                            }

                            string uniqueLeadValue = null;
                            string assignErrorMessage = null;

                            // The record is built before the duplicate check because the same call
                            // produces the uniqueness key; an exception from it, such as missing
                            // packages or marketplace lines, skips the file write and the
                            // UpdateOrderLead call for this lead.
                            exportRecord = CreateLeadExportRecord(orderLead, campaignId, leadExportType, assignedUserName, out uniqueLeadValue);

                            // A duplicate goes only to the error file and its key is not added
                            // again, so the stored value keeps pointing at the first lead exported
                            // under that key.
                            if (_dictExportedLeads.ContainsKey(uniqueLeadValue))
                            {
                                //excluded duplicate leads
                                assignErrorMessage = string.Format("Duplicate Lead. Related to Lead Id {0}", _dictExportedLeads[uniqueLeadValue]);

                                if (!fileExportErrors.WriteRowToFile(exportRecord, orderLead.OrderId.ToString()))
                                {
                                    AddError(string.Format("An error occured while trying to write Order # {0} to error file.", orderLead.OrderId.ToString()));
                                }
                                else
                                {
                                    leadsExportedToErrorFileCount++;
                                }
                            }
                            else
                            {
                                switch (leadExportType)
                                {
                                    case "Assigned User":
                                        if (!fileLeadsAssigned.WriteRowToFile(exportRecord, orderLead.OrderId.ToString()))
                                        {
                                            AddError(string.Format("An error occured while trying to write Order # {0} to  Assigned User file.", orderLead.OrderId.ToString()));
                                        }
                                        else
                                        {
                                            leadsExportedForAssignedUserCount++;
                                            // The key is recorded only after a successful write,
                                            // so a lead whose write failed does not block a later
                                            // lead with the same key.
                                            _dictExportedLeads.Add(uniqueLeadValue, orderLead.OrderLeadId.ToString());
                                        }
                                        break;
                                    case "Queue":
                                        if (!fileLeadsQueue.WriteRowToFile(exportRecord, orderLead.OrderId.ToString()))
                                        {
                                            AddError(string.Format("An error occured while trying to write Order # {0} to Queue file.", orderLead.OrderId.ToString()));
                                        }
                                        else
                                        {
                                            leadsExportedForQueueCount++;
                                            _dictExportedLeads.Add(uniqueLeadValue, orderLead.OrderLeadId.ToString());
                                        }
                                        break;
                                }
                            }

                            // Runs for every lead that reached this point, whether written,
                            // duplicated or failed to write, and records its export type, assigned
                            // user and any duplicate message.
                            using (var orderRepository = new OrderRepository())
                                orderRepository.UpdateOrderLead(orderLead.OrderLeadId, leadExportType, assignedUserId, CurrentTaskRunDate, assignErrorMessage);

                            // The rotation advances when a rep was chosen and the lead was not a
                            // duplicate, so the next lead of that rating goes to the following
                            // rep; a duplicate leaves the same rep next in line.
                            if (assignedUserId.HasValue && string.IsNullOrEmpty(assignErrorMessage))
                                dicLastAssigned[orderLead.LeadRating] = (int)assignedUserId;
                            #endregion
                        }

                        catch (Exception loopEx)
                        {
                            AddError(string.Format("Error writing lead to file for Order # {0}  Error:{1}", orderLead.OrderId, loopEx.Message));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AddError("Error occurred while creating Salesforce Leads: " + e.Message);
                // Setting the text here suppresses the summary built in finally, so the mailed
                // result is only this notice.
                emailNotificationText = "Salesforce Lead Export failed";
            }
            finally
            {
                // Counts are reported even after a failure, showing how far the export got.
                ReportStatus(0, string.Format("{0} leads were assigned to assigned users file", leadsExportedForAssignedUserCount.ToString()));
                ReportStatus(0, string.Format("{0} leads were assigned to lead queue file", leadsExportedForQueueCount.ToString()));
                ReportStatus(0, string.Format("{0} export errors were logged in export file", leadsExportedToErrorFileCount.ToString()));

                int lastHotAssignedUserId = 0;
                int lastWarmAssignedUserId = 0;

                if (dicLastAssigned.ContainsKey("Hot"))
                {
                    lastHotAssignedUserId = dicLastAssigned["Hot"];
                    ReportStatus(0, string.Format("Last 'Hot' lead assigned User Id: {0}", lastHotAssignedUserId.ToString()));
                }

                if (dicLastAssigned.ContainsKey("Warm"))
                {
                    lastWarmAssignedUserId = dicLastAssigned["Warm"];
                    ReportStatus(0, string.Format("Last 'Warm' lead assigned User Id: {0}", lastWarmAssignedUserId.ToString()));
                }

                // The HTML summary is built only when no failure notice was set, and it becomes
                // the body of the result email sent by DoWork.
                if (string.IsNullOrEmpty(emailNotificationText))
                {
                    emailNotificationText = string.Format("Results of the task run<br /><br /><ul><li>{0}</li><li>{1}</li><li>{2}</li><li>{3}</li><li>{4}</li></ul>",
                        string.Format("{0} leads were assigned to Assigned users file", leadsExportedForAssignedUserCount.ToString()),
                        string.Format("{0} leads were assigned to Lead Queue file", leadsExportedForQueueCount.ToString()),
                        string.Format("{0} leads were assigned to Error file", leadsExportedToErrorFileCount.ToString()),
                        string.Format("Last 'Hot' lead assigned User Id: {0}", lastHotAssignedUserId.ToString()),
                        string.Format("Last 'Warm' lead assigned User Id: {0}", lastWarmAssignedUserId.ToString()));
                }

            }
        }

        /// <summary>
        /// Builds one CSV row in the header's column order from the order, its ship-to address and
        /// its vendor packages, and returns through uniqueLeadValue a key made from contact name,
        /// city, state and postal code. Throws when the order has no vendor packages, or when an
        /// Amazon or Newegg order has no lines with a positive quantity.
        /// </summary>
        private string CreateLeadExportRecord(spGetMarketplaceOrdersForSalesforceLeads_Result orderLead, string campaignId, string leadType, string assignedUserName, out string uniqueLeadValue)
        {
            // Every field goes through ToStringForCsvFile before the comma is added, so embedded
            // commas and line breaks in values are handled by that helper rather than here.
            string delimiter = ",";
            StringBuilder record = new StringBuilder();
            StringBuilder uniqueLeadId = new StringBuilder();

            Order order = null;
            List<VendorOrderPackage> packages = null;

            using (OrderRepository orderRepository = new OrderRepository())
                order = orderRepository.FindByIdIncluding(orderLead.OrderId, o => o.OrderLines, o => o.OrderAddresses);

            using (VendorOrderRepository vendorOrderRepository = new VendorOrderRepository())
                packages = (vendorOrderRepository.FindVendorOrderPackagesByOrderId(orderLead.OrderId).ToList());

            if (packages != null && packages.Any())
            {
                // Column order is status, owner, rating, source, first name, last name, company,
                // phone, street, city, state, postal code, lead source id, score, type, details,
                // matching _leadsExportFileHeader.
                record.Append(("New").ToStringForCsvFile() + delimiter);
                record.Append((assignedUserName).ToStringForCsvFile() + delimiter);
                record.Append((orderLead.LeadRating).ToStringForCsvFile() + delimiter);

                //Lead Source (drop down selection)
                record.Append(("Ecommerce Order").ToStringForCsvFile() + delimiter);

                //parse contact name
                string[] contactname = order.OrderContactName.Split(' ');

                // Splits on single spaces: a name "Ab Cd Ef" gives first name "Ab" and last name
                // "Cd Ef"; a one-word name leaves the first name empty and puts the whole name in
                // the last name.
                if (contactname.Length > 1)
                {
                    record.Append((contactname[0]).ToStringForCsvFile() + delimiter);
                    record.Append((order.OrderContactName.Substring(contactname[0].Length).Trim()).ToStringForCsvFile() + delimiter);
                }
                else
                {
                    record.Append(("").ToStringForCsvFile() + delimiter);
                    record.Append((order.OrderContactName).ToStringForCsvFile() + delimiter);
                }

                // The key starts with the full contact name; after city, state and postal code are
                // appended, spaces are removed and it is upper-cased, e.g. "Ab Cd", "Ef", "GH",
                // "12345" become "ABCDEFGH12345".
                uniqueLeadId.Append(order.OrderContactName);

                // The constant "--" fills the Company column.
                record.Append(("--").ToStringForCsvFile() + delimiter);

                record.Append((order.OrderContactPhone).ToStringForCsvFile() + delimiter);

                StringBuilder shipToAddress = new StringBuilder();

                // SingleOrDefault throws if more than one ship-to address exists; the same query
                // is repeated for each field below.
                shipToAddress.Append(order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().Address1);

                // Non-empty Address2 and Address3 are joined onto Address1 with a \n\r separator
                // inside the single Street field.
                if (!string.IsNullOrEmpty(order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().Address2))
                    shipToAddress.Append("\n\r" + order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().Address2);
                if (!string.IsNullOrEmpty(order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().Address3))
                    shipToAddress.Append("\n\r" + order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().Address3);

                record.Append(shipToAddress.ToString().ToStringForCsvFile() + delimiter);

                record.Append((order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().City).ToStringForCsvFile() + delimiter);
                record.Append((order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().State).ToStringForCsvFile() + delimiter);
                record.Append((order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().PostalCode).ToStringForCsvFile() + delimiter);

                uniqueLeadId.Append(order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().City);
                uniqueLeadId.Append(order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().State);
                uniqueLeadId.Append(order.OrderAddresses.Where(a => a.ShipTo == true).SingleOrDefault().PostalCode);

                // The internal OrderId fills LeadSourceID, linking the imported lead back to this
                // order.
                record.Append((orderLead.OrderId.ToString()).ToStringForCsvFile() + delimiter);
                record.Append((orderLead.LeadScore.Value.ToString()).ToStringForCsvFile() + delimiter);
                record.Append((leadType).ToStringForCsvFile() + delimiter);

                #region Lead Source Details
                StringBuilder orderDetails = new StringBuilder();
                // The details column is HTML with order facts first, then tracking and products; a
                // missing phone shows as N/A.
                orderDetails.Append("<b>Order Details</b><br />Marketplace: " + orderLead.MarketplaceName + "<br />Order Id: " + orderLead.MarketplaceOrderId + "<br />Purchase Date: " + orderLead.PurchaseDate.Value.ToShortDateString() + "<br />Order Total: " + orderLead.OrderTotal.ToString() + "<br />Order Contact: " + order.OrderContactName + "<br />Phone: " + (string.IsNullOrEmpty(order.OrderContactPhone) ? "N/A" : order.OrderContactPhone) + "<br />Business Order: " + (orderLead.IsBusinessOrder ? "Yes" : "No") + "<br /><br />");

                orderDetails.Append("<b>Tracking Info</b><br />");

                // Packages whose tracking number is empty or the literal text "null" are left out.
                foreach (var package in packages.Where(p => !string.IsNullOrEmpty(p.TrackingNo) && p.TrackingNo != "null").ToList())
                {
                    // Replace acts on the whole builder, so every newline appended to the details
                    // so far is removed, not only those in this package's text.
                    orderDetails.Append(String.Format("Tracking #: {0}<br />Ship Date: {1}<br />Carrier: {2}<br /><br />", package.TrackingNo, package.ShipDate.Value.ToShortDateString(), package.CarrierDescription)).Replace("\n", "");
                }

                string sellerSku = null;

                orderDetails.Append("<b>Products Ordered</b><br /><ul>");

                // Only Amazon and the two Newegg names add product lines; any other marketplace
                // leaves the product list empty without an error.
                switch (orderLead.MarketplaceName)
                {
                    case "Amazon":
                        List<AmazonOrderLineNew> azLines = null;

                        using (var repository = new AmazonOrderRepository())
                            azLines = repository.AllLinesForOrder(orderLead.MarketplaceOrderId).Where(l => l.QuantityOrdered > 0).ToList();

                        if (azLines != null && azLines.Any())
                        {
                            foreach (var azLine in azLines)
                            {
                                using (var productRepository = new ProductListingRepository())
                                    sellerSku = productRepository.AllvProductListingsForSalesChannelId((int)orderLead.SalesChannelId).Where(p => p.SellerSku == azLine.SellerSku).Select(p => p.MfgPartNo).FirstOrDefault();

                                orderDetails.Append(string.Format("<li>Qty: {0}  MfgPartNo: {1}<br />{2}</li>", ((int)azLine.QuantityOrdered).ToString(), sellerSku, azLine.Title));
                            }
                        }
                        else
                        {
                            // Thrown to DoSalesforceLeadExport, which logs it for this order and
                            // moves on to the next lead.
                            throw new Exception("No Amazon order lines found");
                        }

                        break;

                    case "Newegg Business":
                    case "Newegg Consumer":
                        List<NeweggOrderLine> neLines = null;

                        using (var repository = new NeweggOrderRepository())
                            neLines = repository.AllLinesForOrder(orderLead.MarketplaceOrderId).Where(l => l.OrderedQty > 0).ToList();

                        if (neLines != null && neLines.Any())
                        {
                            foreach (var neLine in neLines)
                            {
                                using (var productRepository = new ProductListingRepository())
                                    sellerSku = productRepository.AllvProductListingsForSalesChannelId((int)orderLead.SalesChannelId).Where(p => p.SellerSku == neLine.SellerPartNo).Select(p => p.MfgPartNo).FirstOrDefault();

                                orderDetails.Append(string.Format("<li>Qty: {0}  MfgPartNo: {1}<br />{2}</li>", ((int)neLine.OrderedQty).ToString(), sellerSku, neLine.Description));
                            }
                        }
                        else
                        {
                            throw new Exception("No Newegg order lines found");
                        }

                        break;
                }

                orderDetails.Append("</ul>");
                #endregion

                // The details are the last column, so no delimiter follows them.
                record.Append((orderDetails.ToString()).ToStringForCsvFile());
            }
            else
            {
                // An order with no vendor packages produces no row; the exception is caught per
                // lead by DoSalesforceLeadExport.
                throw new Exception("No tracking in Vault");
            }

            // Reached only when a row was built, so the out value is set only on that path.
            uniqueLeadValue = uniqueLeadId.ToString().Replace(" ", "").ToUpper();

            return record.ToString();
        }

        private void PopulateLeadMarketplaceOrderDetails(string marketplace, string marketplaceOrderId, int internalOrderId, string isBusinessOrder, string shippingAddressType, ref string orderDetails, ref string productsOrdered)
        {
        }
        #endregion
        #region Salesforce Utility

        /// <summary>
        /// Assigns the export header on the first call for this instance; any exception is recorded
        /// through AddError rather than rethrown, so DoWork continues to its job.
        /// </summary>
        private void SetupTaskAndWebService()
        {
            try
            {
                if (!_webServiceSetup)
                {
                    _leadsExportFileHeader = "LeadStatus,LeadOwner,Rating,LeadSource,FirstName,LastName,Company,Phone,Street,City,State,PostalCode,LeadSourceID,LeadScore,LeadType,LeadSourceDetails";
                
                    _webServiceSetup = true;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while setting up the web service.<br />Error: " + ex.Message);
            }
        }      
        #endregion
    }
}
