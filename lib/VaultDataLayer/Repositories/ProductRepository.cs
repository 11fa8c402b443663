/*
 * Reads and changes product data through the VaultDbContext that RepositoryBase creates for each
 * repository. Most methods run raw MySQL through Database.SqlQuery or ExecuteSqlCommand with named
 * MySqlParameter values. The others use the context's sets. The carrier-weight queries pick the
 * products that still lack a weight or dimensional weight, and the matching update methods write
 * those values back, stamping ModifyDate with NOW() and ModifyUser. Raw updates skip the change
 * tracker, so product entities already loaded through All or AllIncluding keep their old values.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ProductRepository : RepositoryBase
    {
        public VendorProductCategory GetVendorProductCategory(int vendorProductCategoryId)
        {
            // AsNoTracking leaves the entity detached. Returns null when no category has the id.
            return Context.VendorProductCategories.AsNoTracking().FirstOrDefault(c => c.VendorProductCategoryId == vendorProductCategoryId);
        }

        public void InsertOrUpdateVendorProductCategory(VendorProductCategory vendorProductCategory)
        {
            // Save inserts the category when ObjectState is Added or InsertNew and otherwise marks
            // every column modified. It then saves at once, so a detached entity from
            // GetVendorProductCategory can be passed back directly.
            Save(vendorProductCategory, vendorProductCategory.ObjectState);
        }

        #region Carrier ship weight

        /// <summary>
        /// The products without a carrier weight that a vendor shipped, before the date, as the only unit in a package with
        /// a tracking number: that package's tracking number and carrier, one per product.
        /// </summary>
        public List<spGetProductsNeedingCarrierShipWeight_Result> GetProductsneedingCarrierShipWeight(DateTime shippedBefore)
        {
            // The weight can be taken from the package only when the package holds this one unit:
            // QtyShipped = 1 and the package has exactly one item row. When several packages
            // qualify, MIN and GROUP BY still give one row per product. The ship date must be
            // strictly before shippedBefore.
            return Context.Database.SqlQuery<spGetProductsNeedingCarrierShipWeight_Result>(
                "SELECT p.ProductId, MIN(k.TrackingNo) AS TrackingNo, MIN(k.CarrierCode) AS CarrierCode FROM Product p " +
                "JOIN VendorOrderPackageItem i ON i.MfgPartNo = p.MfgPartNo AND i.QtyShipped = 1 JOIN VendorOrderPackage k ON k.VendorOrderPackageId = i.VendorOrderPackageId " +
                "WHERE p.CarrierShipWeight IS NULL AND k.TrackingNo IS NOT NULL AND k.ShipDate < @date " +
                "AND (SELECT COUNT(*) FROM VendorOrderPackageItem o WHERE o.VendorOrderPackageId = k.VendorOrderPackageId) = 1 GROUP BY p.ProductId",
                new MySqlParameter("@date", shippedBefore)).ToList();
        }

        /// <summary>
        /// The products with the carrier's package dimensions and no dimensional weight.
        /// </summary>
        public List<spGetProductsNeedingCarrierDimensionalWeight_Result> GetProductsNeedingCarrierDimensionalWeight()
        {
            return Context.Database.SqlQuery<spGetProductsNeedingCarrierDimensionalWeight_Result>(
                "SELECT ProductId, CarrierLength, CarrierWidth, CarrierHeight FROM Product WHERE CarrierDimensionalWeight IS NULL " +
                "AND CarrierLength IS NOT NULL AND CarrierWidth IS NOT NULL AND CarrierHeight IS NOT NULL").ToList();
        }

        public void UpdateProductCarrierShipWeight(int productId, decimal weight, decimal? length, decimal? width, decimal? height, int userId)
        {
            // A null dimension is sent as DBNull, so it sets that column to NULL rather than
            // keeping the stored value. An unknown productId updates nothing and raises no error.
            Context.Database.ExecuteSqlCommand(
                "UPDATE Product SET CarrierShipWeight = @weight, CarrierLength = @length, CarrierWidth = @width, CarrierHeight = @height, ModifyDate = NOW(), ModifyUser = @userId " +
                "WHERE ProductId = @productId", new MySqlParameter("@weight", weight), new MySqlParameter("@length", (object)length ?? DBNull.Value),
                new MySqlParameter("@width", (object)width ?? DBNull.Value), new MySqlParameter("@height", (object)height ?? DBNull.Value),
                new MySqlParameter("@userId", userId), new MySqlParameter("@productId", productId));
        }

        public void UpdateProductCarrierDimensionalWeight(int productId, decimal dimensionalWeight, int userId)
        {
            // Only the dimensional weight and the audit columns change. The length, width and
            // height read by GetProductsNeedingCarrierDimensionalWeight stay as they are.
            Context.Database.ExecuteSqlCommand(
                "UPDATE Product SET CarrierDimensionalWeight = @weight, ModifyDate = NOW(), ModifyUser = @userId WHERE ProductId = @productId",
                new MySqlParameter("@weight", dimensionalWeight), new MySqlParameter("@userId", userId), new MySqlParameter("@productId", productId));
        }

        #endregion

        #region Flxpoint

        /// <summary>
        /// The listings of the Flxpoint sales channels that have no Flxpoint product yet, with their products and Etilize
        /// categories.
        /// </summary>
        public List<spGetFlxpointNewProductListings_Result> GetFlxpointNewProductListings()
        {
            // The LEFT JOIN to FlxpointProduct with IS NULL keeps only listings that have no such
            // row yet. DISTINCT folds a listing on several feed channels into one row. The product
            // and category columns are null when the listing has no product or category.
            return Context.Database.SqlQuery<spGetFlxpointNewProductListings_Result>(
                "SELECT DISTINCT l.ProductListingId, l.EtilizeProductId, l.EtilizeCategoryId, l.ProductParentId, p.MfgPartNo, p.Upc, p.CarrierShipWeight AS ShipWeight, " +
                "ec.navigationpath AS CategoryNavigationPath, ec.name AS CategoryName FROM ProductListingSalesChannel c JOIN FlxpointFeedSetting s ON s.SalesChannelId = c.SalesChannelId " +
                "JOIN ProductListing l ON l.ProductListingId = c.ProductListingId LEFT JOIN Product p ON p.ProductId = l.ProductId " +
                "LEFT JOIN EtilizeCategory ec ON ec.categoryid = l.EtilizeCategoryId LEFT JOIN FlxpointProduct f ON f.ProductListingId = l.ProductListingId WHERE f.ProductListingId IS NULL").ToList();
        }

        public void InsertFlxpointProduct(FlxpointProduct flxpointProduct)
        {
            Context.FlxpointProducts.Add(flxpointProduct);
            // The insert is saved at once, and GetFlxpointNewProductListings then stops returning
            // that listing.
            Context.SaveChanges();
        }

        /// <summary>
        /// The catalog products listed under the product parent, with their shipping weights.
        /// </summary>
        public IEnumerable<vwProduct> GetvwProductsByProductParentId(int productParentId)
        {
            // DISTINCT gives one row per product even when it has several listings under the
            // parent. The list is already loaded, so it stays usable after the repository is
            // disposed.
            return Context.Database.SqlQuery<vwProduct>(
                "SELECT DISTINCT p.ProductId, l.ProductParentId, p.CarrierShipWeight AS ShipWeight FROM ProductListing l JOIN Product p ON p.ProductId = l.ProductId WHERE l.ProductParentId = @productParentId",
                new MySqlParameter("@productParentId", productParentId)).ToList();
        }

        #endregion

        /// <summary>
        /// The lead score of the product's Etilize category (0 when it has none).
        /// </summary>
        public ProductLeadScore GetProductLeadScore(int productId)
        {
            // MAX takes the highest score across the product's listings: categories scored 40 and
            // 70 give 70. With no matching category the aggregate still returns one row holding
            // NULL, which ?? turns into 0.
            return new ProductLeadScore
            {
                LeadScore = Context.Database.SqlQuery<int?>("SELECT MAX(s.LeadScore) FROM ProductListing l JOIN EtilizeCategoryLeadScore s ON s.EtilizeCategoryId = l.EtilizeCategoryId WHERE l.ProductId = @productId",
                    new MySqlParameter("@productId", productId)).FirstOrDefault() ?? 0
            };
        }

        #region Product parents

        public IQueryable<Product> All
        {
            // Deferred and tracked. It runs only when enumerated, so it must be used before
            // Dispose.
            get { return Context.Products; }
        }

        public IQueryable<Product> AllIncluding(params Expression<Func<Product, object>>[] includeProperties)
        {
            IQueryable<Product> query = Context.Products;
            // Each expression adds an eager load; with none the query is plain Products.
            foreach (var includeProperty in includeProperties)
                query = query.Include(includeProperty);
            return query;
        }

        /// <summary>
        /// Gives the products without an Etilize product the one whose manufacturer part number is theirs.
        /// </summary>
        public void AssignProductEtilizeXrefs()
        {
            // Only products whose EtilizeProductId is still NULL are touched. A match needs the
            // attribute's display value to equal MfgPartNo exactly.
            Context.Database.ExecuteSqlCommand(
                "UPDATE Product p JOIN EtilizeProductAttribute a ON a.attributename = 'Manufacturer Part Number' AND a.displayvalue = p.MfgPartNo " +
                "SET p.EtilizeProductId = a.productid WHERE p.EtilizeProductId IS NULL");
        }

        public bool AssignProductParentId(int productId, int productParentId)
        {
            // Also sets ModifyDate, but not ModifyUser. Returns false when no product has the id.
            return Context.Database.ExecuteSqlCommand("UPDATE Product SET ProductParentId = @parentId, ModifyDate = NOW() WHERE ProductId = @productId",
                new MySqlParameter("@parentId", productParentId), new MySqlParameter("@productId", productId)) > 0;
        }

        public void AddProductNote(int productId, string noteType, string noteText, int userId)
        {
            // The note is inserted directly with NOW() as its date, so it is not seen by entities
            // already loaded in the context.
            Context.Database.ExecuteSqlCommand("INSERT INTO ProductNote (ProductId, NoteType, NoteText, CreateDate, CreateUser) VALUES (@productId, @type, @text, NOW(), @userId)",
                new MySqlParameter("@productId", productId), new MySqlParameter("@type", noteType), new MySqlParameter("@text", noteText), new MySqlParameter("@userId", userId));
        }

        #endregion

        /// <summary>
        /// The warehouse's (Finale's) catalog products whose product parent has no listing, for the Amazon sales channel at their cost.
        /// </summary>
        public List<spGetWarehouseProductsNeedingListings_Result> GetWarehouseProductsNeedingListings()
        {
            // The vendor and sales channel are matched by the fixed names in the statement, so the
            // result is empty if either is missing. NOT EXISTS drops every product whose parent
            // already has a listing. The rows come one per vendor product, ordered by vendor SKU.
            return Context.Database.SqlQuery<spGetWarehouseProductsNeedingListings_Result>(
                "SELECT vp.VendorSku, p.ProductParentId, p.ProductId, p.MfgPartNo, vp.QtyAvailable, vp.Cost AS ListPriceCost, c.SalesChannelId, m.Name AS SalesChannel " +
                "FROM VendorProduct vp JOIN Vendor v ON v.VendorId = vp.VendorId AND v.Name = 'Finale' JOIN Product p ON p.ProductId = vp.ProductId " +
                "JOIN SalesChannel c ON c.Name = 'Amazon RenroTix' JOIN Marketplace m ON m.MarketplaceId = c.MarketplaceId " +
                "WHERE p.ProductParentId IS NOT NULL AND NOT EXISTS (SELECT 1 FROM ProductListing l WHERE l.ProductParentId = p.ProductParentId) ORDER BY vp.VendorSku").ToList();
        }
    }
}
