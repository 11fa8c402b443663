using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class CategoryRepository : RepositoryBase
    {
        /// <summary>
        /// The category of the path of names (e.g. "Electronics / Cell Phones / Bags, Cases &amp; Covers"), or null.
        /// </summary>
        public vCategoryPath CategoryByPath(string categoryPath)
        {
            return Context.Database.SqlQuery<vCategoryPath>("SELECT CategoryId, CategoryPathByName FROM vCategoryPath WHERE CategoryPathByName = @path",
                new MySqlParameter("@path", categoryPath)).FirstOrDefault();
        }
    }
}
