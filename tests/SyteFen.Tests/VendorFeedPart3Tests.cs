/*
 * Runs part-3 vendor feed tasks against the shared database. Tasks run through VendorFeedTests'
 * RunFeed helper, on a local folder, or by downloading from the HTTP server the StandInServer
 * class fixture starts on port 8091. Each vendor has a fixed id, and workers come from
 * CreateWorker. Tests check task status and errors, the product, category and staging rows
 * written, and for downloads the requests the server recorded. LocalFolder and LocalFeed set up
 * file-only runs without FTP, which the cancellation and failure theories use.
 */
using System;
using System.IO;
using System.Linq;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    /// <summary>
    /// The vendor feeds of part 3 (SunRise to Wynit), run as the program runs them on sample files waiting on this
    /// machine's FTP server (VendorFeedTests.RunFeed) or on the tests' HTTP stand-in.
    /// </summary>
    [Collection("Vault")]
    public class VendorFeedPart3Tests : IClassFixture<StandInServer>
    {
        private const int SUNRISE = 13001, SUPPLIES_NETWORK = 13002, SYNNEX = 13003, TECHDATA = 13004, TRANSAMERICAN = 13005, WYNIT = 13006;
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;
        /// <summary>
        /// Built on the same collection database, it supplies RunFeed, Product, Category, Scalar
        /// and AssertPriceAvailabilityLoaded.
        /// </summary>
        private readonly VendorFeedTests feeds;

        public VendorFeedPart3Tests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;
            feeds = new VendorFeedTests(db);
        }

        private static string LocalFolder(string taskName)
        {
            // The trailing slash lets callers append file names directly. Deleting and recreating
            // the folder gives each test an empty folder.
            string folder = Path.Combine(Path.GetTempPath(), "sytefen-feedtests", taskName) + "/";
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The vendor knows only VS-1001 (stock 9) and VS-0001 (stock 9), both as of yesterday.
        /// </summary>
        private void AddKnownProducts(int vendorId)
        {
            // The delete and the inserts run as one batch, so the vendor ends with exactly these
            // two rows, and no cost is set.
            db.Scalar("DELETE FROM VendorProduct WHERE VendorId = " + vendorId + "; INSERT INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, QtyAvailable, InventoryDate) VALUES " +
                      "(" + vendorId + ", 'VS-1001', 'Hasbro', 'C1009', 9, NOW() - INTERVAL 1 DAY), (" + vendorId + ", 'VS-0001', 'Acme', 'A-0001', 9, NOW() - INTERVAL 1 DAY)");
        }

        private object Known(int vendorId, string column, string vendorSku)
        {
            // Returns null when the vendor has no row for the sku, which the tests use to check
            // that an unknown sku was not created.
            return feeds.Scalar("SELECT " + column + " FROM VendorProduct WHERE VendorId = @vendorId AND VendorSku = '" + vendorSku + "'", vendorId);
        }

        /// <summary>
        /// An old date that the theories expect to find unchanged after a cancelled or failed run.
        /// </summary>
        private static readonly DateTime LastFileDate = new DateTime(2000, 1, 1);

        /// <summary>
        /// The task's worker on a local folder that holds the sample as fileName (nothing when sampleFile is null), its last
        /// file date LastFileDate.
        /// </summary>
        private BaseWorker LocalFeed(string taskName, string sampleFile, string fileName)
        {
            string folder = LocalFolder(taskName);
            if (sampleFile != null)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorFiles", sampleFile), folder + fileName);
            // Every local feed is made under the TECHDATA id whatever the task, with FTP off and
            // the file read from LocalFileImportPath.
            var worker = db.CreateWorker(taskName, TECHDATA, false, "LocalFileImportPath", folder, "LocalFileName", fileName);
            worker.TaskLastRunFileDate = LastFileDate;
            return worker;
        }

        [Fact]
        public void SunrisePriceAvailabilityDownloadsTheCsvAndLoadsItsDecodedRows()
        {
            // Clearing the folder makes the single bulk file found below this run's own.
            string folder = LocalFolder("SunrisePriceAvailability");
            db.Scalar("DELETE FROM VendorProduct WHERE VendorId = " + SUNRISE);
            var worker = db.CreateWorker("SunrisePriceAvailability", SUNRISE, false, "HttpFileUrl", "http://127.0.0.1:8091/sunrise/sunrise.csv",
                "LocalFileImportPath", folder, "LocalFileName", "sunrise.csv");
            worker.Process();

            Assert.Empty(worker.TaskErrors);
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal("24.50 15 Outdoor.Holsters Smith & Wesson SW-9", feeds.Product(SUNRISE, "SR-100"));
            // The description keeps its embedded double quote.
            Assert.Equal("Holster, 9\" black", Known(SUNRISE, "Description", "SR-100"));
            Assert.Equal("Outdoor / Lighting", feeds.Category(SUNRISE, "Outdoor.Lighting"));
            // the bulk file's rows have the fields of its header, no more
            var bulk = File.ReadAllLines(Directory.GetFiles(folder, "Bulk_SunRise_Pricing_*").Single());
            // 28 fields for each line, for example, rules out a row that gained an extra
            // ^|-separated field.
            Assert.All(bulk, line => Assert.Equal(28, line.Split(new[] { "^|" }, StringSplitOptions.None).Length));
        }

        [Fact]
        public void SunrisePriceAvailabilityFailsWhenItsBulkFileCannotBeCreatedAndRecordsTheFileDateOnceItCompletes()
        {
            string folder = LocalFolder("SunrisePriceAvailability");
            // folders hold the bulk file's name for this minute and the next two
            for (int minute = 0; minute < 3; minute++)
                Directory.CreateDirectory(folder + "Bulk_SunRise_Pricing__" + DateTime.Now.AddMinutes(minute).ToString("yyyyMMdd_HHmm") + ".txt");
            // Same URL and folder as the passing test, so only the blocking folders differ.
            var worker = db.CreateWorker("SunrisePriceAvailability", SUNRISE, false, "HttpFileUrl", "http://127.0.0.1:8091/sunrise/sunrise.csv",
                "LocalFileImportPath", folder, "LocalFileName", "sunrise.csv");
            worker.Process();

            Assert.Equal(TaskStatusEnum.Failed, worker.TaskStatus);
            // The failed run leaves the last-run file date null.
            Assert.Null(worker.TaskLastRunFileDate);

            // Removing the blocking folders lets the second Process on the same worker create its
            // bulk file and record a file date.
            foreach (string taken in Directory.GetDirectories(folder, "Bulk_SunRise_Pricing_*"))
                Directory.Delete(taken);
            worker.Process();

            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.NotNull(worker.TaskLastRunFileDate);
        }

        [Fact]
        public void SuppliesNetworkPriceAvailabilityFeedLoadsTheRowsThatParseWithTheirDimensionsCapped()
        {
            feeds.RunFeed("SuppliesNetworkPriceAvailabilityFeed", SUPPLIES_NETWORK, "suppliesnetwork.csv");
            Assert.Equal("61.20 10 TONER HP CE310A", feeds.Product(SUPPLIES_NETWORK, "SN-310"));
            // SN-999 gets no product row.
            Assert.Null(Known(SUPPLIES_NETWORK, "VendorSku", "SN-999"));
            // The staged length for SN-500 is expected to be 160, the capped value.
            Assert.Equal(160m, db.Scalar("SELECT Length FROM SuppliesNetworkPriceAvailabilityImport WHERE ReferenceId = 'SN-500'"));
        }

        [Fact]
        public void SynnexCategoryFeed2LoadsCategories()
        {
            feeds.RunFeed("SynnexCategoryFeed2", SYNNEX, "synnex_category.csv", true);
            Assert.Equal("Computers/Accessories/Mice", feeds.Category(SYNNEX, "10205"));
        }

        [Fact]
        public void SynnexPriceAvailFeed2LoadsProductsWithAnEmptyCostOrStockAsZero()
        {
            feeds.RunFeed("SynnexPriceAvailFeed2", SYNNEX, "synnex_price.txt");
            Assert.Equal("14.10 25 10205 Logitech 910-005565", feeds.Product(SYNNEX, "SYN-5565"));
            // An empty cost and an empty stock load as 0.00 and 0.
            Assert.Equal("0.00 0 20101 Hasbro C1009", feeds.Product(SYNNEX, "SYN-1009"));
        }

        [Fact]
        public void SynnexInventoryFeed2UpdatesTheStockOfKnownProductsOnly()
        {
            AddKnownProducts(SYNNEX);
            feeds.RunFeed("SynnexInventoryFeed2", SYNNEX, "availability.txt", true);
            Assert.Equal(7, Known(SYNNEX, "QtyAvailable", "VS-1001"));
            // VS-9999 was not seeded, so no row is created for it.
            Assert.Null(Known(SYNNEX, "VendorSku", "VS-9999"));
        }

        [Fact]
        public void TechDataAvailabilityFeedZeroesTheStockItsFileNoLongerLists()
        {
            AddKnownProducts(TECHDATA);
            feeds.RunFeed("TechDataAvailabilityFeed", TECHDATA, "availability.txt", true);
            Assert.Equal(7, Known(TECHDATA, "QtyAvailable", "VS-1001"));
            // VS-0001 was seeded with 9 and is missing from the file, so its stock drops to 0.
            Assert.Equal(0, Known(TECHDATA, "QtyAvailable", "VS-0001"));
        }

        [Fact]
        public void TechDataPriceFeedPricesKnownProducts()
        {
            AddKnownProducts(TECHDATA);
            feeds.RunFeed("TechDataPriceFeed", TECHDATA, "price.txt", true);
            Assert.Equal(17.25m, Known(TECHDATA, "Cost", "VS-1001"));
            Assert.Null(Known(TECHDATA, "VendorSku", "VS-9999"));
        }

        [Fact]
        public void TechDataProductFeedDownloadsTheZipWhenNoFileWaits()
        {
            string folder = LocalFolder("TechDataProductFeed");
            db.Scalar("DELETE FROM VendorProduct WHERE VendorId = " + TECHDATA);
            var worker = db.CreateWorker("TechDataProductFeed", TECHDATA, false, "HttpFileUrl", "http://127.0.0.1:8091/techdata/reseller/pfGet.asp?UserID=demo&password=demo",
                "LocalFileImportPath", folder, "LocalFileNameZip", "techdata.zip", "LocalFileName", "TECHDATA.TXT");
            // A recent last-run date with an empty folder: no waiting file counts as new, so the
            // zip is fetched over HTTP.
            worker.TaskLastRunFileDate = new DateTime(2026, 1, 1);
            worker.Process();

            // Exactly one matching GET is in the server's recorded requests. The task reports "No
            // new file to process" as its single error, yet the downloaded product is loaded and
            // the file is archived under a TECHDATA_ name.
            Assert.Single(standIn.Received("GET /techdata/reseller/pfGet.asp?UserID=demo&password=demo"));
            Assert.Equal("No new file to process", Assert.Single(worker.TaskErrors));
            Assert.Equal("0 Toys.Games.Board Hasbro C1009", feeds.Product(TECHDATA, "VS-1001"));
            Assert.Single(Directory.GetFiles(folder + "Archive/", "TECHDATA_*"));
        }

        [Theory]
        [InlineData("TechDataAvailabilityFeed", "availability.txt", "availability.txt")]
        [InlineData("TechDataPriceFeed", "price.txt", "price.txt")]
        [InlineData("TechDataProductFeed", "price_availability.txt", "TECHDATA.TXT")]
        public void TechDataFeedsLeaveTheFileAndItsDateToTheNextRunWhenCancelled(string taskName, string sampleFile, string fileName)
        {
            var cancelled = LocalFeed(taskName, sampleFile, fileName);
            // Cancellation is asked for before Process starts. The run should then end Cancelled,
            // with the file still in place and the last-run date unchanged for the next run.
            cancelled.bgWorker.CancelAsync();
            cancelled.Process();
            Assert.Equal(TaskStatusEnum.Cancelled, cancelled.TaskStatus);
            Assert.Equal(LastFileDate, cancelled.TaskLastRunFileDate);
            Assert.True(File.Exists(cancelled.TaskParams["LocalFileImportPath"] + fileName));
        }

        [Theory]
        [InlineData("TechDataAvailabilityFeed", "availability.txt")]
        [InlineData("TechDataProductFeed", "TECHDATA.TXT")]
        public void TechDataFeedsKeepTheirFileDateWhenTheirImportFails(string taskName, string fileName)
        {
            // No sample is copied, so the named file is missing; ForceRun is set so the run goes
            // ahead and fails, and the old date must remain.
            var failed = LocalFeed(taskName, null, fileName);
            failed.ForceRun = true;
            failed.Process();
            Assert.Equal(TaskStatusEnum.Failed, failed.TaskStatus);
            Assert.Equal(LastFileDate, failed.TaskLastRunFileDate);
        }

        [Fact]
        public void TransamericanPriceAvailabilityUpdatesTheStockOfKnownProducts()
        {
            AddKnownProducts(TRANSAMERICAN);
            feeds.RunFeed("TransamericanPriceAvailability", TRANSAMERICAN, "availability.txt", true);
            Assert.Equal(7, Known(TRANSAMERICAN, "QtyAvailable", "VS-1001"));
        }

        [Fact]
        public void TransamericanProductFeedLoadsProducts()
        {
            feeds.RunFeed("TransamericanProductFeed", TRANSAMERICAN, "price_availability.txt");
            feeds.AssertPriceAvailabilityLoaded(TRANSAMERICAN);
        }

        [Fact]
        public void TransamericanDimensionsFeedStagesTheDimensionsAndCompletes()
        {
            feeds.RunFeed("TransamericanDimensionsFeed", TRANSAMERICAN, "dimensions.txt", true);
            // Reading the weight from the staging table checks that the dimensions were staged.
            Assert.Equal(22.40m, db.Scalar("SELECT Weight FROM TransamericanDimensionsImport WHERE VendorSku = 'TA-200'"));
        }

        [Fact]
        public void WynitPriceAvailLoadsProductsAndCategories()
        {
            feeds.RunFeed("WynitPriceAvail", WYNIT, "price_availability.txt");
            feeds.AssertPriceAvailabilityLoaded(WYNIT);
            // The category code's name comes from the same file.
            Assert.Equal("Board Games", feeds.Category(WYNIT, "Toys.Games.Board"));
        }
    }
}
