-- Rows for a run on this machine (loaded by stubs/start.sh into the database 'vault'): the processors' users and
-- their tasks, pointed at this machine's services. Idempotent.
INSERT INTO `User` (UserId, UserName) VALUES
  (1, 'MarketplaceProcessor@company.example'),
  (2, 'VendorProcessor@company.example'),
  (3, 'SyteFen@company.example')
ON DUPLICATE KEY UPDATE UserName = VALUES(UserName);

-- The marketplace tasks call the HTTP stand-in (start.sh gives it the files of tests/SyteFen.Tests/StandInFiles).
-- A last run in the past makes a task run at the start.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate, LastFileDate) VALUES
  (1, 'WalmartGetOrders', 'Walmart Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', NULL),
  (2, 'AmazonGetOrders', 'Amazon Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', NULL),
  (3, 'WalmartTrackingUpdates', 'Walmart Tracking Updates', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', NULL),
  (4, 'WalmartFeedAndItemStatus', 'Walmart Feed And Item Status', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', NULL),
  (5, 'WalmartProcessReports', 'Walmart Process Reports', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (6, 'WalmartListingUpdates', 'Walmart Listing Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (7, 'AmazonReportPickup', 'Amazon Report Pickup', 'MarketplaceProcessor', 'Local', 'Interval', 15, 1, 1, '2026-01-01', NULL),
  (8, 'AmazonTrackingExportRenroTix', 'Amazon Tracking Export RenroTix', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL),
  (9, 'AmazonRenewedTrackingExport', 'Amazon Renewed Tracking Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL),
  (10, 'AmazonExportMain', 'Amazon Export Main', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL),
  (11, 'AmazonExportQtyUpdates', 'Amazon Export Qty Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL),
  (12, 'AmazonRenewedInventoryExport', 'Amazon Renewed Inventory Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL),
  (13, 'AmazonActiveListingUpdates', 'Amazon Active Listing Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (14, 'AmazonReferralFeeUpdates', 'Amazon Referral Fee Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (15, 'AmazonUnshippedOrdersReport', 'Amazon Unshipped Orders Report', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (16, 'AmazonListingDataManagement', 'Amazon Listing Data Management', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL)
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);

-- For WalmartTrackingUpdates: an acknowledged Walmart order whose vendor (ACD) shipped its line by UPS.
INSERT IGNORE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (9001, '1796277083023', '2026-12-17', '2026-12-17', 1);
INSERT IGNORE INTO WalmartOrder (WalmartOrderId, PurchaseOrderId, OrderDate, Status, ShipMethod, InternalOrderId, CreateDate, ModifyDate, ModifyUser)
  VALUES (9001, '1796277083023', '2026-12-17', 'Unshipped', 'Standard', 9001, '2026-12-17', '2026-12-17', 1);
INSERT IGNORE INTO WalmartOrderLine (WalmartOrderLineId, WalmartOrderId, LineNumber, MfgPartNo, Status, QtyAmount, QtyUnitOfMeasure, ProductAmount, EstimatedEarnings)
  VALUES (9001, 9001, 1, '910-005565', 'Acknowledged', 1, 'EACH', 21.75, 19.14);
INSERT IGNORE INTO VendorOrder (VendorOrderId, OrderId, VendorId, Status) VALUES (9001, 9001, 1, 'Shipped');
INSERT IGNORE INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (9001, 9001, '1Z999AA10123456784', 'UPSG', '2026-12-18');
INSERT IGNORE INTO VendorOrderPackageItem (VendorOrderPackageItemId, VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (9001, 9001, '910 005565', 1);
INSERT IGNORE INTO MarketplaceVendorCarrierXref (MarketplaceName, VendorId, VendorCarrierCode, VendorCarrierDescription, MarketplaceCarrierName)
  VALUES ('Walmart', 1, 'UPSG', 'UPS Ground', 'ups');

-- The Walmart and Amazon sales channels (marketplaces 3 and 1). For WalmartFeedAndItemStatus: a price feed sent now, and the listing of its item 5001;
-- for WalmartProcessReports, the listings 5001 and 5004 (StandInFiles/GET/walmart/v3/getReport is Walmart's report).
INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (1, 'Walmart RenroTix', 3), (2, 'Amazon RenroTix', 1);
INSERT INTO WalmartFeed (WalmartFeedId, FeedType, DocumentId, Status, SubmissionDate, CreateDate)
  VALUES (9001, 'Price', '184A1C3F-FEED-4C1D-9D55-3E0B0F4B2C7A', 'SUBMITTED', NOW(), NOW())
ON DUPLICATE KEY UPDATE Status = VALUES(Status), SubmissionDate = VALUES(SubmissionDate), CreateDate = VALUES(CreateDate);
INSERT IGNORE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, ListPrice, Quantity) VALUES (5001, 1, 23.49, 4), (5004, 1, 10.00, 6);

-- For WalmartListingUpdates: listing 6001, a mouse that a vendor has 5 of, on Walmart (item 246810) at 21.00 with no
-- stock and no category yet; Walmart's category for its Etilize category.
INSERT IGNORE INTO Product (ProductId, MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES (6001, 'Logitech', 'M185', 'Wireless mouse M185', '097855066001', '2026-12-01', 1);
INSERT IGNORE INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, QtyAvailable, ProductId) VALUES (2, 'LIST-6001', 'Logitech', 'M185', 5, 6001);
REPLACE INTO ProductListing (ProductListingId, ProductId, EtilizeCategoryId, ListPrice, Map, ModifyDate) VALUES (6001, 6001, 77, 19.99, 24.99, '2026-12-01');
REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SourceProductId, MarketplaceSku, ListPrice, Quantity, ProductModifyDate)
  VALUES (6001, 1, 6001, '246810', 21.00, 0, '2026-11-01');
INSERT IGNORE INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode) VALUES (3, 77, 'Computer Mice');

-- For AmazonReportPickup: an all-listings report requested before (done at Amazon now), an unshipped-orders report
-- due every hour, and a tracking feed submitted earlier.
REPLACE INTO MarketplaceReportRequest (MarketplaceReportRequestId, MarketplaceId, ReportType, BaseFileName, Frequency, IntervalMinutes, RequestStatus, RequestId, RequestDate) VALUES
  (1, 1, '_GET_MERCHANT_LISTINGS_ALL_DATA_', 'ALL_LISTINGS.TXT', 'INTERVAL', 60, 'RequestInProcess', '2291326450', '2026-12-01'),
  (2, 1, '_GET_FLAT_FILE_ACTIONABLE_ORDER_DATA_', 'UNSHIPPED_ORDERS.TXT', 'INTERVAL', 60, 'NoRequestPending', NULL, '2026-12-01');
REPLACE INTO AmazonFeed (AmazonFeedId, FeedId, FeedType, FeedProcessingStatus, CreateDate, ModifyUser)
  VALUES (1, '50012018345', '_POST_FLAT_FILE_FULFILLMENT_DATA_', '_SUBMITTED_', '2026-12-18', 1);

-- For the Amazon tracking exports: an unshipped Amazon order whose vendor shipped its item M185 by UPS.
INSERT IGNORE INTO MarketplaceCarrierXref (MarketplaceId, VendorCarrierCode, MarketplaceCarrierCode, MarketplaceCarrierName, MarketplaceShipMethod) VALUES (1, 'UPSG', 'UPS', 'UPS', 'Ground');
INSERT IGNORE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (9003, '114-0000000-0000001', '2026-12-17', '2026-12-17', 1);
INSERT IGNORE INTO AmazonOrderNew (AmazonOrderNewId, AmazonOrderId, PurchaseDate, LastUpdateDate, OrderStatus, InternalOrderId, ModifyDate, ModifyUser)
  VALUES (9003, '114-0000000-0000001', '2026-12-17', '2026-12-17', 'Unshipped', 9003, '2026-12-17', 1);
INSERT IGNORE INTO AmazonOrderLineNew (AmazonOrderLineId, AmazonOrderNewId, OrderItemId, SellerSku, QuantityOrdered, QuantityShipped) VALUES (9003, 9003, '11111111111111', 'M185', 1, 0);
INSERT IGNORE INTO VendorOrder (VendorOrderId, OrderId, VendorId, Status) VALUES (9003, 9003, 1, 'Shipped');
INSERT IGNORE INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (9003, 9003, '1Z999AA10000000001', 'UPSG', '2026-12-18');
INSERT IGNORE INTO VendorOrderPackageItem (VendorOrderPackageItemId, VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (9003, 9003, 'M185', 1);
-- For the Amazon inventory exports: a listing of the Amazon sales channel. For AmazonActiveListingUpdates: two listings
-- matched by default to Amazon, whose ASINs are not known yet (the reports are tests/SyteFen.Tests/AmazonReports).
INSERT IGNORE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES
  (7001, 2, 'CALVINO7001', 12.50, 3), (6101, 2, 'CALVINO6001', 19.99, 5), (6104, 2, 'CALVINO5004', 10.00, 6);
INSERT IGNORE INTO MarketplaceProductListingXref (MarketplaceProductListingXrefId, MarketplaceId, ProductListingSalesChannelId, MarketplaceProductListingStatusId, SourceId, CreateDate)
SELECT ProductListingId, 1, ProductListingSalesChannelId, 1, 2, '2026-12-18' FROM ProductListingSalesChannel WHERE SalesChannelId = 2 AND ProductListingId IN (6101, 6104);
-- For AmazonListingDataManagement: listing 6201 of the Logitech mouse (UPC 097855000022), its Amazon match in error.
INSERT IGNORE INTO Product (MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES ('Logitech', '910-005565', 'Wireless mouse', '097855000022', '2026-12-18', 1);
INSERT IGNORE INTO ProductListing (ProductListingId, ProductId, ProductParentId, ModifyDate)
SELECT 6201, ProductId, 62, '2026-12-18' FROM Product WHERE MfgName = 'Logitech' AND MfgPartNo = '910-005565';
INSERT IGNORE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES (6201, 2, 'CALVINO6201', 21.99, 1);
INSERT IGNORE INTO MarketplaceProductListingXref (MarketplaceProductListingXrefId, MarketplaceId, ProductListingSalesChannelId, MarketplaceProductListingStatusId, OverrideReasonId, SourceId, CreateDate)
SELECT 6201, 1, ProductListingSalesChannelId, 4, 1, 2, '2026-12-18' FROM ProductListingSalesChannel WHERE ProductListingId = 6201;

-- VendorProcessor: the vendor feeds, each fetching its file from /vendors/ on this machine's FTP server (start.sh puts
-- the sample files of tests/SyteFen.Tests/VendorFiles there) into its own folder under /tmp/sytefen-svc/vendorfiles.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, EntityName, IsFtp, VendorId, LastRunDate) VALUES
  (101, 'AcdDistributionPriceAvailability', 'ACD Distribution Price Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'AcdDistribution', 1, 1, '2026-01-01'),
  (102, 'ArbitechPriceAvailabilityFeed', 'Arbitech Price Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'Arbitech', 1, 2, '2026-01-01'),
  (103, 'AsiPriceAvailabilityFeed', 'ASI Price Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'Asi', 1, 3, '2026-01-01'),
  (104, 'BlueStarPriceAvailabilityFeed', 'BlueStar Price Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'BlueStar', 1, 13, '2026-01-01'),
  (105, 'DAndHCategoryFeed', 'D&H Categories', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'DAndH', 1, 4, '2026-01-01'),
  (106, 'DAndHPriceAvailabilityFeed', 'D&H Price Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'DAndH', 1, 4, '2026-01-01'),
  (107, 'DouglasStewartPriceAvailability', 'Douglas Stewart Price Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'DouglasStewart', 1, 5, '2026-01-01'),
  (108, 'EssendantPriceAvailabilityFeed', 'Essendant Price Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'Essendant', 1, 6, '2026-01-01'),
  (109, 'IngramMicroCategoryFeed', 'Ingram Micro Categories', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'IngramMicro', 1, 7, '2026-01-01'),
  (110, 'IngramMicroPriceFeed', 'Ingram Micro Prices', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'IngramMicro', 1, 7, '2026-01-01'),
  (111, 'IngramMicroAvailabilityFeed', 'Ingram Micro Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'IngramMicro', 1, 7, '2026-01-01'),
  (112, 'KeystonePriceAvailability', 'Keystone Price Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'Keystone', 1, 8, '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes), Active = VALUES(Active),
  LogTaskRun = VALUES(LogTaskRun), EntityName = VALUES(EntityName), IsFtp = VALUES(IsFtp), VendorId = VALUES(VendorId),
  LastRunDate = VALUES(LastRunDate), LastFileDate = NULL;

CREATE TEMPORARY TABLE DemoParameter (TaskId INT, ParamName VARCHAR(100), ParamValue VARCHAR(1000));
INSERT INTO DemoParameter
SELECT t.TaskId, p.ParamName, REPLACE(REPLACE(p.ParamValue, '{task}', t.Name), '{file}', f.FileName)
FROM Task t
JOIN (SELECT 101 TaskId, 'price_availability.txt' FileName UNION ALL SELECT 102, 'arbitech.csv' UNION ALL
      SELECT 103, 'price_availability.txt' UNION ALL SELECT 104, 'price_availability.txt' UNION ALL SELECT 105, 'category.txt' UNION ALL
      SELECT 106, 'price_availability.txt' UNION ALL SELECT 107, 'price_availability.txt' UNION ALL SELECT 108, 'price_availability.txt' UNION ALL
      SELECT 109, 'category.txt' UNION ALL SELECT 110, 'price_availability.txt' UNION ALL SELECT 111, 'availability.txt' UNION ALL
      SELECT 112, 'price_availability.txt') f ON f.TaskId = t.TaskId
JOIN (SELECT 'FtpUrl' ParamName, '127.0.0.1:2121' ParamValue UNION ALL SELECT 'FtpUserId', 'ftpuser' UNION ALL
      SELECT 'FtpPassword', 'ftppass' UNION ALL SELECT 'FtpFilePath', '/vendors/' UNION ALL SELECT 'FtpFileName', '{file}' UNION ALL
      SELECT 'LocalFileName', '{file}' UNION ALL SELECT 'LocalFilePath', '/tmp/sytefen-svc/vendorfiles/{task}/') p;

INSERT INTO DemoParameter VALUES (4, 'WalmartSalesChannelId', '1'),
  (5, 'LocalFileImportPath', '/tmp/sytefen-svc/walmart/reports/'), (5, 'LocalFileNameZip', 'WalmartItems.zip'),
  (5, 'LocalFileName', 'ItemReport'), (5, 'ExportFilePath', '/tmp/sytefen-svc/walmart/outbound/'),
  (6, 'WalmartSalesChannelId', '1'), (6, 'MaxFeedsPerHour', '4'), (6, 'ExportFilePath', '/tmp/sytefen-svc/walmart/listings/'),
  (6, 'ExportFileExtension', '.xml'),
  (2, 'AccessKeyId', 'AKIAIOSFODNN7EXAMPLE'), (2, 'SecretAccessKey', 'demo-secret-key'), (2, 'ServiceUrl', 'http://127.0.0.1:8089/amazon'),
  (2, 'MarketplaceId', 'ATVPDKIKX0DER'), (2, 'MerchantId', 'A2SELLER'), (2, 'SalesChannelId', '2'), (2, 'SalesChannelIdFBA', '3'),
  (7, 'AccessKeyId', 'AKIAIOSFODNN7EXAMPLE'), (7, 'SecretAccessKey', 'demo-secret-key'), (7, 'ServiceUrl', 'http://127.0.0.1:8089/amazon'),
  (7, 'MarketplaceId', 'ATVPDKIKX0DER'), (7, 'MerchantId', 'A2SELLER'), (7, 'ReportFilePath', '/tmp/sytefen-svc/amazon/reports/');
INSERT INTO DemoParameter SELECT t.TaskId, p.ParamName, REPLACE(p.ParamValue, '{task}', t.Name) FROM Task t
JOIN (SELECT 'AccessKeyId' ParamName, 'AKIAIOSFODNN7EXAMPLE' ParamValue UNION ALL SELECT 'SecretAccessKey', 'demo-secret-key' UNION ALL
      SELECT 'ServiceUrl', 'http://127.0.0.1:8089/amazon' UNION ALL SELECT 'MarketplaceId', 'ATVPDKIKX0DER' UNION ALL SELECT 'MerchantId', 'A2SELLER' UNION ALL
      SELECT 'SalesChannelId', '2' UNION ALL SELECT 'ExportFilePath', '/tmp/sytefen-svc/amazon/{task}/' UNION ALL SELECT 'ExportFileName', '{task}' UNION ALL
      SELECT 'ExportNotification', 'amazon.team@company.example') p
WHERE t.TaskId IN (8, 9, 10, 11, 12);
INSERT INTO DemoParameter VALUES (13, 'LocalFileName', 'ALL_LISTINGS.TXT'), (14, 'LocalFileName', 'REFERRAL_FEES.TXT'),
  (15, 'LocalFileName', 'UNSHIPPED_ORDERS.TXT'), (13, 'LocalFileImportPath', '/tmp/sytefen-svc/amazon/process/'),
  (14, 'LocalFileImportPath', '/tmp/sytefen-svc/amazon/process/'), (15, 'LocalFileImportPath', '/tmp/sytefen-svc/amazon/process/');

INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM DemoParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);

-- AutomaticOrderProcessing, VendorOrderSubmissionRetry, VendorOrdersStatusUpdate, VendorOrderTrackingUpdate,
-- ProductCarrierShipWeightUpdate: the processor 'SyteFen'; the company's integration service is the stand-in's
-- /integration. The retry and status tasks last ran just now: they run 30 minutes after the start, or when forced.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate) VALUES
  (204, 'AutomaticOrderProcessing', 'Automatic Order Processing', 'SyteFen', 'Local', 'Interval', 30, 1, 1, '2026-01-01'),
  (205, 'VendorOrderSubmissionRetry', 'Vendor Order Submission Retry', 'SyteFen', 'Local', 'Interval', 30, 1, 1, NOW()),
  (206, 'VendorOrdersStatusUpdate', 'Vendor Orders Status Update', 'SyteFen', 'Local', 'Interval', 30, 1, 1, NOW()),
  (207, 'VendorOrderTrackingUpdate', 'Vendor Order Tracking Update', 'SyteFen', 'Local', 'Interval', 30, 1, 1, '2026-01-01'),
  (208, 'ProductCarrierShipWeightUpdate', 'Product Carrier Ship Weight Update', 'SyteFen', 'Local', 'Interval', 60, 1, 1, '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate);
INSERT IGNORE INTO Parameter (ParamName) VALUES ('OrderProcessorUserId');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue) SELECT 204, ParameterId, '3' FROM Parameter WHERE ParamName = 'OrderProcessorUserId'
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
-- two new Walmart orders for the two purchasers on today's schedule; purchase order PO-3001 awaiting submission to
-- D&H; PO-3002, submitted, whose D&H order has shipped; a D&H order DH-777 without purchase order; product C1009
-- shipped alone in a package whose weight UPS knows
INSERT INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (1, 'Walmart RenroTix', 3) ON DUPLICATE KEY UPDATE Name = VALUES(Name);
INSERT INTO `Order` (OrderId, MarketplaceOrderId, MarketplaceOrderSource, SalesChannelId, Status, AssignedUserId, OrderDate, CreateDate, CreateUser) VALUES
  (3001, 'AUTO-1', 'RenroTix', 1, 'New', NULL, '2026-12-18 08:00', NOW(), 1), (3002, 'AUTO-2', 'RenroTix', 1, 'New', NULL, '2026-12-18 09:00', NOW(), 1),
  (3003, 'PO-3001', NULL, NULL, 'Processing', NULL, '2026-12-17', NOW(), 1), (3004, 'PO-3002', NULL, NULL, 'Processing', NULL, '2026-12-14', NOW(), 1),
  (3005, 'DH-777', NULL, NULL, 'Processing', NULL, '2026-12-14', NOW(), 1)
ON DUPLICATE KEY UPDATE Status = VALUES(Status), AssignedUserId = NULL;
DELETE FROM MarketplaceResourceSchedule WHERE MarketplaceId = 3 AND ScheduleDate = CURDATE();
INSERT INTO MarketplaceResourceSchedule (MarketplaceId, AssignedUserId, ScheduleDate) VALUES (3, 11, CURDATE()), (3, 12, CURDATE());
DELETE i FROM VendorOrderPackageItem i JOIN VendorOrderPackage k ON k.VendorOrderPackageId = i.VendorOrderPackageId JOIN VendorOrder o ON o.VendorOrderId = k.VendorOrderId WHERE o.OrderId BETWEEN 3003 AND 3006;
DELETE k FROM VendorOrderPackage k JOIN VendorOrder o ON o.VendorOrderId = k.VendorOrderId WHERE o.OrderId BETWEEN 3003 AND 3006;
DELETE FROM VendorOrder WHERE OrderId BETWEEN 3003 AND 3006;
INSERT INTO VendorPurchaseOrder (VendorPurchaseOrderId, OrderId, VendorId, PurchaseOrderNo, OrderStatusId, CreateDate) VALUES
  (3001, 3003, 4, 'PO-3001', 1, NOW()), (3002, 3004, 4, 'PO-3002', 2, NOW())
ON DUPLICATE KEY UPDATE OrderStatusId = VALUES(OrderStatusId);
INSERT INTO VendorOrder (OrderId, VendorId, VendorPurchaseOrderId, VendorOrderNo, Status) VALUES
  (3004, 4, 3002, NULL, 'Submitted'), (3005, 4, NULL, 'DH-777', 'Submitted'), (3006, 4, NULL, 'DH-778', 'Shipped');
INSERT INTO VendorOrderPackage (VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (LAST_INSERT_ID() + 2, '1Z999AA10000003002', 'UPSG', '2026-12-15');
INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (LAST_INSERT_ID(), 'C1009', 1);
INSERT IGNORE INTO Product (MfgName, MfgPartNo, Description, CreateDate, CreateUser) VALUES ('Hasbro', 'C1009', 'Board game', NOW(), 1);
UPDATE Product SET CarrierShipWeight = NULL, CarrierLength = NULL, CarrierWidth = NULL, CarrierHeight = NULL, CarrierDimensionalWeight = NULL WHERE MfgPartNo = 'C1009';

-- AutomatedReturnsProcessor, EcommOrderProfitabilityTests
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate) VALUES
  (202, 'AutomatedReturnsProcessor', 'Automated Returns Processor', 'SyteFen', 'Local', 'Interval', 30, 1, 1, '2026-01-01'),
  (203, 'EcommOrderProfitabilityTests', 'Ecomm Order Profitability Tests', 'SyteFen', 'Local', 'Interval', 30, 1, 1, '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate);

-- The demo orders start again without adjustments or test results.
DELETE i, m FROM OrderAdjustmentItem i JOIN OrderAdjustment a ON a.OrderAdjustmentId = i.OrderAdjustmentId
  LEFT JOIN OrderAdjustmentAmount m ON m.OrderAdjustmentAmountId = i.MarketplaceAdjustmentAmountId WHERE a.OrderId IN (20201, 20202);
DELETE s FROM OrderAdjustmentShipment s JOIN OrderAdjustment a ON a.OrderAdjustmentId = s.OrderAdjustmentId WHERE a.OrderId IN (20201, 20202);
DELETE FROM OrderAdjustment WHERE OrderId IN (20201, 20202);
DELETE FROM OrderTestRunResult WHERE OrderId IN (20301, 20302, 20303);
DELETE FROM OrderLine WHERE OrderId IN (20201, 20202, 20301, 20302, 20303);

-- For AutomatedReturnsProcessor: the mouse CALVINO20201 (product parent 20201) sold on Amazon (order 113-2020100-0000001,
-- 2 at 19.99 each) and on Newegg (order 202020202); a return notification ticket of each order.
INSERT IGNORE INTO Marketplace (MarketplaceId, Name) VALUES (201, 'Newegg');
INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (201, 'Newegg RenroTix', 201);
REPLACE INTO ProductListing (ProductListingId, ProductParentId, ModifyDate) VALUES (20201, 20201, '2026-12-01');
DELETE FROM ProductListingSalesChannel WHERE ProductListingId = 20201;
INSERT INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES (20201, 2, 'CALVINO20201', 19.99, 5), (20201, 201, 'CALVINO20201', 19.99, 5);
REPLACE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES
  (20201, '113-2020100-0000001', '2026-12-10', '2026-12-10', 1), (20202, '202020202', '2026-12-11', '2026-12-11', 1);
INSERT INTO OrderLine (OrderLineId, OrderId, ProductParentId, Quantity, UnitPrice) VALUES (20201, 20201, 20201, 2, 19.99), (20202, 20202, 20201, 2, 19.99);
DELETE FROM AmazonOrderLineNew WHERE AmazonOrderNewId = 20201;
REPLACE INTO AmazonOrderNew (AmazonOrderNewId, AmazonOrderId, PurchaseDate, LastUpdateDate, OrderStatus, InternalOrderId, ModifyDate, ModifyUser)
  VALUES (20201, '113-2020100-0000001', '2026-12-10', '2026-12-12', 'Shipped', 20201, '2026-12-12', 1);
INSERT INTO AmazonOrderLineNew (AmazonOrderLineId, AmazonOrderNewId, OrderItemId, SellerSku, Title, QuantityOrdered, QuantityShipped, UnitPrice, UnitTax, ShippingPrice, ShippingTax)
  VALUES (20201, 20201, '20201000000001', 'CALVINO20201', 'Logitech M185 Wireless Mouse', 2, 2, 19.99, 1.20, 4.99, 0.30);
REPLACE INTO NeweggOrderLine (NeweggOrderLineId, NeweggOrderId, SellerPartNo) VALUES (20202, '202020202', 'CALVINO20201');
REPLACE INTO Ticket (TicketId, Subject, Description, SalesChannelId, MarketplaceOrderId, InternalOrderId, ZendeskCreateDate) VALUES
  (20201, 'Return authorization notification (Order: 113-2020100-0000001)',
   'Dear RenroTix,\n\nWe have authorized a return request for the following item(s):\n\nOrder ID: 113-2020100-0000001\nItem: Logitech M185 Wireless Mouse\nQuantity: 1\nReturn reason: No longer needed\nCustomer comments: Ordered one too many\nRequest received: December 15, 2026\n\nReturn Shipping Carrier: UPS\nTracking ID: 1Z999AA10202010001\n\nhttps://sellercentral.amazon.com/gp/returns/list?searchType=rma&keywordSearch=DemoRma20201&preSelectedRange=exactDates\n',
   2, '113-2020100-0000001', 20201, '2026-12-15 14:00:00'),
  (20202, 'Newegg Return Request 202020202',
   'Dear Seller,\n\nRMA Number: 20202020\nOrder Number: 202020202\nCustomer Comment: Box arrived crushed\n\nReturn Item List\nSeller SKU #\nItem Title\nProduct Refund per Qty\nShipping Refund\nReturn Qty\nCALVINO20201\nLogitech M185 Wireless Mouse\n19.99\n2.50\n2\n\nYou can login to Seller Portal to see the return.\n',
   201, '202020202', 20202, '2026-12-16 09:30:00');

-- For EcommOrderProfitabilityTests: order 20301 sold at a loss (cost 120.00 of 100.00); order 20302 at a 5% margin, whose
-- low-margin result an earlier run closed; order 20303, 40 days old and now profitable, with a loss result still open.
REPLACE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES
  (20301, 'DEMO-20301', NOW() - INTERVAL 1 DAY, NOW(), 1), (20302, 'DEMO-20302', NOW() - INTERVAL 1 DAY, NOW(), 1),
  (20303, 'DEMO-20303', NOW() - INTERVAL 40 DAY, NOW(), 1);
INSERT INTO OrderLine (OrderLineId, OrderId, ProductParentId, Quantity, UnitPrice, UnitCost) VALUES
  (20301, 20301, 20201, 1, 100.00, 120.00), (20302, 20302, 20201, 1, 100.00, 95.00), (20303, 20303, 20201, 1, 100.00, 50.00);
INSERT IGNORE INTO ReportRun (ReportRunId, ReportId, RunDate) VALUES (20300, 1, '2026-01-01');
INSERT INTO OrderTestRunResult (OrderTestRunResultId, ReportRunId, OrderTestId, ResultStatusId, OrderId, ResultDescription, CreateDate) VALUES
  (20302, 20300, 2, 3, 20302, 'Order margin below 10%: revenue 100.00, cost 95.00, margin 5.0%', '2026-01-01'),
  (20303, 20300, 1, 1, 20303, 'Order cost exceeds revenue: revenue 100.00, cost 120.00, margin -20.0%', '2026-01-01');

-- FileUploadProcessing: the processor 'SyteFen' processes the pending uploads of Fran (user 201): D&H's invoices, a
-- UPS invoice, an Amazon settlement, DLL credit approvals and a Walmart payment report. Loading this again makes them
-- pending again and takes away what their last processing made.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate) VALUES
  (201, 'FileUploadProcessing', 'File Upload Processing', 'SyteFen', 'Local', 'Interval', 30, 1, 1, '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate);
INSERT INTO `User` (UserId, UserName, FirstName) VALUES (201, 'fran.clerk@company.example', 'Fran') ON DUPLICATE KEY UPDATE FirstName = VALUES(FirstName);
DELETE FROM FileUploadError WHERE FileUploadId BETWEEN 20101 AND 20105;
DELETE FROM FileUploadVendorInvoice WHERE FileUploadId = 20101;
DELETE FROM FileUploadUPSInvoice WHERE FileUploadId = 20102;
DELETE FROM FileUploadAmazonSettlement WHERE FileUploadId = 20103;
DELETE FROM FileUploadCreditApprovalDll WHERE FileUploadId = 20104;
DELETE FROM FileUploadWalmartPayment WHERE FileUploadId = 20105;
DELETE FROM FileUpload WHERE FileUploadId BETWEEN 20101 AND 20105;
DELETE FROM VendorInvoiceStatement WHERE InvoiceNo = 'DEMO-INV-1';
DELETE FROM CarrierInvoiceReconciliation WHERE TrackingNo LIKE '1ZDEMO%';
DELETE FROM UPSInvoiceMaster WHERE TrackingNo LIKE '1ZDEMO%';
DELETE FROM AmazonSettlementTransactionNew WHERE SettlementId = 'DEMO-S1';
DELETE a FROM CreditLineApprovalAudit a JOIN CreditLineApproval c ON c.CreditLineApprovalId = a.CreditLineApprovalId WHERE c.PoNumber IN ('PO-3001', 'DEMO-DLL-2');
DELETE FROM CreditLineApproval WHERE PoNumber IN ('PO-3001', 'DEMO-DLL-2');
UPDATE WalmartOrder SET PaymentAmount = NULL, PaymentDate = NULL WHERE PurchaseOrderId = '1796277083023';
INSERT INTO FileUpload (FileUploadId, FileUploadTypeId, FileName, UploadDate, Status, TotalRecords, CreateDate, CreateUser, ModifyDate, ModifyUser)
SELECT f.Id, t.FileUploadTypeId, f.FileName, f.UploadDate, 'Pending', f.Records, f.UploadDate, 201, f.UploadDate, 201
FROM FileUploadType t JOIN (SELECT 20101 Id, 'VendorInvoice' TypeCode, 'dandh_invoices.csv' FileName, '2026-12-18 08:00' UploadDate, 2 Records UNION ALL
  SELECT 20102, 'UPSInvoice', 'ups_invoice_1218.csv', '2026-12-18 08:01', 3 UNION ALL SELECT 20103, 'SettlementAz', 'settlement_1218.txt', '2026-12-18 08:02', 5 UNION ALL
  SELECT 20104, 'CreditApprovalDLL', 'dll_approvals.csv', '2026-12-18 08:03', 2 UNION ALL SELECT 20105, 'WalmartPaymentReport', 'walmart_payments.csv', '2026-12-18 08:04', 3) f
ON f.TypeCode = t.TypeCode;
-- D&H's invoice for purchase order PO-3002, and a row of an unknown vendor
INSERT INTO FileUploadVendorInvoice (FileUploadId, VendorName, InvoiceNo, ReferencePoNo, InvoiceDate, DueDate, InvoiceAmount, InvoiceType) VALUES
  (20101, 'DAndH', 'DEMO-INV-1', 'PO-3002', '2026-12-16', NULL, 84.50, NULL), (20101, 'Nobody Inc', 'DEMO-INV-2', 'PO-3002', '2026-12-16', NULL, 5.00, NULL);
-- UPS charges of a package of D&H order DEMO-VO-1 (order 20101, shipped to Austin TX) and of a CNET purchase order's package
INSERT INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (20101, 'DEMO-20101', '2026-12-09', NOW(), 1)
ON DUPLICATE KEY UPDATE ShippingCost = NULL;
DELETE FROM OrderAddress WHERE OrderId = 20101;
INSERT INTO OrderAddress (OrderId, ShipTo, City, State) VALUES (20101, 1, 'Austin', 'TX');
INSERT IGNORE INTO VendorOrder (VendorOrderId, OrderId, VendorId, VendorOrderNo, Status) VALUES (20101, 20101, 4, 'DEMO-VO-1', 'Shipped');
INSERT IGNORE INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (20101, 20101, '1ZDEMO0000000001', 'UPSG', '2026-12-10');
INSERT IGNORE INTO CnetPurchaseOrder (CnetPurchaseOrderId, CnetDocumentId, PurchaseOrderNo, TrackingNo) VALUES (20101, 20201, 'CN-20101', '1ZDEMO0000000002');
INSERT INTO FileUploadUPSInvoice (FileUploadId, InvoiceNo, TrackingNo, ShipmentDate, RecipientCity, RecipientState, NetAmount) VALUES
  (20102, 'UPS-DEMO-1', '1ZDEMO0000000001', '20261210', 'AUSTIN', 'TX', 10.00), (20102, 'UPS-DEMO-1', '1ZDEMO0000000001', '20261210', 'AUSTIN', 'TX', 2.50),
  (20102, 'UPS-DEMO-1', '1ZDEMO0000000002', '20261211', 'RENO', 'NV', 7.00);
-- Amazon's settlement of the mouse of order 114-0000000-0000001
INSERT INTO FileUploadAmazonSettlement (FileUploadId, SettlementId, OrderId, TransactionType, Sku, QuantityPurchased, PostedDate, AmountType, AmountDescription, Amount)
SELECT 20103, 'DEMO-S1', '114-0000000-0000001', 'Order', 'M185', 1, '2026-12-17', a.AmountType, a.AmountDescription, a.Amount
FROM (SELECT 'ItemPrice' AmountType, 'Principal' AmountDescription, 19.99 Amount UNION ALL SELECT 'ItemPrice', 'Shipping', 4.99 UNION ALL
  SELECT 'ItemPrice', 'Tax', 1.60 UNION ALL SELECT 'ItemFees', 'Commission', -3.00 UNION ALL SELECT 'ItemFees', 'FBAPerUnitFulfillmentFee', -2.41) a;
-- DLL's approval of purchase order PO-3001 (order 3003) and its pending request of a purchase order the company doesn't have
INSERT INTO FileUploadCreditApprovalDll (FileUploadId, VendorName, Po, AmountRequested, AmountAvailable, Status, ApprovalNumber, ExpirationDate, Source) VALUES
  (20104, 'DAndH', 'PO-3001', 1200.00, 1200.00, 'a', 'DLL-778', '2027-03-18', 'Fran'), (20104, 'DAndH', 'DEMO-DLL-2', 500.00, NULL, 'p', NULL, NULL, 'Fran');
-- Walmart's payment of its order 1796277083023 (less a fee), and a payment of an order the company doesn't have
INSERT INTO FileUploadWalmartPayment (FileUploadId, PurchaseOrderId, PaymentDate, Amount) VALUES
  (20105, '1796277083023', '2026-12-17', 24.99), (20105, '1796277083023', '2026-12-17', -3.24), (20105, 'DEMO-WM-404', '2026-12-17', 10.00);


-- Rakuten (sales channel 6, which RakutenListingsUpdates names) on this machine's FTP server under /rakuten/
-- (start.sh puts the files of tests/SyteFen.Tests/RakutenFiles there), new products to /NewSku/. Loading this again
-- takes away what the last run made.
INSERT IGNORE INTO Marketplace (MarketplaceId, Name) VALUES (22000, 'Rakuten');
INSERT INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (6, 'Rakuten RenroTix', 22000) ON DUPLICATE KEY UPDATE Name = VALUES(Name), MarketplaceId = VALUES(MarketplaceId);
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, IsFtp, LastRunDate, LastFileDate) VALUES
  (22001, 'RakutenGetOrders', 'Rakuten Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', '2026-01-01'),
  (22002, 'RakutenGetPayments', 'Rakuten Get Payments', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', '2026-01-01'),
  (22003, 'RakutenRenroTixInventoryExport', 'Rakuten Inventory Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', '2026-01-01'),
  (22004, 'RakutenRenroTixTrackingExport', 'Rakuten Tracking Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', '2026-01-01'),
  (22005, 'RakutenProcessNewSkuResponse', 'Rakuten New SKU Responses', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor), IsFtp = VALUES(IsFtp),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);
CREATE TEMPORARY TABLE FileTaskParameter (TaskId INT, ParamName VARCHAR(100), ParamValue VARCHAR(1000));
INSERT INTO FileTaskParameter SELECT t.TaskId, p.ParamName, REPLACE(p.ParamValue, '{task}', t.Name) FROM Task t
JOIN (SELECT 'FtpUrl' ParamName, '127.0.0.1:2121' ParamValue UNION ALL SELECT 'FtpUserId', 'ftpuser' UNION ALL SELECT 'FtpPassword', 'ftppass' UNION ALL
      SELECT 'SalesChannelId', '6' UNION ALL SELECT 'LocalFilePath', '/tmp/sytefen-svc/rakuten/{task}/' UNION ALL
      SELECT 'LocalFileImportPath', '/tmp/sytefen-svc/rakuten/{task}/') p WHERE t.TaskId BETWEEN 22001 AND 22005;
INSERT INTO FileTaskParameter VALUES (22001, 'FtpFilePath', '/rakuten/orders/'), (22001, 'FtpPartialFileName', 'RakutenOrders'), (22001, 'FtpFileName', 'RakutenOrders.txt'),
  (22001, 'CostMarkup', '85'), (22001, 'AdditionalFlatAmount', '0.99'),
  (22002, 'FtpFilePath', '/rakuten/payments/'), (22002, 'FtpPartialFileName', 'Payments'), (22002, 'FtpFileName', 'Payments.zip'),
  (22002, 'LocalFileNameZip', 'Payments.zip'), (22002, 'LocalFileName', 'PaymentReport.txt'),
  (22003, 'FtpFilePath', '/rakuten/inventory/'), (22003, 'ExportFilePath', '/tmp/sytefen-svc/rakuten/listings/'), (22003, 'ExportFileName', 'Inventory'),
  (22003, 'LocalFileExtension', '.txt'), (22003, 'DefaultHeaderRow', 'TemplateType=Offer\tVersion=2026.1'),
  (22004, 'FtpFilePath', '/rakuten/tracking/'), (22004, 'ExportFilePath', '/tmp/sytefen-svc/rakuten/tracking/'), (22004, 'ExportFileName', 'ShipmentConfirmation'),
  (22005, 'FtpFilePath', '/NewSku/Results/'), (22005, 'FtpPartialFileName', 'NewProducts'), (22005, 'FtpFileName', 'NewProducts.txt');
DELETE FROM FileTaskParameter WHERE TaskId IN (22003, 22004) AND ParamName IN ('LocalFilePath', 'LocalFileImportPath');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM FileTaskParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM FileTaskParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
DELETE l FROM RakutenOrderLine l JOIN RakutenOrder o ON o.RakutenOrderId = l.RakutenOrderId WHERE o.ReceiptId IN ('R-22101', 'R-22102');
DELETE FROM RakutenOrder WHERE ReceiptId IN ('R-22101', 'R-22102');
DELETE FROM `Order` WHERE MarketplaceOrderId IN ('R-22101', 'R-22102');
DELETE FROM RakutenFeed WHERE FileName LIKE 'NewProducts%';
-- For RakutenRenroTixInventoryExport: the keyboard 22001, on Rakuten at 30.00 with no stock while its price is now 34.99
-- and ACD has 7 (in the inventory file), and the headset 22002 not yet known to Rakuten, whose Etilize category Rakuten calls 4000123 (in the
-- new-products file).
INSERT IGNORE INTO Product (ProductId, MfgName, MfgPartNo, Description, Upc, CarrierShipWeight, CreateDate, CreateUser) VALUES
  (22001, 'Logitech', 'K120-22', 'Keyboard K120', '097855070001', 1.50, '2026-12-01', 1), (22002, 'Logitech', 'H390', 'USB headset H390', '097855070002', 0.80, '2026-12-01', 1);
INSERT IGNORE INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, QtyAvailable, ProductId) VALUES (1, 'ACD-K120', 'Logitech', 'K120', 7, 22001);
REPLACE INTO ProductListing (ProductListingId, ProductId, EtilizeCategoryId, ListPrice, Msrp, ModifyDate) VALUES
  (22001, 22001, 22001, 34.99, 39.99, '2026-12-01'), (22002, 22002, 22002, 49.99, 59.99, '2026-12-01'), (22004, NULL, NULL, 19.99, NULL, '2026-12-01'),
  (22005, NULL, NULL, 9.99, NULL, '2026-12-01');
REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SourceProductId, SellerSku, MarketplaceSku, ListPrice, Quantity) VALUES
  (22001, 6, 22001, 'CALVINO22001', 'RK-22001', 30.00, 0), (22002, 6, 22002, 'CALVINO22002', NULL, 49.99, 0),
  (22004, 6, 22004, 'CALVINO22004', NULL, 19.99, 0), (22005, 6, 22005, 'CALVINO22005', NULL, 9.99, 0);
INSERT IGNORE INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode) VALUES (22000, 22001, '4000122'), (22000, 22002, '4000123');
-- For RakutenRenroTixTrackingExport: receipt R-22001, whose item the vendor (ACD) shipped by UPS in one package.
INSERT IGNORE INTO MarketplaceCarrierXref (MarketplaceId, VendorCarrierCode, MarketplaceCarrierCode, MarketplaceCarrierName) VALUES (22000, 'UPSG', '1', 'UPS');
INSERT IGNORE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (22001, 'R-22001', '2026-12-16', '2026-12-16', 1);
INSERT IGNORE INTO RakutenOrder (RakutenOrderId, ReceiptId, OrderDate, SalesChannelId, InternalOrderId, CreateDate, ModifyDate, ModifyUser) VALUES (22001, 'R-22001', '2026-12-16', 6, 22001, '2026-12-16', '2026-12-16', 1);
REPLACE INTO RakutenOrderLine (RakutenOrderLineId, RakutenOrderId, ReceiptItemId, Sku, Quantity, QtyShipped, Price, EstimatedEarnings) VALUES (22001, 22001, '220011', 'K120', 1, 0, 34.99, 28.75);
INSERT IGNORE INTO VendorOrder (VendorOrderId, OrderId, VendorId, Status) VALUES (22001, 22001, 1, 'Shipped');
INSERT IGNORE INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (22001, 22001, '1Z999AA10000022001', 'UPSG', '2026-12-17');
INSERT IGNORE INTO VendorOrderPackageItem (VendorOrderPackageItemId, VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (22001, 22001, 'K120', 1);
-- For RakutenProcessNewSkuResponse: the new-products file sent earlier for the listings 22004 and 22005 (Rakuten's
-- response is /rakuten/NewSku/Results/NewProducts_20261201_0900.txt).
INSERT INTO RakutenFeed (FileName, FeedType, RecordCount, CreateDate, CreateUser) VALUES ('NewProducts_20261201_0900.txt', 'NewSku', 2, '2026-12-01', 1);
-- Flxpoint (sales channel 22100): the dealers' orders of /flxpoint/orders/FlxpointOrders.csv on the FTP server (start.sh
-- puts tests/SyteFen.Tests/FlxpointFiles there), and the product and cost feed of the keyboard and headset listed there,
-- whose Etilize content the keyboard has.
INSERT INTO SalesChannel (SalesChannelId, Name) VALUES (22100, 'Flxpoint Dealers') ON DUPLICATE KEY UPDATE Name = VALUES(Name);
REPLACE INTO FlxpointFeedSetting (FlxpointFeedSettingId, SalesChannelId, Debug) VALUES (22100, 22100, 0);
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, IsFtp, LastRunDate, LastFileDate) VALUES
  (22006, 'FlxpointGetOrders', 'Flxpoint Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', NULL),
  (22007, 'FlxpointInventoryExport', 'Flxpoint Inventory Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 0, '2026-01-01', NULL)
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor), IsFtp = VALUES(IsFtp),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);
DELETE FROM FileTaskParameter;
INSERT INTO FileTaskParameter VALUES (22006, 'FtpUrl', '127.0.0.1:2121'), (22006, 'FtpUserId', 'ftpuser'), (22006, 'FtpPassword', 'ftppass'),
  (22006, 'FtpFilePath', '/flxpoint/orders/'), (22006, 'FtpFileName', 'FlxpointOrders.csv'), (22006, 'LocalFilePath', '/tmp/sytefen-svc/flxpoint/orders/'),
  (22006, 'SalesChannelId', '22100'), (22007, 'ExportFilePath', '/tmp/sytefen-svc/flxpoint/products/');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM FileTaskParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM FileTaskParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
DELETE l FROM OrderLine l JOIN `Order` o ON o.OrderId = l.OrderId WHERE o.SalesChannelId = 22100;
DELETE FROM `Order` WHERE SalesChannelId = 22100;
DELETE FROM FlxpointProduct WHERE ProductListingId IN (22011, 22012);
REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, EtilizeProductId, EtilizeCategoryId, ListPrice, Msrp, Map, ModifyDate) VALUES
  (22011, 22001, 22011, 22011, 22011, 34.99, 39.99, 29.99, '2026-12-01'), (22012, 22002, 22012, NULL, NULL, 49.99, 59.99, NULL, '2026-12-01');
REPLACE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES
  (22011, 22100, 'FLX-K120', 34.99, 0), (22012, 22100, 'FLX-H390', 49.99, 0);
UPDATE VendorProduct SET Cost = 21.40 WHERE VendorSku = 'ACD-K120';
REPLACE INTO EtilizeCategory (categoryid, name, navigationpath) VALUES (22011, 'Keyboards', 'Computer Accessories > Keyboards');
DELETE FROM EtilizeProductAttribute WHERE productid = 22011;
INSERT INTO EtilizeProductAttribute VALUES (22011, 22011, 1, 'General Information', 1, 'Product Name', 1, 'K120 Keyboard'),
  (22011, 22011, 1, 'General Information', 1, 'Brand Name', 2, 'Logitech'), (22011, 22011, 1, 'General Information', 1, 'Product Type', 3, 'Keyboard'),
  (22011, 22011, 2, 'Technical Information', 2, 'Connectivity', 1, 'USB'), (22011, 22011, 2, 'Technical Information', 2, 'Keys', 2, '104');
REPLACE INTO EtilizeProductDescription VALUES (22011, 'Basic', 'Logitech K120 USB keyboard');
DELETE FROM EtilizeProductFeature WHERE productid = 22011;
INSERT INTO EtilizeProductFeature VALUES (22011, 1, 'Spill-resistant design');
DELETE FROM EtilizeProductImage WHERE productid = 22011;
INSERT INTO EtilizeProductImage VALUES (22011, 75, 'http://images.example/22011-75.jpg'), (22011, 110, 'http://images.example/22011-110.jpg');


-- the vendor feeds of part 2 (VendorProcessor). The FTP feeds fetch their file from /vendors/ on the FTP server
-- (start.sh puts the sample files of tests/SyteFen.Tests/VendorFiles there); the Notions Marketing feeds fetch theirs by
-- SFTP from /home/sftpuser/vendors/ (start.sh links it to the FTP server's /home/sftpuser/vendors/) and delete it by FTP.
-- SpRichardsProductPriceFeed processes its file on days 1 to 14 of the month only.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, EntityName, IsFtp, VendorId, LastRunDate, LastFileDate)
SELECT t.TaskId, t.Name, t.Description, 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, t.Vendor, 1, v.VendorId, '2026-01-01', '2026-01-01'
FROM (SELECT 12001 TaskId, 'NotionsMarketingPriceAvailabilityFeed' Name, 'Notions Marketing Price Availability' Description, 'NotionsMarketing' Vendor UNION ALL
      SELECT 12002, 'NotionsMarketingProductFeed', 'Notions Marketing Products', 'NotionsMarketing' UNION ALL
      SELECT 12003, 'ScanSourcePriceAvailability', 'ScanSource Price Availability', 'ScanSource' UNION ALL
      SELECT 12004, 'SpRichardsAvail', 'SP Richards Availability', 'SpRichards' UNION ALL
      SELECT 12005, 'SpRichardsProductPriceFeed', 'SP Richards Products and Prices', 'SpRichards' UNION ALL
      SELECT 12006, 'SportsmansSupplyIncProductFeed', 'Sportsman''s Supply Products', 'SportsmansSupplyInc' UNION ALL
      SELECT 12007, 'SportsmansSupplyIncPriceFeed', 'Sportsman''s Supply Prices', 'SportsmansSupplyInc' UNION ALL
      SELECT 12008, 'SportsmansSupplyIncAvailabilityFeed', 'Sportsman''s Supply Availability', 'SportsmansSupplyInc') t
JOIN Vendor v ON v.Name = t.Vendor
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor), Active = VALUES(Active),
  EntityName = VALUES(EntityName), IsFtp = VALUES(IsFtp), VendorId = VALUES(VendorId), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);

DELETE FROM DemoParameter;
INSERT INTO DemoParameter
SELECT t.TaskId, p.ParamName, REPLACE(REPLACE(p.ParamValue, '{task}', t.Name), '{file}', f.FileName)
FROM Task t
JOIN (SELECT 12001 TaskId, 'price_qty.txt' FileName UNION ALL SELECT 12002, 'product_map.txt' UNION ALL SELECT 12003, 'scansource.csv' UNION ALL
      SELECT 12004, 'availability.txt' UNION ALL SELECT 12005, 'sprichards_price.txt' UNION ALL SELECT 12006, 'product_map.txt' UNION ALL
      SELECT 12007, 'price_qty.txt' UNION ALL SELECT 12008, 'availability.txt') f ON f.TaskId = t.TaskId
JOIN (SELECT 'FtpUrl' ParamName, '127.0.0.1:2121' ParamValue UNION ALL SELECT 'FtpUserId', 'ftpuser' UNION ALL
      SELECT 'FtpPassword', 'ftppass' UNION ALL SELECT 'FtpFilePath', '/vendors/' UNION ALL SELECT 'FtpFileName', '{file}' UNION ALL
      SELECT 'LocalFileName', '{file}' UNION ALL SELECT 'LocalFilePath', '/tmp/sytefen-svc/vendorfiles/{task}/') p;
UPDATE DemoParameter SET ParamValue = CASE ParamName WHEN 'FtpUrl' THEN '127.0.0.1' WHEN 'FtpUserId' THEN 'sftpuser' WHEN 'FtpPassword' THEN 'sftppass'
  ELSE '/home/sftpuser/vendors/' END
WHERE TaskId IN (12001, 12002) AND ParamName IN ('FtpUrl', 'FtpUserId', 'FtpPassword', 'FtpFilePath');
INSERT INTO DemoParameter VALUES (12001, 'FtpPartialFileName', 'price_qty'), (12002, 'FtpPartialFileName', 'product_map'),
  (12005, 'FtpPartialFileName', 'sprichards_price');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM DemoParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
-- products that the Notions Marketing and SP Richards stock files find: Notions' file leaves VS-0001 out
INSERT INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, QtyAvailable, InventoryDate)
SELECT v.VendorId, p.VendorSku, p.MfgName, p.MfgPartNo, 9, '2026-01-01' FROM Vendor v
JOIN (SELECT 'VS-1001' VendorSku, 'Hasbro' MfgName, 'C1009' MfgPartNo UNION ALL SELECT 'VS-0001', 'Acme', 'A-0001') p
WHERE v.Name IN ('NotionsMarketing', 'SpRichards')
ON DUPLICATE KEY UPDATE QtyAvailable = 9, InventoryDate = '2026-01-01';


-- the Newegg jobs on the consumer (201, RenroTix) and business (19002) sales channels, their API the stand-in's
-- /newegg (tests/SyteFen.Tests/StandInFiles/*/newegg; the business orders under /newegg/b2b). Orders 19000002 (voided
-- on Newegg) and 19000003/19000004 (shipped by the vendor, Newegg refuses 19000004's package); listings N19-1001..N19-1003
-- (N19-1001's price and stock changed, N19-1003 not on Newegg yet); a price and an item feed awaiting their results. The
-- inventory reports are ftproot/newegg/NeweggInventory.csv and NeweggBusinessInventory.csv (start.sh copies
-- tests/SyteFen.Tests/NeweggReports there).
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate, LastFileDate, IsFtp) VALUES
  (19001, 'NeweggGetOrdersServiceRenroTix2', 'Newegg Get Orders RenroTix', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', NULL, 0),
  (19002, 'NeweggBusinessGetOrdersService2', 'Newegg Business Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', NULL, 0),
  (19003, 'NeweggGetOrderStatusesServiceRenroTix2', 'Newegg Get Order Statuses RenroTix', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL, 0),
  (19004, 'NeweggBusinessGetOrderStatusesService2', 'Newegg Business Get Order Statuses', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL, 0),
  (19005, 'NeweggInventoryExport', 'Newegg Inventory Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL, 0),
  (19006, 'NeweggBusinessInventoryExport', 'Newegg Business Inventory Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL, 0),
  (19007, 'NeweggInventoryExportUpdates', 'Newegg Inventory Export Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL, 0),
  (19008, 'NeweggBusinessInventoryExportUpdates', 'Newegg Business Inventory Export Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL, 0),
  (19009, 'NeweggConsumerReportPickup', 'Newegg Consumer Report Pickup', 'MarketplaceProcessor', 'Local', 'Interval', 15, 1, 1, '2026-01-01', NULL, 0),
  (19010, 'NeweggBusinessReportPickup', 'Newegg Business Report Pickup', 'MarketplaceProcessor', 'Local', 'Interval', 15, 1, 1, '2026-01-01', NULL, 0),
  (19011, 'NeweggConsumerProcessInventoryReport', 'Newegg Consumer Process Inventory Report', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01', 1),
  (19012, 'NeweggBusinessProcessInventoryReport', 'Newegg Business Process Inventory Report', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01', 1),
  (19013, 'NeweggTrackingExportRenroTix', 'Newegg Tracking Export RenroTix', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL, 0),
  (19014, 'NeweggBusinessTrackingExport', 'Newegg Business Tracking Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', NULL, 0)
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes), Active = VALUES(Active),
  LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate), IsFtp = VALUES(IsFtp);
DELETE FROM DemoParameter;
INSERT INTO DemoParameter SELECT t.TaskId, p.ParamName, REPLACE(p.ParamValue, '{channel}', IF(t.Name LIKE '%Business%', '19002', '201')) FROM Task t
JOIN (SELECT 'ApiAuthorizationId' ParamName, 'demo-newegg-authorization' ParamValue UNION ALL SELECT 'SecretKey', 'demo-newegg-secret' UNION ALL
      SELECT 'SellerId', 'A19S' UNION ALL SELECT 'SalesChannelId', '{channel}') p
WHERE t.TaskId BETWEEN 19001 AND 19014;
INSERT INTO DemoParameter SELECT t.TaskId, p.ParamName, REPLACE(p.ParamValue, '{task}', t.Name) FROM Task t
JOIN (SELECT 'ServiceUrl' ParamName, 'http://127.0.0.1:8089/newegg/ordermgmt/orderstatus/orders?sellerid={0}' ParamValue) p WHERE t.TaskId IN (19003, 19004, 19013, 19014)
UNION ALL SELECT t.TaskId, p.ParamName, REPLACE(p.ParamValue, '{b2b}', IF(t.TaskId = 19002, 'b2b/', '')) FROM Task t
JOIN (SELECT 'ServiceUrl' ParamName, 'http://127.0.0.1:8089/newegg/{b2b}ordermgmt/order/orderinfo?sellerid={0}' ParamValue UNION ALL
      SELECT 'ConfirmationServiceUrl', 'http://127.0.0.1:8089/newegg/{b2b}ordermgmt/orderstatus/orders/confirmation?sellerid={0}' UNION ALL
      SELECT 'EstimatedEarningsMultiplier', '0.85') p WHERE t.TaskId IN (19001, 19002)
UNION ALL SELECT t.TaskId, p.ParamName, REPLACE(p.ParamValue, '{task}', t.Name) FROM Task t
JOIN (SELECT 'ExportFileName' ParamName, '{task}' ParamValue UNION ALL SELECT 'ExportFilePath', '/tmp/sytefen-svc/newegg/exports/') p
WHERE t.TaskId BETWEEN 19005 AND 19008
UNION ALL SELECT t.TaskId, p.ParamName, p.ParamValue FROM Task t
JOIN (SELECT 'InternalMarketplaceId' ParamName, '201' ParamValue UNION ALL SELECT 'LocalFileImportPath', '/tmp/sytefen-svc/newegg/reports/') p WHERE t.TaskId IN (19009, 19010)
UNION ALL SELECT t.TaskId, p.ParamName, REPLACE(REPLACE(p.ParamValue, '{task}', t.Name), '{file}', IF(t.TaskId = 19011, 'NeweggInventory.csv', 'NeweggBusinessInventory.csv')) FROM Task t
JOIN (SELECT 'FtpUrl' ParamName, '127.0.0.1:2121' ParamValue UNION ALL SELECT 'FtpUserId', 'ftpuser' UNION ALL SELECT 'FtpPassword', 'ftppass' UNION ALL
      SELECT 'FtpFilePath', '/newegg/' UNION ALL SELECT 'FtpFileName', '{file}' UNION ALL SELECT 'LocalFileName', '{file}' UNION ALL
      SELECT 'LocalFilePath', '/tmp/sytefen-svc/newegg/{task}/' UNION ALL SELECT 'LocalFileImportPath', '/tmp/sytefen-svc/newegg/{task}/') p WHERE t.TaskId IN (19011, 19012);
INSERT INTO DemoParameter VALUES (19011, 'InventoryTaskId', '19005'), (19012, 'InventoryTaskId', '19006');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM DemoParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);

INSERT INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (19002, 'Newegg Business', 201) ON DUPLICATE KEY UPDATE MarketplaceId = VALUES(MarketplaceId);
INSERT INTO Product (ProductId, MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES (19001, 'Logitech', 'M19-1001', 'Wireless mouse', '097855019001', NOW(), 1),
  (19002, 'Logitech', 'M19-1002', 'Mouse pad', NULL, NOW(), 1), (19003, 'Logitech', 'M19-1003', 'Keyboard', '097855019003', NOW(), 1)
ON DUPLICATE KEY UPDATE Description = VALUES(Description);
INSERT INTO ProductListing (ProductListingId, ProductId, EtilizeCategoryId, ListPrice, ModifyDate) VALUES (19001, 19001, 1919, 24.99, NOW()),
  (19002, 19002, 1920, 9.99, NOW()), (19003, 19003, 1919, 49.99, NOW())
ON DUPLICATE KEY UPDATE ListPrice = VALUES(ListPrice);
INSERT INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, SellerSku, MarketplaceSku, ListPrice, Quantity) VALUES
  (19001, 19001, 201, 'N19-1001', '9SIA19001', 22.99, 2), (19002, 19002, 201, 'N19-1002', '9SIA19002', 9.99, 3), (19003, 19003, 201, 'N19-1003', NULL, 49.99, 0),
  (19004, 19001, 19002, 'N19-1001', '9SIA19001', 22.99, 2), (19005, 19002, 19002, 'N19-1002', '9SIA19002', 9.99, 3), (19006, 19003, 19002, 'N19-1003', NULL, 49.99, 0)
ON DUPLICATE KEY UPDATE ListPrice = VALUES(ListPrice), Quantity = VALUES(Quantity), MarketplaceSku = VALUES(MarketplaceSku);
-- the mouse's volume discount on RenroTix: 5 or more at 21.99, 10 or more at 20.99, 25 or more at 19.99
REPLACE INTO NeweggVolumePricing VALUES (19001, 1, 5, 21.99, 'Free', 10, 20.99, 'Free', 25, 19.99, 'Free');
INSERT INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode, ReferralFeePercent) VALUES (201, 1919, 'Mice', 12.00)
ON DUPLICATE KEY UPDATE ReferralFeePercent = VALUES(ReferralFeePercent);
INSERT INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, QtyAvailable, ProductId) VALUES (19, 'N19-V1001', 'Logitech', 'M19-1001', 5, 19001),
  (19, 'N19-V1002', 'Logitech', 'M19-1002', 3, 19002)
ON DUPLICATE KEY UPDATE QtyAvailable = VALUES(QtyAvailable);
DELETE FROM NeweggFeed WHERE SalesChannelId IN (201, 19002);
INSERT INTO NeweggFeed (NeweggFeedId, SalesChannelId, FeedId, FeedType, SubmitDate, FeedProcessingStatus, RecordCount) VALUES
  (19001, 201, '19F0001', 'SubmitPriceFeed', NOW(), 'SUBMITTED', 2), (19002, 201, '19F0002', 'SubmitItemCreationFeed', NOW(), 'SUBMITTED', 1);
DELETE FROM NeweggOrderLine WHERE NeweggOrderId LIKE '190000__';
DELETE FROM NeweggOrder WHERE NeweggOrderId LIKE '190000__';
INSERT INTO `Order` (OrderId, MarketplaceOrderId, SalesChannelId, Status, OrderDate, CreateDate, CreateUser) VALUES (19002, '19000002', 201, 'Processing', NOW(), NOW(), 1),
  (19003, '19000003', 201, 'Processing', NOW(), NOW(), 1), (19004, '19000004', 19002, 'Processing', NOW(), NOW(), 1)
ON DUPLICATE KEY UPDATE Status = VALUES(Status);
INSERT INTO NeweggOrder (NeweggOrderId, OrderDate, OrderStatus, OrderStatusDescription, OrderItemAmount, ShippingAmount, DiscountAmount, RefundAmount, OrderTotalAmount,
  OrderQty, SalesChannel, FulfillmentOption, SalesChannelId, InternalOrderId, CreateDate, ModifyDate) SELECT MarketplaceOrderId, NOW(), 0, 'Unshipped', 24.99, 0, 0, 0, 24.99,
  1, 0, 0, SalesChannelId, OrderId, NOW(), NOW() FROM `Order` WHERE OrderId BETWEEN 19002 AND 19004;
INSERT INTO NeweggOrderLine (NeweggOrderId, SellerPartNo, NeweggItemNo, MfgPartNo, OrderedQty) SELECT MarketplaceOrderId, 'N19-1001', '9SIA19001', 'M19-1001', 1
FROM `Order` WHERE OrderId BETWEEN 19002 AND 19004;
INSERT IGNORE INTO VendorOrder (VendorOrderId, OrderId, VendorId, Status) VALUES (19003, 19003, 19, 'Shipped'), (19004, 19004, 19, 'Shipped');
INSERT IGNORE INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES
  (19003, 19003, '1Z1919000003', 'UPSG', NOW()), (19004, 19004, '1Z1919000004', 'UPSG', NOW());
INSERT IGNORE INTO VendorOrderPackageItem (VendorOrderPackageItemId, VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (19003, 19003, 'M19-1001', 1), (19004, 19004, 'M19-1001', 1);
INSERT IGNORE INTO MarketplaceVendorCarrierXref VALUES ('Newegg', 19, 'UPSG', 'UPS Ground', 'UPS');


-- the vendor feeds of part 3 (VendorProcessor). The FTP feeds fetch their file from /vendors/ on the FTP server
-- (start.sh puts the sample files of tests/SyteFen.Tests/VendorFiles there); SunrisePriceAvailability downloads its CSV from
-- the stand-in, and TechDataProductFeed, finding no file in its folder, downloads its zip from the stand-in.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, EntityName, IsFtp, VendorId, LastRunDate, LastFileDate)
SELECT t.TaskId, t.Name, t.Description, 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, t.Vendor, t.IsFtp, v.VendorId, '2026-01-01', '2026-01-01'
FROM (SELECT 13001 TaskId, 'SunrisePriceAvailability' Name, 'SunRise Price Availability' Description, 'SunRise' Vendor, 0 IsFtp UNION ALL
      SELECT 13002, 'SuppliesNetworkPriceAvailabilityFeed', 'Supplies Network Price Availability', 'SuppliesNetwork', 1 UNION ALL
      SELECT 13003, 'SynnexCategoryFeed2', 'Synnex Categories', 'Synnex', 1 UNION ALL
      SELECT 13004, 'SynnexInventoryFeed2', 'Synnex Inventory', 'Synnex', 1 UNION ALL
      SELECT 13005, 'SynnexPriceAvailFeed2', 'Synnex Price Availability', 'Synnex', 1 UNION ALL
      SELECT 13006, 'TechDataAvailabilityFeed', 'TechData Availability', 'TechData', 1 UNION ALL
      SELECT 13007, 'TechDataPriceFeed', 'TechData Prices', 'TechData', 1 UNION ALL
      SELECT 13008, 'TechDataProductFeed', 'TechData Products', 'TechData', 0 UNION ALL
      SELECT 13009, 'TransamericanPriceAvailability', 'Transamerican Price Availability', 'Transamerican', 1 UNION ALL
      SELECT 13010, 'TransamericanProductFeed', 'Transamerican Products', 'Transamerican', 1 UNION ALL
      SELECT 13011, 'TransamericanDimensionsFeed', 'Transamerican Dimensions', 'Transamerican', 1 UNION ALL
      SELECT 13012, 'WynitPriceAvail', 'Wynit Price Availability', 'Wynit', 1) t
JOIN Vendor v ON v.Name = t.Vendor
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor), Active = VALUES(Active),
  EntityName = VALUES(EntityName), IsFtp = VALUES(IsFtp), VendorId = VALUES(VendorId), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);

DELETE FROM DemoParameter;
INSERT INTO DemoParameter
SELECT t.TaskId, p.ParamName, REPLACE(REPLACE(p.ParamValue, '{task}', t.Name), '{file}', f.FileName)
FROM Task t
JOIN (SELECT 13002 TaskId, 'suppliesnetwork.csv' FileName UNION ALL SELECT 13003, 'synnex_category.csv' UNION ALL SELECT 13004, 'availability.txt' UNION ALL
      SELECT 13005, 'synnex_price.txt' UNION ALL SELECT 13006, 'availability.txt' UNION ALL SELECT 13007, 'price.txt' UNION ALL
      SELECT 13009, 'availability.txt' UNION ALL SELECT 13010, 'price_availability.txt' UNION ALL SELECT 13011, 'dimensions.txt' UNION ALL
      SELECT 13012, 'price_availability.txt') f ON f.TaskId = t.TaskId
JOIN (SELECT 'FtpUrl' ParamName, '127.0.0.1:2121' ParamValue UNION ALL SELECT 'FtpUserId', 'ftpuser' UNION ALL
      SELECT 'FtpPassword', 'ftppass' UNION ALL SELECT 'FtpFilePath', '/vendors/' UNION ALL SELECT 'FtpFileName', '{file}' UNION ALL
      SELECT 'LocalFileName', '{file}' UNION ALL SELECT 'LocalFilePath', '/tmp/sytefen-svc/vendorfiles/{task}/') p;
INSERT INTO DemoParameter VALUES (13001, 'HttpFileUrl', 'http://127.0.0.1:8089/sunrise/sunrise.csv'), (13001, 'LocalFileName', 'sunrise.csv'),
  (13001, 'LocalFileImportPath', '/tmp/sytefen-svc/vendorfiles/SunrisePriceAvailability/'),
  (13001, 'LocalFilePath', '/tmp/sytefen-svc/vendorfiles/SunrisePriceAvailability/'),
  (13008, 'HttpFileUrl', 'http://127.0.0.1:8089/techdata/reseller/pfGet.asp?UserID=demo&password=demo'),
  (13008, 'LocalFileImportPath', '/tmp/sytefen-svc/vendorfiles/TechDataProductFeed/'), (13008, 'LocalFileNameZip', 'techdata.zip'),
  (13008, 'LocalFileName', 'TECHDATA.TXT');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM DemoParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
-- products that the Synnex, TechData and Transamerican stock and price files find: they leave VS-0001 out
INSERT INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, QtyAvailable, InventoryDate)
SELECT v.VendorId, p.VendorSku, p.MfgName, p.MfgPartNo, 9, '2026-01-01' FROM Vendor v
JOIN (SELECT 'VS-1001' VendorSku, 'Hasbro' MfgName, 'C1009' MfgPartNo UNION ALL SELECT 'VS-0001', 'Acme', 'A-0001') p
WHERE v.Name IN ('Synnex', 'TechData', 'Transamerican')
ON DUPLICATE KEY UPDATE QtyAvailable = 9, InventoryDate = '2026-01-01';


-- the processor 'SyteFen' mails the queued mails that are due (16001; 16002 is due tomorrow), moves
-- workflow request 16001 (product parent 16001) from its initial state to its review, doing IT's activity, scores the
-- Amazon business order 16001 as a Warm lead (score 5) and exports it for a sales rep to /tmp/sytefen-svc/salesforce/outbound/,
-- puts the notebook case of product parent 16002 (Etilize product 16002) in its category, and takes the Zendesk tickets of
-- the stand-in (tests/SyteFen.Tests/StandInFiles/*/zendesk, with 8089 for 8091): ticket 16031 about order 16031 gets its
-- order id, purchaser and agent sent back, TD's shipment notice of PO-16032 becomes a package, and the customer's
-- Saturday ticket 16032 an out of office comment; the product processor gives Ingram Micro's unassigned products their
-- parents: 16011 that of its key data (16011), 16012 a new one (outside 08:15-11:00, when it pauses).
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate) VALUES
  (16001, 'CALVINOEmailProcessor', 'CALVINO Email Processor', 'SyteFen', 'Local', 'Interval', 15, 1, 1, '2026-01-01'),
  (16002, 'WorkflowTasks', 'Workflow Tasks', 'SyteFen', 'Local', 'Interval', 15, 1, 1, '2026-01-01'),
  (16003, 'CalvinoLeadScore', 'Calvino Lead Score', 'SyteFen', 'Local', 'Interval', 15, 1, 1, '2026-01-01'),
  (16004, 'SalesforceLeadExports', 'Salesforce Lead Exports', 'SyteFen', 'Local', 'Interval', 15, 1, 1, '2026-01-01'),
  (16005, 'ProductCategoryMapping', 'Product Category Mapping', 'SyteFen', 'Local', 'Interval', 60, 1, 1, '2026-01-01'),
  (16006, 'ProcessZendeskTickets', 'Process Zendesk Tickets', 'SyteFen', 'Local', 'Interval', 30, 1, 1, '2026-01-01'),
  (16007, 'CalvinoProductProcessor', 'Calvino Product Processor', 'SyteFen', 'Local', 'Interval', 30, 1, 1, '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate);
REPLACE INTO Email (EmailId, EmailType, EmailFrom, EmailTo, Subject, Body, Status, DeliveryDate, CreateDate, CreateUser) VALUES
  (16001, 'Report', 'reports@company.example', 'sales.team@company.example', 'Daily sales report', '<p>Orders: 12</p>', 'SCHEDULED', '2026-12-01', '2026-12-01', 3),
  (16002, 'Report', 'reports@company.example', 'sales.team@company.example', 'Weekly sales report', '<p>Orders: 80</p>', 'SCHEDULED', '2099-01-01', '2026-12-01', 3);
REPLACE INTO WorkflowState (StateId, Name, StateTypeId, NextStateId) VALUES
  (16001, 'New Product Submitted', 1, 16002), (16002, 'New Product Review', 2, 16003), (16003, 'New Product Approved', 3, NULL);
REPLACE INTO WorkflowStateActivity (StateId, ActivityTypeId) VALUES (16002, 1), (16002, 2);
DELETE FROM RequestActivity WHERE RequestId = 16001;
DELETE FROM RequestAction WHERE RequestId = 16001;
DELETE FROM ProductParentMarketplaceOverride WHERE ProductParentId = 16001;
REPLACE INTO Request (RequestId, CurrentStateId, CreateDate, CreateUser) VALUES (16001, 16001, '2026-12-18', 3);
REPLACE INTO RequestDataItem (RequestDataItemId, RequestId, DataItemTypeName, Value) VALUES (16001, 16001, 'ProductParentId', '16001');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT 16004, ParameterId, '/tmp/sytefen-svc/salesforce/outbound/' FROM Parameter WHERE ParamName = 'ExportFilePath'
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
INSERT INTO `User` (UserId, UserName, SalesRep) VALUES (16001, 'rep.one@company.example', 1), (16002, 'rep.two@company.example', 1)
ON DUPLICATE KEY UPDATE SalesRep = 1;
INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (16001, 'Amazon Leads', 1);
REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, EtilizeCategoryId, MfgPartNo, ModifyDate) VALUES (16001, 16001, 16001, 16001, 'LEAD-MPN-1', NOW());
REPLACE INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES (16001, 16001, 16001, 'CALVINO16001', 42.50, 5);
REPLACE INTO EtilizeCategoryLeadScore (EtilizeCategoryId, LeadScore) VALUES (16001, 2);
DELETE FROM OrderLead WHERE OrderId = 16001;
DELETE FROM OrderLine WHERE OrderId = 16001;
DELETE FROM OrderAddress WHERE OrderId = 16001;
REPLACE INTO `Order` (OrderId, MarketplaceOrderId, SalesChannelId, IsBusinessOrder, OrderContactName, OrderContactPhone, OrderDate, CreateDate, CreateUser)
VALUES (16001, '114-1600000-0016001', 16001, 1, 'Ann Buyer', '512-555-0100', '2026-12-10', '2026-12-10', 1);
INSERT INTO OrderAddress (OrderId, ShipTo, Address1, City, State, PostalCode, AddressType) VALUES (16001, 1, '1 Main St', 'Austin', 'TX', '78701', 'Commercial');
REPLACE INTO VendorPurchaseOrder (VendorPurchaseOrderId, OrderId, VendorId, PurchaseOrderNo, OrderStatusId, CreateDate) VALUES (16001, 16001, 4, 'PO-16001', 3, '2026-12-10');
INSERT INTO OrderLine (OrderId, ProductParentId, Quantity, UnitPrice, VendorPurchaseOrderId) VALUES (16001, 16001, 20, 40.00, 16001);
INSERT IGNORE INTO VendorOrder (VendorOrderId, OrderId, VendorId, VendorPurchaseOrderId, VendorOrderNo, Status) VALUES (16001, 16001, 4, 16001, 'DH-16001', 'Shipped');
INSERT IGNORE INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierDescription, ShipDate) VALUES (16001, 16001, '1Z1600000000000001', 'UPS Ground', '2026-12-11');
INSERT IGNORE INTO AmazonOrderNew (AmazonOrderNewId, AmazonOrderId, PurchaseDate, LastUpdateDate, OrderStatus, ModifyDate, ModifyUser) VALUES (16001, '114-1600000-0016001', '2026-12-10', '2026-12-11', 'Shipped', '2026-12-11', 1);
INSERT IGNORE INTO AmazonOrderLineNew (AmazonOrderLineId, AmazonOrderNewId, OrderItemId, SellerSku, Title, QuantityOrdered, QuantityShipped) VALUES (16001, 16001, '1', 'CALVINO16001', 'Wireless Mouse', 20, 20);
REPLACE INTO Category (CategoryId, Name, ParentCategoryId) VALUES
  (16001, 'Computers & Tablets', NULL), (16002, 'Laptops & Notebooks', 16001), (16003, 'Bags, Cases & Covers', 16002);
REPLACE INTO ProductListing (ProductListingId, ProductParentId, EtilizeProductId, EtilizeCategoryId, MfgPartNo, ModifyDate) VALUES (16002, 16002, 16002, 4830, 'CASE-15', NOW());
DELETE FROM ProductParentCategoryXref WHERE ProductParentId = 16002;
DELETE FROM EtilizeProductAttribute WHERE productid = 16002;
INSERT INTO EtilizeProductAttribute (productid, categoryid, headerid, headername, headerdisplayorder, attributename, attributedisplayorder, displayvalue) VALUES
  (16002, 4830, 1, 'General Information', 1, 'Product Type', 1, 'Carrying Case'), (16002, 4830, 1, 'General Information', 1, 'Application/Usage', 2, 'Notebook');
UPDATE Task SET LastFileDate = '2026-01-01' WHERE TaskId = 16006;
INSERT IGNORE INTO Parameter (ParamName) VALUES ('ZendeskAuthorizationKey');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT 16006, ParameterId, 'YWdlbnRAY29tcGFueS5leGFtcGxlL3Rva2VuOnNlY3JldA==' FROM Parameter WHERE ParamName = 'ZendeskAuthorizationKey'
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
REPLACE INTO TicketField (ZendeskTicketFieldId, Title) VALUES (16001, 'vault internal order id'), (16002, 'vault internal assigned user'), (16003, 'assignee');
REPLACE INTO TicketAgent (ZendeskUserId, UserId, Name) VALUES (16001001, 16001, 'Rep One');
DELETE u FROM TicketFieldUpdate u JOIN Ticket t ON t.TicketId = u.TicketId WHERE t.ZendeskTicketId BETWEEN 16031 AND 16033;
DELETE u FROM TicketCommentUpdate u JOIN Ticket t ON t.TicketId = u.TicketId WHERE t.ZendeskTicketId BETWEEN 16031 AND 16033;
DELETE FROM Ticket WHERE ZendeskTicketId BETWEEN 16031 AND 16033;
INSERT INTO `Order` (OrderId, MarketplaceOrderId, AssignedUserId, OrderDate, CreateDate, CreateUser) VALUES
  (16031, '114-1600000-0016031', 16001, '2026-12-09', '2026-12-09', 1), (16032, 'DEMO-16032', NULL, '2026-12-09', '2026-12-09', 1)
ON DUPLICATE KEY UPDATE AssignedUserId = VALUES(AssignedUserId);
REPLACE INTO VendorPurchaseOrder (VendorPurchaseOrderId, OrderId, VendorId, PurchaseOrderNo, OrderStatusId, CreateDate) VALUES (16032, 16032, 4, 'PO-16032', 2, '2026-12-09');
INSERT IGNORE INTO VendorOrder (VendorOrderId, OrderId, VendorId, VendorPurchaseOrderId, VendorOrderNo, Status) VALUES (16032, 16032, 4, 16032, 'TD-16032', 'Submitted');
DELETE i FROM VendorOrderPackageItem i JOIN VendorOrderPackage p ON p.VendorOrderPackageId = i.VendorOrderPackageId WHERE p.VendorOrderId = 16032;
DELETE FROM VendorOrderPackage WHERE VendorOrderId = 16032;
REPLACE INTO VendorOrderLine (VendorOrderLineId, VendorOrderId, MfgPartNo, QtyOrdered) VALUES (16032, 16032, 'M185', 2);
REPLACE INTO ProductParent (ProductParentId, MfgPartNo, MfgPartNoStripped, ProductUnitOfMeasureId, ProductIdentifierTypeId, ProductIdentifierValue, LocaleId,
  ProductStatusId, CreateVendorId, CreateDate, CreateUser) VALUES (16011, 'M-185-W16', 'M185W16', 2, 1, '097855016001', 1, 1, 4, '2026-12-01', 3);
DELETE FROM ProductParent WHERE MfgPartNo = 'NEW-PART-16012';
DELETE FROM ProductNote WHERE ProductId IN (16011, 16012);
REPLACE INTO Product (ProductId, MfgName, MfgPartNo, ProductParentId, VendorId, ProductIdentifierTypeId, ProductIdentifierValue, ProductUnitOfMeasureId, LocaleId, Valid, CreateDate, CreateUser)
VALUES (16011, 'Logitech', 'M185-W16', 1, 7, 1, '097855016001', 2, 1, 1, '2026-12-18', 1), (16012, 'Logitech', 'NEW-PART-16012', 1, 7, NULL, NULL, 2, 1, 1, '2026-12-18', 1);
REPLACE INTO ProductDescription (ProductId, UnitOfMeasure) VALUES (16011, 'BX'), (16012, 'EA');


-- CnetLeadUpdates (processor MarketplaceProcessor): lead 17001 becomes a CNET customer through ChannelOnline
-- (the stand-in's /channelonline).
-- CnetGetDataUpdates: ChannelOnline's salesperson, quote, sales order, its purchase order and customer since the last
-- run, and QuickBooks' new credit limit of customer C-17001, sent back to ChannelOnline. The sales channel CALVINO B2B.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate) VALUES
  (17003, 'CnetLeadUpdates', 'CNET Lead Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01'),
  (17006, 'CnetGetDataUpdates', 'CNET Get Data Updates', 'MarketplaceProcessor', 'Local', 'Interval', 15, 1, 1, '2026-12-01 09:00')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor), Active = VALUES(Active), LastRunDate = VALUES(LastRunDate);
DELETE FROM CnetAccount WHERE MarketplaceOrderLeadsId = 17001;
INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (17002, 'CALVINO B2B');
DELETE FROM CnetPurchaseOrder WHERE CnetPurchaseOrderId = 17001;
DELETE FROM CnetDocument WHERE CnetDocumentId IN (17001, 17002);
REPLACE INTO QuickBooksCustomer (QuickBooksCustomerId, MarketplaceBuyerNo, CreditLimit, TotalBalance, ModifyDate) VALUES (17001, 'C-17001', 5000.00, 1250.00, NOW());
REPLACE INTO MarketplaceOrderLeads (MarketplaceOrderLeadsId, CompanyName, FirstName, LastName, Email, Phone, AccountId, AddressId, ContactId, CnetCustomerNo) VALUES
  (17001, 'Reyes Dental', 'Dana', 'Reyes', 'dana@reyesdental.example', '512-555-0117', 17001, 17001, 17001, NULL);

-- MarketplaceScheduledExports (processor MarketplaceProcessor): Sam (user 17001) scheduled a run of AmazonExportQtyUpdates
-- (task 11) with zero quantities; the blank AppEagle.csv is made again in /tmp/sytefen-svc/amazon/repricing/ when older than 75 minutes.
INSERT INTO `User` (UserId, UserName, FirstName, EmailAddress) VALUES (17001, 'sam@company.example', 'Sam', 'sam@company.example')
ON DUPLICATE KEY UPDATE EmailAddress = VALUES(EmailAddress);
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate) VALUES
  (17004, 'MarketplaceScheduledExports', 'Marketplace Scheduled Exports', 'MarketplaceProcessor', 'Local', 'Interval', 5, 1, 1, '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor), Active = VALUES(Active), LastRunDate = VALUES(LastRunDate);
INSERT IGNORE INTO Parameter (ParamName) VALUES ('AppEagleFilePath');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue) SELECT 17004, ParameterId, '/tmp/sytefen-svc/amazon/repricing/' FROM Parameter
WHERE ParamName = 'AppEagleFilePath' ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
REPLACE INTO ScheduledExport (ScheduledExportId, ExportTaskId, ProcessorName, ZeroQty, Status, CreateDate, CreateUser) VALUES
  (17001, 11, 'MARKETPLACEPROCESSOR', 1, 'SCHEDULED', NOW(), 17001);

-- FinaleProductFeed (processor VendorProcessor): the warehouse's product feed from Finale (the stand-in's /finale), two
-- refurbished products new to the catalog, listed on Amazon RenroTix (sales channel 2).
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, IsFtp, EntityName, LastRunDate, LastFileDate) VALUES
  (17005, 'FinaleProductFeed', 'Finale Product Feed', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 0, 'Finale', '2026-01-01', '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor), Active = VALUES(Active),
  IsFtp = VALUES(IsFtp), EntityName = VALUES(EntityName), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);
