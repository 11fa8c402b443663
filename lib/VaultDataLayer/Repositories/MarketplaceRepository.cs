using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class MarketplaceRepository : RepositoryBase
    {
        public IQueryable<Marketplace> All
        {
            get { return Context.Marketplaces; }
        }

        public Marketplace FindById(int marketplaceId)
        {
            return Context.Marketplaces.FirstOrDefault(m => m.MarketplaceId == marketplaceId);
        }

        #region Automatic order processing

        /// <summary>
        /// The purchasers scheduled on the day's marketplace orders.
        /// </summary>
        public IEnumerable<spGetMarketplaceResourceScheduleByDate_Result> GetMarketplaceResourceScheduleByDate(DateTime date)
        {
            return Context.Database.SqlQuery<spGetMarketplaceResourceScheduleByDate_Result>(
                "SELECT MarketplaceId, AssignedUserId, ResourceActive FROM MarketplaceResourceSchedule WHERE ScheduleDate = DATE(@date) ORDER BY MarketplaceId, AssignedUserId",
                new MySqlParameter("@date", date)).ToList();
        }

        /// <summary>
        /// Makes the user the purchaser of the marketplace's order (its id, or source|id); 1 when the order was found.
        /// </summary>
        public int AssignUserToMarketplaceOrder(int marketplaceId, string marketplaceOrderId, int? userId, int processorUserId)
        {
            return Context.Database.ExecuteSqlCommand(
                "UPDATE `Order` o JOIN SalesChannel c ON c.SalesChannelId = o.SalesChannelId SET o.AssignedUserId = @userId, o.ModifyDate = NOW(), o.ModifyUser = @processorUserId " +
                "WHERE c.MarketplaceId = @marketplaceId AND (o.MarketplaceOrderId = @orderId OR CONCAT(o.MarketplaceOrderSource, '|', o.MarketplaceOrderId) = @orderId)",
                new MySqlParameter("@userId", (object)userId ?? DBNull.Value), new MySqlParameter("@processorUserId", processorUserId),
                new MySqlParameter("@marketplaceId", marketplaceId), new MySqlParameter("@orderId", marketplaceOrderId)) > 0 ? 1 : 0;
        }

        public Cart3DCustomer GetCart3DCustomer(int customerId)
        {
            return Context.Cart3DCustomers.FirstOrDefault(c => c.CustomerId == customerId);
        }

        /// <summary>
        /// The store's customers whose sales rep in the store is not the user the company assigned them, with the user.
        /// </summary>
        public List<Cart3DCustomer> Get3dCartCustomersNeedingAssignedUsers()
        {
            return Context.Cart3DCustomers.Include(c => c.User)
                .Where(c => c.User != null && (c.SalesPerson == null || c.SalesPerson != c.User.FirstName + " " + c.User.LastName)).ToList();
        }

        #endregion

        #region Amazon listing matches

        /// <summary>
        /// The Amazon matches still in error or unverified, with their catalog product's UPC, part number (letters and
        /// digits only too), manufacturer and cheapest vendor, to look up on Amazon by UPC.
        /// </summary>
        public List<spGetMarketplaceListingsForSearch_Result> GetMarketplaceListingsForSkuSearch()
        {
            return Context.Database.SqlQuery<spGetMarketplaceListingsForSearch_Result>(
                "SELECT x.MarketplaceId, m.Name AS MarketplaceName, s.StatusName, x.MarketplaceProductListingXrefId, l.ProductParentId, p.Upc AS ProductUpc, " +
                "p.Upc AS ProductIdentifierValue, p.MfgPartNo, REGEXP_REPLACE(p.MfgPartNo, '[^A-Za-z0-9]', '') AS MfgPartNoStripped, p.MfgName AS ProductMfgName, " +
                "(SELECT v.Name FROM VendorProduct vp JOIN Vendor v ON v.VendorId = vp.VendorId WHERE vp.ProductId = p.ProductId ORDER BY vp.Cost, v.Name LIMIT 1) AS SourceProductVendor, " +
                "'EACH' AS UnitOfMeasure FROM MarketplaceProductListingXref x JOIN Marketplace m ON m.MarketplaceId = x.MarketplaceId " +
                "JOIN MarketplaceProductListingStatus s ON s.MarketplaceProductListingStatusId = x.MarketplaceProductListingStatusId " +
                "JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = x.ProductListingSalesChannelId JOIN ProductListing l ON l.ProductListingId = c.ProductListingId " +
                "JOIN Product p ON p.ProductId = l.ProductId WHERE m.Name = 'Amazon' AND s.StatusName IN ('ERROR', 'UNVERIFIED')").ToList();
        }

        public IQueryable<fnGetMarketplaceMfgNameReferences_Result> GetMarketplaceMfgNameReferences(int marketplaceId, string brand)
        {
            return Context.MarketplaceMfgNameReferences.Where(r => r.MarketplaceId == marketplaceId && r.Brand == brand);
        }

        public void LogMarketplaceProductListingSearch(int productParentId, int sourceId, DateTime searchDate, string status, string responseError,
            int numberOfProducts, int numberOfBundles, int numberMatched)
        {
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO MarketplaceProductListingSearch (ProductParentId, SourceId, SearchDate, Status, ResponseError, NumberOfProducts, NumberOfBundles, NumberMatched) " +
                "VALUES (@productParentId, @sourceId, @searchDate, @status, @responseError, @numberOfProducts, @numberOfBundles, @numberMatched)",
                new MySqlParameter("@productParentId", productParentId), new MySqlParameter("@sourceId", sourceId), new MySqlParameter("@searchDate", searchDate),
                new MySqlParameter("@status", (object)status ?? DBNull.Value), new MySqlParameter("@responseError", (object)responseError ?? DBNull.Value),
                new MySqlParameter("@numberOfProducts", numberOfProducts), new MySqlParameter("@numberOfBundles", numberOfBundles), new MySqlParameter("@numberMatched", numberMatched));
        }

        /// <summary>
        /// The matched marketplace SKUs that lack a value of one of their marketplace's attributes.
        /// </summary>
        public List<spGetMarketplaceListingsNeedingAttributes_Result> GetMarketplaceListingsNeedingAttributes()
        {
            return Context.Database.SqlQuery<spGetMarketplaceListingsNeedingAttributes_Result>(
                "SELECT DISTINCT x.MarketplaceId, m.Name AS MarketplaceName, a.AttributeName, x.MarketplaceSku FROM MarketplaceProductListingXref x " +
                "JOIN Marketplace m ON m.MarketplaceId = x.MarketplaceId JOIN MarketplaceAttribute a ON a.MarketplaceId = x.MarketplaceId " +
                "LEFT JOIN MarketplaceListingAttribute v ON v.MarketplaceId = x.MarketplaceId AND v.MarketplaceSku = x.MarketplaceSku AND v.AttributeName = a.AttributeName " +
                "WHERE x.MarketplaceSku IS NOT NULL AND v.AttributeValue IS NULL").ToList();
        }

        /// <summary>
        /// Gives the marketplace SKU the attribute's value (the unit, when one is given, follows the value).
        /// </summary>
        public void UpdateMarketplaceListingAttribute(int marketplaceId, string marketplaceSku, string attributeName, string attributeValue, string unitOfMeasure, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO MarketplaceListingAttribute (MarketplaceId, MarketplaceSku, AttributeName, AttributeValue, ModifyDate, ModifyUser) VALUES (@marketplaceId, @sku, @name, @value, NOW(), @userId) " +
                "ON DUPLICATE KEY UPDATE AttributeValue = VALUES(AttributeValue), ModifyDate = VALUES(ModifyDate), ModifyUser = VALUES(ModifyUser)",
                new MySqlParameter("@marketplaceId", marketplaceId), new MySqlParameter("@sku", marketplaceSku), new MySqlParameter("@name", attributeName),
                new MySqlParameter("@value", string.IsNullOrEmpty(unitOfMeasure) ? attributeValue : attributeValue + " " + unitOfMeasure), new MySqlParameter("@userId", userId));
        }

        #endregion

        public List<vMarketplaceVendorCarrierXref> FindvMarketplaceVendorCarrierXrefs(string marketplaceName, int vendorId, string vendorCarrierCode)
        {
            return Context.vMarketplaceVendorCarrierXrefs.Where(x => x.MarketplaceName == marketplaceName && x.VendorId == vendorId && x.VendorCarrierCode == vendorCarrierCode).ToList();
        }

        /// <summary>
        /// The marketplace's carrier code and ship method for the vendor's carrier code.
        /// </summary>
        public List<spGetMarketplaceCarrierByVendorCode_Result> FindMarketplaceCarriersByVendorCarrier(int marketplaceId, int vendorId, string carrierCode)
        {
            return Context.Database.SqlQuery<spGetMarketplaceCarrierByVendorCode_Result>(
                "SELECT MarketplaceCarrierCode, MarketplaceShipMethod AS MarketplaceCarrierService FROM MarketplaceCarrierXref WHERE MarketplaceId = @marketplaceId AND VendorCarrierCode = @carrierCode",
                new MySqlParameter("@marketplaceId", marketplaceId), new MySqlParameter("@carrierCode", carrierCode)).ToList();
        }

        #region Walmart item report

        // the sales channel whose listings the item report shows
        private const string WALMART_SALES_CHANNEL = "Walmart RenroTix";

        /// <summary>
        /// Loads the item report's bulk file ('|'-delimited, header row first) into WalmartItemReport.
        /// </summary>
        public int? BulkInsertWalmartItemReport(string bulkFilePath)
        {
            return BulkInsert("WalmartItemReport", bulkFilePath);
        }

        /// <summary>
        /// Matches the report's SKUs (product listing ids) to the Walmart listings, gives them Walmart's item id as their
        /// marketplace SKU, and notes, in WalmartItemReportUpdate, each listing whose price or stock on Walmart differs
        /// from the listing's.
        /// </summary>
        public void PerformWalmartItemReportProcessing(int userId)
        {
            const string MATCHED = " FROM WalmartItemReport r JOIN ProductListingSalesChannel p ON CAST(p.ProductListingId AS CHAR) = r.Sku " +
                                   "JOIN SalesChannel c ON c.SalesChannelId = p.SalesChannelId AND c.Name = @salesChannel WHERE ";
            const string COLUMNS = "INSERT INTO WalmartItemReportUpdate (UpdateType, ProductListingId, ListPrice, Map, Msrp, Quantity, PublishStatus, StatusChangeReason, CreateDate, CreateUser) ";
            const string VALUES = ", p.ProductListingId, p.ListPrice, p.Map, p.Msrp, p.Quantity, r.PublishStatus, r.StatusChangeReason, NOW(), @userId";
            Context.Database.ExecuteSqlCommand("DELETE FROM WalmartItemReportUpdate; " +
                "UPDATE ProductListingSalesChannel p JOIN SalesChannel c ON c.SalesChannelId = p.SalesChannelId AND c.Name = @salesChannel " +
                "JOIN WalmartItemReport r ON r.Sku = CAST(p.ProductListingId AS CHAR) SET p.MarketplaceSku = r.ItemId, p.ModifyDate = NOW(), p.ModifyUser = @userId " +
                "WHERE NOT (p.MarketplaceSku <=> r.ItemId); " +
                COLUMNS + "SELECT 'price'" + VALUES + MATCHED + "NOT (r.Price <=> p.ListPrice); " +
                COLUMNS + "SELECT 'inventory'" + VALUES + MATCHED + "NOT (r.InventoryCount <=> p.Quantity)",
                new MySqlParameter("@salesChannel", WALMART_SALES_CHANNEL), new MySqlParameter("@userId", userId));
        }

        public List<spGetWalmartItemReportUpdates_Result> GetWalmartItemReportUpdates()
        {
            return Context.Database.SqlQuery<spGetWalmartItemReportUpdates_Result>(
                "SELECT UpdateType, ProductListingId, ListPrice, Map, Msrp, Quantity, PublishStatus, StatusChangeReason FROM WalmartItemReportUpdate ORDER BY WalmartItemReportUpdateId").ToList();
        }

        #endregion

        /// <summary>
        /// The marketplaces' return notification tickets (subject with "Return") of an internal order that have no order
        /// adjustment of their order whose RMA number the ticket's text holds, oldest first; the Zendesk date (UTC) in local time.
        /// </summary>
        public List<spGetMarketplaceUnprocessedAutomatedReturns_Result> GetMarketplaceUnprocessedAutomatedReturns()
        {
            return Context.Database.SqlQuery<spGetMarketplaceUnprocessedAutomatedReturns_Result>(
                "SELECT t.TicketId, t.Description AS TicketDescription, c.Name AS SalesChannelName, c.MarketplaceId, c.SalesChannelId, t.MarketplaceOrderId, " +
                "t.InternalOrderId AS VaultInternalOrderId, CONVERT_TZ(t.ZendeskCreateDate, '+00:00', 'SYSTEM') AS ZendeskCreateDateLocalTime " +
                "FROM Ticket t JOIN SalesChannel c ON c.SalesChannelId = t.SalesChannelId WHERE t.Subject LIKE '%Return%' AND t.InternalOrderId IS NOT NULL " +
                "AND NOT EXISTS (SELECT 1 FROM OrderAdjustment a WHERE a.OrderId = t.InternalOrderId AND a.MarketplaceReferenceId <> '' " +
                "AND INSTR(t.Description, TRIM(a.MarketplaceReferenceId)) > 0) ORDER BY t.TicketId").ToList();
        }

        #region Rakuten feeds

        /// <summary>
        /// Logs a file sent to Rakuten (feedType "NewSku": new products) as not processed yet.
        /// </summary>
        public void LogRakutenFeed(string fileName, string feedType, int recordCount, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO RakutenFeed (FileName, FeedType, RecordCount, Processed, CreateDate, CreateUser) VALUES (@fileName, @feedType, @recordCount, 0, NOW(), @userId)",
                new MySqlParameter("@fileName", fileName), new MySqlParameter("@feedType", feedType), new MySqlParameter("@recordCount", recordCount), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// Marks the logged Rakuten feed of the file processed; returns the number of feeds marked.
        /// </summary>
        public int MarkRakutenFeedProcessed(string fileName, int userId)
        {
            return Context.Database.ExecuteSqlCommand(
                "UPDATE RakutenFeed SET Processed = 1, ModifyDate = NOW(), ModifyUser = @userId WHERE FileName = @fileName AND NOT Processed",
                new MySqlParameter("@fileName", fileName), new MySqlParameter("@userId", userId));
        }

        #endregion

        public List<spGetNeweggInventoryExportData_Result> GetNeweggInventoryExportData(int taskId, bool zeroQtyExport)
        {
            return Context.Database.SqlQuery<spGetNeweggInventoryExportData_Result>(
                "SELECT c.SellerSku AS SellerPartNbr, " + SalesChannelRespository.NEWEGG_LISTING + "c.MarketplaceSku AS NewEggItemNbr, c.ListPrice AS SellingPrice, " +
                "IF(@zeroQtyExport, 0, c.Quantity) AS Inventory " + SalesChannelRespository.TASK_LISTINGS + "WHERE c.SellerSku IS NOT NULL ORDER BY c.SellerSku",
                new MySqlParameter("@taskId", taskId), new MySqlParameter("@zeroQtyExport", zeroQtyExport)).ToList();
        }

        /// <summary>
        /// The leads not exported yet of orders a vendor shipped, rated Hot (score 7 or more), Warm (5 or 6) or Cold.
        /// </summary>
        public List<spGetMarketplaceOrdersForSalesforceLeads_Result> GetMarketplaceOrdersForSalesforceLeads()
        {
            return Context.Database.SqlQuery<spGetMarketplaceOrdersForSalesforceLeads_Result>(
                "SELECT d.OrderLeadId, d.OrderId, d.LeadScore, CASE WHEN d.LeadScore >= 7 THEN 'Hot' WHEN d.LeadScore >= 5 THEN 'Warm' ELSE 'Cold' END AS LeadRating, " +
                "m.Name AS MarketplaceName, o.MarketplaceOrderId, o.SalesChannelId, o.OrderDate AS PurchaseDate, d.OrderTotal, d.IsBusinessOrder " +
                "FROM OrderLead d JOIN `Order` o ON o.OrderId = d.OrderId JOIN Marketplace m ON m.MarketplaceId = d.MarketplaceId " +
                "WHERE d.ExportDate IS NULL AND EXISTS (SELECT 1 FROM VendorOrder v JOIN VendorOrderPackage k ON k.VendorOrderId = v.VendorOrderId " +
                "WHERE v.OrderId = d.OrderId AND k.TrackingNo IS NOT NULL) ORDER BY d.OrderLeadId").ToList();
        }

        /// <summary>
        /// The web store's order items delivered by now whose order has not been sent for a review request.
        /// </summary>
        public List<spGetCart3dOrdersNeedingReviews_Result> All3dCartOrdersNeedingReview()
        {
            return Context.Database.SqlQuery<spGetCart3dOrdersNeedingReviews_Result>(
                "SELECT o.Cart3DOrderId, o.InvoiceNo, o.OrderDate, o.CustomerId, o.CustomerName, o.CustomerEmail, i.CatalogId AS ProductCatalogId, i.ItemName AS ProductName, " +
                "o.EstimatedDeliveryDate FROM Cart3DOrder o JOIN Cart3DOrderItem i ON i.Cart3DOrderId = o.Cart3DOrderId " +
                "WHERE o.ReviewRequestSubmitDate IS NULL AND o.EstimatedDeliveryDate <= NOW() ORDER BY o.Cart3DOrderId, i.Cart3DOrderItemId").ToList();
        }

        /// <summary>
        /// The sales leads that are no CNET customer yet.
        /// </summary>
        public List<spGetSalesLeadsForSSIS_Result> GetCnetLeadsToProcess()
        {
            return Context.Database.SqlQuery<spGetSalesLeadsForSSIS_Result>(
                "SELECT MarketplaceOrderLeadsId, CompanyName, FirstName, LastName, Email, Phone, AccountId, AddressId, ContactId FROM MarketplaceOrderLeads " +
                "WHERE CnetCustomerNo IS NULL ORDER BY MarketplaceOrderLeadsId").ToList();
        }

        /// <summary>
        /// Adds the CNET customer made of the lead, and marks the lead with its customer number.
        /// </summary>
        public void CreateCnetAccountByLead(int marketplaceOrderLeadsId, string customerNo, string firstName, string lastName, int accountId, int addressId, int contactId, int userId)
        {
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO CnetAccount (CustomerNo, FirstName, LastName, AccountId, AddressId, ContactId, MarketplaceOrderLeadsId, CreateDate, CreateUser) " +
                "VALUES (@customerNo, @firstName, @lastName, @accountId, @addressId, @contactId, @leadId, NOW(), @userId); " +
                "UPDATE MarketplaceOrderLeads SET CnetCustomerNo = @customerNo WHERE MarketplaceOrderLeadsId = @leadId",
                new MySqlParameter("@customerNo", customerNo), new MySqlParameter("@firstName", firstName), new MySqlParameter("@lastName", lastName),
                new MySqlParameter("@accountId", accountId), new MySqlParameter("@addressId", addressId), new MySqlParameter("@contactId", contactId),
                new MySqlParameter("@leadId", marketplaceOrderLeadsId), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// Feedvisor's rows: the task's Amazon listings (listing id as SKU) with their cheapest vendor cost, Amazon's fee
        /// in percent, their floor and ceiling prices and whether Feedvisor reprices them.
        /// </summary>
        public IEnumerable<spGetAmazonFeedvisorExportData_Result> GetAmazonFeedvisorExportData(int taskId, int amazonFeePercent)
        {
            return Context.Database.SqlQuery<spGetAmazonFeedvisorExportData_Result>(
                "SELECT CAST(c.ProductListingId AS CHAR) AS Sku, c.SellerSku AS AmazonSellerSku, c.MarketplaceSku AS Asin, " +
                "(SELECT MIN(vp.Cost) FROM VendorProduct vp WHERE vp.ProductId = pl.ProductId) AS Cost, CAST(@fee AS DECIMAL(12,2)) AS AmazonFee, " +
                "CAST(0 AS DECIMAL(12,2)) AS ShippingCost, r.MinPrice AS FloorPrice, r.MaxPrice AS CeilingPrice, r.Managed AS Reprice, NULL AS BuyBoxShare, " +
                "c.Quantity AS AvailableQuantity, c.ListPrice AS ListedPriceOnAmazon, NULL AS ShippingPriceOnAmazon" +
                IntegrationRepository.REPRICER_LISTINGS + IntegrationRepository.REPRICER_ORDER,
                new MySqlParameter("@taskId", taskId), new MySqlParameter("@fee", amazonFeePercent)).ToList();
        }
    }
}
