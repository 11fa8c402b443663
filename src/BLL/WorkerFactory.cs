/*
 * Maps task name strings to concrete worker classes and builds a fresh worker for a requested
 * name. A static constructor fills one dictionary once, before the class is first used, and
 * GetWorker only reads it afterwards. GetWorker checks the key, creates the mapped type through
 * reflection with its parameterless constructor, and returns the result as a BaseWorker. The
 * string key is the only link between a caller's task name and the class that does the work, so
 * callers must pass names exactly as they are written here. Several names share one class, and
 * that class is never told which name selected it.
 */
using System;
using System.Collections.Generic;
using SyteFen.MarketplaceProcessor.Jet;
using SyteFen.Processors;

namespace SyteFen.BLL
{
    /// <summary>
    /// Holds no instance state, since everything lives in static members. Having no access
    /// modifier, the class is internal, so only code in this assembly can ask it for workers.
    /// </summary>
    class WorkerFactory
    {
        /// <summary>
        /// Name-to-type table shared by every caller for the life of the process. Keys use the
        /// default string comparer, which is ordinal and case-sensitive, so "WorkflowTasks" finds
        /// an entry but "workflowtasks" does not. Values are Type objects rather than instances, so
        /// nothing is constructed until a worker is requested.
        /// </summary>
        private static Dictionary<string, Type> _mapping;