INSERT IGNORE INTO Parameter (ParamName) VALUES ('LocalFilePath'), ('LocalFileName');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT 17005, ParameterId, IF(ParamName = 'LocalFilePath', '/tmp/sytefen-svc/finale/', 'finale_products.csv') FROM Parameter
WHERE ParamName IN ('LocalFilePath', 'LocalFileName') ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
DELETE x FROM MarketplaceProductListingXref x JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId
  JOIN ProductListing l ON l.ProductListingId = c.ProductListingId JOIN Product p ON p.ProductParentId = l.ProductParentId WHERE p.MfgPartNo IN ('910-002225-R', 'A8346-R');
DELETE c FROM ProductListingSalesChannel c JOIN ProductListing l ON l.ProductListingId = c.ProductListingId JOIN Product p ON p.ProductParentId = l.ProductParentId
  WHERE p.MfgPartNo IN ('910-002225-R', 'A8346-R');
DELETE l FROM ProductListing l JOIN Product p ON p.ProductParentId = l.ProductParentId WHERE p.MfgPartNo IN ('910-002225-R', 'A8346-R');
DELETE FROM VendorProduct WHERE VendorSku IN ('WH-17001', 'WH-17002');
DELETE FROM Product WHERE MfgPartNo IN ('910-002225-R', 'A8346-R');

