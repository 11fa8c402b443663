/*
 * Loads every Newegg order line whose NeweggOrderId equals the given id, running the query at once
 * into a list.
 */
using System.Collections.Generic;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class NeweggOrderRepository : RepositoryBase
    {
        public IEnumerable<NeweggOrderLine> AllLinesForOrder(string neweggOrderId)
        {
            return Context.NeweggOrderLines.Where(l => l.NeweggOrderId == neweggOrderId).ToList();
        }
    }
}
