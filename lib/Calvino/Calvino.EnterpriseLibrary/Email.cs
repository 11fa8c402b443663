using System;
using System.Configuration;
using System.Diagnostics;
using System.Net.Mail;

namespace Calvino.EnterpriseLibrary
{
    /// <summary>
    /// Mail through the SMTP server of the application's config (system.net/mailSettings).
    /// </summary>
    public static class Email
    {
        /// <summary>
        /// Mails an error to the address of the appSetting "ErrorEmailTo". A failure to send is traced, never thrown:
        /// callers report errors from their catch blocks.
        /// </summary>
        public static void SendErrorEmail(Exception ex, string sourceApplication, string method, string message)
        {
            try
            {
                using (var mail = new MailMessage())
                using (var smtp = new SmtpClient())
                {
                    mail.To.Add(ConfigurationManager.AppSettings["ErrorEmailTo"]);
                    mail.Subject = sourceApplication + " - Error in " + method;
                    mail.Body = message + Environment.NewLine + Environment.NewLine + ex;
                    smtp.Send(mail);
                }
            }
            catch (Exception sendError)
            {
                Trace.TraceError("Error email not sent: " + sendError.Message + ". Error: " + ex);
            }
        }
    }
}