-- BlitzDataUpdates (processor SyteFen): CNET sales order SO-17003 of QuickBooks customer 17001 (rep Morgan Lee), its two
-- lines, its purchase order CPO-17003 with a line, the vendor's bill and the carrier's charge of that purchase order go
-- to Blitz (the stand-in's /blitz); finance notifications go to FinanceNotificationEmail.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate) VALUES
  (17007, 'BlitzDataUpdates', 'Blitz Data Updates', 'SyteFen', 'Local', 'Interval', 60, 1, 1, '2026-12-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor), Active = VALUES(Active), LastRunDate = VALUES(LastRunDate);
INSERT IGNORE INTO Parameter (ParamName) VALUES ('FinanceNotificationEmail');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue) SELECT 17007, ParameterId, 'finance@company.example' FROM Parameter
WHERE ParamName = 'FinanceNotificationEmail' ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
DELETE FROM BlitzIntegration;
REPLACE INTO QuickBooksSalesRep (QuickBooksSalesRepId, FirstName, LastName, EmailAddress, Initials, Class, UserActive, ModifyDate) VALUES
  (17001, 'Morgan', 'Lee', 'morgan.lee@company.example', 'ML', 'TraditionalSales:ML', 1, NOW());
REPLACE INTO QuickBooksCustomer (QuickBooksCustomerId, MarketplaceBuyerNo, CustomerName, QuickBooksSalesRepId, CreditLimit, TotalBalance, ModifyDate) VALUES
  (17003, 'C-17003', 'Austin Dental Group', 17001, 10000.00, 0, NOW());
REPLACE INTO CnetDocument (CnetDocumentId, DocumentNumber, DocumentType, CustomerNo, Total, Status, Invoiced, Deleted, DocumentModifyDate, ModifyDate, ModifyUser) VALUES
  (17003, 'SO-17003', 'SALESORDER', 'C-17003', 980.50, 'Open', 0, 0, NOW(), NOW(), 3);
DELETE FROM CnetDocumentProduct WHERE CnetDocumentId = 17003;
INSERT INTO CnetDocumentProduct (CnetDocumentId, LineNumber, MfgPartNo, Description, UnitPrice, Quantity, ModifyDate) VALUES
  (17003, 1, 'M185', 'Logitech M185 Wireless Mouse', 14.50, 10, NOW()), (17003, 2, 'A8346', 'Anker USB-C Hub', 41.75, 20, NOW());
REPLACE INTO CnetPurchaseOrder (CnetPurchaseOrderId, CnetDocumentId, PurchaseOrderNo, SupplierName, PurchaseOrderDate, Subtotal, Shipping, Tax, Status, ModifyDate) VALUES
  (17003, 17003, 'CPO-17003', 'DAndH', NOW(), 700.00, 15.00, 0, 'Open', NOW());
DELETE FROM CnetPurchaseOrderProduct WHERE CnetPurchaseOrderId = 17003;
INSERT INTO CnetPurchaseOrderProduct (CnetPurchaseOrderId, LineNumber, MfgPartNo, Sku, Description, UnitCost, Quantity, ModifyDate) VALUES
  (17003, 1, 'A8346', 'DH-A8346', 'Anker USB-C Hub', 35.00, 20, NOW());
REPLACE INTO VendorInvoiceStatement (VendorInvoiceStatementId, VendorId, InvoiceNo, InvoiceType, InvoiceDate, DueDate, AmountDue, ReferencePoNo, Status, CreateDate, CreateUser, ModifyDate, ModifyUser) VALUES
  (17001, 4, 'DH-INV-17003', 'INVOICE', NOW(), NOW() + INTERVAL 30 DAY, 715.00, 'CPO-17003', 'Open', NOW(), 3, NOW(), 3);
REPLACE INTO CarrierInvoiceReconciliation (CarrierInvoiceReconciliationId, Carrier, InvoiceNo, TrackingNo, ShippingCost, FileUploadId, SourceType, CnetPurchaseOrderId, CnetDocumentId, CreateDate, CreateUser, ModifyDate, ModifyUser) VALUES
  (17001, 'UPS', 'UPS-17003', '1Z999AA10000017003', 18.40, 0, 'CNET', 17003, 17003, NOW(), 3, NOW(), 3);

-- TestFreaksRatingFeed and TestFreaksReviewExport (processor VendorProcessor): the ratings file
-- testfreaks_ratings.csv on the FTP server's /testfreaks/ (start.sh puts it there), the web store (sales channel 17001,
-- the stand-in's /3dcart) knowing catalog ids 17001 and 17002 as listings 17001 and 17002; order 17001 of the store,
-- delivered yesterday, whose review request goes to /testfreaks/ on the FTP server.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, IsFtp, LastRunDate, LastFileDate) VALUES
  (17001, 'TestFreaksRatingFeed', 'TestFreaks Rating Feed', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', NULL),
  (17002, 'TestFreaksReviewExport', 'TestFreaks Review Export', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', NULL)
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes), Active = VALUES(Active),
  LogTaskRun = VALUES(LogTaskRun), IsFtp = VALUES(IsFtp), LastRunDate = VALUES(LastRunDate), LastFileDate = NULL;
CREATE TEMPORARY TABLE DemoParameter17 (TaskId INT, ParamName VARCHAR(100), ParamValue VARCHAR(1000));
INSERT INTO DemoParameter17 VALUES (17001, 'FtpUrl', '127.0.0.1:2121'), (17001, 'FtpUserId', 'ftpuser'), (17001, 'FtpPassword', 'ftppass'),
  (17001, 'FtpFilePath', '/testfreaks/'), (17001, 'FtpFileName', 'testfreaks_ratings.csv'), (17001, 'LocalFileName', 'testfreaks_ratings.csv'),
  (17001, 'LocalFilePath', '/tmp/sytefen-svc/testfreaks/ratings/'), (17001, 'SalesChannelId', '17001'),
  (17002, 'FtpUrl', '127.0.0.1:2121'), (17002, 'FtpUserId', 'ftpuser'), (17002, 'FtpPassword', 'ftppass'), (17002, 'FtpFilePath', '/testfreaks/'),
  (17002, 'ExportFilePath', '/tmp/sytefen-svc/testfreaks/reviews/'), (17002, 'ExportFileName', 'TestFreaksReviewRequests'),
  (17002, 'ExportNotification', 'reviews@company.example');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM DemoParameter17;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter17 d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (17001, 'BuyCALVINO Web Store');
REPLACE INTO ProductListing (ProductListingId, ProductParentId, ModifyDate) VALUES (17001, 17001, '2026-12-01'), (17002, 17002, '2026-12-01');
DELETE FROM ProductListingSalesChannel WHERE ProductListingId IN (17001, 17002);
INSERT INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES
  (17001, 17001, 'CALVINO17001', 14.99, 3), (17002, 17001, 'CALVINO17002', 39.99, 2);
DELETE FROM ProductTestFreaksRating WHERE CatalogId IN (17001, 17002);
REPLACE INTO Cart3DOrder (Cart3DOrderId, CustomerId, InvoiceNo, OrderDate, CustomerName, CustomerEmail, EstimatedDeliveryDate, ReviewRequestSubmitDate) VALUES
  (17001, 17001, 117001, NOW() - INTERVAL 5 DAY, 'Dana Reyes, Jr.', 'dana@customer.example', NOW() - INTERVAL 1 DAY, NULL);
DELETE FROM Cart3DOrderItem WHERE Cart3DOrderId = 17001;
INSERT INTO Cart3DOrderItem (Cart3DOrderId, CatalogId, ItemName) VALUES (17001, 17001, 'Logitech M185 Wireless Mouse'), (17001, 17002, 'USB-C Hub 7-in-1');


-- vendor order submission. VendorProcessor's order jobs, one purchase order (orders 14001-14007) awaiting
-- submission for each vendor, its request uploaded to /orders/ on the FTP server (Essendant's by SFTP to sftpuser's home),
-- and an ACD purchase order (14008) unconfirmed for five hours, which goes to Vendor Issue with a note.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, EntityName, IsFtp, VendorId, LastRunDate)
SELECT t.TaskId, t.Name, t.Name, 'VendorProcessor', 'Local', 'Interval', 15, 1, 1, v.Name, 1, v.VendorId, '2026-01-01'
FROM (SELECT 14001 TaskId, 'AcdDistributionOrderSubmit' Name, 'AcdDistribution' Vendor UNION ALL SELECT 14002, 'BlueStarProductOrderSubmit', 'BlueStar' UNION ALL
  SELECT 14003, 'EssendantOrderSubmit', 'Essendant' UNION ALL SELECT 14004, 'NotionsMarketingOrderSubmit', 'NotionsMarketing' UNION ALL
  SELECT 14005, 'SpRichardsOrderSubmit', 'SpRichards' UNION ALL SELECT 14006, 'SportsmansSupplyIncOrderSubmit', 'SportsmansSupplyInc' UNION ALL
  SELECT 14007, 'WynitOrderSubmit', 'Wynit') t JOIN Vendor v ON v.Name = t.Vendor
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Processor = VALUES(Processor), Active = 1, IsFtp = 1, VendorId = VALUES(VendorId), LastRunDate = VALUES(LastRunDate);
INSERT IGNORE INTO Parameter (ParamName) VALUES ('ExportFilePath'), ('ExportFileExtension'), ('FtpUrl'), ('FtpUserId'), ('FtpPassword'), ('FtpFilePath'), ('FtpPort');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT t.TaskId, p.ParameterId, CASE WHEN t.TaskId <> 14003 OR v.ParamName = 'ExportFilePath' THEN v.ParamValue
  WHEN v.ParamName = 'FtpUrl' THEN '127.0.0.1' WHEN v.ParamName = 'FtpUserId' THEN 'sftpuser' WHEN v.ParamName = 'FtpPassword' THEN 'sftppass'
  WHEN v.ParamName = 'FtpPort' THEN '22' ELSE '/home/sftpuser/' END
