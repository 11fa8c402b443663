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
        private const string NEW_WAVE = "NewWave";

        private const string VENDOR_ID = "(SELECT VendorId FROM Vendor WHERE Name = @vendor)";
        // the vendor products not in the catalog yet, as spGetNewVendorProducts_Result gives them
        private const string NEW_PRODUCTS = "SELECT vp.VendorProductId, vp.VendorSku, vp.MfgName, vp.MfgPartNo, vp.Description, vp.Upc FROM VendorProduct vp ";
        private static readonly string[] PRODUCT_COLUMNS = { "MfgName", "MfgPartNo", "Description", "Upc", "CategoryCode" };
        private static readonly string[] ALL_COLUMNS = PRODUCT_COLUMNS.Concat(new[] { "Cost", "QtyAvailable" }).ToArray();

        #endregion

        #region AcdToys

        public int BulkInsertAcdToysPriceAvailability(string path)
        {
            return BulkInsert("AcdToysPriceAvailabilityImport", path);
        }

        public int PerformAcdToysProductCategoryUpdates(DateTime runDate)
        {
            return UpdateCategories(ACD_DISTRIBUTION, StagedCategories("AcdToysPriceAvailabilityImport"), runDate, true);
        }

        public int PerformAcdToysProductUpdates(DateTime runDate)
        {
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
            int vendorId = Context.Database.SqlQuery<int>("SELECT VendorId FROM Vendor WHERE Name = @vendor", new MySqlParameter("@vendor", ESSENDANT)).Single();
            return ClearPreviosVendorInventory(vendorId, runDate).Value;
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
        /// The products of the task's vendor that are not in the catalog yet.
        /// </summary>
        public List<spGetNewVendorProducts_Result> GetNewVendorProducts(int taskId)
        {
            return Context.Database.SqlQuery<spGetNewVendorProducts_Result>(
                NEW_PRODUCTS + "JOIN Task t ON t.VendorId = vp.VendorId WHERE t.TaskId = @taskId AND vp.ProductId IS NULL",
                new MySqlParameter("@taskId", taskId)).ToList();
        }

        /// <summary>
        /// Zeroes the vendor's stock that this run's feed did not refresh.
        /// </summary>
        public int? ClearPreviosVendorInventory(int vendorId, DateTime runDate)
        {
            return Context.Database.ExecuteSqlCommand(
                "UPDATE VendorProduct SET QtyAvailable = 0 WHERE VendorId = @vendorId AND QtyAvailable <> 0 AND (InventoryDate IS NULL OR InventoryDate < CAST(@runDate AS DATETIME))",
                new MySqlParameter("@vendorId", vendorId), new MySqlParameter("@runDate", runDate));
        }

        #endregion

        #region Private Methods

        private static string StagedCategories(string table)
        {
            return "SELECT CategoryCode AS Code, MAX(Category) AS LevelOneDescription, NULL AS LevelTwoDescription, NULL AS LevelThreeDescription FROM " +
                   table + " GROUP BY CategoryCode";
        }

        /// <summary>
        /// Adds the vendor's staged categories that are new (returns how many) and, when renew is set, gives the others
        /// the staged descriptions.
        /// </summary>
        private int UpdateCategories(string vendor, string stagedCategories, DateTime runDate, bool renew)
        {
            if (renew)
                Context.Database.ExecuteSqlCommand(
                    "UPDATE VendorProductCategory c JOIN (" + stagedCategories + ") s ON s.Code = c.Code SET c.LevelOneDescription = s.LevelOneDescription, " +
                    "c.LevelTwoDescription = s.LevelTwoDescription, c.LevelThreeDescription = s.LevelThreeDescription, c.ModifyDate = @runDate WHERE c.VendorId = " + VENDOR_ID,
                    Parameters(vendor, runDate));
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
            var sets = columns.Select(c => "p." + c + (c == "QtyAvailable" ? " = IFNULL(s.QtyAvailable, 0), p.InventoryDate = @runDate" : " = s." + c));
            if (insertNew)
                Context.Database.ExecuteSqlCommand(
                    "INSERT IGNORE INTO VendorProduct (VendorId, VendorSku) SELECT DISTINCT " + VENDOR_ID + ", VendorSku FROM " + staged + " WHERE VendorSku IS NOT NULL",
                    Parameters(vendor, runDate));
            Context.Database.ExecuteSqlCommand(
                "UPDATE VendorProduct p JOIN " + staged + " s ON s.VendorSku = p.VendorSku SET " + string.Join(", ", sets) + ", p.ModifyDate = @runDate WHERE p.VendorId = " + VENDOR_ID,
                Parameters(vendor, runDate));
            return (int)Context.Database.SqlQuery<long>("SELECT COUNT(*) FROM " + staged).Single();
        }

        private List<T> GetNewProducts<T>(string vendor)
        {
            return Context.Database.SqlQuery<T>(
                NEW_PRODUCTS + "JOIN Vendor v ON v.VendorId = vp.VendorId WHERE v.Name = @vendor AND vp.ProductId IS NULL",
                new MySqlParameter("@vendor", vendor)).ToList();
        }

        private static object[] Parameters(string vendor, DateTime runDate)
        {
            return new object[] { new MySqlParameter("@vendor", vendor), new MySqlParameter("@runDate", runDate) };
        }

        #endregion
    }
}
