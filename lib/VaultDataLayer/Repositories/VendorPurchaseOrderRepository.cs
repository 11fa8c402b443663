/*
 * Reads and changes vendor purchase orders and the vendor orders placed against them, mixing LINQ
 * queries through the shared Context with raw MySQL statements. Statuses are matched by their
 * OrderStatus Description text, not by id, so the awaiting-submission query, the line-status
 * lookup and UpdateOrderStatus all depend on those description strings. InsertVendorOrder copies
 * the order, vendor and purchase order ids from a loaded purchase order into a new vendor order
 * marked "Submitted".
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class VendorPurchaseOrderRepository : RepositoryBase
    {
        /// <summary>
        /// The purchase orders still awaiting submission to their vendor, with the vendor's name.
        /// </summary>
        public List<spGetVendorPurchaseOrdersAwaitingSubmission_Result> GetVendorPurchaseOrdersAwaitingSubmission()
        {
            // Both VendorName and VendorDisplayName are filled from the same v.Name column, and
            // rows come back in VendorPurchaseOrderId order.
            return Context.Database.SqlQuery<spGetVendorPurchaseOrdersAwaitingSubmission_Result>(
                "SELECT p.VendorPurchaseOrderId, p.PurchaseOrderNo, p.VendorId, v.Name AS VendorName, v.Name AS VendorDisplayName " +
                "FROM VendorPurchaseOrder p JOIN Vendor v ON v.VendorId = p.VendorId JOIN OrderStatus s ON s.OrderStatusId = p.OrderStatusId " +
                "WHERE s.Description = @status ORDER BY p.VendorPurchaseOrderId", new MySqlParameter("@status", "Awaiting Vendor Submission")).ToList();
        }

        /// <summary>
        /// Each expression passed is applied as an Include, so callers choose which related
        /// entities load; with none, only the purchase order loads. The result is untracked, so
        /// changing it does not change the database through this context, and it is null when no
        /// row has the id.
        /// </summary>
        public VendorPurchaseOrder FindByIdIncluding(int vendorPurchaseOrderId, params Expression<Func<VendorPurchaseOrder, object>>[] includeProperties)
        {
            IQueryable<VendorPurchaseOrder> query = Context.VendorPurchaseOrders;
            foreach (var includeProperty in includeProperties)
            {
                query = query.Include(includeProperty);
            }
            return query.AsNoTracking().FirstOrDefault(p => p.VendorPurchaseOrderId == vendorPurchaseOrderId);
        }

        public List<VendorOrder> GetVendorOrders(int vendorPurchaseOrderId)
        {
            // Each vendor order comes with its packages loaded.
            return Context.VendorOrders.Include(o => o.VendorOrderPackages).Where(o => o.VendorPurchaseOrderId == vendorPurchaseOrderId).ToList();
        }

        /// <summary>
        /// Records the order the vendor made of the purchase order.
        /// </summary>
        public void InsertVendorOrder(VendorPurchaseOrder purchaseOrder, string vendorOrderNo)
        {
            Save(new VendorOrder { OrderId = purchaseOrder.OrderId, VendorId = purchaseOrder.VendorId, VendorPurchaseOrderId = purchaseOrder.VendorPurchaseOrderId,
                VendorOrderNo = vendorOrderNo, Status = "Submitted", ModifyDate = DateTime.Now }, ObjectState.Added);
        }

        /// <summary>
        /// The status of the purchase order's vendor order lines that ranks first, or null while it has none.
        /// </summary>
        public string GetVendorOrderLineStatus(int vendorPurchaseOrderId)
        {
            // Ordering by PriorityRanking ascending and taking one row picks the lowest ranking
            // across every line of every vendor order of the purchase order; lines ranked 3 and 1
            // give the status ranked 1.
            return Context.Database.SqlQuery<string>(
                "SELECT s.Description FROM VendorOrderLine l JOIN VendorOrder o ON o.VendorOrderId = l.VendorOrderId JOIN OrderStatus s ON s.OrderStatusId = l.InternalStatusId " +
                "WHERE o.VendorPurchaseOrderId = @id ORDER BY s.PriorityRanking LIMIT 1", new MySqlParameter("@id", vendorPurchaseOrderId)).FirstOrDefault();
        }

        public void UpdateOrderStatus(int vendorPurchaseOrderId, string statusDescription, int userId)
        {
            // When no OrderStatus has the description, the subquery yields NULL for OrderStatusId.
            // ModifyDate comes from the database server's NOW(), while InsertVendorOrder uses the
            // application's DateTime.Now.
            Context.Database.ExecuteSqlCommand(
                "UPDATE VendorPurchaseOrder SET OrderStatusId = (SELECT OrderStatusId FROM OrderStatus WHERE Description = @status), ModifyDate = NOW(), ModifyUser = @userId " +
                "WHERE VendorPurchaseOrderId = @id", new MySqlParameter("@status", statusDescription), new MySqlParameter("@userId", userId),
                new MySqlParameter("@id", vendorPurchaseOrderId));
        }
    }
}