        /// <summary>
        /// Runs once per application domain, before GetWorker is first called, and the runtime
        /// makes other threads wait until it finishes. If any Add here throws, the failure surfaces
        /// as a TypeInitializationException on every later use of WorkerFactory, not only on the
        /// bad key.
        /// </summary>
        static WorkerFactory()
        {
            // Entries are unordered, so the sequence of the Add calls below has no effect on
            // lookup.
            _mapping = new Dictionary<string, Type>();
            // Dictionary.Add throws ArgumentException when the key is already present, so every
            // key in this list must be unique. A repeated key does not overwrite the earlier
            // entry; it breaks the whole static constructor instead.
            _mapping.Add("3dCartDataMaintenance", typeof(Cart3DDataMaintenance));
            _mapping.Add("3dCartCustomerUpdates", typeof(Cart3DCustomerUpdates));
            _mapping.Add("3dCartGetOrders", typeof(Cart3DGetOrders));
            _mapping.Add("3dCartListingPriceQtyUpdates", typeof(Cart3DListingUpdates));
            // Different keys may name the same type, as this entry and the one before do. Both
            // resolve to a new instance of that one class, and GetWorker passes no key to it, so
            // the class cannot tell from construction which key chose it.
            _mapping.Add("3dCartListingProductUpdates", typeof(Cart3DListingUpdates));
            _mapping.Add("SignifydPerformCaseUpdates", typeof(Cart3DSignifydUpdates));
            _mapping.Add("3dCartTrackingUpdates", typeof(Cart3DTrackingUpdates));
            _mapping.Add("AmazonGetOrders", typeof(AmazonGetOrders));
            _mapping.Add("AmazonExportCmax", typeof(CmaxExport));
            _mapping.Add("AmazonExportMain", typeof(AmazonInventoryExport));
            _mapping.Add("AmazonExportQtyUpdates", typeof(AmazonInventoryExport));
            _mapping.Add("AmazonRenewedInventoryExport", typeof(AmazonInventoryExport));
            _mapping.Add("AmazonActiveListingUpdates", typeof(AmazonProcessReports));
            _mapping.Add("AmazonListingDataManagement", typeof(AmazonProcessProducts));
            _mapping.Add("AmazonReferralFeeUpdates", typeof(AmazonProcessReports));
            _mapping.Add("AmazonUnshippedOrdersReport", typeof(AmazonProcessReports));
            _mapping.Add("AmazonReportPickup", typeof(AmazonReportPickup));
            _mapping.Add("AmazonRenroTixAppEagle", typeof(AppEagleExport));
            _mapping.Add("ChannelAdvisorGetOrders", typeof(ChannelAdvisorGetOrders));
            _mapping.Add("ChannelAdvisorListingAllUpdates", typeof(ChannelAdvisorListingUpdates));
            _mapping.Add("ChannelAdvisorTrackingUpdates", typeof(ChannelAdvisorTrackingUpdates));
            _mapping.Add("CnetGetDataUpdates", typeof(CnetDataUpdates));
            _mapping.Add("CnetLeadUpdates", typeof(CnetLeadUpdates));
            _mapping.Add("EbayAppEagleExport", typeof(AppEagleExport));
            _mapping.Add("EbayTransactionUpdates", typeof(EbayTransactionUpdates));
            _mapping.Add("MarketplaceScheduledExports", typeof(ScheduledExport));
            _mapping.Add("NeweggBusinessInventoryExport", typeof(NeweggInventoryExport));
            _mapping.Add("NeweggBusinessProcessInventoryReport", typeof(NeweggProcessReports));
            _mapping.Add("NeweggConsumerProcessInventoryReport", typeof(NeweggProcessReports));
            _mapping.Add("NeweggInventoryExport", typeof(NeweggInventoryExport));
            _mapping.Add("NeweggGetOrdersServiceRenroTix2", typeof(NeweggGetOrders));
            _mapping.Add("NeweggBusinessGetOrdersService2", typeof(NeweggGetOrders));
            _mapping.Add("NeweggBusinessTrackingExport", typeof(NeweggTrackingUpdates));
            _mapping.Add("NeweggTrackingExportRenroTix", typeof(NeweggTrackingUpdates));
            _mapping.Add("NeweggGetOrderStatusesServiceRenroTix2", typeof(NeweggGetOrderStatus));
            _mapping.Add("NeweggBusinessGetOrderStatusesService2", typeof(NeweggGetOrderStatus));
            _mapping.Add("PayPalTransactionUpdates", typeof(PayPalTransactionUpdates));
            _mapping.Add("RakutenRenroTixTrackingExport", typeof(RakutenTrackingUpdates));
            _mapping.Add("RakutenAppEagleExport", typeof(AppEagleExport));
            _mapping.Add("RakutenRenroTixInventoryExport", typeof(RakutenListingsUpdates));
            _mapping.Add("RakutenGetOrders", typeof(RakutenGetOrders));
            _mapping.Add("RakutenGetPayments", typeof(RakutenGetPayments));
            _mapping.Add("RakutenProcessNewSkuResponse", typeof(RakutenProcessReports));
            _mapping.Add("SearsContentMatchingReport", typeof(SearsProcessReports));
            _mapping.Add("SearsFeedProcessingReport", typeof(SearsProcessReports));
            _mapping.Add("SearsGetOrders", typeof(SearsGetOrders));
            _mapping.Add("SearsProductListingUpdates", typeof(SearsListingUpdates));
            _mapping.Add("SearsTrackingUpdate", typeof(SearsTrackingUpdates));
            _mapping.Add("AmazonRenroTixFeedvisorExport", typeof(FeedvisorExport));
            _mapping.Add("GoogleShoppingListingUpdates", typeof(GoogleShoppingListingUpdates));
            _mapping.Add("WalmartGetOrders", typeof(WalmartGetOrders));
            _mapping.Add("WalmartListingUpdates", typeof(WalmartListingUpdates));
            _mapping.Add("WalmartFeedAndItemStatus", typeof(WalmartFeedAndItemStatus));
            _mapping.Add("WalmartProcessReports", typeof(WalmartProcessReports));
            _mapping.Add("WalmartTrackingUpdates", typeof(WalmartTrackingUpdate));
            _mapping.Add("NeweggConsumerReportPickup", typeof(NewEggReportPickup));
            _mapping.Add("NeweggBusinessReportPickup", typeof(NewEggReportPickup));
            _mapping.Add("NeweggInventoryExportUpdates", typeof(NeweggInventoryExport));
            _mapping.Add("NeweggBusinessInventoryExportUpdates", typeof(NeweggInventoryExport));
            _mapping.Add("JetGetOrders", typeof(JetGetOrders));
            _mapping.Add("JetListingAllUpdates", typeof(JetListingUpdates));
            _mapping.Add("JetProductSync", typeof(JetProductSync));
            _mapping.Add("JetProcessTrackingUpdates", typeof(JetProcessTrackingUpdates));
            _mapping.Add("JetGetReturns", typeof(JetGetReturns));
            _mapping.Add("JetGetRefunds", typeof(JetProcessRefunds));
            _mapping.Add("FlxpointInventoryExport", typeof(FlxpointInventoryExport));
            _mapping.Add("FlxpointGetOrders", typeof(FlxpointGetOrders));
            // Only the dictionary entry decides which class runs. A key's wording and its type's
            // name need not match, as with this entry and the next.
            _mapping.Add("WalmartTransactionUpdates", typeof(ChannelAdvisorReportDownload));
            _mapping.Add("WalmartProductTypeUpdates", typeof(ChannelAdvisorReportDownload));
            // New Supplier Feeds
            _mapping.Add("AcdDistributionOrderSubmit", typeof(AcdToysOrderPlacement));
            // Entries after the group comment follow the same rules: each key must be unique, and
            // each type must be reachable from this assembly and creatable through a public
            // parameterless constructor.
            _mapping.Add("AcdDistributionPriceAvailability", typeof(AcdToysPriceAvailabilityFeed));
            _mapping.Add("AcdDistributionOrderUpdates", typeof(AcdToysOrderUpdates));
            _mapping.Add("ArbitechPriceAvailabilityFeed", typeof(ArbitechPriceAvailabilityFeed));
            _mapping.Add("AsiPriceAvailabilityFeed", typeof(AsiPriceAvailabilityFeed));
            _mapping.Add("BlueStarPriceAvailabilityFeed", typeof(BlueStarPriceAvailabilityFeed));
            _mapping.Add("BlueStarOrderUpdates", typeof(BlueStarOrderUpdates));
            _mapping.Add("BlueStarProductOrderSubmit", typeof(BlueStarProductOrderSubmit));
            _mapping.Add("DAndHCategoryFeed", typeof(DAndHCategoryFeed));
            _mapping.Add("DAndHPriceAvailabilityFeed", typeof(DAndHPriceAvailabilityFeed));
            _mapping.Add("DouglasStewartPriceAvailability", typeof(DouglasStewartPriceAvailabilityFeed));
            _mapping.Add("EssendantPriceAvailabilityFeed", typeof(EssendantPriceAvailabilityFeed));
            _mapping.Add("IngramMicroCategoryFeed", typeof(IngramMicroCategoryFeed));
            _mapping.Add("IngramMicroAvailabilityFeed", typeof(IngramMicroAvailabilityFeed));
            _mapping.Add("IngramMicroPriceFeed", typeof(IngramMicroPriceFeed));
            _mapping.Add("KeystonePriceAvailability", typeof(KeystonePriceAvailability));
            _mapping.Add("NewWavePriceAvailability", typeof(NewWavePriceAvailabilityFeed));
            _mapping.Add("NotionsMarketingInvoiceFeed", typeof(NotionsMarketingInvoiceFeed));
            _mapping.Add("NotionsMarketingOrderStatus", typeof(NotionsMarketingOrderStatus));
            _mapping.Add("NotionsMarketingPriceAvailabilityFeed", typeof(NotionsMarketingPriceAvailabilityFeed));
            _mapping.Add("NotionsMarketingProductFeed", typeof(NotionsMarketingProductFeed));
            _mapping.Add("NotionsMarketingOrderSubmit", typeof(NotionsMarketingOrderSubmit));
            _mapping.Add("ScanSourcePriceAvailability", typeof(ScanSourcePriceAvailabilityFeed));
            _mapping.Add("SportsmansSupplyIncProductFeed", typeof(SportsmansSupplyIncProductFeed));
            _mapping.Add("SportsmansSupplyIncPriceFeed", typeof(SportsmansSupplyIncPriceFeed));
            _mapping.Add("SportsmansSupplyIncAvailabilityFeed", typeof(SportsmansSupplyIncAvailabilityFeed));
            _mapping.Add("SportsmansSupplyIncOrderSubmit", typeof(SportsmansSupplyIncOrderSubmit));
            _mapping.Add("SportsmansSupplyIncOrderStatus", typeof(SportsmansSupplyIncOrderStatus));
            _mapping.Add("SportsmansSupplyIncInvoiceFeed", typeof(SportsmansSupplyIncInvoiceFeed));
            _mapping.Add("SpRichardsAvail", typeof(SpRichardsAvailabilityFile));
            _mapping.Add("SpRichardsOrderSubmit", typeof(SpRichardsOrderPlacement));
            _mapping.Add("SpRichardsOrderUpdates", typeof(SpRichardsOrderUpdates));
            _mapping.Add("SpRichardsProductPriceFeed", typeof(SpRichardsProductPriceFeed));
            _mapping.Add("SunrisePriceAvailability", typeof(SunRisePriceAvailabilityFeed));
            _mapping.Add("SuppliesNetworkPriceAvailabilityFeed", typeof(SuppliesNetworkPriceAvailabilityFeed));
            _mapping.Add("SynnexCategoryFeed2", typeof(SynnexCategoryFeed));
            _mapping.Add("SynnexInventoryFeed2", typeof(SynnexInventoryFeed));
            _mapping.Add("SynnexPriceAvailFeed2", typeof(SynnexPriceAvailabilityFeed));
            _mapping.Add("TechDataAvailabilityFeed", typeof(TechDataAvailabilityFeed));
            _mapping.Add("TechDataPriceFeed", typeof(TechDataPriceFeed));
            _mapping.Add("TechDataProductFeed", typeof(TechDataProductFeed));
            _mapping.Add("TestFreaksRatingFeed", typeof(TestFreaksRatingFeed));
            _mapping.Add("TestFreaksReviewExport", typeof(TestFreakReviewRequestExport));
            _mapping.Add("TransamericanPriceAvailability", typeof(TransamericanPriceAvailability));
            _mapping.Add("TransamericanProductFeed", typeof(TransamericanProductFeed));
            _mapping.Add("TransamericanDimensionsFeed", typeof(TransamericanDimensionsFeed));
            _mapping.Add("WynitOrderSubmit", typeof(WynitOrderPlacement));
            _mapping.Add("WynitPriceAvail", typeof(WynitPriceAvailability));
            _mapping.Add("WynitOrderUpdates", typeof(WynitOrderUpdates));
            _mapping.Add("EssendantOrderSubmit", typeof(EssendantOrderSubmit));
            _mapping.Add("EssendantOrderUpdates", typeof(EssendantOrderUpdates));
            _mapping.Add("FinaleProductFeed", typeof(FinaleProductFeed));
            _mapping.Add("ProductCarrierShipWeightUpdate", typeof(ProductCarrierShipWeight));
            _mapping.Add("VendorOrderTrackingUpdate", typeof(VendorOrderTrackingUpdate));
            _mapping.Add("VendorOrdersStatusUpdate", typeof(VendorOrdersStatusUpdate));
            _mapping.Add("VendorOrderSubmissionRetry", typeof(VendorOrderSubmissionRetry));
            _mapping.Add("FileUploadProcessing", typeof(FileUploadProcessor));
            _mapping.Add("AutomaticOrderProcessing", typeof(AutomaticOrderProcessor));
            _mapping.Add("CalvinoProductProcessor", typeof(ProductProcessor));
            _mapping.Add("CALVINOEmailProcessor", typeof(CALVINOEmailProcessor));
            _mapping.Add("AutomatedReturnsProcessor", typeof(ReturnsProcessor));
            _mapping.Add("BlitzDataUpdates", typeof(BlitzDataUpdates));
            _mapping.Add("EcommOrderProfitabilityTests", typeof(EcommProfitabilityTests));
            _mapping.Add("ProcessZendeskTickets", typeof(ProcessZendeskTickets));
            _mapping.Add("AmazonTrackingExportRenroTix", typeof(AmazonTrackingUpdates));
            _mapping.Add("AmazonRenewedTrackingExport", typeof(AmazonTrackingUpdates));
            _mapping.Add("CalvinoLeadScore", typeof(SalesforceIntegration));
            _mapping.Add("SalesforceLeadExports", typeof(SalesforceIntegration));
            _mapping.Add("WorkflowTasks", typeof(WorkflowTasks));
            // A type without a public parameterless constructor still registers here without
            // error. The problem appears only when GetWorker tries to create that type.
            _mapping.Add("ProductCategoryMapping", typeof(ProductCategoryMapping));
        }

