using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The Etilize content of the products.
    /// </summary>
    public class EtilizeRepository : RepositoryBase
    {
        public IEnumerable<vEtilizeProductAttribute> AllEtilizeBasicProductAttributesById(int etilizeProductId, int etilizeCategoryId)
        {
            return Context.Database.SqlQuery<vEtilizeProductAttribute>(
                "SELECT attributename, displayvalue FROM EtilizeProductAttribute WHERE productid = @productId AND categoryid = @categoryId",
                new MySqlParameter("@productId", etilizeProductId), new MySqlParameter("@categoryId", etilizeCategoryId)).ToList();
        }
    }
}
