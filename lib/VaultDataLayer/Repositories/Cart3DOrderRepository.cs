/*
 * Reads and writes Cart3D orders and their Signifyd case rows through the shared Context. A case
 * row gets a case id and the internal status "Submitted" from LogCart3DOrderSignifydCaseId.
 * GetCart3DOrderSignifydCasesNeedingUpdates then keeps returning it until Signifyd's review is
 * over, and UpdateCart3DOrderSignifydCaseId stores each new result. All three case writes go
 * through Modified, which stamps the row and saves at once. Raw SQL builds the order and product
 * rows sent with a case.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class Cart3DOrderRepository : RepositoryBase
    {
        public IQueryable<Cart3DOrder> All
        {
            get { return Context.Cart3DOrders; }
        }

        public Cart3DOrder FindById(int cart3DOrderId)
        {
            // Include loads AssignedUserDetail in the same query; FirstOrDefault gives null for an
            // unknown id.
            return Context.Cart3DOrders.Include(o => o.AssignedUserDetail).FirstOrDefault(o => o.Cart3DOrderId == cart3DOrderId);
        }

        /// <summary>
        /// The orders not shipped nor canceled whose internal order has a vendor package with a tracking number, with
        /// their lines and the internal order's vendor orders, packages and package items.
        /// </summary>
        public IEnumerable<Cart3DOrder> AllUnshippedWithTracking()
        {
            // This query is not run here; it becomes a subquery of the Contains below. The cast to
            // int? gives it the nullable element type that Contains is called with.
            var trackedOrderIds = Context.VendorOrderPackages.Where(p => p.TrackingNo != null && p.TrackingNo != "").Select(p => (int?)p.VendorOrder.OrderId);
            // An order with a null InternalOrderId never matches. The Includes load the lines and
            // the whole vendor order, package and package item chain, so callers need no further
            // queries.
            return Context.Cart3DOrders.Include(o => o.Cart3DOrderLines)
                .Include(o => o.Order.VendorOrders.Select(v => v.VendorOrderPackages.Select(p => p.VendorOrderPackageItems)))
                .Where(o => o.OrderStatus != "Shipped" && o.OrderStatus != "Canceled" && trackedOrderIds.Contains(o.InternalOrderId)).ToList();
        }

        #region Signifyd cases

        public IEnumerable<Cart3DOrderSignifydCase> GetCart3DOrderSignifydCasesByInternalStatus(string status)
        {
            return Context.Cart3DOrderSignifydCases.Where(c => c.InternalStatus == status).ToList();
        }

        /// <summary>
        /// The submitted cases whose review is not over: still open at Signifyd, or its guarantee not yet decided.
        /// </summary>
        public IEnumerable<Cart3DOrderSignifydCase> GetCart3DOrderSignifydCasesNeedingUpdates()
        {
            // A case needs a CaseId and any one of the four open conditions. For example, Status
            // "CLOSED" with GuaranteeDisposition "APPROVED" drops out, but "CLOSED" with "PENDING"
            // stays.
            return Context.Cart3DOrderSignifydCases.Where(c => c.InternalStatus == "Submitted" && c.CaseId != null &&
                (c.Status == null || c.Status == "OPEN" || c.GuaranteeDisposition == null || c.GuaranteeDisposition == "PENDING")).ToList();
        }

        public void LogCart3DOrderSignifydCaseId(int cart3DOrderSignifydCaseId, int caseId, int userId)
        {
            // Single throws when no row has this id.
            var signifydCase = Context.Cart3DOrderSignifydCases.Single(c => c.Cart3DOrderSignifydCaseId == cart3DOrderSignifydCaseId);
            signifydCase.CaseId = caseId;
            // With CaseId set and the status "Submitted", the case now qualifies for
            // GetCart3DOrderSignifydCasesNeedingUpdates.
            signifydCase.InternalStatus = "Submitted";
            Modified(signifydCase, userId);
        }

        public void UpdateCart3DOrderSignifydCaseIdInternalStatus(int cart3DOrderSignifydCaseId, string status, string log, int userId)
        {
            var signifydCase = Context.Cart3DOrderSignifydCases.Single(c => c.Cart3DOrderSignifydCaseId == cart3DOrderSignifydCaseId);
            signifydCase.InternalStatus = status;
            // The log replaces any earlier log; it is not appended.
            signifydCase.InternalStatusLog = log;
            Modified(signifydCase, userId);
        }

        /// <summary>
        /// Stores the case's review as Signifyd gives it; hasChanged tells whether its guarantee has just been declined.
        /// </summary>
        public void UpdateCart3DOrderSignifydCaseId(int cart3DOrderSignifydCaseId, string uuid, string headline, string guaranteeDisposition, string reviewDisposition,
            string status, double? score, double? adjustedScore, DateTime? updatedAt, int userId, out bool hasChanged)
        {
            var signifydCase = Context.Cart3DOrderSignifydCases.Single(c => c.Cart3DOrderSignifydCaseId == cart3DOrderSignifydCaseId);
            // This is computed before the old value is overwritten. It is true only on a change
            // into DECLINED: PENDING to DECLINED gives true, DECLINED to DECLINED gives false, and
            // PENDING to APPROVED gives false.
            hasChanged = guaranteeDisposition == "DECLINED" && signifydCase.GuaranteeDisposition != guaranteeDisposition;
            signifydCase.Uuid = uuid;
            signifydCase.Headline = headline;
            signifydCase.GuaranteeDisposition = guaranteeDisposition;
            signifydCase.ReviewDisposition = reviewDisposition;
            signifydCase.Status = status;
            signifydCase.Score = score;
            signifydCase.AdjustedScore = adjustedScore;
            signifydCase.UpdatedAt = updatedAt;
            Modified(signifydCase, userId);
        }

        /// <summary>
        /// The order's case data (one row): the order, its payment, addresses and the customer's orders so far.
        /// </summary>
        public List<spGetCart3DOrderSignifydCaseData_Result> GetCart3DOrderSignifydCaseData(int cart3DOrderId)
        {
            // The subqueries count and total every order of the customer, this one included. If
            // CustomerId is null, the equality matches nothing, so the count is 0 and the total is
            // NULL. The list has one row, or none for an unknown id.
            return Context.Database.SqlQuery<spGetCart3DOrderSignifydCaseData_Result>(
                "SELECT o.IpAddress, CAST(o.InvoiceNo AS CHAR) AS InvoiceNo, o.OrderDate, o.PaymentGateway, o.PaymentMethod, o.AvsResponseCode, o.Cvv2ResponseCode, " +
                "o.TransactionId, o.OrderChannel, o.OrderAmount, o.ShipToFullName, o.BillingEmail, o.BillingPhoneNumber, o.ShipmentAddress1, o.ShipmentAddress2, " +
                "o.ShipmentCity, o.ShipmentState, o.ShipmentZipCode, o.CardName, o.CardNumber, o.CardExpirationMonth, o.CardExpirationYear, o.BillingAddress1, " +
                "o.BillingAddress2, o.BillingCity, o.BillingState, o.BillingZipCode, o.CustomerId, " +
                "(SELECT COUNT(*) FROM Cart3DOrder c WHERE c.CustomerId = o.CustomerId) AS CustomerOrderCount, " +
                "(SELECT SUM(c.OrderAmount) FROM Cart3DOrder c WHERE c.CustomerId = o.CustomerId) AS CustomerOrderTotal " +
                "FROM Cart3DOrder o WHERE o.Cart3DOrderId = @id", new MySqlParameter("@id", cart3DOrderId)).ToList();
        }

        /// <summary>
        /// The order's products, with their category, page and image as the site search shows them.
        /// </summary>
        public List<spGetCart3DOrderSignifydCaseProducts_Result> GetCart3DOrderSignifydCaseProducts(int cart3DOrderId)
        {
            // The LEFT JOIN keeps lines with no SearchSpring match, with null category, URLs and
            // image. A CatalogId with several SearchSpring rows repeats the line. IsDigital is
            // always false.
            return Context.Database.SqlQuery<spGetCart3DOrderSignifydCaseProducts_Result>(
                "SELECT l.ItemId, l.ItemDescription, FALSE AS IsDigital, s.Category, s.SubCategory, s.ProductUrl, s.ImageUrl, l.ItemQuantity, l.ItemUnitPrice " +
                "FROM Cart3DOrderLine l LEFT JOIN SearchSpringProduct s ON s.CatalogId = l.CatalogId WHERE l.Cart3DOrderId = @id ORDER BY l.Cart3DOrderLineId",
                new MySqlParameter("@id", cart3DOrderId)).ToList();
        }

        /// <summary>
        /// SaveChanges saves every pending change in the Context, not only this case.
        /// </summary>
        private void Modified(Cart3DOrderSignifydCase signifydCase, int userId)
        {
            signifydCase.ModifyDate = DateTime.Now;
            signifydCase.ModifyUser = userId;
            Context.SaveChanges();
        }

        #endregion

        /// <summary>
        /// Saves the order as its ObjectState says; returns its id.
        /// </summary>
        public int? InsertOrUpdate(Cart3DOrder cart3DOrder)
        {
            // The id is read after Save, so for an insert it holds the value the save produced.
            Save(cart3DOrder, cart3DOrder.ObjectState);
            return cart3DOrder.Cart3DOrderId;
        }
    }
}
