using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class SalesChannelRespository : RepositoryBase
    {
        public IQueryable<SalesChannel> All
        {
            get { return Context.SalesChannels; }
        }

        public SalesChannel FindByName(string name)
        {
            return Context.SalesChannels.FirstOrDefault(c => c.Name == name);
        }

        /// <summary>
        /// Brings the sales channel's Walmart listings up to date with their product listings: their price, MAP and MSRP,
        /// and their stock, the vendors' stock of the product (none with zeroQtyExport); each change is dated with the
        /// run, as is a product listing changed since its row last was.
        /// </summary>
        public void CreateWalmartInventoryListings(int taskId, int salesChannelId, bool zeroQtyExport, DateTime runDate, int userId)
        {
            const string LISTINGS = "UPDATE ProductListingSalesChannel c JOIN ProductListing pl ON pl.ProductListingId = c.ProductListingId ";
            const string CHANNEL = " WHERE c.SalesChannelId = @salesChannelId";
            Context.Database.ExecuteSqlCommand(
                LISTINGS + "SET c.ListPrice = pl.ListPrice, c.Map = pl.Map, c.Msrp = pl.Msrp, c.ListPriceModifyDate = @runDate, c.ModifyDate = @runDate, c.ModifyUser = @userId" + CHANNEL +
                " AND NOT (c.ListPrice <=> pl.ListPrice AND c.Map <=> pl.Map AND c.Msrp <=> pl.Msrp); " +
                LISTINGS + "JOIN (SELECT l.ProductListingId, IF(@zeroQtyExport, 0, COALESCE(SUM(vp.QtyAvailable), 0)) AS Quantity FROM ProductListing l " +
                "LEFT JOIN VendorProduct vp ON vp.ProductId = l.ProductId GROUP BY l.ProductListingId) s ON s.ProductListingId = c.ProductListingId " +
                "SET c.Quantity = s.Quantity, c.QuantityModifyDate = @runDate, c.ModifyDate = @runDate, c.ModifyUser = @userId" + CHANNEL + " AND c.Quantity <> s.Quantity; " +
                LISTINGS + "SET c.ProductModifyDate = @runDate" + CHANNEL + " AND (c.ProductModifyDate IS NULL OR pl.ModifyDate > c.ProductModifyDate)",
                new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@zeroQtyExport", zeroQtyExport),
                new MySqlParameter("@runDate", runDate), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// The Amazon orders that have no internal order yet.
        /// </summary>
        public List<spGetNewAmazonRenewedOrders_Result> GetNewAmazonRenewedOrders()
        {
            return Context.Database.SqlQuery<spGetNewAmazonRenewedOrders_Result>("SELECT AmazonOrderId, PurchaseDate FROM AmazonOrderNew WHERE InternalOrderId IS NULL").ToList();
        }

        public List<spGetNewAmazonRenewedOrderLines_Result> GetNewAmazonRenewedOrderLines(string amazonOrderId)
        {
            return Context.Database.SqlQuery<spGetNewAmazonRenewedOrderLines_Result>(
                "SELECT l.OrderItemId, l.SellerSku, l.QuantityOrdered FROM AmazonOrderLineNew l JOIN AmazonOrderNew o ON o.AmazonOrderNewId = l.AmazonOrderNewId WHERE o.AmazonOrderId = @id",
                new MySqlParameter("@id", amazonOrderId)).ToList();
        }

        /// <summary>
        /// The active listings of the sales channel that have their seller SKU, with their price and quantity (0 with
        /// zeroQtyExport).
        /// </summary>
        public List<spGetAmazonInventoryExportData_Result> GetAmazonInventoryExportData(int salesChannelId, bool zeroQtyExport)
        {
            return Context.Database.SqlQuery<spGetAmazonInventoryExportData_Result>(
                "SELECT SellerSku AS Sku, ListPrice, IF(@zeroQtyExport, 0, Quantity) AS Quantity FROM ProductListingSalesChannel " +
                "WHERE SalesChannelId = @salesChannelId AND Active AND SellerSku IS NOT NULL ORDER BY SellerSku",
                new MySqlParameter("@salesChannelId", salesChannelId), new MySqlParameter("@zeroQtyExport", zeroQtyExport)).ToList();
        }

        /// <summary>
        /// The listings of the task's Walmart sales channel (its parameter WalmartSalesChannelId), with their products.
        /// </summary>
        public IEnumerable<spGetWalmartProductListings_Result> GetWalmartProductListings(int taskId, DateTime runDate)
        {
            return Context.Database.SqlQuery<spGetWalmartProductListings_Result>(
                "SELECT c.ProductListingId, c.ProductListingSalesChannelId, c.MarketplaceSku, c.ListPrice, c.Map, c.Msrp, c.Quantity, c.ListPriceModifyDate, " +
                "c.QuantityModifyDate, c.ProductModifyDate, c.Active, c.ProductListingStatusReasonId, p.Description AS ProductName, p.MfgName AS Brand, p.MfgPartNo, p.Upc, " +
                "c.MarketplaceClassificationCode AS ClassificationCode FROM ProductListingSalesChannel c " +
                "JOIN vIntegrationParameter t ON t.TaskId = @taskId AND t.ParamName = 'WalmartSalesChannelId' AND t.ParamValue = CAST(c.SalesChannelId AS CHAR) " +
                "JOIN ProductListing pl ON pl.ProductListingId = c.ProductListingId LEFT JOIN Product p ON p.ProductId = pl.ProductId",
                new MySqlParameter("@taskId", taskId)).ToList();
        }
    
        #region BuyCALVINO (the web store)

        /// <summary>
        /// Brings the store's listings up to date with their product listings, as CreateWalmartInventoryListings does.
        /// </summary>
        public void CreateBuyCalvinoInventoryListings(int taskId, int salesChannelId, bool zeroQtyExport, DateTime runDate, bool productUpdates, int userId)
        {
            CreateWalmartInventoryListings(taskId, salesChannelId, zeroQtyExport, runDate, userId);
        }

        /// <summary>
        /// Gives the SearchSpring products their listing's price, MSRP and stock; a changed product is dated with the run.
        /// </summary>
        public void PerformBuyCalvinoSearchSpringProductUpdates(DateTime runDate)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE SearchSpringProduct s JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = s.ProductListingSalesChannelId " +
                "SET s.ListPrice = c.ListPrice, s.Msrp = c.Msrp, s.QtyInStock = c.Quantity, s.ModifyDate = @runDate " +
                "WHERE NOT (s.ListPrice <=> c.ListPrice AND s.Msrp <=> c.Msrp AND s.QtyInStock <=> c.Quantity)", new MySqlParameter("@runDate", runDate));
        }

        /// <summary>
        /// Gives the Google feed's products their listing's price and availability; a changed product is dated with the run.
        /// </summary>
        public void PerformBuyCalvinoGoogleFeedProductUpdates(DateTime runDate)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE GoogleFeedProduct g JOIN ProductListingSalesChannel c ON c.ProductListingSalesChannelId = g.ProductListingSalesChannelId " +
                "SET g.Price = c.ListPrice, g.Availability = IF(c.Quantity > 0, 'in stock', 'out of stock'), g.ProductModifyDate = @runDate, g.ModifyDate = @runDate " +
                "WHERE NOT (g.Price <=> c.ListPrice AND g.Availability <=> IF(c.Quantity > 0, 'in stock', 'out of stock'))", new MySqlParameter("@runDate", runDate));
        }

        #endregion
}
}
