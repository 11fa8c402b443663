/*
 * Shapes data for ChannelAdvisor's CSV files: static tables of column titles for the tracking and
 * listing files, and row types built from report rows or from database listings.
 * ChannelAdvisorWalmartTransaction parses a CsvRow by column position. ChannelAdvisorListing reads
 * a ProductListing's sales channels and, for full listings, the shopping feed stored procedure's
 * result. Both constructors return early on missing or unparsable input, leaving Initialized false
 * and the other properties at their defaults, so callers must check Initialized before using a
 * row. The Walmart marketplace id is queried once per process and shared by all listings.
 */
using System;
using System.Globalization;
using System.Linq;
using Calvino.ProductLibrary;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary.ReadWriteCsv;

namespace Calvino.IntegrationLibrary.ChannelAdvisor
{
    /// <summary>
    /// ChannelAdvisor's settings (the web services' address is the setting ChannelAdvisorApiUrl).
    /// </summary>
    public class ChannelAdvisorConfig
    {
    }

    /// <summary>
    /// The column names of ChannelAdvisor's tracking file (its order FTP folder).
    /// </summary>
    public static class ChannelAdvisorTrackingExportFileHeader
    {
        /// <summary>
        /// These are static fields, not constants or readonly, so assigning one changes the column
        /// title for every user in the process.
        /// </summary>
        public static string OrderIdHeader = "Order ID";
        public static string SkuHeader = "SKU";
        public static string TrackingNumberHeader = "Tracking Number";
        public static string DateShippedHeader = "Date Shipped";
        public static string ShippingCarrierCodeHeader = "Shipping Carrier";
        public static string ShippingClassCodeHeader = "Shipping Class";
        public static string QuantityHeader = "Quantity";
        public static string ShipmentCostHeader = "Shipment Cost";
        public static string ShipmentTaxCostHeader = "Shipment Tax Cost";
        public static string ShipmentInsuranceCostHeader = "Shipment Insurance Cost";
        public static string SellerFulfillmentIdHeader = "Seller Fulfillment ID";
    }

    /// <summary>
    /// A row of ChannelAdvisor's Walmart transaction report: Walmart's purchase order and line number, the
    /// transaction's type, date and amount. Initialized when the line number, date and amount can be read.
    /// </summary>
    public class ChannelAdvisorWalmartTransaction
    {
        /// <summary>
        /// False when the row is rejected; WalmartOrderNo and TransactionType then stay null, the
        /// numbers stay 0 and the date stays DateTime.MinValue.
        /// </summary>
        public bool Initialized { get; private set; }
        public string WalmartOrderNo { get; private set; }
        public int WalmartOrderLineNo { get; private set; }
        public string TransactionType { get; private set; }
        public DateTime TransactionDate { get; private set; }
        public decimal Amount { get; private set; }

