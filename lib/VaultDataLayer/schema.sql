-- The Vault database: the tables and views the program and its libraries read and write (MariaDB).
-- Idempotent: loading it again keeps the data.

CREATE TABLE IF NOT EXISTS `User` (
  UserId INT AUTO_INCREMENT PRIMARY KEY,
  UserName VARCHAR(256) NOT NULL UNIQUE,
  FirstName VARCHAR(100) NULL,
  SalesRep TINYINT(1) NOT NULL DEFAULT 0,         -- assigned the Salesforce leads in turn
  LastName VARCHAR(100) NULL,
  EmailAddress VARCHAR(256) NULL
);

CREATE TABLE IF NOT EXISTS Task (
  TaskId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  Description VARCHAR(255) NOT NULL,
  Processor VARCHAR(50) NOT NULL,
  ServerLocation VARCHAR(50) NOT NULL,
  Frequency VARCHAR(20) NOT NULL DEFAULT 'Interval',   -- None, Daily, Interval, Weekly
  Minutes INT NOT NULL DEFAULT 60,                     -- Daily: minute of the day; Interval: minutes between runs
  Active TINYINT(1) NOT NULL DEFAULT 1,
  StartDate DATETIME NULL,
  LogTaskRun TINYINT(1) NULL,
  EntityName VARCHAR(100) NULL,
  IsFtp TINYINT(1) NOT NULL DEFAULT 0,
  VendorId INT NULL,
  LastRunDate DATETIME NULL,
  LastRunResult VARCHAR(50) NULL,
  LastRunDetails LONGTEXT NULL,
  LastFileDate DATETIME NULL,
  LastFileName VARCHAR(255) NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

CREATE TABLE IF NOT EXISTS TaskRun (
  TaskRunId INT AUTO_INCREMENT PRIMARY KEY,
  TaskId INT NOT NULL,
  StartDate DATETIME NOT NULL,
  EndDate DATETIME NOT NULL,
  FileDate DATETIME NULL,
  Result VARCHAR(50) NULL,
  LogDetails LONGTEXT NULL,
  CreateDate DATETIME NOT NULL,
  FOREIGN KEY (TaskId) REFERENCES Task (TaskId)
);

CREATE TABLE IF NOT EXISTS Parameter (
  ParameterId INT AUTO_INCREMENT PRIMARY KEY,
  ParamName VARCHAR(100) NOT NULL UNIQUE
);

CREATE TABLE IF NOT EXISTS TaskParameter (
  TaskId INT NOT NULL,
  ParameterId INT NOT NULL,
  ParamValue VARCHAR(1000) NULL,
  PRIMARY KEY (TaskId, ParameterId),
  FOREIGN KEY (TaskId) REFERENCES Task (TaskId),
  FOREIGN KEY (ParameterId) REFERENCES Parameter (ParameterId)
);

-- LastRunFileDate is the date the last run wrote back (Task.LastRunDate): the worker's TaskLastRunDate.
CREATE OR REPLACE VIEW vIntegrationTask AS
SELECT TaskId, Name, Description, Processor, ServerLocation, Active AS TaskActive, Frequency, Minutes, StartDate,
       LastRunDate AS LastRunFileDate, LastFileDate, LogTaskRun, EntityName, IsFtp, VendorId
FROM Task;

CREATE OR REPLACE VIEW vIntegrationParameter AS
SELECT tp.TaskId, tp.ParameterId, p.ParamName, tp.ParamValue
FROM TaskParameter tp JOIN Parameter p ON p.ParameterId = tp.ParameterId;

-- Mail queued by EmailRepository.SendEmail; sent when DeliveryDate has come.
CREATE TABLE IF NOT EXISTS Email (
  EmailId INT AUTO_INCREMENT PRIMARY KEY,
  EmailType VARCHAR(100) NULL,
  EmailFrom VARCHAR(256) NULL,
  EmailTo VARCHAR(1000) NULL,
  EmailCc VARCHAR(1000) NULL,
  Subject VARCHAR(500) NULL,
  Body LONGTEXT NULL,
  Status VARCHAR(20) NOT NULL,
  DeliveryDate DATETIME NULL,
  SentDate DATETIME NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);

-- A vendor's product as its feeds give it: its stock as the last feed gave it; ProductId links it to the catalog once
-- it is created.
CREATE TABLE IF NOT EXISTS VendorProduct (
  VendorProductId INT AUTO_INCREMENT PRIMARY KEY,
  VendorId INT NOT NULL,
  VendorSku VARCHAR(100) NOT NULL,
  MfgName VARCHAR(255) NULL,
  MfgPartNo VARCHAR(255) NULL,
  Description VARCHAR(1000) NULL,
  Upc VARCHAR(50) NULL,
  CategoryCode VARCHAR(100) NULL,
  Cost DECIMAL(12,2) NULL,
  QtyAvailable INT NOT NULL DEFAULT 0,
  InventoryDate DATETIME NULL,
  ProductId INT NULL,
  ModifyDate DATETIME NULL,
  UNIQUE (VendorId, VendorSku)
);

-- The vendors (distributors). The feeds find their vendor by Name; BlueStar's feed names its id, 13.
-- A vendor whose system is down daily between UnavailableFrom and UnavailableTo takes no orders then.
CREATE TABLE IF NOT EXISTS Vendor (
  VendorId INT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL UNIQUE,
  Active TINYINT(1) NOT NULL DEFAULT 1,
  UnavailableFrom TIME NULL,
  UnavailableTo TIME NULL
);

INSERT IGNORE INTO Vendor (VendorId, Name) VALUES
  (100, 'CALVINO'), (1, 'AcdDistribution'), (2, 'Arbitech'), (3, 'Asi'), (4, 'DAndH'), (5, 'DouglasStewart'), (6, 'Essendant'),
  (7, 'IngramMicro'), (8, 'Keystone'), (13, 'BlueStar');

CREATE TABLE IF NOT EXISTS VendorProductCategory (
  VendorProductCategoryId INT AUTO_INCREMENT PRIMARY KEY,
  VendorId INT NOT NULL,
  Code VARCHAR(100) NOT NULL,
  LevelOneDescription VARCHAR(255) NULL,
  LevelTwoDescription VARCHAR(255) NULL,
  LevelThreeDescription VARCHAR(255) NULL,
  Export TINYINT(1) NOT NULL DEFAULT 1,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NOT NULL,
  UNIQUE (VendorId, Code)
);

-- The catalog: one product per manufacturer and part number, grouped under a product parent (a new one under the
-- parent CALVINO-UNASSIGNED (1) until CalvinoProductProcessor assigns it), with the key data that match it to one.
CREATE TABLE IF NOT EXISTS Product (
  ProductId INT AUTO_INCREMENT PRIMARY KEY,
  MfgName VARCHAR(50) NOT NULL,
  MfgPartNo VARCHAR(50) NOT NULL,
  MfgPartNoStripped VARCHAR(50) AS (UPPER(REGEXP_REPLACE(MfgPartNo, '[^0-9A-Za-z]', ''))) PERSISTENT,
  ProductParentId INT NOT NULL DEFAULT 1,
  VendorId INT NULL,                              -- the vendor whose feed brought it
  ProductIdentifierTypeId INT NULL,               -- e.g. UPC
  ProductIdentifierValue VARCHAR(50) NULL,
  ProductUnitOfMeasureId INT NULL,
  LocaleId INT NULL DEFAULT 1,                    -- 1: en-US
  Valid TINYINT(1) NULL,
  EtilizeProductId INT NULL,
  Description VARCHAR(1000) NULL,
  Upc VARCHAR(50) NULL,
  CarrierShipWeight DECIMAL(8,2) NULL,            -- pounds, as the carrier weighed a package holding one unit
  CarrierLength DECIMAL(8,2) NULL,                -- inches, that package's
  CarrierWidth DECIMAL(8,2) NULL,
  CarrierHeight DECIMAL(8,2) NULL,
  CarrierDimensionalWeight DECIMAL(8,2) NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL,
  UNIQUE (MfgName, MfgPartNo)
);

-- Staging tables: each vendor file is loaded into its table (header row skipped, columns in this order) and then
-- applied to VendorProduct and VendorProductCategory.
CREATE TABLE IF NOT EXISTS AcdToysPriceAvailabilityImport (
  VendorSku VARCHAR(100), MfgName VARCHAR(255), MfgPartNo VARCHAR(255), Description VARCHAR(1000), Upc VARCHAR(50),
  CategoryCode VARCHAR(100), Category VARCHAR(255), Cost DECIMAL(12,2), QtyAvailable INT);
CREATE TABLE IF NOT EXISTS AsiProductAvailabilityImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS BlueStarPriceAvailabilityImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS DAndHPriceAvailabilityImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS DouglasStewartPriceAvailabilityImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS EssendantPriceAvailabilityImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS IngramMicroPriceImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS KeystonePriceAvailabilityImport LIKE AcdToysPriceAvailabilityImport;

CREATE TABLE IF NOT EXISTS IngramMicroAvailabilityImport (VendorSku VARCHAR(100), QtyAvailable INT);

CREATE TABLE IF NOT EXISTS DAndHProductCategoryImport (
  Code VARCHAR(100), LevelOneDescription VARCHAR(255), LevelTwoDescription VARCHAR(255), LevelThreeDescription VARCHAR(255));
CREATE TABLE IF NOT EXISTS IngramMicroProductCategoryImport LIKE DAndHProductCategoryImport;

-- the bulk file that ArbitechPriceAvailabilityFeed writes
CREATE TABLE IF NOT EXISTS ArbitechPriceAvailabilityImport (
  MfgName VARCHAR(255), MfgPartNo VARCHAR(255), VendorPartNo VARCHAR(100), PartDesc VARCHAR(1000), ListPrice DECIMAL(12,2),
  Liquidation VARCHAR(20), Map DECIMAL(12,2), Msrp DECIMAL(12,2), Upc VARCHAR(50), MarketingDesc TEXT, MasterCategory VARCHAR(255),
  SubCategory VARCHAR(255), EndOfLife VARCHAR(20), PartWeight DECIMAL(12,4), ShipWeight DECIMAL(12,4), PartLength DECIMAL(12,4),
  PartWidth DECIMAL(12,4), PartHeight DECIMAL(12,4), ShipVia VARCHAR(50), InventoryAmount INT, InventoryBackorder INT,
  InventoryBackorderDate VARCHAR(30));

-- Arbitech's bulk rows in the columns the other price and availability imports have
CREATE OR REPLACE VIEW ArbitechPriceAvailability AS
SELECT VendorPartNo AS VendorSku, MfgName, MfgPartNo, PartDesc AS Description, Upc,
       CONCAT_WS('.', MasterCategory, SubCategory) AS CategoryCode, CONCAT_WS(' / ', MasterCategory, SubCategory) AS Category,
       ListPrice AS Cost, InventoryAmount AS QtyAvailable
FROM ArbitechPriceAvailabilityImport;

-- The company's own orders, one for each marketplace order.
CREATE TABLE IF NOT EXISTS `Order` (
  OrderId INT AUTO_INCREMENT PRIMARY KEY,
  MarketplaceOrderId VARCHAR(100) NOT NULL,
  MarketplaceOrderSource VARCHAR(50) NULL,
  SalesChannelId INT NULL,
  Status VARCHAR(50) NOT NULL DEFAULT 'New',      -- New, then Processing once automatic order processing took it
  AssignedUserId INT NULL,                        -- the purchaser
  ShippingCost DECIMAL(12,2) NULL,                -- what the carriers invoiced
  IsBusinessOrder TINYINT(1) NOT NULL DEFAULT 0,
  OrderContactName VARCHAR(255) NULL,
  OrderContactPhone VARCHAR(50) NULL,
  CostEstimatedShippingTotal DECIMAL(12,2) NULL,  -- the shipping the vendors are expected to charge
  OrderDate DATETIME NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

-- Walmart purchase orders as the Orders API gives them. Status: Created, Unshipped, Partially Shipped, Shipped or
-- Cancelled, from the lines' statuses (Created, Acknowledged, Shipped, Cancelled).
CREATE TABLE IF NOT EXISTS WalmartOrder (
  WalmartOrderId INT AUTO_INCREMENT PRIMARY KEY,
  PurchaseOrderId VARCHAR(50) NOT NULL UNIQUE,
  CustomerOrderId VARCHAR(50) NULL,
  OrderDate DATETIME NOT NULL,
  Status VARCHAR(30) NOT NULL,
  ShipMethod VARCHAR(30) NULL,
  InternalOrderId INT NULL,
  PaymentAmount DECIMAL(12,2) NULL,               -- Walmart's payments of the order (the payment report)
  PaymentDate DATETIME NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);

CREATE TABLE IF NOT EXISTS WalmartOrderLine (
  WalmartOrderLineId INT AUTO_INCREMENT PRIMARY KEY,
  WalmartOrderId INT NOT NULL,
  LineNumber INT NOT NULL,
  MfgPartNo VARCHAR(100) NULL,
  Status VARCHAR(30) NOT NULL,
  QtyAmount INT NOT NULL,
  QtyUnitOfMeasure VARCHAR(20) NULL,
  ProductAmount DECIMAL(12,2) NOT NULL,
  EstimatedEarnings DECIMAL(12,2) NOT NULL,
  UNIQUE (WalmartOrderId, LineNumber),
  FOREIGN KEY (WalmartOrderId) REFERENCES WalmartOrder (WalmartOrderId)
);

-- The vendors' orders for the company's orders, and the packages they shipped.
CREATE TABLE IF NOT EXISTS VendorOrder (
  VendorOrderId INT AUTO_INCREMENT PRIMARY KEY,
  OrderId INT NOT NULL,
  VendorId INT NOT NULL,
  VendorPurchaseOrderId INT NULL,
  VendorOrderNo VARCHAR(50) NULL,
  Status VARCHAR(50) NULL,                        -- the vendor's: Submitted, Processing, Shipped, Cancelled
  ModifyDate DATETIME NULL
);

CREATE TABLE IF NOT EXISTS VendorOrderPackage (
  VendorOrderPackageId INT AUTO_INCREMENT PRIMARY KEY,
  VendorOrderId INT NOT NULL,
  TrackingNo VARCHAR(100) NULL,
  CarrierCode VARCHAR(50) NULL,
  CarrierDescription VARCHAR(100) NULL,
  ShipDate DATETIME NULL,
  EntryMethod VARCHAR(20) NULL,                   -- how it came: Email (the vendor's shipment notice), ...
  CreateDate DATETIME NULL,
  CreateUser INT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL,
  FOREIGN KEY (VendorOrderId) REFERENCES VendorOrder (VendorOrderId)
);

CREATE TABLE IF NOT EXISTS VendorOrderPackageItem (
  VendorOrderPackageItemId INT AUTO_INCREMENT PRIMARY KEY,
  VendorOrderPackageId INT NOT NULL,
  MfgPartNo VARCHAR(255) NULL,
  QtyShipped INT NULL,
  CreateDate DATETIME NULL,
  CreateUser INT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL,
  FOREIGN KEY (VendorOrderPackageId) REFERENCES VendorOrderPackage (VendorOrderPackageId)
);

-- The marketplace's carrier (airborne, fedex, ontrac, ups, usps, or other: the vendor's description) for each
-- vendor carrier code.
CREATE TABLE IF NOT EXISTS MarketplaceVendorCarrierXref (
  MarketplaceName VARCHAR(50) NOT NULL,
  VendorId INT NOT NULL,
  VendorCarrierCode VARCHAR(50) NOT NULL,
  VendorCarrierDescription VARCHAR(100) NULL,
  MarketplaceCarrierName VARCHAR(50) NOT NULL,
  PRIMARY KEY (MarketplaceName, VendorId, VendorCarrierCode)
);

CREATE OR REPLACE VIEW vMarketplaceVendorCarrierXref AS
SELECT MarketplaceName, VendorId, VendorCarrierCode, VendorCarrierDescription, MarketplaceCarrierName
FROM MarketplaceVendorCarrierXref;

-- The products the company lists on its sales channels, at its prices (ProductId: the catalog's product), and each
-- listing as a sales channel lists it: its price, stock and state there, and when each last changed.
CREATE TABLE IF NOT EXISTS ProductListing (
  ProductListingId INT AUTO_INCREMENT PRIMARY KEY,
  ProductId INT NULL,
  ProductParentId INT NULL,
  EtilizeProductId INT NULL,
  EtilizeCategoryId INT NULL,
  ProductListingStatusId INT NULL,
  MfgPartNo VARCHAR(255) NULL,
  StarRating DECIMAL(3,2) NULL,
  ReviewCount INT NULL,
  ListPrice DECIMAL(12,2) NOT NULL DEFAULT 0,
  Map DECIMAL(12,2) NULL,
  Msrp DECIMAL(12,2) NULL,
  StatusModifyDate DATETIME NULL,
  CreateDate DATETIME NULL,
  CreateUser INT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NULL
);

CREATE TABLE IF NOT EXISTS ProductListingStatus (
  ProductListingStatusId INT PRIMARY KEY,
  Description VARCHAR(50) NOT NULL,
  Active TINYINT(1) NOT NULL DEFAULT 1
);
INSERT IGNORE INTO ProductListingStatus (ProductListingStatusId, Description) VALUES (1, 'NEW'), (2, 'ACTIVE');

CREATE TABLE IF NOT EXISTS ProductListingSalesChannel (
  ProductListingSalesChannelId INT AUTO_INCREMENT PRIMARY KEY,
  ProductListingId INT NOT NULL,
  SalesChannelId INT NOT NULL,
  SourceProductId INT NULL,
  SellerSku VARCHAR(100) NULL,
  MarketplaceSku VARCHAR(100) NULL,
  ReferralFee DECIMAL(12,2) NULL,
  MarketplaceClassificationCode VARCHAR(255) NULL,
  MarketplaceProductClassificationId INT NULL,
  ListPrice DECIMAL(12,2) NOT NULL,
  Map DECIMAL(12,2) NULL,
  Msrp DECIMAL(12,2) NULL,
  Quantity INT NOT NULL,
  UnitCost DECIMAL(12,2) NULL,
  Active TINYINT(1) NOT NULL DEFAULT 1,
  ManualListing TINYINT(1) NOT NULL DEFAULT 0,
  AllowBackOrders TINYINT(1) NOT NULL DEFAULT 0,
  ProductListingStatusId INT NULL,
  StatusModifyDate DATETIME NULL,
  ProductListingStatusReasonId INT NULL,
  ListPriceModifyDate DATETIME NULL,
  QuantityModifyDate DATETIME NULL,
  ProductModifyDate DATETIME NULL,
  CreateDate DATETIME NULL,
  CreateUser INT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL,
  UNIQUE (ProductListingId, SalesChannelId)
);

-- The marketplaces' categories for the Etilize categories of the products.
CREATE TABLE IF NOT EXISTS MarketplaceProductClassification (
  MarketplaceProductClassificationId INT AUTO_INCREMENT PRIMARY KEY,
  MarketplaceId INT NOT NULL,
  EtilizeCategoryId INT NOT NULL,
  ClassificationCode VARCHAR(255) NOT NULL,
  ReferralFeePercent DECIMAL(5,2) NULL,
  UNIQUE (MarketplaceId, EtilizeCategoryId)
);

-- Listing errors a sales channel reported back.
CREATE TABLE IF NOT EXISTS ProductListingSalesChannelFeedError (
  ProductListingSalesChannelFeedErrorId INT AUTO_INCREMENT PRIMARY KEY,
  SalesChannelId INT NOT NULL,
  ProductListingId INT NOT NULL,
  ErrorMessage TEXT NULL,
  CreateDate DATETIME NOT NULL
);

-- The feeds sent to Walmart (DocumentId: Walmart's feed id), and the items Walmart did not take.
CREATE TABLE IF NOT EXISTS WalmartFeed (
  WalmartFeedId INT AUTO_INCREMENT PRIMARY KEY,
  FeedType VARCHAR(20) NOT NULL,
  DocumentId VARCHAR(100) NULL,
  LocalFileName VARCHAR(255) NULL,
  Status VARCHAR(20) NOT NULL,
  SubmissionDate DATETIME NOT NULL,
  ItemsReceived INT NULL,
  ItemsProcessing INT NULL,
  ItemsFailed INT NULL,
  ItemsSucceeded INT NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

CREATE TABLE IF NOT EXISTS WalmartFeedError (
  WalmartFeedErrorId INT AUTO_INCREMENT PRIMARY KEY,
  WalmartFeedId INT NOT NULL,
  Sku VARCHAR(100) NULL,
  ErrorType VARCHAR(100) NULL,
  Code VARCHAR(100) NULL,
  Field VARCHAR(100) NULL,
  Description TEXT NULL,
  CreateDate DATETIME NOT NULL,
  FOREIGN KEY (WalmartFeedId) REFERENCES WalmartFeed (WalmartFeedId)
);

-- The storefronts the company sells through, and the reasons a listing is not listed.
CREATE TABLE IF NOT EXISTS SalesChannel (
  SalesChannelId INT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL UNIQUE,
  MarketplaceId INT NULL,
  Active TINYINT(1) NOT NULL DEFAULT 1,
  ChannelAdvisor TINYINT(1) NOT NULL DEFAULT 0    -- listed through ChannelAdvisor
);

CREATE TABLE IF NOT EXISTS ProductListingStatusReason (
  ProductListingStatusReasonId INT AUTO_INCREMENT PRIMARY KEY,
  Description VARCHAR(255) NOT NULL
);

-- Walmart's item report (its bulk file, in this column order), and the price and stock changes it shows Walmart lacks.
CREATE TABLE IF NOT EXISTS WalmartItemReport (
  PartnerId VARCHAR(50), Sku VARCHAR(100), ProductName VARCHAR(500), ProductCategory VARCHAR(255), Price DECIMAL(12,2),
  Currency VARCHAR(10), PublishStatus VARCHAR(50), StatusChangeReason VARCHAR(500), LifecycleStatus VARCHAR(50), InventoryCount INT,
  ShipMethods VARCHAR(255), WalmartProductId VARCHAR(50), ItemId VARCHAR(50), Gtin VARCHAR(50), Upc VARCHAR(50),
  PrimaryImageUrl VARCHAR(1000), ShelfName VARCHAR(500), PrimaryCategoryPath VARCHAR(1000), OfferStartDate VARCHAR(30),
  OfferEndDate VARCHAR(30), ItemCreationDate VARCHAR(30), ItemLastUpdated VARCHAR(30), ItemPageUrl VARCHAR(1000),
  ReviewsCount VARCHAR(20), AverageRating VARCHAR(20), Searchable VARCHAR(10));

CREATE TABLE IF NOT EXISTS WalmartItemReportUpdate (
  WalmartItemReportUpdateId INT AUTO_INCREMENT PRIMARY KEY,
  UpdateType VARCHAR(20) NOT NULL,
  ProductListingId INT NOT NULL,
  ListPrice DECIMAL(12,2) NOT NULL,
  Map DECIMAL(12,2) NULL,
  Msrp DECIMAL(12,2) NULL,
  Quantity INT NOT NULL,
  PublishStatus VARCHAR(50) NULL,
  StatusChangeReason VARCHAR(500) NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);

INSERT IGNORE INTO ProductListingStatusReason (ProductListingStatusReasonId, Description) VALUES
  (1, 'Marketplace Match Not Found'), (2, 'Undefined Marketplace Classification'), (3, 'Unable to populate Listing details');

-- Amazon orders and their items as the MWS Orders API last gave them.
CREATE TABLE IF NOT EXISTS AmazonOrderNew (
  AmazonOrderNewId INT AUTO_INCREMENT PRIMARY KEY,
  AmazonOrderId VARCHAR(50) NOT NULL UNIQUE,
  PurchaseDate DATETIME NOT NULL,
  LastUpdateDate DATETIME NOT NULL,
  OrderStatus VARCHAR(30) NOT NULL,
  FulfillmentChannel VARCHAR(10) NULL,
  ShipServiceLevel VARCHAR(100) NULL,
  OrderTotal DECIMAL(12,2) NULL,
  BuyerName VARCHAR(255) NULL,
  MarketplaceId VARCHAR(30) NULL,
  InternalOrderId INT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);

CREATE TABLE IF NOT EXISTS AmazonOrderLineNew (
  AmazonOrderLineId INT AUTO_INCREMENT PRIMARY KEY,
  AmazonOrderNewId INT NOT NULL,
  OrderItemId VARCHAR(50) NOT NULL,
  SellerSku VARCHAR(100) NULL,
  Asin VARCHAR(20) NULL,
  Title VARCHAR(500) NULL,
  QuantityOrdered INT NOT NULL,
  QuantityShipped INT NOT NULL,
  ItemPrice DECIMAL(12,2) NULL,
  UnitPrice DECIMAL(12,2) NULL,                   -- per unit: the item's price and tax, its shipping and shipping tax
  UnitTax DECIMAL(12,2) NULL,
  ShippingPrice DECIMAL(12,2) NULL,
  ShippingTax DECIMAL(12,2) NULL,
  UNIQUE (AmazonOrderNewId, OrderItemId),
  FOREIGN KEY (AmazonOrderNewId) REFERENCES AmazonOrderNew (AmazonOrderNewId)
);

-- The marketplace reports fetched on a schedule, with their pending requests, and the feeds submitted to Amazon.
CREATE TABLE IF NOT EXISTS MarketplaceReportRequest (
  MarketplaceReportRequestId INT AUTO_INCREMENT PRIMARY KEY,
  MarketplaceId INT NOT NULL,
  Active TINYINT(1) NOT NULL DEFAULT 1,
  ReportType VARCHAR(100) NOT NULL,
  BaseFileName VARCHAR(255) NOT NULL,
  Frequency VARCHAR(20) NOT NULL,
  DailyRunMinutes INT NOT NULL DEFAULT 0,
  DailyRunWindow INT NOT NULL DEFAULT 0,
  IntervalMinutes INT NOT NULL DEFAULT 0,
  RequestStatus VARCHAR(30) NULL,
  RequestId VARCHAR(50) NULL,
  RequestDate DATETIME NULL,
  ReportId VARCHAR(50) NULL,
  ReceiveDate DATETIME NULL,
  LastMarketplaceStatus VARCHAR(30) NULL,
  LastMarketplaceStatusCheckDate DATETIME NULL,
  ElapsedProcessMinutes INT NOT NULL DEFAULT 0,
  RequestCount INT NOT NULL DEFAULT 0,
  MaxProcessMinutes INT NOT NULL DEFAULT 0,
  MinProcessMinutes INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS AmazonFeed (
  AmazonFeedId INT AUTO_INCREMENT PRIMARY KEY,
  FeedId VARCHAR(50) NULL,
  FeedType VARCHAR(100) NOT NULL,
  FeedProcessingStatus VARCHAR(30) NOT NULL,
  LocalFileName VARCHAR(255) NULL,
  SubmittedDate DATETIME NULL,
  ProcessedDate DATETIME NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NOT NULL
);

-- A marketplace's carrier code, name and ship method for each vendor carrier code (Amazon's tracking feed).
CREATE TABLE IF NOT EXISTS MarketplaceCarrierXref (
  MarketplaceId INT NOT NULL,
  VendorCarrierCode VARCHAR(50) NOT NULL,
  MarketplaceCarrierCode VARCHAR(50) NOT NULL,
  MarketplaceCarrierName VARCHAR(100) NULL,
  MarketplaceShipMethod VARCHAR(100) NULL,
  PRIMARY KEY (MarketplaceId, VendorCarrierCode)
);

-- The marketplaces, and each listing's match on its marketplace (Amazon: the ASIN and listing id) with how sure it is.
CREATE TABLE IF NOT EXISTS Marketplace (
  MarketplaceId INT PRIMARY KEY,
  Name VARCHAR(50) NOT NULL UNIQUE
);
INSERT IGNORE INTO Marketplace (MarketplaceId, Name) VALUES (1, 'Amazon'), (3, 'Walmart');

CREATE TABLE IF NOT EXISTS MarketplaceProductListingStatus (
  MarketplaceProductListingStatusId INT PRIMARY KEY,
  StatusName VARCHAR(30) NOT NULL,
  Active TINYINT(1) NOT NULL DEFAULT 1
);
INSERT IGNORE INTO MarketplaceProductListingStatus (MarketplaceProductListingStatusId, StatusName) VALUES
  (1, 'NEW'), (2, 'UNVERIFIED'), (3, 'VERIFIED'), (4, 'ERROR'), (5, 'REJECTED'), (6, 'REVIEW'), (7, 'DELETED');

CREATE TABLE IF NOT EXISTS OverrideReason (
  OverrideReasonId INT PRIMARY KEY,
  OverrideIssue VARCHAR(100) NOT NULL
);
INSERT IGNORE INTO OverrideReason (OverrideReasonId, OverrideIssue) VALUES (1, 'Unable to find Marketplace Sku'), (2, 'Incomplete Listing');

CREATE TABLE IF NOT EXISTS MarketplaceProductListingSource (
  SourceId INT PRIMARY KEY,
  SourceDescription VARCHAR(100) NOT NULL
);
INSERT IGNORE INTO MarketplaceProductListingSource (SourceId, SourceDescription) VALUES
  (1, 'User Entered'), (2, 'Marketplace Default Matching'), (3, 'Warehouse'), (4, 'Marketplace Search');

CREATE TABLE IF NOT EXISTS MarketplaceProductListingXref (
  MarketplaceProductListingXrefId INT AUTO_INCREMENT PRIMARY KEY,
  MarketplaceId INT NOT NULL,
  ProductListingSalesChannelId INT NOT NULL,
  MarketplaceSku VARCHAR(100) NULL,
  MarketplaceListingId VARCHAR(100) NULL,
  MarketplaceProductListingStatusId INT NOT NULL,
  OverrideReasonId INT NULL,
  ExcludeReason VARCHAR(255) NULL,
  SourceId INT NOT NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

CREATE OR REPLACE VIEW vMarketplaceProductListingXref AS
SELECT x.MarketplaceProductListingXrefId, l.ProductParentId, x.MarketplaceId, x.MarketplaceSku, x.MarketplaceListingId, s.StatusName,
       src.SourceDescription, x.CreateDate
FROM MarketplaceProductListingXref x
JOIN MarketplaceProductListingStatus s ON s.MarketplaceProductListingStatusId = x.MarketplaceProductListingStatusId
JOIN MarketplaceProductListingSource src ON src.SourceId = x.SourceId
LEFT JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId
LEFT JOIN ProductListing l ON l.ProductListingId = c.ProductListingId;

CREATE OR REPLACE VIEW vProductListing AS
SELECT c.ProductListingSalesChannelId, l.ProductParentId, c.SalesChannelId, c.SellerSku, l.MfgPartNo, c.SourceProductId, x.MarketplaceProductListingXrefId, x.MarketplaceSku,
       src.SourceDescription AS MarketplaceProductListingSource, s.StatusName AS MarketplaceProductListingStatus
FROM ProductListingSalesChannel c
JOIN ProductListing l ON l.ProductListingId = c.ProductListingId
LEFT JOIN MarketplaceProductListingXref x ON x.ProductListingSalesChannelId = c.ProductListingSalesChannelId
LEFT JOIN MarketplaceProductListingStatus s ON s.MarketplaceProductListingStatusId = x.MarketplaceProductListingStatusId
LEFT JOIN MarketplaceProductListingSource src ON src.SourceId = x.SourceId;

-- Amazon's reports as AmazonReportPickup saves them (tab-delimited, header row first, these columns in order).
CREATE TABLE IF NOT EXISTS AmazonAllListingsReport (
  ItemName VARCHAR(500), ListingId VARCHAR(50), SellerSku VARCHAR(100), Price DECIMAL(12,2), Quantity INT, ItemCondition VARCHAR(10),
  Asin VARCHAR(20), Status VARCHAR(20));
CREATE TABLE IF NOT EXISTS AmazonReferralFeeReport (
  SellerSku VARCHAR(100), Asin VARCHAR(20), Price DECIMAL(12,2), EstimatedReferralFeePerUnit DECIMAL(12,2));
CREATE TABLE IF NOT EXISTS AmazonUnshippedOrdersReport (
  AmazonOrderId VARCHAR(50), OrderItemId VARCHAR(50), Sku VARCHAR(100), QuantityPurchased INT, QuantityShipped INT, QuantityToShip INT);

-- The manufacturer names a marketplace's brands stand for, the product searches on a marketplace, and the attributes
-- (such as Brand) the matched marketplace listings are to have.
CREATE TABLE IF NOT EXISTS MarketplaceMfgNameReference (
  MarketplaceId INT NOT NULL,
  Brand VARCHAR(255) NOT NULL,
  MfgName VARCHAR(255) NOT NULL,
  PRIMARY KEY (MarketplaceId, Brand, MfgName)
);

CREATE TABLE IF NOT EXISTS MarketplaceProductListingSearch (
  MarketplaceProductListingSearchId INT AUTO_INCREMENT PRIMARY KEY,
  ProductParentId INT NOT NULL,
  SourceId INT NOT NULL,
  SearchDate DATETIME NOT NULL,
  Status VARCHAR(50) NULL,
  ResponseError TEXT NULL,
  NumberOfProducts INT NOT NULL,
  NumberOfBundles INT NOT NULL,
  NumberMatched INT NOT NULL
);

CREATE TABLE IF NOT EXISTS MarketplaceAttribute (
  MarketplaceId INT NOT NULL,
  AttributeName VARCHAR(100) NOT NULL,
  PRIMARY KEY (MarketplaceId, AttributeName)
);
INSERT IGNORE INTO MarketplaceAttribute (MarketplaceId, AttributeName) VALUES (1, 'Brand');

CREATE TABLE IF NOT EXISTS MarketplaceListingAttribute (
  MarketplaceId INT NOT NULL,
  MarketplaceSku VARCHAR(100) NOT NULL,
  AttributeName VARCHAR(100) NOT NULL,
  AttributeValue VARCHAR(500) NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL,
  PRIMARY KEY (MarketplaceId, MarketplaceSku, AttributeName)
);

-- Vendor orders: AutomaticOrderProcessing, VendorOrderSubmissionRetry, VendorOrdersStatusUpdate,
-- VendorOrderTrackingUpdate (the company's integration service sends them to the vendors), ProductCarrierShipWeightUpdate.
-- A purchase order takes the status of its vendor order lines that ranks first (PriorityRanking).
CREATE TABLE IF NOT EXISTS OrderStatus (
  OrderStatusId INT PRIMARY KEY,
  Description VARCHAR(50) NOT NULL UNIQUE,
  IncludeInAnalytics TINYINT(1) NOT NULL DEFAULT 1,
  PriorityRanking INT NULL
);
INSERT IGNORE INTO OrderStatus (OrderStatusId, Description, IncludeInAnalytics, PriorityRanking) VALUES
  (1, 'Awaiting Vendor Submission', 1, 2), (2, 'Submitted to Vendor', 1, 4), (3, 'Shipped', 1, 5), (4, 'Cancelled', 0, 6),
  (5, 'Awaiting Vendor Confirmation', 1, 3), (6, 'Vendor Issue', 1, 1);

-- The company's purchase order to a vendor for its order
CREATE TABLE IF NOT EXISTS VendorPurchaseOrder (
  VendorPurchaseOrderId INT AUTO_INCREMENT PRIMARY KEY,
  OrderId INT NOT NULL,
  VendorId INT NOT NULL,
  PurchaseOrderNo VARCHAR(50) NOT NULL,
  OrderStatusId INT NOT NULL,
  VendorAccountId INT NULL,
  RequestXml MEDIUMTEXT NULL,                     -- the request sent to the vendor (XML, CSV or text, as the vendor takes it)
  RequestXmlDate DATETIME NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

CREATE TABLE IF NOT EXISTS OrderNote (
  OrderNoteId INT AUTO_INCREMENT PRIMARY KEY,
  OrderId INT NOT NULL,
  NoteType VARCHAR(50) NOT NULL,
  NoteText VARCHAR(2000) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);

-- The purchasers working on a marketplace's orders on a day
CREATE TABLE IF NOT EXISTS MarketplaceResourceSchedule (
  MarketplaceId INT NOT NULL,
  AssignedUserId INT NOT NULL,
  ScheduleDate DATE NOT NULL,
  ResourceActive INT NOT NULL DEFAULT 1,
  PRIMARY KEY (MarketplaceId, AssignedUserId, ScheduleDate)
);

-- The company's own web store (BuyCALVINO): a customer may have a purchaser of their own
CREATE TABLE IF NOT EXISTS Cart3DCustomer (
  Cart3DCustomerId INT AUTO_INCREMENT PRIMARY KEY,
  CustomerId INT NULL UNIQUE,                     -- the store's
  AssignedUserId INT NULL,
  SalesPerson VARCHAR(200) NULL,                  -- the sales rep the store shows
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);
CREATE TABLE IF NOT EXISTS Cart3DOrder (
  Cart3DOrderId INT PRIMARY KEY,
  CustomerId INT NOT NULL,
  InvoiceNo INT NOT NULL DEFAULT 0,
  OrderDate DATETIME NULL,
  OrderStatus VARCHAR(50) NULL,                   -- the store's status name (New, In Process, Shipped, Canceled...)
  OrderAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
  IpAddress VARCHAR(50) NULL,
  OrderChannel VARCHAR(20) NULL,                  -- web, or phone when a sales person took it
  PaymentMethod VARCHAR(50) NULL,
  PaymentGateway VARCHAR(50) NULL,
  TransactionId VARCHAR(100) NULL,
  AvsResponseCode VARCHAR(10) NULL,
  Cvv2ResponseCode VARCHAR(10) NULL,
  CardName VARCHAR(100) NULL,
  CardNumber VARCHAR(30) NULL,                    -- masked by the store
  CardExpirationMonth INT NULL,
  CardExpirationYear INT NULL,
  BillingAddress1 VARCHAR(255) NULL,
  BillingAddress2 VARCHAR(255) NULL,
  BillingCity VARCHAR(100) NULL,
  BillingState VARCHAR(50) NULL,
  BillingZipCode VARCHAR(20) NULL,
  BillingPhoneNumber VARCHAR(50) NULL,
  BillingEmail VARCHAR(255) NULL,
  ShipToFullName VARCHAR(200) NULL,
  ShipmentAddress1 VARCHAR(255) NULL,
  ShipmentAddress2 VARCHAR(255) NULL,
  ShipmentCity VARCHAR(100) NULL,
  ShipmentState VARCHAR(50) NULL,
  ShipmentZipCode VARCHAR(20) NULL,
  InternalOrderId INT NULL,
  AssignedUserId INT NULL,
  CreateDate DATETIME NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL,
  CustomerName VARCHAR(200) NULL,
  CustomerEmail VARCHAR(200) NULL,
  EstimatedDeliveryDate DATETIME NULL,
  ReviewRequestSubmitDate DATETIME NULL
);

-- ReturnsProcessor, EcommProfitabilityTests
-- The lines of the company's orders: the catalog product sold, at what price and cost.
CREATE TABLE IF NOT EXISTS OrderLine (
  OrderLineId INT AUTO_INCREMENT PRIMARY KEY,
  OrderId INT NOT NULL,
  ProductParentId INT NULL,
  Quantity INT NOT NULL,
  UnitPrice DECIMAL(12,2) NOT NULL,
  UnitCost DECIMAL(12,2) NULL,
  OrderStatusId INT NULL,                         -- the line's (none: as the order)
  VendorPurchaseOrderId INT NULL                  -- the purchase order it is bought on
);

-- The support tickets (Zendesk; ZendeskCreateDate in UTC), with the sales channel and orders they are about.
CREATE TABLE IF NOT EXISTS Ticket (
  TicketId INT AUTO_INCREMENT PRIMARY KEY,
  Subject VARCHAR(500) NOT NULL,
  Description TEXT NOT NULL,
  SalesChannelId INT NULL,
  MarketplaceOrderId VARCHAR(100) NULL,
  InternalOrderId INT NULL,
  ZendeskCreateDate DATETIME NOT NULL,
  ZendeskTicketId BIGINT NULL UNIQUE,
  ZendeskTicketUrl VARCHAR(500) NULL,
  Status VARCHAR(30) NULL,
  AssigneeId BIGINT NULL,
  RequesterId BIGINT NULL,
  FromAddress VARCHAR(255) NULL,
  ZendeskUpdateDate DATETIME NULL,                -- UTC
  ModifyDate DATETIME NULL
);

-- Newegg's order items.
CREATE TABLE IF NOT EXISTS NeweggOrderLine (
  NeweggOrderLineId INT AUTO_INCREMENT PRIMARY KEY,
  NeweggOrderId VARCHAR(50) NOT NULL,
  SellerPartNo VARCHAR(100) NULL,
  NeweggItemNo VARCHAR(50) NULL,
  MfgPartNo VARCHAR(255) NULL,
  UpcCode VARCHAR(50) NULL,
  Description VARCHAR(500) NULL,
  OrderedQty INT NOT NULL DEFAULT 0,
  ShippedQty INT NOT NULL DEFAULT 0,
  UnitPrice DECIMAL(12,2) NOT NULL DEFAULT 0,
  ExtendUnitPrice DECIMAL(12,2) NOT NULL DEFAULT 0,
  UnitShippingCharge DECIMAL(12,2) NOT NULL DEFAULT 0,
  ExtendShippingCharge DECIMAL(12,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 0,
  StatusDescription VARCHAR(50) NULL,
  EstimatedEarnings DECIMAL(12,2) NOT NULL DEFAULT 0,
  CreateDate DATETIME NULL,
  ModifyDate DATETIME NULL
);

-- Order adjustments (returns): the marketplace's reference (RMA number), the return shipments, the items returned
-- with the amounts the marketplace adjusts, and the marketplaces' reasons.
CREATE TABLE IF NOT EXISTS OrderAdjustmentType (
  OrderAdjustmentTypeId INT PRIMARY KEY,
  Description VARCHAR(50) NOT NULL UNIQUE
);
INSERT IGNORE INTO OrderAdjustmentType (OrderAdjustmentTypeId, Description) VALUES (1, 'Return');

CREATE TABLE IF NOT EXISTS OrderAdjustmentReason (
  OrderAdjustmentReasonId INT PRIMARY KEY,
  MarketplaceId INT NOT NULL,
  OrderAdjustmentTypeId INT NOT NULL,
  MarketplaceReason VARCHAR(255) NOT NULL
);
INSERT IGNORE INTO OrderAdjustmentReason (OrderAdjustmentReasonId, MarketplaceId, OrderAdjustmentTypeId, MarketplaceReason) VALUES
  (1, 1, 1, 'Item defective or doesn''t work'), (2, 1, 1, 'No longer needed'), (3, 1, 1, 'Bought by mistake'), (4, 1, 1, 'Wrong item was sent');

CREATE TABLE IF NOT EXISTS OrderAdjustment (
  OrderAdjustmentId INT AUTO_INCREMENT PRIMARY KEY,
  MarketplaceId INT NOT NULL,
  MarketplaceOrderId VARCHAR(100) NULL,
  MarketplaceReferenceId VARCHAR(100) NULL,
  OrderId INT NOT NULL,
  OrderAdjustmentTypeId INT NOT NULL,
  Source VARCHAR(50) NOT NULL,
  RequestedDate DATETIME NOT NULL,
  Status VARCHAR(30) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL,
  FOREIGN KEY (OrderAdjustmentTypeId) REFERENCES OrderAdjustmentType (OrderAdjustmentTypeId)
);

CREATE TABLE IF NOT EXISTS OrderAdjustmentShipment (
  OrderAdjustmentShipmentId INT AUTO_INCREMENT PRIMARY KEY,
  OrderAdjustmentId INT NOT NULL,
  ShippingCarrier VARCHAR(100) NULL,
  TrackingNo VARCHAR(100) NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL,
  FOREIGN KEY (OrderAdjustmentId) REFERENCES OrderAdjustment (OrderAdjustmentId)
);

CREATE TABLE IF NOT EXISTS OrderAdjustmentAmount (
  OrderAdjustmentAmountId INT AUTO_INCREMENT PRIMARY KEY,
  ItemAmount DOUBLE NOT NULL,
  ShippingAmount DOUBLE NOT NULL,
  ItemTaxAmount DOUBLE NOT NULL,
  ShippingTaxAmount DOUBLE NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);

CREATE TABLE IF NOT EXISTS OrderAdjustmentItem (
  OrderAdjustmentItemId INT AUTO_INCREMENT PRIMARY KEY,
  OrderAdjustmentId INT NOT NULL,
  OrderAdjustmentTypeId INT NOT NULL,
  MarketplaceLineId VARCHAR(50) NULL,
  OrderLineId INT NULL,
  ReturnQty INT NULL,
  MarketplaceReason VARCHAR(1000) NULL,
  OrderAdjustmentReasonId INT NULL,
  MarketplaceAdjustmentAmountId INT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL,
  FOREIGN KEY (OrderAdjustmentId) REFERENCES OrderAdjustment (OrderAdjustmentId),
  FOREIGN KEY (MarketplaceAdjustmentAmountId) REFERENCES OrderAdjustmentAmount (OrderAdjustmentAmountId)
);

-- The report runs, the order tests of a report (report 1: the ecommerce order profitability tests; an order fails a
-- test when its margin is below MinMarginPercent of its revenue), and the failures found, with their status.
CREATE TABLE IF NOT EXISTS ReportRun (
  ReportRunId INT AUTO_INCREMENT PRIMARY KEY,
  ReportId INT NOT NULL,
  RunDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS OrderTest (
  OrderTestId INT PRIMARY KEY,
  ReportId INT NOT NULL,
  Name VARCHAR(100) NOT NULL,
  MinMarginPercent DECIMAL(5,2) NOT NULL,
  AssignedUserId INT NULL,
  Active TINYINT(1) NOT NULL DEFAULT 1
);
INSERT IGNORE INTO OrderTest (OrderTestId, ReportId, Name, MinMarginPercent) VALUES
  (1, 1, 'Order cost exceeds revenue', 0), (2, 1, 'Order margin below 10%', 10);

CREATE TABLE IF NOT EXISTS ResultStatus (
  ResultStatusId INT PRIMARY KEY,
  StatusName VARCHAR(30) NOT NULL
);
INSERT IGNORE INTO ResultStatus (ResultStatusId, StatusName) VALUES (1, 'Open'), (2, 'Pending'), (3, 'Closed - Resolved'), (5, 'Reopened');

CREATE TABLE IF NOT EXISTS OrderTestRunResult (
  OrderTestRunResultId INT AUTO_INCREMENT PRIMARY KEY,
  ReportRunId INT NOT NULL,
  OrderTestId INT NOT NULL,
  ResultStatusId INT NOT NULL,
  OrderId INT NOT NULL,
  VendorPurchaseOrderId INT NULL,
  VendorOrderId INT NULL,
  ResultDescription VARCHAR(1000) NOT NULL,
  AssignedUserId INT NULL,
  Notes TEXT NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL,
  FOREIGN KEY (ReportRunId) REFERENCES ReportRun (ReportRunId),
  FOREIGN KEY (OrderTestId) REFERENCES OrderTest (OrderTestId),
  FOREIGN KEY (ResultStatusId) REFERENCES ResultStatus (ResultStatusId)
);

CREATE OR REPLACE VIEW vOrderTestResult AS
SELECT r.OrderTestRunResultId, r.ReportRunId, r.OrderId, r.OrderTestId, r.ResultDescription, s.StatusName, r.AssignedUserId
FROM OrderTestRunResult r JOIN ResultStatus s ON s.ResultStatusId = r.ResultStatusId;

-- FileUploadProcessor
-- The files users upload (their rows are staged in the FileUploadXxx table of the upload's type) and the errors found
-- in them. FileUploadProcessing takes the uploads in Status 'Pending'.

CREATE TABLE IF NOT EXISTS FileUploadType (
  FileUploadTypeId INT PRIMARY KEY,
  TypeCode VARCHAR(50) NOT NULL UNIQUE,
  Description VARCHAR(255) NOT NULL
);

INSERT IGNORE INTO FileUploadType (FileUploadTypeId, TypeCode, Description) VALUES
  (1, 'UPSInvoice', 'UPS Invoice'), (2, 'FedExInvoice', 'FedEx Invoice'), (3, 'WalmartPaymentReport', 'Walmart Payment Report'),
  (4, 'SettlementAz', 'Amazon Settlement'), (5, 'SettlementAzStandard', 'Amazon Settlement (Standard)'),
  (6, 'CreditApprovalDLL', 'DLL Credit Approvals'), (7, 'CreditApprovalGE', 'GE Credit Approvals'), (8, 'VendorInvoice', 'Vendor Invoices');

CREATE TABLE IF NOT EXISTS FileUpload (
  FileUploadId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadTypeId INT NOT NULL,
  FileName VARCHAR(255) NOT NULL,
  UploadDate DATETIME NOT NULL,
  Status VARCHAR(50) NOT NULL,
  TotalRecords INT NULL,
  TotalErrors INT NULL,
  TotalUpdates INT NULL,
  TotalInserts INT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL,
  FOREIGN KEY (FileUploadTypeId) REFERENCES FileUploadType (FileUploadTypeId)
);

CREATE TABLE IF NOT EXISTS FileUploadError (
  FileUploadErrorId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  ReferenceNo VARCHAR(50) NULL,
  Error TEXT NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);

-- Staged rows of the uploads, one table per type.
CREATE TABLE IF NOT EXISTS FileUploadUPSInvoice (
  FileUploadUPSInvoiceId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  InvoiceNo VARCHAR(50) NOT NULL,
  TrackingNo VARCHAR(100) NOT NULL,
  ShipmentDate VARCHAR(8) NULL,                        -- yyyyMMdd
  RecipientCity VARCHAR(100) NULL,
  RecipientState VARCHAR(50) NULL,
  NetAmount DECIMAL(12,2) NOT NULL                     -- one charge line; a shipment has several
);

CREATE TABLE IF NOT EXISTS FileUploadFedExInvoice (
  FileUploadFedExInvoiceId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  InvoiceNo VARCHAR(50) NOT NULL,
  TrackingNo VARCHAR(100) NOT NULL,
  ShipmentDate VARCHAR(8) NULL,                        -- yyyyMMdd
  RecipientCompany VARCHAR(100) NULL,
  RecipientCity VARCHAR(100) NULL,
  RecipientState VARCHAR(50) NULL,
  ShipperCompany VARCHAR(100) NULL,
  OrigReference2 VARCHAR(100) NULL,
  OrigReference3 VARCHAR(100) NULL,
  CustReference VARCHAR(100) NULL,
  NetCharge DECIMAL(12,2) NOT NULL
);

CREATE TABLE IF NOT EXISTS FileUploadWalmartPayment (
  FileUploadWalmartPaymentId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  PurchaseOrderId VARCHAR(50) NOT NULL,
  PaymentDate DATETIME NULL,
  Amount DECIMAL(12,2) NOT NULL
);

CREATE TABLE IF NOT EXISTS FileUploadAmazonSettlement (
  FileUploadAmazonSettlementId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  SettlementId VARCHAR(50) NULL,
  OrderId VARCHAR(50) NULL,
  TransactionType VARCHAR(50) NULL,
  Sku VARCHAR(100) NULL,
  QuantityPurchased INT NULL,
  PostedDate DATETIME NULL,
  AmountType VARCHAR(100) NULL,
  AmountDescription VARCHAR(100) NULL,
  Amount DECIMAL(12,2) NULL
);

CREATE TABLE IF NOT EXISTS FileUploadCreditApprovalDll (
  FileUploadCreditApprovalDllId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  VendorName VARCHAR(100) NULL,
  Po VARCHAR(50) NULL,
  AmountRequested DECIMAL(12,2) NULL,
  AmountAvailable DECIMAL(12,2) NULL,
  Status VARCHAR(10) NULL,                             -- a(pproved), p(ending), d(eclined), c(ancelled)
  ApprovalNumber VARCHAR(50) NULL,
  ExpirationDate DATETIME NULL,
  Source VARCHAR(100) NULL
);

CREATE TABLE IF NOT EXISTS FileUploadCreditApprovalGe (
  FileUploadCreditApprovalGeId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  VendorName VARCHAR(100) NULL,
  Po VARCHAR(50) NULL,
  ReferenceId VARCHAR(50) NULL,
  OriginalAmount DECIMAL(12,2) NULL,
  OpenAmount DECIMAL(12,2) NULL,
  Status VARCHAR(20) NULL,                             -- approved, held, rejected
  PreauthorizeRequest VARCHAR(20) NULL,
  ExpiryDays INT NULL,
  ApprovalNumber VARCHAR(50) NOT NULL DEFAULT '',
  ApprovalDate DATETIME NULL,
  RequestedBy VARCHAR(100) NULL
);

CREATE TABLE IF NOT EXISTS FileUploadVendorInvoice (
  FileUploadVendorInvoiceId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  VendorName VARCHAR(100) NULL,
  InvoiceNo VARCHAR(50) NULL,
  ReferencePoNo VARCHAR(50) NULL,
  InvoiceDate DATETIME NULL,
  DueDate DATETIME NULL,
  InvoiceAmount DECIMAL(12,2) NULL,
  InvoiceType VARCHAR(20) NULL
);

-- The carriers' invoices: one row per invoice and tracking number, each with its reconciliation row, which links the
-- shipment to the order it was for (an Ecomm order and vendor order, or a CNET purchase order and document).
CREATE TABLE IF NOT EXISTS CarrierInvoiceReconciliation (
  CarrierInvoiceReconciliationId INT AUTO_INCREMENT PRIMARY KEY,
  Carrier VARCHAR(20) NOT NULL,
  InvoiceNo VARCHAR(50) NOT NULL,
  TrackingNo VARCHAR(100) NOT NULL,
  ShippingCost DECIMAL(12,2) NOT NULL,
  FileUploadId INT NOT NULL,
  SourceType VARCHAR(20) NULL,                         -- Ecomm, CNET
  InternalOrderId INT NULL,
  VendorOrderId INT NULL,
  CnetPurchaseOrderId INT NULL,
  CnetDocumentId INT NULL,
  Comments VARCHAR(500) NULL,
  ManualMatch TINYINT(1) NOT NULL DEFAULT 0,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL,
  UNIQUE (Carrier, InvoiceNo, TrackingNo)
);

CREATE TABLE IF NOT EXISTS UPSInvoiceMaster (
  UPSInvoiceMasterId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  InvoiceNo VARCHAR(50) NOT NULL,
  TrackingNo VARCHAR(100) NOT NULL,
  ShipmentDate VARCHAR(8) NULL,
  RecipientCity VARCHAR(100) NULL,
  RecipientState VARCHAR(50) NULL,
  NetAmount DECIMAL(12,2) NOT NULL,
  CarrierInvoiceReconciliationId INT NULL,
  UNIQUE (InvoiceNo, TrackingNo)
);

CREATE TABLE IF NOT EXISTS FedExInvoice (
  FedExInvoiceId INT AUTO_INCREMENT PRIMARY KEY,
  FileUploadId INT NOT NULL,
  InvoiceNo VARCHAR(50) NOT NULL,
  TrackingNo VARCHAR(100) NOT NULL,
  ShipmentDate VARCHAR(8) NULL,
  RecipientCompany VARCHAR(100) NULL,
  RecipientCity VARCHAR(100) NULL,
  RecipientState VARCHAR(50) NULL,
  ShipperCompany VARCHAR(100) NULL,
  OrigReference2 VARCHAR(100) NULL,
  OrigReference3 VARCHAR(100) NULL,
  CustReference VARCHAR(100) NULL,
  NetCharge DECIMAL(12,2) NOT NULL,
  CarrierInvoiceReconciliationId INT NULL,
  UNIQUE (InvoiceNo, TrackingNo)
);

-- CNET (the other order system): its purchase orders, with their document and the tracking number they shipped with.
CREATE TABLE IF NOT EXISTS CnetPurchaseOrder (
  CnetPurchaseOrderId INT PRIMARY KEY,
  CnetDocumentId INT NOT NULL,
  PurchaseOrderNo VARCHAR(50) NOT NULL,
  TrackingNo VARCHAR(100) NULL,
  SupplierName VARCHAR(100) NULL,
  PurchaseOrderDate DATETIME NULL,
  Subtotal DECIMAL(12,2) NULL,
  Shipping DECIMAL(12,2) NULL,
  Tax DECIMAL(12,2) NULL,
  Status VARCHAR(20) NULL,
  Deleted TINYINT(1) NOT NULL DEFAULT 0,
  ModifyDate DATETIME NULL
);

-- The company's orders: ship-to addresses, and the shipping cost the carriers invoiced.
CREATE TABLE IF NOT EXISTS OrderAddress (
  OrderAddressId INT AUTO_INCREMENT PRIMARY KEY,
  OrderId INT NOT NULL,
  ShipTo TINYINT(1) NOT NULL DEFAULT 0,
  Address1 VARCHAR(255) NULL,
  Address2 VARCHAR(255) NULL,
  Address3 VARCHAR(255) NULL,
  City VARCHAR(100) NULL,
  State VARCHAR(50) NULL,
  PostalCode VARCHAR(20) NULL,
  AddressType VARCHAR(20) NULL                    -- Commercial or Residential
);

-- Amazon's settlement transactions, summed per order, type, SKU and quantity.
CREATE TABLE IF NOT EXISTS AmazonSettlementTransactionNew (
  AmazonSettlementTransactionId INT AUTO_INCREMENT PRIMARY KEY,
  AmazonOrderId VARCHAR(50) NULL,
  SettlementId VARCHAR(50) NULL,
  TransactionDate DATETIME NOT NULL,
  Type VARCHAR(50) NOT NULL,
  Sku VARCHAR(100) NULL,
  Description VARCHAR(500) NULL,
  Quantity INT NOT NULL,
  ProductSales DECIMAL(12,2) NOT NULL,
  ShippingCredits DECIMAL(12,2) NOT NULL,
  GiftWrapCredits DECIMAL(12,2) NOT NULL,
  PromotionalRebates DECIMAL(12,2) NOT NULL,
  SalesTaxCollected DECIMAL(12,2) NOT NULL,
  SellingFees DECIMAL(12,2) NOT NULL,
  FbaFees DECIMAL(12,2) NOT NULL,
  OtherTransactionFees DECIMAL(12,2) NOT NULL,
  Other DECIMAL(12,2) NOT NULL,
  Total DECIMAL(12,2) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);

-- The vendors' purchase orders financed by a credit line (DLL or GE), as the credit line's file last gave them, with
-- the order each is for (the Ecomm order of the company's purchase order, or a CNET purchase order) and an audit of
-- the changes.
CREATE TABLE IF NOT EXISTS CreditLineApproval (
  CreditLineApprovalId INT AUTO_INCREMENT PRIMARY KEY,
  CreditLine VARCHAR(10) NOT NULL,
  PoNumber VARCHAR(50) NOT NULL,
  ReferenceId VARCHAR(50) NULL,
  VendorName VARCHAR(100) NULL,
  ApprovalStatus VARCHAR(20) NULL,
  ApprovalNumber VARCHAR(50) NULL,
  ApprovalDate DATETIME NULL,
  ExpirationDate DATETIME NULL,
  AmountRequested DECIMAL(12,2) NULL,
  AmountOpen DECIMAL(12,2) NULL,
  RequestSource VARCHAR(100) NULL,
  PreauthorizeRequest VARCHAR(20) NULL,
  DroppedDate DATETIME NULL,
  OrderId INT NULL,
  CnetPurchaseOrderId INT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);

CREATE TABLE IF NOT EXISTS CreditLineApprovalAudit (
  CreditLineApprovalAuditId INT AUTO_INCREMENT PRIMARY KEY,
  CreditLineApprovalId INT NOT NULL,
  AuditAction VARCHAR(20) NOT NULL,
  FieldName VARCHAR(50) NOT NULL,
  OldValue VARCHAR(100) NULL,
  NewValue VARCHAR(100) NULL,
  EventDate DATETIME NOT NULL,
  EventFileUploadId INT NULL,
  FOREIGN KEY (CreditLineApprovalId) REFERENCES CreditLineApproval (CreditLineApprovalId)
);

-- The vendors' invoices and credits, linked to the company's purchase order of their number.
CREATE TABLE IF NOT EXISTS VendorInvoiceStatement (
  VendorInvoiceStatementId INT AUTO_INCREMENT PRIMARY KEY,
  VendorId INT NOT NULL,
  InvoiceNo VARCHAR(50) NOT NULL,
  InvoiceType VARCHAR(20) NOT NULL,                    -- INVOICE, CREDIT
  InvoiceDate DATETIME NOT NULL,
  DueDate DATETIME NOT NULL,
  AmountDue DECIMAL(12,2) NOT NULL,
  ReferencePoNo VARCHAR(50) NOT NULL,
  VendorPurchaseOrderId INT NULL,
  SourceFileUploadId INT NULL,
  Status VARCHAR(20) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);

-- The vendors' invoices of vendor orders that the invoice import keeps.
CREATE TABLE IF NOT EXISTS VendorInvoice (
  VendorInvoiceId INT AUTO_INCREMENT PRIMARY KEY,
  VendorId INT NOT NULL,
  VendorInvoiceNo VARCHAR(50) NULL,
  InvoiceType VARCHAR(20) NOT NULL,
  InvoiceSource VARCHAR(20) NULL,
  Status VARCHAR(20) NULL,
  VendorOrderId INT NULL,
  VendorOrderNo VARCHAR(50) NULL,
  PurchaseOrderNo VARCHAR(50) NULL,
  ReferenceNo VARCHAR(50) NULL,
  InvoiceDate DATETIME NULL,
  DueDate DATETIME NULL,
  AmountDue DECIMAL(12,2) NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);

-- Rakuten and Flxpoint
-- The Rakuten orders of the order files and their lines; the payments report's rows, staged as the file has them.
CREATE TABLE IF NOT EXISTS RakutenOrder (
  RakutenOrderId INT AUTO_INCREMENT PRIMARY KEY,
  ReceiptId VARCHAR(50) NOT NULL UNIQUE,
  MerchantShopperNumber VARCHAR(50) NULL,
  OrderDate DATETIME NOT NULL,
  BuyerEmail VARCHAR(255) NULL,
  ShipToName VARCHAR(255) NULL,
  ShipToCity VARCHAR(100) NULL,
  ShipToState VARCHAR(50) NULL,
  ShipToZip VARCHAR(20) NULL,
  ShippingMethodId VARCHAR(20) NULL,
  SalesChannelId INT NULL,
  InternalOrderId INT NULL,
  PaymentAmount DECIMAL(12,2) NULL,
  PaymentDate DATETIME NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);
CREATE TABLE IF NOT EXISTS RakutenOrderLine (
  RakutenOrderLineId INT AUTO_INCREMENT PRIMARY KEY,
  RakutenOrderId INT NOT NULL,
  ReceiptItemId VARCHAR(50) NOT NULL,
  Sku VARCHAR(100) NULL,
  Title VARCHAR(500) NULL,
  Quantity INT NOT NULL,
  QtyShipped INT NOT NULL DEFAULT 0,
  QtyCancelled INT NOT NULL DEFAULT 0,
  Price DECIMAL(12,2) NOT NULL,
  EstimatedEarnings DECIMAL(12,2) NOT NULL,
  UNIQUE (RakutenOrderId, ReceiptItemId),
  FOREIGN KEY (RakutenOrderId) REFERENCES RakutenOrder (RakutenOrderId)
);
CREATE TABLE IF NOT EXISTS RakutenPaymentReport (
  ReceiptId VARCHAR(50) NULL,
  ReceiptItemId VARCHAR(50) NULL,
  PaymentDate DATETIME NULL,
  Amount DECIMAL(12,2) NULL
);
-- The files sent to Rakuten (NewSku: new products), processed once Rakuten's response to them was read.
CREATE TABLE IF NOT EXISTS RakutenFeed (
  RakutenFeedId INT AUTO_INCREMENT PRIMARY KEY,
  FileName VARCHAR(255) NOT NULL,
  FeedType VARCHAR(20) NOT NULL,
  RecordCount INT NOT NULL,
  Processed TINYINT(1) NOT NULL DEFAULT 0,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);
-- The Flxpoint sales channels (Debug: their orders are only checked) and the products of their feed.
CREATE TABLE IF NOT EXISTS FlxpointFeedSetting (
  FlxpointFeedSettingId INT AUTO_INCREMENT PRIMARY KEY,
  SalesChannelId INT NULL,
  Debug TINYINT(1) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS FlxpointProduct (
  ProductListingId INT PRIMARY KEY,
  Title VARCHAR(500) NULL,
  Description TEXT NULL,
  MfgPartNo VARCHAR(255) NULL,
  Upc VARCHAR(50) NULL,
  Brand VARCHAR(255) NULL,
  ProductType VARCHAR(255) NULL,
  ShipWeight DOUBLE NULL,
  ParentCategory VARCHAR(255) NULL,
  ChildCategory VARCHAR(255) NULL,
  ImageUrl VARCHAR(500) NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NOT NULL
);
-- Etilize's product content: categories, attributes by header, descriptions by type, features, images by size.
CREATE TABLE IF NOT EXISTS EtilizeCategory (
  categoryid INT PRIMARY KEY,
  name VARCHAR(255) NOT NULL,
  navigationpath VARCHAR(1000) NULL                -- 'Parent > Child'
);
CREATE TABLE IF NOT EXISTS EtilizeProductAttribute (
  productid INT NOT NULL,
  categoryid INT NOT NULL,
  headerid INT NOT NULL,
  headername VARCHAR(255) NOT NULL,
  headerdisplayorder INT NOT NULL,
  attributename VARCHAR(255) NOT NULL,
  attributedisplayorder INT NOT NULL,
  displayvalue VARCHAR(4000) NULL
);
CREATE TABLE IF NOT EXISTS EtilizeProductDescription (
  productid INT NOT NULL,
  typedescription VARCHAR(50) NOT NULL,
  description TEXT NULL,
  PRIMARY KEY (productid, typedescription)
);
CREATE TABLE IF NOT EXISTS EtilizeProductFeature (
  productid INT NOT NULL,
  displayorder INT NOT NULL,
  text VARCHAR(1000) NOT NULL
);
CREATE TABLE IF NOT EXISTS EtilizeProductImage (
  productid INT NOT NULL,
  size INT NOT NULL,
  url VARCHAR(500) NOT NULL
);

-- vendor feeds, part 2
INSERT IGNORE INTO Vendor (VendorId, Name) VALUES
  (12001, 'NotionsMarketing'), (12002, 'ScanSource'), (12003, 'SpRichards'), (12004, 'SportsmansSupplyInc');

-- Staging tables of the vendor feeds, part 2 (header row skipped, columns in this order)
CREATE TABLE IF NOT EXISTS SpRichardsPriceImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS SpRichardsAvailabilityImport LIKE IngramMicroAvailabilityImport;
CREATE TABLE IF NOT EXISTS SSIInventoryImport LIKE IngramMicroAvailabilityImport;
CREATE TABLE IF NOT EXISTS SSIPriceImport (VendorSku VARCHAR(100), Cost DECIMAL(12,2));
CREATE TABLE IF NOT EXISTS NotionsPriceAvailImport (VendorSku VARCHAR(100), Cost DECIMAL(12,2), QtyAvailable INT);
-- product files: Map is the manufacturer's minimum advertised price
CREATE TABLE IF NOT EXISTS SSIProductImport (
  VendorSku VARCHAR(100), MfgName VARCHAR(255), MfgPartNo VARCHAR(255), Description VARCHAR(1000), Upc VARCHAR(50),
  CategoryCode VARCHAR(100), Category VARCHAR(255), Map DECIMAL(12,2));
CREATE TABLE IF NOT EXISTS NotionsProductImport LIKE SSIProductImport;
-- the bulk file that ScanSourcePriceAvailabilityFeed writes, and its rows in the other imports' columns
CREATE TABLE IF NOT EXISTS ScanSourcePriceAvailabilityImport (
  Cust_No VARCHAR(50), MfgName VARCHAR(255), VendorPartNo VARCHAR(100), MfgPartNo VARCHAR(255), Msrp DECIMAL(12,2),
  Description VARCHAR(1000), Cost DECIMAL(12,2), Qty INT);
CREATE OR REPLACE VIEW ScanSourcePriceAvailability AS
SELECT VendorPartNo AS VendorSku, MfgName, MfgPartNo, Description, CAST(NULL AS CHAR(100)) AS CategoryCode,
       CAST(NULL AS CHAR(255)) AS Category, Cost, Qty AS QtyAvailable
FROM ScanSourcePriceAvailabilityImport;

-- Newegg
-- Newegg's orders (OrderStatus: 0 Unshipped, 1 Partially Shipped, 2 Shipped, 3 Invoiced, 4 Voided).
CREATE TABLE IF NOT EXISTS NeweggOrder (
  NeweggOrderId VARCHAR(50) PRIMARY KEY,
  SellerId VARCHAR(50) NULL,
  NeweggInvoiceNo INT NULL,
  OrderDownloaded VARCHAR(10) NULL,
  OrderDate DATETIME NOT NULL,
  OrderStatus INT NOT NULL,
  OrderStatusDescription VARCHAR(50) NULL,
  CustomerName VARCHAR(100) NULL,
  CustomerPhoneNumber VARCHAR(50) NULL,
  CustomerEmailAddress VARCHAR(255) NULL,
  ShipToAddressLine1 VARCHAR(255) NULL,
  ShipToAddressLine2 VARCHAR(255) NULL,
  ShipToCity VARCHAR(100) NULL,
  ShipToState VARCHAR(50) NULL,
  ShipToZipCode VARCHAR(20) NULL,
  ShipToCountry VARCHAR(50) NULL,
  ShipService VARCHAR(100) NULL,
  ShipToFirstName VARCHAR(100) NULL,
  ShipToLastName VARCHAR(100) NULL,
  ShipToCompany VARCHAR(100) NULL,
  OrderItemAmount DECIMAL(12,2) NOT NULL,
  ShippingAmount DECIMAL(12,2) NOT NULL,
  DiscountAmount DECIMAL(12,2) NOT NULL,
  RefundAmount DECIMAL(12,2) NOT NULL,
  OrderTotalAmount DECIMAL(12,2) NOT NULL,
  OrderQty INT NOT NULL,
  IsAutoVoid VARCHAR(10) NULL,
  SalesChannel INT NOT NULL,
  FulfillmentOption INT NOT NULL,
  SalesChannelId INT NOT NULL,
  InternalOrderId INT NULL,
  LockedForAutomatedProcessing TINYINT(1) NOT NULL DEFAULT 0,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NOT NULL
);

-- A listing's volume discount on Newegg: switched on or off, and its three tiers (lowest quantity, price, shipping).
CREATE TABLE IF NOT EXISTS NeweggVolumePricing (
  ProductListingSalesChannelId INT PRIMARY KEY,
  VolumeActivation TINYINT(1) NOT NULL,
  Qty1LowerBound INT NULL, Qty1ListPrice DECIMAL(12,2) NULL, Qty1Shipping VARCHAR(20) NULL,
  Qty2LowerBound INT NULL, Qty2ListPrice DECIMAL(12,2) NULL, Qty2Shipping VARCHAR(20) NULL,
  Qty3LowerBound INT NULL, Qty3ListPrice DECIMAL(12,2) NULL, Qty3Shipping VARCHAR(20) NULL
);

-- The datafeeds submitted to Newegg, with Newegg's status and processing result.
CREATE TABLE IF NOT EXISTS NeweggFeed (
  NeweggFeedId INT AUTO_INCREMENT PRIMARY KEY,
  SalesChannelId INT NOT NULL,
  FeedId VARCHAR(50) NOT NULL,
  FeedType VARCHAR(50) NOT NULL,
  LocalFileName VARCHAR(255) NULL,
  SubmitDate DATETIME NOT NULL,
  FeedProcessingStatus VARCHAR(50) NULL,
  RecordCount INT NOT NULL,
  RequestDate DATETIME NULL,
  ProcessedCount INT NULL,
  SuccessCount INT NULL,
  WithErrorCount INT NULL,
  CreateUser INT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

-- Newegg's daily inventory report (comma-delimited, a header row first, in this column order).
CREATE TABLE IF NOT EXISTS NeweggInventoryReport (
  SellerPartNumber VARCHAR(100) NULL,
  NeweggItemNumber VARCHAR(50) NULL,
  Currency VARCHAR(10) NULL,
  SellingPrice DECIMAL(12,2) NULL,
  Inventory INT NULL
);

-- A flag the data provider reads as a boolean (TINYINT(1)).
CREATE FUNCTION IF NOT EXISTS AsBool(b INT) RETURNS TINYINT(1) DETERMINISTIC RETURN b <> 0;

-- vendor feeds, part 3
INSERT IGNORE INTO Vendor (VendorId, Name) VALUES
  (13001, 'SunRise'), (13002, 'SuppliesNetwork'), (13003, 'Synnex'), (13004, 'TechData'), (13005, 'Transamerican'), (13006, 'Wynit');

-- Staging tables of the vendor feeds, part 3 (header row skipped, columns in this order)
CREATE TABLE IF NOT EXISTS SynnexInventoryImport LIKE IngramMicroAvailabilityImport;
CREATE TABLE IF NOT EXISTS TechDataProductAvailabilityImport LIKE IngramMicroAvailabilityImport;
CREATE TABLE IF NOT EXISTS TransamericanPriceAvailabilityImport LIKE IngramMicroAvailabilityImport;
CREATE TABLE IF NOT EXISTS TechDataProductImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS TransamericanPriceImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS WynitPriceAvailabilityImport LIKE AcdToysPriceAvailabilityImport;
CREATE TABLE IF NOT EXISTS SynnexProductCategoryImport LIKE DAndHProductCategoryImport;
CREATE TABLE IF NOT EXISTS TechDataProductPriceImport (VendorSku VARCHAR(100), Cost DECIMAL(12,2));
CREATE TABLE IF NOT EXISTS TransamericanDimensionsImport (
  VendorSku VARCHAR(100), Length DECIMAL(8,2), Width DECIMAL(8,2), Height DECIMAL(8,2), Weight DECIMAL(8,2));

-- the bulk file that SunRisePriceAvailabilityFeed writes: '|'-delimited, each value but the last ending in '^'
CREATE TABLE IF NOT EXISTS SunrisePriceAvailabilityImport (
  ItemNo VARCHAR(100), Brand VARCHAR(255), Model VARCHAR(255), ShortDesc VARCHAR(1000), LongDesc TEXT, MainCat VARCHAR(100),
  SubCat1 VARCHAR(100), SubCat2 VARCHAR(100), Retail VARCHAR(20), WholeSale VARCHAR(20), GoldMem VARCHAR(20), PKG VARCHAR(20),
  Shipping VARCHAR(20), GoldMemShip VARCHAR(20), Stocked VARCHAR(20), Quantity VARCHAR(20), ETA VARCHAR(50), Discontinued VARCHAR(20),
  Image VARCHAR(500), Thumbnail VARCHAR(500), MAPPrice VARCHAR(20), UPC VARCHAR(50), Weight VARCHAR(20), RegSale VARCHAR(20),
  GoldSale VARCHAR(20), Added VARCHAR(50), DOTColor VARCHAR(50), HiResImg VARCHAR(500));
CREATE OR REPLACE VIEW SunrisePriceAvailability AS
SELECT TRIM(TRAILING '^' FROM ItemNo) AS VendorSku, TRIM(TRAILING '^' FROM Brand) AS MfgName, TRIM(TRAILING '^' FROM Model) AS MfgPartNo,
       TRIM(TRAILING '^' FROM ShortDesc) AS Description, TRIM(TRAILING '^' FROM UPC) AS Upc,
       NULLIF(CONCAT_WS('.', NULLIF(TRIM(TRAILING '^' FROM MainCat), ''), NULLIF(TRIM(TRAILING '^' FROM SubCat1), '')), '') AS CategoryCode,
       CONCAT_WS(' / ', NULLIF(TRIM(TRAILING '^' FROM MainCat), ''), NULLIF(TRIM(TRAILING '^' FROM SubCat1), '')) AS Category,
       CAST(NULLIF(TRIM(TRAILING '^' FROM WholeSale), '') AS DECIMAL(12,2)) AS Cost, CAST(NULLIF(TRIM(TRAILING '^' FROM Quantity), '') AS SIGNED) AS QtyAvailable
FROM SunrisePriceAvailabilityImport;

-- the bulk file that SuppliesNetworkPriceAvailabilityFeed writes (comma-delimited), and its rows in the other imports' columns
CREATE TABLE IF NOT EXISTS SuppliesNetworkPriceAvailabilityImport (
  ReferenceId VARCHAR(100), OemNumber VARCHAR(255), Retail DECIMAL(12,2), Cost DECIMAL(12,2), HardCopyDescription TEXT,
  EShortDescription VARCHAR(1000), ELongDescription TEXT, Manufacturer VARCHAR(255), Mac VARCHAR(50), Uom VARCHAR(20),
  Dimensions VARCHAR(100), Length DECIMAL(8,2), Width DECIMAL(8,2), Height DECIMAL(8,2), SellWeight DECIMAL(8,2),
  ProductCategory VARCHAR(100), ProductType VARCHAR(255), QohStl INT, QohCar INT, QohDal INT, QohFrn INT, Upc VARCHAR(50),
  CountryOfOrigin VARCHAR(50));
CREATE OR REPLACE VIEW SuppliesNetworkPriceAvailability AS
SELECT ReferenceId AS VendorSku, Manufacturer AS MfgName, OemNumber AS MfgPartNo, EShortDescription AS Description, Upc,
       ProductCategory AS CategoryCode, ProductCategory AS Category, Cost, QohStl + QohCar + QohDal + QohFrn AS QtyAvailable
FROM SuppliesNetworkPriceAvailabilityImport;

-- the bulk file that SynnexPriceAvailabilityFeed writes (tab-delimited), up to its UPC column, and its rows in the other
-- imports' columns
CREATE TABLE IF NOT EXISTS SynnexPriceAvailabilityImport (
  TradingPartnerCode VARCHAR(50), DetailRecordId VARCHAR(50), MfgPartNo VARCHAR(255), VendorPartNo VARCHAR(100), VendorSku VARCHAR(100),
  Status VARCHAR(20), Description VARCHAR(1000), MfgName VARCHAR(255), VendorInternal1 VARCHAR(50), QtyAvail INT,
  VendorInternal2 VARCHAR(50), VendorInternal3 VARCHAR(50), UnitCost DECIMAL(12,2), Msrp VARCHAR(20), WarehouseQtyAvail1 VARCHAR(20),
  WarehouseQtyAvail2 VARCHAR(20), Returnable VARCHAR(20), WarehouseQtyAvail3 VARCHAR(20), Shippable VARCHAR(20),
  WarehouseQtyAvail4 VARCHAR(20), UnitCostNoRebate VARCHAR(20), WarehouseQtyAvail5 VARCHAR(20), MediaType VARCHAR(50),
  WarehouseQtyAvail6 VARCHAR(20), CategoryCode VARCHAR(100), WarehouseQtyAvail7 VARCHAR(20), VendorInternal4 VARCHAR(50),
  ShipWeight VARCHAR(20), Serialized VARCHAR(20), WarehouseQtyAvail8 VARCHAR(20), WarehouseQtyAvail9 VARCHAR(20),
  VendorReserved1 VARCHAR(50), UnitCostHealthCare VARCHAR(20), UpcCode VARCHAR(50));
CREATE OR REPLACE VIEW SynnexPriceAvailability AS
SELECT VendorSku, MfgName, MfgPartNo, Description, UpcCode AS Upc, CategoryCode, CategoryCode AS Category, UnitCost AS Cost, QtyAvail AS QtyAvailable
FROM SynnexPriceAvailabilityImport;

-- the SyteFen processor's jobs: workflow, mails, leads, tickets and the catalog
-- Workflow: a request leaves its initial state for the next one, where an action waits for the state's activities
-- (those of an activity type marked SyteFen are done by the processor).
CREATE TABLE IF NOT EXISTS WorkflowStatus (
  StatusId INT PRIMARY KEY,
  Name VARCHAR(30) NOT NULL UNIQUE
);
INSERT IGNORE INTO WorkflowStatus (StatusId, Name) VALUES (1, 'Open'), (2, 'InProgress'), (3, 'Complete');

CREATE TABLE IF NOT EXISTS ActivityType (
  ActivityTypeId INT PRIMARY KEY,
  Name VARCHAR(50) NOT NULL,
  SyteFen TINYINT(1) NOT NULL DEFAULT 0
);
INSERT IGNORE INTO ActivityType (ActivityTypeId, Name, SyteFen) VALUES (1, 'IT', 1), (2, 'Merchandising', 0);

CREATE TABLE IF NOT EXISTS WorkflowState (
  StateId INT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  StateTypeId INT NOT NULL,                       -- 1 Initial, 2 Normal, 3 Final
  NextStateId INT NULL
);

CREATE TABLE IF NOT EXISTS WorkflowStateActivity (
  StateId INT NOT NULL,
  ActivityTypeId INT NOT NULL,
  PRIMARY KEY (StateId, ActivityTypeId)
);

CREATE TABLE IF NOT EXISTS Request (
  RequestId INT AUTO_INCREMENT PRIMARY KEY,
  CurrentStateId INT NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);

CREATE TABLE IF NOT EXISTS RequestDataItem (
  RequestDataItemId INT AUTO_INCREMENT PRIMARY KEY,
  RequestId INT NOT NULL,
  DataItemTypeName VARCHAR(100) NOT NULL,
  Value VARCHAR(1000) NULL
);

CREATE TABLE IF NOT EXISTS RequestAction (
  RequestActionId INT AUTO_INCREMENT PRIMARY KEY,
  RequestId INT NOT NULL,
  StateId INT NOT NULL,
  StatusId INT NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

CREATE TABLE IF NOT EXISTS RequestActivity (
  RequestActivityId INT AUTO_INCREMENT PRIMARY KEY,
  RequestId INT NOT NULL,
  RequestActionId INT NOT NULL,
  ActivityTypeId INT NOT NULL,
  StatusId INT NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

-- A product parent's review on the marketplaces (IT's activity of a workflow request).
CREATE TABLE IF NOT EXISTS ProductParentMarketplaceOverride (
  ProductParentMarketplaceOverrideId INT AUTO_INCREMENT PRIMARY KEY,
  ProductParentId INT NOT NULL,
  MarketplaceId INT NOT NULL,
  RequestId INT NULL,
  Comments VARCHAR(500) NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  UNIQUE (ProductParentId, MarketplaceId)
);

-- Salesforce leads: each order scored once (CalvinoLeadScore: its business flag, address type, total, units and the
-- lead scores of its products' Etilize categories); SalesforceLeadExports exports the leads of shipped orders.
CREATE TABLE IF NOT EXISTS EtilizeCategoryLeadScore (
  EtilizeCategoryId INT PRIMARY KEY,
  LeadScore INT NOT NULL
);

CREATE TABLE IF NOT EXISTS OrderLead (
  OrderLeadId INT AUTO_INCREMENT PRIMARY KEY,
  MarketplaceId INT NULL,
  MarketplaceOrderId VARCHAR(100) NULL,
  OrderId INT NOT NULL UNIQUE,
  IsBusinessOrder TINYINT(1) NOT NULL,
  AddressType VARCHAR(20) NULL,
  OrderTotal DECIMAL(12,2) NOT NULL,
  UnitsOrdered INT NOT NULL,
  ProductCategoryScore INT NOT NULL,
  LeadScore INT NOT NULL,
  LeadExportType VARCHAR(30) NULL,
  AssignedUserId INT NULL,
  ExportDate DATETIME NULL,
  ExportError VARCHAR(500) NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NOT NULL
);

-- An order's lines with their product, the vendor they are bought from, and whether their statuses count.
CREATE OR REPLACE VIEW vwOrderLineItem AS
SELECT l.OrderLineId, l.OrderId, (SELECT MIN(pl.ProductId) FROM ProductListing pl WHERE pl.ProductParentId = l.ProductParentId) AS ProductId,
       v.Name AS Vendor, IFNULL(ls.IncludeInAnalytics, 1) = 1 AS OrderLineItemStatusIncludeInAnalytics,
       IFNULL(ps.IncludeInAnalytics, 1) = 1 AS VendorPurchasOrderStatusIncludeInAnalytics
FROM OrderLine l
LEFT JOIN OrderStatus ls ON ls.OrderStatusId = l.OrderStatusId
LEFT JOIN VendorPurchaseOrder p ON p.VendorPurchaseOrderId = l.VendorPurchaseOrderId
LEFT JOIN OrderStatus ps ON ps.OrderStatusId = p.OrderStatusId
LEFT JOIN Vendor v ON v.VendorId = p.VendorId;

-- Product categories (vCategoryPath: each category's path of names from the top, ' / ' between), the product
-- parents' categories, the Etilize categories whose products are put in a category by business rules
-- (ProductCategoryMapping), and the Etilize products' attributes.
CREATE TABLE IF NOT EXISTS Category (
  CategoryId INT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  ParentCategoryId INT NULL
);

CREATE OR REPLACE VIEW vCategoryPath AS
WITH RECURSIVE p (CategoryId, CategoryPathByName) AS (
  SELECT CategoryId, CAST(Name AS CHAR(1000)) FROM Category WHERE ParentCategoryId IS NULL
  UNION ALL
  SELECT c.CategoryId, CONCAT(p.CategoryPathByName, ' / ', c.Name) FROM Category c JOIN p ON p.CategoryId = c.ParentCategoryId)
SELECT CategoryId, CategoryPathByName FROM p;

CREATE TABLE IF NOT EXISTS ProductParentCategoryXref (
  ProductParentId INT NOT NULL,
  CategoryId INT NOT NULL,
  IsPrimary TINYINT(1) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  PRIMARY KEY (ProductParentId, CategoryId)
);

CREATE TABLE IF NOT EXISTS ProductCategoryProcessingLog (
  ProductCategoryProcessingLogId INT AUTO_INCREMENT PRIMARY KEY,
  ProductParentId INT NOT NULL,
  Message VARCHAR(500) NOT NULL,
  CreateDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS EtilizeBusinessRuleCategory (
  EtilizeCategoryId INT PRIMARY KEY
);
INSERT IGNORE INTO EtilizeBusinessRuleCategory (EtilizeCategoryId) VALUES (140), (4830);

-- Zendesk: each run stages the tickets updated lately with their custom fields, merges them into Ticket (linking the
-- order a ticket names), and queues the field values to send back (TicketFieldUpdate, by the Zendesk fields' titles);
-- the agents, and the comments queued on tickets (e.g. out of office) with their log.
CREATE TABLE IF NOT EXISTS StagingZendeskTicket (
  Url VARCHAR(500) NULL, ZendeskTicketId BIGINT NOT NULL, CreatedAt DATETIME NOT NULL, UpdatedAt DATETIME NOT NULL, Subject VARCHAR(500) NULL,
  Description TEXT NULL, Priority VARCHAR(20) NULL, Status VARCHAR(30) NULL, AssigneeId BIGINT NULL, RequesterId BIGINT NULL, GroupId BIGINT NULL,
  Tags TEXT NULL, CustomFields TEXT NULL, FromAddress VARCHAR(255) NULL, FromName VARCHAR(255) NULL
);

CREATE TABLE IF NOT EXISTS StagingZendeskTicketCustomField (
  ZendeskTicketId BIGINT NOT NULL,
  ZendeskTicketFieldId BIGINT NOT NULL,
  Value VARCHAR(1000) NULL
);

CREATE TABLE IF NOT EXISTS TicketField (
  ZendeskTicketFieldId BIGINT PRIMARY KEY,
  Title VARCHAR(100) NOT NULL UNIQUE
);

CREATE TABLE IF NOT EXISTS TicketFieldUpdate (
  TicketFieldUpdateId INT AUTO_INCREMENT PRIMARY KEY,
  TicketId INT NOT NULL,
  ZendeskTicketFieldId BIGINT NOT NULL,
  UpdateValue VARCHAR(1000) NOT NULL,
  Status VARCHAR(20) NOT NULL,                    -- Pending, Submitted
  ZendeskJobId VARCHAR(100) NULL,
  SubmitDate DATETIME NULL,
  CreateDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS TicketAgent (
  ZendeskUserId BIGINT PRIMARY KEY,
  UserId INT NULL,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS TicketCommentUpdate (
  TicketCommentUpdateId INT AUTO_INCREMENT PRIMARY KEY,
  TicketId INT NOT NULL,
  CommentType VARCHAR(30) NOT NULL,
  Status VARCHAR(20) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);

CREATE TABLE IF NOT EXISTS TicketCommentLog (
  TicketCommentLogId INT AUTO_INCREMENT PRIMARY KEY,
  TicketId INT NOT NULL,
  Message VARCHAR(1000) NOT NULL,
  CommentCreated TINYINT(1) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);

-- Product parents: a product as the company sells it, whatever vendors' products stand under it (Products); the
-- products' descriptions and notes, and the vendors' units of measure in the company's (ManualReview: a product of
-- that unit is reviewed by hand when a parent of its part number and identifier has the company's unit).
CREATE TABLE IF NOT EXISTS ProductParent (
  ProductParentId INT AUTO_INCREMENT PRIMARY KEY,
  VendorId INT NULL,
  MfgPartNo VARCHAR(50) NOT NULL,
  MfgPartNoStripped VARCHAR(50) NULL,
  ProductUnitOfMeasureId INT NULL,
  ProductIdentifierTypeId INT NULL,
  ProductIdentifierValue VARCHAR(50) NULL,
  LocaleId INT NULL,
  ProductStatusId INT NULL,
  CreateVendorId INT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);
INSERT IGNORE INTO ProductParent (ProductParentId, MfgPartNo, MfgPartNoStripped, CreateVendorId, CreateDate, CreateUser) VALUES
  (1, 'CALVINO-UNASSIGNED', 'CALVINOUNASSIGNED', 100, '2026-01-01', 1), (2, 'CALVINO-MANUALREVIEW', 'CALVINOMANUALREVIEW', 100, '2026-01-01', 1);

CREATE TABLE IF NOT EXISTS ProductStatus (
  ProductStatusId INT PRIMARY KEY,
  Description VARCHAR(50) NOT NULL
);
INSERT IGNORE INTO ProductStatus (ProductStatusId, Description) VALUES (1, 'Active'), (2, 'Archived');

CREATE TABLE IF NOT EXISTS ProductDescription (
  ProductId INT PRIMARY KEY,
  UnitOfMeasure VARCHAR(20) NULL
);

CREATE TABLE IF NOT EXISTS ProductNote (
  ProductNoteId INT AUTO_INCREMENT PRIMARY KEY,
  ProductId INT NOT NULL,
  NoteType VARCHAR(50) NOT NULL,
  NoteText VARCHAR(2000) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);

CREATE TABLE IF NOT EXISTS VendorUnitOfMeasureRule (
  VendorId INT NOT NULL,
  VendorUnitOfMeasure VARCHAR(20) NOT NULL,
  ProductUnitOfMeasureId INT NOT NULL,
  ManualReview TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (VendorId, VendorUnitOfMeasure, ProductUnitOfMeasureId)
);

-- TestFreaks, CNET leads and scheduled exports
-- The web store's order items: the store's catalog id of the product sold.
CREATE TABLE IF NOT EXISTS Cart3DOrderItem (
  Cart3DOrderItemId INT AUTO_INCREMENT PRIMARY KEY,
  Cart3DOrderId INT NOT NULL,
  CatalogId INT NOT NULL,
  ItemName VARCHAR(500) NULL
);

-- The ratings file of TestFreaks (reviews of the web store's products, by the store's catalog id), staged as it comes.
CREATE TABLE IF NOT EXISTS TestFreaksRatingImport (
  CatalogId INT NULL,
  ProductName VARCHAR(500) NULL,
  ProductUrl VARCHAR(1000) NULL,
  Rating DECIMAL(3,2) NULL,
  ReviewCount INT NULL,
  ExpertRating DECIMAL(3,2) NULL,
  ExpertReviewCount INT NULL,
  UserRating DECIMAL(3,2) NULL,
  UserReviewCount INT NULL
);
-- The products' ratings, one per catalog id, with the product parent its store SKU (a product listing id) belongs to.
CREATE TABLE IF NOT EXISTS ProductTestFreaksRating (
  ProductTestFreaksRatingId INT AUTO_INCREMENT PRIMARY KEY,
  CatalogId INT NOT NULL UNIQUE,
  ProductParentId INT NULL,
  Rating DECIMAL(3,2) NULL,
  ReviewCount INT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);
-- The sales leads (account, address and contact of the lead's company), and the CNET customers made of them.
CREATE TABLE IF NOT EXISTS MarketplaceOrderLeads (
  MarketplaceOrderLeadsId INT AUTO_INCREMENT PRIMARY KEY,
  CompanyName VARCHAR(200) NULL,
  FirstName VARCHAR(100) NOT NULL,
  LastName VARCHAR(100) NOT NULL,
  Email VARCHAR(200) NULL,
  Phone VARCHAR(50) NULL,
  AccountId INT NOT NULL,
  AddressId INT NOT NULL,
  ContactId INT NOT NULL,
  CnetCustomerNo VARCHAR(50) NULL
);
CREATE TABLE IF NOT EXISTS CnetAccount (
  CnetAccountId INT AUTO_INCREMENT PRIMARY KEY,
  CustomerNo VARCHAR(50) NOT NULL UNIQUE,
  CompanyName VARCHAR(200) NULL,
  FirstName VARCHAR(100) NULL,
  LastName VARCHAR(100) NULL,
  AccountId INT NULL,
  AddressId INT NULL,
  ContactId INT NULL,
  MarketplaceOrderLeadsId INT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);
-- The exports a user scheduled to run once (by the processor named, in capitals), with their status.
CREATE TABLE IF NOT EXISTS ScheduledExport (
  ScheduledExportId INT AUTO_INCREMENT PRIMARY KEY,
  ExportTaskId INT NOT NULL,
  ProcessorName VARCHAR(100) NOT NULL,
  ZeroQty TINYINT(1) NULL,
  Status VARCHAR(50) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

-- The company's warehouse (Finale Inventory) is the vendor Finale; its product feed, staged as it comes (tab-delimited).
INSERT IGNORE INTO Vendor (VendorId, Name) VALUES (17001, 'Finale');
CREATE TABLE IF NOT EXISTS FinaleProductImport (
  VendorSku VARCHAR(100), Description VARCHAR(1000), MfgName VARCHAR(50), MfgPartNo VARCHAR(50), Upc VARCHAR(50), ProductCondition VARCHAR(50),
  AmazonAsin VARCHAR(20), AmazonSellerSku VARCHAR(100), Cost DECIMAL(12,2), QtyAvailable INT, CreateDate DATETIME);
-- The product parents (a product in one condition, which listings are of) and their attributes.
CREATE TABLE IF NOT EXISTS ProductAttribute (
  ProductAttributeId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL UNIQUE
);
CREATE TABLE IF NOT EXISTS ProductParentAttribute (
  ProductParentAttributeId INT AUTO_INCREMENT PRIMARY KEY,
  ProductParentId INT NOT NULL,
  ProductAttributeId INT NOT NULL,
  DisplayValue VARCHAR(500) NOT NULL,
  SortOrder INT NOT NULL DEFAULT 0,
  Active TINYINT(1) NOT NULL DEFAULT 1,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);
-- ChannelOnline (CNET)'s salespersons and documents (quotes, sales orders), as CnetGetDataUpdates syncs them.
CREATE TABLE IF NOT EXISTS CnetSalesperson (
  CnetSalespersonId INT PRIMARY KEY,
  Description VARCHAR(200) NOT NULL,
  Email VARCHAR(200) NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);
CREATE TABLE IF NOT EXISTS CnetDocument (
  CnetDocumentId INT PRIMARY KEY,
  DocumentNumber VARCHAR(50) NOT NULL,
  DocumentType VARCHAR(20) NOT NULL,
  CustomerNo VARCHAR(50) NULL,
  CnetSalespersonId INT NULL,
  SalesChannelId INT NULL,
  Total DECIMAL(12,2) NOT NULL DEFAULT 0,
  Status VARCHAR(20) NULL,
  InvoiceNo VARCHAR(50) NULL,
  Invoiced TINYINT(1) NULL,
  Deleted TINYINT(1) NOT NULL DEFAULT 0,
  DocumentModifyDate DATETIME NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);
-- QuickBooks' customers (by their CNET customer number): credit limit and balance.
CREATE TABLE IF NOT EXISTS QuickBooksCustomer (
  QuickBooksCustomerId INT AUTO_INCREMENT PRIMARY KEY,
  MarketplaceBuyerNo VARCHAR(50) NOT NULL,
  CustomerName VARCHAR(200) NULL,
  QuickBooksSalesRepId INT NULL,
  InitialInvoiceDate DATETIME NULL,
  CreditLimit DECIMAL(12,2) NULL,
  TotalBalance DECIMAL(12,2) NULL,
  ModifyDate DATETIME NOT NULL
);
-- BlitzDataUpdates: QuickBooks' sales reps, the CNET documents' and purchase orders' lines, and what was sent to Blitz
-- (each Vault record of a type with its Blitz id and Blitz's last answer); the CNET configuration problems found.
CREATE TABLE IF NOT EXISTS QuickBooksSalesRep (
  QuickBooksSalesRepId INT AUTO_INCREMENT PRIMARY KEY,
  FirstName VARCHAR(100) NOT NULL,
  LastName VARCHAR(100) NOT NULL,
  EmailAddress VARCHAR(200) NULL,
  Initials VARCHAR(10) NULL,
  Class VARCHAR(100) NULL,
  UserActive TINYINT(1) NOT NULL DEFAULT 1,
  ModifyDate DATETIME NOT NULL
);
CREATE TABLE IF NOT EXISTS CnetDocumentProduct (
  CnetDocumentProductId INT AUTO_INCREMENT PRIMARY KEY,
  CnetDocumentId INT NOT NULL,
  LineNumber INT NOT NULL,
  MfgPartNo VARCHAR(100) NULL,
  Description VARCHAR(500) NULL,
  UnitPrice DECIMAL(12,2) NOT NULL,
  Quantity INT NOT NULL,
  Status VARCHAR(20) NULL,
  ModifyDate DATETIME NOT NULL
);
CREATE TABLE IF NOT EXISTS CnetPurchaseOrderProduct (
  CnetPurchaseOrderProductId INT AUTO_INCREMENT PRIMARY KEY,
  CnetPurchaseOrderId INT NOT NULL,
  LineNumber INT NOT NULL,
  MfgPartNo VARCHAR(100) NULL,
  Sku VARCHAR(100) NULL,
  Description VARCHAR(500) NULL,
  UnitCost DECIMAL(12,2) NOT NULL,
  Quantity INT NOT NULL,
  ModifyDate DATETIME NOT NULL
);
CREATE TABLE IF NOT EXISTS BlitzIntegration (
  BlitzIntegrationId INT AUTO_INCREMENT PRIMARY KEY,
  EntityType VARCHAR(30) NOT NULL,
  CalvinoId VARCHAR(50) NOT NULL,
  BlitzId VARCHAR(50) NULL,
  Success TINYINT(1) NOT NULL,
  ErrorCode VARCHAR(20) NULL,
  Description VARCHAR(1000) NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL,
  UNIQUE (EntityType, CalvinoId)
);
CREATE TABLE IF NOT EXISTS CnetConfigurationIssue (
  CustomerNo VARCHAR(50) NOT NULL,
  Issue VARCHAR(200) NOT NULL,
  ReportDate DATETIME NOT NULL
);

-- vendor orders
INSERT IGNORE INTO Vendor (VendorId, Name) VALUES (14005, 'NewWave');

-- The lines of a vendor order, each in an OrderStatus of its own
CREATE TABLE IF NOT EXISTS VendorOrderLine (
  VendorOrderLineId INT AUTO_INCREMENT PRIMARY KEY,
  VendorOrderId INT NOT NULL,
  VendorOrderLineNo VARCHAR(20) NULL,
  VendorSku VARCHAR(100) NULL,
  MfgPartNo VARCHAR(255) NULL,
  QtyOrdered INT NULL,
  UnitPrice DECIMAL(12,2) NULL,
  InternalStatusId INT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

-- The company's accounts with a vendor
CREATE TABLE IF NOT EXISTS VendorAccount (
  VendorAccountId INT AUTO_INCREMENT PRIMARY KEY,
  VendorId INT NOT NULL,
  AccountNo VARCHAR(50) NOT NULL,
  Active TINYINT(1) NOT NULL DEFAULT 1,
  IsXml TINYINT(1) NOT NULL DEFAULT 0              -- the account that orders by file
);

-- the bulk file of NewWavePriceAvailabilityFeed (NewWave.cs), and its rows in the columns of the other imports
CREATE TABLE IF NOT EXISTS NewWavePriceAvailabilityImport (
  Item VARCHAR(255), VendorSku VARCHAR(100), Description1 VARCHAR(1000), Description2 VARCHAR(1000), VendorName VARCHAR(255),
  Category VARCHAR(255), Quantity INT, BackOrderQuantity INT, ListPrice DECIMAL(12,2), SellPrice DECIMAL(12,2), UnitOfMeasure VARCHAR(20),
  Weight DECIMAL(12,4), Rebates VARCHAR(100), Length DECIMAL(12,4), Width DECIMAL(12,4), Height DECIMAL(12,4));
CREATE OR REPLACE VIEW NewWavePriceAvailability AS
SELECT VendorSku, VendorName AS MfgName, Item AS MfgPartNo, Description1 AS Description, NULL AS Upc, Category AS CategoryCode, Category,
       SellPrice AS Cost, Quantity AS QtyAvailable
FROM NewWavePriceAvailabilityImport;

-- repricers, shopping feeds and ChannelAdvisor
-- The repricers' settings of a sales channel's listing (AppEagle, CMAX, Feedvisor): its floor and ceiling prices, the
-- price set by hand, the repricer's strategy (CMAX: repricing model) and whether the repricer manages it.
CREATE TABLE IF NOT EXISTS ProductListingRepricer (
  ProductListingSalesChannelId INT PRIMARY KEY,
  MinPrice DECIMAL(12,2) NOT NULL,
  MaxPrice DECIMAL(12,2) NOT NULL,
  ManualPrice DECIMAL(12,2) NULL,
  StrategyId INT NOT NULL DEFAULT 0,
  Managed INT NOT NULL DEFAULT 1
);

-- The listings sent to the shopping feeds (Google Shopping): a sales channel's listing, with Google's category and the
-- company's product type for it, and its page and image on the company's web store.
CREATE TABLE IF NOT EXISTS ProductListingShoppingFeed (
  ProductListingShoppingFeedId INT AUTO_INCREMENT PRIMARY KEY,
  ShoppingFeedId INT NOT NULL,
  ProductListingSalesChannelId INT NOT NULL,
  GoogleProductCategory VARCHAR(255) NULL,
  GoogleProductType VARCHAR(255) NULL,
  Link VARCHAR(1000) NULL,
  ImageLink VARCHAR(1000) NULL,
  Active TINYINT(1) NOT NULL DEFAULT 1
);

-- ChannelAdvisor's orders (ChannelAdvisorOrderId: its order id) and their lines as its order service last gave them:
-- the sales channel they were sold on, their status, refund status and shipping class, the internal order, and each
-- line's estimated earnings (its amount times the channel's earnings multiplier).
CREATE TABLE IF NOT EXISTS ChannelAdvisorOrder (
  ChannelAdvisorOrderId INT PRIMARY KEY,
  ClientOrderIdentifier VARCHAR(100) NULL,
  SalesChannelId INT NULL,
  ItemSaleSource VARCHAR(50) NULL,
  OrderStatus VARCHAR(50) NULL,                   -- its payment status: Pending, Cleared, ...
  ShippingStatus VARCHAR(50) NULL,                -- Unshipped, PartiallyShipped, Shipped
  OrderRefundStatus VARCHAR(50) NULL,
  ShippingClass VARCHAR(50) NULL,
  OrderTotal DECIMAL(12,2) NULL,
  OrderDate DATETIME NULL,
  InternalOrderId INT NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);

CREATE TABLE IF NOT EXISTS ChannelAdvisorOrderLine (
  ChannelAdvisorOrderLineId INT AUTO_INCREMENT PRIMARY KEY,
  ChannelAdvisorOrderId INT NOT NULL,
  LineItemId INT NOT NULL,
  Sku VARCHAR(100) NULL,
  MfgPartNo VARCHAR(100) NULL,
  Title VARCHAR(500) NULL,
  Quantity INT NULL,
  UnitPrice DECIMAL(12,2) NULL,
  EstimatedEarnings DECIMAL(12,2) NULL,
  UNIQUE (ChannelAdvisorOrderId, LineItemId),
  FOREIGN KEY (ChannelAdvisorOrderId) REFERENCES ChannelAdvisorOrder (ChannelAdvisorOrderId)
);

-- PayPal's settlement report rows (its "SB" lines) as PayPalTransactionUpdates stages them (amounts in cents), and the
-- PayPal payments (CR) and refunds (DR) of the eBay orders sold through ChannelAdvisor (PayPal's invoice id: the
-- order's client order identifier).
CREATE TABLE IF NOT EXISTS PayPalSettlementTransaction (
  TransactionId VARCHAR(50), InvoiceId VARCHAR(100), PayPalReferenceId VARCHAR(50), PayPalReferenceIdType VARCHAR(10),
  TransactionEventCode VARCHAR(10), TransactionInitiationDate VARCHAR(30), TransactionCompletionDate VARCHAR(30),
  TransactionCreditDebit VARCHAR(5), GrossTransactionAmount BIGINT, GrossTransactionCurrency VARCHAR(5), FeeCreditDebit VARCHAR(5),
  FeeAmount BIGINT, FeeCurrency VARCHAR(5), CustomField VARCHAR(255));

CREATE TABLE IF NOT EXISTS EbayTransaction (
  EbayTransactionId INT AUTO_INCREMENT PRIMARY KEY,
  ChannelAdvisorOrderId INT NOT NULL,
  TransactionId VARCHAR(50) NOT NULL UNIQUE,
  TransactionType VARCHAR(50) NOT NULL,           -- Payment or Refund
  Amount DECIMAL(12,2) NOT NULL,
  FeeAmount DECIMAL(12,2) NULL,
  TransactionDate DATETIME NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL
);

-- ChannelAdvisor's Walmart transaction report: each Walmart order line's sales, refunds and fees as Walmart settled them
-- (the order's PaymentAmount and PaymentDate sum them up).
CREATE TABLE IF NOT EXISTS WalmartOrderTransaction (
  WalmartOrderTransactionId INT AUTO_INCREMENT PRIMARY KEY,
  WalmartOrderLineId INT NOT NULL,
  TransactionType VARCHAR(50) NOT NULL,
  TransactionDate DATETIME NOT NULL,
  Amount DECIMAL(12,2) NOT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  UNIQUE (WalmartOrderLineId, TransactionType, TransactionDate),
  FOREIGN KEY (WalmartOrderLineId) REFERENCES WalmartOrderLine (WalmartOrderLineId)
);

-- The reason ChannelAdvisorListingAllUpdates gives a listing that eBay took off.
INSERT INTO ProductListingStatusReason (Description) SELECT 'Excluded – Marketplace Removed Listing' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM ProductListingStatusReason WHERE Description = 'Excluded – Marketplace Removed Listing');


-- Jet
-- Jet: the orders and their items as Jet's API gives them (merchant_sku: the product listing's id), with the company's
-- order and order lines; the returns (the items asked back, and the merchant's answer), the refunds; and the reasons a
-- sales channel gave for refusing a listing.
INSERT IGNORE INTO ProductListingStatus (ProductListingStatusId, Description) VALUES (3, 'PENDING'), (4, 'INACTIVE');

CREATE TABLE IF NOT EXISTS JetOrder (
  JetOrderId INT AUTO_INCREMENT PRIMARY KEY,
  merchant_order_id VARCHAR(50) NOT NULL UNIQUE,
  reference_order_id VARCHAR(50) NULL,
  status VARCHAR(30) NOT NULL,
  order_placed_date DATETIME NULL,
  InternalOrderId INT NULL,
  CreatedDate DATETIME NOT NULL,
  ModifiedDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS JetOrderItem (
  JetOrderItemId INT AUTO_INCREMENT PRIMARY KEY,
  JetOrderId INT NOT NULL,
  order_item_id VARCHAR(50) NOT NULL,
  merchant_sku VARCHAR(50) NOT NULL,
  request_order_quantity INT NOT NULL,
  base_price DECIMAL(12,2) NOT NULL,
  OrderLineId INT NULL,
  UNIQUE (JetOrderId, order_item_id),
  FOREIGN KEY (JetOrderId) REFERENCES JetOrder (JetOrderId)
);

CREATE TABLE IF NOT EXISTS JetReturn (
  JetReturnId INT AUTO_INCREMENT PRIMARY KEY,
  jet_return_id VARCHAR(50) NOT NULL,
  merchant_return_authorization_id VARCHAR(50) NULL,
  reference_return_authorization_id VARCHAR(50) NULL,
  alt_return_authorization_id VARCHAR(50) NULL,
  merchant_order_id VARCHAR(50) NOT NULL,
  reference_order_id VARCHAR(50) NULL,
  alt_order_id VARCHAR(50) NULL,
  return_status VARCHAR(30) NULL,
  return_date VARCHAR(40) NULL,
  completed_date VARCHAR(40) NULL,
  agree_to_return_charge TINYINT(1) NULL,
  merchant_return_charge DOUBLE NULL,
  return_charge_feedback VARCHAR(255) NULL,
  refund_without_return VARCHAR(10) NULL,
  shipping_carrier VARCHAR(50) NULL,
  tracking_number VARCHAR(100) NULL,
  CreatedDate DATETIME NOT NULL,
  ModifiedDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS JetReturnItemRequest (
  JetReturnItemRequestId INT AUTO_INCREMENT PRIMARY KEY,
  JetReturnId INT NOT NULL,
  order_item_id VARCHAR(50) NULL,
  alt_order_item_id VARCHAR(50) NULL,
  merchant_sku VARCHAR(50) NULL,
  merchant_sku_title VARCHAR(255) NULL,
  return_quantity INT NULL,
  reason VARCHAR(255) NULL,
  principal DOUBLE NULL,
  tax DOUBLE NULL,
  shipping_cost DOUBLE NULL,
  shipping_tax DOUBLE NULL,
  CreatedDate DATETIME NOT NULL,
  ModifiedDate DATETIME NOT NULL,
  FOREIGN KEY (JetReturnId) REFERENCES JetReturn (JetReturnId)
);

CREATE TABLE IF NOT EXISTS JetReturnItemResponse (
  JetReturnItemResponseId INT AUTO_INCREMENT PRIMARY KEY,
  JetReturnId INT NOT NULL,
  alt_order_item_id VARCHAR(50) NULL,
  total_quantity_returned INT NULL,
  order_return_refund_qty INT NULL,
  return_refund_feedback VARCHAR(255) NULL,
  notes VARCHAR(255) NULL,
  principal DOUBLE NULL,
  tax DOUBLE NULL,
  shipping_cost DOUBLE NULL,
  shipping_tax DOUBLE NULL,
  CreatedDate DATETIME NOT NULL,
  ModifiedDate DATETIME NOT NULL,
  FOREIGN KEY (JetReturnId) REFERENCES JetReturn (JetReturnId)
);

CREATE TABLE IF NOT EXISTS JetRefund (
  JetRefundId INT AUTO_INCREMENT PRIMARY KEY,
  refund_authorization_id VARCHAR(50) NULL,
  reference_merchant_order_id VARCHAR(50) NULL,
  merchant_order_id VARCHAR(50) NOT NULL,
  reference_order_id VARCHAR(50) NULL,
  alt_order_id VARCHAR(50) NULL,
  alt_refund_id VARCHAR(50) NULL,
  refund_status VARCHAR(30) NULL,
  CreatedDate DATETIME NOT NULL,
  ModifiedDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS JetRefundItem (
  JetRefundItemId INT AUTO_INCREMENT PRIMARY KEY,
  JetRefundId INT NOT NULL,
  order_item_id VARCHAR(50) NULL,
  alt_order_item_id VARCHAR(50) NULL,
  total_quantity_returned INT NULL,
  order_return_refund_qty INT NULL,
  refund_reason VARCHAR(255) NULL,
  refund_feedback VARCHAR(255) NULL,
  notes VARCHAR(255) NULL,
  principal DOUBLE NULL,
  tax DOUBLE NULL,
  shipping_cost DOUBLE NULL,
  shipping_tax DOUBLE NULL,
  CreatedDate DATETIME NOT NULL,
  ModifiedDate DATETIME NOT NULL,
  FOREIGN KEY (JetRefundId) REFERENCES JetRefund (JetRefundId)
);

CREATE TABLE IF NOT EXISTS ProductListingSalesChannelReject (
  ProductListingSalesChannelRejectId INT AUTO_INCREMENT PRIMARY KEY,
  ProductListingSalesChannelId INT NOT NULL,
  ReasonDescription VARCHAR(255) NOT NULL,
  CreateUser INT NOT NULL,
  ModifyUser INT NOT NULL
);

-- Sears
-- Sears: the purchase orders and their lines as Sears gives them (a line's ItemId: the product listing), with the
-- company's order; the feeds sent to Sears and what its processing reports said of them.
CREATE TABLE IF NOT EXISTS SearsOrder (
  SearsOrderId INT AUTO_INCREMENT PRIMARY KEY,
  PoNo VARCHAR(50) NOT NULL,
  PoNoWithDate VARCHAR(60) NOT NULL UNIQUE,
  PoStatus VARCHAR(30) NOT NULL,
  PoOrderDate DATETIME NOT NULL,
  PoOrderTime VARCHAR(20) NULL,
  InternalOrderId INT NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);

CREATE TABLE IF NOT EXISTS SearsOrderLine (
  SearsOrderLineId INT AUTO_INCREMENT PRIMARY KEY,
  SearsOrderId INT NOT NULL,
  LineNo INT NOT NULL,
  ItemId VARCHAR(50) NOT NULL,
  MfgPartNo VARCHAR(255) NULL,
  OrderQty INT NOT NULL,
  UnitPrice DECIMAL(12,2) NOT NULL,
  UNIQUE (SearsOrderId, LineNo),
  FOREIGN KEY (SearsOrderId) REFERENCES SearsOrder (SearsOrderId)
);

CREATE TABLE IF NOT EXISTS SearsFeed (
  SearsFeedId INT AUTO_INCREMENT PRIMARY KEY,
  FeedType VARCHAR(30) NOT NULL,
  DocumentId VARCHAR(100) NOT NULL,
  Status VARCHAR(50) NOT NULL,
  SubmissionDate DATETIME NOT NULL,
  RecordCount INT NULL,
  RecordWarningCount INT NULL,
  RecordErrorCount INT NULL,
  RecordAcceptedCount INT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);

CREATE TABLE IF NOT EXISTS SearsFeedError (
  SearsFeedErrorId INT AUTO_INCREMENT PRIMARY KEY,
  SearsFeedId INT NOT NULL,
  RecordId VARCHAR(100) NULL,
  ProductListingId INT NULL,
  ErrorType VARCHAR(20) NOT NULL,
  Message TEXT NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  FOREIGN KEY (SearsFeedId) REFERENCES SearsFeed (SearsFeedId)
);

-- 3dCart and Signifyd
-- The web store's order lines, its orders' Signifyd fraud cases, and its listings as the site search shows them.
CREATE TABLE IF NOT EXISTS Cart3DOrderLine (
  Cart3DOrderLineId INT AUTO_INCREMENT PRIMARY KEY,
  Cart3DOrderId INT NOT NULL,
  ItemId VARCHAR(100) NULL,                       -- the store's SKU: the product listing id
  MfgPartNo VARCHAR(100) NULL,
  ItemDescription VARCHAR(500) NULL,
  ItemQuantity INT NOT NULL,
  ItemUnitPrice DECIMAL(12,2) NOT NULL,
  CatalogId INT NULL
);
CREATE TABLE IF NOT EXISTS Cart3DOrderSignifydCase (
  Cart3DOrderSignifydCaseId INT AUTO_INCREMENT PRIMARY KEY,
  Cart3DOrderId INT NOT NULL,
  InternalStatus VARCHAR(50) NOT NULL,            -- Awaiting Submission, Submitted, Error
  InternalStatusLog TEXT NULL,
  CaseId INT NULL,
  Uuid VARCHAR(100) NULL,
  Headline VARCHAR(255) NULL,
  GuaranteeDisposition VARCHAR(50) NULL,
  ReviewDisposition VARCHAR(50) NULL,
  Status VARCHAR(50) NULL,
  Score DOUBLE NULL,
  AdjustedScore DOUBLE NULL,
  UpdatedAt DATETIME NULL,
  CreateDate DATETIME NOT NULL,
  ModifyDate DATETIME NOT NULL,
  ModifyUser INT NOT NULL
);
CREATE TABLE IF NOT EXISTS SearchSpringProduct (
  ProductListingSalesChannelId INT PRIMARY KEY,
  ProductListingId INT NOT NULL,
  CatalogId INT NULL,
  Category VARCHAR(255) NULL,
  SubCategory VARCHAR(255) NULL,
  ProductUrl VARCHAR(500) NULL,
  ImageUrl VARCHAR(500) NULL,
  ThumbnailImageUrl VARCHAR(500) NULL,
  ProductName VARCHAR(500) NULL,
  ShortDescription TEXT NULL,
  MfgName VARCHAR(255) NULL,
  MfgPartNo VARCHAR(255) NULL,
  Upc VARCHAR(50) NULL,
  ProductType VARCHAR(255) NULL,
  Categories VARCHAR(1000) NULL,                  -- the category path, '|'-separated
  DepartmentHierarchy VARCHAR(1000) NULL,         -- the category path, "A > B > C"
  ProductCreateDate DATETIME NULL,
  ListPrice DECIMAL(12,2) NOT NULL DEFAULT 0,
  SalePrice DECIMAL(12,2) NULL,
  OnSale TINYINT(1) NOT NULL DEFAULT 0,
  Msrp DECIMAL(12,2) NULL,
  QtyInStock INT NOT NULL DEFAULT 0,
  RedeemPoints INT NULL,
  HideProduct TINYINT(1) NOT NULL DEFAULT 0,
  NotForSale TINYINT(1) NULL,
  FreeShipping TINYINT(1) NOT NULL DEFAULT 0,
  PriceDisplayText VARCHAR(255) NULL,
  ShippingWeight DECIMAL(12,2) NULL,
  BrandName VARCHAR(255) NULL,                    -- the search filters
  ReviewRating DECIMAL(4,2) NULL,
  ReviewCount INT NULL,
  Color VARCHAR(100) NULL,
  PrintColor VARCHAR(100) NULL,
  OperatingSystem VARCHAR(100) NULL,
  MemorySize VARCHAR(100) NULL,
  HardDriveSize VARCHAR(100) NULL,
  ScreenSize DOUBLE NULL,
  CableType VARCHAR(100) NULL,
  CableLength DOUBLE NULL,
  ProcessorMfg VARCHAR(100) NULL,
  ProcessorCore VARCHAR(100) NULL,
  ProcessorType VARCHAR(100) NULL,
  ProcessorSupported VARCHAR(100) NULL,
  ProductModel VARCHAR(100) NULL,
  CreateDate DATETIME NULL,
  CreateUser INT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);
-- The web store's listings in the feed Google Shopping reads.
CREATE TABLE IF NOT EXISTS GoogleFeedProduct (
  ProductListingSalesChannelId INT PRIMARY KEY,
  ProductListingId INT NOT NULL,
  GoogleCategoryId INT NULL,
  Title VARCHAR(500) NULL,
  Description TEXT NULL,
  BuyCalvinoCategory VARCHAR(1000) NULL,
  ProductUrl VARCHAR(500) NULL,
  PrimaryImageUrl VARCHAR(500) NULL,
  `Condition` VARCHAR(20) NULL,
  Availability VARCHAR(20) NULL,
  Price DECIMAL(12,2) NOT NULL,
  SalePrice DECIMAL(12,2) NULL,
  Upc VARCHAR(50) NULL,
  MfgPartNo VARCHAR(255) NULL,
  Brand VARCHAR(255) NULL,
  Color VARCHAR(100) NULL,
  Gender VARCHAR(20) NULL,
  AgeGroup VARCHAR(20) NULL,
  ShippingWeight DECIMAL(12,2) NULL,
  Active TINYINT(1) NOT NULL DEFAULT 1,
  ProductModifyDate DATETIME NULL,
  CreateDate DATETIME NOT NULL,
  CreateUser INT NOT NULL,
  ModifyDate DATETIME NULL,
  ModifyUser INT NULL
);
-- The store's customer export (3dCartCustomerUpdates): comma-delimited, a header row first.
CREATE TABLE IF NOT EXISTS Cart3DCustomerImport (
  CustomerId INT NULL,
  Email VARCHAR(255) NULL,
  FirstName VARCHAR(100) NULL,
  LastName VARCHAR(100) NULL,
  Company VARCHAR(255) NULL,
  SalesPerson VARCHAR(200) NULL,
  LastUpdate DATETIME NULL
);
