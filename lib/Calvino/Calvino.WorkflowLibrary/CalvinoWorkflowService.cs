/*
 * Changes workflow rows directly with SQL: it moves a request to its state's next state with a new
 * open action and that state's open activities, sets the status of an activity or an action, and
 * adds a product parent's marketplace overrides. Every write goes through Execute, which runs its
 * statements on a new context and turns any exception into false, with the message in the ref
 * error string.
 */
using System;
using System.Linq;
using Calvino.Workflow.Entities;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace Calvino.WorkflowLibrary
{
    /// <summary>
    /// Moves the requests through their workflow: a request leaves its initial state for the next, where an action waits
    /// for the activities of that state.
    /// </summary>
    public static class CalvinoWorkflowService
    {
        /// <summary>
        /// Moves the request from its (initial) state to the next one and creates that state's action and its activities,
        /// open.
        /// </summary>
        public static bool CreateRequestActionsAndActivities(int requestId, int currentStateId, int userId, ref string errors)
        {
            int? next;
            using (var context = new VaultDbContext())
                next = context.Database.SqlQuery<int?>("SELECT NextStateId FROM WorkflowState WHERE StateId = @stateId",
                    new MySqlParameter("@stateId", currentStateId)).FirstOrDefault();
            // FirstOrDefault gives null both when the state row is missing and when its
            // NextStateId is NULL; either way nothing is written and the method returns false.
            if (next == null)
            {
                errors = "State " + currentStateId + " has no next state";
                return false;
            }
            // The three statements run as one command on one connection, so LAST_INSERT_ID() in
            // the last one picks up the RequestAction id just generated, and the action insert has
            // to stay directly before it. A next state with no WorkflowStateActivity rows still
            // gets its action, with no activities.
            return Execute(ref errors,
                "UPDATE Request SET CurrentStateId = @next WHERE RequestId = @requestId; " +
                "INSERT INTO RequestAction (RequestId, StateId, StatusId, CreateDate, CreateUser) VALUES (@requestId, @next, @open, NOW(), @userId); " +
                "INSERT INTO RequestActivity (RequestId, RequestActionId, ActivityTypeId, StatusId, CreateDate, CreateUser) " +
                "SELECT @requestId, LAST_INSERT_ID(), ActivityTypeId, @open, NOW(), @userId FROM WorkflowStateActivity WHERE StateId = @next",
                new MySqlParameter("@requestId", requestId), new MySqlParameter("@next", next), new MySqlParameter("@userId", userId),
                new MySqlParameter("@open", (int)StatusEnum.Open));
        }

        /// <summary>
        /// Returns true even when the id matches no row, since the affected row count is not
        /// checked.
        /// </summary>
        public static bool UpdateRequestActivityStatus(int requestActivityId, StatusEnum status, int userId, ref string error)
        {
            return Execute(ref error, "UPDATE RequestActivity SET StatusId = @status, ModifyDate = NOW(), ModifyUser = @userId WHERE RequestActivityId = @id",
                new MySqlParameter("@status", (int)status), new MySqlParameter("@userId", userId), new MySqlParameter("@id", requestActivityId));
        }

        public static bool UpdateRequestActionStatus(int requestActionId, StatusEnum status, int userId, ref string error)
        {
            return Execute(ref error, "UPDATE RequestAction SET StatusId = @status, ModifyDate = NOW(), ModifyUser = @userId WHERE RequestActionId = @id",
                new MySqlParameter("@status", (int)status), new MySqlParameter("@userId", userId), new MySqlParameter("@id", requestActionId));
        }

        /// <summary>
        /// Overrides the product parent on every marketplace it has no override on yet, with the comments.
        /// </summary>
        public static bool CreateAllMarketplaceOverrides(int requestId, int productParentId, string comments, int userId, ref string error)
        {
            // NOT EXISTS makes the call repeatable: with 5 marketplaces, 2 of which already have
            // an override for the parent, 3 rows are inserted, and the 2 existing rows keep their
            // old comments and request.
            return Execute(ref error,
                "INSERT INTO ProductParentMarketplaceOverride (ProductParentId, MarketplaceId, RequestId, Comments, CreateDate, CreateUser) " +
                "SELECT @parentId, m.MarketplaceId, @requestId, @comments, NOW(), @userId FROM Marketplace m WHERE NOT EXISTS " +
                "(SELECT 1 FROM ProductParentMarketplaceOverride o WHERE o.ProductParentId = @parentId AND o.MarketplaceId = m.MarketplaceId)",
                new MySqlParameter("@parentId", productParentId), new MySqlParameter("@requestId", requestId), new MySqlParameter("@comments", comments),
                new MySqlParameter("@userId", userId));
        }

        private static bool Execute(ref string error, string sql, params MySqlParameter[] parameters)
        {
            try
            {
                using (var context = new VaultDbContext())
                    context.Database.ExecuteSqlCommand(sql, parameters.Cast<object>().ToArray());
                return true;
            }
            catch (Exception ex)
            {
                // The error string is only assigned on failure; on success it keeps whatever the
                // caller passed in.
                error = ex.Message;
                return false;
            }
        }
    }
}
