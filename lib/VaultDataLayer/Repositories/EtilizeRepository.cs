/*
 * Reads Etilize product content (attributes, descriptions, features and images) by product id with
 * raw SQL. Each call runs its own query and returns fully loaded results.
 */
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
            // The rows must match both the product and the category, so the same product in
            // another category gives other rows or none. Sorting by header order first keeps each
            // header's attributes together.
            return Context.Database.SqlQuery<vEtilizeProductAttribute>(
                "SELECT headerid, headername, headerdisplayorder, attributename, attributedisplayorder, displayvalue FROM EtilizeProductAttribute " +
                "WHERE productid = @productId AND categoryid = @categoryId ORDER BY headerdisplayorder, attributedisplayorder",
                new MySqlParameter("@productId", etilizeProductId), new MySqlParameter("@categoryId", etilizeCategoryId)).ToList();
        }

        public IEnumerable<vEtilizeProductDescription> AllEtilizeProductDescriptionsById(int etilizeProductId)
        {
            // With no ORDER BY, the order of the descriptions is up to the database.
            return Context.Database.SqlQuery<vEtilizeProductDescription>(
                "SELECT typedescription, description FROM EtilizeProductDescription WHERE productid = @productId", new MySqlParameter("@productId", etilizeProductId)).ToList();
        }

        public IEnumerable<vEtilizeProductFeature> GetEtilizeProductFeatures(int etilizeProductId)
        {
            return Context.Database.SqlQuery<vEtilizeProductFeature>(
                "SELECT text FROM EtilizeProductFeature WHERE productid = @productId ORDER BY displayorder", new MySqlParameter("@productId", etilizeProductId)).ToList();
        }

        /// <summary>
        /// The URL of the product's largest image no larger than the size, or null.
        /// </summary>
        public string LargestEtilizeImageUrlId(int etilizeProductId, int maxSize)
        {
            // For example, with images of sizes 100, 250 and 500 and maxSize 300, this returns the
            // URL of the 250 image. With maxSize 50, no row matches and FirstOrDefault gives null.
            return Context.Database.SqlQuery<string>(
                "SELECT url FROM EtilizeProductImage WHERE productid = @productId AND size <= @maxSize ORDER BY size DESC LIMIT 1",
                new MySqlParameter("@productId", etilizeProductId), new MySqlParameter("@maxSize", maxSize)).FirstOrDefault();
        }
    }
}
