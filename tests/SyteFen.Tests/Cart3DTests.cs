using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calvino.IntegrationLibrary.Cart3D;
using Calvino.OrderLibrary;
using MySql.Data.MySqlClient;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    [Collection("Vault")]
    public class Cart3DTests : IClassFixture<StandInServer>
    {
        private readonly VaultDatabase db;
        private readonly StandInServer standIn;

        public Cart3DTests(VaultDatabase db, StandInServer standIn)
        {
            this.db = db;
            this.standIn = standIn;
        }

        /// <summary>
        /// An order of the web store (its customer's sales rep is user 23001) in process, with a line of 2 of listing 23301
        /// (K-23), and its internal order, shipped by its vendor in packages of the quantities given.
        /// </summary>
        private void AddOrder(int orderId, params int[] packageQuantities)
        {
            DeleteOrder(orderId);
            db.Scalar("INSERT INTO `User` (UserId, UserName, EmailAddress) VALUES (23001, 'dana.rep@company.example', 'dana.rep@company.example') ON DUPLICATE KEY UPDATE EmailAddress = VALUES(EmailAddress); " +
                      "INSERT IGNORE INTO Cart3DCustomer (CustomerId, AssignedUserId) VALUES (23201, 23001); " +
                      "INSERT INTO ProductListing (ProductListingId, MfgPartNo, ModifyDate) VALUES (23301, 'K-23', NOW()) ON DUPLICATE KEY UPDATE MfgPartNo = 'K-23'; " +
                      "INSERT INTO `Order` (MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (@id + 500, NOW(), NOW(), 1); " +
                      "INSERT INTO Cart3DOrder (Cart3DOrderId, CustomerId, InvoiceNo, OrderDate, OrderStatus, OrderAmount, IpAddress, OrderChannel, PaymentMethod, PaymentGateway, " +
                      "CardName, CardNumber, CardExpirationMonth, CardExpirationYear, BillingAddress1, BillingCity, BillingState, BillingZipCode, BillingEmail, " +
                      "ShipToFullName, ShipmentAddress1, ShipmentCity, ShipmentState, ShipmentZipCode, InternalOrderId, AssignedUserId) VALUES (@id, 23201, @id + 500, NOW(), " +
                      "'In Process', 59.98, '203.0.113.38', 'web', 'credit_card', 'stripe', 'Dana Reyes', 'XXXX-XXXX-XXXX-1111', 9, 2028, '12 Elm St', 'Austin', 'TX', " +
                      "'78702', 'dana.reyes@mail.example', 'Dana Reyes', '12 Elm St', 'Austin', 'TX', '78702', LAST_INSERT_ID(), 23001); " +
                      "INSERT INTO Cart3DOrderLine (Cart3DOrderId, ItemId, MfgPartNo, ItemDescription, ItemQuantity, ItemUnitPrice) VALUES (@id, '23301', 'K-23', 'Wireless keyboard', 2, 29.99)",
                new MySqlParameter("@id", orderId));
            foreach (int quantity in packageQuantities)
                db.Scalar("INSERT INTO VendorOrder (OrderId, VendorId) SELECT InternalOrderId, 1 FROM Cart3DOrder WHERE Cart3DOrderId = @id; " +
                          "INSERT INTO VendorOrderPackage (VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (LAST_INSERT_ID(), CONCAT('1Z', @id), 'UPSG', NOW()); " +
                          "INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (LAST_INSERT_ID(), 'K-23', @qty)",
                    new MySqlParameter("@id", orderId), new MySqlParameter("@qty", quantity));
        }

        private void DeleteOrder(int orderId)
        {
            db.Scalar("DELETE i FROM VendorOrderPackageItem i JOIN VendorOrderPackage k ON k.VendorOrderPackageId = i.VendorOrderPackageId JOIN VendorOrder v ON v.VendorOrderId = k.VendorOrderId " +
                      "JOIN Cart3DOrder o ON o.InternalOrderId = v.OrderId WHERE o.Cart3DOrderId = @id; " +
                      "DELETE k FROM VendorOrderPackage k JOIN VendorOrder v ON v.VendorOrderId = k.VendorOrderId JOIN Cart3DOrder o ON o.InternalOrderId = v.OrderId WHERE o.Cart3DOrderId = @id; " +
                      "DELETE v FROM VendorOrder v JOIN Cart3DOrder o ON o.InternalOrderId = v.OrderId WHERE o.Cart3DOrderId = @id; " +
                      "DELETE i FROM `Order` i JOIN Cart3DOrder o ON o.InternalOrderId = i.OrderId WHERE o.Cart3DOrderId = @id; " +
                      "DELETE FROM Cart3DOrderLine WHERE Cart3DOrderId = @id; DELETE FROM Cart3DOrderSignifydCase WHERE Cart3DOrderId = @id; DELETE FROM Cart3DOrder WHERE Cart3DOrderId = @id",
                new MySqlParameter("@id", orderId));
        }

        private string StoredOrder(int orderId)
        {
            return (string)db.Scalar("SELECT CONCAT_WS(' ', o.InvoiceNo, o.OrderStatus, o.AssignedUserId, o.ShipToFullName, o.PaymentGateway, l.MfgPartNo, l.ItemQuantity, l.ItemUnitPrice, " +
                                     "(SELECT COUNT(*) FROM `Order` i WHERE i.OrderId = o.InternalOrderId)) FROM Cart3DOrder o JOIN Cart3DOrderLine l ON l.Cart3DOrderId = o.Cart3DOrderId WHERE o.Cart3DOrderId = @id",
                new MySqlParameter("@id", orderId));
        }

        [Fact]
        public void GetOrdersStoresNewOrdersPutsThemInProcessAndOpensTheirFraudCase()
        {
            DeleteOrder(23101);
            AddOrder(23102);
            var worker = db.CreateWorker("3dCartGetOrders", 0, false);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal("23601 In Process 23001 Dana Reyes stripe K-23 2 29.99 1", StoredOrder(23101));
            Assert.Equal("Awaiting Submission", db.Scalar("SELECT InternalStatus FROM Cart3DOrderSignifydCase WHERE Cart3DOrderId = 23101"));
            Assert.Contains("\n{\"OrderStatusID\":2}", standIn.Received("PUT /3dcart/Orders/Status?invoicenumber=23601").Single());
        }

        [Fact]
        public void AnOrderProcessedAgainKeepsItsLinesAndInternalOrder()
        {
            DeleteOrder(23101);
            AddOrder(23102);
            string error;
            var order = new Cart3dWebServiceClient().GetOrder(23101, out error);
            var service = new Cart3DOrderService(1);

            service.ProcessCart3DOrderChanges(order, new List<string>());
            service.ProcessCart3DOrderChanges(order, new List<string>());

            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM Cart3DOrderLine WHERE Cart3DOrderId = 23101"));
            Assert.Equal("23601 In Process 23001 Dana Reyes stripe K-23 2 29.99 1", StoredOrder(23101));
        }

        [Fact]
        public void TrackingUpdatesSendTheShipmentOfAnOrderShippedInFull()
        {
            AddOrder(23111, 2);
            var worker = db.CreateWorker("3dCartTrackingUpdates", 0, false);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Contains("\"ShipmentTrackingCode\":\"1Z23111\"", standIn.Received("PUT /3dcart/Orders/Shipments?invoicenumber=23611").Single());
            DeleteOrder(23111);
        }

        [Fact]
        public void TrackingUpdatesReportAnOrderShippedInPartAndSendNothing()
        {
            AddOrder(23112, 1);
            var worker = db.CreateWorker("3dCartTrackingUpdates", 0, false);

            worker.Process();

            Assert.Equal(TaskStatusEnum.CompletedWithErrors, worker.TaskStatus);
            Assert.Contains("Cart3dOrderId 23112: Qty Ordered Items (2) <> Qty Shipped Items (1)", worker.TaskErrors);
            Assert.Empty(standIn.Received("PUT /3dcart/Orders/Shipments?invoicenumber=23612"));
            DeleteOrder(23112);
        }

        [Fact]
        public void DataMaintenanceStoresCatalogIdsAndGivesManufacturersAWebsite()
        {
            db.Scalar("INSERT INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, ListPrice, Quantity, Active) VALUES (23301, 23301, 23001, 29.99, 5, 1) " +
                      "ON DUPLICATE KEY UPDATE Active = 1; INSERT INTO SearchSpringProduct (ProductListingSalesChannelId, ProductListingId) VALUES (23301, 23301) ON DUPLICATE KEY UPDATE CatalogId = NULL");
            var worker = db.CreateWorker("3dCartDataMaintenance", 0, false);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal(23401, db.Scalar("SELECT CatalogId FROM SearchSpringProduct WHERE ProductListingSalesChannelId = 23301"));
            Assert.Contains("\n{\"Website\":\"search.asp?keyword=Keytronic\"}", standIn.Received("PUT /3dcart/Manufacturers/23701").Single());
            Assert.Empty(standIn.Received("PUT /3dcart/Manufacturers/23702"));
        }

        [Fact]
        public void SignifydCaseUpdatesSubmitNewCasesAndMailWhenSignifydDeclines()
        {
            AddOrder(23111);
            AddOrder(23112);
            db.Scalar("DELETE FROM Email WHERE EmailType = 'SignfydDeclineNotification'; " +
                      "INSERT INTO Cart3DOrderSignifydCase (Cart3DOrderId, InternalStatus, CaseId, Status, GuaranteeDisposition, CreateDate, ModifyDate, ModifyUser) VALUES " +
                      "(23111, 'Awaiting Submission', NULL, NULL, NULL, NOW(), NOW(), 1), (23112, 'Submitted', 23502, 'OPEN', 'PENDING', NOW(), NOW(), 1)");
            var worker = db.CreateWorker("SignifydPerformCaseUpdates", 0, false);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            string submitted = standIn.Received("POST /signifyd/v2/cases").Single();
            Assert.Contains("\"orderId\":\"23611\"", submitted);
            Assert.Contains("\"paymentMethod\":\"CARD\"", submitted);
            Assert.Contains("\"last4\":\"1111\"", submitted);
            Assert.Contains("\"aggregateOrderCount\":", submitted);
            Assert.Equal("Submitted 23501 APPROVED", db.Scalar("SELECT CONCAT_WS(' ', InternalStatus, CaseId, GuaranteeDisposition) FROM Cart3DOrderSignifydCase WHERE Cart3DOrderId = 23111"));
            Assert.Equal("DECLINED", db.Scalar("SELECT GuaranteeDisposition FROM Cart3DOrderSignifydCase WHERE Cart3DOrderId = 23112"));
            Assert.Equal("alerts.team@company.example; dana.rep@company.example", db.Scalar("SELECT EmailTo FROM Email WHERE EmailType = 'SignfydDeclineNotification'"));
            DeleteOrder(23111);
            DeleteOrder(23112);
        }

        [Fact]
        public void CustomerUpdatesLoadTheStoresCustomerExport()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sytefen-3dcart-customers") + "/";
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorFiles", "3dcart_customers.csv"), folder + "3dcart_customers.csv");
            var worker = db.CreateWorker("3dCartCustomerUpdates", 0, false, "LocalFileImportPath", folder, "LocalFileName", "3dcart_customers.csv");

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal("23201 Reyes Dana Rep, 23202 Park ", db.Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', CustomerId, LastName, IFNULL(SalesPerson, '')) ORDER BY CustomerId SEPARATOR ', ') FROM Cart3DCustomerImport"));
            Assert.Single(Directory.GetFiles(folder + "Archive/"));
        }

        /// <summary>
        /// The store's sales channel 23001 and its listings 23301 (no store catalog id yet) and 23302 (catalog id 23402),
        /// whose product listings now cost 27.99 and 7.49, with a BuyCALVINO category for their Etilize category.
        /// </summary>
        private void AddStoreListings()
        {
            db.Scalar("INSERT IGNORE INTO Marketplace (MarketplaceId, Name) VALUES (23001, 'BUYVPC'); INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (23001, 'BuyCALVINO', 23001); " +
                      "INSERT IGNORE INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode) VALUES (23001, 23901, 'Computers > Keyboards'); " +
                      "DELETE FROM GoogleFeedProduct WHERE ProductListingSalesChannelId IN (23301, 23302); DELETE FROM SearchSpringProduct WHERE ProductListingSalesChannelId IN (23301, 23302); " +
                      "DELETE FROM ProductListingSalesChannel WHERE ProductListingSalesChannelId IN (23301, 23302); " +
                      "REPLACE INTO ProductListing (ProductListingId, MfgPartNo, EtilizeCategoryId, ListPrice, ModifyDate) VALUES (23301, 'K-23', 23901, 27.99, NOW()), (23302, 'MP-23', 23901, 7.49, NOW()); " +
                      "INSERT INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, SourceProductId, ListPrice, Quantity, Active) VALUES " +
                      "(23301, 23301, 23001, 23301, 29.99, 0, 1), (23302, 23302, 23001, 23302, 7.99, 0, 1); " +
                      "INSERT INTO SearchSpringProduct (ProductListingSalesChannelId, ProductListingId, CatalogId, ProductName, ShortDescription, MfgName, MfgPartNo, DepartmentHierarchy, ListPrice, NotForSale, PriceDisplayText, ShippingWeight, ModifyDate) VALUES " +
                      "(23301, 23301, NULL, 'Wireless keyboard', 'A quiet wireless keyboard', 'Keytronic', 'K-23', 'Computers > Keyboards', 29.99, 0, NULL, 1.50, '2025-12-01'), " +
                      "(23302, 23302, 23402, 'Mouse pad', 'A cloth mouse pad', 'Keytronic', 'MP-23', 'Computers > Keyboards', 7.99, 0, 'Call for price', 0.20, '2025-12-01')");
        }

        [Fact]
        public void ListingPriceQtyUpdatesUploadTheChangedPricesOfCatalogedProducts()
        {
            AddStoreListings();
            string ftpFolder = Path.Combine(Environment.GetEnvironmentVariable("SVC") ?? "/tmp/sytefen-svc", "ftproot", "3dcart-tests") + "/";
            string exportFolder = Path.Combine(Path.GetTempPath(), "sytefen-3dcart-listings") + "/";
            Directory.CreateDirectory(ftpFolder);
            File.Delete(ftpFolder + "product_import.csv");
            var worker = db.CreateWorker("3dCartListingPriceQtyUpdates", 0, true, "BuyCalvinoSalesChannelId", "23001", "ExportFilePath", exportFolder, "FtpUrl", "127.0.0.1",
                "FtpPort", "2121", "FtpUserId", "ftpuser", "FtpPassword", "ftppass", "FtpFilePath", "/3dcart-tests/");
            worker.TaskLastRunFileDate = new DateTime(2026, 1, 1);
            Directory.CreateDirectory(exportFolder);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal(new[] { "id,price,saleprice,onsale,retailprice,stock,reward_redeem,hide,notforsale,displaytext,weight", "23302,7.49,0.00,0,0.00,0,,0,0,Call for price,0.20" },
                File.ReadAllLines(ftpFolder + "product_import.csv"));
        }

        [Fact]
        public void ListingProductUpdatesSendTheProductsToTheStoreAndTheGoogleFeed()
        {
            AddStoreListings();
            db.Scalar("UPDATE ProductListing SET EtilizeProductId = 23301 WHERE ProductListingId = 23301; " +
                      "REPLACE INTO EtilizeProductDescription VALUES (23301, 'Detailed', 'Quiet full-size wireless keyboard with a 3-year battery')");
            var worker = db.CreateWorker("3dCartListingProductUpdates", 0, false, "BuyCalvinoSalesChannelId", "23001", "ExportFilePath", Path.GetTempPath());
            worker.TaskLastRunFileDate = new DateTime(2026, 1, 1);

            worker.Process();

            Assert.True(worker.TaskErrors.Count == 0, string.Join("\n", worker.TaskErrors));
            Assert.Equal(TaskStatusEnum.Completed, worker.TaskStatus);
            Assert.Equal("Computers > Keyboards", db.Scalar("SELECT MarketplaceClassificationCode FROM ProductListingSalesChannel WHERE ProductListingSalesChannelId = 23301"));
            string product = standIn.Received("PUT /3dcart/Products/23401").Single();
            Assert.Contains("\"SKU\":\"23301\",\"Name\":\"Wireless keyboard\",\"CatalogID\":23401,\"Price\":27.99", product);
            // the keyboard's Etilize description is the store's overview
            Assert.Contains("\"Description\":\"Quiet full-size wireless keyboard with a 3-year battery\"", product);
            Assert.Contains("\"ManufacturerID\":23701,\"CategoryList\":[{\"CategoryID\":23801,\"CategoryName\":\"Computers\"},{\"CategoryID\":23802,\"CategoryName\":\"Keyboards\"}]", product);
            Assert.Equal("Mouse pad 7.49 out of stock", db.Scalar("SELECT CONCAT_WS(' ', Title, Price, Availability) FROM GoogleFeedProduct WHERE ProductListingSalesChannelId = 23302"));
        }
    }
}
