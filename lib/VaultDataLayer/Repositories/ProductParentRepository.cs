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
            return Context.Database.SqlQuery<spGetProductsForBusinessRuleCategoryMapping_Result>(
                "SELECT l.ProductParentId, MIN(l.EtilizeProductId) AS EtilizeProductId, MIN(l.EtilizeCategoryId) AS EtilizeCategoryId, " +
                "(SELECT MIN(a.displayvalue) FROM EtilizeProductAttribute a JOIN ProductListing p ON p.EtilizeProductId = a.productid " +
                "WHERE p.ProductParentId = l.ProductParentId AND a.attributename = 'Product Type') AS EtilizeProductType " +
                "FROM ProductListing l JOIN EtilizeCategory c ON c.EtilizeCategoryId = l.EtilizeCategoryId AND c.BusinessRuleMapping = 1 " +
                "WHERE l.ProductParentId IS NOT NULL AND l.EtilizeProductId IS NOT NULL " +
                "AND NOT EXISTS (SELECT 1 FROM ProductParentCategoryXref x WHERE x.ProductParentId = l.ProductParentId) GROUP BY l.ProductParentId").ToList();
        }

        public bool InsertProductParentCategoryXref(int productParentId, int categoryId, bool isPrimary, int userId)
        {
            return Context.Database.ExecuteSqlCommand(
                "INSERT IGNORE INTO ProductParentCategoryXref (ProductParentId, CategoryId, IsPrimary, CreateDate, CreateUser) VALUES (@parentId, @categoryId, @primary, NOW(), @userId)",
                new MySqlParameter("@parentId", productParentId), new MySqlParameter("@categoryId", categoryId), new MySqlParameter("@primary", isPrimary),
                new MySqlParameter("@userId", userId)) > 0;
        }

        public void LogProductCategoryProcessingMessage(int productParentId, string message)
        {
            Context.Database.ExecuteSqlCommand("INSERT INTO ProductCategoryProcessingLog (ProductParentId, Message, CreateDate) VALUES (@parentId, @message, NOW())",
                new MySqlParameter("@parentId", productParentId), new MySqlParameter("@message", message));
        }

        #endregion
    }
}