FROM Task t JOIN (SELECT 'ExportFilePath' ParamName, '/tmp/sytefen-svc/vendororders/' ParamValue UNION ALL SELECT 'FtpUrl', '127.0.0.1:2121' UNION ALL
  SELECT 'FtpUserId', 'ftpuser' UNION ALL SELECT 'FtpPassword', 'ftppass' UNION ALL SELECT 'FtpFilePath', '/orders/' UNION ALL SELECT 'FtpPort', '') v
JOIN Parameter p ON p.ParamName = v.ParamName WHERE t.TaskId BETWEEN 14001 AND 14007
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue) SELECT 14002, ParameterId, '.850' FROM Parameter WHERE ParamName = 'ExportFileExtension'
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
INSERT INTO VendorAccount (VendorAccountId, VendorId, AccountNo, Active, IsXml)
SELECT IF(Name = 'NotionsMarketing', 14001, 14002), VendorId, CONCAT('ACCT-', VendorId), 1, 1 FROM Vendor WHERE Name IN ('NotionsMarketing', 'SportsmansSupplyInc')
ON DUPLICATE KEY UPDATE AccountNo = VALUES(AccountNo);
DELETE FROM OrderNote WHERE OrderId BETWEEN 14001 AND 14008;
DELETE l FROM VendorOrderLine l JOIN VendorOrder o ON o.VendorOrderId = l.VendorOrderId WHERE o.OrderId BETWEEN 14001 AND 14008;
DELETE FROM VendorOrder WHERE OrderId BETWEEN 14001 AND 14008;
DELETE FROM VendorPurchaseOrder WHERE OrderId BETWEEN 14001 AND 14008;
INSERT INTO `Order` (OrderId, MarketplaceOrderId, SalesChannelId, Status, OrderDate, CreateDate, CreateUser)
SELECT 14000 + n, CONCAT('DEMO-', 14000 + n), 1, 'Processing', NOW(), NOW(), 1
FROM (SELECT 1 n UNION ALL SELECT 2 UNION ALL SELECT 3 UNION ALL SELECT 4 UNION ALL SELECT 5 UNION ALL SELECT 6 UNION ALL SELECT 7 UNION ALL SELECT 8) n
ON DUPLICATE KEY UPDATE Status = 'Processing';
INSERT INTO VendorPurchaseOrder (VendorPurchaseOrderId, OrderId, VendorId, PurchaseOrderNo, OrderStatusId, VendorAccountId, RequestXml, RequestXmlDate, CreateDate)
SELECT r.Id, r.Id, v.VendorId, CONCAT('PO-', r.Id), IF(r.Id = 14008, 5, 1), a.VendorAccountId, r.Request,
  IF(r.Id = 14008, NOW() - INTERVAL 5 HOUR, NOW()), NOW()
