/*
 * Pulls two kinds of Sears reports through SearsWebServiceClient and writes their results back to
 * the local feed and product-listing tables, choosing the report by task name. DoWork stamps the
 * run time. For either of the two recognised task names it then loads the Sears marketplace and
 * sales-channel ids and two status-reason ids into fields, and ProcessFeedFile dispatches to the
 * matching report method. The processing report updates submitted feeds with summary counts and
 * logs each error and warning, deactivating listings Sears says don't exist; the content matching
 * report stores marketplace SKUs and classifications for matched items, deactivates the others and
 * marks feeds whose item count equals their accepted count. Errors gathered through AddError are
 * emailed together at the end, and the resulting status decides whether the last-run dates move
 * forward.
 */
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary.Sears;
using Calvino.IntegrationLibrary.Sears.ContentMatchingReport;
using Calvino.ProductLibrary;
using Calvino.WorkflowLibrary;
using VaultDataLayer.Repositories;
using SyteFen.BLL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Calvino.IntegrationLibrary.Sears.ProcessingReport;
using VaultDbModel;
using SyteFen.Processors;

namespace SyteFen
{
    /// <summary>
    /// Runs as a BaseFeed task; the fields below are filled by PopulateProperties and read by both
    /// report methods, so those methods must run after it, as DoWork arranges.
    /// </summary>
    public class SearsProcessReports : BaseFeed
    {
        /// <summary>
        /// Both ids stay 0 when no sales channel named "Sears" is found, and are then passed to the
        /// repositories and service as they are.
        /// </summary>
        private int MarketplaceId = 0;
        private int SalesChannelId = 0;
        /// <summary>
        /// Status-reason ids found by description, null when the description is absent. NoMatch is
        /// written when a listing is deactivated, and both are compared when deciding whether a
        /// listing may be reactivated.
        /// </summary>
        private int? ProductListingStatusReasonNoMatchId = null;
        private int? ProductListingStatusReasonUndefinedMarketplaceClassification = null;

        public SearsProcessReports()
            : base()
        {
        }

        public override void DoWork()
        {
            // Taken before any work, so the start of this run, not its end, becomes the last-run
            // date set in ProcessFeedFile.
            this.CurrentTaskRunDate = DateTime.Now;

            ReportStatus(0, "Processing " + this.TaskName);

            // Any other task name ends the run after the status message, without touching the
            // database or Sears.
            if (TimeToProcessReport())
            {
                PopulateProperties();
                ProcessFeedFile();
            }
        }

        private void PopulateProperties()
        {
            using (SalesChannelRespository rep = new SalesChannelRespository())
            {
                // Found by the fixed name "Sears"; reading MarketplaceId.Value throws if the
                // channel exists but has no marketplace id.
                var scData = rep.FindByName("Sears");

                if (scData != null)
                {
                    this.MarketplaceId = scData.MarketplaceId.Value;
                    this.SalesChannelId = scData.SalesChannelId;
                }
            }
            
            using (ProductListingRepository rep = new ProductListingRepository())
            {
                var statusReasons = rep.AllProductListingStatusReasons;
                // Matches the description case-insensitively through ToUpper; SingleOrDefault
                // gives null when nothing matches and throws when more than one reason does.
                var data = statusReasons.Where(r => r.Description.ToUpper() == "MARKETPLACE MATCH NOT FOUND").SingleOrDefault();
                
                if (data != null)
                {
                    this.ProductListingStatusReasonNoMatchId = data.ProductListingStatusReasonId;
                }

                // Same lookup for the classification reason, reusing the reason list already read
                // from the repository above.
                data = statusReasons.Where(r => r.Description.ToUpper() == "UNDEFINED MARKETPLACE CLASSIFICATION").SingleOrDefault();
                if (data != null)
                {
                    this.ProductListingStatusReasonUndefinedMarketplaceClassification = data.ProductListingStatusReasonId;
                }
            }
        }

