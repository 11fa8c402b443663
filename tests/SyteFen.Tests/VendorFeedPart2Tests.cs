/*
 * Runs the part-2 vendor feed tasks end to end against the shared test database, each on a sample
 * file placed under the local FTP server's root. Feed prepares one task. It copies the sample into
 * the task's FTP folder, clears the local download folder and the vendor's products, and builds
 * the worker with FTP or SFTP connection parameters and a last-run file date a day ago. Each test
 * then seeds the rows it needs, calls Process, and checks the worker's status and errors. The
 * resulting rows are read back as space-joined strings through Product.
 */
using System;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// The vendor feeds of part 2 (Notions Marketing to Sportsman's Supply), each run as the program runs it on a sample
    /// file waiting on this machine's FTP or SFTP server.
    /// </summary>
    [Collection("Vault")]
    public class VendorFeedPart2Tests
    {
        /// <summary>
        /// The FTP server's root is under the SVC environment variable when it is set, else under
        /// /tmp/sytefen-svc. FTP folder paths start with a slash and are joined to it as plain
        /// text.
        /// </summary>
        private static readonly string FtpRoot = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "ftproot");
        private readonly VaultDatabase db;

        public VendorFeedPart2Tests(VaultDatabase db)
        {
            this.db = db;
        }

        /// <summary>
        /// The worker of the task, its vendor's products gone, and the sample file on the FTP server in the
        /// task's folder; by SFTP, the folder is reached through a link in the SFTP user's home as well.
        /// </summary>
        private BaseWorker Feed(string taskName, string vendor, string sampleFile, bool sftp = false, params string[] parameters)
        {
            // For example, task X by SFTP gives /home/sftpuser/feedtests/X/, and the file itself
            // sits at FtpRoot + that path.
            string ftpFolder = sftp ? "/home/sftpuser/feedtests/" + taskName + "/" : "/feedtests/" + taskName + "/";
            Directory.CreateDirectory(FtpRoot + ftpFolder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorFiles", sampleFile), FtpRoot + ftpFolder + sampleFile, true);
            // The copy's write time is set to now, later than the last-run file date of a day ago
            // set on the worker below.
            File.SetLastWriteTime(FtpRoot + ftpFolder + sampleFile, DateTime.Now);
            // The symbolic link makes /home/sftpuser/feedtests on the real file system point into
            // FtpRoot, so an SFTP login sees the file at FtpFilePath. The link is made only when
            // that path does not exist yet.
            if (sftp && !Directory.Exists("/home/sftpuser/feedtests"))
                System.Diagnostics.Process.Start("ln", "-s " + FtpRoot + "/home/sftpuser/feedtests /home/sftpuser/").WaitForExit();
            // Deleting the worker's local download folder means no file left by an earlier run is
            // found.
            string localFolder = Path.Combine(Path.GetTempPath(), "sytefen-feedtests", taskName) + "/";
            if (Directory.Exists(localFolder))
                Directory.Delete(localFolder, true);

            // Clearing the vendor's products means the rows checked later come only from this run
            // and the test's own seeding.
            db.Scalar("DELETE FROM VendorProduct WHERE VendorId = " + VendorId(vendor));
            // These are name and value pairs for CreateWorker. The FTP address carries port 2121
            // and the SFTP address is the bare host. The test's own pairs are appended after
            // these.
            var all = new[] { "FtpUrl", sftp ? "127.0.0.1" : "127.0.0.1:2121", "FtpUserId", sftp ? "sftpuser" : "ftpuser", "FtpPassword", sftp ? "sftppass" : "ftppass",
                "FtpFilePath", ftpFolder, "FtpFileName", sampleFile, "LocalFilePath", localFolder, "LocalFileName", sampleFile };
            var worker = db.CreateWorker(taskName, VendorId(vendor), true, all.Concat(parameters).ToArray());
            // A day before now, which is older than the sample's write time.
            worker.TaskLastRunFileDate = DateTime.Now.AddDays(-1);
            return worker;
        }

        private static void AssertCompleted(BaseWorker worker)
        {
            // Joining the errors shows their text when the check fails; an empty join means the
            // worker recorded none.
            Assert.Equal("", string.Join(" ", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
        }

        private int VendorId(string vendor)
        {
            return Convert.ToInt32(db.Scalar("SELECT VendorId FROM Vendor WHERE Name = @name", new MySqlParameter("@name", vendor)));
        }

        private void AddVendorProducts(string vendor, int qtyAvailable)
        {
            // Both rows get cost 1, the given stock and a date of a day ago. VS-1001 is the sku
            // the tests expect the samples to list; VS-0001 is the one they expect a full file to
            // leave out.
            db.Scalar("INSERT INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, Cost, QtyAvailable, InventoryDate) VALUES " +
                      "(@v, 'VS-1001', 'Hasbro', 'C1009', 1, @q, NOW() - INTERVAL 1 DAY), (@v, 'VS-0001', 'Acme', 'A-0001', 1, @q, NOW() - INTERVAL 1 DAY)",
                new MySqlParameter("@v", VendorId(vendor)), new MySqlParameter("@q", qtyAvailable));
        }

        /// <summary>
        /// The vendor product's cost, stock, category and catalog product.
        /// </summary>
        private string Product(string vendor, string vendorSku)
        {
            // CONCAT_WS skips NULL columns, so a missing category or catalog product shortens the
            // string instead of leaving blanks. When no vendor product matches, the null result
            // converts to an empty string.
            return Convert.ToString(db.Scalar(
                "SELECT CONCAT_WS(' ', vp.Cost, vp.QtyAvailable, vp.CategoryCode, p.MfgName, p.MfgPartNo) FROM VendorProduct vp LEFT JOIN Product p ON p.ProductId = vp.ProductId WHERE vp.VendorId = @vendorId AND vp.VendorSku = @sku",
                new MySqlParameter("@vendorId", VendorId(vendor)), new MySqlParameter("@sku", vendorSku)));
        }

        [Fact]
        public void SportsmansSupplyIncProductFeedCreatesProductsAndGivesTheirListingsTheMapPrice()
        {
            // Feed runs first, so its deletion of vendor products leaves the catalog product and
            // listing seeded below in place.
            var worker = Feed("SportsmansSupplyIncProductFeed", "SportsmansSupplyInc", "product_map.txt");
            // INSERT IGNORE keeps an existing catalog product, since the database lives on across
            // tests in the collection.
            db.Scalar("INSERT IGNORE INTO Product (MfgName, MfgPartNo, CreateDate, CreateUser) VALUES ('Hasbro', 'C1009', NOW(), 1)");
            // Deleting the fixed listing id first lets the following insert succeed on a database
            // an earlier test already used.
            db.Scalar("DELETE FROM ProductListing WHERE ProductListingId = 12101");
            db.Scalar("INSERT INTO ProductListing (ProductListingId, ProductId, ListPrice, Map, ModifyDate) SELECT 12101, ProductId, 30, 19.99, NOW() FROM Product WHERE MfgName = 'Hasbro' AND MfgPartNo = 'C1009'");
            worker.Process();

            AssertCompleted(worker);
            Assert.Equal("0 Toys.Games.Board Hasbro C1009", Product("SportsmansSupplyInc", "VS-1001"));
            Assert.Equal("0 Computers.Accessories.Mice Logitech 910-005565", Product("SportsmansSupplyInc", "VS-1002"));
            // The listing's Map is expected to change from the seeded 19.99 to 24.99, with
            // ModifyUser set to the processor's user id.
            Assert.Equal("24.99 " + General.ProcessorUserId, Convert.ToString(db.Scalar("SELECT CONCAT_WS(' ', Map, ModifyUser) FROM ProductListing WHERE ProductListingId = 12101")));
        }

        [Fact]
        public void SportsmansSupplyIncPriceFeedUpdatesTheCostOfKnownProductsOnly()
        {
            var worker = Feed("SportsmansSupplyIncPriceFeed", "SportsmansSupplyInc", "price_qty.txt");
            AddVendorProducts("SportsmansSupplyInc", 4);
            worker.Process();

            AssertCompleted(worker);
            // Cost changes from the seeded 1 to 17.25 while the stock stays 4. VS-1002 was never
            // seeded, so it gets no row and Product returns an empty string.
            Assert.Equal("17.25 4", Product("SportsmansSupplyInc", "VS-1001"));
            Assert.Equal("", Product("SportsmansSupplyInc", "VS-1002"));
        }

        [Fact]
        public void SportsmansSupplyIncAvailabilityFeedUpdatesTheStockOfKnownProductsOnly()
        {
            var worker = Feed("SportsmansSupplyIncAvailabilityFeed", "SportsmansSupplyInc", "availability.txt");
            AddVendorProducts("SportsmansSupplyInc", 4);
            worker.Process();

            AssertCompleted(worker);
            // Stock changes from the seeded 4 to 7 while the cost stays 1.00; the unseeded VS-9999
            // is not created.
            Assert.Equal("1.00 7", Product("SportsmansSupplyInc", "VS-1001"));
            Assert.Equal("", Product("SportsmansSupplyInc", "VS-9999"));
        }

        [Fact]
        public void SpRichardsAvailUpdatesTheStock()
        {
            var worker = Feed("SpRichardsAvail", "SpRichards", "availability.txt");
            AddVendorProducts("SpRichards", 4);
            worker.Process();

            AssertCompleted(worker);
            // Stock goes from the seeded 4 to 7.
            Assert.Equal("1.00 7", Product("SpRichards", "VS-1001"));
        }

        [Fact]
        public void SpRichardsProductPriceFeedLoadsTheRowsBetweenHeaderAndFooterInTheFirstHalfOfTheMonthOnly()
        {
            var worker = (BaseFeed)Feed("SpRichardsProductPriceFeed", "SpRichards", "sprichards_price.txt", false, "FtpPartialFileName", "sprichards_price");
            worker.Process();
            // Process leaves a local folder only on days 1 to 14 of the month, so the folder's
            // existence tracks the day.
            Assert.Equal(DateTime.Now.Day <= 14, Directory.Exists(Path.Combine(Path.GetTempPath(), "sytefen-feedtests", worker.TaskName)));

            // The readiness check and ProcessFeedFile are then called directly, so the import
            // itself is tested on any day.
            Assert.True(worker.FileIsReadyToBeProcessed());
            // Resets the status left by Process, so AssertCompleted judges only this import.
            worker.TaskStatus = TaskStatusEnum.Unkown;
            worker.ProcessFeedFile();
            AssertCompleted(worker);
            Assert.Equal("18.50 0 Toys.Games.Board Hasbro C1009", Product("SpRichards", "VS-1001"));
            // A count of 2 checks that only the rows between the header and the footer became
            // products.
            Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM VendorProduct WHERE VendorId = " + VendorId("SpRichards")));
            // After the import, the file is expected in the Archive subfolder of
            // LocalFileImportPath.
            Assert.True(File.Exists(worker.LocalFileImportPath + "Archive/sprichards_price.txt"));
        }

        [Fact]
        public void NewWavePriceAvailabilityLoadsItsBulkFileIntoNewWaveProducts()
        {
            var worker = Feed("NewWavePriceAvailability", "NewWave", "newwave.csv");
            worker.Process();

            AssertCompleted(worker);
            Assert.Equal("18.50 40 Toys Hasbro C1009", Product("NewWave", "NW-1001"));
            // The second product is loaded with stock 0.
            Assert.Equal("21.75 0 Mice Logitech 910-005565", Product("NewWave", "NW-1002"));
        }

        [Fact]
        public void ScanSourcePriceAvailabilityLoadsItsBulkFileIntoScanSourceProducts()
        {
            var worker = Feed("ScanSourcePriceAvailability", "ScanSource", "scansource.csv");
            // Removes SS- skus under any vendor id, not only the vendor Feed cleared, so the count
            // below sees only this run's rows.
            db.Scalar("DELETE FROM VendorProduct WHERE VendorSku LIKE 'SS-%'");
            worker.Process();

            AssertCompleted(worker);
            Assert.Equal("18.50 40 Hasbro C1009", Product("ScanSource", "SS-C1009"));
            // The description keeps its apostrophe and ampersand through the bulk load.
            Assert.Equal("Kids' board game & cards", db.Scalar("SELECT Description FROM VendorProduct WHERE VendorSku = 'SS-C1009'"));
            Assert.Equal("21.75 0 Logitech 910-005565", Product("ScanSource", "SS-M185"));
            Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM VendorProduct WHERE VendorSku LIKE 'SS-%'"));
        }

        [Fact]
        public void ScanSourcePriceAvailabilityFailsAndKeepsItsFileDateWhenItsBulkFileCannotBeCreated()
        {
            var worker = Feed("ScanSourcePriceAvailability", "ScanSource", "scansource.csv");
            // Saved before the run to check that a failed run leaves the date unchanged.
            DateTime? lastFileDate = worker.TaskLastRunFileDate;
            // folders hold the bulk file's name for this minute and the next two
            for (int minute = 0; minute < 3; minute++)
                Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sytefen-feedtests", "ScanSourcePriceAvailability") + "/Bulk_ScanSource_Pricing_" + DateTime.Now.AddMinutes(minute).ToString("yyyyMMdd_HHmm") + ".txt");
            // Three minutes of names are held, so the run fails even if the minute turns over
            // during it; at 10:59, for example, the names for 10:59, 11:00 and 11:01 are all
            // taken.
            worker.Process();

            Assert.Equal(TaskStatusEnum.Failed, worker.TaskStatus);
            Assert.Equal(lastFileDate, worker.TaskLastRunFileDate);
        }

        [Fact]
        public void NotionsMarketingPriceAvailabilityFeedZeroesTheStockThatAFullFileDoesNotListButNotADelta()
        {
            // Two passes on the same task: Feed copies the sample again and clears the vendor's
            // products, and AddVendorProducts seeds stock 4 again. Only the file's name differs
            // between the passes.
            foreach (string file in new[] { "price_qty.txt", "price_qty_delta.txt" })
            {
                // FtpPartialFileName is the start that both file names share.
                var worker = (BaseFeed)Feed("NotionsMarketingPriceAvailabilityFeed", "NotionsMarketing", "price_qty.txt", true,
                    "FtpPartialFileName", "price_qty");
                // On the second pass the sample is renamed on the server to the delta name before
                // the run.
                if (file != "price_qty.txt")
                    File.Move(FtpRoot + ((BaseFileTransferWorker)worker).FtpFilePath + "price_qty.txt", FtpRoot + ((BaseFileTransferWorker)worker).FtpFilePath + file);
                AddVendorProducts("NotionsMarketing", 4);
                worker.Process();

                AssertCompleted(worker);
                Assert.StartsWith("17.25 12", Product("NotionsMarketing", "VS-1001"));
                // VS-0001 is missing from the sample. The full file's run zeroes its stock, while
                // the delta's run leaves the seeded 4.
                Assert.StartsWith(file.Contains("delta") ? "1.00 4" : "1.00 0", Product("NotionsMarketing", "VS-0001"));
                // Each pass expects the worker to remove the file from the server after loading
                // it.
                Assert.False(File.Exists(FtpRoot + ((BaseFileTransferWorker)worker).FtpFilePath + file));
            }
        }

        [Fact]
        public void NotionsMarketingProductFeedUpdatesAndCreatesProductsAndRemovesItsFile()
        {
            var worker = (BaseFeed)Feed("NotionsMarketingProductFeed", "NotionsMarketing", "product_map.txt", true,
                "FtpPartialFileName", "product_map");
            AddVendorProducts("NotionsMarketing", 4);
            worker.Process();

            AssertCompleted(worker);
            // The seeded VS-1001 keeps cost 1 and stock 4 and gains a category and a catalog
            // product. VS-1002 is created new.
            Assert.Equal("1.00 4 Toys.Games.Board Hasbro C1009", Product("NotionsMarketing", "VS-1001"));
            Assert.Equal("0 Computers.Accessories.Mice Logitech 910-005565", Product("NotionsMarketing", "VS-1002"));
            Assert.False(File.Exists(FtpRoot + ((BaseFileTransferWorker)worker).FtpFilePath + "product_map.txt"));
        }
    }
}
