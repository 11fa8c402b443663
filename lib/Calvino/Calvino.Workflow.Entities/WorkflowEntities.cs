using System;

namespace Calvino.Workflow.Entities
{
    /// <summary>
    /// The state of a request's action or activity (table WorkflowStatus).
    /// </summary>
    public enum StatusEnum
    {
        Open = 1,
        InProgress = 2,
        Complete = 3
    }

    /// <summary>
    /// Who does an activity (table ActivityType; IT's are done by SyteFen).
    /// </summary>
    public enum ActivityTypeEnum
    {
        IT = 1,
        Merchandising = 2
    }

    public enum StateTypeEnum
    {
        Initial = 1,
        Normal = 2,
        Final = 3
    }

    public class vRequestAndState
    {
        public int RequestId { get; set; }
        public int? CurrentStateId { get; set; }
        public StateTypeEnum StateTypeId { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class vRequestActivity
    {
        public int RequestActivityId { get; set; }
        public int RequestId { get; set; }
        public ActivityTypeEnum ActivityTypeId { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class vRequestAction
    {
        public int? RequestActionId { get; set; }
    }

    public class vRequestDataItem
    {
        public string DataItemTypeName { get; set; }
        public string Value { get; set; }
    }
}
