/*
 * Creates catalog Product rows and links vendor products to them through raw MySQL statements run
 * on the VaultDbContext connection. Both create methods first validate the manufacturer name and
 * part number with CheckLength, counting only the errors they add themselves. They then write
 * trimmed values, so the stored keys match what was checked. CreateNewProduct inserts a product
 * unless it conflicts with an existing row, then points the VendorProduct at it by name and part
 * number. CreateNewCalvinoProduct does both in one command and also fills in a missing product
 * parent.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace Calvino.ProductLibrary
{
    /// <summary>
    /// The product catalog: one product per manufacturer and part number, which the vendors' products link to.
    /// </summary>
    public class CalvinoProductService
    {
        /// <summary>
        /// These are cast to int as CreateNewProduct's result: Created is 0 and Error is 1.
        /// </summary>
        public enum Status
        {
            Created,
            Error
        }

        // the lengths of Product.MfgName and Product.MfgPartNo
        private const int MAX_MFG_NAME = 50;
        private const int MAX_MFG_PART_NO = 50;

        private readonly int userId;

        public CalvinoProductService(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Links the vendor's product to the catalog product of its manufacturer and part number, creating that product
        /// when it is new. A manufacturer or part number that is missing or too long adds an error and creates nothing.
        /// </summary>
        public int CreateNewProduct(spGetNewVendorProducts_Result vendorProduct, ref List<string> errors)
        {
            // Counting from the list's current size lets a caller pass a list that already holds
            // errors without blocking this product.
            int errorCount = errors.Count;
            CheckLength(vendorProduct.MfgName, "manufacturer", MAX_MFG_NAME, errors);
            CheckLength(vendorProduct.MfgPartNo, "manufacturer part number", MAX_MFG_PART_NO, errors);
            if (errors.Count > errorCount)
                return (int)Status.Error;

            using (var context = new VaultDbContext())
            {
                // INSERT IGNORE turns a row that conflicts with an existing unique key into a
                // no-op, so repeat calls insert nothing. CreateDate comes from this machine's
                // clock.
                context.Database.ExecuteSqlCommand(
                    "INSERT IGNORE INTO Product (MfgName, MfgPartNo, Description, Upc, CreateDate, CreateUser) VALUES (@mfgName, @mfgPartNo, @description, @upc, @now, @userId)",
                    new MySqlParameter("@mfgName", vendorProduct.MfgName.Trim()), new MySqlParameter("@mfgPartNo", vendorProduct.MfgPartNo.Trim()),
                    new MySqlParameter("@description", vendorProduct.Description), new MySqlParameter("@upc", vendorProduct.Upc),
                    new MySqlParameter("@now", DateTime.Now), new MySqlParameter("@userId", userId));
                // The product is looked up by its trimmed name and part number, so the link works
                // whether the row was just inserted or already existed.
                context.Database.ExecuteSqlCommand(
                    "UPDATE VendorProduct SET ProductId = (SELECT ProductId FROM Product WHERE MfgName = @mfgName AND MfgPartNo = @mfgPartNo) WHERE VendorProductId = @vendorProductId",
                    new MySqlParameter("@mfgName", vendorProduct.MfgName.Trim()), new MySqlParameter("@mfgPartNo", vendorProduct.MfgPartNo.Trim()),
                    new MySqlParameter("@vendorProductId", vendorProduct.VendorProductId));
            }
            return (int)Status.Created;
        }

        /// <summary>
        /// Adds the warehouse's product to the catalog, of the product parent, and links the warehouse's product to it.
        /// </summary>
        public void CreateNewCalvinoProduct(spGetNewCalvinoProducts_Result product, int productParentId, ref List<string> errors)
        {
            int errorCount = errors.Count;
            CheckLength(product.MfgName, "manufacturer", MAX_MFG_NAME, errors);
            CheckLength(product.MfgPartNo, "manufacturer part number", MAX_MFG_PART_NO, errors);
            if (errors.Count > errorCount)
                return;

            using (var context = new VaultDbContext())
            {
                // ON DUPLICATE KEY keeps an existing product's parent and sets it only when it is
                // null. The VendorProduct row is built from the Product row found by name and part
                // number, and on a conflict only its ProductId changes. NOW() is the database
                // server's time.
                context.Database.ExecuteSqlCommand(
                    "INSERT INTO Product (MfgName, MfgPartNo, Description, Upc, ProductParentId, CreateDate, CreateUser) VALUES (@mfgName, @mfgPartNo, @description, @upc, @parentId, NOW(), @userId) " +
                    "ON DUPLICATE KEY UPDATE ProductParentId = IFNULL(ProductParentId, VALUES(ProductParentId)); " +
                    "INSERT INTO VendorProduct (VendorId, VendorSku, MfgName, MfgPartNo, Description, Upc, Cost, QtyAvailable, ProductId, ModifyDate) " +
                    "SELECT @vendorId, @vendorSku, @mfgName, @mfgPartNo, @description, @upc, @cost, @qty, ProductId, NOW() FROM Product WHERE MfgName = @mfgName AND MfgPartNo = @mfgPartNo " +
                    "ON DUPLICATE KEY UPDATE ProductId = VALUES(ProductId)",
                    new MySqlParameter("@mfgName", product.MfgName.Trim()), new MySqlParameter("@mfgPartNo", product.MfgPartNo.Trim()),
                    new MySqlParameter("@description", product.Description), new MySqlParameter("@upc", product.Upc), new MySqlParameter("@parentId", productParentId),
                    new MySqlParameter("@userId", userId), new MySqlParameter("@vendorId", product.VendorId), new MySqlParameter("@vendorSku", product.VendorSku),
                    new MySqlParameter("@cost", product.Cost), new MySqlParameter("@qty", product.QtyAvailable));
            }
        }

        /// <summary>
        /// Length is measured after trimming, so a 52-character value with one space at each end
        /// passes the 50 limit. Blank or whitespace-only values count as missing.
        /// </summary>
        private static void CheckLength(string value, string name, int maxLength, List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(value))
                errors.Add("The " + name + " is missing.");
            else if (value.Trim().Length > maxLength)
                errors.Add("The " + name + " " + value + " is longer than " + maxLength + " characters.");
        }
    }

    public static class CalvinoProductServiceExtensions
    {
        /// <summary>
        /// CreateNewProduct for the callers that pass their error list as out.
        /// </summary>
        public static int CreateNewProduct(this CalvinoProductService service, spGetNewVendorProducts_Result vendorProduct, out List<string> errors)
        {
            // The list is fresh, so the inner count starts at zero and only this product's errors
            // come back.
            errors = new List<string>();
            return service.CreateNewProduct(vendorProduct, ref errors);
        }
    }
}