        /// <summary>
        /// Adds one name-type pair under the same uniqueness rule as Dictionary.Add. Being private,
        /// it can be called only from inside WorkerFactory.
        /// </summary>
        private static void AddMapping(string query, Type concreteType)
        {
            _mapping.Add(query, concreteType);
        }

        /// <summary>
        /// Returns a new worker on each call, so two calls with the same name never share an
        /// instance. Example: GetWorker("WorkflowTasks") finds typeof(WorkflowTasks), runs its
        /// parameterless constructor and returns that object, while GetWorker("Unknown") throws the
        /// ApplicationException below. A null name throws ArgumentNullException from ContainsKey
        /// before any message is built.
        /// </summary>
        public static BaseWorker GetWorker(string desiredThing)
        {
            // Checked up front so that an unmapped name yields an ApplicationException naming the
            // missing key, instead of the KeyNotFoundException the indexer would throw.
            if (!_mapping.ContainsKey(desiredThing))
            {
                // Embeds the name exactly as given, so the message shows the precise string,
                // including its case or any stray spaces, that failed to match.
                throw new ApplicationException("No mapping is defined for: " + desiredThing + " in the Worker Factory.  Task will not be performed.");
            }

            // CreateInstance builds the mapped type through reflection. An exception thrown inside
            // the worker's constructor arrives wrapped in TargetInvocationException, and a type
            // with no public parameterless constructor raises MissingMethodException.
            BaseWorker worker  = Activator
                        .CreateInstance(_mapping[desiredThing]) as BaseWorker;
            // Callers receive whatever the as cast produced, which is null when the mapped type
            // does not derive from BaseWorker.
            return worker;
        }
    }
}
