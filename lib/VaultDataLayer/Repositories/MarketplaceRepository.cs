using System.Collections.Generic;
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

        public List<vMarketplaceVendorCarrierXref> FindvMarketplaceVendorCarrierXrefs(string marketplaceName, int vendorId, string vendorCarrierCode)
        {
            return Context.vMarketplaceVendorCarrierXrefs.Where(x => x.MarketplaceName == marketplaceName && x.VendorId == vendorId && x.VendorCarrierCode == vendorCarrierCode).ToList();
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
    }
}
