using System.Linq;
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

        /// <summary>
        /// Adds a product parent; its id, or null with the error.
        /// </summary>
        public int? Insert(int vendorId, string mfgPartNo, string mfgPartNoStripped, int? productUnitOfMeasureId, int productIdentifierTypeId,
            string productIdentifierValue, int localeId, int userId, out string error)
        {
            error = null;
            try
            {
                return Context.Database.SqlQuery<int>(
                    "INSERT INTO ProductParent (VendorId, MfgPartNo, MfgPartNoStripped, ProductUnitOfMeasureId, ProductIdentifierTypeId, ProductIdentifierValue, LocaleId, CreateDate, CreateUser) " +
                    "VALUES (@vendorId, @mfgPartNo, @stripped, @uom, @typeId, @value, @localeId, NOW(), @userId); SELECT CAST(LAST_INSERT_ID() AS SIGNED INTEGER)",
                    new MySqlParameter("@vendorId", vendorId), new MySqlParameter("@mfgPartNo", mfgPartNo), new MySqlParameter("@stripped", mfgPartNoStripped),
                    new MySqlParameter("@uom", (object)productUnitOfMeasureId ?? System.DBNull.Value), new MySqlParameter("@typeId", productIdentifierTypeId),
                    new MySqlParameter("@value", productIdentifierValue), new MySqlParameter("@localeId", localeId), new MySqlParameter("@userId", userId)).Single();
            }
            catch (System.Exception ex)
            {
                error = ex.GetBaseException().Message;
                return null;
            }
        }
    }
}
