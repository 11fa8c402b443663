using MySql.Data.MySqlClient;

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
    }
}
