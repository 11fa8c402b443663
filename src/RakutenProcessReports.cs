/*
 * Handles one task, selected by TaskName. DoWork first reads the sales channel id from TaskParams
 * and looks up a status reason id, and stores both in fields that the response parsing reads
 * later, so they must be set before ProcessFeedFile runs. Each file is parsed row by row, its
 * logged feed is marked processed, and the file is archived. The finally block emails every
 * collected error and settles TaskStatus.
 */
using System;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using Calvino.EnterpriseLibrary.ReadWriteCsv;
using SyteFen.BLL;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    /// <summary>
    /// Reads Rakuten's responses to the NewSku files that RakutenListingsUpdates sends: each response (a file of the same
    /// name, FtpPartialFileName, in FtpFilePath) is tab-delimited with a header, seller-sku, status, rakuten-sku, message.
    /// An accepted listing gets its Rakuten SKU as its marketplace SKU; a rejected one is deactivated. The logged feed of
    /// the file is then marked processed, and the file archived and removed from the FTP server.
    /// </summary>
    class RakutenProcessReports : BaseFeed
    {
        /// <summary>
        /// Set in DoWork from the SalesChannelId task parameter and used to find each listing by
        /// its seller SKU.
        /// </summary>
        private int salesChannelId;
        /// <summary>
        /// Null when no reason has exactly this description; a rejected listing is then deactivated
        /// with no reason id.
        /// </summary>
        private int? unableToPopulateListingDetailsReasonId;

        public override void DoWork()
        {
            CurrentTaskRunDate = DateTime.Now;
            ReportStatus(0, "Processing " + TaskName);

            try
            {
                salesChannelId = Convert.ToInt32(StringUtil.GetDictionaryValueByKey(TaskParams, "SalesChannelId"));
                using (ProductListingRepository repo = new ProductListingRepository())
                {
                    // The cast to int? makes FirstOrDefault return null rather than 0 when nothing
                    // matches.
                    unableToPopulateListingDetailsReasonId = repo.AllProductListingStatusReasons.Where(s => s.Description == "Unable to populate Listing details").Select(s => (int?)s.ProductListingStatusReasonId).FirstOrDefault();
                }

                // Any other TaskName does nothing, adds no error, and so ends as Completed.
                switch (TaskName)
                {
                    case "RakutenProcessNewSkuResponse":
                        if (FileIsReadyToBeProcessed())
                            ProcessFeedFile();
                        else
                            ReportStatus(0, "No response file to process");
                        break;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {
                // One email lists every error of the run. The status becomes CompletedWithErrors
                // unless the catch has already set it to Failed.
                if (TaskErrors.Any())
                {
                    StringBuilder body = new StringBuilder();
                    body.Append("Errors while performing " + TaskName + "<br /><ul>");
                    foreach (string error in TaskErrors)
                    {
                        body.Append("<li>" + error + "</li>");
                    }
                    body.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, body.ToString());
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // A failed run leaves both last-run dates unchanged.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
            }
        }

        public override void ProcessFeedFile()
        {
            foreach (string fileName in filesToProcess)
            {
                ProcessNewSkuResponse(LocalFileImportPath + fileName);

                using (MarketplaceRepository repo = new MarketplaceRepository())
                {
                    // A result of zero means no logged feed matched the file name. This is
                    // recorded as an error, but the file is still archived and removed.
                    if (repo.MarkRakutenFeedProcessed(fileName, General.ProcessorUserId) == 0)
                        AddError("No NewSku feed was logged for the response file " + fileName);
                }

                // Files are queued for removal from the FTP server only when they were not read
                // locally, and CleanUpProcessedFiles removes them after the loop.
                if (!UseLocalFiles)
                    filesToRemove.Add(fileName);
                ArchiveFile(fileName);
            }

            CleanUpProcessedFiles();
        }

        private void ProcessNewSkuResponse(string filePath)
        {
            ReportStatus(0, "Processing " + filePath);
            using (CsvFileReader csvReader = new CsvFileReader(filePath))
            using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
            {
                CsvRow row = new CsvRow();
                bool header = true;
                // Fields are split on tabs, not commas.
                while (csvReader.ReadRow(row, '\t'))
                {
                    // The first row is skipped as the header. Any later row with fewer than three
                    // fields is skipped without an error.
                    if (header || row.Count < 3)
                    {
                        header = false;
                        continue;
                    }

                    // The message is an optional fourth field. When it is absent it is null, and a
                    // rejection error then ends with ": ".
                    string sellerSku = row[0], status = row[1], rakutenSku = row[2], message = row.Count > 3 ? row[3] : null;
                    vProductListing listing = repo.FindvProductListingBySalesChannelAndSellerSku(salesChannelId, sellerSku);
                    if (listing == null)
                    {
                        AddError("No Rakuten listing has the seller SKU " + sellerSku);
                    }
                    else if (status.Equals("Success", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(rakutenSku))
                    {
                        // The row counts as accepted only when its status matches "Success" in any
                        // letter case and a Rakuten SKU is present. For example, "SUCCESS" with an
                        // empty SKU falls through to the rejection branch.
                        repo.UpdateMarketplaceSku(listing.ProductListingSalesChannelId, rakutenSku, General.ProcessorUserId);
                        TotalRecords++;
                    }
                    else
                    {
                        // Passing false deactivates the listing on this sales channel.
                        repo.UpdateStatus(listing.ProductListingSalesChannelId, false, unableToPopulateListingDetailsReasonId, General.ProcessorUserId);
                        AddError("Rakuten rejected the new SKU " + sellerSku + ": " + message);
                    }
                }
            }
            // This method never resets TotalRecords, so with two files the second report also
            // includes the first file's count.
            ReportStatus(0, TotalRecords + " new Rakuten SKUs stored");
        }
    }
}
