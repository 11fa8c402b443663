namespace SyteFen.BLL
{
    /// <summary>
    /// The progress a worker reports with its status (ReportStatus's percent).
    /// </summary>
    public enum WorkerStatusCode
    {
        Processing = 0
    }
}