FROM (SELECT 14001 Id, 'AcdDistribution' Vendor, 'PO-14001|VS-1001|2' Request UNION ALL
  SELECT 14002, 'BlueStar', 'ISA*00*CALVINO~ST*850*0001~BEG*00*SA*PO-14002~PO1*1*2*EA*18.50**VP*BS-1001~SE*4*0001~' UNION ALL
  SELECT 14003, 'Essendant', '<?xml version="1.0"?><ProcessPurchaseOrder><PurchaseOrderNumber>PO-14003</PurchaseOrderNumber><Line><Item>ES-1001</Item><Quantity>2</Quantity></Line></ProcessPurchaseOrder>' UNION ALL
  SELECT 14004, 'NotionsMarketing', 'PO-14004\tNM-1001\t2' UNION ALL
  SELECT 14005, 'SpRichards', 'H|PO-14005\nD|SP-1001|2' UNION ALL
  SELECT 14006, 'SportsmansSupplyInc', 'PurchaseOrderNumber,VendorSku,Quantity\nPO-14006,SSI-1001,2' UNION ALL
  SELECT 14007, 'Wynit', '<?xml version="1.0"?><PurchaseOrder><PONumber>PO-14007</PONumber><Item><Sku>WY-1001</Sku><Qty>2</Qty></Item></PurchaseOrder>' UNION ALL
  SELECT 14008, 'AcdDistribution', 'PO-14008|VS-1002|1') r
