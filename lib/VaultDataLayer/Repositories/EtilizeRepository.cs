using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class EtilizeRepository : RepositoryBase
    {
        /// <summary>
        /// The product's attributes in the category, in their headers' and their own display order.
        /// </summary>
        public IEnumerable<vEtilizeProductAttribute> AllEtilizeBasicProductAttributesById(int etilizeProductId, int etilizeCategoryId)
        {
            return Context.Database.SqlQuery<vEtilizeProductAttribute>(
                "SELECT headerid, headername, headerdisplayorder, attributename, attributedisplayorder, displayvalue FROM EtilizeProductAttribute " +
                "WHERE productid = @productId AND categoryid = @categoryId ORDER BY headerdisplayorder, attributedisplayorder",
                new MySqlParameter("@productId", etilizeProductId), new MySqlParameter("@categoryId", etilizeCategoryId)).ToList();
        }
    }
}
