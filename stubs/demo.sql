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

-- issue 23: the web store (3dCart, the stand-in's /3dcart) and Signifyd (/signifyd): 3dCartGetOrders, 3dCartTrackingUpdates,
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
