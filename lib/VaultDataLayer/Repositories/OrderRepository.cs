using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The company's orders, their lines and vendor orders.
    /// </summary>
    public class OrderRepository : RepositoryBase
    {
    }
}
