/*
 * Runs Amazon report imports as a scheduled feed task. DoWork asks the base class whether the file
 * is ready; ProcessFeedFile then picks a handler by TaskName, archives the file unless the run was
 * cancelled, and in its finally block emails any collected errors and settles the status and
 * last-run dates. Most handlers pass the import file to an IntegrationRepository method and treat
 * a non-empty returned string as failure. The all-listings handler instead bulk-loads a file, then
 * works out a new status, override reason and exclude reason for each returned row before updating
 * its listing cross-reference. Errors pile up through AddError in TaskErrors, and TaskStatus,
 * FeedFileDate and CurrentTaskRunDate are set during the run and read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultDataLayer.Repositories;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.OrderLibrary;
using SyteFen.BLL;
using VaultDbModel;

namespace SyteFen
{
    /// <summary>
    /// Feed task built on BaseFeed, which supplies TaskName, TaskStatus, the file paths,
    /// ReportStatus, AddError, TaskErrors and ArchiveFile. This class overrides DoWork and
    /// ProcessFeedFile.
    /// </summary>
    public class AmazonProcessReports : BaseFeed
    {
        /// <summary>
        /// Cached marketplace id for the row named "amazon". It is looked up on the first
        /// ProcessFeedFile call of an instance and kept for later calls on that instance.
        /// </summary>
        private int? _MarketplaceId;

        public AmazonProcessReports()
        {

        }

        /// <summary>
        /// Reports that the task has started. It processes only when FileIsReadyToBeProcessed
        /// returns true; otherwise it returns without touching TaskStatus or the last-run dates.
        /// </summary>
        public override void DoWork()
        {
            ReportStatus(0, "Processing " + TaskName);

            if (FileIsReadyToBeProcessed())
            {
                ProcessFeedFile();
            }
        }

        public override void ProcessFeedFile()
        {
         
            // Stamped once before dispatch, so every handler passes the same run time to its
            // repository calls and the finally block stores that same value as TaskLastRunDate.
            CurrentTaskRunDate = DateTime.Now;

            if (!_MarketplaceId.HasValue)
            {
                using (MarketplaceRepository mr = new MarketplaceRepository())
                {
                    // The name is lower-cased, so "Amazon" or "AMAZON" also match. SingleOrDefault
                    // throws on two matches and yields null on none, and reading MarketplaceId
                    // from null throws. This code sits before the try, so either exception leaves
                    // ProcessFeedFile without the error email or any status update.
                    _MarketplaceId = mr.All.Where(m => m.Name.ToLower() == "amazon").SingleOrDefault().MarketplaceId;
                }
            }

            try
            {
                // Cancellation is checked only here, before dispatch. Once a handler starts, it
                // runs to its end.
                if (Worker.CancellationPending)
                {
                    ReportStatus(0, "Task cancelled.  No records were processed.");
                    TaskStatus = TaskStatusEnum.Cancelled;
                }
                else
                {
                    // A TaskName with no matching case falls through to default and leaves
                    // TaskStatus as it was. The finally block then turns an Unkown status into
                    // Completed or CompletedWithErrors.
                    switch (TaskName)
                    {
                        case "AmazonActiveListingUpdates":
                            // The "AmazonActiveListingUpdates" task name runs the all-listings
                            // path, which bulk-loads ALL_LISTINGS.TXT from the local import
                            // folder.
                            TaskStatus = ProcessAmazonAllListingsUpdates();
                            break;
                        case "AmazonReferralFeeUpdates":
                            TaskStatus = ProcessAmazonReferralFeeUpdates();
                            break;
                        case "AmazonUnshippedOrdersReport":
                            FeedFileDate = DateTime.Now;   //defaulting the feed file datetime to today since Amazon doesn't provide the report generation datetime 
                            TaskStatus = ProcessAmazonUnshippedOrderReport();
                            break;
                        default:
                            break;
                    }
                }

                // The file is archived after every handler result except Cancelled, including
                // Failed.
                if (TaskStatus != TaskStatusEnum.Cancelled)
                {
                    ArchiveFile();
                }

            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork. Error: " + ex.Message);
                // The return still runs the finally block, so the exception text just added is
                // included in the error email.
                return;
            }
            finally
            {
                // When errors exist, they are joined into an HTML list and emailed. For example,
                // errors "A" and "B" give "Errors while performing X<br
                // /><ul><li>A</li><li>B</li></ul>".
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        sb.Append("<li>" + error + "</li>");
                    }
                    sb.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());
                    // Only an Unkown status is upgraded. A status the handler already set, such as
                    // Failed or Completed, is kept even when errors exist. The all-listings
                    // handler returns Unkown unless its bulk load fails, so errors from single
                    // rows there end the run as CompletedWithErrors.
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

                //only update last run dates if status is success
                if (TaskStatus != TaskStatusEnum.Failed && TaskStatus != TaskStatusEnum.Cancelled)
                {
                    // Reached for Completed and CompletedWithErrors, and for any other status that
                    // is neither Failed nor Cancelled. A failed or cancelled run leaves the
                    // previous last-run dates in place.
                    TaskLastRunFileDate = FeedFileDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        #region Amazon Duplicate Listings

        /// <summary>
        /// Merges product parents that share a duplicated Amazon sku. Groups are keyed on sku plus
        /// count and handled in order of highest count first, then by sku. Within a group, rows are
        /// ordered by quantity, highest first, then by oldest open date. The first row's
        /// ProductParentId is the one kept.
        /// </summary>
        private void ProcessAmazonDuplicateListings()
        {
            ReportStatus(0, "Processing Amazon Duplicate Listings");

            try
            {
                List<spGetAmazonDuplicateListings_Result> duplicateListings = null;

                using (MarketplaceProductListingRepository mr = new MarketplaceProductListingRepository())
                {
                    duplicateListings = mr.GetAmazonDuplicateListings();
                }

                // A null result skips all merging. An empty list reports zero and loops over
                // nothing.
                if (duplicateListings != null)
                {
                    ReportStatus(0, "Processing " + duplicateListings.Count.ToString() + " Az Duplicate Listings");

                    foreach (var sku in duplicateListings
                                                .GroupBy(a => new
                                                {
                                                    a.MarketplaceSku,
                                                    a.Count
                                                })
                                                .Select(g => new
                                                {
                                                    MarketplaceSku = g.Key.MarketplaceSku,
                                                    Count = g.Key.Count,
                                                    Dupes = g.ToList()
                                                })
                                                .OrderByDescending(a => a.Count)
                                                .ThenBy(a => a.MarketplaceSku)
                                                .ToList())
                    {
                        int index = 0;
                        // Set only when index is 0, so every later row in the group is merged into
                        // the first row's parent, not into the row just before it. For parents 10,
                        // 10, 12 in that order, the second 10 is skipped and 12 is merged into 10.
                        int? previousProductParentId = null;
                        //one record is merged multiple times.  The  Amazon dupe product listings were no weighted by quantity and open date
                        foreach (spGetAmazonDuplicateListings_Result l in sku.Dupes.OrderByDescending(d => d.Quantity).ThenBy(d => d.OpenDate))
                        {
                            if (index == 0)
                            {
                                previousProductParentId = l.ProductParentId;
                            }
                            else
                            {
                                if (previousProductParentId != l.ProductParentId)
                                {
                                    try
                                    {
                                        //perform merge
                                        using (ProductParentRepository prr = new ProductParentRepository())
                                        {
                                            // Argument order is the parent to keep, then the
                                            // parent to merge into it. A repository is opened for
                                            // each merge.
                                            prr.MergProductParents(previousProductParentId.Value, (int)l.ProductParentId);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed merge is recorded and the loop moves on to the
                                        // next row and group.
                                        AddError("Error occured merging product parents. GoodProductParentId = " + previousProductParentId.ToString() + ". BadProductParentId = " + l.ProductParentId.ToString() + ": " + ex.GetBaseException().ToString());
                                    }
                                }
                            }

                            index++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures in loading or grouping, which end the whole pass. Failures
                // inside a single merge are caught by the inner try.
                AddError("Error occured Processing Amazon Duplicate Listings: " + ex.GetBaseException().ToString());
            }
        }

        #endregion

        #region Amazon Update Referral Fee

        /// <summary>
        /// Sends the import file and run time to the repository. A non-empty returned string means
        /// failure and sets Failed. Otherwise the method returns Completed, which the caller's
        /// finally keeps even if other errors were recorded.
        /// </summary>
        private TaskStatusEnum ProcessAmazonReferralFeeUpdates()
        {
            ReportStatus(0, "Processing Amazon Referral Fee Updates");

            TaskStatusEnum returnStatus = TaskStatusEnum.Unkown;

            try
            {
                string error = null;
                using (IntegrationRepository ir = new IntegrationRepository())
                {
                    // The repository reports problems through the returned string rather than by
                    // throwing, so an exception reaching the catch below is a separate failure
                    // path.
                    error = ir.PerformAmazonReferralFeeUpdates(FileImportPathAndName, CurrentTaskRunDate, General.ProcessorUserId);
                }

                if (!string.IsNullOrEmpty(error))
                {
                    AddError("Process Error. " + error);
                    returnStatus = TaskStatusEnum.Failed;
                }
                else
                {
                    returnStatus = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                string baseEx = null;
                try
                {
                    // Wrapped in its own try so that a failure while building the base-exception
                    // text cannot escape the catch. In that case baseEx stays null and the message
                    // still gets recorded.
                    baseEx = ex.GetBaseException().ToString();
                }
                catch (Exception) { }

                AddError("Error performing ProcessAmazonReferralFeeUpdates: " + ex.Message + ". Base Exception: " + baseEx);
                returnStatus = TaskStatusEnum.Failed;
            }

            return returnStatus;
        }

        #endregion

        #region Process Amazon Active Listings

        /// <summary>
        /// Same pattern as the referral fee handler, using the active-listings repository call. A
        /// non-empty error string or an exception gives Failed; otherwise it returns Completed.
        /// </summary>
        private TaskStatusEnum ProcessAmazonActiveListingUpdates()
        {
            ReportStatus(0, "Processing Amazon Active Listing Updates");

            TaskStatusEnum returnStatus = TaskStatusEnum.Unkown;

            try
            {
                string error = null;
                using (IntegrationRepository ir = new IntegrationRepository())
                {
                    error = ir.PerformAmazonActiveListingsUpdates(FileImportPathAndName, CurrentTaskRunDate, General.ProcessorUserId);
                }

                if (!string.IsNullOrEmpty(error))
                {
                    AddError("Process Error. " + error);
                    returnStatus = TaskStatusEnum.Failed;
                }
                else
                {
                    returnStatus = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                string baseEx = null;
                try
                {
                    baseEx = ex.GetBaseException().ToString();
                }
                catch (Exception) { }

                AddError("Error performing ProcessAmazonActiveListingUpdates: " + ex.Message + ".  BaseException: " + baseEx);
                returnStatus = TaskStatusEnum.Failed;
            }

            return returnStatus;
        }

        #endregion

        /// <summary>
        /// First bulk-loads the report into a holding table, then fetches the computed update rows
        /// and applies a status decision to each one. returnStatus stays Unkown unless the bulk
        /// load reports an error or an exception escapes, so the caller's finally decides between
        /// Completed and CompletedWithErrors. The finally block always runs
        /// ProcessNewAmazonListings, even after a failed bulk load.
        /// </summary>
        private TaskStatusEnum ProcessAmazonAllListingsUpdates()
        {
            ReportStatus(0, "Processing Amazon All Listing Updates");

            TaskStatusEnum returnStatus = TaskStatusEnum.Unkown;
            List<MarketplaceProductListingStatus> listingStatuses = null;          
            List<OverrideReason> overrideReasons = null;         

            // The path is built by plain concatenation, so LocalFileImportPath needs its trailing
            // separator. This handler reads this fixed name, not FileImportPathAndName.
            string tempFileName = LocalFileImportPath + "ALL_LISTINGS.TXT";

            try
            {
                ReportStatus(0, "Insert data into bulk table");

                string error = null;
                using (IntegrationRepository ir = new IntegrationRepository())
                {
                    error = ir.BulkInsertAmazonAllListingsReport(tempFileName, CurrentTaskRunDate, General.ProcessorUserId);
                }

                // A bulk-load error skips all row updates, but the finally block below still runs
                // the new-listing passes.
                if (!string.IsNullOrEmpty(error))
                {
                    AddError("Process Error. " + error);
                    returnStatus = TaskStatusEnum.Failed;
                }
                else
                {
                    ReportStatus(0, "Process updates");

                    List<spGetAmazonListingUpdates_Result> listings = null;
                    using (IntegrationRepository ir = new IntegrationRepository())
                    {
                        listings = ir.GetAmazonListingUpdates();
                    }

                    // A null or empty result skips the row loop and returns Unkown with no added
                    // error.
                    if (listings != null && listings.Any())
                    {
                        ReportStatus(0, "Process " + listings.Count.ToString() + " updates");

                        int index = 0;

                        using (MarketplaceProductListingRepository mr = new MarketplaceProductListingRepository())
                        {
                            // Status and override-reason lists are loaded once and then searched
                            // by name for every row. Single throws when a name is missing or
                            // appears twice. That exception is caught per row, so it is recorded
                            // against each affected row.
                            listingStatuses = mr.GetMarketplaceProductListingStatuses().ToList();
                            overrideReasons = mr.GetMarketplaceProductListingXrefIssues().ToList();
                        }

                        foreach (spGetAmazonListingUpdates_Result l in listings)
                        {

                            // A per-row try lets one bad row be recorded and skipped while the
                            // rest go on.
                            try
                            {
                                index++;

                                int newStatusId = 0;
                                int? newOverrideReasonId = null;
                                string newExcludeReason = null;
                                string updateError = null;

                                // Progress is reported on rows 5, 10, 15 and so on. index counts
                                // rows, including rows that later fail.
                                if (index % 5 == 0)
                                {
                                    ReportStatus(0, index.ToString() + " Listing Records processed");
                                }

                                //only process listings that we have with app

                                if (l.MarketplaceProductListingXrefId != null)
                                {

                                    bool perfromListingAction = true;

                                    // Chooses three values written back to the cross-reference:
                                    // the status id, the override reason (null unless set) and the
                                    // exclude reason (null unless set). The rows shown below carry
                                    // the row's current values forward with the sku and listing id
                                    // taken from the report.
                                    switch (l.CurrentStatus)
                                    {
                                        // A VERIFIED row stays VERIFIED, and its override and
                                        // exclude reasons are passed as null.
                                        case "VERIFIED":
                                            //this is a verified listing that was updated to be verified, check new status
                                            newStatusId = listingStatuses.Where(s => s.StatusName == "VERIFIED").Single().MarketplaceProductListingStatusId;

                                            break;
                                        // ERROR rows branch on CurrentOverrideIssue: a missing
                                        // sku, an incomplete listing, or any other issue.
                                        case "ERROR":
                                            //this is an incomplete listing that has an error becuase if the sku
                                            if (l.CurrentOverrideIssue == "Unable to find Marketplace Sku")
                                            {
                                                // An incomplete item keeps its current status id,
                                                // but its reason becomes "Incomplete Listing" and
                                                // its exclude reason is passed as null.
                                                if (l.CurrentItemCondition == "Incomplete")
                                                {
                                                    //set status back to incomplete
                                                    newStatusId = (int)l.CurrentStatusId;
                                                    newOverrideReasonId = overrideReasons.Where(i => i.OverrideIssue == "Incomplete Listing").SingleOrDefault().OverrideReasonId;
                                                }
                                                else
                                                {
                                                    //New condition listings, set as verified if it's user entered, unverifed if it is a defautl match
                                                    if (!string.IsNullOrEmpty(l.NewMarketplaceSku))
                                                    {
                                                        // When the report supplies a sku, a user-entered row
                                                        // becomes VERIFIED and any other source becomes
                                                        // UNVERIFIED. In both cases the reasons are passed
                                                        // as null.
                                                        if (l.SourceDescription == "User Entered")
                                                        {
                                                            newStatusId = listingStatuses.Where(s => s.StatusName == "VERIFIED").Single().MarketplaceProductListingStatusId;
                                                        }
                                                        else
                                                        {
                                                            newStatusId = listingStatuses.Where(s => s.StatusName == "UNVERIFIED").Single().MarketplaceProductListingStatusId;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        newStatusId = (int)l.CurrentStatusId;   //error = sku currently wrong and no suggested skus
                                                        newOverrideReasonId = l.CurrentOverrideReasonId;
                                                        newExcludeReason = l.CurrentExcludeReason;
                                                    }
                                                }
                                            }
                                            else if (l.CurrentOverrideIssue == "Incomplete Listing")
                                            {
                                                if (l.CurrentItemCondition == "Incomplete")
                                                {
                                                    //set status back to incomplete
                                                    newStatusId = (int)l.CurrentStatusId;
                                                    // Still incomplete, so status and both reasons are
                                                    // carried forward unchanged.
                                                    newOverrideReasonId = l.CurrentOverrideReasonId;
                                                    newExcludeReason = l.CurrentExcludeReason;
                                                }
                                                else
                                                {
                                                    //was an incomplete error and now amazon is saying it's new
                                                    //this does not mean anything other than a listing was touched on amazon possibly - we will update things to unverfied
                                                    //only if a sku exists
                                                    if (!string.IsNullOrEmpty(l.NewMarketplaceSku) && l.CurrentItemCondition == "New")
                                                    {
                                                        // Needs both a supplied sku and a condition of
                                                        // exactly "New". Any other condition, or a missing
                                                        // sku, keeps the current values.
                                                        newStatusId = listingStatuses.Where(s => s.StatusName == "UNVERIFIED").Single().MarketplaceProductListingStatusId;
                                                    }
                                                    else
                                                    {
                                                        newStatusId = (int)l.CurrentStatusId;   //error = sku currently wrong and no suggested skus
                                                        newOverrideReasonId = l.CurrentOverrideReasonId;
                                                        newExcludeReason = l.CurrentExcludeReason;
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                //this is a generic error, we want to keep the same status ang give more details around the error
                                                newStatusId = (int)l.CurrentStatusId;
                                                // For any other override issue, the status and both
                                                // reasons stay as they are, while the sku and
                                                // listing id are still refreshed from the report.
                                                newOverrideReasonId = l.CurrentOverrideReasonId;
                                                newExcludeReason = l.CurrentExcludeReason;
                                            }

                                            break;
                                        // These four labels share one body: the current status id
                                        // and both reasons are written back unchanged.
                                        case "REJECTED":
                                        case "REVIEW":
                                        case "DELETED":
                                        case "UNVERIFIED":
                                            //these are pick-up statuses, the updated status should be what was on amazon
                                            newStatusId = (int)l.CurrentStatusId;
                                            newOverrideReasonId = l.CurrentOverrideReasonId;
                                            newExcludeReason = l.CurrentExcludeReason;
                                            break;
                                        // For a NEW row, an incomplete item moves to ERROR with
                                        // the "Incomplete Listing" reason. Otherwise a row with a
                                        // sku that is not user-entered becomes UNVERIFIED.
                                        // User-entered rows keep their current status here, and
                                        // ProcessNewAmazonListings later promotes those that have
                                        // a SourceProductId.
                                        case "NEW":

                                            if (l.CurrentItemCondition == "Incomplete")
                                            {
                                                // Unlike the UNVERIFIED and VERIFIED lookups, this
                                                // uses SingleOrDefault. A missing name still throws
                                                // once the id is read, and the per-row catch records
                                                // it.
                                                newStatusId = listingStatuses.Where(s => s.StatusName == "ERROR").SingleOrDefault().MarketplaceProductListingStatusId;
                                                newOverrideReasonId = overrideReasons.Where(i => i.OverrideIssue == "Incomplete Listing").SingleOrDefault().OverrideReasonId;
                                            }
                                            else
                                            {
                                                //if it has been verified already, the adders would need to check a specific field on the AItem object
                                                //for now, need to assume that we are making the assumption that if we can't find skus then we leave 
                                                //with an erro of unable to find skus
                                                if (!string.IsNullOrEmpty(l.NewMarketplaceSku) && l.SourceDescription != "User Entered")
                                                {
                                                    newStatusId = listingStatuses.Where(s => s.StatusName == "UNVERIFIED").Single().MarketplaceProductListingStatusId;
                                                    //newOverrideReasonId must be null here, default listings can not have an override reason
                                                }
                                                else
                                                {
                                                    newStatusId = (int)l.CurrentStatusId;   //error = sku currently wrong and no suggested skus
                                                    //newOverrideReasonId must be null here
                                                }
                                            }


                                            break;
                                        default:
                                            // An unlisted status skips the repository update for
                                            // that row and records it as an error.
                                            perfromListingAction = false;
                                            AddError("CurrentStatus of " + l.CurrentStatus + " not defined for action. MarkeptlaceProductListingXrefId = " + (l.MarketplaceProductListingXrefId == null ? "" : l.MarketplaceProductListingXrefId.ToString()) + " and NewMarketplaceSku  " + l.NewMarketplaceSku);
                                            break;
                                    }

                                    //update listing statu
                                    if (perfromListingAction)
                                    {
                                        using (MarketplaceProductListingRepository mr = new MarketplaceProductListingRepository())
                                        {
                                            // The second argument is passed as null. The new sku
                                            // and listing id come from the report row, and any
                                            // failure comes back through updateError rather than
                                            // an exception.
                                            mr.UpdateMarketplaceProductListingXref((int)l.MarketplaceProductListingXrefId, null, l.NewMarketplaceSku, l.NewMarketplaceListingId, newStatusId, newOverrideReasonId, newExcludeReason, General.ProcessorUserId, out updateError);
                                        }

                                        if (!string.IsNullOrEmpty(updateError))
                                        {
                                            // The message identifies the row by
                                            // ProductListingSalesChannelId, not by the
                                            // cross-reference id.
                                            AddError("Error occurred updating Marketplace Product Listing Xref for ProductListingSalesChannelId " + l.ProductListingSalesChannelId + ": " + updateError);
                                        }
                                    }
                                }
                                else
                                {
                                    //no xref id  - for manual listings (not created by app)
                                    if (l.CurrentItemCondition == "Incomplete")
                                    {
                                        // For rows with no cross-reference id, status values are
                                        // worked out but no repository call is made.
                                        newStatusId = listingStatuses.Where(s => s.StatusName == "ERROR").SingleOrDefault().MarketplaceProductListingStatusId;
                                        newOverrideReasonId = overrideReasons.Where(i => i.OverrideIssue == "Incomplete Listing").SingleOrDefault().OverrideReasonId;
                                    }
                                    else
                                    {
                                        //new non-incomplete listings not created by app go to an Unverifed status
                                        newStatusId = listingStatuses.Where(s => s.StatusName == "UNVERIFIED").Single().MarketplaceProductListingStatusId;
                                    }

                                    // Each row without a cross-reference id adds an entry to
                                    // TaskErrors, so any such row ends the run as
                                    // CompletedWithErrors.
                                    AddError("Error occurred Inserting Marketplace Product Listing Xref for ProductListingSalesChannelId " + l.ProductListingSalesChannelId + ": " + updateError);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Records the row's cross-reference id, or an empty string when it
                                // is null, along with its sku and both the exception and
                                // base-exception text.
                                AddError("Error processing listing for MarkeptlaceProductListingXrefId = " + (l.MarketplaceProductListingXrefId == null ? "" : l.MarketplaceProductListingXrefId.ToString()) + " and NewMarketplaceSku  " + l.NewMarketplaceSku + ": " + ex.Message + " Base Exception: " + ex.GetBaseException().ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string baseEx = null;
                try
                {
                    baseEx = ex.GetBaseException().ToString();
                }
                catch (Exception) { }

                // Covers the bulk load, the fetch of updates and the lookups. Any of these failing
                // sets Failed, and the caller keeps that status, so last-run dates are not
                // updated.
                AddError("Error performing ProcessAmazonActiveListingUpdates: " + ex.Message + ".  BaseException: " + baseEx);
                returnStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                //process any unprocessed listings which now have a Product Id
                ProcessNewAmazonListings();
            }

            return returnStatus;
        }

        /// <summary>
        /// Runs two independent passes, each with its own try, so a failure in the first still lets
        /// the second run. The first pass promotes user-entered NEW listings that now have a
        /// SourceProductId to the active "verified" status. The second pass moves old
        /// default-matched NEW listings without a sku to the active "error" status.
        /// </summary>
        private void ProcessNewAmazonListings()
        {
            ReportStatus(0, "Processing NEW Amazon User Entered Listings with Product Ids");

            try
            {
                //get new listings
                List<vProductListing> newListings = null;
                // The sales channel id passed to the listing query is fixed at 2.
                int slaClientId = 2;
                using (ProductListingRepository pr = new ProductListingRepository())
                {
                    newListings = pr.AllvProductListingsForSalesChannelId(slaClientId).Where(l => l.MarketplaceProductListingSource == "User Entered" && l.MarketplaceProductListingStatus == "NEW" && l.SourceProductId != null).ToList();
                }

                int? newXrefStatus = null;
                string listingId = null;
                using (MarketplaceProductListingRepository mr = new MarketplaceProductListingRepository())
                {
                    // The active "verified" status is found by a lower-cased name and fetched
                    // before checking whether there are any listings. If it is missing, reading
                    // its id throws and the first pass ends in its catch.
                    newXrefStatus = mr.GetMarketplaceProductListingStatuses().Where(s => s.Active && s.StatusName.ToLower() == "verified").SingleOrDefault().MarketplaceProductListingStatusId;
                }

                if (newListings != null && newListings.Any())
                {
                    ReportStatus(0, newListings.Count.ToString() + " NEW user entered listings with products to process");

                    foreach (vProductListing l in newListings)
                    {
                        //get suggsted status id for product
                        string error = null;
                        // Reset for each listing so a value from an earlier listing is never
                        // reused.
                        listingId = null;

                        using (MarketplaceProductListingRepository vr = new MarketplaceProductListingRepository())
                        {
                            // Reads the existing cross-reference only to pass its current
                            // MarketplaceListingId back unchanged, because the update call takes
                            // the listing id as an argument.
                            listingId = vr.GetMarketplaceProductListingXref((int)l.MarketplaceProductListingXrefId).MarketplaceListingId;
                            // The sku comes from the product listing view, while both reasons are
                            // passed as null. A repository is opened for each listing.
                            vr.UpdateMarketplaceProductListingXref((int)l.MarketplaceProductListingXrefId, null, l.MarketplaceSku, listingId, (int)newXrefStatus, null, null, General.ProcessorUserId, out error);
                        }

                        if (!string.IsNullOrEmpty(error))
                        {
                            // A failed update for one listing is recorded and the loop goes on to
                            // the next.
                            AddError("Error updates Status for MarketplaceProductListingXrefId " + l.MarketplaceProductListingXrefId + ": " + error);
                        }
                    }
                }
                else
                {
                    ReportStatus(0, "No listings to process");
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured processing new amazon listings with product ids: " + ex.Message + " Base Exception: " + ex.GetBaseException().ToString());
            }

            //new amazon default matched listings that don't have MarketplaceSku and more than 5 days old
            //set them to the error state
            //until we can find out ways to match new listing to items
            DateTime now = DateTime.Now;
            // The cutoff is exactly five days before the current time. A run at noon includes
            // listings created at or before noon five days earlier; listings created later wait
            // for a future run.
            DateTime startDate = now.AddDays(-5);

            ReportStatus(0, "Processing Amazon Default Matching New Listings Without Marketplace SKUs");

            try
            {
                //get new listings
                List<vMarketplaceProductListingXref> newListings = null;
                
                using (MarketplaceProductListingRepository mr = new MarketplaceProductListingRepository())
                {
                    // string.IsNullOrEmpty treats both a null sku and an empty sku as missing.
                    // Only listings sourced from "Marketplace Default Matching" qualify.
                    newListings = mr.GetAllvMarketplaceProductListingXrefs().Where(x => x.StatusName == "NEW" && x.SourceDescription == "Marketplace Default Matching" && string.IsNullOrEmpty(x.MarketplaceSku) && x.CreateDate <= startDate).ToList();
                }

                if (newListings != null && newListings.Any())
                {
                    ReportStatus(0, "Processing " + newListings.Count.ToString() + " new listings without skus");
                    int index = 0;

                    //get amazon listing error status
                    int? amazonErrorListingStatusId = null;

                    int? overrideReasonId = null;

                    using (MarketplaceProductListingRepository mr = new MarketplaceProductListingRepository())
                    {
                        // Both lookups run only when there is work to do. A missing "error" status
                        // or override reason throws once its id is read, and the catch ends this
                        // pass.
                        amazonErrorListingStatusId = mr.GetMarketplaceProductListingStatuses().Where(s => s.Active && s.StatusName.ToLower() == "error").SingleOrDefault().MarketplaceProductListingStatusId;
                        overrideReasonId = mr.GetMarketplaceProductListingXrefIssues().Where(i => i.OverrideIssue == "Unable to find Marketplace Sku").SingleOrDefault().OverrideReasonId;
                    }

                    foreach (vMarketplaceProductListingXref l in newListings)
                    {
                        index++;

                        // Progress is reported on listings 5, 10, 15 and so on.
                        if (index % 5 == 0)
                        {
                            ReportStatus(0, index.ToString() + " Listing processed");
                        }

                        string error = null;

                        using (MarketplaceProductListingRepository mr = new MarketplaceProductListingRepository())
                        {
                            // Keeps the listing's existing sku and listing id, sets the error
                            // status with the "Unable to find Marketplace Sku" reason, and passes
                            // the exclude reason as null.
                            mr.UpdateMarketplaceProductListingXref(l.MarketplaceProductListingXrefId, null, l.MarketplaceSku, l.MarketplaceListingId, (int)amazonErrorListingStatusId, overrideReasonId, null, General.ProcessorUserId, out error);
                        }

                        if (!string.IsNullOrEmpty(error))
                        {
                            AddError("Error updates Status for MarketplaceProductListingXrefId " + l.MarketplaceProductListingXrefId.ToString() + ": " + error);
                        }
                    }
                }
                else
                {
                    ReportStatus(0, "No listings to process");
                }
            }
            catch (Exception ex)
            {
                // Catches failures in loading or lookup. Per-listing update failures come back
                // through the error string instead.
                AddError("An error occured processing new amazon listings without marketplace skus: " + ex.Message + " Base Exception: " + ex.GetBaseException().ToString());
            }
        }

        #region Unshipped Order Report

        /// <summary>
        /// Sends the import file and processor user id to the repository, without a run time. A
        /// non-empty returned string means Failed; otherwise it returns Completed.
        /// </summary>
        private TaskStatusEnum ProcessAmazonUnshippedOrderReport()
        {
            TaskStatusEnum returnStatus = TaskStatusEnum.Unkown;

            FeedFileDate = DateTime.Now;   //since amazon does not provide generation date of report, we will set to today

            ReportStatus(0, "Processing Amazon Unshipped Order Report");

            try
            {
                string errored = null;
                using (IntegrationRepository ir = new IntegrationRepository())
                {
                    errored = ir.PerformAmazonUnshippedOrdersReport(FileImportPathAndName, General.ProcessorUserId);
                }

                if (!string.IsNullOrEmpty(errored))
                {
                    AddError("Process Error. " + errored);
                    returnStatus = TaskStatusEnum.Failed;
                }
                else
                {
                    returnStatus = TaskStatusEnum.Completed;
                }
            }
            catch (Exception ex)
            {
                string baseEx = null;
                try
                {
                    baseEx = ex.GetBaseException().ToString();
                }
                catch { }

                AddError("Error performing ProcessAmazonUnshippedOrdersReport: " + ex.Message + ". Base Exception: " + baseEx);
                returnStatus = TaskStatusEnum.Failed;
            }

            return returnStatus;
        }

        //Currently this code is not called.  Renewed orders are just treated as new orders
        private TaskStatusEnum ProcessAmazonRenewedUnshippedOrderReport()
        {
            // Loads pending renewed orders, fetches each order's lines and creates the order
            // through AmazonOrderService, recording any creation errors. The result stays Unkown
            // unless an order has no lines (CompletedWithErrors) or an exception escapes (Failed),
            // so creation errors alone are settled later by the caller's finally.
            TaskStatusEnum returnStatus = TaskStatusEnum.Unkown;

            FeedFileDate = DateTime.Now;   //since amazon does not provide generation date of report, we will set to today

            ReportStatus(0, "Processing Amazon Renewed Unshipped Order Report");

            List<spGetNewAmazonRenewedOrders_Result> renewedOrders = new List<spGetNewAmazonRenewedOrders_Result>();
            List<spGetNewAmazonRenewedOrderLines_Result> orderLines = null;
            List<string> errors = null;
            // One service instance, built for the processor user, is shared by every order in the
            // loop.
            AmazonOrderService aos = new AmazonOrderService(General.ProcessorUserId);

            try
            {
                using (SalesChannelRespository sr = new SalesChannelRespository())
                {
                    renewedOrders = sr.GetNewAmazonRenewedOrders();
                }

                if (renewedOrders.Any())
                {
                    ReportStatus(0, "Processing " + renewedOrders.Count().ToString() + " New Amazon Renewed Orders");

                    foreach (var order in renewedOrders)
                    {
                        // A fresh list for each order, so errors from one order are never reported
                        // under another.
                        errors = new List<string>();

                        orderLines = null;
                        using (SalesChannelRespository sr = new SalesChannelRespository())
                        {
                            orderLines = sr.GetNewAmazonRenewedOrderLines(order.AmazonOrderId);
                        }

                        if (orderLines != null && orderLines.Any())
                        {
                            // Orders are created only when lines exist. Errors come back through
                            // the out list rather than by throwing.
                            aos.CreateNewAmazonOrder(order, orderLines, out errors);

                            if (errors.Any())
                            {
                                // The errors are joined with <br /> so they appear on separate
                                // lines in the HTML error email.
                                AddError("Error Creating Amazon Order Id " + order.AmazonOrderId + ".  Errors: " + string.Join("<br />", errors.ToArray()));
                            }
                        }
                        else
                        {
                            AddError("No lines returned for new Amazon Renewed Order # " + order.AmazonOrderId);
                            // The loop goes on to later orders. An exception after this point
                            // replaces CompletedWithErrors with Failed.
                            returnStatus = TaskStatusEnum.CompletedWithErrors;
                        }
                    }
                }
                else
                {
                    ReportStatus(0, "No unshipped orders to process");
                }
            }
            catch (Exception ex)
            {
                string baseEx = null;
                try
                {
                    baseEx = ex.GetBaseException().ToString();
                }
                catch { }

                AddError("Error performing ProcessAmazonRenewedUnshippedOrdersReport: " + ex.Message + ". Base Exception: " + baseEx);
                returnStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                // Clears the local references whether the method ends normally or through the
                // catch.
                aos = null;
                renewedOrders = null;
                orderLines = null;
                errors = null;
            }

            return returnStatus;
        }

        #endregion
    }
}
