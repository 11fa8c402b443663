using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class JetOrderRepository : RepositoryBase
    {
        public IQueryable<JetOrder> All
        {
            get { return Context.JetOrders; }
        }

        /// <summary>
        /// Cancels the internal orders of the Jet orders that Jet cancelled; returns how many.
        /// </summary>
        public int CancelInternalOrdersOfCancelledJetOrders(int userId)
        {
            return Context.Database.ExecuteSqlCommand(
                "UPDATE `Order` o JOIN JetOrder j ON j.InternalOrderId = o.OrderId SET o.Status = 'Cancelled', o.ModifyDate = NOW(), o.ModifyUser = @userId " +
                "WHERE j.status = 'cancelled' AND o.Status <> 'Cancelled'", new MySqlParameter("@userId", userId));
        }
    }
}
