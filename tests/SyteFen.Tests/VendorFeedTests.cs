/*
 * Tests of the vendor feed jobs, run end to end against a local FTP server and the shared MySQL
 * database. RunFeed places a sample file under FtpRoot, clears the local working folder, builds a
 * worker for the task through VaultDatabase.CreateWorker and runs Process. It then requires a run
 * with no errors, a Completed status and exactly one archived copy of the file. The tests then
 * read the loaded rows back through Product, Category and Scalar, which join several columns into
 * one string so a single Assert.Equal checks them all. RunFeed removes the vendor's VendorProduct
 * rows first unless knownVendor is set, which tests pass after seeding rows of their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Calvino.ProductLibrary;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using VaultDbModel;
using Xunit;

namespace SyteFen.Tests
{
    [Collection("Vault")]
    public class VendorFeedTests
    {
        private static readonly string FtpRoot = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "ftproot");
        private readonly VaultDatabase db;

        /// <summary>
        /// xUnit supplies the VaultDatabase through the "Vault" collection, so every test class in
        /// that collection shares one database and these tests do not run in parallel with each
        /// other.
        /// </summary>
        public VendorFeedTests(VaultDatabase db)
        {
            this.db = db;
        }

        /// <summary>
        /// Runs the task as the program does: a task row of the vendor (none of its products known yet, unless
        /// knownVendor) whose file, the sample, waits on the FTP server.
        /// </summary>
        internal BaseWorker RunFeed(string taskName, int vendorId, string sampleFile, bool knownVendor = false)
        {
            // One FTP folder per task name, so feeds that use the same sample file name do not
            // overwrite each other; the leading and trailing slashes let it be appended to FtpRoot
            // and passed to the worker as is.
            string ftpFolder = "/feedtests/" + taskName + "/";
            Directory.CreateDirectory(FtpRoot + ftpFolder);
            // Overwrite is true so a rerun replaces the copy left by an earlier run instead of
            // throwing.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorFiles", sampleFile), FtpRoot + ftpFolder + sampleFile, true);
            string localFolder = Path.Combine(Path.GetTempPath(), "sytefen-feedtests", taskName) + "/";
            // The local folder is deleted so the Archive check below counts only this run's file;
            // an archived copy from an earlier run would make Assert.Single fail.
            if (Directory.Exists(localFolder))
                Directory.Delete(localFolder, true);

            // Without this delete, products from an earlier run would already exist, and the
            // checks that the feed created them would pass without the feed doing anything.
            if (!knownVendor)
                db.Scalar("DELETE FROM VendorProduct WHERE VendorId = @vendorId", new MySqlParameter("@vendorId", vendorId));
            // After the task name, vendor id and flag, CreateWorker takes alternating setting
            // names and values: the FTP address and login, the remote folder and file, and the
            // local folder the file is downloaded to.
            var worker = db.CreateWorker(taskName, vendorId, true, "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass",
                "FtpFilePath", ftpFolder, "FtpFileName", sampleFile, "LocalFilePath", localFolder, "LocalFileName", sampleFile);
            worker.Process();

            Assert.Empty(worker.TaskErrors);
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            // The archived copy keeps the sample's base name followed by an underscore, so
            // price_availability.txt is matched by the pattern price_availability_*.
            Assert.Single(Directory.GetFiles(localFolder + "Archive/", Path.GetFileNameWithoutExtension(sampleFile) + "_*"));
            return worker;
        }

        internal object Scalar(string sql, int vendorId)
        {
            return db.Scalar(sql, new MySqlParameter("@vendorId", vendorId));
        }

        internal string Product(int vendorId, string vendorSku)
        {
            // CONCAT_WS skips NULL columns, and the LEFT JOIN still returns a vendor product that
            // has no catalog product. Cost 18.50, quantity 40 and code Toys.Games.Board give
            // "18.50 40 Toys.Games.Board" followed by the maker and part number. Convert.ToString
            // turns a null or DBNull result into an empty string, so a missing row fails the
            // comparison instead of throwing.
            return Convert.ToString(db.Scalar(
                "SELECT CONCAT_WS(' ', vp.Cost, vp.QtyAvailable, vp.CategoryCode, p.MfgName, p.MfgPartNo) FROM VendorProduct vp LEFT JOIN Product p ON p.ProductId = vp.ProductId WHERE vp.VendorId = @vendorId AND vp.VendorSku = @sku",
                new MySqlParameter("@vendorId", vendorId), new MySqlParameter("@sku", vendorSku)));
        }

        internal string Category(int vendorId, string code)
        {
            // Joins the category's levels with slashes and skips NULL levels, so a category with
            // only two levels reads like "Computers/Notebooks".
            return Convert.ToString(db.Scalar(
                "SELECT CONCAT_WS('/', LevelOneDescription, LevelTwoDescription, LevelThreeDescription) FROM VendorProductCategory WHERE VendorId = @vendorId AND Code = @code",
                new MySqlParameter("@vendorId", vendorId), new MySqlParameter("@code", code)));
        }

        /// <summary>
        /// The vendor's products are those of the price and availability sample, each created in the catalog.
        /// </summary>
        internal void AssertPriceAvailabilityLoaded(int vendorId)
        {
            Assert.Equal("18.50 40 Toys.Games.Board Hasbro C1009", Product(vendorId, "VS-1001"));
            // The second sample product has no stock, so a feed that loads the cost but leaves the
            // quantity at its default would still pass this line; the first product, with 40,
            // tells the two apart.
            Assert.Equal("21.75 0 Computers.Accessories.Mice.Wireless Logitech 910-005565", Product(vendorId, "VS-1002"));
        }

        [Fact]
        public void AcdDistributionPriceAvailabilityLoadsProductsAndCategories()
        {
            RunFeed("AcdDistributionPriceAvailability", 1, "price_availability.txt");
            AssertPriceAvailabilityLoaded(1);
            // This feed stores a readable description for the code instead of splitting the code
            // into levels, as the feed checked in
            // BlueStarPriceAvailabilityFeedSplitsCategoryCodesIntoLevels does.
            Assert.Equal("Board Games", Category(1, "Toys.Games.Board"));
        }

        [Fact]
        public void ArbitechPriceAvailabilityFeedLoadsTheVendorCsv()
        {
            RunFeed("ArbitechPriceAvailabilityFeed", 2, "arbitech.csv");
            Assert.Equal("79.90 12 Printers.Toner HP CF280A", Product(2, "ARB-280A"));
            Assert.Equal("Toner cartridge, black", Scalar("SELECT Description FROM VendorProduct WHERE VendorId = @vendorId AND VendorSku = 'ARB-280A'", 2));
            Assert.Equal("Networking / Switches", Category(2, "Networking.Switches"));
        }

        [Fact]
        public void ArbitechPriceAvailabilityFeedFailsAndKeepsItsFileWhenItsBulkFileCannotBeCreated()
        {
            // The same steps as RunFeed, done by hand so the bulk-file names can be blocked before
            // the run and so RunFeed's success assertions are not applied.
            string ftpFolder = "/feedtests/ArbitechPriceAvailabilityFeed/";
            Directory.CreateDirectory(FtpRoot + ftpFolder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorFiles", "arbitech.csv"), FtpRoot + ftpFolder + "arbitech.csv", true);
            string localFolder = Path.Combine(Path.GetTempPath(), "sytefen-feedtests", "ArbitechPriceAvailabilityFeed") + "/";
            if (Directory.Exists(localFolder))
                Directory.Delete(localFolder, true);
            // folders hold the bulk file's name for this minute and the next two
            for (int minute = 0; minute < 3; minute++)
                Directory.CreateDirectory(localFolder + "Bulk_Arbitech_Pricing_" + DateTime.Now.AddMinutes(minute).ToString("yyyyMMdd_HHmm") + ".txt");
            var worker = db.CreateWorker("ArbitechPriceAvailabilityFeed", 2, true, "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass",
                "FtpFilePath", ftpFolder, "FtpFileName", "arbitech.csv", "LocalFilePath", localFolder, "LocalFileName", "arbitech.csv");
            worker.Process();

            Assert.Equal(TaskStatusEnum.Failed, worker.TaskStatus);
            // A failed run records no file date and leaves the downloaded file in the local folder
            // instead of moving it to Archive, so the next run can process it again.
            Assert.Null(worker.TaskLastRunFileDate);
            Assert.True(File.Exists(localFolder + "arbitech.csv"));
        }

        [Fact]
        public void AsiPriceAvailabilityFeedZeroesStockItsFileNoLongerLists()
        {
            db.Scalar("DELETE FROM VendorProduct WHERE VendorId = 3");
            // A known product that the sample does not list, seeded with a quantity of 9 and an
            // inventory date one day old.
            db.Scalar("INSERT INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, QtyAvailable, InventoryDate) VALUES (3, 'VS-0001', 'Acme', 'A-0001', 9, NOW() - INTERVAL 1 DAY)");
            // knownVendor is true so the seeded VS-0001 row survives until the feed runs.
            RunFeed("AsiPriceAvailabilityFeed", 3, "price_availability.txt", true);
            AssertPriceAvailabilityLoaded(3);
            // The int 0 matches the QtyAvailable column as the provider returns it; VS-0001 keeps
            // its row but loses its stock.
            Assert.Equal(0, Scalar("SELECT QtyAvailable FROM VendorProduct WHERE VendorId = @vendorId AND VendorSku = 'VS-0001'", 3));
        }

        [Fact]
        public void BlueStarPriceAvailabilityFeedSplitsCategoryCodesIntoLevels()
        {
            RunFeed("BlueStarPriceAvailabilityFeed", 13, "price_availability.txt");
            AssertPriceAvailabilityLoaded(13);
            Assert.Equal("Toys/Games/Board", Category(13, "Toys.Games.Board"));
            // Code parts after the second dot are joined into the third level with spaces, so
            // Computers.Accessories.Mice.Wireless becomes Computers / Accessories / "Mice
            // Wireless".
            Assert.Equal("Computers/Accessories/Mice Wireless", Category(13, "Computers.Accessories.Mice.Wireless"));
        }

        [Fact]
        public void DAndHCategoryFeedLoadsCategories()
        {
            RunFeed("DAndHCategoryFeed", 4, "category.txt");
            // Category feeds use numeric dotted codes, and each part maps to one level
            // description, so 100.20.5 gives three levels.
            Assert.Equal("Computers/Accessories/Mice", Category(4, "100.20.5"));
        }

        [Fact]
        public void DAndHPriceAvailabilityFeedLoadsProducts()
        {
            RunFeed("DAndHPriceAvailabilityFeed", 4, "price_availability.txt");
            AssertPriceAvailabilityLoaded(4);
        }

        [Fact]
        public void DouglasStewartPriceAvailabilityLoadsProductsAndCategories()
        {
            RunFeed("DouglasStewartPriceAvailability", 5, "price_availability.txt");
            AssertPriceAvailabilityLoaded(5);
            // This feed keeps only the description of the code's most specific level.
            Assert.Equal("Mice", Category(5, "Computers.Accessories.Mice.Wireless"));
        }

        [Fact]
        public void EssendantPriceAvailabilityFeedLoadsProducts()
        {
            RunFeed("EssendantPriceAvailabilityFeed", 6, "price_availability.txt");
            AssertPriceAvailabilityLoaded(6);
            Assert.Equal("Board Games", Category(6, "Toys.Games.Board"));
        }

        [Fact]
        public void IngramMicroCategoryFeedLoadsCategories()
        {
            RunFeed("IngramMicroCategoryFeed", 7, "category.txt");
            Assert.Equal("Computers/Notebooks", Category(7, "100.10"));
        }

        [Fact]
        public void IngramMicroPriceFeedLoadsProductsButNotTheirStock()
        {
            RunFeed("IngramMicroPriceFeed", 7, "price_availability.txt");
            // The price feed fills in the cost, category and catalog product, but the quantity
            // reads 0, unlike the 40 that the price and availability feeds store.
            Assert.Equal("18.50 0 Toys.Games.Board Hasbro C1009", Product(7, "VS-1001"));
        }

        [Fact]
        public void IngramMicroAvailabilityFeedUpdatesTheStockOfKnownProductsOnly()
        {
            db.Scalar("DELETE FROM VendorProduct WHERE VendorId = 7");
            // Only VS-1001 is known to the vendor before the run; the availability file also lists
            // VS-9999.
            db.Scalar("INSERT INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, ProductId) VALUES (7, 'VS-1001', 'Hasbro', 'C1009', 1)");
            RunFeed("IngramMicroAvailabilityFeed", 7, "availability.txt", true);
            Assert.Equal(7, Scalar("SELECT QtyAvailable FROM VendorProduct WHERE VendorId = @vendorId AND VendorSku = 'VS-1001'", 7));
            // The long 0L matches MySQL's BIGINT COUNT result; the availability feed does not
            // create rows for SKUs it does not know.
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM VendorProduct WHERE VendorId = @vendorId AND VendorSku = 'VS-9999'", 7));
        }

        [Fact]
        public void KeystonePriceAvailabilityLoadsProducts()
        {
            RunFeed("KeystonePriceAvailability", 8, "price_availability.txt");
            AssertPriceAvailabilityLoaded(8);
        }

        [Fact]
        public void NewProductIsLinkedToTheCatalogProductOfItsPartNumberUnlessThatIsTooLong()
        {
            // Two vendors' rows with the same maker and part number, plus one with a 51-character
            // part number, one over the 50-character limit the error message names. INSERT IGNORE
            // leaves rows from an earlier run in place instead of failing on a duplicate key.
            db.Scalar("INSERT IGNORE INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo) VALUES (1, 'LINK-1', 'Acme', 'A-1'), (2, 'LINK-2', 'Acme', 'A-1'), (2, 'LONG-1', 'Acme', @part)",
                new MySqlParameter("@part", new string('X', 51)));
            var service = new CalvinoProductService(1);
            foreach (string sku in new[] { "LINK-1", "LINK-2" })
            {
                var errors = new List<string>();
                // Each call must report Created with no errors, even though the second SKU's maker
                // and part number already belong to the product made for the first.
                Assert.Equal((int)CalvinoProductService.Status.Created, service.CreateNewProduct(NewProduct(sku), ref errors));
                Assert.Empty(errors);
            }
            // Both vendor SKUs point at one catalog product, so the second call linked its row to
            // the existing product instead of creating another.
            Assert.Equal(1L, db.Scalar("SELECT COUNT(DISTINCT ProductId) FROM VendorProduct WHERE VendorSku IN ('LINK-1', 'LINK-2')"));

            List<string> longErrors;
            // This overload returns its error list through out, unlike the ref overload used
            // above; the over-long part number yields exactly one error.
            Assert.Equal((int)CalvinoProductService.Status.Error, service.CreateNewProduct(NewProduct("LONG-1"), out longErrors));
            Assert.Contains("longer than 50 characters", Assert.Single(longErrors));
            // The failed call leaves ProductId as SQL NULL, which the provider returns as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, db.Scalar("SELECT ProductId FROM VendorProduct WHERE VendorSku = 'LONG-1'"));
        }

        private spGetNewVendorProducts_Result NewProduct(string vendorSku)
        {
            // The SKU is looked up without a vendor, so these test SKUs must not be used by any
            // other vendor in the database.
            var id = Convert.ToInt32(db.Scalar("SELECT VendorProductId FROM VendorProduct WHERE VendorSku = @sku", new MySqlParameter("@sku", vendorSku)));
            // The MfgPartNo given here must match the seeded row: 51 X characters for LONG-1 and
            // A-1 for the others.
            return new spGetNewVendorProducts_Result { VendorProductId = id, VendorSku = vendorSku, MfgName = "Acme", MfgPartNo = vendorSku == "LONG-1" ? new string('X', 51) : "A-1" };
        }
    }
}
