/*
 * Builds a tab-separated listing file from a sales channel's export rows and submits it to Amazon
 * MWS as a feed. DoWork runs in order: reread ZeroQtyExport for scheduled runs, load listings,
 * archive earlier files, write the file (WriteFile picks header, row layout and feed type from
 * TaskName), then check the feed log for an unfinished feed of that type. An open feed keeps the
 * file unsubmitted with a completion email; otherwise SubmitFeed posts and logs it. Errors from
 * any step are collected with AddError and mailed together in the finally block, which also
 * settles TaskStatus and the run dates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using MarketplaceWebService;
using MarketplaceWebService.Model;
using SyteFen.BLL;
using SyteFen.MarketplaceProcessor.Amazon;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    /// <summary>
    /// Writes the Amazon file of the task's sales channel listings (AmazonExportMain: the inventory loader;
    /// AmazonExportQtyUpdates: quantities only; AmazonRenewedInventoryExport: the Renewed price and quantity file) and
    /// submits it as an MWS feed for AmazonReportPickup to follow, unless a feed of its type is still in process.
    /// </summary>
    public class AmazonInventoryExport : BaseWorker
    {
        /// <summary>
        /// SubmitFeed logs this same string, which is how DoWork later finds it among unfinished
        /// feeds.
        /// </summary>
        private const string INVENTORY_LOADER_FEED = "_POST_FLAT_FILE_INVLOADER_DATA_";
        /// <summary>
        /// Shared by the quantity-only and the Renewed files, so an unfinished submission of either
        /// one holds back the other's submission too.
        /// </summary>
        private const string PRICE_AND_QUANTITY_FEED = "_POST_FLAT_FILE_PRICEANDQUANTITYONLY_UPDATE_DATA_";

        /// <summary>
        /// Captured once at the start of DoWork and handed to FileExport and both run dates, so
        /// they all carry the same timestamp.
        /// </summary>
        private DateTime CurrentTaskRunDate;

        public AmazonInventoryExport()
        {
        }

        public AmazonInventoryExport(int exportTaskId, string exportDescription, bool zeroQty)
        {
        }

        public override void DoWork()
        {
            CurrentTaskRunDate = DateTime.Now;
            ReportStatus(0, "Processing " + TaskName);
            try
            {
                // Only scheduled runs reread the flag from the task parameters, with false as the
                // fallback; other runs keep whatever ZeroQtyExport already holds.
                if (ScheduledExport)
                    ZeroQtyExport = StringUtil.ToBoolean(StringUtil.GetDictionaryValueByKey(TaskParams, "ZeroQtyExport"), false);

                List<spGetAmazonInventoryExportData_Result> listings;
                using (var repository = new SalesChannelRespository())
                {
                    // Convert.ToInt32 turns a null SalesChannelId into 0, and non-numeric text
                    // throws FormatException, which lands in the catch below.
                    listings = repository.GetAmazonInventoryExportData(Convert.ToInt32(StringUtil.GetDictionaryValueByKey(TaskParams, "SalesChannelId")), ZeroQtyExport);
                }
                ReportStatus(0, listings.Count + " listings to export");

                var fileExport = new FileExport(TaskName, CurrentTaskRunDate, ZeroQtyExport, TaskParams, ".txt");
                // Runs before WriteFile, so the archive step only sees files from earlier runs and
                // never the one about to be written.
                ArchiveExistingFiles(fileExport.ExportFilePath, fileExport.ArchiveFilePath);
                // The feed type is known only once WriteFile has chosen the layout, so the file is
                // written even when the check below then holds it back.
                string feedType = WriteFile(fileExport, listings);
                LastFileName = fileExport.ExportFileNameAndExtension;

                bool feedInProcess;
                using (var repository = new AmazonReportRequestRepository())
                {
                    // Only an unfinished feed of the same type blocks submission; for example an
                    // open inventory loader feed does not stop a quantity update.
                    feedInProcess = repository.GetAmazonFeedsNotCompleted().Any(f => f.FeedType == feedType);
                }
                // Feed still open: the file stays on disk and the email is sent with true. Failed
                // submission: email with false. Successful submission: no email.
                if (feedInProcess)
                    SendExportCompletedEmail(fileExport.ExportFileNameAndExtension, true);
                else if (!SubmitFeed(fileExport.ExportFilePathAndName, feedType))
                    SendExportCompletedEmail(fileExport.ExportFileNameAndExtension, false);
            }
            catch (Exception ex)
            {
                // The message goes into TaskErrors and is mailed from the finally block; the
                // exception is not rethrown.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                // One HTML list of every collected error is mailed; a status already set to
                // anything but Unkown is left as it is.
                if (TaskErrors.Any())
                {
                    StringBuilder body = new StringBuilder();
                    body.Append("Errors while performing " + TaskName + "<br /><ul>");
                    foreach (string error in TaskErrors)
                        body.Append("<li>" + error + "</li>");
                    body.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, body.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // A Failed run leaves TaskLastRunFileDate unchanged, while TaskLastRunDate
                // advances on every outcome, including after an exception.
                if (TaskStatus != TaskStatusEnum.Failed)
                    TaskLastRunFileDate = CurrentTaskRunDate;
                TaskLastRunDate = CurrentTaskRunDate;
            }
        }

        /// <summary>
        /// Writes the task's file, its header and a row for each listing; returns the file's feed type.
        /// </summary>
        private string WriteFile(FileExport fileExport, List<spGetAmazonInventoryExportData_Result> listings)
        {
            string header;
            // Starts as the price-and-quantity type and changes only in the default branch.
            string feedType = PRICE_AND_QUANTITY_FEED;
            Func<spGetAmazonInventoryExportData_Result, string[]> row;
            switch (TaskName)
            {
                case "AmazonExportQtyUpdates":
                    header = AmazonPriceQtyFileDefinition.QtyUpdateOnlyFileHeader;
                    row = l => new[] { l.Sku, l.Quantity.ToString() };
                    break;
                case "AmazonRenewedInventoryExport":
                    header = AmazonPriceQtyFileDefinition.RenewedFileHeader;
                    row = l => new[] { l.Sku, Price(l.ListPrice), "", "", l.Quantity.ToString(), "", "", "DEFAULT" };
                    break;
                // Any TaskName not matched above, not only AmazonExportMain, gets the inventory
                // loader layout and feed type.
                default:
                    header = AmazonInventoryFileDefinition.FileHeader;
                    feedType = INVENTORY_LOADER_FEED;
                    // sku, product-id, product-id-type, price, min and max price, item-condition (11: new), quantity, add-delete
                    row = l => new[] { l.Sku, "", "", Price(l.ListPrice), "", "", "11", l.Quantity.ToString(), "a" };
                    break;
            }

            // A false from CreateFile becomes an IOException, which DoWork's catch records as a
            // task error before any row is written.
            if (!fileExport.CreateFile(header))
                throw new IOException("The file " + fileExport.ExportFilePathAndName + " could not be created.");
            // Rows are padded with empty cells up to the header's column count; for example a
            // 4-column header and a quantity row of sku and 5 gives those two cells followed by
            // two trailing tabs.
            int columns = header.Split('\t').Length;
            foreach (var listing in listings)
            {
                string[] values = row(listing);
                fileExport.WriteRowToFile(string.Join("\t", values.Concat(Enumerable.Repeat("", columns - values.Length))), listing.Sku);
            }
            return feedType;
        }

        /// <summary>
        /// Always two decimals and a dot separator, whatever the machine's culture: 12.5 becomes
        /// 12.50, and 1234.5 becomes 1234.50 with no grouping comma.
        /// </summary>
        private static string Price(decimal price)
        {
            return price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Submits the file as an MWS feed of the type and logs it; false, with the error, when Amazon refuses it.
        /// </summary>
        private bool SubmitFeed(string filePathAndName, string feedType)
        {
            ReportStatus(0, "Submit feed to Amazon");
            try
            {
                // The endpoint, both keys, the merchant id and the marketplace id all come from
                // TaskParams.
                var config = new MarketplaceWebServiceConfig { ServiceURL = StringUtil.GetDictionaryValueByKey(TaskParams, "ServiceUrl") };
                var service = new MarketplaceWebServiceClient(StringUtil.GetDictionaryValueByKey(TaskParams, "AccessKeyId"), StringUtil.GetDictionaryValueByKey(TaskParams, "SecretAccessKey"), config);
                var request = new SubmitFeedRequest { Merchant = StringUtil.GetDictionaryValueByKey(TaskParams, "MerchantId"), MarketplaceIdList = new IdList(), FeedType = feedType };
                // Exactly one marketplace id is sent with each feed.
                request.MarketplaceIdList.Id.Add(StringUtil.GetDictionaryValueByKey(TaskParams, "MarketplaceId"));
                // The file stays open until the submission and its logging finish, because the
                // request body and its MD5 both come from this stream.
                using (var stream = new FileStream(filePathAndName, FileMode.Open, FileAccess.Read))
                {
                    request.FeedContent = stream;
                    request.ContentMD5 = MarketplaceWebServiceClient.CalculateContentMD5(stream);
                    FeedSubmissionInfo info = service.SubmitFeed(request).SubmitFeedResult.FeedSubmissionInfo;
                    using (var repository = new AmazonReportRequestRepository())
                    {
                        // Records the submission id and Amazon's processing status through the
                        // same repository DoWork queries for feeds not completed.
                        repository.LogAmazonFeed(feedType, filePathAndName, DateTime.Now, info.FeedSubmissionId, info.FeedProcessingStatus, General.ProcessorUserId);
                    }
                    ReportStatus(0, "Feed " + info.FeedSubmissionId + " submitted");
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including one while logging after Amazon accepted the feed, returns
                // false and so triggers DoWork's completion email with false.
                AddError("Caught Submit Feed Exception: " + ex.Message);
                return false;
            }
        }
    }
}
