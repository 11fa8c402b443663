using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class ProductRepository : RepositoryBase
    {
        public VendorProductCategory GetVendorProductCategory(int vendorProductCategoryId)
        {
            return Context.VendorProductCategories.AsNoTracking().FirstOrDefault(c => c.VendorProductCategoryId == vendorProductCategoryId);
        }

        public void InsertOrUpdateVendorProductCategory(VendorProductCategory vendorProductCategory)
        {
            Save(vendorProductCategory, vendorProductCategory.ObjectState);
        }
    }
}
