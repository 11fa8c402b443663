-- The Vault database: the tables and views the program and its libraries read and write (MariaDB).
-- Idempotent: loading it again keeps the data.

CREATE TABLE IF NOT EXISTS `User` (
  UserId INT AUTO_INCREMENT PRIMARY KEY,
  UserName VARCHAR(256) NOT NULL UNIQUE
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

-- A vendor's stock of a product, as its last feed gave it.
CREATE TABLE IF NOT EXISTS VendorProduct (
  VendorProductId INT AUTO_INCREMENT PRIMARY KEY,
  VendorId INT NOT NULL,
  VendorSku VARCHAR(100) NOT NULL,
  QtyAvailable INT NOT NULL DEFAULT 0,
  InventoryDate DATETIME NULL,
  UNIQUE (VendorId, VendorSku)
);
