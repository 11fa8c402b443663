using System;
using System.Collections.Generic;
using SyteFen.MarketplaceProcessor.Jet;
using SyteFen.Processors;

namespace SyteFen.BLL
{
    class WorkerFactory
    {
        private static Dictionary<string, Type> _mapping;

        static WorkerFactory()
        {
            _mapping = new Dictionary<string, Type>();
            _mapping.Add("3dCartDataMaintenance", typeof(Cart3DDataMaintenance));
            _mapping.Add("3dCartCustomerUpdates", typeof(Cart3DCustomerUpdates));
            _mapping.Add("3dCartGetOrders", typeof(Cart3DGetOrders));
            _mapping.Add("3dCartListingPriceQtyUpdates", typeof(Cart3DListingUpdates));
            _mapping.Add("3dCartListingProductUpdates", typeof(Cart3DListingUpdates));
            _mapping.Add("SignifydPerformCaseUpdates", typeof(Cart3DSignifydUpdates));
            _mapping.Add("3dCartTrackingUpdates", typeof(Cart3DTrackingUpdates));
            _mapping.Add("AmazonGetOrders", typeof(AmazonGetOrders));
            //pending _mapping.Add("AmazonExportCmax", typeof(CmaxExport));
            _mapping.Add("AmazonExportMain", typeof(AmazonInventoryExport));
            _mapping.Add("AmazonExportQtyUpdates", typeof(AmazonInventoryExport));
            _mapping.Add("AmazonRenewedInventoryExport", typeof(AmazonInventoryExport));
            _mapping.Add("AmazonActiveListingUpdates", typeof(AmazonProcessReports));
            _mapping.Add("AmazonListingDataManagement", typeof(AmazonProcessProducts));
            _mapping.Add("AmazonReferralFeeUpdates", typeof(AmazonProcessReports));
            _mapping.Add("AmazonUnshippedOrdersReport", typeof(AmazonProcessReports));
            _mapping.Add("AmazonReportPickup", typeof(AmazonReportPickup));
            //pending _mapping.Add("AmazonRenroTixAppEagle", typeof(AppEagleExport));
            //pending _mapping.Add("ChannelAdvisorGetOrders", typeof(ChannelAdvisorGetOrders));
            //pending _mapping.Add("ChannelAdvisorListingAllUpdates", typeof(ChannelAdvisorListingUpdates));
            //pending _mapping.Add("ChannelAdvisorTrackingUpdates", typeof(ChannelAdvisorTrackingUpdates));
            //pending _mapping.Add("CnetGetDataUpdates", typeof(CnetDataUpdates));
            //pending _mapping.Add("CnetLeadUpdates", typeof(CnetLeadUpdates));
            //pending _mapping.Add("EbayAppEagleExport", typeof(AppEagleExport));
            //pending _mapping.Add("EbayTransactionUpdates", typeof(EbayTransactionUpdates));
            //pending _mapping.Add("MarketplaceScheduledExports", typeof(ScheduledExport));
            //pending _mapping.Add("NeweggBusinessInventoryExport", typeof(NeweggInventoryExport));
            //pending _mapping.Add("NeweggBusinessProcessInventoryReport", typeof(NeweggProcessReports));
            //pending _mapping.Add("NeweggConsumerProcessInventoryReport", typeof(NeweggProcessReports));
            //pending _mapping.Add("NeweggInventoryExport", typeof(NeweggInventoryExport));
            //pending _mapping.Add("NeweggGetOrdersServiceRenroTix2", typeof(NeweggGetOrders));
            //pending _mapping.Add("NeweggBusinessGetOrdersService2", typeof(NeweggGetOrders));
            //pending _mapping.Add("NeweggBusinessTrackingExport", typeof(NeweggTrackingUpdates));
            //pending _mapping.Add("NeweggTrackingExportRenroTix", typeof(NeweggTrackingUpdates));
            //pending _mapping.Add("NeweggGetOrderStatusesServiceRenroTix2", typeof(NeweggGetOrderStatus));
            //pending _mapping.Add("NeweggBusinessGetOrderStatusesService2", typeof(NeweggGetOrderStatus));
            //pending _mapping.Add("PayPalTransactionUpdates", typeof(PayPalTransactionUpdates));
            //pending _mapping.Add("RakutenRenroTixTrackingExport", typeof(RakutenTrackingUpdates));
            //pending _mapping.Add("RakutenAppEagleExport", typeof(AppEagleExport));
            //pending _mapping.Add("RakutenRenroTixInventoryExport", typeof(RakutenListingsUpdates));
            //pending _mapping.Add("RakutenGetOrders", typeof(RakutenGetOrders));
            //pending _mapping.Add("RakutenGetPayments", typeof(RakutenGetPayments));
            //pending _mapping.Add("RakutenProcessNewSkuResponse", typeof(RakutenProcessReports));
            //pending _mapping.Add("SearsContentMatchingReport", typeof(SearsProcessReports));
            //pending _mapping.Add("SearsFeedProcessingReport", typeof(SearsProcessReports));
            //pending _mapping.Add("SearsGetOrders", typeof(SearsGetOrders));
            //pending _mapping.Add("SearsProductListingUpdates", typeof(SearsListingUpdates));
            //pending _mapping.Add("SearsTrackingUpdate", typeof(SearsTrackingUpdates));
            _mapping.Add("WalmartGetOrders", typeof(WalmartGetOrders));
            _mapping.Add("WalmartListingUpdates", typeof(WalmartListingUpdates));
            _mapping.Add("WalmartFeedAndItemStatus", typeof(WalmartFeedAndItemStatus));
            _mapping.Add("WalmartProcessReports", typeof(WalmartProcessReports));
            _mapping.Add("WalmartTrackingUpdates", typeof(WalmartTrackingUpdate));
            //pending _mapping.Add("NeweggConsumerReportPickup", typeof(NewEggReportPickup));
            //pending _mapping.Add("NeweggBusinessReportPickup", typeof(NewEggReportPickup));
            //pending _mapping.Add("NeweggInventoryExportUpdates", typeof(NeweggInventoryExport));
            //pending _mapping.Add("NeweggBusinessInventoryExportUpdates", typeof(NeweggInventoryExport));
            //pending _mapping.Add("JetGetOrders", typeof(JetGetOrders));
            //pending _mapping.Add("JetListingAllUpdates", typeof(JetListingUpdates));
            //pending _mapping.Add("JetProductSync", typeof(JetProductSync));
            //pending _mapping.Add("JetProcessTrackingUpdates", typeof(JetProcessTrackingUpdates));
            //pending _mapping.Add("JetGetReturns", typeof(JetGetReturns));
            //pending _mapping.Add("JetGetRefunds", typeof(JetProcessRefunds));
            //pending _mapping.Add("FlxpointInventoryExport", typeof(FlxpointInventoryExport));
            //pending _mapping.Add("FlxpointGetOrders", typeof(FlxpointGetOrders));
            // New Supplier Feeds
            //pending _mapping.Add("AcdDistributionOrderSubmit", typeof(AcdToysOrderPlacement));
            _mapping.Add("AcdDistributionPriceAvailability", typeof(AcdToysPriceAvailabilityFeed));
            //pending _mapping.Add("AcdDistributionOrderUpdates", typeof(AcdToysOrderUpdates));
            _mapping.Add("ArbitechPriceAvailabilityFeed", typeof(ArbitechPriceAvailabilityFeed));
            _mapping.Add("AsiPriceAvailabilityFeed", typeof(AsiPriceAvailabilityFeed));
            _mapping.Add("BlueStarPriceAvailabilityFeed", typeof(BlueStarPriceAvailabilityFeed));
            //pending _mapping.Add("BlueStarOrderUpdates", typeof(BlueStarOrderUpdates));
            //pending _mapping.Add("BlueStarProductOrderSubmit", typeof(BlueStarProductOrderSubmit));
            _mapping.Add("DAndHCategoryFeed", typeof(DAndHCategoryFeed));
            _mapping.Add("DAndHPriceAvailabilityFeed", typeof(DAndHPriceAvailabilityFeed));
            _mapping.Add("DouglasStewartPriceAvailability", typeof(DouglasStewartPriceAvailabilityFeed));
            _mapping.Add("EssendantPriceAvailabilityFeed", typeof(EssendantPriceAvailabilityFeed));
            _mapping.Add("IngramMicroCategoryFeed", typeof(IngramMicroCategoryFeed));
            _mapping.Add("IngramMicroAvailabilityFeed", typeof(IngramMicroAvailabilityFeed));
            _mapping.Add("IngramMicroPriceFeed", typeof(IngramMicroPriceFeed));
            _mapping.Add("KeystonePriceAvailability", typeof(KeystonePriceAvailability));
            //pending _mapping.Add("NewWavePriceAvailability", typeof(NewWavePriceAvailabilityFeed));
            //pending _mapping.Add("NotionsMarketingInvoiceFeed", typeof(NotionsMarketingInvoiceFeed));
            //pending _mapping.Add("NotionsMarketingOrderStatus", typeof(NotionsMarketingOrderStatus));
            //pending _mapping.Add("NotionsMarketingPriceAvailabilityFeed", typeof(NotionsMarketingPriceAvailabilityFeed));
            //pending _mapping.Add("NotionsMarketingProductFeed", typeof(NotionsMarketingProductFeed));
            //pending _mapping.Add("NotionsMarketingOrderSubmit", typeof(NotionsMarketingOrderSubmit));
            //pending _mapping.Add("ScanSourcePriceAvailability", typeof(ScanSourcePriceAvailabilityFeed));
            //pending _mapping.Add("SportsmansSupplyIncProductFeed", typeof(SportsmansSupplyIncProductFeed));
            //pending _mapping.Add("SportsmansSupplyIncPriceFeed", typeof(SportsmansSupplyIncPriceFeed));
            //pending _mapping.Add("SportsmansSupplyIncAvailabilityFeed", typeof(SportsmansSupplyIncAvailabilityFeed));
            //pending _mapping.Add("SportsmansSupplyIncOrderSubmit", typeof(SportsmansSupplyIncOrderSubmit));
            //pending _mapping.Add("SportsmansSupplyIncOrderStatus", typeof(SportsmansSupplyIncOrderStatus));
            //pending _mapping.Add("SportsmansSupplyIncInvoiceFeed", typeof(SportsmansSupplyIncInvoiceFeed));
            //pending _mapping.Add("SpRichardsAvail", typeof(SpRichardsAvailabilityFile));
            //pending _mapping.Add("SpRichardsOrderSubmit", typeof(SpRichardsOrderPlacement));
            //pending _mapping.Add("SpRichardsOrderUpdates", typeof(SpRichardsOrderUpdates));
            //pending _mapping.Add("SpRichardsProductPriceFeed", typeof(SpRichardsProductPriceFeed));
            //pending _mapping.Add("SunrisePriceAvailability", typeof(SunRisePriceAvailabilityFeed));
            //pending _mapping.Add("SuppliesNetworkPriceAvailabilityFeed", typeof(SuppliesNetworkPriceAvailabilityFeed));
            //pending _mapping.Add("SynnexCategoryFeed2", typeof(SynnexCategoryFeed));
            //pending _mapping.Add("SynnexInventoryFeed2", typeof(SynnexInventoryFeed));
            //pending _mapping.Add("SynnexPriceAvailFeed2", typeof(SynnexPriceAvailabilityFeed));
            //pending _mapping.Add("TechDataAvailabilityFeed", typeof(TechDataAvailabilityFeed));
            //pending _mapping.Add("TechDataPriceFeed", typeof(TechDataPriceFeed));
            //pending _mapping.Add("TechDataProductFeed", typeof(TechDataProductFeed));
            //pending _mapping.Add("TestFreaksRatingFeed", typeof(TestFreaksRatingFeed));
            //pending _mapping.Add("TestFreaksReviewExport", typeof(TestFreakReviewRequestExport));
            //pending _mapping.Add("TransamericanPriceAvailability", typeof(TransamericanPriceAvailability));
            //pending _mapping.Add("TransamericanProductFeed", typeof(TransamericanProductFeed));
            //pending _mapping.Add("TransamericanDimensionsFeed", typeof(TransamericanDimensionsFeed));
            //pending _mapping.Add("WynitOrderSubmit", typeof(WynitOrderPlacement));
            //pending _mapping.Add("WynitPriceAvail", typeof(WynitPriceAvailability));
            //pending _mapping.Add("WynitOrderUpdates", typeof(WynitOrderUpdates));
            //pending _mapping.Add("EssendantOrderSubmit", typeof(EssendantOrderSubmit));
            //pending _mapping.Add("EssendantOrderUpdates", typeof(EssendantOrderUpdates));
            //pending _mapping.Add("FinaleProductFeed", typeof(FinaleProductFeed));
            _mapping.Add("ProductCarrierShipWeightUpdate", typeof(ProductCarrierShipWeight));
            _mapping.Add("VendorOrderTrackingUpdate", typeof(VendorOrderTrackingUpdate));
            _mapping.Add("VendorOrdersStatusUpdate", typeof(VendorOrdersStatusUpdate));
            _mapping.Add("VendorOrderSubmissionRetry", typeof(VendorOrderSubmissionRetry));
            _mapping.Add("FileUploadProcessing", typeof(FileUploadProcessor));
            _mapping.Add("AutomaticOrderProcessing", typeof(AutomaticOrderProcessor));
            //pending _mapping.Add("CalvinoProductProcessor", typeof(ProductProcessor));
            //pending _mapping.Add("CALVINOEmailProcessor", typeof(CALVINOEmailProcessor));
            _mapping.Add("AutomatedReturnsProcessor", typeof(ReturnsProcessor));
            //pending _mapping.Add("BlitzDataUpdates", typeof(BlitzDataUpdates));
            _mapping.Add("EcommOrderProfitabilityTests", typeof(EcommProfitabilityTests));
            //pending _mapping.Add("ProcessZendeskTickets", typeof(ProcessZendeskTickets));
            _mapping.Add("AmazonTrackingExportRenroTix", typeof(AmazonTrackingUpdates));
            _mapping.Add("AmazonRenewedTrackingExport", typeof(AmazonTrackingUpdates));
            //pending _mapping.Add("CalvinoLeadScore", typeof(SalesforceIntegration));
        }

        private static void AddMapping(string query, Type concreteType)
        {
            _mapping.Add(query, concreteType);
        }

        public static BaseWorker GetWorker(string desiredThing)
        {
            if (!_mapping.ContainsKey(desiredThing))
            {
                throw new ApplicationException("No mapping is defined for: " + desiredThing + " in the Worker Factory.  Task will not be performed.");
            }

            BaseWorker worker  = Activator
                        .CreateInstance(_mapping[desiredThing]) as BaseWorker;
            return worker;
        }
    }
}