        /// <summary>
        /// Guards both PopulateProperties and ProcessFeedFile, so when reached from DoWork the
        /// switch in ProcessFeedFile only sees one of these two names.
        /// </summary>
        private bool TimeToProcessReport()
        {
            switch (this.TaskName)
            {
                case "SearsContentMatchingReport":
                    return true;
                case "SearsFeedProcessingReport":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs one report per call and then settles TaskStatus: the report method may return
        /// Failed or a final status, and anything still Unknown is promoted in the finally block
        /// depending on whether errors were collected.
        /// </summary>
        public override void ProcessFeedFile()
        {
            try
            {
                // A cancellation requested before the report starts skips both reports; Cancelled
                // is not Failed, so the finally block still advances the last-run dates.
                if (this.Worker.CancellationPending)
                {
                    ReportStatus(0, "Task cancelled.  No records were processed.");
                    TaskStatus = TaskStatusEnum.Cancelled;
                }
                else
                {
                    switch (this.TaskName)
                    {
                        case "SearsContentMatchingReport":
                            TaskStatus = ProcessSearsContentMatchingReport();
                            break;
                        case "SearsFeedProcessingReport":
                            TaskStatus = ProcessSearsProcessingReport();
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions escaping the report methods become task errors instead of being
                // rethrown, so the finally block below still emails them.
                this.AddError("An error occured while DoWork. Error: " + ex.Message);
            }
            finally
            {
                // Every error collected in the run, from either report method or the catch above,
                // goes out in one HTML e-mail with one list item per error.
                if (this.TaskErrors.Any())
                {
                    StringBuilder emailErrors = new StringBuilder();
                    emailErrors.Append("Errors while performing " + this.TaskName + "<br />" );

                    emailErrors.Append("<ul>");
                    foreach (string e in this.TaskErrors)
                    {
                        emailErrors.Append("<li>" + e + "</li>");
                    }
                    emailErrors.Append("</ul>");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, this.TaskName, emailErrors.ToString());

                    // Only an Unknown status is replaced, so Failed or Completed returned by a
                    // report method is kept even when errors exist.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // Failed runs keep the old dates; every other outcome, Cancelled and
                // CompletedWithErrors included, records CurrentTaskRunDate as both the last file
                // date and the last run date.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        /// <summary>
        /// Asks Sears for a processing report for every feed still in SUBMITTED status, one call
        /// per feed by DocumentId. Returns Failed only when the feed query or a web-service call
        /// throws, which also stops the remaining feeds; otherwise it returns Unknown and
        /// ProcessFeedFile settles the status from the collected errors.
        /// </summary>
        private TaskStatusEnum ProcessSearsProcessingReport()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;
            DateTime feedDate = new DateTime(2016, 5, 8);
            ThirdPartyMarketplaceProductService svc = new ThirdPartyMarketplaceProductService(SyteFen.BLL.General.ProcessorUserId);
            string response = null;

            try
            {
                List<SearsFeed> searsFeeds = new List<SearsFeed>();

                using (SearsFeedRepository rep = new SearsFeedRepository())
                {
                    // Status match is case-insensitive; ToList reads the feeds while the
                    // repository is still open, before it is disposed.
                    searsFeeds = rep.All.Where(f => f.Status.ToUpper() == "SUBMITTED").ToList();
                }
                
                if (searsFeeds.Any())
                {
                    ReportStatus(0, "Attempting to pull processing reports for " + searsFeeds.Count().ToString() + " feeds" );

                    foreach (SearsFeed searsFeed in searsFeeds)
                    {
                        SearsWebServiceClient swsc = new SearsWebServiceClient();
                        // This call sits outside the inner try below, so an exception here reaches
                        // the outer catch and ends the whole method with Failed.
                        processingreport reportData = swsc.GetProcessingReport(searsFeed.DocumentId, out response);

                        // A null report leaves the feed in SUBMITTED, so the same feed is asked
                        // for again on the next run.
                        if (reportData != null)
                        {
                            try
                            {
                                // Item is cast directly; if it holds another type the cast throws
                                // and the catch below logs it for this feed only, letting the loop
                                // continue.
                                reporttype reporttype = (reporttype)reportData.Item;

                                if (reporttype != null)
                                {
                                    ReportStatus(0, "Performing status updates for Sears Feed Id " + searsFeed.SearsFeedId.ToString());
                                    using (SearsFeedRepository rep = new SearsFeedRepository())
                                    {
                                        // Stores the record, warning, error and accepted counts
                                        // from the report summary, passing "Processed" as the
                                        // status text.
                                        rep.UpdateFeedSummary(searsFeed.SearsFeedId, "Processed", reporttype.summary.recordcount, reporttype.summary.recordswithwarnings,
                                            reporttype.summary.recordswitherrors, reporttype.summary.recordsaccepted, SyteFen.BLL.General.ProcessorUserId);
                                    }

                                    if (reporttype.detail != null && reporttype.detail.errors != null && reporttype.detail.errors.Any())
                                    {
                                        ReportStatus(0, "Logging  " + reporttype.detail.errors.Count().ToString() + " errors");
                                        foreach (errortype e in reporttype.detail.errors)
                                        {
                                            
                                            int? prodListingId = null;

                                            // Parsing failures, such as a non-numeric piece or a
                                            // missing hyphen, are swallowed, so prodListingId
                                            // stays null and the error is still stored below.
                                            try
                                            {
                                                // The listing id is dug out of the message text: the
                                                // messages are joined, cut at commas, and the part
                                                // before the first comma cut at hyphens, taking the
                                                // second piece. A joined text like "A-123, rest"
                                                // gives 123; with no comma the id stays null.
                                                var recIdInfo = string.Join(". ", e.errorinfo).Split(',');

                                                if (recIdInfo.Length > 1)
                                                {
                                                    var recIdSplit = recIdInfo[0].Split('-');
                                                    
                                                    if (recIdSplit.Length >= 1)
                                                    {
                                                        prodListingId = Convert.ToInt32(recIdSplit[1]);
                                                    }
                                                }
                                            }
                                            catch (Exception ex2) { var errMsg = ex2.Message; }

                                            using (SearsFeedRepository rep = new SearsFeedRepository())
                                            {
                                                // Every error is stored, with or without a listing
                                                // id, tagged "Error" and carrying the full joined
                                                // message.
                                                rep.InsertFeedError(searsFeed.SearsFeedId, e.recordid, prodListingId, "Error", string.Join(". ", e.errorinfo), SyteFen.BLL.General.ProcessorUserId);
                                            }

                                            // Only errors whose text says the record doesn't exist
                                            // lead to deactivation, and only when a listing id was
                                            // parsed; the task-name check always holds here
                                            // because ProcessFeedFile calls this method for that
                                            // name alone.
                                            if (this.TaskName == "SearsFeedProcessingReport" && string.Join(". ", e.errorinfo).Contains("because it doesn't exist."))
                                            {
                                                if (prodListingId.HasValue)
                                                {
                                                    //Inactivate Product Listing Sales Channel
                                                    try
                                                    {
                                                        using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                                        {
                                                            var plsc = rep.FindByProductListingIdAndSalesChannelId(prodListingId.Value, this.SalesChannelId);

                                                            // Rows that are already inactive are left alone, so
                                                            // their existing reason is not overwritten.
                                                            if (plsc != null && plsc.Active == true)
                                                            {
                                                                // Deactivates with the NoMatch reason and sets
                                                                // quantity to 0; that reason is what later lets the
                                                                // content matching report reactivate the row once
                                                                // Sears matches the item.
                                                                rep.UpdateStatus(plsc.ProductListingSalesChannelId, false, this.ProductListingStatusReasonNoMatchId, SyteFen.BLL.General.ProcessorUserId);
                                                                rep.UpdateQuantityById(plsc.ProductListingSalesChannelId, 0, SyteFen.BLL.General.ProcessorUserId);
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // A failure here is logged for this listing and does
                                                        // not stop the remaining errors or feeds.
                                                        this.AddError("An error occured attempting to update ProductListingSalesChannelStatus to inactive for ProductListingId " + prodListingId +
                                                                "<br />Error: " + ex.Message + "<br />" + ex.GetBaseException().ToString());
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Warnings yield a listing id the same way as errors and are
                                    // stored with the "Warning" tag, but they never deactivate a
                                    // listing.
                                    if (reporttype.detail != null && reporttype.detail.warnings != null && reporttype.detail.warnings.Any())
                                    {
                                        ReportStatus(0, "Logging  " + reporttype.detail.warnings.Count().ToString() + " warnings");
                                        foreach (warningtype w in reporttype.detail.warnings)
                                        {
                                            int? prodListingId = null;

                                            try
                                            {
                                                var recIdInfo = string.Join(". ", w.warninginfo).Split(',');

                                                if (recIdInfo.Length > 1)
                                                {
                                                    var recIdSplit = recIdInfo[0].Split('-');

                                                    if (recIdSplit.Length >= 1)
                                                    {
                                                        prodListingId = Convert.ToInt32(recIdSplit[1]);
                                                    }
                                                }
                                            }
                                            catch (Exception ex2) { var errMsg = ex2.Message; }

                                            using (SearsFeedRepository rep = new SearsFeedRepository())
                                            {
                                                rep.InsertFeedError(searsFeed.SearsFeedId, w.recordid, prodListingId, "Warning", string.Join(". ", w.warninginfo), SyteFen.BLL.General.ProcessorUserId);
                                            }
                                        }
                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure inside one feed's report ends work on that feed only;
                                // summary changes already written for it stay.
                                this.AddError("An error occured attempting to read ProcessingReport: " + ex.Message
                                    + "  --- BaseException: " + ex.GetBaseException().ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured attempting to get Processing Reports: " + ex.Message
                    + "  --- BaseException: " + ex.GetBaseException().ToString());

                taskStatus = TaskStatusEnum.Failed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Pulls the content matching report for the last three days and applies it item by item:
        /// matched items get their SKU and classification stored, other items have their Sears row
        /// deactivated. It then groups the items by transaction to mark feeds whose item count
        /// equals their accepted count. Per-item failures set hasErrors and the loop moves on; only
        /// a failure to fetch or walk the report yields Failed.
        /// </summary>
        private TaskStatusEnum ProcessSearsContentMatchingReport()
        {
            TaskStatusEnum taskStatus = TaskStatusEnum.Unkown;

            // The window runs from three days before now to now, so a run at noon covers noon
            // three days earlier through noon today; runs made less than three days apart see some
            // items again.
            DateTime reportOriginalDate = DateTime.Now.AddDays(-3);
            DateTime reportEndDate = DateTime.Now;
            ThirdPartyMarketplaceProductService svc = new ThirdPartyMarketplaceProductService(SyteFen.BLL.General.ProcessorUserId);
            string errorMsg = null;
            bool hasErrors = false;

            try
            {
                ReportStatus(0, "Attempting to pull content matching report from " + reportOriginalDate.ToShortDateString() + " to " + reportEndDate.ToShortDateString());

                SearsWebServiceClient swsc = new SearsWebServiceClient();
                contentmatchingreport reportData = swsc.GetContentMatchingReport(reportOriginalDate, reportEndDate, out errorMsg);

                // A null report gives no status message and no error, and the method ends as
                // Completed.
                if (reportData != null)
                {
                    if (reportData.contentdetail != null && reportData.contentdetail.Any())
                    {
                        ReportStatus(0, "Processing " + reportData.contentdetail.Count().ToString() + " records from the Content Matching report.");
                        int recCount = 0;
                        foreach (contentdetailtype contentItem in reportData.contentdetail)
                        {
                            recCount++;
                            // Progress is reported at 25, 50, 75 and so on processed records.
                            if (recCount % 25 == 0)
                            {
                                ReportStatus(0, recCount.ToString() + " records processed");
                            }

                            // Comparison is case-insensitive; any other status text takes the
                            // deactivation branch below.
                            if (contentItem.matchstatus.ToUpper() == "MATCHED")
                            {
                                //Update Marketplace Sku
                                try
                                {
                                    errorMsg = null;
                                    // itemid is converted to an int and used as the product
                                    // listing id; the service can report a problem through
                                    // errorMsg as well as by throwing, so both paths are checked.
                                    svc.InsertUpdateSearsProductMarketplaceSku(this.MarketplaceId, this.SalesChannelId, Convert.ToInt32(contentItem.itemid),
                                        contentItem.manufacturermodelnumber, contentItem.ssin, SyteFen.BLL.General.ProcessorUserId, out errorMsg);

                                    if (!string.IsNullOrEmpty(errorMsg))
                                    {
                                        this.AddError("Error assinging Marketplace Sku for ProductListingId " + contentItem.itemid.ToString() + ": " + errorMsg);
                                        errorMsg = null;
                                        hasErrors = true;
                                    }
                                }
                                catch (Exception)
                                {
                                    this.AddError("An error occured attempting to process MarketplaceSku for ProductListingId " + contentItem.itemid);
                                    hasErrors = true;
                                }

                                //Update Marketplace Classification
                                try
                                {
                                    // The row is read once to get its id and to decide on
                                    // reactivation before the classification is written.
                                    int? productListingSalesChannelId = null;
                                    bool shouldReActivatePLSC = false;
                                    
                                    using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                    {
                                        var productListingSalesChannel = rep.FindByProductListingIdAndSalesChannelId(Convert.ToInt32(contentItem.itemid), this.SalesChannelId);
                                        if (productListingSalesChannel != null)
                                        {
                                            productListingSalesChannelId = productListingSalesChannel.ProductListingSalesChannelId;
                                            // Reactivation is limited to inactive rows whose
                                            // reason is NoMatch or undefined classification, so
                                            // listings switched off for any other reason stay off.
                                            shouldReActivatePLSC = productListingSalesChannel.Active == false && 
                                                (productListingSalesChannel.ProductListingStatusReasonId == this.ProductListingStatusReasonNoMatchId ||
                                                productListingSalesChannel.ProductListingStatusReasonId == this.ProductListingStatusReasonUndefinedMarketplaceClassification);
                                        }
                                    }

                                    if (!productListingSalesChannelId.HasValue)
                                    {
                                        this.AddError("No Sears sales channel record found for ProductListingId " + contentItem.itemid);
                                        hasErrors = true;
                                        // With no Sears sales-channel row the classification step
                                        // is skipped and the loop moves to the next item; the SKU
                                        // update above has already run.
                                        continue;
                                    }

                                    errorMsg = null;
                                    // The class id is passed as text; an error message returned
                                    // here rules out the reactivation below for this item.
                                    svc.InsertUpdateSearsProductListingClassification(productListingSalesChannelId.Value, this.MarketplaceId, 
                                        contentItem.contentitemclassid.ToString(), out errorMsg);

                                    if (!string.IsNullOrEmpty(errorMsg))
                                    {
                                        this.AddError("Errors attempting to update Product Listing Classification for ProductListingId " + contentItem.itemid.ToString() +
                                            ". Inactivating listing. Error: " + errorMsg);
                                        hasErrors = true;

                                        using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                        {
                                            var plsc = rep.FindByProductListingIdAndSalesChannelId(Convert.ToInt32(contentItem.itemid), this.SalesChannelId);
                                        }
                                    }
                                    else if (shouldReActivatePLSC && productListingSalesChannelId.HasValue)
                                    {
                                        //Reactivate Product Listing Sales Channel
                                        using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                        {
                                            // Reactivates with a null reason, clearing the earlier
                                            // one; the quantity set to 0 at deactivation is not
                                            // changed here.
                                            rep.UpdateStatus(productListingSalesChannelId.Value, true, null, SyteFen.BLL.General.ProcessorUserId);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    this.AddError("An error occured attempting to process MarketplaceClassification for ProductListingId " + contentItem.itemid);
                                    hasErrors = true;
                                }
                            }
                            else
                            {
                                // Unmatched items follow the same rule as the processing report:
                                // only an active row is set inactive with the NoMatch reason and
                                // quantity 0, which makes it eligible for reactivation once Sears
                                // reports a match.
                                try
                                { 
                                    //Inactivate Product Listing Sales Channel
                                    using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                    {
                                        var plsc = rep.FindByProductListingIdAndSalesChannelId(Convert.ToInt32(contentItem.itemid), this.SalesChannelId);

                                        if (plsc != null && plsc.Active == true)
                                        {
                                            rep.UpdateStatus(plsc.ProductListingSalesChannelId, false, this.ProductListingStatusReasonNoMatchId, SyteFen.BLL.General.ProcessorUserId);
                                            rep.UpdateQuantityById(plsc.ProductListingSalesChannelId, 0, SyteFen.BLL.General.ProcessorUserId);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.AddError("An error occured attempting to update ProductListingSalesChannelStatus to inactive for ProductListingId " + contentItem.itemid +
                                        "<br />Error: " + ex.Message + "<br />" + ex.GetBaseException().ToString());
                                    hasErrors = true;
                                }
                            }
                        }

                        ReportStatus(0, "Validate content report has been completely processed");
                        try
                        {
                            var records = reportData.contentdetail;
                            // Groups items by transactionid, which is looked up below as a feed
                            // DocumentId. For example, 40 items sharing one transaction and a feed
                            // with RecordAcceptedCount 40 mark that feed; 39 items only produce a
                            // status message.
                            var grpRecords = records.GroupBy(d => new { d.transactionid }).Select(g => new { TransactionId = g.Key.transactionid, Records = g.ToList() }).ToList();

                            foreach (var rec in grpRecords)
                            {
                                SearsFeed searsFeed = null;
                                
                                using (SearsFeedRepository rep = new SearsFeedRepository())
                                {
                                    searsFeed = rep.FindByDocumentId(rec.TransactionId);
                                }

                                if (searsFeed != null)
                                {
                                    // The status check stops a feed already marked for the content
                                    // matching report from being updated again when later runs see
                                    // the same transaction.
                                    if (rec.Records.Count() == searsFeed.RecordAcceptedCount && !searsFeed.Status.ToUpper().Contains("CONTENT MATCHING REPORT"))
                                    {
                                        ReportStatus(0, "DocumentId " + rec.TransactionId + ": Content Matching Report count = Records Accepted");
                                        using (SearsFeedRepository rep = new SearsFeedRepository())
                                        {
                                            rep.UpdateStatus(searsFeed.SearsFeedId, "Processed Content Matching Report", SyteFen.BLL.General.ProcessorUserId);
                                        }
                                    }
                                    else
                                    {
                                        ReportStatus(0, "DocumentId " + rec.TransactionId + ": Content Matching Report count does NOT = Records Accepted");
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // These errors are emailed with the rest but don't set hasErrors, so
                            // on their own they don't change the status chosen in finally.
                            this.AddError("An error occured attempting to validate content report records: " + ex.Message);
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No records to process");
                    }
                }
            }
            catch (Exception ex)
            {
                this.AddError("An error occured attemptiong to get Content Matching Report: " + ex.Message
                    + "  --- BaseException: " + ex.GetBaseException().ToString());

                taskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                // Only Unknown is resolved here; Failed from the catch is kept, and otherwise
                // hasErrors decides between CompletedWithErrors and Completed.
                if (taskStatus == TaskStatusEnum.Unkown)
                {
                    taskStatus = hasErrors ? TaskStatusEnum.CompletedWithErrors : TaskStatusEnum.Completed;
                }

                svc = null;
            }

            return taskStatus;
        }
    }
}