JOIN Vendor v ON v.Name = r.Vendor LEFT JOIN VendorAccount a ON a.VendorId = v.VendorId AND a.VendorAccountId IN (14001, 14002);
INSERT INTO VendorOrder (VendorOrderId, OrderId, VendorId, VendorPurchaseOrderId, Status, ModifyDate)
SELECT VendorPurchaseOrderId, OrderId, VendorId, VendorPurchaseOrderId, NULL, NOW() FROM VendorPurchaseOrder WHERE OrderId BETWEEN 14001 AND 14008;
INSERT INTO VendorOrderLine (VendorOrderId, VendorOrderLineNo, VendorSku, MfgPartNo, QtyOrdered, UnitPrice, InternalStatusId)
SELECT VendorOrderId, '1', CONCAT('SKU-', VendorOrderId), CONCAT('MPN-', VendorOrderId), 2, 18.50, IF(VendorOrderId = 14008, 5, 1)
FROM VendorOrder WHERE OrderId BETWEEN 14001 AND 14008;

-- vendor order updates. VendorProcessor's jobs reading the vendors' answers to purchase orders 14011-14017
-- (awaiting confirmation): the files of tests/SyteFen.Tests/VendorOrderFiles, which start.sh puts in /orderupdates/ on
-- the FTP server, in sftpuser's essendant/ (Essendant) and in $SVC/bluestar/asn/ and sor/ (BlueStar's, dropped there).
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, EntityName, IsFtp, VendorId, LastRunDate)
SELECT t.TaskId, t.Name, t.Name, 'VendorProcessor', 'Local', 'Interval', 15, 1, 1, v.Name, t.IsFtp, v.VendorId, '2026-01-01'
FROM (SELECT 14011 TaskId, 'AcdDistributionOrderUpdates' Name, 'AcdDistribution' Vendor, 1 IsFtp, 'ACD_' Partial UNION ALL
  SELECT 14012, 'BlueStarOrderUpdates', 'BlueStar', 0, '.ASN' UNION ALL SELECT 14013, 'EssendantOrderUpdates', 'Essendant', 1, '_14013' UNION ALL
  SELECT 14014, 'SpRichardsOrderUpdates', 'SpRichards', 1, 'Export_' UNION ALL SELECT 14015, 'WynitOrderUpdates', 'Wynit', 1, '_85' UNION ALL
  SELECT 14016, 'NotionsMarketingOrderStatus', 'NotionsMarketing', 1, 'NMSTATUS' UNION ALL
  SELECT 14017, 'SportsmansSupplyIncOrderStatus', 'SportsmansSupplyInc', 1, 'SSISTATUS' UNION ALL
  SELECT 14018, 'NotionsMarketingInvoiceFeed', 'NotionsMarketing', 1, 'NMINVOICE' UNION ALL
  SELECT 14019, 'SportsmansSupplyIncInvoiceFeed', 'SportsmansSupplyInc', 1, 'SSIINVOICE') t JOIN Vendor v ON v.Name = t.Vendor
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Processor = VALUES(Processor), Active = 1, IsFtp = VALUES(IsFtp), VendorId = VALUES(VendorId),
  LastRunDate = VALUES(LastRunDate), LastFileDate = NULL;
INSERT IGNORE INTO Parameter (ParamName) VALUES ('FtpPartialFileName'), ('FtpFileName'), ('LocalFilePath'), ('LocalFileImportPath'), ('LocalFileName'),
  ('LocalFileNameSOR'), ('FtpPartialFileNameSOR'), ('OrderFee');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT t.TaskId, p.ParameterId, CASE v.ParamName
  WHEN 'FtpPartialFileName' THEN ELT(t.TaskId - 14010, 'ACD_', '.ASN', '_14013', 'Export_', '_85', 'NMSTATUS', 'SSISTATUS', 'NMINVOICE', 'SSIINVOICE')
  WHEN 'FtpUrl' THEN IF(t.TaskId = 14013, '127.0.0.1', v.ParamValue) WHEN 'FtpUserId' THEN IF(t.TaskId = 14013, 'sftpuser', v.ParamValue)
  WHEN 'FtpPassword' THEN IF(t.TaskId = 14013, 'sftppass', v.ParamValue) WHEN 'FtpFilePath' THEN IF(t.TaskId = 14013, '/home/sftpuser/essendant/', v.ParamValue)
  WHEN 'LocalFileName' THEN IF(t.TaskId = 14012, '/tmp/sytefen-svc/bluestar/asn/', 'none') ELSE REPLACE(v.ParamValue, '{task}', t.Name) END
FROM Task t JOIN (SELECT 'FtpUrl' ParamName, '127.0.0.1:2121' ParamValue UNION ALL SELECT 'FtpUserId', 'ftpuser' UNION ALL
  SELECT 'FtpPassword', 'ftppass' UNION ALL SELECT 'FtpFilePath', '/orderupdates/' UNION ALL SELECT 'FtpPort', '22' UNION ALL
  SELECT 'FtpPartialFileName', '' UNION ALL SELECT 'FtpFileName', 'none' UNION ALL SELECT 'LocalFileName', '' UNION ALL
  SELECT 'LocalFilePath', '/tmp/sytefen-svc/vendorupdates/{task}/' UNION ALL SELECT 'LocalFileImportPath', '/tmp/sytefen-svc/vendorupdates/{task}/') v
JOIN Parameter p ON p.ParamName = v.ParamName WHERE t.TaskId BETWEEN 14011 AND 14019
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT t.TaskId, p.ParameterId, t.Value FROM (SELECT 14012 TaskId, 'LocalFileNameSOR' ParamName, '/tmp/sytefen-svc/bluestar/sor/' Value UNION ALL
  SELECT 14012, 'FtpPartialFileNameSOR', '.SOR' UNION ALL SELECT 14016, 'OrderFee', '2.00' UNION ALL SELECT 14018, 'OrderFee', '2.00') t
JOIN Parameter p ON p.ParamName = t.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
DELETE FROM VendorOrderPackageItem WHERE VendorOrderPackageId IN (SELECT VendorOrderPackageId FROM VendorOrderPackage WHERE VendorOrderId BETWEEN 14011 AND 14017);
DELETE FROM VendorOrderPackage WHERE VendorOrderId BETWEEN 14011 AND 14017;
DELETE FROM VendorOrderLine WHERE VendorOrderId BETWEEN 14011 AND 14017;
DELETE FROM VendorOrder WHERE OrderId BETWEEN 14011 AND 14017;
DELETE FROM VendorPurchaseOrder WHERE OrderId BETWEEN 14011 AND 14017;
DELETE FROM VendorInvoiceStatement WHERE ReferencePoNo IN ('PO-14013', 'PO-14016', 'PO-14017');
INSERT INTO `Order` (OrderId, MarketplaceOrderId, SalesChannelId, Status, OrderDate, CreateDate, CreateUser, CostEstimatedShippingTotal)
SELECT n, CONCAT('DEMO-', n), 1, 'Processing', NOW(), NOW(), 1, 7.95
FROM (SELECT 14011 n UNION ALL SELECT 14012 UNION ALL SELECT 14013 UNION ALL SELECT 14014 UNION ALL SELECT 14015 UNION ALL SELECT 14016 UNION ALL SELECT 14017) n
ON DUPLICATE KEY UPDATE Status = 'Processing';
INSERT INTO VendorPurchaseOrder (VendorPurchaseOrderId, OrderId, VendorId, PurchaseOrderNo, OrderStatusId, RequestXml, RequestXmlDate, CreateDate)
SELECT r.Id, r.Id, v.VendorId, CONCAT('PO-', r.Id), 5, 'sent', NOW(), NOW()
FROM (SELECT 14011 Id, 'AcdDistribution' Vendor UNION ALL SELECT 14012, 'BlueStar' UNION ALL SELECT 14013, 'Essendant' UNION ALL
  SELECT 14014, 'SpRichards' UNION ALL SELECT 14015, 'Wynit' UNION ALL SELECT 14016, 'NotionsMarketing' UNION ALL SELECT 14017, 'SportsmansSupplyInc') r
JOIN Vendor v ON v.Name = r.Vendor;
INSERT INTO VendorOrder (VendorOrderId, OrderId, VendorId, VendorPurchaseOrderId, Status, ModifyDate)
SELECT VendorPurchaseOrderId, OrderId, VendorId, VendorPurchaseOrderId, 'Submitted', NOW() FROM VendorPurchaseOrder WHERE OrderId BETWEEN 14011 AND 14017;
INSERT INTO VendorOrderLine (VendorOrderId, VendorOrderLineNo, VendorSku, MfgPartNo, QtyOrdered, UnitPrice, InternalStatusId)
SELECT VendorOrderId, '1', CONCAT('SKU-', VendorOrderId), CONCAT('MPN-', VendorOrderId), 2, 18.50, 5 FROM VendorOrder WHERE OrderId BETWEEN 14011 AND 14017;

-- NewWavePriceAvailability (NewWave.cs) fetches /vendors/newwave.csv, the vendor's CSV, which it rewrites to a bulk file.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, EntityName, IsFtp, VendorId, LastRunDate, LastFileDate)
SELECT 12009, 'NewWavePriceAvailability', 'New Wave Price Availability', 'VendorProcessor', 'Local', 'Interval', 60, 1, 1, 'NewWave', 1, VendorId, '2026-01-01', '2026-01-01'
FROM Vendor WHERE Name = 'NewWave'
ON DUPLICATE KEY UPDATE Processor = VALUES(Processor), Active = VALUES(Active), IsFtp = VALUES(IsFtp), VendorId = VALUES(VendorId),
  LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);
DELETE FROM DemoParameter;
INSERT INTO DemoParameter VALUES (12009, 'FtpUrl', '127.0.0.1:2121'), (12009, 'FtpUserId', 'ftpuser'), (12009, 'FtpPassword', 'ftppass'),
  (12009, 'FtpFilePath', '/vendors/'), (12009, 'FtpFileName', 'newwave.csv'), (12009, 'LocalFileName', 'newwave.csv'),
  (12009, 'LocalFilePath', '/tmp/sytefen-svc/vendorfiles/NewWavePriceAvailability/');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);


