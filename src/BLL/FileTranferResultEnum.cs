/*
 * Two enums of named outcomes and schedule kinds, each with None as its zero default value.
 */
namespace SyteFen.BLL
{
    public enum FileTranferResultEnum
    {
        None,
        Error,
        Success,
        NoNewFile
    }

    public enum FrequencyTypeEnum
    {
        None,
        Daily,
        Interval,
        Weekly
    }
}