        /// <summary>
        /// Columns are read by position: 0 order number, 1 line number, 2 type, 3 date, 4 amount.
        /// Columns after the fifth are ignored.
        /// </summary>
        public ChannelAdvisorWalmartTransaction(CsvRow row)
        {
            int lineNo;
            DateTime date;
            decimal amount;
            // The count check comes first, and || short-circuits, so a row of four cells is
            // rejected without indexing past its end. The amount uses NumberStyles.Number under
            // the invariant culture: "1,234.50" and "-3.00" parse, while "$12.50" fails. A line
            // number of "2.0" also fails int parsing.
            if (row.Count < 5 || !int.TryParse(row[1], out lineNo) || !DateTime.TryParse(row[3], CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ||
                !decimal.TryParse(row[4], NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                return;
            // The order number and type are copied as text with no check, so an empty cell still
            // gives an initialized row.
            WalmartOrderNo = row[0];
            WalmartOrderLineNo = lineNo;
            TransactionType = row[2];
            TransactionDate = date;
            Amount = amount;
            Initialized = true;
        }
    }

    /// <summary>
    /// A row of ChannelAdvisor's Walmart product type report: the listing and the product type Walmart suggests and the one preferred.
    /// </summary>
    public class ChannelAdvisorWalmartProductTypeUpdate
    {
        /// <summary>
        /// A plain settable holder: nothing here parses the listing id, so it stays text as read.
        /// </summary>
        public string ProductListingIdString { get; set; }
        public string ItemTitle { get; set; }
        public string SuggestedProductType { get; set; }
        public string PreferredProductType { get; set; }
        public string PreferredProductTypeId { get; set; }
    }

    /// <summary>
    /// A product listing as a row of ChannelAdvisor's listing file: a new listing carries its catalog product (title,
    /// maker, part number, UPC, weight) and its eBay category, a price and quantity row its eBay price and quantity
    /// only, and each its Walmart price (the listing's on the Walmart sales channel). It is initialized when the listing
    /// is on eBay and, for a new listing, has a product with a title and UPC and an eBay category. The Target details
    /// are not kept here (no Target channel), so they are never initialized.
    /// </summary>
    public class ChannelAdvisorListing
    {
        // the marketplace of the Walmart sales channels, looked up once for all the listings
        private static readonly Lazy<int> WalmartMarketplaceId = new Lazy<int>(() =>
        {
            // Runs on the first read of Value and then is cached. In Lazy's default thread-safe
            // mode, an exception from this query is cached too and rethrown on every later read.
            // With no marketplace named "Walmart", FirstOrDefault gives 0, and the Walmart channel
            // lookup then matches channels whose marketplace id is 0.
            using (var context = new VaultDbContext())
                return context.Marketplaces.Where(m => m.Name == "Walmart").Select(m => m.MarketplaceId).FirstOrDefault();
        });

        /// <summary>
        /// Set either for a price and quantity row once the eBay channel is found, or for a full
        /// listing after the product checks pass.
        /// </summary>
        public bool Initialized { get; private set; }
        public bool TargetDetailsInitialized { get; private set; }
        public int ProductListingId { get; private set; }
        public decimal? ShipWeight { get; private set; }
        /// <summary>
        /// Both Quantity and EbayPrice come from the eBay sales channel, not from a Walmart
        /// channel.
        /// </summary>
        public int Quantity { get; private set; }
        public bool? EWasteRecycleRequired { get; private set; }
        public bool? IsWirelessMicrophone { get; private set; }
        public bool? HasAgeRestriction { get; private set; }
        /// <summary>
        /// 0 when the listing has no channel on the Walmart marketplace.
        /// </summary>
        public decimal WalmartPrice { get; private set; }
        public decimal EbayPrice { get; private set; }
        public decimal? TargetMapPrice { get; private set; }
        /// <summary>
        /// The maker name, a space, then the description; "Acme" and "Widget" give "Acme Widget". A
        /// null maker name concatenates as empty, giving " Widget".
        /// </summary>
        public string ProductTitle { get; private set; }
        public string MfgName { get; private set; }
        public string MfgPartNo { get; private set; }
        public string Brand { get; private set; }
        public string Model { get; private set; }
        public string ProductLine { get; private set; }
        public string ProductType { get; private set; }
        public string Upc { get; private set; }
        /// <summary>
        /// The same value as Upc, since the feed product supplies only a UPC.
        /// </summary>
        public string Gtin { get; private set; }
        public string PrimaryImageUrl { get; private set; }
        public string Warranty { get; private set; }
        public string ShortDescription { get; private set; }
        public string LongDescriptionHtml { get; private set; }
        public string Length { get; private set; }
        public string Width { get; private set; }
        public string Height { get; private set; }
        public string Color { get; private set; }
        public string GreenComplianceDetails { get; private set; }
        public string ScreenSize { get; private set; }
        public string AspectRatio { get; private set; }
        public string Resolution { get; private set; }
        public string SupportedMediaType { get; private set; }
        public string PlatformSupported { get; private set; }
        public string Material { get; private set; }
        public string Compatibility { get; private set; }
        public string EarpieceDesign { get; private set; }
        public string EarpieceType { get; private set; }
        public string WirelessTechnology { get; private set; }
        public string StorageCapacity { get; private set; }
        public string DriveType { get; private set; }
        public string InterfaceType { get; private set; }
        public string ProcessorMfgName { get; private set; }
        public string ProcessorType { get; private set; }
        public string ProcessorCore { get; private set; }
        public string ProcessorSpeed { get; private set; }
        public string StandardMemory { get; private set; }
        public string MemoryTechnology { get; private set; }
        public string OperatingSystem { get; private set; }
        public string DataTransferRate { get; private set; }
        public string BatteryLife { get; private set; }
        public string Bluetooth { get; private set; }
        public string MultiFunctional { get; private set; }
        public string Style { get; private set; }
        public string NumberOfBatteriesIncluded { get; private set; }
        public string ConnectivityTechnology { get; private set; }
        public string BaseUnitOfMeasure { get; private set; }
        public string TotalUnits { get; private set; }
        public string PrintColor { get; private set; }
        public string Labels { get; private set; }
        public string WalmartListingStatus { get; private set; }
        public string WalmartProductType { get; private set; }
        public string ProductSpecificType { get; private set; }
        public string EbayType { get; private set; }
        public string FormFactor { get; private set; }
        public string ShortProductTitle { get; private set; }
        public string LargestImageUrl { get; private set; }
        /// <summary>
        /// The eBay channel's MarketplaceClassificationCode; a full listing without one is
        /// rejected.
        /// </summary>
        public string EbayCategoryId { get; private set; }
        public string EbayStoreCategory { get; private set; }
        public string TopSellingPoints { get; private set; }
        public string WalmartSubCategoryName { get; private set; }
        public string AgeRange { get; private set; }
        public string TargetPrice { get; private set; }
        public string TargetListingStatus { get; private set; }
        public string TargetItemType { get; private set; }
        public string TargetLongCopy { get; private set; }
        public string TargetBullet1 { get; private set; }
        public string TargetBullet2 { get; private set; }
        public string TargetBullet3 { get; private set; }
        public string TargetBullet4 { get; private set; }
        public string TargetBullet5 { get; private set; }
        public string TargetElectronicIndicator { get; private set; }
        public string TargetTaxCode { get; private set; }
        public string TargetMainImageUrl { get; private set; }
        public string TargetQty { get; private set; }
        public string TargetItemSubType { get; private set; }
        public string TargetInitializedFailureReason { get; private set; }

        /// <summary>
        /// Order of work: find the eBay channel, take its quantity and price, take the Walmart
        /// price, and then either stop for price and quantity rows or load the feed product for
        /// full listings. ProductListingId is set before any check, so even a rejected listing can
        /// be identified.
        /// </summary>
        public ChannelAdvisorListing(ProductListing productListing, ProductListingTypeEnum listingType)
        {
            ProductListingId = productListing.ProductListingId;
            // ToUpper makes the name match in any case, so "eBay" and "EBAY" both count. Each
            // channel's SalesChannel and its Name must be loaded and non-null, or this throws.
            ProductListingSalesChannel ebay = productListing.ProductListingSalesChannels.FirstOrDefault(c => c.SalesChannel.Name.ToUpper() == "EBAY");
            // Without an eBay channel no price, quantity or product fields are set.
            if (ebay == null)
                return;
            Quantity = ebay.Quantity;
            EbayPrice = ebay.ListPrice;
            // The first listing built in the process triggers the Walmart marketplace query here.
            ProductListingSalesChannel walmart = productListing.ProductListingSalesChannels.FirstOrDefault(c => c.SalesChannel.MarketplaceId == WalmartMarketplaceId.Value);
            WalmartPrice = walmart == null ? 0 : walmart.ListPrice;
            // Price and quantity rows need no product data, so they skip the stored procedure
            // call.
            if (listingType == ProductListingTypeEnum.ChannelAdvisorPriceQuantity)
            {
                Initialized = true;
                return;
            }

            spGetShoppingFeedProduct_Result product;
            // Opens and disposes a repository for each listing, so each full listing costs one
            // stored procedure call.
            using (var repository = new ProductListingShoppingFeedRepository())
            {
                product = repository.GetShoppingFeedProduct(ProductListingId);
            }
            // A product with no description, no UPC or no eBay category leaves the listing
            // uninitialized, with its prices and quantity already set.
            if (product == null || string.IsNullOrEmpty(product.Description) || string.IsNullOrEmpty(product.Upc) || string.IsNullOrEmpty(ebay.MarketplaceClassificationCode))
                return;
            ProductTitle = product.MfgName + " " + product.Description;
            ShortProductTitle = product.Description;
            MfgName = product.MfgName;
            // Brand repeats the maker name, and ShortProductTitle is the bare description without
            // it.
            Brand = product.MfgName;
            MfgPartNo = product.MfgPartNo;
            Upc = product.Upc;
            Gtin = product.Upc;
            ShipWeight = product.CarrierShipWeight;
            EbayCategoryId = ebay.MarketplaceClassificationCode;
            Initialized = true;
        }
    }

    /// <summary>
    /// The column names of ChannelAdvisor's listing file.
    /// </summary>
    public static class ChannelAdvisorListingExportFileHeader
    {
        /// <summary>
        /// Field names do not always follow the ChannelAdvisorListing property names:
        /// WalmartListPriceHeader titles WalmartPrice, EbayListPriceHeader titles EbayPrice,
        /// LargeImageUrlHeader titles LargestImageUrl, and the Target fields drop the Header
        /// suffix.
        /// </summary>
        public static string ProductListingIdHeader = "Product Listing ID";
        public static string ProductTitleHeader = "Auction Title";
        public static string MfgNameHeader = "Manufacturer";
        public static string MfgPartNoHeader = "MPN";
        public static string BrandNameHeader = "Brand";
        public static string ModelHeader = "Model";
        public static string ProductLineHeader = "Product Line";
        public static string ProductTypeHeader = "Product Type";
        public static string UpcHeader = "UPC";
        public static string GtinHeader = "GTIN";
        public static string ShipWeightHeader = "Weight";
        public static string PrimaryImageUrlHeader = "Picture URLs";
        public static string WarrantyHeader = "Warranty";
        public static string ShortDescriptionHeader = "Short Description";
        public static string LongDescriptionHtmlHeader = "Description";
        public static string QuantityHeader = "Quantity";
        public static string LengthHeader = "Length";
        public static string WidthHeader = "Width";
        public static string HeightHeader = "Height";
        public static string ColorHeader = "Color";
        public static string GreenComplianceDetailsHeader = "Green Compliance";
        public static string ScreenSizeHeader = "Screen Size";
        public static string AspectRatioHeader = "Aspect Ratio";
        public static string ResolutionHeader = "Resolution";
        public static string SupportedMediaTypeHeader = "Supported Media";
        public static string PlatformSupportedHeader = "Platform";
        public static string MaterialHeader = "Material";
        public static string CompatibilityHeader = "Compatibility";
        public static string EarpieceDesignHeader = "Earpiece Design";
        public static string EarpieceTypeHeader = "Earpiece Type";
        public static string WirelessTechnologyHeader = "Wireless Technology";
        public static string StorageCapacityHeader = "Storage Capacity";
        public static string DriveTypeHeader = "Drive Type";
        public static string InterfaceTypeHeader = "Interface";
        public static string ProcessorMfgNameHeader = "Processor Brand";
        public static string ProcessorTypeHeader = "Processor Type";
        public static string ProcessorCoreHeader = "Processor Cores";
        public static string ProcessorSpeedHeader = "Processor Speed";
        public static string StandardMemoryHeader = "Memory";
        public static string MemoryTechnologyHeader = "Memory Technology";
        public static string OperatingSystemHeader = "Operating System";
        public static string DataTransferRateHeader = "Data Transfer Rate";
        public static string BatteryLifeHeader = "Battery Life";
        public static string BluetoothHeader = "Bluetooth";
        public static string MultiFunctionalHeader = "Multi-Functional";
        public static string StyleHeader = "Style";
        public static string NumberOfBatteriesIncludedHeader = "Batteries Included";
        public static string ConnectivityTechnologyHeader = "Connectivity";
        public static string EWasteRecycleRequiredHeader = "E-Waste Recycling";
        public static string IsWirelessMicrophoneHeader = "Wireless Microphone";
        public static string HasAgeRestrictionHeader = "Age Restriction";
        public static string BaseUnitOfMeasureHeader = "Unit Of Measure";
        public static string TotalUnitsHeader = "Total Units";
        public static string PrintColorHeader = "Print Color";
        public static string LabelsHeader = "Labels";
        public static string WalmartListingStatusHeader = "Walmart Listing Status";
        public static string WalmartListPriceHeader = "Walmart Price";
        public static string WalmartProductTypeHeader = "Walmart Product Type";
        public static string ProductSpecificTypeHeader = "Product Specific Type";
        public static string EbayTypeHeader = "eBay Type";
        public static string FormFactorHeader = "Form Factor";
        public static string ShortProductTitleHeader = "Short Title";
        public static string LargeImageUrlHeader = "Large Image URL";
        public static string EbayCategoryIdHeader = "eBay Category ID";
        public static string EbayStoreCategoryHeader = "eBay Store Category";
        public static string EbayListPriceHeader = "eBay Price";
        public static string TopSellingPointsHeader = "Selling Points";
        public static string WalmartSubCategoryHeader = "Walmart Subcategory";
        public static string AgeRangeHeader = "Age Range";
        /// <summary>
        /// These Target titles share names with ChannelAdvisorListing properties (TargetPrice,
        /// TargetMapPrice and others), but here they hold column titles, not values.
        /// </summary>
        public static string TargetPrice = "Target Price";
        public static string TargetListingStatus = "Target Listing Status";
        public static string TargetItemType = "Target Item Type";
        public static string TargetMapPrice = "Target MAP";
        public static string TargetLongCopy = "Target Long Copy";
        public static string TargetBulletPoint1 = "Target Bullet 1";
        public static string TargetBulletPoint2 = "Target Bullet 2";
        public static string TargetBulletPoint3 = "Target Bullet 3";
        public static string TargetBulletPoint4 = "Target Bullet 4";
        public static string TargetBulletPoint5 = "Target Bullet 5";
        public static string TargetElectronicIndicator = "Target Electronic";
        public static string TargetTaxCode = "Target Tax Code";
        public static string TargetMainImageUrl = "Target Image URL";
        public static string TargetQuantity = "Target Quantity";
        public static string TargetItemSubType = "Target Item Subtype";
    }
}