-- the repricer exports (AppEagle, CMAX, Feedvisor) write their files under /tmp/sytefen-svc/repricer/<task>/;
-- Feedvisor's goes to /feedvisor/ on this machine's FTP server. The repricers' settings of the Amazon listings 7001,
-- 6101 and 6104, and of listing 18001 (a keyboard) on eBay (sales channel 10) and Rakuten.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, IsFtp, LastRunDate) VALUES
  (18001, 'AmazonExportCmax', 'Amazon Export CMAX', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 0, '2026-01-01'),
  (18002, 'AmazonRenroTixAppEagle', 'Amazon RenroTix AppEagle', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 0, '2026-01-01'),
  (18003, 'EbayAppEagleExport', 'eBay AppEagle Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 0, '2026-01-01'),
  (18004, 'RakutenAppEagleExport', 'Rakuten AppEagle Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 0, '2026-01-01'),
  (18005, 'AmazonRenroTixFeedvisorExport', 'Amazon RenroTix Feedvisor Export', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01'),
  (18006, 'GoogleShoppingListingUpdates', 'Google Shopping Listing Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 0, '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes), Active = VALUES(Active),
  LogTaskRun = VALUES(LogTaskRun), IsFtp = VALUES(IsFtp), LastRunDate = VALUES(LastRunDate);
INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (10, 'eBay'), (18001, 'Rakuten');
INSERT IGNORE INTO Product (ProductId, MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES (18001, 'Logitech', 'K120', 'Keyboard K120', '097855070001', '2026-12-01', 1);
REPLACE INTO ProductListing (ProductListingId, ProductId, ListPrice, ModifyDate) VALUES (18001, 18001, 14.99, '2026-12-01');
INSERT IGNORE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES
  (18001, 10, 'CALVINO18001', 14.99, 7), (18001, 18001, 'CALVINO18001', 15.49, 7);
REPLACE INTO ProductListingRepricer (ProductListingSalesChannelId, MinPrice, MaxPrice, ManualPrice, StrategyId, Managed)
SELECT ProductListingSalesChannelId, ListPrice - 1, ListPrice + 5, NULL, 3, 1 FROM ProductListingSalesChannel
WHERE (SalesChannelId = 2 AND ProductListingId IN (7001, 6101, 6104)) OR (ProductListingId = 18001 AND SalesChannelId <> 18002);
-- GoogleShoppingListingUpdates: the keyboard on the web store's Google Shopping feed 1, written to /tmp/sytefen-svc/google/
INSERT IGNORE INTO SalesChannel (SalesChannelId, Name) VALUES (18002, 'BuyCALVINO Google Shopping');
INSERT IGNORE INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SellerSku, ListPrice, Quantity) VALUES (18001, 18002, 'CALVINO18001', 13.99, 7);
REPLACE INTO ProductListingShoppingFeed (ProductListingShoppingFeedId, ShoppingFeedId, ProductListingSalesChannelId, GoogleProductCategory, GoogleProductType, Link, ImageLink)
SELECT 18001, 1, ProductListingSalesChannelId, 'Electronics > Electronics Accessories > Computer Components > Input Devices > Keyboards', 'Keyboards',
  'https://www.buycalvino.example/p/18001', 'https://www.buycalvino.example/img/18001.jpg' FROM ProductListingSalesChannel WHERE ProductListingId = 18001 AND SalesChannelId = 18002;
DELETE FROM DemoParameter;
INSERT INTO DemoParameter SELECT t.TaskId, p.ParamName, REPLACE(p.ParamValue, '{task}', t.Name) FROM Task t
JOIN (SELECT 'ExportFilePath' ParamName, '/tmp/sytefen-svc/repricer/{task}/' ParamValue UNION ALL SELECT 'ExportFileName', '{task}' UNION ALL
      SELECT 'ExportNotification', 'pricing.team@company.example') p WHERE t.TaskId BETWEEN 18001 AND 18005;
INSERT INTO DemoParameter VALUES (18001, 'SalesChannelId', '2'), (18002, 'SalesChannelId', '2'), (18003, 'SalesChannelId', '10'),
  (18004, 'SalesChannelId', '18001'), (18005, 'SalesChannelId', '2'), (18002, 'AppEagleMarketplaceId', '1'),
  (18003, 'AppEagleMarketplaceId', '3'), (18004, 'AppEagleMarketplaceId', '4'), (18005, 'FtpUrl', '127.0.0.1:2121'),
  (18005, 'FtpUserId', 'ftpuser'), (18005, 'FtpPassword', 'ftppass'), (18005, 'FtpFilePath', '/feedvisor/'),
  (18006, 'ShoppingFeedId', '1'), (18006, 'ExportFilePath', '/tmp/sytefen-svc/google/'), (18006, 'ExportFileName', 'GoogleShopping');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM DemoParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);

-- ChannelAdvisorGetOrders and ChannelAdvisorTrackingUpdates call the stand-in's /channeladvisor (the files of
-- StandInFiles/POST/channeladvisor: order 18301, sold on eBay). For the tracking updates: CA order 18302, whose vendor
-- shipped its keyboard in one UPS package, and CA order 18303, shipped in two FedEx packages (its rows go to
-- ChannelAdvisor's order FTP folder, /Orders/ on this machine). PayPalTransactionUpdates: PayPal's settlement report
-- (VendorFiles/STL-20261217.01.009.CSV, in /home/sftpuser/paypal/ on the SFTP server) pays order 18302 and refunds 18303. EbayTransactionUpdates: eBay's Trading API (the stand-in's
-- /ebay/ws/api.dll) gives the payment and a partial refund of order 18303, changed today.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate) VALUES
  (18007, 'ChannelAdvisorGetOrders', 'ChannelAdvisor Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01'),
  (18008, 'ChannelAdvisorTrackingUpdates', 'ChannelAdvisor Tracking Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01'),
  (18009, 'PayPalTransactionUpdates', 'PayPal Transaction Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01'),
  (18012, 'EbayTransactionUpdates', 'eBay Transaction Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes), Active = VALUES(Active),
  LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate);
UPDATE Task SET LastFileDate = '2026-01-01', IsFtp = 1 WHERE TaskId = 18009;
DELETE FROM DemoParameter;
INSERT INTO DemoParameter SELECT t.TaskId, p.ParamName, p.ParamValue FROM Task t
JOIN (SELECT 'DeveloperKey' ParamName, 'demo-developer-key' ParamValue UNION ALL SELECT 'Password', 'demo-password' UNION ALL
      SELECT 'AccountId', 'a1b2c3d4-0000-4000-8000-000000018000') p WHERE t.TaskId IN (18007, 18008);
INSERT INTO DemoParameter VALUES (18007, 'EbayEstimatedEarningsMultiplier', '0.88'), (18007, 'EbayPayPalMarkup', '0.03'),
  (18008, 'ExportFilePath', '/tmp/sytefen-svc/channeladvisor/tracking/'), (18009, 'FtpUrl', '127.0.0.1'), (18009, 'FtpUserId', 'sftpuser'),
  (18009, 'FtpPassword', 'sftppass'), (18009, 'FtpFilePath', '/home/sftpuser/paypal/'), (18009, 'FtpPartialFileName', 'STL-'),
  (18009, 'LocalFilePath', '/tmp/sytefen-svc/paypal/'), (18009, 'ErrorFilePath', '/tmp/sytefen-svc/paypal/errors/');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM DemoParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
DELETE l FROM ChannelAdvisorOrderLine l WHERE l.ChannelAdvisorOrderId IN (18301, 18302, 18303);
DELETE FROM EbayTransaction WHERE ChannelAdvisorOrderId IN (18301, 18302, 18303);
DELETE FROM ChannelAdvisorOrder WHERE ChannelAdvisorOrderId IN (18301, 18302, 18303);
DELETE i FROM VendorOrderPackageItem i WHERE i.VendorOrderPackageId IN (18302, 18303, 18304);
DELETE FROM VendorOrderPackage WHERE VendorOrderPackageId IN (18302, 18303, 18304);
REPLACE INTO `Order` (OrderId, MarketplaceOrderId, SalesChannelId, OrderDate, CreateDate, CreateUser) VALUES
  (18302, '18302', 10, '2026-12-15', NOW(), 1), (18303, '18303', 10, '2026-12-15', NOW(), 1);
REPLACE INTO VendorOrder (VendorOrderId, OrderId, VendorId, VendorOrderNo, Status) VALUES (18302, 18302, 1, 'W18-VO-1', 'Shipped'), (18303, 18303, 1, 'W18-VO-2', 'Shipped');
INSERT INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, CarrierDescription, ShipDate) VALUES
  (18302, 18302, '1ZW18A000000000001', 'UPSG', 'UPS Ground', '2026-12-16'),
  (18303, 18303, '770018000001', 'FDXG', 'FedEx Ground', '2026-12-16'), (18304, 18303, '770018000002', 'FDXG', 'FedEx Ground', '2026-12-16');
INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (18302, 'K120', 1), (18303, 'K120', 1), (18304, 'K-120', 1);
INSERT INTO ChannelAdvisorOrder (ChannelAdvisorOrderId, ClientOrderIdentifier, SalesChannelId, ItemSaleSource, OrderStatus, ShippingStatus, OrderRefundStatus, ShippingClass, OrderTotal, OrderDate, InternalOrderId, CreateDate) VALUES
  (18302, '18302-EBAY', 10, 'EBAY_FIXEDPRICE', 'Cleared', 'Unshipped', 'NoRefunds', 'Ground', 14.99, '2026-12-15', 18302, NOW()),
  (18303, '18303-EBAY', 10, 'EBAY_FIXEDPRICE', 'Cleared', 'Unshipped', 'NoRefunds', 'Standard', 29.98, '2026-12-15', 18303, NOW());
UPDATE ChannelAdvisorOrder SET ModifyDate = NOW() WHERE ChannelAdvisorOrderId = 18303;
INSERT INTO ChannelAdvisorOrderLine (ChannelAdvisorOrderId, LineItemId, Sku, MfgPartNo, Title, Quantity, UnitPrice) VALUES
  (18302, 1830201, '18001', 'K120', 'Logitech Keyboard K120', 1, 14.99), (18303, 1830301, '18001', 'K120', 'Logitech Keyboard K120', 2, 14.99);

-- WalmartTransactionUpdates and WalmartProductTypeUpdates download ChannelAdvisor's Walmart reports from /vendors/
-- on this machine's FTP server (start.sh puts VendorFiles/CA_Walmart_* there): the sale and commission of Walmart order
-- 1796277083023, and Walmart's product types of listings 6001 and 5004 on the Walmart sales channel.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, IsFtp, LastRunDate, LastFileDate) VALUES
  (18010, 'WalmartTransactionUpdates', 'Walmart Transaction Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', '2026-01-01'),
  (18011, 'WalmartProductTypeUpdates', 'Walmart Product Type Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes), Active = VALUES(Active),
  LogTaskRun = VALUES(LogTaskRun), IsFtp = VALUES(IsFtp), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);
DELETE t FROM WalmartOrderTransaction t JOIN WalmartOrderLine l ON l.WalmartOrderLineId = t.WalmartOrderLineId WHERE l.WalmartOrderId = 9001;
DELETE FROM DemoParameter;
INSERT INTO DemoParameter SELECT t.TaskId, p.ParamName, REPLACE(p.ParamValue, '{task}', t.Name) FROM Task t
JOIN (SELECT 'FtpUrl' ParamName, '127.0.0.1:2121' ParamValue UNION ALL SELECT 'FtpUserId', 'ftpuser' UNION ALL SELECT 'FtpPassword', 'ftppass' UNION ALL
      SELECT 'FtpFilePath', '/vendors/' UNION ALL SELECT 'LocalFilePath', '/tmp/sytefen-svc/channeladvisor/{task}/' UNION ALL
      SELECT 'SalesChannelId', '1' UNION ALL SELECT 'MarketplaceId', '3') p WHERE t.TaskId IN (18010, 18011);
INSERT INTO DemoParameter VALUES (18010, 'FtpPartialFileName', 'CA_Walmart_Transactions_'), (18011, 'FtpPartialFileName', 'CA_Walmart_Product_Type_Report_');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM DemoParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);

-- ChannelAdvisorListingAllUpdates writes the eBay listings (sales channel 10, listed through ChannelAdvisor)
-- changed since its last file date into its listing file and sends it to /Inventory/ on this machine's FTP server: the
-- keyboard 18001, whose eBay category comes from its Etilize category, with its price on Walmart (sales channel 1).
INSERT INTO Marketplace (MarketplaceId, Name) SELECT 18001, 'eBay' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM Marketplace WHERE Name = 'eBay');
UPDATE SalesChannel SET ChannelAdvisor = 1, MarketplaceId = (SELECT MarketplaceId FROM Marketplace WHERE Name = 'eBay') WHERE SalesChannelId = 10;
UPDATE ProductListing SET EtilizeCategoryId = 18001 WHERE ProductListingId = 18001;
UPDATE ProductListingSalesChannel SET SourceProductId = 18001, MarketplaceClassificationCode = NULL, Active = 1 WHERE ProductListingId = 18001 AND SalesChannelId = 10;
INSERT IGNORE INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode) SELECT MarketplaceId, 18001, '33963' FROM Marketplace WHERE Name = 'eBay';
INSERT INTO ProductListingSalesChannel (ProductListingId, SalesChannelId, SourceProductId, SellerSku, MarketplaceClassificationCode, ListPrice, Quantity)
  VALUES (18001, 1, 18001, 'CALVINO18001', 'Keyboards', 13.79, 7)
ON DUPLICATE KEY UPDATE SourceProductId = VALUES(SourceProductId), MarketplaceClassificationCode = VALUES(MarketplaceClassificationCode), ListPrice = VALUES(ListPrice);
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, IsFtp, LastRunDate, LastFileDate) VALUES
  (18013, 'ChannelAdvisorListingAllUpdates', 'ChannelAdvisor Listing All Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, 1, '2026-01-01', '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes), Active = VALUES(Active),
  LogTaskRun = VALUES(LogTaskRun), IsFtp = VALUES(IsFtp), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);
DELETE FROM DemoParameter;
INSERT INTO DemoParameter VALUES (18013, 'EbaySalesChannelId', '10'), (18013, 'WalmartSalesChannelId', '1'), (18013, 'ExportFileName', 'ChannelAdvisorListings'),
  (18013, 'ExportFilePath', '/tmp/sytefen-svc/channeladvisor/listings/'), (18013, 'ExportNotification', 'listings.team@company.example'),
  (18013, 'FtpUrl', '127.0.0.1:2121'), (18013, 'FtpUserId', 'ftpuser'), (18013, 'FtpPassword', 'ftppass'), (18013, 'FtpFilePath', '/Inventory/');
INSERT IGNORE INTO Parameter (ParamName) SELECT DISTINCT ParamName FROM DemoParameter;
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue)
SELECT d.TaskId, p.ParameterId, d.ParamValue FROM DemoParameter d JOIN Parameter p ON p.ParamName = d.ParamName
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);


-- the Jet jobs (MarketplaceProcessor). Jet's API is the stand-in's /jet (src/3P.Config; its answers in
-- tests/SyteFen.Tests/StandInFiles/*/jet). The Jet sales channel; a mouse (listing 20505, with vendor stock and a UPC)
-- that JetListingAllUpdates lists on Jet, and a listing 20506 on Jet that Jet's status report says is archived;
-- Jet order JET-20504 (internal order 20504) whose vendor shipped it by UPS; return RET20502 and the refund of order
-- JET-20503 that the company completed. Loading this again sets them back.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate, LastFileDate) VALUES
  (20001, 'JetGetOrders', 'Jet Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', '2026-01-01'),
  (20002, 'JetListingAllUpdates', 'Jet Listing All Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (20003, 'JetProductSync', 'Jet Product Sync', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (20004, 'JetProcessTrackingUpdates', 'Jet Process Tracking Updates', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', '2026-01-01'),
  (20005, 'JetGetReturns', 'Jet Get Returns', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (20006, 'JetGetRefunds', 'Jet Get Refunds', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);
INSERT INTO SalesChannel (SalesChannelId, Name) VALUES (20501, 'Jet') ON DUPLICATE KEY UPDATE Name = VALUES(Name);
INSERT IGNORE INTO ProductListingStatusReason (ProductListingStatusReasonId, Description) VALUES
  (20501, 'Archived/Unavailable for Purchase'), (20502, 'Not Authorized for Marketplace/SalesChannel');
DELETE FROM ProductListingSalesChannelReject WHERE ProductListingSalesChannelId IN (SELECT ProductListingSalesChannelId FROM ProductListingSalesChannel WHERE ProductListingId IN (20505, 20506));
DELETE FROM ProductListingSalesChannel WHERE ProductListingId IN (20505, 20506);
REPLACE INTO Product (ProductId, MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES
  (20505, 'Logitech', '910-JET20505', 'Logitech wireless mouse', '097855205050', NOW(), 1), (20506, 'Logitech', '920-JET20506', 'Logitech keyboard', '097855205067', NOW(), 1);
REPLACE INTO ProductListing (ProductListingId, ProductId, ProductParentId, ProductListingStatusId, MfgPartNo, ListPrice, ModifyDate) VALUES
  (20505, 20505, 20505, 2, '910-JET20505', 19.99, NOW()), (20506, 20506, 20506, 4, '920-JET20506', 29.99, NOW());
REPLACE INTO VendorProduct (VendorProductId, VendorId, VendorSku, MfgPartNo, QtyAvailable, ProductId) VALUES (20505, 1, 'JET20505', '910-JET20505', 7, 20505);
INSERT INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, ListPrice, Quantity, ProductListingStatusId)
  VALUES (20506, 20506, 20501, 29.99, 0, 3);
DELETE i FROM JetOrderItem i JOIN JetOrder o ON o.JetOrderId = i.JetOrderId WHERE o.merchant_order_id IN ('JET-20501', 'JET-20504');
DELETE FROM JetOrder WHERE merchant_order_id IN ('JET-20501', 'JET-20504');
REPLACE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (20504, 'JET-20504', '2026-12-15', NOW(), 1);
INSERT INTO JetOrder (JetOrderId, merchant_order_id, status, order_placed_date, InternalOrderId, CreatedDate, ModifiedDate)
  VALUES (20504, 'JET-20504', 'inprogress', '2026-12-15 10:00', 20504, NOW(), NOW());
INSERT INTO JetOrderItem (JetOrderId, order_item_id, merchant_sku, request_order_quantity, base_price) VALUES (20504, 'OI-20504-1', '20505', 1, 19.99);
DELETE FROM VendorOrderPackageItem WHERE VendorOrderPackageId = 20504;
DELETE FROM VendorOrderPackage WHERE VendorOrderPackageId = 20504;
REPLACE INTO VendorOrder (VendorOrderId, OrderId, VendorId, Status) VALUES (20504, 20504, 1, 'Shipped');
INSERT INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (20504, 20504, '1Z999AA10000020504', 'UPSG', NOW());
INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (20504, '910-JET20505', 1);
INSERT IGNORE INTO MarketplaceVendorCarrierXref VALUES ('Jet', 1, 'UPSG', 'UPS Ground', 'UPS');
DELETE i FROM JetReturnItemRequest i JOIN JetReturn r ON r.JetReturnId = i.JetReturnId WHERE r.jet_return_id IN ('RET20501', 'RET20502');
DELETE i FROM JetReturnItemResponse i JOIN JetReturn r ON r.JetReturnId = i.JetReturnId WHERE r.jet_return_id IN ('RET20501', 'RET20502');
DELETE FROM JetReturn WHERE jet_return_id IN ('RET20501', 'RET20502');
INSERT INTO JetReturn (JetReturnId, jet_return_id, merchant_return_authorization_id, merchant_order_id, alt_order_id, return_status, agree_to_return_charge, CreatedDate, ModifiedDate)
  VALUES (20502, 'RET20502', 'MRA20502', 'JET-20502', '20502', 'complete', 0, NOW(), NOW());
INSERT INTO JetReturnItemResponse (JetReturnId, alt_order_item_id, total_quantity_returned, order_return_refund_qty, return_refund_feedback, principal, tax, shipping_cost, shipping_tax, CreatedDate, ModifiedDate)
  VALUES (20502, '20502', 1, 1, 'item returned', 19.99, 0, 0, 0, NOW(), NOW()), (20502, '20503', 1, 1, 'item returned', 9.5, 0, 0, 0, NOW(), NOW());
INSERT INTO JetReturnItemRequest (JetReturnId, order_item_id, alt_order_item_id, merchant_sku, return_quantity, reason, principal, CreatedDate, ModifiedDate)
  VALUES (20502, 'OI-20502-1', '20502', '20505', 1, 'not wanted', 19.99, NOW(), NOW()), (20502, 'OI-20502-2', '20503', '20506', 1, 'not wanted', 9.5, NOW(), NOW());
DELETE i FROM JetRefundItem i JOIN JetRefund f ON f.JetRefundId = i.JetRefundId WHERE f.merchant_order_id IN ('JET-20501', 'JET-20503');
DELETE FROM JetRefund WHERE merchant_order_id IN ('JET-20501', 'JET-20503');
INSERT INTO JetRefund (JetRefundId, merchant_order_id, alt_refund_id, refund_status, CreatedDate, ModifiedDate) VALUES (20503, 'JET-20503', 'ALT20503', 'complete', NOW(), NOW());
INSERT INTO JetRefundItem (JetRefundId, order_item_id, alt_order_item_id, order_return_refund_qty, refund_reason, refund_feedback, principal, tax, shipping_cost, shipping_tax, CreatedDate, ModifiedDate)
  VALUES (20503, 'OI-20503-1', '20503', 1, 'damaged', 'item damaged', 12.5, 1, 0, 0, NOW(), NOW());

-- the Sears jobs (MarketplaceProcessor). Sears' seller API is the stand-in's /sears (src/3P.Config; its
-- answers in tests/SyteFen.Tests/StandInFiles/*/sears). The marketplace Sears and its sales channel, where the mouse of
-- listing 20505 is new and the keyboard of listing 20506 has a price and stock to update; PO 20512 (internal order 20512)
-- of the mouse, whose vendor shipped it by UPS; a pricing feed PRC-20531 that Sears' processing report says refused
-- the keyboard, and the content-matching feed CM-20533 whose report matched the mouse (inactive as no match was found
-- yet) and not the keyboard. Loading this again sets them back.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate, LastFileDate) VALUES
  (20011, 'SearsGetOrders', 'Sears Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', '2026-01-01'),
  (20012, 'SearsProductListingUpdates', 'Sears Product Listing Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (20013, 'SearsFeedProcessingReport', 'Sears Feed Processing Report', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (20015, 'SearsContentMatchingReport', 'Sears Content Matching Report', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01', '2026-01-01'),
  (20014, 'SearsTrackingUpdate', 'Sears Tracking Update', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1, '2026-01-01', '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate), LastFileDate = VALUES(LastFileDate);
INSERT IGNORE INTO Parameter (ParamName) VALUES ('ExportFilePath');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue) SELECT t.TaskId, p.ParameterId, t.Folder FROM Parameter p
JOIN (SELECT 20012 TaskId, '/tmp/sytefen-svc/sears/listings/' Folder UNION ALL SELECT 20014, '/tmp/sytefen-svc/sears/tracking/') t WHERE p.ParamName = 'ExportFilePath'
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
INSERT INTO Marketplace (MarketplaceId, Name) VALUES (20501, 'Sears') ON DUPLICATE KEY UPDATE Name = VALUES(Name);
INSERT IGNORE INTO MarketplaceCarrierXref (MarketplaceId, VendorCarrierCode, MarketplaceCarrierCode, MarketplaceCarrierName, MarketplaceShipMethod) VALUES (20501, 'UPSG', 'UPS', 'UPS', 'Ground');
DELETE l FROM SearsOrderLine l JOIN SearsOrder o ON o.SearsOrderId = l.SearsOrderId WHERE o.PoNo IN ('20511', '20512');
DELETE FROM SearsOrder WHERE PoNo IN ('20511', '20512');
REPLACE INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (20512, '20512', '2026-12-15', NOW(), 1);
INSERT INTO SearsOrder (SearsOrderId, PoNo, PoNoWithDate, PoStatus, PoOrderDate, PoOrderTime, InternalOrderId, CreateDate, ModifyDate, ModifyUser)
  VALUES (20512, '20512', '2051220261215', 'Open', '2026-12-15', '10:00:00', 20512, NOW(), NOW(), 1);
