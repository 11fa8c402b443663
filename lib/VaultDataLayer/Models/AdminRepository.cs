/*
 * Looks up integration tasks and parameters, users, sales channels, feed settings, vendors and
 * their invoices, and the web store's product rows through the repository's Context. Members that
 * return IQueryable hand back queries that have not yet run, while the IEnumerable and List
 * members run theirs before returning.
 */
using System.Collections.Generic;
using System.Linq;
using VaultDataLayer.Repositories;
using VaultDbModel;

namespace VaultDataLayer.Models
{
    public class AdminRepository : RepositoryBase
    {
        /// <summary>
        /// Not executed here; the caller's enumeration runs it against this repository's context.
        /// </summary>
        public IQueryable<vIntegrationTask> GetIntegrationTasksFromView()
        {
            return Context.vIntegrationTasks;
        }

        public IQueryable<vIntegrationParameter> GetIntegrationParameters()
        {
            return Context.vIntegrationParameters;
        }

        /// <summary>
        /// The task, or null when it is missing or inactive.
        /// </summary>
        public Task GetIntegrationTask(int taskId)
        {
            // An inactive task gives null, just as a missing id does.
            return Context.Tasks.FirstOrDefault(t => t.TaskId == taskId && t.Active);
        }

        public void InsertOrUpdateIntegrationTask(Task task)
        {
            // Whether this inserts or updates follows the task's ObjectState.
            Save(task, task.ObjectState);
        }

        public User GetUserByUserName(string userName)
        {
            return Context.Users.FirstOrDefault(u => u.UserName == userName);
        }

        public IQueryable<SalesChannel> GetSalesChannels()
        {
            return Context.SalesChannels;
        }

        public IEnumerable<FlxpointFeedSetting> GetFlxpointFeedSettings()
        {
            return Context.FlxpointFeedSettings.ToList();
        }

        /// <summary>
        /// The vendor's invoices of the purchase order number.
        /// </summary>
        public IEnumerable<VendorInvoice> GetVendorInvoicesByPo(int vendorId, string purchaseOrderNo)
        {
            // Both the vendor and the number must match exactly; no match gives an empty list.
            return Context.VendorInvoices.Where(i => i.VendorId == vendorId && i.PurchaseOrderNo == purchaseOrderNo).ToList();
        }

        public IEnumerable<Vendor> GetVendors()
        {
            return Context.Vendors.ToList();
        }
    
        /// <summary>
        /// The web store's products as its site search holds them.
        /// </summary>
        public List<spGet3dCartProds_Result> Get3dCartProducts()
        {
            // The aliases rename the columns to the result's property names, and CAST turns the
            // flag columns into integers and Msrp into text. CONCAT_WS skips NULL parts, so
            // BrandName 'Acme' with a NULL Color gives 'Brand: Acme', and with Color 'Red' gives
            // 'Brand: Acme | Color: Red'.
            return Context.Database.SqlQuery<spGet3dCartProds_Result>(
                "SELECT ProductListingId, CatalogId, MfgPartNo AS MfgId, ProductCreateDate AS DateCreated, ProductName AS Name, ImageUrl, ThumbnailImageUrl AS ThumbnailUrl, " +
                "ShortDescription, MfgName, ListPrice AS Price, CAST(Msrp AS CHAR) AS Price2, PriceDisplayText AS DisplayText, CAST(OnSale AS SIGNED) AS OnSale, " +
                "CAST(HideProduct AS SIGNED) AS Hide, CAST(FreeShipping AS SIGNED) AS FreeShipping, ProductType, RedeemPoints AS RewardRedeem, " +
                "DepartmentHierarchy AS CategoryNav, CONCAT_WS(' | ', CONCAT('Brand: ', BrandName), CONCAT('Color: ', Color)) AS SearchSpringFilters FROM SearchSpringProduct").ToList();
        }
    }
}
