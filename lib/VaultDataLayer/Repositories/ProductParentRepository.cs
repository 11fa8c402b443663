/*
 * Maintains product parents and their category links. Listings are moved from one parent to
 * another, parents are listed and looked up, and new parents are inserted. The business rule
 * section lists parents that still lack a category, adds category links with INSERT IGNORE, and
 * logs processing messages per parent. Its raw SQL writes stamp dates with the server's NOW(). The
 * two Insert overloads catch every exception and report it through their out string rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ProductParentRepository : RepositoryBase
    {
        /// <summary>
        /// Moves the listings of the bad product parent to the good one.
        /// </summary>
        public void MergProductParents(int goodProductParentId, int badProductParentId)
        {
            // Only ProductListing rows are repointed; the bad parent's own row is left in place.
            Context.Database.ExecuteSqlCommand("UPDATE ProductListing SET ProductParentId = @good WHERE ProductParentId = @bad",
                new MySqlParameter("@good", goodProductParentId), new MySqlParameter("@bad", badProductParentId));
        }

        #region Business rule category mapping

        /// <summary>
        /// The product parents without a category whose Etilize category is mapped by business rules, with their
        /// Etilize product and its product type.
        /// </summary>
        public List<spGetProductsForBusinessRuleCategoryMapping_Result> AllNeedingBusinessRuleCategoryMaping()
        {
            // Listings are grouped per product parent, and the inner join keeps only listings
            // whose Etilize category has a business rule. The MINs take the lowest ids, e.g.
            // product ids 12 and 7 give 7, and product id and category id may come from different
            // listings. The product type subquery takes the lowest 'Product Type' value over all
            // the parent's listings, including those without a rule.
            return Context.Database.SqlQuery<spGetProductsForBusinessRuleCategoryMapping_Result>(
                "SELECT l.ProductParentId, MIN(l.EtilizeProductId) AS EtilizeProductId, MIN(l.EtilizeCategoryId) AS EtilizeCategoryId, " +
                "(SELECT MIN(a.displayvalue) FROM EtilizeProductAttribute a JOIN ProductListing p ON p.EtilizeProductId = a.productid " +
                "WHERE p.ProductParentId = l.ProductParentId AND a.attributename = 'Product Type') AS EtilizeProductType " +
                "FROM ProductListing l JOIN EtilizeBusinessRuleCategory c ON c.EtilizeCategoryId = l.EtilizeCategoryId " +
                "WHERE l.ProductParentId IS NOT NULL AND l.EtilizeProductId IS NOT NULL " +
                "AND NOT EXISTS (SELECT 1 FROM ProductParentCategoryXref x WHERE x.ProductParentId = l.ProductParentId) GROUP BY l.ProductParentId").ToList();
        }

        public bool InsertProductParentCategoryXref(int productParentId, int categoryId, bool isPrimary, int userId)
        {
            // When MySQL ignores the row, for instance on a duplicate key, zero rows are affected
            // and the method returns false.
            return Context.Database.ExecuteSqlCommand(
                "INSERT IGNORE INTO ProductParentCategoryXref (ProductParentId, CategoryId, IsPrimary, CreateDate, CreateUser) VALUES (@parentId, @categoryId, @primary, NOW(), @userId)",
                new MySqlParameter("@parentId", productParentId), new MySqlParameter("@categoryId", categoryId), new MySqlParameter("@primary", isPrimary),
                new MySqlParameter("@userId", userId)) > 0;
        }

        public void LogProductCategoryProcessingMessage(int productParentId, string message)
        {
            // The log entry records the parent id and the message, dated by the database server.
            Context.Database.ExecuteSqlCommand("INSERT INTO ProductCategoryProcessingLog (ProductParentId, Message, CreateDate) VALUES (@parentId, @message, NOW())",
                new MySqlParameter("@parentId", productParentId), new MySqlParameter("@message", message));
        }

        #endregion

        #region Product parents

        public IQueryable<ProductParent> All
        {
            // The query is deferred; nothing runs until it is enumerated on this context.
            get { return Context.ProductParents; }
        }

        public IQueryable<ProductStatus> AllProductStatuses
        {
            get { return Context.ProductStatuses; }
        }

        public ProductParent FindById(int productParentId)
        {
            // Find looks at entities the context already tracks before querying the database. It
            // returns null when the id is unknown.
            return Context.ProductParents.Find(productParentId);
        }

        public IEnumerable<ProductParent> FindByMfgpartNo(string mfgPartNo)
        {
            // This is an exact match on MfgPartNo, run at once, and it gives an empty list when
            // there is no match.
            return Context.ProductParents.Where(p => p.MfgPartNo == mfgPartNo).ToList();
        }

        /// <summary>
        /// A new active product parent of the key data, created by the vendor's product; its id, or null and why not.
        /// </summary>
        public int? Insert(int? vendorId, string mfgPartNo, string mfgPartNoStripped, int? productUnitOfMeasureId, int? productIdentifierTypeId,
            string productIdentifierValue, int localeId, int userId, out string message)
        {
            // The message stays null on success, so callers can test it along with the returned
            // id.
            message = null;
            try
            {
                // The status id is taken from the ProductStatus row described 'Active', and null
                // vendor, unit or type ids are written as NULL. The batch's second statement
                // returns the new row's id through LAST_INSERT_ID, and Single takes that one
                // value. This overload is chosen when vendorId or productIdentifierTypeId is typed
                // as nullable.
                return Context.Database.SqlQuery<int>(
                    "INSERT INTO ProductParent (MfgPartNo, MfgPartNoStripped, ProductUnitOfMeasureId, ProductIdentifierTypeId, ProductIdentifierValue, LocaleId, " +
                    "ProductStatusId, CreateVendorId, CreateDate, CreateUser) SELECT @mfgPartNo, @stripped, @uom, @typeId, @value, @localeId, ProductStatusId, @vendorId, NOW(), @userId " +
                    "FROM ProductStatus WHERE Description = 'Active'; SELECT CAST(LAST_INSERT_ID() AS SIGNED)",
                    new MySqlParameter("@mfgPartNo", mfgPartNo), new MySqlParameter("@stripped", mfgPartNoStripped), new MySqlParameter("@uom", (object)productUnitOfMeasureId ?? DBNull.Value),
                    new MySqlParameter("@typeId", (object)productIdentifierTypeId ?? DBNull.Value), new MySqlParameter("@value", productIdentifierValue),
                    new MySqlParameter("@localeId", localeId), new MySqlParameter("@vendorId", (object)vendorId ?? DBNull.Value), new MySqlParameter("@userId", userId)).Single();
            }
            catch (Exception ex)
            {
                // Any failure, including a connection or SQL error, ends up here with the
                // exception's own message prefixed.
                message = "Product Parent not created: " + ex.Message;
                return null;
            }
        }

        #endregion
        /// <summary>
        /// Adds a product parent; its id, or null with the error.
        /// </summary>
        public int? Insert(int vendorId, string mfgPartNo, string mfgPartNoStripped, int? productUnitOfMeasureId, int productIdentifierTypeId,
            string productIdentifierValue, int localeId, int userId, out string error)
        {
            // This overload wins overload resolution when vendorId and productIdentifierTypeId are
            // passed as plain ints, because an identity conversion beats conversion to int?.
            error = null;
            try
            {
                // This version writes the VendorId column and sets no ProductStatusId. Only the
                // unit of measure can be NULL. The new id comes back from LAST_INSERT_ID through
                // Single.
                return Context.Database.SqlQuery<int>(
                    "INSERT INTO ProductParent (VendorId, MfgPartNo, MfgPartNoStripped, ProductUnitOfMeasureId, ProductIdentifierTypeId, ProductIdentifierValue, LocaleId, CreateDate, CreateUser) " +
                    "VALUES (@vendorId, @mfgPartNo, @stripped, @uom, @typeId, @value, @localeId, NOW(), @userId); SELECT CAST(LAST_INSERT_ID() AS SIGNED INTEGER)",
                    new MySqlParameter("@vendorId", vendorId), new MySqlParameter("@mfgPartNo", mfgPartNo), new MySqlParameter("@stripped", mfgPartNoStripped),
                    new MySqlParameter("@uom", (object)productUnitOfMeasureId ?? System.DBNull.Value), new MySqlParameter("@typeId", productIdentifierTypeId),
                    new MySqlParameter("@value", productIdentifierValue), new MySqlParameter("@localeId", localeId), new MySqlParameter("@userId", userId)).Single();
            }
            catch (System.Exception ex)
            {
                // GetBaseException reports the innermost exception's message, which is often the
                // MySQL error itself rather than a wrapper.
                error = ex.GetBaseException().Message;
                return null;
            }
        }
    }
}
