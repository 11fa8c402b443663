/*
 * Runs one scheduled export pass that pushes catalogue changes to the Rakuten marketplace as
 * tab-delimited text files. DoWork hands off to DoWorkNew, which loads task settings and first
 * asks the repository to build the channel's listings. It then assigns marketplace categories,
 * fetches the listings to send and splits them into two feeds. The price-and-inventory file goes
 * to existing marketplace SKUs, and the new-product file goes to listings without one. Errors from
 * every step collect in TaskErrors, are emailed once at the end, and decide the final TaskStatus.
 * That status controls whether the next run's change window moves forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Mail;
using SyteFen.MarketplaceProcessor.Rakuten;
using VaultDataLayer.Repositories;
using Calvino.EnterpriseLibrary;
using System.Diagnostics;
using System.IO;
using SyteFen.BLL;
using VaultDbModel;
using Calvino.IntegrationLibrary.Rakuten;
using Calvino.ProductLibrary;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    /// <summary>
    /// Export worker for the Rakuten sales channel; it only sends files, so ProcessFile does
    /// nothing and all the work starts from DoWork.
    /// </summary>
    public class RakutenListingsUpdates : BaseFileTransferWorker
    {
        #region Constructors

        public RakutenListingsUpdates()
            : base()
        {
        }

        public RakutenListingsUpdates(Int32 exportTaskId, string exportDescription, Boolean zeroQty)
            : base()
        {
        }
        #endregion Constructors

        #region Private Members
        /// <summary>
        /// Set only by CreateExportFile, to the number of listings the repository returned.
        /// </summary>
        private int exportTotalRecords;
        /// <summary>
        /// Sales channel key used to find listings that still lack a marketplace category.
        /// </summary>
        private int SalesChannelId = 6;
        /// <summary>
        /// Free text taken from the task parameter DefaultHeaderRow; it is written as the first
        /// content of the price file, ahead of the column header row.
        /// </summary>
        private string defaultHeaderRow { get; set; }
        /// <summary>
        /// Starts as the export used for archiving and file paths, then CreateAndSubmitNewProducts
        /// replaces it with a separate NewProducts export that has its own FTP folder.
        /// </summary>
        private FileExport fileExport;
        /// <summary>
        /// Status reason used both to deactivate listings that cannot be built and to recognise
        /// them later for reactivation; while it is null, the new-product feed is skipped.
        /// </summary>
        private int? unableToPopulateListingDetailsReasonId;
        #endregion Private Members

        #region Public Methods
        /// <summary>
        /// Steps run in a fixed order: settings, archive, listing creation, fetch, price file,
        /// new-product file. A failure in listing creation or fetching leaves listings null, so
        /// neither file is built.
        /// </summary>
        public void DoWorkNew()
        {
            // Must run first: it resets ZeroQtyExport and loads the header row and the status
            // reason id that later steps depend on.
            SetProperties();
            // One timestamp for the whole run; it is passed to the repository and becomes the next
            // run's change cutoff.
            CurrentTaskRunDate = DateTime.Now;

            fileExport = new FileExport(TaskName, CurrentTaskRunDate, false, TaskParams, ".txt");

            // Only scheduled runs read ZeroQtyExport from the task parameters; a missing or
            // non-true value leaves it false as SetProperties set it.
            if (ScheduledExport)
            {
                string paramValue = null;
                paramValue = StringUtil.GetDictionaryValueByKey(TaskParams, "ZeroQtyExport");
                if (!string.IsNullOrEmpty(paramValue) && StringUtil.ToBoolean(paramValue, false))
                    this.ZeroQtyExport = true;
            }

            List<spGetRakutenProductListings_Result> listings = null;
            try
            {
                // On a first run, the last run date defaults to one day back.
                if (!TaskLastRunDate.HasValue)
                    TaskLastRunDate = DateTime.Now.AddDays(-1);

                ReportStatus(0, "Processing " + TaskName);

                // Moves files left by earlier runs out of the export folder before new ones are
                // written.
                ArchiveExistingFiles(fileExport.ExportFilePath, fileExport.ArchiveFilePath);

                // CreateListingsExportData returns false after marking the task Failed, so in that
                // case no listings are fetched and the else branch only reports that nothing was
                // processed.
                if (CreateListingsExportData())
                    listings = GetRakutenProductListings();

                if (listings != null)
                {
                    // Price and inventory rows go only to listings that already have a
                    // MarketplaceSku and whose price or quantity changed after the last successful
                    // file date.
                    CreateAndSubmitPriceInventoryUpdates(
                        listings
                        .Where(d => ((d.ListPriceModifyDate > TaskLastRunFileDate) || (d.QuantityModifyDate > TaskLastRunFileDate)) && !String.IsNullOrEmpty(d.MarketplaceSku))
                        .OrderBy(e => e.ProductListingId).ToList());

                    // New-product rows go only to listings with no MarketplaceSku, a category
                    // already assigned, and a ModifyDate after the last file date; listings still
                    // without a category wait for a later run.
                    CreateAndSubmitNewProducts(
                        listings
                        .Where(d => d.ModifyDate > TaskLastRunFileDate && String.IsNullOrEmpty(d.MarketplaceSku) && d.MarketplaceProductClassificationId.HasValue)
                        .OrderBy(e => e.ProductListingId).ToList());
                }
                else
                {
                    ReportStatus(0, "No export data to process");
                }

            }
            catch (Exception exc)
            {
                AddError("An error occured while DoWork.<br />Error: " + exc.Message);
            }
            finally
            {
                //  Email any errors that were posted to the errors array
                if (TaskErrors.Any())
                {
                    // Joins all errors into one HTML list so the run sends at most one error
                    // email.
                    StringBuilder errorMsg = new StringBuilder();
                    errorMsg.Append("Errors while performing " + TaskName + "<br />");
                    errorMsg.Append("<ul>");
                    foreach (String error in TaskErrors)
                    {
                        errorMsg.Append("<li>" + error + "</li>");
                    }
                    errorMsg.Append("</ul>");
                    Email.SendErrorEmail(General.ProcessorName, TaskName, errorMsg.ToString());
                    // Unkown, spelled as in the enum, means no step set a final status; such a run
                    // becomes CompletedWithErrors when errors exist and Completed when none do.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else if (TaskStatus == TaskStatusEnum.Unkown)
                {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                //  Update latest run dates
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    this.TaskLastRunFileDate = this.CurrentTaskRunDate;
                    this.TaskLastRunDate = this.CurrentTaskRunDate;
                }
                this.TaskLastRunDate = this.CurrentTaskRunDate;
            }
        }

        /// <summary>
        /// Writes the price and inventory file through the base worker's CreateFile, WriteRowToFile
        /// and FTP helpers, then uploads and archives it. An upload failure marks the task Failed,
        /// which stops the change cutoff from advancing.
        /// </summary>
        private void CreateAndSubmitPriceInventoryUpdates(List<spGetRakutenProductListings_Result> productListings)
        {
            ReportStatus(0, "Processing " + productListings.Count().ToString() + " Price & Inventory Changes");
            int recordsProcessed = 0;
            // Progress interval grows with the batch size: 800 rows report every 100, 5000 every
            // 500, and 20000 every 2000.
            int progressUpdate = productListings.Count() <= 1000 ? 100 : (productListings.Count() <= 10000 ? 500 : 2000);
            int exportRecordCount = productListings.Count();
            bool errorsCreatingFile = false;
            string tabDelimiter = "\t";

            //  Create the header row
            System.Text.StringBuilder exportData = new System.Text.StringBuilder();
            exportData.Append(this.defaultHeaderRow);
            // The file is created with the configured header text. If creation fails, nothing
            // further is written or uploaded.
            if (CreateFile(exportData.ToString()))
            {
                //  Write the header row to the file
                exportData = new System.Text.StringBuilder();
                // Nineteen column headers; each row below appends values in this same order, so
                // adding or moving a field means changing both blocks together.
                exportData.Append(RakutenInventoryFileDefinition.ListingIdHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.ProductIdHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.ProductIdTypeHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.ItemConditionHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.PriceHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.MapHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.MapTypeHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.QuantityHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.OfferExpeditedShippingHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.DescriptionHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.ShippingRateStandardHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.ShippingRateExpeditedHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.ShippingLeadTimeHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.OfferTwoDayShippingHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.ShippingRateTwoDayHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.OfferOneDayShippingHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.ShippingRateOneDayHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.OfferLocalDeliveryShippingRatesHeader + tabDelimiter);
                exportData.Append(RakutenInventoryFileDefinition.ReferenceIdHeader);
                // A failed header write skips every listing row, but the file is still uploaded
                // below because only cancellation prevents the upload.
                if (!WriteRowToFile(exportData.ToString()))
                {
                    AddError("An error occured while writing Rakuten header row to file");
                    errorsCreatingFile = true;
                }

                if (!errorsCreatingFile)
                {
                    // Take with the full count passes every listing through.
                    foreach (spGetRakutenProductListings_Result listing in productListings.Take(exportRecordCount))
                    {
                        // The counter goes up before the cancellation check, so the cancelled
                        // message counts the record that was not written.
                        recordsProcessed++;
                        if (this.Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + recordsProcessed.ToString() + " price & inventory records were processed out of " + productListings.Count().ToString());
                            TaskStatus = TaskStatusEnum.Cancelled;
                            // Breaking out with Cancelled also skips the upload below.
                            break;
                        }
                        if (recordsProcessed % progressUpdate == 0)
                            ReportStatus(0, recordsProcessed.ToString() + " Prices & Inventory Changes processed");

                        try
                        {
                            exportData = new System.Text.StringBuilder();
                            // The first column, the listing id, is left empty; the SellerSku goes
                            // into the product id column, and the fixed codes that follow describe
                            // its type and condition.
                            exportData.Append(tabDelimiter ?? "");
                            exportData.Append(listing.SellerSku + tabDelimiter);
                            exportData.Append("3" + tabDelimiter); // product id type: 1 = EAN, 2 = UPC, 3 = SellerSku
                            exportData.Append("1" + tabDelimiter); // condition: 1 = new
                            exportData.Append(listing.ListPrice.ToString("0.00") + tabDelimiter);
                            // MAP and MAP type are sent only when MAP is below the list price:
                            // with ListPrice 100 and Map 90 the cells hold 90.00 and the type,
                            // while Map 100 or no Map leaves both cells empty.
                            exportData.Append((listing.Map.HasValue && listing.Map.Value < listing.ListPrice ? listing.Map.Value.ToString("0.00") : "") + tabDelimiter); //Map price
                            exportData.Append((listing.Map.HasValue && listing.Map.Value < listing.ListPrice && listing.MapType.HasValue ? listing.MapType.Value.ToString() : "") + tabDelimiter); //Map Type
                            exportData.Append(listing.Quantity.ToString() + tabDelimiter);
                            exportData.Append(listing.OfferExpeditedShipping + tabDelimiter);
                            // These empty cells keep the later values under their headers; the row
                            // must end with exactly 19 cells.
                            exportData.Append(tabDelimiter ?? "");
                            exportData.Append(tabDelimiter ?? "");
                            exportData.Append(tabDelimiter ?? "");
                            exportData.Append("2" + tabDelimiter); // two day shipping type: 2 = cost
                            exportData.Append(listing.OfferTwoDayShipping + tabDelimiter);
                            exportData.Append(tabDelimiter ?? "");
                            exportData.Append(listing.OfferOneDayShipping + tabDelimiter);
                            exportData.Append(tabDelimiter ?? "");
                            exportData.Append(listing.OfferLocalDeliveryShippingRates + tabDelimiter);
                            // The SellerSku is repeated as the last column, the reference id, with
                            // no trailing tab.
                            exportData.Append(listing.SellerSku);
                            // A failed write records an error and sets errorsCreatingFile, but the
                            // loop continues with the next listing.
                            if (!WriteRowToFile(exportData.ToString()))
                            {
                                AddError("An error occured while writing Rakuten listing to file for SellerSku " + listing.SellerSku.ToString());
                                errorsCreatingFile = true;
                            }
                        }
                        catch (Exception exc)
                        {
                            // An exception while building a row is recorded and skipped so one bad
                            // listing does not stop the file.
                            AddError("An error ocurred creating Price & Inventory Rakuten Listing for ProductListingId " + listing.ProductListingId.ToString() + ": " + exc.GetBaseException().ToString());
                        }
                    }
                }

                if (TaskStatus != TaskStatusEnum.Cancelled)
                {
                    this.LastFileName = this.ExportFileNameAndExtension;
                    // Without an FTP setting the file is only left in the export folder and is not
                    // archived here.
                    if (this.TaskIsFtp)
                    {
                        ReportStatus(0, "Writing file to FTP server");
                        if (this.WriteFileToFtpServer())
                        {
                            ReportStatus(0, "Archiving file");
                            if (!ArchiveFile(this.ExportFileNameAndExtension))
                            {
                                AddError("Failed to archive file " + this.ExportFileNameAndExtension);
                                // Returning here leaves the status unchanged, so an archive
                                // failure alone does not hold back the change cutoff.
                                return;
                            }
                        }
                        else
                        {
                            AddError("Failed to Write File to Server: " + this.WriteFileToFtpServerError);
                            this.SendWriteToFtpFailedEmail(this.ExportFileNameAndExtension, this.WriteFileToFtpServerError);
                            // Failed keeps TaskLastRunFileDate where it was, so these price and
                            // inventory changes are picked up again by the next run.
                            TaskStatus = TaskStatusEnum.Failed;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the repository's listings for this task and run date, or null after recording
        /// the error and marking the task Failed, which makes DoWorkNew skip both files.
        /// </summary>
        private List<spGetRakutenProductListings_Result> GetRakutenProductListings()
        {
            ReportStatus(0, "Getting Rakuten Product Listings that need updating");
            List<spGetRakutenProductListings_Result> listings = null;

            try
            {
                using (SalesChannelRespository repo = new SalesChannelRespository())
                {
                    // Every call in this class passes false for this flag.
                    listings = repo.GetRakutenProductListings(this.TaskId, false, this.CurrentTaskRunDate
                        , General.ProcessorUserId).ToList<spGetRakutenProductListings_Result>();
                    return listings;
                }
            }
            catch (Exception exc)
            {
                string error = exc.GetBaseException().ToString();
                AddError("An error occured while attempting to FetchRakutenProductListings New Process. Error: "
                    + exc.Message + ". Base Exception: " + error + "\r\n");
                TaskStatus = TaskStatusEnum.Failed;
            }

            return listings;
        }
        #endregion Public Methods

        #region Overloaded Inherited Methods
        public override void DoWork()
        {
            DoWorkNew();
        }

        // the listings go out; no file comes in
        public override FileTranferResultEnum ProcessFile()
        {
            return FileTranferResultEnum.None;
        }
        #endregion Overloaded Inherited Methods

        #region Private Methods
        /// <summary>
        /// Gives a marketplace category to each listing on this sales channel that lacks one, so
        /// CreateAndSubmitNewProducts can include it. Errors are handled per listing and never
        /// abort the pass.
        /// </summary>
        private void AssignRakutenMarketplaceClassifications()
        {
            ReportStatus(0, "Assigning Rakuten Categories");
            List<ProductListingSalesChannel> listings = null;
            // One service instance is shared by all listings in the loop.
            ThirdPartyMarketplaceProductService marketplaceProductService = new ThirdPartyMarketplaceProductService(General.ProcessorUserId);
            try
            {
                using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                {
                    // The repository is disposed before the loop, and each update below opens its
                    // own.
                    listings = repo.FindUndefinedMarketplaceClassificationListingsBySalesChannelId(SalesChannelId).ToList<ProductListingSalesChannel>();
                }
                ReportStatus(0, "Assigning Rakuten categories for " + listings.Count().ToString() + " listings");
                int recordsProcessed = 0;
                foreach (ProductListingSalesChannel listing in listings)
                {
                    try
                    {
                        recordsProcessed++;

                        if ((recordsProcessed % 100) == 0)
                        {
                            ReportStatus(0, recordsProcessed.ToString() + " records processed");
                        }

                        string errorMessage = null;
                        // Listings whose SalesChannel has no MarketplaceId, or whose
                        // SourceProductId is null, throw on Value; the outer per-listing catch
                        // records them and moves on.
                        MarketplaceProductClassification marketplaceProductClassification = marketplaceProductService.GetRakutenMarketplaceClassification(listing.ProductListingId, listing.SalesChannel.MarketplaceId.Value
                            , listing.ProductListing.ProductParentId, listing.ProductListing.EtilizeProductId, listing.ProductListing.EtilizeCategoryId, listing.SourceProductId.Value, out errorMessage);

                        // A null result leaves the listing without a category, so the new-product
                        // filter keeps excluding it.
                        if (marketplaceProductClassification != null)
                        {
                            try
                            {
                                using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                                {
                                    repo.UpdateMarketplaceClassification(listing.ProductListingId, listing.SalesChannelId
                                    , marketplaceProductClassification.ClassificationCode, marketplaceProductClassification.MarketplaceProductClassificationId
                                    , General.ProcessorUserId);
                                }
                            }
                            catch (Exception exc2)
                            {
                                AddError("An error occured attempting to update MarketplaceClassification for ProductListingId " + listing.ProductListingId.ToString());
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        AddError("An error occured attempting to assign classification for ProductListingId " + listing.ProductListingId.ToString());
                    }
                }
            }
            catch (Exception exc)
            {
                AddError("An error occured while trying to Assign Rakuten Category.  Error: " + exc.Message);
            }
            finally
            {
                // Clearing the reference has no effect on the result.
                marketplaceProductService = null;
            }
        }

        /// <summary>
        /// Builds the new-product file in its own export under the /NewSku/ FTP folder and changes
        /// listing status along the way. Listings that now build successfully are reactivated, and
        /// active ones that cannot be built are deactivated.
        /// </summary>
        private void CreateAndSubmitNewProducts(List<spGetRakutenProductListings_Result> productListings)
        {
            ReportStatus(0, "Processing " + productListings.Count().ToString() + " New Products");
            // Reuses the folder of the first export with a NewProducts file name, so both files
            // can exist side by side.
            fileExport = new FileExport(TaskName, CurrentTaskRunDate, fileExport.ExportFilePath, "NewProducts", ".txt");
            fileExport.FtpUrl = FtpUrl;
            fileExport.FtpUserId = FtpUserId;
            fileExport.FtpPassword = FtpPassword;
            fileExport.FtpFilePath = "/NewSku/";

            // Without the status reason id from SetProperties, listings cannot be deactivated or
            // recognised for reactivation, so the whole step is skipped before any file is made.
            if (!unableToPopulateListingDetailsReasonId.HasValue)
                return;

            // The header-only file is created even for an empty batch; with no listings, nothing
            // below runs, so it is not uploaded.
            if (!CreateProductExportFile())
            {
                TaskStatus = TaskStatusEnum.Failed;
                return;
            }

            int recordsProcessed = 0;
            // 1000 listings or fewer report every 100; larger batches report every 500.
            int progressUpdate = productListings.Count() <= 1000 ? 100 : 500;
            int exportRecordCount =  productListings.Count();
            if (productListings.Any())
            {
                foreach (spGetRakutenProductListings_Result listing in productListings.Take(exportRecordCount))
                {
                    recordsProcessed++;
                    if (this.Worker.CancellationPending)
                    {
                        ReportStatus(0, "Task cancelled.  Only " + recordsProcessed.ToString() + " product records were processed out of " + productListings.Count().ToString());
                        TaskStatus = TaskStatusEnum.Cancelled;
                        break;
                    }
                    if (recordsProcessed % progressUpdate == 0)
                        ReportStatus(0, recordsProcessed.ToString() + " Products processed");

                    try
                    {
                        // RakutenListing decides whether the listing has enough data; Initialized
                        // false means no row can be written.
                        RakutenListing rakutenListing = new RakutenListing(listing, General.ProcessorUserId, this.CurrentTaskRunDate);

                        if (rakutenListing.Initialized)
                        {
                            // A listing that was deactivated earlier for this same reason is
                            // switched back on once it builds, and the reason is cleared with
                            // null.
                            if (!listing.Active && listing.ProductListingStatusReasonId == unableToPopulateListingDetailsReasonId)
                            {
                                using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                                {
                                    repo.UpdateStatus(listing.ProductListingSalesChannelId, true, null, General.ProcessorUserId);
                                }
                            }
                            if (!WriteRecordToProductExportFile(rakutenListing))
                                AddError("An error occured while trying to write ProductListing " + rakutenListing.ProductListingId.ToString());
                        }
                        else if (String.IsNullOrEmpty(listing.MarketplaceSku) && listing.Active)
                        {
                            //  Deactivate listing that can not be initialized because it is missing required data - or - it doesn't
                            //  belong in the category that the source product assigned - price<90, missing image, ect.
                            using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                            {
                                repo.UpdateStatus(listing.ProductListingSalesChannelId, false, unableToPopulateListingDetailsReasonId, General.ProcessorUserId);
                            }
                        }

                    }
                    catch (Exception exc)
                    {
                        AddError("An error ocurred creating Rakuten Listing for ProductListingId " + listing.ProductListingId.ToString() + ": " + exc.GetBaseException().ToString() + "\r\n");
                    }
                }

                if (TaskStatus != TaskStatusEnum.Cancelled)
                {
                    // LastFileName takes the base worker's file name, not the name of this
                    // NewProducts export.
                    this.LastFileName = this.ExportFileNameAndExtension;
                    if (this.TaskIsFtp)
                    {
                        ReportStatus(0, "Writing file to FTP server");
                        // Unlike the price file, an upload failure here records an error and sends
                        // the failure email but leaves TaskStatus alone, so the run dates still
                        // advance.
                        if (fileExport.WriteFileToFtpServer())
                        {
                            ReportStatus(0, "Archiving file");
                            if (!ArchiveFile(fileExport.ExportFileNameAndExtension))
                            {
                                AddError("Failed to archive file " + fileExport.ExportFileNameAndExtension);
                            }
                        }
                        else
                        {
                            AddError("Failed to Write File to Server: " + fileExport.WriteFileToFtpServerError);
                            this.SendWriteToFtpFailedEmail(fileExport.ExportFileNameAndExtension, fileExport.WriteFileToFtpServerError);
                        }

                        // Runs after any FTP attempt, even a failed one. The count logged is every
                        // candidate passed in, including listings that were deactivated instead of
                        // written.
                        using (MarketplaceRepository repo = new MarketplaceRepository())
                        {
                            repo.LogRakutenFeed(fileExport.ExportFileNameAndExtension, "NewSku", productListings.Count(), General.ProcessorUserId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the new-product file with twenty column headers; WriteRecordToProductExportFile
        /// must append values in the same order. Returns false, with the error recorded, if the
        /// file cannot be created.
        /// </summary>
        private bool CreateProductExportFile()
        {
            string tabDelimiter = "\t";
            try
            {
                System.Text.StringBuilder exportData = null;
                exportData = new System.Text.StringBuilder();
                exportData.Append(RakutenNewProductFileDefinition.SellerIdHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.GtinHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.IsbnHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.MfgNameHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.MfgPartNoHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.AsinHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.SellerSkuHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.TitleHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.DescriptionHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.MainImageHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.AdditionalImagesHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.WeightHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.FeaturesHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.ListingPriceHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.MsrpHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.CategoryIdHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.KeywordsHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.ProductSetIdHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.ColorHeader + tabDelimiter);
                exportData.Append(RakutenNewProductFileDefinition.SizeHeader);
                // A false result from CreateFile is turned into an exception so both failure paths
                // end in the same catch.
                if (!this.fileExport.CreateFile(exportData.ToString()))
                    throw new Exception("Unable to create " + this.fileExport.ExportFilePathAndName);
            }
            catch (Exception exc)
            {
                AddError("An error occured while trying to create Export File: " + exc.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends one twenty-column row for a built listing. Returns false only when building or
        /// writing the row throws.
        /// </summary>
        private bool WriteRecordToProductExportFile(RakutenListing rakutenListing)
        {
            StringBuilder exportData = null;
            try
            {
                string tabDelimiter = "\t";
                exportData = new System.Text.StringBuilder();
                exportData.Append("YOUR_SELLER_ID" + tabDelimiter);
                exportData.Append(rakutenListing.UpcCode + tabDelimiter); //GTIN
                // Each column this feed leaves blank still needs its tab so later values stay
                // under the right header.
                exportData.Append(tabDelimiter ?? ""); //ISBN
                exportData.Append(rakutenListing.Manufacturer + tabDelimiter); //MFG Name
                exportData.Append(rakutenListing.ManufacturerPartNumber + tabDelimiter); //MFG Part No
                exportData.Append(tabDelimiter ?? ""); //ASIN
                exportData.Append(rakutenListing.SellerSku + tabDelimiter);
                exportData.Append(rakutenListing.ProductTitle.ToStringForTxtFile() + tabDelimiter);
                exportData.Append(rakutenListing.Description.ToStringForTxtFile() + tabDelimiter);
                exportData.Append(rakutenListing.MainImageUrl + tabDelimiter);
                exportData.Append(tabDelimiter ?? ""); //Additional image urls
                exportData.Append(rakutenListing.ShippingWeight.ToString() + tabDelimiter);
                exportData.Append(tabDelimiter ?? ""); //Features
                exportData.Append(rakutenListing.ListPrice.ToString() + tabDelimiter); //List Price
                exportData.Append((rakutenListing.Msrp.HasValue ? rakutenListing.Msrp.Value.ToString() : "") + tabDelimiter); //MSRP
                exportData.Append(rakutenListing.RakutenCategoryCode + tabDelimiter);
                exportData.Append(tabDelimiter ?? ""); //Keywords
                exportData.Append(tabDelimiter ?? ""); //ProductSetId
                exportData.Append(tabDelimiter ?? ""); //Color
                // Size is the last column, so no tab follows it.
                exportData.Append(""); //Size

                // The ProductListingId goes along with the row; the result of this call is not
                // checked.
                fileExport.WriteRowToFile(exportData.ToString(), rakutenListing.ProductListingId.ToString());
            }
            catch (Exception exc)
            {
                AddError("An error occured while writing Rakuten record to file for ProductListingId " + rakutenListing.ProductListingId.ToString() + ".<br />Error: " + exc.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends an HTML mail to each address in ExportNotification, split on semicolons. Any
        /// exception, including one raised by an empty entry from a trailing semicolon, makes it
        /// return false and sends nothing.
        /// </summary>
        private bool SendEmailMessage(string emailSubject, string emailBody)
        {
            try
            {
                System.Net.Mail.MailMessage myMail = new MailMessage();
                myMail.Subject = emailSubject;
                myMail.Body = emailBody.ToString();
                myMail.IsBodyHtml = true;
                foreach (string emailAddress in ExportNotification.Split(';'))
                    myMail.To.Add(emailAddress);

                myMail.From = new MailAddress("processor@mailer.example");
                // The parameterless SmtpClient takes its host and credentials from the
                // application's mail configuration.
                using (SmtpClient smtpServer = new SmtpClient())
                {
                    smtpServer.Send(myMail);
                }
                myMail.Dispose();

                myMail = null;
            }
            catch (Exception exc)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a price and inventory file from a fresh repository fetch, writing only when at
        /// least one listing has a MarketplaceSku. An exception marks the task Failed and returns
        /// false. Row write failures only downgrade the status to CompletedWithErrors in the
        /// finally block.
        /// </summary>
        private bool CreateExportFile()
        {
            ReportStatus(0, "Creating Rakuten Price & Inventory Export");
            List<spGetRakutenProductListings_Result> productListings = new List<spGetRakutenProductListings_Result>();
            System.Text.StringBuilder productListing = new System.Text.StringBuilder();

            bool errorsCreatingFile = false;
            string tabDelimiter = "\t";
            try
            {
                using (SalesChannelRespository repo = new SalesChannelRespository())
                {
                    productListings = repo.GetRakutenProductListings(TaskId, false, CurrentTaskRunDate, General.ProcessorUserId);
                }

                ReportStatus(0, "Creating export for " + productListings.Count().ToString() + " listings");

                //  Set total records to process
                exportTotalRecords = productListings.Count;

                int recordsProcessed = 0;
                // 1000 listings or fewer report every 100; larger sets report every 1000.
                int progressUpdate = (productListings.Count() <= 1000 ? 100 : 1000);
                if (productListings.Where(l => !string.IsNullOrEmpty(l.MarketplaceSku)).Any())
                {
                    //  Create the header row
                    productListing = new StringBuilder();
                    productListing.Append(this.defaultHeaderRow);
                    if (CreateFile(productListing.ToString()))
                    {
                        //  Write the header row to the file
                        productListing = new StringBuilder();
                        productListing.Append(RakutenInventoryFileDefinition.ListingIdHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.ProductIdHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.ProductIdTypeHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.ItemConditionHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.PriceHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.MapHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.MapTypeHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.QuantityHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.OfferExpeditedShippingHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.DescriptionHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.ShippingRateStandardHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.ShippingRateExpeditedHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.ShippingLeadTimeHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.OfferTwoDayShippingHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.ShippingRateTwoDayHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.OfferOneDayShippingHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.ShippingRateOneDayHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.OfferLocalDeliveryShippingRatesHeader + tabDelimiter);
                        productListing.Append(RakutenInventoryFileDefinition.ReferenceIdHeader);
                        if (!WriteRowToFile(productListing.ToString()))
                        {
                            AddError("An error occured while writing Rakuten header row to file");
                            errorsCreatingFile = true;
                        }

                        foreach (spGetRakutenProductListings_Result listing in productListings.Where(l => !string.IsNullOrEmpty(l.MarketplaceSku)))
                        {
                            recordsProcessed++;
                            if (this.Worker.CancellationPending)
                            {
                                ReportStatus(0, "Task cancelled.  Only " + recordsProcessed.ToString() + " Rakuten Listing updates were processed");
                                TaskStatus = TaskStatusEnum.Cancelled;
                                break;
                            }
                            if (recordsProcessed % progressUpdate == 0)
                                ReportStatus(0, recordsProcessed.ToString() + " Complete Product Listings processed");

                            productListing = new StringBuilder();
                            productListing.Append(tabDelimiter ?? "");
                            if (!WriteRowToFile(productListing.ToString()))
                                errorsCreatingFile = true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ReportStatus(0, "An error occurred while creating export file: " + exc.Message + " ----- BaseException: " + exc.GetBaseException().ToString());
                this.TaskStatus = TaskStatusEnum.Failed;
                return false;
            }
            finally
            {
                productListings = null;
                productListing = null;
                // Runs after the catch as well, so a run that threw and also had row write
                // failures ends as CompletedWithErrors rather than Failed.
                if (errorsCreatingFile)
                {
                    this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
            }

            return true;
        }

        /// <summary>
        /// Asks the repository to create this task's Rakuten listings, honouring ZeroQtyExport, and
        /// then assigns missing categories. Only a repository failure reaches the catch, because
        /// the category step handles its own errors.
        /// </summary>
        private bool CreateListingsExportData()
        {
            bool result = true;
            ReportStatus(0, "Creating Rakuten Product Listings");
            try
            {
                using (SalesChannelRespository repo = new SalesChannelRespository())
                {
                    repo.CreateRakutenInventoryListings(this.TaskId, this.ZeroQtyExport, this.CurrentTaskRunDate, General.ProcessorUserId);
                }

                AssignRakutenMarketplaceClassifications();
            }
            catch (Exception exc)
            {
                AddError("An error occured while trying to Create Rakuten Product Listings.<br />Error: " + exc.Message + "  --- Base Exception:" + exc.GetBaseException().ToString());
                result = false;
                // Failed also stops DoWorkNew from fetching listings and from moving the change
                // cutoff.
                TaskStatus = TaskStatusEnum.Failed;
            }

            return result;
        }

        /// <summary>
        /// Loads per-run settings; it must run before any export step. A failure marks the task
        /// Failed but DoWorkNew still continues, and the reason id stays unset so the new-product
        /// step is skipped.
        /// </summary>
        private void SetProperties()
        {
            // When the key is absent, FirstOrDefault gives a default pair, so the header row
            // becomes null and the price file starts with no header text.
            this.defaultHeaderRow = TaskParams.FirstOrDefault(p => p.Key.Equals("DefaultHeaderRow")).Value;

            // Reset on each run; DoWorkNew turns it back on only for scheduled runs whose
            // parameters ask for it.
            ZeroQtyExport = false;
            try
            {
                using (ProductListingRepository repo = new ProductListingRepository())
                {
                    // Needs exactly one reason with this description. None causes a null
                    // dereference and more than one makes SingleOrDefault throw; both land in the
                    // catch below.
                    unableToPopulateListingDetailsReasonId = repo.AllProductListingStatusReasons.Where(s => s.Description == "Unable to populate Listing details").SingleOrDefault().ProductListingStatusReasonId;
                }
            }
            catch (Exception exc)
            {
                AddError("An error occured while trying to get the listing status reason.<br />Error: " + exc.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
        }
        #endregion Private Methods
    }
}
