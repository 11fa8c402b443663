/*
 * Defines task outcome codes, with Unkown as the zero default, and a callback delegate type that
 * takes one ReportStatusFromClass value and returns nothing.
 */
namespace SyteFen.BLL
{
    public enum TaskStatusEnum
    {
        Unkown,
        Completed,
        CompletedWithErrors,
        Failed,
        FailedNoNewFile,
        Cancelled,
    }

    public delegate void ReportStatusFromClassHandler(ReportStatusFromClass status);
}
