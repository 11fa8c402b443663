namespace Calvino.EnterpriseLibrary
{
    public static class Constants
    {
        /// <summary>
        /// The progress value ReportStatus is given with a status message.
        /// </summary>
        public static class TaskProcessingStatusCode
        {
            public const int Info = 0;
        }
    }
}
