/*
 * Runs one pass of a job that pushes changed product listings to the Walmart marketplace as XML
 * feeds. DoWork loads settings, builds the channel's listing data and assigns missing categories.
 * It then reads the listings and splits them by which dates changed since the last successful
 * cutoff, handling price changes first, then inventory, then product details. Each
 * Create...Updates method turns listings into feed objects and appends them to shared lists, and
 * the matching CreateAndSubmit...Feed method cuts its list into batches, then serializes,
 * validates, saves, submits and logs each batch. Errors gather through AddError and are emailed at
 * the end, and the change cutoff moves forward only when the run neither failed nor was cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.OrderLibrary;
using Calvino.ProductLibrary;
using Calvino.ProductLibrary.Model;
using Calvino.IntegrationLibrary.Walmart;

using VaultDataLayer.Repositories;
using VaultDataLayer;
using VaultDbModel;

namespace SyteFen
{
    /// <summary>
    /// Task parameters, status reporting, the error list and the run dates are all inherited from
    /// the base worker. One instance holds the state of one run at a time: DoWork rebuilds the feed
    /// lists and client at its start and clears them in its finally block.
    /// </summary>
    public class WalmartListingUpdates : BLL.BaseWorker
    {
        /// <summary>
        /// Read from the WalmartSalesChannelId task parameter in SetProperties. It scopes listing
        /// creation, category lookup, promo deferral and the listing feed-error email to this one
        /// channel.
        /// </summary>
        private int WalmartSalesChannelId = 0;
        private string WalmartApiHost;

        /// <summary>
        /// Credentials and channel type come from the application settings in SetProperties, not
        /// from task parameters, and are handed to the web service client once per run.
        /// </summary>
        private string WalmartPrivateKey = "";
        private string WalmartConsumerId = "";
        private string WalmartConsumerChannelType = "";
        private string WalmartXsdPath = "";
        /// <summary>
        /// Folder and extension for the per-batch XML copies written by CreateXmlSavedFile; both
        /// are read from task parameters.
        /// </summary>
        private string ExportFilePath;
        private string ExportFileExtension;
        /// <summary>
        /// Byte limits passed to the XML validator. SetProperties fills them from task parameters,
        /// and each submit method then assigns the value for its own feed type before validating,
        /// so the last assignment before a validation call is the one that counts.
        /// </summary>
        private int MaxXMLItemFileSizePerFeed = 25000000;
        private int MaxXMLPriceAndInventoryFileSizePerFeed = 10000000;
        /// <summary>
        /// Batch size and the per-run cap on promo batches. Each submit method reassigns maxItems
        /// (15000 inventory, 5000 price and promo, 10000 product, 10 in test mode). maxIterations
        /// comes from the MaxFeedsPerHour parameter and limits only the promo feed.
        /// </summary>
        private int maxItems = 10000;
        private int maxIterations = 4;
        private int neededIterations = 1;

        /// <summary>
        /// Taken once at the start of DoWork and reused as the feed header date, the date on every
        /// feed log row, the argument to every FileExport, the cutoff stored for the next run and
        /// the base for deferred promo dates, so all records of one run share it.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Id of the status reason described as 'Unable to populate Listing details', looked up in
        /// SetProperties. Product updates use it to deactivate listings that cannot be filled, and
        /// DoWork's product filter uses it to select those listings again for a retry.
        /// </summary>
        private int? unableToPopulateListingDetailsReasonId;

        private WalmartXMLValidator _WalmartXmlValidator = null;

        private WalmartWebServiceClient _WalmartWebService = null;
        /// <summary>
        /// Feed entries collected by the Create...Updates methods and drained in batches by the
        /// CreateAndSubmit methods. DoWork creates them empty and nulls them in its finally block,
        /// so they are only valid during DoWork.
        /// </summary>
        private List<MPItem> ProductFeedItems = null;
        private List<itemPriceType> PriceFeedItems = null;
        private List<itemPriceType> PromoPriceFeedItems = null;
        private List<inventory> InventoryFeedItems = null;

        /// <summary>
        /// Built at the start of DoWork only to supply the export and archive paths for
        /// ArchiveExistingFiles; the per-batch XML files use their own FileExport objects.
        /// </summary>
        private BLL.FileExport fileExport = null;
        /// <summary>
        /// When true, feeds are cut into batches of 10 and listings are capped (50 for price and
        /// inventory, 10 for products). Files are still saved locally, but nothing is submitted to
        /// the web service or logged to the feed table, and each cap also adds an error entry.
        /// </summary>
        private bool testMode = false;


        public WalmartListingUpdates()
            : base()
		{

		}

        public WalmartListingUpdates(int exportTaskId, string exportDescription, bool zeroQty)
            : base()
        {

        }

        public override void DoWork()
        {
            // Captured before any work so that changes made while this run is busy carry a later
            // date than the cutoff saved at the end and are selected next time.
            CurrentTaskRunDate = DateTime.Now;
            fileExport = new BLL.FileExport(TaskName, CurrentTaskRunDate, false, TaskParams, ".xml");

            // The zero-quantity flag is read from the task parameters only for scheduled runs; an
            // unscheduled run keeps whatever ZeroQtyExport already holds. The value is passed
            // later to the repository call that builds the listing data.
            if (ScheduledExport)
            {
                string zeroQty = null;
                zeroQty = StringUtil.GetDictionaryValueByKey(TaskParams, "ZeroQtyExport");
                if (!string.IsNullOrEmpty(zeroQty) && StringUtil.ToBoolean(zeroQty, false))
                {
                    ZeroQtyExport = true;
                }
            }

            // Fresh lists each run. The submit calls below are guarded with Any(), so an empty
            // list skips that feed entirely without building a feed object.
            ProductFeedItems = new List<MPItem>();
            PriceFeedItems = new List<itemPriceType>();
            PromoPriceFeedItems = new List<itemPriceType>();
            InventoryFeedItems = new List<inventory>();

            List<spGetWalmartProductListings_Result> productListings = null;
            try
            {
                // SetProperties must run before the client is built, since the client takes the
                // host, consumer id, key and channel type it loads. If the status reason lookup
                // fails it rethrows into the catch below and every stage is skipped.
                SetProperties();
                _WalmartWebService = new WalmartWebServiceClient(this.WalmartApiHost, this.WalmartConsumerId, this.WalmartPrivateKey, this.WalmartConsumerChannelType);
                _WalmartXmlValidator = new WalmartXMLValidator();

                // A task that has never run gets a fixed starting date here so the later
                // assignments and comparisons have a value.
                if (!TaskLastRunDate.HasValue)
                {
                    TaskLastRunDate = new DateTime(2016, 3, 23);
                }

                // Marks the start of processing in the task status log.
                ReportStatus(Constants.TaskProcessingStatusCode.Info, "Processing " + TaskName);

                // Runs before any feed XML of this run is saved, using the paths of the FileExport
                // built above.
                ArchiveExistingFiles(fileExport.ExportFilePath, fileExport.ArchiveFilePath);

                // False means the listing data could not be built. The task is already marked
                // Failed at that point, so no listings are read and no feeds are sent.
                if (CreateListingsExportData())
                {
                    // A null result means the read failed and the status is already Failed. An
                    // empty list still runs every stage, and each stage finds nothing to send.
                    productListings = GetWalmartProductListings();

                    if (productListings != null)
                    {
                        // Only listings whose list price changed after the last successful cutoff
                        // and that already have a marketplace SKU. Ordering by ProductListingId
                        // keeps the batches in listing id order.
                        CreatePriceUpdates(productListings.Where(d => d.ListPriceModifyDate > TaskLastRunFileDate && !string.IsNullOrEmpty(d.MarketplaceSku)).OrderBy(e => e.ProductListingId).ToList());

                        // Cancellation is set inside the Create...Updates loops. Checking it
                        // before each submit keeps a cancelled stage, and every stage after it,
                        // from sending anything.
                        if (this.TaskStatus != BLL.TaskStatusEnum.Cancelled)
                        {
                            if (this.PriceFeedItems.Any())
                            {
                                // Regular prices are submitted before promo prices, and both are
                                // submitted before inventory and product lists are even built.
                                this.CreateAndSubmitPriceFeed();
                            }
                            if (this.PromoPriceFeedItems.Any())
                            {
                                this.CreateAndSubmitPromoPriceFeed();
                            }


                            // Inventory changes use the quantity modify date against the same
                            // cutoff, with the same SKU requirement and ordering as prices.
                            CreateInventoryUpdates(productListings.Where(d => d.QuantityModifyDate > TaskLastRunFileDate && !string.IsNullOrEmpty(d.MarketplaceSku)).OrderBy(e => e.ProductListingId).ToList());
                            if (this.TaskStatus != BLL.TaskStatusEnum.Cancelled)
                            {
                                if (this.InventoryFeedItems.Any())
                                {
                                    this.CreateAndSubmitInventoryFeed();
                                }

                                // Product changes take active listings, plus inactive ones whose
                                // status reason is the 'unable to populate' reason, so listings
                                // deactivated by an earlier run get another try. There is no SKU
                                // filter here because CreateProductUpdates handles listings that
                                // still lack one.
                                CreateProductUpdates(productListings.Where(
                                    d =>
                                        ((d.ProductModifyDate > TaskLastRunFileDate) &&
                                        (
                                            d.Active ||
                                            (!d.Active && d.ProductListingStatusReasonId == unableToPopulateListingDetailsReasonId && d.ProductModifyDate > TaskLastRunFileDate)
                                        ))
                                    ).OrderBy(e => e.ProductListingId).ToList());

                                if (this.TaskStatus != BLL.TaskStatusEnum.Cancelled)
                                {
                                    // This list also holds the offer-only items added during price
                                    // processing, which is why the product feed is submitted last.
                                    if (this.ProductFeedItems.Any())
                                    {
                                        this.CreateAndSubmitProductFeed();
                                    }
                                }
                            }
                        }

                        // Runs whenever listings were read, even after a cancelled stage, so feed
                        // errors recorded for this run date are still emailed before the error
                        // summary below.
                        this.CheckForFeedErrors();
                    }
                    else
                    {
                        // Reached when the listing read failed; the Failed status it set is kept
                        // by the finally block.
                        ReportStatus(Constants.TaskProcessingStatusCode.Info, "No export data to process");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors that escape a stage's own handlers end the run here. The finally block
                // still sends the error summary and resets state.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
            }
            finally
            {
                if (TaskErrors.Any())
                {
                    // The collected errors are formatted as an HTML list, one item per AddError
                    // call.
                    StringBuilder taskErrors = new System.Text.StringBuilder();
                    taskErrors.Append("Errors while performing " + TaskName + "<br />");
                    taskErrors.Append("<ul>");
                    foreach (string e in TaskErrors)
                    {
                        taskErrors.Append("<li>" + e + "</li>");
                    }
                    taskErrors.Append("</ul>");

                    // The same summary goes out twice: once through the standard error email and
                    // once directly to a fixed recipient list.
                    Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, this.TaskName, taskErrors.ToString());
                    Email.SendEmail("ops.one@company.example; ops.two@company.example", null, BLL.General.ProcessorEmailAddress, "Walmart Listing Update Errors", taskErrors.ToString(), false, null);

                    // A status set earlier (Failed, Cancelled or CompletedWithErrors) is kept;
                    // only an untouched Unkown status is replaced, with CompletedWithErrors when
                    // errors exist and Completed otherwise.
                    if (TaskStatus == BLL.TaskStatusEnum.Unkown)
                    {
                        TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == BLL.TaskStatusEnum.Unkown)
                {
                    TaskStatus = BLL.TaskStatusEnum.Completed;
                }

                // Advancing TaskLastRunFileDate moves the change cutoff used by the filters above.
                // After a failed or cancelled run it stays put, so the same changes are selected
                // again next time. TaskLastRunDate is updated in either case.
                if (TaskStatus != BLL.TaskStatusEnum.Failed && TaskStatus != BLL.TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
                TaskLastRunDate = CurrentTaskRunDate;
                // Releasing the client, validator and lists drops the run's data; all of them are
                // rebuilt at the start of the next DoWork.
                _WalmartWebService = null;
                _WalmartXmlValidator = null;
                ProductFeedItems = null;
                PriceFeedItems = null;
                PromoPriceFeedItems = null;
                InventoryFeedItems = null;
                productListings = null;
            }
        }

        /// <summary>
        /// Asks two repositories to email error counts for this run date: one is scoped to the
        /// channel and the task, the other covers the feed log. A failure here only adds an error,
        /// so it cannot stop the summary email in DoWork.
        /// </summary>
        private void CheckForFeedErrors()
        {
            try
            {
                using (ProductListingSalesChannelFeedErrorRepository rep = new ProductListingSalesChannelFeedErrorRepository())
                {
                    rep.SendEmailWithErrorCount(TaskName, WalmartSalesChannelId, CurrentTaskRunDate, BLL.General.ProcessorUserId, BLL.General.ProcessorEmailAddress, "ops.one@company.example; ops.two@company.example;");
                }
                using (WalmartFeedRepository rep = new WalmartFeedRepository())
                {
                    rep.SendEmailWithErrorCount(CurrentTaskRunDate, BLL.General.ProcessorUserId, BLL.General.ProcessorEmailAddress, "ops.one@company.example; ops.two@company.example;");
                }
            }
            catch (Exception ex)
            {
                // The full base exception text is kept so the summary email shows the underlying
                // cause.
                AddError("An issue occurred while attempting to email feed errors: " + ex.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Inventory batches are larger (15000) but must validate under a smaller byte limit
        /// (5000000) than price feeds. Both values are written to the shared fields, which is why
        /// the price methods assign the limit again before their own use.
        /// </summary>
        private void CreateAndSubmitInventoryFeed()
        {
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Creating & Submitting Inventory Feed(s)");
            int i = 0;

            maxItems = 15000;
            MaxXMLPriceAndInventoryFileSizePerFeed = 5000000;

            if (testMode)
            {
                maxItems = 10;
                AddError("TEST MODE: setting max items to 10");
            }

            try
            {
                // One feed object is reused for every batch and only Items is swapped, so every
                // batch of the run carries the same header date.
                InventoryFeed walmartInventoryFeedObject = new InventoryFeed();
                walmartInventoryFeedObject.InventoryHeader = new InventoryHeader();
                // With XmlSerializer, a property paired with a ...Specified flag is written only
                // when the flag is true, so the header date would be left out without it.
                walmartInventoryFeedObject.InventoryHeader.feedDate = CurrentTaskRunDate;
                walmartInventoryFeedObject.InventoryHeader.feedDateSpecified = true;

                // Batch count by ceiling division, not capped. For example, 32000 items at 15000
                // per batch give ceil(2.13) = 3 batches of 15000, 15000 and 2000, and zero items
                // give zero batches.
                i = (int)Math.Ceiling((decimal)(this.InventoryFeedItems.Count) / (decimal)maxItems);
                ReportStatus(Constants.TaskProcessingStatusCode.Info, i.ToString() + " Inventory Feed Iterations needed");

                for (int x = 0; x < i; x++)
                {
                    // Skip and Take select batch x. For x = 2 that is item 30000 onward, at most
                    // 15000 of them.
                    walmartInventoryFeedObject.Items = this.InventoryFeedItems.Skip(x * maxItems).Take(maxItems).ToArray();

                    string xmlFeedData = null;
                    try
                    {
                        ReportStatus(Constants.TaskProcessingStatusCode.Info, "Attempting to serialize inventory feed into string");
                        xmlFeedData = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Walmart.InventoryFeed>(walmartInventoryFeedObject);
                    }
                    catch (Exception ex)
                    {
                        // A serialization failure is recorded and the loop continues to validation
                        // for this batch with no XML.
                        AddError("An error occurred attempting to serialize inventory feed into string: " + ex.GetBaseException().ToString() + Environment.NewLine);
                    }

                    string message = null;
                    string documentId = null;
                    ReportStatus(Constants.TaskProcessingStatusCode.Info, "Attempting to validate inventory xml string");
                    // The validator gets the XML, the feed type name and the byte limit. On
                    // failure the ref message carries the reason, and the batch is neither saved
                    // nor sent.
                    if (_WalmartXmlValidator.ValidateXML(xmlFeedData, walmartInventoryFeedObject.GetType().Name, ref message, MaxXMLPriceAndInventoryFileSizePerFeed))
                    {
                        // The copy is saved before submission so the feed log row, whether
                        // Submitted or Failed, can name its local file.
                        string savedLocalFileName = CreateXmlSavedFile(xmlFeedData, "WalmartInventoryFeed_" + x.ToString());

                        if (!testMode)
                        {
                            string feedError = null;
                            string content = null;

                            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Submitting Inventory iteration " + x.ToString() + " to Walmart");
                            // The returned document id is the only success signal used. feedError
                            // and content are out values: content is reported as info, and
                            // feedError becomes an error.
                            documentId = _WalmartWebService.SendInventoryFeed(xmlFeedData, out feedError, out content, false);

                            if (!string.IsNullOrEmpty(content))
                            {
                                ReportStatus(Constants.TaskProcessingStatusCode.Info, "Content: " + content);
                            }
                            if (!string.IsNullOrEmpty(feedError))
                            {
                                AddError("An error occured sending Inventory Feed Iteration " + x.ToString() + ": " + feedError);
                            }
                            // A document id means the batch is logged as Submitted; without one it
                            // is logged as Failed through RecordFailedFeedCall. A feedError alone
                            // does not decide which of the two happens.
                            if (!string.IsNullOrEmpty(documentId))
                            {
                                ReportStatus(Constants.TaskProcessingStatusCode.Info, "WalmartInventoryFeed_" + x.ToString() + " DocumentId: " + documentId);
                                if (!testMode)
                                {
                                    try
                                    {
                                        using (WalmartFeedRepository rep = new WalmartFeedRepository())
                                        {
                                            // A failure to log does not undo the submission; it
                                            // only adds an error.
                                            rep.LogWalmartFeed("Inventory", documentId, savedLocalFileName, "Submitted", CurrentTaskRunDate, BLL.General.ProcessorUserId);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        AddError("An error occured logging Walmart Inventory Feed: " + ex.Message + " --- BASE EXCEPTION: " + ex.Message);
                                    }
                                }
                            }
                            else
                            {
                                AddError("DocumentId Is Null for Inventory Iteration " + x.ToString());
                                this.RecordFailedFeedCall("Inventory", savedLocalFileName);
                            }
                        }
                    }
                    else
                    {
                        // A batch that fails validation is skipped, and its listings are not
                        // deferred. Once the cutoff advances, they are selected again only if
                        // their dates change.
                        AddError("Failed to create Inventory feed due to Validation failure. Iteration " + x.ToString() + ".  ValidationMessage: " + message);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception that escapes the per-batch handling ends the remaining inventory
                // batches.
                AddError("An error occurred attempting to submit Inventory Feed(s) to Walmart: " + ex.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Promo prices use the same PriceFeed format as regular prices but are sent through a
        /// separate client call. This is the only feed whose batch count is capped by
        /// maxIterations; the overflow is pushed to the next run.
        /// </summary>
        private void CreateAndSubmitPromoPriceFeed()
        {
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Creating & Submitting Promo Price Feed(s)");
            int i = 0;

            maxItems = 5000;
            MaxXMLPriceAndInventoryFileSizePerFeed = 10000000;

            if (testMode)
            {
                maxItems = 10;
                AddError("TEST MODE: setting max items to 10");
            }

            try
            {
                // The header is set once; each batch below only replaces the Price array.
                PriceFeed walmartPricingFeedObject = new PriceFeed();
                walmartPricingFeedObject.PriceHeader = new feedHeaderType();
                walmartPricingFeedObject.PriceHeader.feedDate = CurrentTaskRunDate;
                walmartPricingFeedObject.PriceHeader.feedDateSpecified = true;

                // Batch count capped at maxIterations. For example, 23000 promo entries at 5000
                // per batch need ceil(4.6) = 5, but with maxIterations 4 only 4 batches (20000
                // entries) are sent here. Below the cap the plain ceiling is used.
                i = (int)Math.Ceiling((decimal)(this.PromoPriceFeedItems.Count) / (decimal)maxItems) >= maxIterations ? maxIterations : (int)Math.Ceiling((decimal)(this.PromoPriceFeedItems.Count) / (decimal)maxItems);
                ReportStatus(Constants.TaskProcessingStatusCode.Info, i.ToString() + " Promo Price Feed Iterations needed");
                for (int x = 0; x < i; x++)
                {
                    walmartPricingFeedObject.Price = this.PromoPriceFeedItems.Skip(x * maxItems).Take(maxItems).ToArray();

                    string xmlFeedData = null;
                    try
                    {
                        ReportStatus(Constants.TaskProcessingStatusCode.Info, "Attempting to serialize promo price feed into string");
                        xmlFeedData = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Walmart.PriceFeed>(walmartPricingFeedObject);
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occurred attempting to serialize promo price feed into string: " + ex.GetBaseException().ToString() + Environment.NewLine);
                    }

                    string message = null;
                    string documentId = null;
                    ReportStatus(Constants.TaskProcessingStatusCode.Info, "Attempting to validate promo price xml string");
                    if (_WalmartXmlValidator.ValidateXML(xmlFeedData, walmartPricingFeedObject.GetType().Name, ref message, MaxXMLPriceAndInventoryFileSizePerFeed))
                    {
                        // The saved copy is named by batch index, so batch 0 and batch 1 of one
                        // run get different files.
                        string savedLocalFileName = CreateXmlSavedFile(xmlFeedData, "WalmartPromoPriceFeed_" + x.ToString());

                        if (!testMode)
                        {
                            string feedError = null;
                            string content = null;

                            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Submitting Promo Price iteration " + x.ToString() + " to Walmart");
                            // Same result handling as the other feeds: the document id decides
                            // between Submitted and Failed logging.
                            documentId = _WalmartWebService.SendPromoFeed(xmlFeedData, out feedError, out content, false);

                            if (!string.IsNullOrEmpty(content))
                            {
                                ReportStatus(Constants.TaskProcessingStatusCode.Info, "Content: " + content);
                            }
                            if (!string.IsNullOrEmpty(feedError))
                            {
                                AddError("An error occured sending Promo Price Feed Iteration " + x.ToString() + ": " + feedError);
                            }
                            if (!string.IsNullOrEmpty(documentId))
                            {
                                ReportStatus(Constants.TaskProcessingStatusCode.Info, "WalmartPromoPricingFeed_" + x.ToString() + " DocumentId: " + documentId);
                                if (!testMode)
                                {
                                    try
                                    {
                                        using (WalmartFeedRepository rep = new WalmartFeedRepository())
                                        {
                                            rep.LogWalmartFeed("Promo", documentId, savedLocalFileName, "Submitted", CurrentTaskRunDate, BLL.General.ProcessorUserId);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        AddError("An error occured logging Walmart Promo Price Feed: " + ex.Message + " --- BASE EXCEPTION: " + ex.Message);
                                    }
                                }
                            }
                            else
                            {
                                AddError("DocumentId Is Null for Promo Price Iteration " + x.ToString());
                                this.RecordFailedFeedCall("Promo", savedLocalFileName);
                            }
                        }

                    }
                    else
                    {
                        // A failed validation skips only this batch; its entries are not part of
                        // the deferral below, which starts after the last batch the cap allowed.
                        AddError("Failed to create Promo Price feed due to Validation failure. Iteration " + x.ToString() + ".  ValidationMessage: " + message);
                    }
                }

                // the promo prices past the feeds allowed per hour go with the next run: their listings' price changes are dated after this run (the date holds whole seconds)
                using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                {
                    // Skip(i * maxItems) is empty unless the cap cut the batch count; in the
                    // example above it yields the last 3000 entries. maxItems still holds the
                    // promo batch size here because nothing in between reassigns it.
                    foreach (itemPriceType pending in this.PromoPriceFeedItems.Skip(i * maxItems))
                    {
                        // The item identifier is parsed as the ProductListingId. Bumping that
                        // listing's price date selects the whole listing again, so its regular
                        // price entries are rebuilt next run as well.
                        ProductListingSalesChannel listing = rep.FindByProductListingIdAndSalesChannelId(Convert.ToInt32(pending.itemIdentifier.Item), WalmartSalesChannelId);
                        listing.ListPriceModifyDate = CurrentTaskRunDate.AddSeconds(1);
                        listing.ObjectState = ObjectState.Modified;
                        rep.InsertOrUpdate(listing);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in building, sending or deferring ends this method with
                // one error; later stages in DoWork still run.
                AddError("An error occurred attempting to submit Promo Price Feed(s) to Walmart: " + ex.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Regular price batches hold 5000 entries each and are validated under 10000000 bytes.
        /// Assigning the shared size limit here keeps the smaller inventory limit from applying to
        /// prices.
        /// </summary>
        private void CreateAndSubmitPriceFeed()
        {
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Creating & Submitting Price Feed(s)");
            int i = 0;

            maxItems = 5000;
            MaxXMLPriceAndInventoryFileSizePerFeed = 10000000;

            if (testMode)
            {
                maxItems = 10;
                AddError("TEST MODE: setting max items to 10");
            }

            try
            {
                PriceFeed walmartPricingFeedObject = new PriceFeed();
                walmartPricingFeedObject.PriceHeader = new feedHeaderType();
                walmartPricingFeedObject.PriceHeader.feedDate = CurrentTaskRunDate;
                walmartPricingFeedObject.PriceHeader.feedDateSpecified = true;

                // Unlike promo, the count is not capped: 12001 entries give ceil(2.4002) = 3
                // batches.
                i = (int)Math.Ceiling((decimal)(this.PriceFeedItems.Count) / (decimal)maxItems);
                ReportStatus(Constants.TaskProcessingStatusCode.Info, i.ToString() + " Price Feed Iterations needed");
                for (int x = 0; x < i; x++)
                {
                    walmartPricingFeedObject.Price = this.PriceFeedItems.Skip(x * maxItems).Take(maxItems).ToArray();

                    string xmlFeedData = null;
                    try
                    {
                        ReportStatus(Constants.TaskProcessingStatusCode.Info, "Attempting to serialize price feed into string");
                        xmlFeedData = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Walmart.PriceFeed>(walmartPricingFeedObject);
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occurred attempting to serialize price feed into string: " + ex.GetBaseException().ToString() + Environment.NewLine);
                    }

                    string message = null;
                    string documentId = null;
                    ReportStatus(Constants.TaskProcessingStatusCode.Info, "Attempting to validate price xml string");
                    // This try sits inside the loop, so an exception while validating or sending
                    // one price batch is recorded and the remaining batches still run. In the
                    // other submit methods such an exception ends the loop.
                    try
                    {
                        if (_WalmartXmlValidator.ValidateXML(xmlFeedData, walmartPricingFeedObject.GetType().Name, ref message, MaxXMLPriceAndInventoryFileSizePerFeed))
                        {
                            string savedLocalFileName = CreateXmlSavedFile(xmlFeedData, "WalmartPriceFeed_" + x.ToString());

                            if (!testMode)
                            {
                                string feedError = null;
                                string content = null;

                                ReportStatus(Constants.TaskProcessingStatusCode.Info, "Submitting Price iteration " + x.ToString() + " to Walmart");
                                documentId = _WalmartWebService.SendPricingFeed(xmlFeedData, out feedError, out content, false);

                                if (!string.IsNullOrEmpty(content))
                                {
                                    ReportStatus(Constants.TaskProcessingStatusCode.Info, "Content: " + content);
                                }
                                if (!string.IsNullOrEmpty(feedError))
                                {
                                    AddError("An error occured sending Price Feed Iteration " + x.ToString() + ": " + feedError);
                                }
                                if (!string.IsNullOrEmpty(documentId))
                                {
                                    ReportStatus(Constants.TaskProcessingStatusCode.Info, "WalmartPricingFeed_" + x.ToString() + " DocumentId: " + documentId);
                                    if (!testMode)
                                    {
                                        try
                                        {
                                            using (WalmartFeedRepository rep = new WalmartFeedRepository())
                                            {
                                                rep.LogWalmartFeed("Price", documentId, savedLocalFileName, "Submitted", CurrentTaskRunDate, BLL.General.ProcessorUserId);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            AddError("An error occured logging Walmart Price Feed: " + ex.Message + " --- BASE EXCEPTION: " + ex.Message);
                                        }
                                    }
                                }
                                else
                                {
                                    AddError("DocumentId Is Null for Price Iteration " + x.ToString());
                                    // The feed type string passed here is also the type logged for
                                    // submitted price batches, so both outcomes share one type
                                    // name in the feed log.
                                    this.RecordFailedFeedCall("Price", savedLocalFileName);
                                }
                            }

                        }
                        else
                        {
                            AddError("Failed to create Price feed due to Validation failure. Iteration " + x.ToString() + ".  ValidationMessage: " + message + Environment.NewLine);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occurred attempting to validate the price xml string: " + ex.GetBaseException().ToString() + Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to submit Price Feed(s) to Walmart: " + ex.GetBaseException().ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Product batches hold 10000 items under a 25000000 byte limit, stored in its own field,
        /// so the price and inventory limit does not affect them.
        /// </summary>
        private void CreateAndSubmitProductFeed()
        {
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Creating & Submitting Product Feed(s)");
            int i = 0;

            maxItems = 10000;
            MaxXMLItemFileSizePerFeed = 25000000;

            if (testMode)
            {
                maxItems = 10;
                AddError("TEST MODE: setting max items to 10");
            }

            try
            {
                Calvino.IntegrationLibrary.Walmart.MPItemFeed walmartProductFeedObject = new Calvino.IntegrationLibrary.Walmart.MPItemFeed();
                walmartProductFeedObject.MPItemFeedHeader = new MPItemFeedHeader();
                walmartProductFeedObject.MPItemFeedHeader.feedDate = CurrentTaskRunDate;
                walmartProductFeedObject.MPItemFeedHeader.feedDateSpecified = true;

                i = (int)Math.Ceiling((decimal)(this.ProductFeedItems.Count) / (decimal)maxItems);
                ReportStatus(Constants.TaskProcessingStatusCode.Info, i.ToString() + " Product Feed Iterations needed");
                for (int x = 0; x < i; x++)
                {
                    // A batch may mix full product items from CreateProductUpdates with offer-only
                    // items from CreatePriceUpdates, since both were appended to the same list in
                    // that order.
                    walmartProductFeedObject.MPItem = this.ProductFeedItems.Skip(x * maxItems).Take(maxItems).ToArray();

                    string xmlFeedData = null;
                    try
                    {
                        ReportStatus(Constants.TaskProcessingStatusCode.Info, "Attempting to serialize product feed into string");
                        xmlFeedData = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Walmart.MPItemFeed>(walmartProductFeedObject);
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occurred attempting to serialize product feed into string: " + ex.GetBaseException().ToString() + Environment.NewLine);
                    }

                    string message = null;
                    string documentId = null;
                    ReportStatus(Constants.TaskProcessingStatusCode.Info, "Attempting to validate product xml string");
                    // The product feed is validated against its own larger limit field rather than
                    // the shared price and inventory one.
                    if (_WalmartXmlValidator.ValidateXML(xmlFeedData, walmartProductFeedObject.GetType().Name, ref message, this.MaxXMLItemFileSizePerFeed))
                    {
                        string savedLocalFileName = CreateXmlSavedFile(xmlFeedData, "WalmartProductFeed_" + x.ToString());

                        if (!testMode)
                        {
                            string feedError = null;
                            string content = null;

                            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Submitting Product iteration " + x.ToString() + " to Walmart");
                            documentId = _WalmartWebService.SendMPItemFeed(xmlFeedData, out feedError, out content, false);

                            if (!string.IsNullOrEmpty(content))
                            {
                                ReportStatus(Constants.TaskProcessingStatusCode.Info, "Content: " + content);
                            }
                            if (!string.IsNullOrEmpty(feedError))
                            {
                                AddError("An error occured sending Product Feed Iteration " + x.ToString() + ": " + feedError);
                            }
                            if (!string.IsNullOrEmpty(documentId))
                            {
                                ReportStatus(Constants.TaskProcessingStatusCode.Info, "WalmartPricingFeed_" + x.ToString() + " DocumentId: " + documentId);
                                if (!testMode)
                                {
                                    try
                                    {
                                        using (WalmartFeedRepository rep = new WalmartFeedRepository())
                                        {
                                            rep.LogWalmartFeed("Product", documentId, savedLocalFileName, "Submitted", CurrentTaskRunDate, BLL.General.ProcessorUserId);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        AddError("An error occured logging Walmart Product Feed: " + ex.Message + " --- BASE EXCEPTION: " + ex.Message + Environment.NewLine);
                                    }
                                }
                            }
                            else
                            {
                                AddError("DocumentId Is Null for Product Iteration " + x.ToString());
                                // Failed product batches are logged under the same feed type as
                                // submitted ones, with the local file name so the XML can be found
                                // again.
                                this.RecordFailedFeedCall("Product", savedLocalFileName);
                            }
                        }
                    }
                    else
                    {
                        AddError("Failed to create Item feed due to Validation failure. Iteration " + x.ToString() + ".  ValidationMessage: " + message + Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occurred attempting to submit Product Feed(s) to Walmart: " + ex.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Builds one inventory entry per listing in QuantityOnly mode. An entry that is not valid
        /// is skipped and its message recorded, and the per-listing try keeps one bad listing from
        /// blocking the others.
        /// </summary>
        private void CreateInventoryUpdates(List<spGetWalmartProductListings_Result> productListings)
        {
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Processing " + productListings.Count().ToString() + " Inventory Changes");
            int i = 0;
            // Progress interval by list size: 800 listings report every 100, 5000 every 500, 20000
            // every 2000.
            int reportStatusCount = productListings.Count() <= 1000 ? 100 : productListings.Count() <= 10000 ? 500 : 2000;

            // This local maxItems hides the field. It limits how many listings are read and equals
            // the whole list unless test mode caps it at 50.
            int maxItems = productListings.Count();
            if (testMode)
            {
                maxItems = 50;
                AddError("TEST MODE - only taking 50");
            }

            foreach (spGetWalmartProductListings_Result productListing in productListings.Take(maxItems))
            {
                i++;

                // Checked before each listing. On cancel the status becomes Cancelled and the loop
                // stops; DoWork then sends nothing further and keeps the old cutoff.
                if (this.Worker.CancellationPending)
                {
                    ReportStatus(Constants.TaskProcessingStatusCode.Info, 
                        "Task cancelled.  Only " + i.ToString() + " inventory records were processed out of " + productListings.Count().ToString());

                    this.TaskStatus = BLL.TaskStatusEnum.Cancelled;
                    break;
                }

                if (i % reportStatusCount == 0)
                {
                    ReportStatus(Constants.TaskProcessingStatusCode.Info, i.ToString() + " Inventory Changes processed");
                }

                try
                {
                    // The builder is given the mode, the processor user and the run date.
                    // Initialized, WalmartFeedInventory and its IsValid and Message decide what is
                    // kept.
                    Calvino.IntegrationLibrary.Walmart.WalmartListing walmartListing = new Calvino.IntegrationLibrary.Walmart.WalmartListing(productListing, "QuantityOnly", BLL.General.ProcessorUserId, CurrentTaskRunDate);
                    // Not being initialized only records an error; an inventory object, if one was
                    // produced, is still checked below.
                    if (!walmartListing.Initialized)
                    {
                        AddError("Walmart Listing not Initialized for Inventory Changes for ProductListingId " + productListing.ProductListingId.ToString());
                    }
                    if (walmartListing.WalmartFeedInventory != null)
                    {
                        if (!string.IsNullOrEmpty(walmartListing.WalmartFeedInventory.Message))
                        {
                            AddError("Walmart Inventory Item issue for Product Listing Id " + productListing.ProductListingId.ToString() + ": " + walmartListing.WalmartFeedInventory.Message + Environment.NewLine);
                        }
                        if (walmartListing.WalmartFeedInventory.IsValid)
                        {
                            this.InventoryFeedItems.Add(walmartListing.WalmartFeedInventory.WalmartInventoryObject);
                        }
                    }
                    else
                    {
                        AddError("Walmart Inventory not created for Product Liting Id " + productListing.ProductListingId.ToString());
                    }
                }
                catch (Exception ex)
                {
                    AddError("An error ocurred creating Walmart Listing for ProductListingId " + productListing.ProductListingId.ToString() + ": " + ex.GetBaseException().ToString() + Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Builds the PriceOnly view of each listing, which can yield several price entries. Each
        /// valid entry goes to the promo list or the regular list by its IsPromoPrice flag, and a
        /// valid offer-only item attached to an entry is queued for the product feed.
        /// </summary>
        private void CreatePriceUpdates(List<spGetWalmartProductListings_Result> productListings)
        {
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Processing " + productListings.Count().ToString() + " Price Changes");
            int i = 0;
            // Same progress intervals as inventory: 100, 500 or 2000 depending on whether the list
            // holds up to 1000, up to 10000 or more listings.
            int reportStatusCount = productListings.Count() <= 1000 ? 100 : productListings.Count() <= 10000 ? 500 : 2000;
            int maxItems = productListings.Count();
            if (testMode)
            {
                maxItems = 50;
                AddError("TEST MODE - only taking 50");
            }

            foreach (spGetWalmartProductListings_Result productListing in productListings.Take(maxItems))
            {
                i++;

                // Cancelling during price processing stops before any price feed is sent, since
                // DoWork checks the status right after this method returns.
                if (this.Worker.CancellationPending)
                {
                    ReportStatus(Constants.TaskProcessingStatusCode.Info,
                        "Task cancelled.  Only " + i.ToString() + " price records were processed out of " + productListings.Count().ToString());

                    this.TaskStatus = BLL.TaskStatusEnum.Cancelled;
                    break;
                }

                if (i % reportStatusCount == 0)
                {
                    ReportStatus(Constants.TaskProcessingStatusCode.Info, i.ToString() + " Prices Changes processed");
                }

                try
                {
                    Calvino.IntegrationLibrary.Walmart.WalmartListing walmartListing = new Calvino.IntegrationLibrary.Walmart.WalmartListing(productListing, "PriceOnly", BLL.General.ProcessorUserId, CurrentTaskRunDate);
                    if (!walmartListing.Initialized)
                    {
                        AddError("Walmart Listing not Initialized for Price Changes for ProductListingId " + productListing.ProductListingId.ToString());
                    }
                    if (walmartListing.WalmartFeedPrices != null)
                    {
                        foreach (WalmartFeedPrice price in walmartListing.WalmartFeedPrices)
                        {
                            if (!string.IsNullOrEmpty(price.Message))
                            {
                                AddError("Walmart Price Item issue for Product Listing Id " + productListing.ProductListingId.ToString() + ": " + price.Message + Environment.NewLine);
                            }
                            if (price.IsValid)
                            {
                                if (price.IsPromoPrice)
                                {
                                    this.PromoPriceFeedItems.Add(price.WalmartPriceObject);
                                }
                                else
                                {
                                    this.PriceFeedItems.Add(price.WalmartPriceObject);
                                }
                            }
                            // Checked separately from the price entry's own validity, so an
                            // offer-only item can be queued even when its price entry is not
                            // valid.
                            if (price.WalmartItemObjectWithOfferOnly != null && price.WalmartItemObjectWithOfferOnly.IsValid)
                            {
                                ProductFeedItems.Add(price.WalmartItemObjectWithOfferOnly.WalmartItemObject);
                            }
                        }
                    }
                    else
                    {
                        AddError("Walmart Prices not created for Product Liting Id " + productListing.ProductListingId.ToString());
                    }
                }
                catch (Exception ex)
                {
                    AddError("An error ocurred creating Walmart Listing for ProductListingId " + productListing.ProductListingId.ToString() + ": " + ex.GetBaseException().ToString());
                }
            }

        }

        /// <summary>
        /// Builds full product items and keeps the listing status in step with DoWork's filter. A
        /// listing that cannot be filled is deactivated with the 'unable to populate' reason, and
        /// one that carries that reason and initializes again is reactivated.
        /// </summary>
        private void CreateProductUpdates(List<spGetWalmartProductListings_Result> productListings)
        {
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Processing " + productListings.Count().ToString() + " Product Changes");
            int i = 0;
            // Product progress uses only two intervals: every 100 for up to 1000 listings,
            // otherwise every 500.
            int reportStatusCount = productListings.Count() <= 1000 ? 100 : 500;
            int maxItems = productListings.Count();
            if (testMode)
            {
                maxItems = 10;
                AddError("TEST MODE - only taking 10");
            }

            foreach (spGetWalmartProductListings_Result productListing in productListings.Take(maxItems))
            {
                i++;

                // Cancelling here stops the product feed from being sent, including the offer-only
                // items already queued by price processing.
                if (this.Worker.CancellationPending)
                {
                    ReportStatus(Constants.TaskProcessingStatusCode.Info,
                        "Task cancelled.  Only " + i.ToString() + " product records were processed out of " + productListings.Count().ToString());

                    this.TaskStatus = BLL.TaskStatusEnum.Cancelled;
                    break;
                }

                if (i % reportStatusCount == 0)
                {
                    ReportStatus(Constants.TaskProcessingStatusCode.Info, i.ToString() + " Product Changes processed");
                }

                try
                {
                    Calvino.IntegrationLibrary.Walmart.WalmartListing walmartListing = new Calvino.IntegrationLibrary.Walmart.WalmartListing(productListing, "Product", BLL.General.ProcessorUserId, CurrentTaskRunDate);
                    if (walmartListing.Initialized)
                    {
                        // Reactivates a listing that an earlier run deactivated for this reason,
                        // clearing the reason once the listing initializes again.
                        if (!productListing.Active && productListing.ProductListingStatusReasonId == unableToPopulateListingDetailsReasonId)
                        {
                            using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                            {
                                rep.UpdateStatus(productListing.ProductListingSalesChannelId, true, null, BLL.General.ProcessorUserId);
                            }
                        }


                        if (walmartListing.WalmartFeedItem != null)
                        {
                            if (!string.IsNullOrEmpty(walmartListing.WalmartFeedItem.Message))
                            {
                                AddError("Walmart Product Item issue for Product Listing Id " + productListing.ProductListingId.ToString() + ": " + walmartListing.WalmartFeedItem.Message + Environment.NewLine);
                            }
                            if (walmartListing.WalmartFeedItem.IsValid)
                            {
                                ProductFeedItems.Add(walmartListing.WalmartFeedItem.WalmartItemObject);
                            }
                        }
                        else
                        {
                            // Active here is the value read at the start of the run, not any
                            // status written earlier in this iteration. Only an active listing
                            // with no Walmart SKU is deactivated with the reason; others just get
                            // the error below.
                            if (string.IsNullOrEmpty(walmartListing.WalmartSku) && productListing.Active)
                            {
                                using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                                {
                                    rep.UpdateStatus(productListing.ProductListingSalesChannelId, false, unableToPopulateListingDetailsReasonId,  BLL.General.ProcessorUserId);
                                }
                            }
                            AddError("Walmart Feed Item is NULL for Product Listing Id " + productListing.ProductListingId.ToString() + Environment.NewLine);
                        }
                    }
                    else
                    {
                        // A listing that did not initialize and still has no marketplace SKU is
                        // deactivated with the reason, without an error entry. One that already
                        // has a SKU, or is already inactive, is left unchanged.
                        if (string.IsNullOrEmpty(productListing.MarketplaceSku) && productListing.Active)
                        {
                            using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                            {
                                rep.UpdateStatus(productListing.ProductListingSalesChannelId, false, unableToPopulateListingDetailsReasonId, BLL.General.ProcessorUserId);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddError("An error ocurred creating Walmart Listing for ProductListingId " + productListing.ProductListingId.ToString() + ": " + ex.GetBaseException().ToString() + Environment.NewLine);
                }
            }

        }

        /// <summary>
        /// Passes the task id and run date to the repository in one call and materializes the
        /// result. On failure it returns null and marks the task Failed, which DoWork reports as no
        /// export data.
        /// </summary>
        private List<spGetWalmartProductListings_Result> GetWalmartProductListings()
        {
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Getting Walmart Product Listings that need updating");
            List<spGetWalmartProductListings_Result> productListings = null;
            try
            {
                using (SalesChannelRespository rep = new SalesChannelRespository())
                {
                    productListings = rep.GetWalmartProductListings(this.TaskId, CurrentTaskRunDate).ToList();
                }
            }
            catch (Exception ex)
            {
                string BaseException = ex.GetBaseException().ToString();
                AddError("An error occured while attempting to FetchWalmartProductListings New Process. Error: " + ex.Message + ". Base Exception: " + BaseException + Environment.NewLine);
                this.TaskStatus = BLL.TaskStatusEnum.Failed;
            }
            return productListings;
        }

        #region TestMethods

        /// <summary>
        /// Calls the client for one item and its promo status, then serializes two hand-built price
        /// entries: one with no pricing and one with a single clearance price. Every result stays
        /// in locals, and nothing is sent as a feed.
        /// </summary>
        private void PerformTests()
        {
            string itemId = "259";
            string feedError = null;
            string contentTestSingle = _WalmartWebService.GetSingleItem(itemId, out feedError);
            string feedError2 = null;
            bool contentTest = _WalmartWebService.HasPromoPrices(itemId, out feedError2);

            itemPriceType testPriceObject = new itemPriceType();
            testPriceObject.itemIdentifier = new itemIdentifierType();
            testPriceObject.itemIdentifier.Item = "259";
            testPriceObject.itemIdentifier.ItemElementName = ItemChoiceType.sku;
            testPriceObject.pricingList = new pricingListType();
            testPriceObject.pricingList.replaceAll = true;

            string test = Calvino.EnterpriseLibrary.SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Walmart.itemPriceType>(testPriceObject);

            testPriceObject = new itemPriceType();
            testPriceObject.itemIdentifier = new itemIdentifierType();
            testPriceObject.itemIdentifier.Item = "328";
            testPriceObject.itemIdentifier.ItemElementName = ItemChoiceType.sku;
            testPriceObject.pricingList = new pricingListType();
            testPriceObject.pricingList.replaceAll = true;
            pricingType priceThings = new pricingType();
            priceThings.currentPrice = new Calvino.IntegrationLibrary.Walmart.price();
            priceThings.currentPrice.value = new moneyType();
            priceThings.currentPrice.value.amount = 65.27m;
            // The price is set twice, once as the decimal amount and once as its text form, and
            // the two are meant to match.
            priceThings.currentPrice.value.Value = "65.27";
            priceThings.currentPriceType = priceType.CLEARANCE;
            priceThings.currentPriceTypeSpecified = true;
            testPriceObject.pricingList.pricing = new pricingType[1] { priceThings };

            test = Calvino.EnterpriseLibrary.SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Walmart.itemPriceType>(testPriceObject);
        }

        /// <summary>
        /// Sends a promo feed holding one entry with replaceAll set and no pricing entries. The XML
        /// is neither validated nor saved, so the feed is logged as Submitted with no local file
        /// name.
        /// </summary>
        private void SubmitTestPromoDeleteFeed()
        {
            PriceFeed walmartPricingFeedObject = new PriceFeed();
            walmartPricingFeedObject.PriceHeader = new feedHeaderType();
            walmartPricingFeedObject.PriceHeader.feedDate = CurrentTaskRunDate;
            walmartPricingFeedObject.PriceHeader.feedDateSpecified = true;

            List<itemPriceType> testPriceObjects = new List<itemPriceType>();

            itemPriceType testPriceObject1 = new itemPriceType();
            testPriceObject1.itemIdentifier = new itemIdentifierType();
            testPriceObject1.itemIdentifier.Item = "435531";
            testPriceObject1.itemIdentifier.ItemElementName = ItemChoiceType.sku;
            testPriceObject1.pricingList = new pricingListType();
            testPriceObject1.pricingList.replaceAll = true;
            testPriceObjects.Add(testPriceObject1);

            walmartPricingFeedObject.Price = testPriceObjects.ToArray();

            string xmlFeedData = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Walmart.PriceFeed>(walmartPricingFeedObject);

            string feedError = null;
            string content = null;
            string documentId = null;

            // Goes straight to the promo call with the test mode setting ignored, because test
            // mode is only checked around logging.
            documentId = _WalmartWebService.SendPromoFeed(xmlFeedData, out feedError, out content, false);

            if (!string.IsNullOrEmpty(content))
            {
                ReportStatus(Constants.TaskProcessingStatusCode.Info, "Content: " + content);
            }
            if (!string.IsNullOrEmpty(feedError))
            {
                AddError("An error occured sending Pricing Feed: " + feedError);
            }
            if (!string.IsNullOrEmpty(documentId))
            {
                ReportStatus(Constants.TaskProcessingStatusCode.Info, "PricingFeed DocumentId: " + documentId);
                if (!testMode)
                {
                    try
                    {
                        using (WalmartFeedRepository rep = new WalmartFeedRepository())
                        {
                            rep.LogWalmartFeed("Promo", documentId, null, "Submitted", CurrentTaskRunDate, BLL.General.ProcessorUserId);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured logging Walmart Pricing Feed: " + ex.Message + " --- BASE EXCEPTION: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a three-entry promo feed without validation or a local file. Each entry is a
        /// REDUCED current price with a higher comparison price, effective 30 minutes from now and
        /// expiring 60 days later, in CREATE_OR_REPLACE mode.
        /// </summary>
        private void SubmitTestPromoFeed()
        {
            PriceFeed walmartPricingFeedObject = new PriceFeed();
            walmartPricingFeedObject.PriceHeader = new feedHeaderType();
            walmartPricingFeedObject.PriceHeader.feedDate = CurrentTaskRunDate;
            walmartPricingFeedObject.PriceHeader.feedDateSpecified = true;

            List<itemPriceType> testPriceObjects = new List<itemPriceType>();
            itemPriceType testPriceObject = new itemPriceType();
            testPriceObject.itemIdentifier = new itemIdentifierType();
            testPriceObject.itemIdentifier.Item = "175285";
            testPriceObject.itemIdentifier.ItemElementName = ItemChoiceType.sku;
            testPriceObject.pricingList = new pricingListType();
            testPriceObject.pricingList.replaceAll = true;
            pricingType priceThings = new pricingType();
            priceThings.currentPrice = new Calvino.IntegrationLibrary.Walmart.price();
            priceThings.currentPrice.value = new moneyType();
            priceThings.currentPrice.value.amount = 27.00m;
            priceThings.currentPrice.value.Value = "27.00";
            priceThings.currentPriceType = priceType.REDUCED;
            priceThings.currentPriceTypeSpecified = true;
            priceThings.comparisonPrice = new Calvino.IntegrationLibrary.Walmart.price();
            priceThings.comparisonPrice.value = new moneyType();
            priceThings.comparisonPrice.value.amount = 27.90m;
            priceThings.comparisonPrice.value.Value = "27.90";
            // The times come from the local clock and are converted to UTC before serialization,
            // so the window does not depend on the machine's time zone.
            priceThings.effectiveDate = DateTime.Now.AddMinutes(30).ToUniversalTime();
            priceThings.effectiveDateSpecified = true;
            priceThings.expirationDate = DateTime.Now.AddDays(60).ToUniversalTime();
            priceThings.expirationDateSpecified = true;
            priceThings.processMode = Calvino.IntegrationLibrary.Walmart.processModeType.CREATE_OR_REPLACE;
            priceThings.processModeSpecified = true;
            testPriceObject.pricingList.pricing = new pricingType[1] { priceThings };
            testPriceObjects.Add(testPriceObject);

            testPriceObject = new itemPriceType();
            testPriceObject.itemIdentifier = new itemIdentifierType();
            testPriceObject.itemIdentifier.Item = "435531";
            testPriceObject.itemIdentifier.ItemElementName = ItemChoiceType.sku;
            testPriceObject.pricingList = new pricingListType();
            testPriceObject.pricingList.replaceAll = true;
            priceThings = new pricingType();
            priceThings.currentPrice = new Calvino.IntegrationLibrary.Walmart.price();
            priceThings.currentPrice.value = new moneyType();
            priceThings.currentPrice.value.amount = 199.95m;
            priceThings.currentPrice.value.Value = "199.95";
            priceThings.currentPriceType = priceType.REDUCED;
            priceThings.currentPriceTypeSpecified = true;
            priceThings.comparisonPrice = new Calvino.IntegrationLibrary.Walmart.price();
            priceThings.comparisonPrice.value = new moneyType();
            priceThings.comparisonPrice.value.amount = 329.96m;
            priceThings.comparisonPrice.value.Value = "329.96";
            priceThings.effectiveDate = DateTime.Now.AddMinutes(30).ToUniversalTime();
            priceThings.effectiveDateSpecified = true;
            priceThings.expirationDate = DateTime.Now.AddDays(60).ToUniversalTime();
            priceThings.expirationDateSpecified = true;
            priceThings.processMode = Calvino.IntegrationLibrary.Walmart.processModeType.CREATE_OR_REPLACE;
            priceThings.processModeSpecified = true;
            testPriceObject.pricingList.pricing = new pricingType[1] { priceThings };
            testPriceObjects.Add(testPriceObject);

            testPriceObject = new itemPriceType();
            testPriceObject.itemIdentifier = new itemIdentifierType();
            testPriceObject.itemIdentifier.Item = "194763";
            testPriceObject.itemIdentifier.ItemElementName = ItemChoiceType.sku;
            testPriceObject.pricingList = new pricingListType();
            testPriceObject.pricingList.replaceAll = true;
            priceThings = new pricingType();
            priceThings.currentPrice = new Calvino.IntegrationLibrary.Walmart.price();
            priceThings.currentPrice.value = new moneyType();
            priceThings.currentPrice.value.amount = 71.56m;
            priceThings.currentPrice.value.Value = "71.56";
            priceThings.currentPriceType = priceType.REDUCED;
            priceThings.currentPriceTypeSpecified = true;
            priceThings.comparisonPrice = new Calvino.IntegrationLibrary.Walmart.price();
            priceThings.comparisonPrice.value = new moneyType();
            priceThings.comparisonPrice.value.amount = 80.00m;
            priceThings.comparisonPrice.value.Value = "80.00";
            priceThings.effectiveDate = DateTime.Now.AddMinutes(30).ToUniversalTime();
            priceThings.effectiveDateSpecified = true;
            priceThings.expirationDate = DateTime.Now.AddDays(60).ToUniversalTime();
            priceThings.expirationDateSpecified = true;
            priceThings.processMode = Calvino.IntegrationLibrary.Walmart.processModeType.CREATE_OR_REPLACE;
            priceThings.processModeSpecified = true;
            testPriceObject.pricingList.pricing = new pricingType[1] { priceThings };
            testPriceObjects.Add(testPriceObject);

            walmartPricingFeedObject.Price = testPriceObjects.ToArray();

            string xmlFeedData = SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Walmart.PriceFeed>(walmartPricingFeedObject);

            string feedError = null;
            string content = null;
            string documentId = null;

            // The result is handled the same way as the batch feeds, except that a missing
            // document id only goes unlogged rather than being recorded as a failed feed.
            documentId = _WalmartWebService.SendPromoFeed(xmlFeedData, out feedError, out content, false);

            if (!string.IsNullOrEmpty(content))
            {
                ReportStatus(Constants.TaskProcessingStatusCode.Info, "Content: " + content);
            }
            if (!string.IsNullOrEmpty(feedError))
            {
                AddError("An error occured sending Pricing Feed: " + feedError);
            }
            if (!string.IsNullOrEmpty(documentId))
            {
                ReportStatus(Constants.TaskProcessingStatusCode.Info, "PricingFeed DocumentId: " + documentId);
                if (!testMode)
                {
                    try
                    {
                        using (WalmartFeedRepository rep = new WalmartFeedRepository())
                        {
                            rep.LogWalmartFeed("Promo", documentId, null, "Submitted", CurrentTaskRunDate, BLL.General.ProcessorUserId);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured logging Walmart Pricing Feed: " + ex.Message + " --- BASE EXCEPTION: " + ex.Message);
                    }
                }
            }
        }
        #endregion TestMethods


        /// <summary>
        /// The single gate before the feed stages; its result is exactly the result of the
        /// listing-data step below.
        /// </summary>
        private bool CreateListingsExportData()
        {
            bool rv = true;

            rv = CreateWalmartInventoryFile();

            return rv;
        }

        /// <summary>
        /// Calls the repository's CreateWalmartInventoryListings with the task, channel,
        /// zero-quantity flag, run date and user, then fills missing marketplace categories. Only a
        /// failure in the repository call returns false, because category assignment catches its
        /// own errors.
        /// </summary>
        private bool CreateWalmartInventoryFile()
        {
            bool rv = true;
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Creating Walmart Inventory File");

            try
            {
                using (SalesChannelRespository rep = new SalesChannelRespository())
                {
                    rep.CreateWalmartInventoryListings(this.TaskId, WalmartSalesChannelId, this.ZeroQtyExport, CurrentTaskRunDate, BLL.General.ProcessorUserId);
                }
                // Categories are assigned after the listing data is built and before listings are
                // read in DoWork, so listings classified here can be read in the same run.
                this.AssignWalmartMarketplaceClassifications();
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to CreateWalmartInventoryFile.<br />Error: " + ex.Message + ". Base Exception: " + ex.GetBaseException().ToString());
                rv = false;
                // Marking Failed here keeps DoWork's finally from advancing the cutoff, so the
                // same changes are retried next run.
                TaskStatus = BLL.TaskStatusEnum.Failed;
            }

            return rv;
        }

        /// <summary>
        /// Gives each channel listing without a marketplace classification one from the product
        /// service and writes it back. A listing whose lookup fails or returns nothing is left
        /// unclassified, and only an error or info line is added.
        /// </summary>
        private void AssignWalmartMarketplaceClassifications()
        {
            ReportStatus(Constants.TaskProcessingStatusCode.Info, "Assigning Walmart Categories");

            List<ProductListingSalesChannel> productListingSalesChannels = null;
            ThirdPartyMarketplaceProductService thirdPartyMarketplaceProductService = new ThirdPartyMarketplaceProductService(BLL.General.ProcessorUserId);

            try
            {
                using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                {
                    // The list is materialized before the repository is disposed, so the loop
                    // below works on a snapshot while each update opens its own repository.
                    productListingSalesChannels = rep.FindUndefinedMarketplaceClassificationListingsBySalesChannelId(WalmartSalesChannelId).ToList();
                }
                ReportStatus(Constants.TaskProcessingStatusCode.Info, "Assigning Walmart categories for " + productListingSalesChannels.Count().ToString() + " listings");
                int i = 0;

                foreach (ProductListingSalesChannel psc in productListingSalesChannels)
                {
                    i++;
                    // Progress is reported every 100 listings regardless of list size.
                    if (i % 100 == 0)
                    {
                        ReportStatus(Constants.TaskProcessingStatusCode.Info, i.ToString() + " records processed");
                    }

                    string errorMessage = null;
                    MarketplaceProductClassification marketplaceProductClassification = null;
                    try
                    {
                        // Reading .Value on MarketplaceId or SourceProductId throws when either is
                        // null. The surrounding try turns that into an error for this listing, and
                        // the loop continues.
                        marketplaceProductClassification = thirdPartyMarketplaceProductService.GetWalmartMarketplaceClassification(psc.ProductListingId, psc.SalesChannel.MarketplaceId.Value, psc.ProductListing.ProductParentId, psc.ProductListing.EtilizeProductId, psc.ProductListing.EtilizeCategoryId, psc.SourceProductId.Value, out errorMessage);
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured attempting to get MarketplaceClassification for ProductListingId " + psc.ProductListingId.ToString() + ": " + ex.Message);
                    }
                    // A message from the service is reported as info, not as an error, so it does
                    // not by itself make the run end with errors.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ReportStatus(Constants.TaskProcessingStatusCode.Info, "MarketplaceClassification issue for ProductListingId " + psc.ProductListingId.ToString() + ": " + errorMessage);
                    }

                    if (marketplaceProductClassification != null)
                    {
                        try
                        {
                            // Each update opens its own repository inside its own try, so a failed
                            // write is logged and the other listings continue.
                            using (ProductListingSalesChannelRepository rep = new ProductListingSalesChannelRepository())
                            {
                                rep.UpdateMarketplaceClassification(psc.ProductListingId, psc.SalesChannelId, marketplaceProductClassification.ClassificationCode, marketplaceProductClassification.MarketplaceProductClassificationId, BLL.General.ProcessorUserId);
                            }
                        }
                        catch (Exception)
                        {
                            AddError("An error occured attempting to update MarketplaceClassification for ProductListingId " + psc.ProductListingId.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while trying to Assign Walmart Category.  Error: " + ex.Message);
            }
            finally
            {
                thirdPartyMarketplaceProductService = null;
            }
        }

        /// <summary>
        /// Reads the channel id, paths and limits from the task parameters and the credentials from
        /// the application settings, then looks up the status reason id. DoWork calls it before
        /// creating the web service client, which uses these values.
        /// </summary>
        private void SetProperties()
        {
            #region Walmart

            // A missing parameter gives a null value, which Convert.ToInt32 turns into 0, while a
            // non-numeric value throws into DoWork's catch. With MaxFeedsPerHour missing,
            // maxIterations is 0, so the promo feed sends no batches and defers every entry.
            WalmartSalesChannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals("WalmartSalesChannelId")).Value);
            WalmartPrivateKey = Properties.Settings.Default.WalmartPrivateKey;
            WalmartApiHost = Properties.Settings.Default.WalmartApiUrl;
            WalmartConsumerChannelType = Properties.Settings.Default.WalmartConsumerChannelType;
            WalmartConsumerId = Properties.Settings.Default.WalmartConsumerId;
            WalmartXsdPath = TaskParams.FirstOrDefault(p => p.Key.Equals("XsdFilePath")).Value;
            // MaxItemsPerFeed and both size limits are loaded here, but each submit method assigns
            // its own values before use.
            maxItems = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals("MaxItemsPerFeed")).Value);
            maxIterations = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals("MaxFeedsPerHour")).Value);
            ExportFilePath = TaskParams.FirstOrDefault(p => p.Key.Equals("ExportFilePath")).Value;
            ExportFileExtension = TaskParams.FirstOrDefault(p => p.Key.Equals("ExportFileExtension")).Value;
            MaxXMLItemFileSizePerFeed = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals("MaxXMLItemFileSizePerFeed")).Value);
            MaxXMLPriceAndInventoryFileSizePerFeed = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals("MaxXMLPriceAndInventoryFileSizePerFeed")).Value);
            #endregion

            #region Calvino
            try
            {
                using (ProductListingRepository rep = new ProductListingRepository())
                {
                    // SingleOrDefault throws if more than one reason has this description, and
                    // with none the property access on its null result throws. Either way the
                    // catch below fails the task.
                    unableToPopulateListingDetailsReasonId = rep.AllProductListingStatusReasons.Where(s => s.Description == "Unable to populate Listing details").SingleOrDefault().ProductListingStatusReasonId;
                }
            }
            catch(Exception ex)
            {
                string msg = ex.Message;
                AddError("An error occured while trying to get the 'Unable to populate Listing details' status reason. Error: " + msg);
                TaskStatus = BLL.TaskStatusEnum.Failed;
                // Rethrown so that DoWork's catch stops the run before the web service client is
                // created.
                throw;
            }
            #endregion
        }

        /// <summary>
        /// Writes one batch's XML through a FileExport built from the task name, run date, export
        /// path, batch name and extension, and returns the file name with extension for the feed
        /// log. A failed save marks the run CompletedWithErrors but still returns the name, so the
        /// batch is submitted and logged anyway.
        /// </summary>
        public string CreateXmlSavedFile(string xmlString, string localFileName)
        {
            BLL.FileExport savedFile = new BLL.FileExport(TaskName, CurrentTaskRunDate, ExportFilePath, localFileName, ExportFileExtension);

            try
            {
                if (!savedFile.CreateFile(xmlString))
                {
                    AddError("An error occured attempting to save local XML file " + savedFile.ExportFilePathAndName);
                    // CompletedWithErrors keeps DoWork's finally from replacing the status, but
                    // the cutoff still advances, since only Failed and Cancelled hold it back.
                    TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
                }
            }
            catch (Exception)
            {
                AddError("An error occured attempting to save local XML file " + savedFile.ExportFilePathAndName);
                TaskStatus = BLL.TaskStatusEnum.CompletedWithErrors;
            }
            return savedFile.ExportFileNameAndExtension;
        }

        /// <summary>
        /// Logs a batch that received no document id as a Failed feed row with its local file. If
        /// the log call returns an id, a FeedAPI_Failure error is attached to that row under the
        /// feed type. Any exception is recorded as an error so the calling submit loop carries on.
        /// </summary>
        private void RecordFailedFeedCall(string feedType, string localFileName)
        {
            try
            {
                int? id = null;
                using (WalmartFeedRepository rep = new WalmartFeedRepository())
                {
                    id = rep.LogWalmartFeed(feedType, null, localFileName, "Failed", CurrentTaskRunDate, BLL.General.ProcessorUserId);
                }
                if (id.HasValue)
                {
                    // A second repository instance inserts the error; the row id returned by the
                    // first call is what links the error to the failed feed row.
                    using (WalmartFeedRepository rep = new WalmartFeedRepository())
                    {
                        rep.InsertFeedError(id.Value, null, "FeedAPI_Failure", feedType, null, "The web service didn't return a documentId for this XML Iteration.");
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure in either logging step lands here with the feed type and local file
                // name, so the batch can still be traced from the summary email.
                AddError("An error occured logging Walmart " + feedType + " Feed: " + localFileName + " --- BASE EXCEPTION: " + ex.Message);
            }
        }

    }
}
