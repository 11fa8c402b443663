/*
 * Reads a product parent's active attributes and adds attribute values to a parent. An attribute
 * value is added by name, in one batch of two SQL statements.
 */
using System.Data.Entity;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ProductParentAttributeRepository : RepositoryBase
    {
        public IQueryable<ProductParentAttribute> AllActiveProductParentAttributes(int productParentId)
        {
            // The query is deferred, and ProductAttribute is loaded with each row when it is
            // enumerated.
            return Context.ProductParentAttributes.Include(a => a.ProductAttribute).Where(a => a.ProductParentId == productParentId && a.Active);
        }

        /// <summary>
        /// Gives the product parent the value of the attribute of the name (the attribute is added when it is new).
        /// </summary>
        public void InsertProductParentAttribute(int productParentId, string attributeName, string displayValue, int sortOrder, int userId)
        {
            // INSERT IGNORE skips the name when MySQL rejects the row, such as on a duplicate key.
            // The second statement then looks up the attribute id by name, so it finds either the
            // existing row or the new one. One parent attribute row is inserted for each
            // ProductAttribute row with that name.
            Context.Database.ExecuteSqlCommand(
                "INSERT IGNORE INTO ProductAttribute (Name) VALUES (@name); " +
                "INSERT INTO ProductParentAttribute (ProductParentId, ProductAttributeId, DisplayValue, SortOrder, CreateDate, CreateUser) " +
                "SELECT @parentId, ProductAttributeId, @value, @sortOrder, NOW(), @userId FROM ProductAttribute WHERE Name = @name",
                new MySqlParameter("@name", attributeName), new MySqlParameter("@parentId", productParentId), new MySqlParameter("@value", displayValue),
                new MySqlParameter("@sortOrder", sortOrder), new MySqlParameter("@userId", userId));
        }
    }
}
