-- Rows for a run on this machine (loaded by stubs/start.sh into the database 'vault'): the processors' users and
-- their tasks, pointed at this machine's services. Idempotent.
INSERT INTO `User` (UserId, UserName) VALUES
  (1, 'MarketplaceProcessor@company.example'),
  (2, 'VendorProcessor@company.example'),
  (3, 'SyteFen@company.example')
ON DUPLICATE KEY UPDATE UserName = VALUES(UserName);

INSERT INTO Task (TaskId, Name, Description, Processor, ServerLocation, Frequency, Minutes, Active, LogTaskRun) VALUES
  (1, 'WalmartGetOrders', 'Walmart Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1),
  (2, 'AmazonGetOrders', 'Amazon Get Orders', 'MarketplaceProcessor', 'Local', 'Interval', 30, 1, 1)
ON DUPLICATE KEY UPDATE Name = VALUES(Name), Description = VALUES(Description), Processor = VALUES(Processor),
  ServerLocation = VALUES(ServerLocation), Frequency = VALUES(Frequency), Minutes = VALUES(Minutes),
  Active = VALUES(Active), LogTaskRun = VALUES(LogTaskRun);
