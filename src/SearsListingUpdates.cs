/*
 * Sends price, quantity and new-listing updates for the "Sears" sales channel to the marketplace
 * web service as XML feeds, and records each submission the service accepts. DoWork drives the
 * run. SetProperties resolves the channel id, then CreateListingsExportData prepares the channel's
 * listing data in the database. Changed listings then go to CreateAndSendQtyPriceUpdatesXmlFile,
 * and listings reported as new go to CreateAndSendContentMatchingXmlFile. CreateXmlSavedFile keeps
 * a local copy of every sent feed in the export folder. The shared fields CurrentTaskRunDate,
 * SalesChannelId and fileExport are set by DoWork before the other methods use them, and the
 * errors collected through AddError decide the final task status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using VaultDbModel;
using VaultDataLayer;
using VaultDataLayer.Enums;
using VaultDataLayer.Repositories;
using Calvino.EnterpriseLibrary;
using SyteFen.BLL;
using Calvino.ProductLibrary.BLL;
using SyteFen.MarketplaceProcessor.Sears;
using Calvino.IntegrationLibrary.Sears;
using RestSharp;

namespace SyteFen
{
    /// <summary>
    /// Worker built on BaseWorker. Its inherited TaskLastRunDate is the start of the change window,
    /// and a listing is only considered when one of its modify dates is at or after that moment.
    /// </summary>
    public class SearsListingUpdates : BaseWorker
    {
        /// <summary>
        /// Id of the channel named "Sears", filled by SetProperties. If no channel of that name is
        /// found it stays at the int default of 0, and the repository calls then run with 0.
        /// </summary>
        private int SalesChannelId;
        /// <summary>
        /// Captured once at the start of DoWork and reused for XML file names, feed log entries and
        /// the next last-run date, so all output of one run carries the same timestamp.
        /// </summary>
        private DateTime CurrentTaskRunDate;
        /// <summary>
        /// Export target created in DoWork. Its ExportFilePath is also the folder where
        /// CreateXmlSavedFile writes the XML copies of each sent feed.
        /// </summary>
        private FileExport fileExport;

        public SearsListingUpdates() : base()
        {
        }

        public SearsListingUpdates(int exportTaskId, string exportDescription, bool zeroQty)
            : base()
        {
        }

        /// <summary>
        /// Runs the whole job and ends by settling TaskStatus. Exceptions from the steps are caught
        /// here and become a Failed status instead of propagating to the caller.
        /// </summary>
        public override void DoWork()
        {
            // Taken before any query runs. A record changed while the job is running has a modify
            // date at or after this value, so the next run's window still includes it.
            CurrentTaskRunDate = DateTime.Now;
            fileExport = new FileExport(TaskName, CurrentTaskRunDate, false, TaskParams, ".txt");
            List<ProductListingSalesChannel> ListingList = new List<ProductListingSalesChannel>();
            List<spGetNewSearsProductListings_Result> newListings = null;

            // The zero-quantity flag is read from the task parameters only for scheduled runs.
            // This code can switch the flag on but never off, and the flag is later passed to
            // CreateSearsInventoryListings.
            if(ScheduledExport){
                string zeroQtyString = null;

                zeroQtyString = StringUtil.GetDictionaryValueByKey(TaskParams, "ZeroQtyExport");
                if(!string.IsNullOrEmpty(zeroQtyString) && StringUtil.ToBoolean(zeroQtyString, false)){ 
                    ZeroQtyExport = true;
                }
             }

            try
            {
                // Must run before CreateListingsExportData and the update query, because both pass
                // SalesChannelId to the database. An exception here lands in the catch below and
                // fails the task.
                SetProperties();
                // When the task has never run, the window falls back to a fixed starting date, so
                // the first run picks up everything changed since then.
                if (!TaskLastRunDate.HasValue)
                    TaskLastRunDate = new DateTime(2016, 3, 23);

                ReportStatus(0, "Processing " + TaskName);
                //Archive any existing files
                ArchiveExistingFiles(fileExport.ExportFilePath, fileExport.ArchiveFilePath);

                // If preparing the listing data throws, that method has already logged the error,
                // set Failed and returned false, and both feeds are skipped.
                if (CreateListingsExportData())
                {
                    //Check for changes to Product Listings and Export
                    using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                    {
                        // Listings whose price or quantity changed since the last run. The send
                        // method re-checks the quantity and price dates of each listing
                        // separately.
                        ListingList = repo.AllProductListingPriceAndQtyUpdatesForSalesChannel(TaskLastRunDate.Value, SalesChannelId).ToList<ProductListingSalesChannel>();
                    }
                    if (ListingList != null && ListingList.Any())
                    {
                        if (CreateAndSendQtyPriceUpdatesXmlFile(ListingList))
                        {
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No new Price/Qty Updates to process");
                    }

                    // New listings are fetched by date alone; this call gets no channel id.
                    using (SalesChannelRespository repo = new SalesChannelRespository())
                    {
                        newListings = repo.GetNewSearsProductListings(TaskLastRunDate.Value);
                    }

                    if (newListings != null && newListings.Any())
                    {
                        if (CreateAndSendContentMatchingXmlFile(newListings))
                        {
                        }
                    }
                    else
                    {
                        ReportStatus(0, "No new listings to process");
                    }

                }


            }
            catch (Exception ex)
            {
                // Only the exception message is kept in the error list; the base exception and
                // stack trace are not added here.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
                TaskStatus = TaskStatusEnum.Failed;
            }
            finally
            {

                // Every error collected during the run goes into one HTML list in a single error
                // email. This includes per-listing errors that did not stop the job.
                if (TaskErrors.Any())
                {
                    StringBuilder errorList = new StringBuilder();
                    errorList.Append("Errors while performing " + TaskName + "<br />");
                    errorList.Append("<ul>");
                    foreach (var error in TaskErrors)
                    {
                        errorList.Append("<li>" + error + "</li>");
                    }
                    errorList.Append("</ul>");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(SyteFen.BLL.General.ProcessorName, TaskName, errorList.ToString());
                    // A status is only replaced while it is still Unkown, so Failed or
                    // CompletedWithErrors set by an earlier step is kept.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }

                // After a Failed run both last-run dates stay unchanged, so the next run examines
                // the same window again. Any other outcome, including CompletedWithErrors, moves
                // the window start to this run's start time.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = CurrentTaskRunDate;
                    TaskLastRunDate = CurrentTaskRunDate;
                }
                ListingList = null;
            }
        }

        /// <summary>
        /// Saves a sent feed as an .xml file in the export folder. The name is the feed name
        /// followed by the run time in yyyyMMdd_HHmmss form, so the copies from one run differ only
        /// in their prefix. Returns true only when CreateFile reports success.
        /// </summary>
        public bool CreateXmlSavedFile(string xmlString, string feedName)
        {
            bool response = false;
            string xmlFileName = string.Format("{0}_{1:yyyyMMdd_HHmmss}", feedName, CurrentTaskRunDate);
            FileExport xmlFile = new FileExport(TaskName, CurrentTaskRunDate, fileExport.ExportFilePath, xmlFileName, ".xml"); 
            try
            {
                // A false return and an exception from CreateFile are handled alike: an error
                // naming the full path is logged and the task is marked CompletedWithErrors.
                if (!xmlFile.CreateFile(xmlString))
                {
                    AddError("An error occured attempting to save local XML file " + xmlFile.ExportFilePathAndName);
                    TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    response = true;
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured attempting to save local XML file " + xmlFile.ExportFilePathAndName);
                TaskStatus = TaskStatusEnum.CompletedWithErrors;
            }
            return response;
        }

        /// <summary>
        /// Builds two feeds from the changed listings, one for pricing and one for store inventory,
        /// and sends them in that order through one client. A listing can land in either feed, both
        /// or neither, depending on which of its modify dates fall in the window. An error while
        /// building one listing is logged and that listing is skipped. A send that throws, or
        /// returns no document id, marks the task Failed. The method returns false only when an
        /// exception escapes those inner handlers.
        /// </summary>
        private bool CreateAndSendQtyPriceUpdatesXmlFile(List<ProductListingSalesChannel> productListings)
        {
            ReportStatus(0, "Processing " + productListings.Count().ToString() + " Price/Qty Updates");
            string xmlString = null;

            SearsWebServiceClient searsClient = new SearsWebServiceClient();
            Calvino.IntegrationLibrary.Sears.StoreInventory.storeinventory storeInventory = new Calvino.IntegrationLibrary.Sears.StoreInventory.storeinventory();
            Calvino.IntegrationLibrary.Sears.ProductPricing.pricingfeed pricingFeed = new Calvino.IntegrationLibrary.Sears.ProductPricing.pricingfeed();
            List<Calvino.IntegrationLibrary.Sears.StoreInventory.itemtype> inventoryList = new List<Calvino.IntegrationLibrary.Sears.StoreInventory.itemtype>();
            List<Calvino.IntegrationLibrary.Sears.ProductPricing.pricingitemtype> pricingList = new List<Calvino.IntegrationLibrary.Sears.ProductPricing.pricingitemtype>();

            try
            {
                int cntr = 0;
                // Progress is reported every 100 records for lists of up to 1000 listings and
                // every 1000 records above that. With 2500 listings, messages appear at 1000 and
                // 2000.
                int cntrMsgNum = productListings.Count() <= 1000 ? 100 : 1000;

                foreach (ProductListingSalesChannel listing in productListings)
                {
                    cntr++;
                    if ((cntr % cntrMsgNum) == 0)
                    {
                        ReportStatus(0, cntr.ToString() + " records processed");
                    }
                    // Quantity is included only when it changed in the window and its modify date
                    // differs from CreateDate, so a listing whose quantity date equals its
                    // creation date is left out of this feed.
                    if (listing.QuantityModifyDate >= TaskLastRunDate && listing.QuantityModifyDate != listing.CreateDate)
                    {
                        //if the listing is not Active then we don't need to know it's current Qty
                        if (!listing.Active && !(listing.StatusModifyDate >= TaskLastRunDate))
                            continue;
                        // Reached by active listings, and by inactive listings whose status
                        // changed in the window. The continue above skips the rest of the loop
                        // body, so a skipped listing also gets no price check below.
                        try
                        {
                            Calvino.IntegrationLibrary.Sears.StoreInventory.itemtype newItemListing = new Calvino.IntegrationLibrary.Sears.StoreInventory.itemtype();
                            newItemListing.itemid = listing.ProductListingId.ToString();
                            // Every item is sent with a single location, using a fixed location
                            // id, with pickup-now turned off.
                            Calvino.IntegrationLibrary.Sears.StoreInventory.locationtype itemLocation = new Calvino.IntegrationLibrary.Sears.StoreInventory.locationtype();
                            itemLocation.locationid = "884631062";
                            itemLocation.pickupnoweligible = false;
                            // An inactive listing is sent with quantity "0", which is how a
                            // deactivation inside the window reaches the inventory feed.
                            itemLocation.quantity = (listing.Active) ? listing.Quantity.ToString() : "0";
                            newItemListing.locations = new Calvino.IntegrationLibrary.Sears.StoreInventory.locationtype[] { itemLocation };

                            inventoryList.Add(newItemListing);
                        }
                        catch(Exception ex)
                        {
                            AddError("An error occured attempting to add ProductListingId " + listing.ProductListingId + " to pricing feed. " + ex.Message + "  --- BaseException: " + ex.GetBaseException().ToString());
                        }
                    }

                    // Same window test as for quantity, applied to the list price. The inactive
                    // check is repeated for listings that did not pass through the quantity block.
                    if (listing.ListPriceModifyDate >= TaskLastRunDate && listing.ListPriceModifyDate != listing.CreateDate)
                    {
                        //if the listing is not Active then we don't need to know it's current Qty
                        if (!listing.Active && !(listing.StatusModifyDate >= TaskLastRunDate))
                            continue;
                        try
                        {
                            Calvino.IntegrationLibrary.Sears.ProductPricing.pricingitemtype newPricingListing = new Calvino.IntegrationLibrary.Sears.ProductPricing.pricingitemtype();
                            newPricingListing.itemid = listing.ProductListingId.ToString();
                            // Prices are chosen in this order: MAP if present, otherwise MSRP if
                            // present, otherwise the list price alone. For example, Map 50 with
                            // ListPrice 40 gives a standard price of 50 and a sale at 40 flagged
                            // BelowMAPdisplayMSRP. Map 30 with ListPrice 40 gives a standard price
                            // of 40 and AtorAboveMAP.
                            if (listing.Map.HasValue)
                            {
                                // Only a MAP strictly above the list price opens a sale. An equal
                                // MAP and list price go to the else branch and are sent without a
                                // sale.
                                if (listing.Map.Value > listing.ListPrice)
                                {
                                    newPricingListing.standardprice = listing.Map.Value;
                                    newPricingListing.sale = new Calvino.IntegrationLibrary.Sears.ProductPricing.saletype();
                                    newPricingListing.sale.saleprice = listing.ListPrice;
                                    // The sale window starts when the item is built, not at
                                    // CurrentTaskRunDate, and ends 60 days later.
                                    newPricingListing.sale.salestartdate = DateTime.Now;
                                    newPricingListing.sale.saleenddate = DateTime.Now.AddDays(60);
                                    newPricingListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ProductPricing.mappriceindicatortype.BelowMAPdisplayMSRP;
                                    newPricingListing.mappriceindicatorSpecified = true;
                                }
                                else
                                {
                                    newPricingListing.standardprice = listing.ListPrice;
                                    newPricingListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ProductPricing.mappriceindicatortype.AtorAboveMAP;
                                }
                            }
                            else if(listing.Msrp.HasValue)
                            {
                                // Without a MAP, an MSRP above the list price becomes the standard
                                // price, and the list price becomes a 60-day sale. MSRP 60 with
                                // ListPrice 45 gives a standard price of 60 and a sale at 45.
                                if (listing.Msrp.Value > listing.ListPrice)
                                {
                                    newPricingListing.standardprice = listing.Msrp.Value;
                                    newPricingListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ProductPricing.mappriceindicatortype.AtorAboveMAP;
                                    newPricingListing.sale = new Calvino.IntegrationLibrary.Sears.ProductPricing.saletype();
                                    newPricingListing.sale.saleprice = listing.ListPrice;
                                    newPricingListing.sale.salestartdate = DateTime.Now;
                                    newPricingListing.sale.saleenddate = DateTime.Now.AddDays(60);
                                }
                                else
                                {
                                    newPricingListing.standardprice = listing.ListPrice;
                                    newPricingListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ProductPricing.mappriceindicatortype.AtorAboveMAP;
                                }
                            }
                            else
                            {
                                // With neither MAP nor MSRP, the list price is sent as the
                                // standard price with no sale.
                                newPricingListing.standardprice = listing.ListPrice;
                                newPricingListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ProductPricing.mappriceindicatortype.AtorAboveMAP;
                            }
                            
                            pricingList.Add(newPricingListing);
                        }
                        catch (Exception ex)
                        {
                            AddError("An error occured attempting to add ProductListingId " + listing.ProductListingId + " to inventory feed. " + ex.Message + "  --- BaseException: " + ex.GetBaseException().ToString());
                        }

                    }
                }

                string documentId = null;
                string feedStatus = null;
                string contentMatchResult = null;

                // The pricing feed is sent before the inventory feed. Each send has its own catch,
                // so a failure in one does not prevent the other.
                if (pricingList.Any())
                {
                    ReportStatus(0, "Sending Pricing Feed for " + pricingList.Count().ToString() + " products");
                    try
                    {
                        pricingFeed.fbmpricing = pricingList.ToArray();
                        xmlString = Calvino.EnterpriseLibrary.SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Sears.ProductPricing.pricingfeed>(pricingFeed);
                        // Adds the default namespace to the root tag through a plain string
                        // replacement. This only takes effect when the serialized root appears
                        // exactly as the bare tag.
                        xmlString = xmlString.Replace("<pricing-feed>", "<pricing-feed xmlns=\"http://seller.marketplace.sears.com/pricing/v5\">");
                        // The client fills feedStatus and contentMatchResult through ref
                        // parameters. A non-empty feedStatus is logged as an error but does not
                        // change TaskStatus; a missing document id does.
                        documentId = searsClient.SendPricingFeed(xmlString, ref feedStatus, ref contentMatchResult);

                        if (!string.IsNullOrEmpty(contentMatchResult))
                            ReportStatus(0, "Content: " + contentMatchResult);

                        if (!string.IsNullOrEmpty(feedStatus))
                            AddError("An error occured sending Pricing Feed: " + feedStatus);

                        // Only a returned document id is written to the feed log, as "Pricing"
                        // with status "Submitted" and this run's timestamp.
                        if (!string.IsNullOrEmpty(documentId))
                        {
                            ReportStatus(0, "PricingFeed DocumentId: " + documentId);
                            try
                            {
                                using (SearsFeedRepository repo = new SearsFeedRepository())
                                {
                                    repo.LogSearsFeed("Pricing", documentId, "Submitted", CurrentTaskRunDate, SyteFen.BLL.General.ProcessorUserId);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure to write the feed log only adds an error. The feed has
                                // already been sent, so the run ends as CompletedWithErrors unless
                                // something else failed.
                                AddError("An error occured logging Sears Feed: " + ex.Message + " --- BASE EXCEPTION: " + ex.Message);
                            }
                        }
                        else
                        {
                            AddError("DocumentId Is Null");
                            TaskStatus = TaskStatusEnum.Failed;
                        }
                        // The local copy is written whether or not a document id came back. It is
                        // not written when serialization or the send throws.
                        CreateXmlSavedFile(xmlString, "PricingFeed");
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured attempting to send Pricing Feed: " + ex.Message + "  --- BaseException: " + ex.GetBaseException().ToString());
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }

                // Cleared so that the document id, status and content result from the pricing send
                // cannot carry over into the inventory messages below.
                documentId = null;
                feedStatus = null;
                contentMatchResult = null;
                xmlString = null;

                // The inventory feed follows the same steps as the pricing feed: serialize, add
                // the namespace, send, log the document id, then save a local copy.
                if(inventoryList.Any())
                {
                    ReportStatus(0, "Sending Inventory Feed for " + inventoryList.Count().ToString() + " products");
                    try
                    {
                        storeInventory.item = inventoryList.ToArray();
                        xmlString = Calvino.EnterpriseLibrary.SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Sears.StoreInventory.storeinventory>(storeInventory);
                        // Namespace added by string replacement on the bare root tag, in the same
                        // way as for the pricing feed.
                        xmlString = xmlString.Replace("<store-inventory>", "<store-inventory xmlns=\"http://seller.marketplace.sears.com/catalog/v7\">");
                        documentId = searsClient.SendInventoryFeed(xmlString, ref feedStatus, ref contentMatchResult);

                        if (!string.IsNullOrEmpty(contentMatchResult))
                            ReportStatus(0, "Content: " + contentMatchResult);

                        if (!string.IsNullOrEmpty(feedStatus))
                            AddError("An error occured sending Inventory Feed: " + feedStatus);

                        if (!string.IsNullOrEmpty(documentId))
                        {
                            ReportStatus(0, "InventoryFeed DocumentId: " + documentId);
                            try
                            {
                                using(SearsFeedRepository repo = new SearsFeedRepository())
                                {
                                    // Logged under "Inventory" so that entries from the two feeds
                                    // of one run can be told apart.
                                    repo.LogSearsFeed("Inventory", documentId, "Submitted", CurrentTaskRunDate, SyteFen.BLL.General.ProcessorUserId);
                                }
                                
                            }
                            catch (Exception ex)
                            {
                                AddError("An error occured logging Sears Feed: " + ex.Message + " --- BASE EXCEPTION: " + ex.Message);
                            }
                        }
                        else
                        {
                            AddError("DocumentId Is Null");
                            TaskStatus = TaskStatusEnum.Failed;
                        }
                        // Saved with the "InventoryFeed" prefix; the file name otherwise matches
                        // the pricing copy from the same run.
                        CreateXmlSavedFile(xmlString, "InventoryFeed");
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured attempting to send Inventory Feed: " + ex.Message + "  --- BaseException: " + ex.GetBaseException().ToString());
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only by exceptions outside the per-listing and per-feed handlers, such
                // as one thrown while iterating. The method then returns false.
                string s = ex.Message;
                return false;
            }
            finally
            {
                // Drops the references to the built feeds and lists, whichever path the method
                // took.
                xmlString = null;
                storeInventory = null;
                inventoryList = null;
                pricingFeed = null;
                pricingList = null;
            }
            return true;
        }

        private void TestXmlGet()
        {
            try
            {
                RestClient request = new RestClient("https://seller.marketplace.sears.com/SellerPortal/api/reports/");
                RestRequest request2 = new RestRequest("contentMatch/v1/?email={email}&password={password}&fromDate={fromDate}&toDate={toDate}",Method.GET);
                request2.AddUrlSegment("email", "seller@company.example");
                request2.AddUrlSegment("password", "<password>");
                request2.AddUrlSegment("fromDate", "2016-03-25");
                request2.AddUrlSegment("toDate", "2016-03-25");
                IRestResponse response = request.Execute(request2);
                if (response != null)
                { 
                    if (!string.IsNullOrEmpty(response.ErrorMessage))
                    {
                        string errorMessage = response.ErrorMessage;
                    }
                    else
                    {
                        string result = response.Content;
                    }
                }

            }
            catch (Exception err)
            {

            }
        }

        /// <summary>
        /// Builds one catalog feed that submits new listings for content matching. Each item
        /// carries the marketplace sku, brand, manufacturer part number and UPC as identifiers,
        /// plus pack quantity, stock quantity, condition, price and an upsert action. Listings
        /// without a UPC are left out. Sending, the document id check, feed logging and the local
        /// XML copy follow the same steps as the pricing and inventory feeds.
        /// </summary>
        private bool CreateAndSendContentMatchingXmlFile(List<spGetNewSearsProductListings_Result> newListings)
        {
            ReportStatus(0, "Create " + newListings.Count().ToString() + " new listings");

            try
            {
                SearsWebServiceClient searsClient = new SearsWebServiceClient();
                int cntr = 0;
                // Progress is reported every 100 records for up to 1000 listings and every 1000
                // above that, as in the update feeds.
                int cntrMsgNum = newListings.Count() <= 1000 ? 100 : 1000;


                Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.catalogfeed catalogFeed = new Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.catalogfeed();
                catalogFeed.fbmcatalog = new Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.fbmcatalogtype();
                List<Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.itemtype> contentMatchingList = new List<Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.itemtype>();

                foreach (spGetNewSearsProductListings_Result newListing in newListings)
                {
                    cntr++;
                    if ((cntr % cntrMsgNum) == 0)
                    {
                        ReportStatus(0, cntr.ToString() + " records processed");
                    }
                    // A listing with a null or empty UPC is skipped without logging an error, so
                    // it simply does not appear in the feed.
                    if (!string.IsNullOrEmpty(newListing.Upc))
                    {
                        try
                        {
                            Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.itemtype itemListing = new Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.itemtype();
                            itemListing.itemid = newListing.ProductListingId.ToString();
                            itemListing.keyidentifier = new Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.keyidentifiertype();
                            itemListing.keyidentifier.ssin = newListing.MarketplaceSku;
                            itemListing.keyidentifier.brandmmnupctype = new Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.brandmmnupctype();
                            itemListing.keyidentifier.brandmmnupctype.brand = newListing.BrandName;
                            itemListing.keyidentifier.brandmmnupctype.manufacturermodelnumber = newListing.MfgPartNo;
                            itemListing.keyidentifier.brandmmnupctype.upc = newListing.Upc;
                            itemListing.itempackqty = newListing.PackageQty;
                            // The ...Specified flag follows the XmlSerializer convention for
                            // optional value-type members and marks the condition as present.
                            itemListing.condition = Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.conditiontype.New;
                            itemListing.conditionSpecified = true;
                            itemListing.conditionimageurl = new Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.imagetype();
                            // The condition image is sent with an empty url, and the condition
                            // note is a fixed text.
                            itemListing.conditionimageurl.url = "";
                            itemListing.conditionnote = "New Item";
                            // Order prep time and shipping restrictions come from the shared
                            // SearsContentMatching settings, not from the listing, so every item
                            // gets the same values.
                            itemListing.orderpreptime = SearsContentMatching.OrderPrepTime;
                            itemListing.shippingrestrictions = SearsContentMatching.ShippingRestrictions;
                            itemListing.itemqty = newListing.Quantity.ToString();
                            itemListing.itemaction = new Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.itemactiontype();
                            // Every item is sent with the upsert choice of the action type. The
                            // delete choice is never chosen here.
                            itemListing.itemaction.Item = Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.upsertordeletetype.upsert;

                            // Same price selection as the pricing feed. For example, Map 50 with
                            // ListPrice 40 gives a standard price of 50 and a 60-day sale at 40
                            // flagged BelowMAPdisplayMSRP.
                            if(newListing.Map.HasValue)
                            {
                                if (newListing.Map.Value > newListing.ListPrice)
                                {
                                    itemListing.standardprice = newListing.Map.Value;
                                    itemListing.sale = new Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.saletype();
                                    itemListing.sale.saleprice = newListing.ListPrice;
                                    itemListing.sale.salestartdate = DateTime.Now;
                                    itemListing.sale.saleenddate = DateTime.Now.AddDays(60);
                                    itemListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.mappriceindicatortype.BelowMAPdisplayMSRP;
                                    itemListing.mappriceindicatorSpecified = true;
                                }
                                else
                                {
                                    itemListing.standardprice = newListing.ListPrice;
                                    itemListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.mappriceindicatortype.AtorAboveMAP;
                                }
                            }
                            else if (newListing.Msrp.HasValue)
                            {
                                // Without a MAP, an MSRP above the list price becomes the standard
                                // price, and the list price is offered as a 60-day sale.
                                if (newListing.Msrp.Value > newListing.ListPrice)
                                {
                                    itemListing.standardprice = newListing.Msrp.Value;
                                    itemListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.mappriceindicatortype.AtorAboveMAP;
                                    itemListing.sale = new Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.saletype();
                                    itemListing.sale.saleprice = newListing.ListPrice;
                                    itemListing.sale.salestartdate = DateTime.Now;
                                    itemListing.sale.saleenddate = DateTime.Now.AddDays(60);
                                }
                                else
                                {
                                    itemListing.standardprice = newListing.ListPrice;
                                    itemListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.mappriceindicatortype.AtorAboveMAP;
                                }
                            }
                            else
                            {
                                itemListing.standardprice = newListing.ListPrice;
                                itemListing.mappriceindicator = Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.mappriceindicatortype.AtorAboveMAP;
                            }

                            contentMatchingList.Add(itemListing);
                        }
                        catch (Exception ex)
                        {
                            // A failure while building one item is logged with its
                            // ProductListingId, and the loop moves on to the next listing.
                            AddError("An error occured attempting to add ProductListingId " + newListing.ProductListingId + " to catalog feed. " + ex.Message + "  --- BaseException: " + ex.GetBaseException().ToString());
                        }
                    }

                }


                string documentId = null;
                string feedStatus = null;
                string contentMatchResult = null;

                //Send XML file
                if (contentMatchingList.Any())
                {
                    ReportStatus(0, "Sending Content Matching Feed for " + contentMatchingList.Count().ToString() + " products");
                    try
                    {
                        // All collected items go into the single fbmcatalog element of the feed.
                        catalogFeed.fbmcatalog.items = contentMatchingList.ToArray();
                        string xmlString = Calvino.EnterpriseLibrary.SerializationUtil.XmlSerialize<Calvino.IntegrationLibrary.Sears.ContentMatchingFbm.catalogfeed>(catalogFeed);
                        // Adds the default namespace to the root tag by string replacement, which
                        // only matches the bare tag.
                        xmlString = xmlString.Replace("<catalog-feed>", "<catalog-feed xmlns=\"http://seller.marketplace.sears.com/catalog/v1\">");
                        documentId = searsClient.SendContentMatchingFeed(xmlString, ref feedStatus, ref contentMatchResult);

                        if (!string.IsNullOrEmpty(contentMatchResult))
                            ReportStatus(0, "Content: " + contentMatchResult);

                        if (!string.IsNullOrEmpty(feedStatus))
                            AddError("An error occured sending Content Matching Feed: " + feedStatus);

                        // Without a document id the task is marked Failed. With one, the
                        // submission is logged under "ContentMatching".
                        if (!string.IsNullOrEmpty(documentId))
                        {
                            ReportStatus(0, "Content Matching DocumentId: " + documentId);
                            try
                            {
                                using (SearsFeedRepository repo = new SearsFeedRepository())
                                {
                                    repo.LogSearsFeed("ContentMatching", documentId, "Submitted", CurrentTaskRunDate, SyteFen.BLL.General.ProcessorUserId);
                                }
                            }
                            catch (Exception ex)
                            {
                                AddError("An error occured logging Sears Feed: " + ex.Message + " --- BASE EXCEPTION: " + ex.Message);
                            }
                        }
                        else
                        {
                            AddError("DocumentId Is Null");
                            TaskStatus = TaskStatusEnum.Failed;
                        }
                        // The local copy is saved with the "ContentMatching" prefix whether or not
                        // a document id came back.
                        CreateXmlSavedFile(xmlString, "ContentMatching");
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured attempting to send Content Matching Feed: " + ex.Message + "  --- BaseException: " + ex.GetBaseException().ToString());
                        TaskStatus = TaskStatusEnum.Failed;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only by exceptions outside the inner handlers; the method then returns
                // false.
                string s = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes each new listing as one tab-delimited row to the export file. The columns follow
        /// the 31-column order of the header that CreateExportFile builds for
        /// "SearsNewProductListings". A row that the file object refuses to write stops the method
        /// with false. A row that throws is logged, and the loop continues with the next listing.
        /// </summary>
        private bool WriteToExportFile(List<spGetNewSearsProductListings_Result> newListings)
        {
            try
            {
                ReportStatus(0, "Processing " + newListings.Count().ToString() + " new product listings");
                int cntr = 0;
                // Progress is reported every 100 rows for up to 1000 listings and every 1000 rows
                // above that.
                int cntrMsgNum = newListings.Count() <= 1000 ? 100 : 1000;
                foreach (spGetNewSearsProductListings_Result newListing in newListings)
                {
                    cntr++;
                    if ((cntr % cntrMsgNum) == 0)
                    {
                        ReportStatus(0, cntr.ToString() + " records processed");
                    }
                    try
                    {
                        string delimiter = "\t";
                        StringBuilder newRow = new StringBuilder();
                        newRow.Append(newListing.ProductListingId.ToString() + delimiter);
                        newRow.Append(newListing.Upc + delimiter); //Item Id/SCA/Web MPC/UPC
                        newRow.Append(newListing.MarketplaceSku + delimiter);
                        newRow.Append(newListing.PackageQty + delimiter);
                        // Column 5 (tax code) is left blank. Columns 8 and 9 (display path and
                        // url) are left blank below.
                        newRow.Append(delimiter);
                        newRow.Append(newListing.MfgPartNo + delimiter);
                        newRow.Append(newListing.BrandName + delimiter);
                        newRow.Append(delimiter);
                        newRow.Append(delimiter);
                        // When MAP is above the list price, columns 10 to 15 hold: MAP as the
                        // price, the list price as the sale price, a sale window from today to
                        // tomorrow, MSRP if it is above the list price, and "Strict". For example,
                        // Map 50, ListPrice 40 and Msrp 60 give 50.00, 40.00, the two dates, 60.00
                        // and Strict.
                        if (newListing.Map.HasValue && newListing.Map.Value > newListing.ListPrice)
                        {
                            // The N2 format uses the current culture and includes group
                            // separators, so 1234.5 is written as "1,234.50" under en-US.
                            newRow.Append(newListing.Map.Value.ToString("N2") + delimiter);
                            newRow.Append(newListing.ListPrice.ToString("N2") + delimiter);
                            newRow.Append(DateTime.Now.ToString("yyyy-MM-dd") + delimiter);
                            newRow.Append(DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + delimiter);
                            newRow.Append(((newListing.Msrp.HasValue && newListing.Msrp.Value > newListing.ListPrice) ? newListing.Msrp.Value.ToString("N2") : "") + delimiter);
                            newRow.Append("Strict" + delimiter);
                        }
                        else
                        {
                            // Otherwise only the list price is written, plus MSRP when it is above
                            // the list price. The sale and indicator columns stay blank, so a row
                            // always has six cells in this block.
                            newRow.Append(newListing.ListPrice.ToString("N2") + delimiter);
                            newRow.Append(delimiter);
                            newRow.Append(delimiter);
                            newRow.Append(delimiter);
                            newRow.Append(((newListing.Msrp.HasValue && newListing.Msrp.Value > newListing.ListPrice) ? newListing.Msrp.Value.ToString("N2") : "") + delimiter);
                            newRow.Append(delimiter);
                        }
                        // The three shipping-cost columns, 16 to 18, are left blank.
                        newRow.Append(delimiter);
                        newRow.Append(delimiter);
                        newRow.Append(delimiter);
                        // Column 19 holds the shared shipping restrictions and column 20 the
                        // condition "New". Columns 21 and 22 (notes and image url) follow empty.
                        newRow.Append(SearsContentMatching.ShippingRestrictions + delimiter);
                        newRow.Append("New" + delimiter);
                        newRow.Append(delimiter);
                        newRow.Append(delimiter);
                        // Column 23 holds the inventory quantity.
                        newRow.Append(newListing.Quantity.ToString() + delimiter);
                        // Int plus string concatenates to "48\t", which fills order prep time in
                        // column 24. "N" fills the FBS item flag in column 25.
                        newRow.Append(48 + delimiter);
                        newRow.Append("N" + delimiter);
                        // These five delimiters leave columns 26 to 30 blank. The final empty
                        // string is column 31, with no trailing tab, so a row has 30 tabs, the
                        // same as the header.
                        newRow.Append(delimiter);
                        newRow.Append(delimiter);
                        newRow.Append(delimiter);
                        newRow.Append(delimiter);
                        newRow.Append(delimiter);
                        newRow.Append("");

                        // The ProductListingId is passed along with the row text. A false return
                        // ends the method at once, and the remaining listings are not written.
                        if (!fileExport.WriteRowToFile(newRow.ToString(),newListing.ProductListingId.ToString()))
                        {
                            AddError("An error occured while writing Sears new product listing for ProductListingId " + newListing.ProductListingId.ToString());
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        AddError("An error occured while writing record to file for ProductListingId " + newListing.ProductListingId.ToString() + ": " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while Writing to Sears New Listings Export File:   --- Base Exception:" + ex.GetBaseException().ToString());
                TaskStatus = TaskStatusEnum.Failed;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts the export file with a header row chosen by TaskName. "SearsNewProductListings"
        /// gets 31 tab-separated column names from SearsContentMatching.
        /// "SearsProductListingsUpdates" and any other name get an empty header. Returns false and
        /// sets Failed if anything throws.
        /// </summary>
        private bool CreateExportFile()
        {
            //create export file
            try
            {
                StringBuilder headerRow = new StringBuilder();
                string delimiter = null;

                switch (TaskName)
                {
                    case "SearsNewProductListings":
                        {
                            delimiter = "\t";
                            headerRow.Append(SearsContentMatching.ItemIdHeader + delimiter);
                            headerRow.Append(SearsContentMatching.UpcHeader + delimiter);
                            headerRow.Append(SearsContentMatching.SearsPartNoHeader + delimiter);
                            headerRow.Append(SearsContentMatching.PackageQtyHeader + delimiter);
                            headerRow.Append(SearsContentMatching.TaxCodeHeader + delimiter);
                            headerRow.Append(SearsContentMatching.MfgPartNoHeader + delimiter);
                            headerRow.Append(SearsContentMatching.BrandNameHeader + delimiter);
                            headerRow.Append(SearsContentMatching.ContentItemDisplayPathHeader + delimiter);
                            headerRow.Append(SearsContentMatching.UrlHeader + delimiter);
                            headerRow.Append(SearsContentMatching.PriceHeader + delimiter);
                            headerRow.Append(SearsContentMatching.SalesPriceHeader + delimiter);
                            headerRow.Append(SearsContentMatching.SaleStartDateHeader + delimiter);
                            headerRow.Append(SearsContentMatching.SaleEndDateHeader + delimiter);
                            headerRow.Append(SearsContentMatching.MsrpHeader + delimiter);
                            headerRow.Append(SearsContentMatching.MapPriceIndicatorHeader + delimiter);
                            headerRow.Append(SearsContentMatching.ShippingCostGroundHeader + delimiter);
                            headerRow.Append(SearsContentMatching.ShippingCost2DayHeader + delimiter);
                            headerRow.Append(SearsContentMatching.ShippingCostNextDayHeader + delimiter);
                            headerRow.Append(SearsContentMatching.ShippingRestrictionsHeader + delimiter);
                            headerRow.Append(SearsContentMatching.ConditionHeader + delimiter);
                            headerRow.Append(SearsContentMatching.ConditionNotesHeader + delimiter);
                            headerRow.Append(SearsContentMatching.ConditionImageUrlHeader + delimiter);
                            headerRow.Append(SearsContentMatching.InventoryQtyHeader + delimiter);
                            headerRow.Append(SearsContentMatching.OrderPrepTimeHeader + delimiter);
                            headerRow.Append(SearsContentMatching.FbsItemHeader + delimiter);
                            headerRow.Append(SearsContentMatching.PackingSlipHeader + delimiter);
                            headerRow.Append(SearsContentMatching.CostHeader + delimiter);
                            headerRow.Append(SearsContentMatching.AerosolHeader + delimiter);
                            headerRow.Append(SearsContentMatching.ChemicalHeader + delimiter);
                            headerRow.Append(SearsContentMatching.BatteriesHeader + delimiter);
                            // The last column name has no delimiter after it, matching the rows
                            // written by WriteToExportFile.
                            headerRow.Append(SearsContentMatching.PesticideHeader);
                        }
                        break;
                    case "SearsProductListingsUpdates":
                        {
                        }
                        break;
                }

                // The file is created even when the header is empty.
                fileExport.CreateFile(headerRow.ToString());
            }
            catch (Exception ex)
            {
                AddError("An error occured while CreatingExportFile:   --- Base Exception:" + ex.GetBaseException().ToString());
                TaskStatus = TaskStatusEnum.Failed;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads listings for the current TaskName, sorted by ProductListingId, using
        /// TaskLastRunFileDate as the start of the window. Returns null when TaskName matches
        /// neither case or when the query fails. A null TaskLastRunFileDate makes .Value throw,
        /// which lands in the catch and sets Failed.
        /// </summary>
        private List<ProductListingSalesChannel> GetProductListings()
        {
            ReportStatus(0, "Getting Product Listings for Export");
            List<ProductListingSalesChannel> productListings = null;

            try
            {
                using (ProductListingSalesChannelRepository repo = new ProductListingSalesChannelRepository())
                {
                    switch (TaskName)
                    {
                        case "SearsProductListingsUpdates":
                            // Price and quantity changes for the channel, the same query that
                            // DoWork uses but started from the file date.
                            productListings = repo.AllProductListingPriceAndQtyUpdatesForSalesChannel(TaskLastRunFileDate.Value, SalesChannelId).OrderBy(p => p.ProductListingId).ToList<ProductListingSalesChannel>();
                            break;
                        case "SearsNewProductListings":
                            // Product-level changes for the channel, used for the new-listings
                            // task.
                            productListings = repo.AllProductListingProductUpdatesForSalesChannel(TaskLastRunFileDate.Value, SalesChannelId).OrderBy(p => p.ProductListingId).ToList<ProductListingSalesChannel>();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                AddError("An error occured while retrieving Product Listings for Export.<br />Error:   --- Base Exception:" + ex.GetBaseException().ToString());
                TaskStatus = TaskStatusEnum.Failed;
            }
            return productListings;
        }

        /// <summary>
        /// Calls the repository to create the channel's inventory listing records for this task,
        /// passing the zero-quantity flag, the run timestamp and the processor user. DoWork
        /// continues to the feeds only when this returns true. An exception is logged with its base
        /// exception, sets Failed and returns false.
        /// </summary>
        private bool CreateListingsExportData()
        {
            bool response = true;
            ReportStatus(0, "Creating Sears Product Listing Price & Qty Updates");
            try
            {
                using (SalesChannelRespository repo = new SalesChannelRespository())
                {
                    repo.CreateSearsInventoryListings(TaskId, SalesChannelId, ZeroQtyExport, CurrentTaskRunDate, SyteFen.BLL.General.ProcessorUserId);
                }
             }
            catch (Exception ex)
            {
                AddError("An error occured while trying to Create Sears Product Listing Price & Qty Updates.<br />Error: " + ex.Message + "  --- Base Exception:" + ex.GetBaseException().ToString());
                response = false;
                TaskStatus = TaskStatusEnum.Failed;
            }

            return response;

        }

        /// <summary>
        /// Looks up the sales channel named "Sears" and stores its id. If none is found,
        /// SalesChannelId keeps its previous value. The repository is disposed by the using block.
        /// Exceptions are not caught here, so they reach the catch in DoWork and fail the task.
        /// </summary>
        private void SetProperties()
        {
            using (SalesChannelRespository repo = new SalesChannelRespository())
            {
                SalesChannel salesChannel = repo.FindByName("Sears");
                if (salesChannel != null)
                    SalesChannelId = salesChannel.SalesChannelId;
            }

        }

      
    }
}
