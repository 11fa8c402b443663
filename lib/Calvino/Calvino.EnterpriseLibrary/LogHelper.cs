/*
 * Passes each entry to System.Diagnostics.Trace, so it goes to the trace listeners that the
 * application configures.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Calvino.EnterpriseLibrary
{
    /// <summary>
    /// The trace log: entering and leaving a method, information and errors.
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// With no argument, method is the calling member's own name, so a call inside Save writes
        /// "Enter Save".
        /// </summary>
        public static void LogEnter([CallerMemberName] string method = "")
        {
            Trace.WriteLine("Enter " + method);
        }

        public static void LogExit([CallerMemberName] string method = "")
        {
            Trace.WriteLine("Exit " + method);
        }

        public static void LogInfo(string message)
        {
            Trace.TraceInformation(message);
        }

        public static void LogError(Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
    }
}
