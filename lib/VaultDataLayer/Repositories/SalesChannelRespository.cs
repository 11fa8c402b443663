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
        /// Lists the active product listings with a UPC on the Sears sales channel as the Jet channel's are, and brings
        /// its listings' prices and stock up to date.
        /// </summary>
        public void CreateSearsInventoryListings(int taskId, int salesChannelId, bool zeroQtyExport, DateTime runDate, int userId)
        {
            Context.spCreateJetProductListings(taskId, salesChannelId, zeroQtyExport, runDate, userId);
        }

        /// <summary>
        /// The Sears sales channel's listings added since the date, with their products.
        /// </summary>
        public List<spGetNewSearsProductListings_Result> GetNewSearsProductListings(DateTime since)
        {
            return Context.Database.SqlQuery<spGetNewSearsProductListings_Result>(
                "SELECT c.ProductListingId, c.MarketplaceSku, p.Upc, p.MfgName AS BrandName, pl.MfgPartNo, c.Quantity, c.ListPrice, c.Map, c.Msrp " +
                "FROM ProductListingSalesChannel c JOIN SalesChannel sc ON sc.SalesChannelId = c.SalesChannelId AND sc.Name = 'Sears' " +
                "JOIN ProductListing pl ON pl.ProductListingId = c.ProductListingId LEFT JOIN Product p ON p.ProductId = pl.ProductId " +
                "WHERE c.CreateDate >= @since ORDER BY c.ProductListingId", new MySqlParameter("@since", since)).ToList();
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

        /// <summary>
        /// Brings the listings of the task's Rakuten sales channel (its parameter SalesChannelId) up to date as
        /// CreateWalmartInventoryListings does.
        /// </summary>
        public void CreateRakutenInventoryListings(int taskId, bool zeroQtyExport, DateTime runDate, int userId)
        {
            CreateWalmartInventoryListings(taskId, TaskSalesChannelId(taskId), zeroQtyExport, runDate, userId);
        }

        /// <summary>
        /// The listings of the task's Rakuten sales channel (its parameter SalesChannelId), with their products and
        /// Rakuten categories, and their quantity (0 with zeroQtyExport).
        /// </summary>
        public List<spGetRakutenProductListings_Result> GetRakutenProductListings(int taskId, bool zeroQtyExport, DateTime runDate, int userId)
        {
            return Context.Database.SqlQuery<spGetRakutenProductListings_Result>(
                "SELECT c.ProductListingId, c.ProductListingSalesChannelId, c.SellerSku, c.MarketplaceSku, c.MarketplaceProductClassificationId, " +
                "c.MarketplaceClassificationCode AS ClassificationCode, c.ModifyDate, c.ListPriceModifyDate, c.QuantityModifyDate, c.ListPrice, c.Map, NULL AS MapType, c.Msrp, " +
                "IF(@zeroQtyExport, 0, c.Quantity) AS Quantity, 0 AS OfferExpeditedShipping, 0 AS OfferTwoDayShipping, 0 AS OfferOneDayShipping, 0 AS OfferLocalDeliveryShippingRates, c.Active, " +
                "c.ProductListingStatusReasonId, p.Description AS ProductName, p.MfgName AS Brand, p.MfgPartNo, p.Upc, p.CarrierShipWeight AS ShipWeight " +
                "FROM ProductListingSalesChannel c JOIN ProductListing pl ON pl.ProductListingId = c.ProductListingId LEFT JOIN Product p ON p.ProductId = pl.ProductId " +
                "WHERE c.SalesChannelId = @salesChannelId",
                new MySqlParameter("@salesChannelId", TaskSalesChannelId(taskId)), new MySqlParameter("@zeroQtyExport", zeroQtyExport)).ToList();
        }

        private int TaskSalesChannelId(int taskId)
        {
            return Convert.ToInt32(Context.Database.SqlQuery<string>("SELECT ParamValue FROM vIntegrationParameter WHERE TaskId = @taskId AND ParamName = 'SalesChannelId'",
                new MySqlParameter("@taskId", taskId)).Single());
        }

        /// <summary>
        /// Brings the listings of the Flxpoint sales channels up to date as CreateWalmartInventoryListings does.
        /// </summary>
        public void CreateFlxpointInventoryListings(int taskId, bool zeroQtyExport, DateTime runDate, int userId)
        {
            foreach (int salesChannelId in Context.FlxpointFeedSettings.Where(s => s.SalesChannelId != null).Select(s => s.SalesChannelId.Value).ToList())
                CreateWalmartInventoryListings(taskId, salesChannelId, zeroQtyExport, runDate, userId);
        }

        /// <summary>
        /// The Flxpoint sales channels' listings that have their Flxpoint product: the product, the vendors' lowest cost as
        /// the wholesale cost, the listing's MSRP, MAP and quantity, and 1 as Archived when the listing is inactive.
        /// </summary>
        public List<spGetFlxpointProductCostFeed_Result> GetFlxpointProductCostFeed()
        {
            return Context.Database.SqlQuery<spGetFlxpointProductCostFeed_Result>(
                "SELECT c.SellerSku AS Sku, f.Brand, f.MfgPartNo, f.ParentCategory, f.ChildCategory, f.Title, f.Description, f.Upc, f.ShipWeight, f.ImageUrl, f.ProductType, " +
                "(SELECT MIN(vp.Cost) FROM VendorProduct vp WHERE vp.ProductId = l.ProductId) AS WholesaleCost, c.Msrp, c.Map, c.Quantity, IF(c.Active, 0, 1) AS Archived " +
                "FROM ProductListingSalesChannel c JOIN FlxpointFeedSetting s ON s.SalesChannelId = c.SalesChannelId JOIN FlxpointProduct f ON f.ProductListingId = c.ProductListingId " +
                "JOIN ProductListing l ON l.ProductListingId = c.ProductListingId ORDER BY c.SellerSku").ToList();
        }

        #region Newegg

        // the listings of the task's sales channel (its parameter SalesChannelId), with the task, products and channel
        internal const string TASK_LISTINGS =
            "FROM ProductListingSalesChannel c JOIN vIntegrationParameter t ON t.TaskId = @taskId AND t.ParamName = 'SalesChannelId' AND t.ParamValue = CAST(c.SalesChannelId AS CHAR) " +
            "JOIN Task k ON k.TaskId = t.TaskId JOIN SalesChannel sc ON sc.SalesChannelId = c.SalesChannelId JOIN ProductListing pl ON pl.ProductListingId = c.ProductListingId " +
            "LEFT JOIN Product p ON p.ProductId = pl.ProductId ";

        // a listing as Newegg is sent it: the manufacturer under the name Newegg knows it by, MAP shown at checkout when above the price
        internal const string NEWEGG_LISTING = "c.MarketplaceSku, 'USD' AS Currency, IF(c.Map > c.ListPrice, 'True', 'False') AS CheckoutMap, IF(c.Active, 'True', 'False') AS ActivationMark, " +
            "COALESCE((SELECT b.Brand FROM MarketplaceMfgNameReference b WHERE b.MarketplaceId = sc.MarketplaceId AND b.MfgName = p.MfgName LIMIT 1), p.MfgName) AS MfgName, " +
            "p.MfgPartNo, p.Upc, 'default' AS Shipping, 'New' AS ItemCondition, c.Msrp, c.Map, ";

        /// <summary>
        /// Brings the listings of the task's sales channel up to date with their product listings and stock.
        /// </summary>
        public void CreateNeweggInventoryListings(int taskId, bool zeroQtyExport, DateTime runDate, int userId)
        {
            CreateWalmartInventoryListings(taskId, TaskSalesChannelId(taskId), zeroQtyExport, runDate, userId);
        }

        /// <summary>
        /// The listings of the task's sales channel whose stock or price changed since the task last ran, or that are
        /// not on Newegg yet (no Newegg item number).
        /// </summary>
        public IEnumerable<spGetNeweggProductListingUpdates_Result> GetNeweggProductListingUpdates(int taskId, bool zeroQtyExport, DateTime runDate, int userId)
        {
            return Context.Database.SqlQuery<spGetNeweggProductListingUpdates_Result>(
                "SELECT c.SellerSku, " + NEWEGG_LISTING + "'Seller' AS FulfillmentOption, 'USA' AS WarehouseLocation, c.ListPrice, c.Quantity AS ListQuantity, " +
                "AsBool(k.LastRunDate IS NULL OR c.QuantityModifyDate > k.LastRunDate) AS ExportQuantityChange, AsBool(k.LastRunDate IS NULL OR c.ListPriceModifyDate > k.LastRunDate) AS ExportPriceChange, " +
                "AsBool(COALESCE(c.MarketplaceSku, '') = '') AS ExportItemCreation " + TASK_LISTINGS +
                "WHERE c.SellerSku IS NOT NULL HAVING ExportQuantityChange OR ExportPriceChange OR ExportItemCreation ORDER BY c.SellerSku",
                new MySqlParameter("@taskId", taskId)).ToList();
        }

        public IEnumerable<spGetNeweggProductListings_Result> GetNeweggProductListings(int taskId, bool zeroQtyExport, DateTime runDate, int userId)
        {
            return Context.Database.SqlQuery<spGetNeweggProductListings_Result>("SELECT c.SellerSku AS NeweggSku, " + NEWEGG_LISTING + "c.ListPrice, c.Quantity AS ListQuantity " +
                TASK_LISTINGS + "WHERE c.SellerSku IS NOT NULL ORDER BY c.SellerSku", new MySqlParameter("@taskId", taskId)).ToList();
        }

        /// <summary>
        /// The volume discounts (NeweggVolumePricing) of the task's listings whose price changed since the task last ran;
        /// a listing without one is switched off.
        /// </summary>
        public List<spGetNeweggVolumePricingExport_Result> GetNeweggVolumePricingExport(int taskId, DateTime runDate)
        {
            return Context.Database.SqlQuery<spGetNeweggVolumePricingExport_Result>(
                "SELECT c.SellerSku, c.MarketplaceSku, IF(v.VolumeActivation, 'True', 'False') AS VolumeActivation, v.Qty1LowerBound, v.Qty2LowerBound, v.Qty3LowerBound, " +
                "v.Qty1ListPrice, v.Qty2ListPrice, v.Qty3ListPrice, v.Qty1Shipping, v.Qty2Shipping, v.Qty3Shipping " + TASK_LISTINGS +
                "LEFT JOIN NeweggVolumePricing v ON v.ProductListingSalesChannelId = c.ProductListingSalesChannelId WHERE c.SellerSku IS NOT NULL AND c.MarketplaceSku <> '' AND (k.LastRunDate IS NULL OR c.ListPriceModifyDate > k.LastRunDate) ORDER BY c.SellerSku",
                new MySqlParameter("@taskId", taskId)).ToList();
        }

        #endregion

        /// <summary>
        /// Brings the sales channel's eBay listings up to date as CreateWalmartInventoryListings does; with
        /// getAllClassifications their eBay categories are cleared, to be assigned again.
        /// </summary>
        public void CreateEbayInventoryListings(int taskId, int salesChannelId, bool getAllClassifications, DateTime runDate, int userId)
        {
            if (getAllClassifications)
                Context.Database.ExecuteSqlCommand("UPDATE ProductListingSalesChannel SET MarketplaceClassificationCode = NULL WHERE SalesChannelId = @salesChannelId",
                    new MySqlParameter("@salesChannelId", salesChannelId));
            CreateWalmartInventoryListings(taskId, salesChannelId, false, runDate, userId);
        }

        /// <summary>
        /// Brings the sales channel's Target listings up to date as the eBay ones.
        /// </summary>
        public void CreateTargetInventoryListings(int taskId, int salesChannelId, bool getAllClassifications, DateTime runDate, int userId)
        {
            CreateEbayInventoryListings(taskId, salesChannelId, getAllClassifications, runDate, userId);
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