INSERT INTO SearsOrderLine (SearsOrderId, LineNo, ItemId, MfgPartNo, OrderQty, UnitPrice) VALUES (20512, 1, '20505', '910-JET20505', 1, 21.49);
DELETE FROM VendorOrderPackageItem WHERE VendorOrderPackageId = 20512;
DELETE FROM VendorOrderPackage WHERE VendorOrderPackageId = 20512;
REPLACE INTO VendorOrder (VendorOrderId, OrderId, VendorId, Status) VALUES (20512, 20512, 1, 'Shipped');
INSERT INTO VendorOrderPackage (VendorOrderPackageId, VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (20512, 20512, '1Z999AA10000020512', 'UPSG', NOW());
INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (20512, '910-JET20505', 1);
INSERT INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (20511, 'Sears', 20501) ON DUPLICATE KEY UPDATE Name = VALUES(Name);
DELETE FROM ProductListingSalesChannel WHERE SalesChannelId = 20511 AND ProductListingId IN (20505, 20506);
INSERT INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, ListPrice, Quantity, ProductListingStatusId, CreateDate)
  VALUES (20516, 20506, 20511, 27.99, 3, 2, '2026-12-01');
INSERT INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, ListPrice, Quantity, Active, ProductListingStatusId, ProductListingStatusReasonId, CreateDate)
  VALUES (20515, 20505, 20511, 19.99, 0, 0, 1, 1, NOW());
DELETE e FROM SearsFeedError e JOIN SearsFeed f ON f.SearsFeedId = e.SearsFeedId WHERE f.DocumentId IN ('PRC-20531', 'CM-20533');
DELETE FROM SearsFeed WHERE DocumentId IN ('PRC-20531', 'CM-20533');
INSERT INTO SearsFeed (FeedType, DocumentId, Status, SubmissionDate, RecordAcceptedCount, ModifyDate, ModifyUser) VALUES
  ('Pricing', 'PRC-20531', 'Submitted', NOW(), NULL, NOW(), 1), ('ContentMatching', 'CM-20533', 'Processed', NOW(), 2, NOW(), 1);


-- the web store (3dCart, the stand-in's /3dcart) and Signifyd (/signifyd): 3dCartGetOrders, 3dCartTrackingUpdates,
-- 3dCartDataMaintenance, SignifydPerformCaseUpdates. The store has new order 23101 (listing 23301, keyboard K-23) for customer
-- 23201, whose sales rep is user 23001; order 23111 is in process and its vendor shipped it; its Signifyd case awaits
-- submission, and case 23502 of order 23112 is under review (Signifyd has declined it); listing 23301's SearchSpring product
-- has no catalog id yet. 3dCartCustomerUpdates loads the store's customer export (VendorFiles/3dcart_customers.csv, put
-- in /tmp/sytefen-svc/3dcart/customers/ by start.sh). The listing tasks export the store's sales channel 23001 (marketplace
-- BUYVPC): its listings 23301 and 23302 (store catalog id 23402) changed price; the price and stock file goes to the FTP
-- server's /3dcart/ (as product_import.csv), the products to the store's API, their Google feed products to GoogleFeedProduct.
INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun, LastRunDate) VALUES
  (23005, '3dCartCustomerUpdates', '3dCart Customer Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01'),
  (23006, '3dCartListingPriceQtyUpdates', '3dCart Listing Price Qty Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01'),
  (23007, '3dCartListingProductUpdates', '3dCart Listing Product Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01'),
  (23001, '3dCartGetOrders', '3dCart Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 15, 1, 1, '2026-01-01'),
  (23002, '3dCartTrackingUpdates', '3dCart Tracking Updates', 'MarketplaceProcessor', 'Local', 'Interval', 60, 1, 1, '2026-01-01'),
  (23003, '3dCartDataMaintenance', '3dCart Data Maintenance', 'MarketplaceProcessor', 'Local', 'Interval', 1440, 1, 1, '2026-01-01'),
  (23004, 'SignifydPerformCaseUpdates', 'Signifyd Perform Case Updates', 'MarketplaceProcessor', 'Local', 'Interval', 15, 1, 1, '2026-01-01')
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun), LastRunDate = VALUES(LastRunDate);
INSERT INTO `User` (UserId, UserName, FirstName, EmailAddress) VALUES (23001, 'dana.rep@company.example', 'Dana', 'dana.rep@company.example')
ON DUPLICATE KEY UPDATE EmailAddress = VALUES(EmailAddress);
INSERT IGNORE INTO Cart3DCustomer (CustomerId, AssignedUserId) VALUES (23201, 23001);
UPDATE Task SET IsFtp = 1, LastFileDate = '2026-01-01' WHERE TaskId = 23006;
UPDATE Task SET LastFileDate = '2026-01-01' WHERE TaskId = 23007;
INSERT IGNORE INTO Marketplace (MarketplaceId, Name) VALUES (23001, 'BUYVPC');
INSERT IGNORE INTO SalesChannel (SalesChannelId, Name, MarketplaceId) VALUES (23001, 'BuyCALVINO', 23001);
INSERT IGNORE INTO MarketplaceProductClassification (MarketplaceId, EtilizeCategoryId, ClassificationCode) VALUES (23001, 23901, 'Computers > Keyboards');
INSERT INTO ProductListing (ProductListingId, MfgPartNo, EtilizeCategoryId, ListPrice, ModifyDate) VALUES (23301, 'K-23', 23901, 27.99, NOW()),
  (23302, 'MP-23', 23901, 7.49, NOW())
ON DUPLICATE KEY UPDATE MfgPartNo = VALUES(MfgPartNo), EtilizeCategoryId = VALUES(EtilizeCategoryId), ListPrice = VALUES(ListPrice), ModifyDate = NOW();
INSERT INTO ProductListingSalesChannel (ProductListingSalesChannelId, ProductListingId, SalesChannelId, SourceProductId, ListPrice, Quantity, Active)
  VALUES (23301, 23301, 23001, 23301, 29.99, 0, 1), (23302, 23302, 23001, 23302, 7.99, 0, 1)
ON DUPLICATE KEY UPDATE Active = 1, ListPrice = 29.99, Quantity = 0, MarketplaceClassificationCode = NULL, MarketplaceProductClassificationId = NULL, ProductModifyDate = NULL;
INSERT INTO SearchSpringProduct (ProductListingSalesChannelId, ProductListingId, CatalogId, Category, SubCategory, ProductUrl, ImageUrl, ThumbnailImageUrl,
  ProductName, ShortDescription, MfgName, MfgPartNo, Upc, DepartmentHierarchy, ListPrice, QtyInStock, NotForSale, PriceDisplayText, ShippingWeight, ModifyDate)
  VALUES (23301, 23301, NULL, 'Computers', 'Keyboards', 'http://buycalvino.example/p/23301', 'http://buycalvino.example/i/23301.jpg', 'http://buycalvino.example/t/23301.jpg',
  'Wireless keyboard', 'A quiet wireless keyboard', 'Keytronic', 'K-23', '012345678905', 'Computers > Keyboards', 29.99, 0, 0, NULL, 1.50, '2025-12-01'),
  (23302, 23302, 23402, 'Computers', 'Keyboards', 'http://buycalvino.example/p/23302', 'http://buycalvino.example/i/23302.jpg', 'http://buycalvino.example/t/23302.jpg',
  'Mouse pad', 'A cloth mouse pad', 'Keytronic', 'MP-23', '012345678912', 'Computers > Keyboards', 7.99, 0, 0, 'Call for price', 0.20, '2025-12-01')
ON DUPLICATE KEY UPDATE CatalogId = VALUES(CatalogId), ListPrice = VALUES(ListPrice), QtyInStock = 0, ModifyDate = '2025-12-01';
-- the keyboard's catalog product (its carrier's package 18 x 6 x 1.5 in), Etilize description and attributes, and its
-- SearchSpring filters, which 3dCartListingProductUpdates sends to the store
INSERT INTO Product (ProductId, MfgName, MfgPartNo, Description, CarrierLength, CarrierWidth, CarrierHeight, CreateDate, CreateUser)
  VALUES (23301, 'Keytronic', 'K-23', 'Wireless keyboard', 18.00, 6.00, 1.50, NOW(), 1)
ON DUPLICATE KEY UPDATE CarrierLength = VALUES(CarrierLength), CarrierWidth = VALUES(CarrierWidth), CarrierHeight = VALUES(CarrierHeight);
UPDATE ProductListing SET ProductId = 23301, EtilizeProductId = 23301 WHERE ProductListingId = 23301;
REPLACE INTO EtilizeProductDescription VALUES (23301, 'Detailed', 'Quiet full-size wireless keyboard with a 3-year battery');
DELETE FROM EtilizeProductAttribute WHERE productid = 23301;
INSERT INTO EtilizeProductAttribute VALUES (23301, 23901, 1, 'General Information', 1, 'Manufacturer', 1, 'Keytronic'),
  (23301, 23901, 2, 'Physical Characteristics', 2, 'Color', 1, 'Black');
UPDATE SearchSpringProduct SET BrandName = 'Keytronic', Color = 'Black' WHERE ProductListingSalesChannelId = 23301;
DELETE FROM GoogleFeedProduct WHERE ProductListingSalesChannelId IN (23301, 23302);
DELETE FROM Cart3DOrderLine WHERE Cart3DOrderId BETWEEN 23101 AND 23199;
DELETE FROM Cart3DOrderSignifydCase WHERE Cart3DOrderId BETWEEN 23101 AND 23199;
DELETE FROM Cart3DOrder WHERE Cart3DOrderId BETWEEN 23101 AND 23199;
DELETE i FROM VendorOrderPackageItem i JOIN VendorOrderPackage k ON k.VendorOrderPackageId = i.VendorOrderPackageId JOIN VendorOrder o ON o.VendorOrderId = k.VendorOrderId WHERE o.OrderId = 23011;
DELETE k FROM VendorOrderPackage k JOIN VendorOrder o ON o.VendorOrderId = k.VendorOrderId WHERE o.OrderId = 23011;
DELETE FROM VendorOrder WHERE OrderId = 23011;
INSERT INTO `Order` (OrderId, MarketplaceOrderId, OrderDate, CreateDate, CreateUser) VALUES (23011, '23611', '2026-12-15', NOW(), 1), (23012, '23612', '2026-12-16', NOW(), 1)
ON DUPLICATE KEY UPDATE MarketplaceOrderId = VALUES(MarketplaceOrderId);
INSERT INTO Cart3DOrder (Cart3DOrderId, CustomerId, InvoiceNo, OrderDate, OrderStatus, OrderAmount, IpAddress, OrderChannel, PaymentMethod, PaymentGateway,
  TransactionId, AvsResponseCode, Cvv2ResponseCode, CardName, CardNumber, CardExpirationMonth, CardExpirationYear, BillingAddress1, BillingCity, BillingState,
  BillingZipCode, BillingPhoneNumber, BillingEmail, ShipToFullName, ShipmentAddress1, ShipmentCity, ShipmentState, ShipmentZipCode, InternalOrderId, AssignedUserId) VALUES
  (23111, 23201, 23611, '2026-12-15 10:00', 'In Process', 29.99, '203.0.113.38', 'web', 'credit_card', 'stripe', 'TX-23111', 'Y', 'M', 'Dana Reyes',
   'XXXX-XXXX-XXXX-1111', 9, 2028, '12 Elm St', 'Austin', 'TX', '78702', '5125550100', 'dana.reyes@mail.example', 'Dana Reyes', '12 Elm St', 'Austin', 'TX', '78702', 23011, 23001),
  (23112, 23201, 23612, '2026-12-16 10:00', 'In Process', 29.99, '203.0.113.38', 'web', 'credit_card', 'stripe', 'TX-23112', 'Y', 'M', 'Dana Reyes',
   'XXXX-XXXX-XXXX-1111', 9, 2028, '12 Elm St', 'Austin', 'TX', '78702', '5125550100', 'dana.reyes@mail.example', 'Dana Reyes', '12 Elm St', 'Austin', 'TX', '78702', 23012, 23001);
INSERT INTO Cart3DOrderLine (Cart3DOrderId, ItemId, MfgPartNo, ItemDescription, ItemQuantity, ItemUnitPrice, CatalogId) VALUES
  (23111, '23301', 'K-23', 'Wireless keyboard', 1, 29.99, 23401), (23112, '23301', 'K-23', 'Wireless keyboard', 1, 29.99, 23401);
INSERT INTO Cart3DOrderSignifydCase (Cart3DOrderId, InternalStatus, CaseId, Status, GuaranteeDisposition, CreateDate, ModifyDate, ModifyUser) VALUES
  (23111, 'Awaiting Submission', NULL, NULL, NULL, NOW(), NOW(), 1), (23112, 'Submitted', 23502, 'OPEN', 'PENDING', NOW(), NOW(), 1);
INSERT INTO VendorOrder (OrderId, VendorId, VendorOrderNo, Status) VALUES (23011, 1, 'DH-23011', 'Shipped');
INSERT INTO VendorOrderPackage (VendorOrderId, TrackingNo, CarrierCode, ShipDate) VALUES (LAST_INSERT_ID(), '1Z999AA10000023011', 'UPSG', '2026-12-17');
INSERT INTO VendorOrderPackageItem (VendorOrderPackageId, MfgPartNo, QtyShipped) VALUES (LAST_INSERT_ID(), 'K-23', 1);
INSERT IGNORE INTO Parameter (ParamName) VALUES ('LocalFileImportPath'), ('LocalFileName');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue) SELECT 23005, ParameterId, IF(ParamName = 'LocalFileName', '3dcart_customers.csv', '/tmp/sytefen-svc/3dcart/customers/')
FROM Parameter WHERE ParamName IN ('LocalFileImportPath', 'LocalFileName') ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
INSERT IGNORE INTO Parameter (ParamName) VALUES ('BuyCalvinoSalesChannelId'), ('ExportFilePath'), ('FtpUrl'), ('FtpPort'), ('FtpUserId'), ('FtpPassword'), ('FtpFilePath'), ('ExportNotification');
INSERT INTO TaskParameter (TaskId, ParameterId, ParamValue) SELECT t.TaskId, p.ParameterId, v.ParamValue FROM Task t
JOIN (SELECT 'BuyCalvinoSalesChannelId' ParamName, '23001' ParamValue UNION ALL SELECT 'ExportFilePath', '/tmp/sytefen-svc/3dcart/listings/' UNION ALL
      SELECT 'FtpUrl', '127.0.0.1' UNION ALL SELECT 'FtpPort', '2121' UNION ALL SELECT 'FtpUserId', 'ftpuser' UNION ALL SELECT 'FtpPassword', 'ftppass' UNION ALL
      SELECT 'FtpFilePath', '/3dcart/' UNION ALL SELECT 'ExportNotification', 'buycalvino.team@company.example') v
JOIN Parameter p ON p.ParamName = v.ParamName WHERE t.TaskId IN (23006, 23007)
ON DUPLICATE KEY UPDATE ParamValue = VALUES(ParamValue);
