/*
 * Holds process-wide settings in static fields that any code in the assembly can read or
 * overwrite; nothing here assigns them, so the strings start null, the ints zero and the flag
 * false.
 */
namespace SyteFen.BLL
{
    static class General
    {
        public const int ALWAYS_REPORT_STATUS = 0;
        public static string ProcessorName;
        public static string ServerLocation;
        public static int ProcessorUserId;
        public static string ProcessorEmailAddress;
        public static string SmtpHost;
        public static string SmtpUserName;
        public static string SmtpPassword;
        public static bool UseNewProcess;
    }
}
