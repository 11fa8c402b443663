/*
 * Runs two dealer-feed tasks against the Vault database. One fetches an orders CSV from an FTP
 * server whose root folder sits under SVC and turns it into orders of sales channel 22100. The
 * other writes a tab-separated product cost feed from the listings and the catalog tables. The
 * constructor reseeds the channel, its feed setting and two products with listings and channel
 * SKUs before every test, and Folder gives a test an emptied local folder.
 */
using System;
using System.IO;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    [Collection("Vault")]
    public class FlxpointTests
    {
        /// <summary>
        /// The test puts its file straight into the FTP server's folder on disk; when SVC is unset,
        /// a fixed temp path is used.
        /// </summary>
        private static readonly string FtpRoot = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "ftproot");
        private readonly VaultDatabase db;

        public FlxpointTests(VaultDatabase db)
        {
            this.db = db;
            // INSERT IGNORE and REPLACE let the seed run before every test; product 22002 has no
            // weight, catalog ids or MAP.
            db.Scalar("INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (22100, 'Flxpoint Dealers'); REPLACE INTO FlxpointFeedSetting (FlxpointFeedSettingId, SalesChannelId, Debug) VALUES (22100, 22100, 0); " +
                      "INSERT IGNORE INTO Product (ProductId, MfgName, MfgPartNo, Upc, CarrierShipWeight, CreateDate, CreateUser) VALUES (22001, 'Logitech', 'K120', '097855070001', 1.50, NOW(), 1), " +
                      "(22002, 'Logitech', 'H390', '097855070002', NULL, NOW(), 1); " +
                      "REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, EtilizeProductId, EtilizeCategoryId, ListPrice, Msrp, Map, ModifyDate) VALUES " +
                      "(22011, 22001, 22011, 22011, 22011, 34.99, 39.99, 29.99, NOW()), (22012, 22002, 22012, NULL, NULL, 49.99, 59.99, NULL, NOW()); " +
                      "REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES (22011, 22100, 'FLX-K120', 34.99, 0), (22012, 22100, 'FLX-H390', 49.99, 0)");
        }

        private static string Folder(string name)
        {
            // The trailing slash is needed because callers append file names by plain
            // concatenation, as with the feed file below.
            string folder = Path.Combine(Path.GetTempPath(), "sytefen-flxpointtests", name) + "/";
            // Deleting the folder first means files from earlier runs cannot be read as this
            // run's.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void FlxpointGetOrdersMakesTheDealersOrdersOnceAndRecordsTheFileDate()
        {
            // Removes the channel's earlier orders and lines, so the counts below cover this test
            // only.
            db.Scalar("DELETE l FROM OrderLine l JOIN `Order` o ON o.OrderId = l.OrderId WHERE o.SalesChannelId = 22100; DELETE FROM `Order` WHERE SalesChannelId = 22100");
            string ftpFolder = FtpRoot + "/flxpointtests/";
            Directory.CreateDirectory(ftpFolder);
            // Copies the sample file from the test output, overwriting the copy an earlier run
            // left.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlxpointFiles", "FlxpointOrders.csv"), ftpFolder + "FlxpointOrders.csv", true);
            // Task parameters given as name and value pairs.
            string[] parameters = { "FtpUrl", "127.0.0.1:2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass", "FtpFilePath", "/flxpointtests/",
                "FtpFileName", "FlxpointOrders.csv", "LocalFilePath", Folder("Orders"), "SalesChannelId", "22100" };
            var worker = db.CreateWorker("FlxpointGetOrders", 0, true, parameters);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.NotNull(worker.TaskLastRunFileDate);
            // One order per dealer order, each with its source, listing, quantity and unit price.
            Assert.Equal("FX-1001 Office Depot Dealer 22011 2 25.00|FX-1002 Office Depot Dealer 22012 1 39.00", Convert.ToString(db.Scalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', o.MarketplaceOrderId, o.MarketplaceOrderSource, l.ProductParentId, l.Quantity, l.UnitPrice) ORDER BY o.MarketplaceOrderId SEPARATOR '|') " +
                "FROM `Order` o JOIN OrderLine l ON l.OrderId = o.OrderId WHERE o.SalesChannelId = 22100")));

            // the next run finds the file it took already
            worker.Process();
            // Still two orders: the second run on the same worker adds none.
            Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM `Order` WHERE SalesChannelId = 22100"));
        }

        [Fact]
        public void FlxpointInventoryExportMakesProductsFromEtilizeAndWritesTheCostFeed()
        {
            // Catalog data for listing 22011: a category whose path holds both category names,
            // three attributes, a description and two images.
            db.Scalar("DELETE FROM FlxpointProduct WHERE ProductListingId IN (22011, 22012); REPLACE INTO EtilizeCategory VALUES (22011, 'Keyboards', 'Computer Accessories > Keyboards'); " +
                      "DELETE FROM EtilizeProductAttribute WHERE productid = 22011; INSERT INTO EtilizeProductAttribute VALUES " +
                      "(22011, 22011, 1, 'General Information', 1, 'Brand Name', 2, 'Logitech'), (22011, 22011, 1, 'General Information', 1, 'Product Type', 3, 'Keyboard'), " +
                      "(22011, 22011, 2, 'Technical Information', 2, 'Keys', 2, '104'); REPLACE INTO EtilizeProductDescription VALUES (22011, 'Basic', 'Logitech K120 USB keyboard'); " +
                      "DELETE FROM EtilizeProductImage WHERE productid = 22011; INSERT INTO EtilizeProductImage VALUES (22011, 110, 'http://images.example/22011-110.jpg'), (22011, 500, 'http://images.example/big.jpg')");
            string exportFolder = Folder("Products");
            var worker = db.CreateWorker("FlxpointInventoryExport", 0, false, "ExportFilePath", exportFolder);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            string[] feed = File.ReadAllLines(exportFolder + "FlxpointProductCostFeed.txt");
            Assert.Equal(2, feed.Length);
            // The first 11 columns of the K120 line are: SKU, maker, part number, and the category
            // path split at '>'. Then come the description, a spec list holding only the Technical
            // Information attribute, the UPC, weight 1.50 written as 1.5, the first image URL and
            // the product type.
            Assert.Equal("FLX-K120\tLogitech\tK120\tComputer Accessories\tKeyboards\tLogitech K120 USB keyboard\t<p><b>Product Specifications</b><ul><li>Keys: 104</li></ul></p>\t097855070001\t1.5\t" +
                         "http://images.example/22011-110.jpg\tKeyboard", string.Join("\t", feed[1].Split('\t'), 0, 11));
        }
    }
}
