using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// Report runs and the order tests they run (ReportId 1: the ecommerce order profitability tests).
    /// </summary>
    public class ReportRepository : RepositoryBase
    {
        // the orders of the last 30 days are tested at each run
        private const int TEST_DAYS = 30;

        /// <summary>
        /// Logs a run of the report; returns its ReportRunId.
        /// </summary>
        public int LogReportRun(DateTime runDate, int reportId)
        {
            return (int)Context.Database.SqlQuery<long>(
                "INSERT INTO ReportRun (ReportId, RunDate) VALUES (@reportId, @runDate); SELECT CAST(LAST_INSERT_ID() AS SIGNED)",
                new MySqlParameter("@reportId", reportId), new MySqlParameter("@runDate", runDate)).Single();
        }

        /// <summary>
        /// The orders of the 30 days up to the run date.
        /// </summary>
        public List<int?> GetOrdersForEcommOrderProfitabilityTests(DateTime runDate)
        {
            return Context.Database.SqlQuery<int?>(
                "SELECT OrderId FROM `Order` WHERE OrderDate BETWEEN DATE_SUB(@runDate, INTERVAL @days DAY) AND @runDate ORDER BY OrderId",
                new MySqlParameter("@runDate", runDate), new MySqlParameter("@days", TEST_DAYS)).ToList();
        }

        /// <summary>
        /// The older orders with a result of an earlier run still Open, Pending or Reopened.
        /// </summary>
        public List<int?> GetPastOrdersForEcommOrderProfitabilityTests(DateTime runDate, int reportRunId)
        {
            return Context.Database.SqlQuery<int?>(
                "SELECT DISTINCT v.OrderId FROM vOrderTestResult v JOIN `Order` o ON o.OrderId = v.OrderId " +
                "WHERE v.StatusName IN ('Open', 'Pending', 'Reopened') AND v.ReportRunId <> @reportRunId AND o.OrderDate < DATE_SUB(@runDate, INTERVAL @days DAY) ORDER BY v.OrderId",
                new MySqlParameter("@runDate", runDate), new MySqlParameter("@reportRunId", reportRunId), new MySqlParameter("@days", TEST_DAYS)).ToList();
        }

        /// <summary>
        /// The active profitability tests (OrderTest of report 1) the order fails: its margin, revenue less cost of its
        /// lines, is below the test's minimum percent of its revenue (0: the cost exceeds the revenue).
        /// </summary>
        public List<spPerformEcommOrderProfitabilityTests_Result> PerformEcommOrderProfitabilityTests(int orderId, int reportRunId)
        {
            return Context.Database.SqlQuery<spPerformEcommOrderProfitabilityTests_Result>(
                "SELECT t.OrderTestId, CONCAT(t.Name, ': revenue ', c.Revenue, ', cost ', c.Cost, ', margin ', ROUND(100 * (c.Revenue - c.Cost) / c.Revenue, 1), '%') AS Note, " +
                "NULL AS VendorPurchaseOrderId, NULL AS VendorOrderId, t.AssignedUserId " +
                "FROM (SELECT SUM(Quantity * UnitPrice) AS Revenue, SUM(Quantity * UnitCost) AS Cost FROM OrderLine WHERE OrderId = @orderId) c " +
                "JOIN OrderTest t ON t.ReportId = 1 AND t.Active = 1 WHERE c.Revenue - c.Cost < c.Revenue * t.MinMarginPercent / 100 ORDER BY t.OrderTestId",
                new MySqlParameter("@orderId", orderId)).ToList();
        }

        public IEnumerable<vOrderTestResult> GetAllvOrderTestResultsByOrderId(int orderId)
        {
            return Context.vOrderTestResults.Where(r => r.OrderId == orderId).ToList();
        }

        /// <summary>
        /// Gives the result the status and assignee and adds the notes to its notes; error: why it failed, else null.
        /// </summary>
        public void UpdateOrderTestRunResult(int orderTestRunResultId, int resultStatusId, int? assignedUserId, int userId, string notes, DateTime modifyDate, out string error)
        {
            error = null;
            try
            {
                Context.Database.ExecuteSqlCommand(
                    "UPDATE OrderTestRunResult SET ResultStatusId = @statusId, AssignedUserId = @assignedUserId, Notes = CONCAT_WS('\\n', Notes, @notes), " +
                    "ModifyDate = @modifyDate, ModifyUser = @userId WHERE OrderTestRunResultId = @id",
                    new MySqlParameter("@statusId", resultStatusId), new MySqlParameter("@assignedUserId", (object)assignedUserId ?? DBNull.Value),
                    new MySqlParameter("@notes", (object)notes ?? DBNull.Value), new MySqlParameter("@modifyDate", modifyDate),
                    new MySqlParameter("@userId", userId), new MySqlParameter("@id", orderTestRunResultId));
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }

        /// <summary>
        /// Records a test the order failed in the run; error: why it failed, else null.
        /// </summary>
        public void InsertOrderTestRunResult(int reportRunId, int orderTestId, int resultStatusId, int orderId, int? vendorPurchaseOrderId, int? vendorOrderId,
            string resultDescription, int? assignedUserId, out string error)
        {
            error = null;
            try
            {
                Context.Database.ExecuteSqlCommand(
                    "INSERT INTO OrderTestRunResult (ReportRunId, OrderTestId, ResultStatusId, OrderId, VendorPurchaseOrderId, VendorOrderId, ResultDescription, AssignedUserId, CreateDate) " +
                    "VALUES (@reportRunId, @orderTestId, @statusId, @orderId, @vendorPurchaseOrderId, @vendorOrderId, @description, @assignedUserId, NOW())",
                    new MySqlParameter("@reportRunId", reportRunId), new MySqlParameter("@orderTestId", orderTestId), new MySqlParameter("@statusId", resultStatusId),
                    new MySqlParameter("@orderId", orderId), new MySqlParameter("@vendorPurchaseOrderId", (object)vendorPurchaseOrderId ?? DBNull.Value),
                    new MySqlParameter("@vendorOrderId", (object)vendorOrderId ?? DBNull.Value), new MySqlParameter("@description", resultDescription),
                    new MySqlParameter("@assignedUserId", (object)assignedUserId ?? DBNull.Value));
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }
    }
}
