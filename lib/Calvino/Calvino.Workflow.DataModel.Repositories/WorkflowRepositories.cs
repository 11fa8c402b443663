/*
 * Reads workflow rows with raw SQL over the repository's Context: requests with the type of their
 * current state, a request's data items, activities by status name, and actions ready to complete.
 * Each query is materialized with ToList before it returns.
 */
using System.Collections.Generic;
using System.Linq;
using Calvino.Workflow.Entities;
using MySql.Data.MySqlClient;
using VaultDataLayer.Repositories;

namespace Calvino.Workflow.DataModel.Repositories
{
    public class RequestRepository : RepositoryBase
    {
        public IEnumerable<vRequestAndState> AllRequestsAndStates()
        {
            // The inner join drops any request whose CurrentStateId is null or names no
            // WorkflowState row; StateTypeId is mapped onto StateTypeEnum by its integer value.
            return Context.Database.SqlQuery<vRequestAndState>(
                "SELECT r.RequestId, r.CurrentStateId, s.StateTypeId, r.CreateDate FROM Request r JOIN WorkflowState s ON s.StateId = r.CurrentStateId").ToList();
        }

        public IEnumerable<vRequestDataItem> AllvRequestDataItemsById(int requestId)
        {
            // Name and value pairs only; a request with no data items gives an empty list.
            return Context.Database.SqlQuery<vRequestDataItem>("SELECT DataItemTypeName, Value FROM RequestDataItem WHERE RequestId = @requestId",
                new MySqlParameter("@requestId", requestId)).ToList();
        }
    }

    public class RequestActivityRepository : RepositoryBase
    {
        /// <summary>
        /// The activities of the status that SyteFen does.
        /// </summary>
        public IEnumerable<vRequestActivity> AllvRequestActivitiesForSyteFen(string status)
        {
            // The status is matched on its name, not on StatusEnum, so an unknown name gives an
            // empty list; the join keeps only activity types with SyteFen = 1.
            return Context.Database.SqlQuery<vRequestActivity>(
                "SELECT a.RequestActivityId, a.RequestId, a.ActivityTypeId, a.CreateDate FROM RequestActivity a " +
                "JOIN ActivityType t ON t.ActivityTypeId = a.ActivityTypeId AND t.SyteFen = 1 JOIN WorkflowStatus s ON s.StatusId = a.StatusId " +
                "WHERE s.Name = @status", new MySqlParameter("@status", status)).ToList();
        }
    }

    public class RequestActionRepository : RepositoryBase
    {
        /// <summary>
        /// The actions not complete whose activities are all complete.
        /// </summary>
        public IEnumerable<vRequestAction> AllRequestActionsToComplete()
        {
            // An action with no activities at all qualifies as well, because NOT EXISTS is then
            // true.
            return Context.Database.SqlQuery<vRequestAction>(
                "SELECT RequestActionId FROM RequestAction c WHERE c.StatusId <> @complete AND NOT EXISTS " +
                "(SELECT 1 FROM RequestActivity a WHERE a.RequestActionId = c.RequestActionId AND a.StatusId <> @complete)",
                new MySqlParameter("@complete", (int)StatusEnum.Complete)).ToList();
        }
    }
}
