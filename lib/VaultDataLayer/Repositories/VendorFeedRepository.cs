/*
 * Loads each vendor's feed file into its staging table through BulkInsert and applies the staged
 * rows to VendorProduct and VendorProductCategory with set-based MySQL statements. The vendor
 * regions are thin wrappers: their Perform methods pass a vendor name, a staging table and flags
 * to the shared UpdateCategories, UpdateVendorProducts or UpdateMapPrices, and most regions also
 * have a getter listing the vendor's products that have no catalog ProductId. The vendor travels
 * as its Vendor.Name and is resolved inside each statement through the @vendor parameter, so a
 * name with no Vendor row leaves every update matching no rows. A run loads its staging table
 * first, then calls the Perform methods with one runDate; that date stamps ModifyDate and
 * InventoryDate, and ClearPreviosVendorInventory zeroes stock dated before it. The TestFreaks and
 * Finale regions follow the same load-then-apply pattern for product ratings and a warehouse
 * product feed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The vendor feeds: each file is loaded into its vendor's staging table (schema.sql) and then applied to the
    /// vendor's products (VendorProduct) and categories (VendorProductCategory).
    /// </summary>
    public class VendorFeedRepository : RepositoryBase
    {
        #region Vendors

        private const string ACD_DISTRIBUTION = "AcdDistribution";
        private const string ARBITECH = "Arbitech";
        private const string ASI = "Asi";
        private const string BLUESTAR = "BlueStar";
        private const string DANDH = "DAndH";
        private const string DOUGLAS_STEWART = "DouglasStewart";
        private const string ESSENDANT = "Essendant";
        private const string INGRAM_MICRO = "IngramMicro";
        private const string KEYSTONE = "Keystone";
        private const string SUNRISE = "SunRise";
        private const string SUPPLIES_NETWORK = "SuppliesNetwork";
        private const string SYNNEX = "Synnex";
        private const string TECHDATA = "TechData";
        private const string TRANSAMERICAN = "Transamerican";
        private const string WYNIT = "Wynit";
        private const string NOTIONS_MARKETING = "NotionsMarketing";
        private const string SCANSOURCE = "ScanSource";
        private const string SPRICHARDS = "SpRichards";
        private const string SSI = "SportsmansSupplyInc";
        private const string NEW_WAVE = "NewWave";

        private const string VENDOR_ID = "(SELECT VendorId FROM Vendor WHERE Name = @vendor)";
        // the vendor products not in the catalog yet, as spGetNewVendorProducts_Result gives them
        private const string NEW_PRODUCTS = "SELECT vp.VendorProductId, vp.VendorSku, vp.MfgName, vp.MfgPartNo, vp.Description, vp.Upc FROM VendorProduct vp ";
        /// <summary>
        /// UpdateVendorProducts writes each name as p.Name = s.Name, so every entry has to be a
        /// column of VendorProduct and of each staging table it is used with.
        /// </summary>
        private static readonly string[] PRODUCT_COLUMNS = { "MfgName", "MfgPartNo", "Description", "Upc", "CategoryCode" };
        /// <summary>
        /// Seven names: the five above, then Cost and QtyAvailable. Passing these seven updates
        /// product details, price and stock in one statement and stamps InventoryDate with the run.
        /// </summary>
        private static readonly string[] ALL_COLUMNS = PRODUCT_COLUMNS.Concat(new[] { "Cost", "QtyAvailable" }).ToArray();

        #endregion

        #region AcdToys

        /// <summary>
        /// Returns BulkInsert's result for the AcdToys staging table. The AcdToys Perform methods
        /// read that table, so a run loads the file through this method first.
        /// </summary>
        public int BulkInsertAcdToysPriceAvailability(string path)
        {
            return BulkInsert("AcdToysPriceAvailabilityImport", path);
        }

        public int PerformAcdToysProductCategoryUpdates(DateTime runDate)
        {
            // renew true gives existing AcdToys category codes the staged description and this
            // runDate as ModifyDate. The result counts only the codes newly inserted.
            return UpdateCategories(ACD_DISTRIBUTION, StagedCategories("AcdToysPriceAvailabilityImport"), runDate, true);
        }

        public int PerformAcdToysProductUpdates(DateTime runDate)
        {
            // insertNew true adds staged SKUs that are missing from VendorProduct before the
            // update. The result is the staging table's row count, not the number of products
            // changed.
            return UpdateVendorProducts(ACD_DISTRIBUTION, "AcdToysPriceAvailabilityImport", runDate, true, ALL_COLUMNS);
        }

        public List<spGetNewAcdToysProducts_Result> GetNewAcdToysProducts
        {
            get { return GetNewProducts<spGetNewAcdToysProducts_Result>(ACD_DISTRIBUTION); }
        }

        #endregion

        #region Arbitech

        public int? BulkInsertArbitechPriceAvailability(string path)
        {
            return BulkInsert("ArbitechPriceAvailabilityImport", path);
        }

        public int? PerformArbitechProductCategoryUpdatess(DateTime runDate)
        {
            return UpdateCategories(ARBITECH, StagedCategories("ArbitechPriceAvailability"), runDate, true);
        }

        public int? PerformArbitechProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(ARBITECH, "ArbitechPriceAvailability", runDate, true, ALL_COLUMNS);
        }

        public List<spGetNewArbitechProducts_Result> GetNewArbitechProducts
        {
            get { return GetNewProducts<spGetNewArbitechProducts_Result>(ARBITECH); }
        }

        #endregion

        #region Asi

        public int BulkInsertAsiProductAvailability(string path)
        {
            return BulkInsert("AsiProductAvailabilityImport", path);
        }

        public int PerformAsiProductUpdates(DateTime runDate)
        {
            // Writes only the five product columns and inserts new SKUs. The price and inventory
            // passes below run with insertNew false, so a new SKU gets its cost and stock only
            // after this pass has added it.
            return UpdateVendorProducts(ASI, "AsiProductAvailabilityImport", runDate, true, PRODUCT_COLUMNS);
        }

        public int PerformAsiProductPriceUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(ASI, "AsiProductAvailabilityImport", runDate, false, "Cost");
        }

        public int PerformAsiProductInventoryUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(ASI, "AsiProductAvailabilityImport", runDate, false, "QtyAvailable");
        }

        public List<spGetNewAsiProducts_Result> GetNewAsiProducts
        {
            get { return GetNewProducts<spGetNewAsiProducts_Result>(ASI); }
        }

        #endregion

        #region BlueStar

        public int? BulkInsertBlueStarPriceAvailability(string path)
        {
            return BulkInsert("BlueStarPriceAvailabilityImport", path);
        }

        public int PerformBlueStarProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(BLUESTAR, "BlueStarPriceAvailabilityImport", runDate, true, ALL_COLUMNS);
        }

        public List<spGetNewBlueStarProducts_Result> GetNewBlueStarProducts
        {
            get { return GetNewProducts<spGetNewBlueStarProducts_Result>(BLUESTAR); }
        }

        #endregion

        #region DAndH

        public int? BulkInsertDAndHProductCategory(string path)
        {
            return BulkInsert("DAndHProductCategoryImport", path);
        }

        public int? PerformDAndHProductCategoryUpdates(DateTime runDate)
        {
            // Passes the staging table's rows as they are, so the table must already have Code and
            // the three LevelOne/Two/ThreeDescription columns that UpdateCategories reads.
            // StagedCategories, by contrast, derives those columns.
            return UpdateCategories(DANDH, "SELECT * FROM DAndHProductCategoryImport", runDate, true);
        }

        public int? BulkInsertDAndHPriceAvailability(string path)
        {
            return BulkInsert("DAndHPriceAvailabilityImport", path);
        }

        public int? PerformDAndHProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(DANDH, "DAndHPriceAvailabilityImport", runDate, true, ALL_COLUMNS);
        }

        public List<spGetNewDAndHProducts_Result> GetNewDAndHProducts
        {
            get { return GetNewProducts<spGetNewDAndHProducts_Result>(DANDH); }
        }

        #endregion

        #region DouglasStewart

        public int? BulkInsertDouglasStewartPriceAvailability(string path)
        {
            return BulkInsert("DouglasStewartPriceAvailabilityImport", path);
        }

        public int? PerformDouglasStewartProductCategoryInserts(DateTime runDate)
        {
            // renew false only adds category codes that are not stored yet. Existing Douglas
            // Stewart categories keep their descriptions and ModifyDate.
            return UpdateCategories(DOUGLAS_STEWART, StagedCategories("DouglasStewartPriceAvailabilityImport"), runDate, false);
        }

        public int? PerformDouglasStewartProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(DOUGLAS_STEWART, "DouglasStewartPriceAvailabilityImport", runDate, true, ALL_COLUMNS);
        }

        public List<spGetNewDouglasStewartProducts_Result> GetNewDouglasStewartProducts
        {
            get { return GetNewProducts<spGetNewDouglasStewartProducts_Result>(DOUGLAS_STEWART); }
        }

        #endregion

        #region Essendant

        public int? BulkInsertEssendantPriceAvailability(string path)
        {
            return BulkInsert("EssendantPriceAvailabilityImport", path);
        }

        public int? PerformEssendantProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(ESSENDANT, StagedCategories("EssendantPriceAvailabilityImport"), runDate, true);
        }

        public int? PerformEssendantProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(ESSENDANT, "EssendantPriceAvailabilityImport", runDate, true, ALL_COLUMNS);
        }

        /// <summary>
        /// Zeroes the Essendant stock that this run's file did not list.
        /// </summary>
        public int PerformEssendantPostImportCleanup(DateTime runDate)
        {
            // Needs the same runDate as PerformEssendantProductUpdates. That pass sets
            // InventoryDate to runDate on every listed SKU, and this clear zeroes rows dated
            // before runDate. With runDate T for the update and T plus one second here, every
            // Essendant row with stock would go to 0. .Value gives the number of rows zeroed.
            return ClearPreviosVendorInventory(VendorId(ESSENDANT), runDate).Value;
        }

        public List<spGetNewEssendantProducts_Result> GetNewEssendantProducts
        {
            get { return GetNewProducts<spGetNewEssendantProducts_Result>(ESSENDANT); }
        }

        #endregion

        #region IngramMicro

        public int BulkInsertIngramMicroAvailability(string path)
        {
            return BulkInsert("IngramMicroAvailabilityImport", path);
        }

        public int PerformIngramMicroAvailabilityUpdates(DateTime runDate)
        {
            // Updates only QtyAvailable and inserts nothing. Availability rows for SKUs that
            // Ingram Micro does not yet have in VendorProduct are skipped, and each matched row
            // gets InventoryDate set to runDate.
            return UpdateVendorProducts(INGRAM_MICRO, "IngramMicroAvailabilityImport", runDate, false, "QtyAvailable");
        }

        public int BulkInsertIngramMicroProductCategory(string path)
        {
            return BulkInsert("IngramMicroProductCategoryImport", path);
        }

        public int PerformIngramMicroProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(INGRAM_MICRO, "SELECT * FROM IngramMicroProductCategoryImport", runDate, true);
        }

        public int? BulkInsertIngramMicroPrice(string path)
        {
            return BulkInsert("IngramMicroPriceImport", path);
        }

        public int PerformIngramMicroProductUpdates(DateTime runDate)
        {
            // Product details and new SKUs come from the price file. Cost is applied from the same
            // table by PerformIngramMicroPriceUpdates, and stock comes from the separate
            // availability table.
            return UpdateVendorProducts(INGRAM_MICRO, "IngramMicroPriceImport", runDate, true, PRODUCT_COLUMNS);
        }

        public int PerformIngramMicroPriceUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(INGRAM_MICRO, "IngramMicroPriceImport", runDate, false, "Cost");
        }

        public List<spGetNewIngramMicroProducts_Result> GetNewIngramMicroProducts
        {
            get { return GetNewProducts<spGetNewIngramMicroProducts_Result>(INGRAM_MICRO); }
        }

        #endregion

        #region Keystone

        public int BulkInsertKeystonePriceAvailability(string path)
        {
            return BulkInsert("KeystonePriceAvailabilityImport", path);
        }

        public int PerformKeystoneAutoProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(KEYSTONE, StagedCategories("KeystonePriceAvailabilityImport"), runDate, true);
        }

        public int PerformKeystoneAutoProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(KEYSTONE, "KeystonePriceAvailabilityImport", runDate, true, ALL_COLUMNS);
        }

        #endregion

        #region NotionsMarketing

        public int? BulkInsertNotionsPriceAvail(string path)
        {
            return BulkInsert("NotionsPriceAvailImport", path);
        }

        /// <summary>
        /// A full file (not a delta) lists all the vendor's stock: what it does not list is out of stock.
        /// </summary>
        public int PerformNotionsPriceAvailUpdates(DateTime runDate, bool isDelta)
        {
            // The returned count is the number of rows staged from this file. Rows zeroed by the
            // clear below are not added to it.
            int count = UpdateVendorProducts(NOTIONS_MARKETING, "NotionsPriceAvailImport", runDate, false, "Cost", "QtyAvailable");
            // The update has just dated every listed SKU with runDate. The clear touches only rows
            // dated earlier, so it keeps the stock of listed SKUs and zeroes the rest of the
            // vendor's stock. A delta file leaves those unlisted rows as they are.
            if (!isDelta)
                ClearPreviosVendorInventory(VendorId(NOTIONS_MARKETING), runDate);
            return count;
        }

        public int? BulkInsertNotionsProduct(string path)
        {
            return BulkInsert("NotionsProductImport", path);
        }

        public int? PerformNotionsProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(NOTIONS_MARKETING, StagedCategories("NotionsProductImport"), runDate, true);
        }

        public int PerformNotionsProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(NOTIONS_MARKETING, "NotionsProductImport", runDate, true, PRODUCT_COLUMNS);
        }

        public int PerformNotionsMfgMapPriceUpdates(DateTime runDate, int userId)
        {
            // Writes the MAP to catalog listings, not to VendorProduct, and records userId as
            // ModifyUser. The result counts the listings changed.
            return UpdateMapPrices(NOTIONS_MARKETING, "NotionsProductImport", runDate, userId);
        }

        #endregion

        #region ScanSource

        public int? BulkInsertScanSourcePriceAvailability(string path)
        {
            return BulkInsert("ScanSourcePriceAvailabilityImport", path);
        }

        public int? PerformScanSourceProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(SCANSOURCE, StagedCategories("ScanSourcePriceAvailability"), runDate, true);
        }

        public int? PerformScanSourceProductUpdates(DateTime runDate)
        {
            // Leaves out Upc and CategoryCode, so ScanSource products keep those values whatever
            // the file holds.
            return UpdateVendorProducts(SCANSOURCE, "ScanSourcePriceAvailability", runDate, true, "MfgName", "MfgPartNo", "Description", "Cost", "QtyAvailable");
        }

        public List<spGetNewScanSourceProducts_Result> GetNewScanSourceProducts
        {
            get { return GetNewProducts<spGetNewScanSourceProducts_Result>(SCANSOURCE); }
        }

        #endregion

        #region SpRichards

        public int? BulkInsertSpRichardsAvailability(string path)
        {
            return BulkInsert("SpRichardsAvailabilityImport", path);
        }

        public int PerformSpRichardsProductInventoryUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(SPRICHARDS, "SpRichardsAvailabilityImport", runDate, false, "QtyAvailable");
        }

        /// <summary>
        /// Loads the rows between the file's header and its footer (the last of the expected rows).
        /// </summary>
        public int? BulkInsertSpRichardsPrice(string path, int expectedRowsIncludingFooter)
        {
            // The count passed is the expected rows minus the footer: a file announced as 1001
            // rows including its footer gives 1000. The file is pipe-delimited.
            return BulkInsert("SpRichardsPriceImport", path, '|', expectedRowsIncludingFooter - 1);
        }

        public int PerformSpRichardsProductUpdates(DateTime runDate)
        {
            // Uses PRODUCT_COLUMNS plus Cost, six columns in all. Stock is not taken from this
            // table but from the availability table in PerformSpRichardsProductInventoryUpdates.
            return UpdateVendorProducts(SPRICHARDS, "SpRichardsPriceImport", runDate, true, PRODUCT_COLUMNS.Concat(new[] { "Cost" }).ToArray());
        }

        public int SpRichardsProductCategoryInserts(DateTime runDate)
        {
            return UpdateCategories(SPRICHARDS, StagedCategories("SpRichardsPriceImport"), runDate, false);
        }

        public List<spGetNewSPRichardsProducts_Result> GetNewSPRichardsProducts
        {
            get { return GetNewProducts<spGetNewSPRichardsProducts_Result>(SPRICHARDS); }
        }

        #endregion

        #region SportsmansSupplyInc

        public int? BulkInsertSSIInventory(string path)
        {
            return BulkInsert("SSIInventoryImport", path);
        }

        public int PerformSSIProductInventoryUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(SSI, "SSIInventoryImport", runDate, false, "QtyAvailable");
        }

        public int? BulkInsertSSIPrice(string path)
        {
            return BulkInsert("SSIPriceImport", path);
        }

        public int PerformSSIProductPriceUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(SSI, "SSIPriceImport", runDate, false, "Cost");
        }

        public int? BulkInsertSSIProduct(string path)
        {
            return BulkInsert("SSIProductImport", path);
        }

        public int? PerformSSIProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(SSI, StagedCategories("SSIProductImport"), runDate, true);
        }

        public int PerformSSIProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(SSI, "SSIProductImport", runDate, true, PRODUCT_COLUMNS);
        }

        public int PerformSSIMfgMapPriceUpdates(DateTime runDate, int userId)
        {
            return UpdateMapPrices(SSI, "SSIProductImport", runDate, userId);
        }

        #endregion

        #region SunRise

        public int? BulkInsertSunrisePriceAvailability(string path)
        {
            return BulkInsert("SunrisePriceAvailabilityImport", path);
        }

        public int? PerformSunriseProductCategoryInserts(DateTime runDate)
        {
            return UpdateCategories(SUNRISE, StagedCategories("SunrisePriceAvailability"), runDate, false);
        }

        public int PerformSunriseProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(SUNRISE, "SunrisePriceAvailability", runDate, true, ALL_COLUMNS);
        }

        public List<spGetNewSunriseProducts_Result> GetNewSunriseProducts
        {
            get { return GetNewProducts<spGetNewSunriseProducts_Result>(SUNRISE); }
        }

        #endregion

        #region SuppliesNetwork

        public int? BulkInsertSuppliesNetworkPriceAvailability(string path)
        {
            // Passes ',' as the delimiter; calls that pass none rely on BulkInsert's own default.
            return BulkInsert("SuppliesNetworkPriceAvailabilityImport", path, ',');
        }

        public int PerformSuppliesNetworkProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(SUPPLIES_NETWORK, StagedCategories("SuppliesNetworkPriceAvailability"), runDate, true);
        }

        public int PerformSuppliesNetworkProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(SUPPLIES_NETWORK, "SuppliesNetworkPriceAvailability", runDate, true, ALL_COLUMNS);
        }

        public List<spGetNewSuppliesNetworkProducts_Result> GetNewSuppliesNetworkProducts
        {
            get { return GetNewProducts<spGetNewSuppliesNetworkProducts_Result>(SUPPLIES_NETWORK); }
        }

        #endregion

        #region Synnex

        public int? BulkInsertSynnexProductCategory(string path)
        {
            return BulkInsert("SynnexProductCategoryImport", path);
        }

        public int PerformSynnexProductCategoryUpdates(DateTime runDate)
        {
            // Like DAndH, this reads the category table as it is, so the table must supply Code
            // and the three description columns itself.
            return UpdateCategories(SYNNEX, "SELECT * FROM SynnexProductCategoryImport", runDate, true);
        }

        public int? BulkInsertSynnexInventoryV2(string path)
        {
            return BulkInsert("SynnexInventoryImport", path);
        }

        /// <summary>
        /// Gives the stock of the file to the known products of the vendor (the task's).
        /// </summary>
        public int PerformSynnexInventoryUpdatesV2(int vendorId, DateTime runDate)
        {
            // Single throws when the id has no Vendor row. The name it finds becomes @vendor, so
            // the stock goes to whichever vendor the id names, which need not be the Synnex
            // constant.
            string vendor = Context.Database.SqlQuery<string>("SELECT Name FROM Vendor WHERE VendorId = @vendorId", new MySqlParameter("@vendorId", vendorId)).Single();
            return UpdateVendorProducts(vendor, "SynnexInventoryImport", runDate, false, "QtyAvailable");
        }

        public int? BulkInsertSynnexPriceAvailabilityV2(string path)
        {
            // Passes a tab as the delimiter.
            return BulkInsert("SynnexPriceAvailabilityImport", path, '\t');
        }

        public int PerformSynnexProductUpdates(DateTime runDate)
        {
            // Writes the product columns and QtyAvailable and inserts new SKUs, but leaves Cost
            // alone. Cost comes from PerformSynnexProductPriceUpdates on the same table.
            return UpdateVendorProducts(SYNNEX, "SynnexPriceAvailability", runDate, true, PRODUCT_COLUMNS.Concat(new[] { "QtyAvailable" }).ToArray());
        }

        public int PerformSynnexProductPriceUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(SYNNEX, "SynnexPriceAvailability", runDate, false, "Cost");
        }

        public List<spGetNewSynnexProducts_Result> GetNewSynnexProducts
        {
            get { return GetNewProducts<spGetNewSynnexProducts_Result>(SYNNEX); }
        }

        #endregion

        #region TechData

        public int? BulkInsertTechDataProductAvailability(string path)
        {
            return BulkInsert("TechDataProductAvailabilityImport", path);
        }

        public int PerformTechDataProductInventoryUpdates(DateTime runDate)
        {
            // Tech Data stock, cost and product details come from three separate staging tables.
            // Only PerformTechDataProductUpdates inserts SKUs, so a new SKU receives stock and
            // cost from the other two passes only after it has been added.
            return UpdateVendorProducts(TECHDATA, "TechDataProductAvailabilityImport", runDate, false, "QtyAvailable");
        }

        public int? BulkInsertTechDataProductPrices(string path)
        {
            return BulkInsert("TechDataProductPriceImport", path);
        }

        public int PerformTechDataProductPriceUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(TECHDATA, "TechDataProductPriceImport", runDate, false, "Cost");
        }

        public int? BulkInsertTechDataProducts(string path)
        {
            return BulkInsert("TechDataProductImport", path);
        }

        public int PerformTechDataProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(TECHDATA, StagedCategories("TechDataProductImport"), runDate, true);
        }

        public int PerformTechDataProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(TECHDATA, "TechDataProductImport", runDate, true, PRODUCT_COLUMNS);
        }

        public List<spGetNewTechDataProducts_Result> GetNewTechDataProducts
        {
            get { return GetNewProducts<spGetNewTechDataProducts_Result>(TECHDATA); }
        }

        #endregion

        #region Transamerican

        public int? BulkInsertTransamericanDimensions(string path)
        {
            return BulkInsert("TransamericanDimensionsImport", path);
        }

        public int? BulkInsertTransamericanPriceAvailability(string path)
        {
            return BulkInsert("TransamericanPriceAvailabilityImport", path);
        }

        public int PerformTransamericanProductInventoryUpdates(DateTime runDate)
        {
            // Takes only stock from the price-availability table, and only for SKUs already in
            // VendorProduct for Transamerican.
            return UpdateVendorProducts(TRANSAMERICAN, "TransamericanPriceAvailabilityImport", runDate, false, "QtyAvailable");
        }

        public int? BulkInsertTransamericanPrice(string path)
        {
            return BulkInsert("TransamericanPriceImport", path);
        }

        public int? PerformTransamericanProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(TRANSAMERICAN, StagedCategories("TransamericanPriceImport"), runDate, true);
        }

        public int PerformTransamericanProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(TRANSAMERICAN, "TransamericanPriceImport", runDate, true, ALL_COLUMNS);
        }

        #endregion

        #region Wynit

        public int? BulkInsertWynitPriceAvailability(string path)
        {
            return BulkInsert("WynitPriceAvailabilityImport", path);
        }

        public int PerformWynitProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(WYNIT, "WynitPriceAvailabilityImport", runDate, true, ALL_COLUMNS);
        }

        public int WynitProductCategoryInserts(DateTime runDate)
        {
            return UpdateCategories(WYNIT, StagedCategories("WynitPriceAvailabilityImport"), runDate, false);
        }

        public List<spGetNewWynitProducts_Result> GetNewWynitProducts
        {
            get { return GetNewProducts<spGetNewWynitProducts_Result>(WYNIT); }
        }

        #endregion

        #region NewWave (the feed of NewWave.cs, which holds the vendor order jobs)

        public int BulkInsertNewWavePriceAvailability(string path)
        {
            return BulkInsert("NewWavePriceAvailabilityImport", path);
        }

        public int PerformNewWaveProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(NEW_WAVE, StagedCategories("NewWavePriceAvailability"), runDate, true);
        }

        public int PerformNewWaveProductUpdates(DateTime runDate)
        {
            return UpdateVendorProducts(NEW_WAVE, "NewWavePriceAvailability", runDate, true, ALL_COLUMNS);
        }

        public List<spGetNewNewWaveProducts_Result> GetNewNewWaveProducts
        {
            get { return GetNewProducts<spGetNewNewWaveProducts_Result>(NEW_WAVE); }
        }

        #endregion

        #region All vendors

        /// <summary>
        /// The invoice statements read from the vendors' XML files (no file upload) that no vendor invoice of their
        /// vendor, purchase order, type and number holds yet, with the vendor order's number.
        /// </summary>
        public List<spGetNewVendorXmlInvoices_Result> GetNewVendorXmlInvoices()
        {
            // A statement counts as new when no VendorInvoice has the same vendor, PO number
            // (ReferencePoNo), invoice type and invoice number (ReferenceNo). The LEFT JOIN keeps
            // statements that have no vendor order, giving '' as VendorOrderNo, and a statement
            // that matches several vendor orders comes back once per order. Dates are formatted as
            // ISO 8601 date-time text without a zone, and AmountDue is cast to text, so the result
            // type receives strings.
            return Context.Database.SqlQuery<spGetNewVendorXmlInvoices_Result>(
                "SELECT s.VendorId, s.ReferencePoNo PurchaseOrderNo, s.InvoiceType VendorInvoiceType, COALESCE(vo.VendorOrderNo, '') VendorOrderNo, " +
                "s.InvoiceNo ReferenceNo, DATE_FORMAT(s.InvoiceDate, '%Y-%m-%dT%H:%i:%s') InvoiceDate, DATE_FORMAT(s.DueDate, '%Y-%m-%dT%H:%i:%s') DueDate, " +
                "CAST(s.AmountDue AS CHAR) AmountDue FROM VendorInvoiceStatement s " +
                "LEFT JOIN VendorOrder vo ON vo.VendorPurchaseOrderId = s.VendorPurchaseOrderId AND vo.VendorId = s.VendorId " +
                "WHERE s.SourceFileUploadId IS NULL AND NOT EXISTS (SELECT 1 FROM VendorInvoice i WHERE i.VendorId = s.VendorId " +
                "AND i.PurchaseOrderNo = s.ReferencePoNo AND i.InvoiceType = s.InvoiceType AND i.ReferenceNo = s.InvoiceNo)").ToList();
        }

        /// <summary>
        /// The products of the task's vendor that are not in the catalog yet.
        /// </summary>
        public List<spGetNewVendorProducts_Result> GetNewVendorProducts(int taskId)
        {
            // The vendor is found through Task, so an unknown taskId gives an empty list.
            // ProductId IS NULL marks a vendor product not yet linked to a catalog product.
            return Context.Database.SqlQuery<spGetNewVendorProducts_Result>(
                NEW_PRODUCTS + "JOIN Task t ON t.VendorId = vp.VendorId WHERE t.TaskId = @taskId AND vp.ProductId IS NULL",
                new MySqlParameter("@taskId", taskId)).ToList();
        }

        /// <summary>
        /// Zeroes the vendor's stock that this run's feed did not refresh.
        /// </summary>
        public int? ClearPreviosVendorInventory(int vendorId, DateTime runDate)
        {
            // QtyAvailable <> 0 also skips rows whose quantity is NULL, and a NULL InventoryDate
            // counts as stale. With runDate T, a row dated T keeps its stock, while a row dated
            // before T or never dated is zeroed. The result is the number of rows zeroed.
            return Context.Database.ExecuteSqlCommand(
                "UPDATE VendorProduct SET QtyAvailable = 0 WHERE VendorId = @vendorId AND QtyAvailable <> 0 AND (InventoryDate IS NULL OR InventoryDate < CAST(@runDate AS DATETIME))",
                new MySqlParameter("@vendorId", vendorId), new MySqlParameter("@runDate", runDate));
        }

        #endregion

        #region Private Methods

        private static string StagedCategories(string table)
        {
            // Produces one row per CategoryCode. MAX(Category) picks a single description when
            // rows disagree, for example 'Toys' over 'Tools'. Levels two and three are NULL, so a
            // renew through this query clears them. Rows with a NULL CategoryCode form one NULL
            // group, which the join and the insert in UpdateCategories never use.
            return "SELECT CategoryCode AS Code, MAX(Category) AS LevelOneDescription, NULL AS LevelTwoDescription, NULL AS LevelThreeDescription FROM " +
                   table + " GROUP BY CategoryCode";
        }

        /// <summary>
        /// Adds the vendor's staged categories that are new (returns how many) and, when renew is set, gives the others
        /// the staged descriptions.
        /// </summary>
        private int UpdateCategories(string vendor, string stagedCategories, DateTime runDate, bool renew)
        {
            // The WHERE limits the join on Code to this vendor's categories. Every matched row
            // gets ModifyDate = runDate even when its descriptions are unchanged, and the
            // affected-row count of this update is discarded.
            if (renew)
                Context.Database.ExecuteSqlCommand(
                    "UPDATE VendorProductCategory c JOIN (" + stagedCategories + ") s ON s.Code = c.Code SET c.LevelOneDescription = s.LevelOneDescription, " +
                    "c.LevelTwoDescription = s.LevelTwoDescription, c.LevelThreeDescription = s.LevelThreeDescription, c.ModifyDate = @runDate WHERE c.VendorId = " + VENDOR_ID,
                    Parameters(vendor, runDate));
            // INSERT IGNORE skips staged codes that would duplicate a unique key of
            // VendorProductCategory, so the count returned is the categories added. New rows get
            // Export = 1 and runDate as both create and modify date.
            return Context.Database.ExecuteSqlCommand(
                "INSERT IGNORE INTO VendorProductCategory (VendorId, Code, LevelOneDescription, LevelTwoDescription, LevelThreeDescription, Export, CreateDate, ModifyDate) " +
                "SELECT " + VENDOR_ID + ", s.Code, s.LevelOneDescription, s.LevelTwoDescription, s.LevelThreeDescription, 1, @runDate, @runDate FROM (" + stagedCategories + ") s WHERE s.Code IS NOT NULL",
                Parameters(vendor, runDate));
        }

        /// <summary>
        /// Gives the vendor's products the staged values of the columns, adding the products that are new when insertNew
        /// is set; a quantity dates the stock with the run, and an empty one is 0. Returns the number of staged rows.
        /// </summary>
        private int UpdateVendorProducts(string vendor, string staged, DateTime runDate, bool insertNew, params string[] columns)
        {
            // Builds one SET term per column: ("Cost", "QtyAvailable") gives "p.Cost = s.Cost" and
            // "p.QtyAvailable = IFNULL(s.QtyAvailable, 0), p.InventoryDate = @runDate". The names
            // are spliced in unquoted, and at least one is needed because the SET list starts with
            // them.
            var sets = columns.Select(c => "p." + c + (c == "QtyAvailable" ? " = IFNULL(s.QtyAvailable, 0), p.InventoryDate = @runDate" : " = s." + c));
            // Adds each distinct non-null staged SKU under the vendor before the update, so the
            // UPDATE below fills in the new rows within the same call. INSERT IGNORE skips SKUs
            // that would duplicate a unique key.
            if (insertNew)
                Context.Database.ExecuteSqlCommand(
                    "INSERT IGNORE INTO VendorProduct (VendorId, VendorSku) SELECT DISTINCT " + VENDOR_ID + ", VendorSku FROM " + staged + " WHERE VendorSku IS NOT NULL",
                    Parameters(vendor, runDate));
            // Matches staged rows to the vendor's products by VendorSku and stamps ModifyDate with
            // runDate. When a SKU is staged on several rows, MySQL updates the product once from
            // one of them, and which row is used is not defined.
            Context.Database.ExecuteSqlCommand(
                "UPDATE VendorProduct p JOIN " + staged + " s ON s.VendorSku = p.VendorSku SET " + string.Join(", ", sets) + ", p.ModifyDate = @runDate WHERE p.VendorId = " + VENDOR_ID,
                Parameters(vendor, runDate));
            // COUNT(*) comes back as long and is cast to int. It counts every staged row,
            // including rows with a NULL SKU or with no matching product.
            return (int)Context.Database.SqlQuery<long>("SELECT COUNT(*) FROM " + staged).Single();
        }

        /// <summary>
        /// Gives the listings of the vendor's catalog products the manufacturer's minimum advertised price (MAP) staged.
        /// </summary>
        private int UpdateMapPrices(string vendor, string staged, DateTime runDate, int userId)
        {
            // Only staged rows with a Map change anything. A catalog product with several listings
            // has all of them updated, and the result counts the listings changed. @userId is
            // appended to the vendor and runDate parameters.
            return Context.Database.ExecuteSqlCommand(
                "UPDATE ProductListing l JOIN VendorProduct p ON p.ProductId = l.ProductId JOIN " + staged + " s ON s.VendorSku = p.VendorSku " +
                "SET l.Map = s.Map, l.ModifyDate = @runDate, l.ModifyUser = @userId WHERE s.Map IS NOT NULL AND p.VendorId = " + VENDOR_ID,
                Parameters(vendor, runDate).Concat(new object[] { new MySqlParameter("@userId", userId) }).ToArray());
        }

        private int VendorId(string vendor)
        {
            // Single throws when no Vendor row, or more than one, has this name.
            return Context.Database.SqlQuery<int>("SELECT VendorId FROM Vendor WHERE Name = @vendor", new MySqlParameter("@vendor", vendor)).Single();
        }

        private List<T> GetNewProducts<T>(string vendor)
        {
            // SqlQuery maps the six NEW_PRODUCTS columns to the properties of T by name, so each
            // result type used here has to offer them. An unknown vendor name gives an empty list.
            return Context.Database.SqlQuery<T>(
                NEW_PRODUCTS + "JOIN Vendor v ON v.VendorId = vp.VendorId WHERE v.Name = @vendor AND vp.ProductId IS NULL",
                new MySqlParameter("@vendor", vendor)).ToList();
        }

        private static object[] Parameters(string vendor, DateTime runDate)
        {
            // Builds a new pair of parameters for every statement. Statements that use only
            // @vendor still receive @runDate.
            return new object[] { new MySqlParameter("@vendor", vendor), new MySqlParameter("@runDate", runDate) };
        }

        #endregion

        #region TestFreaks

        /// <summary>
        /// Loads the ratings file (comma-delimited, header row first) into TestFreaksRatingImport.
        /// </summary>
        public int? BulkInsertTestFreaksRatings(string path)
        {
            return BulkInsert("TestFreaksRatingImport", path, ',');
        }

        /// <summary>
        /// Adds the staged ratings of new catalog ids and updates the others.
        /// </summary>
        public void PerformTestFreaksRatingsUpdate(DateTime runDate, int userId)
        {
            // ON DUPLICATE KEY UPDATE turns a row that hits an existing unique key into an update.
            // VALUES() reads the row that would have been inserted, so CreateDate and CreateUser
            // keep their first values. Staged rows without a CatalogId are skipped.
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO ProductTestFreaksRating (CatalogId, Rating, ReviewCount, CreateDate, CreateUser, ModifyDate, ModifyUser) " +
                "SELECT CatalogId, Rating, ReviewCount, @runDate, @userId, @runDate, @userId FROM TestFreaksRatingImport WHERE CatalogId IS NOT NULL " +
                "ON DUPLICATE KEY UPDATE Rating = VALUES(Rating), ReviewCount = VALUES(ReviewCount), ModifyDate = VALUES(ModifyDate), ModifyUser = VALUES(ModifyUser)",
                new MySqlParameter("@runDate", runDate), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// Gives the product parents' listings their rating and review count.
        /// </summary>
        public void PerformProductListingStarRatingUpdates(DateTime runDate, int userId)
        {
            // <=> is null-safe equality, so a listing with no rating yet (NULL) against a rating
            // of 4.5 counts as different and is updated; plain = would yield NULL and skip it.
            // Unchanged listings keep their ModifyDate. This reads ProductTestFreaksRating, so it
            // runs after PerformTestFreaksRatingsUpdate for the same file.
            Context.Database.ExecuteSqlCommand(
                "UPDATE ProductListing l JOIN ProductTestFreaksRating r ON r.ProductParentId = l.ProductParentId " +
                "SET l.StarRating = r.Rating, l.ReviewCount = r.ReviewCount, l.ModifyDate = @runDate, l.ModifyUser = @userId " +
                "WHERE NOT (l.StarRating <=> r.Rating AND l.ReviewCount <=> r.ReviewCount)",
                new MySqlParameter("@runDate", runDate), new MySqlParameter("@userId", userId));
        }

        #endregion

        #region Finale

        private const string FINALE = "Finale";

        /// <summary>
        /// Loads the warehouse's product feed (tab-delimited, header row first) into FinaleProductImport.
        /// </summary>
        public int? BulkInsertFinaleProducts(string path)
        {
            return BulkInsert("FinaleProductImport", path, '\t');
        }

        /// <summary>
        /// The staged products not in the catalog yet, each with the product parent of its part number when the
        /// catalog has one (a product in stock condition); identified by UPC, in the US locale.
        /// </summary>
        public List<spGetNewCalvinoProducts_Result> GetNewCalvinoProducts()
        {
            // Lists, in VendorSku order, only staged SKUs that have no VendorProduct row for
            // Finale or whose row has no ProductId; with no Vendor row named Finale the inner join
            // yields nothing. MfgPartNoStripped drops every non-alphanumeric character, so
            // 'AB-12/3' becomes 'AB123'. ProductParentId is the lowest parent among products with
            // the same maker and part number, or NULL. Condition is backquoted because it is a
            // MySQL reserved word.
            return Context.Database.SqlQuery<spGetNewCalvinoProducts_Result>(
                "SELECT i.VendorSku, v.VendorId, i.Description, i.MfgName, i.MfgPartNo, REGEXP_REPLACE(i.MfgPartNo, '[^A-Za-z0-9]', '') AS MfgPartNoStripped, i.Upc, " +
                "i.ProductCondition AS `Condition`, i.AmazonAsin, i.AmazonSellerSku AS AzSellerSku, i.Cost, IFNULL(i.QtyAvailable, 0) AS QtyAvailable, i.CreateDate, " +
                "(SELECT MIN(p.ProductParentId) FROM Product p WHERE p.MfgName = i.MfgName AND p.MfgPartNo = i.MfgPartNo) AS ProductParentId, " +
                "NULL AS ProductUnitOfMeasureId, 1 AS ProductIdentifierTypeId, 1 AS LocaleId FROM FinaleProductImport i JOIN Vendor v ON v.Name = @vendor " +
                "LEFT JOIN VendorProduct vp ON vp.VendorId = v.VendorId AND vp.VendorSku = i.VendorSku WHERE i.VendorSku IS NOT NULL AND vp.ProductId IS NULL ORDER BY i.VendorSku",
                new MySqlParameter("@vendor", FINALE)).ToList();
        }

        /// <summary>
        /// Gives the warehouse's products the staged cost and stock.
        /// </summary>
        public void ProcessFinaleProductUpdates(DateTime runDate)
        {
            // Changes only existing Finale VendorProduct rows and inserts nothing. A NULL staged
            // quantity is stored as 0, and InventoryDate is set to runDate.
            Context.Database.ExecuteSqlCommand(
                "UPDATE VendorProduct vp JOIN FinaleProductImport i ON i.VendorSku = vp.VendorSku SET vp.Cost = i.Cost, vp.QtyAvailable = IFNULL(i.QtyAvailable, 0), " +
                "vp.InventoryDate = @runDate, vp.ModifyDate = @runDate WHERE vp.VendorId = " + VENDOR_ID, Parameters(FINALE, runDate));
        }

        #endregion
    }
}
